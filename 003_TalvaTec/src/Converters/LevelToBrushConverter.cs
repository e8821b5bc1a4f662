/*
 * Turns a message level, stored as an sbyte holding a character code, into a brush for displaying
 * that level; conversion only runs one way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using YACEEffects.Debugging;
using YACEEffects;

namespace TalvaTec.Converters
{
    /// <summary>
    /// IValueConverter for displaying message level through various elements.
    /// </summary>
    [ValueConversion(typeof(sbyte), typeof(Brush))]
    public class LevelToBrushConverter : IValueConverter
    {
        public LevelToBrushConverter()
        { 
        }
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed sbyte, since unboxing any other type throws; for example,
            // sbyte 87 becomes 'W' and gives Orange.
            char level = (char)(sbyte)value;
            switch (level)
            {
                // 'D' and 'V' share the same gray.
                case 'D':
                    return System.Windows.Media.Brushes.Gray;
                case 'V':
                    return System.Windows.Media.Brushes.Gray;
                case 'I':
                    return System.Windows.Media.Brushes.Black;
                case 'W':
                    return System.Windows.Media.Brushes.Orange;
                case 'E':
                    return System.Windows.Media.Brushes.Red;
                // Any other code, such as sbyte 0, gets LightGray.
                default:
                    return System.Windows.Media.Brushes.LightGray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because this throws, bindings must not push values back through this converter.
            throw new NotImplementedException("LevelToBrushConverter.ConvertBack()");
        }
    }//Class:LevelToBrushConverter
}//Namespace:TalvaTec.Converters
