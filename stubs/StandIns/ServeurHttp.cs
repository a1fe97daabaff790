// Part of the stand-ins (see Program.cs): the smallest HTTP/1.1 server, on loopback only,
// one request a connection, that the stand-in devices and update server answer through.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public class ServeurHttp
    {
        public delegate byte[] Traitement(string methode, string chemin, string corps, out string type);

        private TcpListener ecoute;
        private Traitement traitement;

        public int Port
        {
            get { return ((IPEndPoint)ecoute.LocalEndpoint).Port; }
        }

        public ServeurHttp(int port, Traitement traitement)
        {
            this.traitement = traitement;
            ecoute = new TcpListener(IPAddress.Loopback, port);
            ecoute.Start();
            new Thread(Boucle) { IsBackground = true }.Start();
        }

        public void Arreter()
        {
            ecoute.Stop();
        }

        private void Boucle()
        {
            try
            {
                while (true)
                {
                    TcpClient client = ecoute.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Repondre(client));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Repondre(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream flux = client.GetStream();
                    string[] entetes = LireEntetes(flux).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] ligne = entetes[0].Split(' ');
                    int longueur = 0;
                    foreach (string entete in entetes)
                    {
                        if (entete.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            longueur = int.Parse(entete.Substring(15).Trim());
                        }
                    }
                    byte[] corps = new byte[longueur];
                    for (int lu = 0; lu < longueur;)
                    {
                        int n = flux.Read(corps, lu, longueur - lu);
                        if (n == 0) break;
                        lu += n;
                    }

                    string type;
                    byte[] reponse = traitement(ligne[0], ligne[1], Encoding.UTF8.GetString(corps), out type);
                    string statut = reponse != null ? "200 OK" : "404 Not Found";
                    reponse = reponse ?? new byte[0];
                    byte[] tete = Encoding.ASCII.GetBytes("HTTP/1.1 " + statut + "\r\nContent-Type: " + (type ?? "text/plain")
                        + "\r\nContent-Length: " + reponse.Length + "\r\nConnection: close\r\n\r\n");
                    flux.Write(tete, 0, tete.Length);
                    flux.Write(reponse, 0, reponse.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("HTTP : " + e.Message);
                }
            }
        }

        private static string LireEntetes(Stream flux)
        {
            StringBuilder sb = new StringBuilder();
            while (!sb.ToString().EndsWith("\r\n\r\n"))
            {
                int c = flux.ReadByte();
                if (c < 0) throw new IOException("connexion fermée");
                sb.Append((char)c);
            }
            return sb.ToString();
        }
    }
}
