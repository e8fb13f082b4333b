/*
 * Holds one image frame as a managed byte array sized Width × Height × PixelSize, where PixelSize
 * depends on the chosen Format. The constructor sets the geometry and then allocates through
 * Create, so Initialized shows whether the array exists. Copy fills it from unmanaged memory, and
 * GetBuffer hands out the array itself for direct editing.
 */
using System;
using System.Runtime.InteropServices;

namespace FentaRen
{
    public class CPageBuffer
    {
        protected int v;
        public enum Format
        {
            RGB888,
            Mono8,
            RGB888_MONO8
        };

        #region Constructor Destructor Methods

        /// <summary>
        /// Pitch is bytes per row: with w = 2048, RGB888 gives 6144, RGB888_MONO8 gives 8192, and
        /// Mono8 gives 2048.
        /// </summary>
        public CPageBuffer(int v, int w, int h, Format dataFormat = CPageBuffer.Format.Mono8)
        {
            Initialized = false;

            this.v = v;
            this.Width = w;
            this.Height = h;
            m_DataFormat = dataFormat;

            Grabbing = false;

            if (dataFormat == Format.RGB888_MONO8)
            {
                Pitch = w * 4;
                PixelSize = 4;
            }else if (dataFormat == Format.RGB888)
            {
                Pitch = w * 3;
                PixelSize = 3;
            }
            else
            {
                Pitch = w;
                PixelSize = 1;
            }

            //Create the buffers
            Create();
            
        }

        #endregion

        #region Public Methods

        public int Height { get; internal set; }
        public int Width { get; internal set; }
        
        public bool Initialized { get; internal set; }        
        public bool Grabbing { get; internal set; }

        public int Pitch { get; internal set; }

        public int PixelSize { get; private set; }

        
#endregion

        protected Format m_DataFormat;
        protected byte[] buf;

        //This stuff is for kernel space memory, but we are doing buffers in managed space

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr memset(IntPtr dest, int c, int byteCount);

        public Byte[] GetBuffer()
        {
            return buf;
        }

        /// <summary>
        /// startIdx is a byte offset added to src, and destIdx is a byte index into buf; both are
        /// in bytes, not pixels.
        /// </summary>
        public void Copy(IntPtr src, int startIdx, int destIdx, int length)
        {
            Marshal.Copy(src + startIdx, buf, destIdx, length);
        }

        /// <summary>
        /// Zeroes the whole array; if Create failed, buf is null and Array.Clear throws.
        /// </summary>
        protected internal void Clear()
        {
            Array.Clear(buf, 0, buf.Length);
        }

        #region Private Methods

        public bool Create()
        {
            try {
                // PixelSize must be set before this call; if allocation throws, buf is set to null
                // and Initialized is left false.
                buf = new byte[Width * Height * PixelSize];
            }
            catch (Exception) {
                buf = null;
            }
            
            
            if (buf == null)
            {
                Initialized = false;
                return false;
            }

            Initialized = true;

            return true;
        }



        #endregion
    }
    
}
