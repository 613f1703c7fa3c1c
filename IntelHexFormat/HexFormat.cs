/*
 * Converts between Intel HEX text and a flat byte image. WriteToBuffer checks each record's
 * checksum through Record, tracks the base from type 2 records, copies data to base plus record
 * address in the caller's buffer, and stops at the end record. ByteArrayToHexFormat walks the
 * image in 64 KB blocks, puts a segment record before the first data record of each later block,
 * drops trailing 0xFF words and closes with the end record. Both report failures through
 * HFErrorReport and return 0 or null.
 */
using System;
using System.Linq;
using System.Collections.Specialized;

namespace IntelHexFormat
{
    internal static class HexFormat
    {
        public const int MAX_DATA_SIZE = 0xFFFFF;

        public static int HexFileToWriteBuffer(string filepath, byte[] writeBuf)
        {
            return WriteToBuffer(Fn.ReadAllLines(filepath), writeBuf);
        }

        /// <summary>
        /// Returns the number of data bytes copied, not the highest address. A result of 0 means
        /// either an error or no data, and only HFErrorReport tells them apart. This method sets
        /// HFErrorReport but never clears it, and bytes written before a failure stay in writeBuf.
        /// </summary>
        public static int WriteToBuffer(string[] hexRecords, byte[] writeBuf)
        {
            if (Fn.ArrayIsNullOrEmpty(hexRecords)) { return 0; }
            if (Fn.ArrayIsNullOrEmpty(writeBuf)) { return 0; }
            
            string line     = null;
            int iOffsetAdrs = 0;
            int iDataCount  = 0;
            
            try
            {
                foreach (string s in hexRecords)
                {
                    line = s.Trim();

                    // Record keeps one parsed line in static state, so it is cleared before each
                    // Explode. A blank line fails Explode and aborts the whole conversion as a
                    // checksum error.
                    Record.Reset();
                    // For a valid record, all its bytes, checksum included, sum to a multiple of
                    // 256.
                    if (! Record.Explode(line) || ((Record.SumRecordBytes() & 0xFF) != 0))
                    {
                        HFErrorReport.Set("HexFormat / Checksum error.", line);
                        return 0;
                    }

                    switch (Record.RecordType)
                    {
                        case Record.TypeID.DataRecord:
                            if (Record.DataCount == 0) { continue; }
                            // Record.Adrs is a signed short, so it is read as unsigned here.
                            int iBufAdrs = iOffsetAdrs + (ushort)Record.Adrs;
                            for (int i = 0; i < Record.DataCount; i++)
                            {
                                // The check is made per byte, so a record that runs past the
                                // buffer end fails only after its first bytes are written.
                                if (writeBuf.Length <= iBufAdrs)
                                {
                                    HFErrorReport.Set("Address error.", line);
                                    return 0;
                                }
                                writeBuf[iBufAdrs] = Record.DataBytes[i];
                                iBufAdrs++;
                            }
                            iDataCount += Record.DataCount;
                            break;

                        // The base holds for all following data records. For example, data 10 00
                        // gives (0x1000 << 4) = 0x10000. Other record types pass the checksum and
                        // are then ignored.
                        case Record.TypeID.SegmentRecord:
                            if (Record.DataCount == 0) { continue; }
                            iOffsetAdrs = Record.GetOffsetAdrs();
                            break;
                    }

                    // Lines after the end record are never parsed.
                    if (Record.IsEndRecord) { break; }
                }
            }
            catch
            {
                HFErrorReport.Set("Hexfile convert error.", line);
                return 0;
            }

            return iDataCount;
        }  // func

        public static string[] ByteArrayToHexFormat(byte[] datas)
        {
            return ByteArrayToHexFormat(datas, Record.DEFAULT_DATACOUNT);
        }

        public static string[] ByteArrayToHexFormat(byte[] datas, int dataCount)
        {
            // Null or an oversized image returns null without setting HFErrorReport. An empty
            // array gives only the end record.
            if (datas == null || MAX_DATA_SIZE < datas.Length) { return null; }

            // Out-of-range record sizes are clamped to 255.
            if (dataCount <= 0 || Record.MAX_DATACOUNT < dataCount) { dataCount = Record.MAX_DATACOUNT; }

            int iPageAdrs;
            string sRecordSegment = null;
            string sRecord;
            bool isDirty = false;
            StringCollection collectedLines = new StringCollection();

            int len;
            
            // A record stops at the end of its 64 KB block, so each block starts a new record.
            for (int idx = 0; idx < datas.Length; idx += Math.Min(dataCount, 0x10000 - idx % 0x10000))
            {
                iPageAdrs = idx % 0x10000;
                // At a block start after the first, a segment record is built, for example base
                // data 0x2000 for idx 0x20000. It is held back until a data record follows, so a
                // block of only 0xFF bytes emits nothing.
                if (iPageAdrs == 0 && 0 < idx)
                {
                    sRecordSegment = Record.BuildSegmentRecord(idx);
                    if (sRecordSegment == null) 
                    {
                        HFErrorReport.Set("Segment record error." + string.Format(" 0x{0:X}", idx), null);
                        return null;
                    }
                    isDirty = true;
                }

                // Example with dataCount 255: 257 full records cover 0x0000 to 0xFFFE, so the
                // record at 0xFFFF holds one byte and the next one opens the new block.
                len = Math.Min(Math.Min(dataCount, 0x10000 - iPageAdrs), datas.Length - idx);
                
                int i;
                // Steps back pair by pair from the end and drops pairs that are both 0xFF. With an
                // odd len, the first byte is never checked. A record trimmed to nothing is
                // skipped, and idx still advances by the untrimmed step.
                for (i = len - 2; 0 <= i; i -= 2)
                {
                    if ((datas[idx + i] & datas[idx + i + 1]) != 0xFF) { break; }
                    len -= 2;
                }

                if (len != 0)
                {
                    sRecord = Record.BuildDataRecord((short)iPageAdrs, datas, idx, len);
                    if (sRecord == null) 
                    {
                        HFErrorReport.Set("Data record error." + string.Format(" 0x{0:X}", idx), null);
                        return null; 
                    }

                    if (isDirty)
                    {
                        Fn.SafeScAdd(collectedLines, sRecordSegment);
                        isDirty = false;
                    }

                    Fn.SafeScAdd(collectedLines, sRecord);
                }

            } // for

            Fn.SafeScAdd(collectedLines, Record.BuildEndRecord());

            return Fn.ScToArray(collectedLines);
        }

    } // class
} // namespace
