// Replacement of the maker's framework (CALLAZA.Base): text progress bar drawn into an edit item of a host form.
using System;
using SAPbouiCOM;

namespace CALLAZA.Base.ProgressBar
{
    using Form = SAPbouiCOM.Form;

    public class CALLAZA_ProgressBar
    {
        private readonly Form callaza_i_sboForm;
        private readonly string callaza_i_sItemUID;
        private readonly long callaza_i_lWidth;
        private decimal callaza_i_dMax, callaza_i_dCur;

        public CALLAZA_ProgressBar(Form sboForm, string sItemUID)
        {
            callaza_i_sboForm = sboForm;
            callaza_i_sItemUID = sItemUID;
            int w = 0;
            try { w = sboForm.Items.Item(sItemUID).Width; } catch { }
            callaza_i_lWidth = w > 0 ? Math.Max(10, w / 6) : 50;   // about one sign per 6 pixels
        }

        public long CALLAZA_p_CountOfDrawingSigns { get; private set; }
        public object CALLAZA_p_ProgressMaxValue { set { callaza_i_dMax = CALLAZA_m_Dec(value); } }
        public object CALLAZA_p_ProgressCurrentValue { set { callaza_i_dCur = CALLAZA_m_Dec(value); } }

        public void CALLAZA_m_Refresh()
        {
            long n = callaza_i_dMax <= 0 ? 0 : (long)Math.Min(callaza_i_lWidth, Math.Floor(callaza_i_dCur * callaza_i_lWidth / callaza_i_dMax));
            if (n == CALLAZA_p_CountOfDrawingSigns && n != 0) return;
            CALLAZA_p_CountOfDrawingSigns = n;
            CALLAZA_m_Draw(new string('|', (int)n));
        }

        public void CALLAZA_m_Restore()
        {
            callaza_i_dCur = 0;
            CALLAZA_p_CountOfDrawingSigns = 0;
            CALLAZA_m_Draw("");
        }

        private void CALLAZA_m_Draw(string s)
        {
            try { ((EditText)callaza_i_sboForm.Items.Item(callaza_i_sItemUID).Specific).Value = s; } catch { }
        }

        private static decimal CALLAZA_m_Dec(object o)
        {
            try { return o == null ? 0 : Convert.ToDecimal(o, System.Globalization.CultureInfo.InvariantCulture); } catch { return 0; }
        }
    }
}
