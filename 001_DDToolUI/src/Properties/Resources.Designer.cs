// Strongly typed access to the UI's own texts in Resources.resx.
using System.Globalization;
using System.Resources;

namespace DDTool.UI.Properties
{
    internal static class Resources
    {
        internal static ResourceManager ResourceManager { get; } = new("DDTool.UI.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo? Culture { get; set; }

        internal static string MsgForIsEvaluating => ResourceManager.GetString("MsgForIsEvaluating", Culture) ?? string.Empty;

        internal static string MsgForIsNotRunning => ResourceManager.GetString("MsgForIsNotRunning", Culture) ?? string.Empty;

        internal static string MsgForParameterMisMatch => ResourceManager.GetString("MsgForParameterMisMatch", Culture) ?? string.Empty;

        internal static string ProjectOpening => ResourceManager.GetString("ProjectOpening", Culture) ?? string.Empty;

        internal static string ProjectSaveFailed => ResourceManager.GetString("ProjectSaveFailed", Culture) ?? string.Empty;

        internal static string ProjectSaved => ResourceManager.GetString("ProjectSaved", Culture) ?? string.Empty;

        internal static string ProjectSaving => ResourceManager.GetString("ProjectSaving", Culture) ?? string.Empty;
    }
}
