namespace Galvetix
{
	using System.Runtime.Serialization;

	/// <summary>
	/// The week of a month: First holds days 1 to 7, Second 8 to 14, Third 15 to 21, Fourth 22 to
	/// 28, and Last the month's last seven days.
	/// </summary>
	[DataContract]
	public enum WeekOfMonthPosition
	{
		[EnumMember]
		First,

		[EnumMember]
		Second,

		[EnumMember]
		Third,

		[EnumMember]
		Fourth,

		[EnumMember]
		Last,
	}
}
