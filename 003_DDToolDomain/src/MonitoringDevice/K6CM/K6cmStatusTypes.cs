/*
 * Members of different models reuse 6, 10 and 14, so a number alone doesn't identify its name.
 */
namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmStatusTypes
    {
        MainBody = 3,
        Current = 6,
        DegradationLevel1 = 10,
        DegradationLevel2 = 14,
        Acceleration = 6,
        Velocity = 10,
        MotorTemperature = 14,
        TemperatureGap = 18,
        InsulationResistance = 6,
        I0r = 10,
        I0c = 14,
    }
}
