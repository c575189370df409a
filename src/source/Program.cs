using System;
using System.Windows.Forms;

namespace RememberIfYouCan
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Reading GetSingleton builds the whole game, deck included, before Run shows it.
            CardGameGUI cg = CardGameGUI.GetSingleton;
            Application.Run(cg);
        }
    }
}
