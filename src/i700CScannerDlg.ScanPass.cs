/*
 * Runs one sheet scan over USB and picks which scanner device to use. DoScanPass sends the pick or
 * static-scan command and reads an 18-byte header that sizes the image and OMR streams. It then
 * reads 4100-byte packets into per-head buffers until each expected stream has sent its
 * terminating packet, finishes the command handshake, and updates the running totals and speed
 * text. On request it writes RAW files and unpacks the buffers into _IncomingScannerData.
 * setDevice runs from the USB attach and remove handlers; it binds loopDevice and resets the
 * scanner state when no usable device is found.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Timers;
using CyUSB;

namespace FentaRen
{
    public partial class i700CScannerDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns true only when the whole pass ends with _bScanWasGood set. It catches every
        /// exception it raises itself: it logs the message, stores it in _ScanningSystemError, and
        /// returns false. bStaticScan switches to the "H" command and skips all feed handling.
        /// bSaveStreams clears and refills _IncomingScannerData. bSaveScans writes RAW capture
        /// files. bSaveSessions is accepted but not read in the body shown. The method reads and
        /// writes many static fields and counters, so two passes must not run at the same time.
        /// </summary>
        private static bool DoScanPass(bool bStaticScan,
            bool bSaveStreams,
            bool bSaveScans,
            bool bSaveSessions)
        {
            // Header bytes 4 to 7. They fix the channel count, go back out in the RAW file header,
            // and are passed to Allocate for the image slots.
            byte bImgNumber, bPhxScanId1, bPhxScanId2, bPhxScanId3;
            // Set when the header gives a height of 0. The height then becomes a maximum, and the
            // real height is counted from the bytes received. The OMR flag on the next line works
            // the same way, and the two must agree.
            bool bCheckReadyAfterHeader = false;
            bool bOMRCheckReadyAfterHeader = false;
            int iNumHeads = 1;
            short iImageHeight, iImageWidth;
            byte bBitDepth;
            // Maximum image byte count per head, computed from the header. It is also the upper
            // bound checked before each image payload is copied.
            int iTotalBufferSize = 0;
            // Counts every byte taken from the endpoint during this pass, header included. It is
            // added to the session totals at the end and is used as the offset printed in packet
            // error messages.
            int iRecEndpointBytes = 0;
            // Write positions in the four stream buffers. After the loop each one equals the
            // number of payload bytes that stream received, and that count sets the measured
            // height, the RAW file length and whether a slot gets filled.
            int iTopBufPos = 0;
            int iBotBufPos = 0;
            int iTopOMRBufPos = 0;
            int iBotOMRBufPos = 0;
            short iOMRImageHeight, iOMRChannelCount;
            double dScanEndTime;
            string szTmp;
            string sCapName = "";
            bool bRetval = false;

            // Cleared first so that any early exit or exception leaves the pass marked as not
            // good.
            _bScanWasGood = false;


            String feedFlag;

            // Start time in milliseconds, kept as a double. It is used for the pick-to-finish time
            // added to _TotalPickToFinishTime.
            double t0 = Environment.TickCount;

            try
            {
                // _iStackCount goes up by one on every pass. On passes 5, 10, 15 and so on, when
                // _bReceiveSingle is false, feedFlag becomes "1"; on every other pass it is "0".
                // That value is the argument of each "K" command sent after a successful status
                // check.
                if (((_iStackCount = _iStackCount + 1) % 5) == 0 && !_bReceiveSingle)
                {
                    feedFlag = "1";

                }
                else
                {
                    feedFlag = "0";
                }

                // Stays true until the pass returns normally; the last lines of the method reset
                // it after the finally block.
                _bCurrentlyScanningSheet = true;
                // The USB read thread must be running before any command goes out, because
                // WaitForInData reads the data that thread collects.
                if (!VerifyStartUSBThread())
                {
                    throw new Exception("Failed to start USB read thread.");
                }

                // Clears the earlier sheet's streams only when new ones will replace them.
                // Otherwise the slots keep their old contents.
                if (bSaveStreams)
                {
                    for (int j = 0; j < _IncomingScannerData.Length; j++)
                    {
                        _IncomingScannerData[j].Clear();
                    }
                }

                // 2048-byte receive buffer for the header. Only the first 18 bytes are filled, but
                // the invalid-header dump prints the first 64.
                byte[] RcvData = new byte[2048];
                byte[] RcvDataTop = null;
                byte[] RcvDataBot = null;
                byte[] RcvDataTopOMR = null;
                byte[] RcvDataBotOMR = null;
                // Kept false while the command is sent, then set to true just before the header
                // wait starts.
                _bUSBImageTransferring = false;
                bool bPacketError = false;

                // With _bDiskDataSource set, no commands go to the scanner, but header and packets
                // are still read through WaitForInData.
                if (!_bDiskDataSource)
                {
                    // A static scan sends "H" with "200" and _iNumStaticLines, waiting 2000 ms
                    // with 3 tries. If it is not acknowledged, the catch block handles the failure
                    // without sending any feed command.
                    if (bStaticScan)
                    {
                        if (!SendCommandNoEOT("H", "200", _iNumStaticLines.ToString(), "", "", "", "", 2000, 3))
                        {
                            throw new Exception("The scanner failed to properly acknowledge the static scan command.");
                        }
                    }
                    else
                    {
                        // _bPrePick only changes the first "F" argument, "1" instead of "0". The
                        // second argument, timeout and retry count are the same.
                        if (_bPrePick)
                        {
                            if (!SendCommandNoEOT("F", "1", "10200", "", "", "", "", 2000, 3))
                            {
                                throw new Exception("The scanner failed to properly acknowledge the PrePick scan command.");
                            }
                        }
                        else
                        {
                            if (!SendCommandNoEOT("F", "0", "10200", "", "", "", "", 2000, 3))
                            {
                                throw new Exception("The scanner failed to properly acknowledge the scan command.");
                            }
                        }

                    }
                }

                // Holds the length of the last WaitForInData result, so after the wait loop it
                // tells whether a full header arrived.
                int recd = 0;
                // The header is exactly 18 bytes. Bytes 0–3 are the identifier, 4–7 the image
                // number and scan ids, 8 the OMR definitions, 9 the flags, 10–13 the image width
                // and height, and 14–17 the OMR width and height.
                const int iImgHdrLen = 18;
                bool bWaitSuccess = false;
                // Set before the header wait starts and not cleared again in this method.
                _bUSBImageTransferring = true;
                int iStartTime = Environment.TickCount;
                // Polls for up to 5000 ms and sleeps 10 ms after each short read. A read of any
                // length other than 18 does not count as a header.
                while (!bWaitSuccess && Environment.TickCount < iStartTime + 5000)
                {
                    // Clearing _bScanRunFlag ends the wait at once. The catch block then skips the
                    // alarm in finally, because that alarm needs the flag set.
                    if( _bScanRunFlag == false )
                    {
                        throw new Exception("Scanning has been aborted by the user.");
                    }
                    // WaitForInData fills RcvData and returns the number of bytes it gave. Only a
                    // return of exactly 18 ends the wait.
                    recd = WaitForInData(ref RcvData, iImgHdrLen);
                    if (recd == iImgHdrLen)
                    {
                        bWaitSuccess = true;
                        iRecEndpointBytes += recd;
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }

                // No header within 5 s. In live mode the code still waits for the EOT, checks the
                // status and, for a feed scan, sends "K" before failing the pass. The exception at
                // the end of this block is thrown in every case.
                if (recd < iImgHdrLen)
                {
                    if (!_bDiskDataSource)
                    {
                        if (!WaitForResponse(1000))
                        {
                            throw new Exception("Scan Failure, did not receive image header nor EOT from pick.");
                        }
                        else
                        {
                            if (!bStaticScan)
                            {
                                if (!CheckScannerCommandStatus(true))
                                {
                                    throw new Exception("Scan Failure: " + DecodeLastCommandStatus());
                                }
                                // This "K" is sent only after the status check passes. If it
                                // fails, the catch block sends "K" with "1" instead.
                                SendCommand("K", feedFlag, "", "", "", "", "", 2000);

                            }
                        }
                    }

                    // Reached even after a successful EOT and "K", so a missing header always
                    // fails the pass.
                    throw new Exception("Failed to receive image transfer header from the endpoint.");
                }
                else
                {
                    if (!_bQuietMode)
                    {
                        if (_bVerboseOutput)
                        {
                            // Verbose dump of the 18 header bytes. It is prefixed with the session
                            // byte offset before this pass's bytes are added.
                            szTmp = string.Format("Hdr @ 0x{0:X}: ", (long)_TotalRecImgEndpointBytes);
                            for (int i = 0; i < recd; i++)
                            {
                                szTmp += string.Format("{0:X2} ", RcvData[i]);
                            }
                            _frm.AddItemToStatus(szTmp);
                        }
                    }
                }

                // The four bytes must match the ones written back at the start of each saved RAW
                // file. A mismatch fails the pass before any sizes are parsed.
                if (RcvData[0] != 0x50)
                {
                    throw new Exception("PHX2 identifier was not present at start of image transfer.");
                }
                if (RcvData[1] != 0x48)
                {
                    throw new Exception("PHX2 identifier was not present at start of image transfer.");
                }
                if (RcvData[2] != 0x58)
                {
                    throw new Exception("PHX2 identifier was not present at start of image transfer.");
                }
                if (RcvData[3] != 0x32)
                {
                    throw new Exception("PHX2 identifier was not present at start of image transfer.");
                }
                bImgNumber = RcvData[4];
                bPhxScanId1 = RcvData[5];
                bPhxScanId2 = RcvData[6];
                bPhxScanId3 = RcvData[7];
                // Bit 0 of byte 9 selects 16-bit samples and bit 1 sets iNumHeads to 2. Only 8
                // and 16 are ever produced here, so the depth limits in the range check below hold
                // for both.
                if (((RcvData[9] & 0x01) == 1) == false)
                {
                    bBitDepth = 8;
                }
                else
                {
                    bBitDepth = 16;
                }
                if (((RcvData[9] & 0x02) == 2) == false)
                {
                    iNumHeads = 1;
                }
                else
                {
                    iNumHeads = 2;
                }

                // The header is little-endian from byte 10 on: bytes 10-11 give the width in
                // samples (iImageWidth) and bytes 12-13 give the height. For example, 0x00 then
                // 0x0A gives 2560. A value above 32767 wraps to a negative short and then fails
                // the range check below.
                iImageWidth = (short)(RcvData[10] + (RcvData[11] << 8));
                iImageHeight = (short)(RcvData[12] + (RcvData[13] << 8));

                // The count starts at 4 and is cut at the first zero among bytes 4 to 7. For
                // example, bytes 1,2,0,5 give 2 channels, because byte 6 is the first zero. A zero
                // image number gives 0, so no image stream is expected.
                short iNumChannel = 4;
                if (bPhxScanId3 == 0)
                {
                    iNumChannel = 3;
                }
                if (bPhxScanId2 == 0)
                {
                    iNumChannel = 2;
                }
                if (bPhxScanId1 == 0)
                {
                    iNumChannel = 1;
                }
                if (bImgNumber == 0)
                {
                    iNumChannel = 0;
                }
                // A zero width or zero channel count means the sheet has no image stream. Both
                // buffers stay null and no range check runs.
                if (iImageWidth == 0 || iNumChannel == 0)
                {
                    RcvDataTop = null;
                    RcvDataBot = null;
                }
                else
                {
                    // Height 0 switches to counted height. 10200 then becomes the buffer maximum,
                    // and the real height is counted from the bytes received.
                    if (iImageHeight == 0)
                    {
                        bCheckReadyAfterHeader = true;
                        iImageHeight = 10200;
                    }
                    // Bytes per head = width × height × channels, doubled for 16-bit samples. For
                    // example, 2560 × 10200 × 3 × 2 = 156,672,000. The product is computed in
                    // unchecked int before the range check. At 16384 × 16384 × 4 × 2 it wraps to a
                    // negative value and then fails the "< 2" test.
                    iTotalBufferSize = (int)iImageWidth * iImageHeight * iNumChannel;
                    if (bBitDepth > 8)
                    {
                        iTotalBufferSize *= 2;
                    }
                    // Any id above 5, a width or height outside 1 to 16384, or a buffer size
                    // outside the allowed range rejects the header. The status log then shows the
                    // parsed values and a 64-byte hex dump before the exception.
                    if ((bImgNumber > 5) || (bPhxScanId1 > 5) || (bPhxScanId2 > 5) || (bPhxScanId3 > 5) ||
                            (bBitDepth > 16) || (bBitDepth < 4) || (iImageWidth < 1) || (iImageHeight < 1) ||
                            (iImageWidth > 16384) || (iImageHeight > 16384) || (bImgNumber == 0) ||
                            (iTotalBufferSize > 2147483640) || (iTotalBufferSize < 2))
                    {

                        szTmp = string.Format("Invalid header values in data: W:{0} H:{1} Bits:{2} Chans:{3}",
                            iImageWidth, iImageHeight, bBitDepth, iNumChannel);
                        _frm.AddItemToStatus(szTmp);

                        szTmp = "Rcv:";
                        for (int p = 0; p < 64; p++)
                        {
                            szTmp += string.Format("{0:X2}", RcvData[p]);
                        }
                        _frm.AddItemToStatus(szTmp);

                        throw new Exception(string.Format("Image header error, Failed to receive a valid image transfer header."));

                    }
                    else
                    {
                        if(!_bQuietMode)
                        { 
                            if (_bVerboseOutput)
                            {
                              _frm.AddItemToStatus(string.Format("Image Stream Transfer: W:{0} H:{1} Bits:{2} Chans:{3} - Up to {4})",
                                  iImageWidth, iImageHeight, bBitDepth, iNumChannel, ShowSize(iTotalBufferSize)));
                            }
                        }
                        // Buffers are allocated only when something will keep the data. Without
                        // them the packet loop still checks bounds and advances positions, but
                        // copies nothing.
                        if (bSaveScans || _bSaveStreams)
                        {
                            // Both locals start as null on every call, so each saving pass
                            // allocates new arrays of exactly iTotalBufferSize bytes.
                            if (RcvDataTop == null || RcvDataTop.Length != iTotalBufferSize)
                            {
                                RcvDataTop = new byte[iTotalBufferSize];
                            }
                            if (RcvDataBot == null || RcvDataBot.Length != iTotalBufferSize)
                            {
                                RcvDataBot = new byte[iTotalBufferSize];
                            }
                        }

                    }

                }

                // Byte 8 gives at most one OMR channel: any non-zero value means 1. The value is
                // also passed to Allocate as the image number of the OMR slots.
                byte bOMRDefinitions;
                bOMRDefinitions = RcvData[8];
                if (bOMRDefinitions > 0)
                {
                    iOMRChannelCount = 1;
                }
                else
                {
                    iOMRChannelCount = 0;
                }
                // Bytes 14–17 are the OMR width and height, little-endian like the image fields.
                // OMR samples are one byte each, so its buffer size is height × width × 1.
                short iOMRWidth = (short)(RcvData[14] + (RcvData[15] << 8));
                iOMRImageHeight = (short)(RcvData[16] + (RcvData[17] << 8));
                int iOMRTotalBufferSize = 0;

                // A zero OMR width or a zero byte 8 means no OMR stream. Both OMR buffers stay
                // null.
                if (iOMRWidth == 0 || iOMRChannelCount == 0)
                {
                    RcvDataTopOMR = null;
                    RcvDataBotOMR = null;
                }
                else
                {
                    // As with the image stream, height 0 means counted height, with 8400 used as
                    // the buffer maximum.
                    if (iOMRImageHeight == 0)
                    {
                        bOMRCheckReadyAfterHeader = true;
                        iOMRImageHeight = 8400;
                    }
                    iOMRTotalBufferSize = (int)iOMRImageHeight * iOMRWidth * iOMRChannelCount;

                    // Byte 8 may be at most 4. OMR width and height must lie between 1 and 16384,
                    // and the size must pass the same bounds as the image buffer.
                    if ((bOMRDefinitions > 4) || (iOMRImageHeight < 1) ||
                            (iOMRWidth < 1) || (iOMRImageHeight > 16384) || (iOMRWidth > 16384) ||
                            (iOMRTotalBufferSize > 2147483640) || (iOMRTotalBufferSize < 2))
                    {
                        szTmp = string.Format("Image header error, invalid header values in OMR data: W:{0} H:{1}",
                            iOMRWidth, iOMRImageHeight);
                        _frm.AddItemToStatus(szTmp);

                        szTmp = "Rcv:";
                        for (int p = 0; p < 64; p++)
                        {
                            szTmp += string.Format("{0:X2}", RcvData[p]);
                        }
                        _frm.AddItemToStatus(szTmp);
                        throw new Exception(string.Format("Image header error, invalid image header values in OMR definition section."));

                    }
                    else
                    {
                        if (!_bQuietMode)
                        {
                            if (_bVerboseOutput)
                            {
                                _frm.AddItemToStatus(string.Format("OMR Stream Transfer: W:{0} H:{1} - Up to {2})",
                                    iOMRWidth, iOMRImageHeight, ShowSize(iOMRTotalBufferSize)));
                            }
                        }
                        if (bSaveScans || _bSaveStreams)
                        {
                            if (RcvDataTopOMR == null || RcvDataTopOMR.Length != iOMRTotalBufferSize)
                            {
                                RcvDataTopOMR = new byte[iOMRTotalBufferSize];
                            }
                            if (RcvDataBotOMR == null || RcvDataBotOMR.Length != iOMRTotalBufferSize)
                            {
                                RcvDataBotOMR = new byte[iOMRTotalBufferSize];
                            }
                        }

                    }

                }

                // When both streams exist, both must use counted height or both must use fixed
                // height.
                if ((bOMRCheckReadyAfterHeader != bCheckReadyAfterHeader) && iOMRChannelCount > 0 && iNumChannel > 0)
                {
                    throw new Exception(string.Format("Image header error, Variable / fixed height mismatch in header between OMR and image."));
                }
                // An OMR stream needs counted height (header height 0). Together with the check
                // above, a sheet with both streams must use counted height for both.
                if (!bOMRCheckReadyAfterHeader && iOMRChannelCount > 0)
                {
                    throw new Exception(string.Format("Image header error, Non-variable height mode implies non-packet mode.  This can't be specified with an OMR channel (stream 2)."));
                }

                // Taken after the header checks, so the transfer time added to
                // _TotalImgTransferTime covers only the packet phase.
                double dTimeOfFirstPacket = Environment.TickCount;
                // Set only at the 5 s packet timeout, just before the exception. It decides which
                // EOT branch runs after the loop.
                bool bHandleDisconnectOnFirstPacketAfterSendingEOT = false;

                // Each packet is exactly 4100 bytes: a 4-byte header (signature, head/stream byte,
                // 16-bit payload length) and up to 4096 payload bytes.
                byte[] packet = new byte[4100];
                int iPacketNumber = 0;
                int iRecPosInCurPayload;
                // The number of terminating packets still expected: one for each stream present,
                // doubled for two heads. For example, image and OMR on two heads expect 4. The
                // loop ends when this reaches 0, or when an error sets it to 0.
                int iStreamsLeft = 0;
                if (iNumChannel > 0)
                {
                    iStreamsLeft++;
                }
                if (iOMRChannelCount > 0)
                {
                    iStreamsLeft++;
                }
                if (iNumHeads == 2)
                {
                    iStreamsLeft = iStreamsLeft * 2;
                }

                // Reset on each full packet, so the 5000 ms limit counts from the last packet
                // received, not from the start of the transfer.
                double dLastPacketTime = Environment.TickCount;
                while (iStreamsLeft > 0)
                {
                    // Records the endpoint offset at which this packet starts. Error and verbose
                    // messages show it in hex.
                    iRecPosInCurPayload = iRecEndpointBytes;
                    if (!_bScanRunFlag)
                    {
                        throw new Exception("Scanning has been aborted by user.");
                    }

                    // More than 5 s without a full packet fails the pass and reports how many
                    // streams never terminated. The else branch cannot run, because iStreamsLeft
                    // is still above 0 inside this loop.
                    if (Environment.TickCount > (dLastPacketTime + 5000))
                    {
                        bHandleDisconnectOnFirstPacketAfterSendingEOT = true;
                        if (iStreamsLeft > 0)
                        {
                            throw new Exception(string.Format(
                                    "Timeout, Image transfer failed to complete, did not get terminating packet for {0} streams. Expected at 0x{1:X}.",
                                    iStreamsLeft, 
                                    ((long)(iRecEndpointBytes + _TotalRecImgEndpointBytes)) ));
                        }
                        else
                        {
                            throw new Exception(string.Format(
                                "Timeout, Bed did not send EOT for scan command."));
                        }
                    }

                    // A return of 0 only yields the thread and polls again. Any other length that
                    // is not 4100 is a packet error.
                    recd = WaitForInData(ref packet, 4100);
                    if (recd == 0)
                    {
                        Thread.Sleep(0);
                    }
                    else
                    {
                        if (recd == 4100)
                        {
                            iRecEndpointBytes += recd;
                            // The 5 s idle timer is reset only for full-size packets.
                            dLastPacketTime = Environment.TickCount;

                            iPacketNumber++;
                            int payloadLength;
                            bool bTerminatingAfterPayload;
                            // Each packet must start with 0xA5. A wrong byte logs the first 32
                            // bytes and stops the loop.
                            if (packet[0] != 0xA5)
                            {
                                _frm.AddItemToStatus(string.Format("Packet Error, packet header for packet {0} did not contain signature byte 0xA5 at offset {1:X}h",
                                    iPacketNumber, iRecPosInCurPayload));
                                szTmp = "Data: ";
                                for (int i = 0; i < 32; i++)
                                {
                                    szTmp += string.Format("{0:X2} ", packet[i]);
                                }
                                _frm.AddItemToStatus(szTmp);

                                // Every packet error sets the stream count to zero and leaves the
                                // loop with bPacketError set. The error is not
                                // thrown, so the EOT and status handling below still run, and the
                                // scan is not counted as good.
                                iStreamsLeft = 0;
                                bPacketError = true;
                                break;
                            }

                            // The low nibble of byte 1 picks the head and must be exactly 1 (top)
                            // or 2 (bottom).
                            if (((packet[1] & 0x0F) != 0x01) && ((packet[1] & 0x0F) != 0x02))
                            {
                                _frm.AddItemToStatus(string.Format("Packet Error, packet header did not contain a valid head definition for packet {0} at offset {1:X}h",
                                    iPacketNumber, iRecPosInCurPayload));
                                iStreamsLeft = 0;
                                bPacketError = true;
                                break;
                            }

                            // The high nibble of byte 1 picks the stream. Bit 0x80 marks the
                            // terminating packet, so 0x10, 0x40, 0x90 and 0xC0 are image packets,
                            // and 0x20 and 0xA0 are OMR packets. Any other value is rejected.
                            if (((packet[1] & 0xF0) != 0x10) && ((packet[1] & 0xF0) != 0x20) && ((packet[1] & 0xF0) != 0x40) && ((packet[1] & 0xF0) != 0x90) && ((packet[1] & 0xF0) != 0x90) && ((packet[1] & 0xF0) != 0xA0) && ((packet[1] & 0xF0) != 0xC0))
                            {
                                _frm.AddItemToStatus(string.Format("Packet Error, packet header did not contain a valid stream definition for packet {0} at offset {1:X}h",
                                    iPacketNumber, iRecPosInCurPayload));
                                iStreamsLeft = 0;
                                bPacketError = true;
                                break;
                            }


                            // The length is little-endian. For example, byte 2 = 0x00 and byte 3 =
                            // 0x10 give 4096, a full payload.
                            payloadLength = (packet[3] * 256) + packet[2];

                            // Set for the last packet of a stream. Its payload is still copied
                            // before iStreamsLeft is lowered by one.
                            bTerminatingAfterPayload = ((packet[1] & 0x80) == 0x80);
                            // A payload over 4096 bytes could not fit after the 4-byte header in a
                            // 4100-byte packet, so the loop stops here.
                            if (payloadLength > 4096)
                            {
                                _frm.AddItemToStatus(string.Format("Packet Error, packet {0} at offset {1:X}h indicates that the payload is {2} bytes! This is over the 4096 byte limit, aborting",
                                    iPacketNumber, iRecPosInCurPayload, payloadLength));
                                iStreamsLeft = 0;
                                payloadLength = 4096;
                                bPacketError = true;
                                break;
                            }


                            // Image packets: stream nibble 0x10, 0x40, 0x90 or 0xC0. For example,
                            // byte 1 = 0x91 is the terminating top-head image packet.
                            if ((((packet[1] & 0xF0) & 0x10) == 0x10) || (((packet[1] & 0xF0) & 0x40) == 0x40))
                            {
                                if (((packet[1] & 0x0F) & 0x01) == 0x01)
                                {
                                    // Checked before the copy, so a stream can never write past
                                    // iTotalBufferSize, even when nothing is saved and the buffers
                                    // are null.
                                    if (iTopBufPos + payloadLength > iTotalBufferSize)
                                    {
                                        _frm.AddItemToStatus(string.Format("Image Transfer Error, buffer length exceeded processing packet {0}, stopping image receiver",
                                            iPacketNumber));
                                        iStreamsLeft = 0;
                                        bPacketError = true;
                                        break;
                                    }
                                    // The payload starts at packet offset 4. The position advances
                                    // whether or not it is copied, so the measured height is
                                    // correct either way.
                                    if (bSaveScans || _bSaveStreams)
                                    {
                                        Buffer.BlockCopy(packet, 4, RcvDataTop, iTopBufPos, payloadLength);
                                    }
                                    iTopBufPos += payloadLength;
                                    if (bTerminatingAfterPayload)
                                    {
                                        if (!_bQuietMode)
                                        {
                                            if (_bVerboseOutput)
                                            {
                                                _frm.AddItemToStatus(string.Format("Processed terminating packet {0} with {1} payload bytes at offset {2:X}h for TOP IMG stream.",
                                                    iPacketNumber, payloadLength, iRecPosInCurPayload));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Both heads share iTotalBufferSize, so the bottom buffer has
                                    // the same limit as the top one.
                                    if (((packet[1] & 0x0F) & 0x02) == 0x02)
                                    {
                                        // A bottom-head packet is rejected unless header byte 9
                                        // bit 1 raised iNumHeads to 2.
                                        if (iNumHeads == 1)
                                        {
                                            _frm.AddItemToStatus("Received Image packet for bottom head but the sheet header indicated only one head would be present.");
                                            iStreamsLeft = 0;
                                            bPacketError = true;
                                            break;
                                        }
                                        if (iBotBufPos + payloadLength > iTotalBufferSize)
                                        {
                                            _frm.AddItemToStatus(string.Format("IMG buffer length exceeded processing packet {0}, stopping image receiver",
                                                iPacketNumber));
                                            iStreamsLeft = 0;
                                            bPacketError = true;
                                            break;
                                        }
                                        if (bSaveScans || _bSaveStreams)
                                        {
                                            Buffer.BlockCopy(packet, 4, RcvDataBot, iBotBufPos, payloadLength);
                                        }
                                        iBotBufPos += payloadLength;
                                        if (bTerminatingAfterPayload)
                                        {
                                            if (!_bQuietMode)
                                            {
                                                if (_bVerboseOutput)
                                                {
                                                    _frm.AddItemToStatus(string.Format("Processed terminating packet {0} with {1} payload bytes at offset {2:X}h for BOTTOM IMG stream.",
                                                        iPacketNumber, payloadLength, iRecPosInCurPayload));
                                                }
                                            }

                                        }

                                    }

                                }
                                // One terminating packet from either head ends one image stream,
                                // and the session stream counter goes up with it.
                                if (bTerminatingAfterPayload)
                                {
                                    iStreamsLeft--;
                                    _TotalStreamsCount++;
                                }

                            }
                            else
                            {
                                // OMR packets: stream nibble 0x20 or 0xA0, checked against
                                // iOMRTotalBufferSize. For example, byte 1 = 0xA2 is the
                                // terminating bottom-head OMR packet.
                                if ((((packet[1] & 0xF0) & 0x20) == 0x20))
                                {
                                    if (((packet[1] & 0x0F) & 0x01) == 0x01)
                                    {
                                        if (iTopOMRBufPos + payloadLength > iOMRTotalBufferSize)
                                        {
                                            _frm.AddItemToStatus(string.Format("TOP OMR buffer length exceeded processing packet {0}, stopping image receiver",
                                                iPacketNumber));
                                            iStreamsLeft = 0;
                                            bPacketError = true;
                                            break;
                                        }
                                        if (bSaveScans || _bSaveStreams)
                                        {
                                            Buffer.BlockCopy(packet, 4, RcvDataTopOMR, iTopOMRBufPos, payloadLength);
                                        }
                                        iTopOMRBufPos += payloadLength;
                                        if (bTerminatingAfterPayload)
                                        {
                                            if (!_bQuietMode)
                                            {
                                                if (_bVerboseOutput)
                                                {
                                                    _frm.AddItemToStatus(string.Format("Processed terminating packet {0} with {1:X}h payload bytes at offset {2:X}h for TOP OMR stream.",
                                                        iPacketNumber, payloadLength, iRecPosInCurPayload));
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (((packet[1] & 0x0F) & 0x02) == 0x02)
                                        {
                                            if (iNumHeads == 1)
                                            {
                                                _frm.AddItemToStatus("Received OMR packet for bottom head but the sheet header indicated only one head would be present.");
                                                iStreamsLeft = 0;
                                                bPacketError = true;
                                                break;
                                            }
                                            if (iBotOMRBufPos + payloadLength > iOMRTotalBufferSize)
                                            {
                                                _frm.AddItemToStatus(string.Format("BOTTOM OMR buffer length exceeded processing packet {0}, stopping image receiver",
                                                    iPacketNumber));
                                                iStreamsLeft = 0;
                                                bPacketError = true;
                                                break;
                                            }
                                            if (bSaveScans || _bSaveStreams)
                                            {
                                                Buffer.BlockCopy(packet, 4, RcvDataBotOMR, iBotOMRBufPos, payloadLength);
                                            }
                                            iBotOMRBufPos += payloadLength;
                                            if (bTerminatingAfterPayload)
                                            {
                                                if (!_bQuietMode)
                                                {
                                                    if (_bVerboseOutput)
                                                    {
                                                        _frm.AddItemToStatus(string.Format("Processed terminating packet {0} with {1:X}h payload bytes at offset {2:X}h for BOTTOM OMR stream.",
                                                        iPacketNumber, payloadLength, iRecPosInCurPayload));
                                                    }

                                                }
                                            }
                                        }

                                    }
                                    // An OMR terminating packet lowers iStreamsLeft, so each
                                    // head's OMR stream needs its own terminating packet.
                                    if (bTerminatingAfterPayload)
                                    {
                                        iStreamsLeft--;
                                        _TotalStreamsCount++;
                                    }


                                }

                            }

                        }
                        else
                        {
                            // A short read means the packet boundaries are lost, so the loop stops
                            // and the pass is marked as a packet error.
                            _frm.AddItemToStatus(string.Format(
                                "Packet Error, we did not get a complete 4100 byte packet.  We got {0} bytes.",
                                recd));
                            iStreamsLeft = 0;
                            bPacketError = true;
                            break;
                        }
                    }
                }


                // Logged to the thread list whether the loop ended normally or through a packet
                // error.
                _frm.AddItemToThreads(string.Format("XferLoop Complete. Received {0} packets.",
                                iPacketNumber));
                if (!_bQuietMode)
                {
                    if (_bVerboseOutput)
                    {
                        _frm.AddItemToStatus(string.Format("Received {0} packets.",
                            iPacketNumber));
                    }
                }

                // After a normal loop exit, a live scan must send its EOT within 1000 ms. For a
                // feed scan the status is then checked and "K" is sent with feedFlag.
                if (!bHandleDisconnectOnFirstPacketAfterSendingEOT && !_bDiskDataSource)
                {

                    if (!WaitForResponse(1000))
                    {
                        throw new Exception("Scan Failure/Timeout, did not receive EOT from scan command.");
                    }
                    else
                    {
                        if (!bStaticScan)
                        {
                            if (!CheckScannerCommandStatus(true))
                            {
                                throw new Exception("Scan Failure: " + DecodeLastCommandStatus());
                            }
                            SendCommand("K", feedFlag, "", "", "", "", "", 2000);

                        }
                    }
                }
                else if (!bStaticScan && !_bDiskDataSource)
                {
                    // Reached only after the timeout flag has been set. It checks the status and
                    // sends "K" without waiting for an EOT.
                    if (!CheckScannerCommandStatus(true))
                    {
                        throw new Exception("Feed command failed post-header (" + DecodeStatusNormalMode(_LastScannerCMDStatus) + ")");
                    }
                    SendCommand("K", feedFlag, "", "", "", "", "", 2000);
                }

                // Bytes per image line, counting all channels. 16-bit samples double the count.
                // For example, 2560 × 3 × 2 = 15,360.
                int iTopWidth = (int)iImageWidth * iNumChannel;
                if (bBitDepth > 8)
                {
                    iTopWidth = iTopWidth * 2;
                }

                // The measured height replaces the header value: received top bytes divided by
                // line bytes, rounded up. For example, 15,360,000 / 15,360 = 1000 lines. Only the
                // top buffer is counted, and the bottom head uses the same height.
                iImageHeight = (short)System.Math.Ceiling((double)iTopBufPos / (double)iTopWidth);
                if (!_bQuietMode)
                {
                    if (_bVerboseOutput)
                    {
                        _frm.AddItemToStatus(string.Format("IMG Stream consisted of {0} lines of image.",
                            iImageHeight));
                    }
                }

                // OMR lines are iOMRWidth bytes each, since there is at most one channel. The
                // height comes from the top OMR buffer, rounded up.
                int iOMRLineBytes = iOMRWidth * iOMRChannelCount;
                iOMRImageHeight = (short)System.Math.Ceiling((double)iTopOMRBufPos / (double)iOMRLineBytes);
                if (!_bQuietMode)
                {
                    if (_bVerboseOutput)
                    {
                        _frm.AddItemToStatus(string.Format("OMR Stream consisted of {0} lines of image.",
                            iOMRImageHeight));
                    }
                }

                // Only a pass with no packet error counts toward _TotalScansCount and the speed
                // figures.
                if (bPacketError == false)
                {
                    _TotalScansCount++;
                    _bScanWasGood = true;
                }

                // Both times are in seconds: packet phase from dTimeOfFirstPacket, whole pass from
                // t0.
                dScanEndTime = Environment.TickCount;
                _TotalImgTransferTime += (dScanEndTime - dTimeOfFirstPacket) / 1000.0;
                _TotalPickToFinishTime += (dScanEndTime - t0) / 1000.0;


                // Two totals get the same byte count. _TotalRecImgBytes feeds the speed text, and
                // _TotalRecImgEndpointBytes is the base offset used in later header and timeout
                // messages.
                _TotalRecImgBytes += iRecEndpointBytes;
                _TotalRecImgEndpointBytes += iRecEndpointBytes;
                if (_bScanWasGood)
                {
                    if (!_bQuietMode)
                    {
                        if (_bVerboseOutput)
                        {
                            _frm.AddItemToStatus(string.Format("Scan complete. Transfer time {0,0:00.00} seconds, total scan time {1,0:00.00} seconds.",
                                (dScanEndTime - dTimeOfFirstPacket) / 1000.0, (dScanEndTime - t0) / 1000.0));
                        }
                    }
                    // Scans per minute since _ScanStartTime. For example, 120 scans in 60 s gives
                    // 120/Min and 7200/Hr. The I/O rate divides all bytes by the summed transfer
                    // time only.
                    double dSpeedPerMinute = ((_TotalScansCount / ((dScanEndTime - _ScanStartTime) / 1000.0)) * 60);
                    _Speed = String.Format("{0,0:0.00}/Min {1,0:0.00}/Hr ({2} scans - {3} streams). I/O Speed {4}/Sec.  Transferred Data {5}. Total Scan time {6,0:0}s",
                    dSpeedPerMinute, (dSpeedPerMinute * 60), _TotalScansCount, _TotalStreamsCount, ShowSize(_TotalRecImgBytes / _TotalImgTransferTime), ShowSize(_TotalRecImgBytes), _TotalPickToFinishTime);
                }
                else
                {
                    if (!_bQuietMode)
                    {
                        _frm.AddItemToStatus(string.Format("Scan was not properly completed"));
                    }
                }

                // Files go to fixed names in C:\Captures with _iNextCapNameIdx. FileMode.Create
                // overwrites a file with the same index.
                if (bSaveScans)
                {
                    if (iNumChannel > 0)
                    {
                        if (iTopBufPos > 0)
                        {
                            // Written only for a head that received bytes, so a one-head sheet
                            // produces no bottom file.
                            sCapName = "C:\\Captures\\PHX2_Image_Top " + _iNextCapNameIdx.ToString() + ".RAW";
                            BinaryWriter writer =
                                new BinaryWriter(File.Open(sCapName, FileMode.Create));

                            // Written as the two trailing zero 16-bit fields in place of the OMR
                            // width and height.
                            short sTmp = 0;
                            writer.Write((byte)0x50); //P
                            writer.Write((byte)0x48); //H
                            writer.Write((byte)0x58); //X
                            writer.Write((byte)0x32); //2

                            writer.Write(bImgNumber);
                            writer.Write(bPhxScanId1);
                            writer.Write(bPhxScanId2);
                            writer.Write(bPhxScanId3);
                            // The 18-byte file header follows the incoming layout. Byte 8 (OMR
                            // definitions) is written as 0, and byte 9 carries only the 16-bit
                            // flag, not the two-head bit.
                            writer.Write((byte)0);
                            if (bBitDepth > 8)
                            {
                                writer.Write((byte)1);
                            }
                            else
                            {
                                writer.Write((byte)0);
                            }
                            // BinaryWriter writes shorts little-endian, matching the incoming
                            // header. The height is the measured line count, not the header value.
                            writer.Write(iImageWidth);
                            writer.Write(iImageHeight);
                            writer.Write(sTmp);
                            writer.Write(sTmp);
                            // Only the received bytes are written, not the whole allocated buffer.
                            writer.Write(RcvDataTop, 0, iTopBufPos);
                            writer.Close();
                            _frm.AddItemToStatus(string.Format("Buffer saved to {0}", sCapName));
                        }
                        if (iBotBufPos > 0)
                        {
                            sCapName = "C:\\Captures\\PHX2_Image_Bottom " + _iNextCapNameIdx.ToString() + ".RAW";
                            BinaryWriter writer = new BinaryWriter(File.Open(sCapName, FileMode.Create));
                            short sTmp = 0;
                            writer.Write((byte)0x50); //P
                            writer.Write((byte)0x48); //H
                            writer.Write((byte)0x58); //X
                            writer.Write((byte)0x32); //2
                            writer.Write(bImgNumber);
                            writer.Write(bPhxScanId1);
                            writer.Write(bPhxScanId2);
                            writer.Write(bPhxScanId3);
                            writer.Write((byte)0);
                            if (bBitDepth > 8)
                            {
                                writer.Write((byte)1);
                            }
                            else
                            {
                                writer.Write((byte)0);
                            }
                            writer.Write(iImageWidth);
                            writer.Write(iImageHeight);
                            writer.Write(sTmp);
                            writer.Write(sTmp);
                            writer.Write(RcvDataBot, 0, iBotBufPos);
                            writer.Close();
                            _frm.AddItemToStatus(string.Format("Buffer saved to {0}", sCapName));
                        }

                    }

                    if (iOMRChannelCount > 0)
                    {
                        if (iTopOMRBufPos > 0)
                        {
                            sCapName = "C:\\Captures\\PHX2_OMR_Top " + _iNextCapNameIdx.ToString() + ".RAW";
                            BinaryWriter writer =
                                new BinaryWriter(File.Open(sCapName, FileMode.Create));
                            short sTmp = 0;
                            writer.Write((byte)0x50); //P
                            writer.Write((byte)0x48); //H
                            writer.Write((byte)0x58); //X
                            writer.Write((byte)0x32); //2
                            // OMR files have image number 1, zero scan ids and flags, and 8-bit
                            // samples implied.
                            writer.Write((byte)0x01);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write(iOMRWidth);
                            writer.Write(iOMRImageHeight);
                            writer.Write(sTmp);
                            writer.Write(sTmp);
                            writer.Write(RcvDataTopOMR, 0, iTopOMRBufPos);
                            writer.Close();
                            _frm.AddItemToStatus(string.Format("Buffer saved to {0}", sCapName));
                        }
                        if (iBotOMRBufPos > 0)
                        {
                            // This name uses a space where the top OMR file uses an underscore.
                            sCapName = "C:\\Captures\\PHX2_OMR Bottom " + _iNextCapNameIdx.ToString() + ".RAW";
                            BinaryWriter writer =
                                new BinaryWriter(File.Open(sCapName, FileMode.Create));
                            short sTmp = 0;
                            writer.Write((byte)0x50); //P
                            writer.Write((byte)0x48); //H
                            writer.Write((byte)0x58); //X
                            writer.Write((byte)0x32); //2
                            writer.Write((byte)0x01);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write((byte)0x00);
                            writer.Write(iOMRWidth);
                            writer.Write(iOMRImageHeight);
                            writer.Write(sTmp);
                            writer.Write(sTmp);
                            writer.Write(RcvDataBotOMR, 0, iBotOMRBufPos);
                            writer.Close();
                            _frm.AddItemToStatus(string.Format("Buffer saved to {0}", sCapName));
                        }
                    }
                    // Raised once per saving pass, so every file from one sheet shares the same
                    // index.
                    _iNextCapNameIdx++;

                }

                // A pass that saves neither scans nor streams and had no packet error counts as
                // good here.
                if (!bSaveScans && !bSaveStreams && !bPacketError)
                {
                    _bScanWasGood = true;
                }

                if (_bScanWasGood)
                {
                    if (!_bQuietMode)
                    {
                        _frm.AddItemToStatus("******* Scan Completed *******");
                    }

                    // Slots are filled in order: top image, bottom image, top OMR, bottom OMR.
                    // Absent streams are skipped, so a slot index does not identify a stream;
                    // HeadNum 0–3 does.
                    if (bSaveStreams)
                    {
                        int iStreamSlot = 0;
                        if (iTopBufPos > 0)
                        {
                            // Allocate gets the measured height, so the unpack loops below stay
                            // within the data received, apart from a partial last line.
                            _IncomingScannerData[iStreamSlot].Allocate(bImgNumber, bPhxScanId1, bPhxScanId2, bPhxScanId3, bBitDepth, iImageHeight, iImageWidth);
                            _IncomingScannerData[iStreamSlot].StreamName = "Top head image";
                            _IncomingScannerData[iStreamSlot].HeadNum = 0;
                            _IncomingScannerData[iStreamSlot].scanDPI = _LastDPISetIntoMode;

                            // Data arrives one row at a time; within a row, all of channel 0's
                            // samples come first, then channel 1's, and so on.
                            int pos = 0;
                            for (int y = 0; y < iImageHeight; y++)
                            {

                                for (int chan = 0; chan < iNumChannel; chan++)
                                {
                                    if (bBitDepth > 8)
                                    {
                                        for (int x = 0; x < iImageWidth; x++)
                                        {
                                            // The left operand is read first, so the first byte is
                                            // the low byte. For example, 0x34 then 0x12 gives
                                            // 0x1234.
                                            _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = (UInt16)(RcvDataTop[pos++] + (RcvDataTop[pos++] << 8));
                                        }
                                    }
                                    else
                                    {
                                        for (int x = 0; x < iImageWidth; x++)
                                        {
                                            // 8-bit samples are stored unchanged in RawHeadData.
                                            _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = RcvDataTop[pos++];
                                        }

                                    }

                                }
                            }
                            // Height, width and channel count are set again after unpacking, using
                            // the measured height.
                            _IncomingScannerData[iStreamSlot].Height = iImageHeight;

                            _IncomingScannerData[iStreamSlot].Width = iImageWidth;
                            _IncomingScannerData[iStreamSlot].numChansAllocated = iNumChannel;
                            iStreamSlot++;
                        }
                        if (iBotBufPos > 0)
                        {
                            _IncomingScannerData[iStreamSlot].Allocate(bImgNumber, bPhxScanId1, bPhxScanId2, bPhxScanId3, bBitDepth, iImageHeight, iImageWidth);
                            _IncomingScannerData[iStreamSlot].StreamName = "Bottom head image";
                            _IncomingScannerData[iStreamSlot].HeadNum = 1;
                            _IncomingScannerData[iStreamSlot].scanDPI = _LastDPISetIntoMode;

                            int pos = 0;
                            for (int y = 0; y < iImageHeight; y++)
                            {
                                for (int chan = 0; chan < iNumChannel; chan++)
                                {
                                    if (bBitDepth > 8)
                                    {
                                        for (int x = 0; x < iImageWidth; x++)
                                        {
                                            _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = (UInt16)(RcvDataBot[pos++] + (RcvDataBot[pos++] << 8));
                                        }
                                    }
                                    else
                                    {
                                        for (int x = 0; x < iImageWidth; x++)
                                        {
                                            _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = RcvDataBot[pos++];
                                        }

                                    }

                                }
                            }
                            _IncomingScannerData[iStreamSlot].Height = iImageHeight;
                            _IncomingScannerData[iStreamSlot].Width = iImageWidth;
                            _IncomingScannerData[iStreamSlot].numChansAllocated = iNumChannel;
                            iStreamSlot++;
                        }

                        if (iTopOMRBufPos > 0)
                        {
                            // OMR slots are allocated as 8-bit with byte 8 as the image number and
                            // zero scan ids.
                            _IncomingScannerData[iStreamSlot].Allocate(bOMRDefinitions, 0, 0, 0, 8, iOMRImageHeight, iOMRWidth);
                            _IncomingScannerData[iStreamSlot].StreamName = "Top head OMR";
                            _IncomingScannerData[iStreamSlot].HeadNum = 2;
                            // OMR slots get a DPI of 1, while image slots take
                            // _LastDPISetIntoMode.
                            _IncomingScannerData[iStreamSlot].scanDPI = 1;
                            int pos = 0;
                            for (int y = 0; y < iOMRImageHeight; y++)
                            {
                                for (int chan = 0; chan < iOMRChannelCount; chan++)
                                {
                                    for (int x = 0; x < iOMRWidth; x++)
                                    {
                                        _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = (RcvDataTopOMR[pos++]);
                                    }
                                }
                            }
                            _IncomingScannerData[iStreamSlot].Height = iOMRImageHeight;
                            _IncomingScannerData[iStreamSlot].Width = iOMRWidth;
                            _IncomingScannerData[iStreamSlot].numChansAllocated = iOMRChannelCount;
                            iStreamSlot++;
                        }
                        if (iBotOMRBufPos > 0)
                        {
                            _IncomingScannerData[iStreamSlot].Allocate(bOMRDefinitions, 0, 0, 0, 8, iOMRImageHeight, iOMRWidth);
                            _IncomingScannerData[iStreamSlot].StreamName = "Bottom head OMR";
                            _IncomingScannerData[iStreamSlot].HeadNum = 3;
                            _IncomingScannerData[iStreamSlot].scanDPI = 1;
                            int pos = 0;
                            for (int y = 0; y < iOMRImageHeight; y++)
                            {
                                for (int chan = 0; chan < iOMRChannelCount; chan++)
                                {
                                    for (int x = 0; x < iOMRWidth; x++)
                                    {
                                        _IncomingScannerData[iStreamSlot].RawHeadData[x, y, chan] = (RcvDataBotOMR[pos++]);
                                    }

                                }
                            }
                            _IncomingScannerData[iStreamSlot].Height = iOMRImageHeight;
                            _IncomingScannerData[iStreamSlot].Width = iOMRWidth;
                            _IncomingScannerData[iStreamSlot].numChansAllocated = iOMRChannelCount;
                            iStreamSlot++;
                        }
                        if (!_bQuietMode)
                        {
                            _frm.AddItemToStatus("******* Image Updated *******");
                        }

                    }
                    else
                    {
                       // _iPickDelay is slept only when streams are not being kept.
                       if (_iPickDelay > 0)
                       {
                            Thread.Sleep(_iPickDelay);
                        }
                    }
                    // The only place the return value becomes true. finally reads it to decide
                    // whether to sound the alarm.
                    bRetval = true;
                }
                else
                {
                    if (!_bQuietMode)
                    {
                        _frm.AddItemToStatus("******* Scan Failed *******");
                    }
                }

            }
            catch (Exception ex)
            {
                // Verbose mode adds the stack trace to the status line.
                if (_bVerboseOutput)
                {
                    _frm.AddItemToStatus("** Scanning Error:" + ex.Message + " - Stack" + ex.StackTrace);
                }
                else
                {
                    _frm.AddItemToStatus("** Scanning Error:" + ex.Message);
                }
                // After any failure, a live feed scan sends "K" with "1", whatever feedFlag is, so
                // the sheet is dealt with even after a pass failure.
                if (!bStaticScan && !_bDiskDataSource)
                {
                    SendCommand("K", "1", "", "", "", "", "", 2000);
                }
                // Clears the transfer buffer so that leftover packets from the failed pass are not
                // read as the next sheet's header.
                ClearTransferBuffer(false, true);
                // Kept after the method returns so the caller can see why the pass failed.
                _ScanningSystemError = ex.Message;
            }
            finally
            {
                // The alarm sounds for any failed pass, including a packet error that throws
                // nothing, but not when the user has cleared _bScanRunFlag.
                if (!bRetval && _bScanRunFlag)
                {
                    SoundAlarm();
                }
            }

            // Runs after the catch has handled any error, since the catch does not rethrow.
            _bCurrentlyScanningSheet = false;
            return (bRetval);
        }



        /// <summary>
        /// A removal event may be for another USB device. setDevice looks again, and the threads
        /// stop only if no scanner is left.
        /// </summary>
        void usbDevices_DeviceRemoved(object sender, EventArgs e)
        {
            setDevice();
            // Read after setDevice has updated _bScannerPresent, so it reflects the devices now
            // attached.
            if (!_bScannerPresent)
            {
                StopThreads();
            }
        }

        /// <summary>
        /// An attach event also rebinds the device and refreshes the status text and UI through
        /// setDevice.
        /// </summary>
        void usbDevices_DeviceAttached(object sender, EventArgs e)
        {
            setDevice();
        }

        /// <summary>
        /// Tries three VID/PID pairs in turn and keeps the first match. A match below high speed is
        /// dropped. When nothing usable is found, it logs a removal only if a scanner was present,
        /// resets the mode and scanner state, disables initiation, and ends with RefreshUIStates.
        /// </summary>
        public void setDevice()
        {
            // Find the 700 and 700c scanner PIDs.
            int vendorID = 0x0B1F, productID = 0x0701;
            // ModelName is set before each lookup, so after a failed search it holds the last
            // candidate's name, "700c". The removal message uses that name.
            ModelName = "700c";
            // The CyUSB device list is indexed by vendor and product id, and the result is cast to
            // CyUSBDevice.
            loopDevice = usbDevices[vendorID, productID] as CyUSBDevice;

            // The second pair shares the first vendor id and changes ModelName to "700".
            if (loopDevice == null)
            {
                vendorID = 0x0B1F;
                productID = 0x0700;
                ModelName = "700";
                loopDevice = usbDevices[vendorID, productID] as CyUSBDevice;

                // If that didn't work, maybe Cypress has the right VID/PID
                if (loopDevice == null)
                {
                    // The last fallback pair. It reports "700c" and adds a distinct status suffix,
                    // chosen by the vendor check below.
                    vendorID = 0x04B4;
                    productID = 0x00F1;
                    loopDevice = usbDevices[vendorID, productID] as CyUSBDevice;
                    ModelName = "700c";

                }

            }

            // Checked once before the speed test. If the speed test nulls loopDevice, the status
            // text and ConnectEndpoints still run in this block, and the null block below then
            // overwrites the text.
            if (loopDevice != null)
            {
                string szUSBStatus;
                // Only the first vendor id gets the plain label. Any other match is the fallback
                // pair.
                if (vendorID == 0x0B1F)
                {
                    szUSBStatus = "Renvivik iNSIGHT 700 Series";
                }
                else
                {
                    szUSBStatus = "Renvivik iNSIGHT 700 Series (Cypress VID/PID)";
                }
                // A device that is neither SuperSpeed nor high speed is treated as absent. A
                // high-speed link is kept but flagged as slower.
                if (!loopDevice.bSuperSpeed && !loopDevice.bHighSpeed)
                {
                    loopDevice = null;
                }
                else
                {
                    if (loopDevice.bSuperSpeed)
                    {
                        szUSBStatus += " - Connected to USB 3.0 SuperSpeed";
                    }
                    else
                    {
                        szUSBStatus += " - **Connected to USB 2.0, Speed will be reduced.**";
                    }
                }

                // Text is set before ConnectEndpoints, so it shows the chosen device even if that
                // call fails.
                txtUSBStatus.Text = szUSBStatus;
                ConnectEndpoints();
            }

            // Saves the diagnostic flag before the reset below clears it, so the warning after the
            // reset can still see it.
            bool bOldDiag = false;
            // No usable scanner: all mode and state fields go back to their defaults, so a later
            // attach must set the mode again.
            if (loopDevice == null)
            {
                if (_bDiagnosticMode)
                {
                    bOldDiag = true;
                }
                // Logged only when a scanner was marked present, so repeat calls with no device
                // add no further messages.
                if (_bScannerPresent)
                {
                    _frm.AddItemToStatus(string.Format("USB: Renvivik iNSIGHT {0} serial #{1} removed.", ModelName, SerialNumber));
                }
                // All nine _M flags are cleared along with the busy flag.
                _M9On = false;
                _M8On = false;
                _M7On = false;
                _M6On = false;
                _M5On = false;
                _M4On = false;
                _M3On = false;
                _M2On = false;
                _M1On = false;
                _bScannerBusy = false;

                _bFirmwareUpdateMode = false;
                _bDiagnosticMode = false;
                txtUSBStatus.Text = "No Renvivik 700 series scanner found.";
                _bScannerPresent = false;
                // The value -1 marks the DPI, image mode and OMR mode as unknown until a mode is
                // set again.
                _LastDPISetIntoMode = -1;
                _LastImgModeSetIntoMode = -1;
                _LastOMRModeSetIntoMode = -1;
                _SerialNumber = "";
                _bModeHasBeenSet = false;

                // Initiation stays disabled until a device is found and the UI is refreshed.
                btnInitiate.Enabled = false;
                txtCalInfo.Text = "";
                txtLastMode.Text = "Selected Scanner Mode: None / Unknown";
            }

            // Both flags are bools, so & gives the same result as &&. This is true only when the
            // scanner disappeared while diagnostic mode was on.
            if (!_bScannerPresent & bOldDiag)
            {
                chkDiagnosticMode.Checked = false;

                MessageBox.Show("The scanner was removed while in diagnostic service mode.  You must power off the scanner and restart it before using the scanner again.",
                  "Image Diagnostic Tool", MessageBoxButtons.OK);

            }

            // Runs on every path, so the UI always reflects the final device state.
            RefreshUIStates();
        }

    }
}
