/*
 * Gives a Windows Forms front end to the ftavrw.exe command-line tool in the program's own folder.
 * Each button builds an argument string in the shared startInfo. RunFtavrw then runs the tool
 * synchronously and streams its standard output into tbStdOut, and the device name and read-back
 * records are parsed from that text box afterwards. baudrateOption and moduleOption are kept
 * current by control events and appended to every run. A lock flag and a 7-second timer keep
 * status warnings from being overwritten by routine messages, and settings persist in a seven-line
 * ini file that is loaded at startup and saved or deleted at close.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace AvrProgrammer {
	/// <summary>
	/// メインフォームクラス
	/// 
	/// MainForm.csは、FTAVRWのコマンドライン引数を直接GUIで設定するため、ハードコードされた設定が多い。
	/// FTAVRWへの変更に伴い、メンテが必要。
	/// </summary>
	public class MainForm : Form {
		/// アプリケーション情報
		public const string Version = "1.00";

		/// AVR操作指令 (FTAVRWのコマンドライン引数)
		private const string FlashExt = "hex";
		/// <summary>
		/// Extensions are kept without a dot. SelectFiles adds the dot and SetupFileDialog builds
		/// the filter from them, so "eep" yields "*.eep".
		/// </summary>
		private const string EepRomExt = "eep";
		/// <summary>
		/// RunFtavrw appends this to every command line, ahead of the baud-rate and module options.
		/// </summary>
		private const string GuiOption = " -gui";
		/// <summary>
		/// Marks the start of the flash section in the tool output, and ExtractRecords copies the
		/// ':' lines that follow it.
		/// </summary>
		private const string FlashReadHeader = "Flash memory read";
		/// <summary>
		/// Plays the same role for the EEPROM section of the same output text.
		/// </summary>
		private const string EepRomReadHeader = "EEPROM read";
		/// <summary>
		/// GetDeviceName takes the first output line that begins with this text.
		/// </summary>
		private const string TargetDevicePrefix = "Target device =";
		/// <summary>
		/// These are the captions of the run/stop toggle, and ShowTargetDevice always puts back
		/// AvrRunText.
		/// </summary>
		private const string AvrRunText = "AVR実行";
		private const string AvrStopText = "AVR停止";

		/// 読み込みファイルの内容
		private string[] flashReadData;
		/// <summary>
		/// Holds the last read-back records. Only ReadClick sets them and the save buttons write
		/// them; each array keeps its old contents until that memory is read again.
		/// </summary>
		private string[] eepRomReadData;

		/// AVR Running状態
		private bool avrRunning = false;

		/// ボーレート指定・モジュール番号指定の引数
		private string baudrateOption = "";
		/// <summary>
		/// Each option is either empty or starts with a space, as in " -br9600" or " -dev0", so
		/// RunFtavrw can concatenate them directly.
		/// </summary>
		private string moduleOption = "";

		/// プロセス管理
		private ProcessStartInfo startInfo;
		/// <summary>
		/// Non-null only while RunFtavrw is running the tool, which lets MainFormClosing kill a run
		/// still in progress.
		/// </summary>
		private Process process;

		/// 動的Form制御管理
		private bool infoLocked = false;

		public MainForm() {
			InitializeComponent();
			btnAvrExec.Text = AvrRunText;

			// One ProcessStartInfo is reused for every run, and each caller overwrites Arguments
			// before calling RunFtavrw.
			startInfo = new ProcessStartInfo();
			startInfo.FileName = FtavrwPath;
			startInfo.CreateNoWindow = true;
			// UseShellExecute must be false for RedirectStandardOutput to work, and CreateNoWindow
			// keeps the console hidden.
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
		}

		/// <summary>
		/// フォームロード時に実行
		/// ini利用 (ver1.00)
		/// </summary>
		private void FormLoad(object sender, EventArgs e) {
			// FtavrwPath is in this program's folder, whatever the working folder is.
			if (!File.Exists(FtavrwPath)) {	// FTAVRW / *なし* - Pathなし
				// Without the tool nothing can run, so the form shows the error and closes before
				// any settings are read.
				MessageBox.Show("このフォルダに'ftavrw.exe'がありません。" + Environment.NewLine + "FTAVRW-GUIを終了します。",
					"FTAVRW-GUI 起動エラー",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
				return;
			}
			try {
				// Any exception from a short or malformed ini is swallowed. The settings applied
				// before the failing line stay, and the rest keep their designer defaults.
				LoadSettings();
			} catch {
				// NOP
			}
		}

		///	<summary>
		///	フォームクローズ時に実行
		///	ini利用 (ver1.00)
		///	</summary>
		private void MainFormClosing(object sender, FormClosingEventArgs e) {
			try {
				// With the save menu item checked, the current options are written. Otherwise any
				// existing ini is removed, so the next start uses defaults.
				if (tsmSaveParam.Checked) {	// FTAVRW-GUI / *あり* - ユーザ設定保存
					SaveSettings();
				} else if (File.Exists(IniPath)) {	// FTAVRW-GUI / *なし* - 設定あり(iniファイル削除)
					File.Delete(IniPath);
				}
				// Kills a tool run still in progress and waits up to 10000 ms for it to end before
				// releasing the handle.
				if (process != null && !process.HasExited) { // FTAVRW使用中
					process.Kill();
					process.WaitForExit(10000);	// FTAVRW終了待ち
					process.Close();
				}
			} catch {
				// NOP
			}
		}

		/// <summary>
		/// ステータスバー情報のセット
		/// </summary>
		/// <param name="s">ステータスバーに表示する文字列</param>
		private void sbInfoSet(string s) {
			// Restarting the timer gives the new message a full 7000 ms before ClearInfo wipes it.
			// Until then, infoLocked makes sbInfoSetPriorityLow ignore its calls.
			timerInfo.Stop();
			tslInfo.Text = s;
			timerInfo.Start();
			infoLocked = true;
		}

		/// <summary>
		/// ステータスバー情報のセット (直近の動作より優先順位低)
		/// </summary>
		/// <param name="s">ステータスバーに表示する文字列</param>
		private void sbInfoSetPriorityLow(string s) {
			// A message from sbInfoSet still on show wins, and the low-priority text is dropped
			// rather than queued.
			if (infoLocked) {	// 動作中
				return;		// 制御返却
			}
			timerInfo.Stop();
			tslInfo.Text = s;
			timerInfo.Start();
		}

		/// <summary>
		/// ステータスバー情報をクリア
		/// </summary>
		private void ClearInfo(object sender, EventArgs e) {
			// Called by the timer Tick and by ClearOutput, so each new operation starts with an
			// empty, unlocked status field.
			timerInfo.Stop();
			tslInfo.Text = "";
			infoLocked = false;
		}

		/// <summary>
		/// FTAVRWの起動
		/// </summary>
		private void RunFtavrw(TextBox output) {
			// Precondition: the caller has just assigned Arguments, because += appends to whatever
			// is there. For example, "-e" becomes "-e -gui -br9600 -dev0" when both options are
			// set.
			startInfo.Arguments += GuiOption + baudrateOption + moduleOption;	// " -gui -brXX"
			process = Process.Start(startInfo);
			int i;
			// Appends output one character at a time while the tool runs. The whole call blocks
			// the UI thread until the process exits.
			while (!process.HasExited && (i = process.StandardOutput.Read()) != -1) {
				output.AppendText(((char)i).ToString());
			}
			// Whatever is still buffered once the process has exited is read here, so trailing
			// output is not lost.
			output.AppendText(process.StandardOutput.ReadToEnd());
			// The marker is appended whatever the tool's exit status was.
			output.AppendText("---------- OK ----------" + Environment.NewLine);
			process.Close();
			// Setting the field back to null marks that no run is in progress.
			process = null;
			GC.Collect();
		}

		/// <summary>
		/// 出力欄初期化
		/// </summary>
		private void ClearOutput() {
			tbStdOut.Clear();
			// Update repaints the cleared box before the blocking tool run starts.
			tbStdOut.Update();
			// The save buttons stay disabled until ReadClick enables them after a read.
			btnSaveFlashFile.Enabled = btnSaveEepRomFile.Enabled = false;
			ClearInfo(timerInfo, null);	// 指示ラベル
		}

		/// <summary>
		/// 動作後の表示
		/// </summary>
		private void ShowTargetDevice() {
			// The device label keeps its previous text when the output contains no device line.
			string device = GetDeviceName(tbStdOut.Lines);
			if (device != null) {
				tslTargetDevice.Text = device;
			}
			// Every operation that calls this resets the run toggle, so the next AvrExec click
			// sends "go" again.
			avrRunning = false;
			btnAvrExec.Text = AvrRunText;
		}

		/// <summary>
		/// デバイスの短縮名の取り出し (出力欄テキスト使用)
		/// </summary>
		private string GetDeviceName(string[] s) {
			char[] separators;
			string[] tokens;
		
			separators = new char[] { ' ' };
			tokens = null;

			// Only the first matching line is used, and tokens stays null if no line matches.
			foreach (string line in s) {
				if (line.StartsWith(TargetDevicePrefix)) {
					tokens = line.Split(separators);
					break;
				}
			}
			if (tokens == null) {	// トークンが取得できない (コマンド由来結果なし)
				return null;
			}

			{
				string name = null;
				// Returns the first space-separated token that starts with "AT", or null if that
				// line has none.
				foreach (string token in tokens) {
					if (token.StartsWith("AT")) {
						name = token.TrimEnd();
						break;
					}
				}
				return name;
			}
		}

		/// <summary>
		/// AVRへの書き込み
		/// </summary>
		private void WriteClick(object sender, EventArgs e) {
			// ClearOutput also unlocks the status bar, so a message from GetWriteArguments below
			// can lock it again.
			ClearOutput();
			startInfo.Arguments = GetWriteArguments();
			// When GetWriteArguments returned "" because of the length limit, its locked message
			// stays and this low-priority message is dropped.
			if (startInfo.Arguments == "") {	// オプション: 選択なし
				sbInfoSetPriorityLow("処理内容がありません。");
				return;
			}
			if (chkVerifySkip.Checked) {
				// The switch goes after the file and fuse arguments, and RunFtavrw adds the shared
				// options after it.
				startInfo.Arguments += " -v-";
			}
			RunFtavrw(tbStdOut);		// FTAVRW(ftavrw.exe)の起動
			ShowTargetDevice();				// ターゲットDevice表示
			sbInfoSetPriorityLow("書き込み完了");
		}

		/// <summary>
		/// ベリファイ実行
		/// </summary>
		private void VerifyClick(object sender, EventArgs e) {
			ClearOutput();
			try {
				startInfo.Arguments = GetWriteArguments();
			} catch {
				sbInfoSet("オプション設定値が不正です。");
				return;
			}
			if (startInfo.Arguments == "") {	// オプション: 選択なし
				sbInfoSetPriorityLow("処理内容がありません。");
				return;
			}
			startInfo.Arguments += " -v";
			RunFtavrw(tbStdOut);		// FTAVRW(ftavrw.exe)の起動
			ShowTargetDevice();				// ターゲットDevice表示
			sbInfoSetPriorityLow("ベリファイ完了");
		}

		/// <summary>
		/// 書き込むファイル名の取り出し
		/// </summary>
		private string GetWriteArguments() {
			// Each part is "" when its checkbox is off. A checked box with an empty list also
			// gives "".
			string fs = chkFlash.Checked ? GetFileNames(cbFlashFile) : "";
			string es = chkEepRom.Checked ? GetFileNames(cbEepRomFile) : "";
			string fsc = "";
			// Each fuse field adds its switch only when non-empty, with the text passed through
			// unchanged. For example, Lo text "12" gives " -fl12".
			if (chkFuse.Checked) {	// オプションが活性
				if (0 < tbFuseLo.Text.Length) { fsc = fsc + " -fl" + tbFuseLo.Text; }
				if (0 < tbFuseHi.Text.Length) { fsc = fsc + " -fh" + tbFuseHi.Text; }
				if (0 < tbFuseEx.Text.Length) { fsc = fsc + " -fx" + tbFuseEx.Text; }
				if (0 < tbLockBit.Text.Length) { fsc = fsc + " -l" + tbLockBit.Text; }
			}
			// Only the outer spaces are trimmed, so an empty middle part leaves repeated spaces
			// inside. If all three parts are empty the result is "", which callers treat as
			// nothing to do.
			string ss = string.Format("{0} {1} {2}", fs, es, fsc).Trim();
			// Over 2000 characters, the method shows a locked status message and returns "", so
			// callers stop without running the tool.
			if (2000 < ss.Length) {	// 引数長の制限
				sbInfoSet("引数が2000字以上です.フルパス名を短くしてください. (現在" + ss.Length + "字)");
				return "";
			}
			return ss;
		}

		/// <summary>
		/// 書き込むファイルの取り出し実処理
		/// </summary>
		private string GetFileNames(ComboBox cb) {
			return GetFileNames(cb, false);
		}

		/// <summary>
		/// 書き込むファイルの取り出し実処理
		/// </summary>
		private string GetFileNames(ComboBox cb, bool nameOnly) {
			// An empty list gives "", so GetWriteArguments sends nothing for that memory.
			if (cb.Items.Count == 0) {
				return "";
			}
			// Works on a copy, so the ComboBox items themselves are never changed.
			string[] s = new string[cb.Items.Count];
			cb.Items.CopyTo(s, 0);
			for (int i = 0; i < s.Length; i++) {
				// With nameOnly set, the folder is dropped and only the file name is kept, for the
				// display box.
				if (nameOnly) { // ファイル名抜き出し (フルパス -> ファイル名)
					FileInfo f = new FileInfo(s[i]);
					s[i] = f.Name;
				}
				// Any entry containing a space is quoted so the tool sees it as one argument; for
				// example, my prog.hex becomes "my prog.hex". The entries are then joined with
				// single spaces.
				if (0 <= s[i].IndexOf(' ')) {	// 空白入り
					s[i] = '"' + s[i] + '"';	// " "で囲う (起動用)
				}
			}
			return string.Join(" ", s);
		}

		/// <summary>
		/// AVRの読み出し
		/// </summary>
		private void ReadClick(object sender, EventArgs e) {
			ClearOutput();
			try {
				startInfo.Arguments = GetReadArguments();
			} catch {
				sbInfoSet("オプション設定値が不正です.");
				return;
			}
			if (startInfo.Arguments == "") {	// オプション: 選択なし
				// Uses sbInfoSet here, so this message is locked on screen for 7000 ms.
				sbInfoSet("処理内容がありません。");
				return;
			}
			RunFtavrw(tbStdOut);			// FTAVRW(ftavrw.exe)の起動
			ShowTargetDevice();					// ターゲットDevice表示
			// The flash and EEPROM records come from the same output text, and each is cut out
			// starting at its own header.
			if (chkFlash.Checked) {		// Flashオプション ... プログラムエリア読み込み
				btnSaveFlashFile.Enabled = true;	// 取出可へ
				flashReadData = ExtractRecords(tbStdOut.Lines, FlashReadHeader);
			}
			if (chkEepRom.Checked) {		// eepromオプション ... データエリア読み込み
				btnSaveEepRomFile.Enabled = true;	// 取出可へ
				eepRomReadData = ExtractRecords(tbStdOut.Lines, EepRomReadHeader);
			}
			sbInfoSetPriorityLow("読み出し完了");		// 動作結果
		}

		/// <summary>
		/// 読み出しファイル名の取り出し
		/// </summary>
		private string GetReadArguments() {
			// The record-size value follows the switch directly, so 32 gives "-rp32".
			string fs = chkFlash.Checked ? "-rp" + udFlashRecordSize.Value : "";
			string es = chkEepRom.Checked ? "-re" + udEepRomRecordSize.Value : "";
			string fsw = chkFuse.Checked ? "-rf" : "";
			// With nothing checked the result is "", which ReadClick reports as nothing to do.
			return string.Format("{0} {1} {2}", fs, es, fsw).Trim();
		}

		/// <summary>
		/// FTAVRWによる読込結果の編集
		/// </summary>
		private string[] ExtractRecords(string[] s, string header) {
			// This single empty line is the result when no records are found, so saving after such
			// a read writes one empty line.
			string[] destString = new string[1] { "" };	// 出力
			if (s == null || s.Length == 0) {
				return destString;
			}
			int iniRow = -1;
			int endRow = -1;
			bool startFlag = false;
			// Works in three phases: find the header line, skip to the first line starting with
			// ':', then extend endRow over the consecutive ':' lines and stop at the first other
			// line. For example, [header, "", ":A", ":B", "end"] gives iniRow 2 and endRow 3, and
			// returns two lines.
			for (int i = 0; i < s.Length; i++) {
				if (!startFlag) {
					if (!s[i].StartsWith(header)) {
						continue;
					}
					startFlag = true;
				}
				if (iniRow < 0) {
					if (!s[i].StartsWith(":")) {
						continue;
					}
					iniRow = endRow = i;
				}
				if (!s[i].StartsWith(":")) {
					break;
				}
				endRow = i;
			}
			if (iniRow == -1) {	// 該当なし → デフォルト値を返す
				return destString;
			}
			int len = endRow - iniRow + 1;
			string[] trimString = new string[len];
			Array.Copy(s, iniRow, trimString, 0, len);
			return trimString;
		}

		/// <summary>
		/// プログラム読み出しファイルの保存
		/// </summary>
		private void SaveFlashClick(object sender, EventArgs e) {
			SaveReadFile("プログラムファイル", FlashExt, flashReadData);
		}

		/// <summary>
		/// データ読み出しファイルの保存
		/// </summary>
		private void SaveEepRomClick(object sender, EventArgs e) {
			SaveReadFile("EEPROMファイル", EepRomExt, eepRomReadData);
		}

		/// <summary>
		/// 読み出しファイルの保存
		/// </summary>
		private void SaveReadFile(string title, string ext, string[] lines) {
			// Reuses saveFileDialog1 and resets its settings on each call.
			SetupFileDialog(saveFileDialog1, title, ext);

			if (saveFileDialog1.ShowDialog() != DialogResult.OK) {
				return;
			}
			try {
				File.WriteAllLines(saveFileDialog1.FileName, lines);
			} catch { 
				// On a write failure the locked error stays on screen, because the success message
				// below is low priority and gets dropped.
				sbInfoSet("ファイルが保存できませんでした。");
			}
			sbInfoSetPriorityLow("ファイルを保存しました。");
		}

		/// <summary>
		/// ファイルダイアログのプロパティ付与
		/// </summary>
		private void SetupFileDialog(FileDialog fd, string title, string ext) {
			fd.Title = title;
			// For title T and "hex", the filter becomes "T (*.hex)|*.hex|すべてのファイル|*.*".
			fd.Filter = string.Format("{0} (*.{1})|*.{1}|すべてのファイル|*.*", title, ext);
			fd.DefaultExt = ext;
			// Clearing the name stops the dialog from opening on the previous selection.
			fd.FileName = "";
		}

		/// <summary>
		/// ChecBox Check change event
		/// </summary>
		private void FlashCheckedChanged(object sender, EventArgs e) {
			// The display is refreshed after the group toggles, because UpdateWriteFileList reads
			// the Enabled state of the combo inside the group.
			grpFlash.Enabled = chkFlash.Checked;
			UpdateWriteFileList();
		}

		/// <summary>
		/// ChecBox Check change event
		/// </summary>
		private void EepRomCheckedChanged(object sender, EventArgs e) {
			grpEepRom.Enabled = chkEepRom.Checked;
			UpdateWriteFileList();
		}

		/// <summary>
		/// ChecBox Check change event
		/// </summary>
		private void FuseCheckedChanged(object sender, EventArgs e) {
			// Fuse values are read only while chkFuse is checked, so nothing else needs refreshing
			// here.
			grpFuse.Enabled = chkFuse.Checked;
		}

		/// <summary>
		/// Fileボタン クリック イベント
		/// </summary>
		private void FlashFileRefClick(object sender, EventArgs e) {
			SetupFileDialog(openFileDialog1, "プログラムファイル", FlashExt);

			if (openFileDialog1.ShowDialog() != DialogResult.OK) {	// No Select
				return;
			}

			// openFileDialog1 allows multiple selection. Every selected name is offered, and names
			// with other extensions are filtered out.
			int r = SetFileList(openFileDialog1.FileNames, FlashExt, cbFlashFile);

			if (0 < r) {
				// Checking the box raises FlashCheckedChanged when it was unchecked, which enables
				// the group.
				chkFlash.Checked = true;
			}
		}

		/// <summary>
		/// Fileボタン クリック イベント
		/// </summary>
		private void EepRomFileRefClick(object sender, EventArgs e) {
			SetupFileDialog(openFileDialog1, "EEPROMファイル", EepRomExt);

			if (openFileDialog1.ShowDialog() != DialogResult.OK) {	// No Select
				return;
			}

			int r = SetFileList(openFileDialog1.FileNames, EepRomExt, cbEepRomFile);

			if (0 < r) {
				chkEepRom.Checked = true;
			}
		}

		/// <summary>
		/// ドロップダウンリスト セット
		/// </summary>
		private int SetFileList(string[] names, string ext, ComboBox cb) {
			string[] files = SelectFiles(names, ext);

			// A null result means no name matched, and the current list is left untouched.
			if (files == null) {	// 該当ファイルなし
				return 0;
			}

			// The new names replace the list rather than being added to it.
			cb.Items.Clear();
			cb.Items.AddRange(files);
			// The combo is Sorted, so item 0 is the alphabetically first path, not the first one
			// picked.
			cb.Text = (string)cb.Items[0];
			UpdateWriteFileList();

			return cb.Items.Count;
		}

		/// <summary>
		/// ファイル名選択オブジェクト (複数対応)
		/// </summary>
		private string[] SelectFiles(string[] s, string ext) {
			// Accepts the extension with or without its leading dot.
			if (!ext.StartsWith(".")) {
				ext = "." + ext;
			}
			StringCollection selected = new StringCollection();
			foreach (string file in s) {
				if (file == null) {
					continue;
				}
				// The match is case-sensitive, so "X.HEX" is not accepted for "hex". Repeated
				// names are kept once and null entries are skipped.
				if (file.EndsWith(ext) && !selected.Contains(file)) {
					selected.Add(file);
				}
			}
			if (selected.Count == 0) {	// カウントZeroのとき (指定した拡張子以外のファイル名が来たとき)
				return null;
			}
			string[] ret = new string[selected.Count];
			selected.CopyTo(ret, 0);

			return ret;
		}

		/// <summary>
		/// ProgramFile Drag and Drop 動作
		/// </summary>
		private void FlashFileDragEnter(object sender, DragEventArgs e) {
			// Only file drops are accepted, and anything else shows the no-drop cursor.
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// ProgramFile Drag and Drop 動作 (結果出力)
		/// </summary>
		private void FlashFileDragDrop(object sender, DragEventArgs e) {
			// The drop carries full paths, which are filtered the same way as dialog picks.
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

			int r = SetFileList(files, FlashExt, cbFlashFile);

			if (0 < r) {
				chkFlash.Checked = true;
			}
		}

		/// <summary>
		/// EEPROMFile Drag and Drop 動作
		/// </summary>
		private void EepRomFileDragEnter(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// EEPROMFile Drag and Drop 動作 (結果出力)
		/// </summary>
		private void EepRomFileDragDrop(object sender, DragEventArgs e) {
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

			int r = SetFileList(files, EepRomExt, cbEepRomFile);

			if (0 < r) {
				chkEepRom.Checked = true;
			}
		}

		/// <summary>
		/// WriteFileList更新
		/// </summary>
		private void UpdateWriteFileList() {
			// A combo's Enabled is false while its group is disabled, so unchecked memories drop
			// out of the list. Only file names are shown, without folders.
			string f = cbFlashFile.Enabled ? GetFileNames(cbFlashFile, true) : "";
			string e = cbEepRomFile.Enabled ? GetFileNames(cbEepRomFile, true) : "";
			tbWriteFileList.Text = (f + " " + e).Trim();
		}

		/// <summary>
		/// NumericUpDown 値変更イベント
		/// </summary>
		private void RecordSizeValueChanged(object sender, EventArgs e) {
			// Shared by both record-size controls (minimum 16, maximum 255, step 16). A value of
			// exactly 239, the maximum minus the step, is raised to 240, and the resulting second
			// ValueChanged sees 240 and stops.
			NumericUpDown nud = (NumericUpDown)sender;
			if (nud.Value == nud.Maximum - nud.Increment) {
				nud.Value++;
			}
		}

		/// <summary>
		/// ContextMenu (クリックイベント)共通
		/// </summary>
		private void ClearListClick(object sender, EventArgs e) {
			// クリックイベントのSenderは、当該ToolStrip
			ToolStripMenuItem tsm = (ToolStripMenuItem)sender;
			// ToolStripMenuItem.GetCurrentParentメソッド (Windows Forms)
			ContextMenuStrip cms = (ContextMenuStrip)tsm.GetCurrentParent();
			// SourceControlは、当該ContextMenuStrip(ToolStrip親要素)
			ComboBox cb = (ComboBox)cms.SourceControl;

			// リストの消去と、表示変更のみ
			cb.Items.Clear();
			// Only the list and the display are changed; the memory's checkbox keeps its state.
			UpdateWriteFileList();
		}

		/// <summary>
		/// 表示色の変更
		/// </summary>
		private void ChangeOutputColor(object sender, EventArgs e) {
			// Wired to both radio buttons' CheckedChanged, and the sender decides which colour
			// scheme applies.
			RadioButton rdb = (RadioButton)sender;
			if (rdb == rdWindows) {
				tbStdOut.BackColor = SystemColors.Window;
				tbStdOut.ForeColor = SystemColors.WindowText;
			} else if (rdb == rdBgBlack) {
				tbStdOut.BackColor = Color.Black;
				tbStdOut.ForeColor = Color.Silver;
			}
			// Panel2 holds tbStdOut, so its background is kept matched to the text box.
			splitCnt.Panel2.BackColor = tbStdOut.BackColor;
		}

		/// <summary>
		/// FtBaudrateEditEvent
		/// </summary>
		private void ChangeBaudrate(object sender, EventArgs e) {
			// The option and caption are cleared first, so an out-of-range index or "FTAVRWによる"
			// leaves no -br switch.
			baudrateOption = "";					// 設定初期化
			tsbtnBaudrate.Text = "";	// 表示初期化

			int n = 0;		// Baudrateを定数に置換
			int i = tscbBaudrate.SelectedIndex;
			if (i < 0 || tscbBaudrate.Items.Count < i) {	// 範囲外の値は制御返却
				return;
			}
			// Indexes follow the tscbBaudrate list. Indexes 0 to 11 give 9600 × (12 − i), so 0
			// gives 115200 and 6 gives 57600; 12 gives 4800.
			switch (i) {
				case 13:	// FTAVRW指定
					tsbtnBaudrate.Text = "FTAVRWによる";
					return;
				case 12:	// 4800bps
					n = 4800;
					break;
				default:	// 9600-
					n = 9600 * (12 - i);
					break;
			}
			// For example, index 11 sends " -br9600" and shows "9600bps".
			baudrateOption = " -br" + n;	// " -brxx"
			tsbtnBaudrate.Text = n + "bps";
		}

		/// <summary>
		/// FtDeviceModule-ChecBox Event
		/// </summary>
		private void ModuleIdCheckedChanged(object sender, EventArgs e) {
			// The option follows the checkbox; when it is unchecked, no -dev switch is sent.
			udModuleID.Enabled = chkSetModuleID.Checked;
			if (udModuleID.Enabled) {	// 有効
				moduleOption = " -dev" + udModuleID.Value;	// " -devX"
			} else {	// デフォルト
				moduleOption = "";	// 空値
			}
		}

		/// <summary>
		/// FtDeviceModule-NumericUpDown Event
		/// </summary>
		private void ModuleIdValueChanged(object sender, EventArgs e) {
			// Runs on any Value change, including the one LoadSettings makes while the box is
			// unchecked. ModuleIdCheckedChanged, called afterwards, clears the option again in
			// that case.
			moduleOption = " -dev" + udModuleID.Value;	// " -devX"
		}

		/// <summary>
		/// 読み込みボタン クリック イベント
		/// </summary>
		private void AvrInfoClick(object sender, EventArgs e) {
			ClearOutput();
			startInfo.Arguments = "-r";
			RunFtavrw(tbStdOut);			// FTAVRW(ftavrw.exe)の起動
			ShowTargetDevice();				// ターゲットDevice表示
			sbInfoSetPriorityLow("デバイス情報取得完了");		// 動作結果
		}

		/// <summary>
		/// 消去ボタン クリック イベント
		/// </summary>
		private void ChipEraseClick(object sender, EventArgs e) {
			ClearOutput();
			startInfo.Arguments = "-e";
			RunFtavrw(tbStdOut);			// FTAVRW(ftavrw.exe)の起動
			ShowTargetDevice();				// ターゲットDevice表示
			sbInfoSetPriorityLow("メモリ消去完了");		// 動作結果
		}

		/// <summary>
		/// 終了メニュー クリック イベント
		/// </summary>
		private void ExitClick(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// バージョン情報メニュー クリック イベント
		/// </summary>
		private void AboutClick(object sender, EventArgs e) {
			AboutBox about = new AboutBox();
			about.ShowDialog();
		}

		/// <summary>
		/// AVR動作 クリックイベント
		/// </summary>
		private void AvrExecClick(object sender, EventArgs e) {
			// The state flips before the run, so the first click sends "go" and shows AvrStopText.
			// This handler skips ShowTargetDevice, so the toggle keeps its state.
			avrRunning = !avrRunning;	// Bool値反転
			btnAvrExec.Text = avrRunning ? AvrStopText : AvrRunText;
			ClearOutput();
			startInfo.Arguments = avrRunning ? "go" : "stop";
			RunFtavrw(tbStdOut);			// FTAVRW(ftavrw.exe)の起動
			sbInfoSetPriorityLow(avrRunning ? "AVR 動作開始" : "AVR 動作停止");		// 動作結果
		}

		/// <summary>
		/// 動作条件の保存
		/// </summary>
		private void SaveSettings() {
			// Writes seven lines in a fixed order that LoadSettings reads back by position: baud
			// index, colour (1 for Windows, 2 for black), the three startup checkboxes, module
			// check and module number.
			string[] sv = new string[7];
			int i = 0;
			sv[i++] = tscbBaudrate.SelectedIndex.ToString();
			sv[i++] = (rdWindows.Checked ? 1 : 2).ToString();
			sv[i++] = (chkInitFlash.Checked ? 1 : 0).ToString();
			sv[i++] = (chkInitEepRom.Checked ? 1 : 0).ToString();
			sv[i++] = (chkInitFuse.Checked ? 1 : 0).ToString();
			sv[i++] = (chkSetModuleID.Checked ? 1 : 0).ToString();
			sv[i++] = (udModuleID.Value).ToString();
			File.WriteAllLines(IniPath, sv);
		}

		/// <summary>
		/// 動作条件の読み込み
		/// </summary>
		private void LoadSettings() {
			// A missing file leaves the designer defaults and the save menu item unchecked.
			if (!File.Exists(IniPath)) {
				return;		// なにもしない
			}
			// iniファイル読み込み
			string[] sv = File.ReadAllLines(IniPath);
			// iniファイル解読
			int i = 0;
			tscbBaudrate.SelectedIndex = int.Parse(sv[i++]);
			// ChangeBaudrate is wired to the drop-down closing, not to a selection change, so it
			// is called here to rebuild the option.
			ChangeBaudrate(tsbtnBaudrate, null);
			int rid = int.Parse(sv[i++]);
			// Any value other than 1 selects the black background.
			RadioButton rdb = (rid == 1) ? rdWindows : rdBgBlack;
			rdb.Checked = true;
			ChangeOutputColor(rdb, null);
			// The stored value sets both the live checkbox and its startup preference. The
			// explicit handler call covers the case where Checked did not change and so raised no
			// event.
			chkFlash.Checked = chkInitFlash.Checked = (int.Parse(sv[i++]) == 1);
			FlashCheckedChanged(chkFlash, null);
			chkEepRom.Checked = chkInitEepRom.Checked = (int.Parse(sv[i++]) == 1);
			EepRomCheckedChanged(chkEepRom, null);
			chkFuse.Checked = chkInitFuse.Checked = (int.Parse(sv[i++]) == 1);
			FuseCheckedChanged(chkFuse, null);
			chkSetModuleID.Checked = (int.Parse(sv[i++]) == 1);
			// A number outside the control's range throws, and FormLoad swallows the exception.
			udModuleID.Value = (int.Parse(sv[i++]));
			// Must follow the Value assignment, whose ValueChanged sets moduleOption even while
			// the box is unchecked.
			ModuleIdCheckedChanged(udModuleID, null);
			// Marks settings as saved, so they are written again at close unless the user unchecks
			// the menu item.
			tsmSaveParam.Checked = true;
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			// Designer-created components are released only on an explicit dispose. The base call
			// disposes the form and its child controls.
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナのサポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			tbStdOut = new TextBox();
			btnWrite = new Button();
			menuStrip1 = new MenuStrip();
			tsmFile = new ToolStripMenuItem();
			tsmFileExit = new ToolStripMenuItem();
			tsmHelp = new ToolStripMenuItem();
			tsmHelpAbout = new ToolStripMenuItem();
			statusStrip1 = new StatusStrip();
			tslTargetDevice = new ToolStripStatusLabel();
			tslBaudrate = new ToolStripStatusLabel();
			tsbtnBaudrate = new ToolStripDropDownButton();
			tscbBaudrate = new ToolStripComboBox();
			tslInfo = new ToolStripStatusLabel();
			tabControl1 = new TabControl();
			tabPage1 = new TabPage();
			btnAvrExec = new Button();
			chkFuse = new CheckBox();
			grpFuse = new GroupBox();
			tbFuseLo = new TextBox();
			lblFuseLo = new Label();
			tbLockBit = new TextBox();
			lblFuseHi = new Label();
			tbFuseEx = new TextBox();
			lblFuseEx = new Label();
			tbFuseHi = new TextBox();
			lblLockBit = new Label();
			chkEepRom = new CheckBox();
			chkVerifySkip = new CheckBox();
			chkFlash = new CheckBox();
			grpFlash = new GroupBox();
			lblFlashRead = new Label();
			lblFlashWrite = new Label();
			cbFlashFile = new ComboBox();
			cmsCbFlash = new ContextMenuStrip(components);
			tsmCbClear = new ToolStripMenuItem();
			btnSaveFlashFile = new Button();
			btnFlashFileRef = new Button();
			lblFlashRecordSize = new Label();
			udFlashRecordSize = new NumericUpDown();
			tbWriteFileList = new TextBox();
			btnVerify = new Button();
			btnRead = new Button();
			grpEepRom = new GroupBox();
			btnSaveEepRomFile = new Button();
			lblEepRomRecordSize = new Label();
			udEepRomRecordSize = new NumericUpDown();
			lblEepRomRead = new Label();
			lblEepRomWrite = new Label();
			cbEepRomFile = new ComboBox();
			btnEepRomFileRef = new Button();
			tabPage2 = new TabPage();
			grpIFT232R = new GroupBox();
			lblModuleInfo = new Label();
			chkSetModuleID = new CheckBox();
			udModuleID = new NumericUpDown();
			grpIAppli = new GroupBox();
			chkInitFuse = new CheckBox();
			chkInitEepRom = new CheckBox();
			lblInitCheck = new Label();
			chkInitFlash = new CheckBox();
			rdBgBlack = new RadioButton();
			lblStdOutColor = new Label();
			rdWindows = new RadioButton();
			grpIAVR = new GroupBox();
			lblOptR = new Label();
			btnAvrInfo = new Button();
			btnChipErase = new Button();
			lblOptE = new Label();
			splitCnt = new SplitContainer();
			openFileDialog1 = new OpenFileDialog();
			saveFileDialog1 = new SaveFileDialog();
			timerInfo = new System.Windows.Forms.Timer(components);
			tsmSaveParam = new ToolStripMenuItem();
			menuStrip1.SuspendLayout();
			statusStrip1.SuspendLayout();
			tabControl1.SuspendLayout();
			tabPage1.SuspendLayout();
			grpFuse.SuspendLayout();
			grpFlash.SuspendLayout();
			cmsCbFlash.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)udFlashRecordSize).BeginInit();
			grpEepRom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)udEepRomRecordSize).BeginInit();
			tabPage2.SuspendLayout();
			grpIFT232R.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)udModuleID).BeginInit();
			grpIAppli.SuspendLayout();
			grpIAVR.SuspendLayout();
			splitCnt.Panel1.SuspendLayout();
			splitCnt.Panel2.SuspendLayout();
			splitCnt.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbStdOut
			// 
			tbStdOut.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			tbStdOut.BackColor = SystemColors.Window;
			tbStdOut.BorderStyle = BorderStyle.None;
			tbStdOut.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
			tbStdOut.Location = new Point(2, 0);
			tbStdOut.Multiline = true;
			tbStdOut.Name = "tbStdOut";
			tbStdOut.ReadOnly = true;
			tbStdOut.ScrollBars = ScrollBars.Vertical;
			tbStdOut.Size = new Size(626, 113);
			tbStdOut.TabIndex = 0;
			tbStdOut.TabStop = false;
			// 
			// btnWrite
			// 
			btnWrite.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnWrite.Location = new Point(461, 6);
			btnWrite.Name = "btnWrite";
			btnWrite.Size = new Size(75, 23);
			btnWrite.TabIndex = 60;
			btnWrite.Text = "↓書き込み";
			btnWrite.UseVisualStyleBackColor = true;
			btnWrite.Click += new EventHandler(WriteClick);
			// 
			// menuStrip1
			// 
			menuStrip1.Items.AddRange(new ToolStripItem[] {
            tsmFile,
            tsmHelp});
			menuStrip1.Location = new Point(0, 0);
			menuStrip1.Name = "menuStrip1";
			menuStrip1.Size = new Size(632, 24);
			menuStrip1.TabIndex = 0;
			menuStrip1.Text = "menuStrip1";
			// 
			// tsmFile
			// 
			tsmFile.DropDownItems.AddRange(new ToolStripItem[] {
            tsmSaveParam,
            tsmFileExit});
			tsmFile.Name = "tsmFile";
			tsmFile.Size = new Size(66, 20);
			tsmFile.Text = "ファイル(&F)";
			// 
			// tsmFileExit
			// 
			tsmFileExit.Name = "tsmFileExit";
			tsmFileExit.Size = new Size(161, 22);
			tsmFileExit.Text = "終了(&X)";
			tsmFileExit.Click += new EventHandler(ExitClick);
			// 
			// tsmHelp
			// 
			tsmHelp.DropDownItems.AddRange(new ToolStripItem[] {
            tsmHelpAbout});
			tsmHelp.Name = "tsmHelp";
			tsmHelp.Size = new Size(62, 20);
			tsmHelp.Text = "ヘルプ(&H)";
			// 
			// tsmHelpAbout
			// 
			tsmHelpAbout.Name = "tsmHelpAbout";
			tsmHelpAbout.Size = new Size(155, 22);
			tsmHelpAbout.Text = "バージョン情報(&A)";
			tsmHelpAbout.Click += new EventHandler(AboutClick);
			// 
			// statusStrip1
			// 
			statusStrip1.Items.AddRange(new ToolStripItem[] {
            tslTargetDevice,
            tslBaudrate,
            tsbtnBaudrate,
            tslInfo});
			statusStrip1.Location = new Point(0, 431);
			statusStrip1.Name = "statusStrip1";
			statusStrip1.Size = new Size(632, 22);
			statusStrip1.TabIndex = 1;
			statusStrip1.Text = "statusStrip1";
			// 
			// tslTargetDevice
			// 
			tslTargetDevice.DisplayStyle = ToolStripItemDisplayStyle.Text;
			tslTargetDevice.Name = "tslTargetDevice";
			tslTargetDevice.Size = new Size(73, 17);
			tslTargetDevice.Text = "TargetDevice";
			// 
			// tslBaudrate
			// 
			tslBaudrate.BorderSides = ToolStripStatusLabelBorderSides.Left;
			tslBaudrate.Name = "tslBaudrate";
			tslBaudrate.Size = new Size(55, 17);
			tslBaudrate.Text = "Baudrate";
			// 
			// tsbtnBaudrate
			// 
			tsbtnBaudrate.DisplayStyle = ToolStripItemDisplayStyle.Text;
			tsbtnBaudrate.DropDownItems.AddRange(new ToolStripItem[] {
            tscbBaudrate});
			tsbtnBaudrate.ImageTransparentColor = Color.Magenta;
			tsbtnBaudrate.Name = "tsbtnBaudrate";
			tsbtnBaudrate.Size = new Size(13, 20);
			tsbtnBaudrate.DropDownClosed += new EventHandler(ChangeBaudrate);
			// 
			// tscbBaudrate
			// 
			tscbBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
			tscbBaudrate.Items.AddRange(new object[] {
            "115200 bps (-br12)",
            "105600 bps (-br11)",
            "96000 bps (-br10)",
            "86400 bps (-br9)",
            "76800 bps (-br8)",
            "67200 bps (-br7)",
            "57600 bps (-br6)",
            "48000 bps (-br5)",
            "38400 bps (-br4)",
            "28800 bps (-br3)",
            "19200 bps (-br2)",
            "9600 bps (-br1)",
            "4800 bps",
            "FTAVRWによる"});
			tscbBaudrate.MaxDropDownItems = 14;
			tscbBaudrate.MaxLength = 6;
			tscbBaudrate.Name = "tscbBaudrate";
			tscbBaudrate.Size = new Size(128, 20);
			// 
			// tslInfo
			// 
			tslInfo.BorderSides = ToolStripStatusLabelBorderSides.Left;
			tslInfo.Name = "tslInfo";
			tslInfo.Size = new Size(28, 17);
			tslInfo.Text = "Info";
			// 
			// tabControl1
			// 
			tabControl1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			tabControl1.Controls.Add(tabPage1);
			tabControl1.Controls.Add(tabPage2);
			tabControl1.Location = new Point(0, 0);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(628, 276);
			tabControl1.TabIndex = 10;
			// 
			// tabPage1
			// 
			tabPage1.Controls.Add(btnAvrExec);
			tabPage1.Controls.Add(chkFuse);
			tabPage1.Controls.Add(grpFuse);
			tabPage1.Controls.Add(chkEepRom);
			tabPage1.Controls.Add(chkVerifySkip);
			tabPage1.Controls.Add(chkFlash);
			tabPage1.Controls.Add(grpFlash);
			tabPage1.Controls.Add(tbWriteFileList);
			tabPage1.Controls.Add(btnVerify);
			tabPage1.Controls.Add(btnRead);
			tabPage1.Controls.Add(btnWrite);
			tabPage1.Controls.Add(grpEepRom);
			tabPage1.Location = new Point(4, 21);
			tabPage1.Name = "tabPage1";
			tabPage1.Padding = new Padding(3);
			tabPage1.Size = new Size(620, 251);
			tabPage1.TabIndex = 0;
			tabPage1.Text = "プログラミング";
			tabPage1.UseVisualStyleBackColor = true;
			// 
			// btnAvrExec
			// 
			btnAvrExec.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnAvrExec.Location = new Point(542, 6);
			btnAvrExec.Name = "btnAvrExec";
			btnAvrExec.Size = new Size(75, 23);
			btnAvrExec.TabIndex = 61;
			btnAvrExec.Text = "AVR実行";
			btnAvrExec.UseVisualStyleBackColor = true;
			btnAvrExec.Click += new EventHandler(AvrExecClick);
			// 
			// chkFuse
			// 
			chkFuse.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			chkFuse.AutoSize = true;
			chkFuse.Location = new Point(467, 74);
			chkFuse.Name = "chkFuse";
			chkFuse.Size = new Size(72, 16);
			chkFuse.TabIndex = 40;
			chkFuse.Text = "ヒューズ系";
			chkFuse.UseVisualStyleBackColor = true;
			chkFuse.CheckedChanged += new EventHandler(FuseCheckedChanged);
			// 
			// grpFuse
			// 
			grpFuse.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			grpFuse.Controls.Add(tbFuseLo);
			grpFuse.Controls.Add(lblFuseLo);
			grpFuse.Controls.Add(tbLockBit);
			grpFuse.Controls.Add(lblFuseHi);
			grpFuse.Controls.Add(tbFuseEx);
			grpFuse.Controls.Add(lblFuseEx);
			grpFuse.Controls.Add(tbFuseHi);
			grpFuse.Controls.Add(lblLockBit);
			grpFuse.Enabled = false;
			grpFuse.Location = new Point(461, 77);
			grpFuse.Name = "grpFuse";
			grpFuse.Size = new Size(153, 144);
			grpFuse.TabIndex = 40;
			grpFuse.TabStop = false;
			// 
			// tbFuseLo
			// 
			tbFuseLo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			tbFuseLo.Location = new Point(29, 18);
			tbFuseLo.MaxLength = 8;
			tbFuseLo.Name = "tbFuseLo";
			tbFuseLo.Size = new Size(64, 20);
			tbFuseLo.TabIndex = 41;
			// 
			// lblFuseLo
			// 
			lblFuseLo.AutoSize = true;
			lblFuseLo.Location = new Point(6, 22);
			lblFuseLo.Name = "lblFuseLo";
			lblFuseLo.Size = new Size(17, 12);
			lblFuseLo.TabIndex = 0;
			lblFuseLo.Text = "Lo";
			// 
			// tbLockBit
			// 
			tbLockBit.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			tbLockBit.Location = new Point(56, 105);
			tbLockBit.MaxLength = 8;
			tbLockBit.Name = "tbLockBit";
			tbLockBit.Size = new Size(64, 20);
			tbLockBit.TabIndex = 44;
			// 
			// lblFuseHi
			// 
			lblFuseHi.AutoSize = true;
			lblFuseHi.Location = new Point(6, 48);
			lblFuseHi.Name = "lblFuseHi";
			lblFuseHi.Size = new Size(16, 12);
			lblFuseHi.TabIndex = 0;
			lblFuseHi.Text = "Hi";
			// 
			// tbFuseEx
			// 
			tbFuseEx.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			tbFuseEx.Location = new Point(29, 70);
			tbFuseEx.MaxLength = 8;
			tbFuseEx.Name = "tbFuseEx";
			tbFuseEx.Size = new Size(64, 20);
			tbFuseEx.TabIndex = 43;
			// 
			// lblFuseEx
			// 
			lblFuseEx.AutoSize = true;
			lblFuseEx.Location = new Point(6, 74);
			lblFuseEx.Name = "lblFuseEx";
			lblFuseEx.Size = new Size(18, 12);
			lblFuseEx.TabIndex = 0;
			lblFuseEx.Text = "Ex";
			// 
			// tbFuseHi
			// 
			tbFuseHi.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			tbFuseHi.Location = new Point(29, 44);
			tbFuseHi.MaxLength = 8;
			tbFuseHi.Name = "tbFuseHi";
			tbFuseHi.Size = new Size(64, 20);
			tbFuseHi.TabIndex = 42;
			// 
			// lblLockBit
			// 
			lblLockBit.AutoSize = true;
			lblLockBit.Location = new Point(6, 109);
			lblLockBit.Name = "lblLockBit";
			lblLockBit.Size = new Size(44, 12);
			lblLockBit.TabIndex = 0;
			lblLockBit.Text = "LockBit";
			// 
			// chkEepRom
			// 
			chkEepRom.AutoSize = true;
			chkEepRom.Location = new Point(12, 136);
			chkEepRom.Name = "chkEepRom";
			chkEepRom.Size = new Size(134, 16);
			chkEepRom.TabIndex = 30;
			chkEepRom.Text = "EEPROMファイル (eep)";
			chkEepRom.UseVisualStyleBackColor = true;
			chkEepRom.CheckedChanged += new EventHandler(EepRomCheckedChanged);
			// 
			// chkVerifySkip
			// 
			chkVerifySkip.AutoSize = true;
			chkVerifySkip.Location = new Point(12, 227);
			chkVerifySkip.Name = "chkVerifySkip";
			chkVerifySkip.Size = new Size(214, 16);
			chkVerifySkip.TabIndex = 50;
			chkVerifySkip.Text = "書き込み時にベリファイ(照合)を省略する";
			chkVerifySkip.UseVisualStyleBackColor = true;
			// 
			// chkFlash
			// 
			chkFlash.AutoSize = true;
			chkFlash.Location = new Point(12, 36);
			chkFlash.Name = "chkFlash";
			chkFlash.Size = new Size(133, 16);
			chkFlash.TabIndex = 20;
			chkFlash.Text = "プログラムファイル (hex)";
			chkFlash.UseVisualStyleBackColor = true;
			chkFlash.CheckedChanged += new EventHandler(FlashCheckedChanged);
			// 
			// grpFlash
			// 
			grpFlash.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			grpFlash.Controls.Add(lblFlashRead);
			grpFlash.Controls.Add(lblFlashWrite);
			grpFlash.Controls.Add(cbFlashFile);
			grpFlash.Controls.Add(btnSaveFlashFile);
			grpFlash.Controls.Add(btnFlashFileRef);
			grpFlash.Controls.Add(lblFlashRecordSize);
			grpFlash.Controls.Add(udFlashRecordSize);
			grpFlash.Enabled = false;
			grpFlash.Location = new Point(6, 39);
			grpFlash.Name = "grpFlash";
			grpFlash.Size = new Size(449, 82);
			grpFlash.TabIndex = 20;
			grpFlash.TabStop = false;
			// 
			// lblFlashRead
			// 
			lblFlashRead.AutoSize = true;
			lblFlashRead.BorderStyle = BorderStyle.FixedSingle;
			lblFlashRead.Location = new Point(6, 52);
			lblFlashRead.Name = "lblFlashRead";
			lblFlashRead.Size = new Size(51, 14);
			lblFlashRead.TabIndex = 0;
			lblFlashRead.Text = "読み出し";
			// 
			// lblFlashWrite
			// 
			lblFlashWrite.AutoSize = true;
			lblFlashWrite.BorderStyle = BorderStyle.FixedSingle;
			lblFlashWrite.Location = new Point(6, 21);
			lblFlashWrite.Name = "lblFlashWrite";
			lblFlashWrite.Size = new Size(51, 14);
			lblFlashWrite.TabIndex = 0;
			lblFlashWrite.Text = "書き込み";
			// 
			// cbFlashFile
			// 
			cbFlashFile.AllowDrop = true;
			cbFlashFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			cbFlashFile.ContextMenuStrip = cmsCbFlash;
			cbFlashFile.DropDownStyle = ComboBoxStyle.DropDownList;
			cbFlashFile.FormattingEnabled = true;
			cbFlashFile.Location = new Point(63, 18);
			cbFlashFile.Name = "cbFlashFile";
			cbFlashFile.Size = new Size(340, 20);
			cbFlashFile.Sorted = true;
			cbFlashFile.TabIndex = 21;
			cbFlashFile.DragDrop += new DragEventHandler(FlashFileDragDrop);
			cbFlashFile.DragEnter += new DragEventHandler(FlashFileDragEnter);
			// 
			// cmsCbFlash
			// 
			cmsCbFlash.Items.AddRange(new ToolStripItem[] {
            tsmCbClear});
			cmsCbFlash.Name = "cmsCbFlash";
			cmsCbFlash.ShowImageMargin = false;
			cmsCbFlash.Size = new Size(122, 26);
			// 
			// tsmCbClear
			// 
			tsmCbClear.Name = "tsmCbClear";
			tsmCbClear.Size = new Size(121, 22);
			tsmCbClear.Text = "リストをクリアする";
			tsmCbClear.Click += new EventHandler(ClearListClick);
			// 
			// btnSaveFlashFile
			// 
			btnSaveFlashFile.Enabled = false;
			btnSaveFlashFile.Location = new Point(242, 47);
			btnSaveFlashFile.Name = "btnSaveFlashFile";
			btnSaveFlashFile.Size = new Size(63, 23);
			btnSaveFlashFile.TabIndex = 24;
			btnSaveFlashFile.Text = "保存する";
			btnSaveFlashFile.UseVisualStyleBackColor = true;
			btnSaveFlashFile.Click += new EventHandler(SaveFlashClick);
			// 
			// btnFlashFileRef
			// 
			btnFlashFileRef.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnFlashFileRef.Location = new Point(409, 16);
			btnFlashFileRef.Name = "btnFlashFileRef";
			btnFlashFileRef.Size = new Size(34, 23);
			btnFlashFileRef.TabIndex = 22;
			btnFlashFileRef.Text = "...";
			btnFlashFileRef.UseVisualStyleBackColor = true;
			btnFlashFileRef.Click += new EventHandler(FlashFileRefClick);
			// 
			// lblFlashRecordSize
			// 
			lblFlashRecordSize.AutoSize = true;
			lblFlashRecordSize.Location = new Point(63, 52);
			lblFlashRecordSize.Name = "lblFlashRecordSize";
			lblFlashRecordSize.Size = new Size(104, 12);
			lblFlashRecordSize.TabIndex = 1;
			lblFlashRecordSize.Text = "レコードサイズ (byte)";
			// 
			// udFlashRecordSize
			// 
			udFlashRecordSize.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udFlashRecordSize.Location = new Point(173, 50);
			udFlashRecordSize.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			udFlashRecordSize.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udFlashRecordSize.Name = "udFlashRecordSize";
			udFlashRecordSize.Size = new Size(63, 19);
			udFlashRecordSize.TabIndex = 23;
			udFlashRecordSize.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udFlashRecordSize.ValueChanged += new EventHandler(RecordSizeValueChanged);
			// 
			// tbWriteFileList
			// 
			tbWriteFileList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			tbWriteFileList.BackColor = SystemColors.Window;
			tbWriteFileList.BorderStyle = BorderStyle.FixedSingle;
			tbWriteFileList.Location = new Point(6, 9);
			tbWriteFileList.Name = "tbWriteFileList";
			tbWriteFileList.ReadOnly = true;
			tbWriteFileList.Size = new Size(449, 19);
			tbWriteFileList.TabIndex = 9001;
			tbWriteFileList.TabStop = false;
			// 
			// btnVerify
			// 
			btnVerify.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnVerify.Location = new Point(542, 39);
			btnVerify.Name = "btnVerify";
			btnVerify.Size = new Size(75, 23);
			btnVerify.TabIndex = 63;
			btnVerify.Text = "→← 照合";
			btnVerify.UseVisualStyleBackColor = true;
			btnVerify.Click += new EventHandler(VerifyClick);
			// 
			// btnRead
			// 
			btnRead.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnRead.Location = new Point(461, 39);
			btnRead.Name = "btnRead";
			btnRead.Size = new Size(75, 23);
			btnRead.TabIndex = 62;
			btnRead.Text = "↑読み出し";
			btnRead.UseVisualStyleBackColor = true;
			btnRead.Click += new EventHandler(ReadClick);
			// 
			// grpEepRom
			// 
			grpEepRom.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			grpEepRom.Controls.Add(btnSaveEepRomFile);
			grpEepRom.Controls.Add(lblEepRomRecordSize);
			grpEepRom.Controls.Add(udEepRomRecordSize);
			grpEepRom.Controls.Add(lblEepRomRead);
			grpEepRom.Controls.Add(lblEepRomWrite);
			grpEepRom.Controls.Add(cbEepRomFile);
			grpEepRom.Controls.Add(btnEepRomFileRef);
			grpEepRom.Enabled = false;
			grpEepRom.Location = new Point(6, 139);
			grpEepRom.Name = "grpEepRom";
			grpEepRom.Size = new Size(449, 82);
			grpEepRom.TabIndex = 30;
			grpEepRom.TabStop = false;
			// 
			// btnSaveEepRomFile
			// 
			btnSaveEepRomFile.Enabled = false;
			btnSaveEepRomFile.Location = new Point(242, 47);
			btnSaveEepRomFile.Name = "btnSaveEepRomFile";
			btnSaveEepRomFile.Size = new Size(63, 23);
			btnSaveEepRomFile.TabIndex = 34;
			btnSaveEepRomFile.Text = "保存する";
			btnSaveEepRomFile.UseVisualStyleBackColor = true;
			btnSaveEepRomFile.Click += new EventHandler(SaveEepRomClick);
			// 
			// lblEepRomRecordSize
			// 
			lblEepRomRecordSize.AutoSize = true;
			lblEepRomRecordSize.Location = new Point(63, 52);
			lblEepRomRecordSize.Name = "lblEepRomRecordSize";
			lblEepRomRecordSize.Size = new Size(104, 12);
			lblEepRomRecordSize.TabIndex = 0;
			lblEepRomRecordSize.Text = "レコードサイズ (byte)";
			// 
			// udEepRomRecordSize
			// 
			udEepRomRecordSize.Increment = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udEepRomRecordSize.Location = new Point(173, 50);
			udEepRomRecordSize.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			udEepRomRecordSize.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udEepRomRecordSize.Name = "udEepRomRecordSize";
			udEepRomRecordSize.Size = new Size(63, 19);
			udEepRomRecordSize.TabIndex = 33;
			udEepRomRecordSize.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			udEepRomRecordSize.ValueChanged += new EventHandler(RecordSizeValueChanged);
			// 
			// lblEepRomRead
			// 
			lblEepRomRead.AutoSize = true;
			lblEepRomRead.BorderStyle = BorderStyle.FixedSingle;
			lblEepRomRead.Location = new Point(6, 52);
			lblEepRomRead.Name = "lblEepRomRead";
			lblEepRomRead.Size = new Size(51, 14);
			lblEepRomRead.TabIndex = 0;
			lblEepRomRead.Text = "読み出し";
			// 
			// lblEepRomWrite
			// 
			lblEepRomWrite.AutoSize = true;
			lblEepRomWrite.BorderStyle = BorderStyle.FixedSingle;
			lblEepRomWrite.Location = new Point(6, 21);
			lblEepRomWrite.Name = "lblEepRomWrite";
			lblEepRomWrite.Size = new Size(51, 14);
			lblEepRomWrite.TabIndex = 0;
			lblEepRomWrite.Text = "書き込み";
			// 
			// cbEepRomFile
			// 
			cbEepRomFile.AllowDrop = true;
			cbEepRomFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			cbEepRomFile.ContextMenuStrip = cmsCbFlash;
			cbEepRomFile.DropDownStyle = ComboBoxStyle.DropDownList;
			cbEepRomFile.FormattingEnabled = true;
			cbEepRomFile.Location = new Point(63, 18);
			cbEepRomFile.Name = "cbEepRomFile";
			cbEepRomFile.Size = new Size(340, 20);
			cbEepRomFile.Sorted = true;
			cbEepRomFile.TabIndex = 31;
			cbEepRomFile.DragDrop += new DragEventHandler(EepRomFileDragDrop);
			cbEepRomFile.DragEnter += new DragEventHandler(EepRomFileDragEnter);
			// 
			// btnEepRomFileRef
			// 
			btnEepRomFileRef.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btnEepRomFileRef.Location = new Point(409, 16);
			btnEepRomFileRef.Name = "btnEepRomFileRef";
			btnEepRomFileRef.Size = new Size(34, 23);
			btnEepRomFileRef.TabIndex = 32;
			btnEepRomFileRef.Text = "...";
			btnEepRomFileRef.UseVisualStyleBackColor = true;
			btnEepRomFileRef.Click += new EventHandler(EepRomFileRefClick);
			// 
			// tabPage2
			// 
			tabPage2.Controls.Add(grpIFT232R);
			tabPage2.Controls.Add(grpIAppli);
			tabPage2.Controls.Add(grpIAVR);
			tabPage2.Location = new Point(4, 21);
			tabPage2.Name = "tabPage2";
			tabPage2.Padding = new Padding(3);
			tabPage2.Size = new Size(620, 251);
			tabPage2.TabIndex = 1;
			tabPage2.Text = "インターフェイス";
			tabPage2.UseVisualStyleBackColor = true;
			// 
			// grpIFT232R
			// 
			grpIFT232R.Controls.Add(lblModuleInfo);
			grpIFT232R.Controls.Add(chkSetModuleID);
			grpIFT232R.Controls.Add(udModuleID);
			grpIFT232R.Location = new Point(314, 88);
			grpIFT232R.Name = "grpIFT232R";
			grpIFT232R.Size = new Size(300, 62);
			grpIFT232R.TabIndex = 30;
			grpIFT232R.TabStop = false;
			grpIFT232R.Text = "FT232Rモジュール";
			// 
			// lblModuleInfo
			// 
			lblModuleInfo.AutoSize = true;
			lblModuleInfo.Location = new Point(4, 39);
			lblModuleInfo.Name = "lblModuleInfo";
			lblModuleInfo.Size = new Size(286, 12);
			lblModuleInfo.TabIndex = 9002;
			lblModuleInfo.Text = "※非チェックだとiniファイルの値. なければデフォルト値(-dev0)";
			// 
			// chkSetModuleID
			// 
			chkSetModuleID.AutoSize = true;
			chkSetModuleID.Location = new Point(6, 18);
			chkSetModuleID.Name = "chkSetModuleID";
			chkSetModuleID.Size = new Size(183, 16);
			chkSetModuleID.TabIndex = 31;
			chkSetModuleID.Text = "モジュール番号を指定する (-dev)";
			chkSetModuleID.UseVisualStyleBackColor = true;
			chkSetModuleID.CheckedChanged += new EventHandler(ModuleIdCheckedChanged);
			// 
			// udModuleID
			// 
			udModuleID.Enabled = false;
			udModuleID.Location = new Point(195, 15);
			udModuleID.Name = "udModuleID";
			udModuleID.Size = new Size(48, 19);
			udModuleID.TabIndex = 32;
			udModuleID.ValueChanged += new EventHandler(ModuleIdValueChanged);
			// 
			// grpIAppli
			// 
			grpIAppli.Controls.Add(chkInitFuse);
			grpIAppli.Controls.Add(chkInitEepRom);
			grpIAppli.Controls.Add(lblInitCheck);
			grpIAppli.Controls.Add(chkInitFlash);
			grpIAppli.Controls.Add(rdBgBlack);
			grpIAppli.Controls.Add(lblStdOutColor);
			grpIAppli.Controls.Add(rdWindows);
			grpIAppli.Location = new Point(6, 6);
			grpIAppli.Name = "grpIAppli";
			grpIAppli.Size = new Size(300, 144);
			grpIAppli.TabIndex = 10;
			grpIAppli.TabStop = false;
			grpIAppli.Text = "アプリケーション";
			// 
			// chkInitFuse
			// 
			chkInitFuse.AutoSize = true;
			chkInitFuse.Location = new Point(211, 64);
			chkInitFuse.Name = "chkInitFuse";
			chkInitFuse.Size = new Size(72, 16);
			chkInitFuse.TabIndex = 15;
			chkInitFuse.Text = "ヒューズ系";
			chkInitFuse.UseVisualStyleBackColor = true;
			// 
			// chkInitEepRom
			// 
			chkInitEepRom.AutoSize = true;
			chkInitEepRom.Location = new Point(109, 64);
			chkInitEepRom.Name = "chkInitEepRom";
			chkInitEepRom.Size = new Size(96, 16);
			chkInitEepRom.TabIndex = 14;
			chkInitEepRom.Text = "EEPROM(eep)";
			chkInitEepRom.UseVisualStyleBackColor = true;
			// 
			// lblInitCheck
			// 
			lblInitCheck.AutoSize = true;
			lblInitCheck.Location = new Point(6, 49);
			lblInitCheck.Name = "lblInitCheck";
			lblInitCheck.Size = new Size(174, 12);
			lblInitCheck.TabIndex = 9005;
			lblInitCheck.Text = "スタート時にチェック・オンしておく項目";
			// 
			// chkInitFlash
			// 
			chkInitFlash.AutoSize = true;
			chkInitFlash.Location = new Point(8, 64);
			chkInitFlash.Name = "chkInitFlash";
			chkInitFlash.Size = new Size(95, 16);
			chkInitFlash.TabIndex = 13;
			chkInitFlash.Text = "プログラム(hex)";
			chkInitFlash.UseVisualStyleBackColor = true;
			// 
			// rdBgBlack
			// 
			rdBgBlack.AutoSize = true;
			rdBgBlack.Location = new Point(208, 20);
			rdBgBlack.Name = "rdBgBlack";
			rdBgBlack.Size = new Size(59, 16);
			rdBgBlack.TabIndex = 12;
			rdBgBlack.Text = "黒背景";
			rdBgBlack.UseVisualStyleBackColor = true;
			rdBgBlack.CheckedChanged += new EventHandler(ChangeOutputColor);
			// 
			// lblStdOutColor
			// 
			lblStdOutColor.AutoSize = true;
			lblStdOutColor.Location = new Point(6, 22);
			lblStdOutColor.Name = "lblStdOutColor";
			lblStdOutColor.Size = new Size(87, 12);
			lblStdOutColor.TabIndex = 9001;
			lblStdOutColor.Text = "出力表示欄の色";
			// 
			// rdWindows
			// 
			rdWindows.AutoSize = true;
			rdWindows.Checked = true;
			rdWindows.Location = new Point(99, 20);
			rdWindows.Name = "rdWindows";
			rdWindows.Size = new Size(103, 16);
			rdWindows.TabIndex = 11;
			rdWindows.TabStop = true;
			rdWindows.Text = "Windows標準色";
			rdWindows.UseVisualStyleBackColor = true;
			rdWindows.CheckedChanged += new EventHandler(ChangeOutputColor);
			// 
			// grpIAVR
			// 
			grpIAVR.Controls.Add(lblOptR);
			grpIAVR.Controls.Add(btnAvrInfo);
			grpIAVR.Controls.Add(btnChipErase);
			grpIAVR.Controls.Add(lblOptE);
			grpIAVR.Location = new Point(314, 6);
			grpIAVR.Name = "grpIAVR";
			grpIAVR.Size = new Size(300, 76);
			grpIAVR.TabIndex = 20;
			grpIAVR.TabStop = false;
			grpIAVR.Text = "ターゲットデバイス(AVR)";
			// 
			// lblOptR
			// 
			lblOptR.AutoSize = true;
			lblOptR.Location = new Point(6, 20);
			lblOptR.Name = "lblOptR";
			lblOptR.Size = new Size(143, 12);
			lblOptR.TabIndex = 9003;
			lblOptR.Text = "デバイス情報を読み込む (-r)";
			// 
			// btnAvrInfo
			// 
			btnAvrInfo.Location = new Point(196, 15);
			btnAvrInfo.Name = "btnAvrInfo";
			btnAvrInfo.Size = new Size(75, 23);
			btnAvrInfo.TabIndex = 21;
			btnAvrInfo.Text = "AVR Info";
			btnAvrInfo.UseVisualStyleBackColor = true;
			btnAvrInfo.Click += new EventHandler(AvrInfoClick);
			// 
			// btnChipErase
			// 
			btnChipErase.Location = new Point(196, 44);
			btnChipErase.Name = "btnChipErase";
			btnChipErase.Size = new Size(75, 23);
			btnChipErase.TabIndex = 22;
			btnChipErase.Text = "Chip Erase";
			btnChipErase.UseVisualStyleBackColor = true;
			btnChipErase.Click += new EventHandler(ChipEraseClick);
			// 
			// lblOptE
			// 
			lblOptE.AutoSize = true;
			lblOptE.Location = new Point(6, 49);
			lblOptE.Name = "lblOptE";
			lblOptE.Size = new Size(177, 12);
			lblOptE.TabIndex = 9004;
			lblOptE.Text = "デバイスのメモリ内容を消去する (-e)";
			// 
			// splitCnt
			// 
			splitCnt.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			splitCnt.BorderStyle = BorderStyle.Fixed3D;
			splitCnt.FixedPanel = FixedPanel.Panel1;
			splitCnt.Location = new Point(0, 27);
			splitCnt.Name = "splitCnt";
			splitCnt.Orientation = Orientation.Horizontal;
			// 
			// splitCnt.Panel1
			// 
			splitCnt.Panel1.Controls.Add(tabControl1);
			splitCnt.Panel1MinSize = 60;
			// 
			// splitCnt.Panel2
			// 
			splitCnt.Panel2.BackColor = SystemColors.Window;
			splitCnt.Panel2.Controls.Add(tbStdOut);
			splitCnt.Panel2MinSize = 112;
			splitCnt.Size = new Size(632, 401);
			splitCnt.SplitterDistance = 280;
			splitCnt.TabIndex = 0;
			splitCnt.TabStop = false;
			// 
			// openFileDialog1
			// 
			openFileDialog1.Multiselect = true;
			// 
			// timerInfo
			// 
			timerInfo.Interval = 7000;
			timerInfo.Tick += new EventHandler(ClearInfo);
			// 
			// tsmSaveParam
			// 
			tsmSaveParam.CheckOnClick = true;
			tsmSaveParam.Name = "tsmSaveParam";
			tsmSaveParam.Size = new Size(161, 22);
			tsmSaveParam.Text = "設定を保存する(&S)";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(632, 453);
			this.Controls.Add(splitCnt);
			this.Controls.Add(statusStrip1);
			this.Controls.Add(menuStrip1);
			this.MainMenuStrip = menuStrip1;
			this.MinimumSize = new Size(502, 134);
			this.Name = "MainForm";
			this.Text = "FTAVRW-GUI";
			this.Load += new EventHandler(FormLoad);
			this.FormClosing += new FormClosingEventHandler(MainFormClosing);
			menuStrip1.ResumeLayout(false);
			menuStrip1.PerformLayout();
			statusStrip1.ResumeLayout(false);
			statusStrip1.PerformLayout();
			tabControl1.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			tabPage1.PerformLayout();
			grpFuse.ResumeLayout(false);
			grpFuse.PerformLayout();
			grpFlash.ResumeLayout(false);
			grpFlash.PerformLayout();
			cmsCbFlash.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)udFlashRecordSize).EndInit();
			grpEepRom.ResumeLayout(false);
			grpEepRom.PerformLayout();
			((System.ComponentModel.ISupportInitialize)udEepRomRecordSize).EndInit();
			tabPage2.ResumeLayout(false);
			grpIFT232R.ResumeLayout(false);
			grpIFT232R.PerformLayout();
			((System.ComponentModel.ISupportInitialize)udModuleID).EndInit();
			grpIAppli.ResumeLayout(false);
			grpIAppli.PerformLayout();
			grpIAVR.ResumeLayout(false);
			grpIAVR.PerformLayout();
			splitCnt.Panel1.ResumeLayout(false);
			splitCnt.Panel2.ResumeLayout(false);
			splitCnt.Panel2.PerformLayout();
			splitCnt.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// timerInfo and cmsCbFlash are created with this container, so disposing it releases both.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private TextBox tbStdOut;
		private Button btnWrite;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem tsmFile;
		private ToolStripMenuItem tsmFileExit;
		private ToolStripMenuItem tsmHelp;
		private ToolStripMenuItem tsmHelpAbout;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel tslBaudrate;
		private ToolStripStatusLabel tslTargetDevice;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private SplitContainer splitCnt;
		private Button btnAvrExec;
		private Button btnRead;
		private GroupBox grpIAVR;
		private Button btnAvrInfo;
		private GroupBox grpIAppli;
		private Button btnChipErase;
		private OpenFileDialog openFileDialog1;
		private ComboBox cbFlashFile;
		private ComboBox cbEepRomFile;
		private Button btnFlashFileRef;
		private Button btnEepRomFileRef;
		private ToolStripDropDownButton tsbtnBaudrate;
		/// <summary>
		/// Its item order is the index contract used by ChangeBaudrate and stored as the first ini
		/// line.
		/// </summary>
		private ToolStripComboBox tscbBaudrate;
		private ToolStripStatusLabel tslInfo;
		private TextBox tbWriteFileList;
		private CheckBox chkFuse;
		private CheckBox chkEepRom;
		private CheckBox chkFlash;
		private GroupBox grpFlash;
		/// <summary>
		/// Shared by both file combos, and ClearListClick finds the right combo through
		/// SourceControl.
		/// </summary>
		private ContextMenuStrip cmsCbFlash;
		private ToolStripMenuItem tsmCbClear;
		private NumericUpDown udFlashRecordSize;
		private Label lblFlashRecordSize;
		private Label lblFlashRead;
		private Label lblFlashWrite;
		private Label lblEepRomRecordSize;
		private Label lblEepRomRead;
		private Label lblEepRomWrite;
		private SaveFileDialog saveFileDialog1;
		/// <summary>
		/// The interval is 7000 ms, and each Tick calls ClearInfo to end the status-bar lock.
		/// </summary>
		private System.Windows.Forms.Timer timerInfo;
		private GroupBox grpFuse;
		private TextBox tbFuseLo;
		private Label lblFuseLo;
		private TextBox tbLockBit;
		private TextBox tbFuseEx;
		private Label lblFuseEx;
		private TextBox tbFuseHi;
		private Label lblFuseHi;
		private Label lblLockBit;
		private Button btnVerify;
		private CheckBox chkVerifySkip;
		private Button btnSaveEepRomFile;
		private Button btnSaveFlashFile;
		private CheckBox chkSetModuleID;
		private Label lblStdOutColor;
		private GroupBox grpEepRom;
		private Label lblModuleInfo;
		private TabPage tabPage2;
		private NumericUpDown udEepRomRecordSize;
		private GroupBox grpIFT232R;
		private RadioButton rdBgBlack;
		private RadioButton rdWindows;
		private NumericUpDown udModuleID;
		private Label lblOptR;
		private Label lblInitCheck;
		private Label lblOptE;
		private CheckBox chkInitFuse;
		private CheckBox chkInitEepRom;
		private CheckBox chkInitFlash;
		/// <summary>
		/// Set with CheckOnClick. Its state at close decides whether the ini is saved or deleted.
		/// </summary>
		private ToolStripMenuItem tsmSaveParam;

		/// <summary>
		/// 本プログラムのパス名
		/// </summary>
		private static readonly string AppPath = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// FTAVRWのパス名
		/// </summary>
		private static readonly string FtavrwPath = Path.Combine(AppPath, "ftavrw.exe");

		/// <summary>
		/// 設定情報ファイル(ini)
		/// </summary>
		private static readonly string IniPath = Path.Combine(AppPath, "ftavrwg.ini");
	}
}
