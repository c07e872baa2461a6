/*
 * Hosts four resistance charts in a two-by-two grid and forwards the view's Loaded event to its
 * view model. All four charts send AxisLimitsChanged to one handler. That handler applies the
 * new limits to every other chart through SetAxisLimitsXWithoutEvent.
 */
using System.Windows;
using System.Windows.Controls;
using ScottPlot;

namespace DDTool.UI.Settings.BasicSettings;

/// <summary>
/// ReferenceResistanceSettingsK7TMView.xaml の相互作用ロジック
/// </summary>
public partial class ReferenceResistanceSettingsK7TMView : UserControl
{
    public ReferenceResistanceSettingsK7TMView()
    {
        InitializeComponent();
        // X軸の経過時間長さの同期イベントを有効化
        this.featuresChart1.AxisLimitsChanged += OnAxisLimitsChanged;
        this.otherChart1.AxisLimitsChanged += OnAxisLimitsChanged;
        this.featuresChart2.AxisLimitsChanged += OnAxisLimitsChanged;
        this.otherChart2.AxisLimitsChanged += OnAxisLimitsChanged;
    }

    private void OnAxisLimitsChanged(object? sender, AxisLimits e)
    {
        // A null sender is ignored; the sender keeps its own limits.
        if (sender == null) return;

        if (sender != featuresChart1)
        {
            featuresChart1.SetAxisLimitsXWithoutEvent(e);
        }
        if (sender != otherChart1)
        {
            otherChart1.SetAxisLimitsXWithoutEvent(e);
        }
        if (sender != featuresChart2)
        {
            featuresChart2.SetAxisLimitsXWithoutEvent(e);
        }
        if (sender != otherChart2)
        {
            otherChart2.SetAxisLimitsXWithoutEvent(e);
        }
    }

    private void View_Loaded(object sender, RoutedEventArgs e)
    {
        // Only a ReferenceResistanceSettingsK7TMViewModel data context is notified; a null or
        // different DataContext is ignored.
        if (this.DataContext is ReferenceResistanceSettingsK7TMViewModel viewModel)
        {
            viewModel.OnLoaded(); // ロード完了を明示的に通知
        }
    }
}
