// Replacement of the maker's framework (CALLAZA.Base): the licence-key hash. It computes no key: the hash is empty, so
// no licence ever matches and the add-on stays in demo mode.
using System.Text;

namespace CALLAZA.Base.Hash
{
    public class CALLAZA_Hashing
    {
        public CALLAZA_Hashing(byte[] arrKey, Encoding encoding) { }

        public string CALLAZA_m_ComputeHash(string sData) { return ""; }
    }
}
