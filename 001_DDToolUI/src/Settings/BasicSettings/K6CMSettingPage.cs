/*
 * Builds the settings pages for a monitoring device in two groups: three basic pages
 * (communication, initial, trigger) and one alarm page. InitializePageViewModel must run first. It
 * creates one view model per page and stores them in DicSettingPages and in the alarm field, and
 * every later lookup, GetFirstPage and CanWrite read that state. Callers pass the shown page as a
 * page enum value. GetNamePlates and GetSettingsPageViewModel map that value to labels and a view
 * model, and UpdateSettingState marks the matching step complete on the device.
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
    internal class K6cmSettingPage : ISettingPageByModel
    {
        /// <summary>
        /// Set only by InitializePageViewModel and shared with the alarm dictionary entry, so it
        /// stays null until that call.
        /// </summary>
        private AlarmSettingsK6CMViewModel alarmSettingsViewModel;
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
        /// Writability comes from the alarm view model alone; reading this before
        /// InitializePageViewModel throws NullReferenceException.
        /// </summary>
        public bool CanWrite => alarmSettingsViewModel.CanWrite;

        public K6cmSettingPage(IMonitoringDevice k6cm)
        {
            MonitoringDevice = k6cm;
        }

        /// <summary>
        /// The third NamePlate argument is true only for the plate whose enum value equals
        /// shownPage, so a null or differently typed shownPage highlights none; the alarm plate is
        /// built without that argument.
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {

            List<NamePlate> temp = [];
            if (isBasicSettings)
            {
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted, (shownPage is BasicSettingsPagesK6cm page) && page == BasicSettingsPagesK6cm.Communication));
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted, (shownPage is BasicSettingsPagesK6cm page1) && page1 == BasicSettingsPagesK6cm.Initial));
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("TriggerSettings"), MonitoringDevice.IsTriggerSettingsCompleted, (shownPage is BasicSettingsPagesK6cm page2) && page2 == BasicSettingsPagesK6cm.Trigger));
            }
            else
            {
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted));
            }
            return temp;
        }

        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
        {
            // An unmatched basic shownPage, including null or an alarm value, falls back to the
            // communication page; the indexers throw KeyNotFoundException if the dictionary lacks
            // the key.
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPagesK6cm page && page == BasicSettingsPagesK6cm.Communication)
                    return DicSettingPages[BasicSettingsPagesK6cm.Communication];
                else if (shownPage is BasicSettingsPagesK6cm page1 && page1 == BasicSettingsPagesK6cm.Initial)
                    return DicSettingPages[BasicSettingsPagesK6cm.Initial];
                else if (shownPage is BasicSettingsPagesK6cm page2 && page2 == BasicSettingsPagesK6cm.Trigger)
                    return DicSettingPages[BasicSettingsPagesK6cm.Trigger];
                else
                    return DicSettingPages[BasicSettingsPagesK6cm.Communication];
            }
            else
                return DicSettingPages[AlarmSettingsPagesK6cm.AlarmSettings];

        }

        /// <summary>
        /// Basic pages are added before the alarm page, and GetFirstPage finds the alarm entry by
        /// that position; calling this again replaces both the dictionary and the alarm field.
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            Dictionary<Enum, ISettingsPageViewModel> temp = [];
            temp.Add(BasicSettingsPagesK6cm.Communication, new CommunicationSettingsK6ViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPagesK6cm.Initial, new InitialSettingsK6CMViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPagesK6cm.Trigger, new TriggerSettingsK6CMViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(AlarmSettingsPagesK6cm.AlarmSettings, alarmSettingsViewModel = new AlarmSettingsK6CMViewModel(serviceContainer, machineAndDeviceId));
            DicSettingPages = temp;
            return temp;
        }
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // For the alarm group it skips as many entries as the basic enum has names, so with
            // three basic entries first, index 3 is the alarm page; ElementAtOrDefault gives a
            // pair of nulls if the dictionary is shorter.
            if (isBasicSettings) return DicSettingPages.First();
            else return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }

        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            // Enum.ToObject does no range check, so an index outside the enum yields an undefined
            // value that the other methods match to no page.
            if (!isBasicSettings)
                return (AlarmSettingsPagesK6cm)Enum.ToObject(typeof(AlarmSettingsPagesK6cm), index);
            return (BasicSettingsPagesK6cm)Enum.ToObject(typeof(BasicSettingsPagesK6cm), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            if (!isBasicSettings)
            {
                // The alarm group has one page, so its length is fixed instead of counted from the
                // enum.
                return 1;
            }
            return Enum.GetNames(typeof(BasicSettingsPagesK6cm)).Length;
        }

        /// <summary>
        /// Only ever sets a completion flag to true, never clears one; an unmatched shownPage
        /// changes nothing.
        /// </summary>
        public void UpdateSettingState(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPagesK6cm page && page == BasicSettingsPagesK6cm.Communication)
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                else if (shownPage is BasicSettingsPagesK6cm page1 && page1 == BasicSettingsPagesK6cm.Initial)
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                else if (shownPage is BasicSettingsPagesK6cm page2 && page2 == BasicSettingsPagesK6cm.Trigger)
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
            }
            else
            {
                if (shownPage is AlarmSettingsPagesK6cm page && page == AlarmSettingsPagesK6cm.AlarmSettings)
                    MonitoringDevice.IsAlarmSettingsCompleted = true;

            }


        }
    }
}
