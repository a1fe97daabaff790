/*
 * UpdateServer class, allows to update the software
 */

using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using MetroFramework.Forms;
using AtHome_Serveur.src.utils;

namespace AtHome_Serveur.src.vue
{
    /// <summary>
    /// Update AtHome Server
    /// </summary>
    public partial class UpdateServer : MetroForm
    {
        /// <summary>
        /// The executable name serves both as the last segment of the download URL and as the local
        /// file name under tmp.
        /// </summary>
        private const string nameExe = "AtHome Serveur.exe";
        private const string nameBatReplace = "replace_server.bat";

        /// <summary>
        /// Update AtHome Server
        /// Prepare the batch file
        /// </summary>
        public UpdateServer()
        {
            InitializeComponent();
            // The batch file is prepared before any download starts, so it is already there when
            // client_DownloadCompleted runs it after a successful download.
            Outils.createBatFile(nameBatReplace);
        }

        /// <summary>
        /// Update progress bar
        /// </summary>
        /// <param name="sender">Sender objet</param>
        /// <param name="e">Argument du sender</param>
        private void client_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Bytes are divided by 1024 to get kilobytes, for example 1536000 bytes gives 1500
                // Ko.
                double koRecus = e.BytesReceived / 1024.0;
                double koTotal = e.TotalBytesToReceive / 1024.0;

                this.pb_telechMajLauncher.Value = e.ProgressPercentage;
                // Truncate drops the fraction, so 1500.9 Ko is shown as 1500 Ko.
                this.lb_progression.Text = Math.Truncate(koRecus) + " Ko / " + Math.Truncate(koTotal) + " Ko";
                this.lb_pourcentage.Text = e.ProgressPercentage + "%";
            }
            catch (Exception)
            {
                MessageBox.Show("Failed !");
            }
        }

        /// <summary>
        /// Last action made when download is completed
        /// </summary>
        /// <param name="sender">Sender </param>
        /// <param name="e">Argument du sender</param>
        private void client_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // The button is enabled again before the error check, so after a failed or
                // cancelled download the user can try again.
                this.bt_majLauncher.Enabled = true;
                if (e.Error != null || e.Cancelled)
                {
                    MessageBox.Show("Failed !");
                    return;
                }
                MessageBox.Show("Updated successfully !");
                // The batch is started by its relative name, then Environment.Exit ends the whole
                // process at once, so this form and the running executable close while the batch
                // runs.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(nameBatReplace));
                Environment.Exit(0);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed !");
            }

        }

        /// <summary>
        /// Start the download of last release
        /// </summary>
        private void bt_majLauncher_Click(object sender, EventArgs e)
        {
            try
            {
                WebClient client = new WebClient();

                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_ProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadCompleted);

                // The download target is .\tmp, relative to the working directory, so the folder
                // must exist before DownloadFileAsync writes there.
                if (!Directory.Exists("tmp"))
                {
                    Directory.CreateDirectory("tmp");
                }
                
                // DownloadFileAsync returns at once; progress and completion arrive only through
                // the two handlers attached above.
                client.DownloadFileAsync(new Uri("http://updates.example/athome/update/" + nameExe), ".\\tmp\\" + nameExe);

                this.lb_progression.Visible = true;
                this.pb_telechMajLauncher.Visible = true;
                // Disabling the button blocks a second download until client_DownloadCompleted
                // enables it again.
                this.bt_majLauncher.Enabled = false;
            }
            catch (Exception)
            {
                MessageBox.Show("Failed !");
            }
        }

        /// <summary>
        /// Close updater form
        /// </summary>
        private void bt_cancelLauncher_Click(object sender, EventArgs e)
        {
            // Disposing the form closes the updater window.
            this.Dispose();
        }
    }
}
