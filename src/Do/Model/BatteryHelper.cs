/*
 * Queries WMI for every Win32_Battery and reduces their status codes to one BatteryStatus for the
 * machine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Do.Model
{
    public static class BatteryHelper
    {
        public static BatteryStatus GetBatteryStatus()
        {
            // The searcher, the collection and each object hold WMI resources, so all are disposed.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Battery"))
            using (ManagementObjectCollection batteries = searcher.Get())
            {
                // Each raw value is unboxed as ushort and cast to the enum, and Distinct removes
                // repeated states.
                List<BatteryStatus> statuses = batteries.Cast<ManagementObject>().Select(battery => { using (battery) return (BatteryStatus)(ushort)battery["BatteryStatus"]; }).Distinct().ToList();
                // Discharging wins over any other state, so Charging plus Discharging gives
                // Discharging.
                if (statuses.Any(x => x == BatteryStatus.Discharging)) return BatteryStatus.Discharging;
                if (statuses.Count == 0) return BatteryStatus.Undefined;
                return statuses[0];
            }
        }
    }
}
