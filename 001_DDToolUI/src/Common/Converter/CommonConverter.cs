/*
 * Value converters for one-way bindings: bool to Visibility, enum member to its display name, a
 * double compared with a limit, and a test for the IModbusRtuSlave interface. None of them
 * converts back; ConvertBack always throws NotSupportedException.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Common.Converter
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                // False maps to Collapsed, so the element also gives up its layout space.
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class EnumToDisplayNameConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            // For an enum value, ToString gives the member name, which then finds the public
            // static field that carries the attribute.
            var fieldName = value?.ToString();
            if (fieldName is not null)
            {
                // A combined flags value such as 'A, B' matches no field and gives an empty
                // string.
                var fieldInfo = value?.GetType().GetField(fieldName);
                if (fieldInfo is not null)
                {
                    var attribute = fieldInfo.GetCustomAttribute<DisplayAttribute>(false);
                    // DisplayAttribute.GetName returns the localised name when a resource type is
                    // set. Without a Name it returns null, and the member name is shown instead.
                    return attribute?.GetName() ?? fieldName;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsLowerValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed double; a plain ConverterParameter string written in
            // XAML fails this test and gives false.
            if (value is not double valueDouble || parameter is not double compareValue)
            {
                return false;
            }

            // Equal counts as lower: value 5.0 with parameter 5.0 gives true, while 5.1 gives
            // false.
            return valueDouble <= compareValue;
        }

        object IValueConverter.ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsModbusRtuSlaveConverter : IValueConverter
    {
        object IValueConverter.Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or any object that does not implement the interface, gives false.
            return value is IModbusRtuSlave;
        }

        object IValueConverter.ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
