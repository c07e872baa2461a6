/*
 * Holds one sensor's current and maximum raw temperatures, with display strings and caution levels
 * for the temperature and its difference.
 */
using System;

namespace DDTool.Domain.Communication.K6PM
{
    public class TemperatureStData
    {
        public string SNo { get; set; } = string.Empty;

        /// <summary>
        /// Parses SNo on every access, so SNo must hold an integer.
        /// </summary>
        public int SNoInt => int.Parse(this.SNo);

        public Int16 CurrentTemp { get; set; }
        /// <summary>
        /// A value of 235 displays as "23.5", formatted with the current culture.
        /// </summary>
        public string CurrentTempDispValue => (this.CurrentTemp / 10.0).ToString("0.0");

        public Int16 MaxTemp { get; set; }
        public string MaxTempDispValue => (this.MaxTemp / 10.0).ToString("0.0");

        public K6pmConstants.CautionStatus TempSt { get; set; }
        public K6pmConstants.CautionStatus DifTempSt { get; set; }
    }
}
