/*
 * Builds the voice-action manager and a Serveur on portServeur that receives its action list,
 * starts a DLNA service search, then maps each button to one Serveur call or one modal dialog. A
 * Timer ticking every 1000 ms calls majAffichage to refresh the music, video and DLNA labels,
 * while the address label is written only once, in the constructor. The TV choice writes the
 * chosen id back to serveur.Dlna only when that dialog ends with OK. InitializeComponent has to
 * run before anything else, because the constructor then writes to labels that it creates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AtHome_Serveur.controleur;
using AtHome_Serveur.src.utils;

namespace AtHome_Serveur.src.vue
{
    /**
     * Fenêtre principale : crée le serveur et ouvre les autres fenêtres
     */
    public class FenetrePrincipale : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Used both by the Serveur constructor and by the address label, so the port shown is the
        /// one passed to the server.
        /// </summary>
        public const int portServeur = 11000;

        private Serveur serveur;
        /// <summary>
        /// One instance for the window's life: bt_actionsVocales_Click shows this same dialog again
        /// rather than a new one, so it stays the object whose getListeActionVocale result went to
        /// the server.
        /// </summary>
        private GestionActionVocale gestionActionVocale;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lb_adresse;
        private System.Windows.Forms.Label lb_musiques;
        private System.Windows.Forms.Label lb_videos;
        private System.Windows.Forms.Label lb_dlna;
        private System.Windows.Forms.Label lb_etatServeur;
        private System.Windows.Forms.Button bt_serveur;
        private System.Windows.Forms.Button bt_majData;
        private System.Windows.Forms.Button bt_rechercheDlna;
        private System.Windows.Forms.Button bt_choixTv;
        private System.Windows.Forms.Button bt_play;
        private System.Windows.Forms.Button bt_pause;
        private System.Windows.Forms.Button bt_stop;
        private System.Windows.Forms.Button bt_actionsVocales;
        private System.Windows.Forms.Button bt_maj;
        private System.Windows.Forms.Button bt_aPropos;
        private System.Windows.Forms.Timer tm_majAffichage;

        public FenetrePrincipale()
        {
            InitializeComponent();

            //les actions vocales modifiées dans la fenêtre sont celles du serveur
            gestionActionVocale = new GestionActionVocale();
            serveur = new Serveur(gestionActionVocale.getListeActionVocale(), portServeur);
            serveur.rechercheService();

            lb_adresse.Text = "Address : " + Outils.getIpLocale() + ":" + portServeur;
            majAffichage();
        }

        private void majAffichage()
        {
            lb_musiques.Text = "Music : " + serveur.getNbMusiques();
            lb_videos.Text = "Videos : " + serveur.getNbVideos();
            lb_dlna.Text = "DLNA : " + serveur.getDlnaName();
        }

        private void tm_majAffichage_Tick(object sender, EventArgs e)
        {
            majAffichage();
        }

        private void bt_serveur_Click(object sender, EventArgs e)
        {
            // The label follows the returned bool, true giving "Server started"; it starts as
            // "Server stopped" from InitializeComponent and nothing else in this window changes
            // it.
            lb_etatServeur.Text = serveur.switchStateServer() ? "Server started" : "Server stopped";
        }

        private void bt_majData_Click(object sender, EventArgs e)
        {
            serveur.majData();
        }

        private void bt_rechercheDlna_Click(object sender, EventArgs e)
        {
            serveur.rechercheService();
        }

        private void bt_choixTv_Click(object sender, EventArgs e)
        {
            PeripheriqueDlna peripheriqueDlna = new PeripheriqueDlna(serveur.Dlna.ListeTvServiceAvTransport, serveur.Dlna.TvCourante);
            // Any result other than OK, such as closing or cancelling the dialog, leaves the
            // current TV unchanged.
            if (peripheriqueDlna.ShowDialog(this) == DialogResult.OK)
            {
                serveur.Dlna.TvCourante = peripheriqueDlna.IdTv;
            }
        }

        private void bt_play_Click(object sender, EventArgs e)
        {
            serveur.play();
        }

        private void bt_pause_Click(object sender, EventArgs e)
        {
            serveur.pause();
        }

        private void bt_stop_Click(object sender, EventArgs e)
        {
            serveur.stop();
        }

        private void bt_actionsVocales_Click(object sender, EventArgs e)
        {
            gestionActionVocale.ShowDialog(this);
        }

        private void bt_maj_Click(object sender, EventArgs e)
        {
            new UpdateServer().ShowDialog(this);
        }

        private void bt_aPropos_Click(object sender, EventArgs e)
        {
            new APropos().ShowDialog(this);
        }

        /// <summary>
        /// components holds the timer, which is created with this.components, so disposing the form
        /// also disposes tm_majAffichage and ends its ticks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FenetrePrincipale));
            this.lb_adresse = new System.Windows.Forms.Label();
            this.lb_musiques = new System.Windows.Forms.Label();
            this.lb_videos = new System.Windows.Forms.Label();
            this.lb_dlna = new System.Windows.Forms.Label();
            this.lb_etatServeur = new System.Windows.Forms.Label();
            this.bt_serveur = new System.Windows.Forms.Button();
            this.bt_majData = new System.Windows.Forms.Button();
            this.bt_rechercheDlna = new System.Windows.Forms.Button();
            this.bt_choixTv = new System.Windows.Forms.Button();
            this.bt_play = new System.Windows.Forms.Button();
            this.bt_pause = new System.Windows.Forms.Button();
            this.bt_stop = new System.Windows.Forms.Button();
            this.bt_actionsVocales = new System.Windows.Forms.Button();
            this.bt_maj = new System.Windows.Forms.Button();
            this.bt_aPropos = new System.Windows.Forms.Button();
            this.tm_majAffichage = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lb_adresse
            // 
            this.lb_adresse.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_adresse.Location = new System.Drawing.Point(23, 63);
            this.lb_adresse.Name = "lb_adresse";
            this.lb_adresse.Size = new System.Drawing.Size(300, 20);
            this.lb_adresse.TabIndex = 0;
            // 
            // lb_musiques
            // 
            this.lb_musiques.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_musiques.Location = new System.Drawing.Point(23, 88);
            this.lb_musiques.Name = "lb_musiques";
            this.lb_musiques.Size = new System.Drawing.Size(300, 20);
            this.lb_musiques.TabIndex = 1;
            // 
            // lb_videos
            // 
            this.lb_videos.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_videos.Location = new System.Drawing.Point(23, 113);
            this.lb_videos.Name = "lb_videos";
            this.lb_videos.Size = new System.Drawing.Size(300, 20);
            this.lb_videos.TabIndex = 2;
            // 
            // lb_dlna
            // 
            this.lb_dlna.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_dlna.Location = new System.Drawing.Point(23, 138);
            this.lb_dlna.Name = "lb_dlna";
            this.lb_dlna.Size = new System.Drawing.Size(560, 40);
            this.lb_dlna.TabIndex = 3;
            // 
            // lb_etatServeur
            // 
            this.lb_etatServeur.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_etatServeur.Location = new System.Drawing.Point(164, 188);
            this.lb_etatServeur.Name = "lb_etatServeur";
            this.lb_etatServeur.Size = new System.Drawing.Size(160, 23);
            this.lb_etatServeur.TabIndex = 4;
            this.lb_etatServeur.Text = "Server stopped";
            // 
            // bt_serveur
            // 
            this.bt_serveur.Location = new System.Drawing.Point(23, 183);
            this.bt_serveur.Name = "bt_serveur";
            this.bt_serveur.Size = new System.Drawing.Size(135, 31);
            this.bt_serveur.TabIndex = 5;
            this.bt_serveur.Text = "Start / Stop server";
            this.bt_serveur.UseVisualStyleBackColor = true;
            this.bt_serveur.Click += new System.EventHandler(this.bt_serveur_Click);
            // 
            // bt_majData
            // 
            this.bt_majData.Location = new System.Drawing.Point(23, 220);
            this.bt_majData.Name = "bt_majData";
            this.bt_majData.Size = new System.Drawing.Size(135, 31);
            this.bt_majData.TabIndex = 6;
            this.bt_majData.Text = "Refresh library";
            this.bt_majData.UseVisualStyleBackColor = true;
            this.bt_majData.Click += new System.EventHandler(this.bt_majData_Click);
            // 
            // bt_rechercheDlna
            // 
            this.bt_rechercheDlna.Location = new System.Drawing.Point(164, 220);
            this.bt_rechercheDlna.Name = "bt_rechercheDlna";
            this.bt_rechercheDlna.Size = new System.Drawing.Size(135, 31);
            this.bt_rechercheDlna.TabIndex = 7;
            this.bt_rechercheDlna.Text = "Search DLNA devices";
            this.bt_rechercheDlna.UseVisualStyleBackColor = true;
            this.bt_rechercheDlna.Click += new System.EventHandler(this.bt_rechercheDlna_Click);
            // 
            // bt_choixTv
            // 
            this.bt_choixTv.Location = new System.Drawing.Point(305, 220);
            this.bt_choixTv.Name = "bt_choixTv";
            this.bt_choixTv.Size = new System.Drawing.Size(135, 31);
            this.bt_choixTv.TabIndex = 8;
            this.bt_choixTv.Text = "Choose TV";
            this.bt_choixTv.UseVisualStyleBackColor = true;
            this.bt_choixTv.Click += new System.EventHandler(this.bt_choixTv_Click);
            // 
            // bt_play
            // 
            this.bt_play.Location = new System.Drawing.Point(23, 257);
            this.bt_play.Name = "bt_play";
            this.bt_play.Size = new System.Drawing.Size(135, 31);
            this.bt_play.TabIndex = 9;
            this.bt_play.Text = "Play";
            this.bt_play.UseVisualStyleBackColor = true;
            this.bt_play.Click += new System.EventHandler(this.bt_play_Click);
            // 
            // bt_pause
            // 
            this.bt_pause.Location = new System.Drawing.Point(164, 257);
            this.bt_pause.Name = "bt_pause";
            this.bt_pause.Size = new System.Drawing.Size(135, 31);
            this.bt_pause.TabIndex = 10;
            this.bt_pause.Text = "Pause";
            this.bt_pause.UseVisualStyleBackColor = true;
            this.bt_pause.Click += new System.EventHandler(this.bt_pause_Click);
            // 
            // bt_stop
            // 
            this.bt_stop.Location = new System.Drawing.Point(305, 257);
            this.bt_stop.Name = "bt_stop";
            this.bt_stop.Size = new System.Drawing.Size(135, 31);
            this.bt_stop.TabIndex = 11;
            this.bt_stop.Text = "Stop";
            this.bt_stop.UseVisualStyleBackColor = true;
            this.bt_stop.Click += new System.EventHandler(this.bt_stop_Click);
            // 
            // bt_actionsVocales
            // 
            this.bt_actionsVocales.Location = new System.Drawing.Point(23, 294);
            this.bt_actionsVocales.Name = "bt_actionsVocales";
            this.bt_actionsVocales.Size = new System.Drawing.Size(135, 31);
            this.bt_actionsVocales.TabIndex = 12;
            this.bt_actionsVocales.Text = "Voice commands";
            this.bt_actionsVocales.UseVisualStyleBackColor = true;
            this.bt_actionsVocales.Click += new System.EventHandler(this.bt_actionsVocales_Click);
            // 
            // bt_maj
            // 
            this.bt_maj.Location = new System.Drawing.Point(164, 294);
            this.bt_maj.Name = "bt_maj";
            this.bt_maj.Size = new System.Drawing.Size(135, 31);
            this.bt_maj.TabIndex = 13;
            this.bt_maj.Text = "Update";
            this.bt_maj.UseVisualStyleBackColor = true;
            this.bt_maj.Click += new System.EventHandler(this.bt_maj_Click);
            // 
            // bt_aPropos
            // 
            this.bt_aPropos.Location = new System.Drawing.Point(305, 294);
            this.bt_aPropos.Name = "bt_aPropos";
            this.bt_aPropos.Size = new System.Drawing.Size(135, 31);
            this.bt_aPropos.TabIndex = 14;
            this.bt_aPropos.Text = "About";
            this.bt_aPropos.UseVisualStyleBackColor = true;
            this.bt_aPropos.Click += new System.EventHandler(this.bt_aPropos_Click);
            // 
            // tm_majAffichage
            // 
            this.tm_majAffichage.Enabled = true;
            this.tm_majAffichage.Interval = 1000;
            this.tm_majAffichage.Tick += new System.EventHandler(this.tm_majAffichage_Tick);
            // 
            // FenetrePrincipale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 345);
            this.Controls.Add(this.bt_aPropos);
            this.Controls.Add(this.bt_maj);
            this.Controls.Add(this.bt_actionsVocales);
            this.Controls.Add(this.bt_stop);
            this.Controls.Add(this.bt_pause);
            this.Controls.Add(this.bt_play);
            this.Controls.Add(this.bt_choixTv);
            this.Controls.Add(this.bt_rechercheDlna);
            this.Controls.Add(this.bt_majData);
            this.Controls.Add(this.bt_serveur);
            this.Controls.Add(this.lb_etatServeur);
            this.Controls.Add(this.lb_dlna);
            this.Controls.Add(this.lb_videos);
            this.Controls.Add(this.lb_musiques);
            this.Controls.Add(this.lb_adresse);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FenetrePrincipale";
            this.Text = "AtHome Serveur";
            this.ResumeLayout(false);
        }
    }
}
