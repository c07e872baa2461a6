/*
 * Contract for Modbus requests to a device identified by IP address and unit id. It covers raw
 * sends returning a string, word reads returning ushort arrays, word writes from ushort, byte or
 * short arrays, and single-value orders. Most operations come in a plain form and a
 * KeepingConnection form, next to an explicit ConnectAsync and Disconnect pair. Writes and orders
 * return the untyped CommunicationResults and reads return a typed one. Every operation takes a
 * cancelId of the kind Cancel receives.
 */
using System.Net;

namespace DDTool.Domain.Communication;

public interface IModbusCommunicationService
{
    /// <summary>
    /// functionCode is a byte while ModbusFunctionCodes is an int-based enum, so its members need
    /// an explicit cast when passed here.
    /// </summary>
    Task<CommunicationResults<string>> SendAsync(System.Net.IPAddress iPAddress,
                                                byte unitId,
                                                byte functionCode,
                                                byte[] data,
                                                Guid cancelId);

    Task<CommunicationResults<ushort[]>> ReadValuesAsync(IPAddress iPAddress,
                                                        byte unitId,
                                                        ushort address,
                                                        ushort wordNum,
                                                        Guid cancelId);

    Task<CommunicationResults> WriteValuesAsync(IPAddress iPAddress,
                                                byte unitId,
                                                ushort address,
                                                ushort wordNum,
                                                ushort[] data,
                                                Guid cancelId);
        
    /// <summary>
    /// Overload resolution depends on both arguments: a ushort wordNum pairs only with ushort[]
    /// data and a byte wordNum only with byte[] data. A ushort variable together with a byte array
    /// matches neither overload, while a constant wordNum such as 4 fits either width.
    /// </summary>
    Task<CommunicationResults> WriteValuesAsync(IPAddress iPAddress,
                                                byte unitId,
                                                ushort address,
                                                byte wordNum,
                                                byte[] data,
                                                Guid cancelId);

    /// <summary>
    /// Takes signed short values, unlike the other writes, so negative numbers can be passed
    /// without a manual cast to ushort.
    /// </summary>
    Task<CommunicationResults> WriteShortValuesAsync(IPAddress iPAddress,
                                                    byte unitId,
                                                    ushort address,
                                                    ushort wordNum,
                                                    short[] data,
                                                    Guid cancelId);

    Task<CommunicationResults> OrderAsync(IPAddress iPAddress,
                                            byte unitId,
                                            ushort address,
                                            ushort data,
                                            Guid cancelId);

    /// <summary>
    /// Returns a bare bool rather than a CommunicationResults, and Disconnect is synchronous, so
    /// connection failures carry no result detail through this interface.
    /// </summary>
    Task<bool> ConnectAsync(IPAddress iPAddress, Guid cancelId);

    Task<CommunicationResults<ushort[]>> ReadValuesAsyncKeepingConnection(IPAddress iPAddress,
                                                                        byte unitId,
                                                                        ushort address,
                                                                        ushort wordNum,
                                                                        Guid cancelId);

    Task<CommunicationResults> WriteValuesAsyncKeepingConnection(IPAddress iPAddress,
                                                                byte unitId,
                                                                ushort address,
                                                                ushort wordNum,
                                                                ushort[] data,
                                                                Guid cancelId);

    /// <summary>
    /// Same overload pairing as WriteValuesAsync: a byte wordNum goes with byte[] data and a ushort
    /// wordNum with ushort[] data.
    /// </summary>
    Task<CommunicationResults> WriteValuesAsyncKeepingConnection(IPAddress iPAddress,
                                                                byte unitId,
                                                                ushort address,
                                                                byte wordNum,
                                                                byte[] data,
                                                                Guid cancelId);

    Task<CommunicationResults> OrderAsyncKeepingConnection(IPAddress iPAddress,
                                                            byte unitId,
                                                            ushort address,
                                                            ushort data,
                                                            Guid cancelId);

    bool Disconnect(IPAddress iPAddress, Guid cancelId);

    void Cancel(Guid cancelId);
}
