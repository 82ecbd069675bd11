/*
 * Four WPF multi-value converters turn a source selection in values[0] and a Format in values[1]
 * into what the view shows for it. LcRcSourceAvailConverter and BSAvailConverter return Visible or
 * Collapsed to say whether an LcRc or bass source option is offered under the current FormatType.
 * BSAvailConverter also reads InputType for the user formats. LcRcSourceTextConverter and
 * BSSourceConverter return a label from Resources and use InputType only to choose between analog
 * and AES wording for CH_7_8. Every ConvertBack throws, so these converters serve one-way display
 * only.
 */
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
            // values[0] must be a LcRcSources and values[1] a Format. LRC_LP hides the option
            // whatever the format.
            if (Format.LcRcSources.LRC_LP == (Format.LcRcSources)values[0])
            {
                // it's invisible when LcRcSourceType is LRC_LP 
                return Visibility.Collapsed;
            }
            else
            {
                // values[1] has to be a Format; any other object makes _this null, and the
                // FormatType read below then throws a NullReferenceException.
                Format _this = values[1] as Format;

                // Digital 1-4, user 1-2 and analog 1 formats show every source that gets this far,
                // while analog 2-4 depend on the source. For example, FormatDig2 with L_R_C gives
                // Visible, and FormatAnalog3 with CH_7_8 gives Collapsed.
                switch (_this.FormatType)
                {
                    case Format.Formats.FormatDig1:
                    case Format.Formats.FormatDig2:
                    case Format.Formats.FormatDig3:
                    case Format.Formats.FormatDig4:
                        return Visibility.Visible;

                    case Format.Formats.FormatUser1:
                    case Format.Formats.FormatUser2:
                        return Visibility.Visible;

                    case Format.Formats.FormatAnalog1:
                        return Visibility.Visible;
                    // For these three formats only CH_7_8 is hidden; L_R_C and Silent stay visible.
                    case Format.Formats.FormatAnalog2:
                    case Format.Formats.FormatAnalog3:
                    case Format.Formats.FormatAnalog4:
                        // refer to LcRcSourceType
                        if(Format.LcRcSources.CH_7_8 
                            == (Format.LcRcSources)values[0])
                        {
                            return Visibility.Collapsed;
                        }
                        else
                        {
                            return Visibility.Visible;
                        }
                    // A FormatType not named above hides the option for every source.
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
            // Always throws, so any binding that tries to write a value back through this
            // converter fails.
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
            // A null or a string in values[0] yields null, so no label is shown. This check runs
            // before the enum cast below, which a string would fail. Only values[0] is guarded
            // here, so values[1] must still be a Format.
            if (values[0] == null || values[0].GetType() == typeof(String))
                return null;

            Format fmt = values[1] as Format;
            bool isAnalogIn = false;

            // These four input types count as analog and pick the analog label for CH_7_8; every
            // other input type gets the AES label.
            switch (fmt.InputType)
            {
                case Format.Formats.FormatAnalog1:
                case Format.Formats.FormatAnalog2:
                case Format.Formats.FormatAnalog3:
                case Format.Formats.FormatAnalog4:
                    isAnalogIn = true;
                    break;
                default:
                    isAnalogIn = false;
                    break;
            }

            switch ((Format.LcRcSources)values[0])
            {
                // CH_7_8 is the only source whose label depends on the input. With InputType
                // FormatAnalog2 it reads LcRcSourceAnalog7_8, and with FormatDig1 it reads
                // LcRcSourceAES7_8.
                case Format.LcRcSources.CH_7_8:
                    if (isAnalogIn == true)
                    {
                        return Resources.LcRcSourceAnalog7_8;
                    }
                    else
                    {
                        return Resources.LcRcSourceAES7_8;
                    }

                case Format.LcRcSources.L_R_C:
                    return Resources.LcRcSourceLCR;

                case Format.LcRcSources.LRC_LP:
                    return Resources.LcRcSourceLCR_LP;

                case Format.LcRcSources.Silent:
                    return Resources.LcRcSourceOff;

                // Any LcRcSources value other than the four above throws instead of returning a
                // label.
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
            // Unlike the text converters, nothing guards values[0] here, so a null or a string
            // already fails in the cast above. A values[1] that is not a Format makes fmt null,
            // and the switch then throws.
            Format fmt = values[1] as Format;

            // LS_RS and EX are shown under every format listed here, and the other formats differ
            // only in whether they show CH_7_8 and AES_11_12. A case that finds no match breaks
            // out to the Collapsed return at the end instead of returning.
            switch (fmt.FormatType)
            {
                case Format.Formats.FormatAnalog2:
                case Format.Formats.FormatAnalog3:
                case Format.Formats.FormatAnalog4:
                    {
                        if ((src == Format.BSSources.LS_RS)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                case Format.Formats.FormatDig1:
                case Format.Formats.FormatDig2:
                case Format.Formats.FormatDig3:
                    {
                        if ((src == Format.BSSources.LS_RS)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                // FormatDig4 shows every bass source.
                case Format.Formats.FormatDig4:
                    return Visibility.Visible;

                case Format.Formats.FormatUser1:
                case Format.Formats.FormatUser2:
                    {
                        if ((src == Format.BSSources.LS_RS)
                            || (src == Format.BSSources.EX))
                        {
                            return Visibility.Visible;
                        }

                        // CH_7_8 is offered here only when the input type is FormatDig4 or FormatAnalog1,
                        // and AES_11_12 only when it is FormatDig4.
                        if (src == Format.BSSources.CH_7_8)
                        {
                            if (fmt.InputType == Format.Formats.FormatDig4
                                || fmt.InputType == Format.Formats.FormatAnalog1)
                            {
                                return Visibility.Visible;
                            }
                        }

                        // Example: FormatUser1 with InputType FormatDig4 and AES_11_12 gives
                        // Visible. The same source with InputType FormatAnalog1 fails every check
                        // here and ends as Collapsed.
                        if (src == Format.BSSources.AES_11_12
                            && fmt.InputType == Format.Formats.FormatDig4)
                        {
                            return Visibility.Visible;
                        }

                    }
                    break;

                // FormatAnalog1 allows CH_7_8 as well as LS_RS and EX; AES_11_12 stays hidden.
                case Format.Formats.FormatAnalog1:
                    {
                        if ((src == Format.BSSources.LS_RS)
                            || (src == Format.BSSources.EX)
                            || (src == Format.BSSources.CH_7_8))
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                // Any other FormatType shows no bass source, including LS_RS and EX.
                default:
                    break;

            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so bindings through this converter are display-only.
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
            // Same guard as in LcRcSourceTextConverter: a null or a string gives no label.
            if (values[0] == null || values[0].GetType() == typeof(String))
                return null;

            Format fmt = values[1] as Format;
            bool isAnalogIn = false;

            // The same four input types count as analog here as in LcRcSourceTextConverter; only
            // the CH_7_8 label depends on it.
            switch (fmt.InputType)
            {
                case Format.Formats.FormatAnalog1:
                case Format.Formats.FormatAnalog2:
                case Format.Formats.FormatAnalog3:
                case Format.Formats.FormatAnalog4:
                    isAnalogIn = true;
                    break;
                default:
                    isAnalogIn = false;
                    break;
            }

            // Each BSSources value maps to one Resources label. For example, with InputType
            // FormatAnalog1, CH_7_8 gives BSSourceAnalog78, and with any non-analog input it gives
            // BSSourceAES78.
            switch ((Format.BSSources)values[0])
            {
                case Format.BSSources.EX:
                    return Resources.BSSourceEX;

                case Format.BSSources.CH_7_8:
                    if (isAnalogIn == true)
                    {
                        return Resources.BSSourceAnalog78;
                    }
                    else
                    {
                        return Resources.BSSourceAES78;
                    }

                case Format.BSSources.AES_11_12:
                    return Resources.BSSourceAES1112;

                case Format.BSSources.LS_RS:
                    return Resources.BSSourceLSRS;

                default:
                    // A BSSources value outside these four throws instead of returning a label.
                    throw new System.Exception("Failed to Convert (BSSourceConverter)");
            }

        }

        /// <summary>
        /// ConvertBack is not available 
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack is never supported, so a two-way binding that pushes a value back gets
            // this exception.
            throw new System.Exception("Unable to ConvertBack (BSSourceConverter)");
        }
    }
}
