/*
 * Shows an address held as bytes (IP address, subnet mask, gateway) as dotted text, and turns
 * edited text back into the bytes; text that is not an IPv4 address leaves the bound value as it is.
 */
using System.Globalization;
using System.Net;
using System.Windows.Data;

namespace DDTool.UI.Common.Converter
{
    public class IpAddressBytesConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
            => value is byte[] bytes ? string.Join(".", bytes) : string.Empty;

        public object ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
            => value is string text && text.Count(c => c == '.') == 3 && IPAddress.TryParse(text, out var address)
                ? address.GetAddressBytes()
                : System.Windows.Data.Binding.DoNothing;
    }
}
