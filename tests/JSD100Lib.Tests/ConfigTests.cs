/*
 * Checks the defaults of a newly constructed Config: the Ex channel configuration with its button
 * text, no crossover, fourteen channels of which eight are active, back-surround items available,
 * and ten formats ending with FormatAnalog4.
 */
using System.Linq;
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ANewConfigurationIs7_1DSWithoutCrossover()
        {
            Config config = new Config();

            Assert.Equal(Config.ChannelConfiguration.Ex, config.ChannelConfig);
            Assert.Equal("7.1DS Lrs/Rrs", config.ChnlConfigBtnText);
            Assert.Equal(CrossoverCollection.CrossoverModes.NoXover, config.CrossoverCol.CrossoverMode);
            Assert.Equal(14, config.ChannelsCol.Count);
            // Order matters: the active channel ids must come out of ChannelsCol in exactly the
            // sequence compared below.
            Channel.Channels[] active = config.ChannelsCol.Where(c => c.Active).Select(c => c.ChannelId).ToArray();
            Assert.Equal(new[] { Channel.Channels.Left, Channel.Channels.Center, Channel.Channels.Right,
                Channel.Channels.LFE, Channel.Channels.LS, Channel.Channels.RS,
                Channel.Channels.BSL, Channel.Channels.BSR }, active);
            Assert.True(config.BackSurroundsItemsAvail);
            Assert.Equal(10, config.FormatsCol.Count);
            Assert.Equal(Format.Formats.FormatAnalog4, config.FormatsCol[9].FormatType);
        }
    }
}
