/*
 * Popup in which the user picks features: all of a K7DD's or a KM's features in voltage, current
 * and power-and-frequency groups, the features that each abnormal condition's analysis selected,
 * or the features of the alarm settings. The picks are read from the groups after the popup closes
 * with Ok. Where the caller gives a pick limit, a pick past it is refused.
 */
using System.Collections.ObjectModel;
using DDTool.Application.FeaturesPicking;
using DDTool.Application.Machine;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.FeaturesPicking
{
    internal class FeaturesPickingItem : PropertyChangeNotifier
    {
        private readonly Func<bool> canPickMore;
        private bool isPicked;

        public IFeatures Features { get; }
        public string Name => Features.Name;

        public bool IsPicked
        {
            get => isPicked;
            set
            {
                // A new pick is refused once the limit is reached; the view reads the value back.
                if (value && !isPicked && !canPickMore())
                {
                    RaisePropertyChanged();
                    return;
                }
                SetProperty(ref isPicked, value);
            }
        }

        internal FeaturesPickingItem(IFeatures features, bool isPicked, Func<bool> canPickMore)
        {
            Features = features;
            this.isPicked = isPicked;
            this.canPickMore = canPickMore;
        }
    }

    internal class FeaturesPickingGroupe
    {
        public string? Name { get; }
        public Guid AbnormalId { get; }
        public ObservableCollection<FeaturesPickingItem> GroupeItems { get; } = [];

        internal FeaturesPickingGroupe(string? name, Guid abnormalId = default)
        {
            Name = name;
            AbnormalId = abnormalId;
        }
    }

    internal class FeaturesPickingViewModel : PopupViewModelBase
    {
        private readonly Func<IEnumerable<IFeatures>, bool>? canPickMore;
        private readonly Func<IEnumerable<IFeatures>, (int count, int limit)>? countForLimit;

        public ObservableCollection<FeaturesPickingGroupe> VoltageFeatures { get; } = [];
        public ObservableCollection<FeaturesPickingGroupe> CurrentFeatures { get; } = [];
        public ObservableCollection<FeaturesPickingGroupe> PowerAndFrequencyFeatures { get; } = [];
        public ObservableCollection<FeaturesPickingGroupe> ItemsByFeaturesAnalysis { get; } = [];
        public ObservableCollection<FeaturesPickingGroupe> ItemsByAlarmSettings { get; } = [];

        private IEnumerable<FeaturesPickingItem> AllItems =>
            new[] { VoltageFeatures, CurrentFeatures, PowerAndFrequencyFeatures, ItemsByFeaturesAnalysis, ItemsByAlarmSettings }
                .SelectMany(x => x).SelectMany(x => x.GroupeItems);

        private IEnumerable<IFeatures> PickedFeatures => AllItems.Where(x => x.IsPicked).Select(x => x.Features);

        /// <summary>"count / limit" of the picks where the caller gives a limit, else empty.</summary>
        public string PickedCountText => countForLimit?.Invoke(PickedFeatures) is (int count, int limit) ? $"{count} / {limit}" : string.Empty;

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Ok));

        private DelegateCommand? cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Cancel));

        /// <summary>All K7DD features of the wiring method, the given ones picked.</summary>
        internal FeaturesPickingViewModel(WiringMethods wiringMethod, IEnumerable<IFeatures> pickedFeatures,
            Func<IEnumerable<IFeatures>, bool>? canPickMore, Func<IEnumerable<IFeatures>, (int count, int limit)>? countForLimit)
        {
            this.canPickMore = canPickMore;
            this.countForLimit = countForLimit;
            AddGroupe(VoltageFeatures, null, K7ddFeaturesSource.GetVoltageFeatures(wiringMethod), pickedFeatures);
            AddGroupe(CurrentFeatures, null, K7ddFeaturesSource.GetCurrentFeatures(wiringMethod), pickedFeatures);
            AddGroupe(PowerAndFrequencyFeatures, null, K7ddFeaturesSource.GetOtherFeatures(wiringMethod), pickedFeatures);
        }

        internal FeaturesPickingViewModel(WiringMethods wiringMethod, List<K7ddFeatures> pickedFeatures)
            : this(wiringMethod, pickedFeatures, null, null) { }

        /// <summary>All KM measurements of the phase and wire type and circuits, the given ones picked.</summary>
        internal FeaturesPickingViewModel(PhaseAndWireTypes phaseAndWireType, CircuitOnOff circuitB, CircuitOnOff circuitC, CircuitOnOff circuitD, List<KmMeasurements> pickedFeatures)
        {
            AddGroupe(VoltageFeatures, null, KmFeaturesSource.GetVoltageMeasurements(phaseAndWireType), pickedFeatures);
            AddGroupe(CurrentFeatures, null, KmFeaturesSource.GetCurrentMeasurements(phaseAndWireType, circuitB, circuitC, circuitD), pickedFeatures);
            AddGroupe(PowerAndFrequencyFeatures, null, KmFeaturesSource.GetOtherLoggingMeasurements(phaseAndWireType, circuitB, circuitC, circuitD), pickedFeatures);
        }

        /// <summary>
        /// One group per abnormal condition holding the features its analysis selected; the picked
        /// indexes into those selected results are given per abnormal condition id.
        /// </summary>
        internal FeaturesPickingViewModel(IEnumerable<AbnormalCondition> abnormalConditions, Dictionary<Guid, List<int>>? pickedIndexes,
            Func<IEnumerable<IFeatures>, bool>? canPickMore, Func<IEnumerable<IFeatures>, (int count, int limit)>? countForLimit,
            Func<IFeatures?, int> getDecimalPlace)
        {
            this.canPickMore = canPickMore;
            this.countForLimit = countForLimit;
            foreach (var condition in abnormalConditions)
            {
                var groupe = new FeaturesPickingGroupe(condition.PartsName + " / " + condition.AbnormalName, condition.Id);
                var picked = pickedIndexes?.GetValueOrDefault(condition.Id) ?? [];
                var index = 0;
                foreach (var result in condition.FeaturesAnalysisResults.Items.Where(x => x.IsSelected))
                {
                    groupe.GroupeItems.Add(CreateItem(result.Features, picked.Contains(index++)));
                }
                ItemsByFeaturesAnalysis.Add(groupe);
            }
        }

        /// <summary>The features of the alarm settings, those already logged picked.</summary>
        internal FeaturesPickingViewModel(List<AlarmInfo> alarmInfos, List<K7ddFeatures> pickedFeatures, Func<IFeatures?, int> getDecimalPlace)
        {
            AddGroupe(ItemsByAlarmSettings, null, alarmInfos.Select(x => x.Features), pickedFeatures);
        }

        /// <summary>
        /// Keeps the picked indexes of each abnormal condition's group in the picking info and gives
        /// back the picked features.
        /// </summary>
        internal IEnumerable<IFeatures> MemoryPickedFeatureAnalysisIndexes(FeaturesPickingInfo featuresPickingInfo)
        {
            featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId = ItemsByFeaturesAnalysis.ToDictionary(
                groupe => groupe.AbnormalId,
                groupe => groupe.GroupeItems.Select((item, index) => (item, index)).Where(x => x.item.IsPicked).Select(x => x.index).ToList());
            return ItemsByFeaturesAnalysis.SelectMany(x => x.GroupeItems).Where(x => x.IsPicked).Select(x => x.Features).ToList();
        }

        private void AddGroupe(ObservableCollection<FeaturesPickingGroupe> target, string? name, IEnumerable<IFeatures> features, IEnumerable<IFeatures> pickedFeatures)
        {
            var groupe = new FeaturesPickingGroupe(name);
            foreach (var feature in features)
            {
                groupe.GroupeItems.Add(CreateItem(feature, pickedFeatures.Any(x => x.Symbol.Equals(feature.Symbol))));
            }
            target.Add(groupe);
        }

        private FeaturesPickingItem CreateItem(IFeatures features, bool isPicked)
        {
            var item = new FeaturesPickingItem(features, isPicked, () => canPickMore?.Invoke(PickedFeatures) ?? true);
            item.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(PickedCountText));
            return item;
        }
    }
}
