/*
 * Parses and builds single Intel HEX records. Parsing keeps its result in static properties shared
 * by the whole process: a caller runs Reset, then Explode on one line, then reads the fields,
 * SumRecordBytes or GetOffsetAdrs before the next line replaces them. Building goes through
 * Implode, which writes count, address, type and data as hex and appends the two's-complement
 * checksum. BuildDataRecord and BuildSegmentRecord wrap it, while BuildEndRecord returns a fixed
 * string.
 */
using System;
using System.Linq;
using System.Text;

namespace IntelHexFormat
{
    internal static class Record
    {
        public const string END_RECORD_STRING = ":00000001FF";
        public const int DEFAULT_DATACOUNT = 16;
        public const int MAX_DATACOUNT = 255;
        public const string Mark = ":";

        public static int DataCount { get; private set; }
        public static short Adrs { get; private set; }
        public static byte RecordType { get; private set; }
        public static byte[] DataBytes { get; private set; }
        public static byte Chksum { get; private set; }
        public static bool IsEndRecord { get; private set; }

        public struct TypeID
        {
            public const byte DataRecord    = 0;
            public const byte EndRecord     = 1;
            public const byte SegmentRecord = 2;
        }

        public static void Reset()
        {
            DataCount   = Chksum    = 0;
            Adrs        = 0;
            // 255 is none of the TypeID values, so a cleared record matches no case.
            RecordType  = MAX_DATACOUNT;
            DataBytes   = null;
            IsEndRecord = false;
        }

        private static byte HiByte(short adrs)  { return (byte)((adrs >> 8) & 0xFF); }
        private static byte LoByte(short adrs)  { return (byte)(adrs & 0xFF); }

        public static bool Explode(string line)
        {
            // END_RECORD_STRING has the shortest valid length: a colon and ten hex digits for the
            // count, two address bytes, type and checksum.
            if (line == null || line.Length < END_RECORD_STRING.Length) { return false; }
            if (! line.StartsWith(Mark)) { return false; }

            // A non-hex digit makes byte.Parse throw here, outside the try below, so the exception
            // reaches the caller.
            byte[] recordBytes = Fn.HexStringToByteArray(line.Substring(Mark.Length));
            if (recordBytes == null) { return false; }

            int idx;

            try
            {
                idx = 0;
                DataCount = recordBytes[idx]; idx++;
                Adrs = (short)((recordBytes[idx] << 8) + recordBytes[idx + 1]); idx += 2;
                RecordType = recordBytes[idx]; idx++;

                if (0 < DataCount)
                {
                    DataBytes = new byte[DataCount];
                    Array.Copy(recordBytes, idx, DataBytes, 0, DataCount);
                    idx += DataCount;
                }

                // A count larger than the bytes present makes an index run past the array, which
                // throws and gives false. Bytes after the checksum are ignored.
                Chksum = recordBytes[idx];
            }
            catch
            {
                return false;
            }

            IsEndRecord = (RecordType == TypeID.EndRecord);

            return true;
        }

        private static string Implode(byte recordType, short adrs, byte[] dataBytes)
        {
            if (Fn.ArrayIsNullOrEmpty(dataBytes)) { return null; }
            return Implode(recordType, adrs, dataBytes, 0, dataBytes.Length);
        }

        private static string Implode(byte recordType, short adrs, byte[] dataBytes, int idxStart, int length)
        {
            if (Fn.ArrayIsNullOrEmpty(dataBytes)) { return null; }

            if (idxStart < 0 || dataBytes.Length <= idxStart || length < 0) { return null; }
            if (dataBytes.Length < (idxStart + length)) { return null; }
            if (MAX_DATACOUNT < length) { return null; }

            int iSum = length + HiByte(adrs) + LoByte(adrs) + recordType;
            StringBuilder stb = new StringBuilder((length + 10) * 2);

            // X4 on a short prints its 16 bits, so an address cast from 0xFF00 still appears as
            // FF00.
            stb.AppendFormat("{0:X2}{1:X4}{2:X2}", length, adrs, recordType);

            int idx;
            for (idx = idxStart; idx < idxStart + length; idx++)
            {
                stb.AppendFormat("{0:X2}", dataBytes[idx]);
                iSum += dataBytes[idx];
            }

            // Example: count 2, address 0, type 2 and data 10 00 sum to 0x14, so the checksum is
            // 0x100 - 0x14 = 0xEC, giving ":020000021000EC". A sum of 0 mod 256 keeps 00.
            iSum &= 0xFF;
            if (0 < iSum)
            {
                iSum = 0x100 - iSum;
            }

            return ":" + stb.ToString() + iSum.ToString("X2");

        } // Implode

        /// <summary>
        /// Any length from 1 to 255. Trailing 0xFFFF words are trimmed, and a record with nothing
        /// left gives null.
        /// </summary>
        public static string BuildDataRecord(short adrs, byte[] dataBytes, int idxStart, int length)    
        {
            int iLen = Math.Min(length, dataBytes.Length - idxStart);
            if (MAX_DATACOUNT < iLen) { iLen = MAX_DATACOUNT; }
            if (iLen < 1) { return null; }

            int idx;
            for (idx = iLen - 2; 0 <= idx; idx -= 2)
            {
                if ((dataBytes[idxStart + idx] & dataBytes[idxStart + idx + 1]) != 0xFF) { break; }
                iLen -= 2;
            }
            if (iLen == 0) { return null; }

            return Implode(TypeID.DataRecord, adrs, dataBytes, idxStart, iLen);
        }

        /// <summary>
        /// Implode refuses empty data, so this zero-length record is kept as a constant.
        /// </summary>
        public static string BuildEndRecord()
        {
            return END_RECORD_STRING;
        }

        public static string BuildSegmentRecord(int offsetAdrs)
        {
            // Offsets up to 0xF0000 are accepted. The shift right by 4 drops the low nibble, so
            // 0x30000 becomes base 0x3000, sent as data 30 00 at address 0.
            if (0xF0000 < offsetAdrs) { return null; }

            short iExtAdrs = (short)(offsetAdrs >> 4);
            byte[] dataBytes = { HiByte(iExtAdrs), LoByte(iExtAdrs) };

            return Implode(TypeID.SegmentRecord, 0, dataBytes);
        }

        /// <summary>
        /// Adds every field byte and the checksum. For a valid record, the low byte of the result
        /// is 0. A missing DataBytes sets HFErrorReport.IsError without a message.
        /// </summary>
        public static int SumRecordBytes()
        {
            int ret = 0;
            
            try
            {
                ret = DataCount + HiByte(Adrs) + LoByte(Adrs) + RecordType;

                for (int i = 0; i < DataCount; i++)
                {
                    ret += DataBytes[i];
                }

                ret += Chksum;
            }
            catch
            {
                HFErrorReport.IsError = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Reads up to four data bytes big-endian and shifts the result left by 4, which undoes
        /// BuildSegmentRecord: data 30 00 gives 0x30000. A non-segment record, or one with more
        /// than four data bytes, gives 0.
        /// </summary>
        public static int GetOffsetAdrs()
        {
            if (Record.RecordType != Record.TypeID.SegmentRecord) { return 0; }
            if (4 < Record.DataCount) { return 0; }
            
            int ret = 0;
                        
            for (int i = 0; i < Record.DataCount; i++)
            {
                ret = (ret << 8) + Record.DataBytes[i];
            }
            ret = ret << 4;

            return ret;
        }
    }
}
