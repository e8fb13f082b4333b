namespace FentaRen
{
    /// <summary>
    /// States of a FrameChunkWorkerClass thread.
    /// </summary>
    public enum ChunkProcessorState
    {
        Unknown,
        Constructed,
        InitializedReady,
        StartSignal,
        WorkingOnData,
        DataCompleteFullBuffer,
        DataCompletePartBuffer,
        Error,
        Terminating,
        Terminated
    }
}
