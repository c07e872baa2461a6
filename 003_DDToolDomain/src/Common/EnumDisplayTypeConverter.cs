/*
 * Turns enum values into display text: the type converter path serves callers that ask for a
 * string, and the two static helpers give the same lookup for direct calls. Each path finds the
 * field whose name matches the value's ToString, then reads a Display or Description attribute
 * from it and falls back to the name itself.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// Enumの状態によって表示を変えるコンバーター
    /// </summary>
    public class EnumDisplayTypeConverter : EnumConverter
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type"></param>
        public EnumDisplayTypeConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// オブジェクト文字変換
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns>表示文字</returns>
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Only string conversion is customized; every other destination type, and any value
            // whose name does not match a single field, goes to the base EnumConverter.
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    var valueString = value.ToString();
                    if (valueString != null)
                    {
                        // A flags combination such as A | B stringifies as "A, B" and an undefined
                        // number as its digits; neither names a field, so GetField returns null
                        // and the base conversion is used.
                        FieldInfo? fi = value.GetType().GetField(valueString);
                        if (fi != null)
                        {
                            DisplayAttribute? attr = fi.GetCustomAttribute<DisplayAttribute>(false);

                            if (attr != null)
                            {
                                // GetName returns the attribute's Name, resolved through its
                                // ResourceType when one is set.
                                return attr.GetName();
                            }
                            else
                            {
                                return value.ToString();
                            }
                        }
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// EnumからDisplay属性の値を取得する汎用関数
        /// </summary>
        /// <param name="value">Enum型の値</param>
        /// <returns>Display属性で指定した文字列 Display属性が無い場合はEnum文字列を返す</returns>
        public static string GetEnumDisplayAttributeValue(Enum? value)
        {
            // Unlike ConvertTo there is no base fallback: null, a flags combination or an
            // undefined value all yield an empty string, and a field without a Display attribute
            // yields its own name.
            if (value != null)
            {
                var valueString = value.ToString();
                if (valueString != null)
                {
                    FieldInfo? fi = value.GetType().GetField(valueString);
                    if (fi != null)
                    {
                        DisplayAttribute? attr = fi.GetCustomAttribute<DisplayAttribute>(false);
                        return attr?.GetName() ?? valueString;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// EnumからDescription属性の値を取得する汎用関数
        /// </summary>
        /// <param name="value">Enum型の値</param>
        /// <returns>Description属性で指定した文字列 Description属性が無い場合はEnum文字列を返す</returns>
        public static string GetEnumDescriptionAttributeValue(Enum? value)
        {
            // Same lookup as the Display helper but reads DescriptionAttribute; an empty string
            // again means the value did not map to exactly one named field.
            if (value != null)
            {
                var valueString = value.ToString();
                if (valueString != null)
                {
                    FieldInfo? fi = value.GetType().GetField(valueString);
                    if (fi != null)
                    {
                        DescriptionAttribute? attr = fi.GetCustomAttribute<DescriptionAttribute>(false);
                        return attr?.Description ?? valueString;
                    }
                }
            }
            return string.Empty;
        }
    }
}
