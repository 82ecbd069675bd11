/*
 * Holds the settings of one audio input format of a JSD100 unit, keeps them in step with the
 * device and exposes them to data binding. ExchangeDeviceParams either pushes every setting to the
 * unit or reads each back, sending one tab-separated "jsd100.sys.*" command at a time and blocking
 * on each reply. UpdateDelta re-reads only the settings flagged in a bit mask. Each public setter
 * raises change notification and, unless the config defers updates or the connection is down,
 * dispatches its own command without waiting. Every device call goes through the Auditorium given
 * to AssignAuditorium, so that must happen before any device call, including after
 * deserialization.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One instance per Formats member; setting fields are serialized, while the auditorium link,
    /// selection, error flag and change counter are marked NonSerialized and start empty or at
    /// their initializer-free defaults after deserialization.
    /// </summary>
    [Serializable]
    public class Format : BindableObject
    {
        #region Enums

        /// <summary>
        /// Stereo decode modes; the device exchanges them as their integer values 0 to 3, which is
        /// the range GetAudioDecodeResp accepts.
        /// </summary>
        public enum AudioDecodes
        {
            L_R,
            L_C_R,
            SIMPLE_MATRIX,
            ACTIVE_MATRIX
        }

        public enum BSSources
        {
            EX,
            CH_7_8,
            AES_11_12,
            LS_RS
        }

        public enum BypassSources
        {
            Analog,
            AESEBU,
            SPDIF1,
            SPDIF2,
            SPDIF3,
            NS1,
            NS2,
            NS3,
            Aux
        }

        public enum FaderPresets
        {
            Disabled,
            Enabled,
            Off
        }

        /// <summary>
        /// Numbering starts at 1, and the integer value is the format id placed after each command
        /// name sent to the unit. FormatUser1 and FormatUser2 sit between the digital and analog
        /// members; unlike the others they carry a separately chosen InputType.
        /// </summary>
        public enum Formats
        {
            FormatDig1 = 1,
            FormatDig2,
            FormatDig3,
            FormatDig4,
            FormatUser1,
            FormatUser2,
            FormatAnalog1,
            FormatAnalog2,
            FormatAnalog3,
            FormatAnalog4,
            LastSelected = 255
        }

        public enum HIVISources
        {
            LRC_CH_8,
            LRC_AES_16,
            CH_7_8,
            AES_15_16
        }

        public enum LcRcSources
        {
            CH_7_8,
            L_R_C,
            LRC_LP,
            Silent
        }

        public enum MicPhases
        {
            Center,
            Surrounds
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Not serialized, so it stays null after deserialization until AssignAuditorium is called
        /// again.
        /// </summary>
        [NonSerialized]
        Auditorium _auditorium;
        [NonSerialized]
        bool _selected;
        /// <summary>
        /// Fixed at construction; no setter changes it, so every command this instance sends uses
        /// the same format id.
        /// </summary>
        Formats _format;
        bool _enablePreset;
        /// <summary>
        /// Each setting measured in units is kept twice: the double used by bindings and the long
        /// unit value sent to and read from the device.
        /// </summary>
        double _presetLevel;
        long _unitPresetLevel;
        double _inputDelay;
        long _unitInputDelay;
        bool _inputTrimAvail = false;
        double _inputTrim;
        long _unitInputTrim;
        /// <summary>
        /// Option lists are static, so all instances share one collection per list, filled once by
        /// the static constructor.
        /// </summary>
        static ObservableCollection<BSSources> _bsSources;
        BSSources _bsSource;
        static ObservableCollection<LcRcSources> _LcRcSoures;
        LcRcSources _LcRcSource;
        static ObservableCollection<HIVISources> _hiviSources;
        HIVISources _hiviSource;
        static ObservableCollection<AudioDecodes> _audioDecodes;
        AudioDecodes _audioDecode;
        static ObservableCollection<FaderPresets> _faderPresets;
        FaderPresets _faderPreset;
        bool _inputTypeAvail = false;
        static ObservableCollection<Formats> _inputs;
        Formats _inputType;
        bool _micPhaseAvail = false;
        static ObservableCollection<MicPhases> _micphases;
        /// <summary>
        /// Static, so the mic phase is shared by every Format instance; the MicPhase setter and
        /// GetMainAudioResp therefore change it for all formats at once.
        /// </summary>
        static MicPhases _micPhase;
        EQ.EQSetType _eqSet;
        string[] _eqSetNames;
        BypassSources _bypassSource;
        string _inputName;
        /// <summary>
        /// Incremented each time EQSetInputNameChange is reassigned, giving a new string every time
        /// so bindings see a change.
        /// </summary>
        [NonSerialized]
        int _changeCount = 0;
        bool _iosonoMode;
        [NonSerialized]
        bool _aesError;
        [NonSerialized]
        string _change = " ";

        #endregion

        #region Static Constructor

        /// <summary>
        /// Fills the shared option lists. The order added here is the order shown to users, which
        /// for BS and HIVI sources differs from enum order.
        /// </summary>
        static Format()
        {
            _inputs = new ObservableCollection<Formats>();
            // Walks FormatDig1 through FormatAnalog4 and skips both user formats, so InputTypeCol
            // holds eight entries; a user format can never choose another user format as its input
            // type.
            for (Formats fmt = Formats.FormatDig1; fmt <= Formats.FormatAnalog4; ++fmt)
            {
                if (fmt != Formats.FormatUser1 && fmt != Formats.FormatUser2)
                {
                    _inputs.Add(fmt);
                }
            }
            _LcRcSoures = new ObservableCollection<LcRcSources>();
            _LcRcSoures.Add(LcRcSources.CH_7_8);
            _LcRcSoures.Add(LcRcSources.L_R_C);
            _LcRcSoures.Add(LcRcSources.LRC_LP);
            _LcRcSoures.Add(LcRcSources.Silent);
            _bsSources = new ObservableCollection<BSSources>();
            _bsSources.Add(BSSources.LS_RS);
            _bsSources.Add(BSSources.EX);
            _bsSources.Add(BSSources.CH_7_8);
            _bsSources.Add(BSSources.AES_11_12);
            _hiviSources = new ObservableCollection<HIVISources>();
            _hiviSources.Add(HIVISources.LRC_CH_8);
            _hiviSources.Add(HIVISources.CH_7_8);
            _hiviSources.Add(HIVISources.LRC_AES_16);
            _hiviSources.Add(HIVISources.AES_15_16);
            _audioDecodes = new ObservableCollection<AudioDecodes>();
            _audioDecodes.Add(AudioDecodes.L_R);
            _audioDecodes.Add(AudioDecodes.L_C_R);
            _audioDecodes.Add(AudioDecodes.SIMPLE_MATRIX);
            _audioDecodes.Add(AudioDecodes.ACTIVE_MATRIX);
            _micphases = new ObservableCollection<MicPhases>();
            _micphases.Add(MicPhases.Center);
            _micphases.Add(MicPhases.Surrounds);
            _micPhase = MicPhases.Center;
            _faderPresets = new ObservableCollection<FaderPresets>();
            _faderPresets.Add(FaderPresets.Disabled);
            _faderPresets.Add(FaderPresets.Enabled);
            _faderPresets.Add(FaderPresets.Off);

        }

        #endregion

        #region Public Constructor

        /// <summary>
        /// Builds the defaults for one format: fader preset disabled at level 7.0, zero input
        /// delay, EQ set 1, and per-format input type, bypass source, input name and availability
        /// flags.
        /// </summary>
        public Format(Formats format)
        {
            _format = format;
            _faderPreset = FaderPresets.Disabled;
            _presetLevel = 7.0;
            // Uses the same ToUnitLong(1) conversion as the PresetLevel setter, so both values of
            // the pair start in step.
            _unitPresetLevel = _presetLevel.ToUnitLong(1);
            // Reads _format through FormatType, which is already assigned above. Dig4 and Analog1
            // default to LS_RS; every other format defaults to EX unless the user-format branch
            // below overrides it.
            if (FormatType == Formats.FormatDig4 || FormatType == Formats.FormatAnalog1)
            {
                _bsSource = BSSources.LS_RS;
            }
            else
            {
                _bsSource = BSSources.EX;
            }
            _hiviSource = HIVISources.LRC_CH_8;
            _LcRcSource = LcRcSources.L_R_C;
            _inputDelay = 0.0;
            _unitInputDelay = _inputDelay.ToUnitLong(0);
            _eqSet = EQ.EQSetType.EQSet1;
            // User formats default to the Dig4 input, and they are the only formats where
            // InputTypeAvail is true, so only they let users choose the input. User1 ends with
            // AES_11_12 and User2 with LS_RS, replacing the EX set just above.
            if (format == Formats.FormatUser1 || format == Formats.FormatUser2)
            {
                _inputType = Formats.FormatDig4;
                _inputTypeAvail = true;
                if (format == Formats.FormatUser1)
                {
                    _bsSource = BSSources.AES_11_12;
                }
                else
                {
                    _bsSource = BSSources.LS_RS;
                }
            }
            else
            {
                _inputType = format;
            }
            // Only Analog2, Analog3 and Analog4 expose input trim; only Analog4 exposes mic phase.
            if (format == Formats.FormatAnalog2 ||
                    format == Formats.FormatAnalog3 ||
                    format == Formats.FormatAnalog4)
            {
                _inputTrimAvail = true;
            }
            if (format == Formats.FormatAnalog4)
            {
                _micPhaseAvail = true;
            }
            // Analog2 and Analog3 start with plain L_R decode; all other formats start with
            // ACTIVE_MATRIX.
            if (format == Formats.FormatAnalog2 || format == Formats.FormatAnalog3)
            {
                _audioDecode = AudioDecodes.L_R;
            }
            else
            {
                _audioDecode = AudioDecodes.ACTIVE_MATRIX;
            }
            // Bypass sources here match what GetBypassAudioResp expects for each format, apart
            // from Analog2, whose expected source there also depends on input trim. User formats
            // start at AESEBU, matching their default Dig4 input.
            switch (format)
            {
                case Formats.FormatDig1:
                    _bypassSource = BypassSources.SPDIF1;
                    _inputName = "COAX1";
                    break;
                case Formats.FormatDig2:
                    _bypassSource = BypassSources.SPDIF2;
                    _inputName = "COAX2";
                    break;
                case Formats.FormatDig3:
                    _bypassSource = BypassSources.SPDIF3;
                    _inputName = "TOSLINK";
                    break;
                case Formats.FormatDig4:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "Digital 16";
                    break;
                case Formats.FormatUser1:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "Digital 7.1";
                    break;
                case Formats.FormatUser2:
                    _bypassSource = BypassSources.AESEBU;
                    _inputName = "USER 2";
                    break;
                case Formats.FormatAnalog1:
                    _bypassSource = BypassSources.Analog;
                    _inputName = "Analog 8";
                    break;
                case Formats.FormatAnalog2:
                    _bypassSource = BypassSources.NS1;
                    _inputName = "NON/SYNC";
                    break;
                case Formats.FormatAnalog3:
                    _bypassSource = BypassSources.Aux;
                    _inputName = "AUX";
                    break;
                case Formats.FormatAnalog4:
                    _bypassSource = BypassSources.Aux;
                    _inputName = "MIC";
                    break;
            }
            // Four names, one per EQ set; EQSetInputName indexes this array by the integer value
            // of _eqSet.
            _eqSetNames = new string[] { "Set 1", "Set 2", "Set 3", "Set 4" };
            _iosonoMode = false;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Must be called before any member that reaches the device or the config, since those
        /// dereference _auditorium without a null check.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// With send true, appends the local values to each command and ignores replies; with send
        /// false, sends just the command name and format id and parses each reply into the fields.
        /// Each command is dispatched and then waited on before the next, so the order matters:
        /// main_audio_source is read first and input_trim before bypass_audio_source, because
        /// GetBypassAudioResp judges the bypass reply from _inputType and _inputTrim. A command
        /// whose response wait fails is skipped and the loop of commands continues.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            // Restores the default set names when the array is null, so EQSetInputName and the
            // eq_set reply handling have names to show.
            if (_eqSetNames == null)
            {
                _eqSetNames = new string[] { "Set 1", "Set 2", "Set 3", "Set 4" };
            }
            // Example: for FormatDig2 the base string is "jsd100.sys.main_audio_source\t2"; when
            // sending, a tab and the encoded source follow.
            string cmdstr = "jsd100.sys.main_audio_source" + "\t" + ((int)_format).ToString();
            if (send)
            {
                // User formats send their chosen input type; fixed formats send themselves, both
                // combined with the shared mic phase.
                if (_format == Formats.FormatUser1 || _format == Formats.FormatUser2)
                {
                    cmdstr += "\t" + MyExtensions.ToMainAudioSource(_inputType, _micPhase);
                }
                else
                {
                    cmdstr += "\t" + MyExtensions.ToMainAudioSource(_format, _micPhase);
                }
            }
            // Each command is bound to the auditorium connection and routed through the shared
            // IOCP dispatcher of JSDDataSource.
            JSDCommand mainAudioCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(mainAudioCmd);
            if (mainAudioCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetMainAudioResp(mainAudioCmd);
                }
            }
            cmdstr = "jsd100.sys.fader_preset_enable" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + ((int)_faderPreset).ToString();
                cmdstr += "\t" + _unitPresetLevel.ToString();
            }
            JSDCommand faderPresetCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(faderPresetCmd);
            if (faderPresetCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetFaderPresetResp(faderPresetCmd);
                }
            }
            cmdstr = "jsd100.sys.sync_delay" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + _unitInputDelay.ToString();
            }
            JSDCommand syncDelayCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(syncDelayCmd);
            if (syncDelayCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetSyncDelayResp(syncDelayCmd);
                }
            }
            cmdstr = "jsd100.sys.input_name" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + _inputName;
            }
            JSDCommand inputNameCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(inputNameCmd);
            if (inputNameCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetInputNameResp(inputNameCmd);
                }
            }
            cmdstr = "jsd100.sys.input_trim" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + _unitInputTrim.ToString();
            }
            JSDCommand inputTrimCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(inputTrimCmd);
            if (inputTrimCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetInputTrimResp(inputTrimCmd);
                }
            }
            cmdstr = "jsd100.sys.bs_source" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + _bsSource.ToBSSource();
            }
            JSDCommand bsSourceCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(bsSourceCmd);
            if (bsSourceCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetBSSourceResp(bsSourceCmd);
                }
            }
            // LcRc source exists only when the unit has a non-default output board; otherwise the
            // command is neither sent nor read.
            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
            {
                cmdstr = "jsd100.sys.lcrc_source" + "\t" + ((int)_format).ToString();
                if (send)
                {
                    cmdstr += "\t" + _LcRcSource.ToLcRcSource();
                }
                JSDCommand lcRcSourceCmd = new JSDCommand(_auditorium.Connection, cmdstr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(lcRcSourceCmd);
                if (lcRcSourceCmd.WaitForResponse())
                {
                    if (!send)
                    {
                        GetLcRcSourceResp(lcRcSourceCmd);
                    }
                }
            }
            // Raised even when the lcrc block is skipped, so bindings re-evaluate LcRcSourceAvail
            // after every exchange.
            RaisePropertyChanged("LcRcSourceAvail");
            cmdstr = "jsd100.sys.hivi_source" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + ((int)_hiviSource).ToString();
            }
            JSDCommand hiviCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(hiviCmd);
            if (hiviCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetHIVISourceResp(hiviCmd);
                }
            }
            cmdstr = "jsd100.sys.eq_set" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + ((int)EQSet).ToString();
            }
            JSDCommand eqCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(eqCmd);
            if (eqCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetEQSetResp(eqCmd);
                }
            }
            cmdstr = "jsd100.sys.bypass_audio_source" + "\t" + ((int)_format).ToString();
            if (send)
            {
                cmdstr += "\t" + _bypassSource.ToBypassSource();
            }
            JSDCommand bypassCmd = new JSDCommand(_auditorium.Connection, cmdstr);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(bypassCmd);
            if (bypassCmd.WaitForResponse())
            {
                if (!send)
                {
                    GetBypassAudioResp(bypassCmd);
                }
            }
            // Stereo decode is exchanged only when MainPicVer is at least 110705, the same test
            // AudioDecodeAvail uses.
            if (_auditorium.UnitControl.MainPicVer >= 110705)
            {
                cmdstr = "jsd100.sys.stereo_decode" + "\t" + ((int)_format).ToString();
                if (send)
                {
                    cmdstr += "\t" + ((int)_audioDecode).ToString();
                }
                JSDCommand decodeCmd = new JSDCommand(_auditorium.Connection, cmdstr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(decodeCmd);
                if (decodeCmd.WaitForResponse())
                {
                    if (!send)
                    {
                        GetAudioDecodeResp(decodeCmd);
                    }
                }
            }
            RaisePropertyChanged("AudioDecodeAvail");
            // Iosono mode is exchanged only with an Iosono output board, and is sent as "1" or
            // "0".
            if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono)
            {
                cmdstr = "jsd100.sys.iosono" + "\t" + ((int)_format).ToString();
                if (send)
                {
                    cmdstr += "\t" + (_iosonoMode ? "1" : "0");
                }
                JSDCommand iosonoCmd = new JSDCommand(_auditorium.Connection, cmdstr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(iosonoCmd);
                if (iosonoCmd.WaitForResponse())
                {
                    if (!send)
                    {
                        GetIosonoResp(iosonoCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads from the device only the settings whose bits are set in delta: 64 fader preset,
        /// 2048 input trim, 16 EQ set, 1024 input name, 2 BS source. Example: delta 18 (16 | 2)
        /// reads eq_set then bs_source. Queries run in the fixed order shown, not bit order, and a
        /// failed wait returns at once, so later flagged settings are left unread.
        /// </summary>
        internal void UpdateDelta(long delta)
        {
            JSDCommand cmd;
            if ((delta & 64L) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection,
                    "jsd100.sys.fader_preset_enable" + "\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) return;
                GetFaderPresetResp(cmd);
            }
            if ((delta & 2048L) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection,
                    "jsd100.sys.input_trim" + "\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) return;
                GetInputTrimResp(cmd);
            }
            if ((delta & 16L) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection,
                    "jsd100.sys.eq_set" + "\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) return;
                GetEQSetResp(cmd);
            }
            if ((delta & 1024L) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection,
                    "jsd100.sys.input_name" + "\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) return;
                GetInputNameResp(cmd);
            }
            if ((delta & 2L) != 0)
            {
                cmd = new JSDCommand(_auditorium.Connection,
                    "jsd100.sys.bs_source" + "\t" + ((int)_format).ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (!cmd.WaitForResponse()) return;
                GetBSSourceResp(cmd);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Accepts 0 to 3. On a failed parse or out-of-range value a message is logged, yet the
        /// value is still cast and stored; a failed TryParse leaves 0, which gives L_R.
        /// </summary>
        private void GetAudioDecodeResp(JSDCommand cmd)
        {
            int doReturn;
            if (!int.TryParse(cmd.Result[0].Trim(), out doReturn) || doReturn < 0 || doReturn > 3)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _audioDecode = (AudioDecodes)doReturn;
            RaisePropertyChanged("AudioDecodeSel");
        }

        /// <summary>
        /// FromMainAudioSource returns the input type and also writes the shared static mic phase
        /// through ref, so one reply can update MicPhase for every format.
        /// </summary>
        private void GetMainAudioResp(JSDCommand cmd)
        {
            _inputType = cmd.Result[0].Trim().FromMainAudioSource(ref _micPhase, cmd);
            // A fixed format must report itself as its own source; user formats may report any
            // input type, so only fixed formats log a mismatch.
            if (!(_format == Formats.FormatUser1 || _format == Formats.FormatUser2) && _inputType != _format)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.FormatMainAudioSourceMismatch, _format.ToFormatName(), _inputType.ToMainAudioSource(_micPhase)));
            }
            RaisePropertyChanged("InputType");
            RaisePropertyChanged("MicPhase");
        }

        /// <summary>
        /// Stores the device's bypass source as reported, then compares it with the one expected
        /// for the effective format (the input type for user formats) and logs when they differ. No
        /// change notification is raised here.
        /// </summary>
        private void GetBypassAudioResp(JSDCommand cmd)
        {
            bool fireError = false;
            _bypassSource = cmd.Result[0].Trim().FromBypassSource(cmd);
            Formats format = (_format == Formats.FormatUser1 || _format == Formats.FormatUser2) ? _inputType : _format;
            switch (format)
            {
                case Formats.FormatDig1:
                    fireError = _bypassSource != BypassSources.SPDIF1;
                    break;
                case Formats.FormatDig2:
                    fireError = _bypassSource != BypassSources.SPDIF2;
                    break;
                case Formats.FormatDig3:
                    fireError = _bypassSource != BypassSources.SPDIF3;
                    break;
                case Formats.FormatDig4:
                    fireError = _bypassSource != BypassSources.AESEBU;
                    break;
                case Formats.FormatAnalog1:
                    fireError = _bypassSource != BypassSources.Analog;
                    break;
                // For Analog2 the expected source depends on the current trim: up to 5.0 gives
                // NS1, up to 9.5 gives NS2, above that NS3. Example: trim 7.0 expects NS2.
                case Formats.FormatAnalog2:
                    if (_inputTrim <= 5.0)
                    {
                        fireError = _bypassSource != BypassSources.NS1;
                    }
                    else if (_inputTrim <= 9.5)
                    {
                        fireError = _bypassSource != BypassSources.NS2;
                    }
                    else
                    {
                        fireError = _bypassSource != BypassSources.NS3;
                    }
                    break;
                case Formats.FormatAnalog3:
                    fireError = _bypassSource != BypassSources.Aux;
                    break;
                case Formats.FormatAnalog4:
                    fireError = _bypassSource != BypassSources.Aux;
                    break;
            }
            if (fireError)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.FormatBypassSourceMismatch, _format.ToFormatName(), _bypassSource.ToBypassSource()));
            }
        }

        /// <summary>
        /// The reply carries two fields: Result[0] is the preset mode (0 to 2, one per FaderPresets
        /// member) and Result[1] the unit preset level (0 to 1000). Each bad field is logged
        /// separately, and both are still stored.
        /// </summary>
        private void GetFaderPresetResp(JSDCommand cmd)
        {
            long doReturn;
            if (!long.TryParse(cmd.Result[0], out doReturn) || doReturn < 0 || doReturn > 2)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _faderPreset = (FaderPresets)doReturn;
            if (!long.TryParse(cmd.Result[1].Trim(), out _unitPresetLevel) || _unitPresetLevel < 0 || _unitPresetLevel > 1000)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[1], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            // Recomputes the double from the unit value so the two stay in step with the device.
            _presetLevel = _unitPresetLevel.FromUnitLong();
            RaisePropertyChanged("FaderPresetSel");
            RaisePropertyChanged("PresetLevel");
        }

        /// <summary>
        /// Accepts a unit delay from 0 to 20000; a bad value is logged but stored, then converted
        /// to the double shown in bindings.
        /// </summary>
        private void GetSyncDelayResp(JSDCommand cmd)
        {
            if (!long.TryParse(cmd.Result[0].Trim(), out _unitInputDelay) || _unitInputDelay < 0 || _unitInputDelay > 20000)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _inputDelay = _unitInputDelay.FromUnitLong();
            RaisePropertyChanged("InputDelay");
        }

        /// <summary>
        /// An empty reply leaves a single space as the name.
        /// </summary>
        private void GetInputNameResp(JSDCommand cmd)
        {
            if (cmd.Result.Count > 0)
            {
                _inputName = cmd.Result[0].Trim();
            }
            else
            {
                _inputName = " ";
            }
            RaisePropertyChanged("InputName");
        }

        /// <summary>
        /// Accepts unit trim values from -2400 to 1200; a bad value is logged and still stored and
        /// converted.
        /// </summary>
        private void GetInputTrimResp(JSDCommand cmd)
        {
            if (!long.TryParse(cmd.Result[0].Trim(), out _unitInputTrim) || _unitInputTrim < -2400 || _unitInputTrim > 1200)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _inputTrim = _unitInputTrim.FromUnitLong();
            RaisePropertyChanged("InputTrim");
        }

        /// <summary>
        /// Decoding and any error reporting for the text reply are left to FromBSSource, which
        /// receives the command for that purpose.
        /// </summary>
        private void GetBSSourceResp(JSDCommand cmd)
        {
            _bsSource = cmd.Result[0].Trim().FromBSSource(cmd);
            RaisePropertyChanged("BSSource");
        }

        private void GetLcRcSourceResp(JSDCommand cmd)
        {
            _LcRcSource = cmd.Result[0].Trim().FromLcRcSources(cmd);
            RaisePropertyChanged("LcRcSource");
        }

        /// <summary>
        /// Accepts 0 to 3, matching the four HIVISources members by integer value; a bad value is
        /// logged and still cast.
        /// </summary>
        private void GetHIVISourceResp(JSDCommand cmd)
        {
            int doReturn;
            if (!int.TryParse(cmd.Result[0].Trim(), out doReturn) || doReturn < 0 || doReturn > 3)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            _hiviSource = (HIVISources)doReturn;
            RaisePropertyChanged("HIVISource");
        }

        /// <summary>
        /// Only a change of EQ set updates the field and notifies the config. The change counter is
        /// bumped on every reply, so the displayed set name refreshes even when the set is the
        /// same.
        /// </summary>
        private void GetEQSetResp(JSDCommand cmd)
        {
            long doReturn;
            if (!long.TryParse(cmd.Result[0].Trim(), out doReturn) || doReturn < 0 || doReturn > 3)
            {
                JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' })));
            }
            if ((int)_eqSet != doReturn)
            {
                _eqSet = (EQ.EQSetType)doReturn;
                RaisePropertyChanged("EQSet");
                _auditorium.Config.NotifyEQSetChanged();
            }
            EQSetInputNameChange = Convert.ToString(_changeCount++);
            RaisePropertyChanged("EQSetInputName");
        }

        /// <summary>
        /// Accepts only 0 or 1. Any non-zero value turns the mode on and 0 turns it off; a failed
        /// parse leaves 0, so the mode becomes off.
        /// </summary>
        public void GetIosonoResp(JSDCommand cmd)
        {
            long doReturn;
            if (!long.TryParse(cmd.Result[0].Trim(), out doReturn) ||
               (doReturn != 1 && doReturn != 0))
            {
                JSDDataSource.Instance.LogSystemMessage((String.Format(Properties.Resources.ParseResultFailed, cmd.Result[0], cmd.ToCommandString().TrimEnd(new char[] { '\r' }))));
            }
            _iosonoMode = (doReturn == 0) ? false : true;
            RaisePropertyChanged("IosonoMode");
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Only selecting (true) sends input_mode to the device; deselecting just updates the local
        /// flag and notification.
        /// </summary>
        public bool FormatSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    RaisePropertyChanged("FormatSelected");
                    //if true, select this input type in the DSP
                    if (value == true && !_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                            new JSDCommand(_auditorium.Connection,
                                string.Format("jsd100.sys.input_mode\t{0}",
                                    ((int)_format).ToString())));
                    }
                }
            }
        }

        public Formats FormatType {
            get {
                return _format;
            }
        }

        /// <summary>
        /// Shares the fader_preset_enable command with FaderPresetSel and PresetLevel, sending "1"
        /// or "0" in the mode slot together with the current unit level.
        /// </summary>
        public bool EnablePreset {
            get {
                return _enablePreset;
            }
            set {
                if (value != _enablePreset) {
                    _enablePreset = value;
                    RaisePropertyChanged("EnablePreset");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.fader_preset_enable\t{0}\t{1}\t{2}",
                                  ((int)_format).ToString(),
                                  (_enablePreset ? "1" : "0"),
                                  _unitPresetLevel.ToString())));
                    }
                }
            }
        }

        public ObservableCollection<FaderPresets> FaderPresetsCol {
            get {
                return _faderPresets;
            }
        }

        /// <summary>
        /// Sends the integer mode together with the current unit level, since the device takes both
        /// values in one fader_preset_enable command.
        /// </summary>
        public FaderPresets FaderPresetSel
        {
            get
            {
                return _faderPreset;
            }
            set
            {
                if (value != _faderPreset)
                {
                    _faderPreset = value;
                    RaisePropertyChanged("FaderPresetSel");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.fader_preset_enable\t{0}\t{1}\t{2}",
                                  ((int)_format).ToString(),
                                  ((int)_faderPreset).ToString(),
                                  _unitPresetLevel.ToString())));
                    }
                }
            }
        }

        /// <summary>
        /// The double is always stored, but the device is told only when the converted unit value
        /// changes, so edits that convert to the same unit value send nothing.
        /// </summary>
        public double PresetLevel {
            get {
                return _presetLevel;
            }
            set {
                if (value != _presetLevel) {
                    _presetLevel = value;
                    RaisePropertyChanged("PresetLevel");
                    if (_unitPresetLevel != value.ToUnitLong(1)) {
                        _unitPresetLevel = value.ToUnitLong(1);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                              new JSDCommand(_auditorium.Connection,
                                  String.Format("jsd100.sys.fader_preset_enable\t{0}\t{1}\t{2}",
                                      ((int)_format).ToString(),
                                      ((int)_faderPreset).ToString(),
                                      _unitPresetLevel.ToString())));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses ToUnitLong(0) here, while preset level and trim use ToUnitLong(1); the same
        /// argument must be used wherever a value pair is recomputed.
        /// </summary>
        public double InputDelay {
            get {
                return _inputDelay;
            }
            set {
                if (value != _inputDelay) {
                    _inputDelay = value;
                    RaisePropertyChanged("InputDelay");
                    if (_unitInputDelay != value.ToUnitLong(0)) {
                        _unitInputDelay = value.ToUnitLong(0);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                              new JSDCommand(_auditorium.Connection,
                                  String.Format("jsd100.sys.sync_delay\t{0}\t{1}",
                                      ((int)_format).ToString(),
                                      _unitInputDelay.ToString())));
                        }
                    }
                }
            }
        }

        public ObservableCollection<LcRcSources> LcRcSourceCol {
            get {
                return _LcRcSoures;
            }
        }

        /// <summary>
        /// The lcrc command is sent whenever connected and not deferred; LcRcSourceAvail decides
        /// only whether bindings offer the choice.
        /// </summary>
        public LcRcSources LcRcSource {
            get {
                return _LcRcSource;
            }
            set {
                if (value != _LcRcSource) {
                    _LcRcSource = value;
                    RaisePropertyChanged("LcRcSource");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.lcrc_source\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  _LcRcSource.ToLcRcSource())));
                    }
                }
            }
        }

        public ObservableCollection<BSSources> BSSourceCol {
            get {
                return _bsSources;
            }
        }

        /// <summary>
        /// Also assigned by the InputType setter, which resets it to LS_RS and so sends bs_source
        /// through this setter.
        /// </summary>
        public BSSources BSSource {
            get {
                return _bsSource;
            }
            set {
                if (value != _bsSource) {
                    _bsSource = value;
                    RaisePropertyChanged("BSSource");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.bs_source\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  _bsSource.ToBSSource())));
                    }
                }
            }
        }

        public ObservableCollection<HIVISources> HIVISourceCol {
            get {
                return _hiviSources;
            }
        }

        /// <summary>
        /// Sent as the enum's integer value, the same form GetHIVISourceResp reads back.
        /// </summary>
        public HIVISources HIVISource {
            get {
                return _hiviSource;
            }
            set {
                if (value != _hiviSource) {
                    _hiviSource = value;
                    RaisePropertyChanged("HIVISource");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.hivi_source\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  ((int)_hiviSource).ToString())));
                    }
                }
            }
        }

        /// <summary>
        /// True for Dig4 and Analog1, and for a user format whose input type is one of those two.
        /// </summary>
        public bool HIVISourceAvail {
            get {
                if (_format == Formats.FormatDig4 ||
                    _format == Formats.FormatAnalog1 ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog1) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig4) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig4) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog1)) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        public ObservableCollection<AudioDecodes> AudioDecodeCol {
            get {
                return _audioDecodes;
            }
        }

        /// <summary>
        /// Sends stereo_decode whenever connected and not deferred, without checking the firmware
        /// test that AudioDecodeAvail applies.
        /// </summary>
        public AudioDecodes AudioDecodeSel {
            get {
                return _audioDecode;
            }
            set {
                if (value != _audioDecode) {
                    _audioDecode = value;
                    RaisePropertyChanged("AudioDecodeSel");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        String cmdstr = String.Format("jsd100.sys.stereo_decode\t{0}\t{1}",
                          ((int)_format).ToString(),
                          ((int)_audioDecode).ToString());
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection, cmdstr));
                    }
                }
            }
        }

        /// <summary>
        /// False for any unit whose MainPicVer is below 110705; otherwise true for Analog2, Analog3
        /// and Dig1 to Dig3, and for user formats whose input type is Dig1 to Dig3 or Analog2 to
        /// Analog4.
        /// </summary>
        public bool AudioDecodeAvail {
            get {
                if (_auditorium.UnitControl.MainPicVer < 110705) {
                    return false;
                }
                if (_format == Formats.FormatAnalog2 ||
                    _format == Formats.FormatAnalog3 ||
                    _format == Formats.FormatDig1 ||
                    _format == Formats.FormatDig2 ||
                    _format == Formats.FormatDig3 ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig1) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig2) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatDig3) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog2) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog3) ||
                    (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog4) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig1) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig2) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatDig3) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog2) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog3) ||
                    (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog4)) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        public ObservableCollection<Formats> InputTypeCol {
            get {
                return _inputs;
            }
        }

        /// <summary>
        /// Set only by the constructor, so it is true just for the two user formats.
        /// </summary>
        public bool InputTypeAvail {
            get {
                return _inputTypeAvail;
            }
        }

        /// <summary>
        /// Changing the input type resets the BS and HIVI sources, which sends their commands
        /// through their own setters, refreshes the dependent availability flags, then sends
        /// main_audio_source combined with the shared mic phase.
        /// </summary>
        public Formats InputType {
            get {
                return _inputType;
            }
            set {
                if (value != _inputType) {
                    // User formats cannot be an input type; the exception is thrown before any
                    // field changes.
                    if (value == Formats.FormatUser1 || value == Formats.FormatUser2) {
                        throw new Exception("InputType set to invalid format, it must be set to a predefined format!");
                    }
                    _inputType = value;
                    RaisePropertyChanged("InputType");
                    RaisePropertyChanged("AudioDecodeAvail");
                    BSSource = BSSources.LS_RS;
                    HIVISource = HIVISources.LRC_CH_8;
                    MicPhaseAvail = ((value == Formats.FormatAnalog4) ? true : false);
                    // Example: Analog3 gives trim available and mic phase unavailable; Analog4
                    // gives both.
                    InputTrimAvail = ((value >= Formats.FormatAnalog2 &&
                                        value <= Formats.FormatAnalog4) ? true : false);
                    RaisePropertyChanged("HIVISourceAvail");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.main_audio_source\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  _inputType.ToMainAudioSource(_micPhase))));
                    }
                }
                // Runs even when the value is unchanged, so assigning the current input type still
                // recomputes the bypass source from the effective format and trim, and sends it
                // when it differs.
                BypassSources temp = (_format == Formats.FormatUser1 || _format == Formats.FormatUser2) ?
                            _inputType.ToBypassSource(_inputTrim) : _format.ToBypassSource(_inputTrim);
                if (_bypassSource != temp) {
                    _bypassSource = temp;
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.bypass_audio_source\t{0}\t{1}",
                              ((int)_format).ToString(),
                              _bypassSource.ToBypassSource())));
                    }
                }
            }
        }

        /// <summary>
        /// Private setter; only the InputType setter changes it after construction.
        /// </summary>
        public bool InputTrimAvail {
            get {
                return _inputTrimAvail;
            }
            private set {
                if (value != _inputTrimAvail) {
                    _inputTrimAvail = value;
                    RaisePropertyChanged("InputTrimAvail");
                }
            }
        }

        /// <summary>
        /// The bypass source is re-derived for Analog2, directly or as a user format's input,
        /// because the expected NS source depends on the trim level.
        /// </summary>
        public double InputTrim {
            get {
                return _inputTrim;
            }
            set {
                if (value != _inputTrim) {
                    _inputTrim = value;
                    RaisePropertyChanged("InputTrim");
                    // As with PresetLevel, the device gets input_trim only when the unit value
                    // actually changes.
                    if (_unitInputTrim != value.ToUnitLong(1)) {
                        _unitInputTrim = _inputTrim.ToUnitLong(1);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                              new JSDCommand(_auditorium.Connection,
                                  string.Format("jsd100.sys.input_trim\t{0}\t{1}",
                                  ((int)_format).ToString(), _unitInputTrim.ToString())));
                        }
                    }
                    if (_format == Formats.FormatAnalog2 ||
                       (_format == Formats.FormatUser1 && _inputType == Formats.FormatAnalog2) ||
                       (_format == Formats.FormatUser2 && _inputType == Formats.FormatAnalog2)) {
                        BypassSources temp = (_format == Formats.FormatAnalog2) ?
                           _format.ToBypassSource(_inputTrim) : _inputType.ToBypassSource(_inputTrim);
                        if (_bypassSource != temp) {
                            _bypassSource = temp;
                            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                                JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                                  new JSDCommand(_auditorium.Connection,
                                      String.Format("jsd100.sys.bypass_audio_source\t{0}\t{1}",
                                          ((int)_format).ToString(),
                                          _bypassSource.ToBypassSource())));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Private setter; set true only for Analog4, whether in the constructor or through
        /// InputType.
        /// </summary>
        public bool MicPhaseAvail
        {
            get
            {
                return _micPhaseAvail;
            }
            private set
            {
                if (value != _micPhaseAvail)
                {
                    _micPhaseAvail = value;
                    RaisePropertyChanged("MicPhaseAvail");
                }
            }
        }

        public ObservableCollection<MicPhases> MicPhaseCol {
            get {
                return _micphases;
            }
        }

        /// <summary>
        /// The phase is static and shared, so after a change every Analog4 and user format in the
        /// config is notified and redisplays it; only this format's main_audio_source is sent to
        /// the device.
        /// </summary>
        public MicPhases MicPhase {
            get {
                return _micPhase;
            }
            set {
                if (value != _micPhase) {
                    _micPhase = value;
                    // notify the analog4 and user entries
                    var fmts = from fmt in _auditorium.Config.FormatsCol
                               where fmt.FormatType == Formats.FormatAnalog4 ||
                                     fmt.FormatType == Formats.FormatUser1 ||
                                     fmt.FormatType == Formats.FormatUser2
                               select fmt;
                    foreach (Format fmt in fmts)
                    {
                        fmt.RaisePropertyChanged("MicPhase");
                    }
                    // Combines the shared phase with this instance's input type, since the phase
                    // travels inside the main audio source value.
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.main_audio_source\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  _inputType.ToMainAudioSource(_micPhase))));
                    }
                }
            }
        }

        /// <summary>
        /// Sent as given after the format id; GetInputNameResp trims replies from the device.
        /// </summary>
        public string InputName {
            get {
                return _inputName;
            }
            set {
                if (value != _inputName) {
                    _inputName = value;
                    RaisePropertyChanged("InputName");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        String cmdstr = String.Format("jsd100.sys.input_name\t{0}\t{1}",
                          ((int)_format).ToString(), _inputName);
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection, cmdstr));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live array, so changes made through EQSetInputName are visible to every
        /// holder of this reference.
        /// </summary>
        public string[] EQSetNames {
            get {
                return _eqSetNames;
            }
        }

        /// <summary>
        /// Returns the name of the currently selected EQ set, or an empty string when no names are
        /// loaded.
        /// </summary>
        public string EQSetInputName {
            get {
                if (_eqSetNames == null) {
                    return "";
                } else {
                    return _eqSetNames[(int)_eqSet];
                }
            }
            // Renaming only takes effect with a non-default output board; otherwise the value is
            // dropped without notice.
            set {
                if (value == _eqSetNames[(int)_eqSet]) {
                    return;
                }
                else
                {
                    if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Default)
                    {
                        _eqSetNames[(int)_eqSet] = value;
                        RaisePropertyChanged("EQSetInputName");
                        // Tells the config which format and set changed, then bumps the change
                        // counter so bindings on EQSetInputNameChange refresh.
                        _auditorium.Config.NotifyEQSetInputNameChanged(this, _eqSet);
                        EQSetInputNameChange = Convert.ToString(_changeCount++);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                        {
                            // Unlike the other commands, eq_set_name carries the EQ set index
                            // rather than the format id.
                            String cmdstr = String.Format("jsd100.sys.eq_set_name\t{0}\t{1}", (int)_eqSet, value);
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                              new JSDCommand(_auditorium.Connection, cmdstr));
                        }
                    } else {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each new value raises its own notification; the contents carry no meaning beyond being
        /// different from the last value.
        /// </summary>
        public String EQSetInputNameChange {
            get { return _change; }
            set {
                _change = value;
                RaisePropertyChanged("EQSetInputNameChange");
            }
        }

        /// <summary>
        /// A new set is announced to the config and to every channel before eq_set is sent, so
        /// their views follow the new set even when updates are deferred.
        /// </summary>
        public EQ.EQSetType EQSet {
            get {
                return _eqSet;
            }
            set {
                if (value != _eqSet) {
                    _eqSet = value;
                    RaisePropertyChanged("EQSet");
                    RaisePropertyChanged("EQSetInputName");
                    _auditorium.Config.NotifyEQSetChanged();
                    foreach (Channel ch in _auditorium.Config.ChannelsCol)
                    {
                        ch.NotifyEQSetChanged();
                    }
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        int eqset = (int)_eqSet;
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              String.Format("jsd100.sys.eq_set\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  eqset.ToString())));
                    }
                }
            }
        }

        /// <summary>
        /// Local state only; no command is sent when it changes.
        /// </summary>
        public bool AESError {
            get {
                return _aesError;
            }
            set {
                if (value != _aesError) {
                    _aesError = value;
                    RaisePropertyChanged("AESError");
                }
            }
        }

        /// <summary>
        /// The setter ignores its value and only raises notification, so assigning anything makes
        /// bindings re-read the getter.
        /// </summary>
        public bool EQNamesAvail
        {
            get
            {
                return !(_eqSetNames == null);
            }
            set
            {
                RaisePropertyChanged("EQNamesAvail");
            }
        }

        /// <summary>
        /// Reads its answer from the config; the setter exists only to raise notification for
        /// re-evaluation.
        /// </summary>
        public bool BackSurroundsAvail
        {
            get
            {
                return _auditorium.Config.BackSurroundsItemsAvail;
            }
            set
            {
                RaisePropertyChanged("BackSurroundsAvail");
            }
        }

        /// <summary>
        /// Determine if the LcRcSource feature is available.  This
        /// is dependent on the number of channels configured and
        /// whether the unit has an output board.
        /// </summary>
        public bool LcRcSourceAvail
        {
            // False with the default output board; otherwise true only for the stage, 7.1 stage
            // (biamp or triamp) and 13.1 (plain, biamp or triamp) channel configurations.
            get
            {
                if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default)
                {
                    return false;
                }
                else if (_auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Stage ||
                    _auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1BiampStage ||
                    _auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1TriampStage ||
                    _auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1 ||
                    _auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Biamp ||
                    _auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Triamp)
                {
                    return true;
                } else {
                    return false;
                }
            }
            set
            {
                RaisePropertyChanged("LcRcSourceAvail");
            }
        }

        /// <summary>
        /// True only with an Iosono output board and only for the two user formats.
        /// </summary>
        public bool IosonoModeAvail {
            get {
                if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Iosono) {
                    return false;
                }
                if (_format == Formats.FormatUser1 || _format == Formats.FormatUser2) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sent as "1" or "0", the same encoding GetIosonoResp reads back.
        /// </summary>
        public bool IosonoMode {
            get {
                return _iosonoMode;
            }
            set {
                if (value != _iosonoMode) {
                    _iosonoMode = value;
                    RaisePropertyChanged("IosonoMode");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected) {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(
                          new JSDCommand(_auditorium.Connection,
                              string.Format("jsd100.sys.iosono\t{0}\t{1}",
                                  ((int)_format).ToString(),
                                  (_iosonoMode ? "1" : "0"))));
                    }
                }
            }
        }

        #endregion
    }
}
