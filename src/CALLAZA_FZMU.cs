/*
 * Shows a list in matrix "CALLAZA_MOMUZ", filled on load by a SQL template whose four placeholders
 * are replaced with filter values read from shared CALLAZA_GlobalVars fields. Those callaza_FZMU_*
 * globals must therefore be set before the form is created. A double-click on a data row copies
 * two values of that row into the callaza_FDMU_* globals and only then opens form CALLAZA_FDMU
 * with this form as parent.
 */
using System;
using CALLAZA.Base;
using CALLAZA.Base.DataBase;
using CALLAZA.Base.Form;
using CALLAZA.Base.AddOn;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FZMU
        : CALLAZA_Form
    {
        #region Private NMSP_Variables

        /// <summary>
        /// Kept so the properties below can reach the business layer through the add-on.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// Used as the lookup key for this form's localized title text in CALLAZA_m_LoadForm.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FZMU";

        private string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Loaded once in the constructor; string.Replace returns new strings, so the template
        /// stays intact for any later load.
        /// </summary>
        private string callaza_i_sSelectList = "";

        #endregion Private NMSP_Variables

        #region Constructor

        public CALLAZA_FZMU(CALLAZA_AddOn callaza_a_clsAddOn,
                        string callaza_a_sFormName,
                        object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // Must run after callaza_i_clsAddOn is assigned, because CALLAZA_p_Bussiness reads
            // through it.
            callaza_i_sSelectList = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
        }

        #endregion Constructor

        #region Public NMSP_Properties

        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; } }

        #endregion Public NMSP_Properties

        #region Interface Functions

        //Capturing the load event


        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The matrix is filled before the base load handler runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        //Capturing the double-click event

        protected override void CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal,
                                                                         out bool BubbleEvent)
        {
            // Row values of 0 or below are not data rows, so only double-clicks on real rows of
            // this matrix open the detail.
            if (pVal.ItemUID == "CALLAZA_MOMUZ" && pVal.Row > 0)
            {
                CALLAZA_m_DetailRiadka(ref pVal);
            }       
            base.CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }



        #endregion Interface Functions


        #region [F-Function-GL-00]

        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // Global values are inserted into the SQL text verbatim, one placeholder at a
                // time.
                string callaza_ls_query = callaza_i_sSelectList.Replace("callaza_parameter1", CALLAZA_GlobalVars.callaza_FZMU_sCCISPK);

                callaza_ls_query = callaza_ls_query.Replace("callaza_parameter2", CALLAZA_GlobalVars.callaza_FZMU_sEDATOD);

                callaza_ls_query = callaza_ls_query.Replace("callaza_parameter3", CALLAZA_GlobalVars.callaza_FZMU_sEDATDO);

                // Three globals are joined with no separator, e.g. "A", "" and "B" become "AB".
                callaza_ls_query = callaza_ls_query.Replace("callaza_parameter4", CALLAZA_GlobalVars.callaza_FZMU_sECISMU + CALLAZA_GlobalVars.callaza_FZMU_sEZME + CALLAZA_GlobalVars.callaza_FZMU_sHPRED);

                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MOMUZ", callaza_ls_query);

                // A form type of "2" for the parsed CCISPK value replaces the title with localized
                // text.
                if (CALLAZA_p_Bussiness.CALLAZA_m_GetTypFM(CALLAZA_m_ParseInt(CALLAZA_GlobalVars.callaza_FZMU_sCCISPK)) == "2")
                {
                    CALLAZA_p_SboForm.Title = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private void CALLAZA_m_DetailRiadka(ref SAPbouiCOM.ItemEvent pVal)
        {
            try
            {
                SAPbouiCOM.Matrix callaza_lsbF_CALLAZA_MOMUZ = (SAPbouiCOM.Matrix)CALLAZA_p_SboForm.Items.Item(pVal.ItemUID).Specific;

                // GetLineData copies the clicked row into the bound data sources, so the two reads
                // below return this row's values.
                callaza_lsbF_CALLAZA_MOMUZ.GetLineData(pVal.Row);

                CALLAZA_GlobalVars.callaza_FDMU_sOMUZ = CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_OMUZ").ValueEx;

                CALLAZA_GlobalVars.callaza_FDMU_sCCISPK = CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_OPKL").ValueEx;

                // The globals are already set when CALLAZA_FDMU is created.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDMU", this);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion [F-Function-GL-00]

    }
}
