// Console lines of the sale jobs: one cash sale on a host document form, as the cashier types it.
using System.Linq;

namespace CALLAZA.Tests
{
    public static class SaleFixture
    {
        /// <summary>
        /// One document on the host form of type <paramref name="type"/> (form F_n, its Payment Means F_n+1, dialog
        /// CALLAZA_FDPRGM0_k): partner C0001, two lines (I001 1.50 at 20 % + I002 2.00 at 10 % = 4.00), the form shown,
        /// FISKAL, the dialog shown before and after the dialog lines ("DLG" stands for its uid), OK and the answers to
        /// the boxes that follow.
        /// </summary>
        public static string[] Document(string type, int n, int k, string[] dialog, params string[] answers)
        {
            string f = "F_" + n, dlg = "CALLAZA_FDPRGM0_" + k;
            return new[] { "open " + type, "set " + f + " 4 C0001", "cell " + f + " 38 1 1 I001", "cell " + f + " 38 1 2 I002",
                "show " + f, "press " + f + " FISKAL", "show " + dlg }
                .Concat(dialog.Select(d => d.Replace("DLG", dlg))).Concat(new[] { "show " + dlg, "press " + dlg + " 3" }).Concat(answers).ToArray();
        }
    }
}
