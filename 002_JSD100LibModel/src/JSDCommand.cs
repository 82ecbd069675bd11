using System;
using System.Collections.Generic;
using System.Threading;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One command to a unit and its reply. The text is the command name followed by its
    /// tab-separated arguments; a command without a value is a query.
    /// </summary>
    public class JSDCommand
    {
        private readonly Connection _connection;
        private readonly string _command;
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private List<string> _result = new List<string>();
        private bool _responded;
        private bool _shouldRetryRead;
        private long _time;

        /// <summary>
        /// Raised on the IOCP's worker thread when the reply came; the sender is the command.
        /// </summary>
        public event EventHandler ResponseReceived;

        public JSDCommand(Connection connection, string command)
        {
            _connection = connection;
            _command = command;
        }

        public string ToCommandString()
        {
            return _command + "\r";
        }

        /// <summary>
        /// Blocks until the IOCP has sent the command and read for its reply; false when none came
        /// or the link failed.
        /// </summary>
        public bool WaitForResponse()
        {
            _completed.WaitOne();
            return _responded;
        }

        /// <summary>
        /// Called by the IOCP with the raw reply, "" when none came, and the ms it took.
        /// </summary>
        internal void Complete(string reply, long time)
        {
            _time = time;
            _responded = reply.Length > 0;
            if (_responded)
                _result = new List<string>(reply.TrimEnd('\r').Split('\t'));
            _completed.Set();
            EventHandler handler = ResponseReceived;
            if (_responded && handler != null)
                handler(this, EventArgs.Empty);
        }

        internal Connection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// The reply's tab-separated fields; empty until a reply came.
        /// </summary>
        public List<string> Result
        {
            get { return _result; }
        }

        /// <summary>
        /// For long operations: the IOCP keeps reading until the reply comes instead of giving up
        /// after RetryCount reads.
        /// </summary>
        public bool ShouldRetryRead
        {
            get { return _shouldRetryRead; }
            set { _shouldRetryRead = value; }
        }

        /// <summary>
        /// Time from sending to the reply, in ms.
        /// </summary>
        public long Time
        {
            get { return _time; }
        }
    }
}
