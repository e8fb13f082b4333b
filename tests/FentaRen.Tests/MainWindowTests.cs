using System.Windows.Forms;
using Xunit;

namespace FentaRen.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ByteQueueKeepsOrder()
        {
            var q = new ByteQueue();
            byte[] a = { 1, 2, 3 };
            q.Enqueue(ref a, 0, 3);
            byte[] b = new byte[3];
            q.Dequeue(ref b, 0, 3);
            Assert.Equal(a, b);
        }
    }
}
