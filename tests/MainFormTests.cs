/*
 * Drives MainForm the way its user does, by reflection. Private controls are read by field name
 * and private handlers are invoked with a null sender. The window runs ftavrw.exe from the folder
 * next to WriterRun.ExePath, while the process's working folder is one shared temporary folder.
 * Each test first removes FT232R-target.bin from that folder and the window's ftavrwg.ini, so no
 * state leaks between tests. Tests that need data first write it with WriteClick, and later clicks
 * read the chip that run left.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AvrProgrammer;
using Xunit;
using static Tests.WriterRun;

namespace Tests
{
    /// <summary>
    /// The window's jobs: MainForm, whose folder holds ftavrw.exe and the stand-in, started in
    /// another working folder, its controls set and its handlers called as the user's clicks call
    /// them.
    /// </summary>
    public class MainFormTests : IClassFixture<MainFormTests.Folder>
    {

        /// <summary>
        /// xUnit builds one Folder for the whole class and passes it to every test's constructor.
        /// Dispose moves the current directory out before deleting the folder and its contents, and
        /// a failed delete is ignored.
        /// </summary>
        public sealed class Folder : IDisposable
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "ftavrwg-test-" + Guid.NewGuid().ToString("N"));

            public Folder()
            {
                Directory.CreateDirectory(Dir);
            }

            public void Dispose()
            {
                Directory.SetCurrentDirectory(Path.GetTempPath());
                try { Directory.Delete(Dir, true); } catch (IOException) { }
            }
        }

        private readonly string dir;

        // The window's own folder, which holds ftavrw.exe, and its settings file.
        private readonly string ini = Path.Combine(Path.GetDirectoryName(WriterRun.ExePath), "ftavrwg.ini");

        /// <summary>
        /// xUnit makes a new instance per test, so this runs before each one: it points the process
        /// at the shared folder and deletes the two files that an earlier test may have left.
        /// </summary>
        public MainFormTests(Folder folder)
        {
            dir = folder.Dir;
            Directory.SetCurrentDirectory(dir);
            File.Delete(Path.Combine(dir, "FT232R-target.bin"));
            File.Delete(ini);
        }

        /// <summary>
        /// GetField returns null for a wrong name, and the call then throws NullReferenceException
        /// instead of giving a value.
        /// </summary>
        private static T Field<T>(MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Call(MainForm form, string name, params object[] args)
        {
            // An exception thrown by the handler comes back wrapped in TargetInvocationException.
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static void Click(MainForm form, string handler)
        {
            // A null sender and empty args are all a click handler is given here.
            Call(form, handler, null, EventArgs.Empty);
        }

        private static string Output(MainForm form)
        {
            return Field<TextBox>(form, "tbStdOut").Text;
        }

        private static string Info(MainForm form)
        {
            return Field<ToolStripStatusLabel>(form, "tslInfo").Text;
        }

        private string HexFile(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private static void Drop(MainForm form, string handler, params string[] files)
        {
            // Builds the data a shell drop of these paths carries and hands it to the named
            // DragDrop handler, with Copy both allowed and chosen.
            IDataObject data = new DataObject(DataFormats.FileDrop, files);
            Call(form, handler, null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        private static void Tick(MainForm form, string checkBox, bool on)
        {
            // Setting Checked raises CheckedChanged, so any handler tied to the box runs as it
            // would on a click.
            Field<CheckBox>(form, checkBox).Checked = on;
        }

        [Fact]
        public void StartAppliesSavedSettings()
        {
            // Seven lines, one setting each. The first, 11, gives 9600bps, next to index 12's
            // 4800bps in StatusBarOptionsAndColours. The second, 2, is the value
            // SettingsAreSavedOnCloseOnlyWhenTicked saves for a black background.
            File.WriteAllLines(ini, new[] { "11", "2", "1", "0", "1", "1", "0" });
            using (MainForm form = new MainForm())
            {
                form.Show();
                Assert.Equal("9600bps", Field<ToolStripDropDownButton>(form, "tsbtnBaudrate").Text);
                Assert.Equal(Color.Black, Field<TextBox>(form, "tbStdOut").BackColor);
                Assert.True(Field<CheckBox>(form, "chkFlash").Checked);
                Assert.True(Field<GroupBox>(form, "grpFlash").Enabled);
                Assert.False(Field<CheckBox>(form, "chkEepRom").Checked);
                Assert.True(Field<CheckBox>(form, "chkFuse").Checked);
                Assert.True(Field<NumericUpDown>(form, "udModuleID").Enabled);
                // A settings file present at start leaves the save option ticked.
                Assert.True(Field<ToolStripMenuItem>(form, "tsmSaveParam").Checked);
            }
        }

        [Fact]
        public void FilesFillTheListsAndOtherKindsAreRefused()
        {
            string a = HexFile("a.hex", Flash16, End);
            string b = HexFile("b.hex", Flash16, End);
            using (MainForm form = new MainForm())
            {
                // b is dropped before a, yet the list holds a then b. x.txt, which is neither .hex
                // nor an existing file, is left out. The drop also ticks chkFlash, and
                // tbWriteFileList shows the bare names joined by a space.
                Drop(form, "FlashFileDragDrop", b, a, Path.Combine(dir, "x.txt"));
                ComboBox cb = Field<ComboBox>(form, "cbFlashFile");
                Assert.Equal(new object[] { a, b }, new[] { cb.Items[0], cb.Items[1] });
                Assert.True(Field<CheckBox>(form, "chkFlash").Checked);
                Assert.Equal("a.hex b.hex", Field<TextBox>(form, "tbWriteFileList").Text);

                // The EEPROM list refuses a .hex file, which also leaves its box unticked.
                Drop(form, "EepRomFileDragDrop", a);
                Assert.Empty(Field<ComboBox>(form, "cbEepRomFile").Items);
                Assert.False(Field<CheckBox>(form, "chkEepRom").Checked);

                // A right click on the list opens its menu.
                form.Show();
                // 0x007B is WM_CONTEXTMENU, sent straight to the box's WndProc with its own handle
                // as wParam. Show, just before, is what makes cb.Handle usable here.
                object[] msg = { Message.Create(cb.Handle, 0x007B, cb.Handle, IntPtr.Zero) };
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cb, msg);
                // Clear empties the list and tbWriteFileList together.
                Field<ToolStripMenuItem>(form, "tsmCbClear").PerformClick();
                Field<ContextMenuStrip>(form, "cmsCbFlash").Close();
                Assert.Empty(cb.Items);
                Assert.Equal("", Field<TextBox>(form, "tbWriteFileList").Text);
            }
        }

        [Fact]
        public void WriteRunsTheWriterWithTheTickedFilesAndFuses()
        {
            string a = HexFile("a.hex", Flash16, End);
            string e = HexFile("a.eep", Eep4, End);
            using (MainForm form = new MainForm())
            {
                Drop(form, "FlashFileDragDrop", a);
                Drop(form, "EepRomFileDragDrop", e);
                Tick(form, "chkFuse", true);
                // E2 is 11100010 in binary, the form the output prints.
                Field<TextBox>(form, "tbFuseLo").Text = "E2";

                // The handler returns with the run's text already in tbStdOut, and the status bar
                // names the device found.
                Click(form, "WriteClick");
                string o = Output(form);
                Assert.Contains("Flash memory write 16byte", o);
                Assert.Contains("EEPROM write 4byte", o);
                Assert.Contains("Write fuse byte : Low = 11100010", o);
                Assert.Contains("---------- OK ----------", o);
                Assert.Equal("ATmega328P", Field<ToolStripStatusLabel>(form, "tslTargetDevice").Text);

                Tick(form, "chkFlash", false);
                Tick(form, "chkEepRom", false);
                Tick(form, "chkFuse", false);
                // With all three boxes off there is nothing to do, so only the status bar answers
                // and no run starts.
                Click(form, "WriteClick");
                Assert.Equal("処理内容がありません。", Info(form));

                // Paths over 2000 characters in all: the status bar tells so.
                Tick(form, "chkFlash", true);
                // Added straight to Items, bypassing the drop checks, so the path need not exist;
                // its 2001 characters alone pass the 2000 limit.
                Field<ComboBox>(form, "cbFlashFile").Items.Add(new string('x', 2001) + ".hex");
                Click(form, "WriteClick");
                Assert.StartsWith("引数が2000字以上です", Info(form));
            }
        }

        [Fact]
        public void VerifyComparesWithoutWriting()
        {
            string a = HexFile("a.hex", Flash16, End);
            using (MainForm form = new MainForm())
            {
                Drop(form, "FlashFileDragDrop", a);
                Click(form, "WriteClick");
                // Output is read after both clicks yet lacks the write line, so each run replaces
                // tbStdOut's text rather than adding to it.
                Click(form, "VerifyClick");
                string o = Output(form);
                Assert.DoesNotContain("Flash memory write", o);
                Assert.Contains("->Verify OK", o);
            }
        }

        [Fact]
        public void ReadKeepsTheRecordsRead()
        {
            using (MainForm form = new MainForm())
            {
                Drop(form, "FlashFileDragDrop", HexFile("a.hex", Flash16, End));
                Drop(form, "EepRomFileDragDrop", HexFile("a.eep", Eep4, End));
                Click(form, "WriteClick");

                Tick(form, "chkFuse", true);
                // Records may now be up to 32 bytes, yet the flash read back is still the single
                // 16-byte Flash16 record, because nothing else was written.
                Field<NumericUpDown>(form, "udFlashRecordSize").Value = 32;
                Click(form, "ReadClick");
                Assert.Contains("Read fuse byte.", Output(form));
                Assert.Equal(new[] { Flash16, End }, Field<string[]>(form, "flashReadData"));
                Assert.Equal(new[] { Eep4, End }, Field<string[]>(form, "eepRomReadData"));
                Assert.True(Field<Button>(form, "btnSaveFlashFile").Enabled);
                Assert.True(Field<Button>(form, "btnSaveEepRomFile").Enabled);
            }
        }

        [Fact]
        public void AvrInfoAndChipErase()
        {
            using (MainForm form = new MainForm())
            {
                Drop(form, "FlashFileDragDrop", HexFile("a.hex", Flash16, End));
                Click(form, "WriteClick");

                Click(form, "AvrInfoClick");
                Assert.Contains("Signature byte = 1E 95 0F", Output(form));

                Click(form, "ChipEraseClick");
                // Once the chip is erased, the read holds only the end record, with no data
                // records at all.
                Click(form, "ReadClick");
                Assert.Equal(new[] { End }, Field<string[]>(form, "flashReadData"));
            }
        }

        [Fact]
        public void AvrExecRunsGoAndStopInTurn()
        {
            using (MainForm form = new MainForm())
            {
                Button exec = Field<Button>(form, "btnAvrExec");
                // The first click runs go: the run ends after closing the FT232 without reading
                // the device, and the button now offers stop.
                Click(form, "AvrExecClick");
                Assert.Equal("AVR停止", exec.Text);
                Assert.Contains("FT232 close", Output(form));
                Assert.DoesNotContain("Target device", Output(form));

                // The second click runs stop and turns the button back.
                Click(form, "AvrExecClick");
                Assert.Equal("AVR実行", exec.Text);
                Assert.Equal("AVR 動作停止", Info(form));
            }
        }

        [Fact]
        public void StatusBarOptionsAndColours()
        {
            using (MainForm form = new MainForm())
            {
                ToolStripComboBox rates = Field<ToolStripComboBox>(form, "tscbBaudrate");
                ToolStripDropDownButton rate = Field<ToolStripDropDownButton>(form, "tsbtnBaudrate");
                // Index 12 is 4800bps, and index 13 leaves the rate to ftavrw. Index 0 is set back
                // before AvrInfoClick, and that run still reads the signature.
                rates.SelectedIndex = 12;
                Click(form, "ChangeBaudrate");
                Assert.Equal("4800bps", rate.Text);
                rates.SelectedIndex = 13;
                Click(form, "ChangeBaudrate");
                Assert.Equal("FTAVRWによる", rate.Text);
                rates.SelectedIndex = 0;
                Click(form, "ChangeBaudrate");
                Click(form, "AvrInfoClick");
                Assert.Contains("Signature byte = 1E 95 0F", Output(form));

                Tick(form, "chkSetModuleID", true);
                // Module ID 1 names a device that does not open, so the run ends with an open
                // error.
                Field<NumericUpDown>(form, "udModuleID").Value = 1;
                Click(form, "AvrInfoClick");
                Assert.Contains("FT232 open error.", Output(form));

                // Checking the radio button recolours tbStdOut at once, without a restart.
                Field<RadioButton>(form, "rdBgBlack").Checked = true;
                Assert.Equal(Color.Black, Field<TextBox>(form, "tbStdOut").BackColor);
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseOnlyWhenTicked()
        {
            // Not in a using block, since Close on a form opened with Show disposes it.
            MainForm form = new MainForm();
            form.Show();
            Field<RadioButton>(form, "rdBgBlack").Checked = true;
            Field<CheckBox>(form, "chkInitEepRom").Checked = true;
            Field<ToolStripMenuItem>(form, "tsmSaveParam").Checked = true;
            form.Close();
            // -1 is the rate list's no-selection index, since no rate was picked, and 2 is black.
            // chkInitEepRom's tick lands in the fourth line, which the next start turns into a
            // ticked chkEepRom.
            Assert.Equal(new[] { "-1", "2", "0", "1", "0", "0", "0" }, File.ReadAllLines(ini));

            form = new MainForm();
            form.Show();
            Assert.True(Field<RadioButton>(form, "rdBgBlack").Checked);
            Assert.True(Field<CheckBox>(form, "chkEepRom").Checked);
            Field<ToolStripMenuItem>(form, "tsmSaveParam").Checked = false;
            // The file written at the first close is gone after this one, so closing with saving
            // unticked deletes it rather than leaving the old settings.
            Click(form, "ExitClick");
            Assert.True(form.IsDisposed);
            Assert.False(File.Exists(ini));
        }
    }
}
