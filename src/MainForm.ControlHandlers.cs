/*
 * Event handlers for the main form's processing controls, settings, calibration and stream files.
 * Four trackbars each for shift, gain and gamma, plus one for contrast, store their values in the
 * shared arrays _Shift, _Gain, _Gamma and _Contrast. Each change then re-runs PostProcessRawData
 * followed by UpdateMainImageFromRAWData, unless _fDoNotUpdateData is set. The matching text boxes
 * feed typed numbers back through the trackbars, so only the ValueChanged handlers write the
 * arrays. Streams live in _ScannerStreamData, and _CurrentStreamData is the one chosen in
 * comboStreamList. ResetStreamDroplist rebuilds that list and Stream_Changed switches the current
 * stream and reprocesses it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CyUSB;
using FentaRen.Properties;
using System.Reflection;
using System.Resources;

namespace FentaRen
{
    /// <summary>
    /// The main interface for the Image Diags application.  GUI elements and shared logic contained.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region trackShift_ValueChanged Events

        /// <summary>
        /// Stores slot 0 of _Shift from the trackbar and mirrors it into the text box, then
        /// rebuilds the processed data and the displayed image.
        /// </summary>
        private void trackShift1_ValueChanged(object sender, System.EventArgs e)
        {
            // The array is the value the processing reads; the trackbar is only its editor, so the
            // array must be written before PostProcessRawData runs below.
            _Shift[0] = trackShift1.Value;
            txtboxShift1.Text = _Shift[0].ToString();

            // btnReset_Click_1 sets this flag while it moves every trackbar, so each moved
            // trackbar only stores its value and one reprocess runs at the end instead of one per
            // trackbar.
            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackShift1_ValueChanged, for slot 1 of _Shift.
        /// </summary>
        private void trackShift2_ValueChanged(object sender, System.EventArgs e)
        {
            _Shift[1] = trackShift2.Value;

            txtboxShift2.Text = _Shift[1].ToString();

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackShift1_ValueChanged, for slot 2 of _Shift.
        /// </summary>
        private void trackShift3_ValueChanged(object sender, System.EventArgs e)
        {
            _Shift[2] = trackShift3.Value;

            txtboxShift3.Text = _Shift[2].ToString();

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackShift1_ValueChanged, for slot 3 of _Shift.
        /// </summary>
        private void trackShift4_ValueChanged(object sender, System.EventArgs e)
        {
            _Shift[3] = trackShift4.Value;

            txtboxShift4.Text = _Shift[3].ToString();

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        #endregion

        #region trackGain_ValueChanged Events 

        /// <summary>
        /// Stores slot 0 of _Gain from the trackbar, syncs the text box and reprocesses unless
        /// updates are suspended.
        /// </summary>
        private void trackGain1_ValueChanged(object sender, System.EventArgs e)
        {
            _Gain[0] = trackGain1.Value;

            // The text is rewritten only when it differs from the stored value. For example, if
            // 500 is typed and range_i with the trackbar bounds yields 200, the box is corrected
            // to 200. If the typed text already matches, it is left alone.
            if (txtboxGain1.Text != _Gain[0].ToString())
            {
                txtboxGain1.Text = _Gain[0].ToString();
            }

            // Skipped while _fDoNotUpdateData is set, so bulk resets do a single reprocess
            // afterwards.
            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGain1_ValueChanged, for slot 1 of _Gain.
        /// </summary>
        private void trackGain2_ValueChanged(object sender, System.EventArgs e)
        {
            _Gain[1] = trackGain2.Value;

            if (txtboxGain2.Text != _Gain[1].ToString())
            {
                txtboxGain2.Text = _Gain[1].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGain1_ValueChanged, for slot 2 of _Gain.
        /// </summary>
        private void trackGain3_ValueChanged(object sender, System.EventArgs e)
        {
            _Gain[2] = trackGain3.Value;
            
            if (txtboxGain3.Text != _Gain[2].ToString())
            {
                txtboxGain3.Text = _Gain[2].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGain1_ValueChanged, for slot 3 of _Gain.
        /// </summary>
        private void trackGain4_ValueChanged(object sender, System.EventArgs e)
        {
            _Gain[3] = trackGain4.Value;
           
            if (txtboxGain4.Text != _Gain[3].ToString())
            {
                txtboxGain4.Text = _Gain[3].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        #endregion

        /// <summary>
        /// Toggling histograms only resets the image display; the processed raw data is not
        /// recomputed here.
        /// </summary>
        private void checkHistograms_CheckedChanged(object sender, System.EventArgs e)
        {
            ResetMainImageDisplay();
        }

        /// <summary>
        /// Closes the companion display-controls form, persists state through SaveState, then
        /// releases the mutexes. Nothing here cancels the close.
        /// </summary>
        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            _DisplayControlsForm.Close();
            SaveState();
            DestroyMutexes();
        }

        #region txtboxShift_Leave Events

        /// <summary>
        /// Commits typed text for shift slot 0 when the box loses focus. The trackbar is driven
        /// rather than _Shift, so trackShift1_ValueChanged does the storing and reprocessing.
        /// </summary>
        private void txtboxShift1_Leave(object sender, System.EventArgs e)
        {
            // PrevValue starts as the stored value, so a failed parse leaves it equal to OrigValue
            // and the method returns below.
            int PrevValue = _Shift[0];
            int OrigValue = PrevValue;

            try
            {
                // On a parse failure the catch restores the box to the stored value. For example,
                // typing "abc" while the shift is 12 puts "12" back.
                PrevValue = Int32.Parse(txtboxShift1.Text);
            }
            catch { txtboxShift1.Text = OrigValue.ToString(); }

            // No change, or an unparsable entry, means there is nothing to push to the trackbar.
            if (PrevValue == OrigValue) 
            {
                return;
            }

            // The parsed number goes through range_i with the trackbar's Minimum and Maximum
            // before being assigned. A changed Value raises trackShift1_ValueChanged.
            trackShift1.Value = range_i(trackShift1.Minimum, trackShift1.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxShift1_Leave, for shift slot 1 and trackShift2.
        /// </summary>
        private void txtboxShift2_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Shift[1];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxShift2.Text);
            }
            catch { txtboxShift2.Text = OrigValue.ToString(); }

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackShift2.Value = range_i(trackShift2.Minimum, trackShift2.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxShift1_Leave, for shift slot 2 and trackShift3.
        /// </summary>
        private void txtboxShift3_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Shift[2];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxShift3.Text);
            }
            catch { txtboxShift3.Text = OrigValue.ToString(); }

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackShift3.Value = range_i(trackShift3.Minimum, trackShift3.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxShift1_Leave, for shift slot 3 and trackShift4.
        /// </summary>
        private void txtboxShift4_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Shift[3];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxShift4.Text);
            }
            catch { txtboxShift4.Text = OrigValue.ToString(); }

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackShift4.Value = range_i(trackShift4.Minimum, trackShift4.Maximum, PrevValue);
        }

        #endregion

        #region txtboxGain_Leave Events

        /// <summary>
        /// Commits typed text for gain slot 0 into trackGain1, whose ValueChanged handler stores
        /// and reprocesses.
        /// </summary>
        private void txtboxGain1_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gain[0];
            int OrigValue = PrevValue;

            try
            {
                // Unlike the shift boxes, the empty catch leaves unparsable text in the box.
                // PrevValue stays at the stored gain, so the method just returns.
                PrevValue = Int32.Parse(txtboxGain1.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            // Bounded through range_i with the trackbar limits. trackGain1_ValueChanged then
            // rewrites the box if the resulting value differs from what was typed.
            trackGain1.Value = range_i(trackGain1.Minimum, trackGain1.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGain1_Leave, for gain slot 1 and trackGain2.
        /// </summary>
        private void txtboxGain2_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gain[1];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGain2.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGain2.Value = range_i(trackGain2.Minimum, trackGain2.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGain1_Leave, for gain slot 2 and trackGain3.
        /// </summary>
        private void txtboxGain3_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gain[2];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGain3.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGain3.Value = range_i(trackGain3.Minimum, trackGain3.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGain1_Leave, for gain slot 3 and trackGain4.
        /// </summary>
        private void txtboxGain4_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gain[3];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGain4.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGain4.Value = range_i(trackGain4.Minimum, trackGain4.Maximum, PrevValue);
        }

        #endregion

        /// <summary>
        /// Lets the user pick a settings file and hands it to LoadSettingsFromFile. Any exception
        /// from the load is shown in a message box rather than propagated.
        /// </summary>
        private void btnLoadSettings_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OFD = new OpenFileDialog();

            OFD.DefaultExt = ".PHXSettings";
            OFD.AddExtension = true;
            OFD.CheckFileExists = true;
            OFD.CheckPathExists = true;
            OFD.Filter = "Phoenix Processing Settings (.PHXSettings)|*.PHXSettings";

            // An empty SettingsPath means no folder has been remembered yet, so the dialog opens
            // in the user's Pictures folder.
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0) 
            {
                OFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                OFD.InitialDirectory = FentaRen.Properties.Settings.Default.SettingsPath;
            }
        
            OFD.Multiselect = false;
            OFD.ReadOnlyChecked = false;
            OFD.ShowHelp = true;
            OFD.ShowReadOnly = false;
            OFD.SupportMultiDottedExtensions = true;
            OFD.Title = "Select a settings file...";
            OFD.ValidateNames = true;

            if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    LoadSettingsFromFile(OFD.FileName);
                    // Reached only if LoadSettingsFromFile did not throw, so a failed load does
                    // not change the remembered folder.
                    FentaRen.Properties.Settings.Default.SettingsPath = System.IO.Path.GetDirectoryName(OFD.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred loading the image " + OFD.FileName + "\r\n" + ex.Message + "Please ensure you select a supported image type.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            OFD.Dispose();
        }

        /// <summary>
        /// Mirrors btnLoadSettings_Click for saving: the chosen name goes to SaveSettingsToFile,
        /// and its folder is remembered only after a successful save.
        /// </summary>
        private void btnSaveSettings_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog SFD = new SaveFileDialog();

            SFD.DefaultExt = ".PHXSettings";
            SFD.AddExtension = true;
            SFD.CheckPathExists = true;
            SFD.Filter = "Phoenix Processing Settings (.PHXSettings)|*.PHXSettings";

            // Same fallback as the load dialog: the Pictures folder when no settings folder is
            // remembered.
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0) 
            {
                SFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                SFD.InitialDirectory = FentaRen.Properties.Settings.Default.SettingsPath;
            }
        
           
            SFD.ShowHelp = true;
          
            SFD.SupportMultiDottedExtensions = true;
            SFD.Title = "Select a settings file...";
            SFD.ValidateNames = true;

            if (SFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // An exception here skips the SettingsPath update and is reported in the
                    // message box below.
                    SaveSettingsToFile(SFD.FileName);
                    FentaRen.Properties.Settings.Default.SettingsPath = System.IO.Path.GetDirectoryName(SFD.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the image " + SFD.FileName + "\r\n" + ex.Message + "Please ensure you select a valid destination.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            SFD.Dispose();
        }

        #region trackGamma_ValueChanged Events

        /// <summary>
        /// Stores slot 0 of _Gamma, syncs txtboxGamma1 only when its text differs, and reprocesses
        /// unless updates are suspended.
        /// </summary>
        private void trackGamma1_ValueChanged(object sender, System.EventArgs e)
        {
            _Gamma[0] = trackGamma1.Value;
           
            // Leaves the box untouched when its text already equals the value, for instance after
            // txtboxGamma1_Leave pushed that same number.
            if (txtboxGamma1.Text != _Gamma[0].ToString())
            {
                txtboxGamma1.Text = _Gamma[0].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGamma1_ValueChanged, for slot 1 of _Gamma.
        /// </summary>
        private void trackGamma2_ValueChanged(object sender, System.EventArgs e)
        {
            _Gamma[1] = trackGamma2.Value;
           
            if (txtboxGamma2.Text != _Gamma[1].ToString())
            {
                txtboxGamma2.Text = _Gamma[1].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGamma1_ValueChanged, for slot 2 of _Gamma.
        /// </summary>
        private void trackGamma3_ValueChanged(object sender, System.EventArgs e)
        {
            _Gamma[2] = trackGamma3.Value;
           
            if (txtboxGamma3.Text != _Gamma[2].ToString())
            {
                txtboxGamma3.Text = _Gamma[2].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Same as trackGamma1_ValueChanged, for slot 3 of _Gamma.
        /// </summary>
        private void trackGamma4_ValueChanged(object sender, System.EventArgs e)
        {
            _Gamma[3] = trackGamma4.Value;
          
            if (txtboxGamma4.Text != _Gamma[3].ToString())
            {
                txtboxGamma4.Text = _Gamma[3].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        #endregion

        #region txtboxGamma_Leave Events

        /// <summary>
        /// Commits typed gamma for slot 0 via trackGamma1. Unparsable text is left in the box and
        /// ignored, as with the gain boxes.
        /// </summary>
        private void txtboxGamma1_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gamma[0];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGamma1.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGamma1.Value = range_i(trackGamma1.Minimum, trackGamma1.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGamma1_Leave, for gamma slot 1 and trackGamma2.
        /// </summary>
        private void txtboxGamma2_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gamma[1];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGamma2.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGamma2.Value = range_i(trackGamma2.Minimum, trackGamma2.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGamma1_Leave, for gamma slot 2 and trackGamma3.
        /// </summary>
        private void txtboxGamma3_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gamma[2];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGamma3.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGamma3.Value = range_i(trackGamma3.Minimum, trackGamma3.Maximum, PrevValue);
        }

        /// <summary>
        /// Same as txtboxGamma1_Leave, for gamma slot 3 and trackGamma4.
        /// </summary>
        private void txtboxGamma4_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Gamma[3];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtboxGamma4.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackGamma4.Value = range_i(trackGamma4.Minimum, trackGamma4.Maximum, PrevValue);
        }

        #endregion

        /// <summary>
        /// A zoom change only resets the display; the processed data is reused as is.
        /// </summary>
        private void comboZoom_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ResetMainImageDisplay();
        }

        /// <summary>
        /// Opens the geometry dialog and applies what it returns in a fixed order: per-channel
        /// shift, then freezing calibration if needed, then the transform, then the refresh.
        /// </summary>
        private void btnGeometry_Click(object sender, System.EventArgs e)
        {
            // Without a stream of non-zero width there is nothing to size, so the dialog is not
            // shown.
            if (_CurrentStreamData == null || _CurrentStreamData.Width == 0)
            {
                MessageBox.Show("There is no image loaded.");
                return;
            }

            // The dialog is seeded with the current width and height so it can report whether a
            // new size was requested.
            AlterSize_Form AlterSizeForm = new AlterSize_Form(new Size(_CurrentStreamData.Width, _CurrentStreamData.Height));

            bool fNeedsRepost = false;
            StreamData TempStreamData = null;

            if (AlterSizeForm.ShowDialog() == DialogResult.OK)
            {
                // A zero per-channel shift skips this step entirely. A non-zero one modifies the
                // raw data and marks that a refresh is owed.
                if (AlterSizeForm._PerChanShift != 0) 
                {
                    DrawWaitText("Applying channel shift...");
                    ChannelShiftRAW(AlterSizeForm._PerChanShift);
                    fNeedsRepost = true;

                    ClearWaitText();
                }

                // Any geometric change requires a new stream. For example, with a 1000x800 image
                // and the dialog returning 1000x800, skew 0, no mirror or flip and offset 0, this
                // is false and only the channel shift, if any, is applied.
                bool fNeedsTransform = (AlterSizeForm._NewImgSz != new Size(_CurrentStreamData.Width, _CurrentStreamData.Height)) || (AlterSizeForm._Skew != 0) || (AlterSizeForm._Mirror) || (AlterSizeForm._Flip) || (AlterSizeForm._Offset != 0);

                #region Freeze Cal?
                
                // Only _PhxNormData is consulted. The non-short-circuit & evaluates IsCalIdentity
                // even when no transform is needed. ApplyCalToRAW runs before ResizeRAW so the
                // calibration meets the data at its original geometry.
                if (!_PhxNormData.IsCalIdentity() & fNeedsTransform) 
                {
                    //
                    // Freeze any calibration...
                    //

                    DrawWaitText("Freezing calibration...");
                    ApplyCalToRAW();
                    ClearWaitText();
                }

                #endregion

                #region Transform?

                // ResizeRAW returns a new stream rather than replacing the current one; it is
                // installed below.
                if (fNeedsTransform)
                {
                    DrawWaitText("Applying transforms...");
                    TempStreamData = ResizeRAW(AlterSizeForm._NewImgSz, AlterSizeForm._Offset, AlterSizeForm._Skew, AlterSizeForm._Flip, AlterSizeForm._Mirror);
                    ClearWaitText();
                }

                // Three outcomes. A shift alone reprocesses the current stream. A transform, with
                // or without a shift, installs TempStreamData through ReplaceCurrentStream.
                // Neither leaves everything untouched.
                if (fNeedsRepost) 
                {
                    if (!fNeedsTransform) 
                    {
                        PostProcessRawData();
                        UpdateMainImageFromRAWData();
                    }
                    else 
                    {
                        //
                        // Since the actual height is re-calculated for the skew, we will need
                        // to actualize the post-shifted data in such a way as to not require
                        // the reallocation of a new stream.
                        //

                       ReplaceCurrentStream(ref TempStreamData);
                    }
                }
                else if (fNeedsTransform)
                {
                    // Transform without a channel shift: the resized stream still has to replace
                    // the selected slot.
                    ReplaceCurrentStream(ref TempStreamData);
                }

                #endregion
            }
        }

        #region btnClear/Load/Save_Cal_Click Events

        /// <summary>
        /// Returns both normalization tables and the calibration to identity. It then reprocesses,
        /// redraws and refreshes the mouse and info readouts so they reflect uncalibrated data.
        /// </summary>
        private void btnClearCal_Click(object sender, System.EventArgs e)
        {
            _PhxNormData.Reset();
            _AuroraNormData.Reset();
            // After this, IsCalIdentity and IsCalibrationIdentity report identity, which
            // btnSaveCal_Click and btnEditCal_Click use to decide there is nothing to save or
            // edit.
            _CalibrationData.ResetToIdentity();

            PostProcessRawData();
            UpdateMainImageFromRAWData();
            UpdateMouseAndInfoDisplays();
        }

        /// <summary>
        /// Loads a normalization file and a calibration file that share one base name. Either may
        /// be picked, since both extensions come from Settings.
        /// </summary>
        private void btnLoadCal_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OFD = new OpenFileDialog();

            OFD.AddExtension = true;
            OFD.CheckFileExists = true;
            OFD.CheckPathExists = true;
            // The filter lists both extensions with the same pattern pair. For extensions ".a" and
            // ".b", the text becomes "(*.a;*.b)|*.a;*.b".
            OFD.Filter = String.Format("Phoenix Calibration Settings (*{0};*{1})|*{0};*{1}", Settings.Default.NormalizationFileExtension, Settings.Default.CalibrationFileExtension);

            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0) 
            {
                OFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                OFD.InitialDirectory = FentaRen.Properties.Settings.Default.SettingsPath;
            }
        
            OFD.Multiselect = false;
            OFD.ReadOnlyChecked = false;
            OFD.ShowHelp = true;
            OFD.ShowReadOnly = false;
            OFD.SupportMultiDottedExtensions = true;
            OFD.Title = "Select a settings file...";
            OFD.ValidateNames = true;

            if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Try to see if this is a new style normalization file first.
                try
                {
                    // ChangeExtension derives the normalization file's name from whichever file
                    // was picked, so picking the calibration file still loads its partner.
                    string NormFileName = System.IO.Path.ChangeExtension(OFD.FileName, Settings.Default.NormalizationFileExtension);
                    bool success = false;

                    // The Phx loader is tried first and the Aurora loader only if it reports
                    // failure. If neither succeeds, FileLoadException sends control to the message
                    // below.
                    success = _PhxNormData.Load(NormFileName, true);
                    if (!success)
                    {
                        success = _AuroraNormData.Load(NormFileName, false);
                    }
                    if (!success)
                    {
                        throw new System.IO.FileLoadException();
                    }

                    // Reached only after one table loaded. LastNormFileName keeps the name as
                    // picked, with whichever extension the user chose.
                    FentaRen.Properties.Settings.Default.LastNormFileName = OFD.FileName;
                    FentaRen.Properties.Settings.Default.SettingsPath = System.IO.Path.GetDirectoryName(OFD.FileName);

                    PostProcessRawData();
                    UpdateMainImageFromRAWData();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred loading the normalization file " + OFD.FileName + "\r\n" + ex.Message + "Please ensure you select a normalization file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Now try to load the calibration file.
                try
                {
                    // This runs in its own try block, so a failed normalization load does not stop
                    // the calibration file from being attempted.
                    string CalFileName = System.IO.Path.ChangeExtension(OFD.FileName, Settings.Default.CalibrationFileExtension);

                    _CalibrationData.Load(CalFileName, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred loading the calibration file " + OFD.FileName + "\r\n" + ex.Message + "Please ensure you select a calibration file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            OFD.Dispose();
        }

        /// <summary>
        /// Writes up to two files beside the chosen name: one normalization table and the
        /// calibration, each only if it is not identity.
        /// </summary>
        private void btnSaveCal_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog SFD = new SaveFileDialog();

            SFD.AddExtension = true;
            SFD.CheckPathExists = true;
            SFD.Filter = String.Format("Norm and Cal Settings (*{0};*{1})|*{0};*{1}", Settings.Default.NormalizationFileExtension, Settings.Default.CalibrationFileExtension);

            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0)
            {
                SFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                SFD.InitialDirectory = FentaRen.Properties.Settings.Default.SettingsPath;
            }
        
            SFD.ShowHelp = true;

            SFD.SupportMultiDottedExtensions = true;
            SFD.Title = "Select a settings file...";
            SFD.ValidateNames = true;

            if (SFD.ShowDialog() == DialogResult.OK)
            {
                // The chosen name's extension is replaced, so "scan.x" yields the normalization
                // and calibration names with their configured extensions in the same folder.
                string NormFileName = System.IO.Path.ChangeExtension(SFD.FileName, Settings.Default.NormalizationFileExtension);

                // The Phx table wins when both are non-identity. If both are identity, no
                // normalization file is written.
                if (!_PhxNormData.IsCalIdentity())
                {
                    _PhxNormData.Save(NormFileName, false);
                }
                else if (!_AuroraNormData.IsCalIdentity())
                {
                    _AuroraNormData.Save(NormFileName, false);
                }

                FentaRen.Properties.Settings.Default.SettingsPath = System.IO.Path.GetDirectoryName(SFD.FileName);

                // The variable is reused for the calibration file name.
                NormFileName = System.IO.Path.ChangeExtension(SFD.FileName, Settings.Default.CalibrationFileExtension);

                // An identity calibration writes no file, so a later load of that name will report
                // the calibration error.
                if (!_CalibrationData.IsCalibrationIdentity)
                {
                    _CalibrationData.Save(NormFileName, false);
                }
            }

            SFD.Dispose();
        }

        #endregion

        /// <summary>
        /// Runs ApplyCalToRAW on demand, the same step btnGeometry_Click uses before transforms.
        /// </summary>
        private void btnApplyCal_Click(object sender, System.EventArgs e)
        {
            ApplyCalToRAW();
        }

        #region txtbox_Contrast_Leave Events

        /// <summary>
        /// Commits typed contrast through trackContrast. Only slot 0 of _Contrast has a control
        /// here; unparsable text is ignored.
        /// </summary>
        private void txtBoxContrast_Leave(object sender, System.EventArgs e)
        {
            int PrevValue = _Contrast[0];
            int OrigValue = PrevValue;

            try
            {
                PrevValue = Int32.Parse(txtBoxContrast.Text);
            }
            catch {}

            if (PrevValue == OrigValue) 
            {
                return;
            }

            trackContrast.Value = range_i(trackContrast.Minimum, trackContrast.Maximum, PrevValue);
        }

        #endregion

        /// <summary>
        /// Stores slot 0 of _Contrast, syncs the box if its text differs, and reprocesses unless
        /// updates are suspended.
        /// </summary>
        private void trackContrast_ValueChanged(object sender, System.EventArgs e)
        {
            _Contrast[0] = trackContrast.Value;

            if (txtBoxContrast.Text != _Contrast[0].ToString())
            {
                txtBoxContrast.Text = _Contrast[0].ToString();
            }

            if (!_fDoNotUpdateData)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Only unchecking triggers work here, so the image catches up with settings changed while
        /// paused. Checking the box does nothing in this handler.
        /// </summary>
        private void checkPauseRecalc_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!checkPauseRecalc.Checked)
            {
                PostProcessRawData();
                UpdateMainImageFromRAWData();
            }
        }

        /// <summary>
        /// Shows the measurement dialog modally for the current stream, guarded the same way as
        /// btnGeometry_Click.
        /// </summary>
        private void Measure_Click(object sender, System.EventArgs e)
        {
            if (_CurrentStreamData == null || _CurrentStreamData.Width == 0)
            {
                MessageBox.Show("There is no image loaded.");
                return;
            }

            // The dialog receives the field by reference, so it can reassign _CurrentStreamData
            // itself.
            Measurements MFrmDlg = new Measurements(ref _CurrentStreamData);

            MFrmDlg.ShowDialog();
        }

        /// <summary>
        /// This method transfers all the scan info from a sub-dialog to the main form.
        /// </summary>
        /// <param name="ScannedStreams"></param>
        public void TransferScannerDataToMain(ref StreamData[] ScannedStreams)
        {
            // Copies the scanner dialog's streams into slots 0 onward. Slots past
            // ScannedStreams.Length keep their old contents, and a longer source array would
            // overrun _ScannerStreamData.
            for (int i = 0; i < ScannedStreams.Length; i++)
            {
                _ScannerStreamData[i] = ScannedStreams[i];
            }

            // The selection is captured before the list is rebuilt, because ResetStreamDroplist
            // clears the items.
            int streamIdx = comboStreamList.SelectedIndex;

            ResetStreamDroplist();

            // The old index is kept if the rebuilt list still has that many entries; otherwise the
            // first entry is chosen. For example, index 3 with two named streams falls back to 0.
            if (streamIdx < comboStreamList.Items.Count)
            {
                comboStreamList.SelectedIndex = streamIdx;
            }
            else
            {
                comboStreamList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Creates the 700C scanner dialog on first use, with this form as its owner and
        /// back-reference, and shows it. Later clicks reuse that instance.
        /// </summary>
        private void USBConnect700C_Click(object sender, System.EventArgs e)
        {
            if (_i700CScannerdlg == null)
            {
                _i700CScannerdlg = new i700CScannerDlg();

                _i700CScannerdlg.Owner = this;
                _i700CScannerdlg._MainFormRef = this;
                _i700CScannerdlg.Show();
            }
            else
            {
                // If showing the kept instance throws, for instance because the window was closed
                // and disposed, a fresh dialog replaces it with the same wiring.
                try
                {
                    _i700CScannerdlg.Show();
                }
                catch (Exception)
                {
                    _i700CScannerdlg = new i700CScannerDlg();

                    _i700CScannerdlg.Owner = this;
                    _i700CScannerdlg._MainFormRef = this;
                    _i700CScannerdlg.Show();
                }
            }
        }

        /// <summary>
        /// Puts newData into the selected slot, makes it current and rebuilds the list, then
        /// reselects the same index.
        /// </summary>
        private void ReplaceCurrentStream(ref StreamData newData)
        {
            int streamIdx = comboStreamList.SelectedIndex;

            // The outgoing stream is cleared before its slot is overwritten.
            _ScannerStreamData[streamIdx].Clear();

            _ScannerStreamData[streamIdx] = newData;

            _CurrentStreamData = _ScannerStreamData[streamIdx];

            // Stream_Changed returns at once while this flag is set, so rebuilding the items does
            // not reprocess a half-built list.
            _fDoNotUpdateData = true;
            ResetStreamDroplist();
            _fDoNotUpdateData = false;

            // The flag is off again here, so the reselect can run Stream_Changed's full reprocess.
            comboStreamList.SelectedIndex = streamIdx;
        }

        /// <summary>
        /// Rebuilds comboStreamList from the stream slots. Only the first branch sets a selection;
        /// callers choose the index afterwards.
        /// </summary>
        private void ResetStreamDroplist()
        {
            comboStreamList.Items.Clear();
            // An empty first slot means no scanner streams, so a single entry is shown: the
            // current stream's name, or the placeholder when nothing is loaded.
            if (_ScannerStreamData[0] == null || _ScannerStreamData[0].StreamName.Length == 0)
            {
                if (_CurrentStreamData == null || _CurrentStreamData.Height == 0)
                {
                    comboStreamList.Items.Add("No streams available");
                    comboStreamList.SelectedIndex = 0;
                }
                else
                {
                    comboStreamList.Items.Add(_CurrentStreamData.StreamName);
                    comboStreamList.SelectedIndex = 0;
                }
            }
            else
            {
                // Names are listed in slot order up to the first empty slot. With slots named A,
                // B, "", C the list is A, B, so list positions match slot indexes.
                for (int i = 0; i < _ScannerStreamData.Length; i++)
                {
                    if (_ScannerStreamData[i] == null || _ScannerStreamData[i].StreamName.Length <= 0)
                    {
                        break;
                    }

                    comboStreamList.Items.Add(_ScannerStreamData[i].StreamName);
                }
            }
        }

        /// <summary>
        /// Switches _CurrentStreamData to the selected slot and reprocesses. It is ignored while
        /// _fDoNotUpdateData is set by ReplaceCurrentStream.
        /// </summary>
        private void Stream_Changed(object sender, System.EventArgs e)
        {
            if (_fDoNotUpdateData)
            {
                return;
            }

            int streamIdx = comboStreamList.SelectedIndex;

            // A slot with rows becomes current. An empty slot keeps the existing current stream,
            // which is still reprocessed below unless it too has no rows.
            if (_ScannerStreamData[streamIdx].Height > 0)
            {
                _CurrentStreamData = _ScannerStreamData[streamIdx];
            }
            else if (_CurrentStreamData.Height == 0)
            {
                return;
            }

            // Marks the raw histogram as stale, since the current stream may have changed, before
            // the controls and image are rebuilt.
            _CurrentStreamData.RawHistogramDirty = true;

            ResetStreamBasedControls();
            PostProcessRawData();
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Restricts the types that may be read back from a stream file.
        /// </summary>
        private sealed class StreamFileBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves each serialized type name. An unknown or disallowed type throws, which
            /// makes the whole Deserialize call fail.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes GetType return null instead of throwing for a name that
                // cannot be resolved, so both cases reach the same exception.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);

                if (type == null || !IsAllowed(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in stream file: " + typeName);
                }

                return type;
            }

            /// <summary>
            /// Decides which types a stream file may contain: arrays of allowed elements,
            /// List&lt;T&gt; of allowed arguments, any type from this program's assembly, string,
            /// and any value type.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type. For example, int[] passes as a value
                // type, while object[] fails because object matches no rule.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // This test precedes the assembly test, so a generic type defined in this
                // program's assembly is rejected unless it is List<T>. For example,
                // Dictionary<string,int> is rejected while List<string> passes.
                if (type.IsGenericType)
                {
                    if (type.GetGenericTypeDefinition() != typeof(List<>))
                    {
                        return false;
                    }

                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                // Covers StreamData and any other non-generic type compiled into this program.
                if (type.Assembly == typeof(MainForm).Assembly)
                {
                    return true;
                }

                // Any value type from any assembly qualifies, not only primitives.
                return type == typeof(string) || type.IsValueType;
            }
        }

        /// <summary>
        /// This method reads streams from a binary file and sets them as main streams.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoadStreams_Click(object sender, System.EventArgs e)
        {
            // File layout is an int version that must be 1, then pairs of a bool flag and a
            // StreamData, ended by a false flag or when every slot is filled.
            System.Windows.Forms.OpenFileDialog OFD = new OpenFileDialog();

            OFD.AddExtension = true;
            OFD.CheckFileExists = true;
            OFD.CheckPathExists = true;
            OFD.Filter = "IDT Image Stream Files|*.PHXStream";


            // The emptiness test is on SettingsPath, but the folder used when it is non-empty is
            // RAWPath.
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0) 
            {
                OFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                OFD.InitialDirectory = FentaRen.Properties.Settings.Default.RAWPath;
            }
            
            OFD.Multiselect = false;
            OFD.ReadOnlyChecked = false;
            OFD.ShowHelp = true;
            OFD.ShowReadOnly = false;
            OFD.SupportMultiDottedExtensions = true;
            OFD.Title = "Select an IDT Image Stream file...";
            OFD.ValidateNames = true;

            if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;

                // Opened before the try, so the reads below share this one position in the file.
                System.IO.FileStream LoadFile = new System.IO.FileStream(OFD.FileName, System.IO.FileMode.Open);
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // Installs StreamFileBinder so that only types passing IsAllowed can be created
                // from the file.
                formatter.Binder = new StreamFileBinder();

                DrawWaitText("Loading Streams, please wait...");               

                try
                {
                    // Stays -1 if the first object cannot be read as an int, so non-stream files
                    // fall into the version message.
                    int fileFormatVersion = -1;

                    try
                    {
                        fileFormatVersion = (int)formatter.Deserialize(LoadFile);
                    }
                    catch (Exception) {}

                    // Returns before any slot is cleared, so a rejected file leaves the loaded
                    // streams intact.
                    if (fileFormatVersion != 1)
                    {
                        MessageBox.Show("An error occurred loading the streams from " + OFD.FileName + "\r\nThe stream version is unsupported or this is not a stream file.\r\nPlease ensure you select a valid stream file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        
                        LoadFile.Close();

                        ClearWaitText();

                        return;
                    }

                    // Every slot is cleared before reading, which needs every slot to be non-null.
                    // If reading fails after two streams, slots 0 and 1 hold new data and the rest
                    // stay cleared.
                    for (int flushStreams = 0; flushStreams < _ScannerStreamData.Length; flushStreams++)
                    {
                        _ScannerStreamData[flushStreams].Clear();
                    }

                    // At most one stream per slot is read. A file holding more streams than slots
                    // stops there without reading its end flag.
                    for (int i = 0; i < _ScannerStreamData.Length; i++)
                    {
                        // A false flag is the end marker written by btnSaveStreams_Click.
                        bool Valid = (bool)formatter.Deserialize(LoadFile);
                        
                        if (!Valid)
                        {
                            break;
                        }

                        _ScannerStreamData[i] = (StreamData)formatter.Deserialize(LoadFile);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred loading the streams from " + OFD.FileName + "\r\n" + ex.Message + "Please ensure you select a valid stream file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Reached after success or a reported error. The list is rebuilt and the first
                // entry selected in either case.
                LoadFile.Close();

                ResetStreamDroplist();

                ClearWaitText();

                // Selecting index 0 lets Stream_Changed make the first loaded stream current.
                comboStreamList.SelectedIndex = 0;
            }

            OFD.Dispose();
        }

        /// <summary>
        /// This method saves all the streams to one stream.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveStreams_Click(object sender, System.EventArgs e)
        {
            // Writes the layout btnLoadStreams_Click expects: version 1, then a true flag before
            // each stream, then a false flag.
            System.Windows.Forms.SaveFileDialog SFD = new SaveFileDialog();

            SFD.AddExtension = true;
            SFD.CheckPathExists = true;
            SFD.Filter = "IDT Image Stream Files|*.PHXStream";

            // As with loading, SettingsPath is tested but ImagePath supplies the folder when it is
            // non-empty.
            if (FentaRen.Properties.Settings.Default.SettingsPath.Length == 0) 
            {
                SFD.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else 
            {
                SFD.InitialDirectory = FentaRen.Properties.Settings.Default.ImagePath;
            }
            
            SFD.ShowHelp = true;
            SFD.SupportMultiDottedExtensions = true;
            SFD.Title = "Select an IDT Image Stream file name...";
            SFD.ValidateNames = true;

            if (SFD.ShowDialog() == DialogResult.OK)
            {
                DrawWaitText("Saving Streams, please wait...");               

                Cursor.Current = Cursors.WaitCursor;

                // FileMode.Create truncates an existing file of the same name.
                System.IO.FileStream SaveFile = new System.IO.FileStream(SFD.FileName, System.IO.FileMode.Create);
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                try
                {
                    // Must match the version btnLoadStreams_Click accepts; other values are
                    // refused there.
                    int fileFormatVersion = 1;

                    formatter.Serialize(SaveFile, fileFormatVersion);

                    // No scanner streams means a stream opened some other way, so
                    // _CurrentStreamData is written alone as a one-stream file.
                    if (_ScannerStreamData[0].Height == 0) 
                    {
                        bool Valid = true;
                        formatter.Serialize(SaveFile, Valid);
                        
                        formatter.Serialize(SaveFile, _CurrentStreamData);                        

                        bool End = false;

                        formatter.Serialize(SaveFile, End);
                    }
                    else 
                    {
                        // Slots with zero width or height are skipped, so gaps are closed up.
                        // Slots holding A, empty, B load back as A and B in slots 0 and 1.
                        for (int i = 0; i < _ScannerStreamData.Length; i++)
                        {
                            // Only slots with both dimensions positive are written, each preceded
                            // by a true flag.
                            if (_ScannerStreamData[i].Width > 0 && _ScannerStreamData[i].Height > 0)
                            {
                                bool Valid = true;

                                formatter.Serialize(SaveFile, Valid);

                                // A new StreamData filled by CopyRawDataFrom is serialized instead
                                // of the live slot object.
                                StreamData DumpStreamData = new StreamData();
                                DumpStreamData.CopyRawDataFrom(ref _ScannerStreamData[i]);

                                formatter.Serialize(SaveFile, DumpStreamData);
                            }
                        }

                        // The terminating false flag tells the loader to stop before it runs out
                        // of slots.
                        bool End = false;

                        formatter.Serialize(SaveFile, End);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the streams " + SFD.FileName + "\r\n" + ex.Message + "Please ensure you select a valid destination.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The file is closed and the wait text cleared whether or not serialization
                    // threw.
                    SaveFile.Close();

                    ClearWaitText();
                }
            }

            SFD.Dispose();
        }

        /// <summary>
        /// Restores defaults: shift 0, gain 100, gamma 100, contrast 0.
        /// </summary>
        private void btnReset_Click_1(object sender, System.EventArgs e)
        {
            _fDoNotUpdateData = true;          // We don't want the UI to do any processing until after all the tracks are updated!

            // The arrays are written directly because a trackbar already at its default does not
            // raise ValueChanged, and its handler would never update the array.
            _Shift[0] = _Shift[1] = _Shift[2] = _Shift[3] = 0;
            _Gain[0] = _Gain[1] = _Gain[2] = _Gain[3] = 100;
            _Gamma[0] = _Gamma[1] = _Gamma[2] = _Gamma[3] = 100;
            _Contrast[0] = _Contrast[1] = _Contrast[2] = _Contrast[3] = 0;

			// Trackbars that do change still run their handlers, which with the flag set only
			// store values and update the text boxes.
			trackShift1.Value = trackShift2.Value = trackShift3.Value = trackShift4.Value = 0;
            trackGain1.Value = trackGain2.Value = trackGain3.Value = trackGain4.Value = 100;
            trackGamma1.Value = trackGamma2.Value = trackGamma3.Value = trackGamma4.Value = 100;
            trackContrast.Value = 0;

            _fDoNotUpdateData = false;     // Now it's safe to call the UI code in the script tracks...

            PostProcessRawData();
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Opens the editor for whichever normalization table is loaded, Aurora first, then Phx.
        /// This is the reverse of btnSaveCal_Click's preference.
        /// </summary>
        private void btnEditCal_Click(object sender, System.EventArgs e)
        {
            // A non-identity Aurora table takes priority. The image is reprocessed only when the
            // editor returns OK.
            if (!_AuroraNormData.IsCalIdentity()) 
            {
				Edit_AuroraNormDlg EditDlg = new Edit_AuroraNormDlg();
                if (EditDlg.ShowDialog () == DialogResult.OK) 
                {
				    PostProcessRawData();
				    UpdateMainImageFromRAWData();
                }
            } 
            else if (!_PhxNormData.IsCalIdentity())
            {
				Edit_PhxNormDataDlg EditDlg = new Edit_PhxNormDataDlg();
                if (EditDlg.ShowDialog () == DialogResult.OK) 
                {
				    PostProcessRawData();
				    UpdateMainImageFromRAWData();
                }
            }
            else
            {
               MessageBox.Show ("No calibration table loaded."); 
            }
        }

        /// <summary>
        /// Both checking and unchecking reprocess, so the image reflects the current
        /// dynamic-calibration choice.
        /// </summary>
        private void chkDynamicCal_CheckedChanged(object sender, System.EventArgs e)
        {
			PostProcessRawData();
			UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Same lazy single-dialog pattern as USBConnect700C_Click, also setting _bSimpleUIMode to
        /// false on the Aurora scanner dialog.
        /// </summary>
        private void AuroraScanner_Click(object sender, System.EventArgs e)
        {
            try
            {
	            // The instance is created on first use and kept in _AuroraScannerDlg for later
	            // clicks.
	            if (_AuroraScannerDlg == null)
	            {
		            _AuroraScannerDlg = new AuroraScannerDlg();

		            _AuroraScannerDlg.Owner = this;
					_AuroraScannerDlg._MainFormRef = this;
					_AuroraScannerDlg._bSimpleUIMode = false;
		            _AuroraScannerDlg.Show();
	            }
	            else
	            {
		            // A failed Show on the kept dialog, such as one already closed, is retried
		            // once with a newly built dialog.
		            try
		            {
			            _AuroraScannerDlg.Show();
		            }
		            catch (Exception)
		            {
			            _AuroraScannerDlg = new AuroraScannerDlg();

			            _AuroraScannerDlg.Owner = this;
						_AuroraScannerDlg._MainFormRef = this;
						_AuroraScannerDlg._bSimpleUIMode = false;
			            _AuroraScannerDlg.Show();
		            }
	            }
            }
            catch (Exception)
            {
                // Any exception escaping creation or the retry, including one thrown by the
                // dialog's constructor, is reported as a driver installation problem.
                MessageBox.Show("The drivers for the iNSIGHT 1500c scanner have not been properly installed on this system.  Please re-install the scanner drivers.",
                                "Unable to communicate with i1500c scanner", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
            }
        }

    }

}
