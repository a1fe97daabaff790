/*
 * Discovers UPnP devices on the network, keeps every AVTransport service as a playback target and
 * the local ContentDirectory service as the media library, then drives both through UPnP actions.
 * StartSearch resets the shared state, and the discovery callbacks fill listeTvServiceAvTransport
 * and pcMediaServer as services appear; every later call reads those two fields. Library queries
 * send Browse or Search to pcMediaServer, cut the reply down to its DIDL-Lite XML in
 * formatXDocument, and read container ids or item URLs from it. Playback methods act on the
 * service at index tvCourante, so a search must have found at least one AVTransport service first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using ManagedUPnP;
using ManagedUPnP.Components;
using AtHome_Serveur.modele;

namespace AtHome_Serveur.controleur
{
    class DLNADevice
    {

        /// <summary>
        /// Current discovery session; each StartSearch call replaces it.
        /// </summary>
        UPnPDiscovery dDiscovery;
        /// <summary>
        /// Index into listeTvServiceAvTransport of the service that Play, Stop, Pause and
        /// SetAVTransportURI target. It must stay below the list count, and StartSearch resets it
        /// to 0.
        /// </summary>
        private int tvCourante;
        /// <summary>
        /// AVTransport services in the order discovery reported them. While this list is empty,
        /// every playback method returns "false" without sending anything.
        /// </summary>
        private List<ServiceAddedEventArgs> listeTvServiceAvTransport;
        /// <summary>
        /// Last ContentDirectory service seen whose device description URL is a loopback address.
        /// It is null until one is found, and the library methods depend on it.
        /// </summary>
        private ServiceAddedEventArgs pcMediaServer;
        #region Getters/Setters
        public int TvCourante
        {
            get { return tvCourante; }
            set { tvCourante = value; }
        }

        public List<ManagedUPnP.ServiceAddedEventArgs> ListeTvServiceAvTransport
        {
            get { return listeTvServiceAvTransport; }
            set { listeTvServiceAvTransport = value; }
        }
        #endregion

        public DLNADevice()
        {
            this.listeTvServiceAvTransport = new List<ServiceAddedEventArgs>();
            this.tvCourante = 0;
        }

        /// <summary>
        /// Returns the name of the first AVTransport service when both a target and the local
        /// library are known; otherwise it returns a message naming what is missing. Having no
        /// target takes priority over having no library. The name comes from index 0, not from
        /// tvCourante.
        /// </summary>
        public String getDlnaDeviceName()
        {
            if (listeTvServiceAvTransport.Count > 0 && pcMediaServer != null)
            {
                return listeTvServiceAvTransport[0].Service.Name;
            }
            else if (listeTvServiceAvTransport.Count == 0)
            {
                return "No DLNA device detected !";
            }
            else if (pcMediaServer == null)
            {
                return "Multimedia library not found, change settings for sharing media in Windows Media Player !";
            }

            return "false";
        }


        //------------------------ Device Search --------------------

        public void StartSearch()
        {
            // The previous session is deactivated before it is replaced, since its handlers write
            // to the same lists that are cleared just below.
            if (dDiscovery != null)
            {
                dDiscovery.Active = false;
            }
            dDiscovery = new UPnPDiscovery();
            // Clearing the results and resetting tvCourante means an index chosen during an
            // earlier search cannot point past the new, initially empty list.
            this.listeTvServiceAvTransport.Clear();
            this.pcMediaServer = null;
            this.tvCourante = 0;
            this.dDiscovery.SearchURI = "";

            // Handlers are attached before Active is set to true, so events raised as soon as the
            // search starts are not missed.
            this.dDiscovery.DeviceAdded += new DeviceAddedEventHandler(UPnP_DeviceAdded);
            this.dDiscovery.ServiceAdded += new ServiceAddedEventHandler(UPnP_ServiceAdded);
            this.dDiscovery.SearchComplete += new SearchCompleteEventHandler(UPnP_SearchComplete);
            this.dDiscovery.SearchStarted += new EventHandler(UPnP_SearchStarted);
            this.dDiscovery.SearchFailed += new EventHandler(UPnP_SearchFailed);
            this.dDiscovery.SearchEnded += new EventHandler(UPnP_SearchEnded);


            this.dDiscovery.Active = true;
        }

        private void UPnP_SearchStarted(object sender, EventArgs e)
        {
            Console.WriteLine("Started...");
        }

        private void UPnP_SearchFailed(object sender, EventArgs e)
        {
            Console.WriteLine("Failed...");
        }

        private void UPnP_DeviceAdded(object sender, DeviceAddedEventArgs a)
        {
            Console.WriteLine(String.Format("Device Found '{0}' - {1} - {2}", a.Device.FriendlyName, a.Device.UniqueDeviceName, a.Device.Type)); 
        }


        private void UPnP_ServiceAdded(object sender, ServiceAddedEventArgs a)
        {
            Console.WriteLine(String.Format("Service Found: '{0}' - {1} - {2}", a.Service.Id, a.Service.Name, a.Service.ServiceTypeIdentifier));

            // Matching is a case-sensitive substring test on the service name, and every match is
            // appended.
            if (a.Service.Name.Contains("AVTransport"))
            {
                this.listeTvServiceAvTransport.Add(a);
                Console.WriteLine("TV found with AVTransport !");
            }


            if (a.Service.Name.Contains("ContentDirectory"))
            {
                //Verifie si l'adress est bien la meme que le serveur
                if (a.Service.Device.DocumentURL.Contains("[::1]")
                    || a.Service.Device.DocumentURL.Contains("127.0.0.1"))
                {
                    this.pcMediaServer = a;
                    Console.WriteLine("Windows Media Player found with ContentDirectory !");
                }
            }

        }

        private void UPnP_SearchComplete(object sender, SearchCompleteEventArgs a)
        {
            Console.WriteLine("Completed Initial Stage...");


        }

        private void UPnP_SearchEnded(object sender, EventArgs e)
        {
            Console.WriteLine("Ended...");
        }

        public void FindDevices()
        {
            // Runs a separate asynchronous search through the static Discovery API. Its callback
            // only logs addresses and does not touch the fields this class keeps.
            Discovery.FindDevicesAsync(null,
                3000,
                Int32.MaxValue,
                new Discovery.DevicesFoundDelegate(this.OnDevicesFound),
                AddressFamilyFlags.IPv4 | AddressFamilyFlags.IPv6,
                false);
        }

        private void OnDevicesFound(Devices devices, bool searchCompleted)
        {
            // Root host addresses of every device are logged only when searchCompleted is true;
            // any other call just logs a message.
            if (searchCompleted)
            {
                Console.WriteLine("Devices found !");
                foreach (Device d in devices)
                {
                    System.Net.IPAddress[] list = d.RootHostAddresses;
                    foreach(System.Net.IPAddress ip in list)
                    {
                            Console.WriteLine("ip : "+ip.ToString());
                    }
                }
            }
            else
            {
                Console.WriteLine("Devices not found !"); 
            }
        }

        //:::::::::::::::::::: Functions to Stream/Play Video :::::::::::::::::::::::

        //:::::::::::::::::::: Streaming Section :::::::::::::::::::::::
        public String streamFile(Fichier f)
        {
            Console.WriteLine("----------- streamFile ------------");
            // Sends the file's URL and metadata to the current target, then starts playback. It
            // returns "true" whenever a target exists, even when SetAVTransportURI sent nothing
            // because f is neither audio nor video.
            if (listeTvServiceAvTransport.Count > 0)
            {
                this.SetAVTransportURI(f);
                this.Play();
                return "true";            
            }

            return "false";
        }

        //:::::::::::::::::::: Functions to gather Media Folders or Files :::::::::::::::::::::::

        public String getStringReponse(String objectID)
        {
            // Browse arguments in ContentDirectory order: object id, BrowseDirectChildren to list
            // the children, filter *, starting index 0, requested count 0 for all, and ascending
            // sort on dc:title.
            Object[] arg = { objectID, "BrowseDirectChildren", "*", "0", "0", "+dc:title" };
            // Requires pcMediaServer to be set; getContainerIdDirectories checks this before each
            // of its calls.
            Object[] result = pcMediaServer.Service.InvokeAction("Browse", arg);

            String retour = "";
            // Output values are concatenated with no separator, so the DIDL-Lite result is
            // followed by the count fields; formatXDocument trims those off.
            foreach (Object o in result)
            {
                retour += o.ToString();
            }

            return retour;
        }

        public int[] getContainerIdDirectories()
        {
            //Renvoi containerID of Audio and Video folder  
            if( pcMediaServer != null)
            { 
                // Browsing object "0" lists the top-level containers of the library.
                String rootid0 = getStringReponse("0");

                // Index 0 holds the container whose title contains "Musi" and index 1 the one
                // containing "Vid". A missing one stays 0, so the next browse then lists the root
                // again.
                int[] tabContainerIdParent = this.getContainerIdParent(rootid0);
                //On récupère récursivement les ID de "Audio" et "Video"
                String rootidAudio = getStringReponse("" + tabContainerIdParent[0]);
                String rootidVideo = getStringReponse("" + tabContainerIdParent[1]);

                // Each media folder resolves to its first child container marked restricted="0",
                // and the pair is returned as {audio, video}.
                int contaiIdDirAud = this.getContainerIdDirectory(rootidAudio);
                int contaiIdDirVid = this.getContainerIdDirectory(rootidVideo);

                int[] tabRetour = { contaiIdDirAud, contaiIdDirVid };
                return tabRetour;
            }

            // Without a local library, both ids are 0.
            return new int[] { 0, 0 };
        }

        private int[] getContainerIdParent(String retour)
        {
            // These zero defaults are what the caller receives for a category with no matching
            // title, or when the reply cannot be parsed.
            int[] conId = new int[2];

            XDocument xmlDoc = this.formatXDocument(retour);

            XNamespace dc = "http://purl.org/dc/elements/1.1/";
              
            if(xmlDoc != null){
                // Only direct children of the DIDL-Lite root whose local name is container are
                // read, whatever their namespace.
                IEnumerable<XElement> containers = xmlDoc.Root.Elements().Where(p => p.Name.LocalName == "container");


                foreach (XElement container in containers)
                {
                    String title = container.Element(dc + "title").Value;
                    // Titles are matched by substring, so a title containing both fragments sets
                    // both slots, and a later match overwrites an earlier one. The id attribute
                    // must be integer text for the int cast.
                    if (title.Contains("Musi"))
                    {
                        conId[0] = (int)container.Attribute("id");
                    }
                    if (title.Contains("Vid"))
                    {
                        conId[1] = (int)container.Attribute("id");
                    }
                }
            }
            return conId;
        }

        private int getContainerIdDirectory(String retour)
        {
            int conId = 0;

            XDocument xmlDoc = this.formatXDocument(retour);
            

            if (xmlDoc != null)
            { 
                IEnumerable<XElement> containers = xmlDoc.Root.Elements().Where(p => p.Name.LocalName == "container");
                foreach (XElement container in containers)
                {
                    // The first container whose restricted attribute is exactly "0" wins; 0 is
                    // returned if none qualifies or parsing failed.
                    if (container.Attribute("restricted").Value.Equals("0"))
                    {
                        conId = (int)container.Attribute("id");
                        break;
                    }
                }
            }
            
            return conId;
        }

        public List<String[]> getUrlHttpFiles(int containerID, String type)
        {

            if (pcMediaServer != null)
            {
                // Searches the given container with criteria * and filter *, from index 0 with
                // count 0, sorted by title. It returns [title, url] pairs whose URL contains type,
                // and null when no local library is known.
                Object[] arg = { containerID, "*", "*", "0", "0", "+dc:title" };
                Object[] result = pcMediaServer.Service.InvokeAction("Search", arg);

                String retourString = "";
                foreach (Object o in result)
                {
                    retourString += o.ToString();
                }
                return this.parseXmlSearchReponse(retourString, type);
            }
            return null;
        }

        private List<String[]> parseXmlSearchReponse(String retourString, String type)
        {
            List<String[]> res = new List<String[]>();

            XDocument xmlDoc = this.formatXDocument(retourString);

            XNamespace dc = "http://purl.org/dc/elements/1.1/";
            XNamespace didl = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";


            if (xmlDoc != null)
            {
                // Each item contributes at most one pair: its title and the first res URL
                // containing type. For example, with type "mp4", an item with a .jpg and an .mp4
                // res yields the .mp4 one. Its loopback host is replaced by the LAN address from
                // Outils.getIpLocale so a device on the network can reach it.
                IEnumerable<XElement> items = xmlDoc.Root.Elements().Where(p => p.Name.LocalName == "item");
                foreach (XElement item in items)
                {
                    String urlHttp = "";
                    String title = item.Element(dc + "title").Value;
                    foreach (XElement elementRes in item.Descendants(didl + "res"))
                    {

                        // The urlHttp.Equals("") check keeps the first match, so later res
                        // elements are ignored.
                        if (elementRes.Value.Contains(type) && urlHttp.Equals(""))
                        {
                            urlHttp = elementRes.Value;
                            urlHttp = urlHttp.Replace("127.0.0.1", AtHome_Serveur.src.utils.Outils.getIpLocale());
                            urlHttp = urlHttp.Replace("[::1]", AtHome_Serveur.src.utils.Outils.getIpLocale());
                        }
                    }
                    // Items with an empty title or with no matching res are dropped.
                    if (!title.Equals("") && !urlHttp.Equals("") )
                    {
                        String[] temp = { title, urlHttp };
                        res.Add(temp);
                    }
                }
            }

            return res;
        }

        private XDocument formatXDocument(String retourString)
        {
            try
            {
                // Remove(index + 12) keeps everything through the 12-character closing tag and
                // drops the count values appended after it. Any exception from Remove or Parse,
                // such as when the tag is absent, is caught and yields null, which every caller
                // checks.
                int indexFinBalise = retourString.IndexOf("</DIDL-Lite>");
                String temp = retourString.Remove(indexFinBalise + 12);
                XDocument xmlDoc = XDocument.Parse(temp);
                return xmlDoc;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de parsing XDocument");
            }

            return null;
        }
        //::::::::::::::::::::: Functions to handle DLNA device :::::::::::::::::::::::
        public void SetAVTransportURI(Fichier f)
        {
            if (listeTvServiceAvTransport.Count > 0)
            {
                // Current playback is stopped before the new URI is loaded.
                this.Stop();
                Console.WriteLine("url : " + f.UrlHttp);
                Console.WriteLine("duration : " + f.Duree);

                // Stays null for a Fichier that is neither video nor audio, in which case no
                // action is sent.
                Object[] arg = null;

                if (f is FichierVideo)
                {
                    // SetAVTransportURI takes instance id "0", the URI and DIDL-Lite metadata.
                    // Text fields are XML-escaped with SecurityElement.Escape, and the res element
                    // declares video/mp4.
                    arg = new Object[]{
                            "0",
                            f.UrlHttp,
                            "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">"+
                            "<item>" +
                                "<dc:title>"+SecurityElement.Escape(f.NomFichier)+"</dc:title>" +
                                "<upnp:class>object.item.videoItem</upnp:class>" +
                                "<res duration=\""+f.Duree+"\" protocolInfo=\"http-get:*:video/mp4:DLNA.ORG_OP=01;DLNA.ORG_CI=0;DLNA.ORG_FLAGS=01700000000000000000000000000000\">"+ 
                                SecurityElement.Escape(f.UrlHttp)+
                                "</res>" +
                            "</item>" +
                            "</DIDL-Lite>"};
                }
                else if(f is FichierAudio)
                {
                    FichierAudio fAudio = (FichierAudio)f;
                    // Audio metadata adds artist, album and year and declares audio/mp3.
                    arg = new Object[]{
                            "0",
                            fAudio.UrlHttp,
                            "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\">" +
                            "<item>" +
                                "<dc:title>"+SecurityElement.Escape(fAudio.NomFichier)+"</dc:title>" +
                                "<upnp:artist>"+SecurityElement.Escape(fAudio.Artiste)+"</upnp:artist>" +
                                "<upnp:album>"+SecurityElement.Escape(fAudio.Album)+"</upnp:album>" +
                                "<dc:date>"+fAudio.Annee+"</dc:date>" +
                                "<upnp:class>object.item.audioItem.musicTrack</upnp:class>" +
                                "<res duration=\""+fAudio.Duree+"\" protocolInfo=\"http-get:*:audio/mp3:DLNA.ORG_OP=01;DLNA.ORG_CI=0;DLNA.ORG_FLAGS=01700000000000000000000000000000\">"+ 
                                SecurityElement.Escape(fAudio.UrlHttp)+
                                "</res>" +
                            "</item>" +
                            "</DIDL-Lite>" };
                }

                if(arg != null){
                    // tvCourante must be a valid index into the list here.
                    listeTvServiceAvTransport[tvCourante].Service.InvokeAction("SetAVTransportURI", arg);
                }

            }
        }

        public String Play()
        {
            if (listeTvServiceAvTransport.Count > 0)
            {
                // Play takes instance "0" and speed "1". This and the other playback methods
                // return "true" once the action is sent, and "false" when no target exists.
                Object[] arg = { "0", "1" };
                listeTvServiceAvTransport[tvCourante].Service.InvokeAction("Play", arg);
                return "true";
            }
            return "false";
        }

        public String Stop()
        {
            if (listeTvServiceAvTransport.Count > 0)
            {
                Object[] arg = { "0" };
                listeTvServiceAvTransport[tvCourante].Service.InvokeAction("Stop", arg);
                return "true";
            }
            return "false";
        }

        public String Pause()
        {
            if (listeTvServiceAvTransport.Count > 0)
            {
                Object[] arg = { "0" };
                listeTvServiceAvTransport[tvCourante].Service.InvokeAction("Pause", arg);
                return "true";
            }
            return "false";
        }

        public String executeActionDlna(String actionTv)
        {
            // Commands match exactly and case-sensitively; any other word returns "false" without
            // acting.
            if (actionTv.Equals("pause"))
            {
                return this.Pause();
            }
            else if (actionTv.Equals("stop"))
            {
                return this.Stop();
            }
            else if (actionTv.Equals("play"))
            {
                return this.Play();
            }

            return "false";
        }
    }
}
