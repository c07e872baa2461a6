using DDTool.Application.Common.Command;
using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using System;

namespace DDTool.Application.Settings.SecuritySettings;

/// <summary>
/// セキュリティ機能のサービスの機能を表します。
/// </summary>
public interface ISecuritySettingsService
{
    /// <summary>
    /// セキュリティ機能のサービスのコマンドが実行されて状態が変化したときに発生します。
    /// </summary>
    event EventHandler? Updated;

    /// <summary>
    /// セキュリティ機能の有効/無効を取得または設定します。
    /// </summary>
    SecurityFunctionEnabledDisabled SecurityFunctionEnabledDisabled { get; set; }

    /// <summary>
    /// 設定情報読込みのコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand SettingsRead { get; }

    /// <summary>
    /// 詳細設定の保存のコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand SettingsWrite { get; }

    /// <summary>
    /// 初期値の設定のコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand DefaultValuesSet { get; }
}
