/*
 * Addresses for security setting, nonce, password change, unlock and lock; all fit a ushort.
 */
namespace DDTool.Domain.MonitoringDevice;

public enum PasswordProtectableDeviceVariableAddress
{
    SecurityFunctionEnabledDisabled = 0xC300,
    Nonce_HH = 0xC400,
    PasswordChange_Upper = 0xCA00,
    SettingsUnlock_Upper = 0xCA10,
    SettingsLock = 0xCA20,
}
