// Replacement of the maker's framework (CALLAZA.Base): keyed hash (HMAC-SHA256) for licence keys.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CALLAZA.Base.Hash
{
    public class CALLAZA_Hashing
    {
        private readonly byte[] callaza_i_arrKey;
        private readonly Encoding callaza_i_clsEncoding;

        public CALLAZA_Hashing(byte[] arrKey, Encoding encoding)
        {
            callaza_i_arrKey = arrKey;
            callaza_i_clsEncoding = encoding ?? Encoding.UTF8;
        }

        // Upper-case hex of HMAC-SHA256(key, data).
        public string CALLAZA_m_ComputeHash(string sData)
        {
            using (HMACSHA256 h = new HMACSHA256(callaza_i_arrKey))
                return BitConverter.ToString(h.ComputeHash(callaza_i_clsEncoding.GetBytes(sData ?? ""))).Replace("-", "");
        }
    }
}
