// Stand-in for the frame-grabber SDK's Camera Link serial module (namespace BFModule): only the
// members FentaRen calls. Two camera ports ("BitFlow, Inc.", "Port #0" = top camera, "Port #1" =
// bottom camera) lead to simulated cameras that keep their gains and saved user sets in memory for
// the life of the process and answer the text protocol CLCom speaks: ESC clears the line, CR ends a
// command, every reply is "\r\n" + text + "USER>", and a command the camera does not know gets "???".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BFModule
{
    public class ManagedCLCommCLAllSerial
    {
        class Camera
        {
            public double[] Gains = { 1.0, 1.0, 1.0, 1.0 };   // SSG 1..4: red, green, blue, IR
            public Dictionary<int, double[]> UserSets = new Dictionary<int, double[]>();
        }

        static readonly Camera[] _Cameras = { new Camera(), new Camera() };

        // The ports listed, in order, as vendor and description; tests may list others.
        public static string[][] Ports = { new[] { "BitFlow, Inc.", "Port #0" }, new[] { "BitFlow, Inc.", "Port #1" } };

        Camera _Cam;
        string _Line = "";
        readonly StringBuilder _Out = new StringBuilder();

        public uint getNumPorts() { return (uint)Ports.Length; }

        public void getPortInfo(uint index, ref string vendor, ref string description, ref uint bytesAvailable)
        {
            if (index >= Ports.Length) throw new ArgumentOutOfRangeException("index");
            vendor = Ports[index][0];
            description = Ports[index][1];
        }

        public void bfSerialInit(uint port)
        {
            if (port >= _Cameras.Length) throw new ArgumentOutOfRangeException("port");
            _Cam = _Cameras[port];
            _Line = "";
            _Out.Clear();
        }

        public void serialWrite(string data, uint timeoutMs)
        {
            if (_Cam == null) throw new InvalidOperationException("Serial port is not open.");
            lock (_Cam)
            {
                foreach (char c in data)
                {
                    if (c == '\x1b') _Line = "";
                    else if (c == '\r') { _Out.Append("\r\n" + Execute(_Line.Trim()) + "USER>"); _Line = ""; }
                    else _Line += c;
                }
            }
        }

        string Execute(string cmd)
        {
            string[] p = cmd.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return "";
            string verb = p[0].ToLowerInvariant();
            int n;
            double v;
            if (verb == "get" && p.Length == 2 && p[1].ToLowerInvariant() == "'ssg")
            {
                StringBuilder r = new StringBuilder("0\r\n");
                foreach (double g in _Cam.Gains) r.Append(g.ToString("0.00", CultureInfo.InvariantCulture) + "\r\n");
                return r.ToString();
            }
            if (verb == "ssg" && p.Length == 3 && int.TryParse(p[1], out n) && n >= 1 && n <= 4 && p[2].StartsWith("F", StringComparison.OrdinalIgnoreCase)
                && double.TryParse(p[2].Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                _Cam.Gains[n - 1] = v;
                return "OK\r\n";
            }
            if (verb == "uss" && p.Length == 2 && int.TryParse(p[1], out n) && n >= 1)
            {
                _Cam.UserSets[n] = (double[])_Cam.Gains.Clone();
                return "OK\r\n";
            }
            return "???\r\n";
        }

        public uint getNumBytesAvail() { return (uint)_Out.Length; }

        public string bfSerialReadString(uint count)
        {
            int n = Math.Min((int)count, _Out.Length);
            string s = _Out.ToString(0, n);
            _Out.Remove(0, n);
            return s;
        }

        public void serialClose() { _Cam = null; }
    }
}
