/*
 * Joins two 16-bit values into one 32-bit integer by writing each as four hex digits, putting the
 * first one in front, and parsing the eight-digit result.
 */
using System.Globalization;

namespace DDTool.Application.Common.ExtensionMethod
{
    public static class BitHelper
    {
        public static int MergeMsDLsD(short msd,short lsd)
        {
            string strMSD = msd.ToString("X4");
            string strLSD = lsd.ToString("X4");

            string concatenatedHex = strMSD + strLSD;

            // Example: msd 1 and lsd 2 give "0001" + "0002" = "00010002", which parses to 65538.
            int result = int.Parse(concatenatedHex, System.Globalization.NumberStyles.HexNumber);

            return result;
            
        }
    }

}
