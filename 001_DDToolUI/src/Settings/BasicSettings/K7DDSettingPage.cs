/*
 * Builds the settings pages for a device with three basic pages (communication, initial, trigger)
 * and an alarm group, and sizes each group from its enum. InitializePageViewModel creates the view
 * models, keeps them in DicSettingPages and keeps the alarm one in a field as well. The other
 * members read that state, so the call must come first. Alarm lookups return the field directly,
 * and UpdateSettingState marks the alarm step complete whatever page is passed.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Settings.AlarmSettings;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class K7ddSettingPage : ISettingPageByModel
    {
        /// <summary>
        /// This is the same instance as the alarm dictionary entry, and both
        /// GetSettingsPageViewModel and CanWrite use it; it is null before InitializePageViewModel.
        /// </summary>
        private AlarmSettingsViewModel alarmSettingsViewModel;
        private IMonitoringDevice monitoringDevice;
        public IMonitoringDevice MonitoringDevice
        {
            get => monitoringDevice;
            set
            {
                monitoringDevice = value;
            }
        }

        private Dictionary<Enum, ISettingsPageViewModel> dicSettingPages;
        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages
        {
            get => dicSettingPages;
            set => dicSettingPages = value;
        }


        /// <summary>
        /// Reading this before InitializePageViewModel throws NullReferenceException.
        /// </summary>
        public bool CanWrite => alarmSettingsViewModel.CanWrite;

        public K7ddSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {

            List<NamePlate> temp = [];
            if (isBasicSettings)
            {
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted, (shownPage is BasicSettingsPages page) && page == BasicSettingsPages.Communication));
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted, (shownPage is BasicSettingsPages page1) && page1 == BasicSettingsPages.Initial));
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("TriggerSettings"), MonitoringDevice.IsTriggerSettingsCompleted , (shownPage is BasicSettingsPages page2) && page2 == BasicSettingsPages.Trigger));
            }
            else
            {
                // Unlike the basic plates' fallback behaviour elsewhere, the alarm plate here is
                // highlighted when shownPage is the alarm value.
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted, (shownPage is AlarmSettingsPages page) && page == AlarmSettingsPages.AlarmSettings));
            }
            return temp;
        }

        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            // Enum.ToObject does no range check, so an index outside the enum yields an undefined
            // value that matches no page later.
            if (!isBasicSettings) return (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
            return (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            // The alarm group's length is counted from its enum, so new alarm values change the
            // page count.
            if (!isBasicSettings) return Enum.GetNames(typeof(AlarmSettingsPages)).Length;
            return Enum.GetNames(typeof(BasicSettingsPages)).Length;
        }

        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPages page && page == BasicSettingsPages.Communication)
                    return DicSettingPages[BasicSettingsPages.Communication];
                else if (shownPage is BasicSettingsPages page1 && page1 == BasicSettingsPages.Initial)
                    return DicSettingPages[BasicSettingsPages.Initial];
                else if (shownPage is BasicSettingsPages page2 && page2 == BasicSettingsPages.Trigger)
                    return DicSettingPages[BasicSettingsPages.Trigger];
            }
            // Any alarm-group request, and any basic shownPage that matches none of the three
            // values, returns the alarm view model, which is null before initialization.
            return alarmSettingsViewModel;
        }

        /// <summary>
        /// Basic entries are added before the alarm entry, and GetFirstPage finds the alarm entry
        /// by that position.
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            Dictionary<Enum, ISettingsPageViewModel> temp = [];
            temp.Add(BasicSettingsPages.Communication, new CommunicationSettingsK7ViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPages.Initial, new InitialSettingsK7DDViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPages.Trigger, new TriggerSettingsViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(AlarmSettingsPages.AlarmSettings, alarmSettingsViewModel = new AlarmSettingsViewModel(serviceContainer, machineAndDeviceId));
            DicSettingPages = temp;
            return temp;
        }

        public void UpdateSettingState(bool isBasicSettings, object shownPage)
        {
            // In the alarm group the completion flag is set without checking shownPage.
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPages page && page == BasicSettingsPages.Communication)
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                else if (shownPage is BasicSettingsPages page1 && page1 == BasicSettingsPages.Initial)
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                else if (shownPage is BasicSettingsPages page2 && page2 == BasicSettingsPages.Trigger)
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
            }
            else MonitoringDevice.IsAlarmSettingsCompleted = true;

        }

        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // For the alarm group it skips as many entries as the basic enum has names; if the
            // dictionary is shorter it returns a pair of nulls.
            if (isBasicSettings) return DicSettingPages.First();
            else return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }
    }
}
