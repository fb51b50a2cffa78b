namespace Galvetix
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Week days combine as bits in DayOfWeek's order; Sunday is bit 0 and Saturday bit 6, so
	/// EveryDay equals 127.
	/// </summary>
	[DataContract]
	[Serializable]
	[Flags]
	public enum RecurrentWeekDays
	{
		[EnumMember]
		Sunday      = 1 << 0,

		[EnumMember]
		Monday      = 1 << 1,

		[EnumMember]
		Tuesday     = 1 << 2,

		[EnumMember]
		Wednesday   = 1 << 3,

		[EnumMember]
		Thursday    = 1 << 4,

		[EnumMember]
		Friday      = 1 << 5,

		[EnumMember]
		Saturday    = 1 << 6,

		[EnumMember]
		EveryDay    = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
	}
}
