using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AtHome_Serveur.controleur;
using AtHome_Serveur.src.modele;
using StandIns;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AtHome_Serveur.Tests
{
    /**
     * Dossier de travail d'un test : la bibliothèque de C:/Users/testeur faite des fichiers de donnees/,
     * VLC (stubs/vlc) inscrit dans le registre de Mono, et l'adresse SSDP sur la boucle locale
     */
    class Environnement : IDisposable
    {
        /// <summary>
        /// The reply ServeurTests expects when a play command carries a non-numeric index.
        /// </summary>
        public const string ErreurFatale = "Erreur fatale : coté serveur !";
        /// <summary>
        /// Four levels above the build output folder; only used here to locate stubs/vlc.
        /// </summary>
        public static readonly string Racine = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        private List<Serveur> serveurs = new List<Serveur>();
        private List<PeripheriquesDlna> peripheriques = new List<PeripheriquesDlna>();

        public string Dossier { get; private set; }
        public int PortSsdp { get; private set; }

        static Environnement()
        {
            // Mono lit le chemin du registre une seule fois
            string registre = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registre");
            // The folders mirror the registry key LocalMachine\software\videolan\vlc, and
            // values.xml holds its InstallDir value.
            string cle = Path.Combine(registre, "LocalMachine", "software", "videolan", "vlc");
            Directory.CreateDirectory(cle);
            File.WriteAllText(Path.Combine(cle, "values.xml"), "<values><value name=\"InstallDir\" type=\"string\">"
                + Path.Combine(Racine, "stubs", "vlc") + "</value></values>");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registre);
            // The same name that Bibliotheque puts in the library path.
            Environment.SetEnvironmentVariable("USERNAME", "testeur");
        }

        public Environnement()
        {
            // Format "N" gives 32 hex digits with no dashes, so each test gets a distinct folder.
            Dossier = Path.Combine(Path.GetTempPath(), "athome-" + Guid.NewGuid().ToString("N"));
            foreach (string fichier in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "donnees")))
            {
                // Only .avi and .mkv go to Videos, and the check is case-sensitive, so every other
                // file, .flac included, goes to Music.
                string sousDossier = fichier.EndsWith(".avi") || fichier.EndsWith(".mkv") ? "Videos" : "Music";
                Directory.CreateDirectory(Bibliotheque(sousDossier));
                File.Copy(fichier, Path.Combine(Bibliotheque(sousDossier), Path.GetFileName(fichier)));
            }
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                PortSsdp = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            }
            // This is process-wide, so each new Environnement replaces the previous value.
            Environment.SetEnvironmentVariable("SSDP_ADDRESS", "127.0.0.1:" + PortSsdp);
            // Relative paths such as vlc.log, actionsvocales.txt and replace_server.bat then
            // resolve inside the test folder.
            Directory.SetCurrentDirectory(Dossier);
        }

        public string Bibliotheque(string sousDossier)
        {
            // Joins the folders C:, Users, testeur and sousDossier under Dossier.
            return Path.Combine(Dossier, "C:", "Users", "testeur", sousDossier);
        }

        /**
         * Démarre la TV, et le serveur multimédia du PC si serveurMedia
         */
        public PeripheriquesDlna DemarrerDlna(bool serveurMedia)
        {
            // Null folders start the TV alone. The device is listed so that Dispose stops it.
            PeripheriquesDlna p = new PeripheriquesDlna(PortSsdp, serveurMedia ? Bibliotheque("Music") : null, serveurMedia ? Bibliotheque("Videos") : null);
            peripheriques.Add(p);
            return p;
        }

        /**
         * Crée le serveur comme la fenêtre principale, attend la fin de la recherche DLNA si demandée
         * et démarre le serveur ; il est arrêté à la fin du test
         */
        public Serveur DemarrerServeur(List<ActionVocale> actions, out int port, string nomDlnaAttendu = null)
        {
            // Same free-port trick as for SSDP, here over TCP; the listener is stopped before
            // Serveur binds the port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Serveur serveur = new Serveur(actions, port);
            // With null, no DLNA search runs at all. Otherwise a timeout is not an error here, and
            // callers assert the name themselves.
            if (nomDlnaAttendu != null)
            {
                serveur.rechercheService();
                Attendre(() => serveur.getDlnaName() == nomDlnaAttendu);
            }
            // switchStateServer toggles the server, and true means it is now running, as
            // ServeurTests checks on stop and restart.
            Assert.True(serveur.switchStateServer());
            serveurs.Add(serveur);
            return serveur;
        }

        public static void Attendre(Func<bool> condition)
        {
            // At most 100 checks 100 ms apart, about ten seconds, and it returns without
            // signalling a timeout.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /**
         * Envoie une commande comme le téléphone et lit la réponse
         */
        public static string Envoyer(int port, string commande)
        {
            TcpClient client = new TcpClient();
            // Retries while the server may still be opening its socket. i runs from 0, so the 31st
            // failed attempt (i == 30) rethrows.
            for (int i = 0; !client.Connected; i++)
            {
                try { client.Connect(IPAddress.Loopback, port); }
                catch (SocketException) { if (i == 30) throw; Thread.Sleep(100); }
            }
            using (client)
            {
                NetworkStream flux = client.GetStream();
                // "<EOF>" marks the end of the command. The reply is read until the server closes
                // the connection.
                byte[] donnees = Encoding.UTF8.GetBytes(commande + "<EOF>");
                flux.Write(donnees, 0, donnees.Length);
                return new StreamReader(flux, Encoding.UTF8).ReadToEnd();
            }
        }

        public string JournalVlc()
        {
            return File.Exists("vlc.log") ? File.ReadAllText("vlc.log") : "";
        }

        public void Dispose()
        {
            // Each listed server is assumed to be running, so one more toggle stops it.
            foreach (Serveur serveur in serveurs)
            {
                serveur.switchStateServer();
            }
            foreach (PeripheriquesDlna p in peripheriques)
            {
                p.Arreter();
            }
            // Leaves Dossier before the recursive delete, since it is still the current directory.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Dossier, true);
        }
    }
}
