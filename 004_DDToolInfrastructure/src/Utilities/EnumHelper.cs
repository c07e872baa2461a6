/*
 * Extension methods that read attributes declared on enum members through reflection.
 * GetDisplayAttributeName uses GetAttributeOfType to return a member's DataAnnotations display
 * name.
 */
using System.ComponentModel.DataAnnotations;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// 列挙体拡張クラス
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 列挙体属性取得
        /// </summary>
        /// <typeparam name="T">ジェネリック型</typeparam>
        /// <param name="enumVal">列挙体</param>
        /// <returns>列挙体属性</returns>
        public static T? GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            // The member is found by the name that ToString gives. A value with no named member,
            // such as an undefined number, finds no match, and indexing [0] throws.
            var attributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        /// <summary>
        /// 表示名称取得
        /// </summary>
        /// <param name="enumVal">列挙体</param>
        /// <returns>表示名称</returns>
        public static string GetDisplayAttributeName(this Enum enumVal)
        {
            var attribute = enumVal.GetAttributeOfType<DisplayAttribute>();
            // Returns an empty string when the member has no Display attribute or its Name is
            // null.
            return attribute?.Name ?? string.Empty;
        }
    }
}
