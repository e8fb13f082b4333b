// Stand-in for Cypress's CyUSB library (namespace CyUSB): only the members FentaRen calls.
// The device behind it is the simulated i700C scanner in SimulatedScanner.cs. The list holds it
// as a high-speed device with VID/PID 0B1F/0701 unless FENTAREN_SCANNER says "superspeed" or "none".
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
        private readonly SimulatedScanner _Scanner;

        internal CyUSBDevice(SimulatedScanner scanner, bool superSpeed)
        {
            _Scanner = scanner;
            bSuperSpeed = superSpeed;
            bHighSpeed = !superSpeed;
        }

        public bool bSuperSpeed { get; private set; }
        public bool bHighSpeed { get; private set; }

        public CyUSBEndPoint EndPointOf(byte addr)
        {
            if (addr != 0x01 && addr != 0x81 && addr != 0x82)
                return null;
            return new CyBulkEndPoint(_Scanner, addr, bSuperSpeed ? 1024 : 512);
        }
    }

    public abstract class CyUSBEndPoint
    {
        public byte Attributes { get; protected set; }
        public uint TimeOut { get; set; }
        public int MaxPktSize { get; protected set; }
        public abstract bool XferData(ref byte[] buf, ref int len);
        public abstract bool Abort();
    }

    public class CyBulkEndPoint : CyUSBEndPoint
    {
        private readonly SimulatedScanner _Scanner;
        private readonly byte _Address;

        internal CyBulkEndPoint(SimulatedScanner scanner, byte addr, int maxPktSize)
        {
            _Scanner = scanner;
            _Address = addr;
            Attributes = 0x02;
            MaxPktSize = maxPktSize;
            TimeOut = 10000;
        }

        /// <summary>
        /// OUT (0x01) hands len bytes to the scanner. IN (0x81, 0x82) waits up to TimeOut for
        /// data and returns the bytes moved in len; a time-out gives len 0 and false.
        /// </summary>
        public override bool XferData(ref byte[] buf, ref int len)
        {
            if (_Address == 0x01)
                return _Scanner.Receive(buf, len);
            len = _Scanner.Send(_Address, buf, len, TimeOut);
            return len > 0;
        }

        public override bool Abort()
        {
            _Scanner.Abort(_Address);
            return true;
        }
    }

    public class USBDeviceList : IDisposable
    {
        private readonly CyUSBDevice _Device;

        public USBDeviceList(byte deviceMask)
        {
            string how = (Environment.GetEnvironmentVariable("FENTAREN_SCANNER") ?? "").ToLowerInvariant();
            if (how != "none")
                _Device = new CyUSBDevice(SimulatedScanner.Instance, how == "superspeed");
        }

        // The simulated scanner stays plugged in, so neither event is ever raised.
        public event EventHandler DeviceAttached { add { } remove { } }
        public event EventHandler DeviceRemoved { add { } remove { } }

        public USBDevice this[int VID, int PID]
        {
            get { return (VID == 0x0B1F && PID == 0x0701) ? _Device : null; }
        }

        public void Dispose()
        {
        }
    }
}
