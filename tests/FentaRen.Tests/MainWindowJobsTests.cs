/*
 * Drives the main window through its own event handlers and checks what a user would see or get
 * back: loaded images and raw files, saved TIFFs, stream sets, settings files, processing sliders,
 * channel picks, zoom and the pixel read-out. Each test builds a fresh MainForm over a private
 * temp folder; the helpers reach private fields and handlers by reflection. Click points the saved
 * dialog folders at that folder and arms a timer that fills in the file dialog the handler opens.
 * Stream builds synthetic frames, and Transfer hands them in as the scanner dialogs do. Results
 * are read back from the raw data, the processed array and the view bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static FentaRen.Tests.Reflect;

namespace FentaRen.Tests
{
    // Loading, saving, processing and viewing in the main window, run through its handlers. A
    // file dialog a handler opens is answered by a timer the way a user fills it in; MainForm
    // keeps its streams in static fields, so these tests share one collection.
    [Collection("MainForm")]
    public class MainWindowJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under the
        /// temp path, and Dispose deletes it with everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "mwj" + Guid.NewGuid().ToString("N"));
        readonly MainForm f;
        /// <summary>
        /// Settings keys for the folders the file dialogs open in; Click points each at the test
        /// folder for one handler call and then puts the user's value back.
        /// </summary>
        static readonly string[] folders = { "SettingsPath", "RAWPath", "ImagePath" };
        readonly Properties.Settings settings = Properties.Settings.Default;
        string unexpected;

        public MainWindowJobsTests()
        {
            Directory.CreateDirectory(dir);
            f = new MainForm();
            // Without this call, the stream drop-down is not set up before a test transfers or
            // loads anything.
            Run("ResetStreamDroplist");     // as MainForm_Load does
        }

        public void Dispose()
        {
            f.Dispose();
            Directory.Delete(dir, true);
        }

        T Get<T>(string name) { return Field<T>(f, name); }

        /// <summary>
        /// Reflect.Call picks the first method with this name and this number of parameters, so
        /// handlers are called as (sender, EventArgs).
        /// </summary>
        void Run(string name, params object[] args) { Call(f, name, args); }

        // Clicks a button's handler; with a path, the file dialog it opens gets that name and filter.
        void Click(string handler, string path = null, int filter = 1)
        {
            // The file dialogs start in the test folder, as after a first use; the user's folders are kept.
            object[] kept = folders.Select(k => settings[k]).ToArray();
            // The keys are set only after every old value has been read, so the finally block can
            // put them all back.
            foreach (string k in folders)
                settings[k] = dir;
            // The timer has to be running before the handler is called, since the handler blocks
            // inside the modal dialog until the timer's tick answers it.
            var t = path == null ? null : Answer(path, filter);
            try
            {
                // The sender is null; these handlers are invoked directly rather than through a
                // real button.
                Run(handler, null, EventArgs.Empty);
            }
            finally
            {
                // Disposing the timer here stops it from answering a dialog opened by a later
                // call.
                if (t != null)
                    t.Dispose();
                // The folders are restored even when the handler throws, so a failing test does
                // not leave the user's saved paths pointing at a deleted temp folder.
                for (int i = 0; i < folders.Length; i++)
                    settings[folders[i]] = kept[i];
            }
            // A second modal dialog is recorded by the timer as unexpected, so any error box turns
            // into a failure here instead of a hang.
            Assert.Null(unexpected);
        }

        System.Windows.Forms.Timer Answer(string path, int filter)
        {
            // Only the first modal dialog is filled in; any dialog after it takes the branch
            // below.
            bool answered = false;
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                // The file dialog is found as the open modal form that is not the main window.
                // Until it appears, each tick simply returns.
                Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && !(x is MainForm));
                if (d == null)
                    return;
                if (answered)
                {
                    // Any later dialog is an error box: note it and close it so the test does not hang.
                    unexpected = d.Text;
                    t.Dispose();
                    d.Close();
                    return;
                }
                answered = true;
                // Only controls of exactly type ComboBox are kept, which leaves out derived combo
                // types. The DropDownList box is the file-type filter and the DropDown box is the
                // file name.
                var boxes = All(d).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToList();
                // The filter argument counts from 1, like FileDialog.FilterIndex, so filter 2
                // selects the second entry.
                boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = filter - 1;
                boxes.First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)d.AcceptButton).PerformClick();
            };
            t.Start();
            return t;
        }

        /// <summary>
        /// Builds a frame of w by h pixels with the four channel picks and bit depth given. Every
        /// allocated channel of every pixel gets px(x, y, c).
        /// </summary>
        static MainForm.StreamData Stream(string name, byte c1, byte c2, byte c3, byte c4, byte bits, short w, short h, Func<int, int, int, int> px)
        {
            var s = new MainForm.StreamData();
            // Allocate takes the height before the width, the reverse of this helper's own
            // arguments.
            s.Allocate(c1, c2, c3, c4, bits, h, w);
            s.StreamName = name;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    for (int c = 0; c < s.numChansAllocated; c++)
                        s.RawHeadData[x, y, c] = (ushort)px(x, y, c);
            return s;
        }

        // Hands streams to the main window the way the scanner dialogs do.
        void Transfer(params MainForm.StreamData[] s) { f.TransferScannerDataToMain(ref s); }

        /// <summary>
        /// Reads the colour shown at a pixel of the processed view bitmap, as ARGB, so it compares
        /// with Rgb.
        /// </summary>
        int Shown(int x, int y) { return ((Bitmap)Get<Image>("_MainProcessedImage")).GetPixel(x, y).ToArgb(); }

        static int Rgb(int r, int g, int b) { return Color.FromArgb(r, g, b).ToArgb(); }

        ushort[] Processed(int x, int y)
        {
            var p = Get<ushort[,,]>("ProcessedHeadData");
            // Returns every channel of one processed pixel, so an assertion checks them all at
            // once.
            return Enumerable.Range(0, p.GetLength(2)).Select(c => p[x, y, c]).ToArray();
        }

        /// <summary>
        /// Flattens a ushort array into its bytes in memory order and returns them as one Base64
        /// string. One string compare then checks every sample.
        /// </summary>
        static string Bytes(ushort[,,] a)
        {
            var b = new byte[a.Length * 2];
            Buffer.BlockCopy(a, 0, b, 0, b.Length);
            return Convert.ToBase64String(b);
        }

        [Fact]
        public void LoadImageShowsIt()
        {
            string png = Path.Combine(dir, "a.png");
            using (var b = new Bitmap(4, 2))
            {
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 2; y++)
                        b.SetPixel(x, y, x < 2 ? Color.Red : Color.FromArgb(70, 200, 130));
                b.Save(png, ImageFormat.Png);
            }
            Click("btnLoadImage_Click", png);

            Assert.Equal(png, Get<ComboBox>("comboStreamList").Text);
            // Pixel (3, 1) lies in the right half, where x is 2 or more, so it holds (70, 200,
            // 130).
            Assert.Equal(new ushort[] { 70, 200, 130 }, Enumerable.Range(0, 3).Select(c => MainForm._CurrentStreamData.RawHeadData[3, 1, c]));
            Assert.Equal(Rgb(70, 200, 130), Shown(3, 1));
            // Mono gives a new Bitmap resolution 0; copying it onto the view bitmap threw, so nothing was shown.
            Assert.NotNull(Get<PictureBox>("picImage").Image);
        }

        [Fact]
        public void RawFilesLoadAndSaveBackTheSame()
        {
            // Sapera/Dalsa: no header, 2048 x 2700, each row 2048 interleaved B,G,R bytes and then 2048 IR bytes.
            string sap = Path.Combine(dir, "s.raw"), phx = Path.Combine(dir, "p.RAW");
            // Each row is 2048 × 3 BGR bytes plus 2048 IR bytes, 8192 in all. Row 9 therefore
            // starts at byte 9 × 8192, and its IR plane starts 6144 bytes further on.
            var bytes = new byte[2048 * 2700 * 4];
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(sap, bytes);
            // Filter 2 picks the headerless Sapera reading. The later loads of the .RAW file use
            // filter 1.
            Click("btnLoadRaw_Click", sap, 2);
            var s = MainForm._CurrentStreamData;
            Assert.Equal(new[] { 2048, 2700, 4 }, new[] { (int)s.Width, (int)s.Height, s.numChansAllocated });
            // Byte 2 of a BGR triple is red, so channel 0 of x = 2047 is the third byte of that
            // pixel. Channel 2 is its first byte.
            Assert.Equal(bytes[9 * 8192 + 2047 * 3 + 2], s.RawHeadData[2047, 9, 0]);
            Assert.Equal(bytes[9 * 8192 + 2047 * 3], s.RawHeadData[2047, 9, 2]);
            Assert.Equal(bytes[9 * 8192 + 6144 + 2047], s.RawHeadData[2047, 9, 3]);

            ushort[,,] raw = (ushort[,,])s.RawHeadData.Clone();
            Click("btnSaveRaw_Click", phx);
            // The saved file is the same pixel bytes plus an 18-byte header, the same length as
            // the header written by hand in the last test.
            Assert.Equal(18 + bytes.Length, new FileInfo(phx).Length);
            Click("btnLoadRaw_Click", phx);
            // The PHX2 reader wrote a ramp over the last column of every row, so a saved file came back changed.
            Assert.Equal(Bytes(raw), Bytes(MainForm._CurrentStreamData.RawHeadData));
        }

        [Fact]
        public void SaveImageWritesTheProcessedTiff()
        {
            // Channels hold 60, 120, 180 and 240 in a 3 × 2 frame. Shift 20 on channel 1 makes red
            // 80, giving (80, 120, 180). Red-only display repeats 80 in all three.
            Transfer(Stream("s", 1, 2, 3, 4, 8, 3, 2, (x, y, c) => 60 * (c + 1)));
            Get<TrackBar>("trackShift1").Value = 20;
            string rgb = Path.Combine(dir, "rgb.tif"), red = Path.Combine(dir, "red.tif");
            Click("btnSaveImage_Click", rgb);
            Get<CheckBox>("chkRedDisplay").Checked = true;
            // With all three picks on one channel the image is 8bpp, which libgdiplus could not write as TIFF.
            Click("btnSaveImage_Click", red);

            using (var b = new Bitmap(rgb))
                Assert.Equal(Rgb(80, 120, 180), b.GetPixel(2, 1).ToArgb());
            using (var b = new Bitmap(red))
                Assert.Equal(Rgb(80, 80, 80), b.GetPixel(2, 1).ToArgb());
        }

        [Fact]
        public void StreamSetSavesLoadsAndPicks()
        {
            // Stream B is 16-bit and 5 × 4. At x = 4 its value is 36000, and 36000 / 65535 × 255 ≈
            // 140.1 gives the grey 140 checked below.
            Transfer(Stream("A", 1, 2, 3, 0, 8, 3, 2, (x, y, c) => 100), Stream("B", 4, 0, 0, 0, 16, 5, 4, (x, y, c) => 9000 * x));
            string set = Path.Combine(dir, "s.PHXStream");
            Click("btnSaveStreams_Click", set);
            // Replacing the list with three one-pixel streams shows that loading the set swaps the
            // list contents rather than adding to it.
            Transfer(Stream("X", 1, 0, 0, 0, 8, 1, 1, (x, y, c) => 1), Stream("Y", 1, 0, 0, 0, 8, 1, 1, (x, y, c) => 1), Stream("Z", 1, 0, 0, 0, 8, 1, 1, (x, y, c) => 1));
            var list = Get<ComboBox>("comboStreamList");
            Assert.Equal(3, list.Items.Count);

            Click("btnLoadStreams_Click", set);
            Assert.Equal(new[] { "A", "B" }, list.Items.Cast<string>());
            list.SelectedIndex = 1;
            Assert.Equal("B", MainForm._CurrentStreamData.StreamName);
            Assert.Equal(36000, MainForm._CurrentStreamData.RawHeadData[4, 3, 0]);
            Assert.Equal(Rgb(140, 140, 140), Shown(4, 3));
        }

        [Fact]
        public void ProcessingAndSettingsFile()
        {
            // Raw channels are 255, 57 and 96. Shift −100 gives 155, gain 200 doubles 57 to 114,
            // and gamma 200 turns 96 into 156.
            Transfer(Stream("s", 1, 2, 3, 0, 8, 2, 2, (x, y, c) => new[] { 255, 57, 96 }[c]));
            Get<TextBox>("txtboxShift1").Text = "-100";
            // The Leave handler is what applies a value typed into a text box, so the text alone
            // would change nothing.
            Run("txtboxShift1_Leave", null, EventArgs.Empty);
            Get<TrackBar>("trackGain2").Value = 200;
            Get<TextBox>("txtboxGamma3").Text = "200";
            Run("txtboxGamma3_Leave", null, EventArgs.Empty);
            Assert.Equal(new ushort[] { 155, 114, 156 }, Processed(1, 1));

            // While paused, the contrast change must leave the processed data as it was.
            // Unchecking the box recomputes it to (167, 108, 169).
            Get<CheckBox>("checkPauseRecalc").Checked = true;
            Get<TrackBar>("trackContrast").Value = 20;
            Assert.Equal(new ushort[] { 155, 114, 156 }, Processed(1, 1));
            Get<CheckBox>("checkPauseRecalc").Checked = false;
            Assert.Equal(new ushort[] { 167, 108, 169 }, Processed(1, 1));

            string file = Path.Combine(dir, "a.PHXSettings");
            Click("btnSaveSettings_Click", file);
            Click("btnReset_Click_1");
            Assert.Equal(0, Get<TrackBar>("trackShift1").Value);
            // After the reset, channels 0 and 2 return to the raw 255 and 96.
            Assert.Equal(new ushort[] { 255, 96 }, new[] { Processed(1, 1)[0], Processed(1, 1)[2] });
            Click("btnLoadSettings_Click", file);
            Assert.Equal(new ushort[] { 155, 114, 156 }, Processed(1, 1));
        }

        [Fact]
        public void ChannelPicksAndPresets()
        {
            // Channels hold 60, 120, 180 and 240. IR display puts 240 in all three. Picking index
            // 2 for channel 1 clears the IR box and shows 180 as red.
            Transfer(Stream("s", 1, 2, 3, 4, 8, 2, 2, (x, y, c) => 60 * (c + 1)));
            Assert.Equal(Rgb(60, 120, 180), Shown(1, 1));
            Get<CheckBox>("chkIRDisplay").Checked = true;
            Assert.Equal(Rgb(240, 240, 240), Shown(1, 1));
            Get<ComboBox>("Channel1Pick").SelectedIndex = 2;
            Assert.False(Get<CheckBox>("chkIRDisplay").Checked);
            Assert.Equal(Rgb(180, 240, 240), Shown(1, 1));
            Get<CheckBox>("chkRedDisplay").Checked = true;
            Assert.Equal(Rgb(60, 60, 60), Shown(1, 1));
            Get<CheckBox>("chkRGBDisplay").Checked = true;
            Assert.Equal(Rgb(60, 120, 180), Shown(1, 1));
        }

        [Fact]
        public void ZoomScrollReadoutAndHistograms()
        {
            // In a 400 × 300 frame that is green only, any pixel under the pointer reads as pure
            // green.
            Transfer(Stream("s", 1, 2, 3, 0, 8, 400, 300, (x, y, c) => c == 1 ? 255 : 0));
            Get<CheckBox>("ScaleWindow").Checked = false;
            // Zoom entry 15 is ten times, and the 400-pixel-wide frame then needs the horizontal
            // scroll bar.
            Get<ComboBox>("comboZoom").SelectedIndex = 15;
            Assert.Equal(10.0, Get<double>("_MainWinScaleFactor"));
            var h = Get<HScrollBar>("hScrollPic");
            Assert.True(h.Enabled);
            var pic = Get<PictureBox>("picImage");
            Image view = pic.Image;
            h.Value = 50;
            // Setting Value alone does not redraw, so the Scroll handler is called as the scroll
            // bar would call it.
            Run("hScrollPic_Scroll", null, new ScrollEventArgs(ScrollEventType.ThumbPosition, 50));
            // Every redraw left the view bitmap it replaced undisposed.
            Assert.Throws<ArgumentException>(() => view.Width);

            Cursor.Position = pic.PointToScreen(new Point(105, 5));
            // The pointer at view x = 105 with the scroll at 50 and zoom 10 maps to 50 + 105 / 10
            // = 60.5, which is read out as 60.
            Run("picImage_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 105, 5, 0));
            Assert.Equal("X Pos: 60", Get<Label>("lblCursorX").Text);
            // rgb2xyz takes (R, B, G) and the read-out passed (r, g, b): a green pixel showed blue's XYZ.
            Assert.Contains("X 35.76\tY 71.52\tZ 11.92", Get<string>("_LastTooltipStr"));
            var zoom = (Bitmap)Get<PictureBox>("picZoom").Image;
            Assert.Equal(Rgb(0, 255, 0), zoom.GetPixel(zoom.Width / 2, zoom.Height / 2 + 20).ToArgb());

            Get<CheckBox>("checkHistograms").Checked = true;
            // With histograms on, the view near its bottom edge is filled with WhiteSmoke.
            Assert.Equal(Color.WhiteSmoke.ToArgb(), ((Bitmap)pic.Image).GetPixel(30, pic.Height - 20).ToArgb());
        }

        [Fact]
        public void TooltipMapsSixBitPixelsToEightBit()
        {
            // A 6-bit frame with channels 10, 20 and 30 maps to 8 bits as value × 255 / 63,
            // truncated: 40, 80 and 121.
            Transfer(Stream("s", 1, 2, 3, 0, 6, 400, 300, (x, y, c) => 10 * (c + 1)));
            Get<CheckBox>("ScaleWindow").Checked = false;
            Get<ComboBox>("comboZoom").SelectedIndex = 15;
            var pic = Get<PictureBox>("picImage");
            Cursor.Position = pic.PointToScreen(new Point(105, 5));
            Run("picImage_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 105, 5, 0));
            // The 8-bit line divided by twice the bit count less one (11) in place of 63.
            Assert.Contains("R 40\tG 80\tB 121\t\t8bit", Get<string>("_LastTooltipStr"));
        }

        [Fact]
        public void RawLoadLeavesNoWaitTextBoxOverTheImage()
        {
            string phx = Path.Combine(dir, "red.RAW");
            using (var w = new BinaryWriter(File.Create(phx)))
            {
                // An 18-byte PHX2 header. The data after it is 30 rows, each of three 40-byte
                // planes, with only the first plane at 255.
                w.Write(new byte[] { (byte)'P', (byte)'H', (byte)'X', (byte)'2', 1, 2, 3, 0, 0, 0, 40, 0, 30, 0, 0, 0, 0, 0 });
                for (int y = 0; y < 30; y++)
                    for (int c = 0; c < 3; c++)
                        w.Write(Enumerable.Repeat((byte)(c == 0 ? 255 : 0), 40).ToArray());
            }
            // Moves the pointer to the top-left screen corner before the form is shown and the
            // screen is sampled.
            Cursor.Position = Point.Empty;
            // The form has to be on screen, because the check reads real screen pixels with
            // CopyFromScreen.
            f.Show();
            Get<CheckBox>("ScaleWindow").Checked = true;
            Click("btnLoadRaw_Click", phx);
            // Pumping messages lets the pending paints run before the screen is read.
            for (int i = 0; i < 5; i++)
                Application.DoEvents();

            // ClearWaitText invalidated the form instead of picImage, so the box stayed over the image.
            var pic = Get<PictureBox>("picImage");
            using (var b = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(b))
                    g.CopyFromScreen(pic.PointToScreen(new Point(pic.Width / 2, pic.Height / 4 + 5)), Point.Empty, b.Size);
                Assert.Equal(Rgb(255, 0, 0), b.GetPixel(0, 0).ToArgb());
            }
        }
    }
}
