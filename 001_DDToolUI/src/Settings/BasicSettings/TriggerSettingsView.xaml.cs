/*
 * Keeps the horizontal axes of the trigger-source chart and the confirmation chart in step, and
 * passes the trigger-source chart's TriggerLevelDraggedOnProtected event to the page's view model.
 * Both charts report axis changes to one handler, which copies the new X limits onto whichever
 * chart did not raise the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using ScottPlot;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class TriggerSettingsView : System.Windows.Controls.UserControl
    {
        public TriggerSettingsView()
        {
            InitializeComponent();

            this.triggerSourceChart.AxisLimitsChanged += OnAxisLimitsChanged;
            this.triggerSourceChart.TriggerLevelDraggedOnProtected += OnTriggerLevelDraggedOnProtected;
            this.forConfirmationChart.AxisLimitsChanged += OnAxisLimitsChanged;
        }

        /// <summary>
        /// A null sender is ignored. The other chart is updated through SetAxisLimitsXWithoutEvent;
        /// if that raised AxisLimitsChanged again, the two charts would keep re-entering this
        /// handler.
        /// </summary>
        private void OnAxisLimitsChanged(object? sender, AxisLimits e)
        {
            if (sender == null)
            {
                return;
            }
            if (sender != triggerSourceChart)
            {
                triggerSourceChart.SetAxisLimitsXWithoutEvent(e);
            }
            if (sender != forConfirmationChart)
            {
                forConfirmationChart.SetAxisLimitsXWithoutEvent(e);
            }
        }

        private void OnTriggerLevelDraggedOnProtected(object? sender, EventArgs e)
        {
            // Does nothing when the DataContext is missing or is not a TriggerSettingsViewModel.
            var vm = DataContext as TriggerSettingsViewModel;
            vm?.OnTriggerLevelDraggedOnProtected();
        }
    }

}
