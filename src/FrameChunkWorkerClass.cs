using BufferAcquisition;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;


namespace FentaRen
{
    /// <summary>
    /// Copies one acquired chunk of scan lines into the page buffers given to InitialSetup, on its
    /// own thread. Each worker writes only its own line range, starting at the chunk offset.
    /// </summary>
    public class FrameChunkWorkerClass
    {

        //distribute due to having indepandant image buffers for each worker, that get combined into an output frame upon a completion
        protected CPageBuffer _ImgBufRGB, _ImgBufIROMR, _ImgBufRedOMR; //pointer to image buffer assigned to this thread

        protected BufferAcquisition.BufferInfo _BufferInfo;              //pointer to internal buffer structure that this thread is doing work on

        private EventWaitHandle _waitHandle = new AutoResetEvent(false); //Thread control

        private int _ChunkOffset;                              //which offset within the total frame composite bitmap does this chunk start (aka the input line number that starts this chunk)

        //Scan buffer layout defaults, replaced in InitialSetup
        public int FrameWidthPixels { get; internal set; } = 2048;
        public int FrameAllocatedHeight { get; internal set; } = 780;

        private byte[] _NormLUTOMR;
        private byte[] _NormLUTIMG;

        /// <summary>
        /// Lookup tables hold 2048 columns of 256 levels per channel. _PixStep is 256 entries per
        /// column and _ChanStep is 524288 entries per channel. Channel blocks start at 0, 524288,
        /// 1048576 and 1572864, so the OMR table needs all four blocks (2097152 bytes) and the
        /// image table needs three.
        /// </summary>
        const int _PixelWidth = 2048;
        const int _PixStep = 256;
        const int _ChanStep = _PixelWidth * _PixStep;

        private int _HeadIdx;

        bool _bTerminateRequested;
        bool _bThreadIsRunning;
        bool _bWorking;

        //Diag Info
        public long _WorkingTime;
        public int _LinesInChunk;
        public ChunkProcessorState _ThreadState;  //current state of thread

        public FrameChunkWorkerClass()
        {
            _bTerminateRequested = false;
            _bWorking = false;
            _bThreadIsRunning = false;
            _ThreadState = ChunkProcessorState.Constructed;
        }


        /// <summary>
        /// A chunk that has been signalled but not yet picked up by the thread counts as busy.
        /// </summary>
        public bool IsWorkingOnChunk()
        {
            return (_ThreadState == ChunkProcessorState.WorkingOnData || _ThreadState == ChunkProcessorState.StartSignal);
        }
        
        public bool WasPartialCapture()
        {
            return (_ThreadState == ChunkProcessorState.DataCompletePartBuffer);
        }

        /// <summary>
        /// Returns the acquisition buffer number only after a chunk has finished, and -1 while
        /// idle, working or terminating.
        /// </summary>
        public int GetAssignedWorkingBuffer()
        {
            if (_ThreadState == ChunkProcessorState.DataCompleteFullBuffer || _ThreadState == ChunkProcessorState.DataCompletePartBuffer)
                return (int)_BufferInfo.m_BufferNumber;
            return -1;
        }

        public String DumpState()
        {
            
            switch (_ThreadState)
            {
                case ChunkProcessorState.Unknown: return "Unknown";
                case ChunkProcessorState.Constructed: return "Constructed";
                case ChunkProcessorState.DataCompleteFullBuffer: return String.Format("Processed {0} ln in {1}ms",_LinesInChunk,_WorkingTime);
                case ChunkProcessorState.DataCompletePartBuffer: return String.Format("Processed {0} ln in {1}ms (partial)", _LinesInChunk, _WorkingTime);
                case ChunkProcessorState.Error: return "Error";
                case ChunkProcessorState.InitializedReady: return "Ready No Data";
                case ChunkProcessorState.StartSignal: return "Start Signal";
                case ChunkProcessorState.Terminating: return "Terminating";
                case ChunkProcessorState.WorkingOnData: return "Working On Data";
                default: return "Invalid";
            }
        }

        //Terminate the thread before we kill ourselves, so the buffers wont get destructed and the thread will continue to function
        public void RequestTerminate()
        {
            // The thread is woken only if it is running. IsTerminated becomes true only once the
            // thread procedure leaves its loop.
            _ThreadState = ChunkProcessorState.Terminating;
            
            if (_bThreadIsRunning)
            {
                _bTerminateRequested = true;
                _waitHandle.Set();
            }
        }

        public bool IsTerminated()
        {
            if (_ThreadState == ChunkProcessorState.Terminated) return true;
            
            return false;
        }

        public bool InitialSetup(
              CPageBuffer InBufRGB
            , CPageBuffer InBufIROMR
            , CPageBuffer InBufRedOMR
            , ref Byte[] NormLUTOMRIn
            , ref Byte[] NormLUTIMGIn
            , int HeadNum
            , int FGWidth
            , int FGHeight
        ) {


            // Needs the thread procedure to be running already and no chunk in progress. Otherwise
            // nothing changes and false is returned.
            if (_bWorking || !_bThreadIsRunning) return false;

            _ImgBufRGB = InBufRGB;
            _ImgBufIROMR = InBufIROMR;
            _ImgBufRedOMR = InBufRedOMR;
            // HeadNum is 1-based.
            _HeadIdx = HeadNum - 1;
            _bWorking = false;
            _BufferInfo = null;
            _LinesInChunk = 0;
            _NormLUTOMR = NormLUTOMRIn;
            _NormLUTIMG = NormLUTIMGIn;

            // These replace the defaults above. FrameWidthPixels sets the stride through the scan
            // buffer, while output rows use the page buffer width.
            FrameWidthPixels = FGWidth;
            FrameAllocatedHeight = FGHeight;

            _ThreadState = ChunkProcessorState.InitializedReady;

            return true;
        }
        
        public bool ProcessNewChunk(BufferInfo bufInfo, int ChunkOffset)
        {

            // Blocks the caller until the previous chunk is done, then hands this one to the
            // thread.
            if (!_bThreadIsRunning) return false;
            while (_bWorking) Thread.Sleep(0); //wait for the previous chunk to finish

            _bWorking = true;
            _BufferInfo = bufInfo;
            _ChunkOffset = ChunkOffset;

            _WorkingTime = 0;
            _LinesInChunk = (int)bufInfo.m_NumLinesAcquired;

            _ThreadState = ChunkProcessorState.StartSignal;
            // AutoResetEvent releases the waiting thread once per Set.
            _waitHandle.Set();

            return true;
        }

        //Thread process, sits here til terminated
        public void ChunkWorkerThreadProc()
        {
            
            // Meant to run on its own thread, doing one chunk per Set until a terminate request.
            _bThreadIsRunning = true;

            while(true)
            {
                //wait for buffer ready, could also process a control termination request
                _waitHandle.WaitOne();

                //If we get a terminate, then we are done processing
                if (_bTerminateRequested) break;

                //Ok - we have data, do the work (move scan data into frame bitmap)

                Stopwatch Tmr = new Stopwatch();
                Tmr.Start();

                CopyAndNormalizeImageBuffer();

                Tmr.Stop();

                _WorkingTime = Tmr.ElapsedMilliseconds;
                // Cleared last, so the final state and timing are already in place once a caller
                // sees it false.
                _bWorking = false;
            }

            _bThreadIsRunning = false;
            _bWorking = false;
            _ThreadState = ChunkProcessorState.Terminated;
        }


        //Processing - armed and ready to go
        private void CopyAndNormalizeImageBuffer()
        {

            _ThreadState = ChunkProcessorState.WorkingOnData;
            
            // Output rows use the RGB page width. The RGB page needs 3 bytes per pixel and the two
            // grey pages 1 byte, and each must be tall enough for the chunk offset plus the lines
            // acquired.
            int fgw = _ImgBufRGB.Width;

            // Each acquired line holds FrameWidthPixels*3 RGB bytes followed by FrameWidthPixels
            // IR bytes. For example, a width of 2048 gives 8192 bytes per line.
            IntPtr ScanLineBase = _BufferInfo.m_BufData;
            int iNumLinesInBuffer = (int)_BufferInfo.m_NumLinesAcquired;

            //This is pretty ugly, copy and re-pack the pixel data from scan buffer to output buffer
            for(int Ln = _ChunkOffset;Ln<_ChunkOffset+iNumLinesInBuffer;Ln++)
            {
                //Copy the 2k line
                Marshal.Copy(ScanLineBase, _ImgBufRGB.GetBuffer(), Ln * fgw * 3, fgw * 3);

                //Post process RGB buffer and build the red OMR grey channel
                int RGBIdx = Ln * fgw * 3;
                int RedOMRIdx = Ln * fgw;
                int i;
                int PixOffset;
                byte[] RGBBuf = _ImgBufRGB.GetBuffer();
                byte[] RedOMRBuf = _ImgBufRedOMR.GetBuffer();
                double r, g, b; //planar r g b

                double temp;


                // _NormLUTIMG is used only here, so it must be set whenever _NormLUTOMR is.
                if(_NormLUTOMR != null)
                {
                    //Normalize all channels
                    for (i=0;i<fgw;i++)
                    {
                        // Selects the 256-level row for this column. The tables assume no more
                        // than 2048 columns.
                        PixOffset = i * _PixStep;

                        //Get RGB channel levels
                        r = _NormLUTOMR[PixOffset + RGBBuf[RGBIdx]];
                        // The OMR level was read first because both tables look up by the raw byte
                        // that this line overwrites.
                        RGBBuf[RGBIdx] = _NormLUTIMG[PixOffset + RGBBuf[RGBIdx]];
                        RGBIdx++;
                       
                        g = _NormLUTOMR[_ChanStep + PixOffset + RGBBuf[RGBIdx]];
                        RGBBuf[RGBIdx] = _NormLUTIMG[_ChanStep + PixOffset + RGBBuf[RGBIdx]];
                        RGBIdx++;

                        b = _NormLUTOMR[1048576 + PixOffset + RGBBuf[RGBIdx]];
                        RGBBuf[RGBIdx] = _NormLUTIMG[1048576 + PixOffset + RGBBuf[RGBIdx]];
                        RGBIdx++;

                        //Linear Greyscale from rgb linear list (skip b due to low sensitivity)
                        temp = r - g*0.55;

                        //ok, there a chance that on saturated image g starts to become more negative along with r and another chance that we have saturated red, and so sattuared our mean...
                        if (temp<0) temp=0;

                        // Grey = max(0, r - 0.55g) + 0.55r. For example, r=100, g=200 gives 0 + 55
                        // = 55, and r=200, g=100 gives 145 + 110 = 255.
                        temp = temp + r*0.55;

                        // The sum can reach 395.25 (r=255, g=0), hence the cap.
                        if (temp > 255.0) temp = 255.0;

                        //send out to buffer, cast to byte which chops off any overflow..
                        RedOMRBuf[RedOMRIdx++] = (byte)temp;
                    }
                }
                else
                {
                    //No normalization - just pass through

                    for (i = 0; i < fgw; i++)
                    {
                        PixOffset = i * _PixStep;

                        //Get RGB channel levels
                        r = RGBBuf[RGBIdx++];
                        g = RGBBuf[RGBIdx++];
                        b = RGBBuf[RGBIdx++];


                        //Linear Greyscale from rgb linear list (skip b due to low sensitivity)
                        temp = r - g * 0.55;

                        //ok, there a chance that on saturated image g starts to become more negative along with r and another chance that we have saturated red, and so sattuared our mean...
                        if (temp < 0) temp = 0;

                        // Same formula as the normalized path, applied to raw levels.
                        temp = temp + r * 0.55;

                        if (temp > 255.0) temp = 255.0;

                        //send out to buffer, cast to byte which chops off any overflow..
                        RedOMRBuf[RedOMRIdx++] = (byte)temp;
                    
                    }

                }

                // move our position forward
                ScanLineBase += FrameWidthPixels*3;

                //Marshal copy data into buffer
                Marshal.Copy(ScanLineBase, _ImgBufIROMR.GetBuffer(), Ln*fgw, fgw);

                //Normalize this channel to the lookup table...
                if(_NormLUTOMR != null)
                {
                    // Reuses RGBBuf for the IR page. IR levels use the fourth table block.
                    RGBBuf = _ImgBufIROMR.GetBuffer();
                    RGBIdx = Ln * fgw;
                    
                    PixOffset = 1572864;

                    for (i = 0; i < fgw; i++)
                    {
                        RGBBuf[RGBIdx] = _NormLUTOMR[PixOffset + i * _PixStep + RGBBuf[RGBIdx]];
                        RGBIdx++;
                    }
                }

                //And again
                ScanLineBase += FrameWidthPixels;

            }               

            //Clear the part of the frame that received no data
            if (FrameAllocatedHeight > iNumLinesInBuffer)
            {
                Array.Clear(_ImgBufRGB.GetBuffer(), (_ChunkOffset + iNumLinesInBuffer) * fgw * 3, (FrameAllocatedHeight - iNumLinesInBuffer) * fgw * 3);
                Array.Clear(_ImgBufIROMR.GetBuffer(), (_ChunkOffset + iNumLinesInBuffer) * fgw, (FrameAllocatedHeight - iNumLinesInBuffer) * fgw);
                Array.Clear(_ImgBufRedOMR.GetBuffer(), (_ChunkOffset + iNumLinesInBuffer) * fgw, (FrameAllocatedHeight - iNumLinesInBuffer) * fgw);
                _ThreadState = ChunkProcessorState.DataCompletePartBuffer;
            }
            else
            {
                _ThreadState = ChunkProcessorState.DataCompleteFullBuffer;
            }



            return;            
        }




    }
}
