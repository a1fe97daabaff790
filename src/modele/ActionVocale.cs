using System;
using System.Linq;
using AtHome_Serveur.src.utils;


namespace AtHome_Serveur.src.modele
{
    /**
     * Classe gérant les entrée des actions vocales à éxécuter
     */
    public class ActionVocale
    {
        private String label;          //Label de l'action
        private String listeMots;      //Mots clés permettant de caracteriser l'action (séparé d'un ' ')
        private String cmd;            //Commande à exécuter
        private String args;           //Argument de la commande

        #region Getters/Setters
        public String Label
        {
            get { return label; }
            set { label = value; }
        }

        public String ListeMots
        {
            get { return listeMots; }
            set { listeMots = value; }
        }

        public String Cmd
        {
            get { return cmd; }
            set { cmd = value; }
        }

        public String Args
        {
            get { return args; }
            set { args = value; }
        }
        #endregion

        public ActionVocale(String label, String listeMot, String cmd, String args)
        {
            this.label = label;
            this.listeMots = listeMot;
            this.cmd = cmd;
            this.args = args;
        }

        /**
         * Execute l'action vocale
         */
        public String executeActionVocale()
        {
            // Args are wrapped in double quotes so that an argument containing spaces reaches the
            // command as one.
            return Outils.executeCmd(cmd, "\""+ args + "\"");
        }

        /**
         * Renvoi true si la chaine passé en paramètre correspond à l'action correspondante
         * (contient tous les mots clés de cette action)
         */ 
        public bool isCompatibleActionVocale(String chaine)
        {
            Console.WriteLine(chaine);
            Console.WriteLine(this.listeMots);
            // Every keyword must appear in the phrase as a case-sensitive substring. A double
            // space yields an empty keyword, which always matches.
            String[] arrStr = this.listeMots.Split(' ');
            foreach (String str in arrStr)
            {
                if (!chaine.Contains(str))
                {
                    return false;
                }
            }
            return true;
        }

        public String getLigneForSave()
        {
            // Fields are joined with '|' in constructor order, so none of them may contain '|'.
            return this.label + "|" + this.listeMots + "|" + this.cmd + "|" + this.args;
        }
    }
}
