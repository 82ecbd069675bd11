/*
 * Maps a Formats enum value to its display name from the project's resources for WPF bindings;
 * conversion back is not supported.
 */
using static JSD100Lib.Model.Format;
using System;
using System.Globalization;
using System.Windows.Data;


namespace JSD100.DefaultSkin.Views
{
    public class FormatNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value, or one already given as a string, yields null so the binding shows
            // nothing instead of failing the enum cast below.
            if (value == null) return null;
            if (value.GetType() == typeof(string)) return null;
            // The cast unboxes the value, so a boxed object of an unrelated type throws
            // InvalidCastException before any case is checked.
            switch ((Formats)(value))
            {
                case Formats.FormatDig1:
                    return Properties.Resources.DigFormat1;
                case Formats.FormatDig2:
                    return Properties.Resources.DigFormat2;
                case Formats.FormatDig3:
                    return Properties.Resources.DigFormat3;
                case Formats.FormatDig4:
                    return Properties.Resources.DigFormat4;
                case Formats.FormatUser1:
                    return Properties.Resources.UserFormat1;
                case Formats.FormatUser2:
                    return Properties.Resources.UserFormat2;
                case Formats.FormatAnalog1:
                    return Properties.Resources.AnalogFormat1;
                case Formats.FormatAnalog2:
                    return Properties.Resources.AnalogFormat2;
                case Formats.FormatAnalog3:
                    return Properties.Resources.AnalogFormat3;
                case Formats.FormatAnalog4:
                    return Properties.Resources.AnalogFormat4;
                case Formats.LastSelected:
                    return Properties.Resources.LastSelected;
				// A Formats value not listed above, such as an arbitrary number cast to the enum,
				// throws rather than returning an empty name.
				default:
					throw new Exception("Failed to Convert (FormatNameConverter)");
            }
        }

        /// <summary>
        /// This always throws, so a binding that writes back to its source through this converter
        /// fails on update.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			throw new System.Exception("Unable to ConvertBack (FormatNameConverter)");
        }
    }
}
