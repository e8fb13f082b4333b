using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using BufferAcquisition;

namespace FentaRen
{
    /// <summary>
    /// Drives one camera head on one grabber board. A sheet is built from m_NumFramesPerImage
    /// grabber frames, and frame k of the sheet is always handed to worker thread k.
    /// </summary>
    public class CBitFlowImaging
    {
        public enum ImagingStatus
        {
            NotInitialized = 0,
            WaitForStartGrab,
            WaitingForInitialImgData,
            WaitingForSheetEnd,
            ProcessingImgData,
            ErrorCapturing,
            SheetComplete
        }

        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);
        [DllImport("msvcrt.dll", EntryPoint = "memset", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memset(IntPtr dest, int c, int byteCount);


        uint _GrabberIdx;   // Base 0 for the BitFlow board we're addressing
        string _CameraName;
        int _HeadNum;   // Base 1 for the camera head index (1-4)
        int _SheetFrameCount;
        FrameChunkWorkerClass[] _BackgroundChunkProcessor;
        ThreadStart[] _ChunkWorkerThreadChildRef;
        Thread[] _ChunkWorkerThread;

        protected CircularAcquisition m_Grabber;
        protected CPageBuffer m_ImageBufferRGBIMG;
        protected CPageBuffer m_ImageBufferIROMR;
        protected CPageBuffer m_ImageBufferRedOMR;
        protected byte[] m_NormLUTOMR;
        protected byte[] m_NormLUTIMG;

        protected bool m_bCompleteSheetGrabbed;
        protected bool m_bImagingConfigured;
        protected bool m_IsGrabbing;

        /// <summary>
        /// This count sets several sizes together: the sheet buffer width (frame width / 4), the
        /// sheet height (frame height * 4), the number of workers and the number of LUT channels.
        /// </summary>
        protected const int m_NumFramesPerImage = 4;

        /// <summary>
        /// This stays -1 until ResetAcquisitionState first sets it to 0. Until then
        /// GetTotalBytesAcquired returns a negative number.
        /// </summary>
        protected int m_numLinesAcquired = -1;
        public bool IsImagingConfigured { get { return m_bImagingConfigured; } }


	    public int GetMaxSheetMemory()
        {
            if (IsImagingConfigured == false)
            {
                return 0;
            }
            else
            {
                // This is Width * Height * 4, not the byte size of the RGB888 buffer. Width is
                // already the frame width divided by 4.
                return m_ImageBufferRGBIMG.Width * m_ImageBufferRGBIMG.Height * m_NumFramesPerImage;
            }
        }

        private uint GetFrameHeight()
        {
            if (IsImagingConfigured == false)
            {
                return 0;
            }

            return Convert.ToUInt32(m_Grabber.GetBoardInfo(InquireParams.FrameHeight));
        }

        public int GetTotalLinesAcquired()
        {
            return m_numLinesAcquired;
        }

        public int GetTotalBytesAcquired()
        {
            // The fixed 2048-pixel width is used here, not the buffer width. For example, 1000
            // lines * 2048 * 4 = 8,192,000 bytes.
            return m_numLinesAcquired * _PixelWidth * 4 /*RGBI*/;
        }

        // The camera grabber object is allocated and configured by the constructor
        // so that it is ready for acquisition as soon as the constructor returns.

        public CBitFlowImaging(uint GrabberIdx, string CameraName, int HeadNum)
        {
            m_Grabber = null;
            _GrabberIdx = GrabberIdx;
            _CameraName = CameraName;
            _HeadNum = HeadNum;
            _SheetFrameCount = 0;

            CBitFlowConfig cFlowConfig = new CBitFlowConfig(_GrabberIdx);

            // Call CreateGrabberObjects() to actually create the grabber object
            // and initialize acquisition from the sensor head.
            if (CreateGrabberObjects(cFlowConfig))
            {
                // If setup fails, the flag stays false and every public method returns at once or
                // reports NotInitialized.
                m_bImagingConfigured = true;
            }
        }

        ~CBitFlowImaging()
        {
            // This runs on the finalizer thread. FreeGrabberObjects returns at once if it already
            // ran, because it clears m_bImagingConfigured last.
            FreeGrabberObjects();
        }

        // CreateGrabberObjects() opens a BitFlow library session and allocates a
        // grabber object with a size and configuration based on the sensor config
        // description file.  Then it calls Setup() to let the grabber object be
        // ready for acquisition.

        protected bool CreateGrabberObjects(CBitFlowConfig config)
        {
            // A repeated call leaves the existing grabber, buffers and threads untouched.
            if (IsImagingConfigured)
            {
                return true;
            }

            try
            {
                // Create the AT bfcirc circular acquisition object for the CCIR-656 sensor.
                m_Grabber = new CircularAcquisition();

                // Open, configure, and and set up the grabber object
                m_Grabber.Open(config.GrabberIdx, "C:\\Scanner\\iNSIGHT 1500c\\Axn\\iNSIGHT 1500c Frame Grabber Config.bfml", BufferAcquisition.OpenOptions.AutoStart | BufferAcquisition.OpenOptions.ConfigFile |
                          BufferAcquisition.OpenOptions.AbortAcquisitionOnClose);
                m_Grabber.CameraMode = "Aurora_Triggered_Encoder_Driven";
                m_Grabber.Setup(8);

                // CON68 is left at 0x08. ArmFrameGrabber returns it to the same value after its
                // 0x0C write.
                m_Grabber.BFRegPoke(m_Grabber.BFRegId("CON68"), 0x08);

                if (false == m_Grabber.IsBoardSetup())
                {
                    m_Grabber.Cleanup();
                    m_Grabber.Close();
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }


            //  Create the buffers for the images
            try
            {
                // bfcirc setup called separately to configure the grabber object.

                int ImageBufferWidth = Convert.ToInt32(m_Grabber.GetBoardInfo(InquireParams.FrameWidth)) / m_NumFramesPerImage;
                // Four frames are stacked vertically into one sheet. For example, an 8192 x 1000
                // frame gives a 2048 x 4000 sheet buffer.
                int ImageBufferHeight = Convert.ToInt32(m_Grabber.GetBoardInfo(InquireParams.FrameHeight)) * m_NumFramesPerImage;
                m_ImageBufferRGBIMG = new CPageBuffer(1, ImageBufferWidth, ImageBufferHeight, CPageBuffer.Format.RGB888);
                m_ImageBufferIROMR = new CPageBuffer(1, ImageBufferWidth, ImageBufferHeight, CPageBuffer.Format.Mono8);
                m_ImageBufferRedOMR = new CPageBuffer(1, ImageBufferWidth, ImageBufferHeight, CPageBuffer.Format.Mono8);

            }
            catch (Exception)
            {
                return false;
            }

            // Create the background threads that process newly acquired buffers
            _BackgroundChunkProcessor = new FrameChunkWorkerClass[m_NumFramesPerImage];
            // All three arrays must hold m_NumFramesPerImage entries, because every loop indexes
            // them by frame number.
            _ChunkWorkerThreadChildRef = new ThreadStart[m_NumFramesPerImage];
            _ChunkWorkerThread = new Thread[m_NumFramesPerImage];

            for (int i = 0; i < m_NumFramesPerImage; ++i)
            {
                _BackgroundChunkProcessor[i] = new FrameChunkWorkerClass();
                _ChunkWorkerThreadChildRef[i] = new ThreadStart(_BackgroundChunkProcessor[i].ChunkWorkerThreadProc);
                // These threads are not marked IsBackground, so they keep the process alive until
                // ChunkWorkerThreadProc returns. FreeGrabberObjects asks for that through
                // RequestTerminate.
                _ChunkWorkerThread[i] = new Thread(_ChunkWorkerThreadChildRef[i]);
                _ChunkWorkerThread[i].Priority = ThreadPriority.Highest;
                _ChunkWorkerThread[i].Name = String.Format("{0} {1}", _CameraName, i);
                _ChunkWorkerThread[i].Start();
            }

            return true;
        }

        protected internal void FreeGrabberObjects()
        {
            if (false == IsImagingConfigured)
            {
                return;
            }

            // Request graceful termination of the background threads that process newly acquired buffers
            for (int i = 0; i < m_NumFramesPerImage; ++i)
            {
                // Workers are asked to stop before the grabber is closed and the page buffers are
                // dropped.
                _BackgroundChunkProcessor[i].RequestTerminate();
            }

            // Cleanup() and Close() shut down the BitFlow library session and
            // release the grabber object.

            if (m_Grabber != null)
            {
                m_Grabber.Cleanup();
                m_Grabber.Close();
            }

            m_ImageBufferRGBIMG = null;
            m_ImageBufferIROMR = null;
            m_ImageBufferRedOMR = null;

            m_Grabber = null;
            m_bImagingConfigured = false;
        }

        public void ArmFrameGrabber()
        {
            // CON68 is written 0x0C and then back to 0x08 before the trigger selection is set.
            // DisarmFrameGrabber clears only SEL_TRIG.
            m_Grabber.BFRegPoke(m_Grabber.BFRegId("CON68"), 0x0C);
            m_Grabber.BFRegPoke(m_Grabber.BFRegId("CON68"), 0x08);
            m_Grabber.BFRegPoke(m_Grabber.BFRegId("SEL_TRIG"), 0x002);
        }

        public void DisarmFrameGrabber()
        {
            m_Grabber.BFRegPoke(m_Grabber.BFRegId("SEL_TRIG"), 0);
        }

        // Moves a newly grabbed frame from the grabber's buffer
        // beginning to the correct section of the sheet buffer.

        public ImagingStatus ProcessFramesFromGrabber()
        {
            if (false == IsImagingConfigured)
            {
                return ImagingStatus.NotInitialized;
            }

            // Ask for latest data to process (if we've just started the grabber and haven't gotten the first buffer yet)
            if (m_IsGrabbing && !m_bCompleteSheetGrabbed)
            {
                WaitFrameDoneReturns waitResult;
                BufferInfo grabbedBufferInfo = new BufferInfo();

                try
                {
                    // A Timeout result is not an error. Any other result that is not OK returns
                    // ErrorCapturing. Exceptions are swallowed, and the state is reported as
                    // usual.
                    waitResult = m_Grabber.WaitForFrameDone(10, ref grabbedBufferInfo);

                    if (waitResult == WaitFrameDoneReturns.OK)
                    {
                        ProcessCapturedData(grabbedBufferInfo);
                    }
                    else if (waitResult != WaitFrameDoneReturns.Timeout)
                    {
                        return ImagingStatus.ErrorCapturing;
                    }
                }
                catch (Exception)
                {
                    // Timeouts are OK until the scanner is started. After thay an error gets thrown 
                    // Probably a   BufferAcquisition.TimeoutException - but I can't catch this type explicitly - so just catch all
                }
            }

            // Assess the state of the imaging subsystem
            if (m_IsGrabbing)
            {
                if (false == m_bCompleteSheetGrabbed)
                {
                    if (_SheetFrameCount > 0)
                    {
                        return ImagingStatus.WaitingForSheetEnd;
                    }
                    else
                    {
                        return ImagingStatus.WaitingForInitialImgData;
                    }
                }
                else
                {
                    // The sheet counts as complete only after every worker has finished copying
                    // its chunk.
                    for (int i = 0; i < m_NumFramesPerImage; ++i)
                    {
                        if (_BackgroundChunkProcessor[i].IsWorkingOnChunk())
                        {
                            return ImagingStatus.ProcessingImgData;
                        }
                    }

                    return ImagingStatus.SheetComplete;
                }
            }
            else
            {
                return ImagingStatus.WaitForStartGrab;
            }
        }

        const int _PixelWidth = 2048;
        const int _PixStep = 256;
        /// <summary>
        /// This equals _PixelWidth * _PixStep (2048 * 256 = 524288), so each channel's table block
        /// follows the previous one with no gap.
        /// </summary>
        const int _ChanStep = 524288;

        protected bool ProcessCapturedData(BufferInfo bufInfo)
        {
	        // Frames beyond the fourth in a sheet are not processed, and the call returns false.
	        if (m_NumFramesPerImage <= _SheetFrameCount)
	        {
		        return false;
	        }

            uint OffsetForCurrentFrameInDestPage = GetFrameHeight() * (uint)_SheetFrameCount;
            _BackgroundChunkProcessor[_SheetFrameCount].ProcessNewChunk(bufInfo, (int)OffsetForCurrentFrameInDestPage);

            // update total number of lines
            m_numLinesAcquired += (int)bufInfo.m_NumLinesAcquired;

            // The sheet ends after the fourth frame, or early when a frame arrives with fewer
            // lines than the full frame height.
            if ((++_SheetFrameCount >= m_NumFramesPerImage) || (bufInfo.m_NumLinesAcquired < GetFrameHeight()))
            {
                m_bCompleteSheetGrabbed = true;
            }

            return true;
        }

        void InitNormLUTTables(MainForm.AuroraNormData NormDataIn)
        {
            // Null or identity calibration drops both tables, so workers set up afterwards receive
            // null LUTs.
            if ((NormDataIn == null) || NormDataIn.IsCalIdentity())
            {
                m_NormLUTOMR = null;
                m_NormLUTIMG = null;
                return;
            }

            // Tables are built only when none exist. A later call with different calibration keeps
            // the first tables, unless an identity or null call cleared them in between.
            if (m_NormLUTOMR == null)
            {
                // Allocate the Normalization lookup tables used for decalibration (should be 4MB in total)
                m_NormLUTOMR = new byte[_PixelWidth * _PixStep * m_NumFramesPerImage];
                m_NormLUTIMG = new byte[_PixelWidth * _PixStep * m_NumFramesPerImage];

                double dRawGrayVal;
                // The lookup index is chan * 524288 + pix * 256 + raw value. Each table is 2048 *
                // 256 * 4 = 2,097,152 bytes, and _HeadNum - 1 selects the head's row in the
                // calibration arrays.
                for (int iChan = 0; iChan < m_NumFramesPerImage; ++iChan)
			    {
				    for (int iPix = 0; iPix < _PixelWidth; ++iPix)
				    {
					    // For raw 100, offset 10 and gain 1500, OMR gives 90 * 1.5 = 135, which
					    // rounds to 136. IMG gives 255 * (135/255)^(5/7) = 161.9, which becomes
					    // 162. Both are capped at 255.
					    for (int iValueIndex = 0; iValueIndex < _PixStep; ++iValueIndex)
					    {
						    // subtract Offset for the OMR
						    dRawGrayVal = Math.Max(0, iValueIndex - NormDataIn.ColumnOffset[_HeadNum - 1, iPix, iChan]);

						    // Apply Gain for the OMR
						    dRawGrayVal = dRawGrayVal * NormDataIn.ColumnGainOMR[_HeadNum - 1, iPix, iChan] / 1000.0;

						    // cap the results at the top of the range
						    m_NormLUTOMR[(iChan * _ChanStep) + (iPix * _PixStep) + iValueIndex] = (byte)Math.Min(0xFF, Math.Round(dRawGrayVal + 0.5f));

                            // subtract offset for the IMG
						    dRawGrayVal = Math.Max(0, iValueIndex - NormDataIn.ColumnOffset[_HeadNum - 1, iPix, iChan]);
						    
						    // Apply Gain for the IMG
						    dRawGrayVal = dRawGrayVal * NormDataIn.ColumnGainIMG[_HeadNum - 1, iPix, iChan] / 1000.0;

                            // simulate an effect similar to gamma 0.7 to make the image easier to see for debugging
                            dRawGrayVal = 255 * Math.Pow(dRawGrayVal / 255, 5.0 / 7.0);

						    // cap the results at the top of the range
						    m_NormLUTIMG[(iChan * _ChanStep) + (iPix * _PixStep) + iValueIndex] = (byte)Math.Min(0xFF, Math.Round(dRawGrayVal + 0.5f));
				        }
				    }
			    }
            }
        }

        //
        // StartAcquire
        //

        public void StartAcquire(MainForm.AuroraNormData NormDataIn)
        {
            if (IsImagingConfigured == false)
            {
                return;
            }

            // A second start while grabbing, or while the board already has acquisition started,
            // changes nothing.
            if (m_IsGrabbing)
            {
                return;
            }

            // Semi-backdoor to permit two of these to be started...
            if (m_Grabber.GetAcqStartFlag())
            {
                return;
            }

            // Clear any prior state of the grabber and reset buffering
            ResetAcquisitionState();

            //  Update NormalizicationDataState
            InitNormLUTTables(NormDataIn);

            for (int i = 0; i < m_NumFramesPerImage; ++i)
            {
                // The width passed matches the sheet buffer width (frame width / 4). The height is
                // a single frame's height.
                _BackgroundChunkProcessor[i].InitialSetup(this.m_ImageBufferRGBIMG, m_ImageBufferIROMR, m_ImageBufferRedOMR, ref m_NormLUTOMR, ref m_NormLUTIMG, this._HeadNum,
                    Convert.ToInt32(m_Grabber.GetBoardInfo(InquireParams.FrameWidth)) / m_NumFramesPerImage, Convert.ToInt32(m_Grabber.GetBoardInfo(InquireParams.FrameHeight)));
            }

	        if (false == m_Grabber.GetAcqStartFlag())
	        {
                m_Grabber.StartAcquisition(AcqControlOptions.StartInterlock);
	        }

            m_IsGrabbing = true;
        }

        //
        // StopAcquire
        //

        public void StopAcquire()
        {
            if (IsImagingConfigured == false)
            {
                return;
            }

            // Clear any prior state of the grabber and reset buffering
            ResetAcquisitionState();

            // Stop the Frame Grabber collecting from the scanner
            DisarmFrameGrabber();

            if (!m_IsGrabbing)
            {
                return;
            }

            if (m_Grabber.GetAcqStartFlag())
            {
                m_Grabber.StopAcquisition(AcqControlOptions.IgnorePhysicalFrameGrabberInteraction);
            }

            m_IsGrabbing = false;
        }

        //
        // ResetAcquisitionState
        // Clears any vestigates of Acquisition state in the Imaging system
        //

        public void ResetAcquisitionState()
        {
            if (IsImagingConfigured == false)
            {
                return;
            }

            // Wait until all background workers are done doing any work they are doing on buffers
            for (int i = 0; i < m_NumFramesPerImage; ++i)
            {
                // This spins with Sleep(0) and has no timeout, so a worker that never finishes
                // blocks the caller here.
                while (_BackgroundChunkProcessor[i].IsWorkingOnChunk())
                {
                    Thread.Sleep(0);
                }

                // clean up the buffers we are not using anymore before the start of acquisition
                // put back in the bfcirc buffer pool / release buffer pointer
                if (_BackgroundChunkProcessor[i].GetAssignedWorkingBuffer() > -1)
                {
                    m_Grabber.SetBufferStatus((uint)_BackgroundChunkProcessor[i].GetAssignedWorkingBuffer(), BufferStatus.Empty);
                }
            }

            _SheetFrameCount = 0;
            m_bCompleteSheetGrabbed = false;
	        m_numLinesAcquired  = 0;

		    m_ImageBufferRGBIMG.Clear();
            m_ImageBufferIROMR.Clear();
            m_ImageBufferRedOMR.Clear();
        }

        // This method is used for debugging issues with threads
        // It outputs a one line text string describing the current state of imaging 
        // and any internal state
        public string OutputThreadInfo()
        {
            if (IsImagingConfigured == false)
            {
                return "Imaging is not configured";
            }

            string debugOutput = string.Empty;

            for(int i = 0; i < m_NumFramesPerImage; ++i)
            {
                // Frame lines are joined with "\n", with no trailing newline.
                if (debugOutput.Length > 0)
                {
                    debugOutput += "\n";
                }

                debugOutput += String.Format("{0} frame {1}: {2}", _CameraName, i, _BackgroundChunkProcessor[i].DumpState());
            }

            return debugOutput;
        }

        //
        // BufferToMasterImage
        // Copies the captured RGB and IR buffers into the given stream.
        //

        public bool BufferToMasterImage(MainForm.StreamData[] _IncomingScannerData, int iStreamNumber, int HeadNum)
        {
            if (IsImagingConfigured == false)
            {
                return false;
            }


            int FrameWidth= m_ImageBufferRGBIMG.Width;
            // Only the lines actually acquired are copied. Height and width are passed as short,
            // so both must stay at or below 32767.
            int TotalFrameHeight = m_numLinesAcquired;

            _IncomingScannerData[iStreamNumber].Allocate(RIDToBufferBase.CHAN_RED, RIDToBufferBase.CHAN_GRN,
            RIDToBufferBase.CHAN_BLU, RIDToBufferBase.CHAN_IR, 8, (short)TotalFrameHeight, (short)FrameWidth);
            _IncomingScannerData[iStreamNumber].StreamName = "Identity RGBI - " + _CameraName;
            _IncomingScannerData[iStreamNumber].HeadNum = HeadNum;
            _IncomingScannerData[iStreamNumber].scanDPI = 1;//This is actually Head on the fly DPI but we don't need it so just leave it.
            for (int Line = 0; Line < TotalFrameHeight; ++Line)
            {
                int inputBufferPixelCounter = (Line * FrameWidth) * 3;

                byte[] InBufferRGBIMG = m_ImageBufferRGBIMG.GetBuffer();

                for (int jj = 0; jj < FrameWidth; ++jj)
                {
                    _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 0] = InBufferRGBIMG[inputBufferPixelCounter++];
                    _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 1] = InBufferRGBIMG[inputBufferPixelCounter++];
                    _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 2] = InBufferRGBIMG[inputBufferPixelCounter++];
                }
            }

            for (int Line = 0; Line < TotalFrameHeight; ++Line)
            {
                int inputBufferPixelCounter = (Line * FrameWidth);

                byte[] InBufferIROMR = m_ImageBufferIROMR.GetBuffer();

                for (int jj = 0; jj < FrameWidth; ++jj)
                {
                    // Channel 3 of the stream takes the IR plane, so this stream carries RGB plus
                    // IR.
                    _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 3] = InBufferIROMR[inputBufferPixelCounter++];
                }
            }
            
            return true;
        }

        public bool BufferToImage(MainForm.StreamData[] _IncomingScannerData, int iStreamNumber, int HeadNum, bool bOMRStream)
        {
            if (IsImagingConfigured == false)
            {
                return false;
            }

            int FrameWidth  = m_ImageBufferRGBIMG.Width;
            int TotalFrameHeight = m_numLinesAcquired;


            if (bOMRStream == false)
            {
                _IncomingScannerData[iStreamNumber].Allocate(RIDToBufferBase.CHAN_RED, RIDToBufferBase.CHAN_GRN,
                RIDToBufferBase.CHAN_BLU, RIDToBufferBase.CHAN_NULL, 8, (short)TotalFrameHeight, (short)FrameWidth);
                _IncomingScannerData[iStreamNumber].StreamName = "Color Clipping - " + _CameraName + " Head";
                _IncomingScannerData[iStreamNumber].HeadNum = HeadNum;
                _IncomingScannerData[iStreamNumber].scanDPI = 1;

                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth) * 3;

                    byte[] InBufferRGBIMG = m_ImageBufferRGBIMG.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 0] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 1] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 2] = InBufferRGBIMG[inputBufferPixelCounter++];
                    }
                }
            }
            else
            {
                // The OMR stream carries red in channel 0 and IR in channel 1.
                _IncomingScannerData[iStreamNumber].Allocate(RIDToBufferBase.CHAN_RED, RIDToBufferBase.CHAN_IR,
                RIDToBufferBase.CHAN_NULL, RIDToBufferBase.CHAN_NULL, 8,
                (short)TotalFrameHeight, (short)FrameWidth);
                _IncomingScannerData[iStreamNumber].StreamName = "OMR - " + _CameraName + " Head";
                _IncomingScannerData[iStreamNumber].HeadNum = HeadNum;
                _IncomingScannerData[iStreamNumber].scanDPI = 1;

                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferRedOMR = m_ImageBufferRedOMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 0] = InBufferRedOMR[inputBufferPixelCounter++];
                    }
                }

                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferIROMR = m_ImageBufferIROMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 1] = InBufferIROMR[inputBufferPixelCounter++];
                    }
                }
            }

            return true;
        }

        public bool BufferToImageDoubleWide(MainForm.StreamData[] _IncomingScannerData, int iStreamNumber, bool bOMRStream,
                CBitFlowImaging Top, CBitFlowImaging Bottom)
        {
            // Only this instance is checked. Top and Bottom must both be configured, and Bottom is
            // assumed to have the same buffer width as Top.
            if (IsImagingConfigured == false)
            {
                return false;
            }

            int FrameWidth = Top.m_ImageBufferRGBIMG.Width;
            // Rows beyond the shorter head's line count are copied from that head's page buffer as
            // it stands.
            int TotalFrameHeight = System.Math.Max(Top.m_numLinesAcquired, Bottom.m_numLinesAcquired); // should be near identical

            // in color clipping, normallized into the same LUT at this stage so the max (and valid) pixel levels
            // on both the top and the bottom will be the up-scaled peak level measured on the top. 
            // However unlikely, i do not want the bottom bright spots to blow out so i'll use serpeate loops.

            if (bOMRStream == false)
            {
                // RGBI Double Head
                _IncomingScannerData[iStreamNumber].Allocate(RIDToBufferBase.CHAN_RED, RIDToBufferBase.CHAN_GRN,
                RIDToBufferBase.CHAN_BLU, RIDToBufferBase.CHAN_NULL, 8, (short)TotalFrameHeight, (short)(FrameWidth * 2));
                _IncomingScannerData[iStreamNumber].StreamName = "Color Clipping - Combined Heads";
                _IncomingScannerData[iStreamNumber].HeadNum = 2; // make it a NULL Head too
                _IncomingScannerData[iStreamNumber].scanDPI = 1;

                // Top Stream
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth) * 3;

                    byte[] InBufferRGBIMG = Top.m_ImageBufferRGBIMG.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 0] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 1] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 2] = InBufferRGBIMG[inputBufferPixelCounter++];
                    }
                }

                // bottom head
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth) * 3;

                    byte[] InBufferRGBIMG = Bottom.m_ImageBufferRGBIMG.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        // Bottom pixels start at column FrameWidth. With a width of 2048, bottom
                        // pixel 0 lands in column 2048.
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj + FrameWidth, Line, 0] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj + FrameWidth, Line, 1] = InBufferRGBIMG[inputBufferPixelCounter++];
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj + FrameWidth, Line, 2] = InBufferRGBIMG[inputBufferPixelCounter++];
                    }
                }
            }
            else
            {
                // OMR double wide
                _IncomingScannerData[iStreamNumber].Allocate(RIDToBufferBase.CHAN_RED, RIDToBufferBase.CHAN_IR,
                RIDToBufferBase.CHAN_NULL, RIDToBufferBase.CHAN_NULL,  8,
                (short)TotalFrameHeight, (short)(FrameWidth * 2));
                _IncomingScannerData[iStreamNumber].StreamName = "OMR - Combined Heads";
                _IncomingScannerData[iStreamNumber].HeadNum = 2;
                _IncomingScannerData[iStreamNumber].scanDPI = 1;


                // note, the vertical scanners get simulated as having both head images aligned as if they are
                // 4800 wide instead of 2400x2400 apart. Just lets us use the same screen layout and profile display code

                // Top Stream
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferRedOMR = Top.m_ImageBufferRedOMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 0] = InBufferRedOMR[inputBufferPixelCounter++];
                    }
                }

                // bottom head
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferRedOMR = Bottom.m_ImageBufferRedOMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj + FrameWidth, Line, 0] = InBufferRedOMR[inputBufferPixelCounter++];
                    }
                }

                // Top Stream GetBuffer the IROMR buffer
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferIROMR = Top.m_ImageBufferIROMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj, Line, 1] = InBufferIROMR[inputBufferPixelCounter++];
                    }
                }

                // bottom head - GetBuffer the IROMR buffer
                for (int Line = 0; Line < TotalFrameHeight; ++Line)
                {
                    int inputBufferPixelCounter = (Line * FrameWidth);

                    byte[] InBufferIROMR = Bottom.m_ImageBufferIROMR.GetBuffer();

                    for (int jj = 0; jj < FrameWidth; ++jj)
                    {
                        _IncomingScannerData[iStreamNumber].RawHeadData[jj + FrameWidth, Line, 1] = InBufferIROMR[inputBufferPixelCounter++];
                    }
                }
            }

            return true;
        }
    }
}
