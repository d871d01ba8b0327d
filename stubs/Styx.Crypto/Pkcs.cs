// Stand-in for the Pkcs namespace of the maker's Styx.Crypto library, which no registry serves.
// Only the members this project calls; the work is handed on to the framework's
// System.Security.Cryptography.Pkcs.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Framework = System.Security.Cryptography.Pkcs;

namespace Styx.Crypto.Pkcs
{
    public class SignedCms
    {
        private readonly Framework.SignedCms _cms = new Framework.SignedCms();

        public int Version { get { return _cms.Version; } }
        public Framework.ContentInfo ContentInfo { get { return _cms.ContentInfo; } }
        public SignerInfoCollection SignerInfos { get { return new SignerInfoCollection(_cms.SignerInfos); } }
        public Styx.Crypto.X509Certificates.X509Certificate2Collection Certificates
        {
            get { return new Styx.Crypto.X509Certificates.X509Certificate2Collection(_cms.Certificates); }
        }

        public void Decode(byte[] encodedMessage) { _cms.Decode(encodedMessage); }
        public void CheckSignature(bool verifySignatureOnly) { _cms.CheckSignature(verifySignatureOnly); }
    }

    public class SignerInfoCollection
    {
        private readonly Framework.SignerInfoCollection _infos;

        internal SignerInfoCollection(Framework.SignerInfoCollection infos) { _infos = infos; }

        public int Count { get { return _infos.Count; } }
        public SignerInfo this[int index] { get { return new SignerInfo(_infos[index]); } }
    }

    public class SignerInfo
    {
        private readonly Framework.SignerInfo _info;

        internal SignerInfo(Framework.SignerInfo info) { _info = info; }

        public int Version { get { return _info.Version; } }
        public Oid DigestAlgorithm { get { return _info.DigestAlgorithm; } }
        public X509Certificate2 Certificate { get { return _info.Certificate; } }
        public CryptographicAttributeObjectCollection UnsignedAttributes { get { return _info.UnsignedAttributes; } }

        /// <summary>The signed attributes, with the values of the known PKCS #9 attributes as this library's types.</summary>
        public CryptographicAttributeObjectCollection SignedAttributes
        {
            get
            {
                var result = new CryptographicAttributeObjectCollection();
                foreach (CryptographicAttributeObject attribute in _info.SignedAttributes)
                {
                    var values = new AsnEncodedDataCollection();
                    foreach (AsnEncodedData value in attribute.Values)
                        values.Add(ToPkcs9(attribute.Oid, value.RawData) ?? value);
                    result.Add(new CryptographicAttributeObject(attribute.Oid, values));
                }
                return result;
            }
        }

        private static AsnEncodedData ToPkcs9(Oid oid, byte[] rawData)
        {
            switch (oid.Value)
            {
                case Pkcs9SigningTime.OidValue: return new Pkcs9SigningTime(rawData);
                case Pkcs9DocumentName.OidValue: return new Pkcs9DocumentName(rawData);
                case Pkcs9DocumentDescription.OidValue: return new Pkcs9DocumentDescription(rawData);
                default: return null;
            }
        }
    }

    public class Pkcs9SigningTime : Framework.Pkcs9AttributeObject
    {
        internal const string OidValue = "1.2.840.113549.1.9.5";

        public Pkcs9SigningTime(byte[] encodedSigningTime) : base(OidValue, encodedSigningTime) { }

        public System.DateTime SigningTime { get { return new Framework.Pkcs9SigningTime(RawData).SigningTime; } }
    }

    public class Pkcs9DocumentName : Framework.Pkcs9AttributeObject
    {
        internal const string OidValue = "1.3.6.1.4.1.311.88.2.1";

        public Pkcs9DocumentName(byte[] encodedDocumentName) : base(OidValue, encodedDocumentName) { }

        public string DocumentName { get { return new Framework.Pkcs9DocumentName(RawData).DocumentName; } }
    }

    public class Pkcs9DocumentDescription : Framework.Pkcs9AttributeObject
    {
        internal const string OidValue = "1.3.6.1.4.1.311.88.2.2";

        public Pkcs9DocumentDescription(byte[] encodedDocumentDescription) : base(OidValue, encodedDocumentDescription) { }

        public string DocumentDescription { get { return new Framework.Pkcs9DocumentDescription(RawData).DocumentDescription; } }
    }

    public class EnvelopedCms
    {
        private readonly Framework.EnvelopedCms _cms = new Framework.EnvelopedCms();

        public int Version { get { return _cms.Version; } }
        public Framework.AlgorithmIdentifier ContentEncryptionAlgorithm { get { return _cms.ContentEncryptionAlgorithm; } }
        public CryptographicAttributeObjectCollection UnprotectedAttributes { get { return _cms.UnprotectedAttributes; } }
        public RecipientInfoCollection RecipientInfos { get { return new RecipientInfoCollection(_cms.RecipientInfos); } }

        public void Decode(byte[] encodedMessage) { _cms.Decode(encodedMessage); }
        public byte[] Encode() { return _cms.Encode(); }

        /// <summary>Decrypts with the key of any recipient's certificate in the current user's "My" store.</summary>
        public void Decrypt()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                _cms.Decrypt(store.Certificates);
            }
            finally
            {
                store.Close();
            }
        }
    }

    public class RecipientInfoCollection
    {
        private readonly Framework.RecipientInfoCollection _infos;

        internal RecipientInfoCollection(Framework.RecipientInfoCollection infos) { _infos = infos; }

        public int Count { get { return _infos.Count; } }
        public RecipientInfo this[int index] { get { return new RecipientInfo(_infos[index]); } }
    }

    public class RecipientInfo
    {
        internal readonly Framework.RecipientInfo Info;

        internal RecipientInfo(Framework.RecipientInfo info) { Info = info; }

        public int Version { get { return Info.Version; } }
        public Framework.RecipientInfoType Type { get { return Info.Type; } }
        public byte[] EncryptedKey { get { return Info.EncryptedKey; } }
        public Framework.AlgorithmIdentifier KeyEncryptionAlgorithm { get { return Info.KeyEncryptionAlgorithm; } }
        public SubjectIdentifier RecipientIdentifier { get { return new SubjectIdentifier(Info.RecipientIdentifier); } }
    }

    public class SubjectIdentifier
    {
        /// <summary>An X509IssuerSerial for an issuer-and-serial identifier, else the framework's value.</summary>
        public object Value { get; private set; }

        internal SubjectIdentifier(Framework.SubjectIdentifier identifier)
        {
            Value = identifier.Value;
            if (identifier.Value is System.Security.Cryptography.Xml.X509IssuerSerial)
            {
                var issuerSerial = (System.Security.Cryptography.Xml.X509IssuerSerial)identifier.Value;
                Value = new X509IssuerSerial { IssuerName = issuerSerial.IssuerName, SerialNumber = issuerSerial.SerialNumber };
            }
        }
    }

    public struct X509IssuerSerial
    {
        public string IssuerName { get; set; }
        public string SerialNumber { get; set; }
    }
}
