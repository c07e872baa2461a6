using DDTool.Application.Common.Interface;
using DDTool.Application.Config;

namespace DDTool.Tests;

internal static class TestUserConfig
{
    /// <summary>
    /// The user configuration folder is laid by the installation on Windows; here a fresh one is made beside the
    /// tests (its Windows path can be written on Linux but not read back through XmlReader). On Windows it is the
    /// user's real folder, and is kept.
    /// </summary>
    public static IUserConfigService Create(IXmlSerializer xmlSerializer)
    {
        lock (typeof(TestUserConfig))
        {
            if (!OperatingSystem.IsWindows() && Directory.Exists(UserConfig.FileLocation))
            {
                Directory.Delete(UserConfig.FileLocation, true);
            }

            Directory.CreateDirectory(UserConfig.FileLocation);
            return new UserConfigService(xmlSerializer);
        }
    }
}
