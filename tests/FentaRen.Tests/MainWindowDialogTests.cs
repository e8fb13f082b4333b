using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static FentaRen.Tests.Reflect;

namespace FentaRen.Tests
{
    // The dialogs and tables reached from the main window, run through its handlers.
    [Collection("MainForm")]
    public class MainWindowDialogTests : IDisposable
    {
        // Message boxes and exception dialogs are closed and their captions kept, so a fault
        // fails the test instead of waiting for a click.
        readonly List<string> boxes = new List<string>();
        readonly Timer boxCloser;

        public MainWindowDialogTests()
        {
            MainForm._PhxNormData.Reset();
            MainForm._AuroraNormData.Reset();
            MainForm._CalibrationData.ResetToIdentity();
            boxCloser = Answer(f => f.GetType().Name == "MessageBoxForm" || f is ThreadExceptionDialog, f => { boxes.Add(f.Text); f.Close(); });
        }

        public void Dispose()
        {
            boxCloser.Dispose();
        }

        // Answers modal windows from a WinForms timer, which ticks inside their message loop:
        // each visible form that matches gets act, until the timer is disposed.
        static Timer Answer(Func<Form, bool> match, Action<Form> act)
        {
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
                if (f != null)
                    act(f);
            };
            t.Start();
            return t;
        }

        static void AnswerOnce<TForm>(Action<TForm> act) where TForm : Form
        {
            Timer t = null;
            t = Answer(f => f is TForm, f => { t.Dispose(); act((TForm)f); });
        }

        // Types the path into the file dialog and presses Open or Save.
        static void AnswerFileDialog(string path)
        {
            Timer t = null;
            t = Answer(f => f.GetType().FullName.Contains("CommonDialog"), f =>
            {
                t.Dispose();
                All(f).OfType<ComboBox>().ElementAt(1).Text = path;
                All(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            });
        }

        // The main window as the program starts it; Load ends by listing the (no) streams.
        static MainForm Start()
        {
            var mf = new MainForm();
            Call(mf, "ResetStreamDroplist");
            return mf;
        }

        static void Show(MainForm mf, params MainForm.StreamData[] streams)
        {
            var slots = new MainForm.StreamData[25];
            for (int i = 0; i < slots.Length; i++)
                slots[i] = i < streams.Length ? streams[i] : new MainForm.StreamData();
            mf.TransferScannerDataToMain(ref slots);
        }

        static MainForm.StreamData Plain(short w, short h, Func<int, int, int, int> value)
        {
            var s = new MainForm.StreamData();
            s.Allocate(1, 2, 3, 0, 8, h, w);
            s.StreamName = "Test image";
            s.scanDPI = 1;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    for (int c = 0; c < 3; c++)
                        s.RawHeadData[x, y, c] = (ushort)value(x, y, c);
            return s;
        }

        // One 1500c head as the frame grabber hands it over: 2048 wide, R G B IR, 8 bit, 240 dpi
        // (scanDPI 1). Rows 0-59 see the black backing at 10, the rest the sheet at paper(column).
        static MainForm.StreamData AuroraHead(int headNum, Func<int, int> paper)
        {
            var s = new MainForm.StreamData();
            s.Allocate(1, 2, 3, 4, 8, 160, 2048);
            s.StreamName = "Head " + headNum;
            s.HeadNum = headNum;
            s.scanDPI = 1;
            for (int x = 0; x < 2048; x++)
                for (int y = 0; y < 160; y++)
                    for (int c = 0; c < 4; c++)
                        s.RawHeadData[x, y, c] = (ushort)(y < 60 ? 10 : paper(x));
            return s;
        }

        static MainForm.AuroraNormData AuroraTable(int offset)
        {
            var a = new MainForm.AuroraNormData();
            a.Reset();
            for (int h = 0; h < 2; h++)
                for (int x = 0; x < 2048; x++)
                    for (int c = 0; c < 4; c++)
                    {
                        a.ColumnOffset[h, x, c] = offset;
                        a.ColumnGainOMR[h, x, c] = 1500;
                    }
            a.ProcessDataChanges();
            return a;
        }

        static Color Shown(MainForm mf)
        {
            var pic = Field<PictureBox>(mf, "picImage");
            return ((Bitmap)pic.Image).GetPixel(pic.Width / 2, pic.Height / 2);
        }

        [Fact]
        public void DisplayColourManagerChangesOnlyTheShownImage()
        {
            using (var mf = Start())
            {
                Show(mf, Plain(64, 64, (x, y, c) => new[] { 200, 100, 50 }[c]));
                Color standard = Shown(mf);
                Click(mf, "btnSelectColor_Click");
                var dcm = Field<Display_Color_Manager>(mf, "_DisplayControlsForm");
                Assert.True(dcm.Visible);

                Field<TrackBar>(dcm, "trackRed").Value = -100;
                Assert.Equal(0, Shown(mf).R);
                Assert.Equal(100, Shown(mf).G);
                Assert.Equal("WARNING: Display Modified", Field<Label>(mf, "txtColorWarn").Text);

                Field<CheckBox>(dcm, "checkGrayscale").Checked = true;
                Assert.Equal(Shown(mf).R, Shown(mf).B);

                Field<Button>(dcm, "btnReset").PerformClick();
                Assert.Equal(standard, Shown(mf));
                Assert.Equal("Standard Display Settings", Field<Label>(mf, "txtColorWarn").Text);
                Assert.Equal(200, MainForm._CurrentStreamData.RawHeadData[0, 0, 0]);

                dcm.Close();
                Assert.False(dcm.Visible || dcm.IsDisposed);
                // The window cancelled every close, so it blocked logoff, shutdown and the
                // application's exit.
                foreach (CloseReason reason in new[] { CloseReason.WindowsShutDown, CloseReason.ApplicationExitCall })
                {
                    var closing = new FormClosingEventArgs(reason, false);
                    Call(dcm, "Display_Color_Manager_FormClosing", dcm, closing);
                    Assert.False(closing.Cancel);
                }
            }
        }

        [Fact]
        public void GeometryHalvesWidthAndMirrors()
        {
            using (var mf = Start())
            {
                Show(mf, Plain(100, 40, (x, y, c) => x));
                AnswerOnce<AlterSize_Form>(f =>
                {
                    Field<TextBox>(f, "textWidth").Text = "50";
                    Field<TextBox>(f, "textHeight").Text = "100";
                    Field<TextBox>(f, "textOffset").Text = "0";
                    Field<TextBox>(f, "textSkew").Text = "0";
                    Field<TextBox>(f, "txtPerChanShift").Text = "0";
                    Field<CheckBox>(f, "checkFlip").Checked = false;
                    Field<CheckBox>(f, "checkMirror").Checked = true;
                    Field<Button>(f, "IDOK").PerformClick();
                });
                Click(mf, "btnGeometry_Click");

                MainForm.StreamData s = MainForm._CurrentStreamData;
                Assert.Equal(50, s.Width);
                Assert.Equal(40, s.Height);
                Assert.Equal(99, s.RawHeadData[0, 0, 0]);
                Assert.Equal(1, s.RawHeadData[49, 0, 0]);
            }
        }

        [Fact]
        public void LoadApplySaveAndClearCalibration()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fentaren-m11");
            Directory.CreateDirectory(dir);
            AuroraTable(10).Save(Path.Combine(dir, "in.norm"), true);
            new MainForm.CalibrationData().Save(Path.Combine(dir, "in.lut"), true);

            using (var mf = Start())
            {
                // As at start-up. Its Settings.Save() used to leave the file extensions empty
                // under Mono, so Load Cal looked for "in." instead of "in.norm".
                mf.LoadCalAndNormTables();
                Show(mf, AuroraHead(1, x => 200));

                AnswerFileDialog(Path.Combine(dir, "in.norm"));
                Click(mf, "btnLoadCal_Click");
                Assert.False(MainForm._AuroraNormData.IsCalIdentity());

                Field<CheckBox>(mf, "chkDynamicCal").Checked = true;
                ushort[,,] processed = Field<ushort[,,]>(mf, "ProcessedHeadData");
                Assert.Equal(0, processed[7, 0, 3]);
                Assert.Equal(255, processed[7, 100, 0]);

                // Every column holds the largest offset, whose curve used to start above the image.
                Field<CheckBox>(mf, "chkCalOverlay").Checked = true;
                Field<CheckBox>(mf, "chkCalOverlay").Checked = false;

                string saved = Path.Combine(dir, "out.norm");
                File.Delete(saved);
                AnswerFileDialog(saved);
                Click(mf, "btnSaveCal_Click");
                var back = new MainForm.AuroraNormData();
                back.Reset();
                Assert.True(back.Load(saved, true));
                Assert.Equal(1500, back.ColumnGainOMR[1, 2047, 3]);

                Click(mf, "btnClearCal_Click");
                Assert.True(MainForm._AuroraNormData.IsCalIdentity());
                Assert.Equal(200, Field<ushort[,,]>(mf, "ProcessedHeadData")[7, 100, 0]);
                Field<CheckBox>(mf, "chkDynamicCal").Checked = false;
            }
        }

        [Fact]
        public void CalOverlayDrawsATableWithNoOffsetsAndSkipsNarrowImages()
        {
            using (var mf = Start())
            {
                Show(mf, AuroraHead(2, x => 200));
                MainForm._AuroraNormData = AuroraTable(0);
                // Offsets were divided by the largest offset, 0 here.
                Field<CheckBox>(mf, "chkCalOverlay").Checked = true;
                // The overlay drew 2048 columns into any image, and a narrower one threw.
                Show(mf, Plain(64, 64, (x, y, c) => 200));
                Assert.Equal(200, Shown(mf).R);
                Field<CheckBox>(mf, "chkCalOverlay").Checked = false;
            }
        }

        [Fact]
        public void EditNormDataCancelKeepsAndOkCommits()
        {
            using (var mf = Start())
            {
                MainForm._AuroraNormData = AuroraTable(10);
                Action<Edit_AuroraNormDlg, string> edit = (f, button) =>
                {
                    Field<NumericUpDown>(f, "numColumn").Value = 5;
                    Field<NumericUpDown>(f, "numColOffset1").Value = 7;
                    Field<Button>(f, button).PerformClick();
                };

                AnswerOnce<Edit_AuroraNormDlg>(f => edit(f, "btnCancel"));
                Click(mf, "btnEditCal_Click");
                Assert.Equal(10, MainForm._AuroraNormData.ColumnOffset[0, 5, 0]);

                AnswerOnce<Edit_AuroraNormDlg>(f => edit(f, "btnOk"));
                Click(mf, "btnEditCal_Click");
                Assert.Equal(-7, MainForm._AuroraNormData.ColumnOffset[0, 5, 0]);
                Assert.Equal(10, MainForm._AuroraNormData.ColumnOffset[0, 6, 0]);
            }
        }

        [Fact]
        public void PhxNormEditorKeepsFirstColumnAndStaysInsideTable()
        {
            using (var mf = Start())
            {
                MainForm._PhxNormData.bPerPixelCalIsIdentity = false;
                decimal last600 = 0;
                AnswerOnce<Edit_PhxNormDataDlg>(f =>
                {
                    // Edits to the column shown first were dropped on the first column change.
                    Field<NumericUpDown>(f, "numColOffset1").Value = 77;
                    Field<NumericUpDown>(f, "numColumn").Value = 1;
                    // At 600 DPI the last column offered was one past the table.
                    Field<ComboBox>(f, "comboResMode").SelectedIndex = 3;
                    last600 = Field<NumericUpDown>(f, "numColumn").Maximum;
                    Field<Button>(f, "btnOK").PerformClick();
                });
                Click(mf, "btnEditCal_Click");
                Assert.Equal(77, MainForm._PhxNormData.ColumnOffset[28, 0, 0, 0]);
                Assert.Equal(MainForm._PhxNormData.TableSize[31] - 1, last600);
            }
        }

        [Fact]
        public void PhxNormEditorOkWithABadFieldCommitsNothing()
        {
            using (var mf = Start())
            {
                MainForm._PhxNormData.bPerPixelCalIsIdentity = false;
                MainForm.PhxNormalizationData before = MainForm._PhxNormData;
                AnswerOnce<Edit_PhxNormDataDlg>(f =>
                {
                    Field<TextBox>(f, "txtOffset1").Text = "123";
                    Field<TextBox>(f, "txtGain1").Text = "";
                    // OK said "calibration not changed" and then committed the half-written copy.
                    Field<Button>(f, "btnOK").PerformClick();
                    Field<Button>(f, "btnClose").PerformClick();
                });
                Click(mf, "btnEditCal_Click");
                Assert.Single(boxes);
                Assert.Same(before, MainForm._PhxNormData);
            }
        }

        [Fact]
        public void BuildCalibrationFromAuroraSheet()
        {
            using (var mf = Start())
            {
                Show(mf, AuroraHead(1, x => 200), AuroraHead(2, x => 200));
                Click(mf, "BtnbuildCal_Click");

                MainForm.AuroraNormData n = MainForm._AuroraNormData;
                Assert.False(n.IsCalIdentity());
                Assert.Equal(10, n.ColumnOffset[1, 2047, 3]);
                Assert.Equal((int)(1000 * 255 * 0.863 / 190), n.ColumnGainOMR[1, 2047, 3]);
                Assert.Equal((int)(1000 * 255 * 0.98 / 190), n.ColumnGainIMG[0, 0, 0]);
            }
        }

        [Fact]
        public void BuildCalibrationAveragesBadColumnsAndRefusesAHalfSheet()
        {
            // As the Calibratei1500c start leaves it: no stream list, so the stream on view stays
            // the empty one; its ChanDef was read in place of the sheet's (NullReferenceException).
            using (var mf = new MainForm())
            {
                // A smudge over columns 500-509: they used to get half the average gain, and their
                // image gain kept the reset value.
                Show(mf, AuroraHead(1, x => x >= 500 && x < 510 ? 60 : 200), AuroraHead(2, x => 200));
                Click(mf, "BtnbuildCal_Click");
                Assert.Equal((int)(1000 * 255 * 0.863 / 190), MainForm._AuroraNormData.ColumnGainOMR[0, 505, 2]);
                Assert.Equal((int)(1000 * 255 * 0.98 / 190), MainForm._AuroraNormData.ColumnGainIMG[0, 505, 2]);

                // Paper under only 1100 of 2048 columns: it used to pass, checked against 80% of
                // the window's width with every column counted twice.
                Show(mf, AuroraHead(1, x => x < 1100 ? 200 : 30), AuroraHead(2, x => 200));
                Click(mf, "BtnbuildCal_Click");
                Assert.Equal(new[] { "", "Unable to build calibration" }, boxes);
                Assert.Equal((int)(1000 * 255 * 0.98 / 190), MainForm._AuroraNormData.ColumnGainIMG[0, 1500, 0]);
            }
        }

        [Fact]
        public void MeasurementsHeadCopyClose()
        {
            using (var mf = Start())
            {
                // 12 groups of 100 columns; group g alternates rows between 50+10g and 70+10g.
                Show(mf, Plain(1200, 600, (x, y, c) => 50 + 10 * ((Math.Max(x, 1) - 1) / 100) + (y % 2) * 20));
                string[] lines = null;
                AnswerOnce<Measurements>(f =>
                {
                    Field<Button>(f, "MeasureHead").PerformClick();
                    lines = Field<ListBox>(f, "MeasurementsText").Items.Cast<object>().Select(o => o.ToString()).ToArray();
                    Field<Button>(f, "Copy").PerformClick();
                    Field<Button>(f, "CloseButton").PerformClick();
                });
                Click(mf, "Measure_Click");

                // Groups after the first were divided by one column too many and showed a running
                // average value.
                Assert.Contains("Element 2 Channel 1 Avg Range 20.0, Avg Value 70.0", lines);
                Assert.Contains("Element 12 Channel 3 Avg Range 20.0, Avg Value 170.0", lines);
                Assert.Equal("Overall Avg Range 20.0, overall Avg 115.0", lines.Last());
                Assert.Contains(lines[1], Clipboard.GetText());
            }
        }

        [Fact]
        public void CopyBeforeAnyMeasurementKeepsTheProgramRunning()
        {
            // Copy handed the clipboard empty text, which threw and ended the program.
            MainForm.StreamData s = Plain(10, 10, (x, y, c) => 0);
            using (var m = new Measurements(ref s))
                Click(m, "Copy_Click");
        }

        [Fact]
        public void LinearityStopsAtTheBottomEdge()
        {
            // Lines every 0.1" (24 rows at 240 dpi) running to the bottom edge: reading the row
            // below the last one threw IndexOutOfRangeException.
            MainForm.StreamData s = Plain(600, 1000, (x, y, c) => y < 40 || (y >= 100 && (y - 100) % 24 < 3) ? 10 : 220);
            using (var m = new Measurements(ref s))
            {
                Click(m, "Linearity_Click");
                Assert.Equal("Line 38:\t988px\tDelta 24\tDelta-T 0", Field<ListBox>(m, "MeasurementsText").Items.Cast<object>().Last());
            }
        }
    }
}
