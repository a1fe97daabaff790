// Stand-in for the update server, which can't be had here: reached as an HTTP proxy on loopback
// (http_proxy), it receives the whole address asked for, records it, and serves its one file
// when the address ends with that file's name (404 otherwise).
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIns
{
    public class ServeurMaj
    {
        private ServeurHttp http;
        private string fichier;
        private List<string> demandes = new List<string>();

        public int Port
        {
            get { return http.Port; }
        }

        /// <summary>
        /// Addresses asked for, in order
        /// </summary>
        public List<string> Demandes
        {
            get { lock (demandes) { return new List<string>(demandes); } }
        }

        public ServeurMaj(int port, string fichier)
        {
            this.fichier = fichier;
            http = new ServeurHttp(port, Traiter);
        }

        public void Arreter()
        {
            http.Arreter();
        }

        private byte[] Traiter(string methode, string adresse, string corps, out string type)
        {
            type = "application/octet-stream";
            Console.WriteLine("Update : " + methode + " " + adresse);
            lock (demandes) { demandes.Add(adresse); }
            return Uri.UnescapeDataString(adresse).EndsWith("/" + Path.GetFileName(fichier)) ? File.ReadAllBytes(fichier) : null;
        }
    }
}
