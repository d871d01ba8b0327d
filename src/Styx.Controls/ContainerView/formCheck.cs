/*
 * Shows a dialog for checking the one certificate passed to the constructor. The constructor
 * stores it before the controls are built. The Load handler then shows its subject name and
 * enables the view and check buttons only when a certificate was given. Checking runs the embedded
 * CertificateCheckControl's chain check and then its Verify check. Each result goes into its own
 * group box.
 */
using System;
using System.Windows.Forms;

namespace Styx.Controls.ContainerView
{
    public class formCheck : Form
    {
        private System.ComponentModel.IContainer components;
        private Styx.Controls.CertificateCheck.CertificateCheckControl certificateCheckControl;
        private TextBox tbCert;
        private Button btStatus;
        private GroupBox groupBox1;
        private TextBox tbStatusValid;
        private ListBox lbStatusMessage;
        private GroupBox groupBox2;
        private TextBox tbVerify;
        private Button btCertView;
        private Button btOK;
        /// <summary>
        /// Static, so all instances share it: creating another formCheck replaces the certificate
        /// that an already open one views and checks.
        /// </summary>
        private static Styx.Crypto.X509Certificates.X509Certificate2 _cert;

        public formCheck(Styx.Crypto.X509Certificates.X509Certificate2 certificate)
        {
            _cert = certificate;
            InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formCheck));
            this.tbCert = new System.Windows.Forms.TextBox();
            this.btStatus = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbStatusValid = new System.Windows.Forms.TextBox();
            this.lbStatusMessage = new System.Windows.Forms.ListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbVerify = new System.Windows.Forms.TextBox();
            this.btCertView = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.certificateCheckControl = new Styx.Controls.CertificateCheck.CertificateCheckControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbCert
            // 
            this.tbCert.Location = new System.Drawing.Point(12, 7);
            this.tbCert.Multiline = true;
            this.tbCert.Name = "tbCert";
            this.tbCert.ReadOnly = true;
            this.tbCert.Size = new System.Drawing.Size(383, 20);
            this.tbCert.TabIndex = 1;
            // 
            // btStatus
            // 
            this.btStatus.Enabled = false;
            this.btStatus.Location = new System.Drawing.Point(70, 357);
            this.btStatus.Name = "btStatus";
            this.btStatus.Size = new System.Drawing.Size(310, 23);
            this.btStatus.TabIndex = 2;
            this.btStatus.Text = "Проверить доверие к сертификату";
            this.btStatus.UseVisualStyleBackColor = true;
            this.btStatus.Click += new System.EventHandler(this.btStatus_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbStatusValid);
            this.groupBox1.Controls.Add(this.lbStatusMessage);
            this.groupBox1.Location = new System.Drawing.Point(12, 386);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(310, 114);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Проверка X509Chain";
            // 
            // tbStatusValid
            // 
            this.tbStatusValid.Location = new System.Drawing.Point(6, 16);
            this.tbStatusValid.Name = "tbStatusValid";
            this.tbStatusValid.Size = new System.Drawing.Size(100, 20);
            this.tbStatusValid.TabIndex = 4;
            // 
            // lbStatusMessage
            // 
            this.lbStatusMessage.FormattingEnabled = true;
            this.lbStatusMessage.Location = new System.Drawing.Point(6, 42);
            this.lbStatusMessage.Name = "lbStatusMessage";
            this.lbStatusMessage.Size = new System.Drawing.Size(287, 56);
            this.lbStatusMessage.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbVerify);
            this.groupBox2.Location = new System.Drawing.Point(328, 386);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(123, 114);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Проверка Verify";
            // 
            // tbVerify
            // 
            this.tbVerify.Location = new System.Drawing.Point(6, 16);
            this.tbVerify.Name = "tbVerify";
            this.tbVerify.Size = new System.Drawing.Size(100, 20);
            this.tbVerify.TabIndex = 3;
            // 
            // btCertView
            // 
            this.btCertView.Enabled = false;
            this.btCertView.Location = new System.Drawing.Point(405, 5);
            this.btCertView.Name = "btCertView";
            this.btCertView.Size = new System.Drawing.Size(29, 23);
            this.btCertView.TabIndex = 7;
            this.btCertView.Text = "...";
            this.btCertView.UseVisualStyleBackColor = true;
            this.btCertView.Click += new System.EventHandler(this.btCertView_Click);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(376, 506);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 8;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // certificateCheckControl
            // 
            this.certificateCheckControl.Certificate = null;
            this.certificateCheckControl.ChainStatus = null;
            this.certificateCheckControl.Location = new System.Drawing.Point(12, 28);
            this.certificateCheckControl.Name = "certificateCheckControl";
            this.certificateCheckControl.Size = new System.Drawing.Size(446, 333);
            this.certificateCheckControl.TabIndex = 0;
            // 
            // formCheck
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(458, 537);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCertView);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btStatus);
            this.Controls.Add(this.tbCert);
            this.Controls.Add(this.certificateCheckControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formCheck";
            this.ShowInTaskbar = false;
            this.Text = " Проверка сертификата";
            this.Load += new System.EventHandler(this.formCheck_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void formCheck_Load(object sender, EventArgs e)
        {
            // With a null certificate both buttons stay disabled, so neither click handler can be
            // reached from the UI.
            if (_cert != null)
            {
                tbCert.Text = _cert.SubjectName.Name;
                btCertView.Enabled = true;
                btStatus.Enabled = true;
            }
            else
            {
                btCertView.Enabled = false;
                btStatus.Enabled = false;
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btCertView_Click(object sender, EventArgs e)
        {
            Styx.Crypto.X509Certificates.X509Certificate2UI.DisplayCertificate(_cert);
        }

        private void btStatus_Click(object sender, EventArgs e)
        {
            tbStatusValid.Text = "";
            lbStatusMessage.Items.Clear();
            // Repaints now so the cleared results are visible while the synchronous checks below
            // run.
            this.Refresh();
            bool status = certificateCheckControl.VerifyChain(_cert);
            tbStatusValid.Text = Convert.ToString(status);
            if (!status)
            {
                lbStatusMessage.Items.Add("Ошибка доверия к сертификату.");
                // Reads ChainStatus as filled in by the VerifyChain call above, adding one list
                // line per entry.
                for (int i = 0; i < certificateCheckControl.ChainStatus.Length; i++)
                {
                    lbStatusMessage.Items.Add("Статус: " + certificateCheckControl.ChainStatus[i]);
                }
            }

            // Runs whatever the chain result, so both checks are always shown.
            tbVerify.Text = certificateCheckControl.Verify(_cert).ToString();
        }
    }
}
