namespace Galvetix
{
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Serialization;

	/// <summary>
	/// <para>Defines the directionality of a bound.</para>
	/// <para>A opened bound is where the specified value is not below or above the bound but rather just before or just after.</para>
	/// <para>A closed bound is where the specified value is not just inside but rather above or below the bound.</para>
	/// <para style="font-weight: 800">Opened is synonymous with an exclusive boundary while closed is synonymous with an inclusive boundary.</para>
	/// </summary>
	[DataContract]
	[SuppressMessage( "Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes", Justification = "provide this for constant comparison checks and use with switch" )]
	public enum BoundDirection
	{
		/// <summary>
		/// Denotes that the specified bound is exclusive.
		/// </summary>
		[EnumMember]
		Opened,

		/// <summary>
		/// Denotes that the specified bound is inclusive.
		/// </summary>
		[EnumMember]
		Closed = 1,
	}
}
