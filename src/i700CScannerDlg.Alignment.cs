/*
 * Analyses scanned test-sheet images (MainForm.StreamData) by thresholding single columns and rows
 * of channel 0 of RawHeadData to find bright regions and dark marks, and it also holds a block of
 * motor toggle handlers and a few form event handlers. ProcessAlignmentForm measures one head's
 * mark positions, PPF difference and buried-pixel count; MeasureSkew turns five column and five
 * row mark centres into angles; MeasureLinearity follows a 101-line ladder to find stalls,
 * overspeeds and overall length error. CheckAlignmentForms divides totals it is given by the sheet
 * count and turns the averages into status lines and warning text. All measurements report through
 * _frm.AddItemToStatus, and DrawCross writes markers back into the measured image, so it runs only
 * after scanning is done.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace FentaRen
{
    public partial class i700CScannerDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Measures one head on an alignment sheet: mark positions at two columns and two rows, the
        /// buried pixel count and PPFDifference. It returns false without touching the ref values
        /// when the image is shorter than 8 units, a rail row lies below its end or a mark is not
        /// found.
        /// </summary>
        private bool ProcessAlignmentForm(MainForm.StreamData img, bool bBottomHead, int iSheetNum, ref double PPFDifference, ref int iBuriedPixels, ref string OutData)
        {
            int iTempData = 0;
            int iRailPos;
            // Positions are in units of iDPI pixels: the two columns searched for horizontal marks
            // and the two rows searched for vertical marks. With iDPI 200 the columns are 200 and
            // 1500 and the rows 2050 and 150 before shifting. The PPF maths subtracts entry 1 from
            // entry 0, so the order matters.
            double[] dLineCenter = new double[] { 1, 7.5 };
            double[] dYLine = new double[] { 10.25, .75 };
            double[] dXData = new double[dLineCenter.Count()];
            double[] dYData = new double[dYLine.Count()];
            // Holds, for each column, the row where the bright region starts; only entry 0 is used
            // later, to shift the row scans.
            int[] iShadowSkew = new int[dLineCenter.Count()];
            ushort thispixel, nextpixel, thirdpixel;
            int iXPosInformation;
            int iYPosInformation;
            string sSide = (!bBottomHead) ? "Top" : "Bottom";
            int iDPI = img.ScanDPI(img.scanDPI);
            // A -1 from ScanDPI falls back to 240 pixels per unit, as in MeasureSkew.
            if (iDPI == -1)
                iDPI = 240;

            // The 8-unit check covers the column scans; the row at 10.25 units is checked
            // separately against Height in the row loop.
            if (  img.Height < (iDPI * 8) )
                return false;

            int xVal = 0;
            for (int i = 0; i < dLineCenter.Count(); i++)
            {
                // Rounded to the nearest pixel column, e.g. iDPI 240 × 7.5 = 1800.
                int imageposition = (int)Math.Round((iDPI * dLineCenter[i]));

                // The threshold below is the midpoint of the darkest and brightest values in the
                // column.
                double darkest = (int)(img.bitsMaxVal); double brightest = 0;

                // darkest starts at bitsMaxVal and brightest at 0, so the first sample sets both.
                // The scan covers every row except the last.
                for (int y = 0; y < img.Height - 1; y++)
                {
                    iTempData = img.RawHeadData[imageposition, y, 0];
                    if (iTempData > brightest)
                        brightest = iTempData;

                    if (iTempData < darkest)
                        darkest = iTempData;
                }

                // Low-contrast columns fail the whole measurement. With bitsMaxVal 255 the limit
                // is max(25.5, 50) = 50; with 65535 it is 6553.5.
                if ((brightest - darkest) < Math.Max(.1 * img.bitsMaxVal, 50))
                    return false;


                // Threshold halfway between the extremes, e.g. darkest 20 and brightest 220 give
                // 120.
                iTempData = (int)Math.Round((darkest + (brightest - darkest) * .5));

                iXPosInformation = 0;

                // Despite its name, x walks rows (the second index) down column imageposition,
                // within the first 2 units, and looks for three bright pixels in a row. Reading x
                // + 2 needs about 2 × iDPI + 2 rows, which the 8-unit height check covers.
                for (int x = 0; x < iDPI * 2; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, 0];
                    nextpixel = img.RawHeadData[imageposition, x + 1, 0];
                    thirdpixel = img.RawHeadData[imageposition, x + 2, 0];

                    if ((thispixel > iTempData) && (nextpixel > iTempData) && (thirdpixel > iTempData))
                    {
                        iXPosInformation = x;
                        break;
                    }
                }

                // 0 is the not-found value, so a bright run that begins on row 0 is also treated
                // as not found.
                if (iXPosInformation == 0)
                    return false;

                xVal = 0;
                // The mark search window runs from 0.25 to 1.0 units past the bright start. With
                // iDPI 200 and a start of 40, that is rows 90 to 239.
                int beginningrange = (int)Math.Round(iDPI * .25) + iXPosInformation;
                int endingrange = ((int)Math.Round(iDPI * 1.0) + iXPosInformation);

                // The first row where two consecutive pixels fall below the threshold is taken as
                // the mark's top edge; a single dark pixel is not enough.
                for (int x = beginningrange; x < endingrange; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, 0];
                    nextpixel = img.RawHeadData[imageposition, x + 1, 0];

                    if ((thispixel < iTempData) && (nextpixel < iTempData))
                    {
                        xVal = x;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;

                // The top-edge row feeds the horizontal PPF figure, and the bright start is kept
                // for shifting the rows.
                dXData[i] = xVal;
                iShadowSkew[i] = iXPosInformation;
            } //while xData point

            for (int i = 0; i < dYLine.Count(); i++)
            {
                // Rail rows follow the sheet: they are offset by the bright start found in the
                // first column, e.g. 200 × 10.25 + 40 = 2090.
                iRailPos = (int)Math.Round(iDPI * dYLine[i]) + iShadowSkew[0];
                if (iRailPos >= img.Height)
                    return false;

                double darkest = (int)(img.bitsMaxVal); double brightest = 0;

                // Gives the same midpoint threshold as the column scans, but taken across the full
                // width of this row.
                for (int x = 0; x < img.Width - 1; x++)
                {
                    iTempData = img.RawHeadData[x, iRailPos, 0];
                    if (iTempData > brightest)
                        brightest = iTempData;

                    if (iTempData < darkest)
                        darkest = iTempData;
                }

                if ((brightest - darkest) < Math.Max(.1 * img.bitsMaxVal, 50))
                    return false;


                iTempData = (int)Math.Round((darkest + (brightest - darkest) * .5));

                iYPosInformation = -1;

                // Here y walks columns (the first index) along row iRailPos, within the first
                // unit, looking for three bright pixels in a row.
                for (int y = 0; y < iDPI; y++)
                {
                    thispixel = img.RawHeadData[y, iRailPos, 0];

                    nextpixel = img.RawHeadData[y + 1, iRailPos, 0];

                    thirdpixel = img.RawHeadData[y + 2, iRailPos, 0];

                    if ((thispixel > iTempData) && (nextpixel > iTempData) && (thirdpixel > iTempData))
                    {
                        iYPosInformation = y;
                        break;
                    }
                }

                // This pass uses -1 as the not-found value, so a bright run at column 0 is
                // accepted here, unlike in the column pass.
                if (iYPosInformation == -1)
                    return false;

                xVal = 0;              

                // Mark window from 0.25 to 1.25 units past the bright column.
                int beginningrange = (int)Math.Round(iDPI * .25) + iYPosInformation;
                int endingrange = (int)Math.Round(iDPI * 1.25) + iYPosInformation;

                // For the bottom head the window moves 7.5 units further across, e.g. 1500 columns
                // at iDPI 200.
                if (bBottomHead)
                {
                    beginningrange += (int)(Math.Round(iDPI * 7.5));
                    endingrange += (int)(Math.Round(iDPI * 7.5));
                }
                

                // The first column with two consecutive dark pixels is stored as the vertical mark
                // position for this row.
                for (int y = beginningrange; y < endingrange; y++)
                {
                    thispixel = img.RawHeadData[y, iRailPos, 0]; 
                    nextpixel = img.RawHeadData[y + 1, iRailPos, 0]; 

                    if ((thispixel < iTempData) && (nextpixel < iTempData))
                    {
                        xVal = y;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;

                dYData[i] = xVal;
            } //while yData point

            // Buried pixels: columns are scanned inward from the left edge (top head) or the right
            // edge (bottom head), for up to 100 columns. Each column is searched down its rows for
            // two consecutive pixels above the fixed raw value 100, not the computed threshold.
            // Both loop conditions test for -1, so the scan stops at the first hit.
            iBuriedPixels = -1;
            iRailPos = (bBottomHead) ? img.Width - 1 : 0;
            int iEndRail = (bBottomHead) ? iRailPos - 100: iRailPos + 100;
            int iIncrement = (bBottomHead) ? -1: 1;

            for (int i = iRailPos; i != iEndRail && iBuriedPixels == -1; i = i + iIncrement)
            {
                for (int y = 0; y < img.Height - 2 && iBuriedPixels == -1; y++)
                {
                    thispixel = img.RawHeadData[i, y, 0];
                    nextpixel = img.RawHeadData[i, y + 1, 0];

                    if ((thispixel > 100) && (nextpixel > 100))
                    {
                        // The top head counts from the left edge and the bottom head from the
                        // right: with Width 2000, a hit at i = 1995 gives 2000 − 1996 = 4. A hit
                        // in the first column scanned gives 0 for either head.
                        iBuriedPixels = (bBottomHead) ? img.Width - (i+1): i;
                    }
                }
            }

            // No hit within 100 columns also reports 0, the same as a hit in the outermost column.
            if (iBuriedPixels == -1)
                iBuriedPixels = 0;


            // Each figure is an edge offset in inches (pixels over iDPI), divided by the units between
            // its two sample points and scaled by 12. Example with iDPI 100: rows 412
            // and 409 give 3/100 = 0.03, over the 6.5 spacing that is 0.004615, and times 12 that
            // is 0.0554. The rail rows use a spacing of 9.5 in the same way.
            double num = ((dXData[0] - dXData[1]) / iDPI);
            double denom = Math.Abs((dLineCenter[0] - dLineCenter[1]));
            double HPPF = ((num / denom) * 12);
            double vNum = ((dYData[0] - dYData[1]) / iDPI);
            double vDenom = Math.Abs((dYLine[0] - dYLine[1]));
            double VPPF = ((vNum / vDenom) * 12);

            // Positive when the horizontal figure is larger than the vertical one.
            PPFDifference = HPPF - VPPF;

            // HLenPx and VLenPx are the sample spacings in pixels, e.g. 6.5 × 200 = 1300 and 9.5 ×
            // 200 = 1900.
            _frm.AddItemToStatus(string.Format("----- Sheet {0} {1} head alignment raw information ------",iSheetNum,sSide));       
            _frm.AddItemToStatus(string.Format("  Info: H1 {0}, H2 {1}, V1 {2}, V2 {3}, HDiffPx {4}, HLenPx {5}, VDiffPx {6}, VLenPx {7}",
                dXData[0],dXData[1],dYData[0],dYData[1],dXData[0]-dXData[1],Math.Abs((dLineCenter[0]-dLineCenter[1]) * iDPI),
                dYData[0] - dYData[1], Math.Abs((dYLine[0] - dYLine[1]) * iDPI)));
            _frm.AddItemToStatus(string.Format("  Info: HDiff {0:0.0000}, VDiff {1:0.0000},  HDist {2:0.0000} VDist {3:0.0000} HPPF {4:0.0000}, VPPF {5:0.0000}, PPFD {6:0.0000} Buried {7}", 
                num, vNum, denom, vDenom, HPPF, VPPF, PPFDifference, iBuriedPixels));

            // Crosses are drawn only after every scan because DrawCross writes 128 and 255 into
            // channel 0 of this same image. Drawing earlier would change the pixels that later
            // scans read. Each horizontal mark gets a cross at its column and found row, plus a
            // full-width line along that row.
            for (int i = 0; i < dLineCenter.Count(); i++)
            {
                DrawCross(img, (int)Math.Round(dLineCenter[i]*iDPI), (int)dXData[i], true, false);
            }

            for (int i = 0; i < dYLine.Count(); i++)
            {
                // Each vertical mark gets a cross at its found column on the shifted rail row,
                // plus a full-height line through that column.
                DrawCross(img, (int) dYData[i], (int)Math.Round(dYLine[i]*iDPI) + iShadowSkew[0], false, true);
            }

            return true;
        }

        /// <summary>
        /// Finds both edges of five horizontal and five vertical marks, takes their centres, and
        /// reports segment and end-to-end angles in degrees. It fails under the same contrast and
        /// not-found conditions as ProcessAlignmentForm, and needs 11 units of height. OutData is
        /// appended to only after every mark is found, so on false it is left as it was.
        /// </summary>
        private bool MeasureSkew(MainForm.StreamData img, ref string OutData)
        {
            int iTempData = 0;
            int iRailPos;
            // At iDPI 200 the columns are 150, 500, 850, 1200 and 1550; the rows before shifting
            // are 150, 625, 1100, 1575 and 2050.
            double[] dLineCenter = new double[] {.75, 2.5,4.25,6,7.75};
            double[] dYLine = new double[] {.75,3.125, 5.5, 7.875,10.25};

            ushort thispixel, nextpixel, thirdpixel;
            int iXPosInformation, iYPosInformation;
            int iDPI = img.ScanDPI(img.scanDPI);
            // Selects the colour channel read by every scan here; it is fixed at 0.
            int iColor = 0;
            if (iDPI == -1)
                iDPI = 240;

            // 11 units are needed because the lowest row sits at 10.25 units plus the shift;
            // unlike ProcessAlignmentForm, there is no per-row Height check.
            if (img.Height < (iDPI * 11))
                return false;

            double[] dXData = new double[dLineCenter.Count()];
            double[] dYData = new double[dYLine.Count()];
            int[] iShadowSkew = new int[dLineCenter.Count()];
            int[] iYShadowSkew = new int[dLineCenter.Count()];
            double[] dXSlope = new double[dLineCenter.Count()];
            double[] dYSlope = new double[dYLine.Count()];

            int xVal;
            for (int i = 0; i < dLineCenter.Count(); i++)
            {
                int imageposition = (int)Math.Round(iDPI * dLineCenter[i]);

                double darkest = (int)(img.bitsMaxVal); double brightest = 0;

                for (int y = 0; y < img.Height - 1; y++)
                {
                    iTempData = img.RawHeadData[imageposition, y, iColor];
                    if (iTempData > brightest)
                        brightest = iTempData;

                    if (iTempData < darkest)
                        darkest = iTempData;
                }

                if ((brightest - darkest) < Math.Max(.1 * img.bitsMaxVal, 50))
                    return false;


                iTempData = (int)Math.Round((darkest + (brightest - darkest) * .5));

                iXPosInformation = 0;

                for (int x = 0; x < iDPI * 2; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, iColor];
                    nextpixel = img.RawHeadData[imageposition, x + 1, iColor];
                    thirdpixel = img.RawHeadData[imageposition, x + 2, iColor];

                    if ((thispixel > iTempData) && (nextpixel > iTempData) && (thirdpixel > iTempData))
                    {
                        iXPosInformation = x;
                        break;
                    }
                }

                if (iXPosInformation == 0)
                    return false;

                xVal = 0;
                int beginningrange = (int)Math.Round(iDPI * .25) + iXPosInformation;
                int endingrange = ((int)Math.Round(iDPI * 1.0) + iXPosInformation);

                for (int x = beginningrange; x < endingrange; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, iColor];
                    nextpixel = img.RawHeadData[imageposition, x + 1, iColor]; 

                    if ((thispixel < iTempData) && (nextpixel < iTempData))
                    {
                        xVal = x;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;
                // After the mark's top edge, the search continues up to one unit further for two
                // pixels back at or above the threshold; that gives the bottom edge.
                beginningrange = xVal;
                endingrange = xVal + iDPI;
                xVal = 0;

                for (int x = beginningrange; x < endingrange; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, iColor]; 
                    nextpixel = img.RawHeadData[imageposition, x + 1, iColor]; 
                    
                    if (thispixel >= iTempData && nextpixel >= iTempData)
                    {
                        xVal = x;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;

                // The centre is the rounded mean of the two edges. Math.Round rounds halves to
                // even, so edges 300 and 311 give 305.5, which becomes 306.
                dXData[i] = Math.Round((beginningrange + xVal) / 2.0);
                iShadowSkew[i] = iXPosInformation;
                iYShadowSkew[i] = imageposition;
            } //while xData point

            for (int i = 0; i < dYLine.Count(); i++)
            {
                // Same shifted rail row as in ProcessAlignmentForm: units times iDPI plus the
                // first column's bright start.
                iRailPos = (int)Math.Round(iDPI * dYLine[i]) + iShadowSkew[0];
                // From here on dYLine holds pixel rows, not units. dLineCenter stays in units and
                // is multiplied by iDPI wherever it is used, and the slope and output
                // code below depends on this difference.
                dYLine[i] = iRailPos;

                double darkest = (int)(img.bitsMaxVal); double brightest = 0;

                for (int x = 0; x < img.Width - 1; x++)
                {
                    iTempData = img.RawHeadData[x, iRailPos, iColor];
                    if (iTempData > brightest)
                        brightest = iTempData;

                    if (iTempData < darkest)
                        darkest = iTempData;
                }

                if ((brightest - darkest) < Math.Max(.1 * img.bitsMaxVal, 50))
                    return false;


                iTempData = (int)Math.Round((darkest + (brightest - darkest) * .5));

                iYPosInformation = -1;

                for (int y = 0; y < iDPI; y++)
                {
                    thispixel = img.RawHeadData[y, iRailPos, iColor];

                    nextpixel = img.RawHeadData[y + 1, iRailPos, iColor];
                    
                    thirdpixel = img.RawHeadData[y + 2, iRailPos, iColor];

                    if ((thispixel > iTempData) && (nextpixel > iTempData) && (thirdpixel > iTempData))
                    {
                        iYPosInformation = y;
                        break;
                    }
                }

                if (iYPosInformation == -1)
                    return false;

                xVal = 0;              

                int beginningrange = (int)Math.Round(iDPI * .25) + iYPosInformation;
                int endingrange = (int)Math.Round(iDPI * 1.25) + iYPosInformation;

                // Unlike ProcessAlignmentForm, this pass has no bottom-head shift, so the window
                // is always 0.25 to 1.25 units past the bright column.
                for (int y = beginningrange; y < endingrange; y++)
                {
                    thispixel = img.RawHeadData[y, iRailPos, iColor];
                    nextpixel = img.RawHeadData[y + 1, iRailPos, iColor];

                    if ((thispixel < iTempData) && (nextpixel < iTempData))
                    {
                        xVal = y;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;

                
                beginningrange = xVal;
                endingrange = xVal + iDPI;
                xVal = 0;
                
                // The index here walks columns along the rail row to find the trailing edge of the
                // vertical mark.
                for (int x = beginningrange; x < endingrange; x++)
                {
                    thispixel =  img.RawHeadData[x, iRailPos, iColor];
                    nextpixel = img.RawHeadData[x + 1, iRailPos, iColor]; 

                    if (thispixel >= iTempData && nextpixel >= iTempData)
                    {
                        xVal = x;
                        break;
                    }
                }

                if (xVal == 0)
                    return false;

                // Centre column of the vertical mark, rounded the same way as dXData.
                dYData[i] = Math.Round((beginningrange + xVal) / 2.0);
            } //while yData point

            // Angle of each segment between neighbouring horizontal marks, using atan of the row
            // change over the column change. At iDPI 200, columns 150 and 500 with rows 400 and
            // 403 give atan(3/350) ≈ 0.491 degrees.
            for (int i = 0; i < dLineCenter.Count() - 1; i++)
            {
                double xDif = dLineCenter[i + 1] * iDPI - dLineCenter[i] * iDPI;
                double yDif = dXData[i + 1] - dXData[i];

                dXSlope[i] = (Math.Atan(yDif / xDif) * (180 / Math.PI));
            }

            // Vertical segments use the column change over the row change, with the column taken
            // as upper minus lower. A mark that moves left further down the sheet therefore gives
            // a positive angle.
            for (int i = 0; i < dYLine.Count()-1; i++)
            {
                double xDif = dYData[i] - dYData[i + 1];
                double yDif = dYLine[i + 1] - dYLine[i];

                dYSlope[i] = (Math.Atan(xDif / yDif) * (180 / Math.PI));
            }

            // End-to-end spans from the first mark to the last; their angles fill the final slot
            // of each slope array, after the four segment angles.
            double D1 = dLineCenter[dLineCenter.Count() - 1] * iDPI - dLineCenter[0] * iDPI;
            double D2 = dXData[dXData.Count() - 1] - dXData[0];
            double D3 = dYData[0] - dYData[dYData.Count() - 1];
            double D4 = dYLine[dYLine.Count() - 1] - dYLine[0];

            dXSlope[dLineCenter.Count() - 1] = (Math.Atan(D2 / D1) * (180 / Math.PI));
            dYSlope[dYLine.Count() - 1] = (Math.Atan(D3 / D4) * (180 / Math.PI));

            // Every field is prefixed with a comma, giving 30 fields in all: five column/row
            // pairs, four segment angles, one end-to-end angle, five column/row pairs for the
            // vertical marks, four segment angles and one end-to-end angle.
            for (int i = 0; i < dLineCenter.Count(); i++)
            {
                _frm.AddItemToStatus(string.Format("Horizontal line center #{0} found at {1}x{2}", i + 1, dLineCenter[i] * iDPI, dXData[i]));
                OutData += string.Format(",{0},{1}", dLineCenter[i] * iDPI, dXData[i]);
            }

            for (int i = 0; i < dLineCenter.Count() - 1; i++)
            {
                _frm.AddItemToStatus(string.Format("Calculated slope for segment #{0} of {1:F2} degrees.", i + 1, dXSlope[i])); 
                OutData += string.Format(",{0}", dXSlope[i]);
            }

            _frm.AddItemToStatus(string.Format("Calculated slope for end to end of {0:F2} degrees.", dXSlope[dLineCenter.Count() - 1])); 
            OutData += string.Format(",{0}", dXSlope[dLineCenter.Count() - 1]);

            // Vertical marks are printed column first, then row, in the same order as the
            // horizontal ones.
            for (int i = 0; i < dYLine.Count(); i++)
            {
                _frm.AddItemToStatus(string.Format("Vertical line center #{0} found at {1}x{2}", i + 1, dYData[i], dYLine[i])); 
                OutData += string.Format(",{0},{1}", dYData[i], dYLine[i]);
            }

            for (int i = 0; i < dYLine.Count()-1; i++)
            {
                _frm.AddItemToStatus(string.Format("Calculated slope for segment #{0} of {1:F2} degrees.", i + 1, dYSlope[i])); 
                OutData += string.Format(",{0}", dYSlope[i]);
            }

            _frm.AddItemToStatus(string.Format("Calculated slope for end to end of {0:F2} degrees.", dYSlope[dYLine.Count() - 1])); 
            OutData += string.Format(",{0}", dYSlope[dYLine.Count() - 1]);

            return true;
        }

        /// <summary>
        /// Runs two passes, top then bottom, turning averaged totals into status lines and
        /// appending each warning plus a newline to Errors. It always returns true. iNumSheets must
        /// be non-zero, because the speed check divides integers and would throw
        /// DivideByZeroException.
        /// </summary>
        private bool CheckAlignmentForms(double PPFDifferenceTopTotal, double PPFDifferenceBottomTotal, int iBuriedPixelsTopTotal, 
            int iBuriedPixelsBottomTotal, int iOverallDifTotal, int iNumSheets, ref string Errors)
        {
            double ave;
            int ii;
            bool bBottom;
            string strSide;

            for (int i = 0; i < 2; ++i)
            {
                if (i == 0)
                {
                    bBottom = false;
                    // Average PPF difference times 1000, e.g. a total of 0.03 over 2 sheets gives
                    // 15.
                    ave = PPFDifferenceTopTotal / iNumSheets * 1000;
                    // Rounded average buried count. Halves round to even, so a total of 25 over 2
                    // sheets gives 12.
                    ii = (int)Math.Round((double)iBuriedPixelsTopTotal / iNumSheets);
                    strSide = "Top";
                }
                else
                {
                    bBottom = true;
                    ave = PPFDifferenceBottomTotal / iNumSheets * 1000;
                    ii = (int)Math.Round((double)iBuriedPixelsBottomTotal / iNumSheets);
                    strSide = "Bottom";
                }

                _frm.AddItemToStatus(string.Format("----- {0} head alignment information (position and skew) ------", strSide));

                // Averages below 1 warn that the head is not under the rail, 1 to 20 are within
                // specification, and more than 20 warn that it is too far.
                if (ii < 1)
                {
                    string strError = string.Format("  WARNING: {0} Head out of position- head not under rail, move head towards rail.", strSide);
                    _frm.AddItemToStatus(strError);
                    Errors += strError + "\n";
                } 
                else
                {
                    if (ii > 20)
                    {
                        string strError = string.Format("  WARNING: {0} Head out of position- head too far from rail, move head away from rail. {1} buried pixels detected ******", strSide, ii);
                        _frm.AddItemToStatus(strError);
                        Errors += strError + "\n";
                    } 
                    else
                    {
                        string strError = string.Format("  {0} Head position within specifications - {1} buried pixels.", strSide, ii);
                        _frm.AddItemToStatus(strError);
                    }
                }

                // The bottom head's sign is flipped before the checks, so a bottom average of 15
                // is reported as outboard late by 15.0.
                if (bBottom == true)
                {
                    ave = -ave;
                }

                // Only magnitudes above 10 warn, so exactly 10 is within specification. An average
                // of exactly 0 falls into the "late" branch.
                if (Math.Abs(ave) > 10)
                {
                    if (ave > 0)
                    {
                        string strError = string.Format("WARNING: {0} Head out of alignment (skew)- outboard early by {1:0.0} thousandths per foot", strSide, Math.Abs(ave));
                        _frm.AddItemToStatus(strError);
                        Errors += strError + "\n";
                    } 
                    else
                    {
                        string strError = string.Format("WARNING: {0} Head out of alignment (skew)- outboard late by {1:0.0} thousandths per foot", strSide, Math.Abs(ave));
                        _frm.AddItemToStatus(strError);
                        Errors += strError + "\n";
                    }
                }
                else
                {
                    if (ave > 0)
                    {
                        string strError = string.Format("{0} Head alignment (skew) within specifications - outboard early by {1:0.0} thousandths per foot", strSide, Math.Abs(ave));
                        _frm.AddItemToStatus(strError);
                    } 
                    else
                    {
                        string strError = string.Format("{0} Head alignment (skew) within specifications - outboard late by {1:0.0} thousanths per foot", strSide, Math.Abs(ave));
                        _frm.AddItemToStatus(strError);
                    }
                }   

                // The speed check runs only in the top pass. Integer division truncates toward
                // zero: a total of −95 over 3 sheets gives −31, which warns, while −90 gives −30,
                // which passes.
                if (bBottom == false)
                {
                    string strError = "";
                    if (Math.Abs(iOverallDifTotal / iNumSheets) > 30)
                    {
                        strError = string.Format("WARNING: Overall average sheet speed incorrect, speed off by {0} pixels over 11 inches", (iOverallDifTotal / iNumSheets));
                        _frm.AddItemToStatus(strError);
                        Errors += strError + "\n";
                    } 
                    else
                    {
                        strError = string.Format("Overall average sheet speed good, speed off by {0} pixels over 11 inches", (iOverallDifTotal / iNumSheets));
                        _frm.AddItemToStatus(strError);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Marks a point in channel 0. It optionally draws a full-width line along CenterY and a
        /// full-height line through CenterX in value 128, then arms of 5 pixels each way in 255.
        /// The centre pixel is never written. Indices are not range-checked, so the centre must lie
        /// at least 5 pixels inside the image, and the lines must fall inside it.
        /// </summary>
        private void DrawCross(MainForm.StreamData img, int CenterX, int CenterY, bool bHorizontalLine, bool bVerticalLine)
        {
            if (bHorizontalLine == true)      //draw horizontal line at centerY
            {
                for (int i = 0; i < img.Width; ++i)
                {
                    if (i != CenterX)
                    {
                        img.RawHeadData[i, CenterY, 0] = 128;
                    }
                }
            }

            if (bVerticalLine == true)      //draw vertical line at centerX
            {
                for (int i = 0; i < img.Height; ++i)
                {
                    if (i != CenterY)
                    {
                        img.RawHeadData[CenterX, i, 0] = 128;
                    }
                }
            }

            for (int i = CenterX - 5; i <= CenterX + 5; ++i)
            {
                if (i != CenterX)
                {
                    img.RawHeadData[i, CenterY, 0] = 255;
                }
            }

            for (int i = CenterY - 5; i <= CenterY + 5; ++i)
            {
                if (i != CenterY)
                {
                    img.RawHeadData[CenterX, i, 0] = 255;
                }
            }
        }

        /// <summary>
        /// Integer line drawing from (x0, y0) to (x1, y1), both ends included, writing Color into
        /// channel 0. From (0,0) to (4,2), err starts at 2 and the plotted points are (0,0), (1,0),
        /// (2,1), (3,1) and (4,2).
        /// </summary>
        private void Drawline(MainForm.StreamData img, int x0, int y0, int x1, int y1, ushort Color)
        {
            int dx = Math.Abs(x1 - x0);
            int sx = x0 < x1 ? 1 : -1;
            int dy = Math.Abs(y1 - y0);
            int sy = y0 < y1 ? 1 : -1;
            int err = ((dx > dy) ? dx : -dy) / 2;

            for (;;)
            {
                img.RawHeadData[x0, y0, 0] = Color;
                if (x0 == x1 && y0 == y1)
                    break;
                int e2 = err;
                if (e2 > -dx) { err -= dy; x0 += sx; }
                if (e2 < dy) { err += dx; y0 += sy; }
            }
        }  

        /// <summary>
        /// Follows a ladder of 101 dark lines down one column and compares each spacing with one
        /// hundredth of 10 Y units. It reports stalls and overspeeds, the total travel from the
        /// first line to the last, and its error. Errors and iOverallDiff are written only when
        /// every line is found.
        /// </summary>
        private bool MeasureLinearity(MainForm.StreamData img, int iSheetNum,  ref int iOverallDiff, ref string Errors)
        {
            int iYDPI, iXDPI;

            double[] dLine = new double[] { 1.33 };

            ushort thispixel, nextpixel, thirdpixel;
            int iYPosInformation;
            string strErrors = "";
            iYDPI = img.ActualYDPI();
            iXDPI = img.ActualXDPI();


            // Uses the measured Y DPI; the ladder needs just over 10 units of height.
            if (img.Height < (iYDPI * 10.5))          //sheet is less than 10.5
                return false;

            // Every column gets a threshold at 75 % of the way from its darkest to its brightest
            // value, e.g. 20 and 220 give 170. Only one column is read afterwards, yet any
            // low-contrast column fails the test.
            int[] iMiddlePt = new int[(int)img.Width];

            for (int i = 0; i < (int)img.Width; ++i)
            {
                double darkest = (int)(img.bitsMaxVal);
                double brightest = 0;

                for (int y = 0; y < img.Height - 1; y++)
                {
                    int iTempData = img.RawHeadData[i, y, 0];
                    if (iTempData > brightest)
                        brightest = iTempData;

                    if (iTempData < darkest)
                        darkest = iTempData;
                }

                if ((brightest - darkest) < Math.Max(.1 * img.bitsMaxVal, 50))
                    return false;


                iMiddlePt[i] = (int)Math.Round((darkest + (brightest - darkest) * .75));
            }

            //now deal with image
            for (int i = 0; i < dLine.Count(); i++)
            {
                // The ladder column is 1.33 X units in, e.g. column 399 at 300 DPI.
                int imageposition = (int)Math.Round(iXDPI * dLine[i]);
                iYPosInformation = 0;

                // Finds the first run of three bright rows within 2 Y units; 0 is the not-found
                // value.
                for (int x = 0; x < iYDPI * 2; x++)
                {
                    thispixel = img.RawHeadData[imageposition, x, 0]; 
                    nextpixel = img.RawHeadData[imageposition, x + 1, 0]; 
                    thirdpixel = img.RawHeadData[imageposition, x + 2, 0]; 

                    if ((thispixel > iMiddlePt[imageposition]) && (nextpixel > iMiddlePt[imageposition]) && (thirdpixel > iMiddlePt[imageposition]))
                    {
                        iYPosInformation = x;
                        break;
                    }
                }

                if (iYPosInformation == 0)
                    return false;

                int xVal = 0;
                int xVal2 = 0;
                int iLastXVal = 0;
                int iXVal3 = 0;
                int iSumDelta = 0;
                int iFirstPos = 0;
                int iResult;

                string strOutputString;
                bool bFoundFirstLine;

                // The first line is searched for 0.25 to 0.5 units past the bright start; later
                // windows are placed relative to the previous line.
                int beginningrange = (int)Math.Round(iYDPI * .25) + iYPosInformation;
                int endingrange = ((int)Math.Round(iYDPI * .5) + iYPosInformation);

                // iOriginalPos is 10 units in pixels. xlength uses integer division for the
                // expected spacing, e.g. 3000 gives 30 and 2999 gives 29.
                int iOriginalPos = (int)Math.Round(iYDPI * 10.0);

                int xlength = iOriginalPos / 100; //we are going to use integer math

                int iTenthPos = 0;

                // Example: at 300 DPI this is round(1.99998) = 2 pixels, added only to the first
                // line's position.
                int iShaftOffset = (int)Math.Round(.0066666 * iYDPI); 
                
                // For each of the 101 lines the scan finds a dark start (three pixels below the
                // threshold), then a bright return (three above), inside the current window.
                for (int z = 0; z <= 100; z++)
                {
                    bFoundFirstLine = true;
                    xVal = 0;
                    xVal2 = 0;

                    for (int y = beginningrange; y < endingrange; y++)
                    {
                        thispixel = img.RawHeadData[imageposition, y, 0]; 
                        nextpixel = img.RawHeadData[imageposition, y + 1, 0]; 
                        thirdpixel = img.RawHeadData[imageposition, y + 2, 0]; 

                        if (bFoundFirstLine == true)
                        {
                            if ((thispixel < iMiddlePt[imageposition]) && (nextpixel < iMiddlePt[imageposition]) && (thirdpixel < iMiddlePt[imageposition] ))
                            {
                                xVal = y;  //start of first black line
                                bFoundFirstLine = false;
                            }
                        }
                        else
                        {
                            if ((thispixel > iMiddlePt[imageposition]) && (nextpixel > iMiddlePt[imageposition]) && (thirdpixel > iMiddlePt[imageposition]))
                            {
                                xVal2 = y;  //end of first black line
                                break;
                            }
                        }
                    }

                    // Returning here skips the final append, so stall text already gathered in
                    // strErrors is dropped.
                    if ((xVal == 0) || (xVal2 == 0))
                    {
                        _frm.AddItemToStatus(string.Format("Warning: Unable to test linearity of sheet.  Unable to detect line {0} on ladder",z+1));
                        return false;
                    }

                    iXVal3 = 0;
                    int iCurrentDelta = 0;

                    // The first line sets the reference and the tenth-line marker; iXVal3 stays 0,
                    // so no spacing check runs for it.
                    if (z == 0)
                    {
                        xVal += iShaftOffset;
                        strOutputString = string.Format("Line {0}:\t{1}px",z + 1, xVal);
                        iFirstPos = xVal;
                        iTenthPos = xVal;
                    }
                    else
                        if (z == 1)
                        {
                            iXVal3 = xVal - iLastXVal;
                            strOutputString = string.Format("Line {0}:\t{1}px\tDelta {2}",z + 1 , xVal,xVal - iLastXVal);
                        }
                        else
                            if ((z % 10) == 0)
                            {
                                iXVal3 = (xVal - iLastXVal);
                                // Delta-T is the previous spacing minus this one, e.g. spacings of
                                // 31 then 29 give 2.
                                iCurrentDelta = (iSumDelta - (xVal - iLastXVal));

                                strOutputString = string.Empty;
                                strOutputString = string.Format("Line {0}:\t{1}px\tDelta {2}\tDelta-T {3}\t10th {4}", z + 1, xVal, iXVal3, iCurrentDelta, xVal - iTenthPos);
                                iTenthPos = xVal;
                            }
                            else
                            {
                                iXVal3 = (xVal - iLastXVal);
                                iCurrentDelta = (iSumDelta - (xVal - iLastXVal));

                                strOutputString = string.Empty;
                                strOutputString = string.Format("Line {0}:\t{1}px\tDelta {2}\tDelta-T {3}", z + 1, xVal, iXVal3, iCurrentDelta);
                            }

                    // With xlength 30, a spacing of 36 (6 over) is a stall, 24 (6 under) an
                    // overspeed, and 25 to 35 pass. Flagged lines get a small cross at the ladder
                    // column and the line's start row, without full lines.
                    if (iXVal3 > 0)
                    {
                        if (((iXVal3 - xlength) > 5))
                        {
                            strErrors += string.Format("Sheet {0} stall detected: {1}\r\n", iSheetNum, strOutputString);
                            DrawCross(img, imageposition, xVal, false, false);

                            _frm.AddItemToStatus(strOutputString + " (** STALL **)");
                        }
                        else if (((iXVal3 - xlength) < -5))
                        {
                            strErrors += string.Format("Sheet {0} overspeed detected: {1}\r\n", iSheetNum, strOutputString);
                            DrawCross(img, imageposition, xVal, false, false);

                            _frm.AddItemToStatus(strOutputString + " (** STALL **)");
                        }
                        else
                        {
                            _frm.AddItemToStatus(strOutputString);
                        }
                    }
                    else
                    {
                        _frm.AddItemToStatus(strOutputString);
                    }

                    // The next window starts where this line ended and spans 0.125 × iYDPI.
                    beginningrange = xVal2;
                    endingrange = beginningrange + (int)Math.Round(.125 * iYDPI);
                    // iSumDelta keeps this spacing for the next line's Delta-T.
                    iSumDelta = xVal - iLastXVal;
                    iLastXVal = xVal;
                }

                // Total travel is measured from the offset-adjusted first line. For example, 3030
                // against an expected 3000 is a 1 % error, which is above the 0.8 limit and is
                // added to the errors.
                iResult = iLastXVal - iFirstPos;
                strOutputString = string.Format("Actual distance: {0}, Calculated @ {1}DPI: {2}, Difference {3} ({4}%)",iResult,iYDPI,iOriginalPos,iResult - iOriginalPos,
                    (((double)iResult - (double)iOriginalPos)/(double)iOriginalPos) * 100);

                _frm.AddItemToStatus(strOutputString);

                if (Math.Abs((((double)iResult - (double)iOriginalPos)/(double)iOriginalPos) * 100) > .8)
                    strErrors += "Sheet length off by > .5%: " + strOutputString + "\n";

                // Only the last ladder line processed sets iOverallDiff, and only when every one
                // of its 101 lines was found.
                iOverallDiff = iResult - iOriginalPos;
            }
            // Errors receives all stall, overspeed and length messages at once, only on a
            // successful pass.
            if (strErrors.Length > 0)
                Errors += strErrors;
            return true;
        }
        #region Motor Control
        /// <summary>
        /// Each of the fourteen handlers below follows the same pattern. It sends "-" when its flag
        /// is set and "+" when it is not, with the motor number as the second argument, then flips
        /// the flag and refreshes the UI.
        /// </summary>
        private void Motor1_Click(object sender, System.EventArgs e)
        {
            if (_M1On)
                SendCommand("-", "1", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "1", "", "", "", "", "", 2000, 3);


            // The flag flips whatever SendCommand returns, so it records the last command sent
            // rather than a confirmed motor state.
            _M1On = !_M1On;
            RefreshUIStates();
        }

        private void Motor2_Click(object sender, System.EventArgs e)
        {
            if (_M2On)
                SendCommand("-", "2", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "2", "", "", "", "", "", 2000, 3);


            _M2On = !_M2On;
            RefreshUIStates();
        }

        private void Motor3_Click(object sender, System.EventArgs e)
        {
            if (_M3On)
                SendCommand("-", "3", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "3", "", "", "", "", "", 2000, 3);


            _M3On = !_M3On;
            RefreshUIStates();
        }
        private void Motor4_Click(object sender, System.EventArgs e)
        {
            if (_M4On)
                SendCommand("-", "4", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "4", "", "", "", "", "", 2000, 3);


            _M4On = !_M4On;
            RefreshUIStates();
        }
        private void Motor5_Click(object sender, System.EventArgs e)
        {
            if (_M5On)
                SendCommand("-", "5", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "5", "", "", "", "", "", 2000, 3);


            _M5On = !_M5On;
            RefreshUIStates();
        }
        private void Motor6_Click(object sender, System.EventArgs e)
        {
            if (_M6On)
                SendCommand("-", "6", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "6", "", "", "", "", "", 2000, 3);


            _M6On = !_M6On;
            RefreshUIStates();
        }
        private void Motor7_Click(object sender, System.EventArgs e)
        {
            if (_M7On)
                SendCommand("-", "7", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "7", "", "", "", "", "", 2000, 3);


            _M7On = !_M7On;
            RefreshUIStates();
        }
        private void Motor8_Click(object sender, System.EventArgs e)
        {
            if (_M8On)
                SendCommand("-", "8", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "8", "", "", "", "", "", 2000, 3);


            _M8On = !_M8On;
            RefreshUIStates();
        }
        private void Motor9_Click(object sender, System.EventArgs e)
        {
            if (_M9On)
                SendCommand("-", "9", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "9", "", "", "", "", "", 2000, 3);


            _M9On = !_M9On;
            RefreshUIStates();
        }
        private void Motor10_Click(object sender, System.EventArgs e)
        {
            if (_M10On)
                SendCommand("-", "10", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "10", "", "", "", "", "", 2000, 3);

            _M10On = !_M10On;
            RefreshUIStates();
        }
        private void Motor11_Click(object sender, System.EventArgs e)
        {
            if (_M11On)
                SendCommand("-", "11", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "11", "", "", "", "", "", 2000, 3);


            _M11On = !_M11On;
            RefreshUIStates();
        }
        private void Motor12_Click(object sender, System.EventArgs e)
        {
            if (_M12On)
                SendCommand("-", "12", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "12", "", "", "", "", "", 2000, 3);


            _M12On = !_M12On;
            RefreshUIStates();
        }

        private void Motor13_Click(object sender, System.EventArgs e)
        {
            if (_M13On)
                SendCommand("-", "13", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "13", "", "", "", "", "", 2000, 3);


            _M13On = !_M13On;
            RefreshUIStates();
        }

        private void Motor14_Click(object sender, System.EventArgs e)
        {
            if (_M14On)
                SendCommand("-", "14", "", "", "", "", "", 2000, 3);
            else
                SendCommand("+", "14", "", "", "", "", "", 2000, 3);


            _M14On = !_M14On;
            RefreshUIStates();
        }
        #endregion

        /// <summary>
        /// Changing the checkbox only re-runs RefreshUIStates.
        /// </summary>
        private void chkSimulateFromDisk_CheckedChanged(object sender, System.EventArgs e)
        {
            RefreshUIStates();
        }


        private void ButtonTips_Popup(object sender, PopupEventArgs e)
        {

        }

        private void btnBenchTest_Click(object sender, EventArgs e)
        {
            // The UI stays locked while BenchTest runs and while the modal message box is open;
            // UnlockUI runs after the box is dismissed. On failure the message includes
            // _CalSystemError.
            LockUI(); 
            if (BenchTest() == false)
                MessageBox.Show("Head Bench Test ** FAILED ** :" + _CalSystemError);
            else
                MessageBox.Show("Head Bench Test passed with no issues");
            UnlockUI();
        }

        /// <summary>
        /// Disposes the designer components only when called with disposing true, then lets the
        /// base form release its own resources.
        /// </summary>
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
