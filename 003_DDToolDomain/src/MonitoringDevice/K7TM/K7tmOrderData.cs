/*
 * Command words; NormalOrder, _1CHExecute and LogUpdateStop all equal 1, so switches and ToString
 * cannot tell them apart.
 */
namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public enum K7tmOrderData : int
    {
        Default = 0x00000000,
        NormalOrder = 0x00000001,
        _1CHExecute = 0x00000001,
        _2CHExecute = 0x00000002,
        AllCHExecute = 0x0000000FF,
        NextCH = 0x00001000,

        LogUpdateStop = 0x00000001,
        LogUpdateStart = 0x00000101
    }
}
