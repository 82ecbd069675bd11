using System;
using System.Windows.Data;
using System.Windows;
using JSD100Lib.Model;
using JSD100.Properties;

namespace JSD100.DefaultSkin.Views
{
    /// <summary>
    /// LcRcSourceAvailConverter
    /// </summary>
    public class LcRcSourceAvailConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <remarks>method</remarks>
        /// <returns>object type</returns>
        public object Convert(
                                object[] values,
                                Type targetType,
                                object parameter,
                                System.Globalization.CultureInfo culture)
        {
            // values[0] must be a LcRcSources and values[1] a Format. LCR_LP hides the option
            // whatever the format.
            if (Format.LcRcSources.LCR_LP == (Format.LcRcSources)values[0])
            {
                // it's invisible when LcRcSourceType is LCR_LP 
                return Visibility.Collapsed;
            }
            else
            {
                // Visibility here is decided by FormatType, while the text converter decides by
                // InputType.
                Format _this = values[1] as Format;

                switch (_this.FormatType)
                {
                    case Format.Formats.AES:
                    case Format.Formats.AES_2Wire:
                    case Format.Formats.IEC60958:
                    case Format.Formats.AIM:
                        return Visibility.Visible;

                    case Format.Formats.AIM_MONO:
                    case Format.Formats.AIM_2WIRE:
                        return Visibility.Visible;

                    case Format.Formats.Analog:
                        return Visibility.Visible;
                    // For these three formats only L_C_R is hidden; LCR and OFF stay visible.
                    case Format.Formats.Analog18:
                    case Format.Formats.EXIEC60958:
                    case Format.Formats.EXIEC61937:
                        // refer to LcRcSourceType
                        if(Format.LcRcSources.L_C_R 
                            == (Format.LcRcSources)values[0])
                        {
                            return Visibility.Collapsed;
                        }
                        else
                        {
                            return Visibility.Visible;
                        }
                    // Formats not listed above always hide the option.
                    default:
                        return Visibility.Collapsed;
                }

            }

        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("Unable to ConvertBack (BSAvailConverter)");
        }
    }

    /// <summary>
    /// LcRcSourceTextConverter
    /// </summary>
    public class LcRcSourceTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <remarks>method</remarks>
        /// <returns>object type</returns>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or string value yields no text instead of reaching the enum cast below.
            if (values[0] == null || values[0].GetType() == typeof(String))
                return null;

            Format fmt = values[1] as Format;
            bool isAnalogIn = false;

            // These four input types count as analog and pick the analog label for L_C_R; every
            // other input type gets the AES label.
            switch (fmt.InputType)
            {
                case Format.Formats.Analog:
                case Format.Formats.Analog18:
                case Format.Formats.EXIEC60958:
                case Format.Formats.EXIEC61937:
                    isAnalogIn = true;
                    break;
                default:
                    isAnalogIn = false;
                    break;
            }

            switch ((Format.LcRcSources)values[0])
            {
                case Format.LcRcSources.L_C_R:
                    if (isAnalogIn == true)
                    {
                        return Resources.LcRcSourceAnalog7_8;
                    }
                    else
                    {
                        return Resources.LcRcSourceAES7_8;
                    }

                case Format.LcRcSources.LCR:
                    return Resources.LcRcSourceLCR;

                case Format.LcRcSources.LCR_LP:
                    return Resources.LcRcSourceLCR_LP;

                case Format.LcRcSources.OFF:
                    return Resources.LcRcSourceOff;

                // Any LcRcSources value not handled above throws, so adding an enum member needs a
                // case here.
                default:
                    throw new System.Exception("Failed to Convert (LcRcSourceConverter)");
            }
        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("Unable to ConvertBack (LcRcSourceConverter)");
        }
    }

    /// <summary>
    /// BSAvailConverter
    /// </summary>
    public class BSAvailConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <remarks>method</remarks>
        /// <returns>object type</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            //values[0] - BSSourceType
            //values[1] - IIDevice.InputForamt

            Format.BSSources src = (Format.BSSources)values[0];
            // values[0] must be a BSSources and values[1] a non-null Format, since FormatType is
            // read without a check.
            Format fmt = values[1] as Format;

            switch (fmt.FormatType)
            {
                case Format.Formats.Analog18:
                case Format.Formats.EXIEC60958:
                case Format.Formats.EXIEC61937:
                    {
                        if ((src == Format.BSSources.SPEAKON)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                case Format.Formats.AES:
                case Format.Formats.AES_2Wire:
                case Format.Formats.IEC60958:
                    {
                        if ((src == Format.BSSources.SPEAKON)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                // AIM shows every bass source.
                case Format.Formats.AIM:
                    return Visibility.Visible;

                case Format.Formats.AIM_MONO:
                case Format.Formats.AIM_2WIRE:
                    {
                        if ((src == Format.BSSources.SPEAKON)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }

                        // LEFT is offered here only when the input type is AIM or Analog, and SUB
                        // only when it is AIM.
                        if (src == Format.BSSources.LEFT)
                        {
                            if (fmt.InputType == Format.Formats.AIM
                                || fmt.InputType == Format.Formats.Analog)
                            {
                                return Visibility.Visible;
                            }
                        }

                        if (src == Format.BSSources.SUB
                            && fmt.InputType == Format.Formats.AIM)
                        {
                            return Visibility.Visible;
                        }

                    }
                    break;

                // Analog allows LEFT as well as SPEAKON and EX; SUB stays hidden.
                case Format.Formats.Analog:
                    {
                        if ((src == Format.BSSources.SPEAKON)
                            || (src == Format.BSSources.EX)
                            || (src == Format.BSSources.LEFT))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                default:
                    break;

            }

            // Any source not matched above, and any unlisted format, is hidden.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("Unable to ConvertBack (BSAvailConverter)");
        }
    }

    /// <summary>
    /// BSSourceConverter
    /// </summary>
    /// <remarks>Tr2 or Tw2</remarks>
    public class BSSourceConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <remarks>method</remarks>
        /// <returns>object type</returns>
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null or string value yields no text instead of reaching the enum cast below.
            if (values[0] == null || values[0].GetType() == typeof(String))
                return null;

            Format fmt = values[1] as Format;
            bool isAnalogIn = false;

            // The same four input types count as analog here as in LcRcSourceTextConverter; only
            // the LEFT label depends on it.
            switch (fmt.InputType)
            {
                case Format.Formats.Analog:
                case Format.Formats.Analog18:
                case Format.Formats.EXIEC60958:
                case Format.Formats.EXIEC61937:
                    isAnalogIn = true;
                    break;
                default:
                    isAnalogIn = false;
                    break;
            }

            switch ((Format.BSSources)values[0])
            {
                case Format.BSSources.EX:
                    return Resources.BSSourceEX;

                case Format.BSSources.LEFT:
                    if (isAnalogIn == true)
                    {
                        return Resources.BSSourceAnalog78;
                    }
                    else
                    {
                        return Resources.BSSourceAES78;
                    }

                case Format.BSSources.SUB:
                    return Resources.BSSourceAES1112;

                case Format.BSSources.SPEAKON:
                    return Resources.BSSourceLSRS;

                // Any BSSources value not handled above throws, so adding an enum member needs a
                // case here.
                default:
                    throw new System.Exception("Failed to Convert (BSSourceConverter)");
            }

        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("Unable to ConvertBack (BSSourceConverter)");
        }
    }
}
