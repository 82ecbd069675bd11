/*
 * Drives Crossover.CrossoverMode on one channel's crossover and checks which of its four bands are
 * active and which filters and parametric EQs switch on. The first test reuses one object across
 * two modes, so it also checks that going from Biamp to Triamp turns off parametric sections that
 * Biamp had turned on.
 */
using System.Linq;
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class CrossoverTests
    {
        [Fact]
        public void BiampDropsTheMidBandAndTriampTakesItWithFewerEQs()
        {
            Crossover crossover = new Crossover(Channel.Channels.Left, true);

            crossover.CrossoverMode(CrossoverCollection.CrossoverModes.Biamp);
            // Band flags follow BandCol order: Biamp keeps the first and third bands active and
            // turns the second and fourth off.
            Assert.Equal(new[] { true, false, true, false }, crossover.BandCol.Select(b => b.BandActive).ToArray());
            Assert.True(crossover.LowBand.ParametricEnable_2);
            Assert.True(crossover.HighBand.ParametricEnable_3);
            Assert.True(crossover.HighPassFilter.HPFilterEnable);
            Assert.True(crossover.BandCol.All(b => b.CrossoverAvailable && b.CrossoverMode == CrossoverCollection.CrossoverModes.Biamp));

            crossover.CrossoverMode(CrossoverCollection.CrossoverModes.Triamp);
            Assert.Equal(new[] { true, true, true, false }, crossover.BandCol.Select(b => b.BandActive).ToArray());
            Assert.False(crossover.LowBand.ParametricEnable_2);
            Assert.False(crossover.HighBand.ParametricEnable_3);
            Assert.True(crossover.BandCol.All(b => b.CrossoverMode == CrossoverCollection.CrossoverModes.Triamp));
        }

        [Fact]
        public void ASurroundRunsFullRangeOnLowAndExWithEveryFilterOff()
        {
            Crossover crossover = new Crossover(Channel.Channels.LS, true);

            // For the LS surround, Triamp gives the pattern true, false, true, true checked below,
            // not the Left channel's true, true, true, false.
            crossover.CrossoverMode(CrossoverCollection.CrossoverModes.Triamp);

            Assert.Equal(new[] { true, false, true, true }, crossover.BandCol.Select(b => b.BandActive).ToArray());
            Assert.False(crossover.HighPassFilter.HPFilterEnable);
            Assert.DoesNotContain(crossover.BandCol, b => b.HPFreqEnable || b.LPFreqEnable || b.SEQFreqEnable || b.HEQFreqEnable
                || b.ParametricEnable_0 || b.ParametricEnable_1 || b.ParametricEnable_2 || b.ParametricEnable_3);
            // With no auditorium there is no board to force the surrounds off their crossover.
            Assert.True(crossover.CrossoverAvailable);
        }
    }
}
