/*
 * Runs a TCP command server for a media host: it accepts connections on a configurable port, reads
 * UTF-8 text until an "<EOF>" tag, runs the pipe-separated command it carries, and sends back one
 * reply before closing the connection. Two file catalogs (audio under the user's Music folder,
 * video under Videos), a DLNA device and a list of voice actions are shared by every request.
 * switchStateServer starts a fresh thread running StartListening, which posts one BeginAccept at a
 * time. AcceptCallback then starts ReadCallback, ReadCallback hands the text to executerAction,
 * and SendCallback closes the socket. Leading codes 1 to 5 choose between playing a file by id,
 * matching a spoken phrase, listing audio, listing video, or sending a DLNA command.
 */
using System;
using System.Net;
using System.Net.Sockets;        
using System.Collections.Generic;
using AtHome_Serveur.modele;
using AtHome_Serveur.src.modele;
using AtHome_Serveur.src.controleur;
using AtHome_Serveur.src.utils;
using System.Text;
using System.Threading;

namespace AtHome_Serveur.controleur
{
    class Serveur
    {     
        /// <summary>
        /// Created in the constructor but not started; only switchStateServer starts it, and it
        /// replaces the thread with a new one on each start.
        /// </summary>
        private Thread threadEcoute;
        /// <summary>
        /// Created anew by each StartListening run; switchStateServer closes it on stop, which ends
        /// any pending accept.
        /// </summary>
        private Socket listener;
        private int portServeur;
        private GestionFichiers listeVideo;
        private GestionFichiers listeAudio;
        private DLNADevice dlna;
        /// <summary>
        /// Voice actions are tried in list order by executerAction, so an earlier action wins when
        /// several match a phrase.
        /// </summary>
        List<ActionVocale> listeAv;
      
        public DLNADevice Dlna
        {
            get { return dlna; }
            set { dlna = value; }
        }

        /// <summary>
        /// Reset before each BeginAccept and set by AcceptCallback, so the listening loop keeps
        /// only one accept pending at a time.
        /// </summary>
        private ManualResetEvent allDone = new ManualResetEvent(false);

        public Serveur(List<ActionVocale> listeAv, int port)
        {
            // Builds the user's profile paths from %USERNAME%; if that variable is not set,
            // ExpandEnvironmentVariables returns the text unchanged.
            String userName = Environment.ExpandEnvironmentVariables("%USERNAME%");
           

            // Audio catalog rooted at the user's Music folder, given these audio extensions; the
            // video catalog below gets only .avi and .mkv.
            listeAudio = new GestionFichiers("C:/Users/" + userName + "/Music", new string[] { ".mp3", ".m4a", ".flac", ".fla", ".ogg", ".mpc", ".mpp", ".mp+", ".ape", ".mac", ".shn", ".ofr" });
            listeVideo = new GestionFichiers("C:/Users/" + userName + "/Videos", new string[] { ".avi", ".mkv" });

            this.listeAv = listeAv;
            portServeur = port;
            dlna = new DLNADevice();

            // The thread is only prepared here, so constructing a server does not listen yet.
            threadEcoute = new Thread(new ThreadStart(StartListening));
            // Fills both catalogs once at construction; majData can be called again later to
            // refresh them.
            majData();                
        }

        public void StartListening() 
        {
            // Establish the local endpoint for the socket.
            IPAddress ipAddress = IPAddress.Any; 
            // IPAddress.Any binds every IPv4 interface on the chosen port.
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress,portServeur);

            // Create a TCP/IP socket.
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

            // Bind the socket to the local endpoint and listen for incoming connections.
            try
            {
                listener.Bind(localEndPoint);
                // Up to 10 pending connections are queued by the operating system before new ones
                // are refused.
                listener.Listen(10);

                // The loop only ends through an exception; on Thread.Abort the
                // ThreadAbortException is rethrown at the end of the catch, so the console lines
                // after it run only after other failures such as a failed Bind.
                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    Console.WriteLine("Waiting for a connection...");
                    // The listener is passed as the async state so AcceptCallback can complete the
                    // accept on it.
                    listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();

                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            Console.WriteLine("\nPress ENTER to continue...");
            Console.Read();

        }

        /// <summary>
        /// Signals the loop first, so the next accept is posted even when this one fails.
        /// </summary>
        public void AcceptCallback(IAsyncResult ar) 
        {
            // Signal the main thread to continue.
            allDone.Set();

            // Get the socket that handles the client request.
            Socket listener = (Socket) ar.AsyncState;
            Socket handler;
            try
            {
                // EndAccept throws ObjectDisposedException once switchStateServer has closed the
                // listener.
                handler = listener.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                // the server has been stopped
                return;
            }

            // Create the state object.
            StateObject state = new StateObject();
            state.workSocket = handler;
            // Each connection gets its own state object, whose buffer and StringBuilder collect
            // that client's text across reads.
            handler.BeginReceive( state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
        }

        /// <summary>
        /// Completes one read, appends it, and either handles the finished message or chains
        /// another read with the same state.
        /// </summary>
        public void ReadCallback(IAsyncResult ar) 
        {
            String content = String.Empty;

            // Retrieve the state object and the handler socket
            // from the asynchronous state object.
            StateObject state = (StateObject) ar.AsyncState;
            Socket handler = state.workSocket;

            // Read data from the client socket. 
            int bytesRead;
            try
            {
                // A connection reset surfaces here as a SocketException; the socket is closed and
                // no reply is sent.
                bytesRead = handler.EndReceive(ar);
            }
            catch (SocketException)
            {
                // the client has reset the connection
                handler.Close();
                return;
            }

            // Zero bytes means the client closed its side in an orderly way.
            if (bytesRead > 0)
            {
                // There  might be more data, so store the data received so far.
                state.sb.Append(Encoding.UTF8.GetString( state.buffer, 0, bytesRead ) );

                // Check for end-of-file tag. If it is not there, read 
                // more data.
                content = state.sb.ToString();

                // The check runs on all text gathered so far, so a tag split across two reads is
                // still found.
                if (content.IndexOf("<EOF>") > -1)
                {
                    // All the data has been read from the 
                    // client. Display it on the console.
                    Console.WriteLine( "Read {0} bytes from socket. \n Data : {1}", content.Length, content );
                    Console.WriteLine("... fin de donné ...");

                    //on enleve la balise EOF pour avoir un message plus clair
                    String contentTrim = content.Substring(0, content.Length - 5);
                    // contentTrim is the text minus its last five characters, the length of
                    // "<EOF>"; for example "3<EOF>" becomes "3".
                    Console.WriteLine(contentTrim);
                    
                    //on réalise l'action correspondante
                    String reponse;
                    try
                    {
                        // Any exception from executerAction becomes the generic error reply, so
                        // the client still gets an answer and its socket is closed.
                        reponse = executerAction(contentTrim);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        reponse = "Erreur fatale : coté serveur !";
                    }
                    
                    //on envoit la réponse au client
                    byte[] byteData = Encoding.UTF8.GetBytes(reponse);
                    // The handler is the async state so SendCallback can close it; each connection
                    // carries exactly one request and one reply.
                    handler.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), handler);
                    
                    
                }
                else
                {
                    // Not all data received. Get more.
                    Console.WriteLine("... encore des données ...");
                    // Reuses the same buffer; earlier chunks are already kept in state.sb.
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
                
                }
            }
            else
            {
                // the client has closed the connection before the end-of-file tag
                handler.Close();
            }
        }

        /// <summary>
        /// Finishes the send, then shuts down both directions and closes the socket; errors are
        /// only logged.
        /// </summary>
        private void SendCallback(IAsyncResult ar) 
        {
            try 
            {
                // Retrieve the socket from the state object.
                Socket handler = (Socket) ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to client.", bytesSent);
                

                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }


        /// <summary>
        /// Toggles the listener and returns the new state, true meaning running. Stopping aborts
        /// and joins the thread, then closes the socket. Starting first refreshes the HTTP URLs
        /// from the DLNA device, then starts a new listening thread.
        /// </summary>
        public bool switchStateServer()
        {
            if(threadEcoute.IsAlive){
                threadEcoute.Abort();
                threadEcoute.Join();
                listener.Close();
                return false;
            } else {
                updateUrlHttp();
                threadEcoute = new Thread(new ThreadStart(StartListening));
                threadEcoute.Start();
                return true;
            }
        }

        /// <summary>
        /// Refreshes both catalogs; the ids used by command 1 come from these lists.
        /// </summary>
        public void majData()
        {
            listeAudio.majListeFichiers();
            listeVideo.majListeFichiers();
        }
       

        public void rechercheService()
        {
            dlna.StartSearch(); 
        }

        
        /// <summary>
        /// Parses "code|..." and returns the reply text. For example, "1|tv|0|12" takes audio file
        /// 12 (kind 0 audio, 1 video) and streams it to the DLNA device. An id that does not parse
        /// returns the default error text, and any code or field count not matched below also
        /// returns it.
        /// </summary>
        public String executerAction(String chaine)
        {
            String reponse = "Erreur fatale : coté serveur !";
            String[] decoupChaine = chaine.Split('|');

            // The length is checked before any field is indexed, so short messages fall through to
            // the default reply.
            if (decoupChaine[0] == "1" && decoupChaine.Length >= 4)
            {
                Fichier f = null;
                int idF;
                if (!Int32.TryParse(decoupChaine[3], out idF))
                {
                    return reponse;
                }
                Console.WriteLine(decoupChaine[3]);

                // A kind other than "0" or "1" leaves f null, which lancerFile answers with
                // "false".
                if (decoupChaine[2].Equals("0"))
                {
                    f = listeAudio.getFile(idF);
                }
                else if (decoupChaine[2].Equals("1"))
                {
                    f = listeVideo.getFile(idF);
                }

                reponse = lancerFile(f, decoupChaine[1]);

            }
            else if (decoupChaine[0] == "2" && decoupChaine.Length >= 2)
            {
                bool flag = false;
                
                foreach (ActionVocale av in listeAv)
                {
                    // flag keeps the result of the last action checked, so it is true only if the
                    // loop broke on a match.
                    flag = av.isCompatibleActionVocale(decoupChaine[1]);    
                    if(flag){
                        reponse = av.executeActionVocale();
                        break;
                    }           
                }

                // No voice action matched, or the list is empty: the whole phrase is treated as a
                // file name. A phrase containing "tv" (case-sensitive) plays on the DLNA device,
                // any other on the PC.
                if(flag == false){
                    Fichier f = rechercheFile(decoupChaine[1]);
                    //on prend le device qui contient tv dans son nom
                    if (decoupChaine[1].Contains("tv"))
                    {
                        reponse = lancerFile(f, "tv");
                    }
                    else
                    {
                        reponse = lancerFile(f, "pc");
                    }
                
                }
            }       
            else if (decoupChaine[0] == "3")
            {
                reponse = listeAudio.getStringListeFichiers();
            }
            else if (decoupChaine[0] == "4")
            {
                reponse = listeVideo.getStringListeFichiers();
            }
            else if (decoupChaine[0] == "5" && decoupChaine.Length >= 3 && decoupChaine[1].Contains("tv"))
            {
                // Code 5 needs a second field containing "tv"; the third field is handed to the
                // DLNA device as the action.
                reponse = dlna.executeActionDlna(decoupChaine[2]);
            }


            return reponse;          
        }

        /// <summary>
        /// Looks in the audio catalog first and then in video; returns null if neither has a file
        /// of that name.
        /// </summary>
        public Fichier rechercheFile(String str)
        {
            Fichier f = listeAudio.getFileByName(str);
            if (f == null)
            {
                f = listeVideo.getFileByName(str);
            }
            return f;
        }


        /// <summary>
        /// Plays on this machine with VLC when its folder is found, otherwise through Windows Media
        /// Player via cmd "start". f must not be null; lancerFile checks this before calling.
        /// </summary>
        public String lancerFileSurPC(Fichier f)
        {
            String cmd = "";
            String cmdArg = "";
            String cheminVlc = null;

            try
            {
                cheminVlc = Outils.repertoireVlc();
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur install VLC");
            }

            if (cheminVlc != null)
            {
                // The executable path uses forward slashes, while the file argument below is
                // quoted with backslashes for VLC.
                cmd = cheminVlc.Replace('\\', '/')+"/vlc.exe";
                cmdArg = "--one-instance --playlist-enqueue --fullscreen \"" + f.Chemin.Replace('/', '\\') + "\"";
            }
            else // si vlc n'est pas installé on utilise le lecteur par défault natif de windows
            {
                cmd = "cmd.exe";
                cmdArg = "/c start wmplayer /Task NowPlaying \"" + f.Chemin + "\"";
            }

            return Outils.executeCmd(cmd, cmdArg);
        }

        /// <summary>
        /// id[0] is taken as the audio container and id[1] as the video one; only .mp3 and .mp4
        /// entries are fetched for the catalogs.
        /// </summary>
        public void updateUrlHttp()
        {
            int[] id = dlna.getContainerIdDirectories();

            List<String[]> urlsAudio = dlna.getUrlHttpFiles(id[0], ".mp3");
            List<String[]> urlsVideo = dlna.getUrlHttpFiles(id[1], ".mp4");

            listeAudio.updateUrlHttp(urlsAudio);
            listeVideo.updateUrlHttp(urlsVideo);
        }

        public String lancerFileSurDevice(Fichier f)
        {
            return dlna.streamFile(f);
        }

        /// <summary>
        /// Sends a file to "tv" (DLNA) or "pc" (local player); device names are compared exactly,
        /// and a null file or any other name returns "false".
        /// </summary>
        public String lancerFile(Fichier f, String device)
        {
            if (f != null)
            {
                if (device.Equals("tv"))
                {
                    return lancerFileSurDevice(f);
                }
                else if (device.Equals("pc"))
                {
                    return lancerFileSurPC(f);
                }
                else
                {
                    return "false";
                }
            }
            else
            {
                return "false";
            }
        }

        public int getNbMusiques()
        {
            return listeAudio.getNbData();
        }

        public int getNbVideos()
        {
            return listeVideo.getNbData();
        }

        public String getDlnaName()
        {
            return dlna.getDlnaDeviceName();
        }

        /// <summary>
        /// These playback controls pass straight through to the DLNA device.
        /// </summary>
        public void play()
        {
            dlna.Play();
        }

        public void pause()
        {
            dlna.Pause();
        }

        public void stop()
        {
            dlna.Stop();
        }

        


    }
}
