/*
 * Sets band values on an EQSet2 for the Center channel and reads back their unit form. The bass
 * gain -3.24 rounds to -3.2 dB and scales by 100 to -320. The high band's 12345.6 rounds to 12346
 * Hz and scales to 1234600.
 */
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class EQTests
    {
        [Fact]
        public void BandGainsGoInTenthsOfADbAndTheHighBandInWholeHz()
        {
            EQ eq = new EQ(EQ.EQSetType.EQSet2, new Channel(Channel.Channels.Center));
            EQBand bass = eq.Bands[(int)EQBand.Bands._Bass];
            EQBand high = eq.Bands[(int)EQBand.Bands._HF];

            bass.Value = -3.24;
            high.Value = 12345.6;

            Assert.Equal(-320L, bass.UnitValue);
            Assert.Equal(1234600L, high.UnitValue);
        }
    }
}
