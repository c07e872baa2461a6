namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum LogTypes
    {
        /// <summary>
        /// Log A
        /// </summary>
        A,

        /// <summary>
        /// Log B
        /// </summary>
        B,
    }
}
