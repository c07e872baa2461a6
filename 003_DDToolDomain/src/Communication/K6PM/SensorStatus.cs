/*
 * Decodes each sensor's 4-word status block (status flags, caution flags, current and maximum
 * temperature) and derives display-level states from it. SensorStatus sets its validity from the
 * sensor-kind bits on every receive and ranks its own flags. SensorStatusList builds one request
 * per configured sensor, can overwrite validity from a SensorKindReg table, and rolls the valid
 * sensors up into one error state or one caution state in fixed priority orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// センサ情報
    /// </summary>
    public class SensorStatus : ComDataBase
    {
        /// <summary>状態（フラグ）ビット定義</summary>
        [Flags]
        public enum StatusBit
        {
            /// <summary>異常なし</summary>
            None = 0x00,
            /// <summary>監視対象</summary>
            TargetMonitor = 0x0001,
            /// <summary>センサ機種1</summary>
            SensorKind1 = 0x0010,
            /// <summary>センサ機種2</summary>
            SensorKind2 = 0x0020,
            /// <summary>CAN通信エラー</summary>
            ComError = 0x0100,
            /// <summary>センサ配置異常</summary>
            PosDevError = 0x0200,
            /// <summary>センサ値異常</summary>
            TempRangeError = 0x0400,
            /// <summary>センサ機種登録状態不一致</summary>
            KindError = 0x0800
        }

        /// <summary>
        /// Bits of the second status word; several may be set together, and CautionAggregatedStatus
        /// and GetCautionAggregatedStatus reduce them to one level.
        /// </summary>
        [Flags]
        public enum CautionStatusBit
        {
            /// <summary>異常なし</summary>
            None = 0x00,

            /// <summary>内部温度異常</summary>
            InternalWarning = 0x0001,
            /// <summary>内部温度注意</summary>
            InternalCaution = 0x0002,
            /// <summary>絶対温度異常（要求値監視機能1）</summary>
            AbsoluteWarning = 0x0004,
            /// <summary>絶対温度注意（要求値監視機能2）</summary>
            AbsoluteCaution = 0x0008,
            /// <summary>偏差温度異常（要求値監視機能3）</summary>
            DifWarning = 0x0010,
            /// <summary>偏差温度注意（要求値監視機能4）</summary>
            DifCaution = 0x0020,
            /// <summary>内部温度接近</summary>
            InternalPreWarning = 0x0040,
            /// <summary>内部温度注意接近</summary>
            InternalPreCaution = 0x0080,
            /// <summary>絶対温度接近</summary>
            AbsolutePreWarning = 0x0100,
            /// <summary>絶対温度注意接近</summary>
            AbsolutePreCaution = 0x0200,
        }




        /// <summary>データ情報数</summary>
        public const UInt16 WORD_NUM = 4;

        /// <summary>書き込みデータの先頭アドレス</summary>
        public const UInt16 OFFSET_ADR_BASE = 1;

        /// <summary>センサNo</summary>
        public string SensorNo { get; set; }

        /// <summary>状態（フラグ）</summary>
        public StatusBit Status { get; set; }

        /// <summary>
        /// Second status word, read through CautionStatusBit.
        /// </summary>
        public CautionStatusBit CautionStatus { get; set; }

        /// <summary>
        /// Signed raw values from words 2 and 3; the constructor resets both to 0.
        /// </summary>
        public Int16 CurTemp { get; set; }

        public Int16 MaxTemp { get; set; }

        /// <summary>CAN通信エラー発生</summary>
        public bool IsComError { get { return (this.Status & StatusBit.ComError) == StatusBit.ComError; } }

        /// <summary>センサ配置異常発生</summary>
        public bool IsPosDevError { get { return (this.Status & StatusBit.PosDevError) == StatusBit.PosDevError; } }

        /// <summary>センサ値異常発生</summary>
        public bool IsTempRangeError { get { return (this.Status & StatusBit.TempRangeError) == StatusBit.TempRangeError; } }
        /// <summary>センサ機種登録状態不一致発生</summary>
        public bool IsKindError { get { return (this.Status & StatusBit.KindError) == StatusBit.KindError; } }

        /// <summary>
        /// True when any of the four error bits is set; the monitoring and sensor-kind bits do not
        /// count.
        /// </summary>
        public bool IsError { get { if (this.IsComError || this.IsPosDevError || this.IsTempRangeError || this.IsKindError) { return true; } return false; } }

        public K6pmConstants.CautionStatus CautionAggregatedStatus
        {
            get
            {
                // Groups are checked in this order and the first match wins: caution, pre-caution,
                // warning, pre-warning. Example: 0x0012 (InternalCaution | DifWarning) gives
                // Caution, and 0x0041 (InternalWarning | InternalPreWarning) gives Warning.
                var caution = CautionStatusBit.InternalCaution | CautionStatusBit.AbsoluteCaution | CautionStatusBit.DifCaution;
                if((this.CautionStatus & caution) != 0)
                {
                    return K6pmConstants.CautionStatus.Caution;
                }

                var precaution = CautionStatusBit.InternalPreCaution | CautionStatusBit.AbsolutePreCaution;
                if ((this.CautionStatus & precaution) != 0)
                {
                    return K6pmConstants.CautionStatus.PreCaution;
                }

                var warning = CautionStatusBit.InternalWarning | CautionStatusBit.AbsoluteWarning | CautionStatusBit.DifWarning;
                if ((this.CautionStatus & warning) != 0)
                {
                    return K6pmConstants.CautionStatus.Warning;
                }

                var preWarning = CautionStatusBit.InternalPreWarning | CautionStatusBit.AbsolutePreWarning;
                if ((this.CautionStatus & preWarning) != 0)
                {
                    return K6pmConstants.CautionStatus.PreWarning;
                }

                // Reached when the word is zero or holds only bits outside the ten defined flags.
                return K6pmConstants.CautionStatus.None;
            }
        }

        /// <summary>
        /// 通信状態
        /// </summary>
        public K6pmConstants.ComStatus ComStatus
        {
            get
            {
                // Only the CAN communication bit decides this; the other error bits leave it
                // Normal.
                if (this.IsComError)
                    return K6pmConstants.ComStatus.Error;

                return K6pmConstants.ComStatus.Normal;
            }
        }
        /// <summary>
        /// センサ状態
        /// </summary>
        public K6pmConstants.SensorStatus SensorStatusNonComErr
        {
            get
            {
                // Ranks the non-communication errors (kind, then value range, then placement) and
                // ignores ComError, so a sensor with only a communication error reports None.
                if (this.IsKindError)
                    return K6pmConstants.SensorStatus.KindError;

                if (this.IsTempRangeError)
                    return K6pmConstants.SensorStatus.TempRangeError;

                if (this.IsPosDevError)
                    return K6pmConstants.SensorStatus.PosDevError;

                return K6pmConstants.SensorStatus.None;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">デバイスNo</param>
        public SensorStatus(string dNo, string sNo) : base(dNo)
        {
            this.SensorNo = sNo;

            // Same address rule as SegmentTemp but with base 1: sensor 1 starts at 1 + 16 = 17 and
            // sensor 2 at 1281.
            var iSNo = ushort.Parse(sNo) - 1;
            this.OffsetAddress = (ushort)(OFFSET_ADR_BASE + (1280 * iSNo));
            if (iSNo == 0)
            {
                // 1番目はCAN通信エラー/設定モード/センサ機種情報分足りないアドレスがある
                this.OffsetAddress += 16;
            }

            this.WordNum = WORD_NUM;
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Monitor;

            this.Status = StatusBit.None;
            this.CautionStatus = CautionStatusBit.None;
            this.CurTemp = 0;
            this.MaxTemp = 0;
        }

        /// <summary>
        /// 送信したデータク変換
        /// </summary>
        /// <returns>送信するデータ</returns>
        public override byte[] CnvObjectToSndData()
        {
            return null;
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(byte[] data)
        {
            if (data != null)
            {
                // Words are read at byte offsets 0, 2, 4 and 6, so the reply needs 8 bytes.
                this.Status = (StatusBit)this.byteToUInt16(data, 0);
                // A sensor counts as valid when either sensor-kind bit is set, so status 0x0001
                // (monitored only) marks it invalid. This overwrites any validity set earlier by
                // SensorStatusList.SetSensorRegStatus.
                this.IsValid = ((this.Status & (StatusBit.SensorKind1 | StatusBit.SensorKind2)) != 0);
                this.CautionStatus = (CautionStatusBit)this.byteToUInt16(data, 2);
                this.CurTemp = (Int16)this.byteToUInt16(data, 4);
                this.MaxTemp = (Int16)this.byteToUInt16(data, 6);
            }
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(ushort[] data)
        {
            if (data != null)
            {
                // Same word order as the byte overload; data needs at least 4 elements or indexing
                // throws.
                this.Status = (StatusBit)data[0];
                this.IsValid = ((this.Status & (StatusBit.SensorKind1 | StatusBit.SensorKind2)) != 0);
                this.CautionStatus = (CautionStatusBit)data[1];
                this.CurTemp = (Int16)data[2];
                this.MaxTemp = (Int16)data[3];
            }
        }
    }

    /// <summary>
    /// センサ情報
    /// </summary>
    public class SensorStatusList : ComDataBase
    {
        public List<SensorStatus> StatusList { get; set; }

        /// <summary>
        /// Looks up by position: sensor number n reads the IsValid of the n-th configured sensor,
        /// and numbers past the list give false.
        /// </summary>
        public bool this[string sensorNo]
        {
            get
            {
                var iNo = int.Parse(sensorNo) - 1;
                if (iNo >= this.StatusList.Count)
                    return false;
                return this.StatusList[iNo].IsValid;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo"></param>
        public SensorStatusList(string dNo, List<MonitoringDevice.K6PM.SensorInfo> lstSensorInfo) : base(dNo)
        {
            // One status request per configured sensor, in the order of lstSensorInfo, which is
            // the order the indexer and SetSensorRegStatus rely on.
            this.StatusList = new List<SensorStatus>();

            foreach (var sensorInfo in lstSensorInfo)
            {
                this.StatusList.Add(new SensorStatus(dNo, sensorInfo.No));
            }
        }
        /// <summary>
        /// Returns every request, valid or not; SegmentTempList uses this list's indexer to filter
        /// its own requests.
        /// </summary>
        public override IEnumerable<ComDataBase> GetComDataList(object? param = null)
        {
            return this.StatusList;
        }

        /// <summary>
        /// 集計情報取得
        /// </summary>
        public K6pmConstants.SensorStatus GetAggregatedStatus(StatusErrorKind kind = StatusErrorKind.All)
        {
            // Only sensors marked valid are considered, and kind selects which error types count.
            // The ranking is communication, kind, value range, then placement. Example: with kind
            // NonPosDevError (0x0d), a sensor with only a placement error contributes nothing, so
            // the result is None.
            var sensorStatus = K6pmConstants.SensorStatus.None;

            // Flags are gathered across all valid sensors first, so the ranking below applies to
            // the whole list rather than to the first sensor found.
            bool isComErr = false;
            bool isKndErr = false;
            bool isTmpErr = false;
            bool isPosErr = false;

            foreach (var status in this.StatusList)
            {
                if (status.IsValid)
                {
                    // StatusErrorKind has its own bit values, separate from StatusBit's, so the
                    // mask is tested here and the sensor's bit is tested through its Is...Error
                    // properties.
                    if ((kind & StatusErrorKind.ComError) == StatusErrorKind.ComError && status.IsComError) isComErr = true;
                    if ((kind & StatusErrorKind.KindError) == StatusErrorKind.KindError && status.IsKindError) isKndErr = true;
                    if ((kind & StatusErrorKind.TempRangeError) == StatusErrorKind.TempRangeError && status.IsTempRangeError) isTmpErr = true;
                    if ((kind & StatusErrorKind.PosDevError) == StatusErrorKind.PosDevError && status.IsPosDevError) isPosErr = true;
                }
            }

            // 優先順に分類を決定する
            if (isComErr)
            {
                sensorStatus = K6pmConstants.SensorStatus.ComError;
            }
            else if (isKndErr)
            {
                sensorStatus = K6pmConstants.SensorStatus.KindError;
            }
            else if (isTmpErr)
            {
                sensorStatus = K6pmConstants.SensorStatus.TempRangeError;
            }
            else if (isPosErr)
            {
                sensorStatus = K6pmConstants.SensorStatus.PosDevError;
            }

            return sensorStatus;
        }

        /// <summary>
        /// センサ注意状態
        /// </summary>
        /// <returns></returns>
        public K6pmConstants.CautionStatus GetCautionAggregatedStatus()
        {
            // Uses each valid sensor's CautionAggregatedStatus, which is already reduced to one
            // level, and ranks across sensors in the same order: caution over pre-caution over
            // warning over pre-warning. With no valid sensors the result is None.
            var cautionStatus = K6pmConstants.CautionStatus.None;

            bool isWarning = false;
            bool isPreWarning = false;
            bool isCaution = false;
            bool isPreCaution = false;

            foreach (var status in this.StatusList)
            {
                if (status.IsValid)
                {
                    // CautionAggregatedStatus is computed again from the current flags on each
                    // access.
                    if (status.CautionAggregatedStatus == K6pmConstants.CautionStatus.Caution) isCaution = true;
                    if (status.CautionAggregatedStatus == K6pmConstants.CautionStatus.PreCaution) isPreCaution = true;
                    if (status.CautionAggregatedStatus == K6pmConstants.CautionStatus.Warning) isWarning = true;
                    if (status.CautionAggregatedStatus == K6pmConstants.CautionStatus.PreWarning) isPreWarning = true;
                }
            }

            // 優先順に分類を決定する
            if (isCaution)
            {
                cautionStatus = K6pmConstants.CautionStatus.Caution;
            }
            else if (isPreCaution)
            {
                cautionStatus = K6pmConstants.CautionStatus.PreCaution;
            }
            else if (isWarning)
            {
                cautionStatus = K6pmConstants.CautionStatus.Warning;
            }
            else if (isPreWarning)
            {
                cautionStatus = K6pmConstants.CautionStatus.PreWarning;
            }

            return cautionStatus;
        }


        /// <summary>
        /// センサ有効判断
        /// </summary>
        /// <param name="regSt">センサ有効情報</param>
        public void SetSensorRegStatus(SensorKindReg regSt)
        {
            // A null table leaves every validity flag as it is.
            if (regSt is null) return;

            // Copies flags by position up to the shorter list; sensors beyond the registration
            // table keep their current validity. A later receive computes IsValid again from the
            // status bits, so whichever runs last decides.
            for (int i = 0; i < regSt.RegStatusList.Count && i < this.StatusList.Count; i++)
            {
                this.StatusList[i].IsValid = regSt.RegStatusList[i];
            }
        }

        /// <summary>
        /// Selector for GetAggregatedStatus: All (0x0f) covers the four kinds, and NonPosDevError
        /// (0x0d) is All without PosDevError (0x02).
        /// </summary>
        [Flags]
        public enum StatusErrorKind
        {
            None = 0x00,
            ComError = 0x01,
            PosDevError = 0x02,
            TempRangeError = 0x04,
            KindError = 0x08,
            All = 0x0f,
            NonPosDevError = 0x0d,
        }
    }
}
