namespace DDTool.Domain.MonitoringDevice.KM
{
    /// <summary>
    /// KM用変数アドレス定義クラス。
    /// </summary>
    public enum KmVariableAddress
    {
        // リードオンリー

        DeviceCode = 0xC002,    //《1》「デバイスコード」的内部変数名(No.49154)
        MajorRevision = 0xC003, //《1》「メジャーリビジョン」的内部変数名(No.49155)
        DeviceCode1_JAN = 0xC01A, //《2》「機種コード1」的内部変数名(No.49178)
        IpAddress_Upper = 0xC200, //《3》「本機のIPアドレス上位」的内部変数名(No.49664)
        Subnetmask_Upper = 0xC202, //《4》「サブネットマスク上位」的内部変数名(No.49666)

        // ライトオンリー・リードライト

        PhaseAndWireType = 0x2000,         //《3》 「相・線式設定」的内部変数名(No.8192)
        CircuitBOnOff = 0x2300,            //《3》 「回路B ON/OFF」的内部変数名(No.8960)
        CircuitCOnOff = 0x2302,            //《4》 「回路C ON/OFF」的内部変数名(No.8962)
        CircuitDOnOff = 0x2304,            //《5》 「回路D ON/OFF」的内部変数名(No.8964)
        VoltageSelected = 0x2012,          //《7》 「電圧選択」的内部変数名(No.8210)
        CtType = 0x2018,                   //《8》 「CT 種別」的内部変数名(No.8216)
        VtRatio = 0x220E,                  //《9》 「VT比」的内部変数名(No.8718)
        TariffOnOff = 0x221A,              //《10》「時間帯別積算 ON/OFF」的内部変数名(No.8730)
        ConversionFactor = 0x2210,         //《11》「比例定数」的内部変数名(No.8720)
        StatusInfo = 0x2408,               //《12》「ステータス情報」的内部変数名(No.9224)
        OperationOrder = 0xFFFF,           //《13》「操作オーダー」的内部変数名
    }
}
