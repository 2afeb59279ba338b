using System;
using System.Threading;
using System.Windows.Forms;

namespace ZenteRia
{
    static class Program
    {
        /// <summary>
        /// The single-instance guard, held while the program runs. Main closes it before
        /// Application.Restart and Exit so that the next process can take it.
        /// </summary>
        public static Mutex Run;

        [STAThread]
        static void Main()
        {
            bool first;
            Run = new Mutex(true, "ZenteRiaServer", out first);
            if (!first)
            {
                MessageBox.Show("服务器已经在运行");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main());
        }
    }
}
