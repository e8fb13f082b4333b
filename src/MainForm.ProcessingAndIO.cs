/*
 * Turns raw multi-channel scan data into display values and histograms, saves and restores window
 * and slider settings, and handles startup, file loading and saving, channel selection and panning
 * of the image. ProcessColorChannel reads one channel of the shared _CurrentStreamData, applies
 * shift, per-column calibration, gain, gamma and contrast, and fills ProcessedHeadData and two
 * histogram columns of mainForm._HistoData. The event handlers change picker selections or
 * checkboxes and then call UpdateMainImageFromRAWData or ResetMainImageDisplay to redraw.
 * _fDoNotUpdateData is a shared flag that lets code change several pickers at once without each
 * change causing its own redraw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FentaRen
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Processes channel iCh of the current stream into ProcessedHeadData and rebuilds that
        /// channel's histograms. It is static and reads the slider values and the stop flag from
        /// the mainForm passed in. Each pixel gets shift, column offset, column gain and channel
        /// gain in that order, is clamped, and is then passed through a lookup table that applies
        /// gamma and contrast.
        /// </summary>
        static void ProcessColorChannel(int iCh, MainForm mainForm)
        {
            // Contrast always comes from slot 0, so one contrast value applies to every channel,
            // while gain, shift and gamma are read per channel.
            double dContrast = mainForm._Contrast[0];
            // The contrast factor is squared, so a contrast of 20 gives 1.2 * 1.2 = 1.44, a
            // contrast of 0 gives 1, and -100 gives 0.
            double dmulVal = (100.0 + dContrast) / 100.0;
            dmulVal *= dmulVal;
            // Gain and gamma are stored as percentages, so 100 means 1.0; a gamma of 100 makes the
            // gamma exponent 1 and leaves values unchanged.
            double dGain = (double)mainForm._Gain[iCh] / 100.0;
            double dShift = mainForm._Shift[iCh];
            double dGamma = (double)mainForm._Gamma[iCh] / 100.0;
            ushort pixel;
            byte pixel8;

            // This is the largest value that fits in the significant bits. For example, bitsSig 12
            // gives 4095 and bitsSig 8 gives 255, and every processed pixel is clamped to this
            // value.
            ushort usMaxData = (ushort)(((1 << _CurrentStreamData.bitsSig) - 1));
            double dmaxRange = usMaxData;

            double pixelp;

            // Offset and gain for each image column. They stay at 0 and 1, meaning no correction,
            // unless dynamic calibration is in use.
            double[] columnOffsets = new double[_CurrentStreamData.Width];
            double[] columnGains = new double[_CurrentStreamData.Width];

            // Channels mapped to _ImageChanNone are skipped, as is every channel once processing
            // has been asked to stop. Their histogram columns and ProcessedHeadData are left as
            // they were.
            if (_CurrentStreamData.ChanDef[iCh] == _ImageChanNone ||mainForm._StopProcessing)
                return;


            for (int i = 0; i < _CurrentStreamData.Width; i++)
            {
                columnOffsets[i] = 0;
                columnGains[i] = 1;
            }
            // ChanDef values are 1-based here, so subtracting 1 gives the channel index into the
            // calibration tables.
            int iAuroraChan = _CurrentStreamData.ChanDef[iCh] - 1;
            // Per-column calibration is only used when the box is checked, the stream is exactly
            // 2048 columns wide and the calibration tables are not the identity. Otherwise every
            // column keeps offset 0 and gain 1.
            if (mainForm.chkDynamicCal.Checked == true && _CurrentStreamData.Width == 2048 && _AuroraNormData.IsCalIdentity() == false)
            {
                int idx = 0;
                for (int j = 0; j < _CurrentStreamData.Width; j++)
                {
                    // The stored offset is negated so it can be added like the shift. HeadNum is
                    // 1-based and is reduced by one to index the table.
                    columnOffsets[idx] = -_AuroraNormData.ColumnOffset[(_CurrentStreamData.HeadNum - 1), j, iAuroraChan];
                    // Column gains are stored scaled by 1000, so a table value of 1000 means unity
                    // gain and 1050 means 1.05.
                    columnGains[idx] = ((double)_AuroraNormData.ColumnGainOMR[(_CurrentStreamData.HeadNum - 1), j, iAuroraChan]) / 1000.0;
                    idx++;
                }
            }


            // The table has one entry for each possible clamped input value (0 through usMaxData),
            // so the per-pixel loop can look up gamma and contrast instead of calling Math.Pow for
            // every pixel.
            ushort[] usGammaTable = new ushort[(usMaxData + 1)];
            for (int i = 0; i <= usMaxData; i++)
            {
                pixelp = i;
                // Applies gamma as value^(1/gamma) on the range normalised to 0..1. Gamma 2.0 with
                // max 4095 maps 1024 to about 2048.
                pixelp = dmaxRange * Math.Pow((pixelp / dmaxRange), (1.0 / dGamma));
                pixelp /= dmaxRange;
                // Contrast stretches values around mid-grey (0.5). With gamma 1 and factor 1.44,
                // input 3071 of 4095 becomes 0.75, then 0.25 * 1.44 = 0.36, then 0.86, which is
                // about 3521 after scaling back. Results beyond the range are clamped by range_s.
                pixelp -= 0.5;
                pixelp *= dmulVal;
                pixelp += 0.5;
                pixelp *= dmaxRange;

                usGammaTable[i] = range_s((ushort)0, usMaxData, pixelp);
            }


            // Each histogram column has 256 bins (0..255) plus index 256, which holds the largest
            // bin count seen. Columns iCh hold the processed histogram and columns iCh + 4 hold
            // the raw one.
            for (int i = 0; i < 257; i++)
            {
                mainForm._HistoData[i, iCh] = 0;
                // The raw histogram is only cleared and rebuilt when the stream marks it dirty;
                // otherwise the counts from an earlier pass are kept.
                if (_CurrentStreamData.RawHistogramDirty == true)
                    mainForm._HistoData[i, iCh + 4] = 0;
            }
            // Both loops re-check _StopProcessing for every pixel so a stop request takes effect
            // quickly. Stopping part-way leaves ProcessedHeadData and the histograms only partly
            // updated for this channel.
            for (int row = 0; row < _CurrentStreamData.Height && mainForm._StopProcessing == false; row++)
            {
                for (int col = 0; col < _CurrentStreamData.Width && mainForm._StopProcessing == false; col++)
                {
                    //grab the pixel

                    pixel = _CurrentStreamData.RawHeadData[col, row, iCh];
                    if (_CurrentStreamData.RawHistogramDirty == true)
                    {
                        pixel8 = MapTo8BitSpace(pixel, _CurrentStreamData.bitsSig, _CurrentStreamData.bitsMaxVal);
                        mainForm._HistoData[pixel8, iCh + 4]++;
                        // Keeps index 256 equal to the tallest bin, updated as counts grow so no
                        // second pass over the bins is needed.
                        if (mainForm._HistoData[pixel8, iCh + 4] > mainForm._HistoData[256, iCh + 4])
                            mainForm._HistoData[256, iCh + 4] = mainForm._HistoData[pixel8, iCh + 4];
                    }
                    pixelp = pixel;
                    // Worked example: raw 1000, shift 50 and column offset -20 give 1030. A column
                    // gain of 1.0 and channel gain of 1.5 then give 1545, which is clamped to
                    // 0..usMaxData.
                    pixelp += dShift + columnOffsets[col];
                    pixelp *= columnGains[col];
                    pixelp *= dGain;
                    pixel = range_s((ushort)0, usMaxData, pixelp);

                    // The clamped value indexes the gamma/contrast table. Because it was clamped
                    // to usMaxData, it always lies inside the table.
                    ProcessedHeadData[col, row, iCh] = usGammaTable[pixel];

                    // The processed histogram is built from the value after shift and gain but
                    // before the gamma/contrast table is applied.
                    pixel8 = MapTo8BitSpace(pixel, _CurrentStreamData.bitsSig, _CurrentStreamData.bitsMaxVal);

                    mainForm._HistoData[pixel8, iCh]++;
                    if (mainForm._HistoData[pixel8, iCh] > mainForm._HistoData[256, iCh])
                        mainForm._HistoData[256, iCh] = mainForm._HistoData[pixel8, iCh];
                }
            }
        }


        /// <summary>
        /// Returns the first channel whose ChanDef equals iColor, or -1 if none does. The display
        /// handlers pass the _ImageChan codes for red, green, blue and IR.
        /// </summary>
        int FindColorInCurrentStream(int iColor)
        {
            // Only allocated channels are searched, and the first match wins if two channels share
            // a ChanDef code.
            for (int i = 0; i < _CurrentStreamData.numChansAllocated; i++)
            {
                if (_CurrentStreamData.ChanDef[i] == iColor)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Creates the two named global instance objects that mark this tool as running, each
        /// waiting up to 500 ms. Any exception while creating them is reported as false, which
        /// MainForm_Load treats as another copy running.
        /// </summary>
        public bool CreateMutexes()
        {
            // If either object already exists, the call returns true without creating anything, so
            // repeated calls do not create more objects.
            if (systemMutex1 != null || systemMutex2 != null)
                return true;
            try
            {
                systemMutex1 = new SingleGlobalInstance("STII is Running", 500);
                systemMutex2 = new SingleGlobalInstance("ScanTools Plus is running", 500);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes each object that exists and clears the field. This makes a second call harmless
        /// and lets CreateMutexes create new objects afterwards.
        /// </summary>
        public void DestroyMutexes()
        {
            if (systemMutex1 != null)
            {
                systemMutex1.Dispose();
                systemMutex1 = null;
            }
            if (systemMutex2 != null)
            {
                systemMutex2.Dispose();
                systemMutex2 = null;
            }

        }



        /// <summary>
        /// Rebuilds the three channel pickers and the shift slider ranges after the current stream
        /// changes. The previous selections are kept when the number of entries stays the same.
        /// </summary>
        void ResetStreamBasedControls()
        {
            int iChannel1 = this.Channel1Pick.SelectedIndex;
            int iChannel2 = this.Channel2Pick.SelectedIndex;
            int iChannel3 = this.Channel3Pick.SelectedIndex;
            // The old item count is taken before the lists are cleared. The comparison further
            // down uses it to decide whether the old selected indexes still fit.
            int iItemCount = this.Channel1Pick.Items.Count;

            double dMaxVal;
            // With no image loaded, the shift range defaults to the full 16-bit span. Otherwise it
            // uses the stream's bitsMaxVal.
            if (_CurrentStreamData.Width == 0 || _CurrentStreamData.Height == 0)
                dMaxVal = 65535.0;
            else
                dMaxVal = _CurrentStreamData.bitsMaxVal;


            // The original flag value is saved and put back at the end rather than set to false.
            // This way a caller that had already suppressed updates stays suppressed.
            bool orgDoNotUpdate = _fDoNotUpdateData;
            _fDoNotUpdateData = true;
            this.Channel1Pick.Items.Clear();
            for (int i = 0; i < _CurrentStreamData.numChansAllocated; i++)
            {
                // Entries read "number:name" with a 1-based number, so picker index i matches
                // channel i. "None" is always the last entry, at index numChansAllocated.
                this.Channel1Pick.Items.Add(string.Format("{0}:{1}", i + 1, _CurrentStreamData.ChanName(i)));
            }
            this.Channel1Pick.Items.Add("None");
            this.Channel2Pick.Items.Clear();
            for (int i = 0; i < _CurrentStreamData.numChansAllocated; i++)
            {
                this.Channel2Pick.Items.Add(string.Format("{0}:{1}", i + 1, _CurrentStreamData.ChanName(i)));
            }
            this.Channel2Pick.Items.Add("None");
            this.Channel3Pick.Items.Clear();
            for (int i = 0; i < _CurrentStreamData.numChansAllocated; i++)
            {
                this.Channel3Pick.Items.Add(string.Format("{0}:{1}", i + 1, _CurrentStreamData.ChanName(i)));
            }
            this.Channel3Pick.Items.Add("None");
            // Equal counts mean the stream has the same number of channels, so the old indexes are
            // restored. This assumes the channels keep the same layout.
            if (iItemCount == this.Channel1Pick.Items.Count)
            {
                this.Channel1Pick.SelectedIndex = iChannel1;
                this.Channel2Pick.SelectedIndex = iChannel2;
                this.Channel3Pick.SelectedIndex = iChannel3;
            }
            else
            {
                // Unchecking the presets runs their handlers, and those handlers return at once
                // when unchecked, so no redraw happens here.
                this.chkIRDisplay.Checked = false;
                this.chkRGBDisplay.Checked = false;
                this.chkRedDisplay.Checked = false;
                // With fewer than three channels, all three pickers show channel 0. Otherwise they
                // show the first three channels in order.
                if (_CurrentStreamData.numChansAllocated < 3)
                {
                    this.Channel1Pick.SelectedIndex = 0;
                    this.Channel2Pick.SelectedIndex = 0;
                    this.Channel3Pick.SelectedIndex = 0;
                }
                else
                {
                    this.Channel1Pick.SelectedIndex = 0;
                    this.Channel2Pick.SelectedIndex = 1;
                    this.Channel3Pick.SelectedIndex = 2;
                }
            }

            // Shift sliders range from -max to +max. For example, a bitsMaxVal of 4095 gives
            // -4095..4095, so a shift can move any pixel to either end of the range.
            this.trackShift1.Minimum = -(int)dMaxVal;
            this.trackShift1.Maximum = (int)dMaxVal;
            this.trackShift2.Minimum = -(int)dMaxVal;
            this.trackShift2.Maximum = (int)dMaxVal;
            this.trackShift3.Minimum = -(int)dMaxVal;
            this.trackShift3.Maximum = (int)dMaxVal;
            this.trackShift4.Minimum = -(int)dMaxVal;
            this.trackShift4.Maximum = (int)dMaxVal;

            _fDoNotUpdateData = orgDoNotUpdate;

        }

        /// <summary>
        /// Writes the form geometry, checkbox states, zoom index and all twelve slider values to
        /// the application settings and saves them. Any error is shown in a message box and not
        /// rethrown.
        /// </summary>
        void SaveState()
        {
            try
            {
                _DisplayControlsForm.SaveState();

                // When the window is maximised or minimised, RestoreBounds gives its normal-state
                // position and size. The saved geometry therefore restores to a normal window.
                if (this.WindowState == FormWindowState.Normal)
                {
                    FentaRen.Properties.Settings.Default.MainFormLocation = this.Location;
                    FentaRen.Properties.Settings.Default.MainFormSize = this.Size;
                }
                else
                {
                    FentaRen.Properties.Settings.Default.MainFormLocation = this.RestoreBounds.Location;
                    FentaRen.Properties.Settings.Default.MainFormSize = this.RestoreBounds.Size;
                }
                FentaRen.Properties.Settings.Default.MainFormState = this.WindowState;
                FentaRen.Properties.Settings.Default.DynamicCal = this.chkDynamicCal.Checked;
                FentaRen.Properties.Settings.Default.ViewHistograms = this.checkHistograms.Checked;
                FentaRen.Properties.Settings.Default.ScaleToFit = this.ScaleWindow.Checked;
                FentaRen.Properties.Settings.Default.ViewScale = this.comboZoom.SelectedIndex;
                FentaRen.Properties.Settings.Default.Shift1 = this.trackShift1.Value;
                FentaRen.Properties.Settings.Default.Shift2 = this.trackShift2.Value;
                FentaRen.Properties.Settings.Default.Shift3 = this.trackShift3.Value;
                FentaRen.Properties.Settings.Default.Shift4 = this.trackShift4.Value;
                FentaRen.Properties.Settings.Default.Gain1 = this.trackGain1.Value;
                FentaRen.Properties.Settings.Default.Gain2 = this.trackGain2.Value;
                FentaRen.Properties.Settings.Default.Gain3 = this.trackGain3.Value;
                FentaRen.Properties.Settings.Default.Gain4 = this.trackGain4.Value;
                FentaRen.Properties.Settings.Default.Gamma1 = this.trackGamma1.Value;
                FentaRen.Properties.Settings.Default.Gamma2 = this.trackGamma2.Value;
                FentaRen.Properties.Settings.Default.Gamma3 = this.trackGamma3.Value;
                FentaRen.Properties.Settings.Default.Gamma4 = this.trackGamma4.Value;
                FentaRen.Properties.Settings.Default.Save();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Applies the settings saved by SaveState. A saved size of 0,0 means nothing has been
        /// saved yet, and then the form keeps its default position and control values.
        /// </summary>
        void RestoreState()
        {
            try
            {
                if (FentaRen.Properties.Settings.Default.MainFormSize == new Size(0, 0))
                    return;

                this.StartPosition = FormStartPosition.Manual;
                this.Location = FentaRen.Properties.Settings.Default.MainFormLocation;
                this.Size = FentaRen.Properties.Settings.Default.MainFormSize;
                // A window saved while minimised is restored as Normal so the application does not
                // start hidden.
                if (FentaRen.Properties.Settings.Default.MainFormState == FormWindowState.Minimized)
                    this.WindowState = FormWindowState.Normal;
                else
                    this.WindowState = FentaRen.Properties.Settings.Default.MainFormState;
                this.chkDynamicCal.Checked = FentaRen.Properties.Settings.Default.DynamicCal;
                this.checkHistograms.Checked = FentaRen.Properties.Settings.Default.ViewHistograms;
                this.ScaleWindow.Checked = FentaRen.Properties.Settings.Default.ScaleToFit;
                // A zoom index outside _fZoomVals is replaced with index 9 before it is applied.
                if (FentaRen.Properties.Settings.Default.ViewScale < 0 || FentaRen.Properties.Settings.Default.ViewScale > _fZoomVals.GetUpperBound(0))
                    FentaRen.Properties.Settings.Default.ViewScale = 9;
                this.comboZoom.SelectedIndex = FentaRen.Properties.Settings.Default.ViewScale;
                // Updates are suppressed while the sliders are set so each assignment does not
                // reprocess the image. The flag is cleared to false at the end.
                _fDoNotUpdateData = true;
                // Saved values are clamped to the sliders' current Minimum and Maximum, because
                // those limits depend on the loaded stream and setting a TrackBar value outside
                // them throws.
                this.trackShift1.Value = range_i(this.trackShift1.Minimum, this.trackShift1.Maximum, FentaRen.Properties.Settings.Default.Shift1);
                this.trackShift2.Value = range_i(this.trackShift2.Minimum, this.trackShift2.Maximum, FentaRen.Properties.Settings.Default.Shift2);
                this.trackShift3.Value = range_i(this.trackShift3.Minimum, this.trackShift3.Maximum, FentaRen.Properties.Settings.Default.Shift3);
                this.trackShift4.Value = range_i(this.trackShift4.Minimum, this.trackShift4.Maximum, FentaRen.Properties.Settings.Default.Shift4);
                this.trackGain1.Value = range_i(this.trackGain1.Minimum, this.trackGain1.Maximum, FentaRen.Properties.Settings.Default.Gain1);
                this.trackGain2.Value = range_i(this.trackGain2.Minimum, this.trackGain2.Maximum, FentaRen.Properties.Settings.Default.Gain2);
                this.trackGain3.Value = range_i(this.trackGain3.Minimum, this.trackGain3.Maximum, FentaRen.Properties.Settings.Default.Gain3);
                this.trackGain4.Value = range_i(this.trackGain4.Minimum, this.trackGain4.Maximum, FentaRen.Properties.Settings.Default.Gain4);
                this.trackGamma1.Value = range_i(this.trackGamma1.Minimum, this.trackGamma1.Maximum, FentaRen.Properties.Settings.Default.Gamma1);
                this.trackGamma2.Value = range_i(this.trackGamma1.Minimum, this.trackGamma1.Maximum, FentaRen.Properties.Settings.Default.Gamma2);
                this.trackGamma3.Value = range_i(this.trackGamma1.Minimum, this.trackGamma1.Maximum, FentaRen.Properties.Settings.Default.Gamma3);
                this.trackGamma4.Value = range_i(this.trackGamma1.Minimum, this.trackGamma1.Maximum, FentaRen.Properties.Settings.Default.Gamma4);
                _fDoNotUpdateData = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// This function takes a pixel from the display buffer and converts it to an 8 bit value sutible for the histogram
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        static byte MapTo8BitSpace(ushort data, byte bitsSig, double bitsMaxVal)
        {
            // For more than 8 bits the low bits are shifted away; for example, with 12 bits, 4095
            // >> 4 = 255. For fewer than 8 bits the value is scaled by 255 / bitsMaxVal, so with
            // bitsSig 6 and bitsMaxVal 63, a value of 63 maps to 255.
            if (bitsSig == 8) return (byte)data;
            if (bitsSig > 8) return (byte)(data >> (bitsSig - 8));
            return (byte)((data * 255.0) / bitsMaxVal);
        }


        /// <summary>
        /// The range_s, range_i and range overloads all clamp val into min..max. The double
        /// versions truncate toward zero when casting, so 3521.7 becomes 3521.
        /// </summary>
        private static short range_s(short min, short max, short val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return val;
        }

        private static short range_s(short min, short max, double val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return (short)val;
        }


        private static ushort range_s(ushort min, ushort max, ushort val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return val;
        }

        private static ushort range_s(ushort min, ushort max, double val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return (ushort)val;
        }


        private static int range_i(int min, int max, int val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return val;
        }


        private static int range_i(int min, int max, double val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return (int)val;
        }
        private static byte range(byte min, byte max, byte val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return val;
        }


        private static byte range(byte min, byte max, short val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return (byte)val;
        }


        private static byte range(byte min, byte max, double val)
        {
            if (val > max)
                return max;
            else if (val < min)
                return min;
            else
                return (byte)val;
        }

        #region Misc Main Form Events

        /// <summary>
        /// Startup has three modes. The first command-line argument can pick an unattended
        /// calibration for one of two scanner types; without it, the normal interactive form is set
        /// up.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // If the instance objects cannot be created, the form closes before any settings or
            // tables are loaded.
            if (CreateMutexes() == false)
            {
                MessageBox.Show("Another copy of a ScanTools or utility application is currently running.  Please close that application before running this utility.", "Image Diagnostic Tool", MessageBoxButtons.OK);
                Close();
                return;
            }

            // Two registry flags mark which scanner support is installed. Only the exact string
            // "1" counts as installed, and a missing value falls back to "0".
            bool bi1500c = (((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Renvivik\Prisma Scanner Utilities", "i1500cInstalled", "0")) == "1");
            bool bi700c = (((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Renvivik\Prisma Scanner Utilities", "i700cInstalled", "0")) == "1");
            bool bCalibratei700c = false;
            bool bCalibratei1500c = false;

            String[] cmdLineArgs = Environment.GetCommandLineArgs();
            if (cmdLineArgs.Length > 1)
            {
                // Only the first argument is checked, and it must match the mode name exactly.
                if (cmdLineArgs[1].CompareTo("Calibratei700c") == 0)
                    bCalibratei700c = true;
                if (cmdLineArgs[1].CompareTo("Calibratei1500c") == 0)
                    bCalibratei1500c = true;
            }

            if (bCalibratei700c == true)
            {
                if (bi700c == false)
                {
                    MessageBox.Show("The Prisma Scanner Utilities have not been properly installed. Calibration cannot complete.");
                    Close();
                    return;
                }

                // Calibration mode keeps the main form and the dialog minimised, links the dialog
                // back to this form, and runs normalisation and calibration straight away.
                this.WindowState = FormWindowState.Minimized;
                _i700CScannerdlg = new i700CScannerDlg();
                _i700CScannerdlg.Owner = this;
                _i700CScannerdlg._MainFormRef = this;
                _i700CScannerdlg.Show();
                _i700CScannerdlg.WindowState = FormWindowState.Minimized;
                _i700CScannerdlg.DoNormAndCal(true);
                // Mono disposes a minimized form closed in Load before it is shown; close once the loop runs.
                BeginInvoke(new MethodInvoker(Close));
            }
            else if (bCalibratei1500c == true)
            {
                if (bi1500c == false)
                {
                    MessageBox.Show("The Prisma Scanner Utilities have not been properly installed. Calibration cannot complete.");
                    Close();
                    return;
                }

                this.WindowState = FormWindowState.Minimized;
                _AuroraScannerDlg = new AuroraScannerDlg();
                _AuroraScannerDlg.Owner = this;
                _AuroraScannerDlg._MainFormRef = this;
                _AuroraScannerDlg._bSimpleUIMode = true;
                _AuroraScannerDlg.Show();
                _AuroraScannerDlg.WindowState = FormWindowState.Minimized;
                _AuroraScannerDlg.DoNormAndCal();
                // Mono disposes a minimized form closed in Load before it is shown; close once the loop runs.
                BeginInvoke(new MethodInvoker(Close));
            }
            else
            {
                // The normal path restores saved settings, loads the calibration and normalisation
                // tables and fills the stream list. The scan buttons are enabled only for
                // installed scanner types.
                Cursor.Current = Cursors.WaitCursor;
                RestoreState();
                LoadCalAndNormTables();
                ResetStreamDroplist();
                // Lets pending window messages be processed before the wait cursor is reset.
                Application.DoEvents();

                btni700Scan.Enabled = bi700c;
                btni1500Scan.Enabled = bi1500c;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Reprocesses and redraws the raw data only when BuildCalibration reports success.
        /// </summary>
        private void BtnbuildCal_Click(object sender, EventArgs e)
        {
            if (BuildCalibration() == true)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        private void chkCalOverlay_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Picks the streams' red, green and blue channels for the three display slots. Only
        /// checking the box does anything; unchecking returns at once.
        /// </summary>
        private void chkRGBDisplay_CheckedChanged(object sender, EventArgs e)
        {
            if (chkRGBDisplay.Checked == false)
                return;
            int iRed = FindColorInCurrentStream(_ImageChanRed);
            int iGreen = FindColorInCurrentStream(_ImageChanGreen);
            int iBlue = FindColorInCurrentStream(_ImageChanBlue);
            // If any of the three colours is missing, the box unchecks itself. That unchecking
            // runs this handler again, which returns at its first test.
            if (iRed == -1 || iGreen == -1 || iBlue == -1)
            {
                chkRGBDisplay.Checked = false;
                return;
            }

            // With the flag set, the picker handlers return early. They therefore neither uncheck
            // this preset nor redraw three times, and one redraw follows instead.
            _fDoNotUpdateData = true;
            this.chkIRDisplay.Checked = false;
            this.chkRedDisplay.Checked = false;
            this.Channel1Pick.SelectedIndex = iRed;
            this.Channel2Pick.SelectedIndex = iGreen;
            this.Channel3Pick.SelectedIndex = iBlue;
            _fDoNotUpdateData = false;
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Shows the infrared channel in all three display slots, or unchecks itself when the
        /// stream has no IR channel.
        /// </summary>
        private void chkIRDisplay_CheckedChanged(object sender, EventArgs e)
        {
            if (chkIRDisplay.Checked == false)
                return;
            int iIR = FindColorInCurrentStream(_ImageChanIR);
            if (iIR == -1)
            {
                chkIRDisplay.Checked = false;
                return;
            }

            _fDoNotUpdateData = true;
            this.chkRGBDisplay.Checked = false;
            this.chkRedDisplay.Checked = false;
            this.Channel1Pick.SelectedIndex = iIR;
            this.Channel2Pick.SelectedIndex = iIR;
            this.Channel3Pick.SelectedIndex = iIR;
            _fDoNotUpdateData = false;
            UpdateMainImageFromRAWData();

        }

        /// <summary>
        /// Shows the red channel in all three display slots, or unchecks itself when the stream has
        /// no red channel.
        /// </summary>
        private void chkRedDisplay_CheckedChanged(object sender, EventArgs e)
        {
            if (chkRedDisplay.Checked == false)
                return;
            int iRed = FindColorInCurrentStream(_ImageChanRed);
            if (iRed == -1)
            {
                chkRedDisplay.Checked = false;
                return;
            }
            _fDoNotUpdateData = true;
            this.chkRGBDisplay.Checked = false;
            this.chkIRDisplay.Checked = false;
            this.Channel1Pick.SelectedIndex = iRed;
            this.Channel2Pick.SelectedIndex = iRed;
            this.Channel3Pick.SelectedIndex = iRed;
            _fDoNotUpdateData = false;
            UpdateMainImageFromRAWData();
        }

        private void picImage_Paint(object sender, PaintEventArgs e)
        {
        }







        #endregion

        #region  Image I/O Functions

        /// <summary>
        /// Loads a standard image file into the current stream. All scanner streams are cleared
        /// first, and the image is then converted to raw channel data.
        /// </summary>
        private void btnLoadImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();

            openDialog.AddExtension = true;
            openDialog.CheckFileExists = true;
            openDialog.CheckPathExists = true;
            openDialog.Filter = "Supported Image Files|*.jpg;*.jpeg;*.bmp;*.png;*.dib;*.tif;*.gif";
            // When SettingsPath is empty, the dialog opens in the user's Pictures folder;
            // otherwise it opens in the last RAW directory.
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0)
                openDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            else
                openDialog.InitialDirectory = FentaRen.Properties.Settings.Default.RAWPath;
            openDialog.Multiselect = false;
            openDialog.ReadOnlyChecked = false;
            openDialog.ShowHelp = true;
            openDialog.ShowReadOnly = false;
            openDialog.SupportMultiDottedExtensions = true;
            openDialog.Title = "Select an image...";
            openDialog.ValidateNames = true;
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // The source image is disposed as soon as it has been converted, because only
                    // the raw data copy is needed after that.
                    Image srcImage = Image.FromFile(openDialog.FileName);

                    for (int flushStreams = 0; flushStreams < _ScannerStreamData.Length; flushStreams++)
                    {
                        _ScannerStreamData[flushStreams].Clear();
                    }
                    ImageToRawData(srcImage);
                    srcImage.Dispose();
                    _CurrentStreamData.StreamName = openDialog.FileName;
                    ResetStreamDroplist();
                    // Rebuilding the stream list and selecting its first entry makes the newly
                    // loaded stream the one shown.
                    comboStreamList.SelectedIndex = 0;
                    FentaRen.Properties.Settings.Default.RAWPath = Path.GetDirectoryName(openDialog.FileName);
                }
                catch (Exception err)
                {
                    MessageBox.Show("An error occurred loading the image " + openDialog.FileName + "\r\n" + err.Message + "Please ensure you select a supported image type.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            openDialog.Dispose();
        }

        /// <summary>
        /// Loads a raw buffer file into the current stream and then post-processes it, so the
        /// display reflects the new data.
        /// </summary>
        private void btnLoadRaw_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();

            openDialog.AddExtension = true;
            openDialog.CheckFileExists = true;
            openDialog.CheckPathExists = true;
            openDialog.Filter = "RAW Phoenix Buffer Files|*.RAW|RAW Sapera/Dalsa Buffer Files|*.RAW";
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0)
                openDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            else
                openDialog.InitialDirectory = FentaRen.Properties.Settings.Default.RAWPath;
            openDialog.Multiselect = false;
            openDialog.ReadOnlyChecked = false;
            openDialog.ShowHelp = true;
            openDialog.ShowReadOnly = false;
            openDialog.SupportMultiDottedExtensions = true;
            openDialog.Title = "Select a RAW buffer file...";
            openDialog.ValidateNames = true;

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    for (int flushStreams = 0; flushStreams < _ScannerStreamData.Length; flushStreams++)
                    {
                        _ScannerStreamData[flushStreams].Clear();
                    }
                    // Both filter entries match *.RAW, so the filter the user picked, not the file
                    // extension, chooses the reader. FilterIndex is 1-based, so 2 means the second
                    // entry.
                    if (openDialog.FilterIndex == 2)
                        ReadRawFromDisk(openDialog.FileName);
                    else
                        ReadPHXRawFromDisk(openDialog.FileName);
                    _CurrentStreamData.StreamName = openDialog.FileName;
                    ResetStreamDroplist();
                    comboStreamList.SelectedIndex = 0;
                    FentaRen.Properties.Settings.Default.RAWPath = Path.GetDirectoryName(openDialog.FileName);
                    PostProcessRawData();
                }
                catch (Exception err)
                {
                    MessageBox.Show("An error occurred loading the image " + openDialog.FileName + "\r\n" + err.Message + "Please ensure you select a supported image type.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            openDialog.Dispose();
        }

        private void btnSelectColor_Click(object sender, EventArgs e)
        {
            _DisplayControlsForm.Show();
        }

        /// <summary>
        /// Writes the current raw data to a RAW buffer file and remembers its folder as the default
        /// image path.
        /// </summary>
        private void btnSaveRaw_Click(object sender, EventArgs e)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Filter = "RAW Phoenix Buffer Files|*.RAW";
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0)
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            else
                saveFileDialog.InitialDirectory = FentaRen.Properties.Settings.Default.ImagePath;
            saveFileDialog.ShowHelp = true;
            saveFileDialog.SupportMultiDottedExtensions = true;
            saveFileDialog.Title = "Select a RAW buffer file...";
            saveFileDialog.ValidateNames = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    WriteRawToDisk(saveFileDialog.FileName);
                    FentaRen.Properties.Settings.Default.ImagePath = Path.GetDirectoryName(saveFileDialog.FileName);
                }
                catch (Exception err)
                {
                    MessageBox.Show("An error occurred saving the image " + saveFileDialog.FileName + "\r\n" + err.Message + "Please ensure you select a valid destination.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            saveFileDialog.Dispose();

        }

        /// <summary>
        /// Builds an image from the raw data and saves it as an LZW-compressed TIFF. After a
        /// successful save, the file name is shown in the title bar.
        /// </summary>
        private void btnSaveImage_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Filter = "TIF  Image Files|*.tif";
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0)
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            else
                saveFileDialog.InitialDirectory = FentaRen.Properties.Settings.Default.ImagePath;
            saveFileDialog.ShowHelp = true;
            saveFileDialog.SupportMultiDottedExtensions = true;
            saveFileDialog.Title = "Select a tif image file...";
            saveFileDialog.ValidateNames = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    Image image = RawDataToImage(true);
                    ImageCodecInfo myImageCodecInfo;
                    System.Drawing.Imaging.Encoder myEncoder;
                    EncoderParameter myEncoderParameter;
                    EncoderParameters myEncoderParameters;

                    myImageCodecInfo = GetEncoder(ImageFormat.Tiff);
                    myEncoder = System.Drawing.Imaging.Encoder.Compression;
                    myEncoderParameters = new EncoderParameters(1);

                    // The Compression encoder parameter with CompressionLZW tells the TIFF codec
                    // to use LZW compression.
                    myEncoderParameter = new EncoderParameter(myEncoder, (long)EncoderValue.CompressionLZW);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    image.Save(saveFileDialog.FileName, myImageCodecInfo, myEncoderParameters);
                    this.Text = Application.ProductName + " " + Application.ProductVersion + " (" + saveFileDialog.FileName + ")";
                    FentaRen.Properties.Settings.Default.ImagePath = Path.GetDirectoryName(saveFileDialog.FileName);

                }
                catch (Exception err)
                {
                    MessageBox.Show("An error occurred saving the image " + saveFileDialog.FileName + "\r\n" + err.Message + "Please ensure you select a valid destination.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            saveFileDialog.Dispose();
        }

        /// <summary>
        /// Returns the first codec whose FormatID equals the format's Guid, or null when none
        /// matches.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        #endregion

        #region Image Display

        /// <summary>
        /// Dragging with the left button pans the image by moving the scrollbars. Every move also
        /// refreshes the position readout and the zoomed view.
        /// </summary>
        private void picImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (picImage.Image == null)
            {
                UpdateMouseAndInfoDisplays();
                return;
            }
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
            {
                // A stored position of -1,-1 means no drag is in progress. The first move of a
                // drag therefore only records the position.
                if (_LastMousePos.X > -1 && _LastMousePos.Y > -1)
                {
                    Point newOffset = new Point(hScrollPic.Value, vScrollPic.Value);
                    // Mouse movement is divided by the display scale to get image pixels and
                    // subtracted, so dragging right scrolls left. For example, at scale 2 a
                    // 10-pixel drag moves hScroll from 100 to 95, clamped to the scrollbar limits.
                    Point update = new Point(Math.Min(hScrollPic.Maximum, Math.Max(hScrollPic.Minimum, (int)Math.Round(hScrollPic.Value - ((e.X - _LastMousePos.X) / _MainWinScaleFactor)))),
                                            Math.Min(vScrollPic.Maximum, Math.Max(vScrollPic.Minimum, (int)Math.Round(vScrollPic.Value - ((e.Y - _LastMousePos.Y) / _MainWinScaleFactor)))));
                    // When rounding leaves the scroll position unchanged, the last position is not
                    // updated. Small moves therefore add up: at scale 4, single-pixel moves build
                    // up until they reach a whole scroll step.
                    if (newOffset == update)
                    {
                        UpdateMouseAndInfoDisplays();
                        return;  //we don't need to update the display
                    }
                    hScrollPic.Value = update.X;
                    vScrollPic.Value = update.Y;
                    UpdateMouseAndInfoDisplays();
                    ResetMainImageDisplay();
                }
                _LastMousePos.X = e.X;
                _LastMousePos.Y = e.Y;
            }
            else
            {
                // Releasing the button resets the drag anchor, so the next drag starts fresh
                // instead of jumping.
                _LastMousePos.X = -1;
                _LastMousePos.Y = -1;

            }

            UpdateMouseAndInfoDisplays();
            UpdateZoomedImage();
        }
        private void ScaleWindow_CheckedChanged(object sender, EventArgs e)
        {
            // With auto-fit on, the zoom level is not chosen by the user, so the zoom list is
            // disabled.
            _AutoFitImage = ScaleWindow.Checked;
            comboZoom.Enabled = !_AutoFitImage;
            ResetMainImageDisplay();
        }

        /// <summary>
        /// Resizing or scrolling changes the visible area, so the image display is rebuilt.
        /// </summary>
        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
            ResetMainImageDisplay();
        }

        private void vScrollPic_Scroll(object sender, ScrollEventArgs e)
        {
            ResetMainImageDisplay();
        }

        private void hScrollPic_Scroll(object sender, ScrollEventArgs e)
        {
            ResetMainImageDisplay();
        }

        #endregion

        /// <summary>
        /// A manual channel choice no longer matches any preset, so all three preset boxes are
        /// cleared before redrawing. Changes made by code while the flag is set are ignored.
        /// </summary>
        private void Channel1Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fDoNotUpdateData == true)
                return;
            this.chkRGBDisplay.Checked = false;
            this.chkIRDisplay.Checked = false;
            this.chkRedDisplay.Checked = false;
            UpdateMainImageFromRAWData();

        }

        private void Channel2Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fDoNotUpdateData == true)
                return;
            this.chkRGBDisplay.Checked = false;
            this.chkIRDisplay.Checked = false;
            this.chkRedDisplay.Checked = false;
            UpdateMainImageFromRAWData();

        }

        private void Channel3Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fDoNotUpdateData == true)
                return;
            this.chkRGBDisplay.Checked = false;
            this.chkIRDisplay.Checked = false;
            this.chkRedDisplay.Checked = false;
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Refreshes the info displays when the cursor moves over the form outside the picture box.
        /// </summary>
        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateMouseAndInfoDisplays();
        }
    }
}
