namespace AtHome_Serveur.src.vue
{
    partial class UpdateServer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateServer));
            this.bt_majLauncher = new System.Windows.Forms.Button();
            this.pb_telechMajLauncher = new System.Windows.Forms.ProgressBar();
            this.bt_cancelLauncher = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lb_pourcentage = new System.Windows.Forms.Label();
            this.lb_progression = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bt_majLauncher
            // 
            this.bt_majLauncher.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_majLauncher.Location = new System.Drawing.Point(404, 187);
            this.bt_majLauncher.Name = "bt_majLauncher";
            this.bt_majLauncher.Size = new System.Drawing.Size(100, 32);
            this.bt_majLauncher.TabIndex = 0;
            this.bt_majLauncher.Text = "Update now";
            this.bt_majLauncher.UseVisualStyleBackColor = true;
            this.bt_majLauncher.Click += new System.EventHandler(this.bt_majLauncher_Click);
            // 
            // pb_telechMajLauncher
            // 
            this.pb_telechMajLauncher.Location = new System.Drawing.Point(0, 51);
            this.pb_telechMajLauncher.Name = "pb_telechMajLauncher";
            this.pb_telechMajLauncher.Size = new System.Drawing.Size(587, 21);
            this.pb_telechMajLauncher.TabIndex = 1;
            // 
            // bt_cancelLauncher
            // 
            this.bt_cancelLauncher.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_cancelLauncher.Location = new System.Drawing.Point(510, 187);
            this.bt_cancelLauncher.Name = "bt_cancelLauncher";
            this.bt_cancelLauncher.Size = new System.Drawing.Size(100, 32);
            this.bt_cancelLauncher.TabIndex = 5;
            this.bt_cancelLauncher.Text = "Cancel";
            this.bt_cancelLauncher.UseVisualStyleBackColor = true;
            this.bt_cancelLauncher.Click += new System.EventHandler(this.bt_cancelLauncher_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lb_pourcentage);
            this.groupBox1.Controls.Add(this.lb_progression);
            this.groupBox1.Controls.Add(this.pb_telechMajLauncher);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(23, 63);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(587, 118);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Download in progress";
            // 
            // lb_pourcentage
            // 
            this.lb_pourcentage.Location = new System.Drawing.Point(440, 22);
            this.lb_pourcentage.Name = "lb_pourcentage";
            this.lb_pourcentage.Size = new System.Drawing.Size(127, 26);
            this.lb_pourcentage.TabIndex = 5;
            this.lb_pourcentage.Text = "0%";
            this.lb_pourcentage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lb_progression
            // 
            this.lb_progression.Location = new System.Drawing.Point(367, 84);
            this.lb_progression.Name = "lb_progression";
            this.lb_progression.Size = new System.Drawing.Size(200, 23);
            this.lb_progression.TabIndex = 4;
            this.lb_progression.Text = "0 / 0";
            this.lb_progression.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // UpdateServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(621, 232);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.bt_cancelLauncher);
            this.Controls.Add(this.bt_majLauncher);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UpdateServer";
            this.Text = "Updater";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button bt_majLauncher;
        private System.Windows.Forms.ProgressBar pb_telechMajLauncher;
        private System.Windows.Forms.Button bt_cancelLauncher;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lb_progression;
        private System.Windows.Forms.Label lb_pourcentage;
    }
}
