/*
 * Runs feature analysis for each abnormal condition of machines whose monitoring device is a K7dd,
 * comparing normal data with abnormal data for every feature to get a score, an alarm direction
 * (Upper or Lower) and warning and critical thresholds. Abnormal data comes from one of three
 * sources: recorded machine condition data, min/max values memorized in the device, or an imported
 * application setting file. The constructor subscribes to project and machine-condition-data
 * events, and the handlers either rerun or clear results. Public methods find the abnormal
 * condition by Id, update files through dataFileService, call Analyze and then
 * projectService.Save. Analyze builds targets, then classifies, then sets thresholds, then
 * replaces the stored results.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Common.Interface;
using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.FeaturesAnalysis;

public class FeaturesAnalysisService : IFeaturesAnalysisService, IApplicationService
{
    #region フィールド

    private readonly IDataFileService dataFileService;
    private readonly IProjectService projectService;
    private readonly IMachineConditionDataService machineConditionDataService;

    /// <summary>
    /// A difference counts only if it is at least this many steps of the feature's smallest decimal
    /// unit. For example, with DecimalPlace 2 the unit is 0.01, so the difference must be at least
    /// 0.1.
    /// </summary>
    private static readonly double accuracyRatioCriteria = 10d;

    #endregion

    #region プロパティ

    public static readonly double StandardChangeRate = 0.01;
    /// <summary>
    /// Analyze passes this timing to SetAlarmThresholds, so computed thresholds use the Middle
    /// ratios (0.5 warning, 0.7 critical) from GetAlarmRatios.
    /// </summary>
    public static readonly AlarmTimings AlarmTiming = AlarmTimings.Middle;
    /// <summary>
    /// Delegates to CanOperate, which returns true unconditionally.
    /// </summary>
    bool IApplicationService.CanOperate => CanOperate();

    #endregion

    /// <summary>
    /// Handlers wired here find their targets from the sender argument. That sender is a
    /// machine-and-device Guid, or a Tuple of machine-and-device Guid and abnormal-condition Guid,
    /// rather than the object raising the event.
    /// </summary>
    public FeaturesAnalysisService(
        IDataFileService dataFileService,
        IProjectService projectService,
        IMachineConditionDataService machineConditionDataService)
    {
        this.dataFileService = dataFileService;

        this.projectService = projectService;
        // A data file load reloads memorized min/max files for every K7dd abnormal condition. A
        // delete request clears every analysis result of the named machine.
        this.projectService.DataFileLoadRequest += OnDataFileLoadRequested;
        this.projectService.DataFileDeleteRequest += OnDataFileDeleteRequested;

        this.machineConditionDataService = machineConditionDataService;
        // Normal registration reruns analysis for abnormal conditions that already have data, and
        // paired registration analyses one condition. Unregistrations clear results, and the
        // loaded events only refresh the raw data on existing results.
        this.machineConditionDataService.NormalDataRegistered += OnNormalDataRegistered;
        this.machineConditionDataService.NormalAndAbnormalDataRegistered += OnNormalAndAbnormalMachineConditionDataRegistered;
        this.machineConditionDataService.NormalDataUnregistered += OnNormalDataUnregistered;
        this.machineConditionDataService.AbnormnalDataUnregistered += OnAbnormnalDataUnregistered;
        this.machineConditionDataService.NormalDataLoaded += OnNormalMachineConditionDataLoaded;
        this.machineConditionDataService.AbnormalDataLoaded += OnAbnormalMachineConditionDataLoaded;
    }

    #region パブリックメソッド

    /// <summary>
    /// Returns false for an unknown id: GetItem yields null, the null-conditional access gives
    /// null, and null fails the K7dd pattern. Analysis is allowed only once the K7dd's basic
    /// settings are completed.
    /// </summary>
    bool IFeaturesAnalysisService.CanStartFeaturesAnalysis(Guid machineAndDeviceId)
    {
        var monitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;
        if (monitoringDevice is not K7dd k7ddMonitoringDevice) return false;

        return k7ddMonitoringDevice.IsBasicSettingsCompleted;
    }

    /// <summary>
    /// 機械の状態情報(正常)を登録する際、それまでの特徴量分析の結果データの削除するかどうかの確認を行うか否か
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    /// <param name="isNormalDataChanged"></param>
    /// <returns></returns>
    bool IFeaturesAnalysisService.NeedDataChangeConfirmation(Machine.Machine machine, Guid abnormalConditionId, bool isNormalDataChanged)
    {
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (targetAbnormal == null) return false;

        // Normal data feeds the analysis of every abnormal condition of the machine. So when it
        // changes, confirmation is needed if any condition has completed data registration, not
        // just the target.
        if (isNormalDataChanged)
        {
            if (machine.AbnormalConditions.Items.Any(a => a.FeaturesAnalysisResults?.IsDataRegistrationCompleted ?? false))
            {
                return true;
            }
        }

        // When normal data is unchanged, only the target condition's own registration flag
        // decides.
        return targetAbnormal.FeaturesAnalysisResults.IsDataRegistrationCompleted;
    }

    /// <summary>
    /// 特徴量分析による自動選別結果を確定する
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    void IFeaturesAnalysisService.CompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId)
    {
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (targetAbnormal == null) return;

        // Sets the flag only; the analysis results themselves are left as they are.
        targetAbnormal.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = true;
    }

    /// <summary>
    /// 特徴量分析による自動選別を未確定として、後続の結果データをクリアする
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    void IFeaturesAnalysisService.DiscompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId)
    {
        // The machine-and-device entry is looked up with machine.Id. When either lookup fails,
        // nothing changes.
        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machine.Id);
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (machineAndDevice == null ||
            targetAbnormal == null) return;

        targetAbnormal.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = false;

        // Picked feature indexes and merged alarm settings sit on the machine-and-device entry,
        // not on the abnormal condition. Clearing them drops the downstream choices for every
        // abnormal condition of that machine.
        machineAndDevice.FeaturesPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId.Clear();
        machineAndDevice.AlarmSettingsInfo.MargedInfos.Clear();
    }

    /// <summary>
    /// 警報域しきい値の算出を完了とする
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    void IFeaturesAnalysisService.CompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId)
    {
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (targetAbnormal == null) return;

        targetAbnormal.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = true;
    }

    /// <summary>
    /// 警報域しきい値の算出を未完了とする
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    void IFeaturesAnalysisService.DiscompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId)
    {
        // Same lookups and early return as DiscompleteFeaturesSelection.
        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machine.Id);
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (machineAndDevice == null ||
            targetAbnormal == null) return;

        // IsFeaturesSelectionCompleted is left untouched; only the threshold step and the shared
        // picking and alarm settings after it are reset.
        targetAbnormal.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = false;

        machineAndDevice.FeaturesPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId.Clear();
        machineAndDevice.AlarmSettingsInfo.MargedInfos.Clear();
    }

    /// <summary>
    /// Scans every machine-and-device pair for a condition with the same Id. The first match whose
    /// device is a K7dd is handled and the method returns; matches on other devices are skipped and
    /// scanning continues. If nothing matches, nothing is written or saved.
    /// </summary>
    void IFeaturesAnalysisService.RegisterValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition, List<double> minValues, List<double> maxValues)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                if (machineAndDevice.MonitoringDevice is K7dd k7ddMonitoringDevice)
                {
                    string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                    // The min/max file is written before the in-memory values change.
                    // OnDataFileLoadRequested can therefore restore the values when the project is
                    // loaded again.
                    dataFileService.ExportMinMaxValuesFile(folderPath, minValues, maxValues, k7ddMonitoringDevice.AllFeatures);

                    // New lists are built, so later changes to the caller's lists do not reach the
                    // stored condition.
                    abnormalCondition.MinValues = new List<double>(minValues);
                    abnormalCondition.MaxValues = new List<double>(maxValues);
                    abnormalCondition.AbnormalDataClassification = AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice;

                    // Without registered normal data there is nothing to compare against. The
                    // values and classification are stored, but no analysis runs.
                    if (machineAndDevice.Machine.IsNormalDataRegistered)
                    {
                        abnormalCondition.FeaturesAnalysisResults.IsDataRegistrationCompleted = true;
                        Analyze(machineAndDevice.Machine, abnormal, k7ddMonitoringDevice);
                    }

                    projectService.Save();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Unlike registration, there is no K7dd check. Any matching condition has its min/max file
    /// deleted, its value lists emptied (if present) and its analysis results and flags reset. The
    /// classification itself is not changed.
    /// </summary>
    void IFeaturesAnalysisService.ClearValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                dataFileService.DeleteMinMaxValuesFile(folderPath);

                abnormalCondition.MinValues?.Clear();
                abnormalCondition.MaxValues?.Clear();

                ClearAnalysisResults(machineAndDevice.Machine, abnormalCondition.Id);

                projectService.Save();
                return;
            }
        }
    }

    string IFeaturesAnalysisService.GetFilePathOfValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                // Builds the path where the min/max file is kept from the file name the data file
                // service produces. It does not check that the file exists.
                string fileName = dataFileService.CreateMinMaxValuesFileName();

                return Path.Combine(folderPath, fileName);
            }
        }

        // Returned when no machine has a condition with this Id.
        return string.Empty;
    }

    void IFeaturesAnalysisService.RegisterApplicationSettingFile(AbnormalCondition abnormalCondition, string filePath)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                if (machineAndDevice.MonitoringDevice is K7dd k7ddMonitoringDevice)
                {
                    ApplicationSettingFileData? data = dataFileService.ImportApplicationSettingFile(filePath);
                    // An unreadable file, or one listing no feature ids, ends the call with the
                    // condition, files and project unchanged.
                    if (data == null || !data.FeaturesIds.Any()) return;

                    abnormalCondition.ApplicationSettingFileData = data;
                    abnormalCondition.AbnormalDataClassification = AbnormalDataClassifications.ApplicationSettingFile;

                    string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                    // Any setting files already in the abnormal folder are deleted before the new
                    // file is stored there.
                    dataFileService.DeleteAllApplicationSettingFile(folderPath);
                    dataFileService.StoreApplicationSettingFile(filePath, folderPath);

                    if (machineAndDevice.Machine.IsNormalDataRegistered)
                    {
                        abnormalCondition.FeaturesAnalysisResults.IsDataRegistrationCompleted = true;
                        Analyze(machineAndDevice.Machine, abnormal, k7ddMonitoringDevice);
                    }

                    projectService.Save();
                    return;
                }
            }
        }
    }

    void IFeaturesAnalysisService.DeleteApplicationSettingFile(AbnormalCondition abnormalCondition)
    {
        // A condition without setting file data returns at once, so no folder is touched and
        // nothing is saved.
        if (abnormalCondition.ApplicationSettingFileData == null) return;

        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                dataFileService.DeleteAllApplicationSettingFile(folderPath);
                abnormal.ApplicationSettingFileData = null;

                // Clearing results also resets all three progress flags of this condition.
                ClearAnalysisResults(machineAndDevice.Machine, abnormalCondition.Id);

                projectService.Save();
                return;
            }
        }
    }

    string IFeaturesAnalysisService.GetApplicationSettingFilePath(AbnormalCondition abnormalCondition)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                string folderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                // A matching condition without setting file data does not end the scan. If no
                // later match has data, the empty string is returned.
                if (abnormal.ApplicationSettingFileData != null)
                {
                    return Path.Combine(folderPath, abnormal.ApplicationSettingFileData.FileName);
                }
            }
        }

        return string.Empty;
    }

    void IFeaturesAnalysisService.AnalyzeManually(AbnormalCondition abnormalCondition)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
            {
                if (abnormal.Id != abnormalCondition.Id) continue;

                if (machineAndDevice.MonitoringDevice is K7dd k7ddMonitoringDevice)
                {
                    // 分析対象データを満たしていない場合、中止する
                    if (!machineAndDevice.Machine.IsNormalDataRegistered) return;

                    // Each source has its own minimum data requirement. Failing it returns before
                    // anything is cleared, so earlier results survive. A classification outside
                    // these three cases passes straight through.
                    switch (abnormal.AbnormalDataClassification)
                    {
                        case AbnormalDataClassifications.MachineConditionData:

                            if (abnormal.Data == null || !abnormal.Data.Data.Any()) return;
                            break;

                        case AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice:

                            if (abnormal.MaxValues == null || !abnormal.MaxValues.Any() ||
                                abnormal.MinValues == null || !abnormal.MinValues.Any()) return;
                            break;

                        case AbnormalDataClassifications.ApplicationSettingFile:

                            if (abnormal.ApplicationSettingFileData == null || !abnormal.ApplicationSettingFileData.FeaturesIds.Any()) return;
                            break;
                    }

                    // Old results and flags are reset first. Registration is then marked complete,
                    // so a rerun leaves selection and threshold steps incomplete.
                    ClearAnalysisResults(machineAndDevice.Machine, abnormalCondition.Id);

                    abnormalCondition.FeaturesAnalysisResults.IsDataRegistrationCompleted = true;
                    Analyze(machineAndDevice.Machine, abnormal, k7ddMonitoringDevice);

                    projectService.Save();
                    return;
                }
            }
        }
    }

    #endregion

    #region 分析処理メソッド

    /// <summary>
    /// For Lower, both levels sit below NormalDataMin by a fraction of the gap to AbnormalDataMin.
    /// For example, NormalDataMin 10, AbnormalDataMin 6 and Middle ratios give a gap of 4, warning
    /// 8 and critical 7.2. Any other classification, including an unset one, takes the Upper
    /// branch.
    /// </summary>
    internal static void SetAlarmThresholds(List<FeaturesAnalysisResult> results, AlarmTimings alarmTiming)
    {
        (double warningRatio, double criticalRatio) = GetAlarmRatios(alarmTiming);

        foreach (var result in results)
        {
            if (result.AlarmClassification == AlarmClassifications.Lower)
            {
                double differBetweenNormalAndAbnormalData = Math.Abs(result.AbnormalDataMin - result.NormalDataMin);

                double warningLevel = result.NormalDataMin - (differBetweenNormalAndAbnormalData * warningRatio);
                double criticalLevel = result.NormalDataMin - (differBetweenNormalAndAbnormalData * criticalRatio);

                // The new critical level is compared with the stored one to choose the order of
                // the two writes: warning first when it rises or stays, critical first when it
                // falls.
                if (criticalLevel >= result.CalculatedAlarmThresholds.CriticalLevel)
                {
                    result.CalculatedAlarmThresholds.WarningLevel = warningLevel;
                    result.CalculatedAlarmThresholds.CriticalLevel = criticalLevel;
                }
                else
                {
                    result.CalculatedAlarmThresholds.CriticalLevel = criticalLevel;
                    result.CalculatedAlarmThresholds.WarningLevel = warningLevel;
                }
            }
            else
            {
                // Upper example: NormalDataMax 20, AbnormalDataMax 30 and Middle ratios give a gap
                // of 10, warning 25 and critical 27.
                double differBetweenNormalAndAbnormalData = Math.Abs(result.AbnormalDataMax - result.NormalDataMax);

                double warningLevel = result.NormalDataMax + (differBetweenNormalAndAbnormalData * warningRatio);
                double criticalLevel = result.NormalDataMax + (differBetweenNormalAndAbnormalData * criticalRatio);

                // Mirror of the Lower branch: critical is written first when the new critical
                // level is at or above the stored one, warning first otherwise.
                if (criticalLevel >= result.CalculatedAlarmThresholds.CriticalLevel)
                {
                    result.CalculatedAlarmThresholds.CriticalLevel = criticalLevel;
                    result.CalculatedAlarmThresholds.WarningLevel = warningLevel;
                }
                else
                {
                    result.CalculatedAlarmThresholds.WarningLevel = warningLevel;
                    result.CalculatedAlarmThresholds.CriticalLevel = criticalLevel;
                }
            }

            result.AdjustedAlarmThresholds = result.CalculatedAlarmThresholds;
        }
    }

    /// <summary>
    /// Thresholds come from the setting file's per-feature entries, found by the feature's K7dd
    /// index in FeaturesIdsSource. Features absent from the file, or without normal data, are
    /// skipped and keep their existing thresholds.
    /// </summary>
    private static void SetAlarmThresholdsFromApplicationSettingFileData(List<FeaturesAnalysisResult> results, AbnormalCondition abnormalCondition)
    {
        if (abnormalCondition.ApplicationSettingFileData == null) return;

        foreach (var result in results)
        {
            int applicationSettingFileIndex = abnormalCondition.ApplicationSettingFileData.FeaturesIdsSource.IndexOf(K7ddFeaturesIndex.GetFeaturesIndex(result.Features));
            if (applicationSettingFileIndex < 0 ||
                result.NormalData == null || !result.NormalData.Any()) continue;

            // ElementAtOrDefault gives the type's default (0 or the enum's default) when a file
            // list is shorter than FeaturesIdsSource.
            ApplicationSettingFileLogics logic = abnormalCondition.ApplicationSettingFileData.ApplicationSettingFileLogics.ElementAtOrDefault(applicationSettingFileIndex);
            double average = result.NormalData.Average();
            double warningValue = abnormalCondition.ApplicationSettingFileData.WarningValues.ElementAtOrDefault(applicationSettingFileIndex);
            double criticalValue = abnormalCondition.ApplicationSettingFileData.CriticalValues.ElementAtOrDefault(applicationSettingFileIndex);
            AlarmClassifications alarmClassification = abnormalCondition.ApplicationSettingFileData.AlarmClassifications.ElementAtOrDefault(applicationSettingFileIndex);

            // Percent example: average 50, warning 20 and critical 40 give 60 and 70 for Upper, or
            // 40 and 30 otherwise. Math.Abs means the sign of a file value never flips direction;
            // only the alarm classification does.
            if (logic == ApplicationSettingFileLogics.percent)
            {    // 比率

                if (alarmClassification == AlarmClassifications.Upper)
                {   // 大

                    result.CalculatedAlarmThresholds.WarningLevel = average + Math.Abs(average * warningValue / 100.0);
                    result.CalculatedAlarmThresholds.CriticalLevel = average + Math.Abs(average * criticalValue / 100.0);
                }
                else
                {   // 小

                    result.CalculatedAlarmThresholds.WarningLevel = average - Math.Abs(average * warningValue / 100.0);
                    result.CalculatedAlarmThresholds.CriticalLevel = average - Math.Abs(average * criticalValue / 100.0);
                }
            }
            else
            {    // 標準偏差

                // Uses the unbiased standard deviation. For example, average 50, deviation 2,
                // warning 3 and critical 5 give Upper thresholds of 56 and 60.
                double standardDeviation = result.NormalData.ToStDevUnbiased();

                if (alarmClassification == AlarmClassifications.Upper)
                {   // 大

                    result.CalculatedAlarmThresholds.WarningLevel = average + Math.Abs(warningValue * standardDeviation);
                    result.CalculatedAlarmThresholds.CriticalLevel = average + Math.Abs(criticalValue * standardDeviation);
                }
                else
                {   // 小

                    result.CalculatedAlarmThresholds.WarningLevel = average - Math.Abs(warningValue * standardDeviation);
                    result.CalculatedAlarmThresholds.CriticalLevel = average - Math.Abs(criticalValue * standardDeviation);
                }
            }

            result.AdjustedAlarmThresholds = result.CalculatedAlarmThresholds;
        }
    }

    #endregion

    #region プライベートメソッド

    private bool CanOperate()
    {
        return true;
    }

    /// <summary>
    /// The machine folder is created for every pair, whatever its device. Only K7dd pairs then
    /// reload memorized min/max values, and abnormal folders that do not exist are skipped.
    /// </summary>
    private void OnDataFileLoadRequested(object? sender, EventArgs e)
    {
        foreach (var machineAndDevice in projectService.Project.MachineAndMonitoringDevices.Items)
        {
            string machineFolderPath = projectService.Project.GetMachineFolderPath(machineAndDevice.Machine.Id);
            if (!Directory.Exists(machineFolderPath))
            {
                Directory.CreateDirectory(machineFolderPath);
            }

            if (machineAndDevice.MonitoringDevice is K7dd k7ddMonitoringDevice)
            {
                foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
                {
                    string abnormalFolderPath = projectService.Project.GetAbnormalFolderPath(machineAndDevice.Machine.Id, abnormal.Id);
                    if (!Directory.Exists(abnormalFolderPath)) continue;

                    (List<double>? minValues, List<double>? maxValues) = dataFileService.LoadMinMaxValuesFile(abnormalFolderPath);
                    // Loaded values are accepted only when both lists hold exactly one entry per
                    // feature in AllFeatures. Otherwise the condition keeps what it had.
                    if (minValues != null &&
                        minValues.Count == k7ddMonitoringDevice.AllFeatures.Count &&
                        maxValues != null &&
                        maxValues.Count == k7ddMonitoringDevice.AllFeatures.Count)
                    {
                        abnormal.MinValues = new List<double>(minValues);
                        abnormal.MaxValues = new List<double>(maxValues);

                        // 分析結果のデータを更新する
                        if (abnormal.FeaturesAnalysisResults.Items.Count == abnormal.MinValues.Count)
                        {
                            for (int i = 0; i < abnormal.MinValues.Count; i++)
                            {
                                abnormal.FeaturesAnalysisResults.Items[i].AbnormalData = new List<double>() { abnormal.MinValues[i], abnormal.MaxValues[i] };
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignores senders that are not a Guid and devices that are not K7dd. All abnormal conditions
    /// of the machine lose their results and flags, and the project is not saved here.
    /// </summary>
    private void OnDataFileDeleteRequested(object? sender, EventArgs e)
    {
        if (sender is not Guid targetMachineAndDeviceId) return;

        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(targetMachineAndDeviceId);
        var machine = machineAndDevice?.Machine;

        if (machineAndDevice?.MonitoringDevice is not K7dd || machine == null) return;

        // 分析結果をクリアする
        ClearAnalysisResults(machine);
    }

    /// <summary>
    /// Registering normal data can complete the inputs of every abnormal condition that already has
    /// abnormal data, so each such condition is analysed. The project is saved even when none
    /// qualified, but not when the device is not a K7dd.
    /// </summary>
    private void OnNormalDataRegistered(object? sender, EventArgs e)
    {
        if (sender is not Guid machineAndDeviceId) return;

        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
        if (machineAndDevice == null || machineAndDevice.MonitoringDevice is not K7dd k7ddMonitoringDevice) return;

        // 分析対象データが満たしている場合、ファイル分析を行う
        foreach (var abnormal in machineAndDevice.Machine.AbnormalConditions.Items)
        {
            if (abnormal.IsAbnormalDataRegistered)
            {
                abnormal.FeaturesAnalysisResults.IsDataRegistrationCompleted = true;
                Analyze(machineAndDevice.Machine, abnormal, k7ddMonitoringDevice);
            }
        }

        projectService.Save();
    }

    /// <summary>
    /// The tuple carries the machine-and-device Id first and the abnormal-condition Id second.
    /// </summary>
    private void OnNormalAndAbnormalMachineConditionDataRegistered(object? sender, EventArgs e)
    {
        if (sender is not Tuple<Guid, Guid> information) return;

        var machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(information.Item1);
        var machine = machineAndDevice?.Machine;
        var k7ddMonitoringDevice = machineAndDevice?.MonitoringDevice as K7dd;
        var abnormal = machine?.AbnormalConditions.GetItem(information.Item2);

        // 分析対象データが満たしている場合、ファイル分析を行う
        if (machine == null || k7ddMonitoringDevice == null || abnormal == null) return;

        // The flag is set only if both normal and abnormal data are registered. Analyze runs
        // either way, and CreateAnalysisTarget returns an empty list when its inputs are lacking.
        CompleteDataRegistration(machine, abnormal.Id);

        Analyze(machine, abnormal, k7ddMonitoringDevice);

        projectService.Save();
    }

    /// <summary>
    /// Normal data underlies every abnormal condition, so all results of the machine are cleared.
    /// There is no K7dd check here.
    /// </summary>
    private void OnNormalDataUnregistered(object? sender, EventArgs e)
    {
        if (sender is not Guid machineAndDeviceId) return;

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
        if (machine == null) return;

        ClearAnalysisResults(machine);

        projectService.Save();
    }

    /// <summary>
    /// Only the named abnormal condition is cleared; other conditions keep their results.
    /// </summary>
    private void OnAbnormnalDataUnregistered(object? sender, EventArgs e)
    {
        if (sender is not Tuple<Guid, Guid> information) return;

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(information.Item1)?.Machine;
        var abnormal = machine?.AbnormalConditions.GetItem(information.Item2);

        if (machine == null || abnormal == null) return;

        ClearAnalysisResults(machine, abnormal.Id);

        projectService.Save();
    }

    /// <summary>
    /// Refreshes the normal values on existing results, matched by feature, without recomputing
    /// minima, maxima, scores or thresholds and without saving. Features with no matching logging,
    /// or with null values, keep their old data.
    /// </summary>
    private void OnNormalMachineConditionDataLoaded(object? sender, EventArgs e)
    {
        if (sender is not Guid machineAndDeviceId) return;

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
        if (machine == null || machine.NormalMachineConditionData == null) return;

        foreach (var abnormal in machine.AbnormalConditions.Items)
        {
            foreach (var result in abnormal.FeaturesAnalysisResults.ItemsSource)
            {
                var logging = machine.NormalMachineConditionData.Data.FirstOrDefault(d => d.Features == result.Features);

                if (logging != null &&
                    logging.Values != null)
                {
                    result.NormalData = new List<double>(logging.Values);
                }
            }
        }
    }

    /// <summary>
    /// Abnormal counterpart of OnNormalMachineConditionDataLoaded. It is keyed by the tuple and
    /// leaves results untouched when the condition has no data.
    /// </summary>
    private void OnAbnormalMachineConditionDataLoaded(object? sender, EventArgs e)
    {
        if (sender is not Tuple<Guid, Guid> information) return;

        var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(information.Item1)?.Machine;
        var abnormal = machine?.AbnormalConditions.GetItem(information.Item2);

        if (machine == null || abnormal == null) return;

        foreach (var result in abnormal.FeaturesAnalysisResults.ItemsSource)
        {
            var logging = abnormal.Data?.Data.FirstOrDefault(d => d.Features == result.Features);

            if (logging != null &&
                logging.Values != null)
            {
                result.AbnormalData = new List<double>(logging.Values);
            }
        }
    }

    /// <summary>
    /// Only ever sets the flag to true; resetting it is left to ClearAnalysisResults.
    /// </summary>
    private static void CompleteDataRegistration(Machine.Machine machine, Guid abnormalConditionId)
    {
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);
        if (targetAbnormal == null) return;

        if (machine.IsNormalDataRegistered &&
            targetAbnormal.IsAbnormalDataRegistered)
        {
            targetAbnormal.FeaturesAnalysisResults.IsDataRegistrationCompleted = true;
        }
    }

    /// <summary>
    /// 特徴量分析の結果をクリアする
    /// </summary>
    /// <param name="machine"></param>
    private static void ClearAnalysisResults(Machine.Machine machine)
    {
        foreach (var abnormal in machine.AbnormalConditions.Items)
        {
            abnormal.FeaturesAnalysisResults.ItemsSource.Clear();
            abnormal.FeaturesAnalysisResults.IsDataRegistrationCompleted = false;
            abnormal.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = false;
            abnormal.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = false;
        }
    }

    /// <summary>
    /// 特徴量分析の結果をクリアする
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormalConditionId"></param>
    private static void ClearAnalysisResults(Machine.Machine machine, Guid abnormalConditionId)
    {
        var targetAbnormal = machine.AbnormalConditions.GetItem(abnormalConditionId);

        if (targetAbnormal == null)
        {
            return;
        }

        targetAbnormal.FeaturesAnalysisResults.ItemsSource.Clear();
        targetAbnormal.FeaturesAnalysisResults.IsDataRegistrationCompleted = false;
        targetAbnormal.FeaturesAnalysisResults.IsFeaturesSelectionCompleted = false;
        targetAbnormal.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted = false;
    }

    /// <summary>
    /// Classification must come before thresholds because SetAlarmThresholds branches on each
    /// result's AlarmClassification. Stored results are replaced as a whole, so an empty target
    /// list leaves the condition with no results.
    /// </summary>
    private static void Analyze(Machine.Machine machine, AbnormalCondition abnormalCondition, K7dd k7dd)
    {
        // 分析対象データを作成して分析を実施する

        var analyzeTarget = CreateAnalysisTarget(machine, abnormalCondition, k7dd, abnormalCondition.AbnormalDataClassification);
        SetScoreAndAlarmClassification(analyzeTarget, abnormalCondition);

        if (abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.ApplicationSettingFile)
        {
            SetAlarmThresholdsFromApplicationSettingFileData(analyzeTarget, abnormalCondition);
        }
        else
        {
            SetAlarmThresholds(analyzeTarget, AlarmTiming);
        }

        abnormalCondition.FeaturesAnalysisResults.ItemsSource.Clear();

        abnormalCondition.FeaturesAnalysisResults.ItemsSource.AddRange(analyzeTarget);
    }

    /// <summary>
    /// 分析対象データを作成する
    /// </summary>
    /// <param name="machine"></param>
    /// <param name="abnormal"></param>
    /// <param name="k7dd"></param>
    /// <param name="abnormalDataClassification"></param>
    /// <returns></returns>
    private static List<FeaturesAnalysisResult> CreateAnalysisTarget(Machine.Machine machine, AbnormalCondition abnormal,
        K7dd k7dd, AbnormalDataClassifications abnormalDataClassification)
    {
        var analyzeTarget = new List<FeaturesAnalysisResult>();

        // Each case checks that its source has data. On failure an empty list is returned. For
        // machine condition data, the abnormal and normal Data counts must match because both are
        // read by the same index. Missing normal data compares a count with null and also returns
        // early.
        switch (abnormal.AbnormalDataClassification)
        {
            case AbnormalDataClassifications.MachineConditionData:

                if (abnormal?.Data == null || abnormal.Data.Data.Count != machine.NormalMachineConditionData?.Data.Count)
                    return analyzeTarget;
                break;

            case AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice:

                if (abnormal == null ||
                    abnormal.MinValues == null || !abnormal.MinValues.Any() ||
                    abnormal.MaxValues == null || !abnormal.MaxValues.Any()) return analyzeTarget;
                break;

            case AbnormalDataClassifications.ApplicationSettingFile:

                if (abnormal == null ||
                    abnormal.ApplicationSettingFileData == null ||
                    !abnormal.ApplicationSettingFileData.FeaturesIds.Any()) return analyzeTarget;
                break;
        }

        // One result is built per feature in AllFeatures order. Normal and abnormal Data entries
        // are read at the same index i, so they are assumed to follow that order too.
        for (int i = 0; i < k7dd.AllFeatures.Count; i++)
        {
            var features = k7dd.AllFeatures[i];

            int decimalPlace = k7dd.GetDecimalPlace(features);
            // The device's minimum and maximum alarm threshold constants are scaled to the
            // feature's decimal place and passed to each result.
            double alarnLowThreshold = K7dd.MinimumAlarmThreshold.Int32ToDouble(k7dd.GetDecimalPlace(features));
            double alarmHighThreshold = K7dd.MaximumAlarmThreshold.Int32ToDouble(k7dd.GetDecimalPlace(features));

            var result = new FeaturesAnalysisResult(features, decimalPlace, alarnLowThreshold, alarmHighThreshold);

            // データを登録する

            // 正常データ
            result.NormalData = new List<double>(machine.NormalMachineConditionData?.Data[i].Values ?? new List<double>());
            // Without normal values the minimum and maximum keep whatever the constructor set.
            if (result.NormalData.Any())
            {
                result.NormalDataMin = result.NormalData.Min();
                result.NormalDataMax = result.NormalData.Max();
            }

            // 異常データ
            if (abnormalDataClassification == AbnormalDataClassifications.MachineConditionData)
            {
                result.AbnormalData = new List<double>(abnormal?.Data?.Data[i].Values ?? new List<double>());
            }
            else if (abnormalDataClassification == AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice)
            {
                // Memorized values give a two-element abnormal series of that feature's minimum
                // and maximum, using 0 for a missing entry.
                result.AbnormalData = new List<double>()
                {
                    abnormal?.MinValues?.ElementAtOrDefault(i) ?? 0,
                    abnormal?.MaxValues?.ElementAtOrDefault(i) ?? 0
                };
            }
            else if (abnormalDataClassification == AbnormalDataClassifications.ApplicationSettingFile)
            {
                // Setting files carry no abnormal series. The feature is only marked selected when
                // the file lists its K7dd index, so AbnormalDataMin and AbnormalDataMax keep their
                // defaults.
                if (abnormal?.ApplicationSettingFileData != null &&
                    abnormal.ApplicationSettingFileData.FeaturesIdsSource.Contains(K7ddFeaturesIndex.GetFeaturesIndex(features)))
                {
                    result.IsSelected = true;
                }
            }

            if (result.AbnormalData != null && result.AbnormalData.Any())
            {
                result.AbnormalDataMin = result.AbnormalData.Min();
                result.AbnormalDataMax = result.AbnormalData.Max();
            }

            analyzeTarget.Add(result);
        }

        return analyzeTarget;
    }

    /// <summary>
    /// Setting-file features listed in the file take their classification directly, with no score.
    /// Memorized features matching the device defaults are skipped. Everything else goes through
    /// trend analysis, which sets a score only when the difference passes accuracyRatioCriteria.
    /// </summary>
    private static void SetScoreAndAlarmClassification(List<FeaturesAnalysisResult> results, AbnormalCondition abnormalCondition)
    {
        foreach (var result in results)
        {
            if (abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.ValuesMemorizedInMonitoringDevice)
            {
                // 学習器に記憶させた数値データを使用

                int thresholdDigit = int.Parse("1" + string.Join("", Enumerable.Repeat<string>("0", result.DecimalPlace)));
                int abnormalMax = (int)(result.AbnormalDataMax * thresholdDigit);
                int abnormalMin = (int)(result.AbnormalDataMin * thresholdDigit);
                // When the scaled abnormal maximum equals K7dd.DefaultMinValue and the scaled
                // minimum equals K7dd.DefaultMaxValue, the feature gets no score or
                // classification.
                if (abnormalMax == K7dd.DefaultMinValue && abnormalMin == K7dd.DefaultMaxValue) continue;
            }
            else if (abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.ApplicationSettingFile &&
                     abnormalCondition.ApplicationSettingFileData != null)
            {
                int applicationSettingFileIndex = abnormalCondition.ApplicationSettingFileData.FeaturesIdsSource.IndexOf(K7ddFeaturesIndex.GetFeaturesIndex(result.Features));
                if (applicationSettingFileIndex >= 0)
                {
                    // アプリケーション設定ファイルの情報を使用
                    result.AlarmClassification = abnormalCondition.ApplicationSettingFileData.AlarmClassifications.ElementAtOrDefault(applicationSettingFileIndex);
                    continue;
                }
            }

            // トレンド解析部分を実施し、スコアとアラーム分類を求める

            double fractionalCapacityPerDecimalPlace = Math.Pow(10, -1 * result.DecimalPlace);
            var trend = GetTrend(result);

            // Example with DecimalPlace 1: normal max 20 and abnormal max 23 give +3, and normal
            // min 10 and abnormal min 9 give -1. The larger is +3, and 3 / 0.1 = 30 is at least
            // 10, so Score is 3 / 20 = 0.15 and the class is Upper. Below the criterion, this
            // branch sets nothing.
            if (trend.IsMoreTrend && trend.IsLessTrend)
            {
                // 最大値側と最小値側両方のトレンドがある場合、最大値もしくは最小値の多い方を採用する

                double Larger = Math.Abs(trend.LargerAmongBoth);
                if (trend.LargerAmongBoth > 0 && (Larger / fractionalCapacityPerDecimalPlace) >= accuracyRatioCriteria)
                {
                    result.Score = Larger / Math.Abs(result.NormalDataMax);
                    result.AlarmClassification = AlarmClassifications.Upper;
                }
                else if (trend.LargerAmongBoth < 0 && (Larger / fractionalCapacityPerDecimalPlace) >= accuracyRatioCriteria)
                {
                    result.Score = Larger / Math.Abs(result.NormalDataMin);
                    result.AlarmClassification = AlarmClassifications.Lower;
                }
            }
            else if (trend.IsMoreTrend && !trend.IsLessTrend)
            {
                // 最大値側のみにトレンドがある場合、直接的なトレンド分析を行い、スコアとアラーム分類を求める

                double differBetweenNormalAndAbnormal = Math.Abs(result.AbnormalDataMax - result.NormalDataMax);
                if (differBetweenNormalAndAbnormal / fractionalCapacityPerDecimalPlace >= accuracyRatioCriteria)
                {
                    result.Score = differBetweenNormalAndAbnormal / Math.Abs(result.NormalDataMax);
                }

                result.AlarmClassification = AlarmClassifications.Upper;
            }
            else if (!trend.IsMoreTrend && trend.IsLessTrend)
            {
                // 最小値側のみにトレンドがある場合、直接的なトレンド分析を行い、スコアとアラーム分類を求める

                double differBetweenNormalAndAbnormal = Math.Abs(result.AbnormalDataMin - result.NormalDataMin);
                if (differBetweenNormalAndAbnormal / fractionalCapacityPerDecimalPlace >= accuracyRatioCriteria)
                {
                    result.Score = differBetweenNormalAndAbnormal / Math.Abs(result.NormalDataMin);
                }

                result.AlarmClassification = AlarmClassifications.Lower;
            }
        }
    }

    /// <summary>
    /// IsMoreTrend means the abnormal maximum exceeds the normal maximum, and IsLessTrend means the
    /// abnormal minimum is below the normal minimum. LargerAmongBoth is the signed difference with
    /// the bigger magnitude, with ties going to the maximum side. When both trends hold, its sign
    /// tells which side won.
    /// </summary>
    private static (bool IsMoreTrend, bool IsLessTrend, double LargerAmongBoth) GetTrend(FeaturesAnalysisResult result)
    {
        double differBetweenNormalAndAbnormalMax = result.AbnormalDataMax - result.NormalDataMax;
        double differBetweenNormalAndAbnormalMin = result.AbnormalDataMin - result.NormalDataMin;

        double differBetweenNormalAndAbnormal = Math.Abs(differBetweenNormalAndAbnormalMax) >= Math.Abs(differBetweenNormalAndAbnormalMin) ?
            differBetweenNormalAndAbnormalMax : differBetweenNormalAndAbnormalMin;

        return (differBetweenNormalAndAbnormalMax > 0, differBetweenNormalAndAbnormalMin < 0, differBetweenNormalAndAbnormal);
    }

    /// <summary>
    /// Ratios are fractions of the gap between normal and abnormal extremes. Early gives 0.3 and
    /// 0.5, Middle gives 0.5 and 0.7, and any other timing gives 0.7 and 0.9.
    /// </summary>
    private static (double WarningRatio, double CriticalRatio) GetAlarmRatios(AlarmTimings alarmTiming)
    {
        if (alarmTiming == AlarmTimings.Early)
        {
            return (0.3, 0.5);
        }
        else if (alarmTiming == AlarmTimings.Middle)
        {
            return (0.5, 0.7);
        }
        else
        {
            return (0.7, 0.9);
        }
    }

    #endregion
}
