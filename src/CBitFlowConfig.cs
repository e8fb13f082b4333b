/*
 * Holds a board index, fixed at construction, to pass to grabber setup code.
 */
namespace FentaRen
{
    public class CBitFlowConfig
    {
        public uint GrabberIdx
        {
            get;
            private set;
        }

        public CBitFlowConfig(uint BoardNumber)
        {
            this.GrabberIdx = BoardNumber;
        }
    }
}
