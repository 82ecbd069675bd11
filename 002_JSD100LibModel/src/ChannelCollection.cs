/*
 * Passes the auditorium assignment, the exchange of settings with the unit and the unit's change
 * mask on to each channel in turn, in collection order.
 */
using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The 14 output channels of a configuration; index is the channel id minus 1.
    /// </summary>
    [Serializable()]
    public class ChannelCollection : ObservableCollection<Channel>
    {
        internal void AssignAuditorium(Auditorium auditorium)
        {
            foreach (Channel channel in this)
                channel.AssignAuditorium(auditorium);
        }

        /// <summary>
        /// True sends each channel's settings to the unit and false reads them back.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            foreach (Channel channel in this)
                channel.ExchangeDeviceParams(send);
        }

        /// <summary>
        /// The mask is not filtered here; every channel gets the same value.
        /// </summary>
        internal void UpdateDelta(long delta)
        {
            foreach (Channel channel in this)
                channel.UpdateDelta(delta);
        }
    }
}
