/*
 * Runs ftavrw.exe as its own process through WriterRun and checks the printed text and exit code.
 * Runs within one test share a working folder, so data written by one run is what a later -rp, -re
 * or -r run reads. Each test starts from a new folder.
 */
using System;
using Xunit;
using static Tests.WriterRun;

namespace Tests
{
    /// <summary>
    /// ftavrw.exe's jobs, run as a process against the FT232R stand-in.
    /// </summary>
    public class WriterJobTests
    {
        /// <summary>
        /// Same as Flash16 except at 0x0E, which holds 47 where Flash16 has 46.
        /// </summary>
        private const string Flash16Changed = ":100000000C9434000C9446000C9446000C94470069";
        /// <summary>
        /// Four bytes at 0x0100, clear of Flash16's 0x0000–0x000F.
        /// </summary>
        private const string Flash4At100 = ":04010000DEADBEEFC3";

        [Fact]
        public void NoArgumentPrintsHelp()
        {
            using (WriterRun w = new WriterRun())
            {
                string o = w.Run("");
                Assert.Contains("[Usage]", o);
                Assert.Contains("[Options]", o);
                Assert.Contains("[Support AVR]", o);
                Assert.Contains("ATtiny13A", o);
                Assert.Equal(0, w.ExitCode);
            }
        }

        [Fact]
        public void OptionErrorsEndTheRun()
        {
            using (WriterRun w = new WriterRun())
            {
                // The option comes back lowercased in the message, and option errors exit 3.
                Assert.Contains("Invalid Option. '-flxyz'", w.Run("-flXYZ"));
                Assert.Equal(3, w.ExitCode);

                // A bare name is taken as a file to write, and a missing one exits 1.
                Assert.Contains("File not found. missing.hex", w.Run("missing.hex"));
                Assert.Equal(1, w.ExitCode);

                // A bad option stops the run even with -r after it.
                Assert.Contains("Invalid Option. '-pa0012'", w.Run("-pa0012 -r"));
                Assert.Equal(3, w.ExitCode);
            }
        }

        [Fact]
        public void IniFileOptionsAreRead()
        {
            using (WriterRun w = new WriterRun())
            {
                // The // line is skipped and -r comes from the file, so a run given only -w2 still
                // reads the device.
                w.Write("ftavrw.ini", "// options", "-r");
                Assert.Contains("Signature byte = 1E 95 0F", w.Run("-w2"));

                // A bad option in the file fails the run just as one on the command line does.
                w.Write("ftavrw.ini", "-fh2");
                Assert.Contains("Invalid Option. '-fh2'", w.Run("-r"));
                Assert.Equal(3, w.ExitCode);
            }
        }

        [Fact]
        public void ReadDeviceInfo()
        {
            using (WriterRun w = new WriterRun())
            {
                string o = w.Run("-r");
                Assert.Contains("Target device = ATmega328P", o);
                Assert.Contains("Signature byte = 1E 95 0F", o);
                // 32768 = 128 × 256 and 1024 = 4 × 256.
                Assert.Contains("Flash memory size = 32768byte (128byte x 256page)", o);
                Assert.Contains("EEPROM size = 1024byte (4byte x 256page)", o);
                Assert.Equal(0, w.ExitCode);
            }
        }

        [Fact]
        public void ChipEraseClearsWhatWasWritten()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("a.hex", Flash16, End);
                w.Write("a.eep", Eep4, End);
                w.Run("a.hex a.eep");
                Assert.Contains(Flash16, w.Run("-rp"));

                // -e erases both memories: the next read shows neither record.
                w.Run("-e");
                string o = w.Run("-rp -re");
                Assert.DoesNotContain(Flash16, o);
                Assert.DoesNotContain(Eep4, o);
                Assert.Equal(0, w.ExitCode);
            }
        }

        [Fact]
        public void HexFileIsWrittenAndVerified()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("a.hex", Flash16, End);
                w.Write("b.hex", Flash16Changed, End);

                string o = w.Run("a.hex");
                Assert.Contains("Flash memory write 16byte", o);
                Assert.Contains("Verify flash memory ...->Verify OK", o);

                // -v only compares. The file's 47 at 0x000E is checked against the 46 that a.hex
                // left, printed as written value then read value.
                o = w.Run("b.hex -v");
                Assert.DoesNotContain("Flash memory write", o);
                Assert.Contains("Address WW-RR : 000E 47-46", o);
                Assert.Contains("->Verify NG", o);

                // -v- writes with no verify step, and the read afterwards shows the new data.
                o = w.Run("b.hex -v-");
                Assert.DoesNotContain("Verify", o);
                Assert.Contains(Flash16Changed, w.Run("-rp"));
            }
        }

        [Fact]
        public void TwoHexFilesMergeIntoOneImage()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("a.hex", Flash16, End);
                w.Write("b.hex", Flash4At100, End);

                // Both files make one image that is written and verified in a single run.
                Assert.Contains("->Verify OK", w.Run("a.hex b.hex"));
                string o = w.Run("-rp");
                Assert.Contains(Flash16, o);
                Assert.Contains(Flash4At100, o);
            }
        }

        [Fact]
        public void EepFileIsWrittenAndVerified()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("a.eep", Eep4, End);
                string o = w.Run("a.eep");
                Assert.Contains("EEPROM write 4byte", o);
                Assert.Contains("Verify EEPROM ...->Verify OK", o);
                Assert.Contains(Eep4, w.Run("-re"));
            }
        }

        [Fact]
        public void FuseAndLockBitsAreWrittenAndVerified()
        {
            using (WriterRun w = new WriterRun())
            {
                // -fl takes eight binary digits, -fh and -fx take hex, and the output shows the
                // given form with its hex value.
                string o = w.Run("-fl11100010 -fhD1 -fx05");
                Assert.Contains("Write fuse byte : Low = 11100010 (-FL11100010 0xE2)", o);
                Assert.DoesNotContain("NG", o);

                o = w.Run("-fl11100010 -fhD1 -fx05 -v");
                // Bit 5 of the high fuse reads 1 though D1 has it 0, yet there is no NG; -rf
                // prints that same bit as '-'.
                Assert.Contains("Verify fuse byte : High = 11110001 (-FH11010001 0xD1)", o);
                Assert.DoesNotContain("NG", o);
                Assert.Contains("Low  =  11100010  E2", w.Run("-rf"));

                // FC is 11111100, and its top two bits print as '-'. Chip erase clears the lock.
                w.Run("-lFC");
                Assert.Contains("Locked device : Lock bits = --111100", w.Run("-r"));
                w.Run("-e");
                Assert.DoesNotContain("Locked device", w.Run("-r"));
            }
        }

        [Fact]
        public void ReadFuseBytes()
        {
            using (WriterRun w = new WriterRun())
            {
                string o = w.Run("-rf");
                Assert.Contains("Low  =  01100010  62", o);
                Assert.Contains("High =  11-11001  D9", o);
                Assert.Contains("Ext  =  -----111  FF", o);
                // 156 is 0x9C.
                Assert.Contains("OSC Calibration byte : 0x00 = 156 (decimal)", o);

                // A block runs from a Device: line to ';'. In the target's block the xxxxxxxx on
                // the Low:, High: and Ext: lines become the bits, with hex in parentheses. Other
                // lines, inside or outside the block, are not printed, and neither is the plain
                // Read fuse byte. line.
                w.Write("fuse.txt", "Device: ATtiny13A", "Low:  xxxxxxxx", ";",
                        "Device: ATmega328P", "comment", "Low:  CKDIV8..CKSEL0 xxxxxxxx",
                        "High: RSTDISBL..BOOTRST xxxxxxxx", "Ext:  BODLEVEL xxxxxxxx", ";", "after");
                o = w.Run("-rf");
                Assert.Contains("Low:  CKDIV8..CKSEL0 01100010 (62)", o);
                Assert.Contains("High: RSTDISBL..BOOTRST 11-11001 (D9)", o);
                Assert.Contains("Ext:  BODLEVEL -----111 (FF)", o);
                Assert.DoesNotContain("comment", o);
                Assert.DoesNotContain("after", o);
                Assert.DoesNotContain("Read fuse byte.", o);

                // A fuse.txt without the target's block still shows the fuse bytes.
                w.Write("fuse.txt", "Device: ATtiny13A", "Low:  xxxxxxxx", ";");
                o = w.Run("-rf");
                Assert.Contains("Low  =  01100010  62", o);
                Assert.DoesNotContain("xxxxxxxx", o);
            }
        }

        [Fact]
        public void ReadMemoryAsRecordsOfTheGivenSize()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("a.hex", Flash16, End);
                w.Write("a.eep", Eep4, End);
                w.Run("a.hex a.eep");

                // 8- and 2-byte records: the 16 flash bytes split at 0x0008 and the 4 EEPROM bytes
                // at 0x0002.
                string o = w.Run("-rp8 -re2");
                Assert.Contains(":080000000C9434000C9446003E", o);
                Assert.Contains(":080008000C9446000C94460024", o);
                Assert.Contains(":020000000102FB", o);
                Assert.Contains(":020002000304F5", o);

                // 255 is the top of the window's record size box.
                o = w.Run("-rp255");
                // 0x11 is 17 bytes, the 16 written and one trailing FF, and the run still exits 0.
                Assert.Contains(":110000000C9434000C9446000C9446000C944600FF6A", o);
                Assert.Equal(0, w.ExitCode);

                // A 128 KB chip: the stand-in's 32 KB repeat, so each 64 KB block starts alike.
                w.Write("avrinfo.txt", "\"mega1284P\", \"1E 97 05\", 128, 512, 8, 512, \"FF DF 07\", 0x3F, 1");
                foreach (string size in new[] { "", "24" })
                {
                    // -t picks the listed part even though the chip's signature is the
                    // ATmega328P's. Default and 24-byte records both print the segment record for
                    // 0x10000 right before Flash16, which stays 16 bytes because 0x10–0x17 are
                    // erased.
                    o = w.Run("-tmega1284p -rp" + size);
                    Assert.Contains(":020000021000EC" + Environment.NewLine + Flash16, o);
                }
            }
        }

        [Fact]
        public void GoAndStopEndTheRun()
        {
            using (WriterRun w = new WriterRun())
            {
                foreach (string cmd in new[] { "go", "stop" })
                {
                    // go and stop end the run after closing the FT232, so the -r after them is
                    // never reached.
                    string o = w.Run(cmd + " -r");
                    Assert.Contains("FT232 close", o);
                    Assert.DoesNotContain("Target device", o);
                    Assert.Equal(0, w.ExitCode);
                }
            }
        }

        [Fact]
        public void AvrInfoTxtComesBeforeTheBuiltInTable()
        {
            using (WriterRun w = new WriterRun())
            {
                w.Write("avrinfo.txt", "// name, signature, ...", "\"mega328Px\", \"1E 95 0F\", 64, 256, 4, 8, \"FF DF 07\", 0x3F, 1");
                // This line carries the built-in ATmega328P's signature, and its 4 × 8 page EEPROM
                // is what gets reported, so the file is searched first. The name gains an AT
                // prefix.
                Assert.Contains("EEPROM size = 32byte (4byte x 8page)", w.Run("-r"));
                Assert.Contains("Target device = ATmega328Px", w.Output);

                // -t matches the name regardless of case.
                Assert.Contains("Target device = ATmega328Px", w.Run("-tmega328px -r"));

                // An unknown -t name fails with the chip's signature shown and exit 4.
                Assert.Contains("Unsupported AVR. Signature byte = 1E 95 0F", w.Run("-tnosuch -r"));
                Assert.Equal(4, w.ExitCode);
            }
        }

        [Fact]
        public void ConnectionOptions()
        {
            using (WriterRun w = new WriterRun())
            {
                // -pa0132 and these -br, -ftl and -ftw values are accepted, and the chip is still
                // read.
                Assert.Contains("Signature byte = 1E 95 0F", w.Run("-pa0132 -r"));
                Assert.Contains("Signature byte = 1E 95 0F", w.Run("-br2 -ftl5 -ftw100 -r"));

                // -pa0123 passes as an option, but the run then fails to communicate and exits
                // 255.
                Assert.Contains("Communication error. Please try -br<n> option.", w.Run("-pa0123 -r"));
                Assert.Equal(255, w.ExitCode);

                // -dev1 names a device that does not open, giving exit 21.
                Assert.Contains("FT232 open error.", w.Run("-dev1 -r"));
                Assert.Equal(21, w.ExitCode);
            }
        }
    }
}
