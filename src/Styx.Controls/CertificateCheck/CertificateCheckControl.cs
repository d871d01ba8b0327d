using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Styx.Controls.CertificateCheck
{
    /// <summary>
    /// Проверка доверия к сертификату: строит цепочку сертификата и показывает её.
    /// </summary>
    public class CertificateCheckControl : UserControl
    {
        private ListBox lbChain;

        public CertificateCheckControl()
        {
            this.lbChain = new ListBox();
            this.lbChain.Dock = DockStyle.Fill;
            this.lbChain.Name = "lbChain";
            this.Controls.Add(this.lbChain);
        }

        /// <summary>
        /// Проверяемый сертификат.
        /// </summary>
        public Styx.Crypto.X509Certificates.X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Статусы последней проверки цепочки.
        /// </summary>
        public X509ChainStatusFlags[] ChainStatus { get; set; }

        /// <summary>
        /// Строит цепочку сертификата, показывает её сертификаты и возвращает, действительна ли она.
        /// </summary>
        public bool VerifyChain(Styx.Crypto.X509Certificates.X509Certificate2 certificate)
        {
            Certificate = certificate;
            var chain = new X509Chain();
            bool valid = chain.Build(certificate);
            ChainStatus = chain.ChainStatus.Select(status => status.Status).ToArray();
            lbChain.Items.Clear();
            foreach (X509ChainElement element in chain.ChainElements)
                lbChain.Items.Add(element.Certificate.Subject);
            return valid;
        }

        /// <summary>
        /// Собственная проверка сертификата (Verify).
        /// </summary>
        public bool Verify(Styx.Crypto.X509Certificates.X509Certificate2 certificate)
        {
            return certificate.Verify();
        }
    }
}
