namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public enum K7geFeaturesIndexes
    {
        Null = -1,
        V_RMS,                                   // V-RMS
        V_PeakPlus,                              // V Peak+
        V_PeakMinus,                             // V Peak-
        V_Unb,                                   // Vunb
        V_Fnd,                                   // Vfnd
        V_THD,                                   // V-THD

        I_RMS,                                   // I-RMS
        I_PeakPlus,                              // I Peak+
        I_PeakMinus,                             // I Peak-
        I_Unb,                                   // Iunb
        I_Fnd,                                   // Ifnd
        I_0_5,                                   // I0.5
        I_1_5,                                   // I1.5
        I_2,                                     // I2
        I_2_5,                                   // I2.5
        I_3,                                     // I3
        I_THD = 0x88,                           // I-THD
        P_Act,                                   // P-Act
        P_React,                                 // P-React
        P_Aprnt,                                 // P-Aprnt
        PF,                                      // PF
        FREQ,                                   // FREQ
        CH1MeasurementValue = 0x04,              // CH1 Measurement Value
        CH1Status = 0x05                         // CH1 Status
    }
}
