using System;

namespace FentaRen
{
    /// <summary>
    /// Thread-safe first-in first-out queue of bytes. The USB read thread enqueues and the scan
    /// thread dequeues; the storage grows as needed.
    /// </summary>
    public class ByteQueue
    {
        private readonly object _Lock = new object();
        private byte[] _Buffer = new byte[4096];
        private int _Head;
        private int _Length;
        private int _Capacity;
        private int _MaxUsed;

        /// <summary>
        /// Capacity is the size reported for the queue; initialSize is allocated at once.
        /// </summary>
        public void SetCapacity(int capacity, int initialSize)
        {
            lock (_Lock)
            {
                _Capacity = capacity;
                if (initialSize > _Buffer.Length)
                    Resize(initialSize);
            }
        }

        public int Capacity { get { lock (_Lock) return _Capacity; } }
        public int Length { get { lock (_Lock) return _Length; } }
        public int MaxUsed { get { lock (_Lock) return _MaxUsed; } }

        public void Enqueue(ref byte[] buffer, int offset, int size)
        {
            lock (_Lock)
            {
                if (_Length + size > _Buffer.Length)
                    Resize(Math.Max(_Buffer.Length * 2, _Length + size));
                int tail = (_Head + _Length) % _Buffer.Length;
                int first = Math.Min(size, _Buffer.Length - tail);
                Buffer.BlockCopy(buffer, offset, _Buffer, tail, first);
                Buffer.BlockCopy(buffer, offset + first, _Buffer, 0, size - first);
                _Length += size;
                _MaxUsed = Math.Max(_MaxUsed, _Length);
            }
        }

        /// <summary>
        /// Moves up to size bytes into buffer at offset and returns how many were moved.
        /// </summary>
        public int Dequeue(ref byte[] buffer, int offset, int size)
        {
            lock (_Lock)
            {
                size = Math.Min(size, _Length);
                int first = Math.Min(size, _Buffer.Length - _Head);
                Buffer.BlockCopy(_Buffer, _Head, buffer, offset, first);
                Buffer.BlockCopy(_Buffer, 0, buffer, offset + first, size - first);
                _Head = (_Head + size) % _Buffer.Length;
                _Length -= size;
                return size;
            }
        }

        /// <summary>
        /// Empties the queue and returns how many bytes it held.
        /// </summary>
        public int Clear()
        {
            lock (_Lock)
            {
                int removed = _Length;
                _Head = 0;
                _Length = 0;
                return removed;
            }
        }

        private void Resize(int size)
        {
            byte[] grown = new byte[size];
            int first = Math.Min(_Length, _Buffer.Length - _Head);
            Buffer.BlockCopy(_Buffer, _Head, grown, 0, first);
            Buffer.BlockCopy(_Buffer, 0, grown, first, _Length - first);
            _Buffer = grown;
            _Head = 0;
        }
    }
}
