namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// 計測ステータス情報
    /// </summary>
    public class MeasureStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks>
        /// テストデータ作成時に使用
        /// </remarks>
        /// <param name="isFrequencyOutOfRangeError">周波数範囲外エラーか
        /// true: 周波数範囲外エラー が発生した
        /// false:周波数範囲外エラー が発生していない</param>
        /// <param name="isVoltageOutOfRangeError">電圧値範囲外エラーか
        /// true: 電圧値範囲外エラー が発生した
        /// false:電圧値範囲外エラー が発生していない</param>
        /// <param name="isCurrentValueOutOfRangeError">電流値範囲外エラーーか
        /// true: 電流値範囲外エラーー が発生した
        /// false:電流値範囲外エラーー が発生していない</param>
        /// <param name="isMeasurementValueHolding">測定値ホールド中か
        /// true: 測定値ホールド中 が発生した
        /// false:測定値ホールド中 が発生していない</param>
        /// <param name="isNormalDataAcquisitionStatus">通常データ取得中か
        /// true: 通常データ取得中 が発生した
        /// false:通常データ取得中 が発生していない</param>
        public MeasureStatus(bool isFrequencyOutOfRangeError, bool isVoltageOutOfRangeError, bool isCurrentValueOutOfRangeError, bool isMeasurementValueHolding, bool isNormalDataAcquisitionStatus) :
            base(0)
        {
            StatusBits.Set(0, isFrequencyOutOfRangeError);
            StatusBits.Set(1, isVoltageOutOfRangeError);
            StatusBits.Set(2, isCurrentValueOutOfRangeError);
            StatusBits.Set(3, isMeasurementValueHolding);
            StatusBits.Set(7, isNormalDataAcquisitionStatus);
        }

        internal MeasureStatus(short status) :
            base(status)
        {
        }

        /// <summary>
        /// 周波数範囲外エラーか
        /// true: 周波数範囲外エラー が発生した
        /// false:周波数範囲外エラー が発生していない
        /// </summary>
        public bool IsFrequencyOutOfRangeError => StatusBits.Get(0);

        /// <summary>
        /// 電圧値範囲外エラーか
        /// true: 電圧値範囲外エラー が発生した
        /// false:電圧値範囲外エラー が発生していない
        /// </summary>
        public bool IsVoltageOutOfRangeError => StatusBits.Get(1);

        /// <summary>
        /// 電流値範囲外エラーーか
        /// true: 電流値範囲外エラーー が発生した
        /// false:電流値範囲外エラーー が発生していない
        /// </summary>
        public bool IsCurrentValueOutOfRangeError => StatusBits.Get(2);

        /// <summary>
        /// 測定値ホールド中か
        /// true: 測定値ホールド中 が発生した
        /// false:測定値ホールド中 が発生していない
        /// </summary>
        public bool IsMeasurementValueHolding => StatusBits.Get(3);

        /// <summary>
        /// 通常データ取得中か
        /// true: 通常データ取得中 が発生した
        /// false:通常データ取得中 が発生していない
        /// </summary>
        public bool IsNormalDataAcquisitionStatus => StatusBits.Get(7);

        /// <summary>
        /// エラー名の一覧を取得
        /// </summary>
        /// <returns>エラー名の一覧</returns>
        public string GetErrorText()
        {
            string errorText = string.Empty;
            if (IsFrequencyOutOfRangeError)
            {
                errorText = Properties.Resources.FrequencyOutOfRangeErrorOccured;
            }
            if (IsVoltageOutOfRangeError)
            {
                if (errorText != string.Empty)
                {
                    errorText = errorText + Environment.NewLine + Environment.NewLine;
                }
                errorText += Properties.Resources.VoltageValueOutOfRangeErrorOccured;
            }
            if (IsCurrentValueOutOfRangeError)
            {
                if (errorText != string.Empty)
                {
                    errorText = errorText + Environment.NewLine + Environment.NewLine;
                }
                errorText += Properties.Resources.CurrentValueOutOfRangeErrorOccured;
            }
            return errorText;
        }

        /// <summary>
        /// 計測ステータスの名称一覧を取得
        /// </summary>
        /// <returns>計測ステータスの名称一覧</returns>
        public static IEnumerable<string> GetStatusDetailNames()
        {
            List<string> statusNames = new()
            {
                Properties.Resources.FrequencyOutOfRangeError,
                Properties.Resources.VoltageValueOutOfRangeError,
                Properties.Resources.CurrentValueOutOfRangeError,
                Properties.Resources.MeasurementValueHolding,
                Properties.Resources.NormalDataAcquisitionStatus
            };

            return (statusNames);
        }
    }
}
