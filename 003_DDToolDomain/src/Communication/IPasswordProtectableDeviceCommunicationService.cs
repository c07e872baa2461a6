/*
 * Contract for devices guarded by a password. It covers reading and writing whether the security
 * function is on, reading a nonce, unlocking with a password, locking and changing the password.
 * ConnectAsync and Disconnect are declared here too. Among the unlock, lock and password calls,
 * only Lock lacks the KeepingConnection suffix. The address values named after these operations
 * are in PasswordProtectableDeviceVariableAddress.
 */
using System.Net;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Domain.Communication;

public interface IPasswordProtectableDeviceCommunicationService
{
    /// <summary>
    /// Returns the untyped CommunicationResults, so the state that is read is not carried in the
    /// result; the device is passed alongside.
    /// </summary>
    Task<CommunicationResults> ReadSecurityFunctionEnabledDisabled(IPAddress ipAddress,
                                                                   byte unitId,
                                                                   PasswordProtectableDevice device,
                                                                   Guid cancelId);

    Task<CommunicationResults> ReadSecurityFunctionEnabledDisabledKeepingConnection(IPAddress ipAddress,
                                                                                    byte unitId,
                                                                                    PasswordProtectableDevice device,
                                                                                    Guid cancelId);

    /// <summary>
    /// Despite Enabled in the name, value may be either SecurityFunctionEnabledDisabled member,
    /// Disable (0) or Enable (1).
    /// </summary>
    Task<CommunicationResults> WriteSecurityFunctionEnabledKeepingConnection(IPAddress ipAddress,
                                                                             byte unitId,
                                                                             PasswordProtectableDevice device,
                                                                             SecurityFunctionEnabledDisabled value,
                                                                             Guid cancelId);

    Task<bool> ConnectAsync(IPAddress iPAddress,
                            Guid cancelId);

    bool Disconnect(IPAddress iPAddress, Guid cancelId);

    /// <summary>
    /// The nonce comes back as an array of 16-bit words.
    /// </summary>
    Task<CommunicationResults<ushort[]>> ReadNonceKeepingConnection(IPAddress ipAddress,
                                                                    byte unitId,
                                                                    Guid cancelId);

    /// <summary>
    /// The password is passed as raw bytes, so turning it into bytes happens before this call.
    /// </summary>
    Task<CommunicationResults> UnlockKeepingConnection(IPAddress ipAddress,
                                                       byte unitId,
                                                       byte[] password,
                                                       Guid cancelId);

    Task<CommunicationResults> Lock(IPAddress ipAddress,
                                    byte unitId,
                                    Guid cancelId);

    Task<CommunicationResults> ChangePasswordKeepingConnection(IPAddress ipAddress,
                                                               byte unitId,
                                                               byte[] password,
                                                               Guid cancelId);

    void Cancel(Guid cancelId);
}
