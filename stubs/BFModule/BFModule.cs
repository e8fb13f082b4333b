// Stand-in for the frame-grabber SDK's Camera Link serial module (namespace BFModule): only the
// members FentaRen calls.
using System;

namespace BFModule
{
    public class ManagedCLCommCLAllSerial
    {
        public uint getNumPorts() { return 0; }
        public void getPortInfo(uint index, ref string vendor, ref string description, ref uint bytesAvailable) { throw new NotImplementedException(); }
        public void bfSerialInit(uint port) { throw new NotImplementedException(); }
        public void serialWrite(string data, uint timeoutMs) { throw new NotImplementedException(); }
        public uint getNumBytesAvail() { return 0; }
        public string bfSerialReadString(uint count) { return ""; }
        public void serialClose() { }
    }
}
