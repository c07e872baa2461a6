using DDTool.Application.Common.Command;
using DDTool.Application.Common.Interface;
using DDTool.Domain;
using DDTool.Domain.MonitoringDevice.K7TM;
using System;

namespace DDTool.Application.Settings.BasicSettings;

/// <summary>
/// 通信設定とKeep-aliveのサービスの機能を表します。
/// </summary>
public interface ICommunicationSettingsService
{
    /// <summary>
    /// 通信設定とKeep-aliveのサービスのコマンドが実行されて状態が変化したときに発生します。
    /// </summary>
    event EventHandler? Updated;

    /// <summary>
    /// 編集中の通信テスト用に IP アドレスを 4 個の byte 型にして配列として保持した値を取得または設定します。
    /// </summary>
    byte[] IpAddressBytesOnCommunicationTest { get; set; }

    /// <summary>
    /// 編集中の設定用に IP アドレスを 4 個の byte 型にして配列として保持した値を取得または設定します。
    /// </summary>
    byte[] IpAddressBytesOnSettings { get; set; }

    /// <summary>
    /// 編集中の設定用にサブネットマスクを 4 個の byte 型にして配列として保持した値を取得または設定します。
    /// </summary>
    byte[] SubnetmaskBytesOnSettings { get; set; }

    /// <summary>
    /// 編集中の設定用にデフォルトゲートウェイを 4 個の byte 型にして配列として保持した値を取得または設定します。
    /// </summary>
    byte[] DefaultGatewayBytesOnSettings { get; set; }

    /// <summary>
    /// 代表値を選択した場合で、代表値の IP アドレスが重複している場合は true、それ以外は false を取得します。
    /// 代表値を選択していない場合は常に false を返します。
    /// </summary>
    bool IpAddressDuplicatedOnCommunicationTest { get; }

    /// <summary>
    /// 代表値を選択した場合で、代表値の IP アドレスが重複している場合は true、それ以外は false を取得します。
    /// 代表値を選択していない場合は常に false を返します。
    /// </summary>
    bool IpAddressDuplicatedOnSettings { get; }

    /// <summary>
    /// 評価機能にデータファイルが登録されていない場合は true、登録されている場合は false を取得します。
    /// </summary>
    bool CanEditSettings { get; }

    /// <summary>
    /// 通信テストのコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand CommunicationTest { get; }

    /// <summary>
    /// 設定/Keep-aliveの書込みのコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand SettingsWrite { get; }

    /// <summary>
    /// 初期値の設定のコマンドを取得します。
    /// </summary>
    ApplicationServiceCommand DefaultValuesSet { get; }

    /// <summary>
    /// (インフラストラクチャ層へ伝送するための画面での設定項目が整った状態で、
    /// インフラストラクチャ層へ処理を委譲する前に、設定/Keep-alive画面で行いたい処理で呼ばれます。)
    /// <para>注意！) このシグニチャは使用しないでください。</para>
    /// </summary>
    ApplicationServiceCommand SettingsCompletion { get; }
}
