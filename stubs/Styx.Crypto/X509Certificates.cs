// Stand-in for the X509Certificates namespace of the maker's Styx.Crypto library, which no
// registry serves. Only the members this project calls; the work is handed on to the framework's
// System.Security.Cryptography.X509Certificates.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Framework = System.Security.Cryptography.X509Certificates;

namespace Styx.Crypto.X509Certificates
{
    /// <summary>A framework certificate, so that the framework's X509Chain and Verify take it.</summary>
    public class X509Certificate2 : Framework.X509Certificate2
    {
        public X509Certificate2(byte[] rawData) : base(rawData) { }
    }

    public class X509Certificate2Collection
    {
        private readonly List<X509Certificate2> _certificates = new List<X509Certificate2>();

        internal X509Certificate2Collection(Framework.X509Certificate2Collection certificates)
        {
            foreach (Framework.X509Certificate2 certificate in certificates)
                _certificates.Add(new X509Certificate2(certificate.RawData));
        }

        public int Count { get { return _certificates.Count; } }
        public X509Certificate2 this[int index] { get { return _certificates[index]; } }

        public int IndexOf(Framework.X509Certificate2 certificate)
        {
            return _certificates.FindIndex(item => item.Equals(certificate));
        }
    }

    public static class X509Certificate2UI
    {
        /// <summary>Shows the certificate's details in a modal window and returns when it is closed.</summary>
        public static void DisplayCertificate(Framework.X509Certificate2 certificate)
        {
            using (var form = new Form())
            {
                form.Text = certificate.Subject;
                form.ClientSize = new Size(520, 420);
                form.Controls.Add(new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Both,
                    Dock = DockStyle.Fill,
                    Text = certificate.ToString(true).Replace("\n", "\r\n")
                });
                form.ShowDialog();
            }
        }
    }
}
