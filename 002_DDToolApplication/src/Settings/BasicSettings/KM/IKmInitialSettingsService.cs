using DDTool.Application.Common.Command;
using DDTool.Application.Common.Interface;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using System;

namespace DDTool.Application.Settings.BasicSettings.KM;

/// <summary>
/// 計測設定とアラーム機能のサービスの機能を表します。
/// </summary>
public interface IKmInitialSettingsService
{
    /// <summary>
    /// 計測設定とアラーム機能のサービスのコマンドが実行されて状態が変化したときに発生します。
    /// </summary>
    event EventHandler? Updated;

    /// <summary>
    /// 相と電線タイプの方式を取得または設定します。
    /// </summary>
    PhaseAndWireTypes PhaseAndWireType { get; set; }

    /// <summary>
    /// 回路Bのオンオフを取得または設定します。
    /// </summary>
    CircuitOnOff CircuitBOnOff { get; set; }

    /// <summary>
    /// 回路Cのオンオフを取得または設定します。
    /// </summary>
    CircuitOnOff CircuitCOnOff { get; set; }

    /// <summary>
    /// 回路Dのオンオフを取得または設定します。
    /// </summary>
    CircuitOnOff CircuitDOnOff { get; set; }

    /// <summary>
    /// 回路AのCTタイプを取得または設定します。
    /// </summary>
    CtTypes CircuitACtType { get; set; }

    /// <summary>
    /// 回路BのCTタイプを取得または設定します。
    /// </summary>
    CtTypes CircuitBCtType { get; set; }

    /// <summary>
    /// 回路CのCTタイプを取得または設定します。
    /// </summary>
    CtTypes CircuitCCtType { get; set; }

    /// <summary>
    /// 回路DのCTタイプを取得または設定します。
    /// </summary>
    CtTypes CircuitDCtType { get; set; }

    /// <summary>
    /// 回路Aの電圧選択タイプを取得または設定します。
    /// </summary>
    VoltageSelectedTypes CircuitAVoltageSelectedType { get; set; }

    /// <summary>
    /// 回路Bの電圧選択タイプを取得または設定します。
    /// </summary>
    VoltageSelectedTypes CircuitBVoltageSelectedType { get; set; }

    /// <summary>
    /// 回路Cの電圧選択タイプを取得または設定します。
    /// </summary>
    VoltageSelectedTypes CircuitCVoltageSelectedType { get; set; }

    /// <summary>
    /// 回路Dの電圧選択タイプを取得または設定します。
    /// </summary>
    VoltageSelectedTypes CircuitDVoltageSelectedType { get; set; }

    /// <summary>
    /// VT比の入出力情報(入力値範囲、最小値、最大値、表示単位)を表すクエリ値を取得します。
    /// </summary>
    QuantityParameter VtRatio { get; }

    /// <summary>
    /// VT比を、0.001～999.999 の範囲で取得または設定します。
    /// </summary>
    double VtRatioValue { get; set; }

    /// <summary>
    /// メインウィンドウの設定/Keep-alive画面の本機器に設定を確定してアラーム機能を有効にするボタンが実行できるかを取得します。
    /// </summary>
    bool CanExecuteToConfirmSettingsAndAlarm { get; }

    /// <summary>
    /// UI サービスのアラーム出力中表示コントロールへの通達情報を取得します。
    /// <para>計測設定とアラーム機能のサービスの状態が更新されると true/false の値が切り替わります。</para>
    /// </summary>
    bool AlarmOccurring { get; }

    /// <summary>
    /// UI サービスの計測情報/アラーム情報コントロールへの通達情報を取得します。
    /// </summary>
    KmMeasurementsAndAlarm MeasurementsAndAlarm { get; }

    /// <summary>
    /// 設定情報読込みのコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand SettingsRead { get; }

    /// <summary>
    /// 設定の保存のコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand SettingsWrite { get; }

    /// <summary>
    /// 初期値の設定のコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand DefaultValuesSet { get; }

    /// <summary>
    /// (インフラストラクチャ層へ伝送するための画面での設定項目が整った状態で、
    /// インフラストラクチャ層へ処理を委譲する前に、計測設定とアラーム機能画面で行いたい処理で呼ばれます。)
    /// <para>注意！) このシグニチャは使用しないでください。</para>
    /// </summary>
    ApplicationServiceCommand SettingsCompletion { get; }
}
