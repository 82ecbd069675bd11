using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One EQ set of one channel: its bands, the channel's output trim for the set and, used on
    /// the LFE channel only, a parametric EQ.
    /// </summary>
    [Serializable()]
    public class EQ : BindableObject
    {
        public enum EQSetType
        {
            EQSet1 = 0,
            EQSet2,
            EQSet3,
            EQSet4
        }

        [NonSerialized()]
        private Auditorium _auditorium;
        private EQSetType _set;
        private Channel _channel;
        private ObservableCollection<EQBand> _bands;
        private double _gain;
        private ParametricEQ _lfeParametric;

        /// <summary>
        /// Bands are added in Bands order, so a band's value is its index.
        /// </summary>
        public EQ(EQSetType set, Channel channel)
        {
            _set = set;
            _channel = channel;
            _bands = new ObservableCollection<EQBand>();
            for (EQBand.Bands band = EQBand.Bands._Bass; band <= EQBand.Bands._HF; band++)
            {
                _bands.Add(new EQBand(this, band));
            }
            _lfeParametric = new ParametricEQ(set, channel);
        }

        /// <summary>
        /// The LFE parametric EQ gets the auditorium too, since its setters read it.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            _lfeParametric.AssignAuditorium(auditorium);
        }

        /// <summary>
        /// Sends or reads back every band of this set and channel; the LFE channel also exchanges
        /// its parametric EQ, which the unit takes only when it has no output board.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            foreach (EQBand band in _bands)
            {
                ExchangeBand(band, send);
            }
            if (_channel.ChannelId == Channel.Channels.LFE &&
                _auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default)
                _lfeParametric.ExchangeDeviceParams(send);
        }

        /// <summary>
        /// Iosono boards take no EQ, so their bands are disabled.
        /// </summary>
        public void BandsEnable()
        {
            foreach (EQBand band in _bands)
            {
                band.BandEnable = _auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono;
            }
        }

        /// <summary>
        /// Bit 0 marks the channel EQs as changed (the unit sets it, with bits 2 and 17, after a
        /// layout change). Only the EQs that Config.ExchangeDeviceParams exchanges are read: none
        /// on an Iosono board, and only the unit's channels. The first band with no reply ends
        /// the update.
        /// </summary>
        internal void UpdateDelta(long delta)
        {
            long NEWEQ = 1L << 0;
            if ((delta & NEWEQ) == 0 ||
                _auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono ||
                (int)_channel.ChannelId > _auditorium.UnitControl.UnitChannels)
                return;

            foreach (EQBand band in _bands)
            {
                if (!ExchangeBand(band, false))
                    return;
            }
        }

        /// <summary>
        /// Sends a changed band value; nothing goes out before AssignAuditorium, while updates are
        /// deferred or while disconnected. No response is awaited.
        /// </summary>
        internal void SendBand(EQBand band)
        {
            if (_auditorium == null)
                return;

            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                    BandCommand(band) + "\t" + band.UnitValue.ToString()));
        }

        /// <summary>
        /// Returns false when the unit did not answer.
        /// </summary>
        private bool ExchangeBand(EQBand band, bool send)
        {
            string cmdString = BandCommand(band);
            if (send)
                cmdString += "\t" + band.UnitValue.ToString();
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (!cmd.WaitForResponse())
                return false;
            if (!send)
                band.GetValueResp(cmd);
            return true;
        }

        private string BandCommand(EQBand band)
        {
            return String.Format("jsd100.sys.eq_band\t{0}\t{1}\t{2}", ((int)_set).ToString(),
                _channel.ChannelIdCode, ((int)band.Band).ToString());
        }

        public ObservableCollection<EQBand> Bands
        {
            get { return _bands; }
        }

        /// <summary>
        /// The channel's output trim for this set in dB; Channel sends it.
        /// </summary>
        public double Gain
        {
            get { return _gain; }
            set
            {
                if (value != _gain)
                {
                    _gain = value;
                    RaisePropertyChanged("Gain");
                }
            }
        }

        public ParametricEQ LFEParametric
        {
            get { return _lfeParametric; }
        }

        public EQSetType Set
        {
            get { return _set; }
        }
    }
}
