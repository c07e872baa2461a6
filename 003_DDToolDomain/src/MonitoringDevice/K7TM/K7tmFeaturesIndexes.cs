/*
 * Feature indexes with explicit, non-contiguous numbers; POWER_CR is 0x3A and TEMPERATURE 0x100.
 */
namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public enum K7tmFeaturesIndexes
    {
        RRVCR = 0x00,
        RESV_MSD = 0x01,
        RESV_LSD = 0x02,
        VOLV = 0x03,
        CURV = 0x04,
        POWER = 0x05,
        POWER_CR = 0x3A,
        TEMPERATURE = 0x100
    }
}
