/*
 * Checks the extension conversions between model values and the unit's strings and scaled
 * integers. Numbers are rounded to a given count of decimals and kept as hundredths. Each enum
 * value round-trips through its device string. Replies outside a table fall back to a default.
 */
using System;
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class MyExtensionsTests
    {
        [Fact]
        public void UnitFormRoundsToTheGivenDecimalsThenScalesBy100()
        {
            // 0.707 to two decimals is 0.71, so 71. -6.25 to one decimal is -6.2, so -620. 25.4 to
            // none is 25, so 2500. With no count, -6.0 gives -600. FromUnitLong divides by 100 to
            // get back.
            Assert.Equal(71L, 0.707.ToUnitLong(2));
            Assert.Equal(-620L, (-6.25).ToUnitLong(1));
            Assert.Equal(2500L, 25.4.ToUnitLong(0));
            Assert.Equal(-600L, (-6.0).ToUnitLong());
            Assert.Equal(-6.0, (-600L).FromUnitLong());
            Assert.Equal(0.71, 71L.FromUnitLong());
        }

        [Fact]
        public void EveryDeviceStringReadsBackAsTheValueItWasWrittenFrom()
        {
            // Every value of each enum must come back unchanged from its To… string through the
            // matching From… parser.
            foreach (Config.ChannelConfiguration config in Enum.GetValues(typeof(Config.ChannelConfiguration)))
                Assert.Equal(config, config.ToChannelConfig().FromChannelConfig(null));
            foreach (Config.AesOutputSampleRates rate in Enum.GetValues(typeof(Config.AesOutputSampleRates)))
                Assert.Equal(rate, rate.ToAesSampleRate().FromAesSampleRate(null));
            foreach (Format.BypassSources source in Enum.GetValues(typeof(Format.BypassSources)))
                Assert.Equal(source, source.ToBypassSource().FromBypassSource(null));
            foreach (Format.BSSources source in Enum.GetValues(typeof(Format.BSSources)))
                Assert.Equal(source, source.ToBSSource().FromBSSource(null));
            foreach (Format.LcRcSources source in Enum.GetValues(typeof(Format.LcRcSources)))
                Assert.Equal(source, source.ToLcRcSource().FromLcRcSources(null));
        }

        [Fact]
        public void MainAudioSourceCarriesTheMicPhaseOnlyForTheMicInput()
        {
            // Covers every input from FormatDig1 to FormatAnalog4 with every mic phase; only
            // FormatAnalog4 must carry the phase through its string. Because readPhase starts at
            // Center, the check for other inputs passes whether the parser leaves it alone or sets
            // it to Center.
            for (Format.Formats input = Format.Formats.FormatDig1; input <= Format.Formats.FormatAnalog4; input++)
            {
                foreach (Format.MicPhases phase in Enum.GetValues(typeof(Format.MicPhases)))
                {
                    Format.MicPhases readPhase = Format.MicPhases.Center;
                    string source = input.ToMainAudioSource(phase);
                    Assert.Equal(input, source.FromMainAudioSource(ref readPhase, null));
                    Assert.Equal(input == Format.Formats.FormatAnalog4 ? phase : Format.MicPhases.Center, readPhase);
                }
            }
            // For a non-mic input, the phase argument does not change the string.
            Assert.Equal(Format.Formats.FormatDig1.ToMainAudioSource(Format.MicPhases.Center),
                Format.Formats.FormatDig1.ToMainAudioSource(Format.MicPhases.Surrounds));
        }

        [Fact]
        public void AReplyOutsideTheTableGivesTheDefaultValue()
        {
            // Phase starts at Surrounds so that the check further down shows an unmatched reply
            // leaves it untouched.
            Format.MicPhases phase = Format.MicPhases.Surrounds;
            // Each reply here is outside its table: "7.1" gives Ex, "44" gives 48 kHz and "LS_RS"
            // gives EX.
            Assert.Equal(Config.ChannelConfiguration.Ex, "7.1".FromChannelConfig(null));
            Assert.Equal(Config.AesOutputSampleRates.AES48kHz, "44".FromAesSampleRate(null));
            Assert.Equal(Format.Formats.FormatDig4, "".FromMainAudioSource(ref phase, null));
            Assert.Equal(Format.MicPhases.Surrounds, phase);
            Assert.Equal(Format.BSSources.EX, "LS_RS".FromBSSource(null));
        }

        [Fact]
        public void BypassSourceOfTheNonSyncInputFollowsItsTrim()
        {
            // For FormatAnalog2 the trim picks the bypass source: 5.0 gives NS1, 9.5 still gives
            // NS2 and 9.6 gives NS3, so the NS2/NS3 boundary lies above 9.5 and no higher than
            // 9.6. FormatDig4 and FormatAnalog4 map to AESEBU and Aux with the trims given.
            Assert.Equal(Format.BypassSources.NS1, Format.Formats.FormatAnalog2.ToBypassSource(5.0));
            Assert.Equal(Format.BypassSources.NS2, Format.Formats.FormatAnalog2.ToBypassSource(9.5));
            Assert.Equal(Format.BypassSources.NS3, Format.Formats.FormatAnalog2.ToBypassSource(9.6));
            Assert.Equal(Format.BypassSources.AESEBU, Format.Formats.FormatDig4.ToBypassSource(0));
            Assert.Equal(Format.BypassSources.Aux, Format.Formats.FormatAnalog4.ToBypassSource(12));
        }
    }
}
