/*
 * Holds one timestamped capture of machine condition readings as a list of logging parameters,
 * plus the file extension and name prefixes for normal, abnormal and current condition files.
 */
using DDTool.Domain.MonitoringDevice;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Application.MachineConditionData
{
    [DataContract(Namespace = "")]
    public class MachineConditionData
    {
        public IReadOnlyList<LoggingParameter> Data => DataSource;

        [DataMember]
        public DateTime CaptureDateTime { get; internal set; }
        [DataMember]
        private List<LoggingParameter> DataSource { get; set; }

        internal MachineConditionData(DateTime captureDateTime, List<LoggingParameter> data)
        {
            CaptureDateTime = captureDateTime;
            // Copies the list, so later changes to the caller's list do not alter this capture.
            DataSource = new List<LoggingParameter>(data);
        }

        public static readonly string FileExtension = "csv";
        public static readonly string NormalFileNameHeader = "Normal_";
        public static readonly string AbnormalFileNameHeader = "Abnormal_";
        public static readonly string CurrentFileNameHeader = "Current_";
    }
}
