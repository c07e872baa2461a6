using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MonitoringDevices
{
    /// <summary>
    /// 計測器を扱うサービスのインタフェース
    /// </summary>
    public interface IMonitoringDeviceService : IApplicationService
    {
        /// <summary>
        /// 通信設定プロパティの変更に対して確認が必要かどうか
        /// </summary>
        /// <typeparam name="T">通信オプションの型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したい通信設定プロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <returns>true: 確認が必要な場合、false:確認が不要な場合(計測器未接続なら確認不要）</returns>
        bool NeedCommunicationSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value = null);

        /// <summary>
        /// 指定したプロパティの変更を行う
        /// </summary>
        /// <typeparam name="T">設定対象の型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいプロパティの名称</param>
        /// <param name="value">変更したい値</param>
        void ModifyCommunicationSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object value);

        /// <summary>
        /// 初期設定プロパティの変更に対して確認が必要かどうか
        /// </summary>
        /// <typeparam name="T">初期設定オプションの型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したい初期設定プロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <returns>true: 確認が必要な場合、false:確認が不要な場合(計測器トリガ―未選択）</returns>
        bool NeedInitialSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object value);

        /// <summary>
        /// 指定したプロパティの変更を行う
        /// </summary>
        /// <typeparam name="T">設定対象の型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいプロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <param name="machineAndDeviceId">機械計測器ID(変更したい対象の計測器の機械計測器ID)</param>
        void ModifyInitialSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object value, Guid machineAndDeviceId);

        /// <summary>
        /// トリガー設定プロパティの変更に対して確認が必要かどうか
        /// </summary>
        /// <typeparam name="T">トリガー設定オプションの型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいトリガー設定プロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <returns>true: 確認が必要な場合、false:確認が不要な場合(計測器トリガ―未選択）</returns>
        bool NeedTriggerSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object value);

        /// <summary>
        /// 指定したプロパティの変更を行う
        /// </summary>
        /// <typeparam name="T">設定対象の型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいプロパティの名称</param>
        /// <param name="value">変更したい値</param>
        void ModifyTriggerSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object value);

        /// <summary>
        /// 初期設定プロパティの入れ子クラスの変更に対して確認が必要かどうか
        /// </summary>
        /// <typeparam name="T">初期設定オプションの型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したい初期設定プロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <param name="obj">初期設定オプションの変更を行いたいインスタンス</param>
        /// <returns>true: 確認が必要な場合、false:確認が不要な場合(状態監視機トリガー未選択）</returns>
        bool NeedInitialSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object value, object obj);

        /// <summary>
        /// 指定したプロパティの変更を行う
        /// </summary>
        /// <typeparam name="T">設定対象の型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいプロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <param name="machineAndDeviceId">機械計測器ID(変更したい対象の計測器の機械計測器ID)</param>
        /// <param name="obj">初期設定オプションの変更を行いたいインスタンス(機械異常データと実績測定データの上限下限設定のみ使用)</param>
        /// <param name="setMethodName">プロパティ変更対象の入れ子クラスのプロパティメソッドの名前(機械異常データと実績測定データの上限下限設定のみ使用)</param>
        /// <param name="valueType">プロパティ変更対象の入れ子クラスのprop.SetMethodの引数の型(機械異常データと実績測定データの上限下限設定のみ使用)</param>
        void ModifyInitialSettingsObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object value, Guid machineAndDeviceId, object obj, string setMethodName, Type valueType);

        /// <summary>
        /// トリガー設定プロパティの入れ子クラスの変更に対して確認が必要かどうか
        /// </summary>
        /// <typeparam name="T">トリガー設定オプションの型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいトリガー設定プロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <param name="obj">トリガー設定オプションの変更を行いたいインスタンス</param>
        /// <returns>true: 確認が必要な場合、false:確認が不要な場合(状態監視機トリガー未選択）</returns>
        bool NeedTriggerSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object value, object obj);

        /// <summary>
        /// 指定したプロパティの変更を行う
        /// </summary>
        /// <typeparam name="T">設定対象の型</typeparam>
        /// <param name="monitoringDevice">設定したい計測器のインスタンス</param>
        /// <param name="propertyName">変更したいプロパティの名称</param>
        /// <param name="value">変更したい値</param>
        /// <param name="obj">トリガー設定オプションの変更を行いたいインスタンス(実績測定データの上限下限設定のみ使用)</param>
        /// <param name="setMethodName">プロパティの変更対象の入れ子クラスのプロパティメソッドの名前(実績測定データの上限下限設定のみ使用)</param>
        /// <param name="valueType">プロパティの変更対象の入れ子クラスのsetMethod引数の型(実績測定データの上限下限設定のみ使用)</param>
        void ModifyTriggerSettingsObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object value, object obj, string setMethodName, Type valueType);

        // The same checks and changes, called without the type argument: the device's own type, or
        // for the Object forms the type of obj, stands in for T.
        bool NeedCommunicationSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value = null)
            => (bool)CallWithType(nameof(NeedCommunicationSettingsChangeConfirmation), monitoringDevice.GetType(), monitoringDevice, propertyName, value)!;
        void ModifyCommunicationSettings(IMonitoringDevice monitoringDevice, string propertyName, object value)
            => CallWithType(nameof(ModifyCommunicationSettings), monitoringDevice.GetType(), monitoringDevice, propertyName, value);
        bool NeedInitialSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object value)
            => (bool)CallWithType(nameof(NeedInitialSettingsChangeConfirmation), monitoringDevice.GetType(), monitoringDevice, propertyName, value)!;
        void ModifyInitialSettings(IMonitoringDevice monitoringDevice, string propertyName, object value, Guid machineAndDeviceId)
            => CallWithType(nameof(ModifyInitialSettings), monitoringDevice.GetType(), monitoringDevice, propertyName, value, machineAndDeviceId);
        bool NeedInitialSettingsChangeConfirmationObject(IMonitoringDevice monitoringDevice, string propertyName, object value, object obj)
            => (bool)CallWithType(nameof(NeedInitialSettingsChangeConfirmationObject), obj.GetType(), monitoringDevice, propertyName, value, obj)!;
        bool NeedTriggerSettingsChangeConfirmationObject(IMonitoringDevice monitoringDevice, string propertyName, object value, object obj)
            => (bool)CallWithType(nameof(NeedTriggerSettingsChangeConfirmationObject), obj.GetType(), monitoringDevice, propertyName, value, obj)!;

        private object? CallWithType(string methodName, Type type, params object?[] arguments)
            => typeof(IMonitoringDeviceService).GetMethods()
                .Single(m => m.Name == methodName && m.IsGenericMethodDefinition && m.GetParameters().Length == arguments.Length)
                .MakeGenericMethod(type).Invoke(this, arguments);

        /// <summary>
        /// 機械計測器設定で選択した状態監視器のSensor1とSensor2を受け持つComboBoxが返却する値
        /// </summary>
        /// <param name="monitoringDevice">状態監視器クラス</param>
        /// <param name="sensorNumber">状態監視器のSensorNumberの値</param>
        /// <returns>機械計測器設定で選択した状態監視器のSensor1とSensor2を受け持つコンボボックスが返却する値(選択する状態監視器を限定する為に、現在監視器のみ使用)</returns>
        string GetK6pmSensorFolderPath(IMonitoringDevice monitoringDevice, int sensorNumber);
    }
}
