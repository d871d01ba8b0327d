/*
 * Drives a ContainerViewControl hosted in a shown form through signed and encrypted containers,
 * export, the certificate context menu and failures. ModalBoxes answers each modal window that the
 * control opens and records its text, so each test checks both what was asked and what the view
 * holds afterwards. The data files and the certificate come from TestData, whose static
 * constructor puts the certificate and key into a private user store before the control opens any
 * store. Several tests call View more than once on the same control, so they also check that a
 * later container replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Styx.Controls.ContainerView;
using Xunit;

namespace Styx.Tests
{
    public class ContainerViewControlTests
    {
        /// <summary>
        /// UTF-16 bytes. The .p7s/.p7c fixtures are expected to carry exactly these bytes, which is
        /// why the tests compare both the decoded text and the raw bytes.
        /// </summary>
        private static readonly byte[] Content = Encoding.Unicode.GetBytes("Привет, контейнер!");
        /// <summary>
        /// The first use of TestData runs its static constructor, which installs this certificate
        /// and its key before any test opens a store.
        /// </summary>
        private static readonly X509Certificate2 Signer = new X509Certificate2(TestData.PathOf("cert.cer"));

        /// <summary>A form holding the control, as the example holds it.</summary>
        private static Form Host(out ContainerViewControl view)
        {
            var form = new Form();
            view = new ContainerViewControl { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            form.Show();
            return form;
        }

        [Fact]
        public void ViewFile_ShowsSignedAndEncryptedFiles_AndKeepsTheResults()
        {
            ContainerViewControl view;
            using (var form = Host(out view))
            using (var boxes = new ModalBoxes(ModalBoxes.Press("Yes")))
            {
                view.View(TestData.PathOf("utf16.p7s"));
                Assert.Equal(Encoding.Unicode.GetString(Content), Ui.Find<RichTextBox>(form, "rtbContent").Text);
                Assert.Equal("Контейнер: utf16.p7s", Ui.Tree(form)[0]);
                // The values are checked as one array, so a single failure shows all of them.
                // "1.2.840.113549.1.7.1" is the PKCS #7 data content type.
                Assert.Equal(new object[] { 1, "1.2.840.113549.1.7.1", Signer.SerialNumber, 1, Signer.SerialNumber },
                    new object[] { view.Version, view.Oid, view.Certs[0].SerialNumber, view.Signers.Count, view.Signers[0].Certificate.SerialNumber });
                Assert.Equal(Content, view.Content);
                Assert.Equal(Content, view.CMS.ContentInfo.Content);

                // The same control is reused, so this checks that an encrypted file replaces the
                // signed one. The Yes answer lets decryption go ahead.
                view.View(TestData.PathOf("utf16.p7c"));
                // Exactly one modal box opens, the decryption question, so no error box appeared.
                Assert.Equal(new[] { Resource.MSG_GET_CMS }, boxes.Texts);
                Assert.Equal(Encoding.Unicode.GetString(Content), Ui.Find<RichTextBox>(form, "rtbContent").Text);
                Assert.Equal("Контейнер: utf16.p7c", Ui.Tree(form)[0]);
                Assert.Equal(1, view.Recipients.Count);
                Assert.Equal(Content, view.Content);
            }
        }

        [Fact]
        public void Envelopes_WithUnprotectedAttributesOrSeveralRecipientsByKeyIdentifier_AreDecrypted()
        {
            // The envelope's content is the whole signed file, so decrypting it must lead on to
            // the inner signed content checked below.
            var envelope = new EnvelopedCms(new ContentInfo(File.ReadAllBytes(TestData.PathOf("utf16.p7s"))));
            envelope.UnprotectedAttributes.Add(new Pkcs9DocumentName("document"));
            // CmsRecipient without a type identifies the recipient by issuer and serial number,
            // unlike several.p7c, whose recipients use key identifiers.
            envelope.Encrypt(new CmsRecipient(Signer));
            var trees = new List<List<string>>();
            ContainerViewControl view;
            using (var form = Host(out view))
            using (var boxes = new ModalBoxes(box =>
            {
                // The tree is captured while the question is open, so it shows the envelope before
                // decryption replaces it.
                trees.Add(Ui.Tree(form));
                // Yes answers a decryption question, and OK answers any other box, such as an
                // error, so that an error still lets the test finish and fail on its asserts.
                ModalBoxes.Click(box, Ui.All<Button>(box).Any(button => button.Text == "Yes") ? "Yes" : "OK");
            }))
            {
                // Type 1 marks the base64 text as an encrypted container.
                view.View(Convert.ToBase64String(envelope.Encode()), 1);
                Assert.Equal(Content, view.Content);

                view.View(TestData.PathOf("several.p7c"));
                Assert.Equal(Content, view.Content);

                Assert.Equal(new[] { Resource.MSG_GET_CMS, Resource.MSG_GET_CMS }, boxes.Texts);
                Assert.Equal("Получатели", trees[0][4]);
                string signerKey = ((X509SubjectKeyIdentifierExtension)Signer.Extensions["2.5.29.14"]).SubjectKeyIdentifier;
                Assert.Equal(2, trees[1].Count(line => line.StartsWith("Идентификатор ключа: ")));
                Assert.Contains("Идентификатор ключа: " + signerKey, trees[1]);
            }
        }

        [Fact]
        public void ExportButton_WritesTheContentToTheChosenFile()
        {
            // A GUID name keeps parallel or repeated runs from colliding on the file.
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            ContainerViewControl view;
            using (var form = Host(out view))
            using (new ModalBoxes(dialog =>
            {
                // The save dialog's file name box is taken to be the first editable combo box
                // whose exact type is ComboBox, which leaves out subclasses.
                Ui.All<ComboBox>(dialog).First(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = target;
                ModalBoxes.Click(dialog, "Save");
            }))
            {
                view.View(TestData.PathOf("utf16.p7s"));
                Ui.ExportButton(form).PerformClick();

                // Raw bytes are compared, so the export must write the UTF-16 content without
                // re-encoding it.
                Assert.Equal(Content, File.ReadAllBytes(target));
                File.Delete(target);
            }
        }

        [Fact]
        public void TrustMenu_ChecksTheSignerCertificateInFormCheck_AndOkCloses()
        {
            var shown = new List<string>();
            ContainerViewControl view;
            using (var form = Host(out view))
            using (var boxes = new ModalBoxes(check =>
            {
                // Runs the trust check inside the modal check window, then reads its fields before
                // OK closes it.
                ModalBoxes.Click(check, "Проверить доверие к сертификату");
                shown.Add(Ui.Find<TextBox>(check, "tbCert").Text);
                shown.Add(Ui.Find<TextBox>(check, "tbStatusValid").Text);
                shown.AddRange(Ui.Find<ListBox>(check, "lbStatusMessage").Items.Cast<string>());
                shown.Add(Ui.Find<TextBox>(check, "tbVerify").Text);
                shown.AddRange(Ui.Find<ListBox>(check, "lbChain").Items.Cast<string>());
                ModalBoxes.Click(check, "OK");
            }))
            {
                view.View(TestData.PathOf("utf16.p7s"));
                Ui.CertificateMenu(form, "certContextMenuCheck");

                // Only one modal window opens. Its title is expected to start with a space.
                Assert.Equal(new[] { " Проверка сертификата" }, boxes.Texts);
                // The test root is not trusted, so both checks give False with UntrustedRoot, and
                // the chain lists only the signer's subject.
                Assert.Equal(new[] { Signer.SubjectName.Name, "False", "Ошибка доверия к сертификату.", "Статус: UntrustedRoot", "False",
                    Signer.Subject }, shown);
            }
        }

        [Fact]
        public void PropertiesMenu_ShowsTheSignerCertificateDetails()
        {
            var details = new List<string>();
            ContainerViewControl view;
            using (var form = Host(out view))
            using (new ModalBoxes(window => { details.Add(Ui.All<TextBox>(window).Single().Text); window.Close(); }))
            {
                view.View(TestData.PathOf("utf16.p7s"));
                Ui.CertificateMenu(form, "certContextMenuView");
                // Even when the container also carries a CA certificate, the properties must show
                // the signer's certificate.
                view.View(TestData.PathOf("withca.p7s"));
                Ui.CertificateMenu(form, "certContextMenuView");

                Assert.Equal(2, details.Count);
                Assert.All(details, text => Assert.Contains(Signer.SerialNumber, text));
            }
        }

        [Fact]
        public void Failures_ShowTheResourceTexts_AndLeaveExportDisabled()
        {
            byte[] tampered = File.ReadAllBytes(TestData.PathOf("utf8.p7s"));
            // BitConverter.ToString writes each byte as "XX-", three characters, so dividing the
            // match's character index by 3 gives the byte offset. For example, a match at
            // character 30 is byte 10. A match can only start at a multiple of 3, because the
            // pattern's third character is a dash. Flipping the low bit of that byte breaks the
            // signature.
            tampered[BitConverter.ToString(tampered).IndexOf(BitConverter.ToString(Encoding.UTF8.GetBytes("Привет"))) / 3] ^= 1;
            ContainerViewControl view;
            using (var form = Host(out view))
            using (var boxes = new ModalBoxes(ModalBoxes.Press("OK")))
            {
                // Type 0 marks the text as a signed container.
                view.View("not base64!", 0);
                view.View(TestData.PathOf("missing.p7s"));
                Assert.False(Ui.ExportButton(form).Enabled);

                view.View(TestData.Base64("utf8.p7s"), 0);
                Assert.True(Ui.ExportButton(form).Enabled);
                view.View(Convert.ToBase64String(tampered), 0);
                Assert.False(Ui.ExportButton(form).Enabled);

                // There are four boxes: two open errors, then two for the tampered file, a
                // signature mismatch with details followed by a general open error.
                Assert.Equal(4, boxes.Texts.Count);
                Assert.StartsWith("Ошибка процесса открытия контейнера: ", boxes.Texts[0]);
                Assert.StartsWith("Ошибка процесса открытия контейнера: ", boxes.Texts[1]);
                Assert.Contains("missing.p7s", boxes.Texts[1]);
                Assert.StartsWith("Ошибка проверки. Несоответствие подписи.\nДетали: ", boxes.Texts[2]);
                Assert.Equal("Ошибка открытия контейнера", boxes.Texts[3]);
            }
        }

        [Fact]
        public void DeclinedDecryption_ClearsTheView_AndDisablesExport()
        {
            ContainerViewControl view;
            using (var form = Host(out view))
            using (var boxes = new ModalBoxes(ModalBoxes.Press("No")))
            {
                view.View(TestData.PathOf("utf16.p7s"));
                // Answering No to decryption must also clear what the earlier signed file left
                // behind.
                view.View(TestData.PathOf("utf16.p7c"));

                Assert.Equal(new[] { Resource.MSG_GET_CMS }, boxes.Texts);
                Assert.Empty(Ui.Tree(form));
                Assert.Equal("", Ui.Find<RichTextBox>(form, "rtbContent").Text);
                Assert.False(Ui.ExportButton(form).Enabled);
            }
        }
    }
}
