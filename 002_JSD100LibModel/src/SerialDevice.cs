using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A unit on a serial port.
    /// </summary>
    [Serializable()]
    public class SerialDevice : Connection
    {
        public SerialDevice(string port)
        {
        }

        public override bool Connected
        {
            get { throw new NotImplementedException(); }
        }

        public override void Connect()
        {
            throw new NotImplementedException();
        }

        public override void Disconnect()
        {
            throw new NotImplementedException();
        }

        public override void Send(string text)
        {
            throw new NotImplementedException();
        }

        public override void Read(ref string reply)
        {
            throw new NotImplementedException();
        }
    }
}
