/*
 * Models one output channel of the audio unit: its name, trim gain, mute, phase invert and UI
 * flags, which the UI watches through RaisePropertyChanged. AssignAuditorium must run before
 * almost any other member, because the setters, the Gain getter and ExchangeDeviceParams all read
 * the auditorium's config, connection and output board. ExchangeDeviceParams either pushes the
 * cached values to the unit or reads them back. It builds tab-separated commands keyed by
 * ChannelIdCode and passes the replies to the private Get...Resp parsers. The output board decides
 * whether trim is a single value per channel (Iosono) or one value per EQ set held in the
 * auditorium config.
 */
using System;
using System.Windows;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    [ Serializable ]
    public class Channel : BindableObject
    {
// --------------------------------------------------------------
// ------------ Cached parameters not saved to storage
        [NonSerialized()] private Auditorium _auditorium;
        /// <summary>
        /// Binary serialization does not restore fields marked NonSerialized, so after loading they
        /// hold their type defaults rather than these initializers, and the auditorium link stays
        /// null until AssignAuditorium is called again.
        /// </summary>
        [NonSerialized()] private bool _generatorActive = false;
        /// <summary>
        /// Entry n-1 is the default name for channel value n. For example, Center (2) takes
        /// "Center" and BSL (9) takes "Lrs".
        /// </summary>
        [NonSerialized()] private string[] DefaultName = new string[] { "Left", "Center", "Right", "LFE", "Lc", "Rc", "Ls", "Rs", "Lrs", "Rrs", "CH11", "CH12", "CH13", "CH14" };
        [NonSerialized()] private bool _NameReadOnly = true;
// ------------ Seqialized configurations
        private Channels _channel;
        private double _gain;
        /// <summary>
        /// Integer form of _gain as carried on trim commands. It is derived with ToUnitLong(1) and
        /// turned back into a gain with FromUnitLong.
        /// </summary>
        private long _unitValue;           // cached value
        private bool _mute;
        private bool _invert;
        private bool _active = false;
        private string _name;
        private bool _advanceEqSettingsAvail = false;
        private bool _channelXoverAvail = false;

        /// <summary>
        /// Crossover is available for Left through RS (values 1 to 8) and unavailable for BSL, BSR
        /// and CH11 to CH14.
        /// </summary>
        public Channel( Channels channel )
        {
            this._channel = channel;
            this._active = true;
            this._name = this.DefaultName[ (int)channel - 1 ];
            this._advanceEqSettingsAvail = false;
            switch( channel )
            {
                case Channels.Left:
                case Channels.Center:
                case Channels.Right:
                case Channels.LFE:
                case Channels.LC:
                case Channels.RC:
                case Channels.LS:
                case Channels.RS:
                    this._channelXoverAvail = true;
                    break;
                default:
                    this._channelXoverAvail = false;
                    break;
            }
        }

        /// <summary>
        /// Stores the owning auditorium, which supplies the connection, config and output board
        /// used by nearly every other member.
        /// </summary>
        internal void AssignAuditorium( Auditorium auditorium )
        {
            this._auditorium = auditorium;
        }


        /// <summary>
        /// With send true the cached values are written to the unit, and with send false they are
        /// read back. Each command is dispatched and then blocks in WaitForResponse, and a reply is
        /// parsed only when reading and a response arrived. The steps run in a fixed order: name,
        /// trim, mute, phase.
        /// </summary>
        public void ExchangeDeviceParams( bool send )
        {
            JSDCommand cmd;
            string cmdString;

            if( this._auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono )
            {
                // For Center a read sends "jsd100.sys.channel_name\tc", and a write appends a tab
                // and the cached name. On Iosono boards the name is skipped and marked read-only.
                cmdString = "jsd100.sys.channel_name\t" + this.ChannelIdCode;
                if( send )
                    cmdString += "\t" + this._name;
                cmd = new JSDCommand( this._auditorium.Connection, cmdString );
                JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
                if( cmd.WaitForResponse() && !send )
                    this.GetChannelNameResp( cmd );
                this.NameReadOnly = false;
            }
            else
            {
                this.NameReadOnly = true;
            }
            if( this._auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono )
            {
                // One channel_output_trim command goes out per EQSetType value, with the set
                // number as the first argument. When sending, each set's own gain comes from
                // config, so every set is written, not only the selected one.
                foreach( EQ.EQSetType enumSetNum in( EQ.EQSetType[] )Enum.GetValues( typeof( EQ.EQSetType ) ) )
                {
                    cmdString = "jsd100.sys.channel_output_trim\t" + (
                            ( int )enumSetNum ).ToString() + "\t" + this.ChannelIdCode;
                    if( send )
                    {
                        double gain = this._auditorium.Config.GetEqSetGain( ( int )this._channel,
                            ( int )enumSetNum );
                        // ToUnitLong(1) converts the set's gain into the integer form the unit
                        // expects.
                        cmdString += "\t" + gain.ToUnitLong( 1 ).ToString();
                    }
                    cmd = new JSDCommand( this._auditorium.Connection, cmdString );
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
                    if( cmd.WaitForResponse() && !send )
                        this.GetChannelOutputTrimResp( cmd, enumSetNum );
                }
                // After all sets are read, the cached gain and unit value are refreshed from the
                // currently selected set, so the UI shows the trim for the active EQ set.
                if( !send )
                {
                    this._gain = this._auditorium.Config.getSelectedEqSetGain( ( int )this._channel );
                    this._unitValue = this._gain.ToUnitLong( 1 );
                    this.RaisePropertyChanged( "Gain" );
                }
            }
            else
            {
                // Iosono boards take a single output_trim command carrying the cached _unitValue,
                // not a per-set value from config.
                cmdString = "jsd100.sys.output_trim\t" + this.ChannelIdCode;
                if( send )
                    cmdString += "\t" + this._unitValue.ToString();
                cmd = new JSDCommand( this._auditorium.Connection, cmdString );
                JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
                if( cmd.WaitForResponse() && !send )
                    this.GetOutputTrimResp( cmd );
            }

            // Mute travels as "1" for muted and "0" for unmuted.
            cmdString = "jsd100.sys.channel_mute\t" + this.ChannelIdCode;
            if( send )
                cmdString += "\t" + ( this._mute
                    ? "1"
                    : "0" );
            cmd = new JSDCommand( this._auditorium.Connection, cmdString );
            JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
            if( cmd.WaitForResponse() && !send )
                this.GetMuteResp( cmd );

            // Phase travels as "-1" for inverted and "1" for normal.
            cmdString = "jsd100.sys.channel_phase\t" + this.ChannelIdCode;
            if( send )
                cmdString += "\t" + ( this._invert
                    ? "-1"
                    : "1" );
            cmd = new JSDCommand( this._auditorium.Connection, cmdString );
            JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
            if( cmd.WaitForResponse() && !send )
                this.GetInvertResp( cmd );
        }

        // Check and refresh unit if we are driven to
        internal void UpdateDelta( long delta )
        {
            // Only bit 13 (0x2000) of delta triggers a re-read of output_trim, and all other bits
            // are ignored. If no response arrives, the cached gain and unit value stay as they
            // were.
            long NEWOUTCHAN = 1L << 13; // 0x2000
            if( ( delta & NEWOUTCHAN ) != 0 )
            {
                JSDCommand cmd = new JSDCommand( this._auditorium.Connection,
                    "jsd100.sys.output_trim\t" + this.ChannelIdCode );
                JSDDataSource.Instance.IOCP.DispatchJSDCommand( cmd );
                if( !cmd.WaitForResponse() )
                    return;
                GetOutputTrimResp( cmd );
            }
        }

        /// <summary>
        /// Takes the first result field, trimmed, and writes the field directly, so no channel_name
        /// command is echoed back to the unit.
        /// </summary>
        private void GetChannelNameResp( JSDCommand cmd )
        {
            this._name = cmd.Result[ 0 ].Trim();
            this.RaisePropertyChanged( "Name" );
        }

        private void GetOutputTrimResp( JSDCommand cmd )
        {
            // Accepted replies lie between -2200 and 800 in unit form. A reply outside that range,
            // or one that cannot be parsed, is logged with the command text, with its trailing
            // carriage return removed, and the gain is kept.
            if( !long.TryParse( cmd.Result[ 0 ].Trim(), out this._unitValue )
                || this._unitValue < -2200L
                || this._unitValue > 800L )
            {
                JSDDataSource.Instance.LogSystemMessage( string.Format(
                    Resources.ParseResultFailed, cmd.Result[ 0 ],
                    cmd.ToCommandString().TrimEnd( '\r' ) ) );
                // TryParse has already overwritten _unitValue, with 0 on a parse failure or with
                // the out-of-range number, so it is rebuilt here from the unchanged gain.
                this._unitValue = this._gain.ToUnitLong( 1 );
                return;
            }
            // Example: a reply of "-100" that is in range becomes _unitValue -100, and _gain is
            // set to FromUnitLong of that value.
            this._gain = this._unitValue.FromUnitLong();
            this.RaisePropertyChanged( "Gain" );
        }

        /// <summary>
        /// Uses the same -2200 to 800 check as GetOutputTrimResp but stores the gain in the config
        /// slot for the given EQ set instead of in _gain. On failure that slot keeps its old value.
        /// _unitValue is left holding the last parsed number, which ExchangeDeviceParams replaces
        /// after the loop.
        /// </summary>
        private void GetChannelOutputTrimResp( JSDCommand cmd, EQ.EQSetType set )
        {
            if( !long.TryParse( cmd.Result[ 0 ].Trim(), out this._unitValue )
                || this._unitValue < -2200L
                || this._unitValue > 800L )
            {
                JSDDataSource.Instance.LogSystemMessage( string.Format(
                    Resources.ParseResultFailed, cmd.Result[ 0 ],
                    cmd.ToCommandString().TrimEnd( '\r' ) ) );
                return;
            }
            double gain = this._unitValue.FromUnitLong();
            this._auditorium.Config.SetEqSetGain( ( int )this.ChannelId, ( int )set, gain );
        }

        private void GetMuteResp( JSDCommand cmd )
        {
            long mute;
            // The expected replies are "0" and "1", and anything else is logged.
            if( !long.TryParse( cmd.Result[ 0 ].Trim(), out mute ) || mute != 1 && mute != 0 )
            {
                JSDDataSource.Instance.LogSystemMessage( string.Format(
                    Resources.ParseResultFailed, cmd.Result[ 0 ],
                    cmd.ToCommandString().TrimEnd( '\r' ) ) );
            }
            // A value of 0 clears mute and any other value sets it.
            this._mute = mute == 0
                ? false
                : true;
            this.RaisePropertyChanged( "Mute" );
        }

        private void GetInvertResp( JSDCommand cmd )
        {
            long invert;
            // The expected replies are "1" and "-1", and anything else is logged.
            if( !long.TryParse( cmd.Result[ 0 ].Trim(), out invert ) || invert != 1
                && invert != -1 )
            {
                JSDDataSource.Instance.LogSystemMessage( string.Format(
                    Resources.ParseResultFailed, cmd.Result[ 0 ],
                    cmd.ToCommandString().TrimEnd( '\r' ) ) );
            }
            // Only -1 marks the channel as inverted.
            this._invert = invert == -1;
            this.RaisePropertyChanged( "Invert" );
        }

        public Auditorium Auditorium
        {
            get { return this._auditorium; }
        }

        public Channels ChannelId
        {
            get { return this._channel; }
        }

        /// <summary>
        /// Short code used as the channel argument in every command. For example, LFE gives "sw"
        /// and CH11 gives "c11". Values with no case, such as Invalid and CNT, keep the "l"
        /// default.
        /// </summary>
        public string ChannelIdCode
        {
            get
            {
                string channel = "l";
                switch( this._channel )
                {
                    case Channels.Left:
                        channel = "l";
                        break;
                    case Channels.Center:
                        channel = "c";
                        break;
                    case Channels.Right:
                        channel = "r";
                        break;
                    case Channels.LFE:
                        channel = "sw";
                        break;
                    case Channels.LS:
                        channel = "ls";
                        break;
                    case Channels.RS:
                        channel = "rs";
                        break;
                    case Channels.LC:
                        channel = "lc";
                        break;
                    case Channels.RC:
                        channel = "rc";
                        break;
                    case Channels.BSL:
                        channel = "bsl";
                        break;
                    case Channels.BSR:
                        channel = "bsr";
                        break;
                    case Channels.CH11:
                        channel = "c11";
                        break;
                    case Channels.CH12:
                        channel = "c12";
                        break;
                    case Channels.CH13:
                        channel = "c13";
                        break;
                    case Channels.CH14:
                        channel = "c14";
                        break;
                }
                return channel;
            }
        }

        public string Name
        {
            get { return this._name; }
            set
            {
                // A name longer than MaxChannelName (19) is cut to its first 19 characters. It is
                // sent only when updates are not deferred, the connection is up and the board is
                // not Iosono, matching the read-only state that ExchangeDeviceParams sets.
                if( value != this._name )
                {
                    this._name = value.Length > Channel.Const.MaxChannelName
                        ? value.Remove( Channel.Const.MaxChannelName )
                        : value;
                    this.RaisePropertyChanged( "Name" );
                    if( !this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected && this._auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono )
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand( this._auditorium.Connection, String.Format( "jsd100.sys.channel_name\t{0}\t{1}", this.ChannelIdCode, this._name ) ) );
                    }
                }
            }
        }

        /// <summary>
        /// On non-Iosono boards, reading Gain here loads the newly selected set's gain from config
        /// before the unit value is recomputed.
        /// </summary>
        internal void NotifyEQSetChanged()
        {
            // Boards other than Iosono keep one trim per EQ set, so the cached unit value follows
            // the selected set.
            if( this._auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono )
                this._unitValue = this.Gain.ToUnitLong( 1 );
            this.RaisePropertyChanged( "Gain" );
        }

        public double Gain
        {
            get
            {
                // Iosono boards return the cached value.
                if( this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono )
                {
                    return this._gain;
                }
                else
                {
                    // Other boards reload _gain from the selected EQ set on every read, so this
                    // getter also refreshes the cached field.
                    this._gain = this._auditorium.Config.getSelectedEqSetGain( ( int )this._channel );
                    return this._gain;
                }
            }
            set
            {
                // The new gain is stored in config for the selected set, announced, and mirrored
                // into CrossoverCol at index channel-1 before anything is sent.
                if( value != this._gain )
                {
                    this._gain = value;
                    this._auditorium.Config.setSelectedEqSetGain( ( int )this._channel,
                        this._gain );
                    this.RaisePropertyChanged( "Gain" );
                    this._auditorium.Config.CrossoverCol[ ( int )this._channel - 1 ].ChannelGain
                        = this._gain;
                    // A command is sent only when the integer unit value changes, so gain changes
                    // that round to the same unit value update config but send nothing to the
                    // unit.
                    if( this._unitValue != value.ToUnitLong( 1 ) )
                    {
                        this._unitValue = value.ToUnitLong( 1 );
                        if( !this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected )
                        {
                            if( this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono )
                            {
                                JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand( this._auditorium.Connection, String.Format( "jsd100.sys.output_trim\t{0}\t{1}", this.ChannelIdCode, this._unitValue.ToString() ) ) );
                            }
                            else
                            {
                                // Example: with set 2 selected on Left and a unit value of -100,
                                // this sends "jsd100.sys.channel_output_trim\t2\tl\t-100".
                                string cmd = string.Format(
                                    "jsd100.sys.channel_output_trim\t{0}\t{1}\t{2}",
                                    this._auditorium.Config.CurrentEqSetNumber,
                                    this.ChannelIdCode, this._unitValue.ToString() );
                                JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand(
                                    this._auditorium.Connection, cmd ) );
                            }
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached _gain without the config reload that the Gain getter performs.
        /// </summary>
        public double OldGain
        {
            get { return this._gain; }
        }

        /// <summary>
        /// Not serialized. Each actual change is reported to the config through
        /// NotifyGeneratorChanged.
        /// </summary>
        public bool GeneratorActive
        {
            get { return this._generatorActive; }
            set
            {
                if( value != this._generatorActive )
                {
                    this._generatorActive = value;
                    this.RaisePropertyChanged( "GeneratorActive" );
                    this._auditorium.Config.NotifyGeneratorChanged();
                }
            }
        }

        /// <summary>
        /// Unlike Name, mute is sent for every board type. It is still sent only when updates are
        /// not deferred and the connection is up.
        /// </summary>
        public bool Mute
        {
            get { return this._mute; }
            set
            {
                if( value != this._mute )
                {
                    this._mute = value;
                    this.RaisePropertyChanged( "Mute" );
                    if( !this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected )
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand( this._auditorium.Connection, String.Format( "jsd100.sys.channel_mute\t{0}\t{1}", this.ChannelIdCode, ( value
                            ? "1"
                            : "0" ) ) ) );
                    } 
                }
            }
        }

        /// <summary>
        /// Sent under the same deferral and connection conditions as Mute.
        /// </summary>
        public bool Invert
        {
            get { return this._invert; }
            set
            {
                if( value != this._invert )
                {
                    this._invert = value;
                    this.RaisePropertyChanged( "Invert" );
                    if( !this._auditorium.Config.DeferUnitUpdate && this._auditorium.Connection.Connected )
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand( this._auditorium.Connection, String.Format( "jsd100.sys.channel_phase\t{0}\t{1}", this.ChannelIdCode, ( value
                            ? "-1"
                            : "1" ) ) ) );
                    } 
                }
            }
        }


        /// <summary>
        /// VisibleState is derived from this flag, so both notifications are raised.
        /// </summary>
        public bool Active
        {
            get { return this._active; }
            set
            {
                if( value != this._active )
                {
                    this._active = value;
                    this.RaisePropertyChanged( "Active" );
                    this.RaisePropertyChanged( "VisibleState" );
                }
            }
        }


        /// <summary>
        /// Inactive channels are Collapsed, so they take up no layout space.
        /// </summary>
        public Visibility VisibleState
        {
            get
            {
                if( !this._active )
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// ExchangeDeviceParams sets this flag according to the output board.
        /// </summary>
        public bool NameReadOnly
        {
            get { return this._NameReadOnly; }
            set
            {
                if( value != this._NameReadOnly )
                {
                this._NameReadOnly = value;
                this.RaisePropertyChanged( "NameReadOnly" );
            } 
            }
        }

        /// <summary>
        /// Changes to this flag raise no PropertyChanged event.
        /// </summary>
        public bool AdvanceEqSettingsAvail
        {
            get { return this._advanceEqSettingsAvail; }
            set
            {
                if( value != this._advanceEqSettingsAvail )
                {
                    this._advanceEqSettingsAvail = value;
                }
            }
        }

        /// <summary>
        /// Starts out from the channel range test in the constructor or in SetDefault.
        /// </summary>
        public bool ChannelXoverAvail
        {
            get { return this._channelXoverAvail; }
            set
            {
                if( value != this._channelXoverAvail )
                {
                    this._channelXoverAvail = value;
                    this.RaisePropertyChanged( "ChannelXoverAvail" );
                } 
            }
        }

        /// <summary>
        /// Resets the channel identity, name and flags the way the constructor does, but leaves
        /// gain, mute and invert untouched. The crossover test relies on enum order: values up to
        /// RS (8) are true.
        /// </summary>
        public void SetDefault( Channels channel )
        {
            string[] defaultNames = new string[] { "Left", "Center", "Right", "LFE", "Lc", "Rc", "Ls", "Rs", "Lrs", "Rrs", "CH11", "CH12", "CH13", "CH14" };
            this._channel = channel;
            this._active = true;
            this._name = defaultNames[ (int)channel - 1 ];
            this._advanceEqSettingsAvail = false;
            if( channel <= Channels.RS )
            {
                this._channelXoverAvail = true;
            }
            else
            {
                this._channelXoverAvail = false;
            }
        }

        /// <summary>
        /// Copies only the cached gain, mute and invert fields. It raises no notifications and
        /// sends no commands. Using OldGain avoids the source reloading its gain from config.
        /// </summary>
        public void CopySettings( Channel sourceChnl )
        {
            this._gain   = sourceChnl.OldGain;
            this._mute   = sourceChnl.Mute;
            this._invert = sourceChnl.Invert;
        }

        // Each channel corresponds to a JSDCommand
        public enum Channels
        {
            /// <summary>
            /// Values 1 to 14 index DefaultName and CrossoverCol at value minus 1. Invalid and CNT
            /// lie outside that range.
            /// </summary>
            Invalid = 0,
            Left = 1,
            Center = 2,
            Right = 3,
            LFE = 4,
            LC = 5,
            RC = 6,
            LS = 7,
            RS = 8,
            BSL = 9,
            BSR = 10,
            CH11 = 11,
            CH12 = 12,
            CH13 = 13,
            CH14 = 14,
            CNT = 15
        }

        private static class Const
        {
            /// <summary>
            /// Upper limit on name length, applied in the Name setter.
            /// </summary>
            public static int MaxChannelName = 19;
        }
    } // class Channel
}
