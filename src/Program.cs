using System;
using System.Windows.Forms;
using AtHome_Serveur.src.vue;

namespace AtHome_Serveur
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée : ouvre la fenêtre principale du serveur
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FenetrePrincipale());
        }
    }
}
