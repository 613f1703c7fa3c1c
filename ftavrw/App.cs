using System.Collections.Specialized;
using IntelHexFormat;

namespace ftavrw
{
    /// <summary>
    /// Option state, set from ftavrw.ini and the command line.
    /// </summary>
    internal static class App
    {
        public static bool isGui;

        public static string[] flashFiles;
        public static string[] eepFiles;

        /// <summary>
        /// Actions and option prefixes given, such as "-e", "-rp", "go".
        /// </summary>
        public static StringCollection options = new StringCollection();

        public static uint devidx = 0;
        /// <summary>
        /// FT232R bit numbers in PaIdx order; null means the default wiring.
        /// </summary>
        public static int[] pinAssign = null;
        public static uint baudRate = BaudRate.DEFAULT;
        public static byte ftLatencyTimer = 2;
        /// <summary>
        /// Extra milliseconds to wait for read-back bytes.
        /// </summary>
        public static int ftAddReadAvailableWait = 0;

        public static EPause exitPause = EPause.Usually;

        public static byte fuseLo;
        public static byte fuseHi;
        public static byte fuseEx;
        public static byte lockBits;

        public static int hfFlashDataCount = Record.DEFAULT_DATACOUNT;
        public static int hfEepDataCount = Record.DEFAULT_DATACOUNT;

        public static string avrName = null;
    }
}
