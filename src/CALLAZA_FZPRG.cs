/*
 * Shows records in matrix "CALLAZA_MOPRG" with five summary fields, filled from one of two pairs
 * of SQL templates. The constructor inspects the parent object's type. A CALLAZA_SAPFORM parent
 * supplies an ID list for templates 3 and 4. A CALLAZA_FDDUM or CALLAZA_FVPRG parent supplies a
 * parameter Hashtable whose filter values fill templates 1 and 2. A double-click on a row builds
 * _htParamFDPRG and opens CALLAZA_FDPRG with this form as parent. This form then closes either at
 * once, in storno mode, or on its next activation when the global callaza_FDPRG_bCloseForm flag is
 * set. Closing also sets a return flag on a CALLAZA_FDDUM parent.
 */
using System;
using System.Collections;
using CALLAZA.Base;
using CALLAZA.Base.DataBase;
using CALLAZA.Base.Form;
using CALLAZA.Base.AddOn;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FZPRG
         : CALLAZA_Form
    {
        #region Private NMSP_Variables

        private CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// The constructor sets this field and the next two by the parent's type. With a null
        /// parent, or a parent of any other type, all three stay null.
        /// </summary>
        private CALLAZA_SAPFORM callaza_i_clsSAPFORM;

        private CALLAZA_FDDUM callaza_i_clsFDDUM;

        private CALLAZA_FVPRG _clsFVPRG;

        private string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Defaults to "N". It is replaced from the parameter table in CALLAZA_m_LoadForm only when
        /// there is no CALLAZA_SAPFORM parent. A value of "Y" closes this form right after the
        /// detail opens and suppresses the close on activation.
        /// </summary>
        private string _sFVPRG_Storno = "N";

        /// <summary>
        /// With an FDDUM or FVPRG parent this becomes a reference to the parent's own table.
        /// Otherwise it stays empty, and CALLAZA_m_LoadForm would call ToString on missing entries
        /// unless a CALLAZA_SAPFORM parent is present.
        /// </summary>
        private Hashtable _htParamFVPRG = new Hashtable();

        /// <summary>
        /// Rebuilt on every row double-click and exposed through CALLAZA_p_ParamFDPRG.
        /// </summary>
        private Hashtable _htParamFDPRG = new Hashtable();

        /// <summary>
        /// Templates 1 and 2 take CCISPK, two dates and a filter string.
        /// </summary>
        private string callaza_i_sSelectMatrix = "";

        private string callaza_i_sSelectSum = "";

        /// <summary>
        /// Templates 3 and 4 take only the ID list from a CALLAZA_SAPFORM parent.
        /// </summary>
        private string callaza_i_sSelectMatrixIDs = "";

        private string callaza_i_sSelectSumIDs = "";

        #endregion Private NMSP_Variables

        #region Constructor

        public CALLAZA_FZPRG(CALLAZA_AddOn callaza_a_clsAddOn,
                         string callaza_a_sFormName,
                         object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (callaza_a_ParentObject != null)
            {
                // Dispatch uses the full type name as a string, so a subclass of these forms
                // matches no case.
                switch (base.CALLAZA_p_ParentObject.GetType().FullName)
                {
                    case "CALLAZA.REGPOKLADNA.CALLAZA_SAPFORM":
                        callaza_i_clsSAPFORM = (CALLAZA_SAPFORM)base.CALLAZA_p_ParentObject;
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDDUM":
                        callaza_i_clsFDDUM = (CALLAZA_FDDUM)base.CALLAZA_p_ParentObject;
                        // The parent's Hashtable is shared by reference, not copied.
                        _htParamFVPRG = callaza_i_clsFDDUM.CALLAZA_p_ParamFZPRG;
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FVPRG":
                        _clsFVPRG = (CALLAZA_FVPRG)base.CALLAZA_p_ParentObject;
                        _htParamFVPRG = _clsFVPRG.CALLAZA_p_ParamFZPRG;
                        break;
                }
            }

            // Loading the templates must follow the assignment of callaza_i_clsAddOn, because
            // CALLAZA_p_Bussiness reads through it.
            callaza_i_sSelectMatrix = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);

            callaza_i_sSelectSum = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);        

            callaza_i_sSelectMatrixIDs = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);

            callaza_i_sSelectSumIDs = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);

        }

        #endregion Constructor

        #region Public NMSP_Properties

        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; } }

        public string CALLAZA_p_FVPRG_Storno { get { return _sFVPRG_Storno; } }

        public Hashtable CALLAZA_p_ParamFDPRG { get { return _htParamFDPRG; } }
        #endregion Public NMSP_Properties


        #region Interface Functions

        //Capturing the load event

        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        //Capturing the resize event

        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal,
                                                                         out bool BubbleEvent)
        {
            try
            {
                // Resize errors are ignored, and the base handler still runs.
                base.CALLAZA_p_Matrixes["CALLAZA_MOPRG"].CALLAZA_p_SboMatrix.AutoResizeColumns();
            }
            catch { }

            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        //Capturing the form activate event

        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal,
                                                                      out bool BubbleEvent)
        {
            // The global flag is cleared here, so one request closes this form once. In storno
            // mode the form was already closed in CALLAZA_m_DetailRiadkaZoznamuP.
            if (CALLAZA_GlobalVars.callaza_FDPRG_bCloseForm)
            {
                CALLAZA_GlobalVars.callaza_FDPRG_bCloseForm = false;

                if (_sFVPRG_Storno != "Y")
                {
                    CALLAZA_p_SboForm.Close();
                }
            }

            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
            
        }

        //Capturing the double-click event

        protected override void CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal,
                                                                         out bool BubbleEvent)
        {
            // Only double-clicks on data rows of this matrix open the detail.
            if (pVal.ItemUID == "CALLAZA_MOPRG" && pVal.Row > 0)
            {
                CALLAZA_m_DetailRiadkaZoznamuP(ref pVal);
            }
            
            base.CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }


        //Capturing the close event

        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal,
                                                                   out bool BubbleEvent)
        {
            // Lets a CALLAZA_FDDUM parent know that this list was closed.
            if (callaza_i_clsFDDUM != null) callaza_i_clsFDDUM.CALLAZA_p_ReturnFromFZPRG = true;

            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion Interface Functions


        #region [F-Function]
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                string callaza_ls_queryMatrix = "";
                string callaza_ls_querySum = "";

                // A CALLAZA_SAPFORM parent takes precedence, so the parameter table is not read at
                // all in that case.
                if (callaza_i_clsSAPFORM != null)
                {
                    CALLAZA_p_SboForm.Title = CALLAZA_p_SboForm.Title + " k dokladu SAP";

                    // The matrix query and the sum query receive the same ID list.
                    callaza_ls_queryMatrix = callaza_i_sSelectMatrixIDs.Replace("callaza_parameter1", callaza_i_clsSAPFORM.CALLAZA_p_POPRG_IDs);

                    callaza_ls_querySum = callaza_i_sSelectSumIDs.Replace("callaza_parameter1", callaza_i_clsSAPFORM.CALLAZA_p_POPRG_IDs);
                }
                else
                {
                    CALLAZA_p_SboForm.Title = CALLAZA_p_SboForm.Title + _htParamFVPRG["FVPRG_TitleForm"].ToString();

                    // Stored in the field so the double-click and activation handlers see the mode
                    // later.
                    _sFVPRG_Storno = _htParamFVPRG["FVPRG_Storno"].ToString();
                    string callaza_ls_ECISBL = _htParamFVPRG["FVPRG_ECISBL"].ToString();
                    string callaza_ls_EDATOD = _htParamFVPRG["FVPRG_EDATOD"].ToString();
                    string callaza_ls_EDATDO = _htParamFVPRG["FVPRG_EDATDO"].ToString();
                    string callaza_ls_CCISPK = _htParamFVPRG["FVPRG_CCISPK"].ToString();
                    string callaza_ls_LPKL = _htParamFVPRG["FVPRG_LPKL"].ToString();
                    string callaza_ls_HCANC = _htParamFVPRG["FVPRG_HCANC"].ToString();
                    string callaza_ls_OPRN = _htParamFVPRG["FVPRG_OPRN"].ToString();
                    string callaza_ls_OPRNN = _htParamFVPRG["FVPRG_OPRNN"].ToString();
                    string callaza_ls_OFMN = _htParamFVPRG["FVPRG_OFMN"].ToString();
                    string callaza_ls_OSAPN = _htParamFVPRG["FVPRG_OSAPN"].ToString();

                    callaza_ls_queryMatrix = callaza_i_sSelectMatrix.Replace("callaza_parameter1", callaza_ls_CCISPK);

                    // Both dates pass through the SAP-to-SQL date conversion for the current
                    // company before insertion.
                    callaza_ls_queryMatrix = callaza_ls_queryMatrix.Replace("callaza_parameter2", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(callaza_ls_EDATOD, false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany));

                    callaza_ls_queryMatrix = callaza_ls_queryMatrix.Replace("callaza_parameter3", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(callaza_ls_EDATDO, false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany));

                    // Seven filter strings are joined with no separator into placeholder 4.
                    callaza_ls_queryMatrix = callaza_ls_queryMatrix.Replace("callaza_parameter4", callaza_ls_LPKL + callaza_ls_ECISBL + callaza_ls_HCANC + callaza_ls_OPRN + callaza_ls_OPRNN + callaza_ls_OFMN + callaza_ls_OSAPN);

                    // The sum query gets the same four substitutions, so the totals cover the same
                    // rows as the matrix.
                    callaza_ls_querySum = callaza_i_sSelectSum.Replace("callaza_parameter1", callaza_ls_CCISPK);

                    callaza_ls_querySum = callaza_ls_querySum.Replace("callaza_parameter2", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(callaza_ls_EDATOD, false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany));

                    callaza_ls_querySum = callaza_ls_querySum.Replace("callaza_parameter3", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(callaza_ls_EDATDO, false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany));

                    callaza_ls_querySum = callaza_ls_querySum.Replace("callaza_parameter4", callaza_ls_LPKL + callaza_ls_ECISBL + callaza_ls_HCANC + callaza_ls_OPRN + callaza_ls_OPRNN + callaza_ls_OFMN + callaza_ls_OSAPN);
                }

                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MOPRG", callaza_ls_queryMatrix);

                System.Data.DataTable callaza_lsbF_dataTable = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_ls_querySum);

                // Only the first row is read, by column position 0 to 4. An empty result leaves
                // the five fields unchanged.
                if (callaza_lsbF_dataTable.Rows.Count > 0)
                {
                    base.CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = callaza_lsbF_dataTable.Rows[0][0].ToString();
                    base.CALLAZA_p_Items["CALLAZA_ESUMD"].CALLAZA_p_ValueConverted = callaza_lsbF_dataTable.Rows[0][1].ToString();
                    base.CALLAZA_p_Items["CALLAZA_ESUMH"].CALLAZA_p_ValueConverted = callaza_lsbF_dataTable.Rows[0][2].ToString();
                    base.CALLAZA_p_Items["CALLAZA_ESUMK"].CALLAZA_p_ValueConverted = callaza_lsbF_dataTable.Rows[0][3].ToString();
                    base.CALLAZA_p_Items["CALLAZA_ESUMVV"].CALLAZA_p_ValueConverted = callaza_lsbF_dataTable.Rows[0][4].ToString();
                }
              
                // The table is released after the totals are read.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lsbF_dataTable);

            }
            catch (Exception exc)
            {                
                throw exc;
            }
        }        

        private void CALLAZA_m_DetailRiadkaZoznamuP(ref SAPbouiCOM.ItemEvent pVal)
        {
            try
            {
                SAPbouiCOM.Matrix callaza_lsbF_CALLAZA_MOPRG = (SAPbouiCOM.Matrix)CALLAZA_p_SboForm.Items.Item(pVal.ItemUID).Specific;

                // GetLineData loads the clicked row into the bound data sources, so the
                // S_CALLAZA_OPRG value read below belongs to this row.
                callaza_lsbF_CALLAZA_MOPRG.GetLineData(pVal.Row);

                // Clearing first matters, because Hashtable.Add throws if a key from a previous
                // double-click is still present.
                _htParamFDPRG.Clear();

                _htParamFDPRG.Add("FVPRG_Storno", _sFVPRG_Storno);

                _htParamFDPRG.Add("FDPRG_POPRG", CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_OPRG").ValueEx);

                // This form is passed as parent, so the new form can reach CALLAZA_p_ParamFDPRG
                // and CALLAZA_p_FVPRG_Storno.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDPRG", this);

                // In storno mode the list closes right after the detail form opens.
                if (_sFVPRG_Storno == "Y")
                {
                    CALLAZA_p_SboForm.Close();
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        #endregion [F-Function]

    }
}
