using System;
using System.Windows.Forms;

namespace POPconAdmin
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // A dialog: OK and Cancel end it through their DialogResult.
            using (FormConfiguration form = new FormConfiguration())
            {
                form.ShowDialog();
            }
        }
    }
}
