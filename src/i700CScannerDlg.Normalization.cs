/*
 * Runs the scanner's two setup procedures against the attached bed and writes their results to
 * disk. BuildNormalization first tunes hardware settings for each DPI: dark checks, a Vref search,
 * per-tap ADC offsets, LED relative power and per-tap gains. UpdateHWSettingsForEntireModeSet
 * spreads each of these results across the mode table. It then runs DoNormPass for eight modes,
 * and PopulateNormData fans each pass's per-column offsets and gains out into related modes.
 * BuildCalibration scans a sheet three times under each of two read settings, measures a paper
 * patch, a gray patch and the sheet thickness, and hands them to the calibration data. Every
 * analysis reads _IncomingScannerData after the scan that precedes it and writes into the shared
 * MainForm._PhxNormData or _CalibrationData, so the order of scan, check and update steps matters
 * throughout.
 */
using System;

using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using BufferAcquisition;

namespace FentaRen
{
    public partial class i700CScannerDlg : Form
    {
        #region Normalization

        /// <summary>
        /// Logs every failure through AddCalError and returns false at the first failed command,
        /// scan or check. It returns true only after all stages have run and the file has been
        /// saved. The outer loop runs once per DPI, and inside it heads 0 and 1 are handled in turn
        /// for each hardware stage.
        /// </summary>
        private bool BuildNormalization(Form CalDlg, bool bVerbose = false)
        {
            // Head range is inclusive, so the head loops visit heads 0 and 1.
            const int iHeadStart = 0;
            const int iHeadEnd = 1;
            // Starting Vref for every head; the Vref search steps down from this value.
            const int HdMetric = 22;
            // Passed as the first argument of SetMode and MapModeSettingsToModeNumber. DoNormPass
            // passes the mapped ReadMode in that same position.
            const int PWR_LOC = 1;
            // Passed both to StartScanning and to the final Save call.
            const bool bSaveFile = true;
            // Scratch data shared by all eight DoNormPass calls. Each pass overwrites it, so
            // PopulateNormData must copy it out before the next pass runs.
            MainForm.PhxIntermediateNormData NormData = new MainForm.PhxIntermediateNormData();
            int iStartingVrefValue = HdMetric;
            // Inclusive range, so two DPI passes run: index 0 and index 1.
            int iDPIStart = 0;
            int iDPIEnd = 1;

            // Modes measured in the full per-pixel pass. Entry i pairs with row i of
            // piLimitedModeRange, so both must keep eight entries in the same order.
            int[] iModeList = new int[8] { 22, 23, 54, 55, 4, 36, 6, 38 };
            // The first four modes of iModeList fill every channel of their target modes; the
            // remaining four fill only the last channel (see PopulateNormData).
            int iNumBoundaryModes = 4;

            int iLoop = 0;
            // Row i lists the mode numbers that receive the data measured for iModeList[i]. For
            // example, row 4 sends mode 4's data to modes 0, 1, 4 and 5. Row 0 holds every mode
            // whose number mod 4 is 0, 1 or 2, and row 1 holds every mode whose number mod 4 is 3,
            // across 0..55.
            int[][] piLimitedModeRange =
                {
                new int [] { 0, 4, 8, 12, 16, 20, 22, 24, 28, 32, 36, 40, 44, 48, 52,
                             1, 5, 9, 13, 17, 21, 25, 29, 33, 37, 41, 45, 49, 53,
                             2, 6, 10, 14, 18, 22, 26, 30, 34, 38, 42, 46, 50, 54 },
                new int [] { 3, 7, 11, 15, 19, 23, 27, 31, 35, 39, 43, 47, 51, 55 },
                new int [] { 24, 52, 25, 53, 26, 54 },
                new int [] { 27, 55 },
                new int [] { 0, 1, 4, 5 },
                new int [] { 28, 29, 36, 37 },
                new int [] { 2, 6 },
                new int [] { 30, 38 }
                };

            // Clears the shared normalization data before anything is tuned; every later step
            // writes into this object.
            MainForm._PhxNormData.Reset();
            _bPrePick = false;

            int iModeNumber = -1;
            MainForm.PhxNormalizationData OriginalNormData = MainForm._PhxNormData.DeepCopy();

            _frm.AddItemToStatus(String.Format("***** Starting Scanner Normalization *****"));

            // Go to standby mode now
            if (!SendCommand("M"))
            {
                // Returns before any table values or scans are attempted if the standby command
                // fails.
                AddCalError("Bed is not responding to commands.");
                return false;
            }

            for (int iDPILoop = iDPIStart; iDPILoop <= iDPIEnd; iDPILoop++)
            {
                // DPI index 0 selects setting 2 and index 1 selects setting 3, matching the 300
                // and 600 labels in the status text.
                int iDPISetting = (iDPILoop == 0) ? 2 : 3;
                _ = OriginalNormData.TableSize[iDPILoop];
                if (bVerbose)
                {
                    _frm.AddItemToStatus(String.Format("{0}DPI head testing and AFE / LED normalization pass...", iDPILoop == 0 ? "300" : "600"));
                }

                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                    // The head that is not under test: 1 when testing head 0, and 0 when testing
                    // head 1.
                    int iOpposingHead = (iHeadLoop != 0) ? 0 : 1;

                    if (bVerbose)
                    {
                        _frm.AddItemToStatus(String.Format("  Starting dark check head tests..."));
                    }

                    {
                        // All hardware tuning in the two head loops below edits this single mode,
                        // power setting 1 at the current DPI.
                        iModeNumber = MainForm._PhxNormData.MapModeSettingsToModeNumber(PWR_LOC, 1, iDPISetting);
                        // First dark check: all four LED power factors of both heads are set to 0.
                        // Vref 22, offset 105 and gain 4 are seeded on all six taps of the head
                        // under test.
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 0] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 1] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 2] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 3] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 0] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 1] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 2] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 3] = 0;

                        MainForm._PhxNormData.iHeadVref[iModeNumber, iHeadLoop] = iStartingVrefValue;
                        for (int iTapLoop = 0; iTapLoop < 6; iTapLoop++)
                        {
                            MainForm._PhxNormData.iHeadOffset[iModeNumber, iHeadLoop, iTapLoop] = 105;
                            MainForm._PhxNormData.iHeadGain[iModeNumber, iHeadLoop, iTapLoop] = 4;
                        }

                        // Called after the table writes above, so the mode it selects carries the
                        // values just prepared. The same applies to every SetMode call that
                        // follows a table edit.
                        if (!SetMode(PWR_LOC, 1, iDPISetting, true, false, false, true))
                        {
                            AddCalError("The scanner failed to properly respond to the mode select command.");
                            return false;
                        }
                        // These five fields are set again before every scan in this file, so each
                        // scan gets its own line count and flags whatever an earlier step left.
                        _bDoStaticScan = true;
                        _iNumStaticLines = 100;
                        _bReceiveSingle = true;
                        _bSaveStreams = true;
                        _bQuietMode = true;

                        // Each dark check uses a 100-line static scan. The Vref search later uses
                        // 1000 lines.
                        if (!StartScanning(bSaveFile))
                        {
                            AddCalError("** Full Dark Scan Failure.");
                            return false;
                        }

                        if (bVerbose)
                        {
                            _frm.AddItemToStatus(String.Format("  Analyzing head {0} data for unexpected active pixels with all LEDs off...", iHeadLoop));
                        }

                        // Image has no LEDS enabled, thus data should be completely zero (no portion above threshold)
                        if (!VerifyScanData(iHeadLoop, 0, 0, false, false, false))
                        {
                            AddCalError(String.Format("** Head {0} pixel too light, sensor problem or ambient light leaking into sensor.  Check the scanner head and top latch.  Normalization is unable to complete.", iHeadLoop));
                            // Passes the failing scan data to the main form before returning.
                            _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                            return false;
                        }

                        // Second dark check: only the opposing head's LEDs are on (255). Any light
                        // on the head under test therefore comes from the other side. Vref, offset
                        // and gain are reseeded to the same starting values.
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 0] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 1] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 2] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 3] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 0] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 1] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 2] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 3] = 255;

                        MainForm._PhxNormData.iHeadVref[iModeNumber, iHeadLoop] = iStartingVrefValue;
                        for (int iTapLoop = 0; iTapLoop < 6; iTapLoop++)
                        {
                            MainForm._PhxNormData.iHeadOffset[iModeNumber, iHeadLoop, iTapLoop] = 105;
                            MainForm._PhxNormData.iHeadGain[iModeNumber, iHeadLoop, iTapLoop] = 4;
                        }

                        if (!SetMode(PWR_LOC, 1, iDPISetting, true, false, false, true))
                        {
                            AddCalError("The scanner failed to properly respond to the mode select command.");
                            return false;
                        }
                        _bDoStaticScan = true;
                        _iNumStaticLines = 100;
                        _bReceiveSingle = true;
                        _bSaveStreams = true;
                        _bQuietMode = true;

                        if (!StartScanning(bSaveFile))
                        {
                            AddCalError("** Opposing Head Dark Scan Failure.");
                            return false;
                        }

                        if (bVerbose)
                        {
                            _frm.AddItemToStatus(String.Format("  Analyzing head {0} data for unexpected active pixels with only opposing LEDs on...", iHeadLoop));
                        }

                        // Image has only the opposing Head LEDS enabled, thus data should be completely zero 
                        if (!VerifyScanData(iHeadLoop, 0, 255, false, false, true))
                        {
                            AddCalError(string.Format("** Head {0} unexpected light pixel.  Light from the opposing head is leaking into head {0}. Check the head offsets and gap.  Normalization is unable to complete.", iHeadLoop));
                            _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                            return false;
                        }
                    }

                    {
                        // Third check: the tested head's own LEDs are on at 255 and the opposing
                        // head is off. It is verified against the same 0..255 range and flags as
                        // the opposing-head check.
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 0] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 1] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 2] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 3] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 0] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 1] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 2] = 0;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iOpposingHead, 3] = 0;

                        if (!SetMode(PWR_LOC, 1, iDPISetting, true, false, false, true))
                        {
                            AddCalError("The scanner failed to properly respond to the mode select command.");
                            return false;
                        }

                        _bDoStaticScan = true;
                        _iNumStaticLines = 100;
                        _bReceiveSingle = true;
                        _bSaveStreams = true;
                        _bQuietMode = true;

                        if (!StartScanning(bSaveFile))
                        {
                            AddCalError("** Dark Scan Failure.");
                            return false;
                        }

                        if (bVerbose)
                        {
                            _frm.AddItemToStatus(String.Format("  Analyzing head {0} data for unexpected active pixels with LEDs enabled...", iHeadLoop));
                        }

                        if (!VerifyScanData(iHeadLoop, 0, 255, false, false, true))
                        {
                            AddCalError(String.Format("** Head {0} unexpected light pixel during LED on test.  Clean and check the scanner heads.", iHeadLoop));
                            _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                            return false;
                        }

                        if (bVerbose)
                        {
                            _frm.AddItemToStatus(String.Format("  Appropriate dark levels confirmed for head {0}.", iHeadLoop));
                        }
                    }
                }

                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                
                    // Yields the same mode number as in the dark checks. Vref, offsets and gains
                    // below are tuned for that one mode, head by head.
                    iModeNumber = MainForm._PhxNormData.MapModeSettingsToModeNumber(PWR_LOC, 1, iDPISetting);

                    if (bVerbose)
                    {
                        _frm.AddItemToStatus(String.Format("  Vref Normalization head {0}, multiple passes...", iHeadLoop));
                    }

                    for (int iTapLoop = 0; iTapLoop < 6; iTapLoop++)
                    {
                        // Offsets are fixed at 128 on all six taps while the Vref candidates are
                        // scanned.
                        MainForm._PhxNormData.iHeadOffset[iModeNumber, iHeadLoop, iTapLoop] = 128;
                    }

                    int iFinalVref = -1;
                    // Tries Vref 22, 21, 20, 19, 18 and 17, and stops as soon as one is accepted
                    // because iFinalVref is no longer -1. For example, if 22 and 21 fail and 20
                    // passes, 20 is kept and 19 to 17 are never scanned.
                    for (int iVrefCheckLoop = iStartingVrefValue; iVrefCheckLoop >= (iStartingVrefValue - 5) && iFinalVref == -1; iVrefCheckLoop--)
                    {
                        MainForm._PhxNormData.iHeadVref[iModeNumber, iHeadLoop] = iVrefCheckLoop;

                        if (!SetMode(PWR_LOC, 1, iDPISetting, true, false, false, true))
                        {
                            AddCalError("The scanner failed to properly respond to the mode select command.");
                            return false;
                        }

                        _bDoStaticScan = true;
                        _iNumStaticLines = 1000;
                        _bReceiveSingle = true;
                        _bSaveStreams = true;
                        _bQuietMode = true;

                        if (!StartScanning(bSaveFile))
                        {
                            AddCalError("** Dark Scan Failure.");
                            return false;
                        }

                        if (bVerbose)
                        {
                            _frm.AddItemToStatus(String.Format("  Analyzing scan data for Vref {0} validation...", iVrefCheckLoop));
                        }

                        // A candidate is accepted when the 1000-line scan passes VerifyScanData
                        // with bounds 1 and 65534.
                        if (VerifyScanData(iHeadLoop, 1, 65534, false, true, false))
                        {
                            if (bVerbose)
                            {
                                _frm.AddItemToStatus(String.Format("  Vref value accepted."));
                            }
                            iFinalVref = iVrefCheckLoop;
                            MainForm._PhxNormData.iHeadVref[iModeNumber, iHeadLoop] = iVrefCheckLoop;
                        }
                    }
                    // Still -1 here means none of the six candidates passed.
                    if (iFinalVref == -1)
                    {
                        AddCalError(String.Format("** Proper vRef value not found.  Head {0} failure.", iHeadLoop));
                        return false;
                    }


                    // Runs on the scan from the accepted Vref, since that is the last data
                    // acquired.
                    if (!RangeCheck(iHeadLoop, 5600))
                    {
                        AddCalError(String.Format("** Excessive noise found (> 5600 of 65535 units during dark scan).  Head {0} failure.", iHeadLoop));
                        _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                        return false;
                    }


                    if (bVerbose)
                    {
                        _frm.AddItemToStatus(String.Format("  Analyzing scan data for per-tap offset values..."));
                    }

                    // Each of the six taps covers iTapWidth pixels starting at iTap * iTapWidth.
                    // For example, tap 2 spans 2W up to 3W for width W.
                    for (int iTap = 0; iTap < 6; iTap++)
                    {
                        int iTapWidth = (iDPILoop == 0) ? TapPixels300DPI : TapPixels600DPI;
                        int iTapStartX = iTapWidth * iTap;
                        int iTapEndX = iTapStartX + iTapWidth;

                        // just look at the top 100 lines of bed to eval leakage 
                        int iMinSignalLevelAllAxis = FindMinInArea(iHeadLoop, iTapStartX, iTapEndX, 0, 100, 0);

                        // Maps the darkest level in the tap's first 100 lines to an offset. A
                        // minimum of 0 gives (int)(127.5 - 1 + 0.5) = 127. A minimum of 65535
                        // gives 666.67 * 127.5 / 250 = 340, so 127 - 340 = -213. Brighter dark
                        // levels therefore give lower offsets.
                        int iNewOffsetValue = (int)(-(iMinSignalLevelAllAxis / 65535d * 1.2d / 1.8d * 1000d) * 127.5 / 250d + 127.5 - 1d + 0.5);

                        MainForm._PhxNormData.iHeadOffset[iModeNumber, iHeadLoop, iTap] = iNewOffsetValue;

                        double iMaxSignalLevelAllAxis = FindMaxInArea(iHeadLoop, iTapStartX, iTapEndX, 0, 100, 0) / 65535d * 1.2d / 1.8d;
                    }
                }

                // Must run before iModeNumber is reassigned on the next line, since it
                // copies from that mode number.
                UpdateHWSettingsForEntireModeSet(iModeNumber);
                // Switches to the power setting 6 mode at this DPI for LED balancing and gain
                // setup.
                iModeNumber = MainForm._PhxNormData.MapModeSettingsToModeNumber(PWR_LOC, 6, iDPISetting);

                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                    {
                        // Both heads start with all four LED power factors at full scale (255)
                        // before the oversaturation loop.
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 0] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 1] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 2] = 255;
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, 3] = 255;
                    }
                }

                bool bReTest;
                // Repeats a full calibration-sheet scan while any channel of either head fails the
                // range check. Each failing channel loses 25 per round, for example 255, then 230,
                // then 205.
                do
                {

                    if (bVerbose)
                    {
                        _frm.AddItemToStatus(String.Format("  Oversaturation analysis..."));
                    }

                    if (!SetMode(PWR_LOC, 6, iDPISetting, true, false, false, true))
                    {
                        AddCalError("Scanner is not responding to the set mode command.");
                        return false;
                    }

                    // Unlike the dark checks, these stages read a sheet through ScanCalSheet
                    // instead of a static scan.
                    _bDoStaticScan = false;
                    _bReceiveSingle = true;
                    _bSaveStreams = true;
                    _bQuietMode = true;

                    // ScanCalSheet handles its own error reporting; this method only returns
                    // false.
                    if (!ScanCalSheet(CalDlg, false))
                    {
                        return false;
                    }

                    bReTest = false;
                    for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                    {

                        for (int iColorLoop = 0; iColorLoop < _IncomingScannerData[iHeadLoop].numChansAllocated; iColorLoop++)
                        {
                            // A channel fails when its data leaves 0..65534, and that channel's
                            // LED factor is lowered.
                            if (!VerifyChannelData(iHeadLoop, 0, 65534, iColorLoop, false, false, 1000))
                            {
                                // Image channel numbers are translated to LED slots, because
                                // iRelativePwrFactor is indexed by LED slot.
                                int iLEDChan = ImageChannelToLEDChannel(iModeNumber, iColorLoop);
                                MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, iLEDChan] =
                                MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, iLEDChan] - 25;
                                if (bVerbose)
                                {
                                    _frm.AddItemToStatus(String.Format("  Oversaturation of head {2} {0} channel detected, new LED on time of {1}.", _IncomingScannerData[iHeadLoop].ChanName(iColorLoop), MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, iLEDChan], iHeadLoop));
                                }
                                bReTest = true;

                            }
                        }

                    }
                }
                while (bReTest);

                if (bVerbose)
                {
                    _frm.AddItemToStatus(String.Format("  Clean scan acquired, analyzing relative power curves..."));
                }

                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {

                    int[] iChanMax = new int[] { 0, 0, 0, 0 };
                    // Starts at 65534, so any channel maximum below that becomes the common
                    // target.
                    int iCalcRelTopLevelOfAllMaxValues = 65534;

                    // Find the lowest channel maximum, adjust each LED's output to match this value
                    for (int iColorLoop = 0; iColorLoop < _IncomingScannerData[iHeadLoop].numChansAllocated; iColorLoop++)
                    {
                        // Measures the brightest value over the full width and the first 1000
                        // lines of the last sheet scan.
                        iChanMax[iColorLoop] = FindMaxInArea(iHeadLoop, 0, _IncomingScannerData[iHeadLoop].Width, 0, 1000, iColorLoop);

                        if (iChanMax[iColorLoop] < iCalcRelTopLevelOfAllMaxValues)
                        {
                            iCalcRelTopLevelOfAllMaxValues = iChanMax[iColorLoop];
                        }
                    }

                    for (int iColorLoop = 0; iColorLoop < _IncomingScannerData[iHeadLoop].numChansAllocated; iColorLoop++)
                    {
                        int iLEDChan = ImageChannelToLEDChannel(iModeNumber, iColorLoop);
                        int iCurrPower = MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, iLEDChan];
                        // Scales each LED factor by target / channel max. For example, maxima of
                        // 60000, 40000 and 50000 at factor 255 become 170, 255 and 204, so all
                        // channels aim at the dimmest one.
                        MainForm._PhxNormData.iRelativePwrFactor[iModeNumber, iHeadLoop, iLEDChan] =
                            (int)((double)iCalcRelTopLevelOfAllMaxValues / (double)iChanMax[iColorLoop] * iCurrPower);
                    }
                }

                // Copies the balanced LED factors (and the rest of this mode's settings) to the
                // related modes before the gain scan.
                UpdateHWSettingsForEntireModeSet(iModeNumber);

                // ADC gain setup step - single pass
                if (bVerbose)
                {
                    _frm.AddItemToStatus(String.Format("  Analyzing data from scan for per-tap gain values..."));
                }

                // A fresh sheet scan is taken with the balanced LED power, so gains are derived
                // from balanced data.
                if (!SetMode(PWR_LOC, 6, iDPISetting, true, false, false, true))
                {
                    AddCalError("Scanner is not responding to the set mode command.");
                    return false;
                }

                _bDoStaticScan = false;
                _bReceiveSingle = true;
                _bSaveStreams = true;
                _bQuietMode = true;

                if (!ScanCalSheet(CalDlg, false))
                {
                    return false;
                }

                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                    for (int iTap = 0; iTap < 6; iTap++)
                    {
                        // Holds the brightest value of any channel in this tap; gain is set from
                        // that peak.
                        int iCalcAbsMax = -1;
                        for (int iColorLoop = 0; iColorLoop < _IncomingScannerData[iHeadLoop].numChansAllocated; iColorLoop++)
                        {
                            int iTapWidth = (iDPILoop == 0 ? TapPixels300DPI : TapPixels600DPI);
                            int iTapStartX = iTapWidth * iTap;
                            int iTapEndX = iTapStartX + iTapWidth;
                            int iMaxSignalLevelAllAxis = FindMaxInArea(iHeadLoop, iTapStartX, iTapEndX, 0, 1000, iColorLoop);

                            if (iMaxSignalLevelAllAxis > iCalcAbsMax)
                            {
                                iCalcAbsMax = iMaxSignalLevelAllAxis;
                            }
                        }
                        double fGain = iCalcAbsMax / 65535d * 1.2d / 1.8d;
                        // A lower peak gives a higher gain step. For example, a peak of 31457
                        // gives fGain 0.32, 1.2 / 0.32 = 3.75, and (3.75 - 0.6) / 0.3 = 10.5,
                        // which is truncated to 10.
                        int iNewGain = (int)(Math.Truncate((1.2d / fGain - 0.6) / 0.3));

                        // SAFETY CHECK - we cant allow gain overrun on the head here
                        if (iNewGain > 31)
                        {
                            AddCalError(String.Format("** Head {0} Tap {1} requires too much gain to properly normalize. Normalization aborted.", iHeadLoop, iTap));
                            iNewGain = 31;   // log error and set to max value to allow the system to come up with at least some scanner settings 
                        }

                        // The gain is stored even after the over-limit error above, so the method
                        // continues with the value clamped to 31.
                        MainForm._PhxNormData.iHeadGain[iModeNumber, iHeadLoop, iTap] = iNewGain;
                    }
                }
                // Spreads the final gains to the related modes before the next DPI pass or the
                // per-pixel passes.
                UpdateHWSettingsForEntireModeSet(iModeNumber);
            }
            #region Pass One (Hd22 / Hd23 / Hd54 / Hd55, 300Dpi and portions of 600DPI Fast)

            // Eight modes at three runs each give 24 in the message; DoNormPass also takes one
            // static scan per mode.
            _frm.AddItemToStatus(String.Format("Full normalization starting, {0} sheets will be scanned...", (iModeList.Length * 3 /* runs per pass */)));

            for (iLoop = 0; iLoop < iModeList.Length; iLoop++)
            {
                // Runs with three gain passes per mode, and stops on the first mode that fails.
                if (!DoNormPass(CalDlg, bVerbose, iModeList[iLoop], ref NormData, 3))
                {
                    return false;
                }

                for (int iRangeIndex = 0; iRangeIndex < piLimitedModeRange[iLoop].Length; iRangeIndex++)
                {
                    // Copies the pass's data into every mode listed in the matching row. The first
                    // four rows get all channels and the rest get only the last channel.
                    PopulateNormData(piLimitedModeRange[iLoop][iRangeIndex], ref NormData, (iLoop < iNumBoundaryModes));
                }
            }

            #endregion

            // indicate that we differ from identity   
            MainForm._PhxNormData.bPerPixelCalIsIdentity = false;



            // GetValue returns the default path when the value is absent under an existing key, and null
            // when the key itself is absent.
            string SettingsValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Renvivik", "RootDirectory", @"C:\Scanner") ?? @"C:\Scanner";

            // Builds the base path under the root directory's model folder. Path.ChangeExtension
            // then appends the configured extension, because the base name has no dot.
            string sFile = "iNSIGHT 700c " + _SerialNumber + " Normalization";
            string NormalizationFilePath = System.IO.Path.Combine(Path.Combine(SettingsValue, "iNSIGHT 700c"), sFile);
            string sNormFile = Path.ChangeExtension(NormalizationFilePath, FentaRen.Properties.Settings.Default.NormalizationFileExtension);
            // The backup keeps the extensionless base name and adds its own suffix, so it never
            // collides with the real file.
            string sBakNormFile = NormalizationFilePath + ".normbak";
            // Any existing file is moved aside first. It is restored by nobody here, but it is
            // deleted only after Save succeeds, so a failed save leaves the previous file as the
            // backup.
            if (File.Exists(sNormFile))
            {
                if (File.Exists(sBakNormFile))
                {
                    File.Delete(sBakNormFile);
                }
                File.Move(sNormFile, sBakNormFile);
            }
            if (!MainForm._PhxNormData.Save(sNormFile, bSaveFile))
            {
                AddCalError("** Unable to save Normalization file.");
                return false;
            }
            else if (File.Exists(sBakNormFile))
            {
                File.Delete(sBakNormFile);
            }
            if (bVerbose)
            {
                _frm.AddItemToStatus("New Normalization values have been saved to disk.");
            }
            _frm.AddItemToStatus("***** Normalization complete ******");
            return true;
        }

        /// <summary>
        /// Looks up head 0's data-channel code for the image channel and searches head 0's four LED
        /// slots in iRelativePwrFactorChan. For data channel 4 it returns the index of the slot
        /// holding code 1. For data channels 1, 2 and 3 it returns 1, 2 or 3 as soon as any slot
        /// holds code 2, 3 or 4 respectively. It returns -1 when nothing matches.
        /// </summary>
        private int ImageChannelToLEDChannel(int iModeNum, int iImageChan)
        {
            int iDataChan = _IncomingScannerData[0].ChanDef[iImageChan]; // hard coded head 0
            for (int iLoop = 0; iLoop < 4; iLoop++)
            {
                if (iDataChan == 4 && MainForm._PhxNormData.iRelativePwrFactorChan[iModeNum, 0, iLoop] == 1) // hard code head 0 here
                {
                    return iLoop;
                }
                else if (iDataChan == 1 && MainForm._PhxNormData.iRelativePwrFactorChan[iModeNum, 0, iLoop] == 2) // hard code head 0 here
                {
                    return 1;
                }
                else if (iDataChan == 2 && MainForm._PhxNormData.iRelativePwrFactorChan[iModeNum, 0, iLoop] == 3) // hard code head 0 here
                {
                    return 2;
                }
                else if (iDataChan == 3 && MainForm._PhxNormData.iRelativePwrFactorChan[iModeNum, 0, iLoop] == 4) // hard code head 0 here
                {
                    return 3;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies the source mode's settings to every mode in its class out of 56, including the
        /// source itself. Sources with number mod 4 below 3 go to all modes with mod 4 of 0, 1 or 2
        /// (42 modes); mod 4 of 3 goes to the 14 modes with mod 4 of 3. For example, source 22 (mod
        /// 4 = 2) is copied to 0, 1, 2, 4, 5, 6 and so on.
        /// </summary>
        private void UpdateHWSettingsForEntireModeSet(int iSrcMode)
        {
            int iEquivPower = iSrcMode % 4;
            for (int iLoop = 0; iLoop < 56; iLoop++)
            {
                int iRes = iLoop % 4;
                bool bMode = false;
                if (iEquivPower < 3)
                {
                    if (iRes < 3)
                    {
                        bMode = true;
                    }
                }
                else
                {
                    if (iRes == 3)
                    {
                        bMode = true;
                    }
                }
                if (bMode)
                {
                    MainForm._PhxNormData.CopyMode(iSrcMode, iLoop, false, -1);
                }
            }
        }

        /// <summary>
        /// For each of the four taps, gets the column's channel code from ColumnChanDesc and finds
        /// the NormData channel with the same code. It then copies that channel's per-pixel offsets
        /// and gains for both heads into the mode's column tables. A code of -1 copies nothing.
        /// </summary>
        private void PopulateNormData(int iModeIndex, ref MainForm.PhxIntermediateNormData NormData, bool bAllChannels = true)
        {
            for (int iTapLoop = 0; iTapLoop < 4 /* TOTAL_CMOS_TAP_COUNT */; iTapLoop++)
            {
                int iDataMajorOrderChan = -1;
                MainForm._PhxNormData.ColumnChanDesc(iModeIndex, iTapLoop, ref iDataMajorOrderChan);
                for (int iColLoop = 0; iColLoop < NormData.ChannelCount; iColLoop++)
                {
                    // When bAllChannels is false, only the last NormData channel (index
                    // ChannelCount - 1) may match, so the mode's other columns keep their existing
                    // values.
                    if (bAllChannels || (!bAllChannels && iColLoop >= (NormData.ChannelCount - 1)))
                    {
                        if (iDataMajorOrderChan == NormData.ChanDesc[iColLoop] && iDataMajorOrderChan > -1)
                        {
                            for (int iHeadLoop = 0; iHeadLoop <= 1; iHeadLoop++)
                            {
                                for (int iPixelLoop = 0; iPixelLoop < MainForm._PhxNormData.TableSize[iModeIndex]; iPixelLoop++)
                                {
                                    MainForm._PhxNormData.ColumnOffset[iModeIndex, iHeadLoop, iPixelLoop, iTapLoop] = NormData.Offsets[iHeadLoop, iPixelLoop, iColLoop];
                                }
                                // Tap 0 receives the OMR gains; taps 1 to 3 receive the image
                                // gains. Both come from the same column, and only their target
                                // levels differ.
                                if (iTapLoop == 0)
                                {
                                    for (int iPixelLoop = 0; iPixelLoop < MainForm._PhxNormData.TableSize[iModeIndex]; iPixelLoop++)
                                    {
                                        MainForm._PhxNormData.ColumnGain[iModeIndex, iHeadLoop, iPixelLoop, iTapLoop] = NormData.OMRGains[iHeadLoop, iPixelLoop, iColLoop];
                                    }
                                }
                                else
                                {
                                    for (int iPixelLoop = 0; iPixelLoop < MainForm._PhxNormData.TableSize[iModeIndex]; iPixelLoop++)
                                    {
                                        MainForm._PhxNormData.ColumnGain[iModeIndex, iHeadLoop, iPixelLoop, iTapLoop] = NormData.IMGGains[iHeadLoop, iPixelLoop, iColLoop];
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        private bool DoNormPass(Form CalDlg, bool bVerbose, int iModeIndex, ref MainForm.PhxIntermediateNormData NormData, int NumGainPasses)
        {
            int DPI = 0;
            int ReadMode = 0;
            int Power = 0;
            int[,,,] iCleanOmr;

            // Indexed [pass, head, pixel, channel], with room for four channels per pixel.
            int[,,,] iCleanImg = new int[NumGainPasses, 2, MainForm._PhxNormData.TableSize[iModeIndex], 4 /* chans */];

            iCleanOmr = new int[NumGainPasses, 2, MainForm._PhxNormData.TableSize[iModeIndex], 4 /* chans */];

            // The mode number must map back to read mode, power and DPI, because SetMode takes the
            // settings, not the number.
            if (!MainForm._PhxNormData.MapModeNumberToModeSettings(iModeIndex, ref ReadMode, ref Power, ref DPI))
            {
                return false;
            }

            if (bVerbose)
            {
                _frm.AddItemToStatus(String.Format("  Processing normalization for mode {0}...", iModeIndex));
            }

            if (!SetMode(ReadMode, Power, DPI, true, false, false, true))
            {
                AddCalError("Scanner is not responding to the set mode command.");
                return false;
            }

            _bDoStaticScan = true;
            _iNumStaticLines = 1000;
            _bReceiveSingle = true;
            _bSaveStreams = true;
            _bQuietMode = true;
            if (!StartScanning(true))
            {
                AddCalError("** Page Scan Failure.");
                return false;
            }

            # region Norm Phase I

            // A scan with no channels or zero width has nothing to size NormData from, so the pass
            // stops here.
            if (_IncomingScannerData[0].numChansAllocated == 0 || _IncomingScannerData[0].Width == 0)
            {
                AddCalError("** Image acquisition Failure, No image was present for scan.");
                return false;
            }
            // NormData is sized and described from head 0's image; head 1 is assumed to share that
            // layout.
            NormData.InitFromImage(ref _IncomingScannerData[0]);

            // per column offset is the negated dark maximum
            for (int x = 0; x < 2; x++)
            {
                for (int chan = 0; chan < _IncomingScannerData[x].numChansAllocated; chan++)
                {
                    for (int i = 0; i < _IncomingScannerData[x].Width; i++)
                    {
                        // Takes the brightest value of each one-pixel column over rows 5 to Height
                        // - 5, skipping five rows at each end. The negation lets Phase II add it
                        // as a correction.
                        int iLevel = FindMaxInArea(x, i, i + 1, 5, _IncomingScannerData[x].Height - 5, chan);
                        NormData.Offsets[x, i, chan] = -iLevel;
                    }
                }
            }
            #endregion
            #region Norm Phase II
            for (int ii = 0; ii < NumGainPasses; ii++)
            {

                if (bVerbose)
                {
                    _frm.AddItemToStatus(String.Format("   Scan pass #{0} of {1}...", (ii + 1), NumGainPasses));
                }

                _bDoStaticScan = false;
                _bReceiveSingle = true;
                _bSaveStreams = true;
                _bQuietMode = true;

                if (!ScanCalSheet(CalDlg, false))
                {
                    return false;
                }
                for (int x = 0; x <= 1; x++)
                {
                    for (int color = 0; color < _IncomingScannerData[x].numChansAllocated; color++)
                    {
                        {
                            double dImageAvgHigh = 0;
                            double dImageHighCount = 0;
                            double dImageAvgLow = 0;
                            double dImageLowCount = 0;
                            for (int i = 0; i < _IncomingScannerData[x].Width; i++)
                            {
                                // A result above -1 means paper was found in that column; -1 marks
                                // a column without paper.
                                double fRealLevel = FindAvgPaperInArea(x, i, i + 1, 5, _IncomingScannerData[x].Height - 5, color, false);

                                if (fRealLevel > -1)
                                {

                                    // Adds the negative dark offset, so the level is measured
                                    // above the column's dark maximum.
                                    fRealLevel += NormData.Offsets[x, i, color];

                                    // Gains are stored times 1000. With bitsMaxVal 65535 and a
                                    // corrected level of 50000, the image gain is 64879.65 / 50000
                                    // * 1000, which rounds to 1298. The OMR gain at 0.863 rounds
                                    // to 1131.
                                    iCleanImg[ii, x, i, color] = (int)Math.Round(_IncomingScannerData[x].bitsMaxVal * 0.99 / fRealLevel * 1000d);
                                    dImageAvgHigh += iCleanImg[ii, x, i, color];
                                    dImageHighCount++;

                                    iCleanOmr[ii, x, i, color] = (int)Math.Round(_IncomingScannerData[x].bitsMaxVal * 0.863 / fRealLevel * 1000d);
                                    dImageAvgLow += iCleanOmr[ii, x, i, color];
                                    dImageLowCount++;
                                }
                                else
                                {
                                    iCleanImg[ii, x, i, color] = -1;
                                    iCleanOmr[ii, x, i, color] = -1;
                                }
                            }
                            // At least 90% of columns must have had paper. For example, a width of
                            // 1000 needs 900 valid columns, otherwise the pass fails.
                            if (dImageLowCount < _IncomingScannerData[x].Width * .9)
                            {
                                AddCalError(string.Format("** Background vs. paper range was unavailable for too many columns ({0} of {1}).", _IncomingScannerData[x].Width - dImageHighCount, _IncomingScannerData[x].Width));
                                _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                                return false;
                            }

                            // Averages of the valid columns only; the -1 markers were never added
                            // in.
                            dImageAvgHigh /= dImageHighCount;
                            dImageAvgLow /= dImageLowCount;
                            // columns without paper get the average value
                            for (int i = 0; i < _IncomingScannerData[x].Width; i++)
                            {
                                if (iCleanImg[ii, x, i, color] == -1)
                                {
                                    iCleanImg[ii, x, i, color] = (int)dImageAvgHigh;
                                }
                                if (iCleanOmr[ii, x, i, color] == -1)
                                {
                                    iCleanOmr[ii, x, i, color] = (int)dImageAvgLow;
                                }
                            }
                        }
                    }
                }
            }
            // average the gains over all passes
            for (int x = 0; x <= 1; x++)
            {
                for (int color = 0; color < _IncomingScannerData[x].numChansAllocated; color++)
                {
                    for (int i = 0; i < _IncomingScannerData[x].Width; i++)
                    {
                        // Averages the column's gain over all passes and rounds it. For example,
                        // 1290, 1300 and 1305 average 1298.33, which is stored as 1298.
                        double imgvalavg = 0;
                        double omrvalavg = 0;
                        for (int passcount = 0; passcount < NumGainPasses; passcount++)
                        {
                            imgvalavg += iCleanImg[passcount, x, i, color];
                            omrvalavg += iCleanOmr[passcount, x, i, color];
                        }
                        imgvalavg /= NumGainPasses;
                        omrvalavg /= NumGainPasses;

                        NormData.IMGGains[x, i, color] = (int)Math.Round(imgvalavg);
                        NormData.OMRGains[x, i, color] = (int)Math.Round(omrvalavg);
                    }
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Resets the calibration to identity. For each of the two read settings (IR, then Red), it
        /// scans three sheets. Per head, it averages a paper patch and a gray patch, checks their
        /// levels, and computes the read-level mapping. Thickness readings from all six sheets are
        /// averaged and then the file is saved.
        /// </summary>
        private bool BuildCalibration(Form CalDlg, bool bVerbose = false, int iHeadStart = 0, int iHeadEnd = 1)
        {
            // Accumulated across both read settings, so up to six readings feed the average.
            uint iThicknessAccum = 0;
            uint iThicknessCount = 0;
            int iNumScans = 3;

            // Sized iHeadEnd + 1 and indexed by head number, so a range starting above 0 leaves
            // the lower slots unused.
            int[] iHdAvgPaperVal = new int[iHeadEnd + 1];
            int[] iHdAvgGray = new int[iHeadEnd + 1];


            _frm.AddItemToStatus(String.Format("***** Starting Scanner OMR Calibration. *****"));

            MainForm._CalibrationData.ResetToIdentity();


            for (int iLEDReadOffset = 1; iLEDReadOffset <= 2; iLEDReadOffset++)
            {
                if (bVerbose)
                {
                    _frm.AddItemToStatus(String.Format("Calibrating {0} read level values...", (iLEDReadOffset == 1) ? "IR" : "Red"));
                }
                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                    // Sums restart for each read setting, because the mapping is computed
                    // separately per setting.
                    iHdAvgPaperVal[iHeadLoop] = 0;
                    iHdAvgGray[iHeadLoop] = 0;
                }

                // The first argument selects the read setting (1 or 2); power 5 and DPI setting 2
                // are used for both.
                if (!SetMode(iLEDReadOffset, 5, 2, false, false, false, false))
                {
                    AddCalError("** Set Mode failure, Could not set the scanner mode.");
                    return false;
                }

                _bDoStaticScan = false;
                _bReceiveSingle = true;
                _bSaveStreams = true;
                _bQuietMode = true;
                for (int iScanCount = 0; iScanCount < iNumScans; iScanCount++)
                {
                    if (bVerbose)
                    {
                        _frm.AddItemToStatus(String.Format(" Scanning sheet #{0} of {1}...", (iScanCount + 1), iNumScans));
                    }
                    if (!ScanCalSheet(CalDlg, true))
                    {
                        return false;
                    }


                    // Thickness is requested after every sheet and read from the last reply
                    // payload.
                    if (!SendCommand("T", "1"))
                    {
                        AddCalError("Scanner did not properly respond to sheet thickness request.");
                        return false;
                    }

                    try
                    {
                        uint iTempThickness = LastPayloadToUInt32();
                        // A reading of 0 or above 4094 aborts the calibration; a conversion
                        // exception is reported separately below.
                        if (iTempThickness == 0 || iTempThickness > 4094)
                        {
                            AddCalError("Thickness sensor failure.  Reported thickness is out of range.");
                            return false;
                        }
                        iThicknessAccum += iTempThickness;
                        iThicknessCount++;
                    }
                    catch (Exception)
                    {
                        AddCalError("Conversion failure on sheet thickness.");
                        return false;
                    }

                    for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                    {
                        // Calibration images are read from streams 2 and 3 for heads 0 and 1.
                        int iStreamIndex = iHeadLoop + 2;
                        // Head 0 samples column 960; head 1 samples 1080 columns in from the right
                        // edge of its stream.
                        int iXOffset = iHeadLoop == 0 ? 960 : _IncomingScannerData[iStreamIndex].Width - 1080;

                        // find the expected left edge of the paper for this stream
                        int iEdgeY = 0;
                        // Searches rows 0 to 479 in the sample column for the first row where it
                        // and the next two rows all exceed 30. If no such row is found, iEdgeY
                        // stays 0 and the patches are placed from the top.
                        for (int iPixelY = 0; iPixelY < 480; iPixelY++)
                        {
                            ushort test0 = _IncomingScannerData[iStreamIndex].RawHeadData[iXOffset, iPixelY, 0];
                            ushort test1 = _IncomingScannerData[iStreamIndex].RawHeadData[iXOffset, iPixelY + 1, 0];
                            ushort test2 = _IncomingScannerData[iStreamIndex].RawHeadData[iXOffset, iPixelY + 2, 0];

                            if (test0 > 30 && test1 > 30 && test2 > 30)
                            {
                                iEdgeY = iPixelY;
                                break;
                            }
                        }

                        // find the paper and the gray in the gray section
                        System.Drawing.Rectangle paperRect = new System.Drawing.Rectangle(240, iEdgeY + 2040, 360, 360);
                        // Both patches are offset from the detected edge: paper 360 by 360 at x
                        // 240, 2040 rows down; gray 120 by 120 at the sample column, 1260 rows
                        // down.
                        System.Drawing.Rectangle grayRect = new System.Drawing.Rectangle(iXOffset, iEdgeY + 1200 + 60, 120, 120);
                        iHdAvgPaperVal[iHeadLoop] += FindAvgPaperInArea(iStreamIndex, paperRect, 0, true);
                        iHdAvgGray[iHeadLoop] += FindAvgInArea(iStreamIndex, grayRect, 0);
                    }
                }
                for (int iHeadLoop = iHeadStart; iHeadLoop <= iHeadEnd; iHeadLoop++)
                {
                    // Integer averages over the three sheets. For example, paper 230 and gray 120
                    // give a delta of 110, which passes both checks below.
                    int iPaperAvgVal = iHdAvgPaperVal[iHeadLoop] / iNumScans;
                    int iGrayAvgVal = iHdAvgGray[iHeadLoop] / iNumScans;
                    _frm.AddItemToStatus(String.Format("Head {3} average paper value of {0} and average gray area value of {1} (Delta {2} gray values).", iPaperAvgVal, iGrayAvgVal, iPaperAvgVal - iGrayAvgVal, iHeadLoop));
                    // Paper must average at least 200, and must exceed gray by at least 100,
                    // before the mapping is computed.
                    if (iPaperAvgVal < 200)
                    {
                        AddCalError("Paper did not reach required brightness level.");
                        return false;
                    }
                    if (iPaperAvgVal - iGrayAvgVal < 100)
                    {
                        AddCalError("Gray to paper differential is too low.");
                        return false;
                    }

                    MainForm._CalibrationData.ComputeReadLevelMapping(iLEDReadOffset, iHeadLoop, iPaperAvgVal, iGrayAvgVal);
                }
            }
            if (iThicknessCount > 0)
            {
                // Integer division truncates; for example, an accumulated 6005 over 6 readings
                // gives 1000.
                MainForm._CalibrationData.SheetThickness = iThicknessAccum / iThicknessCount;
            }
            else
            {
                AddCalError(String.Format("Could not acquire sheet thickness data from the scanner."));
                return false;
            }
            // Uses the same root directory lookup and fallback as the normalization save.
            string SettingsValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Renvivik", "RootDirectory", @"C:\Scanner") ?? @"C:\Scanner";

            string sFile = "iNSIGHT 700c " + _SerialNumber + " Calibration";
            string CalibrationFilePath = System.IO.Path.Combine(Path.Combine(SettingsValue, "iNSIGHT 700c"), sFile);
            string sCalFile = Path.ChangeExtension(CalibrationFilePath, Properties.Settings.Default.CalibrationFileExtension);
            // Same backup scheme as the normalization file, with its own suffix: move aside, save,
            // and delete the backup only after a successful save.
            string sBakCalFile = CalibrationFilePath + ".lutbak";
            if (File.Exists(sCalFile))
            {
                if (File.Exists(sBakCalFile))
                {
                    File.Delete(sBakCalFile);
                }
                File.Move(sCalFile, sBakCalFile);
            }
            if (!MainForm._CalibrationData.Save(sCalFile, true))
            {
                AddCalError("Warning: Unable to save Calibration file.");
                return false;
            }
            else if (File.Exists(sBakCalFile))
            {
                File.Delete(sBakCalFile);
            }
            if (bVerbose)
            {
                _frm.AddItemToStatus("New Calibration values have been saved to disk.");
            }
            _frm.AddItemToStatus("***** Calibration complete ******");
            return true;
        }
        #endregion
    }
}
