using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A unit on the network, reached over TCP.
    /// </summary>
    [Serializable()]
    public class NetDevice : Connection
    {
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
