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
            // Under Mono a service call made on the window's thread may post its completion back to
            // that thread, which is waiting for it; without the WinForms context it completes elsewhere.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // A dialog: OK and Cancel end it through their DialogResult.
            using (FormConfiguration form = new FormConfiguration())
            {
                form.ShowDialog();
            }
        }
    }
}
