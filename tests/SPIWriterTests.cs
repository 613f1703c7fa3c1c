/*
 * Drives SPIWriter directly against FT232R device 0, as Program does. The constructor opens the
 * device in bit-bang mode, powers up the target, enters programming mode and sets the target
 * description from the signature it reads, in that order. Every test gets its own folder and
 * opened device, and Dispose closes the device and removes the folder. Images are full-size arrays
 * in which 0xFF means erased.
 */
using System;
using System.IO;
using System.Linq;
using FTD2XX_NET;
using SPIWriterLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SPIWriter's page and range rules, joined to the FT232R as Program joins it.
    /// </summary>
    public class SPIWriterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "spiwriter-test-" + Guid.NewGuid().ToString("N"));
        private readonly FTDI ftdev = new FTDI();
        private readonly SPIWriter spi;
        private readonly AvrInfo avr;

        public SPIWriterTests()
        {
            // The stand-in keeps its chip in the working folder.
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);

            Assert.Equal(FTDI.FT_STATUS.FT_OK, ftdev.OpenByIndex(0));
            // Mode 0x04 is FTDI's synchronous bit-bang mode.
            ftdev.SetBitMode(PaIdx.DEFAULT_MASK, 0x04);
            spi = new SPIWriter(ftdev, 2, 0, null);
            spi.PowerUpSequence(2);
            Assert.True(spi.ProgrammingEnable());
            // The description comes from the signature just read, so every size the tests use
            // follows the chip.
            avr = AvrInfoMgr.GetDeviceInfo(spi.ReadSignatureByte());
            spi.SetTargetAvrInfo(avr);
        }

        public void Dispose()
        {
            ftdev.Close();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(dir, true);
        }

        private static byte[] Image(int size, int start, int end)
        {
            byte[] image = Enumerable.Repeat((byte)0xFF, size).ToArray();
            // Bytes from start up to end − 1 get i × 7 cut to a byte; every other byte stays 0xFF.
            for (int i = start; i < end; i++) { image[i] = (byte)(i * 7); }
            return image;
        }

        [Fact]
        public void FlashImageAcrossPagesReadsBack()
        {
            // 128-byte pages: the data starts and ends inside a page and spans four.
            byte[] image = Image(avr.FlashSizeByte, 0x70, 0x1A3);
            // 0x7F00 lies in page 254, far from the rest, so a lone page and the erased gap before
            // it are checked as well.
            image[0x7F00] = 0x42;
            Assert.True(spi.WriteProgramMemory(image));
            Assert.Equal(image, spi.ReadProgramMemory());
        }

        [Fact]
        public void EepromImageWritesOnlyThePagesFromFirstToLastData()
        {
            byte[] before = Image(avr.EEPRomSizeByte, 0, 0x20);
            Assert.True(spi.WriteEEPRomMemoryPage(before));

            byte[] image = Image(avr.EEPRomSizeByte, 0x05, 0x0E);
            // Data spans 0x05–0x0D, so 4-byte pages 1 to 3 (0x04–0x0F) are written whole. 0x04,
            // 0x07, 0x0E and 0x0F become FF over the earlier values, while page 0 and pages 4
            // onward keep them.
            image[0x07] = 0xFF;
            Assert.True(spi.WriteEEPRomMemoryPage(image));

            byte[] read = spi.ReadEEPRomMemory();
            Assert.Equal(before.Take(4), read.Take(4));
            Assert.Equal(image.Skip(4).Take(12), read.Skip(4).Take(12));
            Assert.Equal(before.Skip(16).Take(16), read.Skip(16).Take(16));
        }

        [Fact]
        public void RangedReadsKeepAbsoluteAddresses()
        {
            byte[] flash = Image(avr.FlashSizeByte, 0, 0x200);
            byte[] eeprom = Image(avr.EEPRomSizeByte, 0, 0x20);
            Assert.True(spi.WriteProgramMemory(flash));
            Assert.True(spi.WriteEEPRomMemoryPage(eeprom));

            byte[] read = spi.ReadProgramMemory(0x101, 5);
            // flash[0x100] is 0x00 and flash[0x106] is 0x2A, so FF at those indexes shows that
            // only 0x101–0x105 were read.
            Assert.Equal(avr.FlashSizeByte, read.Length);
            Assert.Equal(flash.Skip(0x101).Take(5), read.Skip(0x101).Take(5));
            Assert.Equal(0xFF, read[0x100]);
            Assert.Equal(0xFF, read[0x106]);

            read = spi.ReadEEPRomMemory(3, 4);
            Assert.Equal(eeprom.Skip(3).Take(4), read.Skip(3).Take(4));
            // eeprom[2] is 0x0E, so the FF there shows the read began at 3.
            Assert.Equal(0xFF, read[2]);
        }
    }
}
