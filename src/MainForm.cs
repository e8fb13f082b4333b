/*
 * Runs the main window that displays scanned image data. It resolves the normalization and
 * calibration file paths from the registry and user settings, keeps the display state (scale,
 * background, colour matrix, per-channel shift, gain, gamma and contrast) and renders the
 * processed image into the main and zoom picture boxes. UpdateMainImageFromRAWData rebuilds
 * _MainProcessedImage through RawDataToImage and hands off to ResetMainImageDisplay. That method
 * draws a scaled, scrolled and colour-adjusted view with optional histograms, then calls
 * UpdateMouseAndInfoDisplays, which maps the cursor into image coordinates stored in
 * _CurrentMousePos; UpdateZoomedImage centres its magnified view on that position. The drawing
 * paths all read the shared _CurrentStreamData, ProcessedHeadData and _HistoData, so these must
 * describe the same image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.ComponentModel;
using FentaRen.Properties;

namespace FentaRen
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Channel codes stored in each stream's ChanDef entries; 0 means the slot carries no
        /// channel. In DrawSingleHistogram a code picks pen (code − 1), so Red, Green and Blue draw
        /// in their own colours, IR in black and White in PapayaWhip, and
        /// UpdateMouseAndInfoDisplays reads a White channel as the red value.
        /// </summary>
        public const byte _ImageChanRed = 1;
        public const byte _ImageChanGreen = 2;
        public const byte _ImageChanBlue = 3;
        public const byte _ImageChanIR = 4;
        public const byte _ImageChanWhite = 5;
        public const byte _ImageChanNone = 0;

        public const int _Stream_Version = 1;

        /// <summary>
        /// Screen pixels per image pixel wanted in the zoom window; the constructor sets 20, and
        /// UpdateZoomedImage divides the zoom box size by it to choose how many source pixels to
        /// show.
        /// </summary>
        private double _ZoomWinScaleFactor;
        /// <summary>
        /// Screen pixels per image pixel in the main view, set by ResetMainImageDisplay from either
        /// a fit-to-window ratio or the zoom combo, and reused by UpdateMouseAndInfoDisplays to map
        /// the cursor back to image coordinates; values below 1.0 shrink the image.
        /// </summary>
        private double _MainWinScaleFactor;

        //file scope variables
        private Color _BackColor;
        /// <summary>
        /// Full-resolution rendered image produced by RawDataToImage; both views crop and scale
        /// from it, and null means there is nothing to draw.
        /// </summary>
        private Image _MainProcessedImage;
        /// <summary>
        /// True makes ResetMainImageDisplay fit the whole image into picImage; false uses the scale
        /// picked in comboZoom.
        /// </summary>
        private bool _AutoFitImage;

        /// <summary>
        /// Optional colour matrix applied through ImageAttributes when drawing both the main and
        /// the zoom view; null draws colours unchanged.
        /// </summary>
        private ColorMatrix _CurrentMatrix;

        /// <summary>
        /// When true, UpdateMainImageFromRAWData updates only the window title and skips rebuilding
        /// the image.
        /// </summary>
        private bool _StopProcessing;

        // This is the last position of the mouse.  Used in picImage_MouseMove.
        private Point _LastMousePos;
        
        // This is the current position of the mouse.  Used in UpdateMouseAndInfoDisplays
        private Point _CurrentMousePos;

        private bool _fDoNotUpdateData;

        public Display_Color_Manager _DisplayControlsForm;
        /// <summary>
        /// Static so the last tooltip text and snapped location survive between mouse updates; the
        /// tooltip is re-shown only when one of them changes, which keeps it from flickering on
        /// every move.
        /// </summary>
        private static Point _LastTooltipLoc;
        private static String _LastTooltipStr;
        private static Rectangle _LastTextArea;

        /// <summary>
        /// Histogram table: rows 0–255 are bin counts and row 256 holds the value each curve is
        /// scaled against; DrawHistograms reads processed channels from column 0 onward and raw
        /// channels from column 4 onward.
        /// </summary>
        public int[,] _HistoData = new int[257, 8];

        /// <summary>
        /// Processed sample values indexed as [x, y, channel], read at the cursor position to fill
        /// the channel labels and the tooltip.
        /// </summary>
        private static ushort[, ,] ProcessedHeadData;
        /// <summary>
        /// Per-channel settings for four channel slots; the constructor starts shift and contrast
        /// at 0 and gain and gamma at 100.
        /// </summary>
        private int[] _Shift = new int[4];
        private int[] _Gain = new int[4];
        private int[] _Gamma = new int[4];
        private int[] _Contrast = new int[4];

        private i700CScannerDlg _i700CScannerdlg; 
        private AuroraScannerDlg _AuroraScannerDlg;

        private SingleGlobalInstance systemMutex1;
        private SingleGlobalInstance systemMutex2;

        private IContainer components;
        private PictureBox picImage;
        private PictureBox picZoom;
        private Button btnLoadImage;
        private Button btnSelectColor;
        private CheckBox ScaleWindow;
        private VScrollBar vScrollPic;
        private HScrollBar hScrollPic;
        private Label PositionInfo;
        private ComboBox Channel1Pick;
        private ComboBox Channel2Pick;
        private ComboBox Channel3Pick;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btnLoadRaw;
        private Button btnSaveRaw;
        private Button btnSaveImage;
        private TrackBar trackShift1;
        private TrackBar trackShift2;
        private TrackBar trackShift3;
        private TrackBar trackShift4;
        private Label txtShift1;
        private System.Windows.Forms.Timer timerScan;
        private CheckBox checkHistograms;
        private TextBox txtboxShift1;
        private TextBox txtboxShift2;
        private Label label4;
        private TextBox txtboxShift3;
        private Label label5;
        private TextBox txtboxShift4;
        private Label label6;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox txtboxGain4;
        private Label label7;
        private TextBox txtboxGain3;
        private Label label8;
        private TextBox txtboxGain2;
        private Label label9;
        private TextBox txtboxGain1;
        private Label label10;
        private TrackBar trackGain4;
        private TrackBar trackGain3;
        private TrackBar trackGain2;
        private TrackBar trackGain1;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private Label txtColorWarn;
        private Label txtScale;
        private Label Channel4Txt;
        private Label Channel3Txt;
        private Label Channel2Txt;
        private Label Channel1Txt;
        private TrackBar trackGamma4;
        private TrackBar trackGamma3;
        private TrackBar trackGamma2;
        private TrackBar trackGamma1;
        private GroupBox groupBox5;
        private GroupBox groupBox6;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private TextBox txtboxGamma1;
        private TextBox txtboxGamma2;
        private TextBox txtboxGamma3;
        private TextBox txtboxGamma4;
        private Label label15;
        private ComboBox comboZoom;
        private ToolTip toolTip;
        private Button btnGeometry;
        private Button btnLoadCal;
        private Button btnSaveCal;
        private Button btnClearCal;
        private Label txtCalLoaded;
        private GroupBox groupBox7;
        private Label label16;
        private Label label17;
        private Label lblCursorX;
        private Label lblCursorY;
        private Button btnApplyCal;
        private TrackBar trackContrast;
        private TextBox textBoxContrast;
        private TextBox textBox1;
        private Label label18;
        private TextBox txtBoxContrast;
        private CheckBox checkPauseRecalc;
        private Button Measure;
        private Button btni700Scan;
        private Button btnSaveSettings;
        private Button btnLoadSettings;
        private Button btnReset;
        private GroupBox groupBox8;
        private Label label19;
        private ComboBox comboStreamList;
        private Button btnSaveStreams;
        private Button btnLoadStreams;
        private Button btnEditCal;
        private CheckBox chkDynamicCal;
        private Button btni1500Scan;
        private Label label20;
        private Button BtnbuildCal;
        private CheckBox chkCalOverlay;
        private CheckBox chkRGBDisplay;
        private CheckBox chkIRDisplay;
        private CheckBox chkRedDisplay;
        private Label label21;

        #region FileNames

        /// <summary>
        /// Plain accessor over the static _LoadedFileNameBase; nothing here checks the value.
        /// </summary>
        public static string NormAndCalLoadedBaseName
        {
            get { return _LoadedFileNameBase; }
            set { _LoadedFileNameBase = value; }
        }

        /// <summary>
        /// Builds root\model\name with the normalization extension. Example: with no registry
        /// value, an empty model setting and an empty last name, root is C:\Scanner, the model
        /// becomes iNSIGHT 700c, the name becomes that model plus NormCalBaseFilename700c, and the
        /// result is C:\Scanner\iNSIGHT 700c\ followed by that name with its extension replaced.
        /// Reading this property can write LastScannerModelAttached back into the settings object.
        /// </summary>
        public static string NormalizationFileName
        {
            get
            {
                // Root comes from the 32-bit registry view under HKLM, with C:\Scanner used when
                // the value or its key is absent.
                string strRoot = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Renvivik", "RootDirectory", @"C:\Scanner") as string ?? @"C:\Scanner";
                string LastName = Settings.Default.LastNormFileName;
                string strModel = Settings.Default.LastScannerModelAttached;
                if (string.IsNullOrWhiteSpace(strModel))
                {
                    // if empty then default to 700
                    strModel = "iNSIGHT 700c";
                }
                // The 1500c base name is chosen only when the stored model setting is exactly
                // "iNSIGHT 1500c"; any other value, including an empty one that was defaulted
                // above, gets the 700c base name.
                if (string.IsNullOrWhiteSpace(LastName))
                {
                    // If Last file name is empty, then check the model and set the file name anyway.
                    if (Settings.Default.LastScannerModelAttached == "iNSIGHT 1500c")
                    {
                        LastName = strModel + Settings.Default.NormCalBaseFilename1500c;
                    }
                    else
                    {
                        LastName = strModel + Settings.Default.NormCalBaseFilename700c;
                    }
                    // Writes the resolved model into the in-memory settings; LastNormFileName is
                    // not updated, so while it stays empty the name is rebuilt on every read.
                    Settings.Default.LastScannerModelAttached = strModel;
                }
                // ChangeExtension replaces whatever follows the last dot of the combined file
                // name, so a base name that already carries an extension loses it.
                return System.IO.Path.ChangeExtension(System.IO.Path.Combine(strRoot, strModel, LastName), Settings.Default.NormalizationFileExtension);
            }
        }

        public static string CalibrationFileName
        {
            // Every case-sensitive occurrence of "Normalization" anywhere in the full
            // normalization path, folder names included, becomes "Calibration" before the
            // extension is swapped; a path without that word keeps the same folder and name and
            // differs only in extension.
            get { return Path.ChangeExtension(NormalizationFileName.Replace("Normalization", "Calibration"), Settings.Default.CalibrationFileExtension); }
        }
 
        #endregion FileNames

        #region Constructor

        /// <summary>
        /// The stream slots are filled and _CurrentStreamData is pointed at slot 0 before
        /// InitializeComponent, so the current stream refers to an allocated object before the
        /// controls are created. Any exception is shown in a message box and the constructor
        /// returns normally, so the form can open with only part of this setup done.
        /// </summary>
        public MainForm()
        {
            try
            {
                for (int i = 0; i < _ScannerStreamData.Length; i++)
                    _ScannerStreamData[i] = new StreamData();
                _CurrentStreamData = _ScannerStreamData[0];

                InitializeComponent();

                _StopProcessing = false;
                _ZoomWinScaleFactor = 20;
                // Read after InitializeComponent, since picImage exists only from that point; the
                // designer's background colour becomes the starting display background.
                _BackColor = picImage.BackColor;
              
                _AutoFitImage = true;

                _MainWinScaleFactor = 1.0;

                // (-1, -1) marks that no earlier mouse position has been recorded.
                _LastMousePos.X = -1;
                _LastMousePos.Y = -1;
                
                picZoom.SizeMode = PictureBoxSizeMode.StretchImage;

                ScaleWindow.Checked = _AutoFitImage;

                // Each channel picker starts on a different entry: 0, 1 and 2.
                Channel1Pick.SelectedIndex = 0;
                Channel2Pick.SelectedIndex = 1;
                Channel3Pick.SelectedIndex = 2;
                checkPauseRecalc.Checked = false;

                _Shift[0] = _Shift[1] = _Shift[2] = _Shift[3] = 0;
                _Gain[0] = _Gain[1] = _Gain[2] = _Gain[3] = 100;
                _Gamma[0] = _Gamma[1] = _Gamma[2] = _Gamma[3] = 100;
                _Contrast[0] = _Contrast[1] = _Contrast[2] = _Contrast[3] = 0;
                
                // No colour matrix is applied until SetMatrix supplies one.
                _CurrentMatrix = null;

                // Created once here and kept in a public field for the life of the form; it
                // receives this form as its argument.
                _DisplayControlsForm = new Display_Color_Manager(this);

                picImage.SizeMode = PictureBoxSizeMode.CenterImage;

                ResetStreamBasedControls();
       
                _LastTooltipLoc.X = _LastTooltipLoc.Y = 0;
                _LastTooltipStr = "";

                _PhxNormData.Reset();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " In Mainform Constructor");
            }

        }
        #endregion
        
        /// <summary>
        /// Stores the matrix, sets the warning label from the caller's flag rather than from the
        /// matrix contents, and redraws the main view at once; UpdateZoomedImage uses the new
        /// matrix whenever it next runs.
        /// </summary>
        public void SetMatrix(ColorMatrix cm, bool fNonStandard)
        {
            _CurrentMatrix = cm;
            
            if (fNonStandard == true)
            {
                txtColorWarn.Text = "WARNING: Display Modified";
            }
            
            else
            {
                txtColorWarn.Text = "Standard Display Settings";
            }
            
            ResetMainImageDisplay();
        }

        /// <summary>
        /// Redraws so the new colour fills the margins around the image; ResetMainImageDisplay also
        /// copies it to both picture boxes.
        /// </summary>
        public void SetBackgroundColor(Color c)
        {
            _BackColor = c;
            ResetMainImageDisplay();
        }

        public Color GetBackgroundColor()
        {
            return _BackColor;
        }

        /// <summary>
        /// Draws onto the composed view bitmap after the image, so the panels sit in window
        /// coordinates and do not scroll or scale with the image: raw at 20 px from the left,
        /// processed at 300 px, both 10 px above picImage's bottom edge.
        /// </summary>
        private void DrawHistograms(Graphics bm)
        {
          
            if (checkHistograms.Checked == true)
            {
                DrawSingleHistogram(bm, 20, 10, 4, "RAW");
                DrawSingleHistogram(bm, 300, 10, 0, "Processed");
               
            }
        }

        /// <summary>
        /// Draws one 260×104 panel whose bottom lies BottomOffset pixels above picImage's bottom.
        /// Each defined channel's curve is scaled so row 256's value maps to 100 px; e.g. a bin
        /// count of 50 with a maximum of 200 is drawn 25 px above the baseline. Any exception ends
        /// the drawing silently, and the finally block releases the pens and the font.
        /// </summary>
        private void DrawSingleHistogram(Graphics bm, int LeftOffset, int BottomOffset, int HistoOffset, String sDescrip)
        {
            Pen[] _ChanPens = new Pen[5];
            Font lFont = new System.Drawing.Font("Arial", 10);

            try
            {
                int HistoHeight = 100;
                int HistoBottom = picImage.Height - BottomOffset;
               
                _ChanPens[0] = new Pen(Color.Red);
                _ChanPens[1] = new Pen(Color.Green);
                _ChanPens[2] = new Pen(Color.Blue);
                _ChanPens[3] = new Pen(Color.Black);
                _ChanPens[4] = new Pen(Color.PapayaWhip);
 
                Rectangle r = new Rectangle(LeftOffset, HistoBottom - (HistoHeight + 4), 256+4, HistoHeight + 4);

                bm.FillRectangle(Brushes.WhiteSmoke, r);

                bm.DrawLine(_ChanPens[3], LeftOffset + 1, HistoBottom - (HistoHeight + 1), LeftOffset + 1, HistoBottom - 1);
                bm.DrawLine(_ChanPens[3], LeftOffset + 1, HistoBottom - 1, LeftOffset + 256+1, HistoBottom - 1);

                bm.DrawString(sDescrip, lFont, Brushes.Black, new Point(LeftOffset+100, HistoBottom - HistoHeight));

                for (int ii = 0; ii < 5; ii++)
                {
                    // A ChanDef of 0 means no channel in that slot and no curve; otherwise the
                    // code minus one picks the pen colour.
                    if (_CurrentStreamData.ChanDef[ii] > 0)
                    {
                        double max = _HistoData[256, ii+HistoOffset];
                        
                        // 255 segments join bin jj to bin jj + 1, so bins 0 through 255 are all
                        // covered.
                        for (int jj = 0; jj < 255; jj++)
                        {
                            bm.DrawLine(_ChanPens[_CurrentStreamData.ChanDef[ii] - 1], jj + 2 + LeftOffset, HistoBottom - 2 - (int)((double)_HistoData[jj, ii+HistoOffset] / max * 100), jj + LeftOffset + 3, HistoBottom - 2 - (int)((double)_HistoData[jj + 1, ii+HistoOffset] / max * 100));
                        }
                    }
                }
            }
            catch 
            {
            }
            finally
            {
                for (int ii = 0; ii < 5; ii++)
                    _ChanPens[ii].Dispose();

                lFont.Dispose();
            }
        }

        /// <summary>
        /// Composes a view bitmap the size of picImage: pick the scale, centre the scaled image,
        /// size the scrollbars, draw with the colour matrix, overlay the histograms, swap the
        /// bitmap in and refresh the cursor readouts. With no image or an empty stream it only
        /// hides the scrollbars and leaves picImage.Image as it was.
        /// </summary>
        private void ResetMainImageDisplay()
        {
            if (_MainProcessedImage == null || _CurrentStreamData.Width == 0 || _CurrentStreamData.Height == 0)
            {
                hScrollPic.Enabled = false;
                vScrollPic.Enabled = false;
                vScrollPic.Hide();
                hScrollPic.Hide();
                return;
            }

            int x0, y0;     // Origin of displayed image inside picImage.
            int diw, dih;   // displayed image width/height
            double wscale;

            int imw = _MainProcessedImage.Width;
            int imh = _MainProcessedImage.Height;

            // update for background color
            picImage.BackColor = _BackColor;
            picZoom.BackColor = _BackColor;

            if (_AutoFitImage == false)
            {
                picImage.SizeMode = PictureBoxSizeMode.Normal;
                if (comboZoom.SelectedIndex == -1)
                    comboZoom.SelectedIndex = 9;
                // _fZoomVals is indexed by combo position, so its entries must follow the combo's
                // item order; index 9 is used when nothing is selected.
                _MainWinScaleFactor = _fZoomVals[this.comboZoom.SelectedIndex];
            }
            else
            {
                // Fit mode uses the smaller of the width and height ratios so the whole image
                // fits. Example: picImage 800×600 and an image of 2048×1000 give 0.390625 and 0.6,
                // so the scale is 0.390625.
                if ((1.0 * picImage.Width / imw) < (1.0 * picImage.Height / imh))
                    wscale = (1.0 * picImage.Width / imw);
                else
                    wscale = (1.0 * picImage.Height / imh);
                _MainWinScaleFactor = wscale;
            }

            // Despite the comment on their declaration, diw ends up as the displayed height (scale
            // × image height) and dih as the displayed width; the centring and the draw below use
            // them that way. Continuing the example, diw = 390 and dih = 800.
            diw = (int)(_MainWinScaleFactor * imh);
            dih = (int)(_MainWinScaleFactor * imw);

            // Centres the image when it is smaller than the box and pins it to the top or left
            // edge when larger; in the example y0 = (600 − 390) / 2 = 105 and x0 = 0.
            if (picImage.Height - diw < 0)
            {
                y0 = 0;
            }
            else
            {
                y0 = (picImage.Height - diw) / 2;
            }
            if (picImage.Width - dih < 0)
            {
                x0 = 0;
            }
            else
            {
                x0 = (picImage.Width - dih) / 2;
            }

            // Update srcRect here to account for scroll bars.
            Rectangle srcRect;
            // Viewport size in image pixels; e.g. at scale 2 an 800×600 box shows 400×300 image
            // pixels.
            srcRect = new Rectangle(0, 0, (int)((double)picImage.Width / _MainWinScaleFactor), (int)((double)picImage.Height / _MainWinScaleFactor));

            // The scroll range is the part of the image that does not fit, plus a margin of 10 ×
            // the whole-number scale; at scale 2 with a 2048-wide image and a 400-pixel viewport
            // the maximum is 1648 + 20 = 1668. Scales below 1 truncate to 0 and add no margin.
            hScrollPic.Maximum = Math.Max(0, _MainProcessedImage.Size.Width - srcRect.Width);
            if (hScrollPic.Maximum > 0)
            {
                hScrollPic.Maximum += (10 * (int)_MainWinScaleFactor);
                hScrollPic.Show();
                hScrollPic.Enabled = true;
                // The scroll value is in image pixels and moves the source origin.
                srcRect.Offset(hScrollPic.Value, 0);
            }
            else
            {
                hScrollPic.Enabled = false;
                hScrollPic.Hide();
            }

            vScrollPic.Maximum = Math.Max(0, _MainProcessedImage.Size.Height - srcRect.Height);
            if (vScrollPic.Maximum > 0)
            {
                vScrollPic.Maximum += (10 * (int)_MainWinScaleFactor);
                vScrollPic.Show();
                vScrollPic.Enabled = true;
                srcRect.Offset(0, vScrollPic.Value);
            }
            else
            {
                vScrollPic.Hide();
                vScrollPic.Enabled = false;
            }
            if (vScrollPic.Enabled || hScrollPic.Enabled)
            {
                picImage.SizeMode = PictureBoxSizeMode.Normal;
            }
            else
            {
                picImage.SizeMode = PictureBoxSizeMode.CenterImage;
            }

            // This will be the new image
            Bitmap im2 = new Bitmap(picImage.Width, picImage.Height, PixelFormat.Format24bppRgb);

            Graphics g = Graphics.FromImage(im2);
            g.Clear(_BackColor);

            // Enlarged pixels are drawn as sharp blocks with nearest neighbour so single sample
            // values stay distinguishable; reduced views use bicubic smoothing.
            if (_MainWinScaleFactor > 1.0)
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            }
            else
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            }

            ImageAttributes ia = new ImageAttributes();
            if (_CurrentMatrix != null)
            {
                ia.SetColorMatrix(_CurrentMatrix, ColorMatrixFlag.Default, ColorAdjustType.Default);
            }
            // Half offset puts pixel centres on half coordinates, so zoomed blocks are not shifted
            // by half a pixel.
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
            // The source rectangle starts at the scroll offset but keeps the full image size, so
            // the scale stays dih / imw while the drawn content begins at the scrolled position.
            g.DrawImage(_MainProcessedImage, new Rectangle(x0, y0, dih, diw), 
                                    srcRect.Left, srcRect.Top, imw, imh, GraphicsUnit.Pixel, ia);
            DrawHistograms(g);

            g.Dispose();
            ia.Dispose();
            // The view bitmap this one replaces is released.
            Image oldImage = picImage.Image;
            // The new bitmap is assigned before the old one is disposed, so the PictureBox never
            // holds a disposed image.
            picImage.Image = im2;
            if (oldImage != null)
                oldImage.Dispose();
            picImage.Refresh();

            // Called last because the cursor mapping there depends on the scale and scroll values
            // just set.
            UpdateMouseAndInfoDisplays();
        }

        //this portion of the pic_Mousemove subroutine is called from picimage, as well, so we break it out, then call it from either place.
        private void UpdateMouseAndInfoDisplays()
        {
            // Converts the screen cursor to image coordinates and refreshes the position text,
            // channel labels, pixel tooltip, scale line and calibration status. If reading the
            // cursor fails, the client point stays (0,0); any later exception is swallowed, so
            // labels already written keep their new text and the rest keep their old text.
            Point lCurMousePosInClient = new Point(0,0);
            try
            {
                lCurMousePosInClient = picImage.PointToClient(Control.MousePosition);
            }
            catch (Exception )
            {
            }

            Point lCurMousePos = new Point(0,0);
            Point offset = new Point(0,0);

            try
            {
                if (_MainProcessedImage != null)
                {
                    // Mapping: divide by the scale, add the scroll value, subtract the centring
                    // margin converted to image pixels. Example: scale 0.5 with a 1000×800 image
                    // in an 800×600 box gives margins 150 and 100; a cursor at client (400,300)
                    // maps to (800,600) − (300,200) = (500,400), the image centre. With no
                    // processed image the position stays (0,0).
                    offset.X = Math.Max(0, (int)((picImage.Width - (_MainProcessedImage.Width * _MainWinScaleFactor)) / 2));
                    offset.Y = Math.Max(0, (int)((picImage.Height - (_MainProcessedImage.Height * _MainWinScaleFactor)) / 2));
                    if (hScrollPic.Enabled == true)
                    {
                        lCurMousePos.X = (int)((double)lCurMousePosInClient.X / _MainWinScaleFactor + hScrollPic.Value);
                    }
                    else
                    {
                        lCurMousePos.X = (int)((double)lCurMousePosInClient.X / _MainWinScaleFactor);
                    }
                    if (vScrollPic.Enabled == true)
                        lCurMousePos.Y = (int)((double)lCurMousePosInClient.Y / _MainWinScaleFactor + vScrollPic.Value);
                    else
                        lCurMousePos.Y = (int)((double)lCurMousePosInClient.Y / _MainWinScaleFactor);
                    lCurMousePos.X -= (int)((double)offset.X / _MainWinScaleFactor);
                    lCurMousePos.Y -= (int)((double)offset.Y / _MainWinScaleFactor);
                }
                _CurrentMousePos = lCurMousePos;
                // Both tests are needed below: the image bounds reject points in the margins or
                // past the image edge, and the client bounds reject a cursor outside the control.
                bool fMouseInImageWindow = false;

                // Make sure the mouse is in the picImage
                if (  _CurrentMousePos.X < _CurrentStreamData.Width &&
                      _CurrentMousePos.Y < _CurrentStreamData.Height &&
                      _CurrentMousePos.X >= 0 && _CurrentMousePos.Y >= 0 &&
                      lCurMousePosInClient.X < picImage.Width &&
                      lCurMousePosInClient.Y < picImage.Height &&
                      lCurMousePosInClient.X >= 0 && lCurMousePosInClient.Y >= 0
                   )
                {
                    fMouseInImageWindow = true;
                }

                string s;
                if (fMouseInImageWindow == true)
                {

                    //Write Position
                    s = string.Format("Position: X={0} Y={1} Width={2} Height={3}",
                         _CurrentMousePos.X, _CurrentMousePos.Y, _CurrentStreamData.Width, _CurrentStreamData.Height);
                    PositionInfo.Text = s;

                    lblCursorX.Text = string.Format("X Pos: {0}", _CurrentMousePos.X);
                    lblCursorY.Text = string.Format("Y Pos: {0}", _CurrentMousePos.Y);
                   
                    // Write channel data at the mouse position
                    ushort r, g, b, ir;

                    ushort[] cAll = new ushort[4]; 
                    r = g = b = ir = 0;

                    // For each allocated channel, the ChanDef code decides which of r, g, b and ir
                    // receives its processed value; White fills r, a later slot with the same code
                    // overwrites an earlier one, and code 0 feeds none of them.
                    for (int index = 0; index < _CurrentStreamData.numChansAllocated; index++)
                    {
                        if ((_CurrentStreamData.ChanDef[index] == MainForm._ImageChanRed) || (_CurrentStreamData.ChanDef[index] == MainForm._ImageChanWhite))
                        {
                            r = ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, index];
                        }
                        if (_CurrentStreamData.ChanDef[index] == MainForm._ImageChanGreen)
                        {
                            g = ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, index];
                        }
                        if (_CurrentStreamData.ChanDef[index] == MainForm._ImageChanBlue)
                        {
                            b = ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, index];
                        }
                        if (_CurrentStreamData.ChanDef[index] == MainForm._ImageChanIR)
                        {
                            ir = ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, index];
                        }
                        cAll[index] = ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, index];

                    }
                    // Labels show raw / processed for each of the first four allocated channels;
                    // labels for channels not allocated keep their previous text.
                    if (_CurrentStreamData.numChansAllocated > 0)
                    {
                        s = string.Format("Ch 1: {0} / {1} ({2})",
                                _CurrentStreamData.RawHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 0],
                                ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 0] , _CurrentStreamData.ChanName(0));
                        
                        Channel1Txt.Text = s;
                    }
                    if (_CurrentStreamData.numChansAllocated > 1)
                    {
                        s = string.Format("Ch 2: {0} / {1} ({2})",
                                _CurrentStreamData.RawHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 1],
                                ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 1] , _CurrentStreamData.ChanName(1));
                        Channel2Txt.Text = s;
                    }
                    if (_CurrentStreamData.numChansAllocated > 2)
                    {
                        s = string.Format("Ch 3: {0} / {1} ({2})",
                                _CurrentStreamData.RawHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 2],
                                ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 2],  _CurrentStreamData.ChanName(2));
                        Channel3Txt.Text = s;
                    }
                    if (_CurrentStreamData.numChansAllocated > 3)
                    {
                        s = string.Format("Ch 4: {0} / {1} ({2})",
                                _CurrentStreamData.RawHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 3],
                                ProcessedHeadData[_CurrentMousePos.X, _CurrentMousePos.Y, 3] , _CurrentStreamData.ChanName(3));
                        Channel4Txt.Text = s;
                    }

                    // Go ahead and make a quick tooltip.  It'd be faster to do outside, but
                    // who cares really.
                    double X, Y, Z, L, A, B;

                    // The processed values and the stream's significant bit count go to rgb2xyz,
                    // whose XYZ result feeds xyz2lab for the tooltip.
                    rgb2xyz(r, b, g, _CurrentStreamData.bitsSig, out X, out Y, out Z);
                    xyz2lab(X, Y, Z, out L, out A, out B);

                    Point p = picImage.PointToClient(Control.MousePosition);
                    // snap tooltip to a 20 pixel grid
                    p.X = ((p.X + 25) / 20) * 20;
                    // Adds 25 and then rounds down to a multiple of 20, so the tip sits below and
                    // right of the cursor and only jumps every 20 pixels; e.g. x = 37 gives 62,
                    // then 60.
                    p.Y = ((p.Y + 25) / 20) * 20;

                    // Highest value at the stream's bit depth, e.g. 4095 for 12 bits, passed to
                    // MapTo8BitSpace.
                    double fullScale = (1 << _CurrentStreamData.bitsSig) - 1;

                    String tipString = ""; 
                    // The native-depth line is only added when it would differ from the 8-bit
                    // line.
                    if (_CurrentStreamData.bitsSig != 8)
                    {
                        tipString = string.Format("R {0}\tG {1}\tB {2}\t\t{3}bit\n", r, g, b, _CurrentStreamData.bitsSig);
                    }

                    tipString += string.Format("R {0}\tG {1}\tB {2}\t\t8bit\nX {3,0:0.00}\tY {4,0:0.00}\tZ {5,0:0.00}\nL {6,0:0.00}\tA {7,0:0.00}\tB {8,0:0.00}\t\t(CIE D65)",
                            MapTo8BitSpace(r, _CurrentStreamData.bitsSig, fullScale),
                            MapTo8BitSpace(g, _CurrentStreamData.bitsSig, fullScale),
                            MapTo8BitSpace(b, _CurrentStreamData.bitsSig, fullScale), X, Y, Z, L, A, B);

                    // Per-column calibration detail appears only for 2048-wide images with a
                    // non-identity Aurora table; HeadNum is used 1-based, the offset is shown
                    // negated and the gain value is divided by 1000.
                    if (_AuroraNormData.IsCalIdentity() == false && _CurrentStreamData.Width == 2048)
                    {
                        tipString += string.Format("\nCalibration Information");
                        for (int index = 0; index < 4; index++)
                        {
                            if (_CurrentStreamData.ChanDef[index] > 0)
                            {
                                int colOffset = -_AuroraNormData.ColumnOffset[_CurrentStreamData.HeadNum - 1, _CurrentMousePos.X, index];
                                double gainPCT = _AuroraNormData.ColumnGainOMR[_CurrentStreamData.HeadNum - 1, _CurrentMousePos.X, index] / 1000.0;

                                tipString += string.Format("\n{0}:\tOffset {1,0:0}\tGain {2,0:0.00}%\t",
                                        _CurrentStreamData.ChanName(index),  colOffset,  gainPCT);
                            }
                        }
                    }
                    tipString += string.Format("\nColumn Summary Information");
                    // Column summaries come from BuildColumnInformation for the cursor's column;
                    // it returns the paper average before the black average, while the text lists
                    // BlkA before PprA.
                    for (int index = 0; index < 4; index++)
                    {
                        if (_CurrentStreamData.ChanDef[index] > 0)
                        {
                            int minDR, maxDR, blkAvgDR, pprAvgDR;
                            BuildColumnInformation(_CurrentMousePos.X, index, out minDR, out maxDR, out pprAvgDR, out blkAvgDR);
                            tipString += string.Format("\n{0}:\tMin {1}\tMax {2}\tBlkA {3,0:0}\tPprA {4,0:0}", _CurrentStreamData.ChanName(index), minDR, maxDR, 
                                blkAvgDR, pprAvgDR);
                        }
                    }
                // Holding Shift hides the tooltip instead of updating it.
                if ((ModifierKeys & Keys.Shift) != 0)
                    {
                        toolTip.Hide(picImage);
                    }
                    else
                    {
                        if ((tipString != _LastTooltipStr) || (p != _LastTooltipLoc))
                        {
                            toolTip.ToolTipTitle = string.Format("Pos {0},{1} - Post-Processed Pixel Information", _CurrentMousePos.X, _CurrentMousePos.Y);
                            // 360000 ms keeps the tip up for six minutes unless it is replaced or
                            // hidden sooner.
                            toolTip.Show(tipString, picImage, p.X, p.Y, 360000);
                            _LastTooltipStr = tipString;
                            _LastTooltipLoc = p;
                        }
                    }
                }
                else
                {

                    // Outside the image the labels show underscores, but the channel names still
                    // come from the current stream.
                    if (_CurrentStreamData.Width == 0 || _CurrentStreamData.Height == 0)
                    {
                        s = string.Format("Position: (No Image)");
                    }
                    else
                    {
                        s = string.Format("Position: X=__ Y=__ Width={0} Height={1}",
                        _CurrentStreamData.Width, _CurrentStreamData.Height);
                    }

                    PositionInfo.Text = s;

                    lblCursorX.Text = string.Format("X Pos: __");
                    lblCursorY.Text = string.Format("Y Pos: __");

                    // Write channel data at the mouse position

                    s = string.Format("Ch 1: __ / __ ({0})", _CurrentStreamData.ChanName(0));
                    Channel1Txt.Text = s;
                    s = string.Format("Ch 2: __ / __ ({0})", _CurrentStreamData.ChanName(1));
                    Channel2Txt.Text = s;
                    s = string.Format("Ch 3: __ / __ ({0})", _CurrentStreamData.ChanName(2));
                    Channel3Txt.Text = s;
                    s = string.Format("Ch 4: __ / __ ({0})", _CurrentStreamData.ChanName(3));
                    Channel4Txt.Text = s;
                    toolTip.Hide(picImage);
                }


                //Update Scale Information
                s = string.Format("Stream Data Range: {0} - {1} ({2} bit)", 0, (1 << _CurrentStreamData.bitsSig) - 1, _CurrentStreamData.bitsSig);
                txtScale.Text = s;

                // Aurora data, labelled i1500c, takes precedence over Phx data, labelled i700c;
                // calibration counts as valid only for 2048-wide images and as applied only when
                // the dynamic calibration box is ticked.
                if (_AuroraNormData.IsCalIdentity() && _PhxNormData.IsCalIdentity())
                {
                    s = "No calibration data loaded";
                }
                else
                {
                    if ( !_AuroraNormData.IsCalIdentity() )
                    {
                        s = "i1500c ";
                    }
                    else
                    {
                        s = "i700c ";
                    }

                    if ( _CurrentStreamData.Width == 0 )
                    {
                        s += " calibration loaded, no Image";
                    }
                    else if ( _CurrentStreamData.Width != 2048 )
                    {
                        s += "calibration loaded but invalid For image";
                    }
                    else
                    {
                        if (chkDynamicCal.Checked)
                        {
                            s += "calibration loaded and applied";
                        }
                        else
                        {
                            s += "calibration valid but not applied";
                        }
                    }
                }

                txtCalLoaded.Text = s;

            }
            catch (Exception )
            {
            }
        }


        /// <summary>
        /// Renders a magnified window around the cursor. With no image it clears picZoom's drawing
        /// surface directly and leaves picZoom.Image as it was, so a later repaint can bring the
        /// old bitmap back.
        /// </summary>
        private void UpdateZoomedImage()
        {

            if (_MainProcessedImage == null || _CurrentStreamData.Width == 0 || _CurrentStreamData.Height == 0)
            {
                using (Graphics zg = picZoom.CreateGraphics())
                    zg.Clear(_BackColor);
                return;
            }
            // Integer division of the box size by the whole-number factor gives the source window;
            // a 200×200 box at factor 20 shows 10×10 image pixels starting 5 pixels left of and
            // above the cursor.
            double tgx =  picZoom.Width / (int)_ZoomWinScaleFactor;
            double tgy =  picZoom.Height / (int)_ZoomWinScaleFactor;
            
            Bitmap bm = new Bitmap(picZoom.Width, picZoom.Height, PixelFormat.Format24bppRgb);
            
            Graphics g = Graphics.FromImage(bm);

            //fill background
            g.Clear(_BackColor);
           
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

            double offsetx = tgx / 2;
            double offsety = tgy / 2;

            ImageAttributes ia = new ImageAttributes();
            if (_CurrentMatrix != null)
            {
                ia.SetColorMatrix(_CurrentMatrix, ColorMatrixFlag.Default, ColorAdjustType.Default);
            }

            // The destination extends 1.25 × factor past each edge, 25 px at factor 20, so the 10
            // pixels of the example span 250 screen pixels, 25 per image pixel, with the outer
            // parts cut off at the borders.
            Rectangle destRect = new Rectangle((int)(-_ZoomWinScaleFactor * 1.25), (int)(-_ZoomWinScaleFactor * 1.25), picZoom.Width + (int)(_ZoomWinScaleFactor * 2.5), picZoom.Height +  (int)(_ZoomWinScaleFactor * 2.5));

            g.DrawImage(_MainProcessedImage, destRect, (int)(_CurrentMousePos.X - offsetx),
            (int)(_CurrentMousePos.Y - offsety), (int)tgx, (int)tgy, GraphicsUnit.Pixel, ia);

            // The cursor box is drawn after this assignment; it still appears because
            // picZoom.Image is this same bitmap and Refresh repaints it. The bitmap it replaces is
            // released.
            Image oldZoom = picZoom.Image;
            picZoom.Image = bm;
            if (oldZoom != null)
                oldZoom.Dispose();

            // Draw the cursor box in the center of the zoomed image
            Point point = new Point(picZoom.Width/2, picZoom.Height/2);

            // At factor 20 the black box is a 32 px square around the centre, and the white box,
            // one pixel larger on each side, outlines it so the marker shows on dark and light
            // pixels alike.
            int boxSize = (int)_ZoomWinScaleFactor / 2 + 6;
            g.DrawRectangle(Pens.Black, new Rectangle(point.X - boxSize, point.Y - boxSize, boxSize * 2, boxSize * 2));
            boxSize++;
            g.DrawRectangle(Pens.White, new Rectangle(point.X - boxSize, point.Y - boxSize, boxSize * 2, boxSize * 2));

            g.Dispose();
            ia.Dispose();
            picZoom.Refresh();

        }

        /// <summary>
        /// Refreshes the window title, then, unless processing is stopped or recalculation is
        /// paused, rebuilds _MainProcessedImage and redraws the main view; the title changes even
        /// when the rebuild is skipped.
        /// </summary>
        private void UpdateMainImageFromRAWData()
        {
            string filename = _CurrentStreamData.StreamName;
            if (string.IsNullOrEmpty(filename))
            {
                filename = "(No Image Loaded)";
            }
            this.Text = Application.ProductName + " " + Application.ProductVersion + " - " + filename;

            if (_StopProcessing || checkPauseRecalc.Checked)
                return;

            // The wait cursor is set before the conversion and redraw that follow.
            Cursor.Current = Cursors.WaitCursor;

            // Do this here since Dynamic Column Cal can alter the main window output image.
            _MainProcessedImage = RawDataToImage(false);
            ResetMainImageDisplay();
        }
    }
}
