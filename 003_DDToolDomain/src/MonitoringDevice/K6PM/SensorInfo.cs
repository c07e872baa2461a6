/*
 * Holds the settings of one infrared thermal sensor and decodes its status word. SensorInfo keeps
 * the device and sensor numbers, mounting angle, colour scale bounds and image name, marks the
 * persisted ones for data-contract serialization, and checks and rotates the angle against a fixed
 * angle list. StatusPerSensor reads single bits of the status held by StatusBase, built either
 * from separate flags or from a raw 16-bit value, and supplies display names for those bits keyed
 * by a two-digit sensor index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// 感知器情報
    /// </summary>
    [DataContract(Namespace = ""), KnownType(typeof(SensorInfo))]
    public class SensorInfo
    {
        /// <summary>
        /// Starts at 0°, a colour scale of 0.0 to 100.0, no image name and all error flags cleared.
        /// </summary>
        public SensorInfo(string dNo, string no)
        {
            DevNo = dNo;
            No = no;
            Angle = 0;
            ColorScaleLower = SENSOR_SCALE_MIN;
            ColorScaleUpper = 100D;
            ImageFileName = string.Empty;
            IsAngleError = false;
            IsScaleError = false;
            IsImageError = false;
        }

        public const double SENSOR_SCALE_MIN = 0.0D;

        public const double SENSOR_SCALE_MAX = 999.9D;

        [DataMember]
        public string DevNo { get; set; }

        [DataMember]
        public string No { get; set; }

        /// <summary>
        /// int.Parse throws when No is null or not a decimal integer, so No must hold digits before
        /// this is read.
        /// </summary>
        public int NoInt => int.Parse(No);

        public string Title => $"{Resources.InfraredThermalSensorSettings} > {Resources.SensorNo}{No}";

        [DataMember]
        public int Angle { get; set; }

        public string AngleStr => $"{Angle}°";

        public K6pmConstants.AngleKind AngleKind => (K6pmConstants.AngleKind)Angle;

        /// <summary>
        /// Index 3 (0°) is the centre; the repeated 90/180/270 on either side let RotateAngle step
        /// both ways from it.
        /// </summary>
        [DataMember]
        public List<int> SensorAngleList = new List<int>() { 90, 180, 270, 0, 90, 180, 270 };

        [DataMember]
        public double ColorScaleLower { get; set; }

        public double ColorScaleInternalLower
        {
            // Scaled by ten, so a lower bound of 25.5 gives 255.
            get { return ColorScaleLower * 10; }
        }

        [DataMember]
        public double ColorScaleUpper { get; set; }

        public double ColorScaleInternalUpper
        {
            get { return ColorScaleUpper * 10; }
        }

        /// <summary>
        /// Both bounds with one decimal place, e.g. 0 and 100 give "0.0,100.0".
        /// </summary>
        public string ColorScaleStr => $"{ColorScaleLower.ToString("0.0")},{ColorScaleUpper.ToString("0.0")}";

        [DataMember]
        public string ImageFileName { get; set; }

        /// <summary>
        /// Flag for angle error
        /// </summary>
        public bool IsAngleError { get; set; }

        /// <summary>
        /// Flag for scale error
        /// </summary>
        public bool IsScaleError { get; set; }

        /// <summary>
        /// Flag for image error
        /// </summary>
        public bool IsImageError { get; set; }
        
        /// <summary>
        /// Holds the reference temperature for switching the reference temperature of P3 command while in the automatic threshold setting mode
        /// </summary>
        [DataMember]
        public Dictionary<string, double> ThresholdAutoSetStdTemp { get; set; } = new Dictionary<string, double>();
        
        /// <summary>
        /// Succeeds only when str parses as an integer found in SensorAngleList; "45" parses but
        /// returns false, and after a parse failure angleInt is 0.
        /// </summary>
        public bool CnvStrToIntAngle(string str, out int angleInt)
        {
            bool result = false;
            //数値変換
            if (int.TryParse(str, out angleInt))
            {
                result = SensorAngleList.Contains(angleInt);
            }

            return result;
        }

        /// <summary>
        /// IndexOf returns the first match, so a listed angle resolves to index 0-3 before
        /// stepping. From 0° (index 3), right gives index 4 = 90° and left gives 270°. From 90°
        /// (index 0), left gives -1, which resets to 3 = 0°. An angle not in the list gives -1, so
        /// right yields 90° and left yields 0°.
        /// </summary>
        public int RotateAngle(bool isRight)
        {
            int index = SensorAngleList.IndexOf(Angle);

            if (isRight)
            {
                index++;
            }
            else
            {
                index--;
            }

            //サイズ範囲を超えている場合
            if (index >= SensorAngleList.Count || index < 0)
            {
                index = 3;
            }

            Angle = SensorAngleList[index];
            return Angle;
        }

        public string GetSensorImagePath(string folderSensor)
        {
            // With an empty ImageFileName the result is just folderSensor.
            return Path.Combine(folderSensor, ImageFileName);
        }
    }

    /// <summary>
    /// 温度分布の状態情報(赤外線サーマルセンサ単位)
    /// </summary>
    [DataContract(Namespace = "")]
    public class StatusPerSensor : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// 監視対象の有無
        /// </summary>
        public bool MonitorTarget => StatusBits.Get(0);

        /// <summary>
        /// センサの種類(0:8×8, 1:32×32)
        /// </summary>
        public bool IsSensorType32x32 => StatusBits.Get(4) && !StatusBits.Get(5);

        /// <summary>
        /// 通信エラー有無
        /// </summary>
        public bool CommunicationError => StatusBits.Get(8);

        /// <summary>
        /// 角度逸脱有無
        /// </summary>
        public bool AngleDeviation => StatusBits.Get(9);

        /// <summary>
        /// 測定温度がセンサ測定範囲外になったか
        /// </summary>
        public bool TemperatureRangeExceeded => StatusBits.Get(10);

        /// <summary>
        /// 監視対象の先頭データのインデックス
        /// </summary>
        public int TimeStampIndexes { get; set; }

        /// <summary>
        /// 状態情報(赤外線サーマルセンサ単位)
        /// </summary>
        /// <param name="monitorTarget">監視対象の有無</param>
        /// <param name="isSensorType32x32">センサの種類(0:8×8, 1:32×32)</param>
        /// <param name="communicationError">通信エラー有無</param>
        /// <param name="angleDeviation">角度逸脱有無</param>
        /// <param name="temperatureRangeExceeded">測定温度がセンサ測定範囲外になったか</param>
        /// <param name="timeStampIndexes">監視対象の先頭データのインデックス</param>
        public StatusPerSensor(bool monitorTarget, bool isSensorType32x32, bool communicationError, bool angleDeviation,
            bool temperatureRangeExceeded, int timeStampIndexes) : base(0)
        {
            // Bits 0, 4, 8, 9 and 10 back the five flag properties; bit 5 is not set here, and
            // IsSensorType32x32 needs it clear.
            StatusBits.Set(0, monitorTarget);
            StatusBits.Set(4, isSensorType32x32);
            StatusBits.Set(8, communicationError);
            StatusBits.Set(9, angleDeviation);
            StatusBits.Set(10, temperatureRangeExceeded);
            this.TimeStampIndexes = timeStampIndexes;
        }

        /// <summary>
        /// The raw word goes straight to StatusBase for the bit properties to decode; bits 4 and 5
        /// both set read as not 32×32.
        /// </summary>
        public StatusPerSensor(Int16 status, int timeStampIndexes) : base(status)
        {
            this.TimeStampIndexes = timeStampIndexes;
        }

        /// <summary>
        /// Returns empty whatever the bits hold.
        /// </summary>
        public string GetErrorText()
        {
            return String.Empty;
        }

        public static IEnumerable<string> GetStatusDetailNames(int index)
        {
            // Index 3 becomes "03"; the five names follow the order of the bit properties above.
            var idx = index.ToString("D2");
            return new List<string>()
            {
                String.Format(Resources.SensorMonitorTarget, idx),
                String.Format(Resources.SensorType32x32, idx),
                String.Format(Resources.SensorCommunicationError, idx),
                String.Format(Resources.SensorAngleDeviation, idx),
                String.Format(Resources.TemperatureMeasurementRangeExceeded, idx),
            };
        }
    }
}
