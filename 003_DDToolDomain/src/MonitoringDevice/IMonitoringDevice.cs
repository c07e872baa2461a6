/*
 * Common shape of a monitored device: identity and version text, a settable IPAddress with a
 * read-only text form, timestamps and logging targets, completion flags for each settings group,
 * alarm state, and methods that fill in default values.
 */
using DDTool.Domain.Communication.K6PM;
using System.Net;

namespace DDTool.Domain.MonitoringDevice;

public interface IMonitoringDevice
{
    /// <summary>
    /// ID 
    /// </summary>
    public Guid Id { get; }

    /// <summary> 
    /// 型式名
    /// </summary> 
    public string ModelName { get; }

    /// <summary> 
    /// タイプ盤 
    /// </summary> 
    public string Type { get; }

    /// <summary>
    /// バージョン
    /// </summary>
    public string Version { get; }

    /// <summary>
    /// IPアドレス 
    /// </summary>
    IPAddress IpAddress { get; set; }

    /// <summary>
    /// IPアドレス文字列
    /// </summary>
    string IpAddressText { get; }

    /// <summary>
    /// 計測タイムスタンプ 
    /// </summary>
    List<DateTime> TimeStamps { get; }

    /// <summary>
    /// モニタリングターゲット機能 
    /// </summary>
    IReadOnlyList<LoggingParameter> LoggingTargetFeatures { get; }

    /// <summary>
    /// Only this completion flag is read-only; the communication, initial, trigger and alarm flags
    /// all have setters.
    /// </summary>
    bool IsBasicSettingsCompleted { get; }

    bool IsCommunicationSettingsCompleted { get; set; }

    bool IsInitialSettingsCompleted { get; set; }

    bool IsTriggerSettingsCompleted { get; set; }

    bool IsAlarmSettingsCompleted { get; set; }

    string LowerAlarmExpression { get; }

    string HigherAlarmExpression { get; }

    bool LowerAlarmRaised { get; }

    bool HigherAlarmRaised { get; }

    bool AlarmIndicatorBlinking { get; }

    bool IsDisconnected { get; set; }

    /// <summary>
    /// Version has no setter, so within this interface this method is the way to change it, from
    /// numeric major and minor revisions.
    /// </summary>
    void SetVersion(uint majorRevision, uint minorRevision);

    bool SetDefaultValuesToCommunicationSettings();

    bool SetDefaultValuesToInitialSettings();

    bool SetDefaultValuesToTriggerSettings();


}
