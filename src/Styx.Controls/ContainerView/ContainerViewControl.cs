/*
 * Shows a CMS container in a WinForms control. A signed message is decoded and its signatures
 * checked; an enveloped message is decoded, described and, once the user agrees, decrypted and
 * then read as a signed message. Both View overloads read the bytes, from a file or from base64
 * text, and pass them to ViewSignedContainer or ViewEncryptedContainer, and both of those end in
 * ViewMsg. On success, View prints the payload in the text box and FillContainerStructure draws
 * the tree. ViewMsg and DecryptMsg store what they learn in static fields, which the output
 * properties, the export button and the certificate menu read afterwards, so every instance of the
 * control shares the same values.
 */
#region

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Styx.Crypto.Pkcs;
using Styx.Crypto.X509Certificates;

#endregion

namespace Styx.Controls.ContainerView
{
    /// <summary>
    /// User control laid out as a tool strip with one export button above a split view: payload
    /// text on the left, container tree on the right.
    /// </summary>
    public class ContainerViewControl : UserControl
    {
        /// <summary>
        /// Return values of the View helpers. True lets the caller go on; false means an error box
        /// has already been shown or the user declined.
        /// </summary>
        private const bool RESULT_SUCCESS = true;
        private const bool RESULT_ERROR = false;
        /// <summary>
        /// Set by View(string) and by the ContainerName setter. Its file-name part labels the tree
        /// root and fills in the export dialog.
        /// </summary>
        private static string _containerName = "";
        private static byte[] _containerContent = null;
        /// <summary>
        /// Holds a CmsType value as an int. View(string) changes it only when the extension
        /// matches, so any other extension keeps the value from the previous call or the setter,
        /// which starts at 0 (CmsSigned).
        /// </summary>
        private static int _containerType = 0;
        /// <summary>
        /// _version, _senderColl, _certColl, _contentTypeName, _oid and _signedcms are assigned
        /// only after ViewMsg decodes and checks a message. A failure in either step leaves them
        /// holding the previous container's values.
        /// </summary>
        private static int _version = 0;
        private static SignerInfoCollection _senderColl = null;
        /// <summary>
        /// Taken from the enveloped message in FillEnvelopedStructure and again in DecryptMsg just
        /// before decryption.
        /// </summary>
        private static RecipientInfoCollection _recColl = null;
        private static string _contentTypeName = "";
        private static string _oid = "";
        private static X509Certificate2Collection _certColl = null;
        private static SignedCms _signedcms = null;
        /// <summary>
        /// Replaced at the start of each DecryptMsg call. FillEnvelopedStructure reads it, so it
        /// must be decoded before the tree is drawn.
        /// </summary>
        private static EnvelopedCms _envcms = null;

        /// <summary>
        /// Payload of the last signed message ViewMsg read. ViewMsg sets it to null on failure, and
        /// the View overloads test for that null to notice a failed read.
        /// </summary>
        private static byte[] _content;
        /// <summary>
        /// Per-signer attribute values, indexed like SignerInfos, so entry i belongs to signer i. A
        /// signer without one of the attributes keeps the default, DateTime.MinValue or null, and
        /// the tree shows that default or empty text after the label.
        /// </summary>
        private static DateTime[] _signdate;
        private static string[] _docname;
        private static string[] _docdescr;
        /// <summary>
        /// Position in _certColl that the context menu commands open. Every node click sets it from
        /// the clicked node's Tag.
        /// </summary>
        private static int _certIndex = 0;

        #region Входные свойства

        /// <summary>
        /// The input properties can only be written. They fill the same static fields that View and
        /// the tree code read.
        /// </summary>
        [Category("Вход")]
        [Description("Имя файла контейнера для отображения")]
        public string ContainerName
        {
            set { _containerName = value; }
        }


        [Description("Содержимое контейнера для отображения")]
        [Category("Вход")]
        public byte[] ContainerContent
        {
            set { _containerContent = value; }
        }

        [Description("Тип контейнера для отображения")]
        [Category("Вход")]
        public int ContainerType
        {
            // Decides how View(string) treats a file whose extension matches neither SIGN_EXT nor
            // ENSIGN_EXT.
            set { _containerType = value; }
        }

        #endregion

        #region Выходные свойства

        /// <summary>
        /// The output properties return the static fields directly. They reflect the latest ViewMsg
        /// or DecryptMsg in any instance and are null, empty or zero before the first one.
        /// </summary>
        [Category("Выход")]
        [Description("Набор сертификатов контейнера")]
        public X509Certificate2Collection Certs
        {
            get { return _certColl; }
        }

        [Category("Выход")]
        [Description("OID контейнера")]
        public string Oid
        {
            get { return _oid; }
        }

        [Category("Выход")]
        [Description("Исходное содержимое контейнера")]
        public byte[] Content
        {
            // For an encrypted container this is the payload of the signed message found inside
            // after decryption.
            get { return _content; }
        }


        [Description("Список отправитлей контейнера и их параметров")]
        [Category("Выход")]
        public SignerInfoCollection Signers
        {
            get { return _senderColl; }
        }

        [Description("Список получателей контейнера и их параметров")]
        [Category("Выход")]
        public RecipientInfoCollection Recipients
        {
            // Filled only by DecryptMsg, so a signed-only view leaves the recipients of an earlier
            // enveloped message in place.
            get { return _recColl; }
        }

        [Category("Выход")]
        [Description("Версия контейнера")]
        public int Version
        {
            get { return _version; }
        }

        [Category("Выход")]
        [Description("Содержимое контейнера")]
        public SignedCms CMS
        {
            // The last SignedCms that ViewMsg decoded and checked successfully.
            get { return _signedcms; }
        }

        #endregion

        #region Типы контейнеров

        /// <summary>
        /// The values match the int Type argument of View(string, int) and the ContainerType
        /// setter. Both View overloads act only on 0 and 1, so XmlSec or any other value displays
        /// nothing.
        /// </summary>
        private enum CmsType
        {
            CmsSigned = 0, //Контейнер подписанных CMS-сообщений
            CmsEncrypted = 1, //Контейнер зашифрованных сообщений
            XmlSec = 2 //Контейнер подписанных XML-файлов
        }

        #endregion

        #region Элементы формы

        private IContainer components;
        private Panel panel1;
        private ToolStrip toolStrip1;
        private ToolStripButton btExportContent;
        private SplitContainer splitContainer1;
        private RichTextBox rtbContent;
        private TreeView twContainer;
        private ContextMenuStrip certContextMenu;
        private ToolStripMenuItem certContextMenuCheck;
        private ToolStripMenuItem certContextMenuView;
        private ToolTip toolTip;
        private SaveFileDialog saveFileDialog;

        #endregion

        /// <summary>
        /// InitializeComponent also attaches the export, node-click and certificate-menu handlers.
        /// </summary>
        public ContainerViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer's components container, which owns the certificate context menu
        /// and the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ContainerViewControl));
            this.panel1 = new Panel();
            this.toolStrip1 = new ToolStrip();
            this.btExportContent = new ToolStripButton();
            this.splitContainer1 = new SplitContainer();
            this.rtbContent = new RichTextBox();
            this.twContainer = new TreeView();
            this.certContextMenu = new ContextMenuStrip(this.components);
            this.certContextMenuCheck = new ToolStripMenuItem();
            this.certContextMenuView = new ToolStripMenuItem();
            this.toolTip = new ToolTip(this.components);
            this.saveFileDialog = new SaveFileDialog();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.certContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0, 491);
            this.panel1.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.btExportContent});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(501, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "tsMain";
            // 
            // btExportContent
            // 
            this.btExportContent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btExportContent.Enabled = false;
            this.btExportContent.Image = ((Image)(resources.GetObject("btExportContent.Image")));
            this.btExportContent.ImageTransparentColor = Color.Magenta;
            this.btExportContent.Name = "btExportContent";
            this.btExportContent.Size = new Size(23, 22);
            this.btExportContent.Text = "toolStripButton1";
            this.btExportContent.ToolTipText = "Сохранить содержимое контейнера во внешнем файле";
            this.btExportContent.Click += new EventHandler(this.btExportContent_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.rtbContent);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.twContainer);
            this.splitContainer1.Size = new Size(501, 466);
            this.splitContainer1.SplitterDistance = 208;
            this.splitContainer1.TabIndex = 2;
            // 
            // rtbContent
            // 
            this.rtbContent.Dock = DockStyle.Fill;
            this.rtbContent.Location = new Point(0, 0);
            this.rtbContent.Name = "rtbContent";
            this.rtbContent.ReadOnly = true;
            this.rtbContent.Size = new Size(208, 466);
            this.rtbContent.TabIndex = 0;
            this.rtbContent.Text = "";
            // 
            // twContainer
            // 
            this.twContainer.Dock = DockStyle.Fill;
            this.twContainer.Location = new Point(0, 0);
            this.twContainer.Name = "twContainer";
            this.twContainer.Size = new Size(289, 466);
            this.twContainer.TabIndex = 0;
            this.twContainer.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.twContainer_NodeMouseClick);
            // 
            // certContextMenu
            // 
            this.certContextMenu.Items.AddRange(new ToolStripItem[] {
            this.certContextMenuCheck,
            this.certContextMenuView});
            this.certContextMenu.Name = "certContextMenu";
            this.certContextMenu.Size = new Size(131, 48);
            // 
            // certContextMenuCheck
            // 
            this.certContextMenuCheck.Name = "certContextMenuCheck";
            this.certContextMenuCheck.Size = new Size(130, 22);
            this.certContextMenuCheck.Text = "&Доверие";
            this.certContextMenuCheck.Click += new EventHandler(this.certContextMenuCheck_Click);
            // 
            // certContextMenuView
            // 
            this.certContextMenuView.Name = "certContextMenuView";
            this.certContextMenuView.Size = new Size(130, 22);
            this.certContextMenuView.Text = "&Свойства";
            this.certContextMenuView.Click += new EventHandler(this.certContextMenuView_Click);
            // 
            // toolTip
            // 
            this.toolTip.ToolTipTitle = "Справка свойств контейнера";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Title = "Сохранить содержимое контейнера";
            // 
            // ContainerViewControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Name = "ContainerViewControl";
            this.Size = new Size(501, 491);
            this.Load += new EventHandler(this.ContainerViewControl_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.certContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void ContainerViewControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens formCheck for the certificate at _certIndex, which the last clicked node set.
        /// </summary>
        private void certContextMenuCheck_Click(object sender, EventArgs e)
        {
            new formCheck(_certColl[_certIndex]).ShowDialog();
        }

        /// <summary>
        /// Shows the same certificate as the check command, through X509Certificate2UI.
        /// </summary>
        private void certContextMenuView_Click(object sender, EventArgs e)
        {
            X509Certificate2UI.DisplayCertificate(_certColl[_certIndex]);
        }

        private void twContainer_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Convert.ToInt32 turns a null Tag into 0, so a click on any node other than a sender
            // certificate node points the menu at the first certificate.
            _certIndex = Convert.ToInt32(e.Node.Tag);
        }

        private void btExportContent_Click(object sender, EventArgs e)
        {
            // The dialog starts with the container name minus its extension; for example,
            // report.p7s becomes report.
            this.saveFileDialog.FileName = Path.GetFileNameWithoutExtension(_containerName);
            string filename;
            if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
            {

                if ((filename = this.saveFileDialog.FileName) == null) return;
                // Writes _content byte for byte, with no text decoding, so the file holds the
                // payload exactly as it was in the message.
                File.WriteAllBytes(filename, _content);
            }
        }

        #region Открытие файла отправленного или зашифрованного сообщения
        /// <summary>
        /// Отображение контейнера из файла
        /// </summary>
        /// <param name="ContainerFile">Имя ифла контейнера сообщения</param>
        public void View(string ContainerFile)
        {
            // Kept for the tree root label and the export dialog.
            _containerName = ContainerFile;
            string strExt = Path.GetExtension(ContainerFile);

            // Both sides are upper-cased, so doc.P7S matches a .p7s resource value. With no match,
            // _containerType keeps its previous value.
            if (strExt.ToUpper() == Resource.SIGN_EXT.ToUpper())
                _containerType = (int)CmsType.CmsSigned;
            else
                if (strExt.ToUpper() == Resource.ENSIGN_EXT.ToUpper())
                    _containerType = (int)CmsType.CmsEncrypted;


            try
            {
                //Считать содержимое файла контейнера
                byte[] fileContent;

                // A read failure such as a missing path goes to the catch below and shows
                // ERROR_PROCESS_RESTORE followed by the exception text.
                fileContent = File.ReadAllBytes(_containerName);

                //Отобразить содержимое контейнера
                if (_containerType == (int)CmsType.CmsSigned)
                {
                    // False means an error box has already been shown. The export button is
                    // switched off so no payload from an earlier container can be saved.
                    if (!ViewSignedContainer(fileContent))
                    {
                        btExportContent.Enabled = false;
                        return;
                    }
                    // This null test is where a failed decode or signature check stops the
                    // display. The user sees ViewMsg's verify error and then ERROR_OPEN_CONTAINER.
                    if (_content == null)
                    {
                        ErrorMsg(Resource.ERROR_OPEN_CONTAINER);
                        btExportContent.Enabled = false;
                        return;
                    }

                    rtbContent.Clear();
                    // The file overload reads the payload as UTF-16 for both container types; for
                    // example, bytes 41 00 42 00 show as AB.
                    rtbContent.Text = Encoding.Unicode.GetString(_content);

                    // The tree is drawn only after the payload check passes, because
                    // FillContainerStructure reads _certColl, _senderColl and the attribute arrays
                    // that ViewMsg filled.
                    FillContainerStructure();
                    btExportContent.Enabled = true;
                }
                else
                    if (_containerType == (int)CmsType.CmsEncrypted)
                    {
                        // False usually means DecryptMsg returned null because the user declined
                        // or decoding or decryption failed. ViewEncryptedContainer has then
                        // already cleared the tree and the text.
                        if (!ViewEncryptedContainer(fileContent))
                        {
                            btExportContent.Enabled = false;
                            return;
                        }
                        // A decrypted message that ViewMsg cannot decode or verify arrives here as
                        // a null _content.
                        if (_content == null)
                        {
                            ErrorMsg(Resource.ERROR_OPEN_CONTAINER);
                            btExportContent.Enabled = false;
                            return;
                        }

                        rtbContent.Clear();
                        rtbContent.Text = Encoding.Unicode.GetString(_content);

                        // FillContainerStructure replaces the enveloped tree that DecryptMsg drew,
                        // so after decryption only the signed structure remains on screen.
                        FillContainerStructure();
                        btExportContent.Enabled = true;
                    }
            }
            catch (Exception ex)
            {
                ErrorMsg(Resource.ERROR_PROCESS_RESTORE + ex.Message);
            }
        }
        #endregion

        #region Открытие входящего контейнера

        /// <summary>
        /// Отображение содержимого контейнера
        /// </summary>
        /// <param name="Container">Закодированный в base64 контейнер закрытого или защищенного сообщения</param>
        /// <param name="Type">Тип контейнера</param>
        public void View(string Container, int Type)
        {
            // Unlike the file overload, this one never sets _containerName, so the tree root shows
            // the name from an earlier file view or from the ContainerName setter.
            try
            {
                // Convert.FromBase64String throws FormatException for text that is not valid
                // base64, and the catch below reports it.
                byte[] containerBytes = Convert.FromBase64String(Container);
                if (Type == (int)CmsType.CmsSigned)
                {
                    if (!ViewSignedContainer(containerBytes))
                    {
                        btExportContent.Enabled = false;
                        return;
                    }
                    if (_content == null)
                    {
                        ErrorMsg(Resource.ERROR_OPEN_CONTAINER);
                        btExportContent.Enabled = false;
                        return;
                    }

                    rtbContent.Clear();
                    // The signed payload is decoded as UTF-8 here, unlike the UTF-16 used in the
                    // encrypted branch and by the file overload. Bytes 41 42 show as AB here,
                    // whereas UTF-16 would need 41 00 42 00.
                    rtbContent.Text = Encoding.UTF8.GetString(_content);

                    FillContainerStructure();
                    btExportContent.Enabled = true;
                }
                else
                    if (Type == (int)CmsType.CmsEncrypted)
                    {
                        if (!ViewEncryptedContainer(containerBytes))
                        {
                            btExportContent.Enabled = false;
                            return;
                        }
                        if (_content == null)
                        {
                            ErrorMsg(Resource.ERROR_OPEN_CONTAINER);
                            btExportContent.Enabled = false;
                            return;
                        }

                        rtbContent.Clear();
                        rtbContent.Text = Encoding.Unicode.GetString(_content);

                        FillContainerStructure();
                        btExportContent.Enabled = true;
                    }
            }
            catch (Exception ex)
            {
                ErrorMsg(Resource.ERROR_PROCESS_RESTORE + ex.Message);
            }
        }
        #endregion

        #region Сообщение об ошибке
        //Вывод сообщения об ошибке
        public static void ErrorMsg(string error)
        {
            // Static so that the static helpers such as ViewMsg can call it. Every box uses
            // ERROR_TITLE as its caption.
            MessageBox.Show(error, Resource.ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion

        #region Получить и отобразить info из подписанного контейнера

        /// <summary>
        /// Returns false only when ViewMsg throws past its own catch. A failure that ViewMsg
        /// handles itself still ends in RESULT_SUCCESS and shows up as a null _content.
        /// </summary>
        private static bool ViewSignedContainer(byte[] Cms)
        {
            try
            {
                if (ViewMsg(Cms)) return RESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                ErrorMsg(Resource.ERROR_PROCESS_RESTORE + ex.Message);
                return RESULT_ERROR;
            }
            return RESULT_SUCCESS;
        }
        #endregion

        #region Получить и отобразить info из зашифрованного контейнера

        /// <summary>
        /// Decrypts with DecryptMsg and passes the resulting bytes to ViewMsg as a signed message.
        /// A null from DecryptMsg clears both views and returns false; a ViewMsg failure is left
        /// for the caller to find through _content.
        /// </summary>
        private bool ViewEncryptedContainer(byte[] encryptedCms)
        {
            try
            {
                // Decrypt the PKCS #7 message.
                byte[] content = DecryptMsg(encryptedCms);

                if (content != null)
                {
                    //Ok, we've got the original cms message

                    //Загрузить info из подписанного контейнера

                    if (ViewMsg(content)) return RESULT_SUCCESS;
                }
                else
                {
                    twContainer.Nodes.Clear();
                    rtbContent.Clear();
                    return RESULT_ERROR;
                }
            }
            catch (Exception ex)
            {
                ErrorMsg(Resource.ERROR_PROCESS_RESTORE + ex.Message);
                return RESULT_ERROR;
            }
            return RESULT_SUCCESS;
        }
        #endregion

        #region Получить и отобразить info из подписанного контейнера

        /// <summary>
        /// Decodes the bytes as a signed message and runs the signature check. Only if both pass
        /// does it copy version, signers, certificates, content type, OID and payload into the
        /// static fields and collect three signed attributes per signer.
        /// </summary>
        private static bool ViewMsg(byte[] encodedSignedCms)
        {
            // Decode the message.
            SignedCms signedcms = new SignedCms();
            try
            {
                // An exception from Decode or CheckSignature skips every assignment below, so the
                // other static fields keep the previous container's values while the catch nulls
                // _content.
                signedcms.Decode(encodedSignedCms);

                //Проверка подписей всех отправителей контейнера
                signedcms.CheckSignature(true);

                //Информация об общих параметрах CMS-контейнера
                _version = signedcms.Version;
                _senderColl = signedcms.SignerInfos;
                _certColl = signedcms.Certificates;
                _contentTypeName = signedcms.ContentInfo.ContentType.FriendlyName;
                _oid = signedcms.ContentInfo.ContentType.Value;

                //Исходное содержимое контейнера
                _content = signedcms.ContentInfo.Content;

                //контейнер для возвращения объекта SignedCms
                _signedcms = signedcms;

                //Цикл вывода атрибутов для каждого отправителя
                int sendersCount = signedcms.SignerInfos.Count;

                //Выделим память под массивы атрибутов
                _signdate = new DateTime[sendersCount];     //Штамп времени
                _docdescr = new string[sendersCount];       //Описание документа
                _docname = new string[sendersCount];        //Имя документа

                //Считать атрибуты
                for (int i = 0; i < sendersCount; i++)  //отправители
                {
                    // Each signed attribute is identified only by the type of its first value. If
                    // a signer has two attributes of the same type, the later one wins.
                    for (int k = 0; k < signedcms.SignerInfos[i].SignedAttributes.Count; k++)   //заголовки атрибутов
                    {
                        if (signedcms.SignerInfos[i].SignedAttributes[k].Values[0] is Pkcs9SigningTime signingTime)  //штамп подписи времени
                        {
                            _signdate[i] = signingTime.SigningTime;
                        }

                        if (signedcms.SignerInfos[i].SignedAttributes[k].Values[0] is Pkcs9DocumentDescription documentDescription)  //описание документа
                        {
                            _docdescr[i] = documentDescription.DocumentDescription;
                        }

                        if (signedcms.SignerInfos[i].SignedAttributes[k].Values[0] is Pkcs9DocumentName documentName)  //имя документа
                        {
                            _docname[i] = documentName.DocumentName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Nulling _content is the failure signal the View overloads test; the other static
                // fields are not reset here.
                _content = null;
                ErrorMsg(string.Format(Resource.ERR_MSG_VERIFY, ex.Message));
                return RESULT_ERROR;
            }
            return RESULT_SUCCESS;
        }
        #endregion

        #region Отобразить info из зашифрованного контейнера

        /// <summary>
        ///     Decrypts an CMS/PKCS #7 enveloped-data message.
        /// </summary>
        /// <param name="encodedEnvelopedCms">A byte array containing the encoded enveloped-data message to decrypt.</param>
        private byte[] DecryptMsg(byte[] encodedEnvelopedCms)
        {
            // Prepare object to be enveloped-data.
            _envcms = new EnvelopedCms();

            try
            {
                // Decode PKCS #7 message.
                _envcms.Decode(encodedEnvelopedCms);

                // The tree is drawn before the question, so the user sees recipients and
                // algorithms while deciding. Answering No returns null, and ViewEncryptedContainer
                // then clears the tree.
                FillEnvelopedStructure();

                // Only a Yes answer goes on to decryption.
                if (MessageBox.Show(Resource.MSG_GET_CMS, Resource.MSG_TITLE,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return null;

                _recColl = _envcms.RecipientInfos;
                // Every recipient is tried. With none that the user's key opens, the catch below
                // turns that into an error box and a null result.
                _envcms.Decrypt();

                // Encode message to include decrypted content.
                return _envcms.Encode();
            }
            catch (Exception ex)
            {
                // Decode and decrypt errors both show ERR_MSG_VERIFY with the exception text and
                // return null, which the caller treats the same as a declined question.
                ErrorMsg(string.Format(Resource.ERR_MSG_VERIFY, ex.Message));
                return null;
            }
        }
        #endregion

        #region Отобразить структуру open-контейнера

        /// <summary>
        /// Builds the signed-message tree. The root's children sit at fixed positions 0 to 3
        /// (version, content type, certificates, senders), and the Nodes[2] and Nodes[3] chains
        /// below depend on that order.
        /// </summary>
        private void FillContainerStructure()   //signed
        {

            var certNode = new TreeNode[_certColl.Count]; //сертификаты

            // One node array per detail, each sized by the signer count. A message without signers
            // gives empty arrays and an empty senders node.
            var cmsSenderNode = new TreeNode[_senderColl.Count]; //Отправители
            var cmsSenderHashNode = new TreeNode[_senderColl.Count]; //Алгоритм хэширования
            var cmsSenderVersionNode = new TreeNode[_senderColl.Count]; //Версия
            var cmsSenderSigCertNode = new TreeNode[_senderColl.Count]; //Сертификат
            var cmsSenderSigCertInfoNode = new TreeNode[_senderColl.Count];//Общие параметры сертификата
            var cmsSenderSigCertSerialNode = new TreeNode[_senderColl.Count];//Серийный номер
            var cmsSenderSigCertDateBNode = new TreeNode[_senderColl.Count];//Действителен с
            var cmsSenderSigCertDateENode = new TreeNode[_senderColl.Count];//Действителен по
            var cmsSenderSigCertCNnameNode = new TreeNode[_senderColl.Count];//Имя субъкта сертификата
            var cmsSenderSigCertIssuerNode = new TreeNode[_senderColl.Count];//Имя издателя сертификата

            // BeginUpdate pauses redrawing while all nodes are rebuilt; EndUpdate at the end
            // resumes it.
            twContainer.BeginUpdate();

            //Дерево контейнера
            twContainer.Nodes.Clear();
            // Path.GetFileName of an empty _containerName is empty, so a nameless base64 view
            // shows only the label.
            twContainer.Nodes.Add(new TreeNode("Контейнер: " + Path.GetFileName(_containerName)));
            twContainer.Nodes[0].Nodes.Add(new TreeNode("Версия: " + _version));
            twContainer.Nodes[0].Nodes.Add(new TreeNode("Тип содержимого: " + _contentTypeName));
            twContainer.Nodes[0].Nodes.Add(new TreeNode("Сертификаты "));
            //Вывод серийных номеров сертификатов
            for (int i = 0; i < _certColl.Count; i++)
            {
                // Certificates are listed by serial number in collection order.
                certNode[i] = new TreeNode("№ " + _certColl[i].SerialNumber);
                twContainer.Nodes[0].Nodes[2].Nodes.Add(certNode[i]);
            }

            twContainer.Nodes[0].Nodes.Add(new TreeNode("Отправители"));

            //Цикл вывода данных и подписи для каждого отправителя
            for (int i = 0; i < _senderColl.Count; i++)
            {
                // Senders are numbered from 1 on screen but stored at index i, so the node
                // labelled 1 is signer 0.
                cmsSenderNode[i] = new TreeNode((i + 1).ToString());
                twContainer.Nodes[0].Nodes[3].Nodes.Add(cmsSenderNode[i]);
                cmsSenderVersionNode[i] = new TreeNode("Версия: " + _senderColl[i].Version);
                twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderVersionNode[i]);
                cmsSenderHashNode[i] = new TreeNode("Хеширование: " + _senderColl[i].DigestAlgorithm.FriendlyName);
                twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderHashNode[i]);

                // The children under each sender are 0 version, 1 hashing and 2 signed attributes.
                // The Nodes[2] chains in the else branch rely on that order.
                if (_senderColl[i].SignedAttributes.Count == 0)
                {
                    var cmsSenderProtAttr = new TreeNode("Защищенные атрибуты: -- нет");
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderProtAttr);
                }
                else
                {
                    var cmsSenderProtAttr = new TreeNode("Защищенные атрибуты");
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderProtAttr);

                    // The three attribute lines appear whenever the signer has any signed
                    // attribute, even if ViewMsg found none of these three types.
                    var cmsSignTime = new TreeNode("Штамп времени: " + _signdate[i]);
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes[2].Nodes.Add(cmsSignTime);

                    var cmsDocumentName = new TreeNode("Имя документа: " + _docname[i]);
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes[2].Nodes.Add(cmsDocumentName);

                    var cmsDocumentDescr = new TreeNode("Описание документа: " + _docdescr[i]);
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes[2].Nodes.Add(cmsDocumentDescr);
                }
                //Незащищенные атрибуты
                if (_senderColl[i].UnsignedAttributes.Count == 0)
                {
                    // Unsigned attributes get a line only when there are none. The certificate
                    // node is therefore child 3 or 4, which is why it is reached through
                    // cmsSenderSigCertNode rather than by index.
                    var cmsSenderNonProtAttr = new TreeNode("Незащищенные атрибуты: -- нет");
                    twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderNonProtAttr);
                }

                cmsSenderSigCertNode[i] = new TreeNode("Сертификат");
                twContainer.Nodes[0].Nodes[3].Nodes[i].Nodes.Add(cmsSenderSigCertNode[i]);
                // With no certificates in the message, the node gets no Tag and no details, and
                // clicking it sets _certIndex to 0.
                if (_certColl.Count > 0)
                {
                    // The index of the sender's own certificate in _certColl, whatever the order of
                    // the certificates. The context menu handlers read _certColl at this index.
                    cmsSenderSigCertNode[i].Tag = _certColl.IndexOf(_senderColl[i].Certificate);

                    cmsSenderSigCertSerialNode[i] = new TreeNode("Серийный номер: " + _senderColl[i].Certificate.SerialNumber);
                    cmsSenderSigCertNode[i].Nodes.Add(cmsSenderSigCertSerialNode[i]);
                    cmsSenderSigCertCNnameNode[i] = new TreeNode("Общее имя: " + _senderColl[i].Certificate.SubjectName.Name);
                    cmsSenderSigCertNode[i].Nodes.Add(cmsSenderSigCertCNnameNode[i]);
                    cmsSenderSigCertIssuerNode[i] = new TreeNode("Издатель: " + _senderColl[i].Certificate.IssuerName.Name);
                    cmsSenderSigCertNode[i].Nodes.Add(cmsSenderSigCertIssuerNode[i]);
                    cmsSenderSigCertDateBNode[i] = new TreeNode("Действителен с: " + _senderColl[i].Certificate.NotBefore);
                    cmsSenderSigCertNode[i].Nodes.Add(cmsSenderSigCertDateBNode[i]);
                    cmsSenderSigCertDateENode[i] = new TreeNode("Действителен по: " + _senderColl[i].Certificate.NotAfter);
                    cmsSenderSigCertNode[i].Nodes.Add(cmsSenderSigCertDateENode[i]);
                }
                // Only sender certificate nodes carry the context menu, so its commands use the
                // Tag of whichever node was clicked last.
                cmsSenderSigCertNode[i].ContextMenuStrip = certContextMenu;
            }
            // ExpandAll opens every level at once, including attribute and certificate details.
            twContainer.ExpandAll();
            twContainer.EndUpdate();
        } //Конец процедуры

        //Заполнение полей контейнера зашифрованного сообщения
        private void FillEnvelopedStructure() 
        {
            int count = 0;
            //Получатели
            TreeNode[] cmsRecNode = null;
            TreeNode[] cmsRecEncKeyNode = null;
            TreeNode[] cmsRecVersionNode = null;
            TreeNode[] cmsRecEncrAlgNode = null;
            TreeNode[] cmsRecIssuerKeySerNode = null;
            TreeNode[] cmsRecIssuerNode = null;
            TreeNode[] cmsRecSerialNode = null;
            TreeNode[] cmsRecProtTypeNode = null;

            // RecipientInfos comes from the decoded but not yet decrypted message, so recipients
            // can be listed before the user decides.
            _recColl = _envcms.RecipientInfos;

            //Кол-во получателей
            if (_recColl != null)
            {
                // The arrays are created only for a non-null collection, and the loop below runs
                // only when the collection has entries, so it never indexes a null array.
                cmsRecNode = new TreeNode[_recColl.Count];
                cmsRecEncKeyNode = new TreeNode[_recColl.Count];
                cmsRecVersionNode = new TreeNode[_recColl.Count];
                cmsRecEncrAlgNode = new TreeNode[_recColl.Count];
                cmsRecIssuerKeySerNode = new TreeNode[_recColl.Count];
                cmsRecIssuerNode = new TreeNode[_recColl.Count];
                cmsRecSerialNode = new TreeNode[_recColl.Count];
                cmsRecProtTypeNode = new TreeNode[_recColl.Count];
            }

            twContainer.BeginUpdate();
            // EndUpdate runs even when filling fails, so the tree keeps redrawing.
            try
            {
                twContainer.Nodes.Clear();
                twContainer.Nodes.Add(new TreeNode("Зашифрованный конверт: " + Path.GetFileName(_containerName)));

                //Version
                twContainer.Nodes[0].Nodes.Add(new TreeNode("Версия: " + _envcms.Version));

                //Encryption Algorithm
                count += 1;
                twContainer.Nodes[0].Nodes.Add(new TreeNode("Алгоритм шифрования: " +
                                                            _envcms.ContentEncryptionAlgorithm.Oid.FriendlyName));

                //Encryption key length
                count += 1;
                twContainer.Nodes[0].Nodes.Add(new TreeNode("Длина ключа шифрования: " +
                                                            _envcms.ContentEncryptionAlgorithm.KeyLength));

                //Unprotected attributes
                if (_envcms.UnprotectedAttributes.Count == 0)
                {
                    count += 1;
                    twContainer.Nodes[0].Nodes.Add(new TreeNode("Незащищенные атрибуты: -- нет"));
                }

                //Recipients
                count += 1;
                if (_recColl == null || _recColl.Count == 0)
                {
                    twContainer.Nodes[0].Nodes.Add(new TreeNode("Получатели: --нет"));
                }
                else
                {
                    twContainer.Nodes[0].Nodes.Add(new TreeNode("Получатели"));
                    for (int i = 0; i < _recColl.Count; i++)
                    {
                        // childnode counts the children of a recipient node: 0 version, 1
                        // parameters, 2 protocol type, 3 encrypted key, 4 key algorithm. Only
                        // position 1 is read back, to place the identifier lines under the
                        // parameters node.
                        int childnode = 0;
                        cmsRecNode[i] = new TreeNode((i + 1).ToString());
                        // The children are version 0, algorithm 1, key length 2 and, only when there
                        // are none, unprotected attributes 3, so count points at the recipients node.
                        twContainer.Nodes[0].Nodes[count].Nodes.Add(cmsRecNode[i]);

                        //Version
                        cmsRecVersionNode[i] = new TreeNode("Версия: " + _recColl[i].Version);
                        twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes.Add(cmsRecVersionNode[i]);

                        childnode += 1;
                        cmsRecIssuerKeySerNode[i] = new TreeNode("Параметры получателя:");
                        twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes.Add(cmsRecIssuerKeySerNode[i]);

                        // An issuer-and-serial identifier shows the issuer and serial number; a subject
                        // key identifier shows the key identifier.
                        if (_recColl[i].RecipientIdentifier.Value is X509IssuerSerial iss)
                        {
                            cmsRecIssuerNode[i] = new TreeNode("Издатель сертификата: " + iss.IssuerName);
                            twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes[childnode].Nodes.Add(cmsRecIssuerNode[i]);

                            cmsRecSerialNode[i] = new TreeNode("Серийный номер сертификата: " + iss.SerialNumber);
                            twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes[childnode].Nodes.Add(cmsRecSerialNode[i]);
                        }
                        else
                            twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes[childnode].Nodes.Add(
                                new TreeNode("Идентификатор ключа: " + _recColl[i].RecipientIdentifier.Value));

                        childnode += 1;
                        cmsRecProtTypeNode[i] = new TreeNode("Тип протокола: " + _recColl[i].Type);
                        twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes.Add(cmsRecProtTypeNode[i]);

                        childnode += 1;
                        // The encrypted key is shown as base64; for example, bytes 01 02 03 appear
                        // as AQID.
                        cmsRecEncKeyNode[i] = new TreeNode("Ключ шифрования: " +
                                                           Convert.ToBase64String(_recColl[i].EncryptedKey));
                        twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes.Add(cmsRecEncKeyNode[i]);

                        childnode += 1;
                        cmsRecEncrAlgNode[i] = new TreeNode("Алгоритм защиты ключа: " +
                                                            _recColl[i].KeyEncryptionAlgorithm.Oid.FriendlyName);
                        twContainer.Nodes[0].Nodes[count].Nodes[i].Nodes.Add(cmsRecEncrAlgNode[i]);
                    }
                }
                twContainer.ExpandAll();
            }
            finally
            {
                twContainer.EndUpdate();
            }
        } //Конец процедуры


        #endregion
    }
}
