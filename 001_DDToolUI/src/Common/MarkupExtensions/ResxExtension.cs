/*
 * Markup extension that puts a localised string into XAML at load time. It uses the resource set
 * named by Assembly and the current UI culture.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using DDTool.UI.Common.Resources;
using DDTool.UI.Common.ExtensionMethods;

namespace DDTool.UI.Common.MarkupExtensions
{
    /// <summary>
    /// resxファイルから値を取得するためのマークアップ拡張
    /// </summary>
    /// <example>
    /// <code>
    /// <object Text="{local:ResxExtension Key=key_name Assembly=DDTool.Application}"/>
    /// </code>
    /// </example>
    public class ResxExtension : MarkupExtension
    {
        /// <summary>
        /// もととなるリソースマネージャーのアセンブリを指定します。
        /// </summary>
        public string? Assembly { get; set; }

        /// <summary>
        /// Keyを指定します。
        /// </summary>
        public string? Key { get; set; }

        /// <summary>
        /// マークアップ拡張により値を取得します。<see cref="CultureInfo.CurrentUICulture"/> をもとに取得します。
        /// </summary>
        /// <param name="serviceProvider">MarkupExtensionのProvideValue</param>
        /// <returns>要求された値</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing Assembly or Key yields an empty string without any lookup.
            if (Assembly == null || Key == null)
            {
                return string.Empty;
            }
            // Assembly must equal one of the names registered in ResourceManagers, such as
            // DDTool.Application; any other name, or an unknown key, returns an empty string. The
            // value is fixed once it is provided.
            return ResourceManagers.GetString(Assembly, Key, CultureInfo.CurrentUICulture);
        }
    }
}
