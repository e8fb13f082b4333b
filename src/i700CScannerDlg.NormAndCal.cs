/*
 * Part of the scanner dialog form. It decodes 32-bit scanner status words into comma-separated
 * names, filters the window caption, and runs the normalization and calibration workflow.
 * DoNormAndCal finds the scanner and warns about a USB 2.0 link. It then polls up-time until a
 * five-minute warm-up has passed, sets the thickness gate and sheet length, and runs
 * BuildNormalization followed by BuildCalibration. It then restores the scanner mode and sheet
 * length. Errors collect in _CalSystemError through AddCalError, with _ScanningSystemError as the
 * fallback text. Logging is enabled at the start and disabled before every return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using CyUSB;

namespace FentaRen
{
    public partial class i700CScannerDlg : Form
    {
        // Keeps the calibration prompts on top of other windows.
        private const MessageBoxOptions TopMostOption = (MessageBoxOptions)0x40000;

        #region CS Macros

        /// <summary>
        /// Builds one name per set bit, where bit i names entry 31 - i, so bit 0 is "Not Ready" and
        /// bit 31 is "End of Operation".
        /// </summary>
        public static string DecodeStatusNormalMode(uint uiStatus)
        {
            string szStatus = "";
            uint uiValue = uiStatus;
            string[] csStatus = new string[32]{
                "End of Operation",
                "Abnormal Termination",
                "Reserved6",
                "Reserved5",
                "Select Full",
                "Output Full",
                "Failed To Leave Select",
                "Failed To Reach Select",
                "Unexpected Select",
                "Failed To Leave Output",
                "Failed To Reach Output",
                "Unexpected Output",
                "Failed To Leave Stacker",
                "Failed To Reach Stacker",
                "Unexpected Stacker",
                "Failed To Leave Post-head",
                "Failed To Reach Post-head",
                "Unexpected Post-head",
                "Sheet Too Thick",
                "Sheet Too Thin",
                "Failed To Leave Pick",
                "Failed To Reach Pick",
                "Unexpected Pick",
                "Input Hopper Drive Error",
                "Head Ajar",
                "Reserved4",
                "Reserved3",
                "Reserved2",
                "Reserved1",
                "Sheet Present In Post-head Section",
                "Input Hopper Empty",
                "Not Ready",
            };

            // A zero word means no condition is set; because szStatus is still empty, the result
            // is " Ready" with a leading space.
            if (uiValue == 0)
                return szStatus + " Ready";

            for (int i = 0; i < csStatus.Length; ++i)
            {
                // In uint & int both operands are promoted to long, so the negative int mask for
                // bit 31 still gives a positive result when that bit is set, and the > 0 test
                // works for all 32 bits.
                if ((uiValue & (0x1 << i)) > 0)
                {
                    if (szStatus.Length > 0)
                        szStatus += ", ";

                    // Names are joined by ", ", so a word of 0x3 (bits 0 and 1) gives "Not Ready,
                    // Input Hopper Empty".
                    szStatus += csStatus[csStatus.Length - 1 - i];
                }
            }

            return szStatus;
        }

        /// <summary>
        /// Decodes the sensor word held in the last reply payload rather than a parameter, so it
        /// only means something right after the command that returned that word.
        /// </summary>
        public static string DecodeSensorBits()
        {
            string szStatus = "";
            uint uiValue = 0;
            // the count on this is going to be harder to follow than the cs version
            string[] csStatus = new string[32]{
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Head Ajar",
                 "Stacker 5",
                 "Stacker 4",
                 "Stacker 3",
                 "Stacker 2",
                 "Stacker 1",
                 "Post-Print",
                 "Pre-Print",
                 "Pre-Head",
                 "Pre-Pick",
                 "Stack Height",
                 "Input Hopper Top",
                 "Input Hopper Bottom",
            };

            // Any exception from the payload conversion is swallowed, which leaves uiValue at 0
            // and makes the method return an empty string.
            try
            {
                uiValue = LastPayloadToUInt32();
            }
            catch (Exception e)
            {
            }

            // Bit i maps to entry 31 - i, so bits 0 to 12 are the named sensors from "Input Hopper
            // Bottom" up to "Head Ajar", and bits 13 to 31 all read "Reserved".
            for (int i = 0; i < csStatus.Length; ++i)
            {
                if ((uiValue & (0x1 << i)) > 0)
                {
                    if (szStatus.Length > 0)
                        szStatus += ",";

                    // Each name gets a trailing space and the separator is a bare comma, so 0x3
                    // gives "Input Hopper Bottom ,Input Hopper Top ".
                    szStatus += string.Format("{0} ", csStatus[csStatus.Length - 1 - i]);
                }

            }

            return (szStatus);
        }

        /// <summary>
        /// Uses the same read-and-swallow pattern on the last reply payload. Bits 0 to 2 name
        /// optional hardware and bits 29 to 31 name operating modes.
        /// </summary>
        public static string DecodeOptionsBits()
        {
            string szStatus = "";
            uint uiValue = 0;
            // the count on this is going to be harder to follow than the cs version
            string[] csStatus = new string[32]{
                "* WARNING - SCANNER IS IN BOOTLOADER MODE *", //31
                 "Diagnostic Mode",// 30
                 "FPGA Factory Image Fallback",// 29
                 "",// 28
                 "",// 27
                 "",// 26
                 "",// 25
                 "",// 24
                 "",// 23
                 "",// 22
                 "",// 21
                 "",// 20
                 "",// 19
                 "",// 18
                 "",// 17
                 "",// 16
                 "",// 15
                 "",// 14
                 "",// 13
                 "",// 12
                 "",// 11
                 "",// 10
                 "",// 9
                 "",// 8
                 "",// 7
                 "",// 6
                 "",// 5
                 "",// 4
                 "",// 3
                 "Mini Stacker", //2
                 "Select Stacker", //1
                 "Printer", //0
            };

            try
            {
                uiValue = LastPayloadToUInt32();
            }
            catch (Exception e)
            {
            }

            // A set bit in the range 3 to 28 maps to an empty name, so it adds only a space (plus
            // a comma when something came before it).
            for (int i = 0; i < csStatus.Length; ++i)
            {
                if ((uiValue & (0x1 << i)) > 0)
                {
                    if (szStatus.Length > 0)
                        szStatus += ",";

                    // Example: 0x80000001 yields "Printer ,* WARNING - SCANNER IS IN BOOTLOADER
                    // MODE * ", because bit 0 is visited before bit 31.
                    szStatus += string.Format("{0} ", csStatus[csStatus.Length - 1 - i]);
                }
            }

            return szStatus;
        }

        /// <summary>
        /// Decodes the motor-driver status word from the last reply payload, which is read and
        /// swallowed the same way as the other decoders.
        /// </summary>
        public static string DecodeDSpinBits()
        {
            string szStatus = "";
            uint uiValue = 0;
            // the count on this is going to be harder to follow than the cs version
            string[] csStatus = new string[33]{
                "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Reserved",
                 "Step Clock Mode",
                 "Reserved",
                 "Reserved",
                 "Over-Current Detect",
                 "Thermal Shutdown",
                 "Thermal Warning",
                 "Under-Voltage Lockout",
                 "Command Wrong",
                 "Command Not Performed",
                 "Motor State 1",
                 "Motor State 0",
                 "Direction Forward",
                 "Switch Event",
                 "Switch State",
                 "Busy", //1
                 "Bridge In High-Impedance State", //0
            };

            try
            {
                uiValue = LastPayloadToUInt32();
            }
            catch (Exception e)
            {
            }

            // The loop is bounded at 32 rather than csStatus.Length because the table has 33
            // entries. The index 32 - i maps bit 0 to the last entry and bit 31 to entry 1, so the
            // first entry is never read.
            for (int i = 0; i < 32; ++i)
            {
                if ((uiValue & (0x1 << i)) > 0)
                {
                    if (szStatus.Length > 0)
                        szStatus += ",";

                    // Example: 0x3 gives "Bridge In High-Impedance State ,Busy ".
                    szStatus += string.Format("{0} ", csStatus[csStatus.Length - 1 - i]);
                }
            }

            return szStatus;
        }
        #endregion

        /// <summary>
        /// Only the setter is overridden; reading Text uses the inherited getter.
        /// </summary>
        public override string Text
        {
            set
            {
                int semiPos = value.IndexOf(";");

                // Text without a semicolon becomes the caption unchanged.
                if (semiPos == -1)
                {
                    base.Text = value;
                    return;
                }

                // A semicolon at position 0 skips this branch and leaves the caption untouched,
                // which is what happens with each ";Calibration..." string DoNormAndCal assigns.
                if (semiPos > 0)
                {
                    // Keeps the text before the semicolon minus the one character just before it,
                    // so "Title ;x" (semiPos 6) becomes "Title".
                    base.Text = value.Substring(0, semiPos - 1);
                }                
            }
        }

        #region calibration

        /// <summary>
        /// Records a calibration error in the status list and appends it to _CalSystemError.
        /// </summary>
        public void AddCalError(string Er)
        {
            _frm.AddItemToStatus(Er);

            // Any pending scanning error is appended first. For example, with _CalSystemError ""
            // and _ScanningSystemError "jam", the result is " - jam, Er", because the appended
            // text makes the length nonzero before the check below.
            if (_ScanningSystemError.Length > 0)
                _CalSystemError += " - " + _ScanningSystemError;

            if (_CalSystemError.Length == 0)
                _CalSystemError = Er;
            else
                _CalSystemError += ", " + Er;
        }

        /// <summary>
        /// With bStandalone set, a modeless window is created to own the prompts and the method
        /// waits for the scanner to appear; otherwise this form owns the prompts.
        /// </summary>
        public void DoNormAndCal(bool bStandalone = false)
        {
            // Cleared so that errors from an earlier run do not show up in this run's messages.
            _CalSystemError = "";

            // Since this normalization process takes a super long time sometimes (a slow USB 2.0 
            // scanner downloading 40mb normalization files) send a message to the log box as to
            // what's going on.
            EnableLogging();

            Form calDlg;

            if (bStandalone)
            {
                calDlg = new GenericModelessDialog("Renvivik iNSIGHT 700c Calibration Utility", "");

                calDlg.StartPosition = FormStartPosition.CenterScreen;
                calDlg.Show();
                calDlg.Activate();
                calDlg.BringToFront();

                calDlg.Text = ";Calibration - Attempting to locate scanner...";

                // Waits up to 200 × 50 ms = 10 s for _bScannerPresent, pumping messages on each
                // pass so the new window stays responsive.
                for (int i = 0; i < 200; ++i)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);

                    if (_bScannerPresent)
                        break;
                }
            }
            else
            {
                calDlg = this;
            }

            // Each <OK> re-tests _bScannerPresent; only Cancel leaves this loop while the flag
            // stays false.
            while (_bScannerPresent == false)
            {
                if (MessageBox.Show(calDlg, "Renvivik iNSIGHT 700c was not found.  Please connect the scanner and press <OK>.", "iNSIGHT 700c Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, TopMostOption) == DialogResult.Cancel)
                {
                    // user terminated calibration 
                    DisableLogging();
                    return;
                }
            }

            // bSuperSpeed false means a non-USB 3.0 link; the user can carry on at the slower
            // speed or cancel.
            if (loopDevice.bSuperSpeed == false)
                if (MessageBox.Show(calDlg, "Warning: USB 2.0 connection detected. This scanner will perform faster if connected directly to a USB 3.0 port on your computer using the cable supplied with your scanner." +
                                       "Press <OK> to continue at a slower speed or <CANCEL> to calibrate later. Calibration may be run at any time from the Renvivik Utilities section within the Windows Start menu.", "iNSIGHT 700c Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, TopMostOption) == DialogResult.Cancel)
                {
                    // user terminated calibration 
                    DisableLogging();
                    return;
                }

            double dCalUpTimeMS = 0;
            bool bWarmupMessage = true;
            bool bQuitWarmup = false;
            // The warm-up threshold is 5 × 60 × 1000 = 300000 ms of scanner up-time.
            double dWarmUpMSecs = 5 * 60 * 1000;
            GenericModelessDialog diag = null;

            // Each pass asks the scanner for its up-time with command "A" / "6" / "0". A failed
            // reply aborts the whole calibration.
            do
            {
                // Verify time powered on...
                if (SendCommand("A",
                                "6",
                                "0",
                                "",
                                "",
                                "",
                                "",
                                2000,
                                3) == false)
                {
                    _frm.AddItemToStatus("Scanner did not properly respond to up-time request.  Calibration aborted.");
                    DisableLogging();
                    return ;
                }

                // The payload is read as a 64-bit count of milliseconds and compared as a double;
                // warm-up ends only when it is strictly above 300000.
                dCalUpTimeMS = LastPayloadToUInt64();

                if (dCalUpTimeMS > dWarmUpMSecs)
                {
                    break;
                }
                else
                {
                    // Example: an up-time of 180000 ms leaves 300000 - 180000 = 120000 ms, which
                    // MSecsToTime formats for display.
                    string szTimeRemaining = String.Format("Waiting for scanner to complete warm-up ({0} remaining)...", MSecsToTime(dWarmUpMSecs - dCalUpTimeMS));

                    // Only the first pass asks the user. Cancel sets bQuitWarmup, while <OK> opens
                    // the countdown window; later passes just refresh its text.
                    if (bWarmupMessage)
                    {
                        if (MessageBox.Show(calDlg, string.Format("The scanner must be powered on for at least 5 minutes before calibrating.  You must wait an additional {0} before calibrating.  Would you like to wait for the appropriate warm-up time then automatically begin calibration?", MSecsToTime(dWarmUpMSecs - dCalUpTimeMS)), "iNSIGHT 700c Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, TopMostOption) == DialogResult.Cancel)
                        {
                            bQuitWarmup = true;
                            break;
                        }

                        diag = new GenericModelessDialog("Scanner warm-up", szTimeRemaining);

                        diag.Show();
                        diag.Activate();
                        diag.BringToFront();

                        bWarmupMessage = false;
                    }
                    else
                    {
                        diag.UpdateText(szTimeRemaining);
                    }

                    // sleep for a bit to let the message box be updated on screen...
                    for (int sleep = 0; sleep < 10 && !bQuitWarmup; sleep++)
                    {
                        // Ten 250 ms naps give 2.5 s between up-time queries while still pumping
                        // messages.
                        Application.DoEvents();
                        Thread.Sleep(250);  // milliseconds                    
                    }
                }
            } while (!bQuitWarmup);

            // diag exists only if the scanner was still warming up at the first query.
            if( diag != null )
                diag.Close();

            // The user declined to wait, so the method leaves before any calibration command is
            // sent.
            if (bQuitWarmup)
            {
                DisableLogging();
                return;
            }

            calDlg.Text = ";Calibration - Ready to start calibration process...";

            if (MessageBox.Show(calDlg, "To begin calibration place at least 35 OpScan iNSIGHT (#202-989-008) calibration sheets into the input hopper and press <OK>.", "iNSIGHT 700c Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, TopMostOption) == DialogResult.Cancel)
            {
                // user terminated calibration
                DisableLogging();
                return;
            }

            calDlg.Text = ";Calibrating Scanner (normalization phase)...";

            // Per its failure text this sets the thickness gate. It and the sheet length below
            // must both succeed before normalization starts; either failure aborts before any
            // sheet is scanned.
            if (SendCommand("T",
                            "3",
                            "0",
                            "4095",
                            "",
                            "",
                            "",
                            2000,
                            3) == false)
            {
                AddCalError("Could not thickness gate.");
                UnlockUI();
                DisableLogging();
                return;
            }

            // The sheet length is set to 11000 for the calibration sheets; every later path that
            // reaches the restore step sets it back to 5000.
            if (SendCommand("M",
                            "3",
                            "11000",
                            "",
                            "",
                            "",
                            "",
                            2000,
                            3) == false)
            {
                AddCalError("Could not set sheet length.");
                UnlockUI();
                DisableLogging();
                return;
            }

            // Normalization must pass before the OMR calibration phase is attempted.
            bool bCalPassed = BuildNormalization(calDlg, _bVerboseOutput);

            if ( bCalPassed == false )
            {
                // Restore command line settings....
                _frm.AddItemToStatus("Resetting scanner configuration...");
                // Restores the mode chosen in the dialog's combo boxes and checkboxes; the OMR
                // combo index is shifted up by one to form the mode number.
                SetMode(comboOMRMode.SelectedIndex + 1, comboImgMode.SelectedIndex, comboResMode.SelectedIndex, this.checkCalScan.Checked, false, _bVerboseOutput, !this.chkDownloadCal.Checked);

                if (SendCommand("M",
                                "3",
                                "5000",
                                "",
                                "",
                                "",
                                "",
                                2000,
                                3) == false)
                {
                    AddCalError("Could not set sheet length.");
                    UnlockUI();
                    DisableLogging();
                    return;
                }

                // The message falls back to the scanning error, then to "Unknown Error", so it
                // never shows an empty reason.
                if (_CalSystemError.Length == 0)
                {
                    if (_ScanningSystemError.Length == 0)
                        _CalSystemError = "Unknown Error";
                    else
                        _CalSystemError = _ScanningSystemError;
                }

                MessageBox.Show(calDlg, String.Format("Normalization phase failed ({0}).  No changes have been made to your system.", _CalSystemError), "iNSIGHT 700c Calibration");
                DisableLogging();
                return;
            }

            calDlg.Text = ";Calibrating Scanner (OMR calibration phase)...";

            // Reached only after normalization has passed, so a failure here still leaves the
            // normalization results in place.
            bCalPassed = BuildCalibration(calDlg, _bVerboseOutput, 0, 1);

            // Restore command line settings....
            _frm.AddItemToStatus("Resetting scanner configuration...");

            // Same restore as the failure path, except that it passes false where that path passes
            // _bVerboseOutput.
            SetMode(this.comboOMRMode.SelectedIndex + 1, 
                    this.comboImgMode.SelectedIndex, 
                    this.comboResMode.SelectedIndex, 
                    this.checkCalScan.Checked,
                    false, 
                    false, 
                    !this.chkDownloadCal.Checked);

            // A failure here returns with no final message box, even if calibration itself passed.
            if (SendCommand("M",
                            "3",
                            "5000",
                            "",
                            "",
                            "",
                            "",
                            2000,
                            3) == false)
            {
                AddCalError("Could not set sheet length.");
                UnlockUI();
                DisableLogging();
                return;
            }

            // Logging stops before the final result box, so the time the user spends reading it is
            // not part of the logged run.
            DisableLogging();
            
            if (bCalPassed)
                MessageBox.Show(calDlg, "Normalization and calibration completed successfully.  The calibration files have been saved to your system.", "iNSIGHT 700c Calibration");
            else
            {
                // Uses the same fallback order as the normalization failure: calibration error,
                // then scanning error, then "Unknown Error".
                if (_CalSystemError.Length == 0)
                {
                    if (_ScanningSystemError.Length == 0)
                        _CalSystemError = "Unknown Error";
                    else
                        _CalSystemError = _ScanningSystemError;
                }

                MessageBox.Show(calDlg, String.Format("Normalization completed successfully but calibration failed ({0}).", _CalSystemError), "iNSIGHT 700c Calibration");
            }
        }

        /// <summary>
        /// Returns false unconditionally; no test is performed.
        /// </summary>
        private bool BenchTest()
        {
            return (false);
        }


  #endregion

        /// <summary>
        /// Command to scan a calibration sheet.
        /// </summary>
        private bool ScanCalSheet(Form CalDlg, bool bDoDarkCheck = true)
        {
            // Repeats until a sheet both scans and passes VerifyCalSheet, so it returns true only
            // in that case and false only when the user answers No.
            bool bGoodScan = false;

            // Validate calibration sheet....
            while (bGoodScan == false)
            {
                if (StartScanning(true) == false)
                {
                    // error message which may contain mechanical errors to notify the user or general errors
                    string Error;

                    // A false command status means the scanner reported mechanical conditions,
                    // which are decoded from _LastScannerCMDStatus into user-facing text.
                    if (CheckScannerCommandStatus(true) == false)
                    {
                        Error = String.Format("The calibration sheet failed to scan properly because of the following error(s):\n\n{0}.\n\nWould you like to correct the error and try scanning again?", DecodeStatusNormalModeFriendly(_LastScannerCMDStatus));
                    }
                    else if (_ScanningSystemError.Length == 0)
                    {
                        Error = "The calibration sheet failed to scan properly (general scanning system error).  Would you like to try scanning it again?";
                    }
                    else
                    {
                        Error = String.Format("The calibration sheet failed to scan properly ({0}).  Would you like to try scanning it again?", _ScanningSystemError);
                    }

                    // if the user doesn't want to go back, quit the calibration . . .
                    if (MessageBox.Show(CalDlg, Error, "iNSIGHT 700c Calibration", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        // Declining after a scan failure returns without calling AddCalError, so
                        // _CalSystemError is left as it was.
                        return false;
                    }
                }
                else
                {
                    // iCalStatus is passed by reference to VerifyCalSheet, but its value is not
                    // read afterwards here.
                    int iCalStatus = 0;

                    // check for valid calibration sheet....
                    if (VerifyCalSheet(ref iCalStatus, bDoDarkCheck) == false)
                    {
                        // The message shows whatever _CalSystemError holds after verification.
                        string Status = String.Format("The scanned sheet did not appear to be a valid calibration sheet or the sheet/heads are dirty ({0}).  Would you like to try scanning again?", _CalSystemError);

                        if (MessageBox.Show(CalDlg, Status, "iNSIGHT 700c Calibration", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            // Recording the abort makes it part of the error text the caller
                            // reports.
                            AddCalError("User Aborted Calibration");
                            return false;
                        }

                        // Cleared before retrying so the next failure message shows only that
                        // attempt's errors.
                        _CalSystemError = "";
                    }
                    else
                        bGoodScan = true;
                }
            }

            return bGoodScan;
        }

    }
}
