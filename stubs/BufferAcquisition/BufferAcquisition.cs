// Stand-in for the Camera Link frame-grabber SDK's BufferAcquisition namespace: only the members
// FentaRen calls. Board 0 is the top head's grabber and board 1 the bottom head's; a board can be
// open only once at a time. Sheets are the images named in FENTAREN_AURORA_SHEETS (paths separated
// by ':' here, ';' on Windows); the bottom head sees those named in FENTAREN_AURORA_SHEETS_BOTTOM
// if it is set, else the same ones. An image is scaled to 2048 pixels wide and cut at 4 frames;
// each line is 2048 R,G,B pixels then 2048 IR bytes (the pixel's grey level): 8192 bytes.
// Scanning: while acquisition is started, raising SEL_TRIG to 2 (armed) feeds the next sheet, whose
// lines arrive in frames of 1000 lines while it stays armed, the last frame short (0 lines if the
// sheet fills whole frames); with no sheet left nothing arrives. Continuous acquisition (the
// alignment view): each SEL_TRIG 1 -> 0 pulse gives one frame of the next sheet in the hopper,
// seen 10 lines further on each time (black lines if there is none).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace BufferAcquisition
{
    [Flags]
    public enum OpenOptions
    {
        AutoStart = 0x01, ConfigFile = 0x02, AbortAcquisitionOnClose = 0x04,
        OPEN_BOARD = 0x10, OPEN_M_SYSTEM_PROGRESSIVE = 0x20, OPEN_M_SYSTEM_HIGH_PERFORMANCE = 0x40
    }

    [Flags]
    public enum AcqControlOptions
    {
        StartInterlock = 0x01, IgnorePhysicalFrameGrabberInteraction = 0x02,
        ACQ_CONTINUOUS = 0x10, ACQ_LOOP = 0x20, ACQ_ALL_BUFFERS = 0x40, ACQ_TERMINATE = 0x80
    }

    public enum WaitFrameDoneReturns
    {
        OK = 0, WAITFRAMEDONE_SUCCESS = 0, Timeout = 1, STOP_EVENT_DETECTED = 0x10009, ACQ_STATUS_16 = 16
    }

    public enum BufferStatus { Empty = 0, BUFFER_EMPTY = 0 }

    public enum InquireParams { FrameWidth, FrameHeight }

    public class BufferInfo
    {
        public IntPtr m_BufData;
        public uint m_NumLinesAcquired;
        public uint m_BufferNumber;
    }

    public class CircularAcquisition
    {
        const int LinePixels = 2048;
        const int LineBytes = LinePixels * 4;
        const int FrameLines = 1000;
        const int FramesPerSheet = 4;
        static readonly string[] RegNames = { "CON68", "SEL_TRIG" };
        const uint SEL_TRIG = 1;
        static readonly bool[] _BoardOpen = new bool[2];

        uint _Board;
        bool _Open;
        string[] _Sheets;
        int _NextSheet;
        IntPtr[] _Buffers;
        int _NextBuffer;
        readonly uint[] _Regs = new uint[RegNames.Length];
        bool _Started, _Continuous, _Pulse;
        byte[] _Sheet;          // lines of the sheet being scanned
        int _SheetPos, _FramesSent;
        byte[] _Hopper;         // lines of the next sheet, for continuous mode
        int _HopperPos;

        public string CameraMode { get; set; }

        public void Open(uint board, string cameraFile, OpenOptions options) { Open(board, options); }

        public void Open(uint board, OpenOptions options)
        {
            if (board >= _BoardOpen.Length) throw new ArgumentException("No frame grabber board " + board + ".");
            string list = Environment.GetEnvironmentVariable(board == 1 && Environment.GetEnvironmentVariable("FENTAREN_AURORA_SHEETS_BOTTOM") != null
                ? "FENTAREN_AURORA_SHEETS_BOTTOM" : "FENTAREN_AURORA_SHEETS") ?? "";
            string[] sheets = list.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in sheets)
                if (!File.Exists(s)) throw new FileNotFoundException("Sheet image not found: " + s, s);
            lock (_BoardOpen)
            {
                if (_BoardOpen[board]) throw new InvalidOperationException("Frame grabber board " + board + " is already open.");
                _BoardOpen[board] = true;
            }
            _Board = board;
            _Open = true;
            _Sheets = sheets;
            _NextSheet = 0;
        }

        public void Setup(uint numBuffers)
        {
            Cleanup();
            _Buffers = new IntPtr[numBuffers];
            for (int i = 0; i < numBuffers; i++) _Buffers[i] = Marshal.AllocHGlobal(FrameLines * LineBytes);
            _NextBuffer = 0;
        }

        public uint BFRegId(string name)
        {
            int id = Array.IndexOf(RegNames, name);
            if (id < 0) throw new ArgumentException("Unknown register " + name + ".");
            return (uint)id;
        }

        public void BFRegPoke(uint regId, uint value)
        {
            uint old = _Regs[regId];
            _Regs[regId] = value;
            if (regId != SEL_TRIG) return;
            if (_Continuous)
            {
                if (old == 1 && value == 0) _Pulse = true;
            }
            else if (value == 2 && old != 2 && _Started)
            {
                _Sheet = _NextSheet < _Sheets.Length ? LoadLines(_Sheets[_NextSheet++]) : null;
                _SheetPos = 0;
                _FramesSent = 0;
                _Hopper = null;
            }
        }

        public bool IsBoardSetup() { return _Open && _Buffers != null; }

        public uint GetBoardInfo(InquireParams param)
        {
            return param == InquireParams.FrameWidth ? (uint)LineBytes : (uint)FrameLines;
        }

        public WaitFrameDoneReturns WaitForFrameDone(uint timeoutMs, ref BufferInfo info)
        {
            byte[] src = null;
            int from = 0, lines = -1;
            if (_Started && _Continuous && _Pulse)
            {
                _Pulse = false;
                if (_Hopper == null && _NextSheet < _Sheets.Length) _Hopper = LoadLines(_Sheets[_NextSheet]);
                lines = FrameLines;
                src = _Hopper;
                from = _HopperPos;
                if (_Hopper != null) _HopperPos = (_HopperPos + 10) % (_Hopper.Length / LineBytes);
            }
            else if (_Started && !_Continuous && _Regs[SEL_TRIG] == 2 && _Sheet != null)
            {
                src = _Sheet;
                from = _SheetPos;
                lines = Math.Min(FrameLines, _Sheet.Length / LineBytes - _SheetPos);
                _SheetPos += lines;
                if (++_FramesSent == FramesPerSheet || lines < FrameLines) _Sheet = null;
            }
            if (lines < 0)
            {
                Thread.Sleep((int)timeoutMs);
                return WaitFrameDoneReturns.Timeout;
            }

            IntPtr buf = _Buffers[_NextBuffer];
            if (src == null)
            {
                byte[] black = new byte[LineBytes];
                for (int i = 0; i < lines; i++) Marshal.Copy(black, 0, buf + i * LineBytes, LineBytes);
            }
            else
            {
                int total = src.Length / LineBytes;
                for (int done = 0; done < lines; )
                {
                    int line = (from + done) % total;
                    int n = Math.Min(lines - done, total - line);
                    Marshal.Copy(src, line * LineBytes, buf + done * LineBytes, n * LineBytes);
                    done += n;
                }
            }
            info.m_BufData = buf;
            info.m_NumLinesAcquired = (uint)lines;
            info.m_BufferNumber = (uint)_NextBuffer;
            _NextBuffer = (_NextBuffer + 1) % _Buffers.Length;
            return WaitFrameDoneReturns.OK;
        }

        public bool GetAcqStartFlag() { return _Started; }

        public void StartAcquisition(AcqControlOptions options)
        {
            _Started = true;
            _Continuous = (options & AcqControlOptions.ACQ_CONTINUOUS) != 0;
            _Pulse = false;
        }

        public void StopAcquisition(AcqControlOptions options) { _Started = false; }

        // Buffers are reused round-robin; with 8 buffers and at most 4 frames a sheet none is
        // overwritten before its sheet is reset.
        public void SetBufferStatus(uint bufferNumber, BufferStatus status) { }

        public void Cleanup()
        {
            if (_Buffers == null) return;
            foreach (IntPtr b in _Buffers) Marshal.FreeHGlobal(b);
            _Buffers = null;
        }

        public void Close()
        {
            Cleanup();
            if (!_Open) return;
            lock (_BoardOpen) _BoardOpen[_Board] = false;
            _Open = false;
        }

        static byte[] LoadLines(string path)
        {
            using (Image img = Image.FromFile(path))
            using (Bitmap bmp = new Bitmap(img, LinePixels, Math.Max(1, img.Height * LinePixels / img.Width)))
            {
                int lines = Math.Min(bmp.Height, FrameLines * FramesPerSheet);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, LinePixels, lines), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[LinePixels * 3];
                byte[] result = new byte[lines * LineBytes];
                for (int y = 0; y < lines; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    int o = y * LineBytes;
                    for (int x = 0; x < LinePixels; x++)
                    {
                        byte b = row[x * 3], g = row[x * 3 + 1], r = row[x * 3 + 2];
                        result[o + x * 3] = r;
                        result[o + x * 3 + 1] = g;
                        result[o + x * 3 + 2] = b;
                        result[o + LinePixels * 3 + x] = (byte)((r * 299 + g * 587 + b * 114) / 1000);
                    }
                }
                bmp.UnlockBits(data);
                return result;
            }
        }
    }
}
