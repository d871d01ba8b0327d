/*
 * Opens viewcontainerForm directly on base64 containers with a type code (0 signed, 1 encrypted)
 * and checks the tree rows by position. It also checks the hash key button against CASClient's
 * result, the warnings for empty input, and that OK closes the form. Row 0 of each tree is the
 * container's own node, so the ranges start at 1.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Styx.AS.Client.Test;
using Styx.Controls.ContainerView;
using Xunit;

namespace Styx.Tests
{
    public class ViewcontainerFormTests
    {
        private const string Text = "Привет, контейнер!";
        private static readonly X509Certificate2 Signer = new X509Certificate2(TestData.PathOf("cert.cer"));

        [Fact]
        public void SignedBase64Container_ShowsUtf8ContentAndTree()
        {
            using (var form = new viewcontainerForm(TestData.Base64("utf8.p7s"), 0))
            {
                form.Show();

                Assert.Equal(Text, Ui.Find<RichTextBox>(form, "rtbContent").Text);
                List<string> tree = Ui.Tree(form);
                // The nine rows after the container node run from the version down to the signed
                // attributes node.
                Assert.Equal(new[] { "Версия: 1", "Тип содержимого: PKCS 7 Data", "Сертификаты ", "№ " + Signer.SerialNumber,
                    "Отправители", "1", "Версия: 1", "Хеширование: sha256", "Защищенные атрибуты" }, tree.GetRange(1, 9));
                Assert.StartsWith("Штамп времени: ", tree[10]);
                // A default DateTime here would mean that the signing time attribute was not
                // decoded.
                Assert.NotEqual("Штамп времени: " + default(DateTime), tree[10]);
                // The fixture has no document name or description, so these rows end in empty
                // values.
                Assert.Equal(new[] { "Имя документа: ", "Описание документа: ", "Незащищенные атрибуты: -- нет", "Сертификат",
                    "Серийный номер: " + Signer.SerialNumber, "Общее имя: " + Signer.SubjectName.Name, "Издатель: " + Signer.IssuerName.Name,
                    "Действителен с: " + Signer.NotBefore, "Действителен по: " + Signer.NotAfter }, tree.GetRange(11, 9));
                Assert.True(Ui.ExportButton(form).Enabled);
            }
        }

        [Fact]
        public void EncryptedBase64Container_ShowsEnvelopeThenDecryptedContent()
        {
            List<string> envelope = null;
            using (var form = new viewcontainerForm(TestData.Base64("utf16.p7c"), 1))
            using (var boxes = new ModalBoxes(box => { envelope = Ui.Tree(form); ModalBoxes.Click(box, "Yes"); }))
            {
                form.Show();

                Assert.Equal(new[] { Resource.MSG_GET_CMS }, boxes.Texts);
                Assert.Equal(new[] { "Версия: 0", "Алгоритм шифрования: 3des", "Длина ключа шифрования: 192",
                    "Незащищенные атрибуты: -- нет", "Получатели", "1", "Версия: 0", "Параметры получателя:",
                    "Издатель сертификата: " + Signer.IssuerName.Name, "Серийный номер сертификата: " + Signer.SerialNumber,
                    "Тип протокола: KeyTransport" }, envelope.GetRange(1, 11));
                Assert.StartsWith("Ключ шифрования: ", envelope[12]);
                Assert.Equal("Алгоритм защиты ключа: RSA", envelope[13]);
                Assert.Equal(Text, Ui.Find<RichTextBox>(form, "rtbContent").Text);
                // After decryption the tree shows the inner signed container, whose row 8 is the
                // digest algorithm.
                Assert.Equal("Хеширование: sha256", Ui.Tree(form)[8]);
            }
        }

        [Fact]
        public void HashKey_ShowsClientResult_AndWarnsWithoutInput()
        {
            using (var form = new viewcontainerForm(TestData.Base64("utf8.p7s"), 0))
            using (var boxes = new ModalBoxes(ModalBoxes.Press("OK")))
            {
                form.Show();
                TextBox pinfl = Ui.Find<TextBox>(form, "tbPinfl"), obj = Ui.Find<TextBox>(form, "tbObject");
                Button hashKey = Ui.Find<Button>(form, "btHashKey");
                TextBox result = Ui.Find<TextBox>(form, "tbResult");

                // The ПИНФЛ is padded with spaces. The expected base64 is the client's HashKey
                // result for this input.
                pinfl.Text = " 12345678901234 ";
                obj.Text = "object";
                hashKey.PerformClick();
                Assert.Equal("ZKkVueXcnkFFaF5aPqEZVOnngkArz4CvDcWnXOaBfNI=", result.Text);

                // A whitespace-only ПИНФЛ, and then an empty object, must each give a warning box
                // and leave the earlier result unchanged.
                pinfl.Text = "  ";
                hashKey.PerformClick();
                pinfl.Text = "1";
                obj.Text = "";
                hashKey.PerformClick();
                Assert.Equal(new[] { "Введите ПИНФЛ", "Введите объект для подписи" }, boxes.Texts);
                Assert.Equal("ZKkVueXcnkFFaF5aPqEZVOnngkArz4CvDcWnXOaBfNI=", result.Text);
            }
        }

        [Fact]
        public void Ok_ClosesTheDialog()
        {
            // There is no using block here, because pressing OK is expected to close and dispose
            // the shown form itself.
            var form = new viewcontainerForm(TestData.Base64("utf8.p7s"), 0);
            form.Show();

            Ui.Find<Button>(form, "btOK").PerformClick();

            Assert.True(form.IsDisposed);
        }
    }
}
