/*
 * Drives an FT232R through the FTD2XX_NET library to program and read an AVR microcontroller over
 * SPI from the command line. Main collects .hex/.eep paths and options (ini file first, then
 * command line) into the shared App fields, opens and configures the FT232R, builds an SPIWriter
 * and enters programming mode. It then identifies the target from its signature or a -t name and
 * runs three phases in fixed order: memory write/erase/verify, fuse and lock write/verify, then
 * reads. Errors are collected in ErrorObj and every exit goes through AppClose or AvrExec, both of
 * which end the process with Environment.Exit.
 */
using System;

using System.IO;
using System.Text;
using System.Collections.Specialized;

using FTD2XX_NET;

using SPIWriterLib;

using IntelHexFormat;

// ==============================================================

namespace ftavrw
{
  /// <summary>
  /// Keeps run state in static fields: ftdev, spiWriter and avrdev stay null until Main creates
  /// them, and AppClose checks them before touching the hardware. The ini, fuse.txt and avrinfo.txt
  /// paths are built from the working directory at startup, not from the executable's folder.
  /// </summary>
  class Program
  {
    // カレントディレクトリ, last \
    private static readonly string        SYSTEM_DIR = Directory.GetCurrentDirectory() + @"\";

    // iniファイル
    private static readonly string INI_FILE_PATH     = SYSTEM_DIR + @"ftavrw.ini";

    // fuse.txt
    private static readonly string FUSETXT_FILE_PATH = SYSTEM_DIR + @"fuse.txt";

    // avrinfo.txt
    private static readonly string AVRINFO_FILE_PATH = SYSTEM_DIR + @"avrinfo.txt";

    /// <summary>
    /// Shown only in the help banner.
    /// </summary>
    private const      string        APP_VER         = "v1.08";

    // FT232
    private static FTDI        ftdev     = null;

    // ターゲットデバイスの情報
    private static AvrInfo     avrdev    = null;

    // AVR書き込み器
    private static SPIWriter   spiWriter = null;

    // ==============================================================

    static void Main(string[] args)
    {
      // 想定しないと思うが念のため
      AppDomain.CurrentDomain.UnhandledException += Application_UnhandledException;

      // 引数が無ければ終了
      if (args.Length == 0)
      {
        // With no arguments at all, help is shown and the process exits with the normal code,
        // before any option parsing.
        ShowHelp();
        AppClose(null, ErrorCode.NormalTermination);
      }

      // GUIオプション判定
      App.isGui = ContainsGuiOption(args);

      // Hexファイル判定
      App.flashFiles = GetHexFilePath(args, ".hex");
      // GetHexFilePath returns null and sets ErrorObj when a named file is missing, so AppClose()
      // here exits with that message and code.
      if (ErrorObj.isError){AppClose();}

      App.eepFiles   = GetHexFilePath(args, ".eep");
      if (ErrorObj.isError){AppClose();}


      // "-"ではじまる引数と"go","stop"引数(iniファイル,ライン形式)
      string[] inifileOptions = GetInifileOption(INI_FILE_PATH); 
      // Ini options are applied before command-line ones, so scalar settings such as -dev or -br
      // given on the command line replace the ini values, while flags accumulate in App.options.
      string[] clOptions      = GetCommandLineOption(args);  

      // オプション(クラスフィールド変数に格納)
      SetOptionParam(inifileOptions); if (ErrorObj.isError){AppClose();}
      // Each SetOptionParam call stops at the first invalid option, and AppClose() then exits with
      // OptionError.
      SetOptionParam(clOptions);      if (ErrorObj.isError){AppClose();}

      // 容量確保できなければここで死ぬよ。
      GC.Collect();


      // オプション指定なしならヘルプ表示して終了
      if (App.options.Count == 0 && 
          ArrayIsNullOrEmpty(App.flashFiles) && 
          ArrayIsNullOrEmpty(App.eepFiles))
      {
        // Reached, for example, when only unknown options such as "-x" were given: nothing was
        // stored and no data files were named.
        ShowHelp();
        AppClose(null, ErrorCode.OptionError);
      }

      // F232オープン
      ftdev = new FTDI();

      // FT232Rの準備を待つ(10秒)
      for (int i = 0; i < 10; i++)
      {
        // Tries the device at App.devidx up to ten times with a one-second pause after each
        // failure, so a device plugged in late still gets about ten seconds to appear.
        if (ftdev.OpenByIndex(App.devidx) == FTDI.FT_STATUS.FT_OK){break;}
        if (i == 0)
        {
          // Printed once, on the first failed attempt only.
          Console.WriteLine("FT232 ready...");
        }
        System.Threading.Thread.Sleep(1000);
      }
      if (!ftdev.IsOpen)
      {
        // After ten failed opens the process exits; AppClose skips the hardware cleanup because
        // the device is not open.
        AppClose("FT232 open error.", ErrorCode.FT232_OpenError);
      }

      // ポートマスク
      byte portMask = GetPortMask(App.pinAssign);

      // FT232Rの設定　ソフトウエアリセット、ボーレート設定、タイムアウト設定
      if (ftdev.ResetDevice()               != FTDI.FT_STATUS.FT_OK || 
          ftdev.ResetPort()                 != FTDI.FT_STATUS.FT_OK || 
          ftdev.SetBitMode(portMask, 0x04)  != FTDI.FT_STATUS.FT_OK || 
          ftdev.SetBaudRate(App.baudRate)   != FTDI.FT_STATUS.FT_OK || 
          ftdev.SetTimeouts(500, 500)       != FTDI.FT_STATUS.FT_OK)
      {
        // Reached when any of device reset, port reset, bit mode 0x04 (synchronous bit-bang in the
        // D2XX API) with the port mask as outputs, baud rate, or the 500 ms read/write timeouts
        // fails; the chain stops at the first failing call.
        AppClose("FT232 initialize error.", ErrorCode.FT232_InitializeError);
      }
      Console.WriteLine("FT232 open");

      // AVR書き込み器オブジェクト生成
      spiWriter = new SPIWriter(ftdev, App.ftLatencyTimer, App.ftAddReadAvailableWait, App.pinAssign);
      // The writer is built after the port is configured, with the pin assignment that also
      // produced the port mask.
      GC.Collect();

      // go 指定は、RESETをHにして終了
      if (App.options.Contains(AvrCmd.GO)){AvrExec(true);}

      // stop 指定は、RESETをLにして終了
      if (App.options.Contains(AvrCmd.STOP)){AvrExec(false);}


      // プログラミングモード開始(４回、待ち時間を変えながらトライ)
      bool progMod = false;
      // Waits in milliseconds handed to PowerUpSequence; each failed ProgrammingEnable retries
      // with the next, longer wait, so at most four attempts are made.
      int[] waitMs = new int[]{2, 10, 100, 200};

      for (int i = 0; i < waitMs.Length && progMod == false; i++)
      {
        spiWriter.PowerUpSequence(waitMs[i]);

        progMod = spiWriter.ProgrammingEnable(); // プログラミングモード開始命令を送信
      }
      if (!progMod)
      {
        // All four attempts failed; the message points at a lower baud rate through -br.
        AppClose("Communication error. Please try -br<n> option.", ErrorCode.AnyReason);
      }

      //　ターゲットデバイスのシグネチャバイト読み込み
      byte[] sigByte = spiWriter.ReadSignatureByte();

      // ターゲットデバイスの情報を取得  avrinfo.txtの指定を優先させる
      avrdev = null;
      // A device list in avrinfo.txt takes precedence over the built-in list; the built-in list is
      // consulted only when the file is absent or yields no match.
      if (System.IO.File.Exists(AVRINFO_FILE_PATH))
      {
        AvrInfo[] avrInfos = AvrInfoMgr.MakeAvrInfoList(AVRINFO_FILE_PATH);
        if (avrInfos == null)
        {
          // An unreadable avrinfo.txt ends the run instead of silently using the built-in list.
          AppClose("File read error. " + AVRINFO_FILE_PATH, ErrorCode.FileReadError);
        }
        // A -t name selects the device directly and the signature is then not used for the lookup.
        if (App.avrName != null)
        {
          avrdev = AvrInfoMgr.GetDeviceInfo(App.avrName, avrInfos);
        }
        else
        {
          avrdev = AvrInfoMgr.GetDeviceInfo(sigByte, avrInfos);
        }
      }
      // Fallback to the built-in device table with the same name-or-signature rule.
      if (avrdev == null)
      {
        if (App.avrName != null)
        {
          avrdev = AvrInfoMgr.GetDeviceInfo(App.avrName);
        }
        else
        {
          avrdev = AvrInfoMgr.GetDeviceInfo(sigByte);
        }
      }
      if (avrdev == null)
      {
        // Shows the three signature bytes read so an unknown part can be identified by the user.
        string mes = string.Format("Unsupported AVR. Signature byte = {0:X2} {1:X2} {2:X2}", 
                                     sigByte[0], sigByte[1], sigByte[2]);
        AppClose(mes, ErrorCode.UnknownDevice);
      }

      GC.Collect();

      // 書き込み器オブジェクトのターゲットデバイスをセットする
      spiWriter.SetTargetAvrInfo(avrdev);

      // デバイス名表示
      Console.WriteLine("Target device = " + avrdev.Name);

      // When the device was chosen by name, the signature actually read is printed so it can be
      // compared with the chosen part.
      if (App.avrName != null)
      {
        Console.WriteLine("Signature byte = {0:X2} {1:X2} {2:X2}",
                            sigByte[0], sigByte[1], sigByte[2]);
      }


      // ロックビット読み込み
      byte lockByte = spiWriter.ReadLockBits();

      // ロックされていればロックビットを表示
      if ((lockByte & avrdev.LockMask) != avrdev.LockMask)
      {
        // Lock bits read as 0 are programmed, so any 0 inside LockMask means locked. Example:
        // LockMask 0x03 and lockByte 0xFC give 0xFC & 0x03 = 0x00, not 0x03, and the line shows
        // "------00".
        string sLockNum = ByteToStrBits(lockByte, avrdev.LockMask);
        Console.WriteLine("Locked device : Lock bits = " + sLockNum);
      }

      Console.WriteLine();

      // The three phases below run in this order and each acts only on its own options, so one run
      // can erase, write, set fuses and read back.
      GC.Collect();

      // フラッシュ書き込み、消去、ベリファイアクション
      MemoryWriteAction();

      // ヒューズビット書き込み、ベリファイアクション
      FuseWriteAction();

      // 読み込みアクション　フラッシュ、EEP、フューズビットほか
      ReadAction();

      // 終了(終了コード指定付き)
      AppClose(null, ErrorCode.NormalTermination);

    } // end Main




    // -------------------------------------
    // 想定しないと思うが念のため
    static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // The handler only prints a message; the runtime still terminates the process after an
      // unhandled exception, and no hardware cleanup runs.
      Console.WriteLine("予期しないエラーが発生しました。FTAVRWを終了します。");
    }


    // -------------------------------------
    // GUIオプションがあるか
    static bool ContainsGuiOption(string[] args)
    {
      // The comparison is exact and case-sensitive, so only "-gui" suppresses the exit pause; the
      // argument also reaches SetOptionParam, which matches no branch for it and ignores it.
      bool isGui = false;
      for (int i = 0; i < args.Length && !isGui; i++)
      {
        isGui = (args[i] == "-gui"); 
      }
      return isGui;
    }

    // -------------------------------------

    // ErrorObjをチェックして終了
    static void AppClose()
    {
      // When no error is recorded, the process still exits, with AnyReason as the code.
      if (ErrorObj.isError)
      {
        AppClose(ErrorObj.mes, ErrorObj.code);
      }
      else
      {
        AppClose(null, ErrorCode.AnyReason);
      }
    }

    // メッセージ付きで終了
    static void AppClose(string mes, ErrorCode code)
    {
      // Never returns: Environment.Exit ends the process, so callers can treat a call as the end
      // of the current path.
      if (mes != null)
      {
        Console.WriteLine(mes + Environment.NewLine);
      }

      // Before closing, drives all pins low and leaves only the reset pin as an output, so the
      // target is held in reset when the tool exits. Without a writer object yet (the FT232
      // setup failed), the device is only closed.
      if (ftdev != null && ftdev.IsOpen)
      {
        if (spiWriter != null)
        {
          // 全データ送信と全ポートLOWを指定
          spiWriter.BufferClear();
          spiWriter.SetPortBits(0);

          // リセットポートビットを読み込んでポートをアウトプットモードにする
          byte resetMask = spiWriter.GetResetMask();
          ftdev.SetBitMode(resetMask, 0x04);
        }

        // クローズ
        ftdev.Close();

        Console.WriteLine("FT232 close");
      }

      // ポーズ
      bool pause = (App.exitPause == EPause.Usually) || 
                      (App.exitPause == EPause.ErrorOccur && ErrorObj.isError);
      if (!App.isGui)
      {
        if (pause)
        {
          Console.WriteLine("Press any key.");
          Console.ReadKey();
        }
      }

      // プロセス終了(終了コードを指定)
      Environment.Exit((int)code);
    }

    // -------------------------------------

    // Run/Stop指定、終了 (FT232初期化済み前提)
    public static void AvrExec(bool isGo)
    {
      // 全ポート初期化
      spiWriter.BufferClear();

      // Exits with code 0 directly, without AppClose, so no exit pause applies. "go" makes every
      // pin an input so the adapter stops driving the target; "stop" keeps only the reset pin as
      // an output with all bits low, leaving the target held in reset.
      if (isGo)
      { 
        // リセットラインをHにして終了
        spiWriter.SetPortBits(0);

        // ポートアウトプットモードの解除
        ftdev.SetBitMode(0x00, 0x04);
      }
      else
      {
        // リセットポートビットを読み込んでポートをアウトプットモードにする
        byte resetMask = spiWriter.GetResetMask();
        ftdev.SetBitMode(resetMask, 0x04);

        // リセットラインをLにして終了(リセット状態で終了する
        spiWriter.SetPortBits(0);
      }

      // Both branches above send data through ftdev, so this check only guards the close.
      if (ftdev != null && ftdev.IsOpen)
      {
        ftdev.Close();
        Console.WriteLine("FT232 close");
      }

      Environment.Exit(0);
    }

    // -------------------------------------

    // ヘルプ表示
    static void ShowHelp()
    {
      Console.WriteLine("FTAVRW : FT232R-AVR Writer {0:s} (C)velmenia/2011~  http://velmenia.example", APP_VER);

      // Usage text; the fuse and lock values also accept two hex digits (see
      // FuseOptionValueToByte), and options such as -t, -pa, -ftl and -ftw are parsed though not
      // listed here.
      string s = "[Usage]" + Environment.NewLine +
              ">ftavrw.exe hexfile.hex eepfile.eep -opt1 -opt2 ..." + Environment.NewLine +
              "[Options]" + Environment.NewLine +
              "-rp -re -rf : Read Program code, Read EEPROM data, Read Fuse info" + Environment.NewLine +
              "-r  : Read device info (signature byte, etc)" + Environment.NewLine +
              "-v  : Velify (not write)" + Environment.NewLine +
              "-v- : Velify skip" + Environment.NewLine +
              "-e  : Chip erase" + Environment.NewLine +
              "-fl<b> -fh<b> -fx<b> : Write fuse byte : ex. -fh00101100" + Environment.NewLine +
              "-l<b>   : Write lock bits ('l' = 'L')" + Environment.NewLine +
              "-dev<n> : FT232R device index : default = 0" + Environment.NewLine +
              "-br<n>  : FT232R baudrate : default = 28800bps (=9600*3)" + Environment.NewLine +
              "-w -w1 -w2 : Exit pause : Usually(default), Error occur, Not pause" + Environment.NewLine +
              "  <b> = 8bit 0/1 : ex. 00101100" + Environment.NewLine +
              "  <n> = 0,1,2,..";
      Console.WriteLine(s);
      // Appends the device names from AvrInfoMgr, separated by spaces.
      Console.WriteLine("[Support AVR]" + Environment.NewLine + String.Join(" ", AvrInfoMgr.GetSupportedAvrList()));
      Console.WriteLine();

    } // end ShowHelp

    // -------------------------------------

    // 配列がnulまたは Lengthが0
    static bool ArrayIsNullOrEmpty(Array ary)
    {
      // Treats null and zero-length alike; callers rely on this because ScToArray returns null
      // rather than an empty array.
      return (ary == null || ary.Length == 0) ? true : false;
    }

    // StringCollection => string[]
    static string[] ScToArray(StringCollection sc)
    {
      // Returns null for a null or empty collection, so every option and path list is either null
      // or non-empty.
      string[] ary = null;
      if (sc != null && 0 < sc.Count)
      {
        ary = new string[sc.Count];
        sc.CopyTo(ary, 0);
      }
      return ary;
    }

    // 簡易に使えるStringCollection.Add
    static bool SafeScAdd(StringCollection sc, string str)
    {
      // Adds only strings not already present, which is how duplicate options and paths are
      // dropped; returns false on a null collection or a duplicate.
      if (sc != null && !sc.Contains(str))
      {
        sc.Add(str);
        return true;
      }
      return false;
    }

    // argsから拡張子ext付きファイルのファイルパスを取得
    static string[] GetHexFilePath(string[] args, string ext)
    {
      // Normalises ext to lower case with a leading dot, so both "hex" and ".HEX" select files
      // ending in ".hex" in any case.
      if (ArrayIsNullOrEmpty(args) || string.IsNullOrEmpty(ext))
      {
        return null;
      }
      ext = ext.ToLower();
      if (!ext.StartsWith("."))
      {
        ext = "." + ext;
      }

      StringCollection scPath = new StringCollection();
      foreach (string s in args)
      {
        // Arguments starting with "-" are never treated as file paths, even when they end in the
        // extension.
        if (!s.StartsWith("-") && s.ToLower().EndsWith(ext))
        {
          SafeScAdd(scPath, s);
        }
      }

      // ファイルの存在を確認
      foreach (string s in scPath)
      {
        // The first missing file records FileReadError and the whole list is dropped by returning
        // null.
        if (!File.Exists(s))
        {
          ErrorObj.setMes("File not found. " + s, ErrorCode.FileReadError);
          return null; // 関数終了
        }
      }

      // Null when no argument matched, which Main treats as "no file of this kind".
      return ScToArray(scPath);
    } // end GetHexFilePath

    // -------------------------------------

    // iniファイル読み込み、小文字化、分割、重複削除 (null or .Length > 0)
    static string[] GetInifileOption(string filepath)
    {
      // A missing ini file is not an error: it yields null and only command-line options apply.
      if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
      {
        return null;
      }

      string[] lines = null;
      try
      {
        lines = File.ReadAllLines(filepath);
      }
      catch
      {
        ErrorObj.setMes("File read error. " + filepath, ErrorCode.FileReadError);
        return null;  // 関数終了
      }

      // 行解析
      for (int i = 0; i < lines.Length; i++)
      {
        // Blank lines and lines starting with "//" are emptied so they add nothing after the join.
        lines[i] = lines[i].Trim();
        if (lines[i].Length == 0 || lines[i].StartsWith("//"))
        {
          lines[i] = "";
        }
      }

      // 全て小文字、スペースで分割
      string s = string.Join(" ", lines).ToLower();
      // A null separator splits on any whitespace, so several options may share one line;
      // everything is lower-cased first, as on the command line.
      lines = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

      if (lines.Length == 0)
      {
        return null; // 関数終了
      }

      // 重複削除
      StringCollection sc = new StringCollection();
      // Duplicates are removed so each option token is applied once.
      foreach (string l in lines)
      {
        SafeScAdd(sc, l);
      }

      return ScToArray(sc);
    } // end GetInifileOption

    // -------------------------------------

    // コマンドライン引数から - "go" "stop" 始まりを取り出す (重複無し)
    static string[] GetCommandLineOption(string[] args)
    {
      // Returns only option tokens, lower-cased and without duplicates; .hex/.eep paths are not
      // included because they do not start with "-".
      if (ArrayIsNullOrEmpty(args))
      {
        return null;
      }

      StringCollection clOpt = new StringCollection();
      string a;
      foreach (string s in args)
      {
        // Lower-casing means "-L00" and "-l00" are the same option, and "GO" or "Stop" also match.
        a = s.ToLower();
        // "-" または "go" "stop" で始まるのはオプション指定扱い
        if (a.StartsWith("-") || a == AvrCmd.GO || a == AvrCmd.STOP)
        {
          // 重複を避けて追加
          SafeScAdd(clOpt, a);
        }
      }

      return ScToArray(clOpt);
    } // end GetCommandLineOption

    // -------------------------------------

    // -始まり オプション文字列配列をクラスフィールドに格納する
    static void SetOptionParam(string[] options)
    {
      // Three passes over the same list: fuse/lock/erase/verify flags first, then read and pause
      // options, then connection and device settings. Each pass stops the method at its first
      // invalid option, leaving ErrorObj set with OptionError and the offending token.
      if (ArrayIsNullOrEmpty(options))
      {
        return;
      }

      // Fuseバイトを先に処理する
      foreach (string s in options)
      {
        // Flags such as -e are stored in App.options; parsed values go into separate App fields
        // and only the prefix (for example "-fl") is stored as the flag.
        if (s == "-e")
        {
          SafeScAdd(App.options, s);
        }
        else if (s == "-v")
        {
          // -v and -v- exclude each other: whichever is applied last wins, so a command-line -v
          // cancels an ini -v-.
          if (App.options.Contains("-v-"))
          {
            App.options.Remove("-v-");
          }
          SafeScAdd(App.options, s);
        }
        else if (s == "-v-")
        {
          if (App.options.Contains("-v"))
          {
            App.options.Remove("-v");
          }
          SafeScAdd(App.options, s);
        }
        else if (s.StartsWith("-l"))
        {
          // Everything after "-l" is the value; FuseOptionValueToByte sets ErrorObj on a bad
          // value, and then the flag is not stored.
          App.lockBits = FuseOptionValueToByte(s.Substring(2));
          if (!ErrorObj.isError)
          {
            // Stores the prefix only, so FuseWriteAction tests for "-l" regardless of the value
            // given.
            SafeScAdd(App.options, s.Substring(0, 2)); // "-l"
          }
        }
        else if (s.StartsWith("-fl"))
        {
          App.fuseLo = FuseOptionValueToByte(s.Substring(3));
          if (!ErrorObj.isError)
          {
            SafeScAdd(App.options, s.Substring(0, 3)); // "-fl"
          }
        }
        else if (s.StartsWith("-fh"))
        {
          App.fuseHi = FuseOptionValueToByte(s.Substring(3));
          if (!ErrorObj.isError)
          {
            SafeScAdd(App.options, s.Substring(0, 3)); // "-fh"
          }
        }
        else if (s.StartsWith("-fx"))
        {
          App.fuseEx = FuseOptionValueToByte(s.Substring(3));
          if (!ErrorObj.isError)
          {
            SafeScAdd(App.options, s.Substring(0, 3)); // "-fx"
          }
        }

        // ErrorObj may have been set by the converter; the message is replaced with the whole
        // option text.
        if (ErrorObj.isError)
        {
          ErrorObj.setMes(string.Format("Invalid Option. '{0}'", s), ErrorCode.OptionError);
          return; // 関数終了
        }
      }

      // 他の-オプション
      foreach (string s in options)
      {
        // -r and -rf are exact matches; the pause options overwrite each other, so the last one
        // seen decides.
        switch (s)
        {
          case "-r" :
          case "-rf":  SafeScAdd(App.options, s); break;
          case "-w" :  App.exitPause = EPause.Usually;   break;
          case "-w1":  App.exitPause = EPause.ErrorOccur;  break;
          case "-w2":  App.exitPause = EPause.NotPause;  break;
        }

        // A count may follow the prefix (for example "-rp32"); GetRecordByteCount applies the
        // default or the upper limit, and the last -rp seen sets the value.
        if (s.StartsWith("-rp"))
        {
          // "-rp128"も"-rp128 -rp64"も -rp64になる
          App.hfFlashDataCount = GetRecordByteCount(s.Substring(3));
          SafeScAdd(App.options, s.Substring(0, 3)); // "-rp"
        }
        else if (s.StartsWith("-re"))
        {
          // "-re128"も"-re128 -re64"も -re64になる
          App.hfEepDataCount = GetRecordByteCount(s.Substring(3));
          SafeScAdd(App.options, s.Substring(0, 3)); // "-re"
        }

        if (ErrorObj.isError)
        {
          ErrorObj.setMes(string.Format("Invalid Option. '{0}'", s), ErrorCode.OptionError);
          return; // 関数終了
        }
      }

      // 通信設定などのオプション
      foreach (string s in options)
      {
        // "-pa" takes four distinct pin digits; an invalid string gives null and becomes an option
        // error.
        if (s.StartsWith("-pa"))
        {
          App.pinAssign = GetPinAssign(s.Substring(3)); // "-pa0123"
          if (App.pinAssign == null)
          {
            ErrorObj.isError = true;
          }
        }
        else if (s.StartsWith("-dev"))
        {
          // "-dev0"も"-dev0 -dev1"も -dev1になる
          try
          {
            // Any text that does not parse as an unsigned integer, including a bare "-dev", is an
            // option error.
            App.devidx = uint.Parse(s.Substring(4)); // "-dev0"
          }
          catch
          {
            ErrorObj.isError = true;
          }
        }
        else if (s.StartsWith("-br"))
        {
          // "-br9600"も"-br9600 -br19200"も -br19200になる
          try
          {
            // The parsed number goes through GetBaudRate, which maps small values and rounds large
            // ones.
            App.baudRate = GetBaudRate(uint.Parse(s.Substring(3))); // "-br9600"
          }
          catch
          {
            ErrorObj.isError = true;
          }
        }
        else if (s.StartsWith("-ftl"))
        {
          // "-ftl5"も"-ftl5 -ftl1"も -ftl1になる ただし範囲外(0-16)は除外
          byte n = App.ftLatencyTimer;
          try
          {
            // byte.Parse rejects values above 255 as an error; values 17 to 255 parse but are
            // undone below without an error.
            App.ftLatencyTimer = byte.Parse(s.Substring(4)); // "-ftl5"
          }
          catch
          {
            ErrorObj.isError = true;
          }
          // Restores the previous value when the new one is above 16.
          if (!(App.ftLatencyTimer <= 16))
          {
            App.ftLatencyTimer = n;
          }
        }
        else if (s.StartsWith("-ftw"))
        {
          // "-ftw3000"も"-ftw3000 -ftw5000"も -ftw5000になる ただし範囲外(<0)は除外
          int n = App.ftAddReadAvailableWait;
          try
          {
            App.ftAddReadAvailableWait = int.Parse(s.Substring(4)); // "-ftw3000"
          }
          catch
          {
            ErrorObj.isError = true;
          }
          // A negative wait is silently replaced by the previous value; only unparsable text is an
          // error.
          if (!(0 <= App.ftAddReadAvailableWait))
          {
            App.ftAddReadAvailableWait = n;
          }
        }
        else if (s.StartsWith("-t"))
        {
          // Everything after "-t" is taken as the device name, already lower-cased by the option
          // readers.
          App.avrName = s.Substring(2); // "-tATxmega128A1"
        }
        else if (s == AvrCmd.GO)
        {
          SafeScAdd(App.options, s); // "go"
        }
        else if (s == AvrCmd.STOP)
        {
          SafeScAdd(App.options, s); // "stop"
        }

        // Unlike the other passes this one uses break, with the same effect of stopping at the
        // first bad option.
        if (ErrorObj.isError)
        {
          ErrorObj.setMes(string.Format("Invalid Option. '{0}'", s), ErrorCode.OptionError);
          break;
        }
      }
    } // end SetOptionParam

    // -------------------------------------

    // HEXレコードの出力バイト数(既定16、範囲外は255)
    static int GetRecordByteCount(string sn)
    {
      // 数値指定なしの場合は、sn==""になる
      int num = Record.DEFAULT_DATACOUNT;
      // An empty string (a bare "-rp" or "-re") gives the default count.
      if (string.IsNullOrEmpty(sn))
      {
        return num;
      }

      try
      {
        // Unparsable text leaves num at the default and no error is raised.
        num = int.Parse(sn);
      }
      catch{}

      // Zero, negative and too-large counts all become MAX_DATACOUNT; for example "-rp0" gives the
      // maximum, not the default.
      if (num <= 0 || Record.MAX_DATACOUNT < num)
      {
        num = Record.MAX_DATACOUNT;
      }

      return num;
    } // end GetRecordByteCount

    // -------------------------------------

    // FT232を使うピン割当を取り出す
    static int[] GetPinAssign(string sNums)
    {
      // Exactly the first four characters are used, each a single digit 0 to 7; any later
      // characters only take part in the duplicate check.
      int pinCounts  =  4; // pinCount に対するnumの数がチェック条件

      int[] intNums = new int[pinCounts];
      try
      {
        string x;
        int num;
        for (int i = 0; i < pinCounts; i++)
        {
          // Fewer than four characters makes Substring throw on an empty string, which the catch
          // turns into null.
          x = sNums.Substring(0, 1);
          sNums = 1 < sNums.Length ? sNums.Substring(1) : "";
          // A non-digit such as "a" throws here and also yields null; the check below rejects
          // digits above 7 and any digit that appears again later in the string.
          num = int.Parse(x);

          // 重複は許されない
          if (7 < num || sNums.Contains(x))
          {
            return null;
          }

          intNums[i] = num;
        }
      }
      catch
      {
        return null;
      }

      GC.Collect();
      return intNums;

    } // end GetPinAssign

    // -------------------------------------

    // ピン割当配列から、ポートマスクを求める
    static byte GetPortMask(int[] pinAssigns)
    {
      // Used when no valid -pa was given, so App.pinAssign is null or not four entries long.
      if (pinAssigns == null || pinAssigns.Length != 4)
      {
        return PaIdx.DEFAULT_MASK; // D0, D1, D2
      }

      // Only RESET, SCK and MOSI become outputs; MISO is left as an input, the line read back from
      // the target. The fallback mask 7 sets D0 to D2.
      return (byte)((1 << pinAssigns[PaIdx.RESET]) | (1 << pinAssigns[PaIdx.SCK]) | 
                    (1 << pinAssigns[PaIdx.MOSI]));
    }

    // -------------------------------------

    // ボーレート値の初期化、FT232Rの特性を考慮して少し調整して返す
    static uint GetBaudRate(uint num)
    {
      // Zero becomes 1 and is then handled by the same rules as any other small value.
      if (num == 0)
      {
        num = 1; // 0は不正な値。9600baudにする
      }

      if (BaudRate.MAX < num) // 上限
      {
        num = BaudRate.MAX;  // 不正値(大きすぎる値)
      }
      uint iBaud = num;

      // Small values are taken as multiples of STEP_UNIT.
      if (num <= BaudRate.STEP_MAX)
      {
        iBaud = BaudRate.STEP_UNIT * num; // かんたん指定を9600倍する
      }
      // This tests the original num, not iBaud, so a value already multiplied above is not
      // rounded; values at least UNIT are rounded down to a multiple of UNIT, and values between
      // STEP_MAX and UNIT pass unchanged.
      if (BaudRate.UNIT <= num)
      {
        // 4800の倍数に切り捨てる
        iBaud = num / BaudRate.UNIT * BaudRate.UNIT;
      }

      return iBaud;
    } // end GetBaudRate

    // -------------------------------------

    // （フューズ、ロック）オプション引数文字列8ビット、2桁HEXをbyte値に変換
    static byte FuseOptionValueToByte(string strValue)
    {
      // Errors are reported only through ErrorObj.isError; the returned byte is then meaningless
      // and SetOptionParam discards the option.
      if (strValue == null)
      {
        ErrorObj.isError = true;
        return 0;
      }
      byte bits = 0;

      // Eight characters are read as binary, most significant bit first: "00101100" shifts in
      // 0,0,1,0,1,1,0,0 and gives 0x2C.
      if (strValue.Length == 8)
      {
        for (int i = 0; i < 8; i++)
        {
          if (strValue[i] == '0')
          {
            bits <<= 1;
          }
          else if (strValue[i] == '1')
          {
            // Shifts left and sets the new low bit; any character other than 0 or 1 sets the error
            // flag but the loop still finishes.
            bits = (byte)((bits << 1) | 1);
          }
          else
          {
            ErrorObj.isError = true;
          }
        }
      }
      else if (strValue.Length == 2)
      {
        // 2文字HEX指定
        try
        {
          // Two characters are read as hex, so "2c" also gives 0x2C.
          bits = byte.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
        }
        catch
        {
          ErrorObj.isError = true;
        }
      }
      else
      {
        // Any other length, including empty (a bare "-fl"), is an error.
        ErrorObj.isError = true;
      }

      return bits;
    } // end FuseOptionValueToByte

    // -------------------------------------

    // メモリ書き込み、消去、ベリファイアクション
    static void MemoryWriteAction()
    {
      // チップイレース
      if (App.options.Contains("-e"))
      {
        // -e erases first, even when no data file is given.
        spiWriter.ChipErase();
        Console.WriteLine();
      }

      // Without data files, the erase above is the only memory action.
      if (ArrayIsNullOrEmpty(App.flashFiles) && ArrayIsNullOrEmpty(App.eepFiles))
      {
        return; // hexファイルなし
      }

      // HEXファイル読み込み、書き込み用配列をつくる
      byte[] fWriteBuf = null;
      int fStartByteAdrs = 0, fReadByteLength = 0;
      if (!ArrayIsNullOrEmpty(App.flashFiles))
      {
        // A buffer the size of the device's flash is filled from all .hex files; WriteBufferReady
        // exits the process on a file error.
        WriteBufferReady(App.flashFiles, ref fWriteBuf, avrdev.FlashSizeByte); 

        // Finds the span to write and verify; a length of 0 means every byte in the buffer is
        // still 0xFF.
        GetWriteMemoryInfo(fWriteBuf, ref fStartByteAdrs, ref fReadByteLength);
        if (fReadByteLength == 0)
        {
          Console.WriteLine("Flash memory write size = 0 byte." + Environment.NewLine);
        }
      }

      byte[] eWriteBuf = null;
      int eStartByteAdrs = 0, eReadByteLength = 0;
      if (!ArrayIsNullOrEmpty(App.eepFiles))
      {
        WriteBufferReady(App.eepFiles, ref eWriteBuf, avrdev.EEPRomSizeByte); 

        GetWriteMemoryInfo(eWriteBuf, ref eStartByteAdrs, ref eReadByteLength);
        if (eReadByteLength == 0)
        {
          Console.WriteLine("EEPROM write size = 0 byte." + Environment.NewLine);
        }
      }


      // フラッシュメモリ、EEPの順で書き込み -v 指定の場合は処理しない

      if (!App.options.Contains("-v"))
      {
        if (0 < fReadByteLength)
        {
          // Flash writing always follows a chip erase: if -e did not already erase the chip, it is
          // done here. EEPROM is written without a separate erase step.
          if (!App.options.Contains("-e"))
          {
            // チップイレース
            spiWriter.ChipErase();
          }

          Console.Write("Flash memory write {0}byte ", fReadByteLength);

          // フラッシュメモリ書き込み
          bool isWriteOK = spiWriter.WriteProgramMemory(fWriteBuf);
          // A write failure ends the run through AppClose, so verification is skipped.
          if (!isWriteOK)
          {
            AppClose("Flash memory write error.", ErrorCode.FT232_WriteError);
          }
          Console.WriteLine();
        }

        // With -v this whole write block is skipped, so -v verifies existing contents against the
        // files without writing.
        if (0 < eReadByteLength)
        {
          Console.Write("EEPROM write {0}byte ", eReadByteLength);

          // EEPROM書き込み
          bool isWriteOK = spiWriter.WriteEEPRomMemoryPage(eWriteBuf);
          if (!isWriteOK)
          {
            AppClose("EEPROM write error.", ErrorCode.FT232_WriteError);
          }
          Console.WriteLine();
        }
      }

      // ベリファイ -v-指定、HEXファイルなしの場合は、スキップ
      if (!App.options.Contains("-v-"))
      {
        // With -v- verification is skipped; as SetOptionParam keeps only one of -v and -v-, every
        // write is either verified or verify-only.
        if (0 < fReadByteLength)
        {
          Console.Write("Verify flash memory ...");
          // 指定範囲だけ読む
          byte[] readBuf = spiWriter.ReadProgramMemory(fStartByteAdrs, fReadByteLength);
          // A failed read ends the run before comparing.
          if (readBuf == null)
          {
            AppClose("Flash memory read error.", ErrorCode.FT232_ReadError);
          }
          // Only the computed span is compared; mismatches are printed but the exit code is
          // unaffected.
          VerifyMemory(fWriteBuf, readBuf, fStartByteAdrs, fReadByteLength);
          Console.WriteLine();
        }

        if (0 < eReadByteLength)
        {
          Console.Write("Verify EEPROM ...");
          // 指定範囲だけ読む
          byte[] readBuf = spiWriter.ReadEEPRomMemory(eStartByteAdrs, eReadByteLength);
          if (readBuf == null)
          {
            AppClose("EEPROM read error.", ErrorCode.FT232_ReadError);
          }
          VerifyMemory(eWriteBuf, readBuf, eStartByteAdrs, eReadByteLength);
          Console.WriteLine();
        }
      }
    } // end MemoryWriteAction

    // -------------------------------------

    // HEXファイル読み込み、書き込み用配列bufをつくる
    static void WriteBufferReady(string[] hexFiles, ref byte[] writeBuf, int bufSize)
    {
      // A bufSize of 0 leaves writeBuf null, which GetWriteMemoryInfo turns into a length of 0 and
      // the "write size = 0" message.
      if (ArrayIsNullOrEmpty(hexFiles) || bufSize == 0)
      {
        return; // エラーなしで戻る
      }

      // Starts from 0xFF everywhere, the erased state, so bytes not covered by any file count as
      // unused.
      writeBuf = new byte[bufSize];

      // 全ビット"1"で埋める
      for (int i = 0; i < bufSize; i++)
      {
        writeBuf[i] = 0xFF;
      }
      // All files are loaded into the same buffer in argument order.
      foreach (string s in hexFiles)
      {
        // Errors come back through HFErrorReport, and the message combines its text, the file path
        // and the offending line.
        HexFormat.HexFileToWriteBuffer(s, writeBuf);
        if (HFErrorReport.IsError)
        {
          string mes;
          mes = HFErrorReport.Mes + " " + s + Environment.NewLine + HFErrorReport.Line;
          ErrorObj.setMes(mes, ErrorCode.HexFileError);
          AppClose();
        }
      }

    } // end WriteBufferReady

    // -------------------------------------

    // 書き込み範囲(開始アドレスと長さ)を求める
    static void GetWriteMemoryInfo(byte[] writeBuf, ref int startByteAdrs, ref int readByteLength)
    {
      // Scans in two-byte steps from the front and the back for the first pair that is not 0xFF
      // 0xFF, keeping the span aligned to 16-bit words.
      if (ArrayIsNullOrEmpty(writeBuf))
      {
        return; // エラーなしで戻る
      }

      // Example with 8 bytes FF FF 12 FF FF FF FF FF: the pair at 0 is all 0xFF, so the start
      // moves to 2, where 0x12 & 0xFF is not 0xFF and the scan stops.
      startByteAdrs = 0;
      while (startByteAdrs < writeBuf.Length)
      {
        if ((writeBuf[startByteAdrs] & writeBuf[startByteAdrs + 1]) != 0xFF)
        {
          // 2バイト分のどちらかが0xFFでなければ範囲の始まり
          break;
        }
        startByteAdrs += 2;
      }

      // Same example: the end moves from 7 to 5 to 3 and stops at the pair 2–3, giving a length of
      // 3 + 1 - 2 = 2.
      int endByteAdrs = writeBuf.Length - 1;
      while (startByteAdrs < endByteAdrs)
      {
        if ((writeBuf[endByteAdrs - 1] & writeBuf[endByteAdrs]) != 0xFF)
        {
          // 2バイト分のどちらかが0xFFでなければ範囲の終わり
          break;
        }
        endByteAdrs -= 2;
      }

      // For an all-0xFF buffer the start reaches the buffer length, the end loop never runs, and
      // the length becomes 0.
      readByteLength = endByteAdrs + 1 - startByteAdrs;

    } // end GetWriteMemoryInfo

    // -------------------------------------

    // ベリファイ
    static void VerifyMemory(byte[] writeBuf, byte[] readBytes, int startAdrs, int length)
    {
      // Indexes both arrays with absolute addresses from startAdrs to startAdrs + length - 1 and
      // prints each mismatch as address, written byte, read byte.
      int errCount = 0;
      for (int i = startAdrs; i < startAdrs + length; i++)
      {
        if (writeBuf[i] != readBytes[i])
        {
          errCount++;
          Console.WriteLine("Address WW-RR : {0:X4} {1:X2}-{2:X2}", i, writeBuf[i], readBytes[i]);
        }
      }
      // Only the printed result reflects the outcome; nothing is returned to the caller.
      Console.WriteLine("->Verify " + (errCount == 0 ? "OK" : "NG"));
    } // end VerifyMemory

    //　ここから　ヒューズビット書き込み、ベリファイアクション
    static void FuseWriteAction()
    {
      // Each of the four blocks runs only when its option was stored, writes unless -v is given,
      // and reads back unless -v- is given.
      if (App.options.Contains("-fl"))
      {
        // AVRデバイスにないビットは1にしておく
        byte lo = (byte)(App.fuseLo | ~(avrdev.FuseMask.Lo));

        // The "=" in this title line is used by VerifyFuse to line up the read-back bits under the
        // written bits.
        string s = (App.options.Contains("-v") ? "Verify" : "Write") + 
              string.Format(" fuse byte : Low = {0} (-FL{1} 0x{2:X2})", 
                              ByteToStrBits(lo), ByteToStrBits(App.fuseLo), App.fuseLo);
        Console.WriteLine(s);

        // 書き込み -v指定時はスキップ
        if (!App.options.Contains("-v"))
        {
          // Bits absent on the device were forced to 1 just above; for example a mask of 0x07 and
          // a value of 0x05 give 0x05 | 0xF8 = 0xFD.
          spiWriter.WriteFuseLowBits(lo);
        }

        // ベリファイ -v- 指定時はスキップ
        if (!App.options.Contains("-v-"))
        {
          byte readLo = spiWriter.ReadFuseLowBits();

          string mes = null;
          // With -v the result line is printed even when it matches; otherwise only a mismatch is
          // printed.
          bool isOK = VerifyFuse(lo, readLo, avrdev.FuseMask.Lo, s, ref mes);
          if (!isOK || App.options.Contains("-v"))
          {
            Console.WriteLine(mes);
          }
        }

        Console.WriteLine();

      }
      // High Fuse
      if (App.options.Contains("-fh"))
      {
        // High fuse follows the same mask, write and verify rules as the low fuse.
        byte hi = (byte)(App.fuseHi | ~(avrdev.FuseMask.Hi));

        string s = (App.options.Contains("-v") ? "Verify" : "Write") + 
                string.Format(" fuse byte : High = {0} (-FH{1} 0x{2:X2})", 
                              ByteToStrBits(hi), ByteToStrBits(App.fuseHi), App.fuseHi);
        Console.WriteLine(s);

        if (!App.options.Contains("-v"))
        {
          spiWriter.WriteFuseHighBits(hi);
        }

        if (!App.options.Contains("-v-"))
        {
          byte readHi = spiWriter.ReadFuseHighBits();

          string mes = null;
          bool isOK = VerifyFuse(hi, readHi, avrdev.FuseMask.Hi, s, ref mes);
          if (!isOK || App.options.Contains("-v"))
          {
            Console.WriteLine(mes);
          }
        }

        Console.WriteLine();

      }

      // Extend Fuse
      if (App.options.Contains("-fx"))
      {
        // Extended fuse uses FuseMask.Ex in the same way.
        byte ex = (byte)(App.fuseEx | ~(avrdev.FuseMask.Ex));

        string s = (App.options.Contains("-v") ? "Verify" : "Write") + 
                    string.Format(" fuse byte : Ext = {0} (-FX{1} 0x{2:X2})", 
                    ByteToStrBits(ex), ByteToStrBits(App.fuseEx), App.fuseEx);
        Console.WriteLine(s);

        if (!App.options.Contains("-v"))
        {
          spiWriter.WriteExtendedFuseBits(ex);
        }

        if (!App.options.Contains("-v-"))
        {
          byte readEx = spiWriter.ReadExtendedFuseBits();

          string mes = null;
          bool isOK = VerifyFuse(ex, readEx, avrdev.FuseMask.Ex, s, ref mes);
          if (!isOK || App.options.Contains("-v"))
          {
            Console.WriteLine(mes);
          }
        }

        Console.WriteLine();

      }
      // Lock Bits
      if (App.options.Contains("-l"))
      {
        // Lock bits are masked with the device's LockMask and verified with VerifyFuse in the same
        // way as the fuses.
        byte lockByte = (byte)(App.lockBits | ~(avrdev.LockMask));

        string s = (App.options.Contains("-v") ? "Verify" : "Write") + 
                    string.Format(" lock bits : Bits = {0} (-L{1} 0x{2:X2})", 
                    ByteToStrBits(lockByte), ByteToStrBits(App.lockBits), App.lockBits);
        Console.WriteLine(s);

        if (!App.options.Contains("-v"))
        {
          spiWriter.WriteLockBits(lockByte);
        }

        if (!App.options.Contains("-v-"))
        {
          byte readByte = spiWriter.ReadLockBits();

          string mes = null;
          bool isOK = VerifyFuse(lockByte, readByte, avrdev.LockMask, s, ref mes);
          if (!isOK || App.options.Contains("-v"))
          {
            Console.WriteLine(mes);
          }
        }

        Console.WriteLine();

      }
    } // end FuseWriteAction


    // -------------------------------------
    // ヒューズビットベリファイ
    // 出力メッセージはFuseWriteAction内部での設定方法に依存

    // ベリファイで一致したか (一致した: true)
    static bool VerifyFuse(byte writeByte, byte readByte, byte mask, string titleMes, ref string resMes)
    {
      // Compares the masked bit strings rather than raw bytes, so bits outside the mask, shown as
      // "-", never cause a mismatch.
      string sReadByte  = ByteToStrBits(readByte, mask);
      string sWriteByte = ByteToStrBits(writeByte, mask);
      bool isSame = (sReadByte == sWriteByte) ? true : false;
      if (isSame)
      {
        resMes = "->Verify OK";
      }
      else
      {
        resMes = "->Verify NG : Read =";
        // Pads the message to two characters past the last "=" in the title so the read bits sit
        // directly under the written bits; a longer message is not cut.
        resMes = resMes.PadRight(titleMes.LastIndexOf("=") + 2, ' ') + sReadByte; 
      }
      return isSame;
    }

    // ここまで　ヒューズビット書き込み、ベリファイアクション

    // -------------------------------------

    // 各種読み出しアクション
    static void ReadAction()
    {
      // シグネチャバイト読み込み
      if (App.options.Contains("-r"))
      {
        // Reads the signature again rather than reusing the one from Main; the sizes come from the
        // device info, with the flash page size in bytes as words per page × 2.
        byte[] signatureBytes =  spiWriter.ReadSignatureByte();
        Console.WriteLine("Signature byte = {0:X2} {1:X2} {2:X2}", 
                          signatureBytes[0], signatureBytes[1], signatureBytes[2]);
        Console.WriteLine("Flash memory size = {0}byte ({1}byte x {2}page)", 
                          avrdev.FlashSizeByte, avrdev.FlashWordPerPage * 2, avrdev.FlashSizePage);
        Console.WriteLine("EEPROM size = {0}byte ({1}byte x {2}page)",       
                          avrdev.EEPRomSizeByte, avrdev.EEPRomBytePerPage, avrdev.EEPRomSizePage);
        Console.WriteLine();
      }

      // ヒューズビット、キャリブレーションバイトの読み込み
      if (App.options.Contains("-rf"))
      {
        // All three fuse bytes are read, even on devices whose masks show some of them as unused.
        byte fuseLoByte = spiWriter.ReadFuseLowBits();
        byte fuseHiByte = spiWriter.ReadFuseHighBits();
        byte fuseExByte = spiWriter.ReadExtendedFuseBits();

        // fuse.txtが存在しない または ShowFuseTxtVerがtrueならヒューズビットを表示
        if (!File.Exists(FUSETXT_FILE_PATH) || ShowFuseTxtVer(fuseLoByte, fuseHiByte, fuseExByte))
        {
          Console.WriteLine("Read fuse byte.");
          Console.WriteLine("Low  =  {0}  {1:X2}", ByteToStrBits(fuseLoByte, avrdev.FuseMask.Lo), 
                                                   fuseLoByte);
          Console.WriteLine("High =  {0}  {1:X2}", ByteToStrBits(fuseHiByte, avrdev.FuseMask.Hi), 
                                                   fuseHiByte);
          Console.WriteLine("Ext  =  {0}  {1:X2}", ByteToStrBits(fuseExByte, avrdev.FuseMask.Ex), 
                                                   fuseExByte);
          Console.WriteLine();
        }

        // OSCキャリブレーションバイト
        byte[] calibBytes = spiWriter.ReadCalibrationByte();
        // The first loop prints the indexes as 0x00, 0x01, …, the second the byte values in
        // decimal after "=".
        string calibMes = "OSC Calibration byte : ";
        for (int i = 0; i < calibBytes.Length; i++)
        {
          calibMes += string.Format("0x{0:X2} ", i);
        }
        calibMes += "= ";
        for (int i = 0; i < calibBytes.Length; i++)
        {
          calibMes += string.Format("{0} ", calibBytes[i]);
        }
        calibMes += "(decimal)";
        Console.WriteLine(calibMes);

        Console.WriteLine();
      }

      // フラッシュメモリ
      if (App.options.Contains("-rp"))
      {
        // The whole flash is read regardless of any write span, then printed as Intel HEX records
        // with the -rp count per record.
        Console.Write("Flash memory read {0}byte ...", avrdev.FlashSizeByte);
        byte[] flashByte = spiWriter.ReadProgramMemory();

        // A null result means HexFormat failed, and the run ends with its message.
        string[] sHexOut = HexFormat.ByteArrayToHexFormat(flashByte, App.hfFlashDataCount);
        if (sHexOut == null)
        {
          ErrorObj.setMes(HFErrorReport.Mes, ErrorCode.HexFileError);
          AppClose();
        }
        Console.WriteLine();

        foreach (string s in sHexOut)
        {
          Console.WriteLine(s);
        }
        Console.WriteLine();
      }

      // EEPROM
      if (App.options.Contains("-re"))
      {
        Console.Write("EEPROM read {0}byte ...", avrdev.EEPRomSizeByte);
        byte[] eepByte = spiWriter.ReadEEPRomMemory();

        string[] sHexOut = HexFormat.ByteArrayToHexFormat(eepByte, App.hfEepDataCount);
        if (sHexOut == null)
        {
          ErrorObj.setMes(HFErrorReport.Mes, ErrorCode.HexFileError);
          AppClose();
        }
        Console.WriteLine();

        foreach (string s in sHexOut)
        {
          Console.WriteLine(s);
        }
        Console.WriteLine();
      }
    } // end ReadAction

    // -------------------------------------

    // fuse.txtからデバイスのヒューズ情報を表示する
    static bool ShowFuseTxtVer(byte fuseLo, byte fuseHi, byte fuseEx)
    {
      // fuse.txt is read as Shift-JIS; any exception makes the method return true so the caller
      // shows the plain listing.
      System.Text.Encoding enc = Encoding.GetEncoding("shift_jis");
      bool showPlainListing = false;
      try
      {
        string[] sLines = File.ReadAllLines(FUSETXT_FILE_PATH, enc);

        string s;
        bool isDevice = false;
        bool isFuse   = false;
        foreach (string line in sLines)
        {
          // Trims trailing whitespace only, so the last eight characters of a fuse line are the
          // bit field.
          s = line.TrimEnd(new char[0]);
          if (!isFuse)
          {
            if (!isDevice)
            {
              // A device block starts at the first "Device:" line containing the target name;
              // matching is by substring and the first hit is used.
              if (s.StartsWith("Device:") && s.Contains(avrdev.Name))
              {
                isDevice = true;
              }
            }
            else
            {
              // Lines between the device line and its first "Low:" line are skipped; printing
              // starts at that "Low:" line.
              if (s.StartsWith("Low:"))
              {
                isFuse = true;
              }
            }
            if (!isFuse)
            {
              continue;
            }
          }
          // ヒューズビット表示
          if (s.StartsWith(";"))
          {
            // A line starting with ";" ends the block; every line before it is printed, including
            // ones that are not fuse lines.
            break;
          }
          if (s.StartsWith("Low:"))
          {
            // Each Low/High/Ext line is assumed to end in an 8-character bit field, which is
            // replaced by the actual bits. A line shorter than 8 characters makes Substring throw,
            // and the catch then returns true, so the plain fuse listing is shown as well.
            s = s.Substring(0, s.Length - 8) + ByteToStrBits(fuseLo, avrdev.FuseMask.Lo) + 
                                                  string.Format(" ({0:X2})", fuseLo);
          }
          else if (s.StartsWith("High:"))
          {
            s = s.Substring(0, s.Length - 8) + ByteToStrBits(fuseHi, avrdev.FuseMask.Hi) + 
                                                  string.Format(" ({0:X2})", fuseHi);
          }
          else if (s.StartsWith("Ext:"))
          {
            s = s.Substring(0, s.Length - 8) + ByteToStrBits(fuseEx, avrdev.FuseMask.Ex) + 
                                                  string.Format(" ({0:X2})", fuseEx);
          }
          Console.WriteLine(s);
        }
        // No block shown: the plain listing follows.
        showPlainListing = !isFuse;
      }
      catch
      {
        return true;
      }

      // True when the target's block was not shown, so the caller shows the plain fuse listing.
      return showPlainListing;
    } // end ShowFuseTxtVer

    // -------------------------------------

    // 汎用ダンプ表示
    static void ShowDump(byte[] datas)
    {
      // Prints a hex dump with 16 bytes per line and a header line every 256 bytes; trailing 0xFF
      // pairs are not shown.
      if (ArrayIsNullOrEmpty(datas))
      {
        return; // エラーなしで戻る
      }

      // 見出し行
      string firstLine = 
                          "------ : +0 +1 +2 +3 +4 +5 +6 +7 +8 +9 +A +B +C +D +E +F";
      // 末尾の0xFFは出力しない
      int i = datas.Length;
      // Walks back two bytes at a time from the end, so i becomes the first address of the
      // trailing 0xFF run.
      for (int j = datas.Length - 2; 0 <= j; j -= 2)
      {
        if (datas[j] != 0xFF || datas[j + 1] != 0xFF)
        {
          break;
        }
        i -= 2;
      }

      // i は 非出力の境界アドレス
      for (int j = 0; j < i; j++)
      {
        // At each 64 KB boundary the header's leading dashes are replaced with the upper address,
        // for example "0x10000 ", since line addresses below show only the low 16 bits.
        if (j % 65536 == 0 && 0 < j)
        {
          string s = string.Format("0x{0:X} ", j);
          // 見出し行の先頭を上位アドレスに置き換える
          firstLine = s + firstLine.Substring(s.Length);
        }
        if (j % 256 == 0)
        {
          Console.WriteLine(Environment.NewLine + firstLine);
        }
        if (j % 16 == 0)
        {
          // Address shown modulo 65536; the header line carries the upper part.
          Console.Write("0x{0:X4} :", j % 65536);
        }

        Console.Write(" {0:X2}", datas[j]);

        // Also ends the last line when it holds fewer than 16 bytes.
        if (j % 16 == 15 || j + 1 == i)
        {
          Console.WriteLine();
        }
      }
    } // end ShowDump

    // -------------------------------------

    // 8桁で表す 00000000～11111111
    static string ByteToStrBits(byte bits)
    {
      // Full mask, so all eight bits are shown as 0 or 1.
      return ByteToStrBits(bits, 0xFF);
    }
    // マスクが0のビットは"-"
    static string ByteToStrBits(byte bits, byte maskBits)
    {

      // Bits are emitted from bit 7 down to bit 0; a bit outside the mask prints "-", so 0xFC with
      // mask 0x03 gives "------00".
      const string s_readNG = "-";
      const string s_read0  = "0";
      const string s_read1  = "1";
      string s = "";
      // The loop variable is shifted right from 0x80 until it becomes 0, giving exactly eight
      // iterations.
      for (byte i = 0x80; 0 < i; i >>= 1)
      {
        s += (maskBits & i) == 0 ? s_readNG : ((bits & i) == 0 ? s_read0 : s_read1);
      }
      return s;
    }



  } // end class Program

} // end namespace
