/*
 * Builds the settings pages for a K6pm device in two groups: communication, initial and
 * sensor-setting basic pages, and an alarm group with a summary page and a per-sensor detail page.
 * InitializePageViewModel must run first. It fills DicSettingPages and the three public view model
 * fields, which the lookups, GetFirstPage and CanWrite then use. GetNamePlates builds header
 * labels from the device's completion flags and its current sensor number. When the sensor-setting
 * page is finished, UpdateSettingState also checks the device's per-sensor basic and alarm
 * completion lists against each other, resets the alarm completion flag and clears the alarm list
 * when they differ.
 */
using DDTool.UI.Settings.SensorAlarmSetting;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Settings.AlarmSettings;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class K6pmSettingPage : ISettingPageByModel
    {
        /// <summary>
        /// These three fields are set by InitializePageViewModel and are the same instances held in
        /// the dictionary, so they are null before it runs.
        /// </summary>
        public SensorAlarmSettingsViewModel sensorAlarmSettingsViewModel;
        public SettingSensorViewModel settingSensorViewModel;
        public DetailSensorAlarmSettingsViewModel detailSensorAlarmSettingsViewModel;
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
        /// Writability comes from the detail page view model alone; reading this before
        /// InitializePageViewModel throws NullReferenceException.
        /// </summary>
        public bool CanWrite => detailSensorAlarmSettingsViewModel.CanWrite;

        public K6pmSettingPage(IMonitoringDevice k6pm)
        {
            MonitoringDevice = k6pm;
        }

        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {

            List<NamePlate> temp = [];
            if (isBasicSettings)
            {
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted, (shownPage is BasicSettingsPagesK6pm page) && page == BasicSettingsPagesK6pm.Communication));
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted, (shownPage is BasicSettingsPagesK6pm page1) && page1 == BasicSettingsPagesK6pm.Initial));
                // The sensor-setting plate shows the device's trigger completion flag, which
                // UpdateSettingState sets for this page.
                temp.Add(new NamePlate(ResourceManagers.GetDomainString("InfraredThermalSensorSettings"), MonitoringDevice.IsTriggerSettingsCompleted, (shownPage is BasicSettingsPagesK6pm page2) && page2 == BasicSettingsPagesK6pm.SensorSetting));
            }
            else
            {
                temp.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted));
                // Both alarm plates show the same completion flag. This label appends the device's
                // current sensor number and casts the device to K6pm, which throws
                // InvalidCastException for any other device.
                temp.Add(new NamePlate($"{ResourceManagers.GetApplicationString("AlarmSettings")} > {ResourceManagers.GetDomainString("SensorNo")}{((K6pm)MonitoringDevice).CurrentSensorNo}", MonitoringDevice.IsAlarmSettingsCompleted, true, true));
            }
            return temp;
        }

        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPagesK6pm page && page == BasicSettingsPagesK6pm.Communication)
                    return DicSettingPages[BasicSettingsPagesK6pm.Communication];
                else if (shownPage is BasicSettingsPagesK6pm page1 && page1 == BasicSettingsPagesK6pm.Initial)
                    return DicSettingPages[BasicSettingsPagesK6pm.Initial];
                else if (shownPage is BasicSettingsPagesK6pm page2 && page2 == BasicSettingsPagesK6pm.SensorSetting)
                    return DicSettingPages[BasicSettingsPagesK6pm.SensorSetting];
                else
                    return DicSettingPages[BasicSettingsPagesK6pm.Communication];
            }
            else
            {
                // In the alarm group, anything other than the summary value, including null,
                // resolves to the detail page.
                if (shownPage is AlarmSettingsPagesK6pm page && page == AlarmSettingsPagesK6pm.AlarmSettings)
                    return DicSettingPages[AlarmSettingsPagesK6pm.AlarmSettings];
                else
                    return DicSettingPages[AlarmSettingsPagesK6pm.DetailAlarmSettings];
            }

        }

        /// <summary>
        /// Basic entries are added first so that GetFirstPage can reach the alarm summary by
        /// position; a repeat call replaces the dictionary and all three fields.
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            Dictionary<Enum, ISettingsPageViewModel> temp = [];
            temp.Add(BasicSettingsPagesK6pm.Communication, new CommunicationSettingsK6ViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPagesK6pm.Initial, new InitialSettingsK6PMViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(BasicSettingsPagesK6pm.SensorSetting, settingSensorViewModel = new SettingSensorViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(AlarmSettingsPagesK6pm.AlarmSettings, sensorAlarmSettingsViewModel = new SensorAlarmSettingsViewModel(serviceContainer, machineAndDeviceId));
            temp.Add(AlarmSettingsPagesK6pm.DetailAlarmSettings, detailSensorAlarmSettingsViewModel = new DetailSensorAlarmSettingsViewModel(serviceContainer, machineAndDeviceId));
            DicSettingPages = temp;
            return temp;
        }
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // For the alarm group it skips as many entries as the basic enum has names, which
            // lands on the alarm summary; a dictionary that is too short gives a pair of nulls.
            if (isBasicSettings) return DicSettingPages.First();
            else return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }

        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            if (!isBasicSettings)
                return (AlarmSettingsPagesK6pm)Enum.ToObject(typeof(AlarmSettingsPagesK6pm), index);
            return (BasicSettingsPagesK6pm)Enum.ToObject(typeof(BasicSettingsPagesK6pm), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            if (!isBasicSettings)
            {
                // Fixed at 1 rather than counted from the alarm enum.
                return 1;
            }
            return Enum.GetNames(typeof(BasicSettingsPagesK6pm)).Length;
        }

        public void UpdateSettingState(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPagesK6pm page && page == BasicSettingsPagesK6pm.Communication)
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                else if (shownPage is BasicSettingsPagesK6pm page1 && page1 == BasicSettingsPagesK6pm.Initial)
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                else if (shownPage is BasicSettingsPagesK6pm page3 && page3 == BasicSettingsPagesK6pm.SensorSetting)
                {
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                    // Devices of other types stop after the trigger flag, with no list check.
                    if (MonitoringDevice is not K6pm k6pm) return;
                    // This stays false on every early return and on an exception, so the finally
                    // block can tell whether the check passed.
                    bool alarmEntriesMatch = false;
                    try
                    {
                        // A null or empty list on either side counts as incomplete alarm settings.
                        if (k6pm.ListSensorSettingBasicCompleted == null || k6pm.ListSensorSettingBasicCompleted.Count == 0 || k6pm.ListSensorSettingAlarmCompleted == null || k6pm.ListSensorSettingAlarmCompleted.Count == 0) { MonitoringDevice.IsAlarmSettingsCompleted = false; return; }
                        if (k6pm.ListSensorSettingBasicCompleted.Count != k6pm.ListSensorSettingAlarmCompleted.Count) { MonitoringDevice.IsAlarmSettingsCompleted = false; return; }
                        // Basic entries are ints and alarm entries are two-digit strings, so each
                        // number is formatted with D2 before the lookup. For example, basic {3,
                        // 12} with alarm {"03", "12"} passes, but alarm {"03", "13"} fails on 12.
                        foreach (int x in k6pm.ListSensorSettingBasicCompleted)
                            if (!k6pm.ListSensorSettingAlarmCompleted.Contains(x.ToString("D2"))) { MonitoringDevice.IsAlarmSettingsCompleted = false; return; }
                        // A match leaves IsAlarmSettingsCompleted as it was; it is not set to true
                        // here.
                        alarmEntriesMatch = true;

                    }
                    finally
                    {
                        // This runs after each return above. After a failed check the flag was
                        // just set to false, so the alarm list is cleared. After an exception the
                        // list is cleared only if the flag was already false.
                        if (!alarmEntriesMatch && !MonitoringDevice.IsAlarmSettingsCompleted)
                            k6pm.ListSensorSettingAlarmCompleted?.Clear();
                    }

                }
            }
            else
            {
                // Only the summary page marks alarm settings complete; the detail page leaves the
                // flag untouched.
                if (shownPage is AlarmSettingsPagesK6pm page && page == AlarmSettingsPagesK6pm.AlarmSettings)
                    MonitoringDevice.IsAlarmSettingsCompleted = true;

            }


        }
    }
}
