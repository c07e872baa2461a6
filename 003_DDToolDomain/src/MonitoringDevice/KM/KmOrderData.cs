/*
 * Holds the KM operation order codes; each value is a 16-bit number whose low byte is zero.
 */
namespace DDTool.Domain.MonitoringDevice.KM
{
    /// <summary>
    /// KM用オーダーデータ定義クラス。
    /// </summary>
    public enum KmOrderData
    {
        ActiveEnergyReset = 0x0300,

        MeasuremetMode = 0x0400,

        SettingsMode = 0x0700,

        Initialize = 0x0900,

        SoftwareReset = 0x9900,
    }
}
