/*
 * Shows rows selected by an SQL query whose parameter comes from a global value, and lets the user
 * open the CALLAZA_FDREGPO form from the CALLAZA_NOPKL button. On load, the placeholder in the
 * select text read in the constructor is filled, the data supply is queried and moved to its first
 * row, and the pane is chosen from the type CALLAZA_m_GetTypFM returns for the global
 * CALLAZA_FDMU_sCCISPK value. The base load event runs only after this form-specific setup.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA;
using System.Windows.Forms;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDMU : CALLAZA.Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private string callaza_i_sFormName = "CALLAZA_FDMU";
        private string callaza_i_sErrMsg = string.Empty;
        private string callaza_i_sSelectMU = "";

        public CALLAZA_FDMU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The select is loaded once per form instance; its "callaza_parameter" placeholder is
            // filled in on each load.
            callaza_i_sSelectMU = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        // pri nacitani formulara nastav hodnoty
        protected override void CALLAZA_m_FormLoadEvent()
        {
            this.CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "CALLAZA_NOPKL")
            {
                // Before the new form is created, the value of CALLAZA_EOPKL and the linked-button
                // flag are stored in global variables and this form is set as the caller, so all
                // three are in place while the form is being created.
                CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton = this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPKL").ToString();
                CALLAZA_GlobalVars.callaza_FDPRG_bLinkedButton = true;
                this.CALLAZA_p_CallerForm = this;
                this.CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDREGPO", this);
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        // procedura volana pri nacitani data na formular
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // Single quotes are doubled so the value can sit inside an SQL string literal,
                // e.g. O'B becomes O''B; a null global passes null to Replace, which removes the
                // placeholder.
                string sParam = CALLAZA_GlobalVars.callaza_FDMU_sOMUZ == null ? null : CALLAZA_GlobalVars.callaza_FDMU_sOMUZ.Replace("'", "''");
                string selStr = callaza_i_sSelectMU.Replace("callaza_parameter", sParam);
                this.CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(selStr);
                this.CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();

                // Type "2" switches to pane 2 and sets a language-specific title; any other type
                // shows pane 1.
                if (CALLAZA_p_Bussiness.CALLAZA_m_GetTypFM(this.CALLAZA_m_ParseInt(CALLAZA_GlobalVars.callaza_FDMU_sCCISPK)) == "2")
                {
                    this.CALLAZA_p_SboForm.PaneLevel = 2;
                    this.CALLAZA_p_SboForm.Title = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                }
                else
                {
                    this.CALLAZA_p_SboForm.PaneLevel = 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
