using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A firmware update of one of the unit's devices from an Intel HEX file: the unit is put in
    /// download mode for the target device, takes the file record by record, and ends it.
    /// </summary>
    public class Download : BindableObject
    {
        private static readonly string[] TargetDevices = { "pic", "dsp1", "dsp2" };

        private readonly Auditorium _auditorium;
        private string _targetDevice;
        private List<string> _records;
        private string _status;
        private bool _downloading;

        public Download(Auditorium auditorium)
        {
            _auditorium = auditorium;
            _targetDevice = TargetDevices[0];
        }

        /// <summary>
        /// Reads the file and checks every record: its form and its checksum. A file that fails
        /// throws JSDIOException and leaves nothing to download.
        /// </summary>
        public void Load(string fileName)
        {
            _records = null;
            RaisePropertyChanged("DownloadConnectionStatus");

            List<string> records = new List<string>();
            foreach (string fileLine in File.ReadAllLines(fileName))
            {
                string line = fileLine.Trim();
                if (line.Length == 0)
                    continue;
                if (ParseRecord(line) == null)
                    throw new JSDIOException(String.Format("'{0}' is not an Intel HEX firmware file.", Path.GetFileName(fileName)));
                records.Add(line);
            }
            _records = records;
            Status = Resources.DownloadMsg_HexFileRead;
            RaisePropertyChanged("DownloadConnectionStatus");
        }

        /// <summary>
        /// The bytes of a ":" record whose length and checksum agree, or null.
        /// </summary>
        private static byte[] ParseRecord(string line)
        {
            if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                return null;
            byte[] record = new byte[(line.Length - 1) / 2];
            int sum = 0;
            for (int i = 0; i < record.Length; i++)
            {
                if (!byte.TryParse(line.Substring(1 + i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out record[i]))
                    return null;
                sum += record[i];
            }
            if (record[0] != record.Length - 5 || (sum & 0xFF) != 0)
                return null;
            return record;
        }

        /// <summary>
        /// Sends the loaded file to the unit on a background thread; does nothing while no file is
        /// loaded or the unit is not connected.
        /// </summary>
        public void Start()
        {
            if (!DownloadConnectionStatus)
                return;
            if (_downloading)
            {
                Status = Resources.DownloadMsg_Download_In_Process;
                return;
            }
            _downloading = true;
            Thread thread = new Thread(DoDownload);
            thread.Name = "Firmware Download";
            thread.IsBackground = true;
            thread.Start();
        }

        private void DoDownload()
        {
            Connection connection = _auditorium.Connection;
            List<string> records = _records;
            string target = _targetDevice;
            connection.PollStatus = false;

            if (!SendDownloadCommand(connection, String.Format("jsd100.sys.download\t{0}\t{1}", target, records.Count)))
            {
                FinishDownload(connection, Resources.SendDownloadOperationFailed);
                return;
            }
            Status = Resources.DownloadMsg_DownloadingFile;
            foreach (string record in records)
            {
                if (!SendDownloadCommand(connection, "jsd100.sys.download_data\t" + target + "\t" + record))
                {
                    FinishDownload(connection, Resources.DownloadMsg_DownloadCancel);
                    return;
                }
            }
            FinishDownload(connection, SendDownloadCommand(connection, "jsd100.sys.download_end\t" + target)
                ? Resources.DownloadMsg_DownloadComplete : Resources.DownloadMsg_DownloadCancel);
        }

        /// <summary>
        /// True when the unit answers the command with "0".
        /// </summary>
        private bool SendDownloadCommand(Connection connection, string command)
        {
            JSDCommand cmd = new JSDCommand(connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            return cmd.WaitForResponse() && cmd.Result[0].Trim() == "0";
        }

        private void FinishDownload(Connection connection, string message)
        {
            JSDDataSource.Instance.LogSystemMessage(message);
            Status = message;
            connection.PollStatus = true;
            _downloading = false;
        }

        /// <summary>
        /// One of "pic", "dsp1" and "dsp2". A file loaded for another device no longer applies.
        /// </summary>
        public string TargetDevice
        {
            get { return _targetDevice; }
            set
            {
                if (value != _targetDevice)
                {
                    _targetDevice = value;
                    _records = null;
                    RaisePropertyChanged("TargetDevice");
                    RaisePropertyChanged("DownloadConnectionStatus");
                }
            }
        }

        /// <summary>
        /// True when a firmware file is loaded and the unit is connected.
        /// </summary>
        public bool DownloadConnectionStatus
        {
            get { return _records != null && _auditorium.Connection.Connected; }
        }

        public string Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
    }
}
