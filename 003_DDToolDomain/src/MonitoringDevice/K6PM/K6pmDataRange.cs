namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// <para>K6PMのデータの範囲を保持するプロパティをまとめたクラスです。</para>
    /// Class to aggregate properties that hold K6PM's data range.
    /// </summary>
    public static class K6pmDataRange
    {
        #region コマンドパラメータ
        /// <summary>
        /// <para>命令セット1のコマンドパラメータ0のデータ長を表します。</para>
        /// Data length of Command Parameter 0 of modbus.
        /// </summary>
        public static ushort Command_Param_0 = 0;

        /// <summary>
        /// <para>命令セット1のコマンドパラメータ1のデータ長を表します。</para>
        /// Data length of Command Parameter 1 of modbus.
        /// </summary>
        public static ushort Command_Param_1 = 1;

        /// <summary>
        /// <para>命令セット1のコマンドパラメータ2のデータ長を表します。</para>
        /// Data length of Command Parameter 2 of modbus.
        /// </summary>
        public static ushort Command_Param_2 = 2;
        #endregion

        #region マスタユニットステータスリード用のフレームのデータ
        /// <summary>
        /// <para>命令セット2にある製品コードデータ長を表します。</para>
        /// Data length of Product code in Instruction set2;
        /// </summary>
        public static ushort ProductCode = 1;

        /// <summary>
        /// <para>命令セット2にあるファームウェア-メジャーリビジョンのデータ長を表します。</para>
        /// Data length of MajorRevision in Instruction set2;
        /// </summary>
        public static ushort MajorRevision = 2;

        /// <summary>
        /// <para>命令セット2にあるラッチのデータ長を表します。</para>
        /// Data length of AlarmLatch in Instruction set2;
        /// </summary>
        public static ushort AlarmLatch = 5;
        #endregion

        #region ソフトウェアリセットデータ
        /// <summary>
        /// 命令セット3にあるソフトウェアリセットでのデータ
        /// </summary>
        public static ushort SoftwareReset = 1;
        #endregion
    }
}
