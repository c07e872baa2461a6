/*
 * Holds one ResourceManager per resource set, keyed by a name string, and turns every lookup that
 * finds nothing into an empty string. The static constructor loads the application and domain
 * assemblies and fills the table once. The helper methods then read the table with the current UI
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace DDTool.UI.Common.Resources
{
    /// <summary>
    /// リソースマネージャークラス
    /// Usageは１つのリソースファイルから Resouces.resx.ja　Culture("ja")で取ろうとするとResouces.resx が見られる。
    /// Resouces.resx.ja が見られるのはCulture("ja-JP")
    /// </summary>
    internal static class ResourceManagers
    {
        /// <summary>
        /// Filled only by the static constructor and only read afterwards.
        /// </summary>
        private readonly static Dictionary<string, ResourceManager> keyValuePairs = new();
        private readonly static string applicationAssemblyName = "DDTool.Application";
        private readonly static string domainAssemblyName = "DDTool.Domain";
        private readonly static string domainFeaturesAssemblyName = domainAssemblyName + ".Features";
        /// <summary>
        /// If either assembly fails to load, the type initializer fails and every later call into
        /// this class throws TypeInitializationException.
        /// </summary>
        static ResourceManagers()
        {
            // リソースファイルはAssemblyの「規定の名前空間。フォルダー名」.Properties.Resources と調べるから
            // 以下のようにApplicationのアセンブリからResourceManagerを生成する
            var assemblyApplication = Assembly.Load(applicationAssemblyName);
            _ = keyValuePairs.TryAdd(applicationAssemblyName, new ResourceManager(applicationAssemblyName + ".Properties.Resources", assemblyApplication));

            var assemblyDomain = Assembly.Load(domainAssemblyName);
            _ = keyValuePairs.TryAdd(domainAssemblyName, new ResourceManager(domainAssemblyName + ".Properties.Resources", assemblyDomain));
            // This entry reuses the domain assembly but reads a separate FeaturesResources base
            // name, stored under its own key.
            _ = keyValuePairs.TryAdd(domainFeaturesAssemblyName, new ResourceManager(domainAssemblyName + ".Properties.FeaturesResources", assemblyDomain));
        }

        internal static string GetString(string assemblyName, string key, CultureInfo cultureInfo)
        {
            // An unknown assembly name gives null here, and so does a key missing from every
            // culture fallback; both become an empty string.
            var value = keyValuePairs.GetValueOrDefault(assemblyName)?.GetString(key, cultureInfo);
            return value ?? string.Empty;
        }

        internal static string GetApplicationString(string key)
        {
            return GetString(applicationAssemblyName, key, CultureInfo.CurrentUICulture);
        }

        internal static string GetDomainString(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            return GetString(domainAssemblyName, key, CultureInfo.CurrentUICulture);
        }

        internal static string GetDomainFeaturesString(string key)
        {
            return GetString(domainFeaturesAssemblyName, key, CultureInfo.CurrentUICulture);
        }
    }
}
