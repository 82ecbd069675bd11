using System.IO;
using JSD100Lib.Model;
using Xunit;

namespace JSD100Lib.Tests
{
    public class DownloadTests
    {
        private static string WriteHexFile(params string[] records)
        {
            string fileName = Path.GetTempFileName();
            File.WriteAllLines(fileName, records);
            return fileName;
        }

        [Fact]
        public void LoadsAFirmwareFileThatFitsTheTargetDevice()
        {
            Download download = new Download(new Auditorium("Test"));
            string fileName = WriteHexFile(":020000040003F7", ":10FFF000000102030405060708090A0B0C0D0E0F89", ":00000001FF");

            download.Load(fileName);

            Assert.Equal("Hex file read Complete", download.Status);
            File.Delete(fileName);
        }

        [Fact]
        public void RefusesAFileThatDoesNotFitOrIsNotIntelHex()
        {
            Download download = new Download(new Auditorium("Test"));
            string beyondPic = WriteHexFile(":020000040004F6", ":0400000001020304F2", ":00000001FF");
            string badChecksum = WriteHexFile(":0400000001020304F3", ":00000001FF");

            Assert.Throws<JSDIOException>(() => download.Load(beyondPic));
            Assert.Throws<JSDIOException>(() => download.Load(badChecksum));
            download.TargetDevice = "dsp1";
            download.Load(beyondPic);
            Assert.Equal("Hex file read Complete", download.Status);
            File.Delete(beyondPic);
            File.Delete(badChecksum);
        }
    }
}
