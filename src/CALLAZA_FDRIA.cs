/*
 * Shows either receipt lines or opening cash, chosen by the type of the parent object. The
 * constructor keeps the parent in the field matching its type and reads two SQL templates from the
 * form's XML source. On form load, CALLAZA_m_LoadFDRIA picks the pane, title and template, inserts
 * a quote-escaped value into it, and fills the data supply before the base load handling runs.
 */
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using CALLAZA.Base.Form;
using CALLAZA.APP.SystemDataSets;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;
using FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDRIA : CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private CALLAZA_FDPRG callaza_i_clsFDPRG;
        private CALLAZA_FDGET callaza_i_clsFDGET;
        private string callaza_i_sErrMsg = string.Empty;
        private string callaza_i_sSelectRiadky = "";
        private string callaza_i_sSelectPOHOT = "";

        public CALLAZA_FDRIA(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName,
                              object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The type check uses the full type name, so renaming or moving CALLAZA_FDPRG or
            // CALLAZA_FDGET silently drops it to the receipt-lines branch.
            if (CALLAZA_p_ParentObject != null)
            {
                // A parent of any other type leaves both parent fields null.
                switch (CALLAZA_p_ParentObject.GetType().FullName)
                {
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDPRG":
                        callaza_i_clsFDPRG = (CALLAZA_FDPRG)CALLAZA_p_ParentObject;
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDGET":
                        callaza_i_clsFDGET = (CALLAZA_FDGET)CALLAZA_p_ParentObject;
                        break;
                }
            }

            // Templates are read once here, and each load builds its query with Replace, which
            // returns a new string, so these fields keep their placeholders.
            callaza_i_sSelectRiadky = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectPOHOT = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        protected override void CALLAZA_m_FormLoadEvent()
        {
            // Data is loaded first, so the base load handling runs with the data supply already
            // filled.
            CALLAZA_m_LoadFDRIA();

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Doubling single quotes keeps the value inside its SQL string literal, e.g. O'Brien
        /// becomes O''Brien. Null passes through unchanged, and Replace given a null new value
        /// removes the placeholder.
        /// </summary>
        private static string CALLAZA_m_SqlValue(string callaza_a_sValue)
        {
            return callaza_a_sValue == null ? callaza_a_sValue : callaza_a_sValue.Replace("'", "''");
        }

        private void CALLAZA_m_LoadFDRIA()
        {
            try
            {
                string callaza_l_sSelect;
                // Only an CALLAZA_FDGET parent selects the opening-cash view. Any other parent, or
                // none, shows receipt lines.
                if (callaza_i_clsFDGET != null)
                {
                    // PaneLevel makes SAP show only the items assigned to that pane, so each
                    // branch shows its own set of controls.
                    CALLAZA_p_SboForm.PaneLevel = 5;
                    CALLAZA_p_SboForm.Title = "Vstupná hotovosť";
                    // The POHOT template uses "callaza_parameter1", and the Riadky template is
                    // filled by replacing "callaza_parameter", so a template that also held
                    // "callaza_parameter1" would have only its prefix replaced, leaving a stray
                    // "1".
                    callaza_l_sSelect = callaza_i_sSelectPOHOT.Replace("callaza_parameter1", CALLAZA_m_SqlValue(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl));

                }
                else
                {
                    CALLAZA_p_SboForm.PaneLevel = 1;
                    CALLAZA_p_SboForm.Title = "Riadok bločku";
                    // The placeholder takes the global PRG1 value, not a value held by the parent
                    // form.
                    callaza_l_sSelect = callaza_i_sSelectRiadky.Replace("callaza_parameter", CALLAZA_m_SqlValue(CALLAZA_GlobalVars.callaza_FDPRG_sPRG1));
                }

                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_l_sSelect);
                // Moves to the first row so the form opens on the first returned record.
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
            }
            catch (Exception callaza_l_excError)
            {
                throw callaza_l_excError;
            }
        }
    }
}
