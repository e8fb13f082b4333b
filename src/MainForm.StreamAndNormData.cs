using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;

namespace FentaRen
{
    public partial class MainForm : Form
    {
        // List of data structures for stream data

        [Serializable]
        public class StreamData
        {
            // Stream ID from stream parent
            public string StreamName;

            // Scanner configuration
            public int HeadNum;
            public int scanDPI;

            // Media content channel definition
            //  The indexed order of this array is Red/Green/Blue/Infrared
            //  with a value of 0 meaning unused
            public byte[] ChanDef;

            // Image dimensions.  This does not reflect the actual data as it is laid out
            public  byte bitsSig;
            public  double bitsMaxVal;      // Same as 2.0^bitsSig - 1
            public  short Height;
            public  short Width;

            // Image space - this is the raw data that is read back from the scanner
            public ushort[,,] RawHeadData;  // Do not inline - This breaks the MainForm MVP pattern.
            public bool RawHistogramDirty;    // Don't touch this - it is managed by MainForm.cs

            // Charachterisitics of data
            public int numChansAllocated;
            public long rawDataSize;
            public StreamData()
            {
                Clear();
            }

            // Clears out the stream data and leaves an empty unallocated stream
            public void Clear()
            {
                // Stream ID from stream parent
                StreamName = "";

                // Scanner configuration
                HeadNum = -1;
                scanDPI = -1;

                // Image dimensions.  This does not reflect the actual data as it is laid out
                Width = Height = 0;

                // Media content channel definition
                ChanDef = null;

                // Image space - this is the raw data that is read back from the scanner
                RawHeadData = null;  // Do not inline - This breaks the MainForm MVP pattern.
                RawHistogramDirty = true; // Don't touch this - it is managed by MainForm.cs
            }

            // This function allcoates a new stream to hold scanner data. You indicate the channel Types
            //  that you are interested in along with bit depth.  Note that all values are zeroed out.
            public void Allocate(byte Chan1, byte Chan2, byte Chan3, byte Chan4, byte sig, short Ht, short Wd)
            {
                RawHeadData = null;

                ChanDef = null;
                ChanDef = new byte[4];

                bitsSig = sig;
                // For example, 12 bits gives 4095.
                bitsMaxVal = Math.Pow(2, bitsSig) - 1;
                Height = Ht;
                Width = Wd;
                numChansAllocated = 0;
                ChanDef[0] = Chan1;
                if (Chan1 > 0)
                   numChansAllocated++;
                ChanDef[1] = Chan2;
                if (Chan2 > 0)
                    numChansAllocated++;
                ChanDef[2] = Chan3;
                if (Chan3 > 0)
                    numChansAllocated++;
                ChanDef[3] = Chan4;
                if (Chan4 > 0)
                    numChansAllocated++;
                // This is the packed size in bytes, not the size of RawHeadData, which holds one
                // ushort per sample. Multiplying in long before dividing by 8 keeps sub-byte
                // depths and avoids int overflow. Example: 1000 × 2000 × 12 / 8 × 3 channels =
                // 9000000.
                rawDataSize = (long)Height * Width * bitsSig / 8 * numChansAllocated;

                // Indexed [column, row, channel]. The third index counts only nonzero channels,
                // while ChanDef keeps all four entries in their given positions.
                RawHeadData = new ushort[Width, Height, numChansAllocated];
                RawHistogramDirty = true;

                // Clear scanner info
                StreamName = "None";
                HeadNum = -1;
                scanDPI = -1;
            }

            public Boolean AllocateAdditionalChannel(byte NewChan)
            {
                // Do not allow more than 4 chanels

                if (numChansAllocated == 4)
                    return false;

                // This requires a prior Allocate, which creates ChanDef. The new channel goes at
                // index numChansAllocated and starts at 0; existing samples are copied across.
                ushort[,,] NewRawHeadData = new ushort[Width, Height, numChansAllocated + 1];

                // Copy the existing array onto the new one
                for (int c = 0; c < numChansAllocated; c++)
                {
                    for (int col = 0; col < Width; col++)
                    {
                        for (int row = 0; row < Height; row++)
                        {
                            NewRawHeadData[col, row, c] = RawHeadData[col, row, c];
                        }
                    }
                }

                // Extend it to the right, and then assign the new array to the member variabel
                RawHeadData = NewRawHeadData;
                ChanDef[numChansAllocated] = NewChan;
                numChansAllocated++;

                // Update raw data count
                rawDataSize = (long)Height * Width * bitsSig / 8 * numChansAllocated;

                return true;
            }

            // This returns resolution in units of DPI (Dots per inch)
            public int ActualXDPI()
            {
                // Above 8 bits, the X resolution is 600 for DPI code 3 and 300 for every other
                // code, including -1. Otherwise it is the nominal value from ScanDPI.
                if (bitsSig > 8)
                {
                    if (scanDPI == 3)
                        return 600;
                    else
                        return 300;
                }
                else
                {
                    return ScanDPI(scanDPI);
                }
            }
            // This returns resolution in units of DPI (Dots per inch)
            public int ActualYDPI()
            {
                // Above 8 bits, code 0 reads as 240 in Y instead of 200. Example: 12-bit data at
                // code 0 gives 300 × 240.
                if (bitsSig > 8 && scanDPI == 0)
                {
                    return 240;
                }
                else
                {
                    return ScanDPI(scanDPI);
                }
            }

            public int ScanDPI(int iDPI)
            {
                switch (iDPI)
                {
                    case 0: return 200;
                    case 1: return 240;
                    case 2: return 300;
                    case 3: return 600;
                }
                // Unknown codes, including the unset -1, give -1.
                return -1;
            }
            public string ChanName(int iChan)
            {
                // ChanDef is null when the stream has never been allocated.
                if (ChanDef == null)
                    return "__";
                if (iChan > numChansAllocated)
                    return "Invalid";

                // These numbers must match head/firmware designation
                switch (ChanDef[iChan])
                {
                    case _ImageChanRed:
                        return "Red";
                    case _ImageChanGreen:
                        return "Green";
                    case _ImageChanBlue:
                        return "Blue";
                    case _ImageChanIR:
                        return "IR";
                    case _ImageChanWhite:
                        return "White";
                    case _ImageChanNone:
                        return "None";
                    default:
                        return "Unknown";
                }
            }

            public string HeadName(int iHeadNumber)
            {
                switch (iHeadNumber)
                {
                    case -1: return "Undefined";
                    case 0: return "Top";
                    case 1: return "Bottom";
                    default: return "INVALID";
                }
            }

            public string ScanDPIName(int iScanDPI)
            {
                switch (iScanDPI)
                {
                    case -1: return "Undefined";
                    case 0: return "200DPI";
                    case 1: return "240DPI";
                    case 2: return "300DPI";
                    case 3: return "600DPI";
                    default: return "INVALID";
                }
            }

            // Copy the Raw Data from Src to this stream.  Returns false if any data can't be found.
            public Boolean CopyRawDataFrom(ref StreamData Src)
            {
                // Allocate runs first because it sets dimensions, ChanDef and size but also clears
                // name, head and DPI, which are therefore copied after it. Src must already be
                // allocated, since its ChanDef is read.
                Allocate(Src.ChanDef[0],Src.ChanDef[1],Src.ChanDef[2],Src.ChanDef[3],Src.bitsSig,Src.Height,Src.Width);
                HeadNum = Src.HeadNum;
                StreamName = Src.StreamName;
                scanDPI = Src.scanDPI;
                // The elements are value types, so the cloned array is independent of Src. It
                // replaces the zeroed array Allocate made.
                RawHeadData = (ushort[,,])Src.RawHeadData.Clone();
                return true;
            }
        }


        /// <summary>
        /// The zoom factors are in ascending order; 1.00 (no zoom) is at index 9.
        /// </summary>
        static double[] _fZoomVals = { 0.10, 0.20, 0.30, 0.40, 0.50, 0.60, 0.70, 0.80, 0.90, 1.00, 1.50, 2.00, 3.00, 4.00, 5.00, 10.00, 15.00, 20.00, 30.00, 40.00, 50.00 }; //max is 50X

        // Bunch of data for 25 streams
        //   StreamData 0 is the latest, most recently read image from the scanner.  
        //   StreamData[1..24] is a cached set of the last 24 images
        //   CurrentStreamData is the image that you are currently looking at.
	    static StreamData[] _ScannerStreamData = new StreamData[25];  
	    /// <summary>
	    /// Static initializers run in textual order, so the array exists here. But its 25 elements
	    /// are null, so this reference starts out null.
	    /// </summary>
	    public static StreamData _CurrentStreamData = _ScannerStreamData[0];

        //  We keep track of the most recently loaded parameters.
        public static PhxNormalizationData _PhxNormData = new PhxNormalizationData();
        public static AuroraNormData _AuroraNormData = new AuroraNormData();
        public static CalibrationData _CalibrationData = new CalibrationData();

        static string _LoadedFileNameBase = "";



        // Calibration data.
        //    Do not inline this class!  This would break the MainForm MVP pattern where
        //        normalization data is really part of the model.  If this were inline,
        //        then some pretty substantial restructuring would break the MVP pattern.
        public class CalibrationData
        {

            const double DPI = 239.765;
            const int ReadLevelCount = 256;
            const int Spacing166Count = 47;
            const int Spacing200Count = 40;
            const int DefaultThickness = 644;

            public CalibrationData ShallowCopy()
            {
                // MemberwiseClone copies references, so the clone shares every map and table with
                // this instance.
                return (CalibrationData)this.MemberwiseClone();
            }

            public CalibrationData DeepCopy()
            { return System.ObjectExtensions.Copy(this); }

            // Construct the identity calibration
            public CalibrationData()
            {
                ResetToIdentity();
            }

            // OMR read values
            char[] OMRReadValues = { 'F', 'E', 'D', 'C', 'B', 'A', '9', '8', '7', '6', '5', '4', '3', '2', '1', '0' };
            uint[] ColorIdentifier = { 0x10, 0x20 };

            // Header
            byte[] HeaderPhx = { (byte)'S', (byte)'T', (byte)'L', (byte)'F', (byte)0x01, (byte)0x0e, (byte)0x02, (byte)0x02 };
            byte[] Header1500c = { (byte)'S', (byte)'T', (byte)'L', (byte)'F', (byte)0x01, (byte)0x08, (byte)0x02, (byte)0x02 };

            bool _CalibrationIsIdentity;
            public bool IsCalibrationIdentity
            {
                get
                {
                    // Reading the flag when the maps were never allocated allocates them, which
                    // also resets them to identity.
                    if (ReadLevelMap == null) Allocate();
                    return _CalibrationIsIdentity;
                }
            }

            uint _SheetThickness;       // In uInches
            public uint SheetThickness  // In uInches. Acessors ensure that it is never set to 0 (uses DefaultThickness instead)
            {
                get
                {
                    return _SheetThickness;
                }
                set
                {
                    // The field is unsigned, so only 0 takes this branch. A thickness of 0 read
                    // from a file becomes 644.
                    if (value <= 0) _SheetThickness = DefaultThickness; // DefaultThickness for 20# ledger
                    else _SheetThickness = value;
                }
            }

            // 1: Read Level Maps
            char[,,] ReadLevelMap = null; // [2] [2] [ReadLevelCount]

            // 2: Bubble Position Maps
            Point[,] BubblePositions166 = null; // [2] [Spacing166Count]
            Point[,] BubblePositions200 = null; // [2] [Spacing200Count]

            // Load default identity calibration values
            public void ResetToIdentity()
            {
                // 0: Sheet thickness
                SheetThickness = DefaultThickness;

                // 1: Read Level Maps
                Allocate();

            }

            // Allocates calibration space
            void Allocate()
            {
                // Reinit the color IDs (Loading changes it)
                ColorIdentifier[0] = 0x10;
                ColorIdentifier[1] = 0x20;
                ReadLevelMap = new char[2,2,ReadLevelCount];

                // 2: Bubble Position Maps
                BubblePositions166 = new Point[2, Spacing166Count];
                BubblePositions200 = new Point[2, Spacing200Count];

                // Top Head vs Bottom Head
                for (int Head = 0; Head < 2; Head++)
                {
                    // In the identity map every 16 consecutive levels share one value, from 'F' at
                    // levels 0..15 down to '0' at 240..255. It is the same for both heads and both
                    // second indices.
                    int c = 0;
                    for (int i = 0; i < ReadLevelCount; i++)
                    {
                        ReadLevelMap[Head, 0, i] = OMRReadValues[c];
                        ReadLevelMap[Head, 1, i] = OMRReadValues[c];
                        if ((i+1) % 16 == 0)// Increment read value every 16 ReadLevelCounts
                            c++;
                    }
                }
                // Bubble positions are X offsets in pixels at 239.765 DPI. Y is always 0, and the
                // second row is the first row negated. The 166 table starts at round(23.9765) =
                // 24, then steps by 1/6 inch from a base of 23, so the second entry is 23 +
                // round(39.96) = 63.
                double temp166 = 23.976500000000005;
                int space166 = (int)Math.Round(temp166);
                for (int i = 0; i < Spacing166Count; i++)
                {
                    BubblePositions166[0, i].X = space166;
                    BubblePositions166[0, i].Y = 0;
                    BubblePositions166[1, i].X = -space166;
                    BubblePositions166[1, i].Y = 0;
                    space166 = (int)temp166 + (int)Math.Round(((double)(i + 1) / 6) * DPI);
                }
                // The 200 table starts at 33 and steps by 1/5 inch, so the second entry is 33 +
                // round(47.953) = 81.
                double temp200 = 33.4472175;
                int space200 = (int)temp200;
                for (int i = 0; i < Spacing200Count; i++)
                {
                    BubblePositions200[0, i].X = space200;
                    BubblePositions200[0, i].Y = 0;
                    BubblePositions200[1, i].X = -space200;
                    BubblePositions200[1, i].Y = 0;
                    space200 = (int)temp200 + (int)Math.Round(((double)(i + 1) / 5) * DPI);
                }
                _CalibrationIsIdentity = true;
            }

            /// <summary>
            /// Color is 1-based (1 or 2) because it indexes at Color − 1, while Head is 0-based.
            /// The maps must already be allocated, which the constructor does. The identity flag is
            /// not changed here.
            /// </summary>
            public void ComputeReadLevelMapping(int Color, int Head, int WhiteLevel, int BlackLevel)
            {
                int[] ReadLevels = new int[16]; // 16 read vals
                // The 256 input levels are split into 16 bands. Band 0 covers the 256 − WhiteLevel
                // levels from WhiteLevel up, and band 15 covers the BlackLevel + 1 levels from 0
                // to BlackLevel. The bands sum to exactly 256 only while WhiteLevel ≤ 256 and
                // BlackLevel < WhiteLevel; otherwise some band sizes go negative.
                ReadLevels[0] = ReadLevelCount - WhiteLevel;
                ReadLevels[15] = BlackLevel + 1;
                int HalfLevels = ReadLevelCount - (ReadLevels[0] + ReadLevels[15]);
                // The middle levels are split in two, with the upper half going to bands 1..6 and
                // the lower half to bands 7..14. Math.Round rounds a .5 to the even number.
                // Example: WhiteLevel 200 and BlackLevel 40 give bands 0 and 15 of 56 and 41,
                // leaving 159 middle levels: 80 upper (79.5 rounds to 80) and 79 lower.
                int UpperLevels = (int)Math.Round((double)HalfLevels / 2);
                int LowerLevels = HalfLevels - UpperLevels;
                int numrgs = (UpperLevels / 6);
                int rem = UpperLevels - numrgs * 6;

                // Leftover levels go to the highest-numbered bands first. With 80 upper levels,
                // bands 1..4 get 13 each and bands 6 and 5 get 14.
                for (int i = (6); i > 0; i--)
                {
                    ReadLevels[i] = numrgs;
                    if (rem > 0)
                    {
                        ReadLevels[i]++;
                        rem--;
                    }
                }

                numrgs = LowerLevels / 8;
                rem = LowerLevels - numrgs * 8;

                // Here leftover levels go to the lowest-numbered bands first. With 79 lower
                // levels, bands 7..13 get 10 each and band 14 gets 9.
                for (int i = 7; i <= 14; i++)
                {
                    ReadLevels[i] = numrgs;
                    if (rem > 0)
                    {
                        ReadLevels[i]++;
                        rem--;
                    }
                }
                // Color and Head appears to indicate which index to input read values at (color typically 0)
                int c = 0;
                // The map is filled from level 0 upward starting with band 15, so 'F' covers
                // levels 0..BlackLevel and '0' covers WhiteLevel..255.
                for (int i = 0; i <= 15; i++)
                {
                    for (int count = 0; count < ReadLevels[15 - i]; count++)
                    {
                        ReadLevelMap[Color - 1, Head, c] = OMRReadValues[i];
                        c++;
                    }
                }

            }
            private void WriteMap(System.IO.BinaryWriter writer, int Color, char[,,] Map, int MapCount)
            {
                for (int Head = 0; Head < 2; Head++)
				{
					// BinaryWriter uses UTF-8 by default, so each ASCII map character takes one
					// byte. ReadChar in Load must decode with the same encoding.
					for (int i = 0; i < MapCount; i++)
						writer.Write(Map[Color, Head, i]);
				}
            }
            void WriteBubblePositions(System.IO.BinaryWriter writer, Point[,] BubblePositions, int SpacingCount)
            {
				for (int Head = 0; Head < 2; Head++)
				{
					for (int i = 0; i < SpacingCount; i++)
						writer.Write(BubblePositions[Head, i].X);
				}
				for (int Head = 0; Head < 2; Head++)
				{
					for (int i = 0; i < SpacingCount; i++)
						writer.Write(BubblePositions[Head, i].Y);
				}
			}

            public bool Save(string fileName, Boolean bNoErrorDisplay = false)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));	// Create a directory in case task has never been run
                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Open(fileName, System.IO.FileMode.Create)))
                    {
                        // The file layout is an 8-byte header, a uint thickness, then for each
                        // color a uint identifier, 2 × 256 one-byte map characters and both bubble
                        // tables (X values for both heads, then Y values). That is 3828 bytes in
                        // all. Save always writes the HeaderPhx signature.
                        writer.Write(HeaderPhx);
                        writer.Write(SheetThickness);
                    
                        for (int color = 0; color <= 1; color++)
                        {
                            writer.Write(ColorIdentifier[color]);
                            WriteMap(writer, color, ReadLevelMap, ReadLevelCount);
                            // The bubble tables have no color index, so the same values are
                            // written in both color blocks. On Load, the second block's values are
                            // the ones that remain.
                            WriteBubblePositions(writer, BubblePositions166, Spacing166Count);
                            WriteBubblePositions(writer, BubblePositions200, Spacing200Count);
                        }                       
                    }
                }
                catch (Exception e)
                {
                    if (!bNoErrorDisplay)
                        MessageBox.Show("An error occurred writing the calibration file" + fileName + "\r\n" + e.Message + " Please ensure you have specified a valid path.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }

            void LoadReadLevelMap(System.IO.BinaryReader reader, int Color, char[,,] Map, int MapCount)
            {
                for (int head = 0; head < 2; head++)
                {
                    for (int Count = 0; Count < MapCount; Count++)
                    {
                        Map[Color, head, Count] = reader.ReadChar();
                    }
                }
            }
            void LoadBubblePositions(System.IO.BinaryReader reader, Point[,] BubblePositions, int SpacingCount)
            {
				for (int head = 0; head < 2; head++)
				{
					for (int i = 0; i < SpacingCount; i++) // load X first
						BubblePositions[head, i].X = reader.ReadInt32();
				}

				for (int head = 0; head < 2; head++)
				{
					for (int i = 0; i < SpacingCount; i++)
						BubblePositions[head, i].Y = reader.ReadInt32();
				}
			}

            public Boolean ByteCompare(ref byte[] ByteAr1, ref byte[] ByteAr2)
            {
                if (ByteAr1.Length != ByteAr2.Length)
                    return false;

                for (int i = 0; i < ByteAr1.Length; i++)
                {
                    if (ByteAr1[i] != ByteAr2[i])
                        return false;
                }

                return true;
            }
            
            public bool Load(string fileName, Boolean bNoErrorDisplay = false)
            {
                try
                {

                    // Try to load the file
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(fileName, System.IO.FileMode.Open)))
                    {

                        // Check the header of the file - Support Color only if it is a 1500c
                        byte[] tempBytes = reader.ReadBytes(HeaderPhx.Length);

                        // Either signature is accepted; the two differ only in the sixth byte. A
                        // short file yields fewer bytes, fails the compare and throws into the
                        // reset path below.
                        if (!ByteCompare(ref tempBytes,ref HeaderPhx) && !ByteCompare(ref tempBytes, ref Header1500c))
                        {
                            throw (new Exception("Calibration file header mismatch"));
                        }
                
                        // Sheet thickness
                        SheetThickness = reader.ReadUInt32();
                    
                        // Read Level Maps (some of it)
                        for (int color = 0; color <= 1; color++)
                        {
                            ColorIdentifier[color] = reader.ReadUInt32();
                            LoadReadLevelMap(reader, color, ReadLevelMap, ReadLevelCount);
                            LoadBubblePositions(reader, BubblePositions166, Spacing166Count);
                            LoadBubblePositions(reader, BubblePositions200, Spacing200Count);
                        }

                        // Only a complete read reaches this line, so a partial load never leaves
                        // the flag cleared.
                        _CalibrationIsIdentity = false;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    if (!bNoErrorDisplay)
                        MessageBox.Show("An error occurred reading the calibration file " + fileName + "\r\n" + e.Message + " Please ensure you are loading from a valid path.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any failure, including a file cut short partway through, discards what was
                    // read. The whole calibration, thickness included, returns to identity.
                    ResetToIdentity();
                    return false;
                }
            }
        }
        // Normalization data for PhX
        //    Do not inline this class!  This would break the MainForm MVP pattern where
        //        normalization data is really part of the model.  If this were inline,
        //        then some pretty substantial restructuring would break the MVP pattern.
        public class PhxIntermediateNormData
        {
            // PHX Defines
            const int TapSize600DPI  = 864;         // There is always one extra "edge" pixel at either end - real size is 860
            const int NumTaps        = 6;           // This is the number of EEPROM files that are required to save per-column calibration
            /// <summary>
            /// 6 taps × 864 columns = 5184.
            /// </summary>
            const int ColsPerHead600DPI = TapSize600DPI * NumTaps;   // 5184 - number of columns in a normalized channel image

            // These data items represent the per-column calibration values only (process pass normalization)
            public int[,,] Offsets; // use [Head 0..1], [ColsPerHead600DPI], [4]
            public int[,,] IMGGains; // use [Head 0..1], [ColsPerHead600DPI], [4]
            public int[,,] OMRGains; // use [Head 0..1], [ColsPerHead600DPI], [4]

            public int ChannelCount;
            public int[] ChanDesc;

            public void Allocate()
            {
                // Allocate a maximal (600 DPI) table.
                Offsets = new int[2, ColsPerHead600DPI, 4];
                IMGGains = new int[2, ColsPerHead600DPI, 4];
                OMRGains = new int[2, ColsPerHead600DPI, 4];
                ChanDesc = new int[4];
            }

            // Initialize dependent data
            public void Reset()
            {
                Allocate();

                for (int i = 0; i < 4; i++)
                    ChanDesc[i] = -1;
                ChannelCount = 0;


            }

            // Set up parameters based on an input image
            public void InitFromImage(ref StreamData Img)
            {
                // An empty image leaves the existing tables untouched. Otherwise Reset clears
                // every offset and gain to 0.
                if (Img.Width == 0 || Img.numChansAllocated == 0)
                    return;

                // Redo the normalization table
                Reset();

                // Number of channels and their definitions are pulled from the image
                for (int c = 0; c < Img.numChansAllocated; c++)
                {
                    // Stream channel codes (1 Red, 2 Green, 3 Blue, 4 IR, 5 White) are renumbered
                    // to the table index order used by ColumnChanDesc: 0 IR, 1 Red, 2 Green, 3
                    // Blue, 4 White.
                    switch (Img.ChanDef[c])
                    {
                        case _ImageChanIR:
                            
                            ChanDesc[c] = 0;
                            ChannelCount++;
                            break;
                        case _ImageChanRed:
                        
                            ChanDesc[c] = 1;
                            ChannelCount++;
                            break;
                        case _ImageChanGreen:
                            
                            ChanDesc[c] = 2;
                            ChannelCount++;
                            break;
                        case _ImageChanBlue:
                            
                            ChanDesc[c] = 3;
                            ChannelCount++;
                            break;
                        case _ImageChanWhite:

                            ChanDesc[c] = 4;
                            ChannelCount++;
                            break;
                        default:
                            // Code 0 and unknown codes get -1 and are not counted, so ChannelCount
                            // can be less than numChansAllocated.
                            ChanDesc[c] = -1;
                            break;


                    }

                }

            }

        }
        public class PhxNormalizationData
        {
            private byte[] Header = { (byte)'P', (byte)'H', (byte)'X', (byte)'N', 0x02 };

            // PHX Defines
            const int TapSize300DPI = 432;         // There is always one extra "edge" pixel at either end - real size is 430
            const int TapSize600DPI = 864;         // There is always one extra "edge" pixel at either end - real size is 860

            const int NumTaps = 6;           // This is the number of EEPROM files that are required to save per-column calibration
            const int ColsPerHead300DPI = TapSize300DPI * NumTaps;   // 2592 - number of columns in a normalized channel image
            const int ColsPerHead600DPI = TapSize600DPI * NumTaps;   // 5184 - number of columns in a normalized channel image

            /// <summary>
            /// The 56 modes are 2 OMR modes × 7 IMG slots × 4 resolutions, numbered by the mapping
            /// functions below.
            /// </summary>
            const int TotalModes = 56;

            // These are the "global params", they are the values that we configure, so we'll send these to all modes
            public int[,] iHeadVref; // use [ModeNumber (0..55)], [Color 0..1]
            public int[,,] iHeadOffset; // use [ModeNumber (0..55)], [Color 0..1], [Tap 0..5]    // Color and Head only specified in Aurora
            public int[,,] iHeadGain; // use [ModeNumber (0..55)], [Color 0..1], [Tap 0..5]    // Color and Head only specified in Aurora
            public int[,,] iRelativePwrFactorChan; // use [ModeNumber (0..55)], [Color 0..1], [0..3]        // Color and Head only specified in Aurora
            public int[,,] iRelativePwrFactor; // use [ModeNumber (0..55)], [Color 0..1], [0..3]        // Color and Head only specified in Aurora
            public int[,] iLEDCurrent; // use [ModeNumber (0..55)], [Color 0..1]

            // Per-Column (Tap EEPROM) Params
            public int[] TableSize; // use [ModeNumber (0..55)]

            // These arrays allow a maximum size (600 Dpi)
            public int[,,,] ColumnOffset; // use [ModeNumber (0..55)], [Color 0..1], [2592 (ColsPerHead300DPI) or 5184 (ColsPerHead600DPI)], [0..3]    // Color and Head? only specified in Aurora
            public int[,,,] ColumnGain; // use [ModeNumber (0..55)], [Color 0..1], [2592 (ColsPerHead300DPI) or 5184 (ColsPerHead600DPI)], [0..3]    // Color and Head? only specified in Aurora

            public void Reset()
            {
                Allocate();
                

            }

            public bool bPerPixelCalIsIdentity = true;
            public Boolean IsCalIdentity()
            {
                if (ColumnOffset == null)
                {
                    Allocate();
                }
                return bPerPixelCalIsIdentity;
            }

            public void Allocate()
            {
                // allocate first to avoid psb of accessing before initialized
                iHeadVref = new int[TotalModes, 2];
                iHeadOffset = new int[TotalModes, 2, 6];
                iHeadGain = new int[TotalModes, 2, 6];
                iRelativePwrFactor = new int[TotalModes, 2, 4];
                iRelativePwrFactorChan = new int[TotalModes, 2, 4];
                iLEDCurrent = new int[TotalModes, 2];

                // Initialize to identity (process pass normalization)
                for (int Mode = 0; Mode < TotalModes; Mode++)
                {
                    // Every number from 0 to 55 is valid, so this mapping always succeeds.
                    int OMRMode = 0;
                    int IMGMode = 0;
                    int Resolution = 0;

                    MapModeNumberToModeSettings(Mode, ref OMRMode, ref IMGMode, ref Resolution);

                    for (int color = 0; color < 2; color++)
                    {
                        iHeadVref[Mode, color] = 17;

                        // Clear the relative power params.
                        for (int j = 0; j < 4; j++)
                            iRelativePwrFactorChan[Mode, color, j] = 0;

                        // Change the contents of the relative power factors based on the image and whether we are in OMR mode.
                        //    LED numbers: 1 IR, 2 Red, 3 Green, 4 Blue, 5..7 White fractions (see LEDDesc)
                        int ChanCount = 0;

                        // The first LED is always the OMR light: 1 (IR) for OMR mode 1, otherwise
                        // 2 (Red).
                        if (OMRMode == 1)
                            iRelativePwrFactorChan[Mode, color, ChanCount++] = 1;
                        else
                            iRelativePwrFactorChan[Mode, color, ChanCount++] = 2;

                        // IMG modes append further LEDs, skipping any LED the OMR light already
                        // covers. IMG 1 adds IR only with OMR 2, and IMG 2 adds Red only with OMR
                        // 1. At most four entries result: OMR 1 with IMG 6 gives 1, 2, 3, 4, and
                        // IMG 5 gives the OMR LED followed by 5, 6, 7.
                        switch (IMGMode)
                        {
                            case 1:
                                if (OMRMode == 2)
                                    iRelativePwrFactorChan[Mode, color, ChanCount++] = 1;
                                break;
                            case 2:
                                if (OMRMode == 1)
                                    iRelativePwrFactorChan[Mode, color, ChanCount++] = 2;
                                break;
                            case 3:
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 3;
                                break;
                            case 4:
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 4;
                                break;
                            case 5: // W
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 5;
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 6;
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 7;
                                break;
                            case 6:
                                if (OMRMode == 1)
                                    iRelativePwrFactorChan[Mode, color, ChanCount++] = 2;
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 3;
                                iRelativePwrFactorChan[Mode, color, ChanCount++] = 4;
                                break;
                            default:
                                break;

                        }
                        // Now that we know what channels are active, setup the power factors.
                        for (int j = 0; j < 4; j++)
                        {
                            // Active LEDs get 255 and unused slots get -1. Unused LED numbers stay
                            // 0, which LEDDesc shows as "None".
                            if (j < ChanCount)
                            {
                                iRelativePwrFactor[Mode, color, j] = 255;
                            }
                            else
                            {
                                iRelativePwrFactor[Mode, color, j] = -1;
                            }
                        }

                        // Initialize tap normalization to identity
                        for (int Tap = 0; Tap < 6; Tap++)
                        {
                            iHeadOffset[Mode, color, Tap] = 128;
                            iHeadGain[Mode, color, Tap] = 0x6;
                        }
                    }
                    iLEDCurrent[Mode, 0] = 25;
                    iLEDCurrent[Mode, 1] = 50;
                }



                // Allocate max size for the added "per-pixel-normalization" dynamic vectors (only used for process normalization).
                ColumnOffset = new int[TotalModes, 2, ColsPerHead600DPI, 4]; //600DPI offsets
                ColumnGain = new int[TotalModes, 2, ColsPerHead600DPI, 4];  //600DPI gains

                TableSize = new int[TotalModes];

                for (int Mode = 0; Mode < TotalModes; Mode++)
                {
                    // Resolution index 3 is the high resolution 600 DPI.
                    TableSize[Mode] = (Mode % 4) > 2 ? ColsPerHead600DPI : ColsPerHead300DPI;

                    // Initialize normalization (process pass normalization) to identity
                    for (int Side = 0; Side < 2; Side++)
                    {
                        // Only the first TableSize columns are set to identity (offset 0, gain
                        // 1000). In 300 DPI modes the columns past that point keep 0 for both
                        // offset and gain.
                        for (int Col = 0; Col < TableSize[Mode]; Col++)
                        {
                            for (int Chan = 0; Chan < 4; Chan++)
                            {
                                ColumnOffset[Mode, Side, Col, Chan] = 0;
                                ColumnGain[Mode, Side, Col, Chan] = 1000;
                            }
                        }
                    }
                }


                bPerPixelCalIsIdentity = true;
            }

            // Converts OMR mode, IMG mode and resolution to a mode number from 0..55
            public int MapModeSettingsToModeNumber(int iOMRMode, int iIMGMode, int iResolution)
            {
                if (iOMRMode < 1 || iOMRMode > 2)
                    return -1;
                if (iIMGMode < 0 || iIMGMode > 6)
                    return -1;
                if (iResolution < 0 || iResolution > 3)
                    return -1;

                iOMRMode--;
                if (iIMGMode == 6)
                    iIMGMode = 5;
                else if (iIMGMode == 5)
                    iIMGMode = 6;
                // The mode number is IMG slot × 4 + (OMR mode − 1) × 28 + resolution, giving
                // 0..55. IMG modes 5 and 6 swap slots first. Example: OMR 2, IMG 3, resolution 1
                // gives 3 × 4 + 28 + 1 = 41, and IMG 6 with OMR 1 at resolution 0 lands at 20.
                return iIMGMode * 4 + iOMRMode * 28 + iResolution;
            }

            public bool MapModeNumberToModeSettings(int iModeNum, ref int iOMRMode, ref int iIMGMode, ref int iResMode)
            {
                if (iModeNum < 0 || iModeNum > 55)
                    return false;
                // This is the inverse of MapModeSettingsToModeNumber, with the same 5/6 swap, so a
                // round trip returns the original settings. Example: 41 gives resolution 1, OMR
                // (40 / 28) + 1 = 2 and IMG (40 − 28) / 4 = 3.
                iResMode = iModeNum % 4;
                iOMRMode = ((iModeNum - iResMode) / 28) + 1;
                iIMGMode = (iModeNum - iResMode - 28 * (iOMRMode - 1)) / 4;

                if (iIMGMode == 6)
                    iIMGMode = 5;
                else if (iIMGMode == 5)
                    iIMGMode = 6;
                return true;
            }

            /// <summary>
            /// Returns the channel index from 0 (IR) to 4 (White), or -1 for None or an
            /// out-of-range argument.
            /// </summary>
            public int ColumnChanType(int iModeNum, int iChan)
            {
                int iRetChanIdx = -1;
                ColumnChanDesc(iModeNum, iChan, ref iRetChanIdx);
                return iRetChanIdx;
            }

            public string ColumnChanDesc(int iModeNum, int iChan, ref int iRetChanIdx)
            {
                // Channel indices: 0 IR, 1 Red, 2 Green, 3 Blue, 4 White
                int[] ImgModeChanMap = { -1, -1, -1, 0,    -1, -1, 1,  -1, -1, 2, -1, -1, 3,
                                          -1, -1, 1, 2, 3, 4, -1, -1 };

                iRetChanIdx = -1;

                if (iModeNum < 0 || iModeNum > 55)
                    return "";
                if (iChan < 0 || iChan > 3)
                    return "";

                int iResMode = iModeNum % 4;
                int iOMRMode = ((iModeNum - iResMode) / 28) + 1;
                int iImgMode = (iModeNum - iResMode - 28 * (iOMRMode - 1)) / 4;

                // Channel 0 is always the OMR channel: IR when OMR mode is 1 and Red when it is 2.
                // It never reports None.
                if (iChan == 0)
                {
                    if (iOMRMode == 1)
                    {
                        iRetChanIdx = 0;
                        return "IR";
                    }
                    else
                    {
                        iRetChanIdx = 1;
                        return "Red";
                    }
                }
                switch (ImgModeChanMap[iImgMode * 3 + iChan - 1])
                {
                    case 0:
                        iRetChanIdx = 0;
                        return "IR";
                    case 1:
                        iRetChanIdx = 1;
                        return "Red";
                    case 2:
                        iRetChanIdx = 2;
                        return "Green";
                   case 3:
                        iRetChanIdx = 3;
                        return "Blue";
                    case 4:
                        iRetChanIdx = 4;
                        return "White";
                    default:
                        return "None";
                }
            }

            public string LEDDesc(int iModeNum, int iChanIndex)
            {
                // Make sure these align with their respective definitions
                string[] ChanNames = { "None", "IR", "Red", "Green", "Blue", "W-RedFrac", "W-GrnFrac", "W-BluFrac" };


                if (iModeNum < 0 || iModeNum > 55)
                    return "";
                if (iChanIndex < 0 || iChanIndex > 7)
                    return "";

                // Names come from the color 0 entries only. The LED number stored in the slot
                // indexes ChanNames, from 0 (None) through 7 (W-BluFrac).
                return ChanNames[iRelativePwrFactorChan[iModeNum, 0, iChanIndex]];
            }

            public Boolean Save(string fileName, Boolean bNoErrorDisplay = false)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));	// Create a directory in case task has never been run

                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Open(fileName, System.IO.FileMode.Create)))
                    {
                        // The file has a fixed size because every mode writes all 5184 columns
                        // whatever its TableSize. Per mode that is 168 bytes of per-color values,
                        // 8 bytes of LED current, 4 bytes of table size and 2 × 5184 × 4 × 8 =
                        // 331776 bytes of column data. So 56 modes plus the 5-byte header total
                        // 18589541 bytes.
                        writer.Write(Header);

                        // Write the 56 modes worth of normalization data
                        for (int Mode = 0; Mode < TotalModes; Mode++)
                        {

                            // These are the "global params", they are the values that we configure, so we'll send these to all modes
                            // All 56 modes, iHeadVref is per color
                            for (int color = 0; color < 2; color++)
                            {
                                writer.Write(iHeadVref[Mode, color]);
                                // Per color (these are used as input on the PHX hardware)
                                for (int Tap = 0; Tap < 6; Tap++)
                                {
                                    writer.Write(iHeadOffset[Mode, color, Tap]);
                                    writer.Write(iHeadGain[Mode, color, Tap]);
                                }
                                for (int Chan = 0; Chan < 4; Chan++)
                                {
                                    writer.Write(iRelativePwrFactorChan[Mode, color, Chan]);
                                    writer.Write(iRelativePwrFactor[Mode, color, Chan]);
                                }
                            }

                            // Set the LED current
                            for (int color = 0; color < 2; color++)
                                writer.Write(iLEDCurrent[Mode, color]);

                            // Write a table size and the corresponding per-column data
                            writer.Write(TableSize[Mode]);

                            // These arrays allow a maximum size (600 Dpi)
                            for (int Side = 0; Side < 2; Side++)
                            {
                                for (int Col = 0; Col < ColsPerHead600DPI; Col++) // These are sized to 600DPI
                                {
                                    for (int Chan = 0; Chan < 4; Chan++)
                                    {
                                        writer.Write(ColumnOffset[Mode, Side, Col, Chan]);
                                        writer.Write(ColumnGain[Mode, Side, Col, Chan]);

                                    }
                                }
                            }
                        } // Mode

                    }
                }

                catch (Exception e)
                {
                    if (!bNoErrorDisplay)
                        MessageBox.Show("An error occurred writing the calibration file" + fileName + "\r\n" + e.Message + " Please ensure you have specified a valid path.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }

            public Boolean Load(string fileName, Boolean bNoErrorDisplay = false)
            {

                try
                {
                    // Try to load the file
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(fileName, System.IO.FileMode.Open)))
                    {
                        // Check the header of the file
                        byte[] tempBytes;

                        // Load fills the existing arrays in place, so they must be allocated
                        // before it is called. ReadBytes returns fewer than 5 bytes on a short
                        // file, and indexing past them throws into the catch below.
                        tempBytes = reader.ReadBytes(5);

                        for (int i = 0; i < 5; i++)
                            if (tempBytes[i] != Header[i])
                                throw (new Exception("Bad header in normalization file."));

                        // Read the 56 modes worth of normalization data
                        for (int Mode = 0; Mode < TotalModes; Mode++)
                        {

                            // These are the "global params", they are the values that we configure, so we'll send these to all modes
                            // All 56 modes, iHeadVref is per color
                            for (int color = 0; color < 2; color++)
                            {
                                iHeadVref[Mode, color] = reader.ReadInt32();
                                // Per color (these are used as input on the PHX hardware)
                                for (int Tap = 0; Tap < 6; Tap++)
                                {
                                    iHeadOffset[Mode, color, Tap] = reader.ReadInt32();
                                    iHeadGain[Mode, color, Tap] = reader.ReadInt32();
                                }
                                for (int Chan = 0; Chan < 4; Chan++)
                                {
                                    iRelativePwrFactorChan[Mode, color, Chan] = reader.ReadInt32();
                                    iRelativePwrFactor[Mode, color, Chan] = reader.ReadInt32();

                                }
                            }

                            // Set the LED currents
                            for (int color = 0; color < 2; color++)
                                iLEDCurrent[Mode, color] = reader.ReadInt32();


                            // Read a table size and the corresponding per-column data
                            TableSize[Mode] = reader.ReadInt32();

                            // These arrays allow a maximum size (600 Dpi)
                            for (int Side = 0; Side < 2; Side++)
                            {
                                for (int Col = 0; Col < ColsPerHead600DPI; Col++) // These are sized to 600DPI
                                {
                                    for (int Chan = 0; Chan < 4; Chan++)
                                    {
                                        ColumnOffset[Mode, Side, Col, Chan] = reader.ReadInt32();
                                        ColumnGain[Mode, Side, Col, Chan] = reader.ReadInt32();

                                    }
                                }
                            }
                        } // Mode

                        // This is set only after the whole file has been read.
                        bPerPixelCalIsIdentity = false;

                    }

                    return true;    // File found and ready to go
                }
                catch (Exception e)
                {
                    if (!bNoErrorDisplay)
                        MessageBox.Show("An error occurred reading the calibration file" + fileName + "\r\n" + e.Message + " Please ensure you are loading from a valid path.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // On any failure every table returns to identity, discarding whatever part of
                    // the file was already read.
                    Allocate();
                    return false;
                }

            }

            /// <summary>
            /// Copies mode iSrc's settings to iDst. Both modes must be in range, distinct and of
            /// the same table size, so a 600 DPI mode (resolution 3) pairs only with another 600
            /// DPI mode. When iSingleChannel is 0 or more, both the power-factor and the per-column
            /// copies are limited to that one channel index. The per-pixel identity flag is not
            /// changed.
            /// </summary>
            public Boolean CopyMode(int iSrc, int iDst, Boolean bCopyPerColValues = true, int iSingleChannel = -1)
            {
                // Copies one mode to another - useful for the image look up table (LUT) generation/Verification

                if (iSrc < 0 || iSrc >= TotalModes)
                    return false;
                if (iDst < 0 || iDst >= TotalModes || iSrc == iDst)
                    return false;
                if (TableSize[iSrc] != TableSize[iDst])
                    return false;

                int iMinChan = 0;
                int iMaxChan = 3;

                if (iSingleChannel > -1)
                    iMinChan = iMaxChan = iSingleChannel;

                for (int Head = 0; Head < 2; Head++)
                {
                    // Copy the VRef - this is set as a *global* parameter as the voltages must stay relatively consistent
                    // from one target to the next within the same normalization table.
                    iHeadVref[iDst, Head] = this.iHeadVref[iSrc, Head];
                    for (int Chan = iMinChan; Chan <= iMaxChan; Chan++)
                    {
                        for (int ChanMap = 0; ChanMap < 4; ChanMap++)
                        {
                            // Copy the color-specific reflectance scaling factor, this is based on the wavelength
                            // of light that the reflectance scale factor was designed for.
                            if (iRelativePwrFactorChan[iDst, Head, ChanMap] == iRelativePwrFactorChan[iSrc, Head, Chan] && iRelativePwrFactorChan[iSrc, Head, Chan] > 0)
                                iRelativePwrFactor[iDst, Head, ChanMap] = iRelativePwrFactor[iSrc, Head, Chan];

                            // White fraction factors take the factor of the matching Red/Green/Blue LED.
                            else if (iRelativePwrFactorChan[iDst, Head, ChanMap] >= 5 && iRelativePwrFactorChan[iSrc, Head, Chan] == iRelativePwrFactorChan[iDst, Head, ChanMap] - 3)
                                iRelativePwrFactor[iDst, Head, ChanMap] = iRelativePwrFactor[iSrc, Head, Chan];
                        }
                    }
                    for (int Tap = 0; Tap < 6; Tap++)
                    {
                        // Copy the readhead normalization "by tap" - resolution-dependent correction factors
                        // don't need to be modified between one target to the next.
                        iHeadOffset[iDst, Head, Tap] = iHeadOffset[iSrc, Head, Tap];
                        iHeadGain[iDst, Head, Tap] = iHeadGain[iSrc, Head, Tap];
                    }
                }

                // Copy the LED currents
                iLEDCurrent[iDst, 0] = iLEDCurrent[iSrc, 0];
                iLEDCurrent[iDst, 1] = iLEDCurrent[iSrc, 1];


                // With bCopyPerColValues false, only the global parameters and LED currents are
                // copied.
                if (!bCopyPerColValues)
                    return true;

                // Copy the per-column values - these are the actual per-column calibration gains
                // and offsets - as well as the channel assignments for the actual colors being measured.
                for (int Head = 0; Head < 2; Head++)
                {
                    // iSrcChanIdx picks the channel read from iSrc, and DstChanIdx the channel
                    // written in iDst. Channels are paired by type, not by position.
                    for (int iSrcChanIdx = iMinChan; iSrcChanIdx <= iMaxChan; iSrcChanIdx++)
                    {
                        int ChanType = -1;
                        ColumnChanDesc(iSrc, iSrcChanIdx, ref ChanType);
                        for (int DstChanIdx = 0; DstChanIdx < 4; DstChanIdx++)
                        {
                            int ChanType2 = -1;
                            ColumnChanDesc(iDst, DstChanIdx, ref ChanType2);
                            Boolean actionToCopy = false;
                            // Channel 0 pairs only with channel 0 and copies when both modes use
                            // the same OMR light. Image channels 1..3 pair with any image channel
                            // of the same type, and None never matches. Example: Green in channel
                            // 2 of the source goes to whichever destination channel is Green.
                            if (iSrcChanIdx == 0 && DstChanIdx == 0)
                            {
                                if (ChanType2 == ChanType)
                                {
                                    actionToCopy = true;
                                }
                            } else if (iSrcChanIdx > 0 && DstChanIdx > 0)
                            {
                                if (ChanType2 == ChanType && ChanType > -1)
                                {
                                    actionToCopy = true;
                                }
                            }

                            if (actionToCopy)
                            {
                                // TableSize[iSrc] equals TableSize[iDst] here, as checked above.
                                for (int TapSizeIndex = 0; TapSizeIndex < TableSize[iSrc]; TapSizeIndex++)
                                {
                                    ColumnOffset[iDst, Head, TapSizeIndex, DstChanIdx] = ColumnOffset[iSrc, Head, TapSizeIndex, iSrcChanIdx];
                                    ColumnGain[iDst, Head, TapSizeIndex, DstChanIdx] = ColumnGain[iSrc, Head, TapSizeIndex, iSrcChanIdx];
                                }
                            }
                        }
                    }                    
                }

                return true;
            }



            public PhxNormalizationData ShallowCopy()
            {
                // MemberwiseClone copies references, so the clone shares every table with this
                // instance.
                return (PhxNormalizationData)this.MemberwiseClone();
            }

            public PhxNormalizationData DeepCopy()
            { return System.ObjectExtensions.Copy(this); }
        }

        // Normalization data for Aurora
        //    Do not inline this class!  This would break the MainForm MVP pattern where
        //        normalization data is really part of the model.  If this were inline,
        //        then some pretty substantial restructuring would break the MVP pattern.
        public partial class AuroraNormData
        {


            // AUR defines

            public int[,,] ColumnOffset; // use [Head 0..1],   [2048],  [4]   (Aurora only) 
            public int[,,] ColumnGainOMR; // use [Head 0..1],  [2048],  [4]   (Aurora only) 
            public int[,,] ColumnGainIMG; // use [Head 0..1],     [2048], [4]    (Aurora only) 

            public int OffsetMax;
            public int GainMaxOMR;
            public int GainMaxIMG;
            

            public void Reset()
            {
                Allocate();
            }

            public Boolean IsCalIdentity()
            {
                if (ColumnOffset == null)
                {
                    Allocate();
                }
                return bCalIsIdentity;
            }

            public virtual void Allocate()  // To be overridden
            {
                // There are 2048 columns per head and 4 channels; a gain of 1000 is unity.
                ColumnOffset = new int[2, 2048, 4];
                ColumnGainOMR = new int[2, 2048, 4];
                ColumnGainIMG = new int[2, 2048, 4];
                for (int head = 0; head < 2; head++)
                {
                    for (int channel = 0; channel < 4; channel++)
                    {
                        for (int col = 0; col < 2048; col++)
                        {
                            ColumnOffset[head, col, channel] = 0;
                            ColumnGainOMR[head, col, channel] = 1000; // unity gain
                            ColumnGainIMG[head, col, channel] = 1000; // backwards compatability with PHX
                        }
                    }
                }

                // The maxima are reset to match the identity table, where offsets are all 0 and
                // gains all 1000.
                OffsetMax = 0;
                GainMaxOMR = 1000;
                GainMaxIMG = 1000;

                bCalIsIdentity = true;
            }
            public AuroraNormData DeepCopy()
            { return System.ObjectExtensions.Copy(this); }

            /// <summary>
            /// MemberwiseClone copies references, so the clone shares all three tables with this
            /// instance.
            /// </summary>
            public AuroraNormData ShallowCopy() { return (AuroraNormData)this.MemberwiseClone(); }
        }
    }
}
