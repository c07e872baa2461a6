/*
 * Holds limits, status enums and helper functions shared by the temperature code. The helpers
 * convert between stored tenths of a degree and display strings, check how many decimal places a
 * threshold has, and build image folder paths under the application's parent directory.
 * Temperatures are held as short values in tenths of a degree, which is why the display
 * conversions divide or multiply by 10.
 */
using System;
using System.IO;
using System.Globalization;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Domain.Communication.K6PM
{
    public class K6pmConstants
    {
        /// <summary>
        /// 設定ファイル格納ディレクトリ
        /// </summary>
        private const string DIR_CFG = "cfg";
        private const string DIR_IMAGE = "image";

        /// <summary>
        /// 16 segments × 64 words per CellTemp gives this same 1024.
        /// </summary>
        public const int CELL_NUM = 1024; //全区画数
        public const int SEGMENT_NUM = 16; //区画分割数

        public const double THRESHOLD_MIN_UNIT = 0.0; //しきい値最小値
        public const double THRESHOLD_DIF_MIN_UNIT = 0.1; //しきい値差の最小値
        public const double THRESHOLD_MAX_UNIT = 999.9;//しきい値最大値

        public const double MIN_UNIT_C = 0.0;//しきい値最小値 °
        public const double MAX_UNIT_C = 100.0;//しきい値最大値  °
        public const double MIN_UNIT_F = 32.0;//しきい値最小値 　°F
        public const double MAX_UNIT_F = 212.0;//しきい値最大値 　°F
        public const int SENSOR_NUM = 31;

        /// <summary>
        /// センサ状態
        /// </summary>
        public enum SensorStatus
        {
            None,
            ComError,
            PosDevError,
            TempRangeError,
            KindError
        }

        /// <summary>
        /// しきい温装置異常状態区分
        /// </summary>
        public enum CautionStatus
        {
            None = 0,
            Warning, //警報状態
            PreWarning, //警報予告状態
            Caution, //注意状態
            PreCaution, //注意予告状態
            ComError //通信異常
        }

        /// <summary>
        /// 通信状態
        /// </summary>
        public enum ComStatus
        {
            None,
            Normal,
            Error
        }

        /// <summary>
        /// 画像回転方向
        /// </summary>
        public enum AngleKind
        {
            /// <summary>
            /// Each value equals the rotation in degrees.
            /// </summary>
            Angle0 = 0,
            Angle90 = 90,
            Angle180 = 180,
            Angle270 = 270
        }

        /// <summary>
        /// 温度データ文字列値を取得
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public static string CnvTempToDispValue(short temp)
        {
            // Divides tenths by 10 and keeps one decimal place: 253 gives "25.3" and -5 gives
            // "-0.5". The current culture supplies the decimal separator.
            return (temp / 10d).ToString("0.0");
        }
        

        /// <summary>
        /// 指定された温度単位ごとの最大値の標準値を取得
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static double GetMaxStandardTemp(TemperatureUnitRange kind)
        {
            // The Fahrenheit default of 95.0 is the Celsius default of 35.0 converted (35 × 9/5 +
            // 32 = 95).
            double d = 35.0; //摂氏の初期値
            if(kind == TemperatureUnitRange.Fahrenheit)
            {
                d = 95.0; //華氏のときの初期値
            }
            return d;
        }

        /// <summary>
        /// 指定桁以内の小数表示に収まっているか判定
        /// </summary>
        /// <param name="value">小数値</param>
        /// <param name="digit">判定桁</param>
        /// <returns></returns>
        public static bool IsMinorityDigits(double value, int digit)
        {
            // Writes value in the invariant culture with up to 339 fractional digits and no
            // trailing zeros, then looks at the fractional part. If there is none, the value is
            // whole and passes. Otherwise it fails when the part is longer than digit, does not
            // parse as an int, or is greater than 10^digit. For example, 1.5 with digit 1 passes,
            // while 1.25 with digit 1 fails.
            string strValue = value.ToString("0." + new string('#', 339), CultureInfo.InvariantCulture);
            int dotPos = strValue.IndexOf('.');
            if (dotPos == -1)
            {
                return true;
            }
            string strMinority = strValue.Substring(dotPos + 1);
            var upper = Math.Pow(10, digit);
            int minority = 0;
            if (!int.TryParse(strMinority,out minority) || minority > upper || strMinority.Length > digit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 温度表示文字列を実温度値に変換
        /// </summary>
        /// <param name="dispValue"></param>
        /// <returns></returns>
        public static short CnvDispValueToTemp(string dispValue)
        {
            // Parses the text with the current culture and scales it to tenths, truncating toward
            // zero: "25.3" gives 253 and "25.37" also gives 253. Text that does not parse gives 0.
            double dTemp = 0;
            double.TryParse(dispValue, out dTemp);
            return (short)(dTemp * 10);
        }

        /// <summary>
        /// カレントディレクトリを取得
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// 上位ディレクトリを取得
        /// </summary>
        /// <returns></returns>
        public static string GetParentDirectory()
        {
            // Returns the parent of the application base directory, or an empty string when there
            // is no parent.
            string strParentDir = string.Empty;
            var ccurrentDir = GetCurrentDirectory();
            if(ccurrentDir != null)
            {
                strParentDir = new DirectoryInfo(ccurrentDir)?.Parent?.FullName;
            }
            return strParentDir ?? string.Empty;
        }

        /// <summary>
        /// イメージファイルパスを取得
        /// </summary>
        /// <param name="dNo">装置No</param>
        /// <param name="sNo">センサNO</param>
        /// <param name="fileName">ファイル名(不要のときNull)</param>
        /// <returns></returns>
        public static string GetImagePath(string dNo, string sNo, string fileName = null)
        {
            // The folder is <parent>/cfg/image/<dNo>/<sNo>. It is created if it does not exist,
            // even when the caller only wants a file path inside it. If fileName is null, the
            // folder path itself is returned.
            var dirPath = Path.Combine(GetParentDirectory(), K6pmConstants.DIR_CFG, K6pmConstants.DIR_IMAGE,dNo ,sNo);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            if (fileName != null)
            {
                dirPath = Path.Combine(dirPath, fileName);
            }
            return dirPath;
        }
    }
}
