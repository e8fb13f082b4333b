/*
 * Runs a Windows Forms diagnostic console for a USB-attached scanner: it sends commands through
 * SendCommand and SetMode, runs scans and head alignment checks, and mirrors scanner status into
 * labels and list boxes. Code that may run off the UI thread only enqueues text into the status,
 * sent and thread queues, and a 250 ms timer drains those queues into the list boxes on the UI
 * thread. Much of the state is static, including the list boxes and the form instance in _frm, so
 * static members such as SerialNumber can log through the form. The constructor sets up the
 * controls, the image buffer and the saved settings. Load then wires USB attach and remove events
 * and starts the timer, whose first tick calls setDevice and clears _bUIBusy so that
 * RefreshUIStates can enable the controls. Closing is refused while a scan, UI operation, firmware
 * update or diagnostic mode is active; otherwise settings are saved, threads are stopped, the
 * device list is disposed and the log is closed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Linq;

using CyUSB;


namespace FentaRen
{
    public partial class i700CScannerDlg : Form
    {
        private static Thread _ScanThread;
        /// <summary>
        /// Set to true by the head alignment check just before it scans its sheets.
        /// </summary>
        private static bool _bReceiveSingle = false;
        private static bool _bScanWasGood = false;

        /// <summary>
        /// Static copies of the three designer list boxes, assigned in the constructor after
        /// InitializeComponent so that static code and the timer can reach them.
        /// </summary>
        private static ListBox _LogLB;
        private static ListBox _SentLB;
        private static ListBox _ThreadsLB;

        /// <summary>
        /// The single live form instance, set in the constructor; the static SerialNumber getter
        /// logs through it, so reading SerialNumber before a form exists has no form to log to.
        /// </summary>
        private static i700CScannerDlg _frm;
        /// <summary>
        /// Opened by EnableLogging and closed by DisableLogging; writes to it happen only while
        /// _LoggingEnabled is true.
        /// </summary>
        private StreamWriter _LogFile;

        /// <summary>
        /// The main form that receives the scanned streams through TransferScannerDataToMain at the
        /// end of, or on abandoning, the head alignment check.
        /// </summary>
        public MainForm _MainFormRef;

        private static Thread _USBReadThread;

        /// Set to true to simulate an i700 from disk
        private static bool _bDiskDataSource = false;

        /// Contains the streams for the simulator if in file mode
        private static BinaryReader _DiskSource;

        private static BinaryWriter _USBWriter;
        private static bool _USBWriterEnabled;
        /// <summary>
        /// Byte queue for incoming image data; the timer shows its Length, Capacity and MaxUsed in
        /// the buffer label.
        /// </summary>
        private static ByteQueue _USBImgBuffer;

        /// <summary>
        /// Makes the first timer tick do one-time device setup instead of its normal refresh.
        /// </summary>
        private bool m_bHasBeenInitialized = false;

        private static string _ModelName = "";
        /// <summary>
        /// Plain static pass-through; Load resets it to empty each time the form opens.
        /// </summary>
        public static string ModelName
        {
            get
            {
                return _ModelName;
            }

            set
            {
                _ModelName = value;
            }
        }

        private static string _SerialNumber = "";
        /// <summary>
        /// Reading this property can talk to the scanner and block: when the cached value is blank
        /// and a scanner is present, it sends command "A" with sub-command "1" and formats the
        /// reply as an unsigned number of at least eight digits, so a payload of 1234 becomes
        /// "00001234". A successful result is cached in _SerialNumber.
        /// </summary>
        public static string SerialNumber
        {
            get
            {
                // The scanner is queried only while the cache is blank; every failure path stores
                // an empty string, so the next read tries again.
                if (string.IsNullOrWhiteSpace(_SerialNumber))
                {
                    // With no scanner present, nothing is sent and the result stays empty.
                    if (!_bScannerPresent)
                    {
                        _SerialNumber = "";
                    }
                    else if (!SendCommand("A", "1", "", "", "", "", "", 2000, 3))
                    {
                        _frm.AddItemToStatus("Scanner did not properly respond to serial number request.");
                        _SerialNumber = "";
                    }
                    else
                    {
                        try
                        {
                            // Any exception while converting the last payload is treated the same
                            // as no reply, leaving the cache empty.
                            _SerialNumber = LastPayloadToUInt64().ToString("D8");
                        }
                        catch (Exception)
                        {
                            _SerialNumber = "";
                        }
                    }
                }

                return _SerialNumber;
            }
        }

        /// <summary>
        /// The sensor poll in the timer runs only while this is non-null.
        /// </summary>
        private static SensorStatusDisplay _SensorDisplay;

        /// <summary>
        /// Image mode codes passed to SetMode; the head alignment check uses IRMode.
        /// </summary>
        private const int IRMode = 1;
        private const int RedMode = 2;
        private const int GreenMode = 3;
        private const int BlueMode = 4;
        private const int GrayscaleMode = 5;
        private const int RGBMode = 6;

        /// <summary>
        /// Head selectors for SetMode; the alignment check passes BottomHead.
        /// </summary>
        private const int TopHead = 0;
        private const int BottomHead = 1;

        /// <summary>
        /// Resolution mode codes for SetMode; the alignment check scans with ResMode300.
        /// </summary>
        private const int ResMode200 = 1;
        private const int ResMode240 = 2;
        private const int ResMode300 = 3;
        private const int ResMode600 = 4;
        /// <summary>
        /// The 600 DPI count is exactly twice the 300 DPI count, which follows the doubling of
        /// resolution.
        /// </summary>
        private const int TapPixels300DPI = 432;
        private const int TapPixels600DPI = 864;

        /// <summary>
        /// Channel indices for LED power settings.
        /// </summary>
        private const int LEDPowerRed = 0;
        private const int LEDPowerGreen = 1;
        private const int LEDPowerBlue = 2;
        private const int LEDPowerIR = 3;

        /// <summary>
        /// Each status value is a distinct bit, so several can be set at once in the 32-bit bed and
        /// command status words that the timer displays.
        /// </summary>
        private const int STATUS_NOT_READY = 1;          /* Scanner is not ready. */
        private const int STATUS_HOPPER_EMPTY = 2;       /* Hopper is empty. */
        private const int STATUS_SHEET_ON_BED = 4;       /* A sheet is on BED. */
        private const int STATUS_ABNORMAL_TERMINATION = 0x40000000;  /*
                                                       * Abnormal
                                                       * termination.
                                                       * The ADF driver
                                                       * returns a
                                                       * termination
                                                       * code via
                                                       * FFMSR command.
                                                       * DO NOT CLEAR.
                                                       */

        private bool m_bInTimer = false;

        /// <summary>
        /// Designer-created container and controls; InitializeComponent creates them, so none of
        /// them may be touched before it has run.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button btnClose;
        private Label lblSpeed;
        private ListBox lboxStatus;
        private Button btnInitiate;
        private Label txtUSBStatus;
        private CheckBox chkReceiveImage;
        private CheckBox SaveScansCheck;
        private Label lblBufferUSB;
        private CheckBox chkSessionSave;
        private Button cmdReady;
        private Button cmdNReady;
        private Button cmdFeed;
        private Button cmdFeedPrepick;
        private CheckBox checkStaticScan;
        private CheckBox checkCalScan;
        private ComboBox comboOMRMode;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private Button cmdSetMode;
        private Button cmdHWCal;
        private ListBox lboxSent;
        private Label label2;
        private Button btnClearLists;
        private Button cmdFlush;
        private CheckBox chkSimulateFromDisk;
        private Button btnCllipboard;
        private ListBox lboxThreads;
        private Label label5;
        private Label label4;
        private Label label3;
        private ComboBox comboResMode;
        private ComboBox comboImgMode;
        private CheckBox chkAudible;
        private CheckBox chkPrePick;
        private NumericUpDown numPickDelay;
        private Label label6;
        private Button btnPatternGenOff;
        private Button btnPatternGenOn;
        private Button cmdHeadDiags;
        private CheckBox chkDownloadCal;
        private Button btnGetInfo;
        private Label label1;
        private TextBox txtNumLines;
        private Label txtLastMode;
        private Label label8;
        private GroupBox groupBox3;
        private Label txtCMDStatusDecoded;
        private Label txtBedStatusDecoded;
        private Label txtCMDStatus;
        private Label label10;
        private Label txtBedStatus;
        private CheckBox chkDetailedOutput;
        private Label txtCalInfo;
        private Button btnEndCleaningMode;
        private Button btnCleaningMode;
        private CheckBox chkDiagnosticMode;
        private GroupBox groupBox4;
        private Button cmdHeadAlignment;
        private Button btnUpdateFW;
        private Button ResetThicknessGate;
        private Label txtThickness;
        private Label lblThickness;
        private Button Motor7;
        private Button Motor6;
        private Button Motor5;
        private Button Motor4;
        private Button Motor3;
        private Button Motor2;
        private Button Motor1;
        private Label label7;
        private Button Motor9;
        private Button Motor8;
        private Button Motor14;
        private Button Motor13;
        private Button Motor12;
        private Button Motor11;
        private Button Motor10;
        private System.Windows.Forms.Timer tmrUIUpdater;
        private ToolTip ButtonTips;
        private Button btnBenchTest;

        /// <summary>
        /// Order matters here. The stream slots are filled first. InitializeComponent must run
        /// before the list boxes are copied into the static fields, because the controls do not
        /// exist until then. _bUIBusy stays true until the first timer tick, so RefreshUIStates
        /// disables nearly every scanner button.
        /// </summary>
        public i700CScannerDlg()
        {
            // Gives every slot of the incoming stream array a fresh StreamData before any scan
            // writes into it.
            for (int i = 0; i < _IncomingScannerData.Length; i++)
            {
                _IncomingScannerData[i] = new MainForm.StreamData();
            }

            InitializeComponent();
            _bUIBusy = true;
            _LogLB = lboxStatus;
            _SentLB = lboxSent;
            _ThreadsLB = lboxThreads;
            _frm = this;

            // The last and the previously shown status values both start at UInt32.MaxValue, so
            // the timer does not redraw the status labels until a status different from that value
            // arrives.
            _LastScannerCMDStatus = UInt32.MaxValue;
            _LastScannerBEDStatus = UInt32.MaxValue;
            _OldBedStatus = UInt32.MaxValue;
            _OldCMDStatus = UInt32.MaxValue;

            _USBImgBuffer = new ByteQueue();

            // 1024 * 1024 * 100 is 104,857,600 bytes (100 MiB), and 1024 * 512 * 100 is 52,428,800
            // bytes (50 MiB).
            _USBImgBuffer.SetCapacity(1024 * 1024 * 100, 1024 * 512 * 100);

            txtLastMode.Text = "Selected Scanner Mode: " + _LastScannerModeTxt;
            comboOMRMode.SelectedIndex = Properties.Settings.Default.ScanOMRMode;
            comboImgMode.SelectedIndex = Properties.Settings.Default.ScanIMGMode;
            comboResMode.SelectedIndex = Properties.Settings.Default.ScanResMode;
            checkCalScan.Checked = Properties.Settings.Default.ScanUncalibrated;
            checkStaticScan.Checked = Properties.Settings.Default.ScanStatic;
            chkReceiveImage.Checked = Properties.Settings.Default.ScanDisplayImage;
            chkDownloadCal.Checked = Properties.Settings.Default.DownloadCal;
            // The chained assignment sets both the verbose flag and the check box from the single
            // saved setting.
            chkDetailedOutput.Checked = _bVerboseOutput = Properties.Settings.Default.Verbose;
            chkPrePick.Checked = Properties.Settings.Default.PrePick;

            // The line count box can only be edited when static scanning is selected.
            txtNumLines.Enabled = checkStaticScan.Checked;

            numPickDelay.Value = 0;

            // Runs while _bUIBusy is still true, so the scanner controls start out disabled.
            RefreshUIStates();
        }

        /// <summary>
        /// Formats a byte count by dividing by 1024 for each unit step, stopping at the first unit
        /// below 1024 or at TBytes. For example, 512 gives "512 Bytes" (raw value, no decimals),
        /// 1536 gives "1.5 KBytes" and 5,242,880 gives "5.00 MBytes". The ",0" alignment width adds
        /// no padding.
        /// </summary>
        public static String ShowSize(double inSize)
        {
            if (inSize < 1024)
                return string.Format("{0} Bytes", inSize);
            else
            {
                inSize = inSize / 1024;
                if (inSize < 1024)
                    return string.Format("{0,0:0.0} KBytes", inSize);
                else
                {
                    inSize = inSize / 1024;
                    if (inSize < 1024)
                        return string.Format("{0,0:0.00} MBytes", inSize);
                    else
                    {
                        inSize = inSize / 1024;
                        if (inSize < 1024)
                            return string.Format("{0,0:0.00} GBytes", inSize);
                        else
                        {
                            inSize = inSize / 1024;
                            return string.Format("{0,0:0.00} TBytes", inSize);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only enqueues the text; the timer tick moves it into the threads list box on the UI
        /// thread.
        /// </summary>
        private void AddItemToThreads(string value)
        {
            _ThreadAddItems.Enqueue(value);
        }

        /// <summary>
        /// When called off the UI thread, the method marshals itself onto the list box's thread
        /// with Invoke and waits there until the clear has run.
        /// </summary>
        private void ClearThreads(Control lst)
        {
            if (lst.InvokeRequired)
            {
                // Reuses the ClearStatusCallback delegate because it has the same single-Control
                // signature.
                ClearStatusCallback d = new ClearStatusCallback(ClearThreads);
                lst.Invoke(d, new object[] { lst });
            }
            else
            {
                ((ListBox)lst).Items.Clear();
            }
        }


        /// <summary>
        /// Each line gets a time-of-day prefix; 14:05:09.37 becomes "140509.37: text". The line is
        /// queued for the status list and, while logging is on, written straight to the log file.
        /// </summary>
        private void AddItemToStatus(string value)
        {
            string OutStr = string.Format("{0:HHmmss.ff}: {1}", DateTime.Now, value);
            _StatusAddItems.Enqueue(OutStr);

            if (_LoggingEnabled)
            {
                _LogFile.Write(OutStr + "\r\n");
            }

            // DoEvents pumps pending window messages so the form can repaint during long
            // operations on the UI thread. It can also re-enter event handlers such as the timer
            // tick, which is why the tick has its m_bInTimer guard.
            Application.DoEvents();
        }

        /// <summary>
        /// Same Invoke-marshalling pattern as ClearThreads, for the status list.
        /// </summary>
        private void ClearStatus(Control lst)
        {
            if (lst.InvokeRequired)
            {
                ClearStatusCallback d = new ClearStatusCallback(ClearStatus);
                lst.Invoke(d, new object[] { lst });
            }
            else
            {
                ((ListBox)lst).Items.Clear();
            }
        }

        /// <summary>
        /// Only enqueues the text; the timer tick adds it to the sent list box.
        /// </summary>
        private void AddItemToSent(string value)
        {
            _SentAddItems.Enqueue(value);
        }

        /// <summary>
        /// Same Invoke-marshalling pattern as ClearThreads, for the sent list.
        /// </summary>
        private void ClearSent(Control lst)
        {
            if (lst.InvokeRequired)
            {
                ClearSentCallback d = new ClearSentCallback(ClearSent);
                lst.Invoke(d, new object[] { lst });
            }
            else
            {
                ((ListBox)lst).Items.Clear();
            }
        }

        /// <summary>
        /// Opens an append-mode log file under a root directory read from the registry and creates
        /// the folders it needs. Any failure is swallowed and leaves logging off, so callers
        /// continue without a log.
        /// </summary>
        private void EnableLogging()
        {
            // Don't try opening a log file if already logging....
            if (_LoggingEnabled) return;
            try
            {
                // Registry.GetValue returns the supplied default when the value is missing and
                // null when the key itself is missing; the ?? covers the null case.
                string sLogPath = (string)Microsoft.Win32.Registry.GetValue
                    ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Renvivik", "RootDirectory", @"C:\Scanner") ?? @"C:\Scanner";

                sLogPath += @"\iNSIGHT 700c";
                Directory.CreateDirectory(sLogPath);

                sLogPath += @"\ImageDiagnosticTool.log";

                // Passing true appends, so runs accumulate in one file.
                _LogFile = new StreamWriter(sLogPath, true);
                // Reading SerialNumber here may send a serial number request to the scanner if
                // none is cached yet.
                _LogFile.Write(string.Format("Log File opened on {0:G}.  Attached to scanner serial number {1}" + "\r\n", DateTime.Now, SerialNumber));
                _LoggingEnabled = true;
            }
            catch (Exception)
            {
                _LogFile = null;
                _LoggingEnabled = false;
            }
        }

        /// <summary>
        /// Writes a closing line and closes the file. The guard makes repeated calls harmless, and
        /// _LogFile is not cleared, so _LoggingEnabled alone decides whether it is written to.
        /// </summary>
        private void DisableLogging()
        {
            if (!_LoggingEnabled) { return; }

            _LogFile.Write("Log File closed " + string.Format("{0:G}.\r\n", DateTime.Now));
            _LogFile.Close();
            _LoggingEnabled = false;
        }

        
        /// <summary>
        /// Runs every 250 ms on the UI thread. The first tick performs device setup and returns.
        /// Later ticks poll sensors in diagnostic mode, update the scan and close buttons, redraw
        /// status labels only when their values change, and drain the three text queues into their
        /// list boxes.
        /// </summary>
        private void tmrUIUpdater_Tick(object sender, EventArgs e)
        {
            // The first tick calls setDevice and releases _bUIBusy, so controls become usable only
            // after the timer has started.
            if (!m_bHasBeenInitialized)
            {
                m_bHasBeenInitialized = true;

                _LogLB.Items.Add("The USB scanner interface has started and is waiting for a scanner to be attached.");

                setDevice();
                _bUIBusy = false;
                RefreshUIStates();

                // Returning here means normal refreshing begins on the following tick.
                return;
            }

            // Blocks nested ticks, which DoEvents inside AddItemToStatus can start. The check sits
            // outside the try so that a rejected nested tick does not run the finally and clear
            // the outer tick's flag.
            if (m_bInTimer) { return; };

            try
            {
                m_bInTimer = true;

                // Sensor polling runs only in diagnostic mode, outside a firmware update, and
                // while a scanner is present, idle, out of bootloader mode and the UI is not busy.
                if ((_bDiagnosticMode) && (!_bFirmwareUpdateMode))
                {
                    if ((_bScannerPresent) && (!_bScannerBusy) && (!_bUIBusy) && (!_bScannerInBootloaderMode))
                    {
                        if (_SensorDisplay != null)
                        {
                            ClearBedBuffer();

                            // Three queries in sequence, "S" 0, 1 and 2, give sensor bits,
                            // thickness and temperature. The display updates only when all three
                            // succeed. Any failure logs and returns early, which skips the rest of
                            // this tick's refresh; the finally still clears m_bInTimer.
                            if (SendCommand("S", "0", "", "", "", "", "", 2000, 3))
                            {
                                uint uSensorBits = LastPayloadToUInt32();

                                if (SendCommand("S", "1", "", "", "", "", "", 2000, 3))
                                {
                                    uint uThickness = LastPayloadToUInt32();

                                    if (SendCommand("S", "2", "", "", "", "", "", 2000, 3))
                                    {
                                        uint uTemperature = LastPayloadToUInt32();

                                        _SensorDisplay.UpdateSensorData(uSensorBits, uThickness, uTemperature);
                                    }
                                    else
                                    {
                                        _frm.AddItemToStatus("Scanner did not properly respond to the sensor status request command.");
                                        return;
                                    }
                                }
                                else
                                {
                                    _frm.AddItemToStatus("Scanner did not properly respond to the sensor status request command.");
                                    return;
                                }
                            }
                            else
                            {
                                _frm.AddItemToStatus("Scanner did not properly respond to the sensor status request command.");
                                return;
                            }
                        }
                    }
                }

                // Each control is compared before it is assigned, so an unchanged value causes no
                // redraw on every tick.
                if (_bScanRunFlag)
                {
                    if (btnInitiate.Text != "Stop") { btnInitiate.Text = "Stop"; }
                }
                else
                {
                    if (btnInitiate.Text != "Scan") { btnInitiate.Text = "Scan"; }
                }

                // Closing is blocked from the button while the scanner is busy or a scan is
                // running.
                if ((_bScannerBusy) || (_bScanRunFlag))
                {
                    if (btnClose.Enabled) { btnClose.Enabled = false; }
                }
                else
                {
                    if (!btnClose.Enabled) { btnClose.Enabled = true; }
                }

                // A status of zero is shown as ready, and any non-zero status is decoded into
                // text. The shown value is then remembered so the label is redrawn only on the
                // next change.
                if (_LastScannerBEDStatus != _OldBedStatus)
                {
                    txtBedStatus.Text = string.Format("0x{0:X8}", _LastScannerBEDStatus);

                    if (_LastScannerBEDStatus > 0)
                    {
                        txtBedStatusDecoded.Text = DecodeStatusNormalMode(_LastScannerBEDStatus);
                    }
                    else
                    {
                        txtBedStatusDecoded.Text = "Ready, no errors.";
                    }

                    txtBedStatusDecoded.Refresh();

                    _OldBedStatus = _LastScannerBEDStatus;
                }

                if (_LastScannerCMDStatus != _OldCMDStatus)
                {
                    txtCMDStatus.Text = string.Format("0x{0:X8}", _LastScannerCMDStatus);

                    if (_LastScannerCMDStatus > 0)
                    {
                        txtCMDStatusDecoded.Text = DecodeStatusNormalMode(_LastScannerCMDStatus);
                    }
                    else
                    {
                        txtCMDStatusDecoded.Text = "Ready, no errors.";
                    }

                    txtCMDStatusDecoded.Refresh();

                    _OldCMDStatus = _LastScannerCMDStatus;
                }


                // The thickness label is redrawn only when the value changes.
                if (_LastScannerThickness != _OldThickness)
                {
                    txtThickness.Text = string.Format("{0}", _LastScannerThickness);
                    _OldThickness = _LastScannerThickness;
                }

                if (lblSpeed.Text != _Speed)
                {
                    lblSpeed.Text = _Speed;
                    lblSpeed.Refresh();
                }

                // The percentage is truncated by the int cast; for example, a Length of 52,428,800
                // against a Capacity of 104,857,600 shows 50%. The format places the capacity
                // ({0}) at the end of the text.
                _BufferStatsUSB = string.Format("Image Buffer - {1}% used (Max used {2} of {0})",
                    ShowSize(_USBImgBuffer.Capacity),
                    (int)((((Double)_USBImgBuffer.Length) / _USBImgBuffer.Capacity) * 100),
                    ShowSize(_USBImgBuffer.MaxUsed));

                if (lblBufferUSB.Text != _BufferStatsUSB)
                {
                    lblBufferUSB.Text = _BufferStatsUSB;
                    lblBufferUSB.Refresh();
                }

                // Add any new status items.
                if (_StatusAddItems.Count > 0)
                {
                    // BeginUpdate and EndUpdate batch the additions into one redraw.
                    _LogLB.BeginUpdate();

                    // Once the list holds more than 10,000 entries it is emptied completely before
                    // the new batch is added, which keeps the list from growing without bound.
                    if (_LogLB.Items.Count > 10000) { _LogLB.Items.Clear(); }

                    while (_StatusAddItems.Count > 0)
                    {
                        _LogLB.Items.Add(_StatusAddItems.Dequeue());
                    }

                    // Scrolls so that the newest entry is visible.
                    _LogLB.TopIndex = _LogLB.Items.Count - 1;
                    _LogLB.EndUpdate();
                }

                // Add to the sent list if we have anything
                if (_SentAddItems.Count > 0)
                {
                    // Same drain, cap and scroll steps as the status list, for commands sent.
                    _SentLB.BeginUpdate();

                    if (_SentLB.Items.Count > 10000) { _SentLB.Items.Clear(); }

                    while (_SentAddItems.Count > 0)
                    {
                        _SentLB.Items.Add(_SentAddItems.Dequeue());
                    }

                    _SentLB.TopIndex = _SentLB.Items.Count - 1;
                    _SentLB.EndUpdate();
                }

                // Add to the threads list if we have anything
                if (_ThreadAddItems.Count > 0)
                {
                    // Same drain, cap and scroll steps, for thread messages.
                    _ThreadsLB.BeginUpdate();

                    if (_ThreadsLB.Items.Count > 10000) { _ThreadsLB.Items.Clear(); }

                    while (_ThreadAddItems.Count > 0)
                    {
                        _ThreadsLB.Items.Add(_ThreadAddItems.Dequeue());
                    }

                    _ThreadsLB.TopIndex = _ThreadsLB.Items.Count - 1;
                    _ThreadsLB.EndUpdate();
                }
            }
            catch
            {
            }
            finally
            {
                m_bInTimer = false;
            }

            return;
        }

        private void IOTest_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels the close while a sheet is being scanned, the UI is busy, a firmware update
            // is running or diagnostic mode is on; the user must finish or leave that state first.
            if ( (_bCurrentlyScanningSheet) || (_bUIBusy) || (_bFirmwareUpdateMode) || (_bDiagnosticMode) )
            {
                System.Windows.Forms.MessageBox.Show("You must allow the current operation to complete or exit diagnostic service mode before exiting the scanner interface.", "Image Diagnostic Tool");
                e.Cancel = true;
                return;
            }

            // Settings are saved only when the window is not minimized, because a minimized form
            // reports a placeholder location and size that would be restored on the next open.
            if (WindowState != FormWindowState.Minimized)
            {
                Properties.Settings.Default.ScanFormLocation = this.Location;
                Properties.Settings.Default.ScanFormSize = this.Size;
                Properties.Settings.Default.ScanOMRMode = comboOMRMode.SelectedIndex;
                Properties.Settings.Default.ScanIMGMode = comboImgMode.SelectedIndex;
                Properties.Settings.Default.ScanResMode = comboResMode.SelectedIndex;
                Properties.Settings.Default.ScanUncalibrated = checkCalScan.Checked;
                Properties.Settings.Default.ScanStatic = checkStaticScan.Checked;
                Properties.Settings.Default.ScanDisplayImage = chkReceiveImage.Checked;
                Properties.Settings.Default.DownloadCal = chkDownloadCal.Checked;
                Properties.Settings.Default.Verbose = chkDetailedOutput.Checked;
                Properties.Settings.Default.PrePick = chkPrePick.Checked;

                Properties.Settings.Default.Save();
            }

            // The timer is stopped before threads are stopped and the device list is disposed, so
            // no further tick polls the scanner during teardown.
            tmrUIUpdater.Stop();

            StopThreads();

            if (usbDevices != null)
            {
                usbDevices.Dispose();
            }

            // The log is closed last so that messages written during shutdown are still recorded.
            DisableLogging();
        }

        
        private void SaveScansCheck_CheckedChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Runs the head alignment check on the UI thread. It sets an 11-inch sheet length, selects
        /// IR mode on the bottom head at 300 DPI, then scans until the chosen number of sheets have
        /// been accepted. A sheet is accepted only when its top side is recognised as an alignment
        /// form. The per-side results are summed, and copies of the first five sheets' streams are
        /// handed to the main form.
        /// </summary>
        private void cmdHeadAlignment_Click(object sender, EventArgs e)
        {
            ClearStatus(_LogLB);
            LockUI();

            double dTopPPFDifferenceTotal = 0.0;
            double dBottomPPFDifferenceTotal = 0.0;
            int iTopBuriedPixelsTotal = 0;
            int iBottomBuriedPixelsTotal = 0;

            double dTopPPFDifference = 0.0;
            double dBottomPPFDifference = 0.0;
            int iTopBuriedPixels = 0;
            int iBottomBuriedPixels = 0;
            int iOverallDiffTotal = 0;

            int iNumSheets = 0;
            string sAlignmentLetter = "";

            // The dialog is modal; the sheet count is read from it after it closes, whether or not
            // the user confirmed.
            AlignmentSetupDlg AlignSetup = new AlignmentSetupDlg();

            AlignSetup.ShowDialog();

            iNumSheets = AlignSetup.m_NumSheets;

            // There are four streams per sheet for at most five sheets: 3 sheets need 12 slots,
            // and 8 sheets need 20. A count of zero gives an empty array, and the scan loop below
            // does not run at all.
            MainForm.StreamData[] LoggingData = new MainForm.StreamData[4 * Math.Min(5, iNumSheets)];

            MessageBox.Show(string.Format("Please place at least {0} Image Alignment Diagnostic Sheets (Grain Short) into the input hopper and press <OK>", iNumSheets), "Image Diagnostic Tool - Head Alignment Check");

            // ************************* Scan ************
            var sCMDBuff = "M";
            var cCMDSubBuf = 3; // Needed to do this due to index out of range on using constant.
            var sParam = "11000"; // Set Length to 11" (11000 thousandths of inch) (50 thousandths of an inch short of 11.05 standard)
            // Each step runs only if the one before it succeeded; a failed length or mode command
            // is reported in the status list and the UI is unlocked.
            if (SendCommand(sCMDBuff, cCMDSubBuf.ToString(), sParam, "", "", "", "", 2000, 3))
            {
                if (SetMode(IRMode, BottomHead, ResMode300, false, false, false, false))
                {
                    _bDoStaticScan = false;
                    _iNumStaticLines = 1000;

                    // These flags are set before any sheet is scanned, so every StartScanning call
                    // in the loop uses them.
                    _bReceiveSingle = true;
                    _bSaveStreams = true;
                    _bQuietMode = true;

                    ClearStatus(_LogLB);
                    EnableLogging();
                    AddItemToStatus("Scanner Alignment Tests started.");
                    String CSVLine = DateTime.Now.ToString("MM/dd/yyyy H:mm");
                    int SheetsScanned = 0;
                    bool bSingleSidedTest = false;
                    // The loop ends only when enough sheets have been accepted or the user
                    // declines a retry; rejected or failed sheets do not count toward the total.
                    while ((SheetsScanned < iNumSheets))
                    {
                        String sTempScanError = "";
                        bool bSheetIdentifiedAsAlignment = false;

                        if (StartScanning(true))
                        {
                            // Stream 0 is treated as the top side and stream 1 as the bottom side.
                            // ProcessAlignmentForm receives a one-based sheet number.
                            if (ProcessAlignmentForm(_IncomingScannerData[0], false, SheetsScanned + 1, ref dTopPPFDifference, ref iTopBuriedPixels, ref sTempScanError))
                            {
                                dTopPPFDifferenceTotal += dTopPPFDifference;
                                iTopBuriedPixelsTotal += iTopBuriedPixels;

                                bSheetIdentifiedAsAlignment = true;

                                if (ProcessAlignmentForm(_IncomingScannerData[1], true, SheetsScanned + 1, ref dBottomPPFDifference, ref iBottomBuriedPixels, ref sTempScanError))
                                {
                                    dBottomPPFDifferenceTotal += dBottomPPFDifference;
                                    iBottomBuriedPixelsTotal += iBottomBuriedPixels;
                                }
                                else
                                {
                                    // Once a bottom side fails, the run stays single-sided for
                                    // every later sheet, because this flag is never set back to
                                    // false.
                                    bSingleSidedTest = true;
                                }

                                // Two-sided sheets get a linearity measurement, which receives the
                                // zero-based sheet index. Single-sided sheets instead get a skew
                                // measurement appended as one CSV row.
                                if (!bSingleSidedTest)
                                {
                                    int iLinearityCount = 0;

                                    AddItemToStatus(string.Format("  Sheet {0} linearity test information ", SheetsScanned + 1));
                                    MeasureLinearity(_IncomingScannerData[0], SheetsScanned, ref iLinearityCount, ref sAlignmentLetter);
                                    iOverallDiffTotal += iLinearityCount;
                                }
                                else
                                {
                                    AddItemToStatus(string.Format("  Performing top side skew and alignment tests only  Sheet appears to be single-sided."));
                                    // A row starts with the date, the total sheet count and the
                                    // zero-based sheet index; the date format contains no comma,
                                    // so it stays one field.
                                    string CSVMeasurementLine = CSVLine + "," + iNumSheets.ToString() + "," + SheetsScanned.ToString();
                                    MeasureSkew(_IncomingScannerData[0], ref CSVMeasurementLine);

                                    string sSkewLogPath = "c:\\scanner\\SkewLog.csv";

                                    // The header row is written only when the file does not exist
                                    // yet; each later run appends data rows beneath it.
                                    if (!File.Exists(sSkewLogPath))
                                    {
                                        using (StreamWriter sw = File.CreateText(sSkewLogPath))
                                        {
                                            sw.WriteLine("Scan Date, Number of Sheets,Sheet Number,HPos1 X,HPos1 Y,HPos2 X,HPos2 Y,HPos3 X,HPos3 Y,HPos4 X,HPos4 Y,HPos5 X,HPos5 Y,HAngle 1,HAngle 2,HAngle 3,HAngle 4,HAngle 5,VPos1 X,VPos1 Y,VPos2 X,VPos2 Y,VPos3 X,VPos3 Y,VPos4 X,VPos4 Y,VPos5 X,VPos5 Y,VAngle 1,VAngle 2,VAngle 3,VAngle 4,VAngle 5");
                                        }
                                    }
                                    using (StreamWriter sw = File.AppendText(sSkewLogPath))
                                    {
                                        sw.WriteLine(CSVMeasurementLine);
                                    }


                                }

                                // Make a copy of the Scanner streams to the buffer if first 5 sheets.
                                if (SheetsScanned < 5)
                                {
                                    // Slot index is stream + sheet * 4; for example, sheet index
                                    // 2, stream 3 goes to slot 11. Each copy's name gets a
                                    // one-based prefix, such as "Scan 3 ...".
                                    for (int i = 0; i < 4; i++)
                                    {
                                        LoggingData[i + (SheetsScanned * 4)] = new MainForm.StreamData();
                                        LoggingData[i + (SheetsScanned * 4)].CopyRawDataFrom(ref _IncomingScannerData[i]);

                                        LoggingData[i + (SheetsScanned * 4)].StreamName = string.Format("Scan {0} {1}", SheetsScanned + 1, LoggingData[i + (SheetsScanned * 4)].StreamName);
                                    }
                                }
                                // Counts only sheets whose top side was accepted.
                                SheetsScanned++;
                            }

                            // When the user declines a retry after an unrecognised sheet, the
                            // current streams are still passed to the main form before the method
                            // returns. The scan-error branch below returns without passing
                            // anything.
                            if (!bSheetIdentifiedAsAlignment)
                            {
                                DialogResult Dlgresult = MessageBox.Show("The scanned sheet did not appear to be a valid alignment sheet.  Would you like to try scanning again?", "iNSIGHT 700c Alignment Test", MessageBoxButtons.YesNo);

                                if (Dlgresult == DialogResult.No)
                                {
                                    AddItemToStatus("Alignment Test Aborted.");
                                    DisableLogging();
                                    _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);
                                    UnlockUI();
                                    return;
                                }
                            }

                        }
                        else
                        {
                            DialogResult Dlgresult = MessageBox.Show("Error scanning sheet, check sheets in input hopper.  Would you like to try scanning again?", "iNSIGHT 700c Alignment Test", MessageBoxButtons.YesNo);

                            if (Dlgresult == DialogResult.No)
                            {
                                AddItemToStatus("Alignment Test Aborted.");
                                DisableLogging();
                                UnlockUI();
                                return;
                            }
                        }
                    }

                    // Overall pass or fail is judged only for two-sided runs. Single-sided runs
                    // leave sAlignmentLetter empty, so they end with the no-issues message.
                    if (!bSingleSidedTest)
                    {
                        CheckAlignmentForms(dTopPPFDifferenceTotal, dBottomPPFDifferenceTotal, iTopBuriedPixelsTotal, iBottomBuriedPixelsTotal, iOverallDiffTotal, iNumSheets, ref sAlignmentLetter);
                    }

                    // Replaces the class-level stream array with the logging copies, so its length
                    // becomes four times the smaller of five and the sheet count, not the length
                    // the constructor filled.
                    _IncomingScannerData = LoggingData;
                    _MainFormRef.TransferScannerDataToMain(ref _IncomingScannerData);

                    // A non-empty sAlignmentLetter is shown as the error report; otherwise the
                    // check is reported as clean.
                    if (sAlignmentLetter.Length > 0)
                    {
                        MessageBox.Show(sAlignmentLetter, "Alignment Errors");
                    }
                    else
                    {
                        MessageBox.Show("Alignment completed with no issues.", "Alignment Errors");
                    }

                    AddItemToStatus("Scanner Alignment Tests have completed.");
                    DisableLogging();
                }
                else
                {
                    AddItemToStatus("The scanner did not properly respond to the set mode command.");
                }
            }
            else
            {
                AddItemToStatus("The scanner did not properly respond to the set sheet length command.");
            }
            UnlockUI();
        }


        /// <summary>
        /// Locks the UI around the calibration so that no other command can start while it runs.
        /// </summary>
        private void cmdHWCal_Click(object sender, EventArgs e)
        {
            LockUI();
            DoNormAndCal(false);
            UnlockUI();
        }

        private void btnClose_Click_1(object sender, EventArgs e)
        {
            Close();
        }

        private void radioTransmitter_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void radioReceiver_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends "T" 3 with 0 and 4095, without locking the UI and without checking whether the
        /// scanner replied.
        /// </summary>
        private void ResetThicknessGate_Click(object sender, EventArgs e)
        {
            SendCommand("T", "3", "0", "4095", "", "", "", 2000, 3);
        }


        /// <summary>
        /// Restores the saved window bounds, resets the cached serial number and model name so they
        /// are read fresh, hooks USB attach and remove events, and starts the timer that finishes
        /// device setup on its first tick.
        /// </summary>
        private void ScannerDlg_Load(object sender, EventArgs e)
        {
            // A zero saved size means no bounds have been stored yet, so the default start
            // position is kept.
            if (Properties.Settings.Default.ScanFormSize != new Size(0, 0))
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Location = Properties.Settings.Default.ScanFormLocation;
                this.Size = Properties.Settings.Default.ScanFormSize;
            }

            _SerialNumber = "";
            _ModelName = "";

            // hook up device connection events so we can find out when a device is attached or removed
            usbDevices = new CyUSB.USBDeviceList(CyConst.DEVICES_CYUSB);
            // These handlers are how the form learns that a device has been plugged in or removed
            // after the form has opened.
            usbDevices.DeviceAttached += new EventHandler(usbDevices_DeviceAttached);
            usbDevices.DeviceRemoved += new EventHandler(usbDevices_DeviceRemoved);

            tmrUIUpdater.Interval = 250;
            tmrUIUpdater.Start();
        }

        /// <summary>
        /// Recomputes every button's Enabled state from the scanner flags and colours the motor
        /// buttons. It is safe to call repeatedly because it only assigns values and does not talk
        /// to the scanner.
        /// </summary>
        public void RefreshUIStates()
        {
            // Most actions need a present scanner that is not busy, not in bootloader mode, and a
            // UI that is not busy.
            bool bScannerValidAndIdle = (_bScannerPresent && !_bScannerBusy && !_bUIBusy && (!_bScannerInBootloaderMode));

            // Scanning also needs a mode to have been set, unless disk simulation is checked, and
            // is blocked in diagnostic mode.
            btnInitiate.Enabled = (bScannerValidAndIdle) && ((_bModeHasBeenSet) || chkSimulateFromDisk.Checked) && (!_bDiagnosticMode);
            cmdSetMode.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdHWCal.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdFeed.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdFeedPrepick.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdNReady.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdReady.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdFlush.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);

            btnPatternGenOn.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            btnPatternGenOff.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdHeadDiags.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            btnGetInfo.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            cmdHeadAlignment.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            ResetThicknessGate.Enabled = (bScannerValidAndIdle) && (!_bDiagnosticMode);
            // The diagnostic mode box needs only an idle scanner, so it can be switched both on
            // and off.
            chkDiagnosticMode.Enabled = (bScannerValidAndIdle);

            btnPatternGenOn.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            btnPatternGenOff.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            // Start cleaning is offered while either of motors 1 and 2 is off; end cleaning is
            // offered only while both are on.
            btnCleaningMode.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode) && (!_M1On || !_M2On);
            btnEndCleaningMode.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode) && ((_M1On && _M2On));

            Motor1.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor2.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor3.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor4.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor5.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor6.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor7.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor8.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor9.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor10.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor11.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor12.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor13.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);
            Motor14.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode);

            // Red marks a motor whose flag is on, and light gray marks one that is off.
            Motor1.BackColor = _M1On ? Color.Red : Color.LightGray;
            Motor2.BackColor = _M2On ? Color.Red : Color.LightGray;
            Motor3.BackColor = _M3On ? Color.Red : Color.LightGray;
            Motor4.BackColor = _M4On ? Color.Red : Color.LightGray;
            Motor5.BackColor = _M5On ? Color.Red : Color.LightGray;
            Motor6.BackColor = _M6On ? Color.Red : Color.LightGray;
            Motor7.BackColor = _M7On ? Color.Red : Color.LightGray;
            Motor8.BackColor = _M8On ? Color.Red : Color.LightGray;
            Motor9.BackColor = _M9On ? Color.Red : Color.LightGray;
            Motor10.BackColor = _M10On ? Color.Red : Color.LightGray;
            Motor11.BackColor = _M11On ? Color.Red : Color.LightGray;
            Motor12.BackColor = _M12On ? Color.Red : Color.LightGray;
            Motor13.BackColor = _M13On ? Color.Red : Color.LightGray;
            Motor14.BackColor = _M14On ? Color.Red : Color.LightGray;

            btnBenchTest.Hide();
            // && binds tighter than ||, so the button is enabled either when the scanner is idle
            // in diagnostic mode, or when it is in bootloader mode and the UI is not busy, even
            // though bootloader mode fails the idle test.
            btnUpdateFW.Enabled = (bScannerValidAndIdle) && (_bDiagnosticMode) || ((!_bUIBusy) && _bScannerInBootloaderMode);
            // Close depends only on busy flags, not on whether a scanner is present, so the form
            // can be closed with no device attached.
            btnClose.Enabled = (!_bScannerBusy) && (!_bUIBusy);
        }
    }
}
