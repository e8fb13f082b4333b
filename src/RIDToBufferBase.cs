namespace FentaRen
{
    /// <summary>
    /// Channel codes given to StreamData.Allocate for frame-grabber data; the same codes as
    /// MainForm._ImageChan*.
    /// </summary>
    public static class RIDToBufferBase
    {
        public const byte CHAN_NULL = MainForm._ImageChanNone;
        public const byte CHAN_RED = MainForm._ImageChanRed;
        public const byte CHAN_GRN = MainForm._ImageChanGreen;
        public const byte CHAN_BLU = MainForm._ImageChanBlue;
        public const byte CHAN_IR = MainForm._ImageChanIR;
    }
}
