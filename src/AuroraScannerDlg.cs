/*
 * Runs a two-head scanner from one dialog. It opens a top and a bottom frame grabber when
 * constructed. Connect opens the camera control ports and a CCIQ serial board, and the gain grid
 * copies values to and from the cameras. Scanning arms both grabbers and polls them from a 20 ms
 * timer; once both heads report a complete sheet, the images go to the main window and the
 * grabbers are armed again. Calibration runs the same capture without normalization and in a
 * blocking loop, then has the main window build the tables and saves them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace FentaRen
{
    public partial class AuroraScannerDlg : Form
    {
        /// <summary>
        /// Must be set before the form loads, since Load, TransferSheet, calibration and
        /// FormClosing all use it without a null check.
        /// </summary>
        public MainForm _MainFormRef;
        /// <summary>
        /// When true, DoNormAndCal asks no question, shows its own progress window and closes this
        /// dialog when it finishes.
        /// </summary>
        public bool _bSimpleUIMode;

        private CBitFlowImaging _TopImaging;
        private CBitFlowImaging _BottomImaging;
        private CLCom _CLCom;
        private SerialPort _CCIQPort;
        private AuroraCCIQProgramming _CCIQ;
        /// <summary>
        /// Indexed [head, channel]: row 0 is top and row 1 bottom, columns red, green, blue, IR.
        /// ShowGains and btnWriteGains_Click copy with the same [Head, Chan] indices as
        /// CLCom.CGainLevels.Levels, so this order must match that array's.
        /// </summary>
        private NumericUpDown[,] _GainBoxes;
        /// <summary>
        /// True from StartScan until StopScan. It tells btnScan_Click which way to toggle, and it
        /// lets tmrPoll_Tick rearm after a sheet.
        /// </summary>
        private bool _bScanning = false;

        public AuroraScannerDlg()
        {
            InitializeComponent();

            _GainBoxes = new NumericUpDown[,] { { numTopRed, numTopGreen, numTopBlue, numTopIR },
                                                { numBottomRed, numBottomGreen, numBottomBlue, numBottomIR } };

            // The grabbers are opened here, so a missing SDK fails the constructor and the main
            // window reports the drivers as not installed.
            CreateGrabbers();
        }

        private void CreateGrabbers()
        {
            _TopImaging = new CBitFlowImaging(0, "Top", 1);
            _BottomImaging = new CBitFlowImaging(1, "Bottom", 2);
        }

        /// <summary>
        /// Leaves both fields pointing at freed objects, so CreateGrabbers must run before either
        /// head is used again, as btnAlign_Click does.
        /// </summary>
        private void FreeGrabbers()
        {
            _TopImaging.FreeGrabberObjects();
            _BottomImaging.FreeGrabberObjects();
        }

        private bool AreGrabbersReady()
        {
            // Needs both heads; if either is not configured, Scan and Normalize stay disabled.
            return _TopImaging.IsImagingConfigured && _BottomImaging.IsImagingConfigured;
        }

        private void AddItemToStatus(string value)
        {
            // For example, a message at 14:03:07.25 is listed as "140307.25: message".
            lboxStatus.Items.Add(string.Format("{0:HHmmss.ff}: {1}", DateTime.Now, value));
            // Scrolls the list so the newest entry is visible.
            lboxStatus.TopIndex = lboxStatus.Items.Count - 1;
        }

        private void AuroraScannerDlg_Load(object sender, EventArgs e)
        {
            // The norm file name follows the model, as the i700C dialog sets it on connect.
            Properties.Settings.Default.LastScannerModelAttached = "iNSIGHT 1500c";
            Properties.Settings.Default.LastNormFileName = "";

            // The result only picks the status text; scanning is enabled either way.
            if (_MainFormRef.LoadCalAndNormTables())
                AddItemToStatus("Matching norm loaded into memory");
            else
                AddItemToStatus("No norm in memory.");

            AddItemToStatus(AreGrabbersReady() ? "Top and bottom frame grabbers ready." : "The frame grabbers could not be configured.");
            RefreshUIStates();

            // Mono does not close owned forms with their owner, and the grabbers' threads would
            // keep the process alive.
            _MainFormRef.FormClosed += MainForm_FormClosed;
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Close();
        }

        private void RefreshUIStates()
        {
            // Gains are editable only after the camera ports connect. The CCIQ button needs only
            // the programming object, which stays set even when the board reports it is not ready.
            grpGains.Enabled = (_CLCom != null);
            btnCCIQ.Enabled = (_CCIQ != null);
            btnScan.Enabled = btnNormCal.Enabled = AreGrabbersReady();
            btnScan.Text = _bScanning ? "Stop Scan" : "Start Scan";
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // The CLCom object is kept across clicks, and Init runs again on every Connect.
                if (_CLCom == null)
                {
                    _CLCom = new CLCom();
                }
                _CLCom.Init();
                AddItemToStatus("Camera ports connected.");
                ShowGains(_CLCom.GainLevels);
            }
            catch (Exception ex)
            {
                AddItemToStatus("Camera ports: " + ex.Message);
                // A failed Init has closed its serial objects; start over next time.
                _CLCom = null;
            }

            // Runs even when the camera ports failed, because each device has its own try block
            // and is reported on its own.
            try
            {
                if (_CCIQPort == null)
                {
                    // The port object is created once per dialog, so a changed CCIQPortName
                    // setting is picked up only when the dialog is opened again.
                    _CCIQPort = new SerialPort(Properties.Settings.Default.CCIQPortName);
                }
                // A second Connect reuses an already open port instead of opening it again.
                if (!_CCIQPort.IsOpen)
                {
                    _CCIQPort.Open();
                }
                if (_CCIQ == null)
                {
                    _CCIQ = new AuroraCCIQProgramming(_CCIQPort);
                }

                // Filled through ref with the board's reason when it is not ready.
                string Message = "";
                if (_CCIQ.IsCCIQReadyToCapture(ref Message))
                    AddItemToStatus("CCIQ board ready.");
                else
                    AddItemToStatus("CCIQ board: " + Message);
            }
            catch (Exception ex)
            {
                AddItemToStatus("CCIQ port " + Properties.Settings.Default.CCIQPortName + ": " + ex.Message);
            }

            RefreshUIStates();
        }

        private void ShowGains(CLCom.CGainLevels Levels)
        {
            for (int Head = 0; Head < CLCom.CGainLevels.HeadCount; Head++)
            {
                for (int Chan = 0; Chan < CLCom.CGainLevels.ChannelCount; Chan++)
                {
                    // The boxes accept 0 to 100 in steps of 0.01. A level outside that range makes
                    // the Value setter throw; in btnConnect_Click that lands in the catch and
                    // discards _CLCom.
                    _GainBoxes[Head, Chan].Value = (decimal)Levels.Levels[Head, Chan];
                }
            }
        }

        private void btnReadGains_Click(object sender, EventArgs e)
        {
            try
            {
                // Each read fetches the camera's levels; any failure is listed instead of thrown.
                ShowGains(_CLCom.GainLevels);
                AddItemToStatus("Camera gains read.");
            }
            catch (Exception ex)
            {
                AddItemToStatus(ex.Message);
            }
        }

        private void btnWriteGains_Click(object sender, EventArgs e)
        {
            // Collects all eight boxes, so both heads and all four channels are written in one
            // assignment.
            CLCom.CGainLevels Levels = new CLCom.CGainLevels();
            for (int Head = 0; Head < CLCom.CGainLevels.HeadCount; Head++)
            {
                for (int Chan = 0; Chan < CLCom.CGainLevels.ChannelCount; Chan++)
                {
                    Levels.Levels[Head, Chan] = (double)_GainBoxes[Head, Chan].Value;
                }
            }

            try
            {
                _CLCom.GainLevels = Levels;
                AddItemToStatus("Camera gains written.");
            }
            catch (Exception ex)
            {
                AddItemToStatus(ex.Message);
            }
        }

        private void btnSaveUserSet_Click(object sender, EventArgs e)
        {
            // Only success is listed; a false result adds nothing.
            if (_CLCom.SaveUserSet())
                AddItemToStatus("Camera gains saved to user set 1.");
        }

        private void btnCCIQ_Click(object sender, EventArgs e)
        {
            _CCIQ.ShowDialog(this);
        }

        private void btnAlign_Click(object sender, EventArgs e)
        {
            // The alignment view opens boards 0 and 1 itself.
            StopScan();
            // The scan is stopped first so no timer tick polls freed grabbers. After the alignment
            // view closes, the grabbers are recreated but scanning is not resumed.
            FreeGrabbers();
            using (AuroraScanner_CameraAlignment AlignDlg = new AuroraScanner_CameraAlignment())
            {
                AlignDlg.ShowDialog(this);
            }
            CreateGrabbers();
            RefreshUIStates();
        }

        private void StartScan()
        {
            // The checkbox is read each time a scan starts, including every rearm after a sheet,
            // so toggling it affects the next sheet.
            ArmGrabbers(chkApplyNorm.Checked ? MainForm._AuroraNormData : null);
            _bScanning = true;
            tmrPoll.Start();
        }

        // Starts both heads' acquisition through NormData's LUTs (raw if null) and arms them for a sheet.
        private void ArmGrabbers(MainForm.AuroraNormData NormData)
        {
            _TopImaging.StartAcquire(NormData);
            _BottomImaging.StartAcquire(NormData);
            _TopImaging.ArmFrameGrabber();
            _BottomImaging.ArmFrameGrabber();
        }

        private void StopScan()
        {
            // The timer is stopped before acquisition so no tick polls a head that is stopping.
            tmrPoll.Stop();
            _TopImaging.StopAcquire();
            _BottomImaging.StopAcquire();
            _bScanning = false;
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            if (_bScanning)
            {
                StopScan();
                AddItemToStatus("Scanning stopped.");
            }
            else
            {
                StartScan();
                AddItemToStatus("Waiting for a sheet...");
            }
            RefreshUIStates();
        }

        private void tmrPoll_Tick(object sender, EventArgs e)
        {
            // Both heads are polled on every tick, even when one has already finished its sheet.
            CBitFlowImaging.ImagingStatus TopStatus = _TopImaging.ProcessFramesFromGrabber();
            CBitFlowImaging.ImagingStatus BottomStatus = _BottomImaging.ProcessFramesFromGrabber();

            // An error on either head stops both and ends scanning.
            if (TopStatus == CBitFlowImaging.ImagingStatus.ErrorCapturing || BottomStatus == CBitFlowImaging.ImagingStatus.ErrorCapturing)
            {
                StopScan();
                AddItemToStatus("Error capturing the sheet.");
                RefreshUIStates();
            }
            else if (TopStatus == CBitFlowImaging.ImagingStatus.SheetComplete && BottomStatus == CBitFlowImaging.ImagingStatus.SheetComplete)
            {
                // The sheet must be taken before StopAcquire, which clears the page buffers; then
                // the grabbers are armed for the next sheet, unless Stop was pressed during the hand-over.
                TransferSheet();
                if (_bScanning)
                {
                    StopScan();
                    StartScan();
                }
            }
        }

        /// <summary>
        /// Hands both heads to the main window in new streams (it keeps the references), slot 2
        /// left empty so its stream list and calibration stop after the two heads.
        /// </summary>
        private void TransferSheet()
        {
            MainForm.StreamData[] Streams = new MainForm.StreamData[3];
            for (int i = 0; i < Streams.Length; i++)
            {
                Streams[i] = new MainForm.StreamData();
            }

            _TopImaging.BufferToMasterImage(Streams, 0, 1);
            _BottomImaging.BufferToMasterImage(Streams, 1, 2);
            _MainFormRef.TransferScannerDataToMain(ref Streams);

            // The heights are read from the streams just filled, after the main window has taken
            // them.
            AddItemToStatus(String.Format("Sheet scanned: {0} lines top, {1} lines bottom.", Streams[0].Height, Streams[1].Height));
        }

        private void btnNormCal_Click(object sender, EventArgs e)
        {
            DoNormAndCal();
        }

        /// <summary>
        /// Scans one calibration sheet raw on both heads, builds the normalization from it in the
        /// main window and saves it with the calibration. Returns when done; in the simple UI mode
        /// (command line) it asks nothing and shows its progress in its own small window.
        /// </summary>
        public void DoNormAndCal()
        {
            GenericModelessDialog Progress = null;

            if (_bSimpleUIMode)
            {
                Progress = new GenericModelessDialog("iNSIGHT 1500c Calibration", "Scanning the calibration sheet...");
                Progress.StartPosition = FormStartPosition.CenterScreen;
                Progress.Show();
            }
            else if (MessageBox.Show(this, "Place a calibration sheet into the input hopper and press <OK>.", "iNSIGHT 1500c Calibration", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                return;
            }

            // In the interactive path this runs only after OK was pressed.
            string Result = CalibrateFromSheet();

            AddItemToStatus(Result);
            if (Progress != null)
            {
                // Unattended: the dialog's work is done, so it frees the hardware and goes.
                Progress.Close();
                Close();
            }
        }

        private string CalibrateFromSheet()
        {
            if (!AreGrabbersReady())
            {
                return "Calibration failed: the frame grabbers are not configured.";
            }

            // Disabling the form keeps the buttons from being clicked while DoEvents pumps
            // messages during the capture loop.
            Enabled = false;
            // Ends any running scan and its timer before the raw capture is armed.
            StopScan();

            // Raw scan: no normalization LUTs.
            ArmGrabbers(null);

            CBitFlowImaging.ImagingStatus TopStatus, BottomStatus;
            // The loop ends when both heads complete, either reports an error, or 10 seconds pass.
            // It polls without sleeping.
            Stopwatch Waited = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                TopStatus = _TopImaging.ProcessFramesFromGrabber();
                BottomStatus = _BottomImaging.ProcessFramesFromGrabber();
            } while ((TopStatus != CBitFlowImaging.ImagingStatus.SheetComplete || BottomStatus != CBitFlowImaging.ImagingStatus.SheetComplete)
                     && TopStatus != CBitFlowImaging.ImagingStatus.ErrorCapturing && BottomStatus != CBitFlowImaging.ImagingStatus.ErrorCapturing
                     && Waited.ElapsedMilliseconds < 10000);

            // A timeout counts as not scanned, just like a capture error.
            bool bScanned = (TopStatus == CBitFlowImaging.ImagingStatus.SheetComplete && BottomStatus == CBitFlowImaging.ImagingStatus.SheetComplete);
            bool bBuilt = false;
            if (bScanned)
            {
                // TransferSheet runs first, so the raw sheet is already in the main window when
                // BuildCalibration is called.
                TransferSheet();
                bBuilt = _MainFormRef.BuildCalibration();
            }

            // Runs on every path after arming, including timeout, so the grabbers are stopped and
            // the button reads Start Scan afterwards.
            StopScan();
            Enabled = true;
            RefreshUIStates();

            if (!bScanned)
            {
                return "Calibration failed: no calibration sheet was scanned.";
            }
            if (!bBuilt)
            {
                return "Calibration failed: the sheet did not give a normalization.";
            }

            // AuroraNormData.Save does not create the folder.
            string NormFile = MainForm.NormalizationFileName;
            // GetDirectoryName takes the folder part of the norm file path.
            Directory.CreateDirectory(Path.GetDirectoryName(NormFile));
            // Because of the short-circuit, the calibration is saved only when the normalization
            // saved. The failure message names the norm file even when the calibration save is the
            // one that failed.
            if (!MainForm._AuroraNormData.Save(NormFile, true) || !MainForm._CalibrationData.Save(MainForm.CalibrationFileName, true))
            {
                return "Calibration failed: unable to save " + NormFile;
            }

            return "Normalization and calibration saved to " + NormFile;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void AuroraScannerDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The grabbers' worker threads keep the process alive until they are freed.
            _MainFormRef.FormClosed -= MainForm_FormClosed;
            // Stops the timer and acquisition before freeing the grabbers, so no tick polls freed
            // heads.
            StopScan();
            FreeGrabbers();

            if (_CLCom != null)
            {
                _CLCom.Shutdown();
            }
            // The CCIQ object is disposed before its serial port is closed.
            if (_CCIQ != null)
            {
                _CCIQ.Dispose();
            }
            if (_CCIQPort != null)
            {
                _CCIQPort.Close();
            }
        }
    }
}
