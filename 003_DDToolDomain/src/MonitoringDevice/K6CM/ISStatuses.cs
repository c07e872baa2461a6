/*
 * Gathers status detail names by joining the main-body names with the insulation-resistance, I0r
 * and I0c lists, main body first.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public class ISStatuses
    {
        /// <summary>
        /// Concat reads each list only when the caller enumerates.
        /// </summary>
        public static IEnumerable<string> GetStatusDetailNames()
            => MainBodyStatus.GetStatusDetailNames()
                .Concat(InsulationResistanceStatus.GetStatusDetailNames())
                .Concat(I0rStatus.GetStatusDetailNames())
                .Concat(I0cStatus.GetStatusDetailNames());
    }
}
