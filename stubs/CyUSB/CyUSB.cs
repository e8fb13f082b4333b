// Stand-in for Cypress's CyUSB library (namespace CyUSB): only the members FentaRen calls.
// The device behind it is a simulated scanner (see README, "Stand-ins").
using System;

namespace CyUSB
{
    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
    }

    public abstract class USBDevice
    {
    }

    public class CyUSBDevice : USBDevice
    {
        public bool bSuperSpeed { get; protected set; }
        public bool bHighSpeed { get; protected set; }
        public virtual CyUSBEndPoint EndPointOf(byte addr) { return null; }
    }

    public abstract class CyUSBEndPoint
    {
        public byte Attributes { get; protected set; }
        public uint TimeOut { get; set; }
        public int MaxPktSize { get; protected set; }
        public abstract bool XferData(ref byte[] buf, ref int len);
        public virtual bool Abort() { return true; }
    }

    public class CyBulkEndPoint : CyUSBEndPoint
    {
        public override bool XferData(ref byte[] buf, ref int len) { len = 0; return false; }
    }

    public class USBDeviceList : IDisposable
    {
        public USBDeviceList(byte deviceMask) { }
        public event EventHandler DeviceAttached;
        public event EventHandler DeviceRemoved;
        public USBDevice this[int VID, int PID] { get { return null; } }
        public void Dispose() { }
    }
}
