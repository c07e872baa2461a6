using DDTool.Application.Common.Interface;
using System;

namespace DDTool.Application.UserInteraction;

/// <summary>
/// ユーザーとのやりとりに関する機能を表します。
/// </summary>
public interface IUserInteractionService
{
    /// <summary>
    /// 通知メッセージをポップアップします。
    /// </summary>
    /// <param name="title">通知メッセージウィンドウのタイトル。</param>
    /// <param name="message">通知表示する文言。</param>
    /// <param name="okAction">OKを押下した場合の処理。</param>
    void Notify(string title, string message, Action? okAction = null);

    /// <summary>
    /// 通信待ち制御ポップアップを表示します。
    /// </summary>
    /// <param name="title">通信待ち制御ウィンドウのタイトル。</param>
    /// <param name="message">表示する文言。</param>
    /// <param name="cancelAction">キャンセルした場合の処理。</param>
    void Wait(string title, string message, Action? cancelAction);

    /// <summary>
    /// 確認画面を表示します。
    /// </summary>
    /// <param name="title">確認ウィンドウのタイトル。</param>
    /// <param name="message">確認する文言。</param>
    /// <param name="yesAction">はいを押下した場合の処理。(OKの場合も同様)</param>
    /// <param name="noAction">いいえを押下した場合の処理。</param>
    void Ask(string title, string message, Action? yesAction, Action? noAction);

    /// <summary>
    /// 入力画面を表示します。
    /// </summary>
    /// <param name="title">入力ポップアップのタイトル。</param>
    /// <param name="message">入力ポップアップのメッセージ。</param>
    /// <param name="inputTextInfo">Text ボックスに関する情報。</param>
    /// <param name="canOk">入力を許可する値か判定するデリゲート。</param>
    /// <param name="okAction">OKを押下した場合の処理。</param>
    /// <param name="cancelAction">キャンセルを押下した場合の処理。</param>
    void RequestForInput(string title, string message, InputTextInfo inputTextInfo, Func<string, bool> canOk, Action<string> okAction, Action? cancelAction = null);

    /// <summary>
    /// 表示中のやりとりをクリアします。
    /// </summary>
    void Clear();
}
