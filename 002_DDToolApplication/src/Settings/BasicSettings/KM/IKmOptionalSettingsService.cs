using DDTool.Application.Common.Command;
using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using System;
using System.Threading.Tasks;

namespace DDTool.Application.Settings.BasicSettings.KM;

/// <summary>
/// 詳細設定と漏れ電流表示のサービスの機能を表します。
/// </summary>
public interface IKmOptionalSettingsService
{
    /// <summary>
    /// 詳細設定と漏れ電流表示のサービスのコマンドが実行されて状態が変化したときに発生します。
    /// </summary>
    event EventHandler? Updated;

    /// <summary>
    /// タリフ機能のオンオフを取得または設定します。
    /// </summary>
    TariffOnOff TariffOnOff { get; set; }

    /// <summary>
    /// 現在のタリフ料金を取得または設定します。
    /// </summary>
    CurrentTariffs CurrentTariff { get; set; }

    /// <summary>
    /// 変換係数の入出力情報(入力値範囲、最小値、最大値、表示単位)を表すクエリ値を取得します。
    /// </summary>
    QuantityParameter ConversionFactor { get; }

    /// <summary>
    /// (C種接地)変換係数を、0.01 ～ 9999.99 の範囲で取得または設定します。
    /// </summary>
    double ConversionFactorValue { get; set; }

    /// <summary>
    /// 漏れ電流測定値の表示単位を取得または設定します。
    /// </summary>
    string ConversionDisplayUnits { get; set; }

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

    /// <summary>
    /// (インフラストラクチャ層へ伝送するための画面での設定項目が整った状態で、
    /// インフラストラクチャ層へ処理を委譲する前に、詳細設定と漏れ電流表示画面で行いたい処理で呼ばれます。)
    /// <para>注意！) このシグニチャは使用しないでください。</para>
    /// </summary>
    ApplicationServiceCommand SettingsCompletion { get; }

    /// <summary>
    /// <see cref="SettingsCompletion"/> の前に実行されます。
    /// </summary>
    Task<bool> PreExecuteOnSettingsCompletion();
}
