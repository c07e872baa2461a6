/*
 * Works out alarm thresholds from one reference sensor's readings, using default limits, offsets
 * and ratios that depend on the temperature unit. The unit is fixed at construction, and each
 * calculation builds a fresh Const for it, so the two methods share no other state and may be
 * called in any order. CalcSeg takes a baseline tmax + (tas − tamax), moves it toward the limits
 * Tws and Tcs by the ratios Aw and Ac, clamps the result to zero and the limit, and then derives
 * differentials from tas. CalcSensor adds fixed offsets to tas and clamps the result to zero and
 * Ts_limit.
 */
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// 警報しきい値の自動算出
    /// </summary>
    public class AutoCalcThreshold
    {
        /// <summary>
        /// The unit chosen at construction; each calculation uses it to pick the Celsius or
        /// Fahrenheit set of constants.
        /// </summary>
        private readonly TemperatureUnitRange unitType;

        /// <summary>
        /// Holds one set of defaults for a unit. The ratios Aw and Ac have no unit, so they match
        /// in both sets, while the temperature limits and offsets differ.
        /// </summary>
        public struct Const
        {
            /// <summary>
            /// 設定項目名="SetTWS"
            /// 説明    ="内部温度警報Ⅱ(単位変更対応)"
            /// 初期値  ="100.0" or "212.0"
            /// Min値   ="0.0"
            /// Max値   ="500.0" or '900.0'
            /// 刻み幅  ="1.0"
            /// </summary>
            private const double TWS_UNIT_C = 100.0;
            private const double TWS_UNIT_F = 212.0;

            /// <summary>
            /// 設定項目名="SetTCS"
            /// 説明    ="現在温度警報Ⅱ(単位変更対応)"
            /// 初期値  ="100.0" or "212.0"
            /// Min値   ="0.0"
            /// Max値   ="500.0" or '900.0'
            /// 刻み幅  ="1.0"
            /// </summary>
            private const double TCS_UNIT_C = 100.0;
            private const double TCS_UNIT_F = 212.0;

            /// <summary>
            ///	設定項目名="SetTAWoff"
            /// 説明    ="内部温度警報対応オフセット(単位変更対応)"
            /// 初期値  ="10.0" or "18.0"
            /// Min値   ="0.0"
            /// Max値   ="50.0" or '90.0'
            /// 刻み幅  ="1.0"
            /// </summary>
            private const double TAW_OFF_UNIT_C = 10.0;
            private const double TAW_OFF_UNIT_F = 18.0;

            /// <summary>
            /// 設定項目名="SetTACoff"
            /// 説明    ="現在温度警報対応オフセット(単位変更対応)"
            /// 初期値  ="5.0" or "9.0"
            /// Min値   ="0.0"
            /// Max値   ="50.0" or '90.0'
            /// 刻み幅  ="1.0"
            /// </summary>
            private const double TAC_OFF_UNIT_C = 5.0;
            private const double TAC_OFF_UNIT_F = 9.0;

            /// <summary>
            /// 設定項目名="SetAw"
            /// 説明    ="内部温度警報対応比率"
            /// 初期値  ="0.5"
            /// Min値   ="0.0"
            /// Max値   ="1.0"
            /// 刻み幅  ="0.1"
            /// </summary>
            private const double AW_UNIT_C = 0.5;
            private const double AW_UNIT_F = 0.5;

            /// <summary>
            /// 設定項目名="SetAc"
            /// 説明    ="現在温度警報対応比率"
            /// 初期値  ="0.1"
            /// Min値   ="0.0"
            /// Max値   ="0.9"
            /// 刻み幅  ="0.1"
            /// </summary>
            private const double AC_UNIT_C = 0.1;
            private const double AC_UNIT_F = 0.1;

            /// <summary>
            /// 設定項目名="Ts_Limit"
            /// 説明    ="予測到達温度算出 温度差上限値(単位変更対応)"
            /// 初期値  ="55.0" or "131.0"
            /// Min値   ="0.0"
            /// Max値   ="500.0" or '900.0'
            /// 刻み幅  ="1.0"
            /// </summary>
            private const double TS_LIMIT_UNIT_C = 55.0;
            private const double TS_LIMIT_UNIT_F = 131.0;

            public double Tws;  //内部温度警報Ⅱ
            public double Tcs;  //現在温度警報Ⅱ
            public double Taw_off;  //内部温度警報対応オフセット
            public double Tac_off;  //現在温度警報対応オフセット

            public double Aw;       //内部温度警報対応比率
            public double Ac;       //現在温度警報対応比率

            public double Ts_limit; //温度差上限値

            /// <summary>
            /// Only Celcius selects the first set; every other value of the enum falls through to
            /// the Fahrenheit set.
            /// </summary>
            public Const(TemperatureUnitRange kind)
            {
                if (kind == TemperatureUnitRange.Celcius)
                {
                    Tws = TWS_UNIT_C;
                    Tcs = TCS_UNIT_C;
                    Taw_off = TAW_OFF_UNIT_C;
                    Tac_off = TAC_OFF_UNIT_C;
                    Aw = AW_UNIT_C;
                    Ac = AC_UNIT_C;
                    Ts_limit = TS_LIMIT_UNIT_C;
                }
                else
                {
                    Tws = TWS_UNIT_F;
                    Tcs = TCS_UNIT_F;
                    Taw_off = TAW_OFF_UNIT_F;
                    Tac_off = TAC_OFF_UNIT_F;
                    Aw = AW_UNIT_F;
                    Ac = AC_UNIT_F;
                    Ts_limit = TS_LIMIT_UNIT_F;
                }
            }
        }

        public AutoCalcThreshold(TemperatureUnitRange kind)
        {
            unitType = kind;
        }

        /// <summary>
        /// （分解器定格温度管理用装置警報設定値用）しきい値⾃動算出
        ///                                               Ver2024/12/25
        /// </summary>
        /// <param name="tas">基準センサ（分解器④）設定要求温度警報差温値 </param>
        /// <param name="tmax">基準センサ（分解器④）設定要求温度警報現在温度値</param>
        /// <param name="tamax">基準センサ（分解器④）の周囲温度値</param>
        /// <param name="tth_wt">算出結果設定要求温度警報現在温度値（注意警報温度）</param>
        /// <param name="tth_ct">算出結果要求温度警報現在温度値（異常警報温度）</param>
        /// <param name="tth_wd">算出結果注意警報差温値（注意警報差温）</param>
        /// <param name="tth_cd">算出結果異常警報差温値（異常警報差温）</param>
        public void CalcSeg(double tas, double tmax, double tamax,
            out double tth_wt, out double tth_ct, out double tth_wd, out double tth_cd)
        {
            // A new set of constants is built on each call, so a change to the constants takes
            // effect on the next call.
            var assignedConst = new Const(unitType);

            //計算処理
            tth_wt = (assignedConst.Tws - (tmax + (tas - tamax))) * assignedConst.Aw + (tmax + (tas - tamax));
            // Example in Celsius with tas=40, tmax=60, tamax=30: the baseline is 60+(40−30)=70,
            // and tth_wt=(100−70)*0.5+70=85, which stays below Tws. With Aw in [0,1] the result
            // lies between the baseline and Tws, so this clamp only acts when the baseline is
            // above Tws: a baseline of 120 gives (100−120)*0.5+120=110, which is cut to 100.
            if (tth_wt > assignedConst.Tws)
            {
                tth_wt = assignedConst.Tws;
            }
            else if (tth_wt < 0)
            {
                tth_wt = 0;
            }
            // The same blend uses Tcs and the smaller ratio Ac, so it stays closer to the
            // baseline: with the numbers above, (100−70)*0.1+70=73.
            tth_ct = (assignedConst.Tcs - (tmax + (tas - tamax))) * assignedConst.Ac + (tmax + (tas - tamax));
            if (tth_ct > assignedConst.Tcs)
            {
                tth_ct = assignedConst.Tcs;
            }
            else if (tth_ct < 0)
            {
                tth_ct = 0;
            }
            // The differential is the threshold above tas: 85−40=45 for the warning and 73−40=33
            // for the critical alarm in the example above.
            tth_wd = tth_wt - tas;
            // When tas reaches or passes the threshold, the result is floored to 0.1 rather than
            // 0, so the differential is always positive.
            if (tth_wd <= 0)
            {
                tth_wd = 0.1;
            }
            tth_cd = tth_ct - tas;
            if (tth_cd <= 0)
            {
                tth_cd = 0.1;
            }
        }

        /// <summary>
        /// （分解器定格温度管理用装置警報設定値用）しきい値⾃動算出
        ///                                               Ver2024/12/25
        /// </summary>
        /// <param name="tas">基準センサ（分解器④）設定要求温度警報差温値 </param>
        /// <param name="tth_wa">算出結果注意警報現在温度値（注意警報絶対値）</param>
        /// <param name="tth_ca">算出結果異常警要求温度警報現在温度値（異常警報絶対値）</param>
        public void CalcSensor(double tas, out double tth_wa, out double tth_ca)
        {
            var assignedConst = new Const(unitType);

            // Example in Celsius: tas=40 gives 40+10=50 here and 40+5=45 below, both under
            // Ts_limit 55. tas=50 gives 60 here, which is cut to 55, and 55 below. tas=−20 gives
            // −10, which is raised to 0.
            tth_wa = (tas + assignedConst.Taw_off);
            if (tth_wa > assignedConst.Ts_limit)
            {
                tth_wa = assignedConst.Ts_limit;
            }
            else if (tth_wa < 0)
            {
                tth_wa = 0;
            }
            // This is clamped to Ts_limit rather than Tcs, the same as the warning value above.
            tth_ca = (tas + assignedConst.Tac_off);
            if (tth_ca > assignedConst.Ts_limit)
            {
                tth_ca = assignedConst.Ts_limit;
            }
            else if (tth_ca < 0)
            {
                tth_ca = 0;
            }
        }
    }
}
