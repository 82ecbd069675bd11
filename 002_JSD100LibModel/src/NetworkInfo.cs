using System;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The unit's network settings as the unit reports them. They are not saved with the config
    /// and never sent: the IP tool sets them, and another unit given these would clash with this
    /// one.
    /// </summary>
    public class NetworkInfo : BindableObject
    {
        private Auditorium _auditorium;
        private string _ipAddress;
        private string _subnetMask;
        private string _gateway;
        private string _hostName;

        public void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// Reads the settings when send is false; sending does nothing.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            if (send)
                return;

            _ipAddress = GetAddressResp("jsd100.sys.ip", Resources.IPAddressNotValid, _ipAddress);
            RaisePropertyChanged("IPAddress");
            _subnetMask = GetAddressResp("jsd100.sys.mask", Resources.SubnetMaskNotValid, _subnetMask);
            RaisePropertyChanged("SubnetMask");
            _gateway = GetAddressResp("jsd100.sys.gateway", Resources.GatewayAddressNotValid, _gateway);
            RaisePropertyChanged("Gateway");

            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.netname");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
            {
                // Only the text before the first space is the name, as the IP tool reads it.
                _hostName = cmd.Result[0].Trim().Split(' ')[0];
                RaisePropertyChanged("HostName");
            }
        }

        /// <summary>
        /// The reply is the address as four tab-separated octets. Returns it written with dots,
        /// or the old address when no reply came or the reply is not an address, which is logged
        /// with notValid.
        /// </summary>
        private string GetAddressResp(string command, string notValid, string address)
        {
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (!cmd.WaitForResponse())
                return address;

            byte octet;
            string[] octets = cmd.Result.ConvertAll(s => s.Trim()).ToArray();
            if (octets.Length != 4 || !Array.TrueForAll(octets, s => byte.TryParse(s, out octet)))
            {
                JSDDataSource.Instance.LogSystemMessage(notValid);
                return address;
            }
            return String.Join(".", octets);
        }

        public string IPAddress
        {
            get { return _ipAddress; }
        }

        public string SubnetMask
        {
            get { return _subnetMask; }
        }

        public string Gateway
        {
            get { return _gateway; }
        }

        public string HostName
        {
            get { return _hostName; }
        }
    }
}
