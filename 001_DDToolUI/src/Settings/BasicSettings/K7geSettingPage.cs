/*
 * Builds and routes the setting pages for the K7GE models. InitializePageViewModel creates one
 * view model per page, stores them in DicSettingPages keyed by page enum values, and also keeps
 * the alarm view model in a field. Callers then ask for the first page, the page count, the page
 * at an index, the matching view model and the name plates. An isBasicSettings flag picks either
 * the basic pages (communication, initial, trigger) or the alarm page. UpdateSettingState marks
 * the shown page complete on the shared MonitoringDevice, and GetNamePlates reads those same flags
 * back. InitializePageViewModel must run before any member that touches the dictionary or the
 * alarm view model, CanWrite included.
 */
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.UI.Settings.AlarmSettings;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// K7GE(GC,GF,GP,GM,GB) 設定ページクラス
    /// </summary>
    internal class K7geSettingPage : ISettingPageByModel
    {
        /// <summary>
        /// アラーム関係設定ページのViewモデルインスタンス
        /// </summary>
        AlarmSettingsK7GEViewModel alarmSettingsK7GEViewModel;

        /// <summary>
        /// 監視装置情報
        /// </summary>
        private IMonitoringDevice monitoringDevice;

        /// <summary>
        /// 各ページのViewModelを管理する辞書。
        /// </summary>
        private Dictionary<Enum, ISettingsPageViewModel> dicSettingPages;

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
        public bool CanWrite => alarmSettingsK7GEViewModel.CanWrite;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="monitoringDevice"></param>
        public K7geSettingPage(IMonitoringDevice monitoringDevice) => MonitoringDevice = monitoringDevice;

        /// <summary>
        /// 初期ページを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings"></param>
        /// <returns></returns>
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // Basic settings start at the first dictionary entry, which is Communication because
            // InitializePageViewModel inserts it first.
            if (isBasicSettings)
            {
                return DicSettingPages.First();
            }
            else
            {
                // The alarm group starts right after the basic entries. The index is the number of
                // BasicSettingsPages names, so it reaches the AlarmSettings entry only while that
                // count equals the number of basic entries inserted before it, and it relies on
                // the dictionary enumerating in insertion order. An index past the end gives a
                // default pair with null key and value.
                return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
            }
        }

        /// <summary>
        /// 表示されているページに応じて、ネームプレートを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <param name="shownPage">表示されているページ</param>
        /// <returns></returns>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {
            // Plates follow page order. Each one carries the page title, whether that page's
            // completion flag is set on MonitoringDevice, and whether it is the page now shown.
            var namePlates = new List<NamePlate>();
            // shownPage arrives as object, so each plate uses a type pattern; null or a value of
            // another enum type marks no plate as shown.
            if (isBasicSettings)
            {
                // NamePlateの名称は設定画面と同様
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted, shownPage is BasicSettingsPages page && page == BasicSettingsPages.Communication, false));
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted, shownPage is BasicSettingsPages page1 && page1 == BasicSettingsPages.Initial, false));
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("TriggerSettings"), MonitoringDevice.IsTriggerSettingsCompleted, shownPage is BasicSettingsPages page2 && page2 == BasicSettingsPages.Trigger, false));
            }
            else
            {
                // The alarm group has a single plate, tied to IsAlarmSettingsCompleted.
                namePlates.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted, shownPage is AlarmSettingsPages page && page == AlarmSettingsPages.AlarmSettings, false));
            }
            return namePlates;
        }

        /// <summary>
        /// インデックスから基本設定のページを取得するメソッド
        /// </summary>
        /// <param name="index">ページのインデックス</param>
        /// <returns></returns>
        public object GetPageFromIndex(int index)
        {
            // Enum.ToObject does no range check, so an index with no matching member still yields
            // a BasicSettingsPages value, which then matches none of the branches in
            // GetSettingsPageViewModel or UpdateSettingState.
            return (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index);
        }

        /// <summary>
        /// インデックスからページを取得するメソッド
        /// </summary>
        /// <param name="isBasicSettings">true:基本、false:アラーム関係</param>
        /// <param name="index">ページのインデックス</param>
        /// <returns></returns>
        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            // The same index maps to different pages per group, since each group has its own enum.
            if (isBasicSettings)
            {
                return (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index);
            }
            else
            {
                return (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
            }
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
                // The count comes from the enum's member names, not from the dictionary, so it
                // also sets the alarm start index used by GetFirstPage.
                return Enum.GetNames(typeof(BasicSettingsPages)).Length;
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
                // Each basic page returns its own entry; the indexer throws KeyNotFoundException
                // if that key was not inserted by InitializePageViewModel.
                if (shownPage is BasicSettingsPages page && page == BasicSettingsPages.Communication)
                {
                    return DicSettingPages[BasicSettingsPages.Communication];
                }
                else if (shownPage is BasicSettingsPages page1 && page1 == BasicSettingsPages.Initial)
                {
                    return DicSettingPages[BasicSettingsPages.Initial];
                }
                else if (shownPage is BasicSettingsPages page2 && page2 == BasicSettingsPages.Trigger)
                {
                    return DicSettingPages[BasicSettingsPages.Trigger];
                }
                else
                {
                    // ここには来ない
                }
            }
            // Reached for the alarm group whatever shownPage holds, and also for a basic value
            // matching none of the three pages, which therefore gets the alarm view model.
            return alarmSettingsK7GEViewModel;
        }

        /// <summary>
        /// 各ページのViewModelを初期化するメソッド
        /// </summary>
        /// <param name="serviceContainer"></param>
        /// <param name="machineAndDeviceId"></param>
        /// <returns></returns>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            // Keys of two enum types share one dictionary; boxed enums are equal only when both
            // type and value match, so BasicSettingsPages and AlarmSettingsPages members never
            // collide, while a repeated key would make the initializer throw ArgumentException.
            // The inline assignment also stores the alarm view model in its field for CanWrite and
            // GetSettingsPageViewModel.
            var pages = new Dictionary<Enum, ISettingsPageViewModel>
            {
                { BasicSettingsPages.Communication , new CommunicationSettingsK7GEViewModel(serviceContainer, machineAndDeviceId)},
                { BasicSettingsPages.Initial , new InitialSettingsK7GEViewModel(serviceContainer, machineAndDeviceId)},
                { BasicSettingsPages.Trigger , new TriggerSettingsK7GEViewModel(serviceContainer, machineAndDeviceId)},
                { AlarmSettingsPages.AlarmSettings, alarmSettingsK7GEViewModel = new AlarmSettingsK7GEViewModel(serviceContainer, machineAndDeviceId)}
            };
            // Each call builds fresh view models and replaces both the stored dictionary and the
            // alarm field, so earlier instances are no longer reached through this object.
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
            // Flags are only ever set to true; nothing here clears them. For the alarm group the
            // flag is set whatever shownPage holds.
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPages page && page == BasicSettingsPages.Communication)
                {
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPages page1 && page1 == BasicSettingsPages.Initial)
                {
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                }
                else if(shownPage is BasicSettingsPages page2 && page2 == BasicSettingsPages.Trigger)
                {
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
    }
}
