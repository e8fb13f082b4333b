/*
 * Starts whole MainForm instances and checks behaviour across a start and a close. Settings and
 * the normalisation table saved when one window closes must be restored in the next. A second
 * running copy of the program, launched under mono as FentaRen.exe, must make CreateMutexes fail.
 * The assembly attribute turns off parallel running, because the forms share static state and
 * settings.
 */
using System.IO;
using System.Windows.Forms;
using FentaRen.Properties;
using Xunit;
using static FentaRen.Tests.Reflect;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FentaRen.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartLoadsTablesAndRestoresWhatCloseSaved()
        {
            Settings.Default.LastScannerModelAttached = "iNSIGHT 1500c";
            Settings.Default.LastNormFileName = "";
            // The path comes from MainForm after the scanner model is set, and its folder is
            // created so Save can write the file there.
            string normFile = MainForm.NormalizationFileName;
            Directory.CreateDirectory(Path.GetDirectoryName(normFile));
            var norm = new MainForm.AuroraNormData();
            norm.Reset();
            norm.ColumnGainOMR[1, 7, 2] = 1234;
            Assert.True(norm.Save(normFile, true));
            try
            {
                var first = new MainForm();
                first.Show();
                // Pumping messages lets the form finish starting before its controls are changed.
                Application.DoEvents();
                Field<TrackBar>(first, "trackGain2").Value = 150;
                Field<CheckBox>(first, "checkHistograms").Checked = true;
                first.Size = new System.Drawing.Size(1111, 777);
                // The values set above must be stored when the window closes, since the second
                // window reads them back at start.
                first.Close();

                Settings.Default.LastNormFileName = "";
                var second = new MainForm();
                second.Show();
                Application.DoEvents();
                Assert.Equal(150, Field<TrackBar>(second, "trackGain2").Value);
                Assert.True(Field<CheckBox>(second, "checkHistograms").Checked);
                Assert.Equal(new System.Drawing.Size(1111, 777), second.Size);
                // The cell set in the table file is found in the shared static table once the
                // second window has started.
                Assert.Equal(1234, MainForm._AuroraNormData.ColumnGainOMR[1, 7, 2]);
                second.Close();
            }
            finally
            {
                File.Delete(normFile);
            }
        }

        [Fact]
        public void SecondCopyIsRefusedWhileTheFirstRuns()
        {
            var firstCopy = System.Diagnostics.Process.Start("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FentaRen.exe") + "\"");
            var form = new MainForm();
            try
            {
                bool refused = false;
                // Polls for up to 100 × 200 ms, 20 seconds, while the launched copy starts. Each
                // failed try releases its mutexes before the next.
                for (int i = 0; i < 100 && !refused; i++)
                {
                    refused = !form.CreateMutexes();
                    form.DestroyMutexes();
                    System.Threading.Thread.Sleep(200);
                }
                Assert.True(refused);
            }
            finally
            {
                // The launched process is killed even when the assertion fails, so no copy is left
                // running to block later tests.
                firstCopy.Kill();
                form.Dispose();
            }
        }
    }
}
