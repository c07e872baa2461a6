/*
 * Keeps each machine's maintenance logs, one per abnormal condition, in step with its measured
 * data. When normal and abnormal data are both registered, a log is built holding each feature's
 * TTest.Test PValue and a ChangeRateLog per feature; every current data set registered later
 * appends a capture time, an empty memo, a progress value and per-feature change rates with two
 * flags to the logs. Each log also has a file in its abnormal-condition folder, which is exported
 * whole, appended to, reloaded or sent to the recycle bin as events arrive from the project,
 * machine and condition-data services. Entries in a log's lists share an index per capture, so
 * deletions remove that index from each list, and changes are persisted with projectService.Save.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Common.Interface;
using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.DigitalMaintenanceLog;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.Statistics;
using Microsoft.VisualBasic.FileIO;

namespace DDTool.Application.DigitalMaintenanceLog;

/// <summary>
/// 機械閾値ログサービス
/// </summary>
public class DigitalMaintenanceLogService : IDigitalMaintenanceLogService
{
    private readonly IProjectService projectService;
    private readonly IDataFileService dataFileService;
    private readonly IMachineService machineService;
    private readonly IMachineConditionDataService machineConditionDataService;

    /// <summary>
    /// Always reports true, so the interface never blocks an operation of this service.
    /// </summary>
    bool IApplicationService.CanOperate => CanOperate();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="projectService">プロジェクトサービス</param>
    /// <param name="dataFileService">データファイルサービス</param>
    /// <param name="machineService">機械サービス</param>
    /// <param name="machineConditionDataService">機械状態データサービス</param>
    public DigitalMaintenanceLogService(
            IProjectService projectService,
            IDataFileService dataFileService,
            IMachineService machineService,
            IMachineConditionDataService machineConditionDataService)
    {
        this.projectService = projectService;
        // These subscriptions are how the logs follow the project's load and delete requests,
        // abnormal-condition deletion, and registration or removal of normal and abnormal data;
        // the handlers below run on those events.
        this.projectService.DataFileLoadRequest += OnDataFileLoadRequested;
        this.projectService.DataFileDeleteRequest += OnDataFileDeleteRequested;

        this.dataFileService = dataFileService;

        this.machineService = machineService;
        this.machineService.AbnormalConditionDeleted += OnAbnormalConditionDeleted;

        this.machineConditionDataService = machineConditionDataService;
        this.machineConditionDataService.NormalAndAbnormalDataRegistered += OnNormalAndAbnormalDataRegistered;
        this.machineConditionDataService.NormalDataUnregistered += OnNormalDataUnregistered;
        this.machineConditionDataService.AbnormnalDataUnregistered += OnAbnormnalDataUnregistered;
    }

    /// <summary>
    /// ログ対象の機械の一覧を取得する
    /// </summary>
    /// <returns>ログ対象の機械の一覧を返す</returns>
    List<Machine.Machine> IDigitalMaintenanceLogService.GetTargets()
    {
        // A machine is listed at most once, because the inner loop breaks at its first qualifying
        // abnormal condition.
        var result = new List<Machine.Machine>();
        foreach (var machineAndMonitoringDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndMonitoringDevice.Machine.AbnormalConditions.Items)
            {
                if (IsTarget(machineAndMonitoringDevice, abnormal))
                {
                    result.Add(machineAndMonitoringDevice.Machine);
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 指定した機械のログ対象の異常箇所の一覧を取得する
    /// </summary>
    /// <param name="machineId">機械のID</param>
    /// <returns>ログ対象の異常箇所の一覧を返す</returns>
    List<Machine.AbnormalCondition> IDigitalMaintenanceLogService.GetTargets(Guid machineId)
    {
        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
        if (machineAndDevice == null)
        {
            // An unknown machine id gives an empty list rather than null.
            return new();
        }

        return machineAndDevice.Machine.AbnormalConditions.Items
            .Where(x => IsTarget(machineAndDevice, x))
            .ToList();
    }

    /// <summary>
    /// 機械閾値ログを生成する
    /// </summary>
    /// <param name="machineId">機械のID</param>
    /// <param name="data">機械状態を表す生データの集合</param>
    /// <param name="captureDateTime">データが記録された日時</param>
    void IDigitalMaintenanceLogService.CreateLog(
        Guid machineId,
        List<List<short>> data,
        DateTime captureDateTime)
    {
        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine;
        if (machine == null)
        {
            return;
        }

        // Nothing is logged unless the condition-data service accepts the new data, and the
        // project is saved only when a log entry was actually added.
        if (!machineConditionDataService.RegisterCurrentData(machineId, data, captureDateTime))
        {
            return;
        }

        if (TryAddLogByLastData(machine))
        {
            projectService.Save();
        }
    }

    /// <summary>
    /// 機械閾値ログを生成する
    /// </summary>
    /// <param name="machineId">機械のID</param>
    /// <param name="filePath">データファイルのパス</param>
    void IDigitalMaintenanceLogService.CreateLogFromFile(Guid machineId, string filePath)
    {
        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine;
        if (machine == null)
        {
            return;
        }

        // Same flow as CreateLog, except that the current data is read from the file by the
        // condition-data service.
        if (!machineConditionDataService.RegisterCurrentDataFromFile(machineId, filePath))
        {
            return;
        }

        if (TryAddLogByLastData(machine))
        {
            projectService.Save();
        }
    }

    /// <summary>
    /// 機械閾値ログから指定した収集日時のログを削除する
    /// </summary>
    /// <param name="machineId">機械のID</param>
    /// <param name="abnormalId">異常箇所のID</param>
    /// <param name="captureDateTime">収集日時</param>
    void IDigitalMaintenanceLogService.DeleteLog(Guid machineId, Guid? abnormalId, DateTime captureDateTime)
    {
        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine;
        if (machine == null)
        {
            return;
        }

        // Log files of the affected abnormal conditions are removed first; each affected log is
        // exported again below after the entry is taken out. A null abnormalId affects every
        // abnormal condition of the machine.
        foreach (var abnormal in machine.AbnormalConditions.Items)
        {
            if (abnormalId != null && abnormal.Id != abnormalId)
            {
                continue;
            }
            DeleteDigitalMaintenanceLogFile(machine, abnormal);
        }

        foreach (var log in machine.DigitalMaintenanceLogs.Items)
        {
            if (abnormalId != null && log.AbnormalConditionId != abnormalId)
            {
                continue;
            }

            // The capture time must match exactly; when it is not found the log is still exported
            // again unchanged.
            var index = log.CaptureDateTimes.IndexOf(captureDateTime);
            if (index >= 0)
            {
                foreach (var changeRateLog in log.MaintenanceStatistics.ChangeRateLogs)
                {
                    // A feature's lists are cut only when ChangeRates has one entry per capture
                    // time, because AddLog skips appending change rates when their count differs;
                    // a null ChangeRates compares unequal and is skipped.
                    if (changeRateLog.ChangeRates?.Count == log.CaptureDateTimes.Count)
                    {
                        changeRateLog.ChangeRates?.RemoveAt(index);
                        changeRateLog.IsUnexpectedlyChangedOnProgress?.RemoveAt(index);
                        changeRateLog.IsUnexpectedlyChangedOnAverage?.RemoveAt(index);
                    }
                }
                // Memos and Progresses are appended together with CaptureDateTimes in AddLog, so
                // the three are removed at the same index, with CaptureDateTimes last so the count
                // check above still sees the old length.
                if (log.Progresses.Count == log.CaptureDateTimes.Count)
                {
                    log.Memos.RemoveAt(index);
                    log.Progresses.RemoveAt(index);
                    log.CaptureDateTimes.RemoveAt(index);
                }
            }
            var path = projectService.Project.GetAbnormalFolderPath(machine.Id, log.AbnormalConditionId);
            dataFileService.ExportMaintenanceLogFile(path, log);
        }

        projectService.Save();

        // The stored current data is dropped when all logs were affected, or when no remaining log
        // still holds this capture time. For example, deleting a capture time from one abnormal's
        // log keeps the data while another abnormal's log still lists it.
        if (abnormalId == null || !machine.DigitalMaintenanceLogs.Items.Any(log =>
            log.CaptureDateTimes.Any(d => d == captureDateTime)))
        {
            machineConditionDataService.UnregisterCurrentData(machineId, captureDateTime);
        }
    }

    /// <summary>
    /// 操作可能かどうか確認する
    /// </summary>
    /// <returns></returns>
    private bool CanOperate()
    {
        return true;
    }

    private static bool IsTarget(
        MachineAndMonitoringDevice machineAndMonitoringDevice, AbnormalCondition abnormal)
    {
        // A pair qualifies only when the device's basic settings are complete, the machine has
        // normal data, and this abnormal condition has at least one data entry.
        return machineAndMonitoringDevice.MonitoringDevice.IsBasicSettingsCompleted &&
            machineAndMonitoringDevice.Machine.IsNormalDataRegistered &&
            abnormal.Data != null &&
            abnormal.Data.Data.Any();
    }

    /// <summary>
    /// 計測器から受け取った最新の生データをもとにログを生成する
    /// </summary>
    /// <param name="machine">機械</param>
    /// <returns>保存する必要があるかどうか</returns>
    private bool TryAddLogByLastData(Machine.Machine machine)
    {
        var normalData = machine.NormalMachineConditionData;
        // The last entry of the current data list is used; LastOrDefault gives null on an empty
        // list, which stops the logging.
        var currentData = machine.CurrentMachineConditionData.LastOrDefault();

        // Normal and current data are compared feature by feature by index, so their feature
        // counts must be equal.
        if (normalData == null || currentData == null ||
            normalData.Data.Count != currentData.Data.Count)
        {
            return false;
        }

        // The entry is added to every log of the machine, one per abnormal condition.
        AddLog(machine, machine.DigitalMaintenanceLogs.Items, normalData, currentData);
        return true;
    }

    /// <summary>
    /// 計測器から受け取ったすべての生データをもとにログを生成する
    /// </summary>
    /// <param name="machine">機械</param>
    /// <param name="log">追加先のログ</param>
    /// <returns>保存する必要があるかどうか</returns>
    private bool TryAddLogByAllData(Machine.Machine machine, DigitalMaintenanceLog log)
    {
        var normalData = machine.NormalMachineConditionData;
        if (normalData == null)
        {
            return false;
        }

        foreach (var currentData in machine.CurrentMachineConditionData)
        {
            // Stops at the first null or mismatched entry; entries handled before it stay
            // appended.
            if (currentData == null || normalData.Data.Count != currentData.Data.Count)
            {
                return false;
            }
            // Wrapping the single log means only the newly created log is filled, and the other
            // abnormal conditions' logs are left as they are.
            AddLog(machine, new[] { log }, normalData, currentData);
        }
        return true;
    }

    private void AddLog(
        Machine.Machine machine, IEnumerable<DigitalMaintenanceLog> logs,
        MachineConditionData.MachineConditionData normalData, MachineConditionData.MachineConditionData currentData)
    {
        // 進行度を計算して登録するためのログを収集

        var normalToCurrentTValues = new List<double>();
        // These three lists get exactly one entry per feature, zeros standing in where data is
        // missing, so index i lines up with the ChangeRateLogs and NormalToAbnormalTValues of
        // every log.
        var normalAverages = new List<double>();
        var currentAverages = new List<double>();
        for (var i = 0; i < currentData.Data.Count; i++)
        {
            var normalValues = normalData.Data[i].Values;
            var currentValues = currentData.Data[i].Values;
            if (normalValues == null || currentValues == null)
            {
                normalToCurrentTValues.Add(0);
                normalAverages.Add(0);
                currentAverages.Add(0);
                continue;
            }

            // Only values passed through K7dd.GetValidMeasurementData take part in the averages
            // and the test.
            var validNormalValues = K7dd.GetValidMeasurementData(normalValues).ToList();
            var validCurrentValues = K7dd.GetValidMeasurementData(currentValues).ToList();
            if (!validNormalValues.Any() || !validCurrentValues.Any())
            {
                normalToCurrentTValues.Add(0);
                normalAverages.Add(0);
                currentAverages.Add(0);
                continue;
            }

            var normalAverage = validNormalValues.Average();
            // The test's third argument is the absolute normal average scaled by
            // FeaturesAnalysisService.StandardChangeRate, and the absolute value of the resulting
            // PValue is stored, so every entry in this list is non-negative.
            var normalToCurrentTValue =
                Math.Abs(
                    TTest.Test(
                        validNormalValues,
                        validCurrentValues,
                        Math.Abs(normalAverage) * FeaturesAnalysisService.StandardChangeRate).PValue);

            normalToCurrentTValues.Add(normalToCurrentTValue);
            normalAverages.Add(normalAverage);
            currentAverages.Add(validCurrentValues.Average());
        }

        foreach (var log in logs)
        {
            // A capture time, an empty memo and a progress value are appended per log on every
            // call, even when the change rates below are skipped.
            log.CaptureDateTimes.Add(currentData.CaptureDateTime);
            log.Memos.Add(string.Empty);

            var abnormal = machine.AbnormalConditions.GetItem(log.AbnormalConditionId);
            // A missing abnormal condition or missing data makes abnormalData null, which gives a
            // progress of 0 and an empty change-rate list.
            var abnormalData = abnormal?.Data?.Data.Select(x => K7dd.GetValidMeasurementData(x.Values));
            var progress = CalculateProgress(
                log.MaintenanceStatistics.NormalToAbnormalTValues,
                normalToCurrentTValues, normalAverages, currentAverages, abnormalData);
            log.Progresses.Add(progress);

            var changeRates = CalculateChangeRatesByAverages(normalAverages, currentAverages, abnormalData);
            // Change rates and flags are appended, and the file is appended to, only when there is
            // one rate per ChangeRateLog; otherwise the feature lists stay shorter than
            // CaptureDateTimes, which DeleteLog checks before removing entries.
            if (changeRates.Count == log.MaintenanceStatistics.ChangeRateLogs.Count)
            {
                for (var i = 0; i < changeRates.Count; i++)
                {
                    var changeRate = changeRates[i];
                    log.MaintenanceStatistics.ChangeRateLogs[i].ChangeRates?.Add(changeRate);
                    // At most one of the two flags is true per feature and capture: the progress
                    // flag comes from comparing this rate with the others, and only when it is
                    // false is the current average compared with the abnormal data.
                    var isUnexpectedlyChanges = IsUnexpectedlyChangedByChangeRates(
                        changeRate, changeRates, log.MaintenanceStatistics.NormalToAbnormalTValues);
                    if (isUnexpectedlyChanges)
                    {
                        log.MaintenanceStatistics.ChangeRateLogs[i].IsUnexpectedlyChangedOnProgress.Add(isUnexpectedlyChanges);
                        log.MaintenanceStatistics.ChangeRateLogs[i].IsUnexpectedlyChangedOnAverage.Add(false);
                    }
                    else
                    {
                        var abnormalValues = abnormalData?.ElementAtOrDefault(i);
                        // ElementAtOrDefault yields null or 0 where an index is out of range, and
                        // a null abnormalValues makes the check false.
                        isUnexpectedlyChanges = IsUnexpectedlyChanged(currentAverages.ElementAtOrDefault(i), abnormalValues);
                        log.MaintenanceStatistics.ChangeRateLogs[i].IsUnexpectedlyChangedOnProgress.Add(false);
                        log.MaintenanceStatistics.ChangeRateLogs[i].IsUnexpectedlyChangedOnAverage.Add(isUnexpectedlyChanges);
                    }
                }
                var path = projectService.Project.GetAbnormalFolderPath(machine.Id, log.AbnormalConditionId);
                // Only the newest entry is written, so the file must already hold the earlier
                // entries written by ExportMaintenanceLogFile.
                dataFileService.AppendLastDataToMaintenanceLogFile(path, log);
            }

        }
    }

    /// <summary>
    /// データファイル読み込みイベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDataFileLoadRequested(object? sender, EventArgs e)
    {
        foreach (var machineAndMonitoringDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            var machineFolderPath = projectService.Project.GetMachineFolderPath(machineAndMonitoringDevice.Machine.Id);
            foreach (var log in machineAndMonitoringDevice.Machine.DigitalMaintenanceLogs.Items)
            {
                var path = projectService.Project.GetAbnormalFolderPath(
                    machineAndMonitoringDevice.Machine.Id, log.AbnormalConditionId);
                // Each log is filled from the file in its abnormal-condition folder, so logs must
                // already exist in the project before this runs.
                dataFileService.LoadMaintenanceLogFile(path, log);
            }
        }
    }

    /// <summary>
    /// データファイル削除イベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDataFileDeleteRequested(object? sender, EventArgs e)
    {
        // The sender carries the machine id as a boxed Guid; any other sender is ignored.
        if (sender is not Guid machineId)
        {
            return;
        }

        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
        var machine = machineAndDevice?.Machine;
        var device = machineAndDevice?.MonitoringDevice;
        // Logs are cleared only for machines whose monitoring device is a K7dd.
        if (device is not K7dd || machine == null)
        {
            return;
        }

        foreach (var abnormal in machine.AbnormalConditions.Items)
        {
            DeleteDigitalMaintenanceLogFile(machine, abnormal);
        }
        // Files are removed first because the abnormal conditions, and with them their folder
        // paths, are still needed to locate them.
        machine.DigitalMaintenanceLogs.ItemsSource.Clear();
        projectService.Save();
    }

    /// <summary>
    /// 異常箇所削除イベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAbnormalConditionDeleted(object? sender, EventArgs e)
    {
        // The sender is a pair of machine id and abnormal-condition id; only the in-memory log is
        // removed here, with no file deletion or save.
        if (sender is not Tuple<Guid, Guid> guids)
        {
            return;
        }

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(guids.Item1)?.Machine;
        var logs = machine?.DigitalMaintenanceLogs.ItemsSource;
        var log = logs?.FirstOrDefault(item => item.AbnormalConditionId == guids.Item2);
        if (logs == null || log == null)
        {
            return;
        }

        logs.Remove(log);
    }

    /// <summary>
    /// 通常時、異常時のデータ登録イベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnNormalAndAbnormalDataRegistered(object? sender, EventArgs e)
    {
        if (sender is not Tuple<Guid, Guid> guids)
        {
            return;
        }

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(guids.Item1)?.Machine;
        var abnormal = machine?.AbnormalConditions.GetItem(guids.Item2);
        // The normal and abnormal data must have the same number of features, because they are
        // compared by index.
        if (machine == null || abnormal == null ||
            machine.NormalMachineConditionData == null || abnormal.Data == null ||
            machine.NormalMachineConditionData.Data.Count != abnormal.Data.Data.Count)
        {
            return;
        }

        var values = new List<double>();
        var changeRateLogs = new List<ChangeRateLog>();

        for (var i = 0; i < machine.NormalMachineConditionData.Data.Count; i++)
        {
            var normalValues = machine.NormalMachineConditionData.Data[i].Values;
            var abnormalValues = abnormal.Data.Data[i].Values;
            if (normalValues == null || !normalValues.Any() ||
                 abnormalValues == null || !abnormalValues.Any())
            {
                // Kept in the list as 0 and not significant, so the lists stay one entry a feature.
                values.Add(0);
                changeRateLogs.Add(new ChangeRateLog(machine.NormalMachineConditionData.Data[i].Features, false));
                continue;
            }

            // Both samples are filtered by K7dd.GetValidMeasurementData, while the scaled offset
            // uses the average of all normal values.
            var tTest = TTest.Test(
                    K7dd.GetValidMeasurementData(normalValues).ToList(),
                    K7dd.GetValidMeasurementData(abnormalValues).ToList(),
                    Math.Abs(normalValues.Average()) * FeaturesAnalysisService.StandardChangeRate);
            values.Add(Math.Abs(tTest.PValue));

            // Each ChangeRateLog records the feature and the test's IsStatisticallySignificant
            // result; AddLog later fills its per-capture lists.
            var changeRateLog =
                new ChangeRateLog(
                    machine.NormalMachineConditionData.Data[i].Features, tTest.IsStatisticallySignificant);
            changeRateLogs.Add(changeRateLog);
        }

        // NormalToAbnormalTValues and ChangeRateLogs are built with one entry per feature, the
        // equal counts that AddLog and IsUnexpectedlyChangedByChangeRates rely on.
        var maintenanceStatistics = new MaintenanceStatistics(values);
        maintenanceStatistics.ChangeRateLogs.AddRange(changeRateLogs);
        var log = new DigitalMaintenanceLog(abnormal.Id, maintenanceStatistics);
        var logs = machine.DigitalMaintenanceLogs.ItemsSource;
        // Registering again for the same abnormal condition replaces its log in place, and the old
        // file is deleted so the export below starts a fresh one.
        var index = logs.FindIndex(item => item.AbnormalConditionId == abnormal.Id);
        if (index >= 0)
        {
            DeleteDigitalMaintenanceLogFile(machine, abnormal);
            logs[index] = log;
        }
        else
        {
            logs.Add(log);
        }
        var path = projectService.Project.GetAbnormalFolderPath(machine.Id, abnormal.Id);
        dataFileService.ExportMaintenanceLogFile(path, log);

        // All stored current data is replayed into the new log; the result is ignored and the
        // project is saved either way.
        TryAddLogByAllData(machine, log);
        projectService.Save();
    }

    /// <summary>
    /// 通常時のデータ登録取消イベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnNormalDataUnregistered(object? sender, EventArgs e)
    {
        // The sender carries the machine id; without normal data no log can be computed, so every
        // log and log file of the machine is removed.
        if (sender is not Guid guid)
        {
            return;
        }

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(guid)?.Machine;
        if (machine == null)
        {
            return;
        }

        foreach (var abnormal in machine.AbnormalConditions.Items)
        {
            DeleteDigitalMaintenanceLogFile(machine, abnormal);
        }
        machine.DigitalMaintenanceLogs.ItemsSource.Clear();
        projectService.Save();
    }

    /// <summary>
    /// 異常時のデータ登録取消イベントを受け取る
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAbnormnalDataUnregistered(object? sender, EventArgs e)
    {
        // The sender is a pair of machine id and abnormal-condition id; the file is deleted even
        // when no log exists for that condition.
        if (sender is not Tuple<Guid, Guid> guids)
        {
            return;
        }

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(guids.Item1)?.Machine;
        var abnormal = machine?.AbnormalConditions.GetItem(guids.Item2);
        if (machine == null || abnormal == null)
        {
            return;
        }

        DeleteDigitalMaintenanceLogFile(machine, abnormal);

        var log = machine.DigitalMaintenanceLogs.Items.FirstOrDefault(item => item.AbnormalConditionId == abnormal.Id);
        if (log == null)
        {
            return;
        }

        machine.DigitalMaintenanceLogs.ItemsSource.Remove(log);

        projectService.Save();
    }

    /// <summary>
    /// 機械閾値ログのデータファイルを削除する
    /// </summary>
    /// <param name="machine">削除対象の機械</param>
    /// <param name="abnormal">削除対象の異常状態</param>
    private void DeleteDigitalMaintenanceLogFile(Machine.Machine machine, AbnormalCondition abnormal)
    {
        // The file name and extension come from DataFileService, so this path matches the one used
        // when the log is exported and appended to.
        var filePath = Path.Combine(
            projectService.Project.GetAbnormalFolderPath(machine.Id, abnormal.Id),
            $"{DataFileService.digitalMaintenanceLogFileName}.{DataFileService.dataFileExtension}");
        if (File.Exists(filePath))
        {
            // Deletion goes through the Visual Basic FileSystem helper, which moves the file to
            // the recycle bin and shows a dialog only on error.
            FileSystem.DeleteFile(
                filePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }
    }

    /// <summary>
    /// 進行度を計算する
    /// </summary>
    /// <param name="normalToAbnormalTValues">正常時と異常時の特徴量のP値</param>
    /// <param name="normalToCurrentTValues">正常時と現時点の特徴量のP値</param>
    /// <param name="normalAverages">正常時の特徴量の平均</param>
    /// <param name="currentAverages">現時点の特徴量の平均</param>
    /// <param name="abnormalData">異常時のデータ</param>
    /// <returns>進行度を返す。計算できない場合は0を返す</returns>
    private static double CalculateProgress(
        List<double> normalToAbnormalTValues,
        List<double> normalToCurrentTValues,
        List<double> normalAverages,
        List<double> currentAverages,
        IEnumerable<IEnumerable<double>>? abnormalData)
    {
        // Any mismatch in feature counts, missing abnormal data or a null feature entry gives a
        // progress of 0.
        if (normalToAbnormalTValues.Count != normalToCurrentTValues.Count ||
            abnormalData == null ||
            abnormalData.Any(x => x == null) ||
            normalToAbnormalTValues.Count != normalAverages.Count ||
            normalToAbnormalTValues.Count != currentAverages.Count ||
            normalToAbnormalTValues.Count != abnormalData.Count())
        {
            return 0;
        }

        var numerator = 0d;
        var denominator = 0d;
        for (var i = 0; i < normalToAbnormalTValues.Count; i++)
        {
            var normalToAbnormalTValue = normalToAbnormalTValues[i];
            var normalToCurrentTValue = normalToCurrentTValues[i];
            // Features whose normal-to-abnormal value is 0 are left out of both sums, so they
            // neither raise nor lower the progress.
            if (normalToAbnormalTValue == 0)
            {
                continue;
            }

            // Each feature adds its current value capped at its abnormal value, weighted by the
            // abnormal value; with non-negative inputs the result lies between 0 and 1. For
            // abnormal [2, 4, 0] and current [1, 6, 5], feature 0 adds 1 of 2, feature 1 adds 4 of
            // 4 and feature 2 is skipped, giving 5 / 6 ≈ 0.83.
            var result = normalToCurrentTValue / normalToAbnormalTValue;
            if (result < 0)
            {
                continue;
            }
            else if (result > 1)
            {
                numerator += Math.Abs(normalToAbnormalTValue);
            }
            else
            {
                numerator += Math.Abs(normalToCurrentTValue);
            }
            denominator += Math.Abs(normalToAbnormalTValue);
        }

        var ratio = 0d;
        // When every feature was skipped the denominator stays 0 and the progress is 0.
        if (denominator != 0)
        {
            ratio = numerator / denominator;
        }

        return ratio;
    }

    /// <summary>
    /// 最新の生データをもとに変化率を計算する
    /// </summary>
    /// <param name="normalToAbnormalTValues">正常時と異常時の特徴量のP値</param>
    /// <param name="normalToCurrentTValues">正常時と現時点の特徴量のP値</param>
    /// <returns>変化率を返す。計算できない場合は空のリストを返す</returns>
    private static List<double> CalculateChangeRates(List<double> normalToAbnormalTValues, List<double> normalToCurrentTValues)
    {
        if (normalToAbnormalTValues.Count != normalToCurrentTValues.Count)
        {
            return new List<double>();
        }

        var changeRates = new List<double>();
        for (var i = 0; i < normalToAbnormalTValues.Count; i++)
        {
            var normalToCurrentTValue = normalToCurrentTValues[i];
            var normalToAbnormalTValue = normalToAbnormalTValues[i];

            if (normalToAbnormalTValue == 0)
            {
                changeRates.Add(0);
                continue;
            }

            // The ratio is clamped: NaN or negative gives 0, and infinity or anything from 10 up
            // gives 9.99. For example 4 / 2 gives 2, and 30 / 2 gives 9.99.
            var changeRate = normalToCurrentTValue / normalToAbnormalTValue;
            if (double.IsNaN(changeRate) || double.IsNegativeInfinity(changeRate) || changeRate < 0)
            {
                changeRates.Add(0);
            }
            else if (double.IsPositiveInfinity(changeRate) || changeRate >= 10)
            {
                changeRates.Add(9.99);
            }
            else
            {
                changeRates.Add(changeRate);
            }
        }

        return changeRates;
    }

    /// <summary>
    /// 最新の生データの平均値をもとに変化率（仮）を計算する
    /// </summary>
    /// <param name="normalAverages">正常時の特徴量の平均</param>
    /// <param name="currentAverages">現時点の特徴量の平均</param>
    /// <param name="abnormalData">異常時のデータ</param>
    /// <returns>変化率（仮）を返す。計算できない場合は空のリストを返す</returns>
    private static List<double> CalculateChangeRatesByAverages(
        List<double> normalAverages, List<double> currentAverages, IEnumerable<IEnumerable<double>>? abnormalData)
    {
        // Returning an empty list makes AddLog skip the change-rate lists, unless the log has no
        // ChangeRateLogs at all.
        if (normalAverages.Count != currentAverages.Count ||
            abnormalData == null ||
            normalAverages.Count != abnormalData.Count())
        {
            return new List<double>();
        }

        var changeRates = new List<double>();
        for (var i = 0; i < normalAverages.Count; i++)
        {
            var abnormalValues = abnormalData.ElementAt(i);
            if (abnormalValues == null || !abnormalValues.Any())
            {
                changeRates.Add(0);
                continue;
            }

            var differenceByCurrent = currentAverages[i] - normalAverages[i];
            // The current shift is measured against the shift seen in the abnormal data, both
            // relative to the normal average.
            var differenceByAbnormal = abnormalValues.Average() - normalAverages[i];
            var effectiveValueRange = Math.Abs(normalAverages[i]) * FeaturesAnalysisService.StandardChangeRate;
            // A rate is recorded only when both shifts point the same way and each is at least the
            // effective range. For example, with normal average 10, current 13, abnormal average
            // 16 and a range below 3, the rate is 3 / 6 = 0.5; a current average of 8 would give
            // 0.
            if (differenceByAbnormal == 0 ||
                differenceByCurrent * differenceByAbnormal < 0 ||
                Math.Abs(differenceByCurrent) < effectiveValueRange ||
                Math.Abs(differenceByAbnormal) < effectiveValueRange)
            {
                changeRates.Add(0);
                continue;
            }

            // The same clamping as in CalculateChangeRates keeps rates between 0 and 9.99.
            var changeRate = differenceByCurrent / differenceByAbnormal;
            if (double.IsNaN(changeRate) || double.IsNegativeInfinity(changeRate) || changeRate < 0)
            {
                changeRates.Add(0);
            }
            else if (double.IsPositiveInfinity(changeRate) || changeRate >= 10)
            {
                changeRates.Add(9.99);
            }
            else
            {
                changeRates.Add(changeRate);
            }
        }

        return changeRates;
    }


    /// <summary>
    /// 異常な進行度かどうかを判定する
    /// </summary>
    /// <param name="changeRate">変化率</param>
    /// <param name="progress">進行度</param>
    /// <returns>異常な進行度の場合は<see langword="true"/>、それ以外は<see langword="false"/>を返す</returns>
    private static bool IsUnexpectedlyChanged(double changeRate, double progress)
    {
        // For example, with progress 0.5 a rate of 0.9 counts as unexpected because it exceeds
        // 0.8, and any rate above 3 counts regardless of the progress.
        return changeRate > progress + 0.3 || changeRate > 3;
    }

    /// <summary>
    /// 異常な変化率かどうかを判定する
    /// </summary>
    /// <param name="changeRate">変化率</param>
    /// <param name="changeRates">変化率のリスト</param>
    /// <param name="tValues">正常時と異常時の特徴量のP値</param>
    /// <returns>異常な変化率の場合は<see langword="true"/>、それ以外は<see langword="false"/>を返す</returns>
    private static bool IsUnexpectedlyChangedByChangeRates(double changeRate, List<double> changeRates, List<double> tValues)
    {
        if (changeRate > 3)
        {
            return true;
        }

        // Only features with a non-zero normal-to-abnormal value and a non-zero rate take part in
        // the average. For rates [0.4, 1.2, 0] with all such values non-zero, the average is 0.8
        // and the threshold 1.1, so 1.2 is flagged while 0.4 is not.
        var effectiveChnageRates = new List<double>();
        for (var i = 0; i < changeRates.Count; i++)
        {
            // tValues is read at every index of changeRates, so it needs at least as many entries;
            // AddLog calls this only when the counts of the rates and of the ChangeRateLogs match.
            if (tValues[i] != 0)
            {
                effectiveChnageRates.Add(changeRates[i]);
            }
        }
        var hasValue = effectiveChnageRates.Where(x => x != 0);
        // With no usable rates to compare against, only the earlier test of a rate above 3 can
        // flag a change.
        if (!hasValue.Any())
        {
            return false;
        }

        return changeRate > hasValue.Average() + 0.3;
    }

    /// <summary>
    /// 異常な変化率かどうかを判定する
    /// </summary>
    /// <param name="currentAverage">現時点の特徴量の平均</param>
    /// <param name="abnormalValues">異常時のデータ</param>
    /// <returns>異常な変化率の場合は<see langword="true"/>、それ以外は<see langword="false"/>を返す</returns>
    private static bool IsUnexpectedlyChanged(double currentAverage, IEnumerable<double>? abnormalValues)
    {
        if (abnormalValues == null || !abnormalValues.Any())
        {
            return false;
        }

        var validValues = K7dd.GetValidMeasurementData(abnormalValues);
        if (!validValues.Any())
        {
            return false;
        }

        // The threshold is the absolute average of the abnormal data plus four times the absolute
        // value from ToStDevUnbiased. For example, an average of 5 and 0.5 from ToStDevUnbiased
        // give 7, so a current average of 7.5 is flagged.
        var average = abnormalValues.Average();
        var standardDeviationRatio = abnormalValues.ToStDevUnbiased();
        var standardDeviation = 4 * standardDeviationRatio;

        return Math.Abs(currentAverage) > Math.Abs(average) + Math.Abs(standardDeviation);
    }
}
