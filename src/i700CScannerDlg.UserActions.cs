/*
 * Provides the event handlers and helpers behind the scanner diagnostic dialog: firmware update,
 * feed and mode commands, motor and cleaning control, device info queries, and starting and
 * stopping a scan session. Most handlers empty the bed buffer and then send short letter commands
 * through SendCommand or SendCommandNoEOT, each with a 2000 ms timeout and 3 tries. A scan runs on
 * a worker thread (ScanThreadProc) that starts a USB read thread, while the UI thread pumps
 * messages until the shared _bScanRunFlag drops. LockUI and UnlockUI toggle _bUIBusy and redraw
 * control states around longer operations.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;
using System.Timers;
using System.Threading;
using CyUSB;

namespace FentaRen
{
    public partial class i700CScannerDlg : Form
    {
        /// <summary>
        /// Flashes a firmware file in four steps: put the scanner in boot loader mode, ask it to
        /// get ready for programming, stream the file line by line, then tell it to load the
        /// result. If the scanner is already in boot loader mode, the warning prompt and step 1 are
        /// skipped and the sequence starts at the W command. Every failure path closes the progress
        /// dialog, clears _bFirmwareUpdateMode and returns; paths after LockUI also call UnlockUI,
        /// and paths before the file is fully read also close the reader.
        /// </summary>
        private void btnUpdateFW_Click(object sender, EventArgs e)
        {
            if (!_bScannerInBootloaderMode)
            {
                if (MessageBox.Show("WARNING - This command will erase and then update the firmware on your scanner.  Once started this process cannot be interrupted.  Are you sure you want to continue?", "Image Diagnostic Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes) return;
            }
            OpenFileDialog fileOpen = new OpenFileDialog();

            fileOpen.Title = "Select firmware file";
            fileOpen.DefaultExt = "app";
            fileOpen.Filter = "Firmware Files (*.app;*.fpga)|*.app;*.fpga";
            fileOpen.InitialDirectory = "C:\\Scanner";
            if (fileOpen.ShowDialog() != DialogResult.OK) return;
            if (fileOpen.FileName.Length == 0) return;
            // Set before any scanner traffic, so the flag is up for the whole update; each exit
            // below clears it again.
            _bFirmwareUpdateMode = true;
            long EraseTime = 10000;   // app erase timeout
            string bin = "1";

            string ext = Path.GetExtension(fileOpen.FileName);
            // The extension picks both the code sent with the B, W and L commands and the wait
            // allowed for erase and reload. For example, a .fpga file sends "8" and waits up to
            // 200000 ms, while a .app file sends "1" and waits 10000 ms.
            if (String.Compare(ext, ".app", StringComparison.OrdinalIgnoreCase) == 0)
            {
                EraseTime = 10000; // App will erase in stages between phases, wait only up to 10 seconds max
                bin = "1";
                _frm.AddItemToStatus("Preparing to send Application firmware to scanner...");
            }
            else if (String.Compare(ext, ".fpga", StringComparison.OrdinalIgnoreCase) == 0)
            {
                EraseTime = 200000; // FPGA erase can take up to 176110 milliseconds (maybe more), wait up to 200 seconds
                bin = "8";
                _frm.AddItemToStatus("Preparing to send FPGA firmware to scanner.  This will take several minutes...");
            }
            else
            {
                MessageBox.Show("WARNING - Invalid file type.  Expected .app or .fpga.", "Image Diagnostic Tool", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                _bFirmwareUpdateMode = false;
                return;
            }
            // Opened before the progress dialog is shown, so an unreadable file ends the update
            // before any command reaches the scanner.
            StreamReader FirmwareFile;
            try
            {
                FirmwareFile = new StreamReader(fileOpen.FileName);
            }
            catch (IOException x)
            {
                MessageBox.Show("Could not open file. " + x.ToString(), "Image Diagnostic Tool");
                _bFirmwareUpdateMode = false;
                return;
            }

            // Give the user some feedback
            string MsgText = "Step 1 of 4) Placing scanner in boot loader mode...";
            GenericModelessDialog _FlashMsgWind = new GenericModelessDialog("Firmware load", MsgText);

            _FlashMsgWind.Show();
            _FlashMsgWind.Activate();
            _FlashMsgWind.BringToFront();
            // Pumps pending messages so the modeless dialog paints before the blocking command
            // sequence starts.
            Application.DoEvents();

            if (!_bScannerInBootloaderMode)
            {
                // First put the scanner in a state safe for updating the firmware
                SendCommand("-", "1", "2", "3", "4", "5", "6", 2000, 3);  // turn all the fans off
                SendCommand("-", "7", "8", "9", "", "", "", 2000, 3);  // turn the vacuum pumps off

                // Only the local motor flags for 1 to 9 are cleared here, matching the fans and
                // pumps switched off above, so RefreshUIStates shows them as off.
                _M9On = false;
                _M8On = false;
                _M7On = false;
                _M6On = false;
                _M5On = false;
                _M4On = false;
                _M3On = false;
                _M2On = false;
                _M1On = false;
                RefreshUIStates();

                if (!SendCommand("M", "0", "", "", "", "", "", 2000, 3))  // clear all the mode bits to make sure no prior scan is running
                {
                    _FlashMsgWind.Close();
                    FirmwareFile.Close();
                    MessageBox.Show("The scanner failed to properly respond to the mode select command.", "Image Diagnostic Tool");
                    _bFirmwareUpdateMode = false;
                    return;
                }
                // Cleared in memory only; the diagnostic checkbox is dealt with after the update
                // completes.
                _bDiagnosticMode = false;
                if (!SendCommand("M", "1313", "", "", "", "", "", 2000, 3)) // override safety interlocks
                {
                    _FlashMsgWind.Close();
                    FirmwareFile.Close();
                    MessageBox.Show("Safety release command failed to be acknowledged.", "Image Diagnostic Tool");
                    _bFirmwareUpdateMode = false;
                    return;
                }
                // Now send the erase command
                if (!SendCommandNoEOT("B", bin, "", "", "", "", "", 2000, 3))
                {
                    _FlashMsgWind.Close();
                    FirmwareFile.Close();
                    MessageBox.Show("Erase and restart command failed to be acknowledged.", "Image Diagnostic Tool");
                    _bFirmwareUpdateMode = false;
                    return;
                }
                // We will receive an unsolicited INIT to indicate erase done/ready to receive new code

                if (!WaitForResponse(10000, false))
                {
                    _FlashMsgWind.Close();
                    FirmwareFile.Close();
                    MessageBox.Show("The scanner did not properly restart after erase.  Please power-off the scanner and then power it back on.", "Image Diagnostic Tool");
                    _bFirmwareUpdateMode = false;
                    return;
                }

                // From here on this method treats the scanner as being in boot loader mode. A
                // later retry after a failed step skips step 1 for that reason.
                _bScannerInBootloaderMode = true;
                RefreshUIStates();
            }

            // Give the user some feedback

            MsgText = "Step 2 of 4) Ready scanner to accept programming.";
            if (bin == "8") MsgText += "  This may take up to 3.5 minutes.";
            _FlashMsgWind.UpdateText(MsgText);
            Application.DoEvents();


            // Sent whether or not step 1 ran; its ACK arrives only after the erase, which is why
            // the wait below uses EraseTime instead of a fixed timeout.
            if (!SendCommandNoEOT("W", bin, "", "", "", "", "", 2000, 3))
            {
                _FlashMsgWind.Close();
                FirmwareFile.Close();
                MessageBox.Show("The scanner will not accept the firmware programming command.", "Image Diagnostic Tool");
                _bFirmwareUpdateMode = false;
                return;
            }

            // We will receive an unsolicited ACK to indicate erase done and scanner ready to receive firmware
            if (!WaitForResponse(EraseTime, false))
            {
                _FlashMsgWind.Close();
                FirmwareFile.Close();
                MessageBox.Show("The firmware could not erase the page memory.", "Image Diagnostic Tool");
                _bFirmwareUpdateMode = false;
                return;
            }

            MsgText = "Step 3 of 4) Sending firmware to scanner...";
            _FlashMsgWind.UpdateText(MsgText);
            Application.DoEvents();

            // We are clear to download the firmware
            LockUI();
            _frm.AddItemToStatus("Sending firmware to scanner, please wait...");
            Application.DoEvents();
            int IterCount = 0;
            string buff;

            // Each line goes out as its own raw write with a 1000 ms timeout. Empty lines are not
            // sent but still count toward IterCount.
            while ((buff = FirmwareFile.ReadLine()) != null)
            {
                if (buff.Length > 0)
                {
                    if (!SendRawData(buff, 1000))
                    {
                        _FlashMsgWind.Close();
                        FirmwareFile.Close();
                        MessageBox.Show("The firmware could not be downloaded into the scanner.", "Image Diagnostic Tool");
                        UnlockUI();
                        _bFirmwareUpdateMode = false;
                        return;
                    }
                }
                IterCount++;
                // Progress updates every 1000 lines read, empty ones included. For example, after
                // 3000 lines the dialog reads "3000 lines processed".
                if ((IterCount % 1000) == 0)
                {
                    MsgText = string.Format("Step 3 of 4) Sending firmware to scanner, {0} lines processed...", IterCount.ToString());
                    _FlashMsgWind.UpdateText(MsgText);
                    Application.DoEvents();
                }
            }
            // The reader is closed as soon as the data is sent, so the failure paths below no
            // longer close it.
            FirmwareFile.Close();
            Application.DoEvents();

            // Since we don't know if the last data we sent was a complete packet, we simply wait for an ACK
            if (!WaitForResponse(10000, false))
            {
                _FlashMsgWind.Close();
                MessageBox.Show("The firmware could not be downloaded into the scanner.", "Image Diagnostic Tool");
                UnlockUI();
                _bFirmwareUpdateMode = false;
                return;
            }
            _frm.AddItemToStatus("New firmware loaded, waiting for scanner to restart...");


            MsgText = "Step 4 of 4) Writing firmware...";
            _FlashMsgWind.UpdateText(MsgText);
            Application.DoEvents();
            // Now issue the load app command
            if (!SendCommandNoEOT("L", bin, "", "", "", "", "", 2000, 3))
            {
                _FlashMsgWind.Close();
                MessageBox.Show("Load application command failed to be acknowledged.", "Image Diagnostic Tool");
                UnlockUI();
                _bFirmwareUpdateMode = false;
                return;
            }

            // We will receive an unsolicited INIT to indicate erase done/ready to receive new code
            if (!WaitForResponse(EraseTime, false))
            {
                _FlashMsgWind.Close();
                MessageBox.Show("The scanner did not reload the firmware after update.  Please power-off the scanner and then power it back on.", "Image Diagnostic Tool");
                UnlockUI();
                _bFirmwareUpdateMode = false;
                return;
            }

            // setDevice runs after the reload wait, once the scanner has had time to come back.
            _frm.ClearStatus(_LogLB);
            // Firmware updated...now get some info
            setDevice();
            // This method itself only ever sets _bScannerInBootloaderMode to true, so this block
            // runs only when the flag reads false at this point.
            if (!_bScannerInBootloaderMode)
            {
                // Unchecking the box raises chkDiagnosticMode_CheckedChanged. That handler stops
                // all motors, closes the sensor display and sends the mode again.
                if (chkDiagnosticMode.Checked) chkDiagnosticMode.Checked = false;
                _bDiagnosticMode = false;
                RefreshUIStates();
                DoGetInfo();
            }
            _FlashMsgWind.Close();
            UnlockUI();
            _bFirmwareUpdateMode = false;

        }

        /// <summary>
        /// Sends R 0. The NReady handler below differs only in sending R 1; ScanThreadProc also
        /// sends R 0 before scanning sheets.
        /// </summary>
        private void cmdReady_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommand("R", "0", "", "", "", "", "", 2000, 3);
        }

        private void cmdNReady_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommand("R", "1", "", "", "", "", "", 2000, 3);
        }

        /// <summary>
        /// Feed with argument 1. The plain feed handler below uses 0. Both wait up to 3000 ms for
        /// the scanner's unsolicited reply and then poll status; neither result is checked.
        /// </summary>
        private void cmdFeedPrepick_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommandNoEOT("F", "1", "", "", "", "", "", 2000, 3);
            WaitForResponse(3000, false);
            GetScannerStatus();
        }

        private void cmdFeed_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommandNoEOT("F", "0", "", "", "", "", "", 2000, 3);
            WaitForResponse(3000, false);
            GetScannerStatus();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same K command that ScanThreadProc and diagnostic mode send before a run, followed by a
        /// status refresh.
        /// </summary>
        private void cmdFlush_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommand("K", "", "", "", "", "", "", 2000, 3);
            GetScannerStatus();
        }

        /// <summary>
        /// The OMR combo index is shifted by one, so the first entry becomes mode 1. The image and
        /// resolution indices go out unchanged, and the last argument is the inverse of the
        /// download calibration box. The diagnostic mode handler repeats this same call when
        /// diagnostic mode is switched off.
        /// </summary>
        private void cmdSetMode_Click(object sender, EventArgs e)
        {
            LockUI();
            _frm.AddItemToStatus("Setting scanner mode...");
            SetMode(comboOMRMode.SelectedIndex + 1,
                    comboImgMode.SelectedIndex,
                    comboResMode.SelectedIndex,
                    checkCalScan.Checked,
                    false,
                    chkDetailedOutput.Checked,
                    !chkDownloadCal.Checked);
            _frm.AddItemToStatus("Done.");
            UnlockUI();
        }

        /// <summary>
        /// Not a counter: a nested LockUI does nothing, and the first UnlockUI releases the lock no
        /// matter how many LockUI calls came before it. RefreshUIStates runs only when the state
        /// actually changes.
        /// </summary>
        private void LockUI()
        {
            if (_bUIBusy) return;   // don't allow recursion
            _bUIBusy = true;
            RefreshUIStates();
        }

        private void UnlockUI()
        {
            if (!_bUIBusy) return;  // don't allow recursion
            _bUIBusy = false;
            RefreshUIStates();
        }

        private void btnClearLists_Click(object sender, EventArgs e)
        {
            ClearStatus(_LogLB);
            ClearSent(_SentLB);
            ClearThreads(_ThreadsLB);

        }

        /// <summary>
        /// Joins every status entry with CRLF, including after the last one. The early return
        /// matters because Clipboard.SetText throws on an empty string.
        /// </summary>
        private void btnCllipboard_Click(object sender, EventArgs e)
        {
            String str = "";

            if (lboxStatus.Items.Count == 0) return;
            foreach (object obj in lboxStatus.Items) str += obj.ToString() + "\r\n";
            Clipboard.SetText(str);
        }

        /// <summary>
        /// Static so it can be called from the scan thread. It reads _bAudibleAlert, which
        /// StartScanning copies from the checkbox at the start of each session.
        /// </summary>
        static void SoundAlarm()
        {
            if (!_bAudibleAlert) return;
            string p = System.AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends in a separator, so GetDirectoryName returns that same directory
            // and the file name is appended to it.
            p = Path.GetDirectoryName(p) + @"\Ship Alarm.wav";
            try
            {
                SoundPlayer alarmplayer = new SoundPlayer(p);
                alarmplayer.Play();
            }
            catch { Console.Beep(400, 1000); }
        }

        /// <summary>
        /// Stops scanning with M 0, switches both heads into the pattern setting, then restarts
        /// scanning with M 0 1. The results of these commands are not checked.
        /// </summary>
        private void btnPatternGenOn_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("The Pattern Generator function will force the scanner heads to output a set pattern rather than the scanned image.  This setting will stay in effect until explicitly disabled or the scanner is reset.  Do you want to enable this mode?", "Image Diagnostic Tool", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            ClearBedBuffer();
            // Set up the scanner for this special test mode
            SendCommand("M", "0", "", "", "", "", "", 2000, 3);
            SendCommand("H", "5", "0", "1", "", "", "", 2000, 3);  // test mode on head 0
            SendCommand("H", "5", "1", "1", "", "", "", 2000, 3);  // test mode on head 1
            SendCommand("M", "0", "1", "", "", "", "", 2000, 3);     // start scanning

        }

        /// <summary>
        /// Mirrors the enable sequence, with 0 as the last H argument to switch each head back.
        /// </summary>
        private void btnPatternGenOff_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            SendCommand("M", "0", "", "", "", "", "", 2000, 3);
            SendCommand("H", "5", "0", "0", "", "", "", 2000, 3);  // test mode off head 0
            SendCommand("H", "5", "1", "0", "", "", "", 2000, 3);  // test mode off head 1
            SendCommand("M", "0", "1", "", "", "", "", 2000, 3);
        }

        /// <summary>
        /// Each of these four selection handlers makes the Set Mode button bold, so the user can
        /// see the choices have changed and need to be sent.
        /// </summary>
        private void OMRModeChanged(object sender, EventArgs e)
        {
            cmdSetMode.Font = new Font(cmdSetMode.Font, FontStyle.Bold);
        }

        private void ImageModeChanged(object sender, EventArgs e)
        {
            cmdSetMode.Font = new Font(cmdSetMode.Font, FontStyle.Bold);
        }

        private void ResolutionChanged(object sender, EventArgs e)
        {
            cmdSetMode.Font = new Font(cmdSetMode.Font, FontStyle.Bold);
        }

        private void chkUncalibratedChanged(object sender, EventArgs e)
        {
            cmdSetMode.Font = new Font(cmdSetMode.Font, FontStyle.Bold);
        }

        private void btnGetInfo_Click(object sender, EventArgs e)
        {
            DoGetInfo();
        }

        /// <summary>
        /// Queries the eight About items with A 0 through A 7 and stores each payload in
        /// InfoResults at the same index as its label in Req. Item 4 is shown through
        /// DecodeOptionsBits, item 6 is shown as elapsed time, and the rest are printed raw. The
        /// first unanswered request ends the method without the status refresh at the end.
        /// </summary>
        private void DoGetInfo()
        {
            string[] Req = { "Scanner Class", "Serial Number", "Hardware Rev", "Firmware Rev", "Installed Options", "Sheet Counter", "Up-Time", "Interface Rev" };

            ClearBedBuffer();
            _frm.AddItemToStatus("Attached scanner info:");
            _frm.AddItemToStatus(string.Format(" Scanner Model:\tRenvivik iNSIGHT {0}", ModelName));

            // Item 7 reads InfoResults[3], which was filled earlier in this same loop; if request
            // 3 had failed, the method would already have returned.
            for (int i = 0; i < 8; i++)
            {
                // quick bypass of some incompatibility between embedded software and older software
                if (i == 7)
                {
                    DateTime then = new DateTime(2020, 04, 20);
                    DateTime thisDate;
                    // Parses the firmware revision as month, day and two-digit year. An
                    // 8-character value takes two digits each from offsets 0, 2 and 4; any other
                    // length takes one month digit and reads the day and year from offsets 1 and
                    // 3. Revisions older than the cutoff skip request 7, leaving InfoResults[7]
                    // unchanged.
                    if (InfoResults[3].Length == 8)
                    {
                        thisDate = new DateTime(Convert.ToInt32(String.Concat("20", InfoResults[3].Substring(4, 2))), Convert.ToInt32(InfoResults[3].Substring(0, 2)), Convert.ToInt32(InfoResults[3].Substring(2, 2)));
                    }
                    else
                    {
                        thisDate = new DateTime(Convert.ToInt32(String.Concat("20", InfoResults[3].Substring(3, 2))), Convert.ToInt32(InfoResults[3].Substring(0, 1)), Convert.ToInt32(InfoResults[3].Substring(1, 2)));
                    }
                    if (thisDate < then) continue;
                }
                // and on with the show...
                if (!SendCommand("A", i.ToString(), "", "", "", "", "", 2000, 3))
                {
                    _frm.AddItemToStatus("Scanner did not properly respond to the about request.");
                    return;
                }
                InfoResults[i] = _LastResponsePayload;
                if (i == 4) _frm.AddItemToStatus(string.Format(" {0}:\t{1}", Req[i], DecodeOptionsBits()));
                else if (i == 6) _frm.AddItemToStatus(string.Format(" {0}:\t{1}", Req[i], MSecsToTime((double)LastPayloadToInt64())));
                else _frm.AddItemToStatus(string.Format(" {0}:\t{1}", Req[i], _LastResponsePayload));
            }
            GetScannerStatus();
            _frm.AddItemToStatus("Scanner status refreshed.");
        }
        /// <summary>
        /// Drops milliseconds and leaves out the larger units that are zero. For example, 90061000
        /// ms gives "01 days, 01 hours, 01 minutes, 01 seconds", and 65000 ms gives "01 minutes, 05
        /// seconds".
        /// </summary>
        private string MSecsToTime(double mSecs)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(mSecs);
            if (t.Days > 0) return string.Format("{0:D2} days, {1:D2} hours, {2:D2} minutes, {3:D2} seconds", t.Days, t.Hours, t.Minutes, t.Seconds);
            else if (t.Hours > 0) return string.Format("{0:D2} hours, {1:D2} minutes, {2:D2} seconds", t.Hours, t.Minutes, t.Seconds);
            else if (t.Minutes > 0) return string.Format("{0:D2} minutes, {1:D2} seconds", t.Minutes, t.Seconds);
            else return string.Format("{0:D2} seconds", t.Seconds);
        }

        /// <summary>
        /// These four converters parse the last response payload. Any conversion failure returns 0,
        /// so a caller cannot tell a bad payload from a real zero.
        /// </summary>
        private static ulong LastPayloadToUInt64()
        {
            try { return Convert.ToUInt64(_LastResponsePayload); }
            catch { return 0; }
        }

        private static long LastPayloadToInt64()
        {
            try { return Convert.ToInt64(_LastResponsePayload); }
            catch { return 0; }
        }

        private static uint LastPayloadToUInt32()
        {
            try { return Convert.ToUInt32(_LastResponsePayload); }
            catch { return 0; }
        }

        private static int LastPayloadToInt32()
        {
            try { return Convert.ToInt32(_LastResponsePayload); }
            catch { return 0; }
        }

        private void checkStaticScan_CheckedChanged(object sender, EventArgs e)
        {
            // The line count box is only used by static scans, which is why it is enabled only
            // while that mode is checked.
            txtNumLines.Enabled = checkStaticScan.Checked;
        }

        private void chkDetailedOutput_CheckedChanged(object sender, EventArgs e)
        {
            _bVerboseOutput = chkDetailedOutput.Checked;
        }

        /// <summary>
        /// Switches off motors 1 to 14 with the "-" command, four at a time. All fourteen local
        /// flags are then cleared whether or not the commands were acknowledged.
        /// </summary>
        private void StopAllMotors()
        {
            SendCommand("-", "1", "2", "3", "4", "", "", 2000, 3);
            SendCommand("-", "5", "6", "7", "8", "", "", 2000, 3);
            SendCommand("-", "9", "10", "11", "12", "", "", 2000, 3);
            SendCommand("-", "13", "14", "", "", "", "", 2000, 3);
            _M14On = _M13On = _M12On = _M11On = _M10On = _M9On = _M8On = _M7On = _M6On = _M5On = _M4On = _M3On = _M2On = _M1On = false;
        }

        /// <summary>
        /// Stops every motor, sends the three M commands that set up cleaning, then starts motors 1
        /// to 4 and marks only those as running.
        /// </summary>
        private void btnClean_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            StopAllMotors();
            LockUI();
            SendCommand("M", "0", "0", "", "", "", "", 2000, 3);
            SendCommand("M", "2", "1", "6", "3", "0", "", 2000, 3);
            SendCommand("M", "0", "1", "", "", "", "", 2000, 3);
            SendCommand("+", "1", "2", "3", "4", "", "", 2000, 3);  //top and bottom transports
            _M1On = _M2On = _M3On = _M4On = true;
            UnlockUI();
            RefreshUIStates();
        }

        private void btnCleanStop_Click(object sender, EventArgs e)
        {
            ClearBedBuffer();
            StopAllMotors();
            RefreshUIStates();
        }

        /// <summary>
        /// Checking the box refreshes device info, flushes, sends R 1 and M 0 1, and opens the
        /// sensor display. Unchecking stops the motors, sends M 0 0, closes that display and
        /// resends the mode the same way cmdSetMode_Click does. The firmware update handler relies
        /// on this unchecked branch running when it clears the box.
        /// </summary>
        private void chkDiagnosticMode_CheckedChanged(object sender, EventArgs e)
        {
            _bDiagnosticMode = chkDiagnosticMode.Checked;
            ClearBedBuffer();
            if (_bDiagnosticMode)
            {
                DoGetInfo();
                SendCommand("K", "", "", "", "", "", "", 2000, 3);
                SendCommand("R", "1", "", "", "", "", "", 2000, 3);
                SendCommand("M", "0", "1", "", "", "", "", 2000, 3);
                _SensorDisplay = new SensorStatusDisplay();
                int iHWVersion = 0;
                // InfoResults[7] may be empty if DoGetInfo skipped or failed that request, in
                // which case the display is configured with 0.
                if (InfoResults[7] != null && InfoResults[7].Length > 0) iHWVersion = Convert.ToInt32(InfoResults[7]);
                _SensorDisplay.Configure(iHWVersion);
                _SensorDisplay.Show(this);
            }
            else
            {
                StopAllMotors();
                LockUI();
                SendCommand("M", "0", "0", "", "", "", "", 2000, 3);
                // The display closed here is the one created by the last checked transition.
                _SensorDisplay.Close();
                _frm.AddItemToStatus("Resetting scanner mode...");
                SetMode(comboOMRMode.SelectedIndex + 1,
                        comboImgMode.SelectedIndex,
                        comboResMode.SelectedIndex,
                        checkCalScan.Checked,
                        false,
                        chkDetailedOutput.Checked,
                        !chkDownloadCal.Checked);
                _frm.AddItemToStatus("Done.");
                UnlockUI();
            }
            RefreshUIStates();
        }

        /// <summary>
        /// Query to see of an attempt to receive the scanner data returned a non-empty array (top and bottom streams get their own array element)
        /// </summary>
        /// <returns></returns>
        public bool DidScanComplete()
        {
            // Only stream 0 is checked for data; the other streams are not looked at.
            return (_bScanWasGood && (_IncomingScannerData[0].Height > 0));
        }

        /// <summary>
        /// Retrieve scanner data if one is available.  Return true if available, false otherwise or any other issue
        /// Top is stream 0 or 2, bottom is stream 1 or 3
        /// </summary>
        /// <param name="ScannerData"></param>
        /// <returns></returns>
        public bool GetScannerData(ref MainForm.StreamData ScannerData, int iStreamNum)
        {
            // iStreamNum must be a valid index into _IncomingScannerData. An empty stream (height
            // 0) leaves ScannerData untouched and returns false.
            if (_IncomingScannerData[iStreamNum].Height == 0) return (false);
            ScannerData = _IncomingScannerData[iStreamNum];
            return (true);
        }

        /// <summary>
        ///  SCAN!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInitiate_Click(object sender, EventArgs e)
        {
            // StartScanning(true) pumps messages while it waits, so a second click on this button
            // arrives here during a running session and stops it.
            if (_bScanRunFlag) // we are scanning, this button functions as the stop process
            {
                _bScannerBusy = true;
                btnInitiate.Text = "Stopping...";
                RefreshUIStates();
                StopThreads();
                _bScannerBusy = false;
                RefreshUIStates();
                return;
            }
            _bDoStaticScan = checkStaticScan.Checked;
            try
            {
                // A line count that does not parse falls back to 1000.
                _iNumStaticLines = Convert.ToInt32(txtNumLines.Text);
            }
            catch (Exception) { _iNumStaticLines = 1000; }
            _bReceiveSingle = chkReceiveImage.Checked;
            // Saving the streams is tied to the single-image option; both come from the same
            // checkbox.
            _bSaveStreams = _bReceiveSingle;
            _bPrePick = chkPrePick.Checked;
            _iPickDelay = (int)numPickDelay.Value;
            _bQuietMode = false;
            ClearStatus(_LogLB);
            StartScanning(true);
            // Runs once StartScanning returns, after the session has ended, and passes the
            // captured streams on only if this was a single-image run that succeeded.
            if (_bReceiveSingle && _bScanWasGood)
            {
                _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
            }
        }

        /// <summary>
        /// Forcibly terminate all threads
        /// </summary>
        public void StopThreads()
        {
            // Clearing _bScanRunFlag asks the scan loop to stop. The wait below has no time limit
            // and ends only when the thread has exited, has been set to null, or is no longer
            // inside a sheet. Any exception is shown in a message box instead of being thrown.
            try
            {
                if (_bScanRunFlag)
                {
                    // Request a polite termination of the scanning thread
                    _bScanRunFlag = false;
                    // Wait for it to terminate so we don't abort it while doing useful processing
                    // that way we should avoid any display/file corruption
                    while (_ScanThread != null && _ScanThread.IsAlive && _bCurrentlyScanningSheet)
                    {
                        Application.DoEvents();
                         Thread.Sleep(10);
                    }
                    _ScanThread = null;
                }

                // Stop the data feeding thread
                ClearTransferBuffer(false, true);
                StopUSBReadThread();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message + ex.StackTrace); }
        }

        /// <summary>
        /// Stop the USB Read thread
        /// </summary>
        public void StopUSBReadThread()
        {
            // Does nothing unless the read thread is flagged as running. It closes the capture
            // writer first, then clears the run flag and waits up to 20 rounds of 10 ms plus
            // message pumping for the thread to stop.
            if (_bUSBReadRunFlag)
            {
                // Request politely that the USB Read thread shut down
                if (_USBWriterEnabled) { _USBWriterEnabled = false; _USBWriter.Close(); }
                _bUSBReadRunFlag = false;
                int iSafety = 0;
                while (_USBReadThread != null && _USBReadThread.IsAlive && _bUSBReadThreadIsRunning && iSafety++ < 20)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // Reached when the thread is still alive after the wait; the endpoint transfer is
                // aborted before the thread itself.
                if (_USBReadThread != null && _USBReadThread.IsAlive)
                {
                    // Failed to stop it politely, order it to be sacrificed
                    // This may hang the usb read thread and should only be used as a last resort.  Each OS has explicit cautions on their documentation
                    // about aborting blocking calls, and the guidance is don't do it unless real or near system failure is imminent.
                    inEndpointImg.Abort();
                    _USBReadThread.Abort();
                }
                _USBReadThread = null;
                // A disk simulation source is closed here as well as in StartScanning, and the
                // flag is cleared so the file is not closed twice.
                if (_bDiskDataSource)
                {
                    _DiskSource.Close();
                    _bDiskDataSource = false;
                }
            }
        }

        /// <summary>
        /// Static and called from the scan thread, so it reads its options through the _frm form
        /// reference. It returns true right away if the read thread is already running. Otherwise
        /// it may open a capture file and then starts the thread as a background thread at
        /// above-normal priority.
        /// </summary>
        public static bool VerifyStartUSBThread()
        {
            if (!_bUSBReadRunFlag)
            {
                if (_frm.chkSessionSave.Checked && _frm.chkSimulateFromDisk.Checked)
                {
                    _frm.AddItemToStatus("You cannot save the USB data and simulate USB data at the same time.  Please choose one or the other.");
                    return (false);
                }
                // Set up the streaming file write-out for reading back in
                if (_frm.chkSessionSave.Checked)
                {
                    try
                    {
                        string OutputFileName;
                        int i = 0;
                        // Counts up from 1 to the first capture number whose file does not exist
                        // yet, so earlier captures are never overwritten.
                        do
                        {
                            i++;
                            OutputFileName = @"C:\Captures\USB Capture " + i.ToString() + ".CAP";
                        } while (File.Exists(OutputFileName));
                        _USBWriter = new BinaryWriter(File.Open(OutputFileName, FileMode.Create));
                        _frm.AddItemToStatus(string.Format("RAW USB enpoint 3 data is being written to {0}.", OutputFileName));
                        _USBWriterEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Unable to open capture file - {0}", ex.Message));
                        return (false);
                    }
                }
                if (_frm.chkSessionSave.Checked && _frm.chkSimulateFromDisk.Checked)
                {
                    _frm.AddItemToStatus("You cannot save the USB data and simulate USB data at the same time.  Please choose one or the other.");
                    return false;
                }

                // we are setup to configure, now start the thread        
                _bUSBReadRunFlag = true;
                _USBReadThread = new Thread(USBImageReadThread);
                _USBReadThread.IsBackground = true;
                _USBReadThread.Priority = ThreadPriority.AboveNormal;
                _USBReadThread.Start();
                Thread.Sleep(50);
            }
            return (true);
        }

        /// <summary>
        /// Resets the result and error fields, optionally attaches a capture file in place of live
        /// USB data, then starts ScanThreadProc. Only one session runs at a time.
        /// </summary>
        public bool StartScanning(bool bBlocking)
        {
            _bScanWasGood = false;
            _ScanningSystemError = "";
            _bAudibleAlert = chkAudible.Checked;
            if (_bScanRunFlag)
            {
                lboxStatus.Items.Add("Can't start scan session, session already in progress.");
                return (false);
            }
            _bDiskDataSource = false;
            if (_frm.chkSimulateFromDisk.Checked)
            {
                OpenFileDialog AttachSource = new OpenFileDialog();
                AttachSource.AddExtension = true;
                AttachSource.CheckFileExists = true;
                AttachSource.CheckPathExists = true;
                AttachSource.Filter = "Phoenix USB Simulation Data|*.CAP";
                AttachSource.InitialDirectory = @"C:\Captures";
                AttachSource.Multiselect = false;
                AttachSource.ReadOnlyChecked = false;
                AttachSource.ShowHelp = true;
                AttachSource.ShowReadOnly = false;
                AttachSource.SupportMultiDottedExtensions = true;
                AttachSource.Title = "Select a capture file to use as a simulation...";
                AttachSource.ValidateNames = true;
                if (AttachSource.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        FileInfo FI = new FileInfo(AttachSource.FileName);
                        // The file length is stored as an int, so the byte totals assume a capture
                        // smaller than 2 GB.
                        _TotalBytesOnDiskSource = (int)FI.Length;
                        _BytesReadFromDiskSource = 0;
                        _DiskSource = new BinaryReader(File.Open(AttachSource.FileName, FileMode.Open));
                        _bDiskDataSource = true;
                        _frm.lboxStatus.Items.Add(string.Format("Simulation of endpoint 3 data enabled - using file {0}.", AttachSource.FileName));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred loading the capture file " + AttachSource.FileName +
                        "\r\n" + ex.Message + "Please ensure you select a capture file.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                AttachSource.Dispose();
            }
            if (!_bQuietMode) lboxStatus.Items.Add("Starting Scan Session...");
            _TotalRecImgEndpointBytes = 0;
            _ScanThread = new Thread(ScanThreadProc);
            // Start active processing of data on new thread
            _bScanRunFlag = true;
            _ScanThread.Start();
            // And wait for it to terminate if this is a blocking call
            if (bBlocking) { while (_bScanRunFlag) { Application.DoEvents(); Thread.Sleep(100); } }
            // Notifiy the user if appropriate
            if (!_bQuietMode)
            {
                _frm.AddItemToStatus(string.Format("Session Complete."));
            }
            if (_bDiskDataSource)
            {
                _DiskSource.Close();
                _bDiskDataSource = false;
            }
            StopUSBReadThread();

            // _bScanWasGood is reset at the start of this method, so the value returned reflects
            // only this session.
            return (_bScanWasGood);
        }

        /// <summary>
        /// There needs to be a connected scanner for this thread to open files or scan
        /// The calling thread is responsible for requesting a polite termination.
        /// </summary>
        public void ScanThreadProc()
        {
            _frm.AddItemToThreads(string.Format("ScanThread Started."));
            try
            {
                //-------------------------------
                // Set up & start the USB thread
                //-------------------------------
                if (!VerifyStartUSBThread())
                {
                    _ScanningSystemError = "Can't start scan session, USB read thread could not be started.";
                    MessageBox.Show(_ScanningSystemError);
                    _frm.AddItemToThreads(string.Format("Error, Ending ScanThread."));
                    return;
                }

                //-------------------------------
                // Intialize transfer buffer
                //-------------------------------
                ClearTransferBuffer(!_bVerboseOutput, false);
                ClearBedBuffer();
                //---------------------------------------------------------
                // Find a valid output filename to utilize for saved images
                //---------------------------------------------------------
                if (_frm.SaveScansCheck.Checked)
                {
                    string OutputFileName = "";
                    string OutputFileName2 = "";
                    string OmrFileName = "";
                    string OmrFileName2 = "";
                    // Stored in a field, so the index chosen here is available to the scan passes
                    // that follow. It is the first number for which none of the four top, bottom,
                    // image and OMR files exist yet.
                    _iNextCapNameIdx = 0;
                    do
                    {
                        _iNextCapNameIdx++;
                        OutputFileName = @"C:\Captures\PHX2_Image_Top " + _iNextCapNameIdx.ToString() + ".RAW";
                        OutputFileName2 = @"C:\Captures\PHX2_Image_Bottom " + _iNextCapNameIdx.ToString() + ".RAW";
                        OmrFileName = @"C:\Captures\PHX2_OMR_Top " + _iNextCapNameIdx.ToString() + ".RAW";
                        OmrFileName2 = @"C:\Captures\PHX2_OMR_Bottom " + _iNextCapNameIdx.ToString() + ".RAW";
                    } while (File.Exists(OutputFileName) || File.Exists(OutputFileName2) || File.Exists(OmrFileName) || File.Exists(OmrFileName2));
                }

                //--------------------------
                // Issue scan request set mode
                //--------------------------
                if (!_bDiskDataSource && !SendCommand("M", "0", "", "", "", "", "", 2000, 3))   
                {
                    _frm.AddItemToThreads(string.Format("Error, Ending ScanThread."));
                    _ScanningSystemError = "Scanner is not responding to the set mode command.";
                    _frm.AddItemToStatus(_ScanningSystemError);
                    SoundAlarm();
                    return;
                }

                //------------------------
                // Perform this step since we are not doing a preview
                // Issue Pick Mode command
                //------------------------
                if (!_bDoStaticScan && !_bDiskDataSource)
                {
                    if (!SendCommand("K", "", "", "", "", "", "", 2000, 3))   // flush out any sheets
                    {
                        _frm.AddItemToThreads(string.Format("Error, Ending ScanThread."));
                        _ScanningSystemError = "Scanner is not responding to the feed command.";
                        _frm.AddItemToStatus(_ScanningSystemError);
                        SoundAlarm();
                        return;
                    }

                    if (!SendCommand("R", "0", "", "", "", "", "", 2000, 3))   // ready
                    {
                        _frm.AddItemToThreads(string.Format("Error, Ending ScanThread."));
                        _ScanningSystemError = "Scanner is not responding to the make ready command.";
                        _frm.AddItemToStatus(_ScanningSystemError);
                        SoundAlarm();
                        return;
                    }
                }

                // Start the sheet count
                _TotalScansCount = 0;
                _TotalStreamsCount = 0;
                _TotalRecImgBytes = 0;
                _TotalImgTransferTime = 0;
                _TotalPickToFinishTime = 0;
                _ScanStartTime = (double)Environment.TickCount;

                //-----------------
                // Scan sheets!!
                //-----------------
                // DoScanPass does everything in between the "Okay...send a command..." part and the "throw out the ready pick..." part
                // bResult is used to indicate a critical error (ANY error that should stop the job), return false here to terminate.
                // Otherwise return "true".
                bool bResult;
                // At least one pass always runs. A single-image run stops after one pass, and
                // clearing _bScanRunFlag stops the loop after the current pass; otherwise it
                // repeats until DoScanPass returns false.
                do
                {
                    bResult = DoScanPass(_bDoStaticScan, _bSaveStreams, _frm.SaveScansCheck.Checked, false);
                    if (_bReceiveSingle || !_bScanRunFlag) break;
                } while (bResult);

                //-----------------
                // Scan terminates
                //-----------------
                _frm.AddItemToThreads(string.Format("Normal ScanThread termination..."));
                return;
            }
            catch (Exception ex)
            {
                _frm.AddItemToThreads(string.Format("Error, Ending ScanThread."));
                _ScanningSystemError = string.Format("Scan thread exception: {0}.", ex.ToString());
                _frm.AddItemToStatus(_ScanningSystemError);
                SoundAlarm();
                return;
            }
            finally
            {
                _frm.AddItemToThreads(string.Format("ScanThread Ended."));
                _bScanRunFlag = false;
            }
        }
    }
}
