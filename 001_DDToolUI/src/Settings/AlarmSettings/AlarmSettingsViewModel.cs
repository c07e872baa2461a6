/*
 * Backs the alarm settings page for one machine and its K7dd monitoring device, building a
 * threshold list that can be read from or written to the device. The list has two sources, chosen
 * by AlarmSettingsType: in AllFeatures mode it is one group built from the device's AlarmInfos,
 * and in the other mode it is built per abnormal condition from picked analysis results. Those
 * per-condition results are aligned into shared columns and then combined column by column through
 * the alarm settings service's Marge. The merged list and the chosen merge targets are stored in
 * the pair's AlarmSettingsInfo, so LoadAllItems can restore them when the page is built again.
 * Edits, picker results, merges and classification switches clear both settingsMatchToDevice and
 * the device's IsAlarmSettingsCompleted, while a successful read or write sets
 * settingsMatchToDevice; CanForward depends on these two flags.
 */
#nullable enable
using DDTool.Application.AlarmSettings;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.FeaturesPicking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DDTool.UI.Settings.AlarmSettings;

/// <summary>
/// アラーム設定画面ビュー モデル
/// </summary>
internal class AlarmSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
{
    /// <summary>
    /// モーダル ポップアップウィンドウを表示するサービス
    /// </summary>
    private readonly IModalPopupService modalPopupService;

    /// <summary>
    /// プロジェクト サービス
    /// </summary>
    private readonly IProjectService projectService;

    private readonly IMonitoringDeviceService monitoringDeviceService;

    /// <summary>
    /// Performs the device read and write, always run through communicationViewModel so that a
    /// communicating popup with a cancel id wraps each call.
    /// </summary>
    private readonly IK7ddCommunicationService k7ddCommunicationService;

    /// <summary>
    /// アラーム設定サービス
    /// </summary>
    private readonly IAlarmSettingsService alarmSettingsService;

    /// <summary>
    /// Key into the project's machine and monitoring device pairs; the constructor uses it once to
    /// find the machine, the device and their stored settings.
    /// </summary>
    private readonly Guid machineAndDeviceId;

    /// <summary>
    /// Holds the page mode (AlarmSettingsType), the saved merged list (MargedInfos) and the saved
    /// merge targets per abnormal condition id; LoadAllItems reads all three to rebuild the page.
    /// </summary>
    private readonly Application.AlarmSettings.AlarmSettingsInfo alarmSettingsInfo;

    /// <summary>
    /// Maps each abnormal condition id to indexes into that condition's selected analysis results;
    /// both the analysis headers and the analysis groups are built by walking this map in its own
    /// order.
    /// </summary>
    private readonly Application.FeaturesPicking.FeaturesPickingInfo featuresPickingInfo;

    /// <summary>
    /// Source of the abnormal conditions whose analysis results feed the FeaturesAnalysisResults
    /// mode.
    /// </summary>
    private readonly Application.Machine.Machine machine;

    /// <summary>
    /// The device model; its AlarmInfos fill the list in AllFeatures mode and are overwritten from
    /// the displayed list before each write.
    /// </summary>
    private readonly K7dd k7dd;

    /// <summary>
    /// Created last in the constructor, after the first load, because only the read and write
    /// handlers use it.
    /// </summary>
    private readonly CommunicationViewModel communicationViewModel;

    /// <summary>
    /// 特徴量選択画面ビュー モデル
    /// </summary>
    private FeaturesPickingViewModel? featuresPickingViewModel;

    /// <summary>
    /// 特徴量取得設定／計算結果／閾値計算から取得したアラーム設定が、監視装置に書き込まれているかどうか
    /// </summary>
    private bool settingsMatchToDevice;

    /// <summary>
    /// 初期値一括設定画面遷移コマンド
    /// </summary>
    private DelegateCommand? allFeaturesClickedCommand;

    /// <summary>
    /// 特徴量選択（閾値計算）画面遷移コマンド
    /// </summary>
    private DelegateCommand? featuresAnalysisResultsClickedCommand;

    /// <summary>
    /// 項目マージコマンド
    /// </summary>
    private DelegateCommand? margeButtonClickedCommand;

    /// <summary>
    /// 計測中／故障切替クリックコマンド
    /// </summary>
    private DelegateCommand<AlarmInfoItem>? switchAlarmClassificationCommand;

    /// <summary>
    /// 値変更時コマンド
    /// </summary>
    private DelegateCommand? onValueChangedCommand;


    /// <summary>
    /// True in AllFeatures mode; otherwise true only when the displayed list holds at least one
    /// item with an AlarmInfo, so a list of empty placeholders cannot be written.
    /// </summary>
    internal bool CanWrite => GetCanWrite();
    /// <summary>
    /// Forward is allowed when the last read or write succeeded with no edit since, or when the
    /// device is already marked complete; every editing path clears both flags.
    /// </summary>
    private bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsAlarmSettingsCompleted;
    bool ISettingsPageViewModel.CanForward => this.CanForward;

    /// <summary>
    /// The same k7dd object seen through two interfaces: the IP address comes from one and the
    /// Modbus slave address from the other.
    /// </summary>
    private IMonitoringDevice MonitoringDevice => this.k7dd;
    private IModbusRtuSlave ModbusRtuSlave => this.k7dd;

    public bool IsFromAllFeatures => this.alarmSettingsInfo.AlarmSettingsType is AlarmSettingsTypes.AllFeatures;

    public DelegateCommand AllFeaturesClickedCommand
    {
        get
        {
            return this.allFeaturesClickedCommand ??= new DelegateCommand(
                () => this.OnAllFeaturesClicked(),
                () => true
            );
        }
    }

    public DelegateCommand FeaturesAnalysisResultsClickedCommand
    {
        get
        {
            // Enabled only when at least one abnormal condition has finished its alarm threshold
            // calculation.
            return this.featuresAnalysisResultsClickedCommand ??= new DelegateCommand(
                () => this.OnFeaturesAnalysisResultsClicked(),
                () => this.machine.AbnormalConditions.Items.Any(i => i.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted)
            );
        }
    }

    public DelegateCommand MargeButtonClickedCommand
    {
        get
        {
            // CanMarge is not a pure check: each time the command re-evaluates, it also sets
            // CanBeMargeTarget flags, replaces the threshold headers and rewrites the stored merge
            // targets.
            return this.margeButtonClickedCommand ??= new DelegateCommand(
                () => this.OnMargeClicked(),
                () => this.CanMarge()
            );
        }
    }

    /// <summary>
    /// Distinct features, by Symbol, of all picked analysis results in first-seen order; an item's
    /// position in this list is its column in every analysis group.
    /// </summary>
    public ObservableCollection<IFeatures>? FeaturesAnalysisListHeaderItems { get; set; }

    /// <summary>
    /// One group per abnormal condition that has selected results, titled parts name and abnormal
    /// name; each group's items sit at their feature's column, with empty items filling gaps.
    /// </summary>
    public ObservableCollection<AlarmInfoGroupe>? GroupesFromFeaturesAnalysis { get; set; }

    public DelegateCommand<AlarmInfoItem> SwitchAlarmClassificationCommand
    {
        get
        {
            return this.switchAlarmClassificationCommand ??= new DelegateCommand<AlarmInfoItem>(
               (AlarmInfoItem item) => this.OnSwitchAlarmClassificationClicked(item),
               (AlarmInfoItem item) => true
            );
        }
    }

    public DelegateCommand OnValueChangedCommand
    {
        get
        {
            return this.onValueChangedCommand ??= new DelegateCommand(
                () => this.OnValueChanged(),
                () => true
            );
        }
    }

    /// <summary>
    /// Column headers of the displayed list: device features in AllFeatures mode, merge-target
    /// features after a picker close, or the analysis headers after CanMarge or a merge.
    /// </summary>
    public ObservableCollection<IFeatures> AlarmThresholdsListHeaderItems { get; set; } = [];

    /// <summary>
    /// The displayed list; every assignment gives it at most one group, and write, switch and save
    /// all read only its first group.
    /// </summary>
    public ObservableCollection<AlarmInfoGroupe> AlarmThresholdsListFeatures { get; set; } = [];

    /// <summary>
    /// コンストラクター
    /// </summary>
    internal AlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
    {
        this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        this.projectService = serviceContainer.GetItem<IProjectService>();
        this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
        this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();

        this.alarmSettingsService = serviceContainer.GetItem<IAlarmSettingsService>();

        this.machineAndDeviceId = machineAndDeviceId;
        // GetItem can yield null, so the pair, its machine and its device are checked before use.
        var mmd = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
        var machine = mmd?.Machine;
        var k7dd = mmd?.MonitoringDevice as K7dd;

        // A missing pair, a missing machine or a device that is not a K7dd all stop construction
        // with the same exception.
        if (mmd is null || machine is null || k7dd is null)
        {
            throw new ArgumentNullException();
        }

        this.alarmSettingsInfo = mmd.AlarmSettingsInfo;
        this.featuresPickingInfo = mmd.FeaturesPickingInfo;
        this.machine = machine;
        this.k7dd = k7dd;

        this.LoadAllItems();

        // Passing null notifies every property at once, refreshing all bindings after the load.
        RaisePropertyChanged(null);

        this.communicationViewModel = new CommunicationViewModel(serviceContainer, k7dd);
    }

    void ISettingsPageViewModel.SetDefaultValues()
    {
        // The flags are cleared only when the device reports that applying defaults changed
        // something; the page then switches to AllFeatures mode and rebuilds from the device's
        // AlarmInfos either way.
        if (k7dd.SetDefaultValuesToAlarmSettings())
        {
            this.settingsMatchToDevice = false;
            this.MonitoringDevice.IsAlarmSettingsCompleted = false;
        }
        this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.AllFeatures;
        this.LoadAllItems();
        RaisePropertyChanged(null);
    }

    async void ISettingsPageViewModel.OnReadClicked()
    {
        // The lambda receives the cancel id from the popup and passes the k7dd object to the read
        // together with its address.
        var result = await this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
        {
            return await this.k7ddCommunicationService.ReadAlarmSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7dd, cancelId);
        });
        // On a failed read both flags are cleared and the list is left as it was, with no reload.
        if (result.IsAnyErrorOccured)
        {
            this.settingsMatchToDevice = false;
            this.MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        // A successful read marks the page as matching the device and forces AllFeatures mode, so
        // the list is rebuilt from the device's AlarmInfos and any analysis view is dropped.
        this.settingsMatchToDevice = true;
        this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.AllFeatures;
        this.LoadAllItems();
        RaisePropertyChanged(null);
    }

    async void ISettingsPageViewModel.OnWriteClicked()
    {
        // With no displayed group there is nothing to copy or send.
        if (!this.AlarmThresholdsListFeatures.Any())
        {
            return;
        }

        // The device list is replaced before sending, so it keeps the new contents even when the
        // write fails. Placeholders are skipped, so gaps collapse: items [A, empty, B] become
        // AlarmInfos [A, B].
        k7dd.AlarmInfos.Clear();
        foreach (var i in this.AlarmThresholdsListFeatures.First().AlarmInfoItems)
        {
            if (i.AlarmInfo is not null)
            {
                k7dd.AlarmInfos.Add(i.AlarmInfo);
            }
        }

        var result = await this.communicationViewModel.ShowCommunicatingWith(async cancelId =>
        {
            return await this.k7ddCommunicationService.WriteAlarmSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7dd, cancelId);
        });
        // On failure both flags are cleared; the device's AlarmInfos stay as just copied.
        if (result.IsAnyErrorOccured)
        {
            this.settingsMatchToDevice = false;
            this.MonitoringDevice.IsAlarmSettingsCompleted = false;
            return;
        }

        // Success sets only settingsMatchToDevice; IsAlarmSettingsCompleted is left unchanged, but
        // CanForward already becomes true.
        this.settingsMatchToDevice = true;
        RaisePropertyChanged(null);
    }

    /// <summary>
    /// アイテム読み込み
    /// </summary>
    private void LoadAllItems()
    {
        // In AllFeatures mode the list comes first and the headers second, since the headers are
        // read from the same device AlarmInfos.
        if (this.alarmSettingsInfo.AlarmSettingsType is AlarmSettingsTypes.AllFeatures)
        {
            this.LoadAlarmThresholdsListFeatures();
            this.CreateAlarmThresholdsListHeaderItems();
        }
        else
        {
            // Analysis headers must exist before the groups, because
            // SetGroupesFromFeaturesAnalysis places each item at its header's index. The saved
            // merged list then replaces the displayed list when one exists.
            this.CreateFeaturesAnalysisListHeaderItems();
            this.SetGroupesFromFeaturesAnalysis();
            this.LoadMargedItems();
            if (this.alarmSettingsInfo.MargeTargetFeaturesWithAbnormalId is not null && this.alarmSettingsInfo.MargeTargetFeaturesWithAbnormalId.Any())
            {
                // Condition ids are filtered exactly as groups are built, so the i-th id belongs
                // to the i-th group; this pairs saved merge targets with the right group.
                var conditionIds = this.GetGroupedAbnormalConditionIds();
                for (int i = 0; i < conditionIds.Count; i++)
                {
                    var targetFeatures = this.GroupesFromFeaturesAnalysis?.ElementAtOrDefault(i);
                    var targetList = this.alarmSettingsInfo.MargeTargetFeaturesWithAbnormalId.GetValueOrDefault(conditionIds[i]);
                    if (targetFeatures is not null && targetList is not null)
                    {
                        for (int j = 0; j < targetList.Count; j++)
                        {
                            // Saved targets are matched back by feature Symbol, not by object,
                            // since the groups were just rebuilt with new items.
                            var item = targetFeatures.AlarmInfoItems.FirstOrDefault(x => x.AlarmInfo?.Features.Symbol == targetList[j].Symbol);
                            if (item is not null)
                            {
                                item.IsMargeTarget = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 書込みボタンの有効化制御
    /// </summary>
    private bool GetCanWrite()
    {
        // AllFeatures mode always allows a write, even with an empty list.
        if (this.IsFromAllFeatures) { return true; }

        return this.AlarmThresholdsListFeatures.Any(x => x.AlarmInfoItems.Any(a => a.AlarmInfo is not null));
    }

    /// <summary>
    /// 初期値一括設定クリックイベント
    /// </summary>
    private void OnAllFeaturesClicked()
    {
        // A new picker is built on each click, seeded with the device's current alarm features and
        // the K7dd pick limits; the handler is attached to that new instance only.
        this.featuresPickingViewModel = new FeaturesPickingViewModel(k7dd.WiringMethod, k7dd.AlarmInfos.Select(x => x.Features), K7dd.CanPickMore, K7dd.CountForAlarmTypesLimit);
        this.featuresPickingViewModel.CloseRequested += this.OnAllFeaturesPickingCloseRequested;

        this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
    }

    private void LoadAlarmThresholdsListFeatures()
    {
        // A single untitled group, one item per device AlarmInfo in device order.
        ObservableCollection<AlarmInfoGroupe> list = [];
        var groupe = new AlarmInfoGroupe(null);

        foreach (var info in k7dd.AlarmInfos)
        {
            AlarmInfoItem alarmInfoItem = new AlarmInfoItem(info, 0);
            groupe.AlarmInfoItems.Add(alarmInfoItem);
        }
        list.Add(groupe);

        this.AlarmThresholdsListFeatures = list;
    }

    private void CreateAlarmThresholdsListHeaderItems()
    {
        List<IFeatures> listItems = [];

        // In analysis mode only items marked as merge targets give headers, in group then column
        // order; with no groups the method returns early and keeps the old headers.
        if (this.alarmSettingsInfo.AlarmSettingsType is AlarmSettingsTypes.AllFeatures)
        {
            foreach (var info in k7dd.AlarmInfos)
            {
                listItems.Add(info.Features);
            }
        }
        else
        {
            if (this.GroupesFromFeaturesAnalysis is null) { return; }

            foreach (var groupe in this.GroupesFromFeaturesAnalysis)
            {
                foreach (var item in groupe.AlarmInfoItems)
                {
                    if (item.IsMargeTarget && item.AlarmInfo is not null)
                    {
                        listItems.Add(item.AlarmInfo.Features);
                    }
                }
            }
        }

        // No change notification is raised here; every caller raises it afterwards.
        this.AlarmThresholdsListHeaderItems.Clear();
        this.AlarmThresholdsListHeaderItems = new ObservableCollection<IFeatures>(listItems);
    }

    /// <summary>
    /// 特徴量選択（異常）結果クリックイベント
    /// </summary>
    private void OnFeaturesAnalysisResultsClicked()
    {
        // The picker is seeded with the saved picked indexes and is given the device's
        // decimal-place lookup together with the K7dd pick limits.
        this.featuresPickingViewModel = new FeaturesPickingViewModel(
            this.machine.AbnormalConditions.Items,
            this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId,
            K7dd.CanPickMore, K7dd.CountForAlarmTypesLimit, this.k7dd.GetDecimalPlace);
        this.featuresPickingViewModel.CloseRequested += (s, e) =>
        {
            // Closing by any reason other than Ok leaves the mode, the saved picks and the list
            // unchanged.
            if (e?.CloseReason is CloseReasons.Ok)
            {
                // アラーム設定を初期化
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsAlarmSettingsCompleted = false;
                // The new picks are saved into featuresPickingInfo before any rebuild, because the
                // header and group builders read their indexes from it.
                this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.FeaturesAnalysisResults;
                // 選択状況を記録
                this.featuresPickingViewModel.MemoryPickedFeatureAnalysisIndexes(this.featuresPickingInfo);
                this.CreateFeaturesAnalysisListHeaderItems();
                this.SetGroupesFromFeaturesAnalysis();
                this.CreateAlarmThresholdsListHeaderItems();

                // Fresh groups usually have no merge targets, so the headers come out empty and
                // the old merged list is cleared instead of being shown under wrong columns.
                if (!this.AlarmThresholdsListHeaderItems.Any())
                {
                    AlarmThresholdsListFeatures.Clear();
                }

                RaisePropertyChanged(null);
            }
        };

        this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
    }

    /// <summary>
    /// 特徴量選択（項閾値計算結果）結果からアラーム閾値ヘッダー項目を作成する
    /// </summary>
    private void CreateFeaturesAnalysisListHeaderItems()
    {
        // Conditions missing from the machine and indexes past the end of a condition's selected
        // results are skipped. Example: condition A picks [0, 2] giving X and Z, condition B picks
        // [1] giving another Z; the headers are [X, Z].
        List<IFeatures> listItems = [];

        foreach (var dictionary in this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId)
        {
            var condition = this.machine.AbnormalConditions.Items.FirstOrDefault(i => i.Id == dictionary.Key);
            if (condition is not null)
            {
                foreach (var index in dictionary.Value)
                {
                    // Indexes count only selected results, so index 1 means the second selected
                    // result, not the second result overall.
                    var result = condition.FeaturesAnalysisResults.Items.Where(x => x.IsSelected).ElementAtOrDefault(index);
                    if (result is not null)
                    {
                        if (!listItems.Any(f => f.Symbol == result.Features.Symbol))
                        {
                            listItems.Add(result.Features);
                        }
                    }
                }
            }

        }

        this.FeaturesAnalysisListHeaderItems = new ObservableCollection<IFeatures>(listItems);
    }

    /// <summary>
    /// 特徴量選択（異常）結果からアラーム閾値アイテムを作成する
    /// </summary>
    private void SetGroupesFromFeaturesAnalysis()
    {
        // A condition with no selected results gets no group; GetGroupedAbnormalConditionIds drops
        // the same conditions so group and id positions stay paired.
        this.GroupesFromFeaturesAnalysis = [];
        foreach (var dictionary in this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId)
        {
            var condition = this.machine.AbnormalConditions.Items.FirstOrDefault(i => i.Id == dictionary.Key);
            if (condition is not null)
            {
                AlarmInfoGroupe alarmInfoGroupe = new AlarmInfoGroupe(condition.PartsName + " / " + condition.AbnormalName);

                var list = condition.FeaturesAnalysisResults.Items.Where(x => x.IsSelected);
                if (list.Any())
                {
                    foreach (var index in dictionary.Value)
                    {
                        var result = list.ElementAtOrDefault(index);
                        if (result is not null)
                        {
                            // 項目の順番に合わせる
                            var targetIndex = this.FeaturesAnalysisListHeaderItems?.IndexOf(result.Features);
                            // Example with headers [X, Y, Z] and picks Z then X: Z has index 2 and
                            // the group is empty, so two empty items are added and Z appended,
                            // giving [e, e, Z]; X has index 0 and 0 < 3, so it replaces slot 0,
                            // giving [X, e, Z].
                            if (targetIndex is int t and >= 0 && t < alarmInfoGroupe.AlarmInfoItems.Count)
                            {
                                alarmInfoGroupe.AlarmInfoItems[t] = new AlarmInfoItem(result);
                            }
                            else
                            {
                                while (alarmInfoGroupe.AlarmInfoItems.Count < targetIndex)
                                {
                                    alarmInfoGroupe.AlarmInfoItems.Add(new AlarmInfoItem());
                                }

                                alarmInfoGroupe.AlarmInfoItems.Add(new AlarmInfoItem(result));
                            }


                        }
                    }

                    // A group is added whenever the condition has selected results, even if none
                    // of its indexes resolved.
                    this.GroupesFromFeaturesAnalysis.Add(alarmInfoGroupe);
                }
            }
        }
    }

    /// <summary>
    /// 項目マージ結果がある場合は、復元する
    /// </summary>
    private void LoadMargedItems()
    {
        // Without a saved merge the displayed list is left as it is.
        if (!this.alarmSettingsInfo.MargedInfos.Any()) { return; }

        ObservableCollection<AlarmInfoGroupe> list = [];
        var groupe = new AlarmInfoGroupe(null);

        // A null entry was saved for an empty column, so it becomes an empty item again and the
        // remaining items keep their column positions.
        foreach (var info in this.alarmSettingsInfo.MargedInfos)
        {
            if (info is null)
            {
                groupe.AlarmInfoItems.Add(new AlarmInfoItem());
            }
            else
            {
                AlarmInfoItem alarmInfoItem = new AlarmInfoItem(info, 0);
                groupe.AlarmInfoItems.Add(alarmInfoItem);
            }
        }
        list.Add(groupe);

        this.AlarmThresholdsListFeatures = list;
        RaisePropertyChanged(nameof(AlarmThresholdsListFeatures));
    }

    /// <summary>
    /// 特徴量マージクリックイベント
    /// </summary>
    private void OnMargeClicked()
    {
        // The flags are cleared before the early return, so even a merge that does nothing marks
        // the page as not matching the device.
        this.settingsMatchToDevice = false;
        this.MonitoringDevice.IsAlarmSettingsCompleted = false;

        if (this.FeaturesAnalysisListHeaderItems is null
            || !this.FeaturesAnalysisListHeaderItems.Any()
            || this.GroupesFromFeaturesAnalysis is null
            || !this.GroupesFromFeaturesAnalysis.Any())
        {
            return;
        }

        ObservableCollection<AlarmInfoGroupe> list = [];
        var groupe = new AlarmInfoGroupe(null);
        // One pass per header column; ElementAtOrDefault yields null for a group shorter than the
        // column index, and such entries are skipped.
        var conditionCount = this.FeaturesAnalysisListHeaderItems.Count();
        for (int i = 0; i < conditionCount; i++)
        {
            var currentFeaturesAlarmInfoItems = this.GroupesFromFeaturesAnalysis?.Select(x => x.AlarmInfoItems.ElementAtOrDefault(i));
            if (currentFeaturesAlarmInfoItems is not null)
            {
                List<AlarmInfo> sourceAlarmInfos = [];
                List<AlarmInfoItem> sourceAlarmInfoItems = [];
                foreach (var alarmInfoItem in currentFeaturesAlarmInfoItems)
                {
                    if (alarmInfoItem is not null && alarmInfoItem.AlarmInfo is not null)
                    {
                        if (alarmInfoItem.IsMargeTarget)
                        {
                            sourceAlarmInfos.Add(alarmInfoItem.AlarmInfo);
                        }
                        else
                        {
                            sourceAlarmInfoItems.Add(alarmInfoItem);
                        }
                    }
                }

                // A column with no merge target becomes an empty item; otherwise the service
                // merges that column's targets into one AlarmInfo. Example: with two groups and
                // three columns, targets in both groups at column 0 and none at column 1 give
                // [merged, empty, …].
                if (!sourceAlarmInfos.Any())
                {
                    groupe.AlarmInfoItems.Add(new AlarmInfoItem());
                }
                else
                {
                    var result = this.alarmSettingsService.Marge(sourceAlarmInfos);
                    AlarmInfoItem alarmInfoItem = new AlarmInfoItem(result, 0);
                    groupe.AlarmInfoItems.Add(alarmInfoItem);
                }
            }
        }

        // The threshold headers become the same collection object as the analysis headers, so the
        // merged row lines up with the analysis columns.
        this.AlarmThresholdsListHeaderItems = this.FeaturesAnalysisListHeaderItems;
        list.Add(groupe);

        this.AlarmThresholdsListFeatures = list;
        RaisePropertyChanged(nameof(AlarmThresholdsListHeaderItems));
        RaisePropertyChanged(nameof(AlarmThresholdsListFeatures));

        // Saving right after the merge lets LoadAllItems restore this list when the page is built
        // again.
        this.MemoryMargeInfos();
    }

    private void MemoryMargeInfos()
    {
        // Only the first displayed group is saved, with null for each empty column so column
        // positions survive the round trip.
        if (!this.AlarmThresholdsListFeatures.Any())
        {
            return;
        }

        this.alarmSettingsInfo.MargedInfos.Clear();
        foreach (var i in this.AlarmThresholdsListFeatures.First().AlarmInfoItems)
        {
            if (i.AlarmInfo is null)
            {
                this.alarmSettingsInfo.MargedInfos.Add(null);
            }
            else
            {
                this.alarmSettingsInfo.MargedInfos.Add(i.AlarmInfo);
            }
        }
    }

    /// <summary>
    /// マージボタン　押下可否判定
    /// </summary>
    private bool CanMarge()
    {
        // Walks the columns the same way OnMargeClicked does and returns false before any flag
        // changes when headers or groups are missing.
        if (this.FeaturesAnalysisListHeaderItems is null
            || !this.FeaturesAnalysisListHeaderItems.Any()
            || this.GroupesFromFeaturesAnalysis is null
            || !this.GroupesFromFeaturesAnalysis.Any())
        {
            return false;
        }

        var conditionCount = this.FeaturesAnalysisListHeaderItems.Count();
        for (int i = 0; i < conditionCount; i++)
        {
            var currentFeaturesAlarmInfoItems = this.GroupesFromFeaturesAnalysis?.Select(x => x.AlarmInfoItems.ElementAtOrDefault(i));
            if (currentFeaturesAlarmInfoItems is not null)
            {
                List<AlarmInfo> sourceAlarmInfos = [];
                List<AlarmInfoItem> sourceAlarmInfoItems = [];
                foreach (var item in currentFeaturesAlarmInfoItems)
                {
                    if (item is not null && item.AlarmInfo is not null)
                    {
                        if (item.IsMargeTarget)
                        {
                            sourceAlarmInfos.Add(item.AlarmInfo);
                        }
                        else
                        {
                            sourceAlarmInfoItems.Add(item);
                        }
                    }
                }

                // With no target yet in a column, every item there may become one; once a target
                // exists, the service compares each remaining item with the first target.
                if (!sourceAlarmInfos.Any() && sourceAlarmInfoItems.Any())
                {
                    foreach (var item in sourceAlarmInfoItems)
                    {
                        item.CanBeMargeTarget = true;
                    }
                }
                else
                {
                    var result = this.alarmSettingsService.CanMarge(sourceAlarmInfos.First(), sourceAlarmInfoItems.Select(x => x.AlarmInfo));
                    // result[j] is applied to the j-th non-target item, in group order, the same
                    // order in which they were collected.
                    for (int j = 0; j < result.Count; j++)
                    {
                        sourceAlarmInfoItems[j].CanBeMargeTarget = result[j];
                    }
                }
            }
        }

        this.AlarmThresholdsListHeaderItems = this.FeaturesAnalysisListHeaderItems;
        RaisePropertyChanged(nameof(AlarmThresholdsListHeaderItems));

        this.MemorySelectedCondition();

        // The merge button is enabled only while at least one item in any group is marked as a
        // merge target.
        return this.GroupesFromFeaturesAnalysis?.Any(x => x.AlarmInfoItems.Any(a => a.IsMargeTarget)) ?? false;
    }

    /// <summary>
    /// Ids of the abnormal conditions that SetGroupesFromFeaturesAnalysis makes a group for, in
    /// group order.
    /// </summary>
    private List<Guid> GetGroupedAbnormalConditionIds()
    {
        return this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId
            .Select(d => this.machine.AbnormalConditions.Items.FirstOrDefault(c => c.Id == d.Key))
            .Where(c => c is not null && c.FeaturesAnalysisResults.Items.Any(x => x.IsSelected))
            .Select(c => c!.Id).ToList();
    }

    /// <summary>
    /// マージ対象の条件を記録する
    /// </summary>
    private void MemorySelectedCondition()
    {
        // The stored map is rebuilt from scratch on each call; a null group collection makes the
        // loop condition false, so nothing is recorded.
        this.alarmSettingsInfo.MargeTargetFeaturesWithAbnormalId = [];
        var conditionIds = this.GetGroupedAbnormalConditionIds();
        for (int i = 0; i < this.GroupesFromFeaturesAnalysis?.Count; i++)
        {
            var id = conditionIds[i];
            var targetList = this.GroupesFromFeaturesAnalysis[i].AlarmInfoItems.Where(x => x.IsMargeTarget);
            if (targetList.Any())
            {
                List<IFeatures> featuresList = [];
                foreach (var item in targetList)
                {
                    if (item.AlarmInfo is not null)
                    {
                        featuresList.Add(item.AlarmInfo.Features);
                    }
                }

                // Conditions without any marked item get no entry, which LoadAllItems reads as
                // having no targets.
                this.alarmSettingsInfo.MargeTargetFeaturesWithAbnormalId.Add(id, featuresList);
            }
        }
    }

    /// <summary>
    /// 計測中／故障切替クリックイベント
    /// </summary>
    private void OnSwitchAlarmClassificationClicked(AlarmInfoItem item)
    {
        // The flags are cleared even when the click is then ignored.
        this.settingsMatchToDevice = false;
        this.MonitoringDevice.IsAlarmSettingsCompleted = false;

        if (item.AlarmInfo is null || !this.AlarmThresholdsListFeatures.Any()) { return; }

        var list = this.AlarmThresholdsListFeatures.First();
        foreach (var info in list.AlarmInfoItems)
        {
            // Items are matched by feature Name, so every item with the clicked item's name
            // toggles: Upper becomes Lower, and any other classification becomes Upper.
            if (info.AlarmInfo is not null && info.AlarmInfo.Features.Name == item.AlarmInfo?.Features.Name)
            {
                if (info.AlarmInfo.AlarmClassification is AlarmClassifications.Upper)
                {
                    info.AlarmInfo.AlarmClassification = AlarmClassifications.Lower;
                }
                else
                {
                    info.AlarmInfo.AlarmClassification = AlarmClassifications.Upper;
                }
            }
        }

        // A new collection holding the same group replaces the old one so that bindings see a
        // changed list.
        AlarmThresholdsListFeatures = [];
        AlarmThresholdsListFeatures.Add(list);
        RaisePropertyChanged(nameof(AlarmThresholdsListFeatures));
    }

    private void OnValueChanged()
    {
        // Called for edits made in the list; any edit means the device no longer holds what is
        // shown.
        this.settingsMatchToDevice = false;
        this.MonitoringDevice.IsAlarmSettingsCompleted = false;
    }

    public void PostExecuteOnGoHome()
    {
    }

    public void PostExecuteOnBack()
    {
    }

    public Task<bool> PreExecuteOnProgress()
    {
        // Always lets the page move forward, with no check.
        return Task.Run(() => { return true; });
    }

    public void PostExecuteOnProgress()
    {
    }

    private void OnAllFeaturesPickingCloseRequested(object? s, PopupWindowCloseEvnetArgs? e)
    {
        // Only an Ok close applies the picks; other reasons leave everything unchanged.
        if (e?.CloseReason is CloseReasons.Ok)
        {
            // アラーム設定を初期化
            this.settingsMatchToDevice = false;
            this.MonitoringDevice.IsAlarmSettingsCompleted = false;
            this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.AllFeatures;

            // 特徴量選択の結果をアラーム設定に適用する
            var voltageFeatures = this.featuresPickingViewModel?.VoltageFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
            var currentFeatures = this.featuresPickingViewModel?.CurrentFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
            var powerAndFrequencyFeatures = this.featuresPickingViewModel?.PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
            // Voltage features may be null and are passed as they are; without current or power
            // and frequency picks the device alarms are left alone, though the mode has already
            // switched to AllFeatures.
            if (currentFeatures is not null && powerAndFrequencyFeatures is not null)
            {
                // The service builds the device's AlarmInfos from the picks with default
                // thresholds; the list and headers are then rebuilt from them in that order.
                this.alarmSettingsService.CreateAlarmInfosByDefaultAlarmThresholds(this.k7dd, voltageFeatures, currentFeatures, powerAndFrequencyFeatures);
                this.LoadAlarmThresholdsListFeatures();
                this.CreateAlarmThresholdsListHeaderItems();
            }

            RaisePropertyChanged(null);
        }
    }
}
