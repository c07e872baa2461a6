/*
 * Implements the security operations of a device. It reads and writes the security enable flag at
 * register 0xC300 and reads a 4-register nonce at 0xC400. It writes the password to 0xCA10 to
 * unlock or to 0xCA00 to change it, and locks by writing 1 to 0xCA20. Everything goes through the
 * injected IModbusCommunicationService; the KeepingConnection methods call its KeepingConnection
 * variants, and ConnectAsync, Disconnect and Cancel pass straight through. Reading or writing the
 * flag also copies the value into the given PasswordProtectableDevice, but only when the call
 * reports no error.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using DDTool.Domain.MonitoringDevice;

namespace DDTool.Domain.Communication
{
    public abstract class PasswordProtectableDeviceCommunicationService : IPasswordProtectableDeviceCommunicationService
    {
        private readonly IModbusCommunicationService modbusCommunicationService;

        protected PasswordProtectableDeviceCommunicationService(IModbusCommunicationService modbusCommunicationService)
        {
            this.modbusCommunicationService = modbusCommunicationService;
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabled(IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, Guid cancelId)
        {
            try
            {
                // The device is updated only when no error flag is set and exactly one register
                // came back; the raw word is cast to SecurityFunctionEnabledDisabled. The result
                // is returned either way, so the caller still sees any failure. Exceptions are
                // rethrown unchanged.
                var numOfElement = Convert.ToUInt16(1);
                var communicationResult = await this.modbusCommunicationService.ReadValuesAsync(ipAddress, unitId, 0xC300, numOfElement, cancelId);
                if (!communicationResult.IsAnyErrorOccured && communicationResult.Option.Length == numOfElement)
                {
                    device.SecurityFunctionEnabledDisabled = (SecurityFunctionEnabledDisabled)communicationResult.Option[0];
                }
                return communicationResult;
            }
            catch
            {
                throw;
            }
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabledKeepingConnection(IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, Guid cancelId)
        {
            try
            {
                // Same as ReadSecurityFunctionEnabledDisabled, but over the kept connection.
                var numOfElement = Convert.ToUInt16(1);
                var communicationResult = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, unitId, 0xC300, numOfElement, cancelId);
                if (!communicationResult.IsAnyErrorOccured && communicationResult.Option.Length == numOfElement)
                {
                    device.SecurityFunctionEnabledDisabled = (SecurityFunctionEnabledDisabled)communicationResult.Option[0];
                }
                return communicationResult;
            }
            catch
            {
                throw;
            }
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.WriteSecurityFunctionEnabledKeepingConnection(IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, SecurityFunctionEnabledDisabled value, Guid cancelId)
        {
            try
            {
                // Sends the enum value as one word. The device is updated only after a write with
                // no error, so a failed write leaves the old value in place.
                var data = new ushort[] { (ushort)value };
                var communicationResult = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(ipAddress, unitId, (ushort)0xC300, (ushort)data.Length, data, cancelId);
                if (!communicationResult.IsAnyErrorOccured)
                {
                    device.SecurityFunctionEnabledDisabled = value;
                }
                return communicationResult;
            }
            catch
            {
                throw;
            }
        }

        async Task<bool> IPasswordProtectableDeviceCommunicationService.ConnectAsync(IPAddress iPAddress, Guid cancelId)
        {
            return await this.modbusCommunicationService.ConnectAsync(iPAddress, cancelId);
        }
        
        bool IPasswordProtectableDeviceCommunicationService.Disconnect(IPAddress iPAddress, Guid cancelId)
        {
            return this.modbusCommunicationService.Disconnect(iPAddress, cancelId);
        }

        async Task<CommunicationResults<ushort[]>> IPasswordProtectableDeviceCommunicationService.ReadNonceKeepingConnection(IPAddress ipAddress, byte unitId, Guid cancelId)
        {
            try
            {
                // Returns the four nonce words exactly as read, with no check on their length or
                // content.
                ushort numOfElement = 4;
                var communicationResponse = await this.modbusCommunicationService.ReadValuesAsyncKeepingConnection(ipAddress, unitId, 0xC400, numOfElement, cancelId);
                return communicationResponse;
            }
            catch
            {
                throw;
            }
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.UnlockKeepingConnection(IPAddress ipAddress, byte unitId, byte[] password, Guid cancelId)
        {
            try
            {
                // The register count is the byte length halved; for example, a 16-byte password
                // gives 8 registers. The bytes are sent as given through the byte-array overload.
                var numOfElement = (byte)(password.Length / 2);
                var communicationResponse = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(ipAddress, unitId, (ushort)0xCA10, numOfElement, password, cancelId);
                return communicationResponse;
            }
            catch
            {
                throw;
            }
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.Lock(IPAddress ipAddress, byte unitId, Guid cancelId)
        {
            try
            {
                // Unlike the other password operations, this uses plain WriteValuesAsync rather
                // than the KeepingConnection variant.
                var data = new ushort[] { 1 };
                var communicationResponse = await this.modbusCommunicationService.WriteValuesAsync(ipAddress, unitId, (ushort)0xCA20, (ushort)data.Length, data, cancelId);
                return communicationResponse;
            }
            catch
            {
                throw;
            }
        }

        async Task<CommunicationResults> IPasswordProtectableDeviceCommunicationService.ChangePasswordKeepingConnection(IPAddress ipAddress, byte unitId, byte[] password, Guid cancelId)
        {
            try
            {
                // Encoded the same way as UnlockKeepingConnection, but written to 0xCA00.
                var numOfElement = (byte)(password.Length / 2);
                var communicationResponse = await this.modbusCommunicationService.WriteValuesAsyncKeepingConnection(ipAddress, unitId, (ushort)0xCA00, numOfElement, password, cancelId);
                return communicationResponse;
            }
            catch
            {
                throw;
            }
        }

        void IPasswordProtectableDeviceCommunicationService.Cancel(Guid cancelId)
        {
            this.modbusCommunicationService.Cancel(cancelId);
        }

    }
}
