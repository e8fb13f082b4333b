/*
 * Tests run the i700C dialog's jobs through its own handlers against the SimulatedScanner
 * singleton. Each test body runs inside Run on a fresh STA thread, which builds a main window and
 * dialog and pumps messages until the dialog reports the scanner present and not busy. While the
 * body runs, a timer answers modal windows using _Answer and _File. Sheet images are written once
 * per process into a temp folder, and Feed queues them into the simulated hopper. The scanner and
 * MainForm._PhxNormData are static and shared across tests, so tests that change them reset them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CyUSB;
using Xunit;

namespace FentaRen.Tests
{
    /// <summary>
    /// The jobs of the i700C dialog, run through the dialog's own handlers against the
    /// simulated scanner behind the CyUSB stand-in.
    /// </summary>
    public class I700CScannerTests
    {
        /// <summary>
        /// A fixed folder under temp, written once and reused by every test.
        /// </summary>
        static readonly string Sheets = Path.Combine(Path.GetTempPath(), "fentaren-i700c-sheets");
        /// <summary>
        /// Only the hopper is cleared per test; other simulated state such as Bootloader persists
        /// between tests.
        /// </summary>
        static readonly SimulatedScanner Scanner = SimulatedScanner.Instance;
        MainForm _Main;
        i700CScannerDlg _Dlg;
        string _Answer = "OK", _File;

        static I700CScannerTests()
        {
            // Runs once, before the first test, so every Feed finds its file.
            I700CSheets.WriteAll(Sheets);
            // The file dialog refuses a typed path while its starting folder is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        }

        /// <summary>
        /// Runs a test on a thread of its own that opens the main window and the connected dialog
        /// and answers every message box with _Answer.
        /// </summary>
        void Run(Action test)
        {
            Exception failure = null;
            Thread t = new Thread(() =>
            {
                // The timer is created on the test thread, so its ticks run inside that thread's
                // message pumping: Pump's DoEvents and any modal loop.
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 200 };
                answerer.Tick += (o, e) =>
                {
                    // The form list is copied first, because answering a form closes it and would
                    // change OpenForms during the loop.
                    foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
                        if (f.Modal)
                            Answer(f);
                };
                answerer.Start();
                try
                {
                    // Clears sheets left over from an earlier test.
                    Scanner.Hopper.Clear();
                    _Main = new MainForm();
                    _Dlg = new i700CScannerDlg { _MainFormRef = _Main };
                    _Dlg.Show();
                    // Waits up to 10 s for the dialog's connect to finish before handing control
                    // to the test.
                    Pump(() => Field<bool>("_bScannerPresent") && !Field<bool>("_bUIBusy"));
                    test();
                }
                catch (Exception ex)
                {
                    // An exception left unhandled on this thread would end the process; it is
                    // stored instead and rethrown on the xUnit thread.
                    failure = ex;
                }
                finally
                {
                    // Reset before closing, so prompts raised during shutdown are answered OK.
                    _Answer = "OK";
                    if (_Dlg != null)
                        _Dlg.Close();
                    if (_Main != null)
                        _Main.Dispose();
                    answerer.Dispose();
                }
            });
            // WinForms windows and the file dialog need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            // The message is kept in the wrapper and the original exception is attached as its
            // cause.
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// A file dialog gets _File; any other modal window has its number boxes set to their
        /// minimum and its _Answer button clicked.
        /// </summary>
        void Answer(Form f)
        {
            List<Control> all = Reflect.All(f).ToList();
            string button = _Answer;
            // File dialogs are recognised by type name. The first empty ComboBox is taken as the
            // file name box, and Open is clicked instead of _Answer.
            if (f.GetType().Name == "DialogForm")
            {
                all.First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = _File;
                button = "Open";
            }
            foreach (NumericUpDown n in all.OfType<NumericUpDown>())
                n.Value = n.Minimum;
            // The ampersand is removed because it only marks the mnemonic letter in a button's
            // text.
            Button b = all.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
            // If no button matches, the form stays open and the next tick tries again.
            if (b != null)
                b.PerformClick();
        }

        static void Pump(Func<bool> done, int ms = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                // The short sleep keeps the wait from spinning while still pumping messages.
                Thread.Sleep(10);
            }
            // Fails the test if the deadline passed without the condition being met.
            Assert.True(done());
        }

        T Field<T>(string name)
        {
            return Reflect.Field<T>(_Dlg, name);
        }

        object Call(string method, params object[] args)
        {
            try
            {
                return Reflect.Call(_Dlg, method, args);
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so that tests see the handler's own exception.
                throw ex.InnerException;
            }
        }

        void Click(string handler)
        {
            // Handlers receive the dialog itself as sender.
            Call(handler, _Dlg, EventArgs.Empty);
        }

        bool Logged(string text)
        {
            // True when any status line contains the text as a substring.
            foreach (object o in Field<ListBox>("lboxStatus").Items)
                if (o.ToString().Contains(text))
                    return true;
            return false;
        }

        void Feed(params string[] files)
        {
            // Sheets enter the hopper in the order given.
            foreach (string f in files)
                Scanner.Hopper.Enqueue(Path.Combine(Sheets, f));
        }

        /// <summary>
        /// The combos are set by index, not by mode value, before Set Mode is clicked.
        /// </summary>
        void SetMode(int omr, int img, int res, bool raw, bool download)
        {
            Field<ComboBox>("comboOMRMode").SelectedIndex = omr;
            Field<ComboBox>("comboImgMode").SelectedIndex = img;
            Field<ComboBox>("comboResMode").SelectedIndex = res;
            Field<CheckBox>("checkCalScan").Checked = raw;
            Field<CheckBox>("chkDownloadCal").Checked = download;
            Click("cmdSetMode_Click");
        }

        [Fact]
        public void ConnectShowsStatusAndSerial()
        {
            Run(() =>
            {
                Assert.Contains("USB 2.0", Field<Label>("txtUSBStatus").Text);
                Assert.Equal("07012345", i700CScannerDlg.SerialNumber);
                Pump(() => Logged("iNSIGHT 700c serial #07012345 connected"));
                Assert.Equal(5000, Scanner.SheetLength);
            });
        }

        [Fact]
        public void UnpluggedScannerHasNoSerialNumber()
        {
            Run(() =>
            {
                // The variable is in force only while the device list is built, so the replaced
                // static list sees no scanner; clearing it right after keeps later tests
                // connected.
                Environment.SetEnvironmentVariable("FENTAREN_SCANNER", "none");
                typeof(i700CScannerDlg).GetField("usbDevices", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, new USBDeviceList(CyConst.DEVICES_CYUSB));
                Environment.SetEnvironmentVariable("FENTAREN_SCANNER", null);
                Click("usbDevices_DeviceRemoved");
                Assert.False(Field<bool>("_bScannerPresent"));
                Assert.Equal("", i700CScannerDlg.SerialNumber);
            });
        }

        [Fact]
        public void BedStatusIsDecodedFromTheBedStatus()
        {
            Run(() =>
            {
                Scanner.CommandStatus = 0;
                Click("cmdNReady_Click");
                Call("GetScannerStatus");
                // The bed status text is produced after a Not Ready command and a status query.
                Assert.Contains("Input Hopper Empty", (string)Call("DecodeLastBedStatus"));
            });
        }

        [Fact]
        public void EmptyHopperIsReportedEmpty()
        {
            // Run cleared the hopper, so the check must report it empty.
            Run(() => Assert.True((bool)Call("CheckHopperEmpty", true)));
        }

        [Fact]
        public void ScanHandsEachSheetToTheMainWindow()
        {
            Run(() =>
            {
                SetMode(0, 6, 0, false, false);
                Field<CheckBox>("checkStaticScan").Checked = false;
                Field<CheckBox>("chkReceiveImage").Checked = true;
                Feed("sheet1.png", "sheet2.png");
                MainForm.StreamData[] shown = Reflect.Field<MainForm.StreamData[]>(_Main, "_ScannerStreamData");
                // Band 0 is checked on the first sheet and band 1 on the second, where the red and
                // green channels swap roles.
                foreach (int band in new[] { 0, 1 })
                {
                    Click("btnInitiate_Click");
                    MainForm.StreamData top = shown[0];
                    Assert.Equal("Top head image", top.StreamName);
                    Assert.Equal(1728, top.Width);
                    Assert.Equal(2300, top.Height);
                    // The coloured band 3 inches down: red on the first sheet, green on the second.
                    int x = 600, y = 650;
                    // At (600, 650) the expected channel must exceed the other by more than 50.
                    Assert.True(top.RawHeadData[x, y, band] > top.RawHeadData[x, y, 1 - band] + 50);
                    Assert.Equal("Bottom head OMR", shown[3].StreamName);
                }
            });
        }

        [Fact]
        public void FeedScanStacksTheSheetOnce()
        {
            Run(() =>
            {
                SetMode(0, 0, 0, false, false);
                Field<CheckBox>("checkStaticScan").Checked = false;
                Field<CheckBox>("chkReceiveImage").Checked = true;
                // Detailed output puts sent commands into lboxSent. The wait below lets the queued
                // items drain before counting them.
                Field<CheckBox>("chkDetailedOutput").Checked = true;
                Feed("sheet1.png");
                Click("btnInitiate_Click");
                Field<CheckBox>("chkDetailedOutput").Checked = false;
                Pump(() => Field<System.Collections.Queue>("_SentAddItems").Count == 0);
                // The stack command must have been sent exactly once for the single sheet.
                Assert.Single(Field<ListBox>("lboxSent").Items.Cast<string>(), i => i == "S<- [ESC]0K");
            });
        }

        [Fact]
        public void ScanWithAPacketErrorFails()
        {
            // 85 × 140 pixels has the 8.5 × 14 aspect of a legal page.
            string legal = Path.Combine(Sheets, "legal.png");
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(85, 140))
                b.Save(legal);
            Run(() =>
            {
                // A legal sheet at 600 DPI overruns the 8400-line OMR buffer.
                SetMode(0, 0, 3, false, false);
                Field<CheckBox>("checkStaticScan").Checked = false;
                Field<CheckBox>("chkReceiveImage").Checked = false;
                Feed("legal.png");
                Click("btnInitiate_Click");
                // Waits for the session to end, then checks that the overrun was logged and that
                // no scan was reported complete.
                Pump(() => Logged("Session Complete"));
                Assert.True(Logged("OMR buffer length exceeded"));
                Assert.False(Logged("Scan Completed"));
            });
        }

        [Fact]
        public void SetModeDownloadsTheNormalisationTables()
        {
            Run(() =>
            {
                // Set Mode with OMR combo index 1 reaches the scanner as mode 2, so the tables are
                // marked for settings (2, 5, 2).
                int mode = MainForm._PhxNormData.MapModeSettingsToModeNumber(2, 5, 2);
                MainForm._PhxNormData.iHeadGain[mode, 1, 4] = 9;
                MainForm._PhxNormData.ColumnOffset[mode, 1, 7, 0] = -20;
                MainForm._PhxNormData.ColumnGain[mode, 1, 7, 1] = 1500;
                SetMode(1, 5, 2, false, true);
                Assert.Equal(new[] { 2, 5, 2 }, new[] { Scanner.OMRMode, Scanner.ImgMode, Scanner.ResMode });
                Assert.False(Scanner.RawMode);
                Assert.Equal(9, Scanner.TapGain[1, 4]);
                // Each offset array holds 2592 entries. Table channel 0 arrives in scanner slot 3,
                // and table gain channel 1 arrives in slot 0.
                Assert.Equal(2592, Scanner.ColumnOffset[1, 3].Length);
                Assert.Equal(-20, Scanner.ColumnOffset[1, 3][7]);
                // The stored gain of 1500 arrives as 1.5, scaled down by 1000.
                Assert.Equal(1.5, Scanner.ColumnGain[1, 0][7], 3);
                MainForm._PhxNormData.Reset();
            });
        }

        [Fact]
        public void SetModeRefusedByTheScannerFreesTheButtons()
        {
            Run(() =>
            {
                // Index 0 in the OMR combo maps to setting 1, so this LED current of −1 applies to
                // the mode chosen by SetMode(0, 6, 0).
                MainForm._PhxNormData.iLEDCurrent[MainForm._PhxNormData.MapModeSettingsToModeNumber(1, 6, 0), 0] = -1;
                SetMode(0, 6, 0, false, false);
                MainForm._PhxNormData.Reset();
                Pump(() => Logged("Bed not responding to RGB LED current programming"));
                // The Set Mode button must be enabled again after the failure.
                Assert.True(Field<Button>("cmdSetMode").Enabled);
            });
        }

        [Fact]
        public void CalibrationPhaseBuildsAndSavesTheCalibration()
        {
            Run(() =>
            {
                // Six calibration sheets are queued for the calibration run.
                for (int i = 0; i < 6; i++)
                    Feed("calibration.png");
                // Starts one second early, so that a file written within the same second still
                // counts as new.
                DateTime start = DateTime.Now.AddSeconds(-1);
                Assert.True((bool)Call("BuildCalibration", _Dlg, false, 0, 1));
                Pump(() => Logged("Calibration complete"));
                // The calibration file is looked for under the root directory stored in the
                // registry, with the scanner's serial in its name.
                string root = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Renvivik", "RootDirectory", "");
                Assert.Contains(Directory.GetFiles(Path.Combine(root, "iNSIGHT 700c"), "iNSIGHT 700c 07012345 Calibration*"),
                    f => File.GetLastWriteTime(f) > start);
            });
        }

        [Fact]
        public void DiagnosticsRunToTheirEnd()
        {
            Run(() =>
            {
                Feed("sheet1.png", "alignment.png");
                Click("btnGetInfo_Click");
                Pump(() => Logged("Firmware Rev:\t05012101"));
                Click("cmdReady_Click");
                Click("cmdFeed_Click");
                // The thickness comes from the fed sheet.
                Assert.Equal(1100u, Field<uint>("_LastScannerThickness"));
                Click("ResetThicknessGate_Click");
                Assert.Equal(0u, Scanner.Thickness);
                Click("cmdFlush_Click");

                Click("cmdHeadDiags_Click");
                Pump(() => Logged("Diagnostics complete"));
                Click("cmdHeadAlignment_Click");
                Pump(() => Logged("Scanner Alignment Tests have completed"));
                Pump(() => Logged("Top Head position within specifications"));

                Field<CheckBox>("chkDiagnosticMode").Checked = true;
                Assert.True(Scanner.DiagnosticMode);
                Pump(() => Reflect.Field<Label>(Field<SensorStatusDisplay>("_SensorDisplay"), "Thickness").Text == "Raw Thickness: 1100");
                Click("Motor5_Click");
                Assert.True(Scanner.Motors[5]);
                Click("btnClean_Click");
                Assert.True(Scanner.Motors[1] && Scanner.Motors[4] && Scanner.DiagnosticMode);
                Click("btnCleanStop_Click");
                Assert.False(Scanner.Motors[1] || Scanner.Motors[5]);
                // Answers the pattern generator's confirmation prompt.
                _Answer = "Yes";
                Click("btnPatternGenOn_Click");
                Assert.True(Scanner.TestPattern[0] && Scanner.TestPattern[1]);
                Click("btnPatternGenOff_Click");
                Assert.False(Scanner.TestPattern[1]);
                Field<CheckBox>("chkDiagnosticMode").Checked = false;
                Assert.False(Scanner.DiagnosticMode);
            });
        }

        [Fact]
        public void HeadDiagnosticsStoppedEarlyKeepTheNormalisationData()
        {
            Run(() =>
            {
                int mode = MainForm._PhxNormData.MapModeSettingsToModeNumber(2, 5, 2);
                // A marker value that must survive the failed diagnostics.
                MainForm._PhxNormData.iHeadGain[mode, 1, 4] = 9;
                // The test pattern makes the first dark scan fail its stuck-pixel check.
                _Answer = "Yes";
                Click("btnPatternGenOn_Click");
                Click("cmdHeadDiags_Click");
                Click("btnPatternGenOff_Click");
                Pump(() => Logged("PIXEL STUCK ON FAILURE"));
                Assert.Equal(9, MainForm._PhxNormData.iHeadGain[mode, 1, 4]);
                MainForm._PhxNormData.Reset();
            });
        }

        [Fact]
        public void HeadAlignmentRejectsASheetTooShortForItsRailRows()
        {
            // The copy keeps only the top 90% of the alignment sheet.
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(Path.Combine(Sheets, "alignment.png")))
            using (System.Drawing.Bitmap c = b.Clone(new System.Drawing.Rectangle(0, 0, b.Width, b.Height * 9 / 10), b.PixelFormat))
                c.Save(Path.Combine(Sheets, "alignment-short.png"));
            Run(() =>
            {
                Feed("alignment-short.png");
                // Once the scans have started, the offer to scan again is declined.
                System.Windows.Forms.Timer decline = new System.Windows.Forms.Timer { Interval = 50 };
                decline.Tick += (o, e) =>
                {
                    if (Logged("Scanner Alignment Tests started"))
                    {
                        _Answer = "No";
                        // Disposing the timer from its own tick stops it, so "No" is set only
                        // once.
                        decline.Dispose();
                    }
                };
                decline.Start();
                Click("cmdHeadAlignment_Click");
                Pump(() => Logged("Alignment Test Aborted"));
            });
        }

        [Fact]
        public void FirmwareUpdateDownloadsTheFileAndRestarts()
        {
            Run(() =>
            {
                // "Yes" confirms the update warning, and _File is typed into the file dialog.
                _Answer = "Yes";
                _File = Path.Combine(Sheets, "firmware.app");
                Click("btnUpdateFW_Click");
                // The firmware file is downloaded as 66 lines.
                Assert.Equal(66, Scanner.FirmwareLines);
                Assert.False(Scanner.Bootloader);
                Assert.False(Field<bool>("_bScannerInBootloaderMode"));
                Pump(() => Logged("Firmware Rev:\t05012101"));
            });
        }

        [Fact]
        public void ScannerFoundInBootloaderModeOffersOnlyTheFirmwareUpdate()
        {
            // Set before Run, so the dialog finds the scanner in bootloader mode when it connects;
            // the update below clears the flag again.
            Scanner.Bootloader = true;
            Run(() =>
            {
                Assert.True(Field<bool>("_bScannerInBootloaderMode"));
                Assert.True(Field<Button>("btnUpdateFW").Enabled);
                Assert.False(Field<Button>("cmdSetMode").Enabled);
                // No warning in bootloader mode: the file dialog comes first.
                _Answer = "No";
                _File = Path.Combine(Sheets, "firmware.app");
                Click("btnUpdateFW_Click");
                Assert.False(Scanner.Bootloader);
                Assert.True(Field<Button>("cmdSetMode").Enabled);
            });
        }
    }
}
