/*
 * Maps KM measurement items to fixed numeric indexes, grouped into instantaneous readings from
 * 0x0000, energy totals from 0x0200, and conversion values from 0x0300. Within each block
 * consecutive entries step by 2, so an item's index is its block start plus twice its position;
 * for example ActivePower is the ninth item and sits at 0x0000 + 2×8 = 0x0010. The numbers are the
 * contract, so renaming a member is harmless but changing a value changes the index it stands for.
 */
namespace DDTool.Domain.MonitoringDevice.KM
{
    /// <summary>
    /// KM用特性定義クラス。
    /// </summary>
    public enum KmFeaturesIndexes
    {
        // 瞬時

        Voltage1 = 0X0000,                                  /*《1》》「電圧 R」的内部変数名 */
        /// <summary>
        /// No index in 0x0000 to 0x0018 is skipped, so a new instantaneous item cannot fit between
        /// existing ones without moving later values.
        /// </summary>
        Voltage2 = 0X0002,                                  /*《1》》「電圧 T」的内部変数名 */
        Voltage3 = 0X0004,                                  /*《1》》「電圧 S」的内部変数名 */
        Current1 = 0X0006,                                  /*《1》》「電流 R」的内部変数名 */
        Current2 = 0X0008,                                  /*《1》》「電流 S」的内部変数名 */
        Current3 = 0X000A,                                  /*《1》》「電流 T」的内部変数名 */
        PowerFactor = 0X000C,                               /*《1》》「力率」的内部変数名 */
        Frequency = 0X000E,                                 /*《1》》「周波数」的内部変数名 */
        ActivePower = 0X0010,                               /*《1》》「有効電力」的内部変数名 */
        ReactivePower = 0X0012,                             /*《1》》「無効電力」的内部変数名 */
        Voltage1to2 = 0X0014,                               /*《1》》「線間電圧 RT」的内部変数名 */
        Voltage1to3 = 0X0016,                               /*《1》》「線間電圧 RS」的内部変数名 */
        /// <summary>
        /// Voltage2to3 at 0x0018 is the last instantaneous index; the energy group does not begin
        /// until 0x0200, leaving the range between unused by this enum.
        /// </summary>
        Voltage2to3 = 0X0018,                               /*《1》》「線間電圧 TS 」的内部変数名 */

        // 積算

        ActiveEnergy_Import_NotResettable_Wh = 0X0200,      /*《2》　「正方積算値(非リセットDD用)」的内部変数名 */
        ActiveEnergy_Export_NotResettable_Wh = 0X0202,      /*《2》　「負方積算値(非リセットDD用)」的内部変数名 */
        ReactiveEnergy_Import_NotResettable_Varh = 0X0204,  /*《2》　「無効電力積算値(非リセットDD用)」的内部変数名 */
        ReactiveEnergy_Export_NotResettable_Varh = 0X0206,  /*《2》　「進相無効電力積算値(非リセットDD用)」的内部変数名 */
        CumulativeTotalReactivePower_NotResettable_Varh = 0X0208,     /*《2》　「残造無効電力積算値(非リセットDD用)」的内部変数名 */
        T1ActiveEnergy_Import_NotResettable_Wh = 0X020A,    /*《2》　「正方積算値T1(非リセットDD用)」的内部変数名 */
        T2ActiveEnergy_Import_NotResettable_Wh = 0X020C,    /*《2》　「正方積算値T2(非リセットDD用)」的内部変数名 */
        T3ActiveEnergy_Import_NotResettable_Wh = 0X020E,    /*《2》　「正方積算値T3(非リセットDD用)」的内部変数名 */
        T4ActiveEnergy_Import_NotResettable_Wh = 0X0210,    /*《2》　「正方積算値T4(非リセットDD用)」的内部変数名 */
        /// <summary>
        /// The kWh block repeats the Wh block's nine items in the same order, each offset by 0x20;
        /// for example 0x0200 + 0x20 = 0x0220 for the import total.
        /// </summary>
        ActiveEnergy_Import_NotResettable_kWh = 0X0220,     /*《3》　「正方積算値(非リセットDD用)」的内部変数名 */
        ActiveEnergy_Export_NotResettable_kWh = 0X0222,     /*《3》　「負方積算値(非リセットDD用)」的内部変数名 */
        ReactiveEnergy_Import_NotResettable_kVarh = 0X0224, /*《3》　「無効電力積算値(非リセットDD用)」的内部変数名 */
        ReactiveEnergy_Export_NotResettable_kVarh = 0X0226, /*《3》　「進相無効電力積算値(非リセットDD用)」的内部変数名 */
        CumulativeTotalReactivePower_NotResettable_kVarh = 0X0228,    /*《3》　「残造無効電力積算値(非リセットDD用)」的内部変数名 */
        T1ActiveEnergy_Import_NotResettable_kWh = 0X022A,   /*《3》　「正方積算値T1(非リセットDD用)」的内部変数名 */
        T2ActiveEnergy_Import_NotResettable_kWh = 0X022C,   /*《3》　「正方積算値T2(非リセットDD用)」的内部変数名 */
        T3ActiveEnergy_Import_NotResettable_kWh = 0X022E,   /*《3》　「正方積算値T3(非リセットDD用)」的内部変数名 */
        /// <summary>
        /// T4 kWh at 0x0230 ends the block, nine entries after 0x0220.
        /// </summary>
        T4ActiveEnergy_Import_NotResettable_kWh = 0X0230,   /*《3》　「正方積算値T4(非リセットDD用)」的内部変数名 */

        /// <summary>
        /// The resettable blocks repeat the non-resettable ones offset by 0x40, so
        /// ActiveEnergy_Import_Resettable_Wh is 0x0200 + 0x40 = 0x0240 and its kWh form is 0x0240 +
        /// 0x20 = 0x0260.
        /// </summary>
        ActiveEnergy_Import_Resettable_Wh = 0X0240,         /*《2》　「正方積算値(リセットDD用)」的内部変数名 */
        ActiveEnergy_Export_Resettable_Wh = 0X0242,         /*《2》　「負方積算値(リセットDD用)」的内部変数名 */
        ReactiveEnergy_Import_Resettable_Varh = 0X0244,     /*《2》　「無効電力積算値(リセットDD用)」的内部変数名 */
        ReactiveEnergy_Export_Resettable_Varh = 0X0246,     /*《2》　「進相無効電力積算値(リセットDD用)」的内部変数名 */
        CumulativeTotalReactivePower_Resettable_Varh = 0X0248,        /*《2》　「残造無効電力積算値(リセットDD用)」的内部変数名 */
        T1ActiveEnergy_Import_Resettable_Wh = 0X024A,       /*《2》　「正方積算値T1(リセットDD用)」的内部変数名 */
        T2ActiveEnergy_Import_Resettable_Wh = 0X024C,       /*《2》　「正方積算値T2(リセットDD用)」的内部変数名 */
        T3ActiveEnergy_Import_Resettable_Wh = 0X024E,       /*《2》　「正方積算値T3(リセットDD用)」的内部変数名 */
        T4ActiveEnergy_Import_Resettable_Wh = 0X0250,       /*《2》　「正方積算値T4(リセットDD用)」的内部変数名 */
        ActiveEnergy_Import_Resettable_kWh = 0X0260,        /*《3》　「正方積算値(リセットDD用)」的内部変数名 */
        ActiveEnergy_Export_Resettable_kWh = 0X0262,        /*《3》　「負方積算値(リセットDD用)」的内部変数名 */
        ReactiveEnergy_Import_Resettable_kVarh = 0X0264,    /*《3》　「無効電力積算値(リセットDD用)」的内部変数名 */
        ReactiveEnergy_Export_Resettable_kVarh = 0X0266,    /*《3》　「進相無効電力積算値(リセットDD用)」的内部変数名 */
        CumulativeTotalReactivePower_Resettable_kVarh = 0X0268,       /*《3》　「残造無効電力積算値(リセットDD用)」的内部変数名 */
        T1ActiveEnergy_Import_Resettable_kWh = 0X026A,      /*《3》　「正方積算値T1(リセットDD用)」的内部変数名 */
        T2ActiveEnergy_Import_Resettable_kWh = 0X026C,      /*《3》　「正方積算値T2(リセットDD用)」的内部変数名 */
        T3ActiveEnergy_Import_Resettable_kWh = 0X026E,      /*《3》　「正方積算値T3(リセットDD用)」的内部変数名 */
        T4ActiveEnergy_Import_Resettable_kWh = 0X0270,      /*《3》　「正方積算値T4(リセットDD用)」的内部変数名 */

        // 他

        ConversionValue_1000times = 0X300,  /*《4》　「換算値(1000倍)」的内部変数名(No.768) */
        /// <summary>
        /// 0x302 is 770 in decimal, matching the number in its comment, as 0x300 is 768 for the
        /// entry above.
        /// </summary>
        ConversionValue_0_001times = 0X302, /*《4》　「換算値(0.001倍)」的内部変数名(No.770) */
    }
}
