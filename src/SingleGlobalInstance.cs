using System;
using System.IO;
using System.Threading;

namespace FentaRen
{
    /// <summary>
    /// A system-wide named lock: holds a lock on a file in the temporary folder for as long as
    /// the instance lives. Throws TimeoutException when another process keeps it past the timeout.
    /// </summary>
    public class SingleGlobalInstance : IDisposable
    {
        private FileStream _LockFile;

        public SingleGlobalInstance(string name, int timeoutMs)
        {
            string path = Path.Combine(Path.GetTempPath(), "FentaRen " + name + ".lock");
            _LockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            DateTime giveUp = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                try
                {
                    _LockFile.Lock(0, 1);
                    return;
                }
                catch (IOException)
                {
                    if (DateTime.Now >= giveUp)
                    {
                        _LockFile.Dispose();
                        _LockFile = null;
                        throw new TimeoutException("Another instance holds " + name);
                    }
                    Thread.Sleep(50);
                }
            }
        }

        public void Dispose()
        {
            if (_LockFile != null)
            {
                _LockFile.Unlock(0, 1);
                _LockFile.Dispose();
                _LockFile = null;
            }
        }
    }
}
