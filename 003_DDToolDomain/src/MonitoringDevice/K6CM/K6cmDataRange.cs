namespace DDTool.Domain.MonitoringDevice.K6CM;

public static class K6cmDataRange
{
    public static ushort ProductCode = 1;
    public static ushort MajorRevision = 2;
    public static ushort IPAddress = 2;
    public static ushort Command_Param_1 = 1;
    public static ushort SoftwareReset = 1;
    public static ushort MaxMinReset = 1;
    public static ushort NumberOfElementCI2 = 6;
    public static ushort NumberOfElementVB = 8;
    public static ushort NumberOfElementIS = 2;
}
