using System;
using System.Collections.Generic;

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

        public event EventHandler ResponseReceived;

        public JSDCommand(Connection connection, string command)
        {
            _connection = connection;
            _command = command;
        }

        public string ToCommandString()
        {
            throw new NotImplementedException();
        }

        public bool WaitForResponse()
        {
            throw new NotImplementedException();
        }

        public List<string> Result
        {
            get { throw new NotImplementedException(); }
        }

        public bool ShouldRetryRead
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public long Time
        {
            get { throw new NotImplementedException(); }
        }
    }
}
