using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FentaRen.Tests
{
    /// <summary>
    /// Sheet images for the simulated i700C scanner (8.5 inches wide, drawn at 300 DPI) and a
    /// small S-record firmware file. By hand:
    /// csharp -r:tests/FentaRen.Tests/bin/Debug/net48/FentaRen.Tests.dll -r:System.Drawing -e 'FentaRen.Tests.I700CSheets.WriteAll("/tmp/sheets")'
    /// </summary>
    public static class I700CSheets
    {
        const int Dpi = 300;

        public static void WriteAll(string dir)
        {
            Directory.CreateDirectory(dir);
            Document(Path.Combine(dir, "sheet1.png"), "Sheet one", Color.Crimson);
            Document(Path.Combine(dir, "sheet2.png"), "Sheet two", Color.SeaGreen);
            Calibration(Path.Combine(dir, "calibration.png"));
            Alignment(Path.Combine(dir, "alignment.png"));
            Firmware(Path.Combine(dir, "firmware.app"));
        }

        static void Save(string path, double inches, System.Action<Graphics> draw)
        {
            using (Bitmap bmp = new Bitmap((int)(8.5 * Dpi), (int)(inches * Dpi), PixelFormat.Format24bppRgb))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                draw(g);
                bmp.Save(path, ImageFormat.Png);
            }
        }

        static RectangleF In(double x, double y, double w, double h)
        {
            return new RectangleF((float)(x * Dpi), (float)(y * Dpi), (float)(w * Dpi), (float)(h * Dpi));
        }

        /// <summary>A letter page with a title, a coloured band, a pencil-grey bubble row and a grey ramp.</summary>
        public static void Document(string path, string title, Color band)
        {
            Save(path, 11, g =>
            {
                using (Font f = new Font(FontFamily.GenericSansSerif, 48, GraphicsUnit.Pixel))
                    g.DrawString(title, f, Brushes.Black, In(1, 1, 6, 1));
                using (Brush b = new SolidBrush(band))
                    g.FillRectangle(b, In(1, 2.5, 6.5, 1));
                for (int i = 0; i < 8; i++)
                    g.FillEllipse(i % 3 == 0 ? Brushes.DimGray : Brushes.LightGray, In(1 + i * 0.8, 4.5, 0.4, 0.25));
                for (int i = 0; i < 16; i++)
                    using (Brush b = new SolidBrush(Color.FromArgb(i * 17, i * 17, i * 17)))
                        g.FillRectangle(b, In(0.5 + i * 0.47, 7, 0.47, 2));
            });
        }

        /// <summary>
        /// A calibration sheet: white, 11 inches, a black bar 5.3-5.5 inches down and a 30% grey
        /// patch at 3.1-3.7 inches across, 4.1-4.7 inches down.
        /// </summary>
        public static void Calibration(string path)
        {
            Save(path, 11, g =>
            {
                g.FillRectangle(Brushes.Black, In(0, 5.3, 8.5, 0.2));
                using (Brush b = new SolidBrush(Color.FromArgb(77, 77, 77)))
                    g.FillRectangle(b, In(3.1, 4.1, 0.6, 0.6));
            });
        }

        /// <summary>
        /// An alignment sheet: 101 lines across, every 0.1 inch from 0.3 inch down, and one line
        /// down the sheet 0.5 inch from its left edge.
        /// </summary>
        public static void Alignment(string path)
        {
            Save(path, 11, g =>
            {
                for (int i = 0; i <= 100; i++)
                    g.FillRectangle(Brushes.Black, In(0, 0.3 + i * 0.1, 8.5, 0.02));
                g.FillRectangle(Brushes.Black, In(0.5, 0, 0.02, 11));
            });
        }

        /// <summary>An S-record firmware file: a header, 64 data records and the end record.</summary>
        public static void Firmware(string path)
        {
            using (StreamWriter w = new StreamWriter(path))
            {
                w.WriteLine(Record('0', 0, System.Text.Encoding.ASCII.GetBytes("fw")));
                byte[] data = new byte[16];
                for (int a = 0; a < 64; a++)
                {
                    for (int i = 0; i < 16; i++)
                        data[i] = (byte)(a * 16 + i);
                    w.WriteLine(Record('1', a * 16, data));
                }
                w.WriteLine(Record('9', 0, new byte[0]));
            }
        }

        static string Record(char type, int address, byte[] data)
        {
            int count = data.Length + 3;
            int sum = count + (address >> 8) + (address & 0xFF);
            string s = "S" + type + count.ToString("X2") + address.ToString("X4");
            foreach (byte b in data)
            {
                sum += b;
                s += b.ToString("X2");
            }
            return s + ((~sum) & 0xFF).ToString("X2");
        }
    }
}
