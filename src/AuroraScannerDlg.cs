using System;
using System.Windows.Forms;

namespace FentaRen
{
    public partial class AuroraScannerDlg : Form
    {
        public MainForm _MainFormRef;
        public bool _bSimpleUIMode;

        public AuroraScannerDlg()
        {
        }

        public void DoNormAndCal()
        {
        }
    }
}
