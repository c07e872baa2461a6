/*
 * The contracts between SettingsContentViewModel and the pages it steps through: each page's view
 * model answers the Read, Write, Default, Back, Forward and Home buttons, and each model's
 * ISettingPageByModel lists its pages, creates their view models and keeps the completed flags.
 * The page enums give each model's page order; a page key converts to its index.
 */
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;

namespace DDTool.UI.Settings
{
    internal interface ISettingsPageViewModel
    {
        bool CanForward { get; }
        void SetDefaultValues();
        void OnReadClicked();
        void OnWriteClicked();
        void PostExecuteOnGoHome();
        void PostExecuteOnBack();
        Task<bool> PreExecuteOnProgress();
        void PostExecuteOnProgress();
    }

    internal interface ISettingPageByModel
    {
        bool CanWrite { get; }
        Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId);
        List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage);
        ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage);
        KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings);
        object GetPageFromIndex(bool isBasicSettings, int index);
        int GetPageLength(bool isBasicSettings);
        void UpdateSettingState(bool isBasicSettings, object shownPage);
    }

    internal enum BasicSettingsPages { Communication, Initial, Trigger }
    internal enum AlarmSettingsPages { AlarmSettings }
    internal enum BasicSettingsPagesK6cm { Communication, Initial, Trigger }
    internal enum AlarmSettingsPagesK6cm { AlarmSettings }
    internal enum BasicSettingsPagesK6pm { Communication, Initial, SensorSetting }
    internal enum AlarmSettingsPagesK6pm { AlarmSettings, DetailAlarmSettings }
    internal enum BasicSettingsPagesK7TM { Communication, Initial, ReferenceResistance }
    internal enum BasicSettingsPagesKm { Communication, Initial, Option }
}
