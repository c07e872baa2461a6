/*
 * Exposes one abnormal condition of one machine for binding: its alarm timing and its selected
 * analysis results. Both are found by id in the project when the view model is built. Every edit
 * goes through OnAlarmLevelChanged: a timing change, the reset-to-default command or the alarm
 * count command. If the threshold calculation was marked completed, that method asks the features
 * analysis service to undo the completion and raises AlarmLevelChanged, so listeners learn the
 * result is stale.
 */
using DDTool.UI.Common.Binding;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using System.Collections.ObjectModel;
using System;
using System.Linq;

namespace DDTool.UI.FeaturesAnalysis.ThresholdCalculation
{
    internal class ThresholdCalculationViewModel : PropertyChangeNotifier
    {
        #region '------ Private Fields ------
        /// <summary>
        /// Set once in the constructor; the default! initializers only silence nullable warnings.
        /// </summary>
        private readonly IProjectService projectService = default!;
        private readonly IFeaturesAnalysisService featuresAnalysisService = default!;
        private readonly Machine machine = default!;
        private readonly AbnormalCondition abnormalCondition = default!;
        #endregion

        #region '------ Event ------
        /// <summary> アラートレベルが変更されたときに発生するイベント </summary>
        internal event EventHandler AlarmLevelChanged = default!;
        #endregion

        #region '------ Public Properties ------
        /// <summary>
        /// 選択された算出目的
        /// </summary>
        public Domain.MonitoringDevice.AlarmTimings SelectedAlarmTiming
        {
            get => this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming;
            set
            {
                // An unchanged value returns early, so no notifications fire and a completed
                // calculation is not reset.
                if(this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming == value)
                {
                    return;
                }
                this.abnormalCondition.FeaturesAnalysisResults.AlarmTiming = value;
                this.RaisePropertyChanged(nameof(SelectedAlarmTiming));
                // FeaturesAnalysisResults is raised too, so bound views rebuild the filtered list
                // after the timing changes.
                this.RaisePropertyChanged(nameof(FeaturesAnalysisResults));
                this.OnAlarmLevelChanged();
            }
        }

        /// <summary>
        /// 初期値に戻すボタンクリック
        /// </summary>
        private DelegateCommand? setDefaultClickedCommand;
        /// <summary>
        /// Created on first access and always executable.
        /// </summary>
        public DelegateCommand SetDefaultClickedCommand 
            => this.setDefaultClickedCommand ?? (this.setDefaultClickedCommand = new(() => { this.OnSetDefaultClicked(); }, () => true));

        /// <summary>
        /// 表示用分析結果
        /// </summary>
        public ObservableCollection<FeaturesAnalysisResult> FeaturesAnalysisResults
        {
            // Each read builds a new collection holding only the selected results, so it does not
            // follow later changes to the items.
            get => new(this.abnormalCondition.FeaturesAnalysisResults.Items.Where(item => item.IsSelected));
        }

        /// <summary>
        /// 特徴量データ算出時
        /// </summary>
        public bool IsFromMachineConditionData => this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineConditionData;

        /// <summary>
        /// アプリケーション設定ファイル算出時
        /// </summary>
        public bool IsFromApplicationSettingFile => this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.ApplicationSettingFile;

        /// <summary>
        /// アラーム回数更新時
        /// </summary>
        private DelegateCommand? alarmCountUpDownExecutedCommand;
        /// <summary>
        /// Alarm count changes handled here reset a completed calculation the same way a timing
        /// change does.
        /// </summary>
        public DelegateCommand AlarmCountUpDownExecutedCommand 
            => this.alarmCountUpDownExecutedCommand ?? (this.alarmCountUpDownExecutedCommand = new(() => { this.OnAlarmLevelChanged(); }, () => true));

        #endregion

        #region '------ Methods ------
        internal ThresholdCalculationViewModel
            (SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, Guid abnormalConditionId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();
            var machine = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
            var abnormalCondition = machine?.AbnormalConditions.GetItem(abnormalConditionId);
            // Throws ArgumentNullException when either the machine or the abnormal condition
            // cannot be found by its id.
            if(machine == null || abnormalCondition == null)
            {
                throw new ArgumentNullException();
            }
            this.machine = machine;
            this.abnormalCondition = abnormalCondition;
        }

        /// <summary>
        /// 初期値に戻す押下時
        /// </summary>
        private void OnSetDefaultClicked()
        {
            // When the timing is already the default it is first set to Early, then to the default; each
            // assignment that changes the value runs the setter's notifications.
            if(this.SelectedAlarmTiming == Domain.MonitoringDevice.AlarmTimings.Middle)
            {
                this.SelectedAlarmTiming = Domain.MonitoringDevice.AlarmTimings.Early;
            }
            this.SelectedAlarmTiming = FeaturesAnalysisService.AlarmTiming;
            // Runs even when the timing already matched the default, so the button still clears a
            // completed calculation.
            this.OnAlarmLevelChanged();
        }

        private void OnAlarmLevelChanged()
        {
            // Acts only when the calculation is marked completed, so AlarmLevelChanged is raised
            // just when that state is cleared, not on every edit.
            if (this.abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted)
            {
                this.featuresAnalysisService.DiscompleteAlarmThresholdCalculation(this.machine, this.abnormalCondition.Id);
                AlarmLevelChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
