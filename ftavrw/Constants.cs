/*
 * Shared constants: pause modes, numeric error codes with input and device errors apart from the
 * FT232 errors that start at 21, the go and stop command words, and baud rate limits in 4800
 * steps.
 */
using IntelHexFormat;
using SPIWriterLib;

namespace ftavrw
{
    internal enum EPause
    {
        Usually,
        ErrorOccur,
        NotPause,
    }

    internal enum ErrorCode
    {
        NormalTermination   = 0,

        FileReadError       = 1,
        HexFileError        = 2,
        OptionError         = 3,

        UnknownDevice       = 4,
        
        FT232_OpenError     = 21,
        FT232_InitializeError=22,
        FT232_ReadError     = 23,
        FT232_WriteError    = 24,
        AnyReason           = 255
    }
    
    internal struct AvrCmd
    {
        public const string GO = "go";
        public const string STOP = "stop";
    }

    /// <summary>
    /// STEP_UNIT times STEP_MAX also equals MAX: 9600 * 12 = 115200.
    /// </summary>
    internal struct BaudRate
    {
        public const uint DEFAULT = 4800 * 6;   // = 28800
        public const uint MAX = 4800 * 24;      // = 115200
        public const uint UNIT = 4800;
        public const uint STEP_UNIT = 9600;
        public const uint STEP_MAX = 12;
    }
} // namespace
