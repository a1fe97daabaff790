/*
 * Dialog that lists discovered DLNA services by name and lets the user pick one. The chosen row
 * index is kept in IdTv. The constructor fills the list and preselects the given index when it is
 * in range. OK stores a single selection, while Cancel disposes the form and leaves IdTv
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ManagedUPnP;

namespace AtHome_Serveur.src.vue
{
    public class PeripheriqueDlna : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Row i in lv_periph shows entry i of this list, so the selected index doubles as an index
        /// into it.
        /// </summary>
        List<ServiceAddedEventArgs> listeTvServiceAvTransport;
        int idTv;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView lv_periph;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button bt_okPeriph;
        private System.Windows.Forms.Button bt_annulerPeriph;
        private System.Windows.Forms.Label label2;

        public int IdTv
        {
            get { return idTv; }
            set { idTv = value; }
        }

        public PeripheriqueDlna(List<ServiceAddedEventArgs> listeTvServiceAvTransport, int idTv)
        {
            InitializeComponent();

            this.idTv = idTv;
            this.listeTvServiceAvTransport = listeTvServiceAvTransport;
            updateView();
            initSelectedIndex();
        }

        private void initSelectedIndex()
        {
            // An index outside the list, such as -1, leaves nothing selected.
            if (idTv < listeTvServiceAvTransport.Count && idTv >= 0)
            {
                lv_periph.Items[idTv].Selected = true;
                lv_periph.Items[idTv].Focused = true;
            }
        }

        public void updateView()
        {
            foreach (ServiceAddedEventArgs s in listeTvServiceAvTransport)
            {
                lv_periph.Items.Add(s.Service.Name);
            }
        }

        private void bt_annulerPeriph_Click(object sender, EventArgs e)
        {
            Dispose();           
        }

        private void bt_okPeriph_Click(object sender, EventArgs e)
        {
            //on recupére l'index choisie
            int nbSelectionnes = lv_periph.SelectedIndices.Count;
            // With no row or several rows selected, idTv keeps its previous value.
            if (nbSelectionnes == 1)
            {
                Console.WriteLine(lv_periph.SelectedIndices[0].ToString());
                idTv = lv_periph.SelectedIndices[0];
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeripheriqueDlna));
            this.lv_periph = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.bt_okPeriph = new System.Windows.Forms.Button();
            this.bt_annulerPeriph = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lv_periph
            // 
            this.lv_periph.Location = new System.Drawing.Point(23, 137);
            this.lv_periph.Name = "lv_periph";
            this.lv_periph.Size = new System.Drawing.Size(360, 149);
            this.lv_periph.TabIndex = 0;
            this.lv_periph.UseCompatibleStateImageBehavior = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(106, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "All DLNA devices detected";
            // 
            // bt_okPeriph
            // 
            this.bt_okPeriph.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt_okPeriph.Location = new System.Drawing.Point(206, 292);
            this.bt_okPeriph.Name = "bt_okPeriph";
            this.bt_okPeriph.Size = new System.Drawing.Size(82, 31);
            this.bt_okPeriph.TabIndex = 2;
            this.bt_okPeriph.Text = "Ok";
            this.bt_okPeriph.UseVisualStyleBackColor = true;
            this.bt_okPeriph.Click += new System.EventHandler(this.bt_okPeriph_Click);
            // 
            // bt_annulerPeriph
            // 
            this.bt_annulerPeriph.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_annulerPeriph.Location = new System.Drawing.Point(118, 292);
            this.bt_annulerPeriph.Name = "bt_annulerPeriph";
            this.bt_annulerPeriph.Size = new System.Drawing.Size(82, 31);
            this.bt_annulerPeriph.TabIndex = 3;
            this.bt_annulerPeriph.Text = "Cancel";
            this.bt_annulerPeriph.UseVisualStyleBackColor = true;
            this.bt_annulerPeriph.Click += new System.EventHandler(this.bt_annulerPeriph_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 10F);
            this.label2.Location = new System.Drawing.Point(61, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(275, 16);
            this.label2.TabIndex = 4;
            this.label2.Text = "Select the DLNA device you wish in this list";
            // 
            // PeripheriqueDlna
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 340);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bt_annulerPeriph);
            this.Controls.Add(this.bt_okPeriph);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lv_periph);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PeripheriqueDlna";
            this.Text = "Configure DLNA Devices";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
