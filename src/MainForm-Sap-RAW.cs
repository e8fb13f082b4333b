/*
 * Moves raster data between disk files, GDI+ images and the form's in-memory channel arrays,
 * converts colours between sRGB, CIE XYZ and CIE L*a*b*, and reshapes raw channel data. Loaders
 * fill a StreamData, call ResetStreamBasedControls, and then rely on PostProcessRawData to rebuild
 * ProcessedHeadData, which RawDataToImage and MapScanLine turn into an 8-bit bitmap through the
 * three channel pickers. The binary settings and PHX2 raw formats each have a writer and a reader
 * that must keep the same field order. Long operations draw a temporary banner on picImage with
 * DrawWaitText and remove it with ClearWaitText.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace FentaRen
{
partial class MainForm
{
        /// <summary>
        /// This is where we manage loading the normalization parameters and applying them to the head data
        /// </summary>
        public bool LoadCalAndNormTables()
        {
            // Snapshots of the current tables are taken first so that a failed load can put the
            // previous state back unchanged.
            PhxNormalizationData pnd_BU = _PhxNormData.DeepCopy();
            AuroraNormData pnau_BU = _AuroraNormData.DeepCopy();
            CalibrationData pncal_BU = _CalibrationData.ShallowCopy();

            // All three tables are cleared before loading, so a norm file only ever adds to an
            // empty table set and calibration starts from identity.
            _PhxNormData.Reset();
            _AuroraNormData.Reset();
            _CalibrationData.ResetToIdentity();

            bool fSuccess = false;
            string fileN = NormalizationFileName;
            if ( ! String.IsNullOrWhiteSpace(fileN))
            {
                // The same file is tried first as a Phoenix table and, if that load reports
                // failure, as an Aurora table; either success counts.
                fSuccess = _PhxNormData.Load(fileN, true);
                if (! fSuccess)
                {
                    // Reached only when the Phoenix load fails, so at most one of the two
                    // normalization objects holds data from this file.
                    fSuccess = _AuroraNormData.Load(fileN, true);
                }
            }

            if (fSuccess)
            {
                FentaRen.Properties.Settings.Default.LastNormFileName = fileN;

                fSuccess = false; 
                //return to false, we need to let the cal param guy know what's up too, but we don't 
                //want to fail if we can't load the cal params.

                if (!String.IsNullOrWhiteSpace(CalibrationFileName))
                {
                    // When the calibration name is blank this stays false, so the method returns
                    // false even though the norm file did load; a true result means both files
                    // loaded.
                    fSuccess = _CalibrationData.Load(CalibrationFileName, true);
                }
            }
            else
            {
                // The backups replace the reset objects as a whole, so the previous tables come
                // back and the remembered norm file name is cleared.
                _PhxNormData = pnd_BU;
                _AuroraNormData = pnau_BU;
                _CalibrationData = pncal_BU;
                FentaRen.Properties.Settings.Default.LastNormFileName = "";
            }

            // Settings are saved on both paths, so the remembered file name is either the new file
            // or empty, never a stale one.
            FentaRen.Properties.Settings.Default.Save();   
            UpdateMouseAndInfoDisplays();

            return fSuccess;
        }

        /// <summary>
        /// Reads the fifteen Int32 values written by SaveSettingsToFile, in the same order: four
        /// shifts, four gains, three channel picks, four gammas. Changing either list without the
        /// other shifts every later field.
        /// </summary>
        private void LoadSettingsFromFile(string fileName)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.Open(fileName, FileMode.Open)))
                {
                    // The flag is held true while controls are assigned one by one and is cleared
                    // after the try, even on failure, so that exactly one reprocess and redraw
                    // follows at the end.
                    _fDoNotUpdateData = true;
                    trackShift1.Value = r.ReadInt32();
                    trackShift2.Value = r.ReadInt32();
                    trackShift3.Value = r.ReadInt32();
                    trackShift4.Value = r.ReadInt32();
                    trackGain1.Value = r.ReadInt32();
                    trackGain2.Value = r.ReadInt32();
                    trackGain3.Value = r.ReadInt32();
                    trackGain4.Value = r.ReadInt32();
                    Channel1Pick.SelectedIndex = r.ReadInt32();
                    Channel2Pick.SelectedIndex = r.ReadInt32();
                    Channel3Pick.SelectedIndex = r.ReadInt32();
                    trackGamma1.Value = r.ReadInt32();
                    trackGamma2.Value = r.ReadInt32();
                    trackGamma3.Value = r.ReadInt32();
                    trackGamma4.Value = r.ReadInt32();
                    r.Close();
                }
            }
            catch (Exception ex)
            {
                // A short file or an out-of-range value stops reading partway; controls assigned
                // before the failure keep their new values and the rest keep their old ones.
                MessageBox.Show("An error occurred reading the settings file" + fileName + "\r\n" + ex.Message + " Please ensure you are loading from a valid path."
                    , "Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            _fDoNotUpdateData = false;
            // Reprocessing and redrawing run on both success and failure, so the display always
            // matches whatever the controls now hold.
            PostProcessRawData();
            UpdateMainImageFromRAWData();
        }

        /// <summary>
        /// Writes the same fifteen control values, as 4-byte integers, in the order
        /// LoadSettingsFromFile reads them; FileMode.Create truncates any existing file.
        /// </summary>
        private void SaveSettingsToFile(string fileName)
        {
            try
            {
                using (BinaryWriter sw = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    sw.Write(trackShift1.Value);
                    sw.Write(trackShift2.Value);
                    sw.Write(trackShift3.Value);
                    sw.Write(trackShift4.Value);
                    sw.Write(trackGain1.Value);
                    sw.Write(trackGain2.Value);
                    sw.Write(trackGain3.Value);
                    sw.Write(trackGain4.Value);
                    sw.Write(Channel1Pick.SelectedIndex);
                    sw.Write(Channel2Pick.SelectedIndex);
                    sw.Write(Channel3Pick.SelectedIndex);
                    sw.Write(trackGamma1.Value);
                    sw.Write(trackGamma2.Value);
                    sw.Write(trackGamma3.Value);
                    sw.Write(trackGamma4.Value);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred saving the settings file" + fileName + "\r\n" + ex.Message + " Please ensure you are saving to a valid path.",
                "Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves the current stream as a PHX2 file: a 4-byte marker, four channel-definition bytes,
        /// a stream byte, a pixel-type byte, width, height and two pad fields, followed by pixel
        /// rows. ReadPHXRawFromDisk parses this layout. The window title is updated even when
        /// writing fails.
        /// </summary>
        public void WriteRawToDisk(string fileName)
        {
            try
            {
                Int16 nPad = 0;
                using (BinaryWriter sw = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    // write header
                    sw.Write((byte)'P');
                    sw.Write((byte)'H');
                    sw.Write((byte)'X');
                    sw.Write((byte)'2');    //version encoding
                    // All four channel-definition bytes are written, including zero ones; zero
                    // marks a channel that has no pixel data in the body.
                    for (int chan = 0; chan < 4; chan++)
                    {
                        sw.Write(_CurrentStreamData.ChanDef[chan]);
                    }
                    sw.Write((byte)0);  //stream number just a placeholder for this.
                    // Pixel type 1 means two bytes per sample and 0 means one, chosen from the
                    // significant bit count; the reader tests only the low bit.
                    if (_CurrentStreamData.bitsSig > 8)
                    {
                        sw.Write((byte)(1));  // pixel type are 16bpp Sig
                    }
                    else
                    {
                        sw.Write((byte)(0));   // pixel type are 8bpp Sig
                    }
                    // ReadPHXRawFromDisk reads width and height back as Int16 values.
                    sw.Write(_CurrentStreamData.Width);      //width in pixels
                    sw.Write(_CurrentStreamData.Height);     //height in pixels
                    sw.Write(nPad);       //first output pixel, not yet relevant
                    sw.Write(nPad);       //first output pixel, not yet relevant

                    // write data
                    for (int idHeight = 0; idHeight < _CurrentStreamData.Height; idHeight++)
                    {
                        // Body order is row by row, and within a row each channel with a nonzero
                        // definition contributes one full row of samples in channel order. For a
                        // 100x10 8-bit image with three defined channels this gives 10 x 3 x 100 =
                        // 3000 bytes.
                        for (int idChan = 0; idChan < 4; idChan++)
                        {
                            if (_CurrentStreamData.ChanDef[idChan] > 0)
                            {
                                if (_CurrentStreamData.bitsSig > 8)
                                {
                                    for (int iW = 0; iW < _CurrentStreamData.Width; iW++)
                                    {
                                        // Wide samples are written with BinaryWriter, two bytes
                                        // each, little-endian.
                                        sw.Write(_CurrentStreamData.RawHeadData[iW, idHeight, idChan]);
                                    }
                                }
                                else
                                {
                                    for (int iW = 0; iW < _CurrentStreamData.Width; iW++)
                                    {
                                        // In 8-bit files the cast keeps only the low byte of each
                                        // sample, so values above 255 wrap.
                                        sw.Write((byte)(_CurrentStreamData.RawHeadData[iW, idHeight, idChan]));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred saving the RAW buffer " + fileName + "\r\n" + ex.Message + " Please ensure you are saving to a valid path.", 
                    "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Text = Application.ProductName + " " + Application.ProductVersion + " (" + fileName + ")";
        }

        /// <summary>
        /// Loads a PHX2 file into the first scanner stream, reversing WriteRawToDisk. A wrong
        /// marker or a nonzero stream byte shows a message and returns before the title changes; an
        /// exception still updates the title.
        /// </summary>
        public void ReadPHXRawFromDisk(string fileName)
        {
            try
            {
                using (BinaryReader sr = new BinaryReader(File.Open(fileName, FileMode.Open)))
                {
                    // read header
                    byte[] fileMarker = new byte[3];
                    // The marker is read as four bytes and compared with the four header bytes
                    // written by WriteRawToDisk.
                    fileMarker = sr.ReadBytes(4);                    
                    if (fileMarker[0] != (byte)'P' ||
                        fileMarker[1] != (byte)'H' ||
                        fileMarker[2] != (byte)'X' ||
                        fileMarker[3] != (byte)'2')
                    {    //version encoding
                        MessageBox.Show("The specified file is not a Phoenix2 RAW buffer dump");
                        return;
                    }

                    // These four bytes are the channel definitions and are passed to Allocate in
                    // file order; the fourth becomes the fourth channel definition.
                    byte red = sr.ReadByte();
                    byte green = sr.ReadByte();
                    byte blue = sr.ReadByte();
                    byte firstOmrChan = sr.ReadByte();    // unused
                    // The stream byte must be zero; WriteRawToDisk always writes zero here.
                    if (sr.ReadByte() > 0)
                    {
                        MessageBox.Show("The specified file has a header indicating a secondary (OMR) stream.  This is not supported.");
                        return;
                    }

                    byte bitsPerPixel;
                    // Only bit 0 of the pixel-type byte is tested: 1 selects two-byte samples and
                    // 0 selects one-byte samples.
                    if ((sr.ReadByte() & 1) == 1)
                    {
                        bitsPerPixel = 16;  // packedbit == 1 means 16 bpp are used
                    }
                    else
                    {
                        bitsPerPixel = 8;   // packedbit == 0 means 8 bpp are used
                    }
                    // The two pad fields after width and height are read and discarded to keep the
                    // reader aligned with the pixel data.
                    Int16 width = sr.ReadInt16();
                    Int16 height = sr.ReadInt16();
                    sr.ReadInt16();    // unused
                    sr.ReadInt16();    // unused

                    // The stream is sized from the header before any pixels are read; controls are
                    // then reset so that they match the new channels and size.
                    _ScannerStreamData[0].Allocate(red, green, blue, firstOmrChan, bitsPerPixel, height, width);

                    // update UI controls based on new information
                    ResetStreamBasedControls();

                    // read PIXEL data
                    if (bitsPerPixel > 8)
                    {
                        // Channels whose definition byte is zero are skipped, matching the writer,
                        // so the body holds only defined channels.
                        for (int idHeight = 0; idHeight < _ScannerStreamData[0].Height; idHeight++)
                        {
                            for (int idChan = 0; idChan < 4; idChan++)
                            {
                                if (_ScannerStreamData[0].ChanDef[idChan] > 0)  // only read image chans
                                {
                                    for (int iW = 0; iW < _ScannerStreamData[0].Width; iW++)
                                    {
                                        _ScannerStreamData[0].RawHeadData[iW, idHeight, idChan] = (UInt16)sr.ReadInt16();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int idHeight = 0; idHeight < _ScannerStreamData[0].Height; idHeight++)
                        {
                            for (int idChan = 0; idChan < 4; idChan++)
                            {
                                if (_ScannerStreamData[0].ChanDef[idChan] > 0)  // only read image chans
                                {
                                    for (int iW = 0; iW < _ScannerStreamData[0].Width; iW++)
                                    {
                                        _ScannerStreamData[0].RawHeadData[iW, idHeight, idChan] = sr.ReadByte();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred loading the image " + fileName + "\r\n" + ex.Message + "Please ensure you select a RAW Phoenix buffer file.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Text = Application.ProductName + " " + Application.ProductVersion + " (" + fileName + ")";
        }

        /// <summary>
        /// Loads a headerless raw file with a fixed geometry of 2048 by 2700 at 8 bits. Each row
        /// holds 2048 interleaved three-byte pixels followed by a separate 2048-byte plane for the
        /// fourth channel, which is 8192 bytes per row and 22,118,400 bytes in all. There is no
        /// size check, so a shorter file ends in the error message.
        /// </summary>
        public void ReadRawFromDisk(string fileName)
        {
            try
            {
                using (BinaryReader sr = new BinaryReader(File.Open(fileName, FileMode.Open)))
            {
                byte blue = _ImageChanBlue;
                byte green = _ImageChanGreen;
                byte red = _ImageChanRed;
                byte firstOmrChan = _ImageChanIR;
                Int16 nHeight, nWidth;
                // Size and channel definitions are fixed here rather than read from the file.
                nWidth = 2048;
                nHeight = 2700;
                _ScannerStreamData[0].Allocate(red, green, blue, firstOmrChan, 8, nHeight, nWidth);

                // update UI controls based on new information
                ResetStreamBasedControls();

                // read PIXEL data
                for (int idHeight = 0; idHeight < _ScannerStreamData[0].Height; idHeight++)
                {
                    for (int idCol = 0; idCol < _ScannerStreamData[0].Width; idCol++)
                    {
                        // Within each three-byte pixel the first byte goes to channel 2 and the
                        // last to channel 0, so the byte order is reversed relative to channel
                        // index.
                        for (int idChan = 2; idChan >= 0; idChan--)
                        {
                            _ScannerStreamData[0].RawHeadData[idCol, idHeight, idChan] = sr.ReadByte();
                        }
                    }
                    // After the interleaved pixels the row continues with one byte per column for
                    // channel 3.
                    for (int idCol = 0; idCol < _ScannerStreamData[0].Width; idCol++)
                    {
                        _ScannerStreamData[0].RawHeadData[idCol, idHeight, 3] = sr.ReadByte();
                    }
                }
            }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred loading the image " + fileName + "\r\n" + ex.Message + "Please ensure you selected a RAW Sapera/Dalsa image file."
                    , "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.Text = Application.ProductName + " " + Application.ProductVersion + " (" + fileName + ")";
        }

        /// <summary>
        /// Converts one sRGB sample triple of the given bit depth to CIE XYZ, scaled so that full
        /// white gives Y = 100. Each value is normalized by 2^bits − 1, linearized with the sRGB
        /// curve, and then multiplied by the D65 sRGB matrix. Note the parameter order: red, blue,
        /// green.
        /// </summary>
        public static void rgb2xyz(UInt16 Ri, UInt16 Bi, UInt16 Gi, short bitsSig, out double x, out double y, out double z)
        {
            // For bitsSig 8 this is 255 and for 12 it is 4095, so full scale maps to 1.0.
            double ONE_MAX_VAL = (1 << bitsSig) - 1;
            double rN = (double)Ri / ONE_MAX_VAL;
            double gN = (double)Gi / ONE_MAX_VAL;
            double bN = (double)Bi / ONE_MAX_VAL;
            // Values at or below 0.04045 use the linear segment of the sRGB curve and values above
            // it use the 2.4 power, for example 1.0 → ((1.055)/1.055)^2.4 = 1.0.
            if (rN > 0.04045)
            {
                rN = Math.Pow((rN + 0.055) / 1.055, 2.4);
            }
            else
            {
                rN /= 12.92;
            }
            if (gN > 0.04045)
            {
                gN = Math.Pow((gN + 0.055) / 1.055, 2.4);
            }
            else
            {
                gN /= 12.92;
            }
            if (bN > 0.04045)
            {
                bN = Math.Pow((bN + 0.055) / 1.055, 2.4);
            }
            else
            {
                bN /= 12.92;
            }

            rN *= 100;
            gN *= 100;
            bN *= 100;

            // For full white (1, 1, 1 scaled to 100) the rows sum to X = 95.05, Y = 100 and Z =
            // 108.90, which are the reference values xyz2lab divides by.
            x = rN * 0.4124 + gN * 0.3576 + bN * 0.1805;
            y = rN * 0.2126 + gN * 0.7152 + bN * 0.0722;
            z = rN * 0.0193 + gN * 0.1192 + bN * 0.9505;
        }

        /// <summary>
        /// Converts XYZ on the 0–100 scale to CIE L*a*b* relative to the D65 white used by rgb2xyz.
        /// </summary>
        public static void xyz2lab(double Xi, double Yi, double Zi, out double l, out double a, out double b)
        {

            // These reference-white values match the white produced by rgb2xyz, so full white maps
            // to L = 100, a = 0, b = 0.
            double xRef = 95.047;
            double yRef = 100;
            double zRef = 108.883;

            double Xn = Xi / xRef;
            double Yn = Yi / yRef;
            double Zn = Zi / zRef;

            // Ratios above 0.008856 take the cube root; smaller ratios use the linear segment
            // 7.787·t + 16/116, which keeps dark values finite and continuous.
            if (Xn > 0.008856)
            {
                Xn = Math.Pow(Xn, 1.0f / 3);
            }
            else
            {
                Xn = (7.787 * Xn + 16.0 / 116);
            }
            if (Yn > 0.008856)
            {
                Yn = Math.Pow(Yn, 1.0f / 3);
            }
            else
            {
                Yn = (7.787 * Yn + 16.0 / 116);
            }
            if (Zn > 0.008856)
            {
                Zn = Math.Pow(Zn, 1.0f / 3);
            }
            else
            {
                Zn = (7.787 * Zn + 16.0 / 116);
            }

            // With Yn = 1, L = 116 − 16 = 100; when Xn and Yn are equal a is 0, and when Yn and Zn
            // are equal b is 0.
            l = (116 * Yn - 16);
            a = (500 * (Xn - Yn));
            b = (200 * (Yn - Zn));
        }

        /// <summary>
        /// Inverse of xyz2lab: rebuilds the three f values from L, a and b, undoes the cube-root or
        /// linear segment, and scales by the same D65 white.
        /// </summary>
        public static void lab2xyz(double l, double a, double b, out double xO, out double yO, out double zO)
        {
            double xRef = 95.047;
            double yRef = 100;
            double zRef = 108.883;
            double fy, fx, fz;
            // L = 100, a = 0, b = 0 gives fy = fx = fz = 1, which cube to 1 and return 95.047, 100
            // and 108.883.
            fy = (l + 16) / 116;
            fx = a / 500 + fy;
            fz = fy - b / 200;

            // The branch is chosen by testing the cubed value against the same 0.008856 threshold
            // that xyz2lab used on the ratio.
            if (Math.Pow(fy, 3) > 0.008856)
            {
                fy = Math.Pow(fy, 3);
            }
            else
            {
                fy = (fy - 16.0 / 116) / 7.787;
            }
            if (Math.Pow(fx, 3) > 0.008856)
            {
                fx = Math.Pow(fx, 3);
            }
            else
            {
                fx = (fx - 16.0 / 116) / 7.787;
            }
            if (Math.Pow(fz, 3) > 0.008856)
            {
                fz = Math.Pow(fz, 3);
            }
            else
            {
                fz = (fz - 16.0 / 116) / 7.787;
            }
            xO = fx * xRef;
            yO = fy * yRef;
            zO = fz * zRef;
        }

        /// <summary>
        /// Inverse of rgb2xyz: XYZ on the 0–100 scale goes through the inverse sRGB matrix and the
        /// sRGB gamma, then is scaled to 0..2^bits − 1 and rounded.
        /// </summary>
        public static void xyz2rgb(double X, double Y, double Z, out UInt16 rO, out UInt16 gO, out UInt16 bO, short bitsSig)
        {
            // conversion of 12-bit to 8-bit occurs by simply dividing max value
            double ONE_MAX_VAL = (1 << bitsSig) - 1;

            // Dividing by 100 undoes the scaling in rgb2xyz, so the D65 white becomes about (0.95,
            // 1.0, 1.09).
            double x = X / 100;
            double y = Y / 100;
            double z = Z / 100;

            double rN = x * (3.2406) + y * (-1.5372) + z * (-0.4986);
            double gN = x * (-0.9689) + y * (1.8758) + z * (0.0415);
            double bN = x * (0.0557) + y * (-0.2040) + z * (1.0570);

            // Linear values above 0.0031308 take the 1/2.4 power curve and smaller ones the 12.92
            // slope, mirroring the 0.04045 split in rgb2xyz.
            if (rN > 0.0031308)
            {
                rN = 1.055 * Math.Pow(rN, 1.0 / 2.4) - 0.055;
            }
            else
            {
                rN = 12.92 * rN;
            }
            if (gN > 0.0031308)
            {
                gN = 1.055 * Math.Pow(gN, 1.0 / 2.4) - 0.055;
            }
            else
            {
                gN = 12.92 * gN;
            }
            if (bN > 0.0031308)
            {
                bN = 1.055 * Math.Pow(bN, 1.0 / 2.4) - 0.055;
            }
            else
            {
                bN = 12.92 * bN;
            }
            // With bitsSig 12, a gamma value of 1.0 becomes 4095 and 0.5 becomes round(2047.5) =
            // 2048.
            rO = (UInt16)Math.Round(rN * ONE_MAX_VAL);
            gO = (UInt16)Math.Round(gN * ONE_MAX_VAL);
            bO = (UInt16)Math.Round(bN * ONE_MAX_VAL);
        }

        /// <summary>
        /// Chains rgb2xyz and xyz2lab; the arguments are passed as R, B, G to match rgb2xyz's red,
        /// blue, green parameter order.
        /// </summary>
        public static void rgb2lab(UInt16 R, UInt16 G, UInt16 B, short bitsSig, out double l, out double a, out double b)
        {
            double xt, yt, zt;
            rgb2xyz(R, B, G, bitsSig, out xt, out yt, out zt);
            xyz2lab(xt, yt, zt, out l, out a, out b);
        }

        /// <summary>
        /// Scans one column of one channel for its minimum and maximum, then averages the samples
        /// within the top eighth of that range (AvgP) and within the bottom eighth (AvgB). Example:
        /// min 100 and max 900 give thresholds 800 and 200, so AvgP averages values above 800 and
        /// AvgB values below 200.
        /// </summary>
        private void BuildColumnInformation(int cx, int iCh, out int Min, out int Max, out int AvgP, out int AvgB)
        {
            int b;
            int scanMax = 0;                                            // used to find max, continously updated
            // The running minimum starts at the stream's maximum sample value and the maximum at
            // 0, so any real sample replaces them.
            int scanMin = (int)_CurrentStreamData.bitsMaxVal;           // used to find min, continously updated

            // First, calculate the max, min, average for the column
            for (int y = 0; y < _CurrentStreamData.Height; y++)
            {
                b = _CurrentStreamData.RawHeadData[cx, y, iCh];
                if (b > scanMax)
                {
                    scanMax = b;
                }
                if (b < scanMin)
                {
                    scanMin = b;
                }
            }

            // Next, find the average value of the scan toward the doc, whatever that is
            // Now take the average of the scan within 70% of the bit range
            int Range = scanMax - scanMin;
            // Integer division by 8 sets each band at one eighth of the range; when the range is
            // under 8 both thresholds equal the extremes and strict comparisons leave the bands
            // empty.
            int PointMaxVal = scanMax - Range / 8;
            int PointMinVal = scanMin + Range / 8;
            Min = scanMin;
            Max = scanMax;
            double scanAvgP = 0;
            double scanPCount = 0;
            double scanAvgB = 0;
            double scanBCount = 0;
            for (int y = 0; y < _CurrentStreamData.Height; y++)
            {
                b = _CurrentStreamData.RawHeadData[cx, y, iCh];
                if (b > PointMaxVal)
                {
                    scanAvgP += b;
                    scanPCount++;
                }
                if (b < PointMinVal)
                {
                    scanAvgB += b;
                    scanBCount++;
                }
            }
            // Each average falls back to −1 when the count checked just before it is zero.
            if (scanBCount > 0)
            {
                AvgP = (int)(scanAvgP / scanPCount);
            }
            else
            {
                AvgP = -1;
            }
            if (scanBCount > 0)
            {
                AvgB = (int)(scanAvgB / scanBCount);
            }
            else
            {
                AvgB = -1;
            }
        }


        // shift RAW image rows to correct for imaging on lens.
        private void ChannelShiftRAW(double ShiftAmt)
        {
            // A zero shift is returned early, so the copy and the interpolation pass are skipped
            // entirely.
            if (ShiftAmt == 0)
            {
                return;
            }
            int i, x, y;
            double ycoord;
            UInt16 yc1, yc2;
            double frac;
            double interp;

            // make a copy of the orignial RAW data so we're not messing
            // things up in real time...
            StreamData _TempStreamData = new StreamData();
            // Interpolation reads from this snapshot while writing into the current stream, so
            // rows already shifted are never read again as sources.
            _TempStreamData.CopyRawDataFrom(ref _CurrentStreamData);

            for (i = 0; i < _CurrentStreamData.numChansAllocated; i++)
            {
                for (y = 0; y < _CurrentStreamData.Height; y++)
                {
                    // Channel i is shifted by i times the amount, so channel 0 stays in place.
                    // Example: shift 0.5, channel 1, row 10 gives source row 10.5, which averages
                    // rows 10 and 11.
                    ycoord = y + ShiftAmt * i;
                    if (ycoord < 0)
                    {
                        ycoord = 0;
                    }
                    else if (ycoord > _CurrentStreamData.Height - 1)
                    {
                        ycoord = _CurrentStreamData.Height - 1;
                    }
                    // 1. extract pixel vals to the left/right of current ShiftAmt
                    for (x = 0; x < _CurrentStreamData.Width; x++)
                    {
                        // The source row is clamped to the image before this point, so both the
                        // floor and the ceiling rows are valid; at an integer coordinate both are
                        // the same row and frac is 0.
                        yc1 = _TempStreamData.RawHeadData[x, (Int16)(Math.Floor(ycoord)), i];
                        yc2 = _TempStreamData.RawHeadData[x, (Int16)(Math.Ceiling(ycoord)), i];
                        frac = ycoord - Math.Floor(ycoord);
                        interp = Math.Round(((1 - frac) * yc1) + (frac * yc2));
                        _CurrentStreamData.RawHeadData[x, y, i] = (UInt16)interp;
                    }


                }
            }
        }

        // resize image, used to provided inverting images, or stretching, or changing resolution, etc.
        private StreamData ResizeRAW(Size newSz, double Offset, double Skew, bool bFlip, bool bMirror)
        {
            // Builds a new stream of the requested size by nearest-neighbour sampling, with an
            // optional per-row horizontal offset that grows by Skew each row and wraps around the
            // width, plus optional vertical flip and horizontal mirror. The current stream is left
            // unchanged.
            double dScaleX, dScaleY;
            Int32 chan;
            Int32 yOld, xOld;
            // A scale below 1 shrinks the image: 2048 columns resized to 1024 gives 0.5, so output
            // column 100 reads source column 200.
            dScaleX = (double)newSz.Width / _CurrentStreamData.Width;
            dScaleY = (double)newSz.Height / _CurrentStreamData.Height;

            StreamData _ResStreamData = new StreamData();
            _ResStreamData.Allocate(_CurrentStreamData.ChanDef[0], _CurrentStreamData.ChanDef[1], _CurrentStreamData.ChanDef[2], _CurrentStreamData.ChanDef[3],
                                                        _CurrentStreamData.bitsSig, (short)newSz.Height, (short)newSz.Width);
            // Head number, DPI and name are copied so that the result can stand in for the source
            // stream.
            _ResStreamData.HeadNum = _CurrentStreamData.HeadNum;
            _ResStreamData.scanDPI = _CurrentStreamData.scanDPI;
            _ResStreamData.StreamName = _CurrentStreamData.StreamName;

            for (Int32 yy = 0; yy < newSz.Height; yy++)
            {
                // Row 0 uses the given Offset; each later row adds Skew once, so row n uses Offset
                // + n·Skew before wrapping.
                if (yy > 0)
                {
                    Offset += Skew;
                }
                // Offsets larger than the width are reduced modulo the width.
                if (Offset > _CurrentStreamData.Width)
                {
                    Offset = Offset % _CurrentStreamData.Width;
                }
                for (Int32 xx = 0; xx < newSz.Width; xx++)
                {
                    xOld = (Int32)(((double)xx) / dScaleX);
                    yOld = (Int32)(((double)yy) / dScaleY);

                    // first take into account the window for the head, given by
                    // "Offset" (where the head datums relative to the window) and
                    // "Skew" (where the skew is as row number changes positions).
                    if (Offset != 0)
                    {
                        // The offset is rounded to the nearest column and subtracted; results
                        // outside the width wrap by one width. Example: width 2048, xOld 5 and
                        // offset 10.3 give 5 − 10 = −5, which becomes 2043.
                        xOld -= (Int32)(Offset + 0.5);
                        if (xOld < 0)
                        {
                            xOld = _CurrentStreamData.Width + xOld;
                        }
                        else if (xOld >= _CurrentStreamData.Width)
                        {
                            xOld = xOld - _CurrentStreamData.Width;
                        }
                    }
                    // Flip and mirror are applied after the offset, so they reverse the
                    // already-shifted coordinates.
                    if (bFlip)
                    {
                        yOld = _CurrentStreamData.Height - 1 - yOld;
                    }
                    if (bMirror)
                    {
                        xOld = _CurrentStreamData.Width - 1 - xOld;
                    }
                    // Every allocated channel is copied from the same source pixel.
                    for (chan = 0; chan < _CurrentStreamData.numChansAllocated; chan++)
                    {
                        _ResStreamData.RawHeadData[xx, yy, chan] = _CurrentStreamData.RawHeadData[xOld, yOld, chan];
                    }
                }
            }
            return (_ResStreamData);
        }

        /// <summary>
        /// Replaces the current stream with an 8-bit copy of a GDI+ image. Rows are copied one at a
        /// time through LockBits. Only 24- and 32-bit formats are accepted; for any other format
        /// the stream has already been reallocated when the method returns without filling or
        /// processing it.
        /// </summary>
        private void ImageToRawData(Image I)
        {
            int h = I.Height;
            int w = I.Width;
            // Red, green, blue and none give three 8-bit colour channels and no fourth channel.
            _CurrentStreamData.Allocate(_ImageChanRed, _ImageChanGreen, _ImageChanBlue, _ImageChanNone, 8, (Int16)h, (Int16)w);
            ResetStreamBasedControls();

            // Pixels are read from a Bitmap built from the image rather than from the image
            // itself, and that bitmap is disposed on every path.
            Bitmap bitmap = new Bitmap(I);
            Int32 bytesPerPixel;
            // The bytes per pixel give the step between pixels in each locked row; in 32-bit
            // pixels the fourth byte is never read.
            switch (bitmap.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    bytesPerPixel = 3;
                    break;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    bytesPerPixel = 4;
                    break;
                default:
                    MessageBox.Show("Invalid image format.  Must be 24/32 bits per pixel");
                    bitmap.Dispose();
                return;
            }
            Int32 widthInBytes = w * bytesPerPixel;
            byte[] rgbValues = new byte[widthInBytes];

            for (Int32 y = 0; y < h; y++)
            {
                Rectangle rect = new Rectangle(0, y, bitmap.Width, 1);
                System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    bitmap.PixelFormat);
                // Only width × bytes-per-pixel bytes are copied from each single-row lock, so any
                // row padding is never read.
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, rgbValues, 0, widthInBytes);

                for (Int32 x = 0; x < bitmap.Width; x++)
                {
                    // GDI+ stores pixels as blue, green, red, so byte +2 goes to channel 0 (red)
                    // and byte 0 goes to channel 2 (blue).
                    _CurrentStreamData.RawHeadData[x, y, 0] = rgbValues[x * bytesPerPixel + 2];
                    _CurrentStreamData.RawHeadData[x, y, 1] = rgbValues[x * bytesPerPixel + 1];
                    _CurrentStreamData.RawHeadData[x, y, 2] = rgbValues[x * bytesPerPixel];
                }
                bitmap.UnlockBits(bmpData);
            }
            bitmap.Dispose();
            // Processing runs only after every row has been copied.
            PostProcessRawData();
        }

        /// <summary>
        /// Renders ProcessedHeadData as a bitmap. Picker indices 0–4 select a channel and higher
        /// indices count as not shown. Optimized mode can produce an 8-bit grayscale bitmap when
        /// all three pickers match; otherwise the result is 24-bit. An optional column-table
        /// overlay is drawn on top. Returns null when the stream has no rows.
        /// </summary>
        private Image RawDataToImage(bool bOptimized)
        {
            if (_CurrentStreamData.Height == 0)
            {
                return (null);
            }
            DrawWaitText("Building Image...");
            // Outside optimized mode the count is always 3, which forces a 24-bit bitmap even when
            // the pickers agree.
            int numChansToShow = 0;
            if (bOptimized)
            {
                if (Channel1Pick.SelectedIndex < 5)
                {
                    numChansToShow++;
                }
                if (Channel2Pick.SelectedIndex < 5)
                {
                    numChansToShow++;
                }
                if (Channel3Pick.SelectedIndex < 5)
                {
                    numChansToShow++;
                }

                // Simplify down to 8BPP if possible... (not under Mono: libgdiplus cannot write an 8bpp TIFF)
                if (Channel1Pick.SelectedIndex == Channel2Pick.SelectedIndex &&
                    Channel1Pick.SelectedIndex == Channel3Pick.SelectedIndex &&
                    Channel1Pick.SelectedIndex < 5 && Type.GetType("Mono.Runtime") == null)
                {
                    numChansToShow = 1;
                }
            }
            else
            {
                numChansToShow = 3;
            }
            Bitmap img;

            // The palette maps index i to gray (i, i, i) for all 256 entries, so a single
            // channel's byte value appears directly as its gray level.
            if (numChansToShow == 1)
            {
                img = new Bitmap(_CurrentStreamData.Width, _CurrentStreamData.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                System.Drawing.Imaging.ColorPalette pal = img.Palette;
                System.Drawing.Color[] entries = pal.Entries;
                for (int i = 0; i < 256; i++)
                {
                    entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                }
                img.Palette = pal;
            }
            else
            {
                img = new Bitmap(_CurrentStreamData.Width, _CurrentStreamData.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }

            // One buffer of width × channel-count bytes is reused for every row and copied into
            // each row's locked region.
            int widthInBytes = _CurrentStreamData.Width * numChansToShow;
            byte[] rgbValues = new byte[widthInBytes];

            for (int iy = 0; iy < _CurrentStreamData.Height; iy++)
            {
                Rectangle rect = new Rectangle(0, iy, img.Width, 1);
                System.Drawing.Imaging.BitmapData bmpData = img.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, img.PixelFormat);

                IntPtr ptr = bmpData.Scan0;
                int bytes = img.Width;

                if (numChansToShow == 1)
                {
                    MapScanLine(bytes, iy, ref rgbValues, Channel1Pick.SelectedIndex, 0, numChansToShow);
                }
                else
                {

                    Int32 iByte = 0;
                    // The 24-bit layout is blue, green, red, so picker 3 fills byte 0, picker 2
                    // byte 1 and picker 1 byte 2. A picker that is out of range, or beyond the
                    // allocated channels, gets a zero byte.
                    if (Channel3Pick.SelectedIndex < 5 && Channel3Pick.SelectedIndex < _CurrentStreamData.numChansAllocated)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, Channel3Pick.SelectedIndex, iByte, numChansToShow);
                    }
                    else if (numChansToShow > 1)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, -1, iByte, numChansToShow);
                    }
                    iByte++;
                    if (Channel2Pick.SelectedIndex < 5 && Channel2Pick.SelectedIndex < _CurrentStreamData.numChansAllocated)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, Channel2Pick.SelectedIndex, iByte, numChansToShow);
                    }
                    else if (numChansToShow > 1)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, -1, iByte, numChansToShow);
                    }
                    iByte++;
                    if (Channel1Pick.SelectedIndex < 5 && Channel1Pick.SelectedIndex < _CurrentStreamData.numChansAllocated)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, Channel1Pick.SelectedIndex, iByte, numChansToShow);
                    }
                    else if (numChansToShow > 1)
                    {
                        MapScanLine(bytes, iy, ref rgbValues, -1, iByte, numChansToShow);
                    }
                }
                // Only one row is locked at a time; the buffer is copied in and unlocked before
                // the next row is built.
                System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, widthInBytes);
                img.UnlockBits(bmpData);
            }

            // Shows calibration tables in image of scan; like the column calibration, only on
            // 2048-wide streams.
            if ( ! _AuroraNormData.IsCalIdentity() && chkCalOverlay.Checked && _CurrentStreamData.Width == 2048)
            {
                // Table rows are indexed by head number minus one, so head 1 uses the first row.
                Int32 idxHead = _CurrentStreamData.HeadNum-1;
                for (int chan = 0; chan < _CurrentStreamData.numChansAllocated; chan++)
                {
                    Color c = Color.Black;
                    switch (_CurrentStreamData.ChanDef[chan])
                    {
                        case _ImageChanRed:     c = Color.Red;      break;
                        case _ImageChanGreen:   c = Color.Green;    break;
                        case _ImageChanBlue:    c = Color.Blue;     break;
                        case _ImageChanIR:      c = Color.Orange;     break;
                        case _ImageChanWhite:   c = Color.Purple;     break;
                        default:                        break;
                    }

                    for (int idxCol = 0; idxCol < 2048; idxCol++)
                    {
                        // Column gain is plotted two pixels thick in the lower half of the image,
                        // scaled by GainMaxOMR. With height 1000, the maximum gain gives adj =
                        // 999/2 = 499 and the line falls at rows 499–500; zero gain falls at rows
                        // 998–999.
                        int adj = (int)((_CurrentStreamData.Height - 1) * ((double)_AuroraNormData.ColumnGainOMR[idxHead, idxCol, chan] / (double)_AuroraNormData.GainMaxOMR) / 2);
                        adj = _CurrentStreamData.Height - adj;
                        img.SetPixel(idxCol, adj - 2, c);
                        img.SetPixel(idxCol, adj - 1, c);

                        // Column offset is plotted around the middle row. With height 1000, an
                        // offset of 0 falls at rows 498–499 and OffsetMax at rows 0–1; Math.Max
                        // keeps the divisor at least 1.
                        adj = (int)((_CurrentStreamData.Height - 4) * ((double)_AuroraNormData.ColumnOffset[idxHead, idxCol, chan] / Math.Max(1, _AuroraNormData.OffsetMax)) / 2);
                        adj = _CurrentStreamData.Height / 2 - adj;
                        img.SetPixel(idxCol, adj - 2, c);
                        img.SetPixel(idxCol, adj - 1, c);
                    }
                }
            }
            ClearWaitText();
            return img;
        }

        /// <summary>
        /// Fills one byte per pixel for one row, starting at rgbIdx and stepping by
        /// numBytesInPixel. For example, with 3-byte pixels and rgbIdx 1 it writes bytes 1, 4, 7
        /// and so on. Samples come from ProcessedHeadData, not from the raw data.
        /// </summary>
        private void MapScanLine(int bmpWd, int iHt, ref byte[] rgbValues, int chIdx, int rgbIdx, int numBytesInPixel)
        {
            int idx = rgbIdx;
            if (chIdx > -1)
            {
                // Streams that are not 8-bit pass through MapTo8BitSpace with their bit depth and
                // maximum value; 8-bit streams are cast directly.
                if (_CurrentStreamData.bitsSig != 8)
                {
                    for (int ix = 0; ix < bmpWd; ix++)
                    {
                        rgbValues[idx] = MapTo8BitSpace(ProcessedHeadData[ix, iHt, chIdx], _CurrentStreamData.bitsSig, _CurrentStreamData.bitsMaxVal);
                        idx += numBytesInPixel;
                    }
                }
                else
                {
                    for (int ix = 0; ix < bmpWd; ix++)
                    {
                        rgbValues[idx] = (byte)ProcessedHeadData[ix, iHt, chIdx];
                        idx += numBytesInPixel;
                    }
                }
            }
            else    // Plot blank space
            {
                // A channel index of −1 writes zeros into that byte position across the whole row.
                for (int ix = 0; ix < bmpWd; ix++)
                {
                    rgbValues[idx] = 0;
                    idx += numBytesInPixel;
                }
            }
        }

        private void ApplyCalToRAW()
        {
            // Only apply if at least 1 file has been loaded...
            if (_PhxNormData.IsCalIdentity())
            {
                return;
            }
            // The processed array takes the place of the raw data, and the Phoenix tables that
            // produced it are then reset.
            _CurrentStreamData.RawHeadData = ProcessedHeadData;
            _PhxNormData.Reset();
            UpdateMouseAndInfoDisplays();
        }

        //
        // Show wait text...
        //
        public void DrawWaitText(String Txt)
        {
            Font font1 = new Font("Arial", 12);

            // The banner is drawn straight onto the control's surface, so it does not survive a
            // repaint; ClearWaitText relies on the stored rectangle to erase it.
            Graphics g = this.picImage.CreateGraphics();
            SolidBrush br = new SolidBrush(Color.AliceBlue);
            SizeF size = g.MeasureString(Txt, font1);
            Point p = new Point(this.picImage.Width / 2, this.picImage.Height / 4);

            // The box is centred horizontally at a quarter of the control's height and padded by 1
            // pixel on each side and 2 pixels above and below the measured text.
            Rectangle rect = new Rectangle((int)(p.X - size.Width / 2)-1, p.Y-2, (int)(size.Width)+2, (int)(size.Height)+4);
            g.FillRectangle(br, rect);
            g.DrawString(Txt, font1, Brushes.Black,new Point(p.X - (int)(size.Width / 2), p.Y));

            font1.Dispose();
            br.Dispose();
            g.Dispose();
            // ClearWaitText uses only this last rectangle, so a second DrawWaitText call before
            // clearing leaves the earlier box unerased.
            _LastTextArea = rect;
        }

        /// <summary>
        /// Clear wait text...
        /// </summary>
        public void ClearWaitText()
        {
            // Nothing is cleared when no area has been recorded.
            if (_LastTextArea.IsEmpty)
            {
                return;
            }
            Graphics g = this.picImage.CreateGraphics();
            SolidBrush br = new SolidBrush(Color.AliceBlue);
            g.FillRectangle(br, _LastTextArea);
            br.Dispose();
            g.Dispose();
            // Filling with the banner colour hides the text right away; invalidating the area then
            // has the control repaint its real content there.
            this.picImage.Invalidate(_LastTextArea);
            // Zeroing the size marks the banner as cleared while X and Y are kept.
            _LastTextArea.Width = 0;
            _LastTextArea.Height = 0;
            // Update forces the pending repaint to run now, so the erased area is redrawn before
            // the caller continues.
            this.Update();
        }

        /// <summary>
        /// Rebuilds ProcessedHeadData from the current raw stream, one task per channel. Nothing
        /// runs for an empty stream or while the pause box is checked, and in those cases the
        /// previous processed array is kept.
        /// </summary>
        private void PostProcessRawData()
        {
            if (_CurrentStreamData.Height == 0 || _CurrentStreamData.Width == 0)
            {
                return;
            }
            if (checkPauseRecalc.Checked)
            {
                return;
            }
            // The stop flag is cleared before each run, so a stop request from an earlier run does
            // not cancel this one.
            _StopProcessing = false;
            String sTxt = String.Format("Pre-Processing {0}MB of head data...", _CurrentStreamData.rawDataSize / 1024 / 1024);
            DrawWaitText(sTxt);
            Cursor.Current = Cursors.WaitCursor;

            // now build the new processed head data array...
            ProcessedHeadData = new UInt16[_CurrentStreamData.Width, _CurrentStreamData.Height, _CurrentStreamData.numChansAllocated];
            // Channels run in parallel through ProcessColorChannel, each writing its own channel
            // of the newly allocated array.
            System.Threading.Tasks.Parallel.For(0, _CurrentStreamData.numChansAllocated, (iCh) => 
            { 
                ProcessColorChannel(iCh, this); 
                Application.DoEvents(); 
            });
            // The histogram flag is cleared only after every channel task has finished, because
            // Parallel.For returns only then.
            _CurrentStreamData.RawHistogramDirty = false;
            ClearWaitText();
        }

        /// <summary>
        /// Marks one pixel in ProcessedHeadData: the channel whose definition minus 1 equals chan
        /// is set to 255 and every other allocated channel to 0. For example, chan 0 lights the
        /// channel defined as 1.
        /// </summary>
        private void PlotColorOnProcessedHeadData(int x, int y, int chan)
        {
            for(int z = 0; z < _CurrentStreamData.numChansAllocated; z++)
            {
                if (_CurrentStreamData.ChanDef[z]-1 == chan)
                {
                    ProcessedHeadData[x,y,z] = 0xff;
                }
                else
                {
                    ProcessedHeadData[x,y,z] = 0;
                }
            }
        }
    }
}
