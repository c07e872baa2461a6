/*
 * Converts between 16-bit integers and big-endian byte arrays, formats bytes as hex text, and
 * turns integer values into doubles by placing a decimal point a fixed number of digits from the
 * right. The array converters build on the single-value ToBytes. The int and Int16 ToDecimalValue
 * overloads format the number with invariant culture and pass the text to the string overload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DDTool.Domain.Common.ExtensionMethod
{
    public static class IntegerHelper
    {
        /// <summary>
        /// UInt16のバイト配列
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this ushort input)
        {
            var bytes = BitConverter.GetBytes(input);
            // BitConverter follows machine byte order, so on little-endian machines the bytes are
            // reversed to put the most significant byte first: 0x1234 becomes {0x12, 0x34} on any
            // machine.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// ushort配列をバイト配列に一括変換
        /// </summary>
        /// <param name="inputs">変換対象配列</param>
        /// <returns></returns>
        public static byte[] ToBytes(this ushort[] inputs)
        {
            var list = new List<byte>();
            // Each element contributes exactly two bytes in big-endian order, so the result is
            // twice the input length; an empty array gives an empty result.
            foreach (var element in inputs)
            {
                var bytes = element.ToBytes();
                list.Add(bytes[0]);
                list.Add(bytes[1]);
            }

            return list.ToArray();
        }

        /// <summary>
        /// short配列をバイト配列に一括変換
        /// </summary>
        /// <param name="inputs">変換対象配列</param>
        /// <returns></returns>
        public static byte[] ToBytes(this short[] inputs)
        {
            var list = new List<byte>();
            foreach (var element in inputs)
            {
                var bytes = element.ToBytes();
                list.Add(bytes[0]);
                list.Add(bytes[1]);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 指定された逓倍数分の少数化処理を行う
        /// </summary>
        /// <param name="text">変換対象の数値文字列</param>
        /// <param name="decimalPlace">小数点下の桁数</param>
        /// <returns></returns>
        public static double ToDecimalValue(string text, int decimalPlace)
        {
            // text must contain at least one character because its first character is inspected; a
            // leading minus is stripped so the digit work is done on the magnitude, and the sign
            // is applied again after parsing.
            bool isMinus = false;
            if (text.Substring(0, 1) == "-")
            {
                isMinus = true;
                text = text.Substring(1);
            }

            // Left-padding with decimalPlace zeros guarantees enough digits for the fraction.
            // Example: "-123" with decimalPlace 2 becomes "123", padded "00123", fraction "23",
            // whole part "001", parsed "001.23" = 1.23, returned -1.23.
            var paddedNum = new string('0', decimalPlace) + text;
            var decimalPartNum = paddedNum.Substring(paddedNum.Length - decimalPlace);
            if (double.TryParse($"{paddedNum.Substring(0, paddedNum.Length - decimalPartNum.Length)}.{decimalPartNum}", NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
            {
                return isMinus ? result * -1.0 : result;
            }
            // Text that does not parse as a number gives 0.0 rather than an exception.
            return default;
        }

        /// <summary>
        /// 指定された逓倍数分の少数化処理を行う
        /// </summary>
        /// <param name="input">対象値</param>
        /// <param name="decimalPlace">小数点下桁数</param>
        /// <returns></returns>
        public static double ToDecimalValue(this Int16 input, int decimalPlace)
        {
            return ToDecimalValue(input.ToString(CultureInfo.InvariantCulture), decimalPlace);
        }

        /// <summary>
        /// 指定された逓倍数分の少数化処理を行う
        /// </summary>
        /// <param name="input">対象値</param>
        /// <param name="decimalPlace">小数点下桁数</param>
        /// <returns></returns>
        public static double ToDecimalValue(this int input, int decimalPlace)
        {
            return ToDecimalValue(input.ToString(CultureInfo.InvariantCulture), decimalPlace);
        }

        /// <summary>
        /// 16進文字配列にConvertする
        /// </summary>
        /// <param name="bytes">byte配列</param>
        /// <returns>16進の文字配列</returns>
        public static string ToHexText(this byte[] bytes)
        {
            return string.Join("", bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// byte配列を2バイトずつ結合してushort配列に変換する
        /// </summary>
        /// <param name="bytes">byte配列</param>
        /// <returns></returns>
        public static ushort[] ToUShortValues(this byte[] bytes)
        {
            // Bytes are consumed in pairs with the first byte high: {0x12, 0x34, 0xAB, 0xCD} gives
            // {0x1234, 0xABCD}. An empty array returns an empty result directly.
            if (!bytes.Any()) return Array.Empty<ushort>();

            var list = new List<ushort>();
            // With an odd-length array the last pair reads past the end; the exception is caught
            // and the whole result becomes empty, not a partial list.
            try
            {
                for (var i = 0; i < bytes.Length; i += 2)
                {
                    var num = ushort.Parse(bytes[i].ToString("X2") + bytes[i + 1].ToString("X2"), System.Globalization.NumberStyles.HexNumber);
                    list.Add(num);
                }

                return list.ToArray();
            }
            catch (Exception)
            {
                return Array.Empty<ushort>();
            }
        }

        /// <summary>
        /// byte配列を2バイトずつ結合してshort配列に変換する
        /// </summary>
        /// <param name="bytes">byte配列</param>
        /// <returns></returns>
        public static short[] ToShortValues(this byte[] bytes)
        {
            if (!bytes.Any()) return Array.Empty<short>();

            var list = new List<short>();
            try
            {
                for (var i = 0; i < bytes.Length; i += 2)
                {
                    // Hex parsing into short reads the four digits as a 16-bit two's complement
                    // pattern, so "FFFF" gives -1 and "8000" gives -32768.
                    var num = short.Parse(bytes[i].ToString("X2") + bytes[i + 1].ToString("X2"), System.Globalization.NumberStyles.HexNumber);
                    list.Add(num);
                }

                return list.ToArray();
            }
            catch (Exception)
            {
                // As in the unsigned version, an odd length or any parse failure discards
                // everything converted so far.
                return Array.Empty<short>();
            }
        }

        /// <summary>
        /// Int16のバイト配列に変換する
        /// </summary>
        /// <param name="input">対象値</param>
        /// <returns>2バイト配列</returns>
        private static byte[] ToBytes(this short input)
        {
            // Private helper used by the short[] overload, with the same big-endian ordering as
            // the ushort version: -2 becomes {0xFF, 0xFE}.
            var bytes = BitConverter.GetBytes(input);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }
    }
}
