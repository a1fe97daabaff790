/*
 * Shows an About window with the running assembly's version and a link label whose click opens a
 * version-history address with the shell's default handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using AtHome_Serveur;
using System.Diagnostics;


namespace AtHome_Serveur.src.vue
{
    public class APropos : MetroFramework.Forms.MetroForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lb_version;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel lb_historiqueVersions;

        public APropos()
        {
            InitializeComponent();
            String version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);

            lb_version.Text = "v" + version;

            // The address is stored as the link's data and read back by the click handler.
            lb_historiqueVersions.Links.Add(0, 45, "http://downloads.example/athome/update/historiqueVersions.txt");          
        }

        
        private void llb_historiqueVersions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start on the address lets the shell open it in the default program.
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }         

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(APropos));
            this.lb_version = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lb_historiqueVersions = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lb_version
            // 
            this.lb_version.AutoSize = true;
            this.lb_version.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_version.Location = new System.Drawing.Point(196, 138);
            this.lb_version.Name = "lb_version";
            this.lb_version.Size = new System.Drawing.Size(48, 16);
            this.lb_version.TabIndex = 0;
            this.lb_version.Text = "version";
            this.lb_version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(77, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(293, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "Application developped by Jean Dupont";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lb_historiqueVersions
            // 
            this.lb_historiqueVersions.AutoSize = true;
            this.lb_historiqueVersions.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_historiqueVersions.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lb_historiqueVersions.LinkColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lb_historiqueVersions.Location = new System.Drawing.Point(172, 108);
            this.lb_historiqueVersions.Name = "lb_historiqueVersions";
            this.lb_historiqueVersions.Size = new System.Drawing.Size(94, 16);
            this.lb_historiqueVersions.TabIndex = 3;
            this.lb_historiqueVersions.TabStop = true;
            this.lb_historiqueVersions.Text = "Version history";
            this.lb_historiqueVersions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_historiqueVersions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llb_historiqueVersions_LinkClicked);
            // 
            // APropos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 184);
            this.Controls.Add(this.lb_historiqueVersions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lb_version);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "APropos";
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
