/*
 * Keeps an ordered list of files with a play index that GetNext and GetPrevious move one step at a
 * time and that DeleteFile keeps within bounds. StateObject carries a socket, a receive buffer and
 * the text gathered from it.
 */
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using AtHome_Serveur.modele;

namespace AtHome_Serveur.src.controleur
{
    public class Playlist
    {
        private List<Fichier> playlist;
        private int indiceLecture;

        public Playlist()
        {
            this.playlist = new List<Fichier>();
            this.indiceLecture = 0;
        }

        /**
         * Renvoi null si on est dernier du tableau
         */
        public Fichier GetNext()
        {
            // The index only advances when another entry follows; at the last entry it stays put
            // and null is returned.
            if (indiceLecture < playlist.Count - 1)
            {
                indiceLecture++;
                return playlist[indiceLecture];
            }
            return null;
        }

        /**
         * Renvoi null si on est premier du tableau
         */
        public Fichier GetPrevious()
        {
            if (indiceLecture > 0)
            {
                indiceLecture--;
                return playlist[indiceLecture];
            }
            return null;
        }

        public Fichier GetCurrent()
        {
            // Throws on an empty playlist, since index 0 does not exist.
            return playlist[indiceLecture];
        }

        public Fichier GetFichier(int i)
        {
            return playlist[i];
        }

        public void DeleteFile(int i)
        {
            playlist.RemoveAt(i);
            // Removing the last entry while it is current moves the index back one. Removing an
            // earlier entry leaves the index unchanged, so it then points at the following file.
            if (indiceLecture > 0 && indiceLecture >= playlist.Count)
            {
                indiceLecture--;
            }
        }

        public void AddFile(Fichier f)
        {
            playlist.Add(f);
        }

    }

    class StateObject
    {
        // Client  socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 1024;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }
}
