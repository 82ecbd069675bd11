/*
 * Runs JSDIOCP against a live TCP peer: first UnitStandIn on a free loopback port, then a bare
 * listener that accepts but never replies. Each test connects the NetDevice before dispatching
 * and, in finally, destroys the JSDIOCP before disconnecting the device.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using JSD100Lib.Model;
using JSD100Unit;
using Xunit;

namespace JSD100Lib.Tests
{
    public class JSDIOCPTests
    {
        [Fact]
        public void AQueryAfterASetReturnsTheValueSetSplitIntoFields()
        {
            using (UnitStandIn unit = new UnitStandIn(IPAddress.Loopback, 0))
            {
                NetDevice device = new NetDevice("127.0.0.1", unit.Port);
                JSDIOCP iocp = new JSDIOCP();
                device.Connect();
                try
                {
                    // In UnitStandIn, fader_preset_enable takes one key, so 3 is the key and
                    // "1\t850" is stored as its value. The set is dispatched before the query so
                    // that the query reads it.
                    iocp.DispatchJSDCommand(new JSDCommand(device, "jsd100.sys.fader_preset_enable\t3\t1\t850"));
                    JSDCommand query = new JSDCommand(device, "jsd100.sys.fader_preset_enable\t3");
                    iocp.DispatchJSDCommand(query);

                    // The stored reply 1\t850 arrives in Result as two fields.
                    Assert.True(query.WaitForResponse());
                    Assert.Equal(new[] { "1", "850" }, query.Result);
                }
                finally
                {
                    iocp.Destroy();
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void AUnitThatDoesNotAnswerFailsTheCommandAfterItsReadsTimeOut()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            NetDevice device = new NetDevice("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            device.ReadTimeout = 200;
            device.RetryCount = 2;
            JSDIOCP iocp = new JSDIOCP();
            device.Connect();
            try
            {
                // The accepted client is held open but never written to, so every read on the
                // device times out.
                using (TcpClient silent = listener.AcceptTcpClient())
                {
                    JSDCommand query = new JSDCommand(device, "jsd100.sys.headroom");
                    Stopwatch watch = Stopwatch.StartNew();
                    iocp.DispatchJSDCommand(query);

                    Assert.False(query.WaitForResponse());
                    // With a 200 ms read timeout and two retries, three reads of 200 ms pass
                    // before the command fails, about 600 ms. The range allows 20 ms early and one
                    // second late.
                    Assert.InRange(watch.ElapsedMilliseconds, 3 * 200 - 20, 3 * 200 + 1000);
                    Assert.Empty(query.Result);
                }
            }
            finally
            {
                iocp.Destroy();
                device.Disconnect();
                listener.Stop();
            }
        }
    }
}
