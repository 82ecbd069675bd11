using System;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Conversions between the model's values and the text the unit sends and takes. Numbers go
    /// in the unit form, the value times 100; enum values go as the device string that stands at
    /// the value's index in its table.
    /// </summary>
    public static class MyExtensions
    {
        #region Device Strings

        private static readonly string[] ChannelConfigs = { "5.1", "5.1_biamp", "5.1_triamp",
                                                            "7.1sdds", "7.1sdds_biamp", "7.1sdds_triamp",
                                                            "7.1ds", "7.1ds_biamp", "7.1ds_triamp",
                                                            "13.1", "13.1_biamp", "13.1_triamp" };

        private static readonly string[] AesSampleRates = { "48", "96" };

        /// <summary>
        /// Index is the format value minus 1; the last entry is the mic input with its phase on
        /// the surrounds.
        /// </summary>
        private static readonly string[] MainAudioSources = { "dig1", "dig2", "dig3", "dig4", "user1", "user2",
                                                              "analog1", "analog2", "analog3", "mic", "mic_surround" };

        private static readonly string[] BypassSources = { "analog", "aes", "spdif1", "spdif2", "spdif3",
                                                           "ns1", "ns2", "ns3", "aux" };

        private static readonly string[] BSSources = { "ex", "ch7_8", "aes11_12", "ls_rs" };

        private static readonly string[] LcRcSources = { "ch7_8", "lrc", "lrc_lp", "silent" };

        private static readonly string[] OutputBoards = { "none", "analog8", "analog16", "aes", "iosono", "cb4p8ax" };

        /// <summary>
        /// Returns the index of the reply in the table, or -1 after logging a reply that is not
        /// in it.
        /// </summary>
        private static int FromDeviceString(string[] table, string reply, JSDCommand cmd)
        {
            int index = Array.IndexOf(table, reply);
            // Without a command there is no query to name, so nothing is logged.
            if (index < 0 && cmd != null)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    reply, cmd.ToCommandString().TrimEnd('\r')));
            }
            return index;
        }

        #endregion

        #region Unit Form

        /// <summary>
        /// Rounds to the given decimals first, so 0.707 with 2 decimals gives 71 and -6.25 with 1
        /// decimal gives -620.
        /// </summary>
        public static long ToUnitLong(this double value, int decimals = 2)
        {
            return (long)Math.Round(Math.Round(value, decimals) * 100.0);
        }

        public static double FromUnitLong(this long unitValue)
        {
            return unitValue / 100.0;
        }

        #endregion

        #region Channel Configuration

        public static string ToChannelConfig(this Config.ChannelConfiguration config)
        {
            return ChannelConfigs[(int)config];
        }

        /// <summary>
        /// An unknown reply gives the default layout, 7.1 DS.
        /// </summary>
        public static Config.ChannelConfiguration FromChannelConfig(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(ChannelConfigs, reply, cmd);
            return index < 0 ? Config.ChannelConfiguration.Ex : (Config.ChannelConfiguration)index;
        }

        #endregion

        #region AES Sample Rate

        public static string ToAesSampleRate(this Config.AesOutputSampleRates rate)
        {
            return AesSampleRates[(int)rate];
        }

        public static Config.AesOutputSampleRates FromAesSampleRate(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(AesSampleRates, reply, cmd);
            return index < 0 ? Config.AesOutputSampleRates.AES48kHz : (Config.AesOutputSampleRates)index;
        }

        #endregion

        #region Formats

        /// <summary>
        /// The mic input, Analog4, is the only one whose string carries the phase.
        /// </summary>
        public static string ToMainAudioSource(this Format.Formats input, Format.MicPhases phase)
        {
            int index = (int)input - 1;
            if (input == Format.Formats.FormatAnalog4 && phase == Format.MicPhases.Surrounds)
                index++;
            return MainAudioSources[index];
        }

        /// <summary>
        /// The phase is only written for the mic input. An unknown reply gives Dig4, the input
        /// user formats start on, and leaves the phase as it was.
        /// </summary>
        public static Format.Formats FromMainAudioSource(this string reply, ref Format.MicPhases phase, JSDCommand cmd)
        {
            int index = FromDeviceString(MainAudioSources, reply, cmd);
            if (index < 0)
                return Format.Formats.FormatDig4;
            if (index >= (int)Format.Formats.FormatAnalog4 - 1)
            {
                phase = index == (int)Format.Formats.FormatAnalog4 - 1 ? Format.MicPhases.Center : Format.MicPhases.Surrounds;
                return Format.Formats.FormatAnalog4;
            }
            return (Format.Formats)(index + 1);
        }

        public static string ToFormatName(this Format.Formats format)
        {
            switch (format)
            {
                case Format.Formats.FormatDig1:
                    return Resources.DigFormat1;
                case Format.Formats.FormatDig2:
                    return Resources.DigFormat2;
                case Format.Formats.FormatDig3:
                    return Resources.DigFormat3;
                case Format.Formats.FormatDig4:
                    return Resources.DigFormat4;
                case Format.Formats.FormatUser1:
                    return Resources.UserFormat1;
                case Format.Formats.FormatUser2:
                    return Resources.UserFormat2;
                case Format.Formats.FormatAnalog1:
                    return Resources.AnalogFormat1;
                case Format.Formats.FormatAnalog2:
                    return Resources.AnalogFormat2;
                case Format.Formats.FormatAnalog3:
                    return Resources.AnalogFormat3;
                case Format.Formats.FormatAnalog4:
                    return Resources.AnalogFormat4;
                default:
                    return format.ToString();
            }
        }

        #endregion

        #region Sources

        public static string ToBypassSource(this Format.BypassSources source)
        {
            return BypassSources[(int)source];
        }

        public static Format.BypassSources FromBypassSource(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(BypassSources, reply, cmd);
            return index < 0 ? Format.BypassSources.AESEBU : (Format.BypassSources)index;
        }

        /// <summary>
        /// The bypass source that belongs to a real input; the non-sync input picks NS1 up to a
        /// trim of 5.0, NS2 up to 9.5 and NS3 above.
        /// </summary>
        public static Format.BypassSources ToBypassSource(this Format.Formats input, double inputTrim)
        {
            switch (input)
            {
                case Format.Formats.FormatDig1:
                    return Format.BypassSources.SPDIF1;
                case Format.Formats.FormatDig2:
                    return Format.BypassSources.SPDIF2;
                case Format.Formats.FormatDig3:
                    return Format.BypassSources.SPDIF3;
                case Format.Formats.FormatAnalog1:
                    return Format.BypassSources.Analog;
                case Format.Formats.FormatAnalog2:
                    if (inputTrim <= 5.0)
                        return Format.BypassSources.NS1;
                    else if (inputTrim <= 9.5)
                        return Format.BypassSources.NS2;
                    else
                        return Format.BypassSources.NS3;
                case Format.Formats.FormatAnalog3:
                case Format.Formats.FormatAnalog4:
                    return Format.BypassSources.Aux;
                default:
                    return Format.BypassSources.AESEBU;
            }
        }

        public static string ToBSSource(this Format.BSSources source)
        {
            return BSSources[(int)source];
        }

        public static Format.BSSources FromBSSource(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(BSSources, reply, cmd);
            return index < 0 ? Format.BSSources.EX : (Format.BSSources)index;
        }

        public static string ToLcRcSource(this Format.LcRcSources source)
        {
            return LcRcSources[(int)source];
        }

        public static Format.LcRcSources FromLcRcSources(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(LcRcSources, reply, cmd);
            return index < 0 ? Format.LcRcSources.L_R_C : (Format.LcRcSources)index;
        }

        #endregion

        #region Output Board

        /// <summary>
        /// An unknown reply counts as no output board.
        /// </summary>
        public static UnitControl.OutputBoards FromOutputBoard(this string reply, JSDCommand cmd)
        {
            int index = FromDeviceString(OutputBoards, reply, cmd);
            return index < 0 ? UnitControl.OutputBoards.Default : (UnitControl.OutputBoards)index;
        }

        #endregion
    }
}
