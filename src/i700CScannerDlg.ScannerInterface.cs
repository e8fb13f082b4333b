/*
 * Drives a USB scanner through CyUSB bulk endpoints. One OUT endpoint carries escaped ASCII
 * commands and S-record data, one IN endpoint returns ACK/NAK/EOT handshakes and text replies, and
 * a second IN endpoint streams image data. ConnectEndpoints binds and checks the endpoints, drains
 * stale replies, reads the scanner state and applies the sheet length. Commands go out through
 * SendCommandOnce, which waits for an ACK, and the SendCommand variants then wait for an EOT in
 * WaitForResponse, which leaves any printable reply text in _LastResponsePayload. A background
 * reader thread fills _USBImgBuffer while _bUSBImageTransferring is set, WaitForInData drains it,
 * and SetMode with SetHWNormValues pushes mode, LED, head and per-pixel table settings, the tables
 * as S-records through DownloadBlockToScanner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CyUSB;
using System.Threading;

namespace FentaRen
{
    /// <summary>
    /// Summary description for i700CScannerDlg.
    /// </summary>
    public partial class i700CScannerDlg : System.Windows.Forms.Form
    {
        #region PrimaryScannerInterfaceMembers

        /// <summary>
        /// Binds the three bulk endpoints of loopDevice, confirms each is bulk, then talks to the
        /// scanner to learn its state. Each early failure sets _bScannerPresent false and returns.
        /// The bootloader case is the exception: it returns with _bScannerPresent still true and
        /// _bScannerInBootloaderMode set.
        /// </summary>
        private void ConnectEndpoints()
        {
            if (loopDevice == null)
                return;
            // USB endpoint addresses carry the direction in bit 7, so 0x01 is OUT and 0x81 and
            // 0x82 are IN. The as-casts yield null for a missing endpoint or one of another class,
            // and the next check catches that.
            outEndpoint = loopDevice.EndPointOf(0x01) as CyBulkEndPoint;
            inEndpointImg = loopDevice.EndPointOf(0x81) as CyBulkEndPoint;
            inEndpointCmd = loopDevice.EndPointOf(0x82) as CyBulkEndPoint;

            if (outEndpoint == null || inEndpointImg == null || inEndpointCmd == null)
            {
                txtUSBStatus.Text = "Device Configuration mismatch (could not attach to endpoints)";
                _bScannerPresent = false;
                return;
            }

            // Transfer type 2 is bulk.
            if ((outEndpoint.Attributes & 0x03) != 0x02)
            {
                txtUSBStatus.Text = "Device Configuration mismatch (outEndpoint)";
                _bScannerPresent = false;
                return;
            }

            if ((inEndpointImg.Attributes & 0x03) != 0x02)
            {
                txtUSBStatus.Text = "Device Configuration mismatch (inEndpointImg)";
                _bScannerPresent = false;
                return;
            }

            if ((inEndpointCmd.Attributes & 0x03) != 0x02)
            {
                txtUSBStatus.Text = "Device Configuration mismatch (inEndpointCmd)";
                _bScannerPresent = false;
                return;
            }

            // Set before any traffic, because ClearBedBuffer, SendCommandOnce and WaitForResponse
            // all return at once while it is false.
            _bScannerPresent = true;

            // These are 2000 ms per transfer, but WaitForResponse, ClearBedBuffer and the reader
            // thread overwrite these timeouts for their own reads.
            outEndpoint.TimeOut = 2000;
            inEndpointImg.TimeOut = 2000;
            inEndpointCmd.TimeOut = 2000;
            _SerialNumber = "";

            // Drains leftover bytes from the command endpoint so the first status reply is not
            // mixed with an earlier answer.
            ClearBedBuffer();

            // ClearTransferBuffer(true) empties _USBImgBuffer without logging. It also calls
            // VerifyStartUSBThread itself.
            VerifyStartUSBThread();
            ClearTransferBuffer(true);
            StopThreads();
            

            // Find out what state we are in by checking the status.
            if (!SendCommandPurge("A", "4", "", "", "", "", ""))
            {
                // If the first status query fails, "M","0" is sent once with its result ignored
                // and the query is retried. A second failure marks the scanner absent.
                SendCommandPurge("M", "0", "", "", "", "", "");
                if (!SendCommandPurge("A", "4", "", "", "", "", ""))
                {
                    _frm.AddItemToStatus(String.Format("Unable to obtain the current scanner state.  Please check the scanner and the connections."));
                    _bScannerPresent = false;
                    return;
                }
            }

            // Converts the text that the EOT stage of the "A","4" query left in
            // _LastResponsePayload into the status word. Bits 31 and 30 are tested below.
            UInt32 Status = LastPayloadToUInt32();

            // Check if we are in bootloader mode.  If so, we missed the chance to update firmware after powering on.
            if ((Status & 0x80000000) > 0)
            {
                _frm.AddItemToStatus(String.Format("The attached scanner is in bootloader mode and cannot be used until its firmware is updated."));
                _bScannerInBootloaderMode = true;
                return;
            }

            // Check if we are faulted.  If so, send the scanner into normal mode.
            if ((Status & 0x40000000) > 0)
            {
                // This goes out as ESC then "0,0M", unlike the recovery command above, which sends
                // only "0".
                if (!SendCommand("M", "0", "0", "", "", "", ""))
                {
                    _frm.AddItemToStatus(String.Format("Unable to put the scanner into normal operating mode."));
                    _bScannerPresent = false;
                    return;
                }
            }


            // Reached when neither bit stopped setup, including a faulted scanner that accepted
            // the "M" command.
            _bScannerInBootloaderMode = false;


            // When no serial number is available, the norm settings and sheet length are left
            // unchanged and only a warning is logged.
            if (!String.IsNullOrWhiteSpace(SerialNumber))
            {
                // The norm file name and model are built from the model and serial and saved to
                // settings before LoadCalAndNormTables is called.
                string szNormFile = "iNSIGHT " + ModelName + " " + SerialNumber + " Normalization";
                FentaRen.Properties.Settings.Default.LastNormFileName = szNormFile;
                FentaRen.Properties.Settings.Default.LastScannerModelAttached = "iNSIGHT " + ModelName;


                if (_MainFormRef.LoadCalAndNormTables())
                    txtCalInfo.Text = "Matching norm loaded into memory";
                else
                    txtCalInfo.Text = "No norm in memory.";

                // 5000 tenths of a millimetre is 500 mm. A failure here is only logged and does
                // not clear _bScannerPresent.
                if (!SendCommand("M", "3", "5000", "", "", "", ""))   // Sheet length in .1mm
                    _frm.AddItemToStatus("The scanner did not properly respond to the set sheet length command.");
                
                _frm.AddItemToStatus(String.Format("USB: Renvivik iNSIGHT {0} serial #{1} connected.", ModelName, SerialNumber));
            }
            else
            {
                _frm.AddItemToStatus(String.Format("Unable to obtain serial number from scanner.  Calibration and normalization will not be correct."));
            }
        }


        /// <summary>
        /// Empties _USBImgBuffer while forcing _bUSBImageTransferring true, so the reader thread
        /// keeps pulling from the image endpoint and anything still in flight lands in the buffer
        /// and is cleared too. It loops until a Clear call finds nothing, then restores the flag to
        /// its earlier value. With bWaitForAllClear false there are no sleeps, so the loop may
        /// finish before the reader adds more.
        /// </summary>
        public static void ClearTransferBuffer(bool bQuiet = false, bool bWaitForAllClear = true)
        {
            int iCleared = 0;
            int iCurrentlyCleared = 0;

            VerifyStartUSBThread();

            bool bWasTransferring = _bUSBImageTransferring;
            _bUSBImageTransferring = true;

            if (bWaitForAllClear)
                Thread.Sleep(10);

            do
            {
                iCurrentlyCleared = _USBImgBuffer.Clear();
                iCleared += iCurrentlyCleared;

                // This gives the USBImageReadThread a chance to un-block after a .Read
                if (bWaitForAllClear)
                    Thread.Sleep(10);

            } while (iCurrentlyCleared > 0);

            // iCleared totals every pass. For example, passes clearing 8192, 1024 and 0 bytes log
            // 9216.
            if (iCleared > 0 && bQuiet == false)
                _frm.AddItemToStatus(String.Format("ClearTransferBuffer Cleared {0}.", ShowSize(iCleared)));

            _bUSBImageTransferring = bWasTransferring;
        }

        /// <summary>
        /// Returns exactly Size bytes or 0. It polls every 1 ms until _USBImgBuffer holds at least
        /// Size bytes, then dequeues Size bytes into buf from offset 0. A partial amount is never
        /// handed out; after WaitTimeout ms (8000 by default) it returns 0 and leaves the data
        /// queued. buf must hold at least Size bytes.
        /// </summary>
        public static int WaitForInData(ref byte[] buf, int Size, int WaitTimeout = 8000)
        {
            int iStart;

            if (_bDiskDataSource == true) // Get data from disk file instead of the USB (faster debugging)
            {
                // In disk mode the result can be short and WaitTimeout is ignored. With Size 4096
                // and 1000 bytes left, it reads and returns 1000, then returns 0 once the file is
                // used up.
                int Avail = Math.Min(Size, _TotalBytesOnDiskSource - _BytesReadFromDiskSource);
                if (Avail > 0)
                {
                    _DiskSource.Read(buf, 0, Avail);
                    _BytesReadFromDiskSource += Avail;
                    return Avail;
                }
                return 0;
            }

            // Wait for requested amount of data to arrive in the internal buffer.
            iStart = Environment.TickCount;
            do
            {
                if (_USBImgBuffer.Length >= Size)
                {
                    _USBImgBuffer.Dequeue(ref buf, 0, Size);
                    return Size;
                }
                Thread.Sleep(1);
            } while (Environment.TickCount < (iStart + WaitTimeout));

            return 0;
        }


        // Endpoint 1 is the USB-in endpoint.  Since we are using high-speed with 512-byte buffers, we have to loop to receive a single
        //  USB transfer.
        public static void USBImageReadThread()
        {
            // Runs until _bUSBReadRunFlag or _bScannerPresent becomes false, or an exception ends
            // it. _bUSBReadThreadIsRunning tracks the thread's life and is cleared in finally.
            _frm.AddItemToThreads(String.Format("USBImageReadThread Started."));
            _bUSBReadThreadIsRunning = true;
            try
            {
                int iReadFromScanner;
                int iRecommendedBlockSize;

                // The end-of-transfer test below uses 1024 bytes for SuperSpeed and 512 otherwise,
                // independent of the endpoint's own packet size.
                if (loopDevice.bSuperSpeed == true)
                    iRecommendedBlockSize = 1024;
                else
                    iRecommendedBlockSize = 512;

                // Each read asks for 16 maximum-size packets, for example 16 × 512 = 8192 bytes.
                int iUSBBlockSize = inEndpointImg.MaxPktSize * 16;
                byte[] bt = new byte[iUSBBlockSize];
                // 5000 ms replaces the 2000 ms set in ConnectEndpoints, so a read with nothing
                // arriving blocks for up to 5 s.
                inEndpointImg.TimeOut = 5000;

                while (_bUSBReadRunFlag && _bScannerPresent)
                {
                    if (_bUSBImageTransferring == true)
                    {
                        // A USB transfer may contain a large amount of data, but if
                        //  the return is not the max size we can assume its the
                        //  end of transfer.  Add it all to the queue.
                        iReadFromScanner = iUSBBlockSize;
                        // XferData sets iReadFromScanner to the bytes actually received, so it is
                        // reset to the full block size before every read.
                        inEndpointImg.XferData(ref bt, ref iReadFromScanner);

                        if (iReadFromScanner > 0)
                        {
                            _USBImgBuffer.Enqueue(ref bt, 0, iReadFromScanner);

                            // If writing to the capture file fails, the file is closed and capture
                            // is disabled, while filling _USBImgBuffer continues.
                            if(_USBWriterEnabled == true)
                            {
                                // Append the data to this file.
                                try
                                {
                                    _USBWriter.Write(bt, 0, iReadFromScanner);
                                }
                                catch
                                {
                                    _frm.AddItemToStatus("Error: unable to write USB data to capture file.");
                                    try { _USBWriter.Close(); } catch { };
                                    _USBWriterEnabled = false;
                                }
                            }

                            // Any non-max size packet indicates the end of a data transfer.
                            if ((iReadFromScanner % iRecommendedBlockSize) > 0)
                            {
                                // A read of 8192 gives 8192 % 512 = 0, so the transfer continues.
                                // A read of 3000 gives 440, so the flag drops and the thread idles
                                // until something sets it again. Only lengths that are not a
                                // multiple of the block size end a transfer this way.
                                _frm.AddItemToThreads(String.Format("Xfer Term Signal, {0} bytes", iReadFromScanner));
                                _bUSBImageTransferring = false;
                            }
                        }
                    }
                    else
                        Thread.Sleep(0);
                }
            }
            catch (Exception ex)
            {
                _frm.AddItemToThreads(String.Format("USBImageReadThread error {0}.", ex.Message));
            }
            finally
            {
                _frm.AddItemToThreads(String.Format("USBImageReadThread Ended."));
                _bUSBReadThreadIsRunning = false;
            }
        }


        // Bed firmware returns a <NAK> when a command can't be processed.  We need to clean out the buffer and
        //  change our headshake to read a correct response.  NOTE: Can't use standard WaitForResponse because
        //  the string is not cr,lf terminated.
        private static void ClearBedBuffer()
        {
            // Returns at once when no scanner is present, so draining only happens once
            // _bScannerPresent is true.
            if (!_bScannerPresent)
                return;

            int iCount = 16;
            byte[] buf = new byte[iCount];

            UInt32 viTimeout;

            // Set small timeout
            viTimeout = inEndpointCmd.TimeOut;
            // A 5 ms timeout makes each read return quickly when nothing is pending. The loop
            // reads 16-byte chunks until a read gets 0 bytes, so it runs for as long as the
            // scanner keeps sending; the original timeout is restored afterwards.
            inEndpointCmd.TimeOut = 5;

            do
            {
                iCount = 16;
                inEndpointCmd.XferData(ref buf, ref iCount);
            } while (iCount > 0);

            inEndpointCmd.TimeOut = viTimeout;
        }


        // Dump out the bytes being sent with string cast.
        public static void DumpOutBytes(ref byte[] Cmd, string strCmt = "")
        {
            // Logs only when _bVerboseOutput is set. ESC (0x1b) shows as [ESC] and every other
            // byte is cast straight to a char, so a frame from SendCommandOnce reads like
            // "[ESC]3,5000M". Cmd may be null, which gives just the prefix and comment.
            if (_bVerboseOutput == false)
                return;

            string sCheck = "S<- ";
            if (Cmd != null)
            {
                for (int i = 0; i < Cmd.Length; i++)
                {
                    if( Cmd[i] == 0x1b)
                        sCheck += string.Format("[ESC]");
                    else
                        sCheck += Convert.ToChar(Cmd[i]);
                }
            }
            if (strCmt.Length > 0)
            {
                sCheck += " - ";
                sCheck += strCmt;
            }
            _frm.AddItemToSent(sCheck);

        }


        // Dump out the bytes being received with string cast.
        public static void DumpInBytes(ref byte[] Cmd, string strCmt = "")
        {
            // Walks the whole array, not just the bytes filled by the last read. Zero bytes are
            // skipped, EOT, ACK and NAK are shown by name, bytes 32–126 appear as text and others
            // as hex such as [0x13]. The line goes to the sent log with an "S->" prefix.
            if (_bVerboseOutput == false)
                return;

            string sCheck = "S-> ";
            for (int i = 0; i < Cmd.Length; i++)
            {
                int wCh = Cmd[i];
                if(wCh != 0) //mask off the 0
                {
                    switch (wCh)
                    {
                        case 0x04:
                            sCheck += "[EOT]";
                            break;
                        case 0x06:
                            sCheck += "[ACK]";
                            break;
                        case 0x15:
                            sCheck += "[NAK]";
                            break;
                        default:
                            // Show printable characters 
                            if (wCh >= 32 && wCh <= 126)
                                sCheck += Convert.ToChar(Cmd[i]);
                            else
                                sCheck += String.Format("[0x{0:X}]", wCh);
                            break;
                    }
                }
            }

            if (strCmt.Length > 0)
            {
                sCheck += " - ";
                sCheck += strCmt;
            }


            _frm.AddItemToSent(sCheck);

        }


        // Public version of the command send that tries three times.
        public static bool SendCommand(string CMD, string Param1 = "", string Param2 = "", string Param3 = "",
                                                             string Param4 = "", string Param5 = "", string Param6 = "", double WaitTimeout = 2000, int iNumTries = 3)
        {
            // Only the send-and-ACK stage is retried. Once a try is ACKed, the EOT wait decides
            // the result, and a failure there is not retried. Both stages use the same
            // WaitTimeout.
            for (int i = 0; i < iNumTries; i++)
            {
                if (SendCommandOnce(CMD, Param1, Param2, Param3, Param4, Param5, Param6, WaitTimeout))
                    return WaitForResponse(WaitTimeout);
            }

            return false;
        }


        public static bool SendCommandPurge(string CMD, string Param1 = "", string Param2 = "", string Param3 = "",
                                                                     string Param4 = "", string Param5 = "", string Param6 = "", double WaitTimeout = 2000, int iNumTries = 3)
        {
            for (int i = 0; i < iNumTries; i++)
            {
                // Drains the command endpoint before every attempt so a late reply to an earlier
                // try is not taken as this one's ACK.
                ClearBedBuffer();
                if (SendCommandOnce(CMD, Param1, Param2, Param3, Param4, Param5, Param6, WaitTimeout))
                    return WaitForResponse(WaitTimeout);
            }

            return false;
        }


        public static bool SendCommandNoEOT(string CMD, string Param1 = "", string Param2 = "", string Param3 = "",
                                                                      string Param4 = "", string Param5 = "", string Param6 = "", double WaitTimeout = 2000, int iNumTries = 3)
        {
            for (int i = 0; i < iNumTries; i++)
            {
                // Succeeds on the ACK alone. Any EOT and reply text that follow are left unread on
                // the command endpoint.
                if (SendCommandOnce(CMD, Param1, Param2, Param3, Param4, Param5, Param6, WaitTimeout))
                    return true;
            }

            return false;
        }

        // Builds and sends an escaped ASCII command and waits for the scanner to acknowledge it.
        // Params 1-6 are optional and each can be "".
        public static bool SendCommandOnce(string CMD, string Param1, string Param2, string Param3, 
                                                                 string Param4, string Param5, string Param6, double WaitTimeout = 2000)
        {
            // Returns false without sending anything when no scanner is present.
            if (!_bScannerPresent)
                return false;

            // The leading space reserves byte 0 for the ESC written below and makes Length greater
            // than 0 from the start. As a result, every parameter after Param1 gets a comma even
            // when Param1 is empty: Param1 "" and Param2 "7" give " ,7". CMD "M" with "3" and
            // "5000" builds " 3,5000M".
            string szCommand = " ";
            bool bRetVal = false;

            byte[] Command;
            int Len;

            if (Param1.Length > 0)
                szCommand += Param1;
            if (Param2.Length > 0)
            {
                if (szCommand.Length > 0)
                    szCommand += ",";
                szCommand += Param2;
            }
            if (Param3.Length > 0)
            {
                if (szCommand.Length > 0)
                    szCommand += ",";
                szCommand += Param3;
            }
            if (Param4.Length > 0)
            {
                if (szCommand.Length > 0)
                    szCommand += ",";
                szCommand += Param4;
            }
            if (Param5.Length > 0)
            {
                if (szCommand.Length > 0)
                    szCommand += ",";
                szCommand += Param5;
            }
            if (Param6.Length > 0)
            {
                if (szCommand.Length > 0)
                    szCommand += ",";
                szCommand += Param6;
            }

            // The command follows its parameters, so a command with no parameters, such as "D",
            // goes out as ESC then "D".
            szCommand += CMD;


            // Send the command to the scanner
            Command = System.Text.Encoding.ASCII.GetBytes(szCommand);
            // Relies on byte 0 being the space added above. ASCII encoding turns any non-ASCII
            // character in the parameters into '?'.
            Command[0] = 0x1b;          // Use 1-character escape during transmission

            DumpOutBytes(ref Command);


            Len = Command.Length;
            // A failed OUT transfer returns false without waiting, and SendCommand then tries
            // again.
            if (!outEndpoint.XferData(ref Command, ref Len))
                return false;

            inEndpointCmd.TimeOut = 100; //100ms delay on max receive timeout per character because we don't know how much we are getting.
            // Waits for ACK. A NAK or EOT ends the wait with false.
            if (WaitForResponse(WaitTimeout, true))
                bRetVal = true;

            return bRetVal;
        }


        // Build and send a raw data string that does not require an escape or an \r.
        private static bool SendRawData(string Data, double WaitTimeout = 1000)
        {
            // Sends Data exactly as given, with no ESC, parameters or line end, and waits up to
            // WaitTimeout ms for an ACK.
            bool bRetVal = false;

            byte[] Command;
            int Len;

            // Send the command to the scanner
            Command = System.Text.Encoding.ASCII.GetBytes(Data);
            // Checked after encoding, but before anything is written, so nothing leaves when no
            // scanner is present.
            if (!_bScannerPresent)
                return false;

            DumpOutBytes(ref Command);

            Len = Command.Length;
            if (!outEndpoint.XferData(ref Command, ref Len))
                return false;

            inEndpointCmd.TimeOut = 100; // See note in SendCommandOnce
            if (WaitForResponse(WaitTimeout, true))
                bRetVal = true;

            return bRetVal;
        }


        
        // Wait for scanner to respond after sending a command.
        private static bool WaitForResponse(double WaitTimeout = 5000, bool WaitAck = false)
        {


            // Reads the command endpoint in chunks of up to 16 bytes until the awaited handshake
            // arrives or WaitTimeout ms pass. With WaitAck, ACK ends the wait with true and NAK or
            // EOT end it with false. Without WaitAck, only EOT ends it (true) and ACK and NAK
            // bytes are skipped. Printable bytes seen before the end are collected in
            // _LastResponsePayload, which is cleared on entry, so after SendCommand it holds only
            // the EOT-stage text.
            string sMessage;
            bool bRetVal = false;

            // The buffer is sized to the endpoint's max packet size, while each read below asks
            // for 16 bytes.
            int iCount = inEndpointCmd.MaxPktSize;
            byte[] Response = new byte[iCount];

            _LastResponsePayload = "";

            // Get the response from the scanner
            if (!_bScannerPresent)
                return false;

            string szSearchingFor;
            if (WaitAck)
                szSearchingFor = "ACK";
            else
                szSearchingFor = "EOT";

            // The endpoint timeout equals the whole wait, so one blocking read can take up to
            // WaitTimeout ms. The cast drops any fraction.
            inEndpointCmd.TimeOut = (uint)WaitTimeout;

            bool bFinishedWaiting = false;
            double iStart = Environment.TickCount;
            do
            {
                iCount = 16;                              // The firmware may return one byte at a time and wait for second call or return large list
                inEndpointCmd.XferData(ref Response, ref iCount);

                string Warning = "";

                // Scanning stops at the byte that ends the wait. Later bytes in the same chunk are
                // neither classified nor added to the payload.
                for (int i = 0; i < iCount && (bFinishedWaiting == false); i++)
                {
                    switch(Response[i])
                    {
                        case 0x6:           //ACK
                            if (WaitAck)
                            {
                                bFinishedWaiting = true;
                                bRetVal = true;
                            }

                            break;

                        case 0x15:          // NAK  (Bed removes the <CR> automatically without delay before response, requires clear)
                            if (WaitAck)
                            {
                                bFinishedWaiting = true;
                                bRetVal = false;
                                Warning = " Command was NAKed";
                            }
                            break;

                        case 0x04:          // EOT
                            // Without WaitAck, EOT means success. With WaitAck, an EOT still ends
                            // the wait but leaves bRetVal false and tags the dump " Unexpected".
                            bFinishedWaiting = true;
                            if (WaitAck == false)
                            {
                                bFinishedWaiting = true;
                                bRetVal = true;
                            }
                            else
                                Warning = " Unexpected";

                            break;

                        case 0x00:          // Timeout (wait more), or <CRI>
                            break;

                        case 0x13:          // Not expected, ignore <DC3>
                            break;                           

                        default:           // Append other ascii chars, exclude non-printables.
                            byte tmp = Response[i];
                            if (tmp >= 32 && tmp <= 127)
                                _LastResponsePayload += Convert.ToChar(tmp);
                            break;
                    }
                }

                if (iCount > 0)
                    DumpInBytes(ref Response, Warning);

            }
            while (bFinishedWaiting == false && (Environment.TickCount - iStart < WaitTimeout));


            // With WaitTimeout 0 the loop makes a single read, and no timeout message is logged.
            if ((bFinishedWaiting == false) && (WaitTimeout > 0))
            {
                sMessage = String.Format("Bed not responding - Timeout waiting for {0}", szSearchingFor);
                _frm.AddItemToStatus(sMessage);
            }

            return bRetVal;
        }


        // Disable any overwritten LEDs.
        private void DisableLEDs(int iHead)
        {
            // Each of the 16 listed values is written as 0 on the given head with
            // "H","1",head,value,"0". The first write that gets no reply stops the rest.
            int[] iLED = new int[16] { 287, 288, 289, 290, 291, 292, 293, 294, 295, 296, 297, 298, 
                                                               299, 300, 301, 302 };
            for (int i = 0; i < iLED.Length; i++)
            {
                if (!SendCommand("H", "1", iHead.ToString(), iLED[i].ToString(), "0", "", "", 2000, 3))
                {
                    _frm.AddItemToStatus("Bed not responding to register programming in DisableLEDs.");
                    return;
                }
            }
        }


        /// <summary>
        /// Checks the three mode numbers, sends mode select "M","2", programs the RGB and IR LED
        /// currents for the mapped mode index, then optionally loads hardware normalization.
        /// _bScannerBusy is true during the exchange. _bModeHasBeenSet becomes true only after the
        /// mode and currents are accepted; a failure in SetHWNormValues still marks the mode set
        /// but returns false.
        /// </summary>
        private bool SetMode(int iOMRMode, int iIMGMode, int iResMode, bool bRAWMode, 
                                                    bool bIgnoreCal = false, bool bVerbose = false, bool bIgnorePerColValues = false)
        {
            // These arrays are indexed by the mode numbers checked below: OMR 1–2, image 0–6,
            // resolution 0–3. Entry 0 of szOMRModes is never shown because OMR 0 is rejected.
            string[] szOMRModes = new string[] { "!Invalid!", "IR", "Red" };
            string[] szImgModes = new string[] { "None", "IR", "Red", "Green", "Blue", "Grayscale", "RGB" };
            string[] szResModes = new string[] { "200DPI", "240DPI", "300DPI", "600DPI" };
            string[] szCalModes = new string[] { "8bit Calibrated", "16bit Uncalibrated" };
            
            // HW supported modes right now.
            if (iOMRMode < 1 || iOMRMode > 2)
            {
                _frm.AddItemToStatus("Bad OMR mode selection sent to SetMode.");
                return false;
            }

            if (iIMGMode < 0 || iIMGMode > 6)
            {
                _frm.AddItemToStatus("Bad Image mode selection sent to SetMode.");
                return false;
            }

            if (iResMode < 0 || iResMode > 3)
            {
                _frm.AddItemToStatus("Bad Resolution mode selection sent to SetMode.");
                return false;
            }

            ClearBedBuffer();

            // The mode index selects the row used in every _PhxNormData table below and in
            // SetHWNormValues. With RAW, OMR 1 and image 6, the label reads OMR None and Image
            // RGBI, for example "#n, OMR:None, Image:RGBI 300DPI 16bit Uncalibrated.".
            int ModeIndex = MainForm._PhxNormData.MapModeSettingsToModeNumber(iOMRMode, iIMGMode, iResMode);

            // Show LAMP mode in console when RAW selected and none are there.
            if(bRAWMode == true && iOMRMode == 1 && iIMGMode == 6)
                _LastScannerModeTxt = String.Format("#{0}, OMR:None, Image:RGBI {1} {2}.", ModeIndex,
                                                                        szResModes[iResMode], szCalModes[bRAWMode ? 1 : 0]);
            else
                _LastScannerModeTxt = String.Format("#{0}, OMR:{1}, Image:{2} {3} {4}.", ModeIndex, szOMRModes[iOMRMode], 
                                                                        szImgModes[iIMGMode], szResModes[iResMode], szCalModes[bRAWMode ? 1 : 0]); 

            if (bVerbose)
                _frm.AddItemToStatus(String.Format("-- Set mode - {0}", _LastScannerModeTxt));

            // Show old mode until new mode is set
            txtLastMode.Text = "Scanner Mode: " + _LastScannerModeTxt;
            // Cleared before sending, so a failed mode select leaves _bModeHasBeenSet false.
            // RefreshUIStates shows the busy state before the exchange starts.
            _bModeHasBeenSet = false;
            _bScannerBusy = true;
            RefreshUIStates();

            // OMR 1, image 6, 300 DPI (2) and RAW build "1,6,2,1M" behind the ESC.
            if (!SendCommand("M", "2", iOMRMode.ToString(), iIMGMode.ToString(), iResMode.ToString(), 
                                            bRAWMode ? "1" : "0", ""))
            {
                _frm.AddItemToStatus("Bed not responding to scan mode select.");
                _bScannerBusy = false;
                RefreshUIStates();
                return false;
            }

            // Recorded as soon as the mode select succeeds, even if LED programming below fails.
            _LastDPISetIntoMode = iResMode;
            _LastImgModeSetIntoMode = iIMGMode;
            _LastOMRModeSetIntoMode = iOMRMode;

            // Now we may set individual register overrides.
            if (bVerbose)
                _frm.AddItemToStatus(String.Format("    RGB LED current set to {0}mA.", MainForm._PhxNormData.iLEDCurrent[ModeIndex, 0]));

            // The RGB current is capped at 25 and the IR current at 50 before sending, so a stored
            // 40 goes out as 25. The verbose log above shows the uncapped value.
            if (!SendCommand("H", "100", "0", Math.Min(25, MainForm._PhxNormData.iLEDCurrent[ModeIndex, 0]).ToString(), "", "", ""))
            {
                _frm.AddItemToStatus("Bed not responding to RGB LED current programming.");
                _bScannerBusy = false;
                RefreshUIStates();
                return false;
            }

            if (bVerbose)
                _frm.AddItemToStatus(String.Format("    IR LED current set to {0}mA.", MainForm._PhxNormData.iLEDCurrent[ModeIndex, 1]));

            if (!SendCommand("H", "100", "1", Math.Min(50, MainForm._PhxNormData.iLEDCurrent[ModeIndex, 1]).ToString(), "", "", ""))
            {
                _frm.AddItemToStatus("Bed not responding to IR LED current programming.");
                _bScannerBusy = false;
                RefreshUIStates();
                return false;
            }

            // Send temp cal info to scanner
            bool bStatus = true;
            if (!bIgnoreCal)
                bStatus = SetHWNormValues(ModeIndex, bVerbose, bIgnorePerColValues);

            // Reached even when SetHWNormValues failed, and its result is what SetMode returns.
            _bModeHasBeenSet = true;
            _bScannerBusy = false;

            RefreshUIStates();
            // Sets the button font back to regular once a mode has been applied.
            cmdSetMode.Font = new Font(cmdSetMode.Font, FontStyle.Regular);

            return bStatus;
        }


        // Download current calibration and normalization to HW so we don't need to send a header with the scan request.
        private bool SetHWNormValues(int iModeIndex, bool bVerbose = false, bool bIgnorePerColValues = false)
        {
            // For head 0 and then head 1, sends vRef, then offset and gain for 6 taps, then LED
            // on-time factors, then the per-pixel offset and gain tables. A stored -1 means the
            // value is missing and is replaced by a default: vRef 17, offset 128, gain 6,
            // single-channel on-time 255. The first command with no reply returns false, and
            // nothing after it is sent.
            for (int iHead = 0; iHead < 2; iHead++)
            {
                // The data in the files is the source of truth for the vRef unless it is missing.  If so, apply the default.
                int ivRef = MainForm._PhxNormData.iHeadVref[iModeIndex, iHead];
                if (ivRef == -1)
                    ivRef = 17;

                if (bVerbose == true)
                    _frm.AddItemToStatus(String.Format("-- Apply mode {0} AFE Normalization for head {1} - vRef {2}.", iModeIndex, iHead, ivRef));

                if (!SendCommand("H", "2", iHead.ToString(), ivRef.ToString(), "", "", ""))
                {
                    _frm.AddItemToStatus("Bed not responding to vRef programming.");
                    return false;
                }

                // The data in the files is the source of truth for the offset and gain per tap unless they are missing.  If so, apply the defaults.
                for (int iTap = 0; iTap < 6; iTap++)
                {
                    int iOffset = MainForm._PhxNormData.iHeadOffset[iModeIndex, iHead, iTap];
                    if (iOffset == -1)
                        iOffset = 128;

                    int iGain = MainForm._PhxNormData.iHeadGain[iModeIndex, iHead, iTap];
                    if (iGain == -1)
                        iGain = 6;

                    if (bVerbose == true)
                        _frm.AddItemToStatus(String.Format("   Tap {0} - offset {1}, gain {2}.", iTap, iOffset, iGain));

                    if (!SendCommand("H", "3", iHead.ToString(), iTap.ToString(), iOffset.ToString(), "", ""))
                    {
                        _frm.AddItemToStatus("Bed not responding to offset programming.");
                        return false;
                    }

                    if (!SendCommand("H", "4", iHead.ToString(), iTap.ToString(), iGain.ToString(), "", ""))
                    {
                        _frm.AddItemToStatus("Bed not responding to gain programming.");
                        return false;

                    }

                    // Lets the UI process pending messages between taps, so UI event handlers can
                    // run partway through this sequence.
                    Application.DoEvents();
                }

                // Each of the 4 slots names a channel. Channel 5 uses this slot's factor and the
                // next two, channels 1–4 use one slot, and any other value is skipped.
                for (int i = 0; i < 4; i++)
                {
                    int iChannel = MainForm._PhxNormData.iRelativePwrFactorChan[iModeIndex, iHead, i];

                    // White light factor applied to all three eye channels
                    if (iChannel == 5)
                    {
                        // Scales 0–255 down to 0–85: 255 gives 85 and 128 gives round(42.67) = 43.
                        // A stored -1 is not defaulted here and scales to 0.
                        int iRedOnTimeFact = (int)Math.Round((MainForm._PhxNormData.iRelativePwrFactor[iModeIndex, iHead, i] / 255.0) * 85.0);
                        int iGreenOnTimeFact = (int)Math.Round((MainForm._PhxNormData.iRelativePwrFactor[iModeIndex, iHead, i + 1] / 255.0) * 85.0);
                        int iBlueOnTimeFact = (int)Math.Round((MainForm._PhxNormData.iRelativePwrFactor[iModeIndex, iHead, i + 2] / 255.0) * 85.0);

                        if (bVerbose == true)
                            _frm.AddItemToStatus(String.Format("    LED white channel on-time factor - red: {0}, green: {1}, blue: {2} of 255.", 
                                                iRedOnTimeFact, iGreenOnTimeFact, iBlueOnTimeFact));

                        if (!SendCommand("H", "101", iHead.ToString(), "5",
                                                       iRedOnTimeFact.ToString(), iGreenOnTimeFact.ToString(), iBlueOnTimeFact.ToString()))
                        {
                            _frm.AddItemToStatus("Bed not responding to LED on-time programming.");
                            return false;
                        }

                    }
                    else if (iChannel > 0 && iChannel < 5)
                    {
                        int iOnTimeFact = MainForm._PhxNormData.iRelativePwrFactor[iModeIndex, iHead, i];
                        if (iOnTimeFact == -1)
                            iOnTimeFact = 255;

                        if (bVerbose == true)
                            _frm.AddItemToStatus(String.Format("    LED head {2} channel {0} on-time factor of: {1} of 255.", iChannel, iOnTimeFact, iHead));

                        // On-time is 1/255th of the max per mode LED setting in flash.  This attenuates the LED power on a per-channel basis.
                        if (!SendCommand("H", "101", iHead.ToString(), iChannel.ToString(), iOnTimeFact.ToString(), "", ""))
                        {
                            _frm.AddItemToStatus("Bed not responding to LED on-time programming.");
                            return false;
                        }
                    }
                }


                // Now load up the per-pixel normalization factors.
                for (int i = 0; i < 4; i++)
                {
                    string sChannel;
                    int iChan=-1;


                    // ColumnChanDesc returns the label and sets iChan. -1 means no table exists
                    // for this slot, and that slot is skipped.
                    sChannel = MainForm._PhxNormData.ColumnChanDesc(iModeIndex, i, ref iChan);

                    if (!bIgnorePerColValues && iChan > -1)
                    {
                        // Normalization is applied as a matrix per channel.
                        byte[] tmpBArray = new byte[(MainForm._PhxNormData.TableSize[iModeIndex] * 2)];

                        // Cal table 0 goes to scanner table 3, the others move down by one.
                        int iScannerTable = (i == 0) ? 3 : i - 1;
                        // The array holds TableSize two-byte entries and is reused for the gains
                        // below. Cal tables 1, 2 and 3 map to scanner tables 0, 1 and 2.
                        int iBArrayCnt = 0;

                        if (bVerbose == true)
                            _frm.AddItemToStatus(String.Format("    Downloading per-pixel Normalization values from cal table {0} ({1}) to " + 
                                                                                        "scanner table {2} for head {3}...", i, sChannel, iScannerTable, iHead));

                        // Get offsets from arrays and pack into bytes.
                        for (int j = 0; j < MainForm._PhxNormData.TableSize[iModeIndex]; j++)
                        {
                            // The cast keeps the low 16 bits, so values outside 0–65535 wrap. Each
                            // value is sent low byte first: 0x1234 goes as 0x34 then 0x12.
                            UInt16 usOffset = (UInt16)(MainForm._PhxNormData.ColumnOffset[iModeIndex, iHead, j, i]);

                            // Down LSB first.
                            tmpBArray[iBArrayCnt++] = (byte)(usOffset & 0xFF);
                            tmpBArray[iBArrayCnt++] = (byte)((usOffset >> 8) & 0xFF);
                        }

                        // Download the offsets
                        if (!DownloadBlockToScanner(ref tmpBArray, (MainForm._PhxNormData.TableSize[iModeIndex] * 2), bVerbose))
                        {
                            _frm.AddItemToStatus("Bed not responding to offset s-record programming.");
                            return false;
                        }

                        // Move offsets from SRAM to SDRAM
                        if (!SendCommand(">", "1", iHead.ToString(), iScannerTable.ToString(), "", "", ""))
                        {
                            _frm.AddItemToStatus("Bed not responding to offset s-record object store.");
                            return false;
                        }

                        // Get gains from arrays and pack into bytes.
                        iBArrayCnt = 0;
                        for (int j = 0; j < MainForm._PhxNormData.TableSize[iModeIndex]; j++)
                        {
                            // iColumnGain holds the gain times 1000 and is packed as unsigned 2.14 fixed
                            // point. The whole part goes in bits 14-15 and the thousandths, scaled
                            // to 1/16384, go in bits 0-13. For 1500: 1 << 14 = 0x4000, plus 500 *
                            // 16384 / 1000 = 8192 = 0x2000, gives 0x6000, sent as 0x00 then 0x60.
                            // Only two whole-number bits are kept, so 4000 and above wrap (4250
                            // packs like 250).
                            int iColumnGain = MainForm._PhxNormData.ColumnGain[iModeIndex, iHead, j, i];

                            // Down LSB first.
                            UInt32 Fixed214Pixel = ((((UInt32)iColumnGain / 1000) & 0x0003) << 14);
                            // Integer steps for 1234: 1234 / 1000 = 1 gives 0x4000, and 234 ×
                            // 16384 / 1000 = 3833 (truncated) gives 0x0EF9. The total is 0x4EF9,
                            // sent as 0xF9 then 0x4E.
                            Fixed214Pixel += (UInt32)((((iColumnGain % 1000) * 16384) / 1000) & 0x3FFF);

                            tmpBArray[iBArrayCnt++] = (byte)(Fixed214Pixel & 0xFF);
                            tmpBArray[iBArrayCnt++] = (byte)((Fixed214Pixel >> 8) & 0xFF);

                        }

                        if (!DownloadBlockToScanner(ref tmpBArray, (MainForm._PhxNormData.TableSize[iModeIndex] * 2), bVerbose))
                        {
                            _frm.AddItemToStatus("Bed not responding to gain s-record programming.");
                            return false;
                        }

                        // Move gains from SRAM to SDRAM
                        if (!SendCommand(">", "2", iHead.ToString(), iScannerTable.ToString(), "", "", ""))
                        {
                            _frm.AddItemToStatus("Bed not responding to gain s-record object store.");
                            return false;
                        }

                        // Processes UI messages after each table pair, as in the tap loop.
                        Application.DoEvents();
                    }
                }

            }

            return true;
        }


        // Program all of the controller's per-pixel gains or offsets
        public bool DownloadBlockToScanner(ref byte[] byteArray, Int32 PayloadSize, bool bVerbose = false)
        {
            // Opens a download with "D", sends the payload as S3 records of up to 32 data bytes
            // with 32-bit addresses counted from 0, then sends the fixed end record. One ACK is
            // expected only after the end record; individual rows are not checked for a reply.
            const UInt32 row_size = (1 * 32);
            UInt32 end_len = (UInt32)PayloadSize;

            byte tmp;

            string sEndString = "S70500000000FA";    // per spec
            string gString;
            int iRowCnt = 0;

            // Initiate the download
            if (!SendCommand("D", "", "", "", "", "", ""))
            {
                _frm.AddItemToStatus("Initiate download command failed.");
                return false;
            }


            // Send the payloads
            UInt32 sentBytes = 0;
            while (sentBytes < end_len)
            {
                int checkTotal = 0;
                // first figure the maximum bytes remaining - which is constrained
                // by end_len - and then limited by the identified row_size
                UInt32 bytesToSend = System.Math.Min(row_size, end_len - sentBytes);
                // The count covers 4 address bytes, the data and the checksum, so 32 data bytes
                // give 37, written "25".
                UInt32 bytecnt = bytesToSend + 5;

                gString = "S3";
                gString += bytecnt.ToString("X2");
                gString += sentBytes.ToString("X8");
            
                // The checksum is the ones' complement of the low byte of the sum of the count,
                // address and data bytes, as S-records require. A row at address 0 with one data
                // byte 0x01 has count 6 and sum 7, giving checksum 0xF8 and the record
                // "S30600000000" + "01F8".
                checkTotal = (byte)(bytecnt & 0xff);
                checkTotal += (byte)((sentBytes >> 24) & 0xff);
                checkTotal += (byte)((sentBytes >> 16) & 0xff);
                checkTotal += (byte)((sentBytes >> 8) & 0xff);
                checkTotal += (byte)((sentBytes) & 0xff);


                for (UInt32 j = 0; j < bytesToSend; j++)
                {
                    tmp = byteArray[sentBytes + j];
                    checkTotal += tmp;
                    gString += tmp.ToString("X2");
                }
                gString += ((~checkTotal) & (0xff)).ToString("X2");

                if (!WriteSRecToScanner(gString))
                {
                    _frm.AddItemToStatus("S-record payload transmit failed.");
                    return false;
                }

                iRowCnt++;
                // Adds a full 32 even after a shorter last row, which then ends the loop. 100
                // bytes go as rows at 0, 32, 64 and 96 carrying 32, 32, 32 and 4 bytes. A
                // PayloadSize of 0 sends only the end record.
                sentBytes += row_size;

            }


            // Rows are not logged one by one; when verbose, only their count appears in the sent
            // log.
            if (bVerbose == true)
                _frm.AddItemToSent(string.Format("S<- [Hiding {0} S3-Records]", iRowCnt));

            // Send end row.
            if (!WriteSRecToScanner(sEndString))
            {
                _frm.AddItemToStatus("S-record end row transmit failed.");
                return false;
            }

            // The single ACK for the whole download must arrive within 1000 ms of the end record.
            if (!WaitForResponse(1000, true))
            {
                _frm.AddItemToStatus("S-record end row did not return ACK.");
                return false;
            }

            return true;
        }


        // Writes out a string as if it was typed, followed by \r\n.
        public bool WriteSRecToScanner(string strOut, bool bVerbose = false)
        {
            // Appends CRLF, adds no ESC, and writes to the OUT endpoint without reading any reply,
            // so true only means the transfer completed.
            if (!_bScannerPresent)
                return false;

            if (bVerbose)
                _frm.AddItemToSent(String.Format("S<- {0}", strOut));

            strOut += "\r\n";

            // Send the command to the scanner
            byte[] Command;
            Command = System.Text.Encoding.ASCII.GetBytes(strOut);
            int Len = Command.Length;

            if (!outEndpoint.XferData(ref Command, ref Len))
                return false;

            return true;
        }


        // Returns the 32bit status value
        public static UInt32 GetScannerStatus()
        {
            // Queries command status ("S","0"), bed status ("S","1") and thickness ("T","1") in
            // that order and caches each result. On success it returns the thickness reading. Any
            // query that gets no reply returns 0xffffffff at once and leaves that cached field and
            // later ones unchanged.
            UInt32 Status = 0xffffffff;

            if (!SendCommand("S", "0", "", "", "", "", ""))
            {
                _frm.AddItemToStatus("Scanner did not properly respond to status request.");
                return 0xffffffff;
            }
            try
            {
                Status = LastPayloadToUInt32();
            }
            catch (Exception)
            {
            }
            // A reply that fails to parse is swallowed, so the cached status becomes 0xffffffff.
            // Thickness falls back to 0 instead.
            _LastScannerCMDStatus = Status;

            Status = 0xffffffff;
            if (!SendCommand("S", "1", "", "", "", "", ""))    // See HW status.
            {
                _frm.AddItemToStatus("Scanner did not properly respond to status request.");
                return 0xffffffff;
            }
            try
            {
                Status = LastPayloadToUInt32();
            }
            catch (Exception)
            {
            }

            _LastScannerBEDStatus = Status;

            Status = 0x00;
            if (!SendCommand("T", "1", "", "", "", "", ""))
            {
                _frm.AddItemToStatus("Scanner did not properly respond to thickness request.");
                return 0xffffffff;
            }
            try
            {
                Status = LastPayloadToUInt32();
            }
            catch (Exception)
            {
            }

            _LastScannerThickness = Status;

            // After a full refresh, the three _Old fields are all set to 0xffffffff.
            _OldBedStatus = 0xffffffff;
            _OldCMDStatus = 0xffffffff;
            _OldThickness = 0xffffffff;

            return Status;
        }


        // Call OnIdle to keep the status updated.
        public static bool CheckScannerReady(bool bRefreshStatus = false)
        {
            // Reads the cached bed status unless bRefreshStatus is true, in which case all three
            // queries run first; a failed refresh leaves the cache as it was. A cached 0xffffffff
            // has every bit set, so this reports not ready.
            if (bRefreshStatus == true)
                GetScannerStatus();

            if ((_LastScannerBEDStatus & STATUS_NOT_READY) > 0)
                return false;
            else
                return true;
        }

        // Call OnIdle to keep the status updated.
        public static bool CheckHopperEmpty(bool bRefreshStatus = false)
        {
            // A cached 0xffffffff has every bit set, so this reports the hopper as empty.
            if (bRefreshStatus == true)
                GetScannerStatus();

            if ((_LastScannerBEDStatus & STATUS_HOPPER_EMPTY) > 0)
                return true;
            else
                return false;
        }

        // Call OnIdle to keep the status updated.
        public static bool CheckSheetOnBed(bool bRefreshStatus = false)
        {
            // A cached 0xffffffff has every bit set, so this reports a sheet on the bed.
            if (bRefreshStatus == true)
                GetScannerStatus();

            if ((_LastScannerBEDStatus & STATUS_SHEET_ON_BED) > 0)
                return true;
            else
                return false;
        }

        // Call OnIdle to keep the status updated.
        public static bool CheckScannerCommandStatus(bool bRefreshStatus = false)
        {
            // Tests the command status word, not the bed status. A set abnormal termination bit
            // gives false.
            if (bRefreshStatus == true)
                GetScannerStatus();

            if ((_LastScannerCMDStatus & STATUS_ABNORMAL_TERMINATION) > 0)
                return false;
            else
                return true;
        }


        public static string DecodeLastCommandStatus()
        {
            // Decodes the cached word without querying the scanner, so call GetScannerStatus first
            // to get fresh values.
            return DecodeStatusNormalMode(_LastScannerCMDStatus);
        }


        public static string DecodeLastBedStatus()
        {
            return DecodeStatusNormalMode(_LastScannerBEDStatus);
        }


        public static string DecodeStatusNormalModeFriendly(UInt32 uiStatus)
        {
            // Turns a status word into readable messages. If the abnormal termination bit is
            // clear, a fixed transfer-error text is returned. Otherwise bit i selects entry 31 - i
            // of the 32-entry table: bit 0 gives "The scanner is not ready", bit 1 the empty input
            // hopper and bit 8 the input hopper drive error. Empty entries, such as those for bits
            // 3–7 and 28–31, add nothing.
            string sRetStr = "";
            UInt32 Status = uiStatus;

            string[] szMessages = new string[] { "", "", "", "",
                "The select hopper is nearly full",
                "The output hopper is nearly full",
                "The sheet failed to leave the select hopper",
                "The sheet failed to reach the select hopper",
                "There was an unexpected sheet at stacker 3",
                "The sheet failed to leave the output hopper",
                "The sheet failed to reach the output hopper",
                "There was an unexpected sheet at the output hopper",
                "The sheet failed to leave the stacker gate",
                "The sheet failed to reach the stacker gate",
                "There was an unexpected sheet at the stacker gate",
                "The sheet failed to leave posthead",
                "The sheet failed to reach post-head",
                "There was an unexpected sheet at post-head",
                "The sheet was too thick",
                "The sheet was too thin",
                "The sheet failed to leave pick",
                "The sheet failed to reach pick",
                "There was an unexpected sheet at pick",
                "There was an input hopper drive error",
                "", "", "", "", "",
                "There was an unexpected sheet present in posthead section",
                "The input hopper is empty",
                "The scanner is not ready" };


            // Not fast data wrt status (byte 3 bit 6)
            if ((Status & STATUS_ABNORMAL_TERMINATION) == 0)
            {
                return "Image transfer error.  The scanner did not report any hardware errors.";
            }

            for (int i = 0; i < szMessages.Length; i++)
            {
                // Bits are tested from 0 upward, so messages join with ", " in bit order. Shifting
                // a UInt32 1 by i covers all 32 bits.
                if ((Status & (((UInt32)1) << i)) > 0)
                {
                    if (szMessages[szMessages.Length - 1 - i].Length > 0)
                    {
                        if (sRetStr.Length > 0)
                            sRetStr += ", ";

                        sRetStr += szMessages[szMessages.Length - 1 - i];
                    }
                }
            }

            // A word whose set bits all map to empty entries yields the generic unknown-error
            // text.
            if (sRetStr.Length == 0)
                sRetStr = "An unknown error occurred";

            return sRetStr;
        }

        #endregion

    }
}
