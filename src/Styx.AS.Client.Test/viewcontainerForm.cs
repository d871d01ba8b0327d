/*
 * A WinForms dialog that displays a container in a ContainerViewControl and offers a panel for
 * requesting a HashKey. The constructor stores the container string and an integer type, and the
 * Load handler hands both to the view control's View method. The HashKey button checks the two
 * input boxes, creates a CASClient, calls Init and then HashKey, and writes either the returned
 * text or an error message into the read-only result box. The OK button closes the dialog, and
 * because it is the AcceptButton, Enter closes it too.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Styx.Crypto.AX;
using Styx.Controls.ContainerView;

namespace Styx.AS.Client.Test
{
    /// <summary>
    /// Диалоговое окно для просмотра содержимого контейнера.
    /// </summary>
    public class viewcontainerForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btOK;
        private Styx.Controls.ContainerView.ContainerViewControl containerViewUserControl;
        private System.Windows.Forms.GroupBox gbHashKey;
        private System.Windows.Forms.Label lblPinfl;
        private System.Windows.Forms.TextBox tbPinfl;
        private System.Windows.Forms.Label lblObject;
        private System.Windows.Forms.TextBox tbObject;
        private System.Windows.Forms.Button btHashKey;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.TextBox tbResult;

        /// <summary>
        /// Set by the constructor and read only by the Load handler, which passes it to the view
        /// control together with _type.
        /// </summary>
        private string _container = "";

        /// <summary>
        /// Passed unchanged as the second argument of View; no check is made on its value here.
        /// </summary>
        private int _type;

        private enum CmsType
        {
            CmsSigned,
            CmsEncrypted,
            XmlSec
        };


    /// <summary>
    /// Конструктор окна просмотра контейнера.
    /// </summary>
    public viewcontainerForm(string container, int Type)
        {
            // The controls are built first, but the stored values are only used later, on Load, so
            // assigning them after this call is enough.
            InitializeComponent();
            _container = container;
            _type = Type;

        }

        /// <summary>
        /// Освобождение использованных ресурсов.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The managed components are released only on an explicit Dispose, not on the
            // finalizer path.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            // The base call always runs, so the window handle is released on both paths.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация окна.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(viewcontainerForm));
            this.btOK = new System.Windows.Forms.Button();
            this.containerViewUserControl = new Styx.Controls.ContainerView.ContainerViewControl();
            // HashKey GroupBox
            this.gbHashKey = new System.Windows.Forms.GroupBox();
            this.lblPinfl = new System.Windows.Forms.Label();
            this.tbPinfl = new System.Windows.Forms.TextBox();
            this.lblObject = new System.Windows.Forms.Label();
            this.tbObject = new System.Windows.Forms.TextBox();
            this.btHashKey = new System.Windows.Forms.Button();
            this.lblResult = new System.Windows.Forms.Label();
            this.tbResult = new System.Windows.Forms.TextBox();
            this.gbHashKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(557, 577);
            this.btOK.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(56, 19);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // containerViewUserControl
            // 
            this.containerViewUserControl.AutoSize = true;
            this.containerViewUserControl.Location = new System.Drawing.Point(10, 11);
            this.containerViewUserControl.Name = "containerViewUserControl";
            this.containerViewUserControl.Size = new System.Drawing.Size(604, 400);
            this.containerViewUserControl.TabIndex = 2;
            // 
            // gbHashKey
            // 
            this.gbHashKey.Controls.Add(this.lblPinfl);
            this.gbHashKey.Controls.Add(this.tbPinfl);
            this.gbHashKey.Controls.Add(this.lblObject);
            this.gbHashKey.Controls.Add(this.tbObject);
            this.gbHashKey.Controls.Add(this.btHashKey);
            this.gbHashKey.Controls.Add(this.lblResult);
            this.gbHashKey.Controls.Add(this.tbResult);
            this.gbHashKey.Location = new System.Drawing.Point(10, 420);
            this.gbHashKey.Name = "gbHashKey";
            this.gbHashKey.Size = new System.Drawing.Size(604, 150);
            this.gbHashKey.TabIndex = 3;
            this.gbHashKey.TabStop = false;
            this.gbHashKey.Text = "HashKey";
            // 
            // lblPinfl
            // 
            this.lblPinfl.AutoSize = true;
            this.lblPinfl.Location = new System.Drawing.Point(10, 22);
            this.lblPinfl.Name = "lblPinfl";
            this.lblPinfl.Size = new System.Drawing.Size(44, 13);
            this.lblPinfl.TabIndex = 0;
            this.lblPinfl.Text = "ПИНФЛ:";
            // 
            // tbPinfl
            // 
            this.tbPinfl.Location = new System.Drawing.Point(70, 19);
            this.tbPinfl.Name = "tbPinfl";
            this.tbPinfl.Size = new System.Drawing.Size(150, 20);
            this.tbPinfl.TabIndex = 1;
            // 
            // lblObject
            // 
            this.lblObject.AutoSize = true;
            this.lblObject.Location = new System.Drawing.Point(230, 22);
            this.lblObject.Name = "lblObject";
            this.lblObject.Size = new System.Drawing.Size(47, 13);
            this.lblObject.TabIndex = 2;
            this.lblObject.Text = "Объект:";
            // 
            // tbObject
            // 
            this.tbObject.Location = new System.Drawing.Point(283, 19);
            this.tbObject.Name = "tbObject";
            this.tbObject.Size = new System.Drawing.Size(230, 20);
            this.tbObject.TabIndex = 3;
            // 
            // btHashKey
            // 
            this.btHashKey.Location = new System.Drawing.Point(519, 17);
            this.btHashKey.Name = "btHashKey";
            this.btHashKey.Size = new System.Drawing.Size(75, 23);
            this.btHashKey.TabIndex = 4;
            this.btHashKey.Text = "HashKey";
            this.btHashKey.UseVisualStyleBackColor = true;
            this.btHashKey.Click += new System.EventHandler(this.btHashKey_Click);
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.Location = new System.Drawing.Point(10, 48);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(59, 13);
            this.lblResult.TabIndex = 5;
            this.lblResult.Text = "Результат:";
            // 
            // tbResult
            // 
            this.tbResult.Location = new System.Drawing.Point(70, 48);
            this.tbResult.Multiline = true;
            this.tbResult.Name = "tbResult";
            this.tbResult.ReadOnly = true;
            this.tbResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbResult.Size = new System.Drawing.Size(524, 92);
            this.tbResult.TabIndex = 6;
            //
            // viewcontainerForm
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(623, 605);
            this.Controls.Add(this.gbHashKey);
            this.Controls.Add(this.containerViewUserControl);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "viewcontainerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = " Просмотр свойств контейнера PKCS#7";
            this.Load += new System.EventHandler(this.viewcontainerForm_Load);
            this.gbHashKey.ResumeLayout(false);
            this.gbHashKey.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// This runs on the UI thread, so the dialog does not respond while Init and HashKey are
        /// working.
        /// </summary>
        private void btHashKey_Click(object sender, EventArgs e)
        {
            try
            {
                // The PIN is trimmed, so whitespace alone counts as empty; the object is passed
                // exactly as typed, spaces included.
                string pinfl = tbPinfl.Text.Trim();
                string obj = tbObject.Text;

                // Input errors go to a message box and leave the previous result in place; client
                // errors are written to the result box.
                if (string.IsNullOrEmpty(pinfl))
                {
                    MessageBox.Show("Введите ПИНФЛ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(obj))
                {
                    MessageBox.Show("Введите объект для подписи", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // A new client is created on every click, and Init must return 0 before HashKey is
                // called.
                CASClient client = new CASClient();
                if (client.Init() != 0)
                {
                    tbResult.Text = "Ошибка инициализации: " + client.ErrorMsg;
                    return;
                }

                // The returned string goes into the multiline box unchanged, and its vertical
                // scroll bar handles long output.
                string result = client.HashKey(pinfl, obj);
                tbResult.Text = result;
            }
            catch (Exception ex)
            {
                // Exceptions from the client land in the result box, so the dialog stays open.
                tbResult.Text = "Ошибка: " + ex.Message;
            }
        }

        /// <summary>
        /// Нажатие кнопки OK.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Загрузка окна.
        /// </summary>
        private void viewcontainerForm_Load(object sender, EventArgs e)
        {
            // The view is filled on Load, once InitializeComponent has created the control, using
            // the values kept by the constructor.
            containerViewUserControl.View(_container, _type);
        }

    }
}
