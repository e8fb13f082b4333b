using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using CyUSB;


// NOTE: The above references with associated REQUIRED .DLLs are part of 3rd party libs
//       pieces brought into this project. They are needed in order to compile with
//       Visual Studio.

//    See the CyUSB library and the associated C# examples provided by CYPRESS.




namespace FentaRen
{
    /// <summary>
    /// DIAGNOSTIC APP 
    /// 
    /// Scanner diagnostic dialog state: connection, scanner mode, status and performance metrics.
    /// </summary>
    /// 
    public partial class i700CScannerDlg : System.Windows.Forms.Form
    {

        // This block is for scanner mode
        static bool _M1On = false, _M2On = false, _M3On = false, _M4On = false, _M5On = false, _M6On = false, _M7On = false;
        /// <summary>
        /// Mode flags M1 to M14 and the firmware update flag are static, so every instance of the
        /// dialog shares one set.
        /// </summary>
        static bool _M8On = false, _M9On = false, _M10On = false, _M11On = false, _M12On = false, _M13On = false, _M14On = false;
        static bool _bFirmwareUpdateMode = false;

        // More misc fields
        static bool _bScanRunFlag = false;

        // Speed when imaging...
        private static String _Speed = "Current Speed:";
        private static String _BufferStatsUSB = "USB Buffer:";


        // Incoming data stream information, used for returning indexed or logically organized response packets.
        static public MainForm.StreamData [] _IncomingScannerData = new MainForm.StreamData[4] ;



        // Output behavior flags
        private static bool _bAudibleAlert = false;
        private static bool _bVerboseOutput = false;

        /// <summary>
        /// -1 lies outside the 0..7 range and so marks that no value has been set yet.
        /// </summary>
        private static int _LastDPISetIntoMode = -1;   // Scanner mode MSB byte 0..7
        private static int _LastImgModeSetIntoMode = -1;  // Scanner mode LSB byte bits 5,6 = Resolution (bits 1,2,3=Gain on linear sensors only, 1,2=Gain on color sensors only)
        private static int _LastOMRModeSetIntoMode = -1;  // Scanner mode LSB byte bits 3,4 = Upstream /Downstream view (bit 0 = Threshold mark detect, bit 7=sideview camera enabled)

        private static String _LastScannerModeTxt = "None / Unknown";
        private static String _LastResponsePayload = "";

        /// <summary>
        /// All three start at 0xFFFFFFFF, above the 0-4094 thickness range, so an unread value
        /// stays distinct from any real reading.
        /// </summary>
        private static uint _LastScannerCMDStatus = 0xFFFFFFFF;     // (4) Overall
        private static uint _LastScannerBEDStatus = 0xFFFFFFFF;     // (12) bit-mapped bits on/off
        private static uint _LastScannerThickness = 0xFFFFFFFF;     // Analog value 0-4094 for thickness

        /// <summary>
        /// Previous readings, seeded with the same all-ones value as the Last* fields above.
        /// </summary>
        private static uint _OldBedStatus = 0xFFFFFFFF;
        private static uint _OldCMDStatus = 0xFFFFFFFF;
        private static uint _OldThickness = 0xFFFFFFFF;

        private delegate void ClearSentCallback ( Control lst );
        private delegate void ClearStatusCallback(Control lst);
        private delegate void ClearThreadsCallback(Control lst);

        static bool _bDiagnosticMode = false;
        static string _ScanningSystemError = "";
        static string _CalSystemError = "";

        /// <summary>
        /// System.Collections.Queue is not synchronized; if it is filled and drained on different
        /// threads, access needs a lock or Queue.Synchronized.
        /// </summary>
        static Queue _StatusAddItems = new Queue();
        static Queue _SentAddItems = new Queue();
        static Queue _ThreadAddItems = new Queue();

        static string[] InfoResults = new string[8];
        static bool _LoggingEnabled = false;
        /// <summary>
        /// USB handles are static, so all instances of the dialog share them.
        /// </summary>
        static CyUSB.CyUSBDevice loopDevice;
        static CyUSB.USBDeviceList usbDevices;
        static CyUSB.CyBulkEndPoint inEndpointImg;
        static CyUSB.CyBulkEndPoint inEndpointCmd;
        static CyUSB.CyBulkEndPoint outEndpoint;

        static bool _bScannerPresent = false;
        static bool _bScannerInBootloaderMode = false;
        static bool _bModeHasBeenSet = false;
        static bool _bUSBReadRunFlag = false;
        static bool _bScannerBusy = false;
        static bool _bUIBusy = false;
        static bool _bCurrentlyScanningSheet = false;
        static bool _bUSBReadThreadIsRunning = false;
        static bool _bDoStaticScan = false;

        static int _iNumStaticLines = 1000;
        static bool _bSaveStreams = true;
        static bool _bPrePick = false;
        static int _iPickDelay = 0;


        static int _iNextCapNameIdx = 0;        // Incremental capture index used to generate ID names while scanning sheets w/logging enabled (Bulk Scanning)
        static bool _bQuietMode = false;


        /// <summary>
        /// Int byte counters overflow past 2,147,483,647, about 2 GB of source data.
        /// </summary>
        private static int _TotalBytesOnDiskSource = 0;
        private static int _BytesReadFromDiskSource = 0;

        // Static performance metrics
        private static double _TotalScansCount = 0;
        /// <summary>
        /// Totals are doubles, so they never wrap; whole counts stay exact up to 2^53.
        /// </summary>
        private static double _TotalStreamsCount = 0;
        private static double _TotalRecImgBytes = 0;
        private static double _TotalRecImgEndpointBytes = 0;

        private static double _TotalImgTransferTime = 0;
        private static double _TotalPickToFinishTime = 0;
        private static double _ScanStartTime = 0;
        private static int _iStackCount = 0;

        private static bool _bUSBImageTransferring = false;
    }
}
