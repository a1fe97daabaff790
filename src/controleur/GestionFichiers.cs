/*
 * Builds an in-memory list of audio and video files from one folder, reading duration and tags
 * with TagLib. The list is served by position, by spoken name, or as a delimited string.
 * majListeFichiers must run first to fill it, and updateUrlHttp later attaches the HTTP URLs that
 * the media library reports for the same files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TagLib;
using AtHome_Serveur.modele;

namespace AtHome_Serveur.controleur
{
    class GestionFichiers
    {
        private List<Fichier> listeFiles;
        private String pathName;
        /// <summary>
        /// Extensions in lower case with their leading dot, because majListeFichiers compares them
        /// to the lowered FileInfo.Extension.
        /// </summary>
        private String[] extansionAuthorise;

        public GestionFichiers(String path, String[] extansionAuthorise)
        {
            this.pathName = path;
            this.extansionAuthorise = extansionAuthorise;
            this.listeFiles = new List<Fichier>();
        }

        public Fichier getFile(int position)
        {
            // Out-of-range positions, negative ones included, give null instead of an exception.
            if (position >= 0 && listeFiles.Count > position)
            {
                return this.listeFiles[position];
            }

            return null;
        }

        public Fichier getFileByPath(FileInfo fi)
        {

            var tfile = TagLib.File.Create(fi.FullName);
            String nomFichier = fi.Name;
            Console.WriteLine(nomFichier);
            // TimeSpan text such as "00:03:25.5000000"; getStringListeFichiers keeps only its
            // first 8 characters.
            String dureeFormatee = tfile.Properties.Duration.ToString();
            Console.WriteLine(tfile.Properties.MediaTypes.ToString());
            if (tfile.Properties.MediaTypes.ToString().Contains("Video"))
            {
                // Drops the last four characters, so "film.mp4" becomes "film"; the title assumes
                // a three-letter extension.
                String titreVideo = nomFichier.Substring(0, nomFichier.Length - 4);
                return new FichierVideo(fi.FullName, nomFichier, titreVideo, dureeFormatee);
            }
            else if (tfile.Properties.MediaTypes.ToString().Contains("Audio"))
            {

                String titre = formatChaine(tfile.Tag.Title);
                String artiste = formatChaine(tfile.Tag.FirstArtist);
                String album = formatChaine(tfile.Tag.Album);
                // A missing year reads as 0, so "0" is stored rather than "Unknown".
                String annee = formatChaine(tfile.Tag.Year.ToString());
                String commentaire = formatChaine(tfile.Tag.Comment);

                return new FichierAudio(fi.FullName, nomFichier, titre, artiste, dureeFormatee, annee, album, commentaire);
            }

            // Files TagLib sees as neither video nor audio yield null and are left out of the
            // list.
            return null;
        }

        public String formatChaine(String chaine)
        {
            if (chaine == null){
                return "Unknown";
            }
            chaine = chaine.Trim();
            if (chaine.Equals("")){
                return "Unknown";
            }
            return chaine;
        }

        public void majListeFichiers()
        {
            // The list is rebuilt from scratch each time, and a missing folder leaves it empty.
            listeFiles.Clear();

            DirectoryInfo dirInfo = new DirectoryInfo(pathName);
            if (Directory.Exists(pathName))
            {
                //Filtre les fichiers avec les extentions autorisées
                FileInfo[] fileInfo = dirInfo.EnumerateFiles().
                    Where(f => this.extansionAuthorise.Contains(f.Extension.ToLower())).ToArray();

                for (int i = 0; i < fileInfo.Length; i++)
                {
                    Fichier f = null;
                    try
                    {
                        // TagLib failures are logged and the file is skipped, so one unreadable
                        // file does not stop the scan.
                        f = this.getFileByPath(fileInfo[i]);
                    }
                    catch (Exception e)
                    {
                        //fichier illisible par TagLib : il n'est pas ajouté
                        Console.WriteLine(e.ToString());
                    }
                    if (f != null)
                    {
                        this.listeFiles.Add(f);
                    }
                }

            }
        }

        public Fichier getFileByName(String chaine)
        {
            // Returns the first file whose every space-separated name word appears in the query,
            // compared in lower case. For example, "Le Film.mp4" gives the words le and film, and
            // "lance le film" contains both. Words also match inside other words, and double
            // spaces produce empty words that always match.
            String chaineLower = chaine.ToLower();
            Fichier fichierCherche = null;

            foreach (Fichier f in listeFiles)
            {
                int nbMotCompris = 0;

                String nomFichier = Path.GetFileNameWithoutExtension(f.NomFichier).ToLower();
                String[] arrStr = nomFichier.Split(' ');

                foreach (String str in arrStr)
                {
                    if (chaineLower.Contains(str))
                    {
                        nbMotCompris++;
                    }
                }

                if (nbMotCompris == arrStr.Length){
                    fichierCherche = f;
                    break;
                }
            }
            return fichierCherche;
        }

        public String getStringListeFichiers()
        {
            String liste = "";

            for (int i = 0; i < listeFiles.Count; i++)
            {
                Console.WriteLine(i);
                if (listeFiles[i] is FichierAudio)
                {
                    FichierAudio audio = listeFiles[i] as FichierAudio;
                    Console.WriteLine(audio.Titre);
                    // Audio entries are title!duration!artist!album!year!comment and video entries
                    // are title!duration, each followed by "/". The duration is cut to hh:mm:ss.
                    liste += audio.Titre + "!" + audio.Duree.Substring(0, 8) + "!" + audio.Artiste + "!" + audio.Album + "!" + audio.Annee + "!" + audio.Commentaire + "/";
                }
                else if (listeFiles[i] is FichierVideo)
                {
                    FichierVideo video = listeFiles[i] as FichierVideo;
                    liste += video.Titre + "!" + video.Duree.Substring(0, 8) + "/";
                }
                else
                {
                    Console.WriteLine("Erreur");
                }

            }
            Console.WriteLine(liste);
            return liste;
        }

        public int getNbData()
        {
            return listeFiles.Count;
        }

        public void updateUrlHttp(List<string[]> filesReturn)
        {
            // Each pair is [title, url] from getUrlHttpFiles. A file whose name starts with the
            // title takes the URL, and a later matching pair overwrites an earlier one. Files with
            // no match keep their previous URL.
            if (filesReturn != null && filesReturn.Count > 0)
            {
                foreach (Fichier f in this.listeFiles)
                {
                    String nomFichier = f.NomFichier;
                    foreach (String[] s in filesReturn)
                    {
                        if (nomFichier.StartsWith(s[0]))
                        {
                            f.UrlHttp = s[1];
                        }
                    }
                }
            }
        }
    }
}
