/*
 * Gathers status detail names for one device kind by joining the main-body names with the current
 * and degradation-level lists.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public class CIStatuses
    {
        /// <summary>
        /// Concat keeps the source order and any duplicates.
        /// </summary>
        public static IEnumerable<string> GetStatusDetailNames()
            => MainBodyStatus.GetStatusDetailNames()
                .Concat(CurrentStatus.GetStatusDetailNames())
                .Concat(DegradationLevel1Status.GetStatusDetailNames())
                .Concat(DegradationLevel2Status.GetStatusDetailNames());
    }
}
