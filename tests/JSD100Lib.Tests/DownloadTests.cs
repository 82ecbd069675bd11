/*
 * Writes small Intel HEX files to temporary files and loads them with Download.Load: a valid file
 * must end with the completion status, and a bad checksum must throw JSDIOException.
 */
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
        public void LoadsAnIntelHexFirmwareFile()
        {
            Download download = new Download(new Auditorium("Test"));
            // These are an extended linear address record, a 16-byte data record and the
            // end-of-file record. Each record's last byte is the two's complement of the sum of
            // its other bytes; for example, 02+00+00+04+00+04 = 0x0A gives F6.
            string fileName = WriteHexFile(":020000040004F6", ":10FFF000000102030405060708090A0B0C0D0E0F89", ":00000001FF");

            download.Load(fileName);

            Assert.Equal("Hex file read Complete", download.Status);
            File.Delete(fileName);
        }

        [Fact]
        public void RefusesARecordWhoseChecksumDoesNotAgree()
        {
            Download download = new Download(new Auditorium("Test"));
            // The bytes 04 00 00 00 01 02 03 04 sum to 0x0E, whose two's complement is F2, so the
            // stated F3 is off by one.
            string badChecksum = WriteHexFile(":0400000001020304F3", ":00000001FF");

            Assert.Throws<JSDIOException>(() => download.Load(badChecksum));
            File.Delete(badChecksum);
        }
    }
}
