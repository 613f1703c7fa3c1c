/*
 * Three fuse mask bytes, set by AvrInfo from FuseMasks in the order Lo, Hi, Ex.
 */
namespace SPIWriterLib
{
    internal struct TFuseMask
    {
        public byte Lo;
        public byte Hi;
        public byte Ex;
    }
}
