// Test data of the closing jobs: closing rows inserted by the test, as the closing would store them after its number
// allocation (the allocation procedure is not shipped).
using System.Globalization;

namespace CALLAZA.Tests
{
    public static class ClosingFixture
    {
        /// <summary>A closing row of register 1 as the closing would store it.</summary>
        public static void ClosingRow(AddOnProcess p, int iODUZ, int iNUZ, string sDate, bool bInterim, decimal dTurnover, int iOMUZ)
        {
            Company.Exec(p.CompanyFile, "INSERT INTO [@CALLAZA_PODUZ] (Code, Name, U_CALLAZA_ODUZ, U_CALLAZA_OPKL, U_CALLAZA_NUZ, U_CALLAZA_DATE, U_CALLAZA_TIME, U_CALLAZA_NZM, " +
                "U_CALLAZA_DSF, U_CALLAZA_USER, U_CALLAZA_PRED, U_CALLAZA_VFM, U_CALLAZA_NPRG, U_CALLAZA_RDDU, U_CALLAZA_OMUZ, U_CALLAZA_ZAUC) VALUES ('" + iODUZ + "', '" + iODUZ + "', " +
                iODUZ + ", 1, " + iNUZ + ", '" + sDate + "', 1800, 1, " + dTurnover.ToString(CultureInfo.InvariantCulture) + ", 'kasa1', '" + (bInterim ? "Y" : "N") + "', '35010', 1, 0, " + iOMUZ + ", 'N')");
        }
    }
}
