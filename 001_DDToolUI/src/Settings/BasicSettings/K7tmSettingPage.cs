/*
 * Builds and routes the setting pages for the K7TM models, which have a reference-resistance page
 * in place of a trigger page. InitializePageViewModel creates the communication, initial,
 * reference-resistance and alarm view models in that order, stores them in DicSettingPages and
 * also keeps the alarm view model in a field. The other members answer page-navigation questions
 * for either the basic group or the alarm group. They do this through the BasicSettingsPagesK7TM
 * and AlarmSettingsPages enums. Completion is recorded on the shared MonitoringDevice. The
 * reference-resistance page uses the IsTriggerSettingsCompleted flag, both when marked and when
 * shown on its plate. InitializePageViewModel has to run before any dictionary lookup or CanWrite.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.UI.Settings.AlarmSettings;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// K7TM(GA,GA-2,GA-3,GT,GD,GR,GS,1133,1270) 設定ページクラス
    /// </summary>
    internal class K7tmSettingPage : ISettingPageByModel
    {
        /// <summary>
        /// 各ページのViewModelを管理する辞書。
        /// </summary>
        Dictionary<Enum, ISettingsPageViewModel> dicSettingPages;

        /// <summary>
        /// 監視装置情報
        /// </summary>
        private IMonitoringDevice monitoringDevice;

        /// <summary>
        /// アラーム関係設定ページのViewModel
        /// </summary>
        AlarmSettingsK7TMViewModel alarmSettingsViewModel;

        /// <summary>
        /// 監視装置情報
        /// </summary>
        public IMonitoringDevice MonitoringDevice { get { return monitoringDevice; } set { monitoringDevice = value; } }

        /// <summary>
        /// 各ページのViewModelを管理する辞書。
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get { return dicSettingPages; } set { dicSettingPages = value; } }

        /// <summary>
        /// このセッティングでは書き込みは許可されているか
        /// </summary>
        public bool CanWrite => alarmSettingsViewModel.CanWrite;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="monitoringDevice"></param>
        public K7tmSettingPage(IMonitoringDevice monitoringDevice) => MonitoringDevice = monitoringDevice;

        /// <summary>
        /// 表示されているページに応じて、ネームプレートを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <param name="shownPage">表示されているページ</param>
        /// <returns></returns>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {
            // Plates follow page order and pair each page title with its completion flag and
            // whether it is the page now shown.
            var namePlates = new List<NamePlate>();
            if (isBasicSettings)
            {
                // NamePlateの名称は設定画面と同様
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted, shownPage is BasicSettingsPagesK7TM page && page == BasicSettingsPagesK7TM.Communication, false));
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted, shownPage is BasicSettingsPagesK7TM page1 && page1 == BasicSettingsPagesK7TM.Initial, false));
                // The reference-resistance plate reads IsTriggerSettingsCompleted, the same flag
                // UpdateSettingState sets for that page.
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("ReferenceResistanceSettings"), MonitoringDevice.IsTriggerSettingsCompleted, shownPage is BasicSettingsPagesK7TM page2 && page2 == BasicSettingsPagesK7TM.ReferenceResistance, false));
            }
            else
            {
                // The alarm group has one plate; a null or non-AlarmSettingsPages shownPage leaves
                // it unhighlighted.
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted, shownPage is AlarmSettingsPages page && page == AlarmSettingsPages.AlarmSettings, false));
            }
            return namePlates;
        }

        /// <summary>
        /// 各ページの長さを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <returns></returns>
        public int GetPageLength(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // The count is taken from the enum names rather than from the dictionary;
                // GetFirstPage uses it as the index where the alarm entry starts.
                return Enum.GetNames(typeof(BasicSettingsPagesK7TM)).Length;
            }
            else
            {
                return Enum.GetNames(typeof(AlarmSettingsPages)).Length;
            }
        }

        /// <summary>
        /// 表示されているページのViewModelを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <param name="shownPage">表示されているページ</param>
        /// <returns></returns>
        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                // shownPage is matched by type and value; a value from another enum type falls
                // through to the alarm view model below.
                if (shownPage is BasicSettingsPagesK7TM page && page == BasicSettingsPagesK7TM.Communication)
                {
                    return DicSettingPages[BasicSettingsPagesK7TM.Communication];
                }
                else if (shownPage is BasicSettingsPagesK7TM page1 && page1 == BasicSettingsPagesK7TM.Initial)
                {
                    return DicSettingPages[BasicSettingsPagesK7TM.Initial];
                }
                else if (shownPage is BasicSettingsPagesK7TM page2 && page2 == BasicSettingsPagesK7TM.ReferenceResistance)
                {
                    // The indexer throws KeyNotFoundException if InitializePageViewModel has not
                    // inserted this key.
                    return DicSettingPages[BasicSettingsPagesK7TM.ReferenceResistance];
                }
                else
                {
                    // ここには来ない
                }
            }
            // Returned for the whole alarm group, and for any basic value matching none of the
            // three pages.
            return alarmSettingsViewModel;
        }

        /// <summary>
        /// 各ページのViewModelを初期化するメソッド
        /// </summary>
        /// <param name="serviceContainer"></param>
        /// <param name="machineAndDeviceId"></param>
        /// <returns></returns>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            // Insertion order matters: GetFirstPage takes the first entry for basic settings and
            // indexes past the basic entries for the alarm page. Keys of different enum types
            // never compare equal, so the two enums can share one dictionary. The inline
            // assignment keeps the alarm view model reachable for CanWrite without a lookup.
            var pages = new Dictionary<Enum, ISettingsPageViewModel>
            {
                { BasicSettingsPagesK7TM.Communication , new CommunicationSettingsK7TMViewModel(serviceContainer, machineAndDeviceId)},
                { BasicSettingsPagesK7TM.Initial , new InitialSettingsK7TMViewModel(serviceContainer, machineAndDeviceId)},
                { BasicSettingsPagesK7TM.ReferenceResistance , new ReferenceResistanceSettingsK7TMViewModel(serviceContainer, machineAndDeviceId, null)},
                { AlarmSettingsPages.AlarmSettings, alarmSettingsViewModel = new AlarmSettingsK7TMViewModel(serviceContainer, machineAndDeviceId)}
            };
            // A repeated call replaces the dictionary and the alarm field with new instances.
            DicSettingPages = pages;
            return pages;
        }

        /// <summary>
        /// 設定状態を更新するメソッド
        /// </summary>
        /// <param name="isBasicSettings"></param>
        /// <param name="shownPage"></param>
        public void UpdateSettingState(bool isBasicSettings, object shownPage)
        {
            // Flags only move to true here; nothing in this class resets them.
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPagesK7TM page && page == BasicSettingsPagesK7TM.Communication)
                {
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPagesK7TM page1 && page1 == BasicSettingsPagesK7TM.Initial)
                {
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPagesK7TM page2 && page2 == BasicSettingsPagesK7TM.ReferenceResistance)
                {
                    // The reference-resistance step is recorded on the trigger completion flag.
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                }
                else
                {
                    // ここには来ない
                }
            }
            else
            {
                // 初期値設定・終了処理は実施しないため個別ページでは実装していない。
                MonitoringDevice.IsAlarmSettingsCompleted = true;
            }
        }

        /// <summary>
        /// 初期ページを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings"></param>
        /// <returns></returns>
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // The first inserted entry, Communication, opens the basic group.
                return DicSettingPages.First();
            }
            else
            {
                // Skips as many entries as BasicSettingsPagesK7TM has names, relying on
                // insertion-order enumeration, to land on the alarm entry. An index past the end
                // gives a default pair with null key and value.
                return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
            }
        }

        /// <summary>
        /// インデックスからページを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <param name="index">ページのインデックス</param>
        /// <returns></returns>
        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            if (isBasicSettings)
            {
                // Enum.ToObject does not validate, so an out-of-range index gives an unnamed value
                // that matches no branch elsewhere in this class.
                return (BasicSettingsPagesK7TM)Enum.ToObject(typeof(BasicSettingsPagesK7TM), index);
            }
            else
            {
                return (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
            }
        }
    }
}
