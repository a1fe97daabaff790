/*
 * Edits the voice actions (label, words to detect, command, arguments) kept in a list whose order
 * matches the ListView rows. The constructor loads actionsvocales.txt, one pipe-separated line per
 * action, and then fills the view. Modify copies one selected action into the text boxes and
 * remembers it. Add then removes that action and appends the new one, so an edited action moves to
 * the end. Every add or delete rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AtHome_Serveur.src.modele;
using System.IO;

namespace AtHome_Serveur.src.vue
{
    public class GestionActionVocale : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Row indexes in lv_actionsVocales are used directly as indexes into this list, which
        /// holds because updateView rebuilds rows in list order.
        /// </summary>
        List<ActionVocale> listeActionVocale;
        ActionVocale actionModifiee;   //action en cours de modification, remplacée à l'ajout

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button bt_ajoutActionVocale;
        private System.Windows.Forms.Button bt_supprimerActionVocale;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView lv_actionsVocales;
        private System.Windows.Forms.TextBox tb_label;
        private System.Windows.Forms.TextBox tb_mots;
        private System.Windows.Forms.TextBox tb_cmd;
        private System.Windows.Forms.TextBox tb_args;
        private System.Windows.Forms.Button bt_modifierActionVocale;

        public GestionActionVocale()
        {
            InitializeComponent();

            lv_actionsVocales.View = View.Details;
            lv_actionsVocales.FullRowSelect = true;
            lv_actionsVocales.GridLines = true;

            // Width -2 sizes each column to fit its header text.
            lv_actionsVocales.Columns.Add("Label", -2, HorizontalAlignment.Center);
            lv_actionsVocales.Columns.Add("Mots à detecter", -2, HorizontalAlignment.Center);
            lv_actionsVocales.Columns.Add("Commande à exécuter", -2, HorizontalAlignment.Center);
            lv_actionsVocales.Columns.Add("Arguments", -2, HorizontalAlignment.Center);

            listeActionVocale = new List<ActionVocale>();
            loadActionsVocales();

            updateView();
        }

        private void bt_ajoutActionVocale_Click(object sender, EventArgs e)
        {
            // Label, words and command are required, arguments may be empty, and no field may
            // contain '|', the field separator in the saved file; otherwise nothing is added and
            // only the view is refreshed.
            if (!tb_label.Text.Equals("") && !tb_mots.Text.Equals("") && !tb_cmd.Text.Equals("")
                && !tb_label.Text.Contains('|') && !tb_cmd.Text.Contains('|') && !tb_mots.Text.Contains('|') && !tb_args.Text.Contains('|'))
            {
                ActionVocale av = new ActionVocale(tb_label.Text,tb_mots.Text,tb_cmd.Text,tb_args.Text);
                // When no action is being modified, actionModifiee is null and Remove changes
                // nothing.
                listeActionVocale.Remove(actionModifiee);
                actionModifiee = null;
                listeActionVocale.Add(av);
                saveActionsVocales();

                tb_mots.Text = "";
                tb_args.Text = "";
                tb_label.Text = "";
                tb_cmd.Text = "";
            }

            updateView();
        }

        private void bt_supprimerActionVocale_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection items = lv_actionsVocales.SelectedItems;
            // Selected items come in ascending index order; removing from the highest index down
            // keeps the lower indexes valid. For rows 1 and 3, row 3 is removed first, then row 1.
            for (int j = items.Count - 1; j >= 0; j--)
            {
                ListViewItem item = items[j];
                Console.WriteLine(item.Index);
                listeActionVocale.RemoveAt(item.Index);
            }

            updateView();
            saveActionsVocales();
        }



        private void updateView()
        {
            lv_actionsVocales.Items.Clear();
            ListViewItem item;

            foreach (ActionVocale av in listeActionVocale)
            {
                item = new ListViewItem(av.Label);
                item.SubItems.Add(av.ListeMots);
                item.SubItems.Add(av.Cmd);
                item.SubItems.Add(av.Args);

                lv_actionsVocales.Items.AddRange(new ListViewItem[] { item });
            }
        }

        /// <summary>
        /// Returns the live list itself, so later edits in this form show up to whoever holds it.
        /// </summary>
        public List<ActionVocale> getListeActionVocale()
        {
            return listeActionVocale;
        }

        private void bt_modifierActionVocale_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection items = lv_actionsVocales.SelectedItems;
            // Only a single selection is loaded for editing; any other selection just refreshes
            // the view.
            if (items.Count == 1)
            {
                ListViewItem item = items[0];
                ActionVocale av = listeActionVocale[item.Index];
                tb_mots.Text = av.ListeMots;
                tb_args.Text = av.Args;
                tb_label.Text = av.Label;
                tb_cmd.Text = av.Cmd;

                actionModifiee = av;
            }
            updateView();
        }

        /// <summary>
        /// Overwrites actionsvocales.txt in the working directory with one line per action, in list
        /// order, using the system default encoding.
        /// </summary>
        public void saveActionsVocales()
        {
            String[] lignes = new string[listeActionVocale.Count];

            for (int i = 0; i < listeActionVocale.Count; i++)
            {
                ActionVocale av = listeActionVocale[i];
                lignes[i] = av.getLigneForSave();
            }

            File.WriteAllLines("actionsvocales.txt", lignes, Encoding.Default);
        }

        /// <summary>
        /// A missing file leaves the list empty. Lines that do not split into exactly four fields
        /// are skipped; "Music|play music|vlc.exe|" still gives four fields, with empty arguments.
        /// </summary>
        public void loadActionsVocales()
        {
            if (File.Exists("actionsvocales.txt"))
            {
                String[] lignes = File.ReadAllLines("actionsvocales.txt", Encoding.Default);

                String[] actionVocale;
                foreach (String line in lignes)
                {
                    actionVocale = line.Split('|');
                    if (actionVocale.Length == 4)
                    {
                        listeActionVocale.Add(new ActionVocale(actionVocale[0], actionVocale[1], actionVocale[2], actionVocale[3]));
                    }
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GestionActionVocale));
            this.bt_ajoutActionVocale = new System.Windows.Forms.Button();
            this.bt_supprimerActionVocale = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lv_actionsVocales = new System.Windows.Forms.ListView();
            this.tb_label = new System.Windows.Forms.TextBox();
            this.tb_mots = new System.Windows.Forms.TextBox();
            this.tb_cmd = new System.Windows.Forms.TextBox();
            this.tb_args = new System.Windows.Forms.TextBox();
            this.bt_modifierActionVocale = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bt_ajoutActionVocale
            // 
            this.bt_ajoutActionVocale.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_ajoutActionVocale.Location = new System.Drawing.Point(482, 85);
            this.bt_ajoutActionVocale.Name = "bt_ajoutActionVocale";
            this.bt_ajoutActionVocale.Size = new System.Drawing.Size(87, 23);
            this.bt_ajoutActionVocale.TabIndex = 1;
            this.bt_ajoutActionVocale.Text = "Add";
            this.bt_ajoutActionVocale.UseVisualStyleBackColor = true;
            this.bt_ajoutActionVocale.Click += new System.EventHandler(this.bt_ajoutActionVocale_Click);
            // 
            // bt_supprimerActionVocale
            // 
            this.bt_supprimerActionVocale.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_supprimerActionVocale.Location = new System.Drawing.Point(482, 290);
            this.bt_supprimerActionVocale.Name = "bt_supprimerActionVocale";
            this.bt_supprimerActionVocale.Size = new System.Drawing.Size(87, 38);
            this.bt_supprimerActionVocale.TabIndex = 2;
            this.bt_supprimerActionVocale.Text = "Delete";
            this.bt_supprimerActionVocale.UseVisualStyleBackColor = true;
            this.bt_supprimerActionVocale.Click += new System.EventHandler(this.bt_supprimerActionVocale_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(23, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(420, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "You can manage all commands to be executed based on words spelled";
            // 
            // lv_actionsVocales
            // 
            this.lv_actionsVocales.Location = new System.Drawing.Point(25, 111);
            this.lv_actionsVocales.Name = "lv_actionsVocales";
            this.lv_actionsVocales.Size = new System.Drawing.Size(451, 217);
            this.lv_actionsVocales.TabIndex = 4;
            this.lv_actionsVocales.UseCompatibleStateImageBehavior = false;
            // 
            // tb_label
            // 
            this.tb_label.Location = new System.Drawing.Point(25, 85);
            this.tb_label.Name = "tb_label";
            this.tb_label.Size = new System.Drawing.Size(73, 20);
            this.tb_label.TabIndex = 5;
            this.tb_label.Tag = "3";
            // 
            // tb_mots
            // 
            this.tb_mots.Location = new System.Drawing.Point(104, 85);
            this.tb_mots.Name = "tb_mots";
            this.tb_mots.Size = new System.Drawing.Size(134, 20);
            this.tb_mots.TabIndex = 6;
            // 
            // tb_cmd
            // 
            this.tb_cmd.Location = new System.Drawing.Point(244, 86);
            this.tb_cmd.Name = "tb_cmd";
            this.tb_cmd.Size = new System.Drawing.Size(100, 20);
            this.tb_cmd.TabIndex = 7;
            // 
            // tb_args
            // 
            this.tb_args.Location = new System.Drawing.Point(350, 86);
            this.tb_args.Name = "tb_args";
            this.tb_args.Size = new System.Drawing.Size(126, 20);
            this.tb_args.TabIndex = 8;
            // 
            // bt_modifierActionVocale
            // 
            this.bt_modifierActionVocale.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bt_modifierActionVocale.Location = new System.Drawing.Point(482, 246);
            this.bt_modifierActionVocale.Name = "bt_modifierActionVocale";
            this.bt_modifierActionVocale.Size = new System.Drawing.Size(87, 38);
            this.bt_modifierActionVocale.TabIndex = 9;
            this.bt_modifierActionVocale.Text = "Modify";
            this.bt_modifierActionVocale.UseVisualStyleBackColor = true;
            this.bt_modifierActionVocale.Click += new System.EventHandler(this.bt_modifierActionVocale_Click);
            // 
            // GestionActionVocale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(595, 352);
            this.Controls.Add(this.bt_modifierActionVocale);
            this.Controls.Add(this.tb_args);
            this.Controls.Add(this.tb_cmd);
            this.Controls.Add(this.tb_mots);
            this.Controls.Add(this.tb_label);
            this.Controls.Add(this.lv_actionsVocales);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bt_supprimerActionVocale);
            this.Controls.Add(this.bt_ajoutActionVocale);
            this.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GestionActionVocale";
            this.Text = "Management of voice commands";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
