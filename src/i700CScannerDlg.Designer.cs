namespace FentaRen
{
    partial class i700CScannerDlg
    {
        private void InitializeComponent()
        {
        }
    }
}
