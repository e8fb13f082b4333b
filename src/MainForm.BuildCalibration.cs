using System;
using System.Windows.Forms;

namespace FentaRen
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds the calibration one stream at a time and restores the cached norm data on every
        /// failure path, so a false return leaves the previous calibration in place.
        /// </summary>
        internal bool BuildCalibration()
        {
            //
            //If scanner's already never seen a calibration sheet, output columns and gains
            //are messed up by data this function produces.
            //Error out in that case.  This happens if user scans first image of
            //an aurora run with the green button and then hits the calibrate selection
            //in Views menu.
            //
            if (_ScannerStreamData[0].numChansAllocated == 0)
            {
                MessageBox.Show("A manual calibration can only be built from an image scanned on the i1500c.", "Unable to build calibration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            //
            //Copy current norm data to return to if calibration isn't possible for
            //some reason.
            //
            AuroraNormData _CachedAuroraNormData = _AuroraNormData.Copy();
            // Reset happens before any stream is checked, so a restore is needed even when the
            // first stream is rejected.
            _AuroraNormData.Reset();
            int ThisStream = 0;
            bool ThisImageCalibrationOk = true;
            // Streams are walked from index 0 until the first one with no channels allocated, or
            // until one head fails to calibrate.
            while ( (_ScannerStreamData[ThisStream].numChansAllocated > 0)
                    && (ThisImageCalibrationOk != false) )
            {
                // Each stream must be 240 by 240 DPI and 2048 columns wide. The check runs per
                // stream, so earlier heads may already have been written before a later one is
                // rejected.
                if ( (_ScannerStreamData[ThisStream].ActualXDPI() != 240)
                    || (_ScannerStreamData[ThisStream].ActualYDPI() != 240)
                    || (_ScannerStreamData[ThisStream].Width != 2048) )
                {
                    //
                    //Restore norm data to what it was before we trashed it.
                    //
                    _AuroraNormData = _CachedAuroraNormData;
                    MessageBox.Show("A manual calibration can only be built from an image scanned on the i1500c.", "Unable to build calibration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                
                // HeadNum is 1-based and the norm arrays are indexed from 0.
                ThisImageCalibrationOk =  BuildCalibration( _ScannerStreamData[ThisStream],  _ScannerStreamData[ThisStream].HeadNum - 1 );
                ThisStream++;
            }

            if (ThisImageCalibrationOk == false)
            {
                //
                //Restore norm data to what it was before we trashed it.
                //
                _AuroraNormData = _CachedAuroraNormData;
                MessageBox.Show("The manual calibration attempt failed.", "Unable to build calibration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works out offset and OMR and image gains per column for every channel of one head, then
        /// applies them with ProcessDataChanges. Returns false when too few columns give usable
        /// paper and black levels.
        /// </summary>
        private bool BuildCalibration(StreamData Strm, int HeadIdx)
        {
            int i;
            uint Val;
            uint Bot;
            uint Top;
            double sum;
            double num;
            double blackSum;
            double blackNum;
            double minOMR;
            double maxOffset;
            double maxOMR;
            double maxIMG;
            int chan = -1;              // initialize colorMode
            int dataStartIdx = 0;
            double OMRsum;
            double IMGsum;
            double OFFsum;
            double OMRcnt;
            for (i = 0; i < Strm.numChansAllocated; i++)
            {
                // Prefers an IR channel. The last match wins.
                if (Strm.ChanDef[i] == _ImageChanIR)	chan = i;
            }
            //
            //Default is not to take into account black at beginning of image
            //of calibration sheet
            //
            dataStartIdx = 0;
            //
            //Not thinking much of defaults, check if its monochrome
            //then
            //
            if (chan == -1)
            {
                for (i = 0; i < Strm.numChansAllocated; i++)
                {
                    if (Strm.ChanDef[i] == _ImageChanRed)	chan = i;
                }
            }
            //
            //Last resort: take first thing we find
            //then
            //
            if (chan == -1) chan = 0;
            //
            //Find out where image data begins on right edge
            //of column
            //
            for (int Line = Strm.Height - 1; Line >= 0; Line--)
            {
                // dataStartIdx ends as the highest line holding any nonzero value in the chosen
                // channel. Lines from 0 up to, but not including, that line are the sample area.
                for (int Column = 0; Column < Strm.Width; Column++)
                {
                    Val = Strm.RawHeadData[Column, Line, chan];
                    if ( (Val > 0) && (dataStartIdx < Line) )
                        dataStartIdx = Line;
                }
            }
            for (i = 0; i < Strm.numChansAllocated; i++)
            {
                // ChanDef values are 1-based, so one is subtracted to index the channel.
                chan = Strm.ChanDef[i] - 1;
                minOMR = 100000.0;
                maxOffset = 0.0;
                maxOMR = 0.0;
                maxIMG = 0.0;
                OMRsum = 0;
                IMGsum = 0;
                OFFsum = 0;
                OMRcnt = 0;
                for (int col = 0; col < Strm.Width; col++) 
                {
                    // Starting at the extremes lets the first sample set both the column minimum
                    // and maximum.
                    Bot = (uint)Strm.bitsMaxVal;
                    Top = 0;
                    for (int line = 0; line < dataStartIdx; line++) 
                    {
                        Val = Strm.RawHeadData[col, line, chan];
                        if (Val > Top) 
                        {
                            Top = Val;
                        }
                        if (Val < Bot) 
                        {
                            Bot = Val;
                        }
                    }
                    // The bands are one eighth of the range. With Bot 200 and Top 3800, Range is
                    // 3600, lastPaper is 3350 and firstBlack is 650. Pixels above 3350 count as
                    // paper and pixels below 650 count as black.
                    uint Range = Top - Bot;
                    int lastPaper = (int)(Top - (Range / 8));
                    uint firstBlack = Bot + Range / 8;
                    for (int line = 0; line < dataStartIdx; line++) //scans until reaches paper
                    {
                        Val = Strm.RawHeadData[col, line, chan];
                        if (Val > lastPaper) 
                        {
                            break;
                        }
                    }
                    sum = 0;
                    num = 0;
                    blackSum = 0;
                    blackNum = 0;
                    for (int line = 0; line < dataStartIdx; line++) //go through column
                    {
                        Val = Strm.RawHeadData[col, line, chan];
                        if (Val > lastPaper) 
                        {
                            sum += Val; //sum
                            num++;
                        }
                        if (Val < firstBlack) 
                        {
                            blackSum += Val;
                            blackNum++;
                        }
                    }
                    // A column needs more than 25 black pixels. Otherwise its offset is 0 and its
                    // gains are left as they are.
                    if (blackNum > 25) 
                    {
                        // After this, blackSum is the mean black level and sum is the mean paper level.
                        blackSum /= (int)blackNum;
                        sum /= (int)num;
                        if (sum <= blackSum)
                            MessageBox.Show("Can't tell paper from background even though there are light pixels present in column.");
                        // The offset is the column minimum, not the mean black level.
                        double Dn = Bot;
                        _AuroraNormData.ColumnOffset[HeadIdx, col, chan] = (int)Dn;
                        if (Dn > maxOffset) maxOffset = Dn;
                        OFFsum += (_AuroraNormData.ColumnOffset[HeadIdx, col, chan]);
                        // sum now holds the paper level above the offset.
                        sum -= Dn;
                        // Gains are set only when the range exceeds 30% of full scale and more
                        // than 50 paper pixels were found. Otherwise the OMR and image gains are
                        // marked -1 so they are replaced by the averages below.
                        if ((Range > (Strm.bitsMaxVal * 0.3)) && (num > 50))
                        {
                            // Gains are scaled by 1000. With bitsMaxVal 4095 and sum 3000, the OMR
                            // gain is (int)(1000*3533.985/3000) = 1177, mapping paper to 86.3% of
                            // full scale. The image gain is 1337, mapping paper to 98%.
                            _AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] = (int)((1000 * (Strm.bitsMaxVal * 0.863)) / sum);
                            //
                            //Add gains to sums and keep count; these become average gains
                            //and used for columns where calibration failed for some reason.
                            //
                            OMRsum += (_AuroraNormData.ColumnGainOMR[HeadIdx, col, chan]);
                            OMRcnt += 1;
                            //
                            //Set Max Gain if its greater;
                            //
                            if (_AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] > maxOMR)
                            {
                                maxOMR = _AuroraNormData.ColumnGainOMR[HeadIdx, col, chan];
                            }
                            if (_AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] < minOMR)
                            {
                                minOMR = _AuroraNormData.ColumnGainOMR[HeadIdx, col, chan];
                            }
                            _AuroraNormData.ColumnGainIMG[HeadIdx, col, chan] = (int)((1000 * (Strm.bitsMaxVal * 0.98)) / sum);
                            //
                            //Add gains to sums and keep count; these become average gains
                            //and used for columns where calibration failed for some reason.
                            //
                            IMGsum += (_AuroraNormData.ColumnGainIMG[HeadIdx, col, chan]);
                            //
                            //Set Max Gain if its greater;
                            //
                            if (_AuroraNormData.ColumnGainIMG[HeadIdx, col, chan] > maxIMG)
                            {
                                maxIMG = _AuroraNormData.ColumnGainIMG[HeadIdx, col, chan];
                            }
                        }
                        else
                        {
                            _AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] = -1;
                            _AuroraNormData.ColumnGainIMG[HeadIdx, col, chan] = -1;
                        }
                    }
                    else
                    {
                        _AuroraNormData.ColumnOffset[HeadIdx, col, chan] = 0;
                    }
                }
                // The head fails when OMRcnt is below 80% of Strm.Width.
                if (OMRcnt < (Strm.Width * 0.8))
                {
                    MessageBox.Show("There are too few columns with valid paper and black levels to complete calibration.");
                    return false;
                }
                if (OMRcnt > 0)
                {
                    OMRsum /= OMRcnt;
                    IMGsum /= OMRcnt;
                    OFFsum /= OMRcnt;
                }
                else
                {
                    // With no counted columns, the fallback is a gain of 1.000 and an offset of 0.
                    OMRsum = 1.000;
                    IMGsum = 1.000;
                    OFFsum = 0.0;
                }
                if (maxOMR == 0)
                {
                    // 1000 is unity on the x1000 gain scale.
                    maxOMR = 1000.0;
                }
                if (maxIMG == 0)
                {
                    maxIMG = 1000.0;
                }
                // The shared maxima are only ever raised here, so they end up holding the largest
                // value over all heads and channels.
                if (_AuroraNormData.GainMaxOMR < (int)maxOMR)
                {
                    _AuroraNormData.GainMaxOMR = (int)maxOMR;
                }
                if (_AuroraNormData.GainMaxIMG < (int)maxIMG)
                {
                    _AuroraNormData.GainMaxIMG = (int)maxIMG;
                }
                if (_AuroraNormData.OffsetMax < (int)maxOffset)
                {
                    _AuroraNormData.OffsetMax = (int)maxOffset;
                }
                // Columns marked -1 take the channel average, truncated to int.
                for (int col = 0; col < Strm.Width; col++)
                {
                    if (_AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] == -1)
                    {
                        _AuroraNormData.ColumnGainOMR[HeadIdx, col, chan] = (int)OMRsum;
                    }
                    if (_AuroraNormData.ColumnGainIMG[HeadIdx, col, chan] == -1)
                    {
                        _AuroraNormData.ColumnGainIMG[HeadIdx, col, chan] = (int)IMGsum;
                    }
                }
            }
            _AuroraNormData.ProcessDataChanges();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
