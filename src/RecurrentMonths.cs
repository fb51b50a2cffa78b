/*
 * Represents a set of months as bit flags, one bit per month from January at bit 0 to December at
 * bit 11, so months combine and test with bitwise operators.
 */
namespace Galvetix
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	[Serializable]
	[Flags]
	public enum RecurrentMonths : short
	{
		[EnumMember]
		January     = 1 << 0,

		[EnumMember]
		February    = 1 << 1,

		[EnumMember]
		March       = 1 << 2,

		[EnumMember]
		April       = 1 << 3,

		[EnumMember]
		May         = 1 << 4,

		[EnumMember]
		June        = 1 << 5,

		[EnumMember]
		July        = 1 << 6,

		[EnumMember]
		August      = 1 << 7,

		[EnumMember]
		September   = 1 << 8,

		[EnumMember]
		October     = 1 << 9,

		[EnumMember]
		November    = 1 << 10,

		[EnumMember]
		December    = 1 << 11,

		/// <summary>
		/// All twelve bits set gives 4095, which fits within the short backing type.
		/// </summary>
		[EnumMember]
		EveryMonth  = January | February | March | April | May | June | July | August | September | October | November | December,
	}
}
