/*
 * Small static helpers for the hex-file code: reading a file's lines with a failure turned into a
 * null result, null-or-empty checks on arrays, copying a StringCollection into an array, and
 * parsing a string of hex digit pairs into bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using System.Globalization;

namespace IntelHexFormat
{
    internal static class Fn
    {
        public static string[] ReadAllLines(string filepath)
        {
            string[] ret = null;
            try
            {
                // An I/O error is set in HFErrorReport and gives a null result.
                ret = File.ReadAllLines(filepath);
            }
            catch { HFErrorReport.Set("File read error.", null); }
            return ret;
        }

        public static bool ArrayIsNullOrEmpty(Array ary)
        {
            return (ary == null || ary.Length == 0);
        }

        /// <summary>
        /// Gives null, not an empty array, when the collection is null or has no items.
        /// </summary>
        public static string[] ScToArray(StringCollection sc)
        {
            string[] ret = null;

            if (sc != null && 0 < sc.Count)
            {
                ret = new string[sc.Count];
                sc.CopyTo(ret, 0);
            }

            return ret;
        }
        
        /// <summary>
        /// Identical lines are all kept: the same record may stand in two 64 KB blocks.
        /// </summary>
        public static bool SafeScAdd(StringCollection sc, string str)
        {
            if (sc == null) { return false; }

            sc.Add(str);
            return true;
        }

        /// <summary>
        /// Reads two characters per byte, so an odd trailing digit is dropped: "ABC" gives { 0xAB }
        /// and "A" gives null. A non-hex pair makes byte.Parse throw, and nothing here catches it.
        /// </summary>
        public static byte[] HexStringToByteArray(string sHex)
        {
            if (string.IsNullOrEmpty(sHex))     { return null; }
            
            int iLen = sHex.Length / 2;
            if (iLen == 0){ return null; }

            byte[] bytes = new byte[iLen];

            for (int i = 0; i < iLen; i++)
            {
                bytes[i] = byte.Parse(sHex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }

            return bytes;
        }
    }
}
