/*
 * Numbers battery states so that BatteryHelper can cast WMI BatteryStatus codes straight into
 * them.
 */
namespace Do.Model
{
    public enum BatteryStatus : int
    {
        Discharging = 1,
        AcPower = 2,
        Charged = 3,
        Low = 4,
        Critical = 5,
        Charging = 6,
        ChargingHigh = 7,
        ChargingLow = 8,
        Undefined = 9,
        PartiallyCharged = 10
    }
}
