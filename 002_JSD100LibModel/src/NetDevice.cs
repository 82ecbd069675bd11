/*
 * Carries the unit's text commands over a TCP socket. Connect opens the socket with a time limit,
 * Send writes the command as ASCII, and Read hands off to the base class's ReceiveReply, which
 * gets its bytes from the Receive override. Whether _socket is null is the whole connected state:
 * it is set only after a successful connect and cleared before the socket closes. Each method
 * reads _socket once into a local, so a Disconnect from another thread shows up as a disposed
 * socket, which becomes a JSDIOException.
 */
using System;
using System.Net.Sockets;
using System.Text;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A unit on the network, reached over TCP at its Address and Port.
    /// </summary>
    [Serializable()]
    public class NetDevice : Connection
    {
        /// <summary>
        /// Milliseconds.
        /// </summary>
        private const int ConnectTimeout = 3000;

        private string _address;
        private int _port;
        [NonSerialized]
        private Socket _socket;

        /// <summary>
        /// A device with no address yet; Connect fails until Address is set.
        /// </summary>
        public NetDevice()
        {
            // Default read limit in ms; discovery replaces it with the configured value.
            ReadTimeout = 800;
        }

        /// <summary>
        /// Chains to the default constructor so the read timeout applies here too.
        /// </summary>
        public NetDevice(string address, int port) : this()
        {
            _address = address;
            _port = port;
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (value != _address)
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                if (value != _port)
                {
                    _port = value;
                    RaisePropertyChanged("Port");
                }
            }
        }

        public override bool Connected
        {
            get { return _socket != null; }
        }

        /// <summary>
        /// Waits up to ConnectTimeout ms for the unit to take the connection.
        /// </summary>
        public override void Connect()
        {
            if (String.IsNullOrEmpty(_address))
                throw new JSDIOException(Resources.NoConfiguredNetDevice);
            // Drops any earlier socket first, so a reconnect never leaves two sockets open.
            Disconnect();
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult result = socket.BeginConnect(_address, _port, null, null);
                // After 3000 ms without a connection the attempt is abandoned and the socket
                // closed.
                if (!result.AsyncWaitHandle.WaitOne(ConnectTimeout))
                {
                    socket.Close();
                    throw new JSDIOException(Resources.ConnectNetDeviceFailed);
                }
                // Throws SocketException if the connect itself failed, which is wrapped below.
                socket.EndConnect(result);
            }
            catch (SocketException ex)
            {
                socket.Close();
                throw new JSDIOException(String.Format(Resources.ConnectNetDeviceException, ex.Message), ex);
            }
            // Turns off Nagle batching so each short command goes out at once.
            socket.NoDelay = true;
            _socket = socket;
            RaiseConnectedChanged();
        }

        public override void Disconnect()
        {
            Socket socket = _socket;
            if (socket != null)
            {
                // Cleared before closing, so other threads see Connected false instead of using a
                // closing socket.
                _socket = null;
                socket.Close();
                RaiseConnectedChanged();
            }
        }

        public override void Send(string text)
        {
            Socket socket = _socket;
            if (socket == null)
                throw new JSDIOException(Resources.WriteFailedNetDeviceNoConnect);
            try
            {
                // The send limit follows WriteTimeout at each call, so changing it takes effect on
                // the next send.
                socket.SendTimeout = WriteTimeout;
                socket.Send(Encoding.ASCII.GetBytes(text));
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                throw new JSDIOException(Resources.WriteFailedNetDevice, ex);
            }
        }

        public override void Read(ref string reply)
        {
            if (_socket == null)
                throw new JSDIOException(Resources.ReadFailedNetDeviceNoConnect);
            reply = ReceiveReply();
        }

        /// <summary>
        /// A unit that closed the connection leaves the device disconnected.
        /// </summary>
        protected override int Receive(byte[] buffer, int timeout)
        {
            Socket socket = _socket;
            if (socket == null)
                throw new JSDIOException(Resources.ReadFailedNetDeviceNoConnect);
            int count;
            try
            {
                // Poll counts in microseconds: an 800 ms timeout becomes 800000; no data in time
                // returns 0 and is not an error.
                if (!socket.Poll(timeout * 1000, SelectMode.SelectRead))
                    return 0;
                count = socket.Receive(buffer);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                throw new JSDIOException(Resources.ReadFailedNetDevice, ex);
            }
            // Readable but zero bytes means the unit closed its end.
            if (count == 0)
            {
                Disconnect();
                throw new JSDIOException(Resources.ReadFailedNetDeviceNoResponse);
            }
            return count;
        }

        public override string ToString()
        {
            return _address + ":" + _port;
        }
    }
}
