/*
 * Checks that UnitControl parses the unit's output_board and version replies, using UnitStandIn to
 * return chosen values. Each Query first sets the value and then queries it, and the answered
 * command is handed to the matching …Resp method.
 */
using System.Net;
using JSD100Lib.Model;
using JSD100Unit;
using Xunit;

namespace JSD100Lib.Tests
{
    public class UnitControlTests
    {
        [Fact]
        public void TakesTheBoardAndVersionsFromTheUnitsReplies()
        {
            using (UnitStandIn unit = new UnitStandIn(IPAddress.Loopback, 0))
            {
                UnitControl unitControl = new Auditorium("Test").UnitControl;
                NetDevice device = new NetDevice("127.0.0.1", unit.Port);
                JSDIOCP iocp = new JSDIOCP();
                device.Connect();
                try
                {
                    // A board reply of none gives the Default board with 10 unit channels;
                    // analog16 below gives Analog16 with 14.
                    unitControl.GetOutputBoardResp(Query(iocp, device, "jsd100.sys.output_board", "none"));
                    Assert.Equal(UnitControl.OutputBoards.Default, unitControl.OutputBoard);
                    Assert.Equal(10, unitControl.UnitChannels);

                    unitControl.GetOutputBoardResp(Query(iocp, device, "jsd100.sys.output_board", "analog16"));
                    Assert.Equal(UnitControl.OutputBoards.Analog16, unitControl.OutputBoard);
                    Assert.Equal(14, unitControl.UnitChannels);

                    // Version keeps all eight tab-separated fields in order, and MainPicVer is the
                    // second field, 110705, read as a number.
                    unitControl.GetVersionResp(Query(iocp, device, "jsd100.sys.version", "2\t110705\t1.40\t1.41\t3\t1\t0\t7"));
                    Assert.Equal(110705L, unitControl.MainPicVer);
                    Assert.Equal(new[] { "2", "110705", "1.40", "1.41", "3", "1", "0", "7" }, unitControl.Version);
                }
                finally
                {
                    iocp.Destroy();
                    device.Disconnect();
                }
            }
        }

        /// <summary>
        /// Has the stand-in report the value, then queries it as the library does.
        /// </summary>
        private static JSDCommand Query(JSDIOCP iocp, Connection connection, string command, string value)
        {
            // The set goes out first on the same connection. Because these commands take no keys,
            // UnitStandIn stores everything after the name as the value, so the later query
            // returns it.
            iocp.DispatchJSDCommand(new JSDCommand(connection, command + "\t" + value));
            JSDCommand query = new JSDCommand(connection, command);
            iocp.DispatchJSDCommand(query);
            // A reply that never comes fails the test here instead of passing an unanswered
            // command to UnitControl.
            Assert.True(query.WaitForResponse());
            return query;
        }
    }
}
