/*
 * Numbers the eight bit-bang lines D0 to D7. PaIdx turns the reset, SCK, MISO and MOSI lines into
 * integer pin indexes.
 */
namespace SPIWriterLib
{
    internal enum BitBangSignal : int
    {
        D0 = 0,	            // reset
        D1,                 // sck
        D2,                 // miso
        D3,					// mosi
        D4, D5, D6, D7
    }

    internal struct PaIdx
    {
        public const int RESET = (int)BitBangSignal.D0;
        public const int SCK   = (int)BitBangSignal.D1;
        public const int MISO  = (int)BitBangSignal.D2;
        public const int MOSI  = (int)BitBangSignal.D3;
        public const byte DEFAULT_MASK = 0x07;
    }
}
