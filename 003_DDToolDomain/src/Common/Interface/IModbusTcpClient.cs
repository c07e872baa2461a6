using DDTool.Domain.Communication;
using System.Net;

namespace DDTool.Domain.Common.Interface;

public interface IModbusTcpClient : IDisposable
{
    /// <summary>
    /// MemoBus Modbus/TCPプロトコルを解析するためのユーティリティクラスです。<br/>
    /// 特定のサーバー（機器）とのTCP接続、及びプロトコル規約に従ったデータの送受信を行います。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">Modbusユニット識別子 0 ～ 247</param>
    /// <param name="functionCode">ファンクションコード</param>
    /// <param name="data">データ</param>
    /// <param name="cancelId">CancelID</param>
    Task<CommunicationResults<byte[]?>> SendAsync(IPAddress iPAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId);

    /// <summary>
    /// デバイスのデータを取得する。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">unit</param>
    /// <param name="dataAddress">配列の始まりののアドレス</param>
    /// <param name="numberOfElement">取得する要素数</param>
    Task<CommunicationResults<byte[]?>> ReadAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId);

    /// <summary>
    /// デバイスにデータを書き込む。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="numberOfElement">取得する要素数 Write対象決まり数</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> WriteAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId);

    /// <summary>
    /// デバイスにデータを書き込む。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="numberOfElement">有効データ数 バイト数の半分</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> WriteAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId);

    /// <summary>
    /// デバイスにデータを書き込む。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="numberOfElement">Writeするバイト数</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> WriteAsShortAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, short[] data, Guid cancelId);

    /// <summary>
    /// デバイスにデータを書き込む。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> OrderAsync(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId);

    #region 接続を保持する場合の処理

    /// <summary>
    /// Socketを切断しない。
    /// </summary>
    Task<bool> ConnectAsync(IPAddress iPAddress, Guid cancelId);

    /// <summary>
    /// デバイスのデータを取得する。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">unit</param>
    /// <param name="dataAddress">配列の始まりののアドレス</param>
    /// <param name="numberOfElement">取得する要素数</param>
    public Task<CommunicationResults<byte[]?>> ReadAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, Guid cancelId);

    /// <summary>
    /// Socketを切断しない。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="numberOfElement">取得する要素数 Write対象決まり数</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> WriteAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, byte numberOfElement, byte[] data, Guid cancelId);

    /// <summary>
    /// Socketを切断しない。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="numberOfElement">有効データ数 バイト数の半分</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> WriteAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort numberOfElement, ushort[] data, Guid cancelId);

    /// <summary>
    /// Socketを切断しない。
    /// </summary>
    /// <param name="iPAddress">アドレス</param>
    /// <param name="unitId">当該ユニットのみアクセスする識別子</param>
    /// <param name="dataAddress">配列の始まりのアドレス</param>
    /// <param name="data">対象Writeデータ</param>
    Task<CommunicationResults<byte[]?>> OrderAsyncKeepingConnection(IPAddress iPAddress, byte unitId, ushort dataAddress, ushort data, Guid cancelId);

    /// <summary>
    /// 切断
    /// </summary>
    bool Disconnect(IPAddress iPAddress, Guid cancelId);
    #endregion

    /// <summary>
    /// 通信キャンセル
    /// </summary>
    void Cancel(Guid cancelId);

}
