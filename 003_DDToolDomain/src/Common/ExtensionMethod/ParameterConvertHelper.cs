/*
 * Converts integer values to doubles by inserting a decimal point decimalPlace digits from the
 * right of the decimal text, and returns NaN when the built text fails to parse. Both conversions
 * check decimalPlace first, then use the private Left and Right string helpers to split the
 * zero-padded digits.
 */
using System;
using System.Globalization;

namespace DDTool.Domain.Common.ExtensionMethod
{
    public static class ParameterConvertHelper
    {
        public static double Int32ToDouble(this int value, int decimalPlace)
        {
            ThrowIfDecimalPlaceException(decimalPlace);

            // Four leading zeros plus at least one digit give five or more characters, so Left and
            // Right always have enough digits for the allowed one to five places. Example: 12345
            // with 2 places gives "000012345", split into "0000123" and "45", parsed as 123.45.
            var text = $"0000{value}";

            var isMinus = false;
            if (value < 0)
            {
                // Negatives are formatted from their magnitude, so the minus sign never lands
                // among the split digits; the sign is restored after parsing.
                text = $"0000{value * (-1d)}";
                isMinus = true;
            }

            var decimalText = Right(text, decimalPlace);
            bool isParse = double.TryParse($"{Left(text, text.Length - decimalPlace)}.{decimalText}", NumberStyles.Float, CultureInfo.InvariantCulture, out var result);
            return isParse ? isMinus ? result * (-1) : result : double.NaN;
        }

        public static double UInt32ToDouble(this uint value, int decimalPlace)
        {
            ThrowIfDecimalPlaceException(decimalPlace);

            var text = $"0000{value}";
            var decimalText = Right(text, decimalPlace);
            bool isParse = double.TryParse($"{Left(text, text.Length - decimalPlace)}.{decimalText}", NumberStyles.Float, CultureInfo.InvariantCulture, out var result);
            return isParse ? result : double.NaN;
        }

        private static void ThrowIfDecimalPlaceException(int decimalPlace)
        {
            // Only one to five decimal places are accepted; any other value throws before any
            // formatting.
            if (decimalPlace < 1 || decimalPlace > 5)
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        private static string Left(this string str, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (str == null)
            {
                return "";
            }
            else if (length >= str.Length)
            {
                return str;
            }
            else
            {
                return str.Substring(0, length);
            }
        }

        private static string Right(this string str, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (str == null)
            {
                return "";
            }
            else if (length >= str.Length)
            {
                return str;
            }
            else
            {
                return str.Substring(str.Length - length, length);
            }
        }
    }
}
