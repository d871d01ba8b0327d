// Stand-in for the AS client (Styx.Crypto.AX) of the maker's Styx.Crypto library, which talks to a
// server that cannot be had here. HashKey is computed locally with HMAC-SHA256.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Styx.Crypto.AX
{
    public class CASClient
    {
        /// <summary>The text of the last error.</summary>
        public string ErrorMsg { get; private set; }

        /// <summary>Returns 0 when the client is ready.</summary>
        public int Init()
        {
            ErrorMsg = "";
            return 0;
        }

        /// <summary>The base64 HMAC-SHA256 of obj's UTF-8 bytes, keyed with pinfl's UTF-8 bytes.</summary>
        public string HashKey(string pinfl, string obj)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(pinfl)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(obj)));
        }
    }
}
