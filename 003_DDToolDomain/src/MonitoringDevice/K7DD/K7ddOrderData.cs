/*
 * Command words; AllLogStop and AllChannelExecute are both 0xFF and compare equal.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum K7ddOrderData : int
    {
        NormalOrder = 1,
        AllLogStop = 0xFF,
        LogA_AllStart  = 0x1FF,
        LogB_AllStart = 0x2FF,
        AllChannelExecute = 0xFF
    }
}
