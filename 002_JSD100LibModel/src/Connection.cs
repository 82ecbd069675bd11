using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A link to a unit: over the network, USB or a serial port. Timeouts and intervals are in ms.
    /// A new device starts with the USB and serial defaults of JSDDataSource; whoever creates it
    /// for JSDDataSource's lists copies the current settings over them.
    /// </summary>
    [Serializable()]
    public abstract class Connection : BindableObject
    {
        private int _readTimeout = 900;
        private int _writeTimeout = 500;
        private int _retryCount = 3;
        private int _statusPollInterval = 2000;
        private int _levelPollInterval = 250;

        /// <summary>
        /// Kept inverted so that a loaded device starts polling, as a new one does.
        /// </summary>
        [NonSerialized]
        private bool _pollStatusStopped;
        [NonSerialized]
        private int _savedReadTimeout;
        /// <summary>
        /// Text received after the end of the last reply.
        /// </summary>
        [NonSerialized]
        private string _pending;

        public static IEnumerable<string> COMPorts
        {
            get { return SerialPort.GetPortNames(); }
        }

        public abstract bool Connected { get; }

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void Send(string text);

        /// <summary>
        /// Blocks up to ReadTimeout; the reply is the raw text up to and including its '\r', or ""
        /// when nothing came.
        /// </summary>
        public abstract void Read(ref string reply);

        /// <summary>
        /// Fills the buffer with what the unit sent within the timeout (ms) and returns the count,
        /// 0 when nothing came. Link failures throw JSDIOException.
        /// </summary>
        protected abstract int Receive(byte[] buffer, int timeout);

        /// <summary>
        /// Collects received text until a '\r' ends a reply or ReadTimeout has passed.
        /// </summary>
        protected string ReceiveReply()
        {
            byte[] buffer = new byte[512];
            Stopwatch watch = Stopwatch.StartNew();
            string text = _pending ?? "";
            int end;
            while ((end = text.IndexOf('\r')) < 0)
            {
                int left = _readTimeout - (int)watch.ElapsedMilliseconds;
                if (left <= 0)
                {
                    _pending = text;
                    return "";
                }
                int count = Receive(buffer, left);
                text += Encoding.ASCII.GetString(buffer, 0, count);
            }
            _pending = text.Substring(end + 1);
            return text.Substring(0, end + 1);
        }

        /// <summary>
        /// Drops whatever the unit sent that no read took, such as a reply that came after its
        /// command had timed out, so that the next reply pairs with the next command.
        /// </summary>
        internal void DiscardInput()
        {
            byte[] buffer = new byte[512];
            _pending = null;
            while (Connected && Receive(buffer, 0) > 0)
            {
            }
        }

        /// <summary>
        /// Connection and disconnection raise it; the devices call this.
        /// </summary>
        protected void RaiseConnectedChanged()
        {
            _pending = null;
            RaisePropertyChanged("Connected");
        }

        /// <summary>
        /// False stops the auditorium's status poll while a long operation runs.
        /// </summary>
        public bool PollStatus
        {
            get { return !_pollStatusStopped; }
            set { _pollStatusStopped = !value; }
        }

        /// <summary>
        /// Sets a longer timeout for an operation; RestoreReadTimeout puts the previous one back.
        /// </summary>
        public void SetReadTimeout(int timeout)
        {
            _savedReadTimeout = _readTimeout;
            _readTimeout = timeout;
        }

        public void RestoreReadTimeout()
        {
            _readTimeout = _savedReadTimeout;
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
