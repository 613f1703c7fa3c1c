/*
 * Holds AVR device descriptions and finds one by name or by its three signature bytes. A built-in
 * table serves the one-argument lookups. MakeAvrInfoList can build another table from a
 * comma-separated text file, which the two-argument overloads search the same way. Each AvrInfo
 * parses its hex strings once in its constructor and falls back to all-0xFF bytes when a string is
 * unreadable. It takes the flash size in bytes from the second signature byte and the EEPROM size
 * from its page figures.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

namespace SPIWriterLib
{
    internal static class AvrInfoMgr
    {
        /// <summary>
        /// Each entry gives, in constructor order: the name without the AT prefix, the signature as
        /// three space-separated hex bytes, flash words per page, flash page count, EEPROM bytes
        /// per page, EEPROM page count, three fuse masks as hex, the lock mask and the OscCal
        /// value.
        /// </summary>
        private static readonly AvrInfo[] AvrInfoList = new AvrInfo[]
        {
            new AvrInfo("tiny13A", "1E 90 07",	16,	32,	4,	16,	"7F 1F 00",	3, 2),
            new AvrInfo("tiny2313", "1E 91 0A",	16,	64,	4,	32,	"FF DF 01",	3, 2),
            new AvrInfo("tiny4313", "1E 92 0D",	32,	64,	4,	64,	"FF DF 01",	3, 2),
            new AvrInfo("tiny45", "1E 92 06",	32,	64,	4,	64,	"FF FF 01",	3, 2),
            new AvrInfo("tiny85", "1E 93 0B",	32,	128,	4,	128, "FF FF 01", 3, 2),
            new AvrInfo("tiny861A", "1E 93 0D", 32, 128, 4, 128, "FF FF 01", 3, 1),
            new AvrInfo("mega8", "1E 93 07",	32,	128,	4,	128,	"FF DF 00",	63, 4),
            new AvrInfo("mega48", "1E 92 05",	32,	64,	4,	64,	"FF DF 01",	3, 1),
            new AvrInfo("mega48P", "1E 92 0A",	32,	64,	4,	64,	"FF DF 01",	3, 1),
            new AvrInfo("mega88", "1E 93 0A",	32,	128,	4,	128,	"FF DF 07",	63, 1),
            new AvrInfo("mega88P", "1E 93 0F",	32,	128,	4,	128,	"FF DF 07",	63, 1),
            new AvrInfo("mega168", "1E 94 06",	64,	128,	4,	128,	"FF DF 07",	63, 1),
            new AvrInfo("mega168P", "1E 94 0B",	64,	128,	4,	128,	"FF DF 07",	63, 1),
            new AvrInfo("mega328P", "1E 95 0F",	64,	256,	4,	256,	"FF DF 07",	63, 1)
        };

        public static AvrInfo GetDeviceInfo(string devName)
        {
            return GetDeviceInfo(devName, AvrInfoList);
        }

        /// <summary>
        /// The search is linear and the first match wins. A null or empty name or list gives null.
        /// </summary>
        public static AvrInfo GetDeviceInfo(string devName, AvrInfo[] avrInfoList)
        {
            if (string.IsNullOrEmpty(devName)) { return null; }
            if (avrInfoList == null || avrInfoList.Length == 0) { return null; }

            // Table names carry the "AT" prefix added by the AvrInfo constructor, so "tiny85"
            // matches "ATtiny85". The comparison ignores case, since options are lower-cased.
            devName = "AT" + devName;

            for (int i = 0; i < avrInfoList.Length; i++)
            {
                if (string.Equals(devName, avrInfoList[i].Name, StringComparison.OrdinalIgnoreCase))
                {
                    return avrInfoList[i];
                }
            }

            return null;
        }

        public static AvrInfo GetDeviceInfo(byte[] sigBytes)
        {
            return GetDeviceInfo(sigBytes, AvrInfoList);
        }

        /// <summary>
        /// Returns the first entry whose three bytes all match in order. A null or wrong-sized
        /// array gives null.
        /// </summary>
        public static AvrInfo GetDeviceInfo(byte[] sigBytes, AvrInfo[] avrInfoList)
        {
            if (sigBytes == null || sigBytes.Length != AvrInfo.SIGNATURE_BYTE_SIZE) { return null; }
            if (avrInfoList == null || avrInfoList.Length == 0) { return null; }

            AvrInfo avrInfo;
            bool isMatch;

            for (int i = 0; i < avrInfoList.Length; i++)
            {
                avrInfo = avrInfoList[i];

                isMatch = true;
                for (int j = 0; isMatch && j < AvrInfo.SIGNATURE_BYTE_SIZE; j++)
                {
                    isMatch = isMatch && (avrInfo.SignatureBytes[j] == sigBytes[j]);
                }

                if (isMatch)
                {
                    return avrInfo;
                }

            }
            return null;
        }
        

        /// <summary>
        /// Expects one device per line with nine comma-separated columns in constructor order, and
        /// skips lines that are blank or start with //. The text is read as Shift JIS. Double
        /// quotes are stripped only from the name, signature and fuse-mask columns. Numbers are
        /// decimal, except the lock mask, which is hex with an optional 0x. The split removes empty
        /// fields, which shifts the later columns. Any parse error or short line makes the whole
        /// result null, as does a missing file.
        /// </summary>
        public static AvrInfo[] MakeAvrInfoList(string filepath)
        {
            if (string.IsNullOrEmpty(filepath) || ! File.Exists(filepath)) { return null; }

            Encoding SJIS = Encoding.GetEncoding("shift_jis");

            string name;
            string strSigByte;
            int flashWordPerPage;
            int flashSizePage;
            int eepromBytePerPage;
            int eepromSizePage;
            string strFuseMask;
            byte lockMask;
            int osccal;

            char[] CHAR_COMMA = new char[] {','};
            char[] CHAR_DOUBLE_QUOT = new char[] {'"'};
            string str;
            string[] cols;
            AvrInfo[] tmpList;
            AvrInfo[] avrInfoList = null;
            int rows = 0;
            
            try
            {
                string[] strs = File.ReadAllLines(filepath, SJIS);

                // Sized for every line as an upper bound. Only the filled rows are copied out
                // below.
                tmpList = new AvrInfo[strs.Length];

                foreach (string s in strs)
                {
                    str = s.Trim();

                    if (str.Length == 0) { continue; }

                    if (str.StartsWith("//")) { continue; }

                    cols = str.Split(CHAR_COMMA, StringSplitOptions.RemoveEmptyEntries);

                    name        = cols[0].Trim().Trim(CHAR_DOUBLE_QUOT);
                    strSigByte  = cols[1].Trim().Trim(CHAR_DOUBLE_QUOT);
                    flashWordPerPage = int.Parse(cols[2], NumberStyles.Integer);
                    flashSizePage    = int.Parse(cols[3], NumberStyles.Integer);
                    eepromBytePerPage = int.Parse(cols[4], NumberStyles.Integer);
                    eepromSizePage    = int.Parse(cols[5], NumberStyles.Integer);
                    strFuseMask = cols[6].Trim().Trim(CHAR_DOUBLE_QUOT);
                    lockMask    = byte.Parse(cols[7].Replace("0x", ""), NumberStyles.HexNumber);
                    osccal      = int.Parse(cols[8], NumberStyles.Integer);

                    tmpList[rows++] = new AvrInfo(
                                                name, strSigByte, 
                                                flashWordPerPage, flashSizePage,
                                                eepromBytePerPage, eepromSizePage,
                                                strFuseMask, lockMask, osccal
                                        );
                }

                avrInfoList = new AvrInfo[rows];
                Array.Copy(tmpList, avrInfoList, avrInfoList.Length);
            }
            catch
            {
                return null;
            }

            return avrInfoList;
        }

        /// <summary>
        /// Lists names from the built-in table only, each with its AT prefix.
        /// </summary>
        public static string[] GetSupportedAvrList()
        {
            string[] ret = new string[AvrInfoList.Length];

            for (int i = 0; i < AvrInfoList.Length; i++)
            {
                ret[i] = AvrInfoList[i].Name;
            }

            return ret;
        }
    }

    /// <summary>
    /// Describes one device. All fields are readonly and set in the constructor, where the
    /// signature and fuse-mask strings are parsed as three space-separated hex bytes.
    /// </summary>
    internal class AvrInfo
    {
        public const int SIGNATURE_BYTE_SIZE = 3;
        private const int SB_ATMEL      = 0;
        private const int SB_FLASH      = 1;
        private const int SB_DEVICE     = 2;

        private static readonly byte[] DefaultSigBytes  = new byte[] { 0xFF, 0xFF, 0xFF };
        private static readonly byte[] DefaultFuseMasks = new byte[] { 0xFF, 0xFF, 0xFF };

        public readonly string	Name;
        public readonly byte[]	SignatureBytes;
        public readonly byte[]  FuseMasks;
        public readonly byte	LockMask;
        
        public readonly int  	FlashSizeByte;
        public readonly int  	FlashSizePage;
        public readonly int  	FlashWordPerPage;
        public readonly int 	EEPRomSizeByte;
        public readonly int 	EEPRomSizePage;
        public readonly int 	EEPRomBytePerPage;
        public readonly int 	OscCal;

        public readonly TFuseMask FuseMask;

        public AvrInfo( 
                            string name, string strSigByte, 
                            int flashWordPerPage, int flashSizePage,
                            int eepromBytePerPage, int eepromSizePage,
                            string strFuseMask, byte lockMask, int osccal
                        )
        {
           // Every name gets the AT prefix that the name lookup also adds. A null or empty name
           // becomes ATxxxx.
           Name = "AT" + (string.IsNullOrEmpty(name) ? "xxxx" : name);
           // An unreadable string yields the shared default array itself, not a copy.
           SignatureBytes = StrBytesToByteArray(strSigByte, SIGNATURE_BYTE_SIZE, DefaultSigBytes);
           FuseMasks = StrBytesToByteArray(strFuseMask, SIGNATURE_BYTE_SIZE, DefaultFuseMasks);
           
           // FuseMask holds the same three bytes as FuseMasks, split into named fields.
           FuseMask.Lo = FuseMasks[0];
           FuseMask.Hi = FuseMasks[1];
           FuseMask.Ex = FuseMasks[2];
           
           LockMask = lockMask;
           // The flash size in bytes comes from the signature, not from the page figures passed
           // in.
           FlashSizeByte = GetFlashSizeFromSigByte(SignatureBytes[SB_FLASH]);
           FlashSizePage = flashSizePage;
           FlashWordPerPage = flashWordPerPage;
           EEPRomSizePage = eepromSizePage;
           EEPRomBytePerPage = eepromBytePerPage;
           // Example: 4 bytes per page and 64 pages give 256 bytes.
           EEPRomSizeByte = EEPRomBytePerPage * EEPRomSizePage;
           OscCal = osccal;
        }

        private static byte[] StrBytesToByteArray(string strBytes, int count)
        {
            return StrBytesToByteArray(strBytes, count, null);
        }

        /// <summary>
        /// Split with null separators cuts at whitespace into at most count pieces, and the last
        /// piece keeps any rest. So "AA BB CC DD" leaves "CC DD" as the third piece, its parse
        /// fails and the default is returned. Fewer than count pieces also give the default.
        /// </summary>
        private static byte[] StrBytesToByteArray(string strBytes, int count, byte[] defaultArray)
        {
            byte[] ret = defaultArray;
            try
            {
                string[] ss = strBytes.Split((char[])null, count, StringSplitOptions.RemoveEmptyEntries);

                ret = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    ret[i] = byte.Parse(ss[i], System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch
            {
                ret = defaultArray;
            }
            
            return ret;
        }
              
        /// <summary>
        /// 0x90 gives 2^0 * 1024 = 1024 bytes, and each step up doubles it.
        /// </summary>
        private static int GetFlashSizeFromSigByte(byte sigByteFlash)
        {
            // A byte below 0x90 gives a negative power, a fraction that is multiplied before the
            // cast. For example, 0x8F gives 0.5 * 1024 = 512.
            return (int)(Math.Pow(2.0, sigByteFlash - 0x90) * 1024);
        }
    }
}
