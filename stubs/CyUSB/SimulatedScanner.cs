// Stand-in for the i700C scanner itself, the USB device behind CyUSB: a simulated scanner that
// answers the command protocol of FentaRen's i700C dialog and scans the sheet images named in
// FENTAREN_SHEETS (image files, separated by the path separator, fed in that order).
//
// Endpoint 0x01 takes ESC commands ("ESC p1,p2,...X"), S-records and firmware lines; 0x82 returns
// ACK (06) in its own transfer, then any ASCII payload and EOT (04), or NAK (15) for what it
// refuses; 0x81 carries one continuous transfer per scan: the 18-byte PHX2 header and 4100-byte
// packets, both heads. A sheet image is 8.5 inches wide (its height follows the image), lies
// against the rail and is seen at the same place by both heads; the bottom head sees the sensor
// mirrored. IR sees max(R,G,B), white sees R,G,B weighted by its LED fractions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CyUSB
{
    public class SimulatedScanner
    {
        public static readonly SimulatedScanner Instance = new SimulatedScanner();

        const byte ACK = 0x06, NAK = 0x15, EOT = 0x04;
        const uint Abnormal = 0x40000000, NotReady = 0x01, HopperEmpty = 0x02, MissedPick = 0x400;
        const double Rail = 0.02, Lead = 0.25, SheetWidth = 8.5;
        const double WhiteAtGain4 = 45875;      // white paper, full LED power, AFE gain 4
        const uint SheetThickness = 1100;

        public readonly Queue<string> Hopper = new Queue<string>();
        public int OMRMode = 1, ImgMode = 0, ResMode = 2, SheetLength = 5000, SheetCounter = 0, FirmwareLines = 0;
        public bool RawMode, Ready, DiagnosticMode, InterlocksOverridden, Bootloader;
        public uint CommandStatus, Thickness;
        public DateTime PoweredOn = DateTime.Now.AddMilliseconds(-(Environment.TickCount & int.MaxValue));   // with the computer
        public readonly int[] Vref = { 17, 17 };
        public readonly int[] LedCurrent = { 25, 50 };                 // mA: RGB, IR
        public readonly int[,] TapOffset = new int[2, 6];
        public readonly int[,] TapGain = new int[2, 6];
        public readonly int[,] LedOnTime = new int[2, 8];              // LED 1 IR, 2 R, 3 G, 4 B, 5-7 white fractions
        public readonly bool[] TestPattern = new bool[2];
        public readonly bool[] Motors = new bool[15];
        public readonly short[,][] ColumnOffset = new short[2, 4][];   // [head, table] per sensor column
        public readonly double[,][] ColumnGain = new double[2, 4][];

        private readonly object _Lock = new object();
        private readonly Queue<byte[]> _Replies = new Queue<byte[]>();
        private IEnumerator<byte[]> _Image;
        private byte[] _Chunk;
        private int _ChunkPos;
        private readonly int[] _Aborts = new int[2];   // per IN endpoint: 0x81, 0x82
        private bool _Downloading, _DownloadBad, _Programming;
        private readonly byte[] _Sram = new byte[65536];
        private int _SramLength;
        private uint _Noise = 2463534242;

        private SimulatedScanner()
        {
            for (int h = 0; h < 2; h++)
            {
                for (int t = 0; t < 6; t++)
                {
                    TapOffset[h, t] = 128;
                    TapGain[h, t] = 6;
                }
                for (int l = 1; l < 8; l++)
                    LedOnTime[h, l] = l < 5 ? 255 : 85;
            }
            foreach (string f in (Environment.GetEnvironmentVariable("FENTAREN_SHEETS") ?? "").Split(Path.PathSeparator))
                if (f.Length > 0)
                    Hopper.Enqueue(f);
        }

        internal bool Receive(byte[] buf, int len)
        {
            lock (_Lock)
            {
                if (len > 0 && buf[0] == 0x1B)
                    Command(Encoding.ASCII.GetString(buf, 1, len - 1));
                else
                    Record(Encoding.ASCII.GetString(buf, 0, len).TrimEnd('\r', '\n'));
                Monitor.PulseAll(_Lock);
                return true;
            }
        }

        internal int Send(byte addr, byte[] buf, int len, uint timeOut)
        {
            lock (_Lock)
            {
                int ep = addr == 0x82 ? 1 : 0, aborts = _Aborts[ep];
                DateTime end = DateTime.UtcNow.AddMilliseconds(timeOut);
                while ((ep == 1 ? _Replies.Count == 0 : _Image == null) && aborts == _Aborts[ep])
                {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                        return 0;
                    Monitor.Wait(_Lock, left);
                }
                if (aborts != _Aborts[ep])
                    return 0;
                if (ep == 1)
                {
                    byte[] r = _Replies.Dequeue();
                    Buffer.BlockCopy(r, 0, buf, 0, Math.Min(len, r.Length));
                    return Math.Min(len, r.Length);
                }
                int n = 0;
                while (n < len && _Image != null)
                {
                    if (_Chunk == null || _ChunkPos == _Chunk.Length)
                    {
                        if (!_Image.MoveNext())
                        {
                            _Image = null;
                            Reply(EOT);
                            break;
                        }
                        _Chunk = _Image.Current;
                        _ChunkPos = 0;
                    }
                    int k = Math.Min(len - n, _Chunk.Length - _ChunkPos);
                    Buffer.BlockCopy(_Chunk, _ChunkPos, buf, n, k);
                    n += k;
                    _ChunkPos += k;
                }
                return n;
            }
        }

        internal void Abort(byte addr)
        {
            lock (_Lock)
            {
                _Aborts[addr == 0x82 ? 1 : 0]++;
                Monitor.PulseAll(_Lock);
            }
        }

        private void Reply(params byte[] b)
        {
            _Replies.Enqueue(b);
        }

        // ACK, then the payload and EOT in transfers of at most 16 bytes.
        private void Answer(object payload)
        {
            Reply(ACK);
            byte[] b = Encoding.ASCII.GetBytes(payload + "\x04");
            for (int i = 0; i < b.Length; i += 16)
            {
                byte[] part = new byte[Math.Min(16, b.Length - i)];
                Buffer.BlockCopy(b, i, part, 0, part.Length);
                Reply(part);
            }
        }

        private static int Check(int v, int low, int high)
        {
            if (v < low || v > high)
                throw new ArgumentOutOfRangeException();
            return v;
        }

        private void Command(string s)
        {
            try
            {
                char c = s[s.Length - 1];
                string body = s.Substring(0, s.Length - 1);
                int[] p = body.Length == 0 ? new int[0] : Array.ConvertAll(body.Split(','), int.Parse);
                if (Bootloader && "ABWL".IndexOf(c) < 0)
                    throw new InvalidOperationException();
                Execute(c, p);
            }
            catch (Exception)
            {
                Reply(NAK);
            }
        }

        private void Execute(char c, int[] p)
        {
            switch (c)
            {
                case 'A':
                    string[] info = { "700c", "7012345", "3", "05012101",
                        ((Bootloader ? 0x80000000 : 0) | (DiagnosticMode ? Abnormal : 0)).ToString(),
                        SheetCounter.ToString(), ((long)(DateTime.Now - PoweredOn).TotalMilliseconds).ToString(), "1" };
                    Answer(info[p[0]]);
                    return;
                case 'S':
                    uint bed = (Ready ? 0 : NotReady) | (Hopper.Count == 0 ? HopperEmpty : 0);
                    uint sensors = (Hopper.Count > 0 ? 1u : 0) | (Hopper.Count >= 50 ? 2u : 0) | (Hopper.Count == 0 ? 4u : 0);
                    uint[] status = DiagnosticMode ? new[] { sensors, Thickness, 2850u } : new[] { CommandStatus, bed, 2850u };
                    Answer(status[p[0]]);
                    return;
                case 'T':
                    if (p[0] != 1 && p[0] != 3)
                        throw new ArgumentOutOfRangeException();
                    if (p[0] == 3)
                        Thickness = 0;
                    Answer(p[0] == 1 ? Thickness.ToString() : "");
                    return;
                case 'M':
                    if (p.Length == 0 || p[0] == 0)
                    {
                        DiagnosticMode = p.Length > 1 && p[1] == 1;
                        _Image = null;
                    }
                    else if (p[0] == 2)
                    {
                        OMRMode = Check(p[1], 1, 2);
                        ImgMode = Check(p[2], 0, 6);
                        ResMode = Check(p[3], 0, 3);
                        RawMode = Check(p[4], 0, 1) == 1;
                    }
                    else if (p[0] == 3)
                        SheetLength = p[1];
                    else if (p[0] == 1313)
                        InterlocksOverridden = true;
                    else
                        throw new ArgumentOutOfRangeException();
                    Answer("");
                    return;
                case 'H':
                    Head(p);
                    return;
                case 'F':
                    Feed(p.Length > 1 ? p[1] : 0);
                    return;
                case 'K':
                    _Image = null;
                    Answer("");
                    return;
                case 'R':
                    Ready = Check(p[0], 0, 1) == 0;
                    Answer("");
                    return;
                case '+':
                case '-':
                    foreach (int m in p)
                        Motors[Check(m, 1, 14)] = c == '+';
                    Answer("");
                    return;
                case 'D':
                    _Downloading = true;
                    _DownloadBad = false;
                    _SramLength = 0;
                    Answer("");
                    return;
                case '>':
                    Store(Check(p[0], 1, 2), p[1], Check(p[2], 0, 3));
                    Answer("");
                    return;
                case 'B':
                    if (!InterlocksOverridden)
                        throw new InvalidOperationException();
                    Bootloader = true;
                    Answer("");
                    return;
                case 'W':
                    if (!Bootloader)
                        throw new InvalidOperationException();
                    _Programming = true;
                    FirmwareLines = 0;
                    Answer("");
                    return;
                case 'L':
                    if (!Bootloader || _Programming || FirmwareLines == 0)
                        throw new InvalidOperationException();
                    Bootloader = InterlocksOverridden = DiagnosticMode = false;
                    Answer("");
                    return;
            }
            throw new ArgumentOutOfRangeException();
        }

        private void Head(int[] p)
        {
            if (p[0] == 200)
            {
                // A static scan: no sheet on the bed, the given number of lines.
                Reply(ACK);
                _Image = Transfer(null, Check(p[1], 1, 10200)).GetEnumerator();
                _Chunk = null;
                return;
            }
            int h = Check(p[1], 0, 1);
            switch (p[0])
            {
                case 2: Vref[h] = p[2]; break;
                case 3: TapOffset[h, Check(p[2], 0, 5)] = Check(p[3], 0, 255); break;
                case 4: TapGain[h, Check(p[2], 0, 5)] = Check(p[3], 0, 31); break;
                case 5: TestPattern[h] = Check(p[2], 0, 1) == 1; break;
                case 100: LedCurrent[h] = Check(p[2], 0, h == 0 ? 25 : 50); break;
                case 101:
                    if (p[2] == 5)
                        for (int i = 0; i < 3; i++)
                            LedOnTime[h, 5 + i] = Check(p[3 + i], 0, 85);
                    else
                        LedOnTime[h, Check(p[2], 1, 4)] = Check(p[3], 0, 255);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
            Answer("");
        }

        // F 0|1 feeds one sheet; with a line limit (F 0,10200) the sheet is scanned and its image
        // sent before the EOT, without one it only passes through.
        private void Feed(int maxLines)
        {
            Reply(ACK);
            CommandStatus = Abnormal | (Ready ? 0 : NotReady) | (Hopper.Count == 0 ? HopperEmpty : 0);
            if (CommandStatus != Abnormal)
            {
                Reply(EOT);
                return;
            }
            Sheet sheet;
            try
            {
                sheet = new Sheet(Hopper.Dequeue());
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Simulated scanner: " + ex.Message);
                CommandStatus = Abnormal | MissedPick;
                Reply(EOT);
                return;
            }
            CommandStatus = 0;
            SheetCounter++;
            Thickness = SheetThickness;
            if (maxLines == 0)
            {
                Reply(EOT);
                return;
            }
            _Image = Transfer(sheet, maxLines).GetEnumerator();
            _Chunk = null;
        }

        private void Record(string line)
        {
            byte[] rec = SRecord(line);
            if (_Programming)
            {
                if (rec == null)
                {
                    Reply(NAK);
                    return;
                }
                FirmwareLines++;
                Reply(ACK);
                if (line[1] >= '7')
                {
                    _Programming = false;
                    Reply(EOT);
                }
            }
            else if (_Downloading)
            {
                if (rec == null)
                    _DownloadBad = true;
                else if (line[1] == '3')
                {
                    int addr = (rec[1] << 24) | (rec[2] << 16) | (rec[3] << 8) | rec[4];
                    Buffer.BlockCopy(rec, 5, _Sram, addr, rec.Length - 6);
                    _SramLength = Math.Max(_SramLength, addr + rec.Length - 6);
                }
                else if (line[1] == '7')
                {
                    _Downloading = false;
                    Reply(_DownloadBad ? NAK : ACK);
                }
            }
            else
                Reply(NAK);
        }

        // The bytes of an S-record from the count to the checksum, or null if it is malformed.
        private static byte[] SRecord(string line)
        {
            try
            {
                if (line.Length < 4 || line[0] != 'S')
                    return null;
                int count = Convert.ToByte(line.Substring(2, 2), 16);
                if (line.Length != 4 + count * 2)
                    return null;
                byte[] rec = new byte[count + 1];
                int sum = 0;
                for (int i = 0; i < rec.Length; i++)
                    sum += rec[i] = Convert.ToByte(line.Substring(2 + i * 2, 2), 16);
                return (sum & 0xFF) == 0xFF ? rec : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        // > 1|2,head,table: the downloaded block becomes that table's offsets (signed 16 bits) or
        // gains (unsigned 2.14 fixed point), low byte first.
        private void Store(int what, int head, int table)
        {
            if (_SramLength == 0 || _Downloading)
                throw new InvalidOperationException();
            int n = _SramLength / 2;
            short[] off = new short[n];
            double[] gain = new double[n];
            for (int i = 0; i < n; i++)
            {
                int v = _Sram[2 * i] | (_Sram[2 * i + 1] << 8);
                off[i] = (short)v;
                gain[i] = (v >> 14) + (v & 0x3FFF) / 16384.0;
            }
            if (what == 1)
                ColumnOffset[head, table] = off;
            else
                ColumnGain[head, table] = gain;
        }

        // The whole image transfer of one scan: the header, then every packet of the top and
        // bottom image streams and, in 8-bit mode, of the two OMR streams.
        private IEnumerable<byte[]> Transfer(Sheet sheet, int maxLines)
        {
            bool raw = RawMode;
            int res = ResMode;
            int native = res == 3 ? 600 : 300;
            int sensor = native * 864 / 100;
            int dpi = raw ? native : new[] { 200, 240, 300, 600 }[res];
            int ydpi = raw ? new[] { 240, 240, 300, 600 }[res] : dpi;
            int width = sensor * dpi / native;
            byte omr = (byte)(OMRMode == 1 ? 4 : 1);
            List<byte> chans = new List<byte>();
            if (raw)
                chans.Add(omr);
            foreach (byte ch in new[] { new byte[0], new byte[] { 4 }, new byte[] { 1 }, new byte[] { 2 }, new byte[] { 3 }, new byte[] { 5 }, new byte[] { 1, 2, 3 } }[ImgMode])
                if (!chans.Contains(ch))
                    chans.Add(ch);
            int lines = sheet == null ? maxLines : Math.Min(maxLines, (int)((2 * Lead + sheet.Inches) * ydpi));

            byte[] hdr = new byte[18];
            Encoding.ASCII.GetBytes("PHX2").CopyTo(hdr, 0);
            chans.CopyTo(hdr, 4);
            hdr[8] = raw ? (byte)0 : omr;
            hdr[9] = (byte)(raw ? 3 : 2);
            if (chans.Count > 0)
                BitConverter.GetBytes((short)width).CopyTo(hdr, 10);
            if (!raw)
                BitConverter.GetBytes((short)width).CopyTo(hdr, 14);
            yield return hdr;

            Scan scan = new Scan(this, sheet, raw, native, sensor, width, ydpi);
            for (int s = chans.Count > 0 ? 0 : 2; s < (raw ? 2 : 4); s++)
            {
                byte[] sc = s < 2 ? chans.ToArray() : new[] { omr };
                foreach (byte[] packet in Packets(scan, s % 2, s < 2, sc, lines))
                    yield return packet;
            }
        }

        // What one scan needs per sensor column, taken from the scanner state when it starts.
        private class Scan
        {
            public readonly Sheet Sheet;
            public readonly bool Raw;
            public readonly int Width, YDpi;
            public readonly int[] Column;                            // output column -> sensor column
            public readonly int[][] SheetColumn = new int[2][];     // [head][sensor column] -> image column or -1
            public readonly double[][] Gain = new double[2][], Base = new double[2][];

            // The analogue front end per column: (light + dark level) times the tap gain
            // (0.6 + 0.3 x code, 1.8 at code 4), plus the tap offset (code 127.5 adds nothing,
            // one step is ~1.96 mV = 192.7 counts).
            public Scan(SimulatedScanner s, Sheet sheet, bool raw, int native, int sensor, int width, int ydpi)
            {
                Sheet = sheet;
                Raw = raw;
                Width = width;
                YDpi = ydpi;
                Column = new int[width];
                for (int x = 0; x < width; x++)
                    Column[x] = (int)((long)x * sensor / width);
                for (int h = 0; h < 2; h++)
                {
                    SheetColumn[h] = new int[sensor];
                    Gain[h] = new double[sensor];
                    Base[h] = new double[sensor];
                    for (int x = 0; x < sensor; x++)
                    {
                        double inch = (h == 0 ? x : sensor - 1 - x) / (double)native - Rail;
                        int col = sheet == null ? -1 : (int)Math.Floor(inch / SheetWidth * sheet.W);
                        SheetColumn[h][x] = col >= 0 && col < sheet.W ? col : -1;
                        int tap = x * 6 / sensor;
                        Gain[h][x] = (0.6 + 0.3 * s.TapGain[h, tap]) / 1.8;
                        Base[h][x] = Gain[h][x] * (250 + x * 7919 % 101) + (s.TapOffset[h, tap] - 127.5) * 192.7;
                    }
                }
            }
        }

        private IEnumerable<byte[]> Packets(Scan scan, int head, bool image, byte[] chans, int lines)
        {
            int bytes = scan.Raw ? 2 : 1;
            int lineLength = scan.Width * chans.Length * bytes;
            long total = (long)lineLength * lines, done = 0;
            byte[] line = new byte[lineLength];
            int linePos = lineLength, y = -1;
            do
            {
                int n = (int)Math.Min(4096, total - done);
                byte[] packet = new byte[4100];
                packet[0] = 0xA5;
                packet[1] = (byte)((head + 1) | (image ? 0x10 : 0x20) | (done + n == total ? 0x80 : 0));
                packet[2] = (byte)n;
                packet[3] = (byte)(n >> 8);
                for (int i = 0; i < n;)
                {
                    if (linePos == lineLength)
                    {
                        MakeLine(scan, head, ++y, chans, image, line);
                        linePos = 0;
                    }
                    int k = Math.Min(n - i, lineLength - linePos);
                    Buffer.BlockCopy(line, linePos, packet, 4 + i, k);
                    i += k;
                    linePos += k;
                }
                done += n;
                yield return packet;
            } while (done < total);
        }

        // One line of one head: each channel's row in turn, 16-bit samples low byte first.
        private void MakeLine(Scan scan, int head, int y, byte[] chans, bool image, byte[] line)
        {
            Sheet sheet = scan.Sheet;
            int row = -1;
            if (sheet != null)
            {
                row = (int)Math.Floor((y / (double)scan.YDpi - Lead) / sheet.Inches * sheet.H);
                if (row >= sheet.H)
                    row = -1;
            }
            int[] sheetColumn = scan.SheetColumn[head];
            double[] gain = scan.Gain[head], bas = scan.Base[head];
            int pos = 0;
            for (int c = 0; c < chans.Length; c++)
            {
                double[] w = Weights(head, chans[c]);
                // One LED colour reads one byte array; white reads three.
                byte[] single = sheet == null ? null : w[1] + w[2] + w[3] == 0 ? sheet.R : w[0] + w[2] + w[3] == 0 ? sheet.G
                    : w[0] + w[1] + w[3] == 0 ? sheet.B : w[0] + w[1] + w[2] == 0 ? sheet.IR : null;
                double ws = w[0] + w[1] + w[2] + w[3];
                int table = image ? c : 3;
                short[] columnOffset = ColumnOffset[head, table];
                double[] columnGain = ColumnGain[head, table];
                for (int x = 0; x < scan.Width; x++)
                {
                    int xn = scan.Column[x];
                    int v;
                    if (TestPattern[head])
                        v = ((xn + y) & 255) << 8;
                    else
                    {
                        double light = 0;
                        int col = row < 0 ? -1 : sheetColumn[xn];
                        if (col >= 0)
                        {
                            int p = row * sheet.W + col;
                            light = single != null ? ws * single[p] : w[0] * sheet.R[p] + w[1] * sheet.G[p] + w[2] * sheet.B[p];
                        }
                        _Noise ^= _Noise << 13;
                        _Noise ^= _Noise >> 17;
                        _Noise ^= _Noise << 5;
                        double d = gain[xn] * (light * (1 + (short)_Noise * (0.005 / 32768)) + (short)(_Noise >> 16) * (40.0 / 32768)) + bas[xn];
                        v = d <= 0 ? 0 : d >= 65535 ? 65535 : (int)d;
                    }
                    if (scan.Raw)
                    {
                        line[pos++] = (byte)v;
                        line[pos++] = (byte)(v >> 8);
                        continue;
                    }
                    if (columnOffset != null && xn < columnOffset.Length)
                        v += columnOffset[xn];
                    if (columnGain != null && xn < columnGain.Length)
                        v = (int)(v * columnGain[xn]);
                    line[pos++] = (byte)(Math.Max(0, Math.Min(65535, v)) >> 8);
                }
            }
        }

        // Counts at AFE gain 4 per R, G, B and IR byte of the sheet for a stream channel code
        // (1 R, 2 G, 3 B, 4 IR, 5 white), from the LED on-times and currents. IR sees
        // max(R,G,B); white is the R, G and B LEDs at their fractions (85 = full).
        private double[] Weights(int head, byte chan)
        {
            double rgb = WhiteAtGain4 / 255 * LedCurrent[0] / 25 / 255;
            switch (chan)
            {
                case 1: return new[] { LedOnTime[head, 2] * rgb, 0, 0, 0 };
                case 2: return new[] { 0, LedOnTime[head, 3] * rgb, 0, 0 };
                case 3: return new[] { 0, 0, LedOnTime[head, 4] * rgb, 0 };
                case 4: return new[] { 0, 0, 0, WhiteAtGain4 / 255 * LedCurrent[1] / 50 * LedOnTime[head, 1] / 255 };
                default: return new[] { LedOnTime[head, 5] * rgb, LedOnTime[head, 6] * rgb, LedOnTime[head, 7] * rgb, 0 };
            }
        }

        private class Sheet
        {
            public readonly int W, H;
            public readonly byte[] R, G, B, IR;
            public readonly double Inches;

            public Sheet(string file)
            {
                using (Bitmap bmp = new Bitmap(file))
                {
                    W = bmp.Width;
                    H = bmp.Height;
                    Inches = SheetWidth * H / W;
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    byte[] bgr = new byte[data.Stride * H];
                    Marshal.Copy(data.Scan0, bgr, 0, bgr.Length);
                    bmp.UnlockBits(data);
                    R = new byte[W * H];
                    G = new byte[W * H];
                    B = new byte[W * H];
                    IR = new byte[W * H];
                    for (int y = 0; y < H; y++)
                    {
                        for (int x = 0; x < W; x++)
                        {
                            int i = y * data.Stride + x * 3;
                            B[y * W + x] = bgr[i];
                            G[y * W + x] = bgr[i + 1];
                            R[y * W + x] = bgr[i + 2];
                            IR[y * W + x] = Math.Max(bgr[i], Math.Max(bgr[i + 1], bgr[i + 2]));
                        }
                    }
                }
            }
        }
    }
}
