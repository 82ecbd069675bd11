/*
 * Collects identification and firmware version strings for one auditorium's unit and exposes them
 * as read-only bindable properties. UpdateComponentInfo queries the serial number over the
 * auditorium's connection, then reads the version list and output board name from UnitControl, and
 * raises change notifications so bound views refresh. Until it has run, those properties return
 * null. ComponentVersion instead reports the running library assembly's version, not anything from
 * the device.
 */
using System;
using System.Reflection;

namespace JSD100Lib.Model
{
    public class ComponentInfo : BindableObject
    {
        private Auditorium _auditorium;
        private string _jsdSerialNumber;
        private string _picVersion;
        private string _dsp1Version;
        private string _dsp2Version;
        private string _outputModuleType;

        public ComponentInfo(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// Gets and updates the component info from the device
        /// </summary>
        public void UpdateComponentInfo()
        {
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.serialnumber");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            // With no response or an empty result, the previously stored serial number is kept and
            // still announced as changed below.
            if (cmd.WaitForResponse() && cmd.Result.Count > 0)
                _jsdSerialNumber = cmd.Result[0].Trim();

            System.Collections.Generic.List<string> versionInfo = _auditorium.UnitControl.Version;
            // versionInfo needs at least eight entries. Entries 0, 1, 4, 5, 6 and 7 are joined in
            // pairs, so entries a, b, e, f, g, h give "a_b-e_f-g_h"; entries 2 and 3 hold the two
            // DSP versions.
            _picVersion = String.Format("{0}_{1}-{2}_{3}-{4}_{5}", versionInfo[0], versionInfo[1],
                versionInfo[4], versionInfo[5], versionInfo[6], versionInfo[7]);
            _dsp1Version = versionInfo[2];
            _dsp2Version = versionInfo[3];

            RaisePropertyChanged("JSDSerialNumber");
            RaisePropertyChanged("PicVersion");
            RaisePropertyChanged("Dsp1Version");
            RaisePropertyChanged("Dsp2Version");

            _outputModuleType = _auditorium.UnitControl.OutputBoardName;
            RaisePropertyChanged("OutputModuleType");
        }

        public string ComponentVersion
        {
            // Read fresh on each access from the assembly containing this code.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } 
        }

        public string JSDSerialNumber
        {
           get { return _jsdSerialNumber; } 
        }

        public string OutputModuleType
        {
            get { return _outputModuleType; }
        }

        public string PicVersion
        {
            get { return _picVersion; }
        }

        public string Dsp1Version
        {
            get { return _dsp1Version; }
        }

        public string Dsp2Version
        {
            get { return _dsp2Version; }
        }

    }
}
