/*
 * Gathers status detail names by joining the main-body names with the acceleration, velocity,
 * motor temperature and temperature gap lists, in that order.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public class VBStatuses
    {
        /// <summary>
        /// Nothing here is deduplicated or sorted.
        /// </summary>
        public static IEnumerable<string> GetStatusDetailNames()
            => MainBodyStatus.GetStatusDetailNames()
                .Concat(AccelerationStatus.GetStatusDetailNames())
                .Concat(VelocityStatus.GetStatusDetailNames())
                .Concat(MotorTemperatureStatus.GetStatusDetailNames())
                .Concat(TemperatureGapStatus.GetStatusDetailNames());
    }
}
