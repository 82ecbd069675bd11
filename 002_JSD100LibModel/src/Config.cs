/*
 * Holds one unit's configuration model and keeps it in step with the unit and with saved files:
 * formats, channels, crossovers, a 14-by-4 grid of EQs, headroom, channel layout, AES rate, NTP
 * and SNMP settings. A Config comes from the constructor, from binary deserialization in Load, or
 * from ImportFromJSD80 reading a fixed binary layout. Its views, network info and auditorium link
 * exist only after AssignAuditorium has run; deserialization and the import call it themselves.
 * Property setters send single commands only when connected and not deferred, ExchangeDeviceParams
 * sends or reads everything in a fixed order, and UpdateDelta re-reads only what a change bitmask
 * flags. Saving to flash finishes in a response handler, and SD backup runs on a worker thread
 * coordinated by a mutex and two events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading;
using System.Windows;
using JSD100Lib.Properties;


namespace JSD100Lib.Model
{
    /// <summary>
    /// Holds the configuration info for the selected unit.
    /// </summary>
    [Serializable()]
    public class Config : BindableObject, IDeserializationCallback
    {
        /// <summary>
        /// The two output rates offered in AesOutputSampleRatesCol; ToAesSampleRate turns a value
        /// into command text and FromAesSampleRate parses a reply back.
        /// </summary>
        public enum AesOutputSampleRates
        {
            AES48kHz = 0,
            AES96kHz = 1
        }

        /// <summary>
        /// Each member's integer value indexes chnlConfigBtnText, so the enum and that table must
        /// stay in the same order; SetActiveChannels groups the members into four families of
        /// three, each with a plain, a Biamp and a Triamp variant.
        /// </summary>
        public  enum  ChannelConfiguration
        {
            Chnls5_1 = 0,
            Chnls5_1Biamp,
            Chnls5_1Triamp,
            Stage,
            Chnls7_1BiampStage,
            Chnls7_1TriampStage,
            Ex,
            Chnls7_1BiampEx,
            Chnls7_1TriampEx,
            Chnls13_1,
            Chnls13_1Biamp,
            Chnls13_1Triamp
        }

        /// <summary>
        /// Milliseconds: used as the raised read timeout while the unit saves to flash, and as the
        /// wait slice in BackupWaitToComplete.
        /// </summary>
        private const int _saveSettingsTimeout = 3000;
        private const ChannelConfiguration DefaultChannelConfig = ChannelConfiguration.Ex;

        /// <summary>
        /// Full path of the speaker library file; it is not saved with the configuration, so it is
        /// null after loading until SpkrLibFilePathName is set.
        /// </summary>
        [NonSerialized]
        private string _spkrLibFileName;
        /// <summary>
        /// Captions indexed by ChannelConfiguration's integer value, e.g. Ex (6) gives "7.1DS
        /// Lrs/Rrs"; AssignAuditorium also matches these same strings to rebuild the channel
        /// configuration of a loaded file.
        /// </summary>
        [NonSerialized]
        private static string[] chnlConfigBtnText = { "5.1", "5.1 Biamp", "5.1 Triamp",
                                                       "7.1SDDS Lc/Rc", "7.1SDDS Biamp", "7.1SDDS Triamp", 
                                                       "7.1DS Lrs/Rrs", "7.1DS Biamp", "7.1DS Triamp", 
                                                       "13.1", "13.1 Biamp", "13.1 Triamp"};
        /// <summary>
        /// Saved with the configuration; on load AssignAuditorium derives _channelConfig from this
        /// caption rather than from the saved enum value.
        /// </summary>
        private string _chnlConfigBtnText;

        /// <summary>
        /// Not saved, so a deserialized object arrives with it null and AssignAuditorium rebuilds
        /// it.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<AesOutputSampleRates> _aesOutputSampleRatesCol;
        private AesOutputSampleRates _aesOutputSampleRate;

        string _ntpIpAddress;
        bool _ntpEnable;

        /// <summary>
        /// Each of these strings is sent as the argument of its own jsd100.sys.snmp.* command and
        /// replaced by the unit's reply on receive.
        /// </summary>
        string _snmpCommunityWrite;
        string _snmpCommunityRead;
        string _snmpContact;
        string _snmpDescription;
        string _snmpLocation;

        /// <summary>
        /// Gives access to the connection, unit control and status display; not saved, so it is
        /// null until AssignAuditorium, and every method that talks to the unit needs it set.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;

        private TheaterInfo _theaterInfo;
        /// <summary>
        /// Not saved: AssignAuditorium creates a new instance on every call, so network settings
        /// come from the unit rather than from the file.
        /// </summary>
        [NonSerialized]
        private NetworkInfo _networkInfo;

        /// <summary>
        /// Format the unit selects at power-up; sent as its integer value with
        /// jsd100.sys.power_up_input_mode.
        /// </summary>
        private Format.Formats _powerOnFormat;
        /// <summary>
        /// One list shared by every instance, filled once by the static constructor with
        /// LastSelected followed by each format from FormatDig1 to FormatAnalog4.
        /// </summary>
        [NonSerialized]
        private static ObservableCollection<Format.Formats> _powerOnFormats = new ObservableCollection<Format.Formats>();

        /// <summary>
        /// Default WPF view of _formats; its current item is the selected format, whose EQSet
        /// chooses the EQ column for SelectedEQ and the gain helpers.
        /// </summary>
        [NonSerialized]
        private ListCollectionView _formatsView;
        /// <summary>
        /// Saved; holds one Format per type from FormatDig1 to FormatAnalog4 in enum order, which
        /// SetCurrentEqSet and the import rely on when indexing by position.
        /// </summary>
        private FormatCollection _formats;

        /// <summary>
        /// Default view of _channels; its current item chooses SelectedChannel, SelectedCrossover
        /// and the EQ row.
        /// </summary>
        [NonSerialized]
        private ListCollectionView _channelView;
        /// <summary>
        /// Saved; position channel value minus one holds that channel, which SelectedChannel and
        /// SetActiveChannels depend on.
        /// </summary>
        private ChannelCollection _channels;

        /// <summary>
        /// One crossover per channel in channel order; position 3 is treated as the LFE crossover
        /// by the band accessors and ExchangeDeviceParams.
        /// </summary>
        private CrossoverCollection _crossovers;

        /// <summary>
        /// Both are [channel row, EQ set] grids of EQ objects; _newEQs is the one every accessor,
        /// exchange and import uses, while _eqs is read only when AssignAuditorium fills _newEQs
        /// for a loaded file.
        /// </summary>
        private Array _eqs;
        private Array _newEQs;

        /// <summary>
        /// _headroom is the user value and _unitHeadroom its unit form from ToUnitLong; the
        /// Headroom setter and GetHeadroomResp keep them in step, and only _unitHeadroom is sent.
        /// </summary>
        double _headroom;
        long _unitHeadroom;

        private ChannelConfiguration _channelConfig;

        /// <summary>
        /// While true, property setters change local state only and send nothing; ImportFromJSD80
        /// holds it true while filling the new configuration.
        /// </summary>
        [NonSerialized]
        private bool _deferUnitUpdate;

        /// <summary>
        /// One formatter shared by Load and Save, limited by ConfigFileBinder in the static
        /// constructor.
        /// </summary>
        [NonSerialized]
        static private readonly BinaryFormatter _serializer;
        /// <summary>
        /// Hand-off from Load to OnDeserialization and ImportFromJSD80, neither of which has an
        /// auditorium parameter; set just before a file is read and cleared after a normal read.
        /// </summary>
        [NonSerialized]
        static private Auditorium _serializingAuditorium;


        /// <summary>
        /// Created on first use by BackupToSDCard because they are not saved; the mutex marks a
        /// backup in progress, _backupStart tells the caller the worker has started, and
        /// _backupComplete releases BackupWaitToComplete.
        /// </summary>
        [NonSerialized]
        private Mutex _backupMutex;
        [NonSerialized]
        private AutoResetEvent _backupStart;
        [NonSerialized]
        private AutoResetEvent _backupComplete;

        /// <summary>
        /// Set by SaveUnitSettings and read later by saveSettings_ResponseReceived when the unit
        /// answers.
        /// </summary>
        [NonSerialized]
        private bool _disconnectAfterSaving;
        [NonSerialized]
        private bool _savingSDandFlashMsg;

        /// <summary>
        /// Cleared by a successful Save; not saved itself, so a loaded configuration starts with it
        /// false.
        /// </summary>
        [NonSerialized]
        private bool _isDirty;



        /// <summary>
        /// Runs once before first use: fills the shared power-on list and builds the formatter
        /// whose binder limits which types a configuration file may name.
        /// </summary>
        static Config()
        {
            _powerOnFormats.Add(Format.Formats.LastSelected);
            // Relies on FormatDig1 through FormatAnalog4 being a contiguous range; every value in
            // between gets an entry.
            for (Format.Formats format = Format.Formats.FormatDig1; format <= Format.Formats.FormatAnalog4; format++)
            {
                _powerOnFormats.Add(format);
            }

            _serializer = new BinaryFormatter();
            _serializer.Binder = new ConfigFileBinder();
        }

        /// <summary>
        /// Builds a complete default configuration without an auditorium: every format, every
        /// channel active, one crossover per channel and two separate EQ grids. Views, network info
        /// and the auditorium link are left for AssignAuditorium.
        /// </summary>
        public Config()
        {
            _theaterInfo = new TheaterInfo();

            _powerOnFormat = Format.Formats.FormatAnalog2;
            _formats = new FormatCollection();
            for (Format.Formats format = Format.Formats.FormatDig1; format <= Format.Formats.FormatAnalog4; format++)
            {
                Format f = new Format(format);
                _formats.Add(f);
            }

            // Fourteen channel rows by four EQ sets; a channel's row is its Channel.Channels value
            // minus one, and a set's integer value is its column.
            _eqs = Array.CreateInstance(typeof(EQ), 14, 4);
            _newEQs = Array.CreateInstance(typeof(EQ), 14, 4);
            _channels = new ChannelCollection();
            _crossovers = new CrossoverCollection();
            // Channels, crossovers and EQ rows are added in the same channel order, so position
            // channelId - 1 means the same channel in _channels, _crossovers and both grids.
            for (Channel.Channels channelId = Channel.Channels.Left; channelId < Channel.Channels.CNT; channelId++)
            {
                Channel c = new Channel(channelId);

                c.Active = true;
                _channels.Add(c);

                // The crossover takes its availability flag from the channel just created.
                Crossover crossover = new Crossover(channelId, c.ChannelXoverAvail);

                _crossovers.Add(crossover);

                for (EQ.EQSetType eqSetId = EQ.EQSetType.EQSet1; eqSetId <= EQ.EQSetType.EQSet4; eqSetId++)
                {
                    int channelIndx = (int)channelId;
                    int eqSetIndx = (int)eqSetId;
                    // Each grid receives its own EQ instance, so edits through _newEQs do not show
                    // in _eqs.
                    _eqs.SetValue(new EQ(eqSetId, c), channelIndx - 1, eqSetIndx);
                    _newEQs.SetValue(new EQ(eqSetId, c), channelIndx - 1, eqSetIndx);
                }
            }

            // Default headroom of -6, converted at once so _unitHeadroom matches before anything
            // is sent.
            _headroom = -6;
            _unitHeadroom = _headroom.ToUnitLong();

            _aesOutputSampleRate = AesOutputSampleRates.AES48kHz;
            _aesOutputSampleRatesCol = new ObservableCollection<AesOutputSampleRates>();
            _aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES48kHz);
            _aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES96kHz);

            // SetActiveChannels needs _channels and _crossovers built above; it also sets the
            // caption for this configuration.
            _channelConfig = ChannelConfiguration.Ex;
            SetActiveChannels();

            // Default time server and SNMP strings; AssignAuditorium restores the time server and
            // both community strings when a loaded file has them null.
            _ntpIpAddress = "69.25.96.13";

            _snmpCommunityWrite = "snmp_wr";
            _snmpCommunityRead = "snmp_rd";
            _snmpContact = "support";
            _snmpDescription = "jsd100";
            _snmpLocation = "uslinc";
        }

        /// <summary>
        /// Links the auditorium and brings a new or loaded configuration into working shape:
        /// restores missing defaults, derives the channel configuration from its caption, rebuilds
        /// short crossover data, converts eight-channel data, sets EQ band enables for the output
        /// board and creates the views with their handlers. Any exception is logged and shown in a
        /// posted message box; steps already finished stay in place and callers see no exception.
        /// </summary>
        public void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;

            try
            {
                _theaterInfo.AssignAuditorium(auditorium);
                // NetworkInfo is not saved, so a fresh one is made and linked on every call.
                _networkInfo = new NetworkInfo();
                _networkInfo.AssignAuditorium(auditorium);

                _formats.AssignAuditorium(auditorium);

                // for the case of loading from old files

                if (_ntpIpAddress == null)
                    _ntpIpAddress = "69.25.96.13";

                if (_snmpCommunityWrite == null)
                    _snmpCommunityWrite = "snmp_wr";

                if (_snmpCommunityRead == null)
                    _snmpCommunityRead = "snmp_rd";

                // A null caption means the file carried none: a saved Chnls5_1 becomes Stage, any
                // other value becomes Ex, and the caption is then taken from the table.
                if (_chnlConfigBtnText == null)
                {
                    if (_channelConfig == ChannelConfiguration.Chnls5_1)
                        _channelConfig = ChannelConfiguration.Stage;
                    else
                        _channelConfig = ChannelConfiguration.Ex;
                    _chnlConfigBtnText = chnlConfigBtnText[(int)_channelConfig];
                }
                else
                {
                    // Otherwise the caption decides: each table string maps back to its
                    // configuration, e.g. "13.1 Biamp" gives Chnls13_1Biamp whatever enum value
                    // was saved, and an unknown string falls back to Ex.
                    switch (_chnlConfigBtnText)
                    {
                        case "5.1":
                            _channelConfig = ChannelConfiguration.Chnls5_1;
                            break;
                        case "7.1SDDS Lc/Rc":
                            _channelConfig = ChannelConfiguration.Stage;
                            break;
                        case "7.1DS Lrs/Rrs":
                            _channelConfig = ChannelConfiguration.Ex;
                            break;
                        case "5.1 Biamp":
                            _channelConfig = ChannelConfiguration.Chnls5_1Biamp;
                            break;
                        case "5.1 Triamp":
                            _channelConfig = ChannelConfiguration.Chnls5_1Triamp;
                            break;
                        case "7.1SDDS Biamp":
                            _channelConfig = ChannelConfiguration.Chnls7_1BiampStage;
                            break;
                        case "7.1SDDS Triamp":
                            _channelConfig = ChannelConfiguration.Chnls7_1TriampStage;
                            break;
                        case "7.1DS Biamp":
                            _channelConfig = ChannelConfiguration.Chnls7_1BiampEx;
                            break;
                        case "7.1DS Triamp":
                            _channelConfig = ChannelConfiguration.Chnls7_1TriampEx;
                            break;
                        case "13.1":
                            _channelConfig = ChannelConfiguration.Chnls13_1;
                            break;
                        case "13.1 Biamp":
                            _channelConfig = ChannelConfiguration.Chnls13_1Biamp;
                            break;
                        case "13.1 Triamp":
                            _channelConfig = ChannelConfiguration.Chnls13_1Triamp;
                            break;
                        default:
                            _channelConfig = ChannelConfiguration.Ex;
                            break;
                    }
                }

                // Crossovers are rebuilt when missing or when the first one has fewer than four
                // bands; all are recreated, only the LFE one with its flag true, so any earlier
                // crossover settings are discarded.
                if (_crossovers == null || _crossovers[0].BandCol.Count < 4)
                {
                    if (_crossovers == null)
                        _crossovers = new CrossoverCollection();
                    else if (_crossovers[0].BandCol.Count != 4)
                        _crossovers.Clear();
                    for (Channel.Channels channelId = Channel.Channels.Left; channelId < Channel.Channels.CNT; channelId++)
                    {
                        Crossover crossover;
                        if (channelId == Channel.Channels.LFE)
                            crossover = new Crossover(channelId, true);
                        else
                            crossover = new Crossover(channelId, false);

                        _crossovers.Add(crossover);

                    }
                }
                // Runs for rebuilt and loaded crossovers alike.
                _crossovers.AssignAuditorium(auditorium);

                // Exactly eight channels marks the eight-channel layout: existing EQs are copied
                // into _newEQs, inactive channels from BSL up to CNT are appended with fresh EQs,
                // then surround EQs and channel settings are moved to their new rows.
                if (_channels.Count == 8)
                {
                    // Convert the 8 channel numbering system to the 14 channel numbering system
                    if (_newEQs == null)
                        _newEQs = Array.CreateInstance(typeof(EQ), 14, 4);


                    // Each existing channel below BSL is reset to the defaults for its id and its
                    // four EQ references are copied from _eqs into _newEQs.
                    for (Channel.Channels channelId = Channel.Channels.Left; channelId < Channel.Channels.BSL; channelId++)
                    {
                        _channels[(int)channelId - 1].SetDefault(channelId);

                        for (EQ.EQSetType eqSetId = EQ.EQSetType.EQSet1; eqSetId <= EQ.EQSetType.EQSet4; eqSetId++)
                        {
                            int channelIndx = (int)channelId;
                            int eqSetIndx = (int)eqSetId;
                            _newEQs.SetValue(_eqs.GetValue(channelIndx - 1, eqSetIndx), channelIndx - 1, eqSetIndx);
                        }
                    }

                    ChannelCollection newChannels = new ChannelCollection();
                    // The appended channels start inactive; SetActiveChannels is not run in this
                    // block, so they stay inactive until a channel configuration is next applied.
                    for (Channel.Channels channelId = Channel.Channels.BSL; channelId < Channel.Channels.CNT; channelId++)
                    {
                        Channel c = new Channel(channelId);

                        c.Active = false;
                        _channels.Add(c);


                        for (EQ.EQSetType eqSetId = EQ.EQSetType.EQSet1; eqSetId <= EQ.EQSetType.EQSet4; eqSetId++)
                        {
                            int channelIndx = (int)channelId;
                            int eqSetIndx = (int)eqSetId;
                            _newEQs.SetValue(new EQ(eqSetId, c), channelIndx - 1, eqSetIndx);
                        }
                    }

                    // move back surround dsp eq over to new positions


                    // move back surr eq out of left surr and right surr positions
                    Array btempEQs = Array.CreateInstance(typeof(EQ), 2, 4);
                    // Rows are zero-based: rows 4 and 5 are parked in btempEQs, rows 6 and 7 are
                    // copied to 4 and 5 and also to 8 and 9, and the parked rows then go to 6 and
                    // 7. Copying 6 and 7 onward must finish before the parked rows overwrite them;
                    // these are reference copies, so rows 4 and 8 (and 5 and 9) end up holding the
                    // same EQ objects.
                    CopyEqArraySet(_newEQs, 4, btempEQs, 0); // left surr back
                    CopyEqArraySet(_newEQs, 5, btempEQs, 1); // right surr back

                    // move surr eq out of Ls and Rs ds input possitions
                    CopyEqArraySet(_newEQs, 6, _newEQs, 4); // input ls
                    CopyEqArraySet(_newEQs, 7, _newEQs, 5); // input rs

                    // move surr eq into Ls and Rs ds output positions
                    CopyEqArraySet(_newEQs, 6, _newEQs, 8); // output ls
                    CopyEqArraySet(_newEQs, 7, _newEQs, 9); // output rs

                    // move back surr eq into Ls and Rs ds output positions
                    CopyEqArraySet(btempEQs, 0, _newEQs, 6); // output ls
                    CopyEqArraySet(btempEQs, 1, _newEQs, 7); // output rs

                    //update the channels manually
                    Channel tch1 = new Channel(Channel.Channels.LS),
                        tch2 = new Channel(Channel.Channels.RS);

                    // Channel settings follow the same rotation as the EQ rows: 4 and 5 are saved
                    // in tch1 and tch2, 6 and 7 are copied into 4, 5 and then 8, 9, and only after
                    // that do the saved settings land in 6 and 7.
                    tch1.CopySettings(_channels[4]);
                    tch2.CopySettings(_channels[5]);

                    _channels[4].CopySettings(_channels[6]);
                    _channels[5].CopySettings(_channels[7]);

                    //update the channels manually
                    _channels[8].CopySettings(_channels[6]);       // output ls
                    _channels[9].CopySettings(_channels[7]);       // output rs


                    _channels[6].CopySettings(tch1);       // input ls
                    _channels[7].CopySettings(tch2);       // input rs
                }
                else
                {
                    if (_newEQs == null)
                    {
                        _newEQs = Array.CreateInstance(typeof(EQ), 14, 4);
                        for (Channel.Channels channelId = Channel.Channels.Left; channelId < Channel.Channels.CNT; channelId++)
                        {
                            for (EQ.EQSetType eqSetId = EQ.EQSetType.EQSet1; eqSetId <= EQ.EQSetType.EQSet4; eqSetId++)
                            {
                                int channelIndx = (int)channelId;
                                int eqSetIndx = (int)eqSetId;
                                _newEQs.SetValue(_eqs.GetValue(channelIndx - 1, eqSetIndx), channelIndx - 1, eqSetIndx);
                            }
                        }

                    }
                }

                // assign channels afterwards since _channels[] are created above

                _channels.AssignAuditorium(auditorium);

                // Every EQ in the grid is linked to the auditorium, and its bands from _Bass to
                // _HF are disabled on an Iosono output board and enabled on any other; every cell
                // of _newEQs must hold an EQ by this point.
                foreach (EQ newEQ in _newEQs)
                {
                    newEQ.AssignAuditorium(auditorium);

                    for (EQBand.Bands eqBand = EQBand.Bands._Bass; eqBand <= EQBand.Bands._HF; eqBand++)
                    {
                        if (auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono)
                            newEQ.Bands[(int)eqBand].BandEnable = false;
                        else
                            newEQ.Bands[(int)eqBand].BandEnable = true;
                    }
                }

                // Not saved, so a deserialized object arrives without it.
                if (_aesOutputSampleRatesCol == null)
                {
                    _aesOutputSampleRatesCol = new ObservableCollection<AesOutputSampleRates>();
                    _aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES48kHz);
                    _aesOutputSampleRatesCol.Add(AesOutputSampleRates.AES96kHz);
                }

                // The views must exist before the handlers are attached and before
                // SetCurrentFormat, CurrentEQSetName or SelectedEQ are used.
                _formatsView = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;
                _channelView = CollectionViewSource.GetDefaultView(_channels) as ListCollectionView;

                // Selection changes in either view refresh the EQ and crossover bindings through
                // these handlers.
                _channelView.CurrentChanged += new EventHandler(Channel_CurrentChanged);
                _formatsView.CurrentChanged += new EventHandler(Format_CurrentChanged);

                //set default format to input 1
                _formats[3].FormatSelected = true;
                // Position 3 is the fourth format in collection order; marking it selected before
                // moving the view keeps FormatSelected and the view's current item on the same
                // format.
                _formatsView.MoveCurrentTo(_formats[3]);

                // Gives SelectedChannel, SelectedCrossover and SelectedEQ a current channel to
                // read.
                _channelView.MoveCurrentToFirst();
            }
            catch (Exception e)
            {
                // The failure is only logged and shown; the message box is posted to the shared
                // synchronization context instead of being shown inline.
                JSDDataSource.Instance.LogSystemMessage("Failed to load configuration file '" + e.Message + "'");
                JSDDataSource.Instance.SyncContext.Post(delegate
                {
                    MessageBox.Show(e.Message, "Config File Problem",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Asterisk);
                }, null);
            }
        }

        /// <summary>
        /// Copies the four EQ references of row indxSrc in aSrc to row indxDest in aDest; source
        /// and destination may be the same grid, and no EQ is cloned, so both rows then share the
        /// objects.
        /// </summary>
        private void CopyEqArraySet(Array aSrc, int indxSrc, Array aDest, int indxDest)
        {
            for (EQ.EQSetType setId = EQ.EQSetType.EQSet1; setId <= EQ.EQSetType.EQSet4; setId++)
            {
                int setIndx = (int)setId;
                aDest.SetValue(aSrc.GetValue(indxSrc, setIndx), indxDest, setIndx);
            }
        }
       
        /// <summary>
        /// The crossover and EQ on display depend on the selected channel, so both bindings refresh
        /// and auto-EQ availability is recomputed for the new channel.
        /// </summary>
        void Channel_CurrentChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedCrossover");
            RaisePropertyChanged("SelectedEQ");

            _auditorium.UnitControl.UpdateAutoEqEnable();
        }

        /// <summary>
        /// A new current format can mean a different EQ set, so SelectedEQ refreshes and each
        /// channel is told; the loop walks the channels of whichever Config the auditorium
        /// currently holds.
        /// </summary>
        void Format_CurrentChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedEQ");
            foreach (Channel ch in _auditorium.Config.ChannelsCol)
            {
                ch.NotifyEQSetChanged();
            }
        }

        /// <summary>
        /// The EQ set has changed so notify interested parties.
        /// </summary>
        internal void NotifyEQSetChanged()
        {
            RaisePropertyChanged("SelectedEQ");
            RaisePropertyChanged("CurrentEQSetName");
        }

        /// <summary>
        /// Copies the name of EQ set `set` from fmt to every other format, so all formats share one
        /// name per set; renaming set 2 on one format renames set 2 everywhere.
        /// </summary>
        internal void NotifyEQSetInputNameChanged(Format fmt, EQ.EQSetType set)
        {
            foreach (Format mfmt in _formats)
            {
                if (mfmt.FormatType != fmt.FormatType)
                {
                    mfmt.EQSetNames[(int)set] = fmt.EQSetNames[(int)set];
                }
            }
            RaisePropertyChanged("CurrentEQSetName");
        }

        /// <summary>
        /// Builds one generator command listing the id code of each channel whose generator is on,
        /// each after a tab, e.g. two active channels give
        /// "jsd100.sys.generator\t&lt;code1&gt;\t&lt;code2&gt;", and none gives "\toff". Nothing is
        /// sent while deferred or disconnected.
        /// </summary>
        internal void NotifyGeneratorChanged()
        {
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command = "";

                IEnumerable<Channel> channels =
                    from c in _channels
                    where c.GeneratorActive
                    select c;

                foreach (Channel chnl in channels)
                {
                    command += "\t" + chnl.ChannelIdCode;
                }
                if (command == "")
                {
                    command = "\toff";
                }

                JSDCommand jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.generator" + command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);
            }
        }

        /// <summary>
        /// Called by the formatter once the whole object graph is read; finishes setup with the
        /// auditorium stored in _serializingAuditorium, so Load must set it before calling
        /// Deserialize.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            AssignAuditorium(_serializingAuditorium);
        }

        /// <summary>
        /// Writes this object with the restricted formatter; fields marked NonSerialized are left
        /// out and rebuilt by AssignAuditorium on load. IsDirty is cleared only on success, and a
        /// failure is shown in a message box instead of thrown.
        /// </summary>
        public void Save(string filepath)
        {
            try
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format("Saving configuration to file '{0}'", Path.GetFileName(filepath)));

                JSDDataSource.SaveFile(filepath, _serializer, this);
                IsDirty = false;
            }
            catch (Exception e)
            {
                MessageBox.Show( String.Format(Resources.ErrorMsg_CouldNotSave, e.Message), 
                                Resources.ErrorTitle_CouldNotSave, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reads a fixed binary layout from just after the 16-byte marker: a 4-byte version,
        /// per-channel EQ data, level, mute and invert tables, a surround delay, input trims and a
        /// flags word. Needs _serializingAuditorium set by Load, and makes the new config the
        /// auditorium's config before reading.
        /// </summary>
        public static Config ImportFromJSD80(FileStream stream)
        {
            Config config = new Config();
            // AssignAuditorium first so the grids, views and auditorium link exist; the config is
            // then placed on the auditorium and deferred, so setters that check
            // _auditorium.Config.DeferUnitUpdate send nothing while values are filled in.
            config.AssignAuditorium(_serializingAuditorium);
            config.DeferUnitUpdate = true;
            _serializingAuditorium.Config = config;

            byte[] ver = new byte[4];
            stream.Read(ver, 0, 4);
            int nVersion = BitConverter.ToInt32(ver, 0);
            // When every bit of the mask is set, the XOR clears exactly those bits, e.g. the mask
            // bits plus 1 leaves 1; otherwise the value is kept as read.
            if ((nVersion & 0x12340000) == 0x12340000)
            {
                nVersion ^= 0x12340000;
            }

            //version 1 encoding
            {
                // Two tables of eight doubles each, one entry per channel slot, read at offset
                // slot * 8.
                byte[] bassHighBandEQGains = new byte[64];
                byte[] bassHighBandEQHz = new byte[64];

                stream.Read(bassHighBandEQGains, 0, 64);
                stream.Read(bassHighBandEQHz, 0, 64);

                // Walks channel slots Left through RS; slot indx is the channel value minus one.
                for (Channel.Channels channel = Channel.Channels.Left; channel <= Channel.Channels.RS; channel ++)
                {
                    int indx = (int)channel - 1;

                    // The LFE slot's EQ goes to row indx + 1 and the LS slot's to row indx - 1;
                    // every other slot keeps its own row.
                    int iChnl = indx;
                    if (channel == Channel.Channels.LFE)
                        iChnl++;
                    else if (channel == Channel.Channels.LS)
                        iChnl--;

                    // Column 0 is the first EQ set; the import fills only that set.
                    EQ eq = config._newEQs.GetValue(iChnl, 0) as EQ;

                    // Band 0 takes the slot's gain and band 28 its frequency, both read at offset
                    // indx * 8 of their tables.
                    eq.Bands.ElementAt(0).Value = BitConverter.ToDouble(bassHighBandEQGains, indx * 8);
                    eq.Bands.ElementAt(28).Value = BitConverter.ToDouble(bassHighBandEQHz, indx * 8);

                    // Each slot has its own 216-byte block of 27 doubles, read straight after the
                    // previous slot's block.
                    byte[] parametricEQs = new byte[216];
                    stream.Read(parametricEQs, 0, 216); // Gain Hz Q

                    // Each band reads the double at ((int)band - 1) * 8 within the block, so the
                    // band enum's integer values fix the positions.
                    for (EQBand.Bands band = EQBand.Bands._40; band <= EQBand.Bands._20K; band++)
                    {
                        eq.Bands.ElementAt((int)band).Value = BitConverter.ToDouble(parametricEQs, ((int)band - 1) * 8);
                    }
                }

                // convert level/mute/delay into gain/mute
                byte[] level = new byte[64];
                byte[] mute = new byte[32];
                byte[] invert = new byte[32];
                
                // Levels are doubles, 8 bytes per slot; mute and invert use 4 bytes per slot, and
                // BitConverter.ToBoolean tests only the first byte, nonzero meaning true.
                stream.Read(level, 0, 64);
                stream.Read(mute, 0, 32);
                stream.Read(invert, 0, 32);

                for (Channel.Channels channel = Channel.Channels.Left; channel <= Channel.Channels.RS; channel++)
                {
                    int indx = (int)channel - 1;

                    // The mapping runs the other way here: model channel indx reads file slot
                    // iChnl, so LFE reads slot indx + 1 and LS reads slot indx - 1.
                    int iChnl = indx;
                    if (channel == Channel.Channels.LFE)
                        iChnl++;
                    else if (channel == Channel.Channels.LS)
                        iChnl--;

                    config._channels.ElementAt(indx).Gain = BitConverter.ToDouble(level, iChnl * 8);
                    config._channels.ElementAt(indx).Mute = BitConverter.ToBoolean(mute, iChnl * 4) ;
                    config._channels.ElementAt(indx).Invert = BitConverter.ToBoolean(invert, iChnl * 4);
                }

                // Skips 56 bytes to reach the surround delay.
                stream.Seek(56, SeekOrigin.Current);

                // get surround delay
                byte[] surroundGain = new byte[4];

                stream.Read(surroundGain, 0, 4);
                // One 32-bit value is applied to all four surround delays.
                int snrrGain = BitConverter.ToInt32(surroundGain, 0);
                config.FormatsCol.SurroundDelay_1 = snrrGain;
                config.FormatsCol.SurroundDelay_2 = snrrGain;
                config.FormatsCol.SurroundDelay_3 = snrrGain;
                config.FormatsCol.SurroundDelay_4 = snrrGain;

                // Skips 48 bytes to reach the trim values.
                stream.Seek(48, SeekOrigin.Current);

                // get analog trim
                byte[] analogTrim = new byte[8];

                stream.Read(analogTrim, 0, 8);
                // Format position 7 gets the analog trim.
                config.FormatsCol[7].InputTrim = BitConverter.ToDouble(analogTrim, 0);

                byte[] digitalTrim = new byte[16];

                stream.Read(digitalTrim, 0, 16);
                // The digital trim is the mean of two doubles; for -2 and -4 the stored trim is
                // -3.
                double digTrim = BitConverter.ToDouble(digitalTrim, 0);
                digTrim += BitConverter.ToDouble(digitalTrim, 8);
                digTrim /= 2;
                config.FormatsCol[8].InputTrim = digTrim;

                byte[] classic51Trim = new byte[16];

                stream.Read(classic51Trim, 0, 16);
                // Only the first of the two doubles is used.
                config.FormatsCol[9].InputTrim = BitConverter.ToDouble(classic51Trim, 0);
                byte[] mixMxxVersion = new byte[4];

                stream.Read(mixMxxVersion, 0, 4);
                long mMxx = BitConverter.ToInt32(mixMxxVersion, 0);

                // With bit 0x80 of the flags word set, the power-on format becomes the first
                // shared entry, LastSelected; otherwise the constructor's default stays.
                if ((mMxx & 0x80L) == 0x80L)
                {
                    config._powerOnFormat = _powerOnFormats[0];
                }
            }

            // Values set above while deferred were never sent to the unit.
            config.DeferUnitUpdate = false;

            JSDDataSource.Instance.LogSystemMessage("Import of JSD-80 configuration file was successful");
            return config;
        }

        /// <summary>
        /// Builds a default configuration; filepath only names the log entry. AssignAuditorium is
        /// not called here, so the result has no views or auditorium link until it is, and null is
        /// returned if construction throws.
        /// </summary>
        public static Config New(string filepath, Auditorium auditorium)
        {
            Config config = null;

            try
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format("Creating default configuration file '{0}'", Path.GetFileName(filepath)));
                config = new Config();
            }
            catch (Exception e)
            {
                 JSDDataSource.Instance.SyncContext.Post(delegate
                {
                    MessageBox.Show(e.Message, "Config File Problem",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Asterisk);
                }, null);
            }

            return config;
        }

        /// <summary>
        /// Returns null when the file is missing or reading fails; failures are logged and shown in
        /// a posted message box rather than thrown. A file whose first 16 bytes decode to the
        /// marker string goes through ImportFromJSD80, and any other file is deserialized from the
        /// start, ending in OnDeserialization and AssignAuditorium.
        /// </summary>
        public static Config Load(string filepath, Auditorium auditorium)
        {
            Config config = null;
            try
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format("Loading configuration from file '{0}'", Path.GetFileName(filepath)));
                if ( File.Exists(filepath))
                {
                    using (FileStream stream = new FileStream(filepath, FileMode.Open))
                    {
                        // Set before either reader runs, since both take the auditorium from this
                        // static.
                        _serializingAuditorium = auditorium;

                        byte[] JSDVer = new byte[16];

                        stream.Read(JSDVer, 0, 16);

                        // Encoding.Unicode is UTF-16 little-endian, so 16 bytes give eight
                        // characters to compare.
                        String str = Encoding.Unicode.GetString(JSDVer, 0, 16);

                        if (str == "TORNEVIO")
                        {
                            JSDDataSource.Instance.LogSystemMessage("Importing JSD-80 configuration file");
                            config = ImportFromJSD80(stream);
                        }
                        else
                        {
                            // In this case the first bytes belong to the serialized data, so
                            // reading restarts at offset 0.
                            stream.Seek(0, SeekOrigin.Begin);
                            // "as" gives null when the root object is some other type; the binder
                            // throws earlier for any type outside the allowed set.
                            config = _serializer.Deserialize(stream) as Config;
                        }

                        // Cleared after a normal read so later deserialization cannot pick up this
                        // auditorium.
                        _serializingAuditorium = null;
                    }
                }
             }
            catch (Exception e)
            {
                JSDDataSource.Instance.LogSystemMessage("Failed to load configuration file '" + e.Message + "'");
                JSDDataSource.Instance.SyncContext.Post(delegate
                {
                    MessageBox.Show(e.Message, "Config File Problem",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Asterisk);
                }, null);
            }
            return config;
        }

        /// <summary>
        /// Returns the format of that type only when exactly one matches; none or several give
        /// null.
        /// </summary>
        public Format FindFormat(Format.Formats fmt)
        {
            IEnumerable<Format> foundFormats =
                from f in _formats
                where f.FormatType == fmt
                select f;
            if (foundFormats.Count() == 1)
                return foundFormats.First();
            return null;
        }

        /// <summary>
        /// Moves the selection flag and the format view to the format of the given type, and the
        /// view move raises Format_CurrentChanged. CurrentEQSetName is raised on every call,
        /// including when that format was already current; needs the view created by
        /// AssignAuditorium.
        /// </summary>
        public void SetCurrentFormat(Format.Formats fmt)
        {
            Format curFmt = _formatsView.CurrentItem as Format;
            if (fmt != curFmt.FormatType)
            {
                curFmt.FormatSelected = false;

                Format newFmt = FindFormat(fmt);
                newFmt.FormatSelected = true;

                _formatsView.MoveCurrentTo(newFmt);
            }
            RaisePropertyChanged("CurrentEQSetName");
        }

        /// <summary>
        /// Caption for the current format's EQ set, e.g. an input name "Main" gives "EQ Main".
        /// </summary>
        public string CurrentEQSetName
        {
            get
            {
                Format curFmt = _formatsView.CurrentItem as Format;

                return "EQ " + curFmt.EQSetInputName;
            }
        }

        /// <summary>
        /// Treats the format's value minus one as its position in _formats.
        /// </summary>
        public void SetCurrentEqSet(Format.Formats fmt, EQ.EQSetType set)
        {
            _formats[(int)fmt - 1].EQSet = set;
        }
 
        /// <summary>
        /// Sends every setting to the unit (send true) or reads each back (send false), one command
        /// at a time, waiting for each response before the next. Sending appends the value after a
        /// tab; reading sends the bare command and parses the reply only when one arrived. The AES,
        /// NTP, SNMP and full crossover steps run only when the output board is not Default.
        /// </summary>
        internal void ExchangeDeviceParams(bool send)
        {
            _auditorium.ShowStatusMessage(send ? Resources.SendingSystemParameters :
                Resources.ReceivingSystemParameters, Resources.pngConnecting, -1);

            // For example, with _unitHeadroom -600 a send issues "jsd100.sys.headroom\t-600".
            string strCommand = "jsd100.sys.headroom";
            if (send)
                strCommand += "\t" + _unitHeadroom.ToString();

            JSDCommand jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

            if (jsdCmd.WaitForResponse() && !send)
                GetHeadroomResp(jsdCmd);

            // On receive GetChanConfigResp re-runs SetActiveChannels here, before the format,
            // channel and crossover steps that follow.
            strCommand = "jsd100.sys.channel_config";
            if (send)
                strCommand += "\t" + _channelConfig.ToChannelConfig();

            jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

            if (jsdCmd.WaitForResponse() && !send)
                GetChanConfigResp(jsdCmd);

            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
            {
                strCommand = "jsd100.sys.output_aes_ksps";
                if (send)
                    strCommand += "\t" + _aesOutputSampleRate.ToAesSampleRate();

                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetAesOutputSampleRateResp(jsdCmd);
            }

            // Raised after the board-specific block so bindings re-check availability for the
            // board now reported.
            RaisePropertyChanged("AesOutputSampleRateAvail");


            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
            {
                strCommand = "jsd100.sys.ntp";
                if (send)
                    strCommand += "\t" + (_ntpEnable ? _ntpIpAddress : "0.0.0.0");

                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetNtpResp(jsdCmd);
            }

            RaisePropertyChanged("NtpTimeAvail");


            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
            {
                strCommand = "jsd100.sys.snmp.community.write";
                if (send)
                    strCommand += "\t" + _snmpCommunityWrite;
                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetSNMPCommunityWriteResp(jsdCmd);


                strCommand = "jsd100.sys.snmp.community.read";
                if (send)
                    strCommand += "\t" + _snmpCommunityRead;
                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetSNMPCommunityReadResp(jsdCmd);

                strCommand = "jsd100.sys.snmp.contact";
                if (send)
                    strCommand += "\t" + _snmpContact;
                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetSNMPContactReadResp(jsdCmd);


                strCommand = "jsd100.sys.snmp.description";
                if (send)
                    strCommand += "\t" + _snmpDescription;

                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetSNMPDescriptionReadResp(jsdCmd);

                strCommand = "jsd100.sys.snmp.location";
                if (send)
                    strCommand += "\t" + _snmpLocation;

                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetSNMPLocationReadResp(jsdCmd);
            }


            RaisePropertyChanged("SNMP_Avail");

            // The current input mode is read only, never sent; on receive the current format moves
            // to the one the unit reports.
            if (!send)
            {
                strCommand = "jsd100.sys.input_mode";
                jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                if (jsdCmd.WaitForResponse() && !send)
                    GetInputModeResp(jsdCmd);
            }

            strCommand = "jsd100.sys.power_up_input_mode";
            if (send)
                strCommand += "\t" + ((int)_powerOnFormat).ToString();

            jsdCmd = new JSDCommand(_auditorium.Connection, strCommand);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

            if (jsdCmd.WaitForResponse() && !send)
                GetPowerOnFormatResp(jsdCmd);

            // The mic gain is set to this fixed value on every exchange, in either direction.
            _auditorium.UnitControl.MicGain = 12.01;

            _auditorium.ShowStatusMessage(send ? Resources.SendingFormatParams : 
                    Resources.ReceivingFormatParams, Resources.pngConnecting, -1);
            // Formats, channels, crossovers, profile and network data are exchanged by their own
            // objects in this order, each step announced with a status message.
            _formats.ExchangeDeviceParams(send);

            _auditorium.ShowStatusMessage(send ? Resources.SendingChannelParams :
                    Resources.ReceivingChannelParams, Resources.pngConnecting, -1);
            _channels.ExchangeDeviceParams(send);

            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
            {
                _auditorium.ShowStatusMessage(send ? Resources.SendingCrossoverParams :
                    Resources.ReceivingCrossoverParams, Resources.pngConnecting, -1);
                _crossovers.ExchangeDeviceParams(send);
                // After sending crossovers, SetActiveChannels reapplies crossover mode and channel
                // activity for the current configuration.
                if (send)
                    SetActiveChannels();
            }
            else
            {
                // On a Default board only the LFE crossover at position 3 is exchanged.
                _crossovers[3].ExchangeLFEParams(send);
            }

            _auditorium.ShowStatusMessage(send ? Resources.SendingProfileParams :
                    Resources.ReceivingProfileParams, Resources.pngConnecting, -1);   
            _theaterInfo.ExchangeDeviceParams(send);
            _networkInfo.ExchangeDeviceParams(send);

            _auditorium.ShowStatusMessage(send ? Resources.SendingEQParams :
                    Resources.ReceivingEQParams, Resources.pngConnecting, -1);

            // EQs go set by set over rows 0 to UnitChannels - 1; on an Iosono board nothing is
            // exchanged, but BandsEnable still runs for each EQ.
            for (EQ.EQSetType eqSetId = EQ.EQSetType.EQSet1; eqSetId <= EQ.EQSetType.EQSet4; eqSetId++)
            {
                int eqSetIndx = (int)eqSetId;
                for (int i = 1; i <= _auditorium.UnitControl.UnitChannels; i++)
                {
                    EQ curEq = _newEQs.GetValue(i-1, eqSetIndx) as EQ;
                    if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono)
                    {
                        curEq.ExchangeDeviceParams(send);
                    }
                    curEq.BandsEnable();
                }
            }

            // Auto-EQ availability is recomputed last, once channel and EQ data is in place.
            _auditorium.UnitControl.UpdateAutoEqEnable();
        }

        /// <summary>
        /// Updates the serialized configuration with the delta sent from the unit.
        /// </summary>
        /// <param name="delta"></param>
        internal void UpdateDelta(long delta)
        {
            // Bits count from 1, so bit n has value 1 << (n - 1): headroom is bit 9 (256), channel
            // configuration bit 4 (8) and input mode bit 10 (512). A response timeout returns at
            // once, skipping the collection updates below.
            JSDCommand jsdCmd;

            // if the headroom changed, then look at the value
            if ((delta & (1 << (9-1))) != 0)
            {
                // headroom changed
                jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.headroom");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);
                if (!jsdCmd.WaitForResponse())
                    return;
                GetHeadroomResp(jsdCmd);
            }
            // if the dsp channel config changed, then look at the value
            if ((delta & (1 << (4 - 1))) != 0)
            {
                 // dsp config changed
                 jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.channel_config");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);
                if (!jsdCmd.WaitForResponse())
                    return;

                GetChanConfigResp(jsdCmd);

                // After a channel configuration change, bits 18, 3 and 1 are forced on so the
                // collection updates below act on them too; a delta of 8 becomes 8 | 131072 | 4 |
                // 1 = 131085.
                delta |= (1 << (18 - 1)) | (1 << (3 - 1)) | (1 << (1 - 1));
            }
            // if the input mode changed, update the current format
            if ((delta & (1 << (10-1))) != 0)
            {
                // input mode changed
                jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.input_mode");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);
                if (!jsdCmd.WaitForResponse())
                    return;
                GetInputModeResp(jsdCmd);
            }

             // update the bits associated with input formats
            _formats.UpdateDelta(delta);

            // update the bits associated with output channels
            _channels.UpdateDelta(delta);

            // update the channel EQs
            foreach (EQ eq in _newEQs)
                eq.UpdateDelta(delta);
        }

        /// <summary>
        /// Parses straight into _unitHeadroom and accepts only 0, -300, -600, -900 or -1200; a
        /// parse failure or any other value is logged and _unitHeadroom is recomputed from the
        /// unchanged _headroom. On success _headroom follows through FromUnitLong.
        /// </summary>
        private void GetHeadroomResp(JSDCommand cmd)
        {
            // validate response
            if (!long.TryParse(cmd.Result[0].Trim(), out _unitHeadroom) ||
                         (_unitHeadroom != 0 &&
                          _unitHeadroom != -300 &&
                          _unitHeadroom != -600 &&
                          _unitHeadroom != -900 &&
                          _unitHeadroom != -1200 ))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                _unitHeadroom = _headroom.ToUnitLong();
                return;
            }

            _headroom = _unitHeadroom.FromUnitLong();

            RaisePropertyChanged("Headroom");
            RaisePropertyChanged("HeadroomBtnText");
        }

        /// <summary>
        /// Conversion and checking of the reply are left to FromChannelConfig, which receives the
        /// command; the result then drives SetActiveChannels and the caption.
        /// </summary>
        private void GetChanConfigResp(JSDCommand cmd)
        {
            // validate response
            _channelConfig = cmd.Result[0].Trim().FromChannelConfig(cmd);

            RaisePropertyChanged("ChannelConfig");
            RaisePropertyChanged("ChnlConfigBtnText");

            SetActiveChannels();
        }

        /// <summary>
        /// Accepts 1 to 10 or 255 and stores it in the field, so it is not sent back; anything else
        /// is logged and ignored.
        /// </summary>
        private void GetPowerOnFormatResp(JSDCommand cmd)
        {
            // validate response
            int val;
            if (!int.TryParse(cmd.Result[0].Trim(), out val) ||
                    ((val < 1 || val > 10) && val != 255))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                return;
            }

            _powerOnFormat = (Format.Formats)val;
            RaisePropertyChanged("PowerOnFormat");
        }

        /// <summary>
        /// Same accepted range as the power-on reply; a valid value becomes the current format
        /// through SetCurrentFormat.
        /// </summary>
        private void GetInputModeResp(JSDCommand cmd)
        {
            // validate response
            long val;
            if (!long.TryParse(cmd.Result[0].Trim(), out val) ||
                    ((val < 1 || val > 10) && val != 255))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                return;
            }
            Format.Formats fmt = (Format.Formats)val;

            SetCurrentFormat(fmt);
        }

        /// <summary>
        /// An empty result is logged with an empty value; otherwise FromAesSampleRate converts the
        /// first result and the binding refreshes without sending anything.
        /// </summary>
        public void GetAesOutputSampleRateResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                _aesOutputSampleRate = cmd.Result[0].Trim().FromAesSampleRate(cmd);
                RaisePropertyChanged("AesOutputSampleRateSel");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }

        /// <summary>
        /// Starts the SD backup on a worker thread and returns once the worker has started. The
        /// caller holds the mutex only until that start signal; the worker then takes it for the
        /// whole backup, so another call meanwhile fails its 100 ms wait and throws JSDIOException.
        /// </summary>
        public void BackupToSDCard()
        {
            // These objects are not saved, so they are created on first use after construction or
            // loading.
            if (_backupMutex == null)
                _backupMutex = new Mutex();

            if (_backupStart == null)
                _backupStart = new AutoResetEvent(false);

            if (_backupComplete == null)
                _backupComplete = new AutoResetEvent(false);

            if (_backupMutex.WaitOne(100))
            {
                Thread _thread = new Thread(new ThreadStart(doBackupToSDCard));

                _thread.Name = "Backup To SD Card";

                _thread.Start();

                // The worker signals start before waiting on the mutex, so this release is what
                // lets it proceed.
                _backupStart.WaitOne();
                _backupMutex.ReleaseMutex();
            }
            else
            {
                // treat this like we are busy
                throw new JSDIOException(Resources.OperationAlreadyInProgress);
            }
        }

        /// <summary>
        /// Blocks until the worker signals completion, checking every 3000 ms; needs
        /// _backupComplete created by BackupToSDCard, and as an AutoResetEvent its signal releases
        /// one waiter.
        /// </summary>
        public void BackupWaitToComplete()
        {
            while (!_backupComplete.WaitOne(_saveSettingsTimeout))
            {
                // wait for backup to complete
            }
        }

        /*---------------------------------------------------*/
        // All save settings to SD functionality goes below


        private void doBackupToSDCard()
        {
            // Signals the caller, then takes the mutex once the caller releases it and stops
            // status polling for the duration; every exit path releases the mutex, resumes polling
            // and sets _backupComplete.
            _backupStart.Set();

            _backupMutex.WaitOne();

            _auditorium.Connection.PollStatus = false;

            JSDDataSource.Instance.LogSystemMessage( Resources.BackingUpToSDCard);
            _auditorium.ShowStatusMessage(Resources.BackingUpToSDCard, SystemIcons.Information, -1);

            JSDCommand jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.save_settings_sd");
            jsdCmd.ShouldRetryRead = true;

            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

            if (jsdCmd.WaitForResponse())
            {
                int val;

                // A non-numeric reply or one outside 0 to 3 is logged with the response time and
                // ends as a failure; 1, 2 and 3 log their own reason, and only 0 reports success.
                if (!int.TryParse(jsdCmd.Result[0], out val) || val < 0 || val > 3)
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                        jsdCmd.Result[0], jsdCmd.ToCommandString().TrimEnd('\r')));

                    //Log response time
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ResponseTime, jsdCmd.Time));
                }
                else
                {
                    switch (val)
                    {
                        case 1:
                            JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedNoCard);
                            break;
                        case 2:
                            JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedWriteProtected);
                            break;
                        case 3:
                            JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedFormat);
                            break;
                        case 0:
                        default:

                            JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationSuccess);

                            //Log response time
                            JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ResponseTime, jsdCmd.Time));

                            _auditorium.ShowStatusMessage(Resources.BackupOperationSuccess, SystemIcons.Information, _auditorium.MessageDisplayTime);

                            // The success path returns early after the same cleanup the failure
                            // path does below.
                            _backupMutex.ReleaseMutex();
                            _auditorium.Connection.PollStatus = true;

                            _backupComplete.Set();
                            return;
                    }
                }

            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(Resources.BackupOperationFailedTimeout);
            }

            // Reached for parse errors, card errors and timeouts alike.
            _auditorium.ShowStatusMessage(Resources.BackupOperationFailed, Resources.cancel, _auditorium.MessageDisplayTime);

            _backupMutex.ReleaseMutex();
            _auditorium.Connection.PollStatus = true;

            _backupComplete.Set();
        }

        /// <summary>
        /// Asks the unit to save its settings to flash and returns without waiting;
        /// saveSettings_ResponseReceived finishes the work. Polling stops and the read timeout
        /// rises to 3000 ms first, and both flags are stored for the handler, so a second call
        /// before the reply replaces them.
        /// </summary>
        public void SaveUnitSettings(bool disconnect, bool savingSDandFlashMsg)
        {

            // stop soft key from targeting stop/Plus the Input
            _auditorium.UnitControl.Bypass = false;
 
            //shutdown connection poll status thread
            _auditorium.Connection.PollStatus = false;
            _auditorium.Connection.SetReadTimeout(_saveSettingsTimeout);

            JSDCommand jsdCmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.save_settings");
 
            jsdCmd.ShouldRetryRead = true;
            _disconnectAfterSaving = disconnect;

            _savingSDandFlashMsg = savingSDandFlashMsg;
            // The handler is attached to this new command before dispatch, so the reply is always
            // observed.
            jsdCmd.ResponseReceived += saveSettings_ResponseReceived;

             if (savingSDandFlashMsg)
             {
                 JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSD);
                 _auditorium.ShowStatusMessage(Resources.SavingParametersToFlashandSD, Resources.connect, -1);
             }
             else
             {
                 JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlash);
                 _auditorium.ShowStatusMessage(Resources.SavingParametersToFlash, Resources.connect, -1);
             }
             JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);
        }

        /// <summary>
        /// Restores the normal read timeout, then treats a first result of "0" as success. On
        /// success with disconnect requested it disconnects and leaves polling off; in every other
        /// case polling resumes.
        /// </summary>
        private void saveSettings_ResponseReceived(object sender, EventArgs e)
        {
             _auditorium.Connection.RestoreReadTimeout();

            JSDCommand jsdCmd = sender as JSDCommand;

            if (jsdCmd.Result[0] == "0")
            {
                if (_savingSDandFlashMsg)
                {
                    JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSDSuccess);
                    _auditorium.ShowStatusMessage(Resources.SavingParametersToFlashandSDSuccess, Resources.connect, _auditorium.MessageDisplayTime);
                }
                else
                {
                    JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashSuccess);
                    _auditorium.ShowStatusMessage(Resources.SavingParametersToFlashSuccess, Resources.connect, _auditorium.MessageDisplayTime);
                }

                //Log response time
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ResponseTime, jsdCmd.Time));

                if (_disconnectAfterSaving)
                {
                    _auditorium.Connection.Disconnect();

                    // save as disconnected
                    JSDDataSource.Instance.SyncContext.Post(delegate
                    {
                        // Posted so command bindings re-check CanExecute now that the connection
                        // is closed.
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                    }, null);
                }

            }
            else
            {
                if (_savingSDandFlashMsg)
                    JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashandSDFailed);
                else
                    JSDDataSource.Instance.LogSystemMessage(Resources.SavingParametersToFlashFailed);

                //Log response time
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ResponseTime, jsdCmd.Time));

                // resume polling connection
                _auditorium.Connection.PollStatus = true;
                // Clearing the flag lets the check below resume polling after a failure.
                _disconnectAfterSaving = false;
            }

            if (!_disconnectAfterSaving)
            {
                // resume polling connection
                _auditorium.Connection.PollStatus = true;
            }

        }
        //  All save settings to SD functionality goes above

        /*---------------------------------------------------*/

        public bool DeferUnitUpdate
        {
            // Only stores the flag; setters read it as _auditorium.Config.DeferUnitUpdate, so it
            // matters on the config the auditorium holds.
            set
            {
                if (value != _deferUnitUpdate)
                {
                    _deferUnitUpdate = value;
                }
            }
            get
            {
                return _deferUnitUpdate;
            }
        }

        /// <summary>
        /// Updates the value and binding without sending a command, unlike the PowerOnFormat
        /// setter.
        /// </summary>
        public void SetPowerOnFormat(Format.Formats fmt)
        {
            _powerOnFormat = fmt;
            RaisePropertyChanged("PowerOnFormat");
        }
        public Format.Formats PowerOnFormat
        {
            set
            {
                if (value != _powerOnFormat)
                {
                    _powerOnFormat = value;
                    RaisePropertyChanged("PowerOnFormat");
                    // Sends the value as its integer after a tab, only when connected and not
                    // deferred.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string cmd = "jsd100.sys.power_up_input_mode\t" + ((int)_powerOnFormat).ToString();
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, cmd));
                    }
                }
            }
            get
            {
                return _powerOnFormat;
            }
        }

        /// <summary>
        /// The same list object for every Config instance.
        /// </summary>
        public ObservableCollection<Format.Formats> PowerOnFormats
        {
            get
            {
                return _powerOnFormats;
            }
        }

        public TheaterInfo TheaterInfo
        {
            get
            {
                return _theaterInfo;
            }
        }

        public NetworkInfo NetworkInfo
        {
            get
            {
                return _networkInfo;
            }
        }

        /// <summary>
        /// Null until AssignAuditorium has created the views.
        /// </summary>
        public ListCollectionView Formats
        {
            get
            {
                return _formatsView;
            }
        }

        public FormatCollection FormatsCol
        {
            get
            {
                return _formats;
            }
        }

        public ListCollectionView Channels
        {
            get
            {
                return _channelView;
            }
        }

        public ChannelCollection ChannelsCol
        {
            get
            {
                return _channels;
            }
        }

        public Channel SelectedChannel
        {
            get
            {
                // Note this works only due to the fact that ListCollectionView.GetDefaultView() always returns the same
                // instance, so CurrentItem is at the updated selected index
                ListCollectionView view = CollectionViewSource.GetDefaultView(_channels) as ListCollectionView;

                // Returns the entry at the current channel's id minus one rather than the view
                // item, relying on positions in _channels matching channel ids.
                Channel c = view.CurrentItem as Channel;
                int idx = (int)c.ChannelId;

                return _channels[idx - 1];
            }
        }

        public CrossoverCollection CrossoverCol
        {
            get
            {
                return _crossovers;
            }
        }

        public Crossover SelectedCrossover
        {
            get
            {
                // Note this works only due to the fact that ListCollectionView.GetDefaultView() always returns the same
                // instance, so CurrentItem is at the updated selected index
                ListCollectionView view = CollectionViewSource.GetDefaultView(_channels) as ListCollectionView;
                Channel c = view.CurrentItem as Channel;
                int idx = (int)c.ChannelId;

                // Raised from inside the getter so the availability binding refreshes together
                // with the crossover.
                RaisePropertyChanged("SelectedChannelCrossoverAvailable");

                return _crossovers[idx - 1];
            }
        }

        public bool SelectedChannelCrossoverAvailable
        {
            get
            {
                // Note this works only due to the fact that ListCollectionView.GetDefaultView() always returns the same
                // instance, so CurrentItem is at the updated selected index
                ListCollectionView view = CollectionViewSource.GetDefaultView(_channels) as ListCollectionView;
                Channel c = view.CurrentItem as Channel;

                // Read from the current channel item itself.
                return c.ChannelXoverAvail;
            }
        }

        /// <summary>
        /// Don't know how to get an index into the readonly crossover collection and the internal structure is
        /// subject to change so just create an accessor.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public Crossover GetChannelCrossover( Channel.Channels channel)
        {
            // Position is the channel value minus one, matching the order in which crossovers are
            // added.
            return _crossovers[(int)channel - 1];
        }

        public CrossoverBand GetLFECrossoverLowBand
        {
            get
            {
                // The four LFE bands are positions 0 to 3 of the crossover at position 3.
                return _crossovers[3].BandCol[0];
            }
        }

        public CrossoverBand GetLFECrossoverMidBand
        {
            get
            {
                return _crossovers[3].BandCol[1];
            }
        }

        public CrossoverBand GetLFECrossoverHighBand
        {
            get
            {
                return _crossovers[3].BandCol[2];
            }
        }


        public CrossoverBand GetLFECrossoverExBand
        {
            get
            {
                return _crossovers[3].BandCol[3];
            }
        }
  
        public Array EQs
        {
            get
            {
                // Returns the grid itself, so callers reading or writing cells change this
                // configuration's EQs directly.
                return _newEQs;
            }
        }

        public EQ SelectedEQ
        {
            get
            {
                ListCollectionView viewFormat = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;
                ListCollectionView viewChannel = CollectionViewSource.GetDefaultView(_channels) as ListCollectionView;

                Channel c = viewChannel.CurrentItem as Channel;
                Format fmt = viewFormat.CurrentItem as Format;

                // Row is the current channel's id minus one and column the current format's EQ
                // set; both views need a current item.
                int idx1 = (int)c.ChannelId;

                int idx2 = (int)fmt.EQSet;

                return _newEQs.GetValue(idx1 - 1, idx2) as EQ;
            }
        }

        public EQ GetSelectedChannelEQ(Channel.Channels channel)
        {
            ListCollectionView viewFormat = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;

            Format fmt = viewFormat.CurrentItem as Format;

            // Row from the given channel, column from the current format's EQ set.
            int chnlIndx = (int)channel - 1;

            int setIndx = (int)fmt.EQSet;

            return _newEQs.GetValue(chnlIndx, setIndx) as EQ;
        }

        public int CurrentEqSetNumber
        {
            get
            {
                ListCollectionView viewFormat = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;

                Format fmt = viewFormat.CurrentItem as Format;

                return (int)fmt.EQSet;
            }
        }

        public double getSelectedEqSetGain(int chnl)
        {
            // chnl is one-based, e.g. 1 reads row 0 in the current format's EQ set.
            chnl -=1;
            ListCollectionView viewFormat = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;

            Format fmt = viewFormat.CurrentItem as Format;

            int setIndx = (int)fmt.EQSet;

            EQ eq = _newEQs.GetValue(chnl, setIndx) as EQ;

            return eq.Gain;
        }

        public void setSelectedEqSetGain(int chnl, double gain)
        {
            chnl -= 1;
            ListCollectionView viewFormat = CollectionViewSource.GetDefaultView(_formats) as ListCollectionView;

            Format fmt = viewFormat.CurrentItem as Format;

            int setIndx = (int)fmt.EQSet;

            EQ eq = _newEQs.GetValue(chnl, setIndx) as EQ;
            // The gain is changed on the EQ object in place; SetValue stores the same reference
            // back.
            eq.Gain = gain;
            _newEQs.SetValue(eq, chnl, setIndx);
        }

        public double GetEqSetGain(int chnl, int set)
        {
            // chnl is one-based but set is the raw column, e.g. (1, 0) reads row 0, column 0.
            chnl -= 1;
            EQ eq = _newEQs.GetValue(chnl, set) as EQ;
            return eq.Gain;
        }

        public void SetEqSetGain(int chnl, int set, double gain)
        {
            chnl -= 1;

            EQ eq = _newEQs.GetValue(chnl, set) as EQ;

            eq.Gain = gain;
            _newEQs.SetValue(eq, chnl, set);
        }

        public double Headroom
        {
            get
            {
                return _headroom;
            }
            set
            {
                if (value != _headroom)
                {
                    // On a change both headroom bindings refresh, _unitHeadroom is recomputed, and
                    // it is sent when connected and not deferred.
                    _headroom = value;
                    RaisePropertyChanged("Headroom");
                    RaisePropertyChanged("HeadroomBtnText");

                    _unitHeadroom = _headroom.ToUnitLong();

                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        // not in the process of loading the config
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, "jsd100.sys.headroom\t" + _unitHeadroom.ToString()));
                    }
                }
            }
        }

        public string HeadroomBtnText
        {
            get
            {
                // The caption is the negation of -20 plus the headroom: for headroom -6, (-20 +
                // -6) * -1 = 26, giving "26 dB".
                double tLev = -20;
                tLev += Headroom;
                tLev *= (-1);

                return tLev.ToString() + " dB";
            }
        }

        public ChannelConfiguration ChannelConfig
        {
            get
            {
                return _channelConfig;
            }
            set
            {
                if (value != _channelConfig)
                {
                    _channelConfig = value;

                    // Applied locally before the bindings are raised and the command is sent, so
                    // channel activity and crossover mode are already updated when listeners run.
                    SetActiveChannels();

                    RaisePropertyChanged("ChannelConfig");
                    RaisePropertyChanged("ChnlConfigBtnText");

                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.channel_config\t";
                         strCmd += _channelConfig.ToChannelConfig();

                        // not in the process of loading the config
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand( new JSDCommand(_auditorium.Connection, strCmd));
                    }
                }
            }
        }

        public string ChnlConfigBtnText
        {
            get
            {
                return _chnlConfigBtnText;
            }
            set
            {
                // Only stores and notifies; it does not change ChannelConfig, though
                // AssignAuditorium reads this text to choose the configuration on load.
                if (value != _chnlConfigBtnText)
                {
                    _chnlConfigBtnText = value;
                    RaisePropertyChanged("ChnlConfigBtnText");
                }
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                // Plain flag with no change notification; Save clears it.
                if (value != _isDirty)
                {
                    _isDirty = value;
                }
            }
        }

        public ObservableCollection<AesOutputSampleRates> AesOutputSampleRatesCol
        {
            get { return _aesOutputSampleRatesCol; }
        }

        public AesOutputSampleRates AesOutputSampleRateSel
        {
            get
            {
                return _aesOutputSampleRate;
            }
            set
            {
                // Sent through ToAesSampleRate when connected and not deferred;
                // GetAesOutputSampleRateResp writes the field directly, so a reply is not echoed
                // back.
                if (value != _aesOutputSampleRate)
                {
                    _aesOutputSampleRate = value;
                    RaisePropertyChanged("AesOutputSampleRateSel");

                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.output_aes_ksps\t";
                        strCmd += _aesOutputSampleRate.ToAesSampleRate();

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                }
            }
        }

        public bool AesOutputSampleRateAvail
        {
            get
            {
                // True only for AES_EBU and Iosono boards; ExchangeDeviceParams raises it after
                // each exchange.
                return ((_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU) ||
                     (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono));
            }


        }

        private void GetNtpResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count == 0 || cmd.Result[0].Length <= 6 || cmd.Result[0] == "0.0.0.0" )
            {
                NtpEnable = false;
                return;
            }
            NtpIpAddress = cmd.Result[0];
            NtpEnable = true;

        }

        public string NtpIpAddress
        {
            get
            {
                return _ntpIpAddress;
            }
            set
            {
                if (_ntpIpAddress != value)
                {
                    _ntpIpAddress = value;
                    RaisePropertyChanged("NtpIpAddress");
                }
            }
        }

        public bool NtpEnable
        {
            get
            {
                return _ntpEnable;
            }
            set
            {
                if (_ntpEnable != value)
                {
                    if (value == false)
                        SetNtpAddressCommand("0.0.0.0");
                    else
                        SetNtpAddressCommand(_ntpIpAddress);


                    _ntpEnable = value;
                    RaisePropertyChanged("NtpEnable");
                }
            }
        }

        public void SetNtpAddress()
        {
            // Sends the stored address whatever _ntpEnable holds.
            SetNtpAddressCommand(_ntpIpAddress);
        }

        /// <summary>
        /// Waits for the reply, logs a timeout, and logs any exception as an unrecognized command
        /// instead of throwing; does nothing while disconnected.
        /// </summary>
        public void SetNtpAddressCommand(string ipAddress)
        {
            if (_auditorium.Connection.Connected)
            {
                string strCmd = "jsd100.sys.ntp\t" + ipAddress;

                try
                {
                    JSDCommand jsdCmd = new JSDCommand(_auditorium.Connection, strCmd);

                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdCmd);

                    if (!jsdCmd.WaitForResponse())
                    {
                        JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandResponseTimeout, jsdCmd.ToCommandString().TrimEnd('\r')));
                        return;
                    }
                }
                catch
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.CommandNotRecognized, "jsd100.sys.ntp"));
                }
            }
        }


        public bool NtpTimeAvail
        {
            get
            {
                // True for any output board other than Default, matching the board checks in
                // ExchangeDeviceParams.
                return (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default);
            }
        }



        /// <summary>
        /// SNMP trap section.
        /// </summary>
        private void GetSNMPCommunityWriteResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                // The first result is stored as is in the field, so the reply is not sent back to
                // the unit.
                _snmpCommunityWrite = cmd.Result[0];
                RaisePropertyChanged("SNMP_CommunityWrite");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }

        private void GetSNMPCommunityReadResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                _snmpCommunityRead = cmd.Result[0];
                RaisePropertyChanged("SNMP_CommunityRead");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }

        public string SNMP_CommunityWrite
        {
            get
            {
                return _snmpCommunityWrite;
            }
            set
            {
                if (value != _snmpCommunityWrite)
                {
                    _snmpCommunityWrite = value;
                    // Each SNMP setter sends its jsd100.sys.snmp.* command with the new text after
                    // a tab, only when connected and not deferred.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.snmp.community.write\t" + _snmpCommunityWrite;

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                    RaisePropertyChanged("SNMP_CommunityWrite");
                }
            }
        }

        public string SNMP_CommunityRead
        {
            get
            {
                return _snmpCommunityRead;
            }
            set
            {
                if (value != _snmpCommunityRead)
                {
                    _snmpCommunityRead = value;
                    RaisePropertyChanged("SNMP_CommunityRead");

                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.snmp.community.read\t" + _snmpCommunityRead;

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                }
            }
        }

        private void GetSNMPContactReadResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                _snmpContact = cmd.Result[0];
                RaisePropertyChanged("SNMP_Contact");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }

        public string SNMP_Contact
        {
            get
            {
                return _snmpContact;
            }
            set
            {
                if (value != _snmpContact)
                {
                    _snmpContact = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.snmp.contact\t" + _snmpContact;

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                    RaisePropertyChanged("SNMP_Contact");
                }
            }
        }


        private void GetSNMPDescriptionReadResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                _snmpDescription = cmd.Result[0];
                RaisePropertyChanged("SNMP_Description");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }


        public string SNMP_Description
        {
            get
            {
                return _snmpDescription;
            }
            set
            {
                if (value != _snmpDescription)
                {
                    _snmpDescription = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.snmp.description\t" + _snmpDescription;

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                    RaisePropertyChanged("SNMP_Description");
                }
            }
        }


        private void GetSNMPLocationReadResp(JSDCommand cmd)
        {
            // validate response
            if (cmd.Result.Count != 0)
            {
                _snmpLocation = cmd.Result[0];
                RaisePropertyChanged("SNMP_Location");
            }
            else
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    "", cmd.ToCommandString().TrimEnd('\r')));
            }
        }


        public string SNMP_Location
        {
            get
            {
                return _snmpLocation;
            }
            set
            {
                if (value != _snmpLocation)
                {
                    _snmpLocation = value;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        string strCmd = "jsd100.sys.snmp.location\t" + _snmpLocation;

                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection, strCmd));
                    }
                    RaisePropertyChanged("SNMP_Location");
                }
            }
        }

        public bool SNMP_Avail
        {
            get
            {
                // True for any output board other than Default; ExchangeDeviceParams raises it
                // after the SNMP step.
                return (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default);
            }
        }
        // end of SNMP trap



 
        private void SetActiveChannels()
        {
            // Sets channel activity and crossover mode from the configuration: positions 4, 5 and
            // 8 to 13 are switched per family, while 0 to 3, 6 and 7 are left alone. In each
            // family the plain member gives NoXover, Biamp gives Biamp and Triamp gives Triamp;
            // needs at least 14 channels.
            if (_channelConfig == ChannelConfiguration.Chnls5_1 ||
                 _channelConfig == ChannelConfiguration.Chnls5_1Biamp ||
                 _channelConfig == ChannelConfiguration.Chnls5_1Triamp)
            {
                ChannelsCol[4].Active = false; // Left Surround
                ChannelsCol[5].Active = false; // Right Surround
                ChannelsCol[8].Active = false; // Left Surround Back
                ChannelsCol[9].Active = false; // Right Surround Back
                ChannelsCol[10].Active = false; // Left High
                ChannelsCol[11].Active = false; // Right High
                ChannelsCol[12].Active = false; // Left Right Surrounds
                ChannelsCol[13].Active = false; // Right Right Surrounds
                if (_channelConfig == ChannelConfiguration.Chnls5_1Biamp)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Biamp;
                }
                else if (_channelConfig == ChannelConfiguration.Chnls5_1Triamp)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Triamp;
                }
                else
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
                }                
            }
            else if (_channelConfig == ChannelConfiguration.Stage ||
                      _channelConfig == ChannelConfiguration.Chnls7_1BiampStage ||
                      _channelConfig == ChannelConfiguration.Chnls7_1TriampStage)
            {
                // Stage family: positions 4 and 5 on, everything from 8 up off.
                ChannelsCol[4].Active = true; // Left Surround
                ChannelsCol[5].Active = true; // Right Surround
                ChannelsCol[8].Active = false; // Left Surround Back
                ChannelsCol[9].Active = false; // Right Surround Back
                ChannelsCol[10].Active = false; // Left High
                ChannelsCol[11].Active = false; // Right High
                ChannelsCol[12].Active = false; // Left Right Surrounds
                ChannelsCol[13].Active = false; // Right Right Surrounds
                if (_channelConfig == ChannelConfiguration.Chnls7_1TriampStage)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Triamp;
                }
                else if (_channelConfig == ChannelConfiguration.Chnls7_1BiampStage)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Biamp;
                }
                else
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
                }
            }
            else if (_channelConfig == ChannelConfiguration.Ex ||
                      _channelConfig == ChannelConfiguration.Chnls7_1TriampEx ||
                      _channelConfig == ChannelConfiguration.Chnls7_1BiampEx)
            {
                // Ex family: only 8 and 9 on among the switched positions.
                ChannelsCol[4].Active = false; // Left Surround
                ChannelsCol[5].Active = false; // Right Surround
                ChannelsCol[8].Active = true; // Left Surround Back
                ChannelsCol[9].Active = true; // Right Surround Back
                ChannelsCol[10].Active = false; // Left High
                ChannelsCol[11].Active = false; // Right High
                ChannelsCol[12].Active = false; // Left Right Surrounds
                ChannelsCol[13].Active = false; // Right Right Surrounds
                if (_channelConfig == ChannelConfiguration.Chnls7_1TriampEx)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Triamp;
                }
                else if (_channelConfig == ChannelConfiguration.Chnls7_1BiampEx)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Biamp;
                }
                else
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
                }
            }
            else if (_channelConfig == ChannelConfiguration.Chnls13_1 ||
                     _channelConfig == ChannelConfiguration.Chnls13_1Biamp ||
                      _channelConfig == ChannelConfiguration.Chnls13_1Triamp)
            {
                // 13.1 family: every switched position on.
                ChannelsCol[4].Active = true; // Left Surround
                ChannelsCol[5].Active = true; // Right Surround
                ChannelsCol[8].Active = true; // Left Surround Back
                ChannelsCol[9].Active = true; // Right Surround Back
                ChannelsCol[10].Active = true; // Left High
                ChannelsCol[11].Active = true; // Right High
                ChannelsCol[12].Active = true; // Left Right Surrounds
                ChannelsCol[13].Active = true; // Right Right Surrounds
                if (_channelConfig == ChannelConfiguration.Chnls13_1Biamp)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Biamp;
                }
                else if (_channelConfig == ChannelConfiguration.Chnls13_1Triamp)
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.Triamp;
                }
                else
                {
                    _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
                }
            }
            else
            {
                // A value outside the four families only resets the crossover mode; channel
                // activity is untouched.
                _crossovers.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
            }  

            // The caption is looked up by enum value, which is also where the constructor first
            // sets it.
            ChnlConfigBtnText = chnlConfigBtnText[(int)_channelConfig];

            // Back-surround availability follows position 8 and is pushed to every format by the
            // property setter.
            BackSurroundsItemsAvail = ChannelsCol[8].Active;

            // update format menu
            foreach (Format format in _formats)
            {
                // Every format gets LcRcSourceAvail true whatever the configuration.
                format.LcRcSourceAvail =   true ; 
            }
        }

        /// <summary>
        /// Copies band values between grid cells using zero-based rows and raw set columns, unlike
        /// the one-based gain helpers. The LFE parametric filter is copied only when both rows are
        /// the LFE row, and bands are matched by each band's Band value.
        /// </summary>
        public void CopyEqChnl(int EqSetDest, int ChnlDest, int EqSetSource, int ChnlSource)
        {
            Array Eqs = _auditorium.Config.EQs;

            EQ Src_eq = (EQ)Eqs.GetValue(ChnlSource, EqSetSource);
            EQ Dest_eq = (EQ)Eqs.GetValue(ChnlDest, EqSetDest);

            if ((ChnlSource == (int)Channel.Channels.LFE - 1) &&
                (ChnlDest == (int)Channel.Channels.LFE - 1))
            {
                ParametricEQ Src_peq = Src_eq.LFEParametric;
                ParametricEQ Dest_peq = Dest_eq.LFEParametric;

                Dest_peq.Freq = Src_peq.Freq;
                Dest_peq.Gain = Src_peq.Gain;
                Dest_peq.Q = Src_peq.Q;
            }

            foreach (EQBand band in Src_eq.Bands)
            {
                Dest_eq.Bands[(int)band.Band].Value = Src_eq.Bands[(int)band.Band].Value;
            }
        }

        public void CopyEqSet(int EqSetDest, int EqSetSource)
        {
            int channelCount;

            Array Eqs = _auditorium.Config.EQs;

            // On a Default board the first 10 rows are copied, otherwise CNT - 1 rows; the LFE row
            // also copies its parametric filter.
            if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default )
            {
                channelCount = 10;
            }
            else
            {
                channelCount = (int)Channel.Channels.CNT -1;
            }
 
           for (int chanl = 0; chanl < channelCount; chanl++)
            {
                EQ Src_eq = (EQ)Eqs.GetValue(chanl, EqSetSource);
                EQ Dest_eq = (EQ)Eqs.GetValue(chanl, EqSetDest);

                if (chanl == (int)Channel.Channels.LFE - 1)
                {
                    ParametricEQ Src_peq = Src_eq.LFEParametric;
                    ParametricEQ Dest_peq = Dest_eq.LFEParametric;

                    Dest_peq.Freq = Src_peq.Freq;
                    Dest_peq.Gain = Src_peq.Gain;
                    Dest_peq.Q = Src_peq.Q;
                }

                foreach (EQBand band in Src_eq.Bands)
                {
                    Dest_eq.Bands[(int)band.Band].Value = Src_eq.Bands[(int)band.Band].Value;
                }
            }
        }

        public string SpkrLibFilePathName
        {
            get { return _spkrLibFileName; }
            set
            {
                if (value != _spkrLibFileName)
                {
                    _spkrLibFileName = value;
                    // Notifies SpkrLibFileName, the derived short name, rather than this
                    // property's own name.
                    RaisePropertyChanged("SpkrLibFileName");
                }
            }
        }

        public string SpkrLibFileName
        {
            get 
            {
                // Returns the text after the last backslash, e.g. "dir\file.lib" gives "file.lib";
                // with no backslash LastIndexOf is -1 and the whole string is returned.
                int lastBackSlashIndex = _spkrLibFileName.LastIndexOf('\\');
                return _spkrLibFileName.Substring(lastBackSlashIndex + 1);

            }
        }

        public void CrossoverCoypyAll()
        {
            // Copies the selected channel's first three crossover bands to each channel from Left
            // to RS, skipping itself and LFE.
            Channel selectedChannel = SelectedChannel;
            Channel.Channels Source = selectedChannel.ChannelId;

            // Copy selected channel to all main channels
            for (Channel.Channels Dest = Channel.Channels.Left; Dest <= Channel.Channels.RS; Dest++)
            {
                if (Source != Dest && Dest != Channel.Channels.LFE)
                {
                    CrossoverCopy(Source, Dest);
                }
            }
        }

        public void CrossoverCopy(Channel.Channels Source, Channel.Channels Dest)
        {
            // Only bands 0 to 2 are copied; band 3 of the destination stays as it was. Positions
            // are the channel value minus one.
            CrossoverBandCopy(_crossovers[(int)Source - 1].BandCol[0], _crossovers[(int)Dest - 1].BandCol[0]);
            CrossoverBandCopy(_crossovers[(int)Source - 1].BandCol[1], _crossovers[(int)Dest - 1].BandCol[1]);
            CrossoverBandCopy(_crossovers[(int)Source - 1].BandCol[2], _crossovers[(int)Dest - 1].BandCol[2]);
        }

        private void CrossoverBandCopy(CrossoverBand srcBand, CrossoverBand destBand)
        {
            // Copies filter frequencies, gain, delay, three parametric sections and the HEQ and
            // SEQ pairs, each through the destination's setters.
            destBand.LPFreq = srcBand.LPFreq;
            destBand.HPFreq = srcBand.HPFreq;
            destBand.Gain = srcBand.Gain;
            destBand.Delay = srcBand.Delay;

            destBand.PEQFreq_1 = srcBand.PEQFreq_1;
            destBand.PEQQ_1 = srcBand.PEQQ_1;
            destBand.PEQGain_1 = srcBand.PEQGain_1;

            destBand.PEQFreq_2 = srcBand.PEQFreq_2;
            destBand.PEQQ_2 = srcBand.PEQQ_2;
            destBand.PEQGain_2 = srcBand.PEQGain_2;

            destBand.PEQFreq_3 = srcBand.PEQFreq_3;
            destBand.PEQQ_3 = srcBand.PEQQ_3;
            destBand.PEQGain_3 = srcBand.PEQGain_3;

            destBand.HEQFreq = srcBand.HEQFreq;
            destBand.HEQGain = srcBand.HEQGain;

            destBand.SEQFreq = srcBand.SEQFreq;
            destBand.SEQGain = srcBand.SEQGain;
        }


        public bool BackSurroundsItemsAvail
        {
            get
            {
                // The getter reads position 8 directly; the setter stores nothing here and only
                // pushes the value to every format.
                return ChannelsCol[8].Active;
            }
            set
            {
                foreach (Format format in _formats)
                {
                    format.BackSurroundsAvail = value;
                }
            }
        }

        /// <summary>
        /// Lets a configuration file build only the model's own types, arrays of them and the
        /// lists that hold them, so a file from elsewhere can construct no other type.
        /// </summary>
        private class ConfigFileBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The assembly-qualified name is resolved with throwOnError true, so an unknown
                // type fails here; a resolved type outside the allowed set raises
                // SerializationException, which Load reports and turns into a null result.
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsConfigType(type))
                    throw new SerializationException(String.Format("'{0}' is not part of a configuration file.", typeName));
                return type;
            }

            private static bool IsConfigType(Type type)
            {
                // Arrays are judged by element type, so an EQ grid passes when EQ does.
                if (type.IsArray)
                    return IsConfigType(type.GetElementType());
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // Generic types pass only as List<>, ObservableCollection<> or a type nested
                    // in ObservableCollection<>, and only when every type argument passes too,
                    // e.g. ObservableCollection<AesOutputSampleRates> passes because that enum is
                    // nested in Config.
                    return (definition == typeof(List<>) || definition == typeof(ObservableCollection<>) || definition.DeclaringType == typeof(ObservableCollection<>))
                        && type.GetGenericArguments().All(IsConfigType);
                }
                // Any other type passes only when it lives in Config's own assembly.
                return type.Assembly == typeof(Config).Assembly;
            }
        }
    }
}
