/*
 * Immutable description of one text input: label, maximum length, half-width-only flag, an
 * optional accepting pattern and whether it is a password, the last two defaulting to none and
 * false.
 */
using System.Text.RegularExpressions;

namespace DDTool.Application.UserInteraction;

public class InputTextInfo
{
    public string Name { get; }
    public int MaxLength { get; }
    public bool OnlyHalfWidth { get; }
    public Regex? AcceptableTexts { get; }
    public bool IsPassword { get; }

    public InputTextInfo(string name, int maxLength, bool onlyHalfWidth, Regex? acceptableTexts = null, bool isPassword = false)
    {
        Name = name;
        MaxLength = maxLength;
        OnlyHalfWidth = onlyHalfWidth;
        AcceptableTexts = acceptableTexts;
        IsPassword = isPassword;
    }
}
