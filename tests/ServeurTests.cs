/*
 * Sends phone commands to a running server through Environnement.Envoyer and checks the replies
 * and their effects. "3" and "4" return the music and video lists, and "1|pc|1|i" plays video i on
 * the PC. "2|phrase" either runs a matching voice action or plays a file found by title. The stub
 * VLC from the Mono registry writes its arguments to vlc.log in the test folder, which JournalVlc
 * reads. The last test stops and restarts the server on the same port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AtHome_Serveur.src.modele;
using Xunit;

namespace AtHome_Serveur.Tests
{
    /**
     * Les commandes du téléphone, par la socket du serveur
     */
    public class ServeurTests : IDisposable
    {
        private Environnement env = new Environnement();

        public void Dispose()
        {
            env.Dispose();
        }

        [Fact]
        public void ListesDesMusiquesEtDesVideosLuesParTagLib()
        {
            // A text file named .mp3 is expected in the list with Unknown fields and zero duration
            // and year.
            File.WriteAllText(Path.Combine(env.Bibliotheque("Music"), "Abime.mp3"), "pas un mp3");
            int port;
            env.DemarrerServeur(new List<ActionVocale>(), out port);

            string musiques = Environnement.Envoyer(port, "3");
            // Fields are separated by "!" and each entry ends with "/".
            Assert.Contains("Premier titre!00:00:01!Artiste Un!Album Un!2001!Commentaire un/", musiques);
            Assert.Contains("Unknown!00:00:00!Unknown!Unknown!0!Unknown/", musiques);
            // Counts the "/" terminators: n entries give n + 1 parts, for example "a/b/c/" splits
            // into 4.
            Assert.Equal(3, musiques.Split('/').Length - 1);

            string videos = Environnement.Envoyer(port, "4");
            Assert.Contains("Film de vacances!00:00:01/", videos);
            Assert.Contains("Concert live!00:00:02/", videos);
            Assert.Equal(2, videos.Split('/').Length - 1);
        }

        [Fact]
        public void LectureSurLePcParVlc()
        {
            int port;
            env.DemarrerServeur(new List<ActionVocale>(), out port);
            string videos = Environnement.Envoyer(port, "4");
            // Same index choice as in DlnaTests: 0 when Concert live is listed first, else 1.
            int index = videos.StartsWith("Concert live") ? 0 : 1;

            Assert.Equal("true", Environnement.Envoyer(port, "1|pc|1|" + index));
            Environnement.Attendre(() => env.JournalVlc() != "");
            // The expected path uses backslashes, the form in which the stub VLC is expected to
            // log it.
            Assert.Equal("--one-instance --playlist-enqueue --fullscreen " + Path.Combine(env.Bibliotheque("Videos"), "Concert live.mkv").Replace('/', '\\') + "\n", env.JournalVlc());

            // A non-numeric index is expected to give the fatal error text, while index 2, past
            // the two videos, gives "false".
            Assert.Equal(Environnement.ErreurFatale, Environnement.Envoyer(port, "1|pc|1|x"));
            Assert.Equal("false", Environnement.Envoyer(port, "1|pc|1|2"));
        }

        [Fact]
        public void PhraseVocale_ActionPuisRechercheDuFichier()
        {
            string temoin = Path.Combine(env.Dossier, "lumiere allumee");
            List<ActionVocale> actions = new List<ActionVocale> { new ActionVocale("Lumière", "allume lumière", "touch", temoin) };
            int port;
            env.DemarrerServeur(actions, out port);

            // The sentence holds the action's words among others, and the action's touch command
            // creates temoin.
            Assert.Equal("true", Environnement.Envoyer(port, "2|allume la lumière du salon"));
            Environnement.Attendre(() => File.Exists(temoin));
            Assert.True(File.Exists(temoin));

            Assert.Equal("true", Environnement.Envoyer(port, "2|mets la chanson du matin"));
            Environnement.Attendre(() => env.JournalVlc() != "");
            Assert.Contains("Chanson du matin.mp3", env.JournalVlc());
            Assert.Equal("true", Environnement.Envoyer(port, "2|joue nuit blanche"));
            Environnement.Attendre(() => env.JournalVlc().Contains("Nuit blanche.flac"));
            Assert.Contains("Nuit blanche.flac", env.JournalVlc());

            // This sentence lacks "allume" and names no file, so it is expected to be refused.
            Assert.Equal("false", Environnement.Envoyer(port, "2|la lumiere du soir"));
        }

        [Fact]
        public void ArretPuisRedemarrageDuServeur()
        {
            int port;
            AtHome_Serveur.controleur.Serveur serveur = env.DemarrerServeur(new List<ActionVocale>(), out port);
            Assert.Contains("Concert live", Environnement.Envoyer(port, "4"));

            // false means the server is now stopped, and a connection to its port is then refused.
            Assert.False(serveur.switchStateServer());
            Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));

            Assert.True(serveur.switchStateServer());
            Assert.Contains("Concert live", Environnement.Envoyer(port, "4"));
        }
    }
}
