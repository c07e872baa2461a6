/*
 * NONE is 0 and the rest follow declaration order, ending with All.
 */
namespace DDTool.Domain.MonitoringDevice;

public enum Models
{
    NONE,
    K7DD,
    K6PM,
    K6CM,
    K7TM,
    K7GE,
    KM,
    All,
}
