/*
 * Checks the password helpers of PasswordProtectableDevice. The change data is the SHA-256 of the
 * UTF-8 password, and the unlock data is the SHA-256 of that hash followed by the nonce, so
 * another nonce gives other unlock data. The theory lists which texts pass the lock rule and the
 * unlock rule. The default password text passes only for unlock, while short text, non-ASCII text
 * and text with spaces fail both.
 */
using System.Security.Cryptography;
using System.Text;
using DDTool.Domain.MonitoringDevice;
using Xunit;

namespace DDTool.Tests.Domain;

public class PasswordProtectableDeviceTests
{
    [Fact]
    public void UnlockDataHashesThePasswordHashWithTheNonce()
    {
        byte[] nonce = [1, 2, 3, 4];
        var passwordHash = SHA256.HashData(Encoding.UTF8.GetBytes("Secret-123"));

        var data = PasswordProtectableDevice.GetDataForUnlock("Secret-123", nonce);

        Assert.Equal(passwordHash, PasswordProtectableDevice.GetDataForPasswordChange("Secret-123"));
        Assert.Equal(SHA256.HashData(passwordHash.Concat(nonce).ToArray()), data);
        Assert.NotEqual(data, PasswordProtectableDevice.GetDataForUnlock("Secret-123", [4, 3, 2, 1]));
    }

    public static TheoryData<string, bool, bool> Passwords => new()
    {
        { "Secret-123", true, true },
        { PasswordProtectableDevice.DefaultPasswordText, false, true },
        { "short", false, false },
        { "パスワード12345678", false, false },
        { "with space 123", false, false },
    };

    [Theory]
    [MemberData(nameof(Passwords))]
    public void PasswordRules(string password, bool validForLock, bool validForUnlock)
    {
        Assert.Equal(validForLock, PasswordProtectableDevice.IsValidPasswordForLock(password));
        Assert.Equal(validForUnlock, PasswordProtectableDevice.IsValidPasswordForUnlock(password));
    }
}
