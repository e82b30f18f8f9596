/*
 * Binding converter between a double and a pixel GridLength, so row or column sizes can be bound
 * to numeric values.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace ThunderboltShare.View;

public class DoubleToGridLengthConverter : IValueConverter
{
    #region IValueConverter Member

    public object Convert(object value, Type targetType,
        object parameter, string language)
    {
        if (value is double width)
        {
            return new GridLength(width);
        }
        // Anything that isn't a boxed double, including null or an int, gives an auto-sized
        // length.
        return GridLength.Auto;
    }

    public object ConvertBack(object value, Type targetType,
        object parameter, string language)
    {
        if (value is GridLength gridLength)
        {
            return gridLength.Value;
        }
        return 0d;
    }

    #endregion
}
