namespace Galvetix
{
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Serialization;

	/// <summary>
	/// <para>Defines whether a bounds is a lower bound (a boundary below target) or an upper bound (a boundary above target).</para>
	/// </summary>
	[DataContract]
	[SuppressMessage( "Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes", Justification = "provide this for constant comparison checks and use with switch" )]
	public enum BoundType
	{
		/// <summary>
		/// Denotes a lower bound; in which case boundaries are defined below target.
		/// </summary>
		[EnumMember]
		Lower,

		/// <summary>
		/// Denotes a upper bound; in which case boundaries are defined above target.
		/// </summary>
		[EnumMember]
		Upper,
	}
}
