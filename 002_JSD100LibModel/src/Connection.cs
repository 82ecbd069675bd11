using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A link to a unit: over the network, USB or a serial port. Timeouts and intervals are in ms.
    /// </summary>
    [Serializable()]
    public abstract class Connection : BindableObject
    {
        private int _readTimeout;
        private int _writeTimeout;
        private int _retryCount;
        private int _statusPollInterval;
        private int _levelPollInterval;

        public static IEnumerable<string> COMPorts
        {
            get { return SerialPort.GetPortNames(); }
        }

        public abstract bool Connected { get; }

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void Send(string text);

        public abstract void Read(ref string reply);

        public bool PollStatus
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public void SetReadTimeout(int timeout)
        {
            throw new NotImplementedException();
        }

        public void RestoreReadTimeout()
        {
            throw new NotImplementedException();
        }

        public int ReadTimeout
        {
            get { return _readTimeout; }
            set { _readTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _writeTimeout; }
            set { _writeTimeout = value; }
        }

        public int RetryCount
        {
            get { return _retryCount; }
            set { _retryCount = value; }
        }

        public int StatusPollInterval
        {
            get { return _statusPollInterval; }
            set { _statusPollInterval = value; }
        }

        public int LevelPollInterval
        {
            get { return _levelPollInterval; }
            set { _levelPollInterval = value; }
        }
    }
}
