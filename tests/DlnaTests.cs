using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AtHome_Serveur.controleur;
using AtHome_Serveur.modele;
using AtHome_Serveur.src.modele;
using StandIns;
using Xunit;

namespace AtHome_Serveur.Tests
{
    /**
     * La TV et le serveur multimédia du PC (stubs/StandIns), trouvés par SSDP et pilotés en SOAP
     */
    public class DlnaTests : IDisposable
    {
        /// <summary>
        /// FenetresTests reuses this name to wait for the main window's DLNA label.
        /// </summary>
        public const string NomTv = "Living room TV - AVTransport";
        private Environnement env = new Environnement();

        public void Dispose()
        {
            env.Dispose();
        }

        [Fact]
        public void SansTvNiServeurMedia_MessagesEtRefus()
        {
            int port;
            // The last argument makes DemarrerServeur run the search and wait for this text, so
            // the search has finished with no device before the commands below are sent.
            Serveur serveur = env.DemarrerServeur(new List<ActionVocale>(), out port, "No DLNA device detected !");
            Assert.Equal("false", Environnement.Envoyer(port, "1|tv|0|0"));
            Assert.Equal("false", Environnement.Envoyer(port, "5|tv|play"));

            env.DemarrerDlna(false);
            serveur.rechercheService();
            // Attendre gives up silently after about ten seconds, so the assertion below is what
            // fails if the name never changes.
            Environnement.Attendre(() => serveur.getDlnaName() != "No DLNA device detected !");
            Assert.Equal("Multimedia library not found, change settings for sharing media in Windows Media Player !", serveur.getDlnaName());
        }

        [Fact]
        public void AdressesDuServeurMediaPuisDiffusionSurLaTv()
        {
            PeripheriquesDlna peripheriques = env.DemarrerDlna(true);
            int port;
            Serveur serveur = env.DemarrerServeur(new List<ActionVocale>(), out port, NomTv);
            Assert.Equal(NomTv, serveur.getDlnaName());

            Fichier video = serveur.rechercheFile("concert live");
            Assert.Matches("^http://.*/media/21\\.0\\.mp4$", video.UrlHttp);
            Assert.Matches("^http://.*/media/11\\.[01]\\.mp3$", serveur.rechercheFile("chanson du matin").UrlHttp);

            // The order of the two videos in the "4" reply is not fixed here: the index is 0 when
            // Concert live comes first, otherwise 1.
            int index = Environnement.Envoyer(port, "4").StartsWith("Concert live") ? 0 : 1;
            Assert.Equal("true", Environnement.Envoyer(port, "1|tv|1|" + index));
            Assert.Equal("true", Environnement.Envoyer(port, "2|mets concert live sur la tv"));
            foreach (string commande in new[] { "play", "pause", "stop" })
            {
                Assert.Equal("true", Environnement.Envoyer(port, "5|tv|" + commande));
            }

            List<string> appels = peripheriques.Appels;
            // Two playbacks (the index command and the phrase) each give Stop, SetAVTransportURI
            // and Play, 6 calls, plus the three transport commands: 9.
            Assert.Equal(9, appels.Count);
            // i takes 0 and 3, one Stop, SetAVTransportURI, Play triple per playback.
            for (int i = 0; i < 6; i += 3)
            {
                Assert.Equal("Stop 0", appels[i]);
                Assert.StartsWith("SetAVTransportURI 0 | " + video.UrlHttp + " | <DIDL-Lite", appels[i + 1]);
                Assert.Contains("<dc:title>Concert live.mkv</dc:title><upnp:class>object.item.videoItem</upnp:class><res duration=\"00:00:02\"", appels[i + 1]);
                Assert.Equal("Play 0 | 1", appels[i + 2]);
            }
            Assert.Equal(new[] { "Play 0 | 1", "Pause 0", "Stop 0" }, appels.GetRange(6, 3));

            // The ampersand in the copied name checks that the metadata sent to the TV stays
            // well-formed XML; majData rescans the library so the new file can be found.
            File.Copy(Path.Combine(env.Bibliotheque("Videos"), "Concert live.mkv"), Path.Combine(env.Bibliotheque("Videos"), "Tom & Jerry.mkv"));
            serveur.majData();
            Assert.Equal("true", Environnement.Envoyer(port, "2|mets tom & jerry sur la tv"));
            // After the first 9 calls, this playback adds Stop at index 9, so index 10 is its
            // SetAVTransportURI. XDocument.Parse throws if the ampersand is left unescaped, and
            // the parsed title must give the name back unescaped.
            string metadonnees = peripheriques.Appels[10];
            Assert.Equal("Tom & Jerry.mkv", XDocument.Parse(metadonnees.Substring(metadonnees.IndexOf("<DIDL-Lite"))).Descendants().First(e => e.Name.LocalName == "title").Value);
        }
    }
}
