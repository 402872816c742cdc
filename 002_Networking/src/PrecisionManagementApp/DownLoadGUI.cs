/*
 * Downloads the file at a URL given to the constructor into a folder the user picks. The download
 * click asks for a folder, builds the target path from it and the URL's last '/' segment, and
 * starts a background thread that fetches the file with WebClient. That thread then marshals
 * DoProgress onto the UI thread to swap the buttons. After that the restart button opens the file
 * and cancel shows a message naming it; both close the form.
 */
using Networking;
using PrecisionManagementHelper;
using Strings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace PrecisionManagementApp
{
    public class DownLoadGUI : Form
    {
        //Declare variable.
        string url = string.Empty;
        string path = string.Empty;
        /// <summary>
        /// Holds the full target path, the chosen folder plus the last URL segment, rather than a
        /// bare name. The worker thread downloads to it, and the restart and cancel buttons use it
        /// afterwards.
        /// </summary>
        string filename = string.Empty;

        //Declare controls.
        private IContainer components;
        private Button btn_restart;
        private Button btn_cancel;
        private Label lblDescriptionText;
        private Button btn_download;
        /// <summary>
        /// A PictureBox, not a progress bar: it shows the image from ImageResources while the
        /// download runs and is hidden when it ends.
        /// </summary>
        private PictureBox progressBar1;

        public DownLoadGUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With the parameterless constructor url stays empty, so GetUrlFileName returns an empty
        /// path and a download click starts no thread.
        /// </summary>
        public DownLoadGUI(string url)
            : this()
        {
            this.url = url;
        }

        private void DownLoadGUI_Load(object sender, EventArgs e)
        {
            //Set the initial visibility of the controls.
            btn_restart.Visible = false;
            btn_cancel.Visible = false;
            btn_download.Visible = true;
            progressBar1.Visible = true;
            lblDescriptionText.Text = StringPool.GetString1();
        }

        private void btn_download_Click(object sender, EventArgs e)
        {
            try
            {
                //Desable the download button.
                btn_download.Enabled = false;

                //Launch the folder cbBrowse dialog.
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

                //Assing the dallog to the function.
                folderBrowserDialog.ShowDialog();

                //Get the selected path from the dialog.
                if (!string.IsNullOrEmpty(folderBrowserDialog.SelectedPath.TrimEnd()))
                {
                    path = folderBrowserDialog.SelectedPath;
                    // btn_download is left disabled whether or not a path comes back, so each form
                    // starts at most one download.
                    filename = GetUrlFileName(path).TrimEnd();

                    if (!string.IsNullOrEmpty(filename))
                    {
                        lblDescriptionText.Text = StringPool.GetString2();
                        progressBar1.Image = ImageResources.GetBitmap();
                        // The download runs on a separate thread so the dialog keeps pumping
                        // messages. As a background thread, it does not keep the process alive on
                        // exit.
                        Thread loadThread = new Thread(this.DownloadFileRequest) { IsBackground = true };
                        loadThread.Start();
                    }
                }
                else
                {
                    //Nothing picked: the user can pick again.
                    btn_download.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                //Log into file
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString3() + ex.ToString());
                this.Close();
            }
        }

        /// <summary>
        /// Takes the text after the last '/' in url, because the loop overwrites filename with each
        /// segment. For a url ending in /files/setup.zip, the result is the folder, the separator
        /// from StringPool and setup.zip. A url ending in '/' gives an empty result.
        /// </summary>
        private string GetUrlFileName(string folder)
        {
            string absolutepath = string.Empty;
            // This local hides the field of the same name. The finally block clears only the
            // local, and the caller stores the returned path in the field.
            string filename = string.Empty;
            try
            {
                string[] urlarray = url.Split('/');

                foreach (string file in urlarray)
                {
                    filename = string.Empty;
                    filename = file;
                }

                if (!string.IsNullOrEmpty(filename.TrimEnd()))
                {
                    absolutepath = folder + StringPool.GetString4() + filename;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString5() + ex.ToString());
            }
            finally
            {
                filename = string.Empty;
            }

            return absolutepath;
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            try
            {
                //Desable the cancel button.
                btn_cancel.Enabled = false;

                // The cancel button only becomes visible after a successful download, so filename
                // here is the full downloaded path.
                MessageBox.Show(StringPool.GetString6() + filename);

                this.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString7() + ex.ToString());
                this.Close();
            }
        }

        private void btn_restart_Click(object sender, EventArgs e)
        {
            try
            {
                //Desable the open button.
                btn_restart.Enabled = false;

                //File open with the associated exe.
                Process.Start(filename);

                this.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString8() + ex.ToString());
                this.Close();
                MessageBox.Show(StringPool.GetString9());
            }
        }

        /// <summary>
        /// Runs on the worker thread. DownloadFile blocks until the whole file is written to
        /// filename, and only then does LoadUIThread switch the buttons. Controls may not be
        /// touched from this thread, so the failure path closes the form through Invoke.
        /// </summary>
        private void DownloadFileRequest()
        {
            try
            {
                //Download the file from given URL.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, filename);
                }

                //Launch the UI thread.
                LoadUIThread();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString10() + ex.ToString());

                //Close the form on its UI thread.
                this.Invoke(new MethodInvoker(Close));
            }
        }

        /// <summary>
        /// UI thread.
        /// </summary>
        private void LoadUIThread()
        {
            try
            {
                // Invoke runs DoProgress on the form's UI thread and holds the worker thread until
                // it returns.
                this.Invoke(new MethodInvoker(DoProgress));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogMsgType.Error, Logger.LOG_MGT_APP_HEADER, StringPool.GetString11() + ex.ToString());
                this.Close();
            }
        }

        private void DoProgress()
        {
            //Hide the process control.
            btn_download.Visible = false;
            lblDescriptionText.Text = StringPool.GetString24();
            progressBar1.Visible = false;
            btn_restart.Visible = true;
            btn_cancel.Visible = true;
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {
            //No need, so block it.
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DownLoadGUI));
            this.btn_restart = new Button();
            this.btn_cancel = new Button();
            this.lblDescriptionText = new Label();
            this.btn_download = new Button();
            this.progressBar1 = new PictureBox();
            ((ISupportInitialize)this.progressBar1).BeginInit();
            this.SuspendLayout();
            // 
            // btn_restart
            // 
            this.btn_restart.Cursor = Cursors.Hand;
            this.btn_restart.Location = new Point(24, 71);
            this.btn_restart.Margin = new Padding(2);
            this.btn_restart.Name = StringPool.GetString12();
            this.btn_restart.Size = new Size(77, 27);
            this.btn_restart.TabIndex = 0;
            this.btn_restart.Text = StringPool.GetString13();
            this.btn_restart.UseVisualStyleBackColor = true;
            this.btn_restart.Click += new EventHandler(this.btn_restart_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.Cursor = Cursors.Hand;
            this.btn_cancel.Location = new Point(214, 70);
            this.btn_cancel.Margin = new Padding(2);
            this.btn_cancel.Name = StringPool.GetString14();
            this.btn_cancel.Size = new Size(86, 27);
            this.btn_cancel.TabIndex = 1;
            this.btn_cancel.Text = StringPool.GetString15();
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new EventHandler(this.btn_cancel_Click);
            // 
            // lblDescriptionText
            // 
            this.lblDescriptionText.BackColor = Color.Transparent;
            this.lblDescriptionText.Font = new Font(StringPool.GetString16(), 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblDescriptionText.Location = new Point(24, 15);
            this.lblDescriptionText.Margin = new Padding(2, 0, 2, 0);
            this.lblDescriptionText.Name = StringPool.GetString17();
            this.lblDescriptionText.Size = new Size(275, 49);
            this.lblDescriptionText.TabIndex = 3;
            this.lblDescriptionText.TextAlign = ContentAlignment.TopCenter;
            // 
            // btn_download
            // 
            this.btn_download.Cursor = Cursors.Hand;
            this.btn_download.Location = new Point(116, 70);
            this.btn_download.Margin = new Padding(2);
            this.btn_download.Name = StringPool.GetString18();
            this.btn_download.Size = new Size(86, 27);
            this.btn_download.TabIndex = 4;
            this.btn_download.Text = StringPool.GetString19();
            this.btn_download.UseVisualStyleBackColor = true;
            this.btn_download.Click += new EventHandler(this.btn_download_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.BackgroundImageLayout = ImageLayout.Stretch;
            this.progressBar1.Location = new Point(76, 67);
            this.progressBar1.Margin = new Padding(2);
            this.progressBar1.Name = StringPool.GetString20();
            this.progressBar1.Size = new Size(34, 37);
            this.progressBar1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.progressBar1.TabIndex = 2;
            this.progressBar1.TabStop = false;
            this.progressBar1.Click += new EventHandler(this.progressBar1_Click);
            // 
            // DownLoadGUI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ButtonFace;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(322, 119);
            this.Controls.Add(this.btn_download);
            this.Controls.Add(this.lblDescriptionText);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_restart);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = ((Icon)(resources.GetObject(StringPool.GetString21())));
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringPool.GetString22();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = StringPool.GetString23();
            this.TopMost = true;
            this.Load += new EventHandler(this.DownLoadGUI_Load);
            ((ISupportInitialize)this.progressBar1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
