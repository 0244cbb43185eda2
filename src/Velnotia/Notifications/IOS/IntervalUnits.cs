/*
 * Lists time units, minute through year, in the iOS notifications namespace.
 */
namespace Velnotia.Notifications.IOS
{
	public enum IntervalUnits 
	{
		MINUTE,
		HOUR,
		DAY,
		MONTH,
		YEAR
	};
}
