/*
 * Checks HexFormat in both directions. WriteToBuffer parses Intel HEX lines into a caller's
 * buffer, returns the number of data bytes and reports failures through the static HFErrorReport.
 * ByteArrayToHexFormat turns an image back into lines. Every buffer starts as all 0xFF so
 * untouched bytes can be told from written ones, and the writing tests feed their lines back
 * through WriteToBuffer to show both sides agree.
 */
using System;
using System.Linq;
using IntelHexFormat;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Intel HEX reading and writing rules.
    /// </summary>
    public class HexFormatTests
    {
        private const string End = ":00000001FF";

        private static byte[] Erased(int size)
        {
            return Enumerable.Repeat((byte)0xFF, size).ToArray();
        }

        private static int Read(byte[] buf, params string[] lines)
        {
            // HFErrorReport holds its state in static members, so each parse starts from a reset
            // and the asserts see only this call's message and line.
            HFErrorReport.Reset();
            return HexFormat.WriteToBuffer(lines, buf);
        }

        [Fact]
        public void ReadingRejectsBadRecords()
        {
            byte[] buf = Erased(32);
            // The right checksum is 0x85: 06+00+10+00+11+22+33+44+55+66 sums to 0x17B, and the
            // two's complement of 0x7B is 0x85, so 84 fails and the call returns 0.
            Assert.Equal(0, Read(buf, ":0600100011223344556684", End));
            Assert.Equal("HexFormat / Checksum error.", HFErrorReport.Mes);
            Assert.Equal(":0600100011223344556684", HFErrorReport.Line);

            // This checksum, 7A, is right, but two bytes at 0x1F reach 0x20, one past the 32-byte
            // buffer.
            Assert.Equal(0, Read(buf, ":02001F00AABB7A", End));
            Assert.Equal("Address error.", HFErrorReport.Mes);
        }

        [Fact]
        public void ReadingPlacesDataAtItsAddress()
        {
            byte[] buf = Erased(0x10020);
            // The segment record sets the base to 0x1000 × 16 = 0x10000, so the next record's
            // offset 0x10 lands at 0x10010. The count 8 is 6 + 2 data bytes, and the line after
            // the end record raises no error.
            Assert.Equal(8, Read(buf, ":0600100011223344556685", ":020000021000EC", ":02001000AABB89", End, ":garbage"));
            Assert.False(HFErrorReport.IsError);
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, buf.Skip(0x10).Take(6).ToArray());
            Assert.Equal(new byte[] { 0xAA, 0xBB }, buf.Skip(0x10010).Take(2).ToArray());
            // The byte just past the six-byte record keeps its erased value.
            Assert.Equal(0xFF, buf[0x16]);
        }

        [Fact]
        public void ReadingAddressesFrom0x8000()
        {
            byte[] buf = Erased(0x10000);
            // With no segment record, offset 0x8000 maps straight to index 0x8000.
            Assert.Equal(2, Read(buf, ":02800000123438", End));
            Assert.False(HFErrorReport.IsError);
            Assert.Equal(0x12, buf[0x8000]);
            Assert.Equal(0x34, buf[0x8001]);
        }

        [Fact]
        public void WritingSplitsRecordsAndLeavesErasedWordsOut()
        {
            byte[] data = Erased(0x20);
            for (int i = 0; i < 6; i++) { data[i] = (byte)(i + 1); }
            data[0x11] = 0x55;

            // With 8-byte records, bytes 0–5 make one record and the FF word at 6–7 is dropped.
            // 0x08–0x0F are all FF and get no record, while the FF at 0x10 stays because it shares
            // a word with the 0x55 at 0x11.
            Assert.Equal(new[] { ":06000000010203040506E5", ":02001000FF559A", End },
                         HexFormat.ByteArrayToHexFormat(data, 8));
        }

        [Fact]
        public void WritingStartsEach64KBlockWithASegmentRecord()
        {
            byte[] data = Erased(0x20010);
            data[0x8000] = 0x12;
            data[0x8001] = 0x34;
            data[0x10000] = 0xAA;
            data[0x10001] = 0xBB;
            data[0x20000] = 0x01;

            string[] lines = HexFormat.ByteArrayToHexFormat(data);
            // Block 0 needs no segment record. The blocks at 0x10000 and 0x20000 each open with
            // segment 0x1000 or 0x2000 and then use offset 0, and the FF at 0x20001 is kept with
            // the 01 beside it.
            Assert.Equal(new[] { ":02800000123438", ":020000021000EC", ":02000000AABB99", ":020000022000DC", ":0200000001FFFE", End }, lines);

            byte[] back = Erased(data.Length);
            Read(back, lines);
            Assert.Equal(data, back);
        }

        [Theory]
        [InlineData(255)]
        [InlineData(15)]
        public void WritingRecordsOfOddSize(int size)
        {
            byte[] data = Erased(0x400);
            for (int i = 0; i < 0x300; i++) { data[i] = (byte)i; }

            string[] lines = HexFormat.ByteArrayToHexFormat(data, size);
            Assert.NotNull(lines);
            // Bytes 0–254 (or 0–14) hold their own index and none is 0xFF, so the first record is
            // full length.
            Assert.StartsWith(":" + size.ToString("X2") + "000000", lines[0]);

            byte[] back = Erased(data.Length);
            Read(back, lines);
            Assert.Equal(data, back);
        }
    }
}
