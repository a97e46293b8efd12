using System;
using System.Windows.Forms;

namespace CydaZo
{
    public static class Program
    {
        /// <summary>
        /// Opens the main window; a wall file path given as the first argument is opened in it.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
