using System.IO;
using SPIWriterLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The chip table: lookups and avrinfo.txt.
    /// </summary>
    public class AvrInfoMgrTests
    {
        [Fact]
        public void LookupByNameIgnoresCase()
        {
            Assert.Equal("ATmega328P", AvrInfoMgr.GetDeviceInfo("mega328P").Name);
            // Options reach the lookup lower-cased.
            Assert.Equal("ATmega328P", AvrInfoMgr.GetDeviceInfo("mega328p").Name);
            Assert.Equal("ATtiny13A", AvrInfoMgr.GetDeviceInfo("tiny13a").Name);
            // Matching is on the whole name, so a name that is only a prefix of a listed one gives
            // null.
            Assert.Null(AvrInfoMgr.GetDeviceInfo("mega328"));
        }

        [Fact]
        public void LookupBySignatureNeedsAllThreeBytes()
        {
            AvrInfo info = AvrInfoMgr.GetDeviceInfo(new byte[] { 0x1E, 0x93, 0x0B });
            Assert.Equal("ATtiny85", info.Name);
            Assert.Equal(8192, info.FlashSizeByte);
            Assert.Equal(512, info.EEPRomSizeByte);

            // One differing byte gives null, as does a signature of only two bytes.
            Assert.Null(AvrInfoMgr.GetDeviceInfo(new byte[] { 0x1E, 0x93, 0x0C }));
            Assert.Null(AvrInfoMgr.GetDeviceInfo(new byte[] { 0x1E, 0x93 }));
        }

        [Fact]
        public void AvrInfoTxtIsParsedOrRejectedWhole()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Quotes are optional, and the comment and blank lines are skipped; names gain the
                // AT prefix.
                File.WriteAllLines(path, new[] {
                    "// name, signature, words/page, pages, bytes/page, pages, fuse masks, lock mask, osccal",
                    "",
                    "\"mega644P\", \"1E 96 0A\", 128, 256, 8, 256, \"FF DF 07\", 0x3F, 1",
                    "tiny26, 1E 91 09, 16, 64, 4, 32, FF 17 00, 3, 4" });
                AvrInfo[] list = AvrInfoMgr.MakeAvrInfoList(path);
                Assert.Equal(2, list.Length);
                Assert.Equal("ATmega644P", list[0].Name);
                // 128 words per page times 256 pages times 2 bytes gives 65536.
                Assert.Equal(65536, list[0].FlashSizeByte);
                Assert.Equal(0x17, list[1].FuseMask.Hi);
                Assert.Equal(4, list[1].OscCal);
                Assert.Same(list[1], AvrInfoMgr.GetDeviceInfo(new byte[] { 0x1E, 0x91, 0x09 }, list));

                // One unreadable field makes the whole list null, not a shorter one.
                File.AppendAllText(path, "tiny99, 1E 90 99, 16, x, 4, 32, FF FF FF, 3, 1\n");
                Assert.Null(AvrInfoMgr.MakeAvrInfoList(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
