/*
 * Edits a private deep copy of the global normalization data and commits it only when Ok is
 * pressed, so Cancel leaves the global untouched. The OMR, image and resolution combos map to a
 * mode number, and the head combo picks one of two heads. Only one mode/head slot and one column
 * are on screen at a time. Before a different slot or column is loaded, the visible fields are
 * written back into the copy, and the last loaded mode, head and column indexes are kept so the
 * handlers know which slot to write to.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FentaRen
{
    public partial class Edit_PhxNormDataDlg : Form
    {
        /// <summary>
        /// Working copy that all reads and writes in this dialog go to; it replaces the global
        /// reference only in btnOK_Click.
        /// </summary>
        MainForm.PhxNormalizationData NewCal;
        /// <summary>
        /// Mode number whose values are on screen; -1 until NewModeSelected first gets a valid
        /// mapping.
        /// </summary>
        private int _iLastModeSelected = -1;
        private int _iLastHeadSelected = -1;
        /// <summary>
        /// Column whose per-column values are on screen; -1 stops numColumn_ValueChanged from
        /// writing back before any column has been loaded.
        /// </summary>
        private int _iOldColumnValue = -1;
        
        public Edit_PhxNormDataDlg()
        {
            // The copy is taken before InitializeComponent and the SelectedIndex assignments
            // below, because those assignments raise SelectedIndexChanged and NewModeSelected
            // reads NewCal.
            NewCal = MainForm._PhxNormData.DeepCopy();
            InitializeComponent();
            // Each assignment runs NewModeSelected; calls that happen while the mapping still
            // returns -1 load nothing. comboOMRMode is set last, so every combo has a selection by
            // the final call.
            comboImgMode.SelectedIndex = 0;
            comboResMode.SelectedIndex = 0;
            comboHead.SelectedIndex = 0;
            comboOMRMode.SelectedIndex = 1;
        }

        /// <summary>
        /// Closes without assigning NewCal back, so all edits made in the dialog are dropped.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Fields are stored into NewCal only on mode, head or column change, so the values on
            // screen are written back before the copy is committed; a bad field keeps the dialog open.
            if (!FormToCalData(_iLastModeSelected, _iLastHeadSelected, (int)numColumn.Value))
                return;

            // The copy itself becomes the global data; this dialog no longer reads it after
            // closing.
            MainForm._PhxNormData = NewCal;
            this.Close();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Writes the visible fields into NewCal for one mode and head. int.Parse throws on empty
        /// or non-numeric text; assignments made before the failing field stay in NewCal, and
        /// false is returned.
        /// </summary>
        private bool FormToCalData(int iModeIdx, int iHeadIndex, int iColIndex)
        {
            // The fields are parsed in the order shown, so a failure partway through keeps the
            // earlier values in NewCal.
            try
            {
                NewCal.iHeadVref[iModeIdx, iHeadIndex] = int.Parse(txtVref.Text);

                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 0] = int.Parse(txtOffset1.Text);
                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 1] = int.Parse(txtOffset2.Text);
                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 2] = int.Parse(txtOffset3.Text);
                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 3] = int.Parse(txtOffset4.Text);
                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 4] = int.Parse(txtOffset5.Text);
                NewCal.iHeadOffset[iModeIdx, iHeadIndex, 5] = int.Parse(txtOffset6.Text);

                NewCal.iHeadGain[iModeIdx, iHeadIndex, 0] = int.Parse(txtGain1.Text);
                NewCal.iHeadGain[iModeIdx, iHeadIndex, 1] = int.Parse(txtGain2.Text);
                NewCal.iHeadGain[iModeIdx, iHeadIndex, 2] = int.Parse(txtGain3.Text);
                NewCal.iHeadGain[iModeIdx, iHeadIndex, 3] = int.Parse(txtGain4.Text);
                NewCal.iHeadGain[iModeIdx, iHeadIndex, 4] = int.Parse(txtGain5.Text);
                NewCal.iHeadGain[iModeIdx, iHeadIndex, 5] = int.Parse(txtGain6.Text);

                NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 0] = int.Parse(txtLEDOnTime1.Text);
                NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 1] = int.Parse(txtLEDOnTime2.Text);
                NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 2] = int.Parse(txtLEDOnTime3.Text);
                NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 3] = int.Parse(txtLEDOnTime4.Text);

                // LED currents are indexed by mode only, so both heads share them; saving either
                // head overwrites the value for that mode.
                NewCal.iLEDCurrent[iModeIdx, 0] = int.Parse(txtRGBCurrent.Text);
                NewCal.iLEDCurrent[iModeIdx, 1] = int.Parse(txtIRCurrent.Text);

                // Buffer boundary-based column values
                FormToColumnValues(iModeIdx, iHeadIndex, iColIndex);

                // We will always write the buffer boundary-based data
                NewCal.bPerPixelCalIsIdentity = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("Error in form values, calibration not changed - {0}", e.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills every field from NewCal for one mode, head and column, in the same layout that
        /// FormToCalData reads back.
        /// </summary>
        private void CalDataToForm(int iModeIdx, int iHeadIndex, int iColIndex)
        {
            txtVref.Text = NewCal.iHeadVref[iModeIdx, iHeadIndex].ToString();

            txtOffset1.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 0].ToString();
            txtOffset2.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 1].ToString();
            txtOffset3.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 2].ToString();
            txtOffset4.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 3].ToString();
            txtOffset5.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 4].ToString();
            txtOffset6.Text = NewCal.iHeadOffset[iModeIdx, iHeadIndex, 5].ToString();

            txtGain1.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 0].ToString();
            txtGain2.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 1].ToString();
            txtGain3.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 2].ToString();
            txtGain4.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 3].ToString();
            txtGain5.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 4].ToString();
            txtGain6.Text = NewCal.iHeadGain[iModeIdx, iHeadIndex, 5].ToString();

            txtLEDOnTime1.Text = NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 0].ToString();
            txtLEDOnTime2.Text = NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 1].ToString();
            txtLEDOnTime3.Text = NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 2].ToString();
            txtLEDOnTime4.Text = NewCal.iRelativePwrFactor[iModeIdx, iHeadIndex, 3].ToString();

            txtRGBCurrent.Text = NewCal.iLEDCurrent[iModeIdx, 0].ToString();
            txtIRCurrent.Text = NewCal.iLEDCurrent[iModeIdx, 1].ToString();

            // Buffer boundary-based column values
            _iOldColumnValue = iColIndex;
            // _iOldColumnValue is set first, so the next column change writes the shown values
            // back to this column.
            ColumnValuesToForm(iModeIdx, iHeadIndex, iColIndex);
        }

        /// <summary>
        /// Stores the four offset/gain spinner pairs into one column of one mode/head slot. Channel
        /// slot 0 is the row labelled OMR and slots 1 to 3 are IMG1 to IMG3. The (int) cast drops
        /// any fraction, although the spinners show whole numbers here.
        /// </summary>
        private void FormToColumnValues(int iModeIdx, int iHeadIdx, int iColIndex)
        {
            NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 0] = (int)numColOffset1.Value;
            NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 0] = (int)numColGain1.Value;

            NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 1] = (int)numColOffset2.Value;
            NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 1] = (int)numColGain2.Value;

            NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 2] = (int)numColOffset3.Value;
            NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 2] = (int)numColGain3.Value;

            NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 3] = (int)numColOffset4.Value;
            NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 3] = (int)numColGain4.Value;
        }

        /// <summary>
        /// Setting NumericUpDown.Value throws ArgumentOutOfRangeException outside the spinner
        /// range. That range is -32767 to 32767 for offsets and -1 to 5000 for gains, so the stored
        /// values must fall inside it.
        /// </summary>
        private void ColumnValuesToForm(int iModeIdx, int iHeadIdx, int iColIndex)
        {
            numColOffset1.Value = NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 0];
            numColGain1.Value = NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 0];

            numColOffset2.Value = NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 1];
            numColGain2.Value = NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 1];

            numColOffset3.Value = NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 2];
            numColGain3.Value = NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 2];

            numColOffset4.Value = NewCal.ColumnOffset[iModeIdx, iHeadIdx, iColIndex, 3];
            numColGain4.Value = NewCal.ColumnGain[iModeIdx, iHeadIdx, iColIndex, 3];
        }

        /// <summary>
        /// Saves the column being left under the current mode and head, then loads the new one. For
        /// example, stepping from 3 to 4 writes the spinners into column 3, sets _iOldColumnValue
        /// to 4 and shows column 4.
        /// </summary>
        private void numColumn_ValueChanged(object sender, EventArgs e)
        {
            // Write the old value
            if (_iOldColumnValue > -1)
            {
                FormToColumnValues(_iLastModeSelected, _iLastHeadSelected, _iOldColumnValue);
            }

            _iOldColumnValue = (int)numColumn.Value;
            ColumnValuesToForm(_iLastModeSelected, _iLastHeadSelected, _iOldColumnValue);
        }

        /// <summary>
        /// Resets every column from 0 to TableSize-1 of the current mode and head to offset 0 and
        /// gain 1000, the values this button treats as identity. The tap fields are not touched.
        /// Any unsaved spinner edits are overwritten because the display is then refreshed from
        /// NewCal.
        /// </summary>
        private void btnPerColIdentity_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < NewCal.TableSize[_iLastModeSelected]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    NewCal.ColumnOffset[_iLastModeSelected, _iLastHeadSelected, i, j] = 0;
                    NewCal.ColumnGain[_iLastModeSelected, _iLastHeadSelected, i, j] = 1000;
                }
            }
            ColumnValuesToForm(_iLastModeSelected, _iLastHeadSelected, (int)numColumn.Value);
        }

        private void btnCopyToAll_Click(object sender, EventArgs e)
        {
            int iCurCol = (int)numColumn.Value;
            // The spinners are saved first so that the copied values include edits not yet stored.
            FormToColumnValues(_iLastModeSelected, _iLastHeadSelected, iCurCol);

            for (int i = 0; i < NewCal.TableSize[_iLastModeSelected]; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // The loop also covers iCurCol itself, which copies it onto itself unchanged;
                    // the display needs no refresh because the shown column keeps its values.
                    NewCal.ColumnOffset[_iLastModeSelected, _iLastHeadSelected, i, j] = NewCal.ColumnOffset[_iLastModeSelected, _iLastHeadSelected, iCurCol, j];
                    NewCal.ColumnGain[_iLastModeSelected, _iLastHeadSelected, i, j] = NewCal.ColumnGain[_iLastModeSelected, _iLastHeadSelected, iCurCol, j];
                }
            }
        }

        /// <summary>
        /// Runs on any combo change. It maps the selections to a mode number, saves the old slot's
        /// fields, then loads the new slot and relabels the channel and LED captions for it.
        /// </summary>
        private void NewModeSelected()
        {
            // The OMR combo items start at 1, so the index is shifted by one. The image and
            // resolution items start at 0, so their indexes are passed as they are.
            int iModeSelected = NewCal.MapModeSettingsToModeNumber(comboOMRMode.SelectedIndex + 1, comboImgMode.SelectedIndex, comboResMode.SelectedIndex);
            int iHeadSelected = comboHead.SelectedIndex;

            // Invalid selections
            if (iModeSelected == -1)
                return;

            // The settings have not changed
            if (iModeSelected == _iLastModeSelected && iHeadSelected == _iLastHeadSelected)
                return;

            // If this wasn't the first mode selected, write the form data to settings table
            if (_iLastModeSelected > -1 && _iLastHeadSelected > -1)
            {
                // The return value is ignored. If parsing fails, the message still appears, the
                // switch goes ahead and the fields are reloaded from NewCal.
                FormToCalData(_iLastModeSelected, _iLastHeadSelected, (int)numColumn.Value);
            }

            // Read form data from the settings table 
            labelMode.Text = String.Format("Mode Number: {0}", iModeSelected);
            // These indexes are the slot that the column, identity and copy handlers write to from
            // now on.
            _iLastModeSelected = iModeSelected;
            _iLastHeadSelected = iHeadSelected;

            // Set number of buffer boundaries
            numColumn.Maximum = NewCal.TableSize[iModeSelected] - 1;
            // numColumn.Value has just been limited to the new Maximum, so the column read here is
            // within TableSize for the new mode.
            CalDataToForm(_iLastModeSelected, _iLastHeadSelected, (int)numColumn.Value);

            // Populate image labels
            int iChannelNum = 0;
            // The same iChannelNum variable is passed by ref to all four calls in channel order,
            // so any count the method keeps carries from one call to the next.
            labelOMR.Text = "OMR:" + NewCal.ColumnChanDesc(_iLastModeSelected, 0, ref iChannelNum);
            labelIMG1.Text = NewCal.ColumnChanDesc(_iLastModeSelected, 1, ref iChannelNum);
            labelIMG2.Text = NewCal.ColumnChanDesc(_iLastModeSelected, 2, ref iChannelNum);
            labelIMG3.Text = NewCal.ColumnChanDesc(_iLastModeSelected, 3, ref iChannelNum);

            LEDOnTime1.Text = String.Format("LED Ch 1 ({0}) On Time", NewCal.LEDDesc(_iLastModeSelected, 0));
            LEDOnTime2.Text = String.Format("LED Ch 2 ({0}) On Time", NewCal.LEDDesc(_iLastModeSelected, 1));
            LEDOnTime3.Text = String.Format("LED Ch 3 ({0}) On Time", NewCal.LEDDesc(_iLastModeSelected, 2));
            LEDOnTime4.Text = String.Format("LED Ch 4 ({0}) On Time", NewCal.LEDDesc(_iLastModeSelected, 3));
        }

        /// <summary>
        /// All four combos go through NewModeSelected, so a change to any of them saves and reloads
        /// the same way.
        /// </summary>
        private void comboOMRMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            NewModeSelected();
        }

        private void comboImgMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            NewModeSelected();
        }

        private void comboResMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            NewModeSelected();
        }

        private void comboHead_SelectedIndexChanged(object sender, EventArgs e)
        {
            NewModeSelected();
        }
    }
}
