/*
 * Normalises an item name by trimming leading and trailing whitespace.
 */
namespace DDTool.Application.Common.ExtensionMethod
{
    public static class ItemNameValidator
    {
        public static string GetValidItemName(this string str)
        {
            return str.Trim();
        }
    }
}
