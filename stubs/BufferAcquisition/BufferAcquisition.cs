// Stand-in for the Camera Link frame-grabber SDK's BufferAcquisition and ManagedBufferInterface
// namespaces: only the members FentaRen calls.
using System;

namespace BufferAcquisition
{
    [Flags]
    public enum OpenOptions
    {
        AutoStart = 0x01, ConfigFile = 0x02, AbortAcquisitionOnClose = 0x04,
        OPEN_BOARD = 0x10, OPEN_M_SYSTEM_PROGRESSIVE = 0x20, OPEN_M_SYSTEM_HIGH_PERFORMANCE = 0x40
    }

    [Flags]
    public enum AcqControlOptions
    {
        StartInterlock = 0x01, IgnorePhysicalFrameGrabberInteraction = 0x02,
        ACQ_CONTINUOUS = 0x10, ACQ_LOOP = 0x20, ACQ_ALL_BUFFERS = 0x40, ACQ_TERMINATE = 0x80
    }

    public enum WaitFrameDoneReturns
    {
        OK = 0, WAITFRAMEDONE_SUCCESS = 0, Timeout = 1, STOP_EVENT_DETECTED = 0x10009, ACQ_STATUS_16 = 16
    }

    public enum BufferStatus { Empty = 0, BUFFER_EMPTY = 0, Full = 1 }

    public enum InquireParams { FrameWidth, FrameHeight }

    public class BufferInfo
    {
        public IntPtr m_BufData;
        public uint m_NumLinesAcquired;
        public uint m_BufferNumber;
    }

    public class CircularAcquisition
    {
        public string CameraMode { get; set; }
        public void Open(uint board, string cameraFile, OpenOptions options) { throw new NotImplementedException(); }
        public void Open(uint board, OpenOptions options) { throw new NotImplementedException(); }
        public void Setup(uint numBuffers) { }
        public uint BFRegId(string name) { return 0; }
        public void BFRegPoke(uint regId, uint value) { }
        public bool IsBoardSetup() { return false; }
        public uint GetBoardInfo(InquireParams param) { return 0; }
        public WaitFrameDoneReturns WaitForFrameDone(uint timeoutMs, ref BufferInfo info) { return WaitFrameDoneReturns.Timeout; }
        public bool GetAcqStartFlag() { return false; }
        public void StartAcquisition(AcqControlOptions options) { }
        public void StopAcquisition(AcqControlOptions options) { }
        public void SetBufferStatus(uint bufferNumber, BufferStatus status) { }
        public void Cleanup() { }
        public void Close() { }
    }
}
