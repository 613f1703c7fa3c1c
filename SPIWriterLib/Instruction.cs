/*
 * Lists the serial programming commands as four-byte frames in static arrays. readonly fixes only
 * the array references, so writing address or data bytes into one of these arrays would change it
 * for every later use. GetCopy returns a new array that can be filled instead.
 */
using System;

namespace SPIWriterLib
{
    internal static class Instruction
    {
        public static readonly byte[] ProgrammingEnable             = new byte[] { 0xAC, 0x53, 0x00, 0x00 };
        public static readonly byte[] ChipErase                     = new byte[] { 0xAC, 0x80, 0x00, 0x00 };
        public static readonly byte[] ReadProgramMemory             = new byte[] { 0x20, 0x00, 0x00, 0x00 };        
        public static readonly byte[] LoadProgramMemoryPage         = new byte[] { 0x40, 0x00, 0x00, 0x00 };
        public static readonly byte[] WriteProgramMemoryPage        = new byte[] { 0x4C, 0x00, 0x00, 0x00 };
        public static readonly byte[] ReadEEPRomMemory              = new byte[] { 0xA0, 0x00, 0x00, 0x00 };
        public static readonly byte[] WriteEEPRomMemory             = new byte[] { 0xC0, 0x00, 0x00, 0x00 };
        public static readonly byte[] LoadEEPRomMemoryPage          = new byte[] { 0xC1, 0x00, 0x00, 0x00 };
        public static readonly byte[] WriteEEPRomMemoryPage         = new byte[] { 0xC2, 0x00, 0x00, 0x00 };
        public static readonly byte[] ReadLockBits                  = new byte[] { 0x58, 0x00, 0x00, 0x00 };
        public static readonly byte[] WriteLockBits                 = new byte[] { 0xAC, 0xE0, 0x00, 0xFF };
        public static readonly byte[] ReadSignatureByte             = new byte[] { 0x30, 0x00, 0x00, 0x00 };
        public static readonly byte[] WriteFuseBits                 = new byte[] { 0xAC, 0xA0, 0x00, 0x00 };
        public static readonly byte[] WriteFuseHighBits             = new byte[] { 0xAC, 0xA8, 0x00, 0x00 };
        public static readonly byte[] WriteExtendedFuseBits         = new byte[] { 0xAC, 0xA4, 0x00, 0x00 };
        public static readonly byte[] ReadFuseBits                  = new byte[] { 0x50, 0x00, 0x00, 0x00 };
        public static readonly byte[] ReadFuseHighBits              = new byte[] { 0x58, 0x08, 0x00, 0x00 };
        public static readonly byte[] ReadExtendedFuseBits          = new byte[] { 0x50, 0x08, 0x00, 0x00 };
        public static readonly byte[] ReadCalibrationByte           = new byte[] { 0x38, 0x00, 0x00, 0x00 };
        public static readonly byte[] PollRdyBsy                    = new byte[] { 0xF0, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Repeats the frame num times, back to back: a four-byte frame with num 3 gives 12 bytes,
        /// with copy i starting at offset 4 * i. A num of 0 gives an empty array, a negative num
        /// makes the allocation throw, and a null instruction throws NullReferenceException.
        /// </summary>
        public static byte[] GetCopy(byte[] instruction, int num)
        {
            byte[] ret = new byte[instruction.Length * num];

            for (int i = 0; i < num; i++)
            {
                Array.Copy(instruction, 0, ret, i * instruction.Length, instruction.Length);
            }

            return ret;
        }
    }
}
