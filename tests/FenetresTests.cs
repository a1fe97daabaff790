using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using AtHome_Serveur.controleur;
using AtHome_Serveur.src.vue;
using StandIns;
using Xunit;

namespace AtHome_Serveur.Tests
{
    /**
     * La fenêtre principale et les fenêtres qu'elle ouvre
     */
    public class FenetresTests : IDisposable
    {
        private Environnement env = new Environnement();

        public void Dispose()
        {
            // ToList copies the forms first, since disposing one removes it from OpenForms while
            // it is being enumerated.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                f.Dispose();
            }
            env.Dispose();
        }

        private static T Controle<T>(Control fenetre, string nom) where T : Control
        {
            // Searches all nested controls and takes the first match; a name that matches nothing
            // throws on the [0] index.
            return (T)fenetre.Controls.Find(nom, true)[0];
        }

        /**
         * Clique sur le bouton ; la fenêtre modale qu'il ouvre est traitée par repondre
         */
        private static void CliquerPuis<T>(Button bouton, Action<T> repondre) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread. While the modal dialog runs its loop
            // inside PerformClick, those ticks still arrive.
            Timer minuterie = new Timer { Interval = 100 };
            minuterie.Tick += (s, e) =>
            {
                // Only a visible form of type T counts, so a hidden one of the same type is not
                // answered.
                T dialogue = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialogue != null)
                {
                    // Stopped before answering, so repondre runs once even if the dialog stays
                    // open for another tick.
                    minuterie.Stop();
                    repondre(dialogue);
                }
            };
            minuterie.Start();
            bouton.PerformClick();
            // Runs after the dialog has closed and PerformClick has returned.
            minuterie.Dispose();
        }

        [Fact]
        public void DemarrageOuvreLaFenetrePrincipaleAvecLaBibliotheque()
        {
            FenetrePrincipale fenetre = new FenetrePrincipale();
            fenetre.Show();

            // The counts follow the files copied from donnees by Environnement.
            Assert.Equal("Music : 3", Controle<Label>(fenetre, "lb_musiques").Text);
            Assert.Equal("Videos : 2", Controle<Label>(fenetre, "lb_videos").Text);
            Assert.Equal("DLNA : No DLNA device detected !", Controle<Label>(fenetre, "lb_dlna").Text);
        }

        [Fact]
        public void ChoixDeLaTvPuisCommandesDeLaFenetre()
        {
            PeripheriquesDlna peripheriques = env.DemarrerDlna(true);
            FenetrePrincipale fenetre = new FenetrePrincipale();
            fenetre.Show();
            // Attendre only sleeps, so DoEvents inside the condition lets the window process
            // pending messages and update its label.
            Environnement.Attendre(() => { Application.DoEvents(); return Controle<Label>(fenetre, "lb_dlna").Text == "DLNA : " + DlnaTests.NomTv; });
            Assert.Equal("DLNA : " + DlnaTests.NomTv, Controle<Label>(fenetre, "lb_dlna").Text);
            // Reflection on the private field "serveur": renaming that field breaks this line.
            DLNADevice dlna = ((Serveur)typeof(FenetrePrincipale).GetField("serveur", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fenetre)).Dlna;

            // Starting from 1 shows two things: Cancel leaves the value unchanged, and OK on the
            // single listed TV sets it to 0.
            dlna.TvCourante = 1;
            CliquerPuis<PeripheriqueDlna>(Controle<Button>(fenetre, "bt_choixTv"), d => Controle<Button>(d, "bt_annulerPeriph").PerformClick());
            Assert.Equal(1, dlna.TvCourante);
            CliquerPuis<PeripheriqueDlna>(Controle<Button>(fenetre, "bt_choixTv"), d =>
            {
                ListView liste = Controle<ListView>(d, "lv_periph");
                Assert.Equal(DlnaTests.NomTv, liste.Items.Cast<ListViewItem>().Single().Text);
                liste.Items[0].Selected = true;
                Controle<Button>(d, "bt_okPeriph").PerformClick();
            });
            Assert.Equal(0, dlna.TvCourante);

            foreach (string bouton in new[] { "bt_play", "bt_pause", "bt_stop" })
            {
                Controle<Button>(fenetre, bouton).PerformClick();
            }
            // The list holds exactly these three calls, so choosing the TV sent no SOAP call.
            Assert.Equal(new[] { "Play 0 | 1", "Pause 0", "Stop 0" }, peripheriques.Appels);
        }

        [Fact]
        public void ActionsVocales_AjoutRefusModificationSuppression()
        {
            GestionActionVocale dialogue = new GestionActionVocale();
            dialogue.Show();
            int port;
            // The server is given the dialog's own list, and the phrase at 531 is expected to
            // match an action that is added afterwards through the dialog.
            env.DemarrerServeur(dialogue.getListeActionVocale(), out port);
            ListView liste = Controle<ListView>(dialogue, "lv_actionsVocales");
            string temoin = Path.Combine(env.Dossier, "lumiere");
            // The command is touch with temoin as its argument, so running the action creates that
            // file.
            Action<string, string> ajouter = (label, mots) =>
            {
                Controle<TextBox>(dialogue, "tb_label").Text = label;
                Controle<TextBox>(dialogue, "tb_mots").Text = mots;
                Controle<TextBox>(dialogue, "tb_cmd").Text = "touch";
                Controle<TextBox>(dialogue, "tb_args").Text = temoin;
                Controle<Button>(dialogue, "bt_ajoutActionVocale").PerformClick();
            };
            string ligne = "Lumière|allume lumiere|touch|" + temoin;

            // An empty label is expected to be refused, leaving the list empty.
            ajouter("", "allume lumiere");
            Assert.Empty(liste.Items);
            ajouter("Lumière", "allume lumiere");
            Assert.Single(liste.Items);
            // The saved line holds label, words, command and arguments separated by "|", in the
            // current test folder.
            Assert.Equal(new[] { ligne }, File.ReadAllLines("actionsvocales.txt"));
            Assert.Equal("true", Environnement.Envoyer(port, "2|allume la lumiere"));
            Environnement.Attendre(() => File.Exists(temoin));
            Assert.True(File.Exists(temoin));
            // A fresh dialog reloads the file, and exactly one of its actions must save back to
            // the same line.
            Assert.Single(new GestionActionVocale().getListeActionVocale(), av => av.getLigneForSave() == ligne);

            liste.Items[0].Selected = true;
            // Modify only loads the selected action's words back into the boxes; the list and file
            // are unchanged until the next add.
            Controle<Button>(dialogue, "bt_modifierActionVocale").PerformClick();
            Assert.Equal("allume lumiere", Controle<TextBox>(dialogue, "tb_mots").Text);
            Assert.Single(liste.Items);
            Assert.Equal(new[] { ligne }, File.ReadAllLines("actionsvocales.txt"));

            // Adding under the same label replaces the line rather than adding a second one.
            ajouter("Lumière", "allume la lumiere");
            Assert.Equal(new[] { "Lumière|allume la lumiere|touch|" + temoin }, File.ReadAllLines("actionsvocales.txt"));
            liste.Items[0].Selected = true;
            Controle<Button>(dialogue, "bt_supprimerActionVocale").PerformClick();
            Assert.Empty(liste.Items);
            Assert.Empty(File.ReadAllLines("actionsvocales.txt"));
        }

        [Fact]
        public void MiseAJour_LeTelechargementEtLeBatchNommentLeMemeExe()
        {
            // absent.exe does not exist, and no requested address ends with its name, so every
            // request gets a 404 and is only recorded.
            ServeurMaj maj = new ServeurMaj(0, "absent.exe");
            // Process-wide, so it is reset in finally to keep it from reaching other tests.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", maj.Port);
            try
            {
                UpdateServer fenetre = new UpdateServer();
                fenetre.Show();
                Controle<Button>(fenetre, "bt_majLauncher").PerformClick();
                Environnement.Attendre(() => maj.Demandes.Count > 0);

                // The space in the file name reaches the proxy escaped as %20, and Single requires
                // exactly one request.
                Assert.Equal("http://updates.example/athome/update/AtHome%20Serveur.exe", maj.Demandes.Single());
                Assert.Contains("copy \"tmp\\AtHome Serveur.exe\" \"AtHome Serveur.exe\"", File.ReadAllLines("replace_server.bat"));
            }
            finally
            {
                WebRequest.DefaultWebProxy = null;
                maj.Arreter();
            }
        }

        [Fact]
        public void AProposAfficheLaVersion()
        {
            Assert.Equal("v1.0.0.0", Controle<Label>(new APropos(), "lb_version").Text);
        }
    }
}
