using System.Runtime.Serialization;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace DDTool.Domain.MonitoringDevice;

/// <summary>
/// Devices Protected by Password
/// </summary>
[DataContract(Namespace = "")]
public abstract class PasswordProtectableDevice : Entity
{
    /// <summary>
    /// The default password
    /// </summary>
    public static readonly string DefaultPasswordText = "Omron123";

    /// <summary>
    /// The name of Password
    /// </summary>
    public static readonly string NameOfPassword = Resources.Password;

    /// <summary>
    /// The minimum length of password
    /// </summary>
    public static readonly int MinLengthOfPassword = 8;

    /// <summary>
    /// The maximum length of password
    /// </summary>
    public static readonly int MaxLengthOfPassword = 32;

    /// <summary>
    /// Password allows only half-width character
    /// </summary>
    public static readonly bool OnlyHalfWidthPassword = true;

    /// <summary>
    /// The pattern of acceptable character
    /// </summary>
    public static readonly string AcceptableTextsPattern = @"^[\u0021-\u007E]+$";

    /// <summary>
    /// Unit Memory Address of Security Setting
    /// </summary>
    [DataMember]
    public byte UnitIdForSecuritySettings { get; private set; }

    /// <summary>
    /// Security Setting
    /// </summary>
    [DataMember]
    public SecurityFunctionEnabledDisabled SecurityFunctionEnabledDisabled { get; internal set; }

    /// <summary>
    /// Property to temporarily store the password entered by the user if it differs from the default
    /// </summary>
    [IgnoreDataMember]
    public string? TemporaryKeptPasswordText { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="id">ID</param>
    /// <param name="unitIdForSecuritySettings">Unit Memory Address of Security Setting</param>
    protected PasswordProtectableDevice(Guid id, byte unitIdForSecuritySettings) : base(id)
    {
        this.UnitIdForSecuritySettings = unitIdForSecuritySettings;
    }

    /// <summary>
    /// Is it the password that can be set with the lock command?
    /// </summary>
    /// <param name="passwordText">Password</param>
    /// <returns>True if can be lock, false otherwise</returns>
    public static bool IsValidPasswordForLock(string passwordText)
    {
        // The default password and new password shall not have the same
        bool isValidNewPassword = passwordText != PasswordProtectableDevice.DefaultPasswordText;

        // Length of password is 8 - 32
        var isWithinRangeOfPasswordLength = passwordText.Length >= PasswordProtectableDevice.MinLengthOfPassword
                                        && passwordText.Length <= PasswordProtectableDevice.MaxLengthOfPassword;

        // Inner characters of password are the regex categories of half-width character
        var isInnerCharacterOfPassword = Regex.IsMatch(passwordText, PasswordProtectableDevice.AcceptableTextsPattern);

        return isValidNewPassword && isWithinRangeOfPasswordLength && isInnerCharacterOfPassword;
    }

    /// <summary>
    /// Is it the password that can be set with the unlock command?
    /// </summary>
    /// <param name="passwordText">Password</param>
    /// <returns>True if can be lock, false otherwise</returns>
    public static bool IsValidPasswordForUnlock(string passwordText)
    {
        // Length of password is 8 - 32
        var isWithinRangeOfPasswordLength = passwordText.Length >= PasswordProtectableDevice.MinLengthOfPassword
                                        && passwordText.Length <= PasswordProtectableDevice.MaxLengthOfPassword;

        // Inner characters of password are the regex categories of half-width character
        var isInnerCharacterOfPassword = Regex.IsMatch(passwordText, PasswordProtectableDevice.AcceptableTextsPattern);

        return isWithinRangeOfPasswordLength && isInnerCharacterOfPassword;
    }

    /// <summary>
    /// Get data for password change
    /// </summary>
    /// <param name="passwordText">Password</param>
    /// <returns>Hash Value</returns>
    public static byte[] GetDataForPasswordChange(string passwordText)
    {
        using SHA256 sha256Hash = SHA256.Create();
        byte[] bytes = Encoding.UTF8.GetBytes(passwordText);
        return sha256Hash.ComputeHash(bytes);
    }

    /// <summary>
    /// Get data to unlock 7GE
    /// </summary>
    /// <param name="passwordText">Password</param>
    /// <param name="nonce">Nonce</param>
    /// <returns>Hash Value</returns>
    public static byte[] GetDataForUnlock(string passwordText, byte[] nonce)
    {
        using SHA256 sha256Hash = SHA256.Create();

        byte[] bytes = Encoding.UTF8.GetBytes(passwordText);
        byte[] temp = sha256Hash.ComputeHash(bytes).Concat(nonce).ToArray();
        return sha256Hash.ComputeHash(temp);
    }
}
