using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using System;

namespace CV314_Thermal_Monitor_Tool.Managers.ModbusCom.ComData
{
    /// <summary>
    /// 通信データ : コマンド
    /// </summary>
    public class Command : ComDataBase
    {
        /// <summary>
        /// ワード数
        /// </summary>
        public new const ushort WORD_NUM = 1;

        /// <summary>
        /// コマンドパラメータ0
        /// </summary>
        public const ushort COMMAND_PARAM_0 = 0x0000;

        /// <summary>
        /// コマンドパラメータ1
        /// </summary>
        public const ushort COMMAND_PARAM_1 = 0x0001;

        /// <summary>
        /// コマンドパラメータ2
        /// </summary>
        public const ushort COMMAND_PARAM_2 = 0x0002;

        /// <summary>
        /// パラメータ
        /// </summary>
        public ushort Param { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">データ種別</param>
        /// <param name="param">パラメータ</param>
        /// <param name="kind">コマンド</param>
        public Command(string dNo, K6pmCommandKind kind, ushort param) : base(dNo, (ushort)kind, WORD_NUM)
        {
            Function = ModbusFunctionCodes.Order;
            Type = ComType.Sync;
            Param = param;
        }

        /// <summary>
        /// オブジェクトから送信データに変換
        /// </summary>
        /// <returns>送信データ</returns>
        public override byte[] CnvObjectToSndData()
        {
            byte[] data = new byte[2];
            uInt16ToByte(Param, ref data, 0);

            return data;
        }

        /// <summary>
        /// 受信データからオブジェクトに変換
        /// </summary>
        /// <param name="data">受信データ</param>
        public override void CnvRcvDataToObject(byte[] data)
        {
        }
    }
}
