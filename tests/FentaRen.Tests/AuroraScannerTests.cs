/*
 * Tests drive the Aurora scanner dialog through its own handlers, which are named as strings and
 * reached through the static Reflect helpers. A python CCIQ responder is started once for the
 * whole class, and sheet images are written as PNGs. The class fixture creates a temp folder,
 * starts the responder, waits for its first output line and only then points the CCIQPortName
 * setting at the link, so every dialog built later opens it. WithDialog passes sheet path lists
 * through environment variables, builds a fresh MainForm and dialog for each body, and closes both
 * afterwards. Tests that swap the static port list or the thread culture put them back in finally
 * blocks.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BFModule;
using BufferAcquisition;
using Xunit;
using static FentaRen.Tests.Reflect;

namespace FentaRen.Tests
{
    /// <summary>
    /// Starts the CCIQ responder on a private pty link and points the CCIQPortName setting at it.
    /// </summary>
    public class CciqResponderFixture : IDisposable
    {
        /// <summary>
        /// The process id keeps concurrent test runs apart; this folder holds both the responder's
        /// link and every sheet image the tests write.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "aurora-tests-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// Kept only so Dispose can end the responder.
        /// </summary>
        readonly Process _Responder;

        public CciqResponderFixture()
        {
            // The link is created inside Dir, so the folder must exist before the responder
            // starts.
            Directory.CreateDirectory(Dir);
            string link = Path.Combine(Dir, "cciq");
            // Walks up from the test binaries until a folder with stubs/cciq-responder.py is
            // found. If none exists, GetDirectoryName reaches null at the root and Path.Combine
            // then throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "cciq-responder.py"))) dir = Path.GetDirectoryName(dir);
            // The script path and the link are quoted so that spaces survive. Redirecting stdout
            // requires UseShellExecute to be false and lets the constructor wait for the ready
            // line.
            _Responder = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "cciq-responder.py") + "\" \"" + link + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks, so the fixture, and with it every test in the class, waits until
            // the responder is listening.
            _Responder.StandardOutput.ReadLine();   // printed once the link exists
            Properties.Settings.Default["CCIQPortName"] = link;
        }

        public void Dispose()
        {
            // Only the process is ended; the temp folder and its sheets stay on disk.
            _Responder.Kill();
        }
    }

    /// <summary>
    /// xUnit builds one fixture for all tests in this class and disposes it after the last one, so
    /// the responder is shared between tests.
    /// </summary>
    public class AuroraScannerTests : IClassFixture<CciqResponderFixture>
    {
        readonly CciqResponderFixture _Fx;

        public AuroraScannerTests(CciqResponderFixture fx)
        {
            _Fx = fx;
        }

        /// <summary>Writes a 2048-wide sheet image whose pixel (col, line) is pix(col, line) = R,G,B.</summary>
        string Sheet(string name, int lines, Func<int, int, Color> pix)
        {
            // The name picks the file, so a second call with the same name, such as "cal",
            // overwrites the earlier image.
            string path = Path.Combine(_Fx.Dir, name + ".png");
            using (Bitmap bmp = new Bitmap(2048, lines, PixelFormat.Format24bppRgb))
            {
                // LockBits exposes the raw pixel memory so that a whole row can be copied at once
                // instead of calling SetPixel per pixel.
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, 2048, lines), ImageLockMode.WriteOnly, bmp.PixelFormat);
                byte[] row = new byte[2048 * 3];
                for (int y = 0; y < lines; y++)
                {
                    for (int x = 0; x < 2048; x++)
                    {
                        Color c = pix(x, y);
                        // Format24bppRgb stores each pixel in memory as B, G, R, which is why the
                        // channels are written in reverse order.
                        row[x * 3] = c.B; row[x * 3 + 1] = c.G; row[x * 3 + 2] = c.R;
                    }
                    // Rows start Stride bytes apart, so the offset is computed from Stride rather
                    // than from the row length.
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
                bmp.UnlockBits(data);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        // 40 dark lines then 200 paper lines; both levels vary by column.
        static Color CalSheet(int col, int line)
        {
            // For column 123: dark lines give 10 + 123 % 7 = 14 and paper lines give 180 + 123 %
            // 50 = 203. Across all columns, dark runs 10..16 and paper runs 180..229.
            int v = line < 40 ? 10 + col % 7 : 180 + col % 50;
            return Color.FromArgb(v, v, v);
        }

        static string Status(AuroraScannerDlg dlg)
        {
            // Joins every status line with "\n" so that tests can use Contains on the text or
            // split it back into lines.
            return string.Join("\n", Field<ListBox>(dlg, "lboxStatus").Items.Cast<string>());
        }

        /// <summary>Runs the dialog as the main window's i1500C button does, on the given sheets.</summary>
        static void WithDialog(string topSheets, string bottomSheets, Action<AuroraScannerDlg, MainForm> body, bool simpleUI = false)
        {
            // Both variables are set on every call, and a null value removes the variable, so
            // sheets from an earlier test do not carry over.
            Environment.SetEnvironmentVariable("FENTAREN_AURORA_SHEETS", topSheets);
            Environment.SetEnvironmentVariable("FENTAREN_AURORA_SHEETS_BOTTOM", bottomSheets);
            using (MainForm main = new MainForm())
            {
                // The main window is shown first because it becomes the dialog's owner and
                // receives the scan results.
                main.Show();
                AuroraScannerDlg dlg = new AuroraScannerDlg();
                try
                {
                    dlg.Owner = main;
                    dlg._MainFormRef = main;
                    // Only the norm-and-cal test sets this to true.
                    dlg._bSimpleUIMode = simpleUI;
                    dlg.Show();
                    body(dlg, main);
                }
                finally
                {
                    // Runs even when an assertion in body fails; the using block then disposes the
                    // main window.
                    dlg.Close();
                }
            }
        }

        [Fact]
        public void ConnectFindsCamerasGrabbersAndCCIQ()
        {
            WithDialog(null, null, (dlg, main) =>
            {
                Click(dlg, "btnConnect_Click");
                string status = Status(dlg);
                Assert.Contains("Top and bottom frame grabbers ready.", status);
                Assert.Contains("Camera ports connected.", status);
                Assert.Contains("CCIQ board ready.", status);
                // The gains group is enabled only after a connect, so this checks that the connect
                // fully succeeded.
                Assert.True(Field<GroupBox>(dlg, "grpGains").Enabled);
            });
        }

        [Fact]
        public void GainsWrittenAndSavedReadBackAfterReconnect()
        {
            WithDialog(null, null, (dlg, main) =>
            {
                Click(dlg, "btnConnect_Click");
                Field<NumericUpDown>(dlg, "numTopGreen").Value = 1.25m;
                Field<NumericUpDown>(dlg, "numBottomIR").Value = 2.5m;
                Click(dlg, "btnWriteGains_Click");
                Click(dlg, "btnSaveUserSet_Click");
                Assert.Contains("Camera gains saved to user set 1.", Status(dlg));
            });
            // A new dialog and main window are built here, so the values shown after Connect can
            // only come from the user set saved to the cameras.
            WithDialog(null, null, (dlg, main) =>
            {
                Click(dlg, "btnConnect_Click");
                Assert.Equal(1.25m, Field<NumericUpDown>(dlg, "numTopGreen").Value);
                Assert.Equal(2.5m, Field<NumericUpDown>(dlg, "numBottomIR").Value);
            });
        }

        [Fact]
        public void InitAfterAFailedInitConnects()
        {
            // The port list is static and shared by every test, so the original is kept for
            // restoring in finally.
            string[][] ports = ManagedCLCommCLAllSerial.Ports;
            CLCom cl = new CLCom();
            try
            {
                // The second entry is replaced by another vendor's port, so the bottom camera
                // cannot be found. Calling Init again on the same CLCom after restoring the list
                // checks that the failed attempt left the object usable.
                ManagedCLCommCLAllSerial.Ports = new[] { ports[0], new[] { "Other, Inc.", "COM1" } };
                Assert.Equal("No port found for bottom camera.", Assert.Throws<Exception>(() => cl.Init()).Message);
                ManagedCLCommCLAllSerial.Ports = ports;
                cl.Init();
                Assert.NotNull(cl.GainLevels);
            }
            finally
            {
                ManagedCLCommCLAllSerial.Ports = ports;
                // Shutdown runs whether or not the assertions passed.
                cl.Shutdown();
            }
        }

        // Writes top green and bottom green through the dialog, then reads both back from the cameras.
        static decimal[] WriteAndReadGreens(decimal top, decimal bottom)
        {
            // Filled in by the closure inside WithDialog and returned after the dialog is closed.
            decimal[] read = null;
            WithDialog(null, null, (dlg, main) =>
            {
                Click(dlg, "btnConnect_Click");
                Field<NumericUpDown>(dlg, "numTopGreen").Value = top;
                Field<NumericUpDown>(dlg, "numBottomGreen").Value = bottom;
                Click(dlg, "btnWriteGains_Click");
                // The chained assignment zeroes both boxes, so the values seen after Read Gains
                // must come from the cameras and not from the earlier entry.
                Field<NumericUpDown>(dlg, "numTopGreen").Value = Field<NumericUpDown>(dlg, "numBottomGreen").Value = 0;
                Click(dlg, "btnReadGains_Click");
                read = new[] { Field<NumericUpDown>(dlg, "numTopGreen").Value, Field<NumericUpDown>(dlg, "numBottomGreen").Value };
            });
            return read;
        }

        [Fact]
        public void GainsReachTheirCamerasWithAnotherPortListedFirst()
        {
            string[][] ports = ManagedCLCommCLAllSerial.Ports;
            // A foreign port is placed ahead of the two camera ports, so gains reach the right
            // camera only if ports are matched by more than their list position.
            ManagedCLCommCLAllSerial.Ports = new[] { new[] { "Other, Inc.", "COM1" }, ports[0], ports[1] };
            try
            {
                // The top and bottom values differ, so a swap between the heads would show up in
                // the result.
                Assert.Equal(new[] { 1.5m, 0.75m }, WriteAndReadGreens(1.5m, 0.75m));
            }
            finally
            {
                ManagedCLCommCLAllSerial.Ports = ports;
            }
        }

        [Fact]
        public void GainsWrittenAndReadInACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, so the round trip checks whether gain
            // values survive formatting and parsing on this thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { 1.75m, 0.5m }, WriteAndReadGreens(1.75m, 0.5m));
            }
            finally
            {
                // The culture is restored so that later tests on this thread see the original one.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CCIQTimingWrittenAndReadBack()
        {
            WithDialog(null, null, (dlg, main) =>
            {
                Click(dlg, "btnConnect_Click");
                AuroraCCIQProgramming cciq = Field<AuroraCCIQProgramming>(dlg, "_CCIQ");
                string msg = "";
                Assert.True(cciq.IsCCIQReadyToCapture(ref msg), msg);
                Assert.True(cciq.SetCCIQTimingValues(11, 22, 33, 44));
                // The local values are reset before reading the board, so matching 11, 22, 33, 44
                // proves they were read back from the board.
                cciq.ResetTimingValuesToDefaults();
                Assert.True(cciq.ReadTimingInfoFromBoard());
                int tl = 0, tt = 0, bl = 0, bt = 0;
                cciq.GetCCIQTimingValues(ref tl, ref tt, ref bl, ref bt);
                Assert.Equal(new[] { 11, 22, 33, 44 }, new[] { tl, tt, bl, bt });
                Assert.True(cciq.ReadLEDInfoFromBoard());
            });
        }

        [Fact]
        public void AlignmentViewShowsFedLinesOfBothHeads()
        {
            // The left half of each line is grey 40 and the right half is grey 200, over 60 lines.
            string sheet = Sheet("halves", 60, (c, l) => c < 1024 ? Color.FromArgb(40, 40, 40) : Color.FromArgb(200, 200, 200));
            Color topLeft = Color.Empty, topRight = Color.Empty, bottomLeft = Color.Empty;
            WithDialog(sheet, null, (dlg, main) =>
            {
                // Click does not return while the alignment window is open. This WinForms timer
                // therefore runs inside that window's message loop, reads the targeting bitmaps
                // once and then closes the window.
                Timer closer = new Timer { Interval = 500 };
                closer.Tick += (s, e) =>
                {
                    AuroraScanner_CameraAlignment align = Application.OpenForms.OfType<AuroraScanner_CameraAlignment>().FirstOrDefault();
                    // The timer keeps polling until the alignment window appears, then stops so
                    // that the bitmaps are read only once.
                    if (align == null) return;
                    closer.Stop();
                    Bitmap top = Field<Bitmap>(align, "m_BmpTopCameraTargeting");
                    Bitmap bottom = Field<Bitmap>(align, "m_BmpBottomCameraTargeting");
                    // x = 100 lies in the dark half of the view and x = 800 in the bright half.
                    topLeft = top.GetPixel(100, 75);
                    topRight = top.GetPixel(800, 75);
                    bottomLeft = bottom.GetPixel(100, 75);
                    align.Close();
                };
                closer.Start();
                Click(dlg, "btnAlign_Click");
                closer.Dispose();
                Assert.True(Field<Button>(dlg, "btnScan").Enabled);   // grabbers recreated
            });
            // The 40 and 200 grey levels are expected to show as pure black and pure white in the
            // view.
            Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), topLeft.ToArgb());
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), topRight.ToArgb());
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), bottomLeft.ToArgb());   // bottom view is mirrored
        }

        [Fact]
        public void AlignmentViewStopsAfterAFrameError()
        {
            // Counts every message box seen while the alignment view runs.
            int boxes = 0;
            WithDialog(null, null, (dlg, main) =>
            {
                Stopwatch sw = null;
                Timer t = new Timer { Interval = 50 };
                t.Tick += (s, e) =>
                {
                    // The message box window is found by its type name among the visible open
                    // forms.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                    AuroraScanner_CameraAlignment align = Application.OpenForms.OfType<AuroraScanner_CameraAlignment>().FirstOrDefault();
                    // The branches run in order: close any message box; then, once, stop the top
                    // grabber and start the clock; then, after 1.5 s of failing frames, close the
                    // view.
                    if (box != null)
                    {
                        boxes++;
                        box.Close();
                    }
                    else if (align != null && sw == null)
                    {
                        // The top grabber then times out on every frame.
                        Field<CircularAcquisition>(align, "m_TopFrameGrabber").StopAcquisition(AcqControlOptions.ACQ_TERMINATE);
                        sw = Stopwatch.StartNew();
                    }
                    else if (align != null && sw.ElapsedMilliseconds > 1500)
                    {
                        t.Stop();
                        align.Close();
                    }
                };
                t.Start();
                Click(dlg, "btnAlign_Click");
                t.Dispose();
            });
            // Many frames time out during those 1.5 s, yet only one message box may appear.
            Assert.Equal(1, boxes);
        }

        [Fact]
        public void ScanHandsBothHeadsToMainWindow()
        {
            // Top pixel: R is the low byte of the column, G is the low byte of the line and B is
            // 100. Bottom pixel: R is 255 minus the column's low byte.
            string top = Sheet("top", 300, (c, l) => Color.FromArgb(c & 0xFF, l & 0xFF, 100));
            string bottom = Sheet("bottom", 300, (c, l) => Color.FromArgb(255 - (c & 0xFF), 50, l & 0xFF));
            WithDialog(top, bottom, (dlg, main) =>
            {
                ScanUntil(dlg, 1);

                Assert.Contains("Sheet scanned: 300 lines top, 300 lines bottom.", Status(dlg));
                // One combo entry for each head's stream.
                Assert.Equal(2, Field<ComboBox>(main, "comboStreamList").Items.Count);
                MainForm.StreamData[] streams = Field<MainForm.StreamData[]>(main, "_ScannerStreamData");
                MainForm.StreamData t = streams[0];
                Assert.Equal("Identity RGBI - Top", t.StreamName);
                Assert.Equal(1, t.HeadNum);
                Assert.Equal(2048, t.Width);
                Assert.Equal(300, t.Height);
                Assert.Equal(new ushort[] { 0x34, 299 & 0xFF, 100, (0x34 * 299 + 43 * 587 + 100 * 114) / 1000 },
                             Enumerable.Range(0, 4).Select(ch => t.RawHeadData[0x234, 299, ch]));
                Assert.Equal("Identity RGBI - Bottom", streams[1].StreamName);
                Assert.Equal(2, streams[1].HeadNum);
                // The bottom R value depends only on the column, so any line, here 7, gives 255 −
                // 52 = 203.
                Assert.Equal(255 - 0x34, streams[1].RawHeadData[0x234, 7, 0]);
                Assert.NotNull(Field<PictureBox>(main, "picImage").Image);
            });
        }

        [Fact]
        public void StopPressedDuringAHandOverStopsTheScan()
        {
            string sheet = Sheet("grey", 100, (c, l) => Color.Gray);
            // Three copies of the sheet joined by PathSeparator give the scan more sheets than a
            // single pass would need.
            WithDialog(sheet + Path.PathSeparator + sheet + Path.PathSeparator + sheet, null, (dlg, main) =>
            {
                // Queued as the main window resets its channel lists for the first sheet, the Stop click
                // runs in the hand-over's message pumping.
                ComboBox channelList = Field<ComboBox>(main, "Channel1Pick");
                // The handler removes itself, so Stop is queued only once. BeginInvoke defers the
                // Stop click until the hand-over pumps messages.
                EventHandler queueStop = null;
                queueStop = (s, e) =>
                {
                    channelList.SelectedIndexChanged -= queueStop;
                    dlg.BeginInvoke((Action)(() => Click(dlg, "btnScan_Click")));
                };
                channelList.SelectedIndexChanged += queueStop;
                Click(dlg, "btnScan_Click");
                // Pumps for 3 s so that the remaining two sheets would be scanned if the Stop were
                // lost.
                Stopwatch sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < 3000) Application.DoEvents();

                // Exactly one sheet may be reported, and the poll timer must be off.
                Assert.Single(Status(dlg).Split('\n'), s => s.Contains("Sheet scanned"));
                Assert.False(Field<Timer>(dlg, "tmrPoll").Enabled);
            });
        }

        static void ScanUntil(AuroraScannerDlg dlg, int sheets)
        {
            // btnScan_Click toggles: the first call starts scanning and the one after the loop
            // stops it. The loop pumps messages until the requested count of sheets is logged or
            // 10 s pass. There is no assertion here, so a timeout shows up as a failure in the
            // caller's checks.
            Click(dlg, "btnScan_Click");
            Stopwatch sw = Stopwatch.StartNew();
            while (Status(dlg).Split('\n').Count(s => s.Contains("Sheet scanned")) < sheets && sw.ElapsedMilliseconds < 10000) Application.DoEvents();
            Click(dlg, "btnScan_Click");
        }

        [Fact]
        public void NormalizedScanAfterBuildCalFlattensColumns()
        {
            string cal = Sheet("cal", 240, CalSheet);
            WithDialog(cal + Path.PathSeparator + cal + Path.PathSeparator + cal, null, (dlg, main) =>
            {
                // The first sheet is scanned raw, the main window builds the calibration from it,
                // and the next sheet is scanned with normalisation on.
                ScanUntil(dlg, 1);
                Click(main, "BtnbuildCal_Click");
                Field<CheckBox>(dlg, "chkApplyNorm").Checked = true;
                ScanUntil(dlg, 2);

                MainForm.StreamData top = Field<MainForm.StreamData[]>(main, "_ScannerStreamData")[0];
                int[] paper = Enumerable.Range(0, 2048).Select(c => (int)top.RawHeadData[c, 100, 0]).Distinct().ToArray();
                Assert.True(paper.Min() >= 250 && paper.Max() - paper.Min() <= 1, string.Join(",", paper));   // raw paper runs 180..229
                Assert.Equal(0, top.RawHeadData[77, 10, 0]);
            });
        }

        [Fact]
        public void NormAndCalSavesTablesThatReload()
        {
            string cal = Sheet("cal", 240, CalSheet);
            WithDialog(cal, null, (dlg, main) =>
            {
                // Called directly with simple UI mode on, as set by the last argument to
                // WithDialog.
                dlg.DoNormAndCal();
                Assert.Contains("Normalization and calibration saved to", Status(dlg));

                // Reset clears the in-memory tables, so the checks below see only what
                // LoadCalAndNormTables read back from the saved files.
                MainForm._AuroraNormData.Reset();
                Assert.True(main.LoadCalAndNormTables());
                for (int head = 0; head < 2; head++)
                {
                    // The offset for column 123 equals its dark level, 10 + 4 = 14, for both
                    // heads.
                    Assert.Equal(10 + 123 % 7, MainForm._AuroraNormData.ColumnOffset[head, 123, 0]);
                    // The gain maps the paper-minus-dark span to 0.863 of 255, times 1000. For
                    // column 123: 220.065 / (203 − 14) × 1000 = 1164.4, which truncates to 1164.
                    Assert.Equal((int)(1000 * (255 * 0.863) / (180 + 123 % 50 - (10 + 123 % 7))), MainForm._AuroraNormData.ColumnGainOMR[head, 123, 3]);
                }
            }, true);
        }
    }
}
