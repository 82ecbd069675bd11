// Stands in for the JSD100 unit: answers its text protocol on a TCP address and port.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace JSD100Unit
{
    /// <summary>
    /// A command is name[\targ...]\r; the first arguments, as many as the table gives, are keys
    /// and the rest is a value to set. Every command gets one reply, tab-separated fields ending
    /// in \r: the value stored under name and keys, else the unit's default. Commands marked Fixed
    /// (saves, downloads, checks) always answer their default.
    /// </summary>
    public class UnitStandIn : IDisposable
    {
        private static readonly string[] Codes = { "l", "c", "r", "sw", "lc", "rc", "ls", "rs", "bsl", "bsr", "c11", "c12", "c13", "c14" };
        private static readonly string[] MainAudioSources = { "dig1", "dig2", "dig3", "dig4", "user1", "user2", "analog1", "analog2", "analog3", "mic" };
        private static readonly string[] BypassSources = { "spdif1", "spdif2", "spdif3", "aes", "aes", "aes", "analog", "ns1", "aux", "aux" };

        private static readonly Dictionary<string, (int Keys, string Default, bool Fixed)> Commands = new()
        {
            ["jsd100.sys.serialnumber"] = (0, "012345", false),
            ["jsd100.sys.headroom"] = (0, "-600", false),
            ["jsd100.sys.channel_config"] = (0, "7.1ds", false),
            ["jsd100.sys.output_aes_ksps"] = (0, "48", false),
            ["jsd100.sys.ntp"] = (0, "0.0.0.0", false),
            ["jsd100.sys.snmp.community.write"] = (0, "private", false),
            ["jsd100.sys.snmp.community.read"] = (0, "public", false),
            ["jsd100.sys.snmp.contact"] = (0, "Contact", false),
            ["jsd100.sys.snmp.description"] = (0, "JSD100", false),
            ["jsd100.sys.snmp.location"] = (0, "Location", false),
            ["jsd100.sys.input_mode"] = (0, "1", false),
            ["jsd100.sys.power_up_input_mode"] = (0, "8", false),
            ["jsd100.sys.generator"] = (0, "off", false),
            ["jsd100.sys.save_settings"] = (0, "0", true),
            ["jsd100.sys.save_settings_sd"] = (0, "0", true),
            ["jsd100.sys.channel_name"] = (1, "CH", false),
            ["jsd100.sys.channel_output_trim"] = (2, "0", false),
            ["jsd100.sys.output_trim"] = (1, "0", false),
            ["jsd100.sys.channel_mute"] = (1, "0", false),
            ["jsd100.sys.channel_phase"] = (1, "1", false),
            ["jsd100.sys.xofilter"] = (3, "0", false),
            ["jsd100.sys.parametric.gain"] = (2, "0", false),
            ["jsd100.sys.parametric.q"] = (2, "75", false),
            ["jsd100.sys.parametric.frequency"] = (2, "2500", false),
            ["jsd100.sys.main_audio_source"] = (1, "dig1", false),
            ["jsd100.sys.fader_preset_enable"] = (1, "0\t700", false),
            ["jsd100.sys.sync_delay"] = (1, "0", false),
            ["jsd100.sys.input_name"] = (1, "Input", false),
            ["jsd100.sys.input_trim"] = (1, "0", false),
            ["jsd100.sys.bs_source"] = (1, "ex", false),
            ["jsd100.sys.lcrc_source"] = (1, "lrc", false),
            ["jsd100.sys.hivi_source"] = (1, "0", false),
            ["jsd100.sys.eq_set"] = (1, "0", false),
            ["jsd100.sys.eq_set_name"] = (1, "", false),
            ["jsd100.sys.bypass_audio_source"] = (1, "aes", false),
            ["jsd100.sys.stereo_decode"] = (1, "3", false),
            ["jsd100.sys.iosono"] = (1, "0", false),
            ["jsd100.sys.ip"] = (0, "127\t0\t0\t1", false),
            ["jsd100.sys.mask"] = (0, "255\t0\t0\t0", false),
            ["jsd100.sys.gateway"] = (0, "127\t0\t0\t1", false),
            ["jsd100.sys.netname"] = (0, "JSD100", false),
            ["jsd100.sys.time"] = (0, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), false),
            ["jsd100.sys.di80"] = (0, "1", false),
            ["jsd100.sys.di84"] = (0, "1", false),
            ["jsd100.sys.temperature"] = (0, "2500", false),
            ["jsd100.sys.log_write"] = (0, "0", true),
            ["jsd100.sys.aes_error_free_seconds"] = (0, "10", false),
            ["tx485"] = (0, "", false),
            ["rx485"] = (0, "test!", false),
            ["test485"] = (0, "1", false),
            ["checkextflash"] = (0, "Flash0 ok Flash1 ok Flash2 ok", true),
            ["CopyPicCodeToRestoreFlash"] = (0, "0", true),
            ["jsd100.sys.surround_delay"] = (1, "0", false),
            ["jsd100.sys.output_board"] = (0, "aes", false),
            ["jsd100.sys.version"] = (0, "2\t120315\t1.42\t1.42\t3\t1\t0\t7", false),
            ["jsd100.sys.mic_gain"] = (0, "1201", false),
            ["jsd100.sys.bypass"] = (0, "0", false),
            ["jsd100.sys.status"] = (0, "0", false),
            ["jsd100.sys.levels"] = (0, string.Join("\t", Enumerable.Repeat("-2000", 14)), false),
            ["jsd100.sys.aes_status"] = (1, "1", false),
            ["jsd100.sys.sleep"] = (0, "0\t60", false),
            ["jsd100.sys.download"] = (1, "0", true),
            ["jsd100.sys.download_data"] = (1, "0", true),
            ["jsd100.sys.download_end"] = (1, "0", true),
            ["jsd100.sys.eq_band"] = (3, "0", false),
            ["jsd100.sys.theater_name"] = (0, "Auditorium", false),
        };

        private readonly Dictionary<string, string> _values = new();
        private readonly TcpListener _listener;

        /// <summary>
        /// Listens at once; port 0 takes a free port, which Port then gives.
        /// </summary>
        public UnitStandIn(IPAddress address, int port)
        {
            // Defaults that differ by key: each format's own input and bypass source, and the
            // high-pass Q of each channel.
            for (int format = 1; format <= 10; format++)
            {
                _values["jsd100.sys.main_audio_source\t" + format] = MainAudioSources[format - 1];
                _values["jsd100.sys.bypass_audio_source\t" + format] = BypassSources[format - 1];
            }
            foreach (string code in Codes)
                _values["jsd100.sys.xofilter\t" + code + "\t16\tq"] = "71";
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Answer(string command)
        {
            string[] args = command.Split('\t');
            if (!Commands.TryGetValue(args[0], out var entry))
                return "?";
            string key = string.Join("\t", args.Take(1 + entry.Keys));
            lock (_values)
            {
                if (args.Length > 1 + entry.Keys && !entry.Fixed)
                    _values[key] = string.Join("\t", args.Skip(1 + entry.Keys));
                else if (key == "jsd100.sys.status")
                {
                    // The change mask reports what changed since the last query.
                    string mask = _values.GetValueOrDefault(key, entry.Default);
                    _values[key] = entry.Default;
                    return mask;
                }
                return entry.Fixed ? entry.Default : _values.GetValueOrDefault(key, entry.Default);
            }
        }

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                // Dispose stopped the listener.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StringBuilder text = new();
                byte[] buffer = new byte[1024];
                try
                {
                    int count;
                    while ((count = stream.Read(buffer)) > 0)
                    {
                        text.Append(Encoding.ASCII.GetString(buffer, 0, count));
                        for (int end; (end = text.ToString().IndexOf('\r')) >= 0; text.Remove(0, end + 1))
                            stream.Write(Encoding.ASCII.GetBytes(Answer(text.ToString(0, end)) + "\r"));
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        public static void Main(string[] args)
        {
            using UnitStandIn unit = new(IPAddress.Parse(args[0]), int.Parse(args[1]));
            Console.WriteLine($"JSD100 unit stand-in listening on {args[0]}:{unit.Port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
