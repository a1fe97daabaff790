/*
 * Models a media file. The abstract base holds the location, file name, title, duration text and a
 * streaming URL; the audio subclass adds artist, year, album and comment, and the video subclass
 * adds nothing. No constructor sets the URL, so it stays null until assigned.
 */
using System;

namespace AtHome_Serveur.modele
{
    public abstract class Fichier
    {
        /// <summary>
        /// Duration as text, in TimeSpan format when built by GestionFichiers.
        /// </summary>
        private String duree;  
        /// <summary>
        /// HTTP address a renderer fetches the file from; it is written into the DIDL-Lite metadata
        /// when the file is streamed.
        /// </summary>
        private String urlHttp;
        private String titre;
        private String chemin;
        /// <summary>
        /// File name including its extension; updateUrlHttp matches library titles against its
        /// start.
        /// </summary>
        private String nomFichier;

        public String UrlHttp
        {
            get { return urlHttp; }
            set { urlHttp = value; }
        }
        public String Duree
        {
            get { return duree; }
            set { duree = value; }
        }

        public Fichier(String chemin, String nomFichier, String titre, String duree)
        {
            this.titre = titre;
            this.nomFichier = nomFichier;
            this.chemin = chemin;
            this.duree = duree;
        }

        #region Getters/Setters
        public String Titre
        {
            get { return titre; }
            set { titre = value; }
        }

        public String NomFichier
        {
            get { return nomFichier; }
            set { nomFichier = value; }
        }

        public String Chemin
        {
            get { return chemin; }
            set { chemin = value; }
        }
        #endregion
    }

    public class FichierAudio : Fichier
    {
        private String artiste;
        /// <summary>
        /// Year as text, "0" when the tag is absent.
        /// </summary>
        private String annee;
        private String album;
        private String commentaire;

        #region Getters/Setters
        public String Artiste
        {
            get { return artiste; }
            set { artiste = value; }
        }

        public String Annee
        {
            get { return annee; }
            set { annee = value; }
        }

        public String Album
        {
            get { return album; }
            set { album = value; }
        }

        public String Commentaire
        {
            get { return commentaire; }
            set { commentaire = value; }
        }
        #endregion 

        public FichierAudio(String chemin, String nomFichier, String titre, String artiste, String duree, String annee, String album, String commentaire)
            :base(chemin, nomFichier, titre, duree)
        {
            this.artiste = artiste;
            this.annee = annee;
            this.album = album;
            this.commentaire = commentaire;
        }

    }

    public class FichierVideo : Fichier
    {
        public FichierVideo(String chemin, String nomFichier, String titre, String duree)
            :base(chemin, nomFichier, titre, duree)
        {}

    }
}
