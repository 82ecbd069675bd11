using System;
using System.IO.Ports;
using System.Text;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A unit on a serial port, at 115200 baud, 8 data bits, no parity, one stop bit.
    /// </summary>
    [Serializable()]
    public class SerialDevice : Connection
    {
        private readonly string _portName;
        [NonSerialized]
        private SerialPort _port;

        public SerialDevice(string port)
        {
            _portName = port;
        }

        public override bool Connected
        {
            get { return _port != null; }
        }

        public override void Connect()
        {
            if (String.IsNullOrEmpty(_portName))
                throw new JSDIOException(Resources.NoConfiguredSerialDevice);
            Disconnect();
            SerialPort port = new SerialPort(_portName, 115200, Parity.None, 8, StopBits.One);
            port.Encoding = Encoding.ASCII;
            try
            {
                port.Open();
            }
            catch (Exception ex)
            {
                throw new JSDIOException(Resources.ConnectSerialDeviceFailed, ex);
            }
            _port = port;
            RaiseConnectedChanged();
        }

        public override void Disconnect()
        {
            SerialPort port = _port;
            if (port != null)
            {
                _port = null;
                port.Close();
                RaiseConnectedChanged();
            }
        }

        public override void Send(string text)
        {
            SerialPort port = _port;
            if (port == null)
                throw new JSDIOException(Resources.WriteFailedSerialDeviceNoConnect);
            try
            {
                port.WriteTimeout = WriteTimeout;
                port.Write(text);
            }
            catch (Exception ex)
            {
                throw new JSDIOException(Resources.WriteFailedSerialDevice, ex);
            }
        }

        public override void Read(ref string reply)
        {
            if (_port == null)
                throw new JSDIOException(Resources.ReadFailedSerialDeviceNoConnect);
            reply = ReceiveReply();
        }

        protected override int Receive(byte[] buffer, int timeout)
        {
            SerialPort port = _port;
            if (port == null)
                throw new JSDIOException(Resources.ReadFailedSerialDeviceNoConnect);
            try
            {
                port.ReadTimeout = timeout;
                return port.Read(buffer, 0, buffer.Length);
            }
            catch (TimeoutException)
            {
                return 0;
            }
            catch (Exception ex)
            {
                throw new JSDIOException(Resources.ReadFailedSerialDevice, ex);
            }
        }

        public override string ToString()
        {
            return _portName;
        }
    }
}
