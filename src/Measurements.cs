/*
 * Runs three measurements on a scan held by the form and lists the results in the MeasurementsText
 * list box. The Head button reports per-column contrast and brightness in column groups. The
 * Linearity button measures the spacing of successive lines down one column. The Skew button finds
 * five horizontal and five vertical lines and reports their slopes in degrees. Each measurement
 * reads the StreamData stored by the constructor, and the two line measurements work on channel
 * slot 0 with a threshold set from the sampled contrast. Copy puts every list item on the
 * clipboard.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace FentaRen
{
    public partial class Measurements : Form
    {
        /// <summary>
        /// Set in the constructor and read by every measurement.
        /// </summary>
        MainForm.StreamData _ScannerData;

        public Measurements(ref MainForm.StreamData ScannerData)
        {
            InitializeComponent();

            _ScannerData = ScannerData;
        }

        /// <summary>
        /// Returns false at the first search that fails, before anything is listed. On success it
        /// adds the results to the list box and appends them to OutData as comma-prefixed values.
        /// </summary>
        bool MeasureSkew(MainForm.StreamData img,ref string OutData)
        {
            int DPI;

            int iNoise;

            // Inch positions across the page of the five columns that are searched downward for
            // horizontal lines.
            double[] dHLine = { 0.75, 2.5, 4.25, 6.00, 7.75 };
            // Inch positions down the page, relative to the first column's edge row, of the five
            // rows searched rightward for vertical lines. The vertical loop overwrites each entry
            // with its absolute pixel row, so the slope and output code later works in pixels.
            double[] dHLineV = { 0.75, 3.125, 5.5, 7.875, 10.25 };

            ushort iPxlyCur;
            ushort iPxlyNext;
            ushort iPxlyNNext;

            int FirstHLine = 0;
            int ScanLine;

            int Channel = 0;

            DPI = img.ScanDPI(img.scanDPI);
            // An unknown DPI (-1) falls back to 240, and the image must then be at least 11 inches
            // tall: 2640 rows at 240 DPI.
            if (DPI == -1) DPI = 240; 
            if (img.Height < DPI * 11) return false;


            double[] HLinCnt = new double[dHLine.Count()];
            double[] VLinCnt = new double[dHLineV.Count()];

            int[] HLinXOffset = new int[dHLine.Count()];
            int[] HLinYOffset = new int[dHLine.Count()];

            double[] HLinSlope = new double[dHLine.Count()];
            double[] VLinSlope = new double[dHLineV.Count()];

            for (int ScanCntr = 0; ScanCntr < dHLine.Count(); ScanCntr++)
            {
                double dSpread;

                // Test 3 rows of pixels along the H line for an edge
                ScanLine = (int)Math.Round(DPI * dHLine[ScanCntr]);

                double PxlMin = (int)img.bitsMaxVal;
                double PxlMax = 0;

                // RawHeadData is indexed column, row, channel, so this loop walks down the column
                // at ScanLine.
                for (int PixelY = 0; PixelY < (img.Height - 1); PixelY++)
                {
                    int pxlv = img.RawHeadData[ScanLine, PixelY, Channel];
                    if (pxlv > PxlMax) PxlMax = pxlv;
                    if (pxlv < PxlMin) PxlMin = pxlv;
                }

                // PxlMax ends as the brightest value and PxlMin as the darkest, so dSpread is the
                // column's contrast.
                dSpread = PxlMax - PxlMin;

                // The column needs a contrast of at least the larger of 10% of bitsMaxVal and 50:
                // the floor is 50 for a bitsMaxVal of 255 and 409.5 for 4095.
                if (dSpread < Math.Max((0.1 * img.bitsMaxVal), 50)) return false;

                // The threshold is the midpoint of the column's range; for example, a minimum of
                // 20 and a maximum of 220 give 120.
                iNoise = (int)Math.Round(PxlMin + 0.5 * (dSpread));

                // Search for edge from top
                FirstHLine = 0;
                // Finds the first row in the top two inches where three consecutive pixels are
                // brighter than the threshold. A match at row 0 leaves FirstHLine at 0, which the
                // next check treats as not found.
                for (int PixelY = 0; PixelY < (DPI * 2); PixelY++)
                {
                    iPxlyCur = img.RawHeadData[ScanLine, PixelY, Channel];
                    iPxlyNext = img.RawHeadData[ScanLine, (PixelY + 1), Channel];
                    iPxlyNNext = img.RawHeadData[ScanLine, (PixelY + 2), Channel];

                    // Test 3 rows
                    if (iPxlyCur > iNoise && iPxlyNext > iNoise && iPxlyNNext > iNoise)
                    { FirstHLine = PixelY; /* Done */ break; }
                }

                if (FirstHLine == 0) return false;

                int ScanBoundStart = 0;
                int ScanBoundStop;
                int ScanBoundIdx;

                // From a quarter inch to one inch below that bright edge, looks for two dark
                // pixels in a row, which mark the top of the line.
                ScanBoundIdx = (int)Math.Round(DPI * 0.25) + FirstHLine;
                ScanBoundStop = (int)Math.Round(DPI * 1.00) + FirstHLine;

                for (int PixelY = ScanBoundIdx; PixelY < ScanBoundStop; PixelY++)
                {
                    iPxlyCur = img.RawHeadData[ScanLine, PixelY, Channel];
                    iPxlyNext = img.RawHeadData[ScanLine, (PixelY + 1), Channel];

                    // Test two rows
                    if (iPxlyCur < iNoise && iPxlyNext < iNoise)
                    { ScanBoundStart = PixelY; break; }
                }

                if (ScanBoundStart == 0) return false;

                // Searches one inch from the dark start for two pixels back at or above the
                // threshold, the line's bottom; ScanBoundIdx keeps the start so the centre can use
                // both ends.
                ScanBoundIdx = ScanBoundStart;
                ScanBoundStop = ScanBoundStart + DPI;
                ScanBoundStart = 0;

                for (int PixelY = ScanBoundIdx; PixelY < ScanBoundStop; PixelY++)
                {
                    iPxlyCur = img.RawHeadData[ScanLine, PixelY, Channel];
                    iPxlyNext = img.RawHeadData[ScanLine, (PixelY + 1), Channel];
                    // Test two rows
                    if (iPxlyCur >= iNoise && iPxlyNext >= iNoise)
                    { ScanBoundStart = PixelY; break; }
                }

                if (ScanBoundStart == 0) return false;

                // Math.Round rounds halves to even, so a line from row 300 to row 309 has a centre
                // of 304.5, which is stored as 304.
                HLinCnt[ScanCntr] = Math.Round((double)(ScanBoundIdx + ScanBoundStart) / 2);
                HLinYOffset[ScanCntr] = FirstHLine;
                HLinXOffset[ScanCntr] = ScanLine;
                 }
            
            // Now scan for the vertical lines
            for (int ScanCntr = 0; ScanCntr < dHLineV.Count(); ScanCntr++)
            {
                // Rows are placed relative to the edge row that the first column search found, not
                // relative to the top of the image.
                ScanLine = (int)Math.Round(DPI * dHLineV[ScanCntr]) + HLinYOffset[0];
                dHLineV[ScanCntr] = ScanLine;

                double PxlMin = (int)img.bitsMaxVal;
                double PxlMax = 0;

                for (int PixelX = 0; PixelX < (img.Width - 1); PixelX++)
                {
                    int pxlv = img.RawHeadData[PixelX, ScanLine, Channel];
                    if (pxlv > PxlMax) PxlMax = pxlv;
                    if (pxlv < PxlMin) PxlMin = pxlv;
                }

                double dSpread;

                dSpread = PxlMax - PxlMin;

                if (dSpread < Math.Max((0.1 * img.bitsMaxVal), 50)) return false;

                iNoise = (int)Math.Round(PxlMin + 0.5 * (dSpread));


                // Search for edge from left
                FirstHLine = -1;
                for (int PixelX = 0; PixelX < DPI; PixelX++)
                {
                    iPxlyCur = img.RawHeadData[PixelX, ScanLine, Channel];
                    iPxlyNext = img.RawHeadData[(PixelX + 1), ScanLine, Channel];
                    iPxlyNNext = img.RawHeadData[(PixelX + 2), ScanLine, Channel];

                    // Test 3 rows
                    if (iPxlyCur > iNoise && iPxlyNext > iNoise && iPxlyNNext > iNoise)
                    { FirstHLine = PixelX; /* Done */ break; }
                }

                if (FirstHLine == -1) return false;

                int ScanBoundStart = 0;
                int ScanBoundStop;
                int ScanBoundIdx;

                // The dark search window here runs from a quarter inch to one and a quarter inches
                // past the edge, which is wider than in the horizontal case.
                ScanBoundIdx = (int)Math.Round(DPI * 0.25) + FirstHLine;
                ScanBoundStop = (int)Math.Round(DPI * 1.25) + FirstHLine;

                for (int PixelX = ScanBoundIdx; PixelX < ScanBoundStop; PixelX++)
                {
                    iPxlyCur = img.RawHeadData[PixelX, ScanLine, Channel];
                    iPxlyNext = img.RawHeadData[(PixelX + 1), ScanLine, Channel];

                    // Test two rows
                    if (iPxlyCur < iNoise && iPxlyNext < iNoise)
                    { ScanBoundStart = PixelX; break; }
                }

                if (ScanBoundStart == 0) return false;

                ScanBoundIdx = ScanBoundStart;
                ScanBoundStop = ScanBoundStart + DPI;
                ScanBoundStart = 0;

                for (int PixelX = ScanBoundIdx; PixelX < ScanBoundStop; PixelX++)
                {
                    iPxlyCur = img.RawHeadData[PixelX, ScanLine, Channel];
                    iPxlyNext = img.RawHeadData[(PixelX + 1), ScanLine, Channel];
                    // Test two rows
                    if (iPxlyCur >= iNoise && iPxlyNext >= iNoise)
                    { ScanBoundStart = PixelX; break; }
                }

                if (ScanBoundStart == 0) return false;

                VLinCnt[ScanCntr] = Math.Round((double)(ScanBoundIdx + ScanBoundStart) / 2);
            }
 
            // Calculate the slopes
            for (int Cntr = 0; Cntr < (dHLine.Count() - 1); ++Cntr)
            {
                // Segment slope in degrees. At 240 DPI the first two columns are 180 and 600, so
                // they are 420 apart, and a 2-row rise gives atan(2/420), about 0.27 degrees.
                double dX = (dHLine[(Cntr + 1)] * DPI) - (dHLine[Cntr] * DPI);
                double dY = HLinCnt[(Cntr + 1)] - HLinCnt[Cntr];
                HLinSlope[Cntr] = Math.Atan(dY / dX) * (180 / Math.PI);
            }

            for (int Cntr = 0; Cntr < (dHLineV.Count() - 1); ++Cntr)
            {
                // dY here is this centre minus the next, the reverse of the horizontal order, so
                // the two signs follow different conventions. dX is a pixel-row difference because
                // dHLineV now holds rows.
                double dY = (VLinCnt[Cntr] - VLinCnt[(Cntr + 1)]);
                double dX = (dHLineV[(Cntr + 1)] - dHLineV[Cntr]);
                VLinSlope[Cntr] = Math.Atan(dY / dX) * (180 / Math.PI);
            }

            // The last slot of each slope array holds the end-to-end slope between the first and
            // last lines, after the four segment slopes.
            double dxf = ((dHLine[(dHLine.Count() - 1)] * DPI) - (dHLine[0] * DPI));
            double dyf = (HLinCnt[(HLinCnt.Count() - 1)] - HLinCnt[0]);
            double ydf = (VLinCnt[0] - VLinCnt[(VLinCnt.Count() - 1)]);
            double dxx = (dHLineV[(dHLineV.Count() - 1)] - dHLineV[0]);

            HLinSlope[(dHLine.Count() - 1)] = Math.Atan(dyf / dxf) * (180 / Math.PI);
            VLinSlope[(dHLineV.Count() - 1)] = Math.Atan(ydf / dxx) * (180 / Math.PI);


            // Output starts only after every search has succeeded, so a false return adds nothing
            // to the list or to OutData.
            for (int Cntr = 0; Cntr < dHLine.Count(); ++Cntr)
            {   MeasurementsText.Items.Add(string.Format("Horizontal line center #{0} found at {1}x{2}", (Cntr + 1), dHLine[Cntr] * DPI, HLinCnt[Cntr]));
                OutData += string.Format(",{0},{1}", dHLine[Cntr] * DPI, HLinCnt[Cntr]); 
            }

            for (int Cntr = 0; Cntr < (dHLine.Count() - 1); ++Cntr)
            {   MeasurementsText.Items.Add(string.Format("Calculated slope for segment #{0:d} of {1:f2} degrees.",Cntr + 1,HLinSlope[Cntr]));
                OutData += string.Format(",{0}", HLinSlope[Cntr]);
            }

            MeasurementsText.Items.Add(string.Format("Calculated slope for end to end of {0:f2} degrees.", HLinSlope[dHLine.Count() - 1]));
            OutData += string.Format(",{0}", HLinSlope[dHLine.Count() - 1]);

            for (int Cntr = 0; Cntr < dHLineV.Count(); ++Cntr)
            { MeasurementsText.Items.Add(string.Format("Vertical line center #{0} found at {1}x{2}", (Cntr + 1), VLinCnt[Cntr], dHLineV[Cntr]));
                OutData += string.Format(",{0},{1}", VLinCnt[Cntr], dHLineV[Cntr]); 
            }

            for (int Cntr = 0; Cntr < (dHLineV.Count() - 1); ++Cntr)
            { MeasurementsText.Items.Add(string.Format("Calculated slope for segment #{0:d} of {1:f2} degrees.", Cntr + 1, VLinSlope[Cntr]));
                OutData += string.Format(",{0}",VLinSlope[Cntr]); }

            MeasurementsText.Items.Add(string.Format("Calculated slope for end to end of {0:f2} degrees.", VLinSlope[dHLineV.Count() - 1]));
            OutData += string.Format(",{0}", VLinSlope[dHLineV.Count() - 1]);

            return true;
        }

        /// <summary>
        /// For each used channel, reports the average per-column min-to-max range and the mean
        /// pixel value of each column group, all mapped to 8 bits. It then reports the averages
        /// over every group of every channel.
        /// </summary>
        void MeasureImage()
        {
            uint val, mx, mn;

            // The sample band starts at row 301, so an image of 501 rows or more gets a full
            // 200-row band.
            if (_ScannerData.Height < 501 || _ScannerData.Width < 350 || _ScannerData.numChansAllocated < 1)
            {
                MeasurementsText.Items.Add("Invalid Image, can not processes measurements");
                return;
            }

            int SampleRows, GroupWidth, Iterations;

            SampleRows = Math.Min(_ScannerData.Height - 301, 200);
            // Integer division applies here. With a Width of 2048, GroupWidth is 170, and groups
            // close at columns 170, 340, … 2040 and at 2047, so the first group has 171 columns
            // and the last has 7.
            GroupWidth = _ScannerData.Width / 12;
            Iterations = 0;

            MeasurementsText.Items.Add(string.Format("Sampled image is {0}x{1} pixels.  Sampled 12 groups of {2}x{3} rows.", _ScannerData.Width, _ScannerData.Height, GroupWidth, SampleRows));

            double ColCnt = 0;
            double PxlCnt = 0;
            double RangeSum = 0;
            double ValSum = 0;
            double tGroupCnt = 0;
            double tRSum = 0;
            double tVSum = 0;

            // Full-scale value for bitsSig bits, for example 1023 for 10 bits; MapTo8BitSpace uses
            // it only below 8 bits.
            double divisor = (1 << _ScannerData.bitsSig) - 1;

            for (int cl = 0; cl < 4; ++cl)
            {
                // Only the first four slots are checked, and a slot whose ChanDef is 0 or less is
                // skipped. cl is used directly as the RawHeadData channel index.
                if (_ScannerData.ChanDef[cl] > 0)
                {
                    // These per-channel sums reset for each channel, while tRSum, ValSum and
                    // tGroupCnt keep accumulating across all channels.
                    Iterations = 0;
                    ColCnt = 0;
                    PxlCnt = 0;
                    RangeSum = 0;
                    tVSum = 0;

                    for (int cx = 0; cx < _ScannerData.Width; ++cx)
                    {
                        // mn and mx reset for every column, so each range is taken within one
                        // column's sampled rows.
                        mn = 255;
                        mx = 0;
                        for (int cy = 301; cy < 301 + SampleRows; ++cy)
                        {
                            val = _ScannerData.RawHeadData[cx, cy, cl];
                            val = MapTo8BitSpace((ushort)val, _ScannerData.bitsSig, divisor);

                            if (val > mx)
                                mx = val;
                            if (val < mn)
                                mn = val;

                            tVSum += val;
                            PxlCnt++;
                        }

                        RangeSum += (mx - mn);
                        ColCnt++;

                        // A group closes after column cx has been added, when cx is a positive
                        // multiple of GroupWidth or is the last column. Range is averaged per
                        // column and value per pixel.
                        if (((cx > 0) && ((cx % GroupWidth) == 0)) || (cx == (_ScannerData.Width - 1)))
                        {
                            string sData;
                            Iterations++;
                            sData = string.Format("Element {0} Channel {1} Avg Range {2,0:0.0}, Avg Value {3,0:0.0}", Iterations, cl + 1, RangeSum / ColCnt, tVSum / PxlCnt);
                            MeasurementsText.Items.Add(sData);
                            tRSum += (RangeSum / ColCnt);
                            tGroupCnt++;
                            ValSum += (tVSum / PxlCnt);

                            mn = 255;
                            mx = 0;
                            ColCnt = 0;
                            RangeSum = 0;
                            tVSum = 0;
                            PxlCnt = 0;
                        }
                    }
                }
            }

            // If no ChanDef entry is positive, tGroupCnt stays 0 and both overall figures are 0/0,
            // which is NaN.
            string sData2 = string.Format("Overall Avg Range {0,0:0.0}, overall Avg {1,0:0.0}", tRSum / tGroupCnt, ValSum / tGroupCnt);
            MeasurementsText.Items.Add(sData2);
        }

        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Copy_Click(object sender, EventArgs e)
        {
            string OutPut = "";
            foreach (object Line in MeasurementsText.Items)
            {
                OutPut += (Line.ToString() + System.Environment.NewLine);
            }
            // The clipboard takes no empty text; with nothing measured there is nothing to copy.
            if (OutPut.Length > 0)
                Clipboard.SetText(OutPut);
        }

        /// <summary>
        /// Maps a sample to the range 0 to 255. 8-bit data passes through; wider data drops its low
        /// bitsSig-8 bits, so a 12-bit 4095 becomes 255; narrower data is scaled by 255/bitsMaxVal,
        /// so a 6-bit 32 gives about 129.5, truncated to 129.
        /// </summary>
        private static byte MapTo8BitSpace(ushort data, byte bitsSig, double bitsMaxVal)
        {
            if (bitsSig == 8)
                return (byte)data;
            if (bitsSig > 8)
                return (byte)(data>>(bitsSig-8));
            return (byte)((data*255.0)/bitsMaxVal);
        }

        /// <summary>
        /// Finds 101 successive dark lines down the column 1.5 inches across, in channel 0. It then
        /// compares the span from the first line to the last with ten inches at the Y DPI. Lines
        /// are listed as they are found, so a failure part way leaves the earlier lines in the list
        /// and returns false with no summary.
        /// </summary>
        bool MeasureLinearity()
        {
            MainForm.StreamData img;
            int iNoise = 0;
            int DPI;
            int xDPI;

            double[] dHLine = { 1.5 };

            ushort iPxlyCur;
            ushort iPxlyNext;
            ushort iPxlyNNext;
            int FirstHLine = 0;
            int iXOffset;
            int Channel = 0;

            img = _ScannerData;
            // DPI takes the Y resolution and steps along the rows, while xDPI takes the X
            // resolution and picks the column 1.5 inches across.
            DPI = img.ActualYDPI();
            xDPI = img.ActualXDPI();

            for (int ScanCntr = 0; ScanCntr < dHLine.Count(); ScanCntr++)
            {
                double dSpread;
      
                // Test 3 rows of pixels along the H line for an edge
                iXOffset = (int)Math.Round(xDPI * dHLine[ScanCntr]);

                double PxlMin = (int)img.bitsMaxVal;
                double PxlMax = 0;

                for (int PixelY = 0; PixelY < (img.Height - 1); PixelY++)
                {
                    int pxlv = img.RawHeadData[iXOffset, PixelY, Channel];
                    if (pxlv > PxlMax) PxlMax = pxlv;
                    if (pxlv < PxlMin) PxlMin = pxlv;
                }

                dSpread = PxlMax - PxlMin;

                if (dSpread < Math.Max((0.1 * img.bitsMaxVal), 50)) return false;
                // The threshold sits 75% of the contrast above the minimum, for example 170 for a
                // minimum of 20 and a maximum of 220. This is stricter than the midpoint that
                // MeasureSkew uses.
                iNoise = (int)Math.Round(PxlMin + (0.75 * (dSpread)));

                // Search for edge from top
                FirstHLine = 0;

                for (int PixelY = 0; PixelY < (DPI * 2); PixelY++)
                {
                    iPxlyCur = img.RawHeadData[iXOffset, PixelY, Channel];
                    iPxlyNext = img.RawHeadData[iXOffset, (PixelY + 1), Channel];
                    iPxlyNNext = img.RawHeadData[iXOffset, (PixelY + 2), Channel];

                    // Test 3 rows
                    if (iPxlyCur > iNoise && iPxlyNext > iNoise && iPxlyNNext > iNoise)
                    { FirstHLine = PixelY; break; }
                }

                // As in MeasureSkew, an edge found at row 0 counts as not found.
                if (FirstHLine == 0) return false;

                int ScanBoundStop;
                int ScanBoundIdx;

                // The first line is searched for between a quarter inch and half an inch below the
                // bright edge.
                ScanBoundIdx = (int)Math.Round(DPI * 0.25) + FirstHLine;
                ScanBoundStop = (int)Math.Round(DPI * 0.5) + FirstHLine;

                // PB holds the previous pitch, L2 the previous line's StartY, L1 the first line's
                // StartY, and L10 the StartY of the most recent tenth line.
                int PB = 0;
                int L2 = 0;
                int L1 = 0;
                int L10 = 0;

                // Test up to 101 lines

                for (int k = 0; k <= 100; k++)
                {
                    bool bFlag = true;

                    int StartY = 0;
                    int StopY = 0;

                    // Search for 1/2 way between
                    for (int PixelY = ScanBoundIdx; PixelY < ScanBoundStop; PixelY++)
                    {
                        // Stops at the second-last row so that PixelY + 1 stays inside the image.
                        if (PixelY >= img.Height - 1) break;

                        iPxlyCur = img.RawHeadData[iXOffset, PixelY, Channel];
                        iPxlyNext = img.RawHeadData[iXOffset, (PixelY + 1), Channel];

                        // While bFlag is true the loop looks for the line's dark start; after
                        // that, it looks for the bright pixels that end the line.
                        if (bFlag)
                        {
                            // Test two rows
                            if (iPxlyCur < iNoise && iPxlyNext < iNoise)
                            { StartY = PixelY; bFlag = false; }
                        }
                        else
                        {
                            if (iPxlyCur > iNoise && iPxlyNext > iNoise)
                            {
                                StopY = PixelY;
                                break;
                            }
                        }
                    }
                    // A StartY or StopY of 0 means the window ran out before the line's start or
                    // end, and the measurement ends.
                    if (StartY == 0 || StopY == 0) return false;

                    // The first line's start is moved down by round(0.0066666 * DPI) rows, which
                    // is 4 rows at 600 DPI and 2 at 300 DPI. That adjusted row becomes the
                    // reference for L1 and L10.
                    if (k == 0)
                    {
                        //Fudge this by 0.0066666"
                        StartY += (int)Math.Round(0.0066666 * DPI);
                        MeasurementsText.Items.Add(string.Format("Line {0}:\t{1}px", (k + 1), StartY));
                        L1 = StartY;
                        L10 = StartY;
                    }
                    else if (k == 1)
                        MeasurementsText.Items.Add(string.Format("Line {0}:\t{1}px\tDelta {2}", (k + 1), StartY, StartY - L2));
                    else if (k % 10 == 0)
                    {
                        // Delta is the pitch from the previous line, and Delta-T is the previous
                        // pitch minus this one, so a steady pitch prints 0. On lines k = 10, 20, …
                        // 100, the distance from the previous tenth line is printed as well.
                        MeasurementsText.Items.Add(string.Format("Line {0}:\t{1}px\tDelta {2}\tDelta-T {3}\t10th {4}", k + 1, StartY, StartY - L2, PB - (StartY - L2), StartY - L10));
                        L10 = StartY;
                    }
                    else
                        MeasurementsText.Items.Add(string.Format("Line {0}:\t{1}px\tDelta {2}\tDelta-T {3}", k + 1, StartY, StartY - L2, PB - (StartY - L2)));



                    // The next window starts at this line's bright end and spans an eighth of an
                    // inch, so each line must start within 1/8 inch of the previous line's end.
                    ScanBoundIdx = StopY;
                    ScanBoundStop = ScanBoundIdx + (int)Math.Round(0.125 * DPI);
                    PB = StartY - L2;
                    L2 = StartY;

                }

                // L1 becomes the span across 100 pitches, from the adjusted first start to the
                // 101st start. It is compared with DPI * 10, a 0.1-inch pitch: at 600 DPI, a span
                // of 6006 gives a difference of 6, which is 0.1%.
                L1 = L2 - L1;
                MeasurementsText.Items.Add(string.Format("Actual distance: {0}, Calculated @ {1}DPI: {2}, Difference {3} ({4}%)", L1, DPI, (DPI * 10.0), L1 - (DPI * 10.0), ((L1 - (DPI * 10.0)) / (DPI * 10.0)) * 100.0));
            }

            return true;
        }

        private void Linearity_Click(object sender, EventArgs e)
        {
            // The result is ignored; on failure the list gets no summary line.
            MeasureLinearity();
        }

        private void MeasureHead_Click(object sender, EventArgs e)
        {
            MeasureImage();
        }

        private void btnSkew_Click(object sender, EventArgs e)
        {
            string OutData = "";
            // OutData starts empty, and both it and the result are discarded, so only the list box
            // shows the outcome.
            MeasureSkew(_ScannerData, ref OutData);
        }
    }
}
