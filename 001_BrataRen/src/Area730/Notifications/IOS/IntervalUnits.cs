/*
 * Lists the calendar units a repeating interval can be measured in.
 */
namespace Area730.Notifications.IOS {
	public enum IntervalUnits {
		MINUTE,
		HOUR,
		DAY,
		MONTH,
		YEAR
	}
}
