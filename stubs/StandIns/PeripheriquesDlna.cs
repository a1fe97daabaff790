// Stand-in for the DLNA devices that these machines lack, on loopback only:
// - a TV (MediaRenderer, AVTransport service) that records each call with its arguments
//   on its output and in Appels, and never fetches the address it is given;
// - the PC's media server (MediaServer, ContentDirectory service) whose Browse shows a music and
//   a video container and whose Search lists the files of the folders it is given.
// Both answer an SSDP M-SEARCH on the loopback UDP port they are given, with their description addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StandIns
{
    public class PeripheriquesDlna
    {
        private static readonly XNamespace upnp = "urn:schemas-upnp-org:device-1-0";
        private static readonly XNamespace scpd = "urn:schemas-upnp-org:service-1-0";
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        private static readonly XNamespace dc = "http://purl.org/dc/elements/1.1/";
        private static readonly XNamespace upnpMeta = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        private const string typeAvTransport = "urn:schemas-upnp-org:service:AVTransport:1";
        private const string typeContentDirectory = "urn:schemas-upnp-org:service:ContentDirectory:1";

        private ServeurHttp http;
        private UdpClient ssdp;
        private string dossierMusique;
        private string dossierVideo;
        private List<string> appels = new List<string>();

        /// <summary>
        /// Calls received by the TV, "Action arg1 | arg2 ..."
        /// </summary>
        public List<string> Appels
        {
            get { lock (appels) { return new List<string>(appels); } }
        }

        /// <summary>
        /// Starts the TV, and the media server when its folders are given
        /// </summary>
        public PeripheriquesDlna(int portSsdp, string dossierMusique, string dossierVideo)
        {
            this.dossierMusique = dossierMusique;
            this.dossierVideo = dossierVideo;
            http = new ServeurHttp(0, Traiter);
            ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, portSsdp));
            new Thread(EcouterSsdp) { IsBackground = true }.Start();
        }

        public void Arreter()
        {
            ssdp.Close();
            http.Arreter();
        }

        private IEnumerable<string> Peripheriques()
        {
            yield return "tv";
            if (dossierMusique != null) yield return "ms";
        }

        private void EcouterSsdp()
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = null;
                    string demande = Encoding.ASCII.GetString(ssdp.Receive(ref client));
                    // Every M-SEARCH is answered, whatever its ST, with one reply per device that
                    // always carries ST upnp:rootdevice; a UPnP device answers only search targets
                    // it matches and repeats that target in its reply.
                    if (!demande.StartsWith("M-SEARCH")) continue;
                    foreach (string p in Peripheriques())
                    {
                        byte[] reponse = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: http://127.0.0.1:"
                            + http.Port + "/" + p + "/description.xml\r\nST: upnp:rootdevice\r\nUSN: uuid:athome-" + p + "::upnp:rootdevice\r\n\r\n");
                        ssdp.Send(reponse, reponse.Length, client);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private byte[] Traiter(string methode, string chemin, string corps, out string type)
        {
            type = "text/xml; charset=\"utf-8\"";
            string[] parties = chemin.Trim('/').Split('/');
            if (parties.Length != 2 || !Peripheriques().Contains(parties[0])) return null;
            bool estTv = parties[0] == "tv";
            XDocument document;
            if (parties[1] == "description.xml")
            {
                document = Description(estTv);
            }
            else if (parties[1] == "scpd.xml")
            {
                document = estTv
                    ? Scpd(new[] { "SetAVTransportURI:InstanceID,CurrentURI,CurrentURIMetaData:", "Play:InstanceID,Speed:", "Stop:InstanceID:", "Pause:InstanceID:" })
                    : Scpd(new[] { "Browse:ObjectID,BrowseFlag,Filter,StartingIndex,RequestedCount,SortCriteria:Result,NumberReturned,TotalMatches,UpdateID",
                                   "Search:ContainerID,SearchCriteria,Filter,StartingIndex,RequestedCount,SortCriteria:Result,NumberReturned,TotalMatches,UpdateID" });
            }
            else if (parties[1] == "control" && methode == "POST")
            {
                document = Controler(estTv, XDocument.Parse(corps));
            }
            else
            {
                // The eventSubURL given by Description also ends here with null, so event
                // subscriptions are not served, unlike a UPnP device, which accepts SUBSCRIBE at
                // that address.
                return null;
            }
            return Encoding.UTF8.GetBytes(document.Declaration + document.ToString(SaveOptions.DisableFormatting));
        }

        private static XDocument Description(bool estTv)
        {
            string service = estTv ? typeAvTransport : typeContentDirectory;
            string p = estTv ? "tv" : "ms";
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(upnp + "root",
                new XElement(upnp + "specVersion", new XElement(upnp + "major", 1), new XElement(upnp + "minor", 0)),
                new XElement(upnp + "device",
                    new XElement(upnp + "deviceType", estTv ? "urn:schemas-upnp-org:device:MediaRenderer:1" : "urn:schemas-upnp-org:device:MediaServer:1"),
                    new XElement(upnp + "friendlyName", estTv ? "Living room TV" : "PC media library"),
                    new XElement(upnp + "UDN", "uuid:athome-" + p),
                    new XElement(upnp + "serviceList", new XElement(upnp + "service",
                        new XElement(upnp + "serviceType", service),
                        new XElement(upnp + "serviceId", service.Replace("schemas-upnp-org:service", "upnp-org:serviceId").Replace(":1", "")),
                        new XElement(upnp + "SCPDURL", "/" + p + "/scpd.xml"),
                        new XElement(upnp + "controlURL", "/" + p + "/control"),
                        new XElement(upnp + "eventSubURL", "/" + p + "/event"))))));
        }

        /// <summary>
        /// Service description from "Action:in1,in2:out1,out2" lines
        /// </summary>
        private static XDocument Scpd(string[] actions)
        {
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(scpd + "scpd",
                new XElement(scpd + "specVersion", new XElement(scpd + "major", 1), new XElement(scpd + "minor", 0)),
                new XElement(scpd + "actionList", actions.Select(a => a.Split(':')).Select(a => new XElement(scpd + "action",
                    new XElement(scpd + "name", a[0]),
                    new XElement(scpd + "argumentList",
                        Arguments(a[1], "in").Concat(Arguments(a[2], "out"))))))));
        }

        private static IEnumerable<XElement> Arguments(string noms, string direction)
        {
            return noms.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => new XElement(scpd + "argument",
                new XElement(scpd + "name", n), new XElement(scpd + "direction", direction)));
        }

        private XDocument Controler(bool estTv, XDocument demande)
        {
            XElement action = demande.Descendants(soap + "Body").Elements().First();
            string nom = action.Name.LocalName;
            Dictionary<string, string> args = action.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            XElement reponse = new XElement(action.Name.Namespace + (nom + "Response"), new XAttribute(XNamespace.Xmlns + "u", action.Name.Namespace));

            // The TV accepts any action name and arguments, even ones missing from its service
            // description, and returns an empty response; a UPnP device answers an unknown action
            // with a SOAP fault (error 401, Invalid Action).
            if (estTv)
            {
                string appel = nom + " " + string.Join(" | ", args.Values);
                Console.WriteLine("TV : " + appel);
                lock (appels) { appels.Add(appel); }
            }
            else
            {
                // Browse ignores BrowseFlag, so BrowseMetadata also gets the children instead of
                // the object itself, and Search ignores SearchCriteria; Filter, StartingIndex,
                // RequestedCount and SortCriteria are ignored too, so TotalMatches always equals
                // NumberReturned.
                string id = nom == "Browse" ? args["ObjectID"] : args["ContainerID"];
                XElement[] objets = nom == "Browse" ? Parcourir(id) : Chercher(id);
                XElement resultat = new XElement(didl + "DIDL-Lite", new XAttribute(XNamespace.Xmlns + "dc", dc),
                    new XAttribute(XNamespace.Xmlns + "upnp", upnpMeta), objets);
                reponse.Add(new XElement("Result", resultat.ToString(SaveOptions.DisableFormatting)),
                    new XElement("NumberReturned", objets.Length), new XElement("TotalMatches", objets.Length), new XElement("UpdateID", 1));
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", reponse)));
        }

        private static XElement Conteneur(int id, int parent, string titre, int restreint)
        {
            return new XElement(didl + "container", new XAttribute("id", id), new XAttribute("parentID", parent),
                new XAttribute("restricted", restreint), new XElement(dc + "title", titre),
                new XElement(upnpMeta + "class", "object.container"));
        }

        /// <summary>
        /// Root: Music (1) and Videos (2); each holds its folders' container (11, 21)
        /// </summary>
        private static XElement[] Parcourir(string id)
        {
            switch (id)
            {
                case "0": return new[] { Conteneur(1, 0, "Music", 1), Conteneur(2, 0, "Videos", 1) };
                case "1": return new[] { Conteneur(11, 1, "Music folders", 0) };
                case "2": return new[] { Conteneur(21, 2, "Video folders", 0) };
                default: return new XElement[0];
            }
        }

        private XElement[] Chercher(string id)
        {
            bool musique = id == "11";
            string dossier = musique ? dossierMusique : id == "21" ? dossierVideo : null;
            if (dossier == null || !Directory.Exists(dossier)) return new XElement[0];
            return Directory.GetFiles(dossier).OrderBy(f => f).Select((f, i) => new XElement(didl + "item",
                new XAttribute("id", id + "." + i), new XAttribute("parentID", id), new XAttribute("restricted", 1),
                new XElement(dc + "title", Path.GetFileNameWithoutExtension(f)),
                new XElement(upnpMeta + "class", musique ? "object.item.audioItem.musicTrack" : "object.item.videoItem"),
                new XElement(didl + "res", new XAttribute("protocolInfo", musique ? "http-get:*:audio/mpeg:*" : "http-get:*:video/mp4:*"),
                    "http://127.0.0.1:" + http.Port + "/media/" + id + "." + i + (musique ? ".mp3" : ".mp4")))).ToArray();
        }
    }
}
