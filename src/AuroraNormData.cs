/*
 * Holds per-column normalization tables for two heads, each 2048 columns by 4 channel slots, with
 * an offset and two gains per entry, and moves them to and from a binary file. Save writes a
 * five-byte header and then every entry. Load checks the header, reads the entries back in the
 * same order and calls ProcessDataChanges, which refreshes the maxima and the identity flag.
 * AverageFrom fills one head with the mean of several accumulated instances, and a later
 * ProcessDataChanges call is needed to refresh the maxima and the flag.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace FentaRen
{
    public partial class MainForm : Form
    {


        /// <summary>
        /// Dot Matrix Scanner Normalization Data - contains to allow
        /// the scanner to normalize the scan data.
        /// 1) CIS LEDs drift and are not always consistent.
        /// 2) Columns in the CIS are not consistent.
        /// Both of these require normalization to ensure
        /// a flat camera response over a Warp scan so post
        /// processing can be accurate. Primarily influenced
        /// by the stroke width measurements used for erasure
        /// detection.
        /// </summary>
        public partial class AuroraNormData
        {
            /// <summary>
            /// True only when every offset is 0 and every OMR and IMG gain is 1000;
            /// ProcessDataChanges recomputes it from the tables.
            /// </summary>
            public bool bCalIsIdentity = true;

            /// <summary>
            /// Five-byte file signature: the letters A, U, R, N and then the byte 0x02. Load
            /// rejects any file whose first five bytes differ.
            /// </summary>
            private byte[]  Header = { (byte)'A', (byte)'U', (byte)'R', (byte)'N', 0x02 };

            public int      Channels { get; } = 4;
            public int      ColumnCount { get; } = 2048;

            // Save the data do a file
            public bool Save(string fileName,bool bNoErrorDisplay=false)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so an exception part way through
                    // leaves a shortened file in place of the old one.
                    using (var writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                    {
                        writer.Write(Header);
                        // Entries go out head by head, then column, then channel, each as offset,
                        // OMR gain and IMG gain. Load reads them back as 32-bit integers in the
                        // same order, so a change here must be mirrored there.
                        for (var head = 0; head < 2; ++head)
                        {
                            for (var cx = 0; cx < ColumnCount; ++cx)
                            {
                                for (var ch = 0; ch < Channels; ++ch)
                                {
                                    writer.Write(ColumnOffset[head, cx, ch]);
                                    writer.Write(ColumnGainOMR[head, cx, ch]);
                                    writer.Write(ColumnGainIMG[head, cx, ch]);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as a bad path or a locked file, ends in false;
                    // bNoErrorDisplay only suppresses the message box.
                    if (!bNoErrorDisplay)
                    {
                        MessageBox.Show(
                            "An error occurred writing the calibration file '" + fileName + "'" +
                            Environment.NewLine + ex.Message + " Please ensure you have specified a valid path.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Stop);
                    }
                    return false;
                }

                return true;
            }

            // Load the calibration file
            public bool Load(string fileName, bool bNoErrorDisplay = false)
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
                    {
                        byte[] headerChars = new byte[5];

                        // ReadBytes returns fewer bytes when the file is under five bytes long,
                        // and the compare below then throws an index exception, which the catch
                        // treats like a bad header.
                        headerChars = reader.ReadBytes(5);

                        for (int headerCounter = 0; headerCounter < 5; headerCounter++)
                        {
                            if (headerChars[headerCounter] != Header[headerCounter])
                            {
                                throw new Exception("Bad header in normalization file.");
                            }
                        }

                        for (int head = 0; head < 2; ++head)
                        {
                            for (int cx = 0; cx < ColumnCount; ++cx)
                            {
                                for (int ch = 0; ch < Channels; ++ch)
                                {
                                    // Reading stops at the first exception, such as end of stream
                                    // on a truncated file, and some entries may already have been
                                    // overwritten by then.
                                    ColumnOffset[head, cx, ch] = reader.ReadInt32();
                                    ColumnGainOMR[head, cx, ch] = reader.ReadInt32();
                                    ColumnGainIMG[head, cx, ch] = reader.ReadInt32();
                                }
                            }
                        }
                        ProcessDataChanges();
                    }
                }
                catch (Exception ex)
                {
                    if (!bNoErrorDisplay)
                    {
                        MessageBox.Show(
                            "An error occurred reading the calibration file" + fileName + "\r\n" + ex.Message + " Please ensure you are loading from a valid path.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Stop);
                    }
                    // On any failure, Allocate runs before false is returned.
                    Allocate();
                    return false;
                }
                return true;
            }  //End Load

            // Process changes to the data
            public void ProcessDataChanges ()
            {
                // These starting values act as floors: OffsetMax ends at least 0 and both gain
                // maxima end at least 1000, even when every entry is below them.
                OffsetMax  = 0x00;
                GainMaxOMR = 1000;
                GainMaxIMG = 1000;

                bCalIsIdentity = true;

                for (var head = 0; head < 2; ++head)
                {
                    for (int ch = 0; ch < Channels; ++ch)
                    {
                        for (int cx = 0; cx < ColumnCount; ++cx)
                        {
                            if (ColumnOffset[head, cx, ch] > OffsetMax) 
                                OffsetMax = ColumnOffset[head, cx, ch];
                            // Inside the loop the flag only goes from true to false, so one
                            // nonzero offset or one gain other than 1000 in either head clears it.
                            if (bCalIsIdentity && (ColumnOffset[head, cx, ch] != 0))
                                bCalIsIdentity = false;

                            if (ColumnGainOMR[head, cx, ch] > GainMaxOMR) 
                                GainMaxOMR = ColumnGainOMR[head, cx, ch];
                            if (ColumnGainIMG[head, cx, ch] > GainMaxIMG) 
                                GainMaxIMG = ColumnGainIMG[head, cx, ch];
                            if (bCalIsIdentity && ((ColumnGainOMR[head, cx, ch] != 1000) || (ColumnGainIMG[head, cx, ch] != 1000)))
                                bCalIsIdentity = false;
                        }
                    }
                }
            }

            // Average accumulated normalization data
            public bool AverageFrom (ref StreamData streamData, int iHead, ref AuroraNormData[] auroraAccumulatedNormData)
            {
                // ChanDef maps each channel slot to a 1-based table index. Every entry must lie
                // between 1 and Channels; an entry of 0 gives index -1 and throws.
                for (int ch = 0; ch < Channels; ch++)
                {
                    int iChIdx = streamData.ChanDef[ch] - 1;
                    for (int cx = 0; cx < ColumnCount; ++cx)
                    {
                        // Each value is the mean of the same entry across all accumulated
                        // instances, plus 0.5, then truncated: 1000 and 1001 average 1000.5 and
                        // give 1001. Truncation goes toward zero, so a mean of -2.7 gives -2, and
                        // an empty array makes Average throw.
                        ColumnOffset[iHead, cx, iChIdx] = (int)(auroraAccumulatedNormData.Average(x => x.ColumnOffset[iHead, cx, iChIdx])+0.5);
                        ColumnGainOMR[iHead, cx, iChIdx] = (int)(auroraAccumulatedNormData.Average(x => x.ColumnGainOMR[iHead, cx, iChIdx])+0.5);
                        ColumnGainIMG[iHead, cx, iChIdx] = (int)(auroraAccumulatedNormData.Average(x => x.ColumnGainIMG[iHead, cx, iChIdx])+0.5);
                    }
                }
                // Only head iHead is written. The other head, the maxima and bCalIsIdentity keep
                // their old values until ProcessDataChanges runs.
                return true;
            }
        }
    }
}
