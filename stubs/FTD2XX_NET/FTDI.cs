// STAND-IN, not the real driver: this assembly takes the place of the FT232R driver assembly
// FTD2XX_NET.dll, with one FT232R and an ATmega328P on its pins, since this machine has neither.
// It holds only the members that ftavrw calls, in the driver's signatures, so that the real
// FTD2XX_NET.dll can replace it unchanged.
using System;
using System.Collections.Generic;
using System.IO;

namespace FTD2XX_NET
{
    /// <summary>
    /// One FT232R at index 0. In synchronous bit-bang mode each byte written sets the output pins
    /// and queues one byte to read back: the pin levels sampled just before that byte is applied.
    /// </summary>
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 0x01;
            public const byte FT_PURGE_TX = 0x02;
        }

        private const byte SYNC_BITBANG = 0x04;

        private Atmega328P target;
        private byte outputMask;
        private byte bitMode;
        private byte latch;
        private readonly Queue<byte> rxQueue = new Queue<byte>();

        public bool IsOpen
        {
            get { return target != null; }
        }

        public FT_STATUS OpenByIndex(uint index)
        {
            if (index != 0)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            if (target == null)
            {
                target = Atmega328P.Load();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            target.Save();
            target = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS ResetDevice()
        {
            rxQueue.Clear();
            return SetBitMode(0x00, 0x00);
        }

        /// <summary>
        /// In this stub a port reset only does what ResetDevice does.
        /// </summary>
        public FT_STATUS ResetPort()
        {
            return ResetDevice();
        }

        public FT_STATUS SetBitMode(byte ucMask, byte ucBitMode)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            bitMode = ucBitMode;
            outputMask = (bitMode == 0x00) ? (byte)0x00 : ucMask;
            target.Drive(PinLevels());
            return FT_STATUS.FT_OK;
        }

        // The stand-in clocks at no fixed rate, so the rate, timeouts and latency only need an
        // open device.
        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetLatency(byte Latency)
        {
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            for (int i = 0; i < numBytesToWrite; i++)
            {
                if (bitMode == SYNC_BITBANG)
                {
                    rxQueue.Enqueue(PinLevels());
                }
                latch = dataBuffer[i];
                target.Drive(PinLevels());
                numBytesWritten++;
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Returns at once with whatever is queued, even fewer bytes than asked, with FT_OK; the
        /// FTDI driver waits up to the read timeout instead.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            while (numBytesRead < numBytesToRead && 0 < rxQueue.Count)
            {
                dataBuffer[numBytesRead++] = rxQueue.Dequeue();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            RxQueue = (uint)rxQueue.Count;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Only the receive queue is cleared: this stub applies each written byte to the pins at
        /// once and has no transmit buffer for FT_PURGE_TX to empty, unlike the driver, which
        /// purges it.
        /// </summary>
        public FT_STATUS Purge(uint purgemask)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            if ((purgemask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                rxQueue.Clear();
            }
            return FT_STATUS.FT_OK;
        }

        // Output pins follow the latch. The target drives its MISO pin while it is held in reset;
        // an input pin that nothing drives reads 1.
        private byte PinLevels()
        {
            int levels = (latch & outputMask) | ~outputMask;
            if ((outputMask & Atmega328P.MISO) == 0 && !target.Miso)
            {
                levels &= ~Atmega328P.MISO;
            }
            return (byte)levels;
        }
    }

    /// <summary>
    /// The chip on the FT232R's pins: RESET D0, SCK D1, MOSI D2, MISO D3. While RESET is low it
    /// takes 4-byte serial programming instructions, echoing the previous byte and answering in
    /// the fourth. Its memories are kept in a file in the working folder between runs.
    /// </summary>
    internal class Atmega328P
    {
        public const int RESET = 0x01;
        public const int SCK   = 0x02;
        public const int MOSI  = 0x04;
        public const int MISO  = 0x08;

        private const string STATE_FILE = "FT232R-target.bin";
        private const int FLASH_BYTES = 32768;
        private const int FLASH_PAGE_WORDS = 64;
        private const int EEPROM_BYTES = 1024;
        private const int EEPROM_PAGE_BYTES = 4;
        private static readonly byte[] Signature = { 0x1E, 0x95, 0x0F };
        private const byte Calibration = 0x9C;

        private readonly byte[] flash = NewErased(FLASH_BYTES);
        private readonly byte[] eeprom = NewErased(EEPROM_BYTES);
        private byte fuseLo = 0x62;
        private byte fuseHi = 0xD9;
        private byte fuseEx = 0xFF;
        private byte lockBits = 0xFF;

        private readonly byte[] flashPage = NewErased(FLASH_PAGE_WORDS * 2);
        // -1 marks a byte of the EEPROM page buffer that was not loaded.
        private readonly int[] eepromPage = { -1, -1, -1, -1 };

        private bool reset = true;
        private bool sck;
        private bool enabled;
        private int bitCount;
        private byte shiftIn;
        private byte shiftOut;
        private bool misoBit;
        private readonly byte[] cmd = new byte[4];
        private int busyPolls;

        public bool Miso
        {
            get { return reset || misoBit; }
        }

        private static byte[] NewErased(int size)
        {
            byte[] bytes = new byte[size];
            Erase(bytes);
            return bytes;
        }

        private static void Erase(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = 0xFF;
            }
        }

        private static string StatePath()
        {
            return Path.Combine(Directory.GetCurrentDirectory(), STATE_FILE);
        }

        public static Atmega328P Load()
        {
            Atmega328P chip = new Atmega328P();
            string path = StatePath();
            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                if (data.Length == FLASH_BYTES + EEPROM_BYTES + 4)
                {
                    Array.Copy(data, 0, chip.flash, 0, FLASH_BYTES);
                    Array.Copy(data, FLASH_BYTES, chip.eeprom, 0, EEPROM_BYTES);
                    int i = FLASH_BYTES + EEPROM_BYTES;
                    chip.fuseLo = data[i];
                    chip.fuseHi = data[i + 1];
                    chip.fuseEx = data[i + 2];
                    chip.lockBits = data[i + 3];
                }
            }
            return chip;
        }

        public void Save()
        {
            byte[] data = new byte[FLASH_BYTES + EEPROM_BYTES + 4];
            flash.CopyTo(data, 0);
            eeprom.CopyTo(data, FLASH_BYTES);
            int i = FLASH_BYTES + EEPROM_BYTES;
            data[i] = fuseLo;
            data[i + 1] = fuseHi;
            data[i + 2] = fuseEx;
            data[i + 3] = lockBits;
            File.WriteAllBytes(StatePath(), data);
        }

        public void Drive(byte levels)
        {
            bool newReset = (levels & RESET) != 0;
            bool newSck = (levels & SCK) != 0;
            if (newReset && !reset)
            {
                // A rising RESET leaves programming mode and restarts the bit count.
                enabled = false;
                bitCount = 0;
                shiftOut = 0;
                misoBit = false;
            }
            reset = newReset;

            if (!reset && newSck != sck)
            {
                if (newSck)
                {
                    ShiftIn((levels & MOSI) != 0);
                }
                else
                {
                    misoBit = (shiftOut & (0x80 >> (bitCount % 8))) != 0;
                }
            }
            sck = newSck;
        }

        private void ShiftIn(bool mosi)
        {
            shiftIn = (byte)((shiftIn << 1) | (mosi ? 1 : 0));
            bitCount++;
            if (bitCount % 8 != 0)
            {
                return;
            }

            int idx = (bitCount / 8 - 1) % 4;
            cmd[idx] = shiftIn;
            if (idx == 3)
            {
                Execute();
            }
            shiftOut = (idx == 2 && enabled) ? Answer() : shiftIn;
        }

        private byte Answer()
        {
            int adr = (cmd[1] << 8) | cmd[2];
            switch (cmd[0])
            {
                case 0x20: return flash[(adr * 2) % FLASH_BYTES];
                case 0x28: return flash[(adr * 2 + 1) % FLASH_BYTES];
                case 0xA0: return eeprom[adr % EEPROM_BYTES];
                case 0x30: return Signature[cmd[2] % Signature.Length];
                case 0x38: return Calibration;
                case 0x50: return (cmd[1] == 0x08) ? fuseEx : fuseLo;
                case 0x58: return (cmd[1] == 0x08) ? fuseHi : lockBits;
                case 0xF0:
                    if (0 < busyPolls)
                    {
                        busyPolls--;
                        return 0x01;
                    }
                    return 0x00;
                default:   return cmd[2];
            }
        }

        private void Execute()
        {
            if (cmd[0] == 0xAC && cmd[1] == 0x53)
            {
                enabled = true;
                return;
            }
            if (!enabled)
            {
                return;
            }

            int adr = (cmd[1] << 8) | cmd[2];
            byte data = cmd[3];
            switch (cmd[0])
            {
                case 0xAC:
                    switch (cmd[1])
                    {
                        case 0x80:
                            Erase(flash);
                            Erase(eeprom);
                            lockBits = 0xFF;
                            break;
                        case 0xA0: fuseLo = data; break;
                        case 0xA8: fuseHi = data; break;
                        case 0xA4: fuseEx = data; break;
                        case 0xE0: lockBits &= data; break;
                        default: return;
                    }
                    break;
                case 0x40:
                case 0x48:
                    flashPage[(cmd[2] % FLASH_PAGE_WORDS) * 2 + (cmd[0] == 0x48 ? 1 : 0)] = data;
                    return;
                case 0x4C:
                    // Flash bits only go from 1 to 0 without a chip erase.
                    int start = (adr - adr % FLASH_PAGE_WORDS) * 2 % FLASH_BYTES;
                    for (int i = 0; i < flashPage.Length; i++)
                    {
                        flash[start + i] &= flashPage[i];
                    }
                    Erase(flashPage);
                    break;
                case 0xC0:
                    eeprom[adr % EEPROM_BYTES] = data;
                    break;
                case 0xC1:
                    eepromPage[cmd[2] % EEPROM_PAGE_BYTES] = data;
                    return;
                case 0xC2:
                    int page = (adr - adr % EEPROM_PAGE_BYTES) % EEPROM_BYTES;
                    for (int i = 0; i < EEPROM_PAGE_BYTES; i++)
                    {
                        if (0 <= eepromPage[i])
                        {
                            eeprom[page + i] = (byte)eepromPage[i];
                        }
                        eepromPage[i] = -1;
                    }
                    break;
                default:
                    return;
            }
            // The first ready poll after a write answers busy.
            busyPolls = 1;
        }
    }
}
