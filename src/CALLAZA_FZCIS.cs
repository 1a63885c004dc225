/*
 * Shows the records of one code list in a matrix and lets the user add, edit or delete a row
 * through a detail form or a confirmation box. The constructor finds the parent menu object and,
 * for code KDPH, reads the SQL selects from the XML source. Loading the form then builds the table
 * and matrix names from the code and fills the matrix. A click on a row stores the id from column
 * Col1 in a shared field. A double-click reuses that id to open the detail form for editing, and
 * the delete button uses it to remove the row. The add and modify flags and the id are exposed
 * through public properties, and CALLAZA_m_Refresh is public as well.
 */
using SAPbouiCOM;
using System;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.Record;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FZCIS : Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Serves as the key for localized texts from CALLAZA_Lang.CALLAZA_m_GetErrMsgForm and as
        /// the caption of every message box this form shows.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FZCIS";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Set in CALLAZA_m_LoadForm as the table that delete removes records from. It stays empty
        /// if the form loads without a SAPMENU parent.
        /// </summary>
        private string callaza_i_sUserTableName = "";

        /// <summary>
        /// The code-list code copied from the parent; it decides which selects are loaded and which
        /// table and matrix names are built.
        /// </summary>
        private string callaza_i_sKodCiselnika = "";
        private string callaza_i_sMtxUID = "";
        /// <summary>
        /// Id of the row last clicked, taken from Col1. It is shared by the click handlers, modify
        /// and delete, and delete resets it to empty after every attempt, so the next delete needs
        /// a new click.
        /// </summary>
        private string callaza_i_sIDCiselnik = "";
        /// <summary>
        /// Filled from XML entries 1 and 2. The first is the data supply used to refill the matrix
        /// on every refresh.
        /// </summary>
        private string callaza_i_sSelectMatrix = "";
        private string callaza_i_sSelectExistUdaje = "";

        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Add and modify set these two flags as opposites, so at most one of them is true after
        /// either action.
        /// </summary>
        private bool callaza_i_bPressed_ADD;
        private bool callaza_i_bPressed_MODIFY;
        private CALLAZA_SAPMENU callaza_i_clsSAPMENU;

        public CALLAZA_FZCIS(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The parent must be resolved before the selects are read, because
            // CALLAZA_m_SettingFormSelects depends on callaza_i_clsSAPMENU.
            CALLAZA_m_SettingParentObjects();
            CALLAZA_m_SettingFormSelects();
        }

        private void CALLAZA_m_SettingParentObjects()
        {
            // The parent is matched by its full type name. For any other parent,
            // callaza_i_clsSAPMENU stays null, and the form loads without code-list data.
            if (this.CALLAZA_p_ParentObject != null && this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_SAPMENU")
            {
                callaza_i_clsSAPMENU = (CALLAZA_SAPMENU)this.CALLAZA_p_ParentObject;
            }
        }

        private void CALLAZA_m_SettingFormSelects()
        {
            if (callaza_i_clsSAPMENU != null)
            {
                // This property returns callaza_i_clsSAPMENU, which the enclosing check has just
                // shown to be non-null.
                callaza_i_sKodCiselnika = CALLAZA_p_ParentObjectSAPMENU.CALLAZA_p_KodCiselnika;

                // Only KDPH loads the selects. For any other code, callaza_i_sSelectMatrix stays
                // empty, yet CALLAZA_m_Refresh still runs with it.
                if (callaza_i_sKodCiselnika == "KDPH")
                {
                    callaza_i_sSelectMatrix = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
                    callaza_i_sSelectExistUdaje = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
                }
            }
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        public CALLAZA_SAPMENU CALLAZA_p_ParentObjectSAPMENU
        {
            get { return callaza_i_clsSAPMENU; }
        }

        public string CALLAZA_p_KodCiselnika
        {
            get { return callaza_i_sKodCiselnika; }
        }

        public string CALLAZA_p_IDCiselnik
        {
            get { return callaza_i_sIDCiselnik; }
            set { callaza_i_sIDCiselnik = value; }
        }

        public bool CALLAZA_p_PressedADD
        {
            get { return callaza_i_bPressed_ADD; }
            set { callaza_i_bPressed_ADD = value; }
        }

        public bool CALLAZA_p_PressedMODIFY
        {
            get { return callaza_i_bPressed_MODIFY; }
            set { callaza_i_bPressed_MODIFY = value; }
        }

        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The form content is set up before the base load event runs.
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Runs before the click is processed, so the id is already stored when later handlers for
        /// the same click run.
        /// </summary>
        protected override void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            //indentifikator kodu ciselnika
            if (pVal.ItemUID == "CALLAZA_MKDPH")
            {
                //ziskanie hodnoty id z matrix
                if (pVal.Row > 0 && pVal.ColUID == "Col0")
                {
                    // The matrix name is fixed here as CALLAZA_MKDPH, which is the same name
                    // CALLAZA_m_LoadForm builds for code KDPH.
                    callaza_i_sIDCiselnik = CALLAZA_p_Matrixes[pVal.ItemUID].CALLAZA_m_GetCellValue("Col1", pVal.Row);
                }
            }

            base.CALLAZA_m_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Runs after the double-click has been processed, and only on a Col0 cell of a row above
        /// 0.
        /// </summary>
        protected override void CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "CALLAZA_MKDPH")
            {
                if (pVal.Row > 0 && pVal.ColUID == "Col0")
                {
                    CALLAZA_Matrix callaza_l_clsMatrix = CALLAZA_p_Matrixes[pVal.ItemUID];

                    // Clears the row selection before the detail form opens over this form.
                    callaza_l_clsMatrix.CALLAZA_p_SboMatrix.ClearSelections();

                    callaza_i_sIDCiselnik = callaza_l_clsMatrix.CALLAZA_m_GetCellValue("Col1", pVal.Row);
                    CALLAZA_m_MODIFYCiselnik();
                }
            }

            base.CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case "6"://pridat
                    // The flags are set before the detail form is created, so they already hold
                    // when it opens. No key is set for a new record.
                    callaza_i_bPressed_ADD = true;
                    callaza_i_bPressed_MODIFY = false;
                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDCIS", this);
                    break;

                case "5"://odstranit
                    // Deletes the row whose id the last click stored.
                    CALLAZA_m_DELETECiselnik();
                    break;
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        private void CALLAZA_m_LoadForm()
        {
            CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);

            if (CALLAZA_p_ParentObjectSAPMENU != null)
            {
                if (callaza_i_sKodCiselnika == "KDPH")
                {
                    // For KDPH, the label item gets a localized text and the form is shown on pane
                    // level 1.
                    CALLAZA_p_Items["CALLAZA_ECIS"].CALLAZA_p_Value = Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                    CALLAZA_p_SboForm.PaneLevel = 1;
                }

                // Table and matrix names are built from the code. For example, code KDPH with
                // prefix P gives table CALLAZA_PKDPH and matrix CALLAZA_MKDPH.
                callaza_i_sUserTableName = "CALLAZA_" + CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix + callaza_i_sKodCiselnika;
                callaza_i_sMtxUID = "CALLAZA_M" + callaza_i_sKodCiselnika;

                //Matrix Selection
                CALLAZA_p_Matrixes[callaza_i_sMtxUID].CALLAZA_m_SelectionModeSingle();
                CALLAZA_m_Refresh();
            }
        }

        private void CALLAZA_m_MODIFYCiselnik()
        {
            callaza_i_bPressed_MODIFY = true;
            callaza_i_bPressed_ADD = false;

            // The key is cleared first, so an empty id leaves no earlier key in the field.
            CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = "";

            // An empty id means no row was clicked since the form loaded or since the last delete
            // attempt. In that case a localized warning is shown and nothing opens.
            if (callaza_i_sIDCiselnik != "")
            {
                CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = callaza_i_sIDCiselnik;

                // The detail form is opened with this form as parent. It can read the edit flags
                // and the key from here and call CALLAZA_m_Refresh when it closes.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDCIS", this);
            }
            else
            {
                callaza_i_sErrMsg = Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_MODIFYCiselnik_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "", "");
            }
        }

        private void CALLAZA_m_DELETECiselnik()
        {
            // The key is cleared here as well, for the same reason as in CALLAZA_m_MODIFYCiselnik.
            CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = "";

            if (callaza_i_sIDCiselnik != "")
            {
                try
                {
                    CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = callaza_i_sIDCiselnik;
                    callaza_i_sErrMsg = Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_DELETECiselnik_02");

                    // The box is shown with Yes and No buttons. The delete goes ahead only when
                    // the call returns 1, the Yes button.
                    if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg,
                        2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1)
                    {
                        CALLAZA_RecordResult callaza_l_clsRecordResult =
                            this.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(callaza_i_sUserTableName, CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);

                        // A failed delete shows the error description from the result. A
                        // successful delete shows no message.
                        if (callaza_l_clsRecordResult.CALLAZA_p_IsError == true)
                        {
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                callaza_i_sErrMsg = Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_DELETECiselnik_03");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "", "");
            }

            // Runs on every path, including a cancelled box or a missing id, so the matrix is
            // reloaded and the stored id is cleared each time.
            CALLAZA_m_Refresh();
            callaza_i_sIDCiselnik = "";
        }

        /// <summary>
        /// Public, so code holding this form can reload the matrix from callaza_i_sSelectMatrix.
        /// The matrix is found by the name set in CALLAZA_m_LoadForm.
        /// </summary>
        public void CALLAZA_m_Refresh()
        {
            try
            {
                CALLAZA_Matrix callaza_l_clsMatrix = CALLAZA_p_Matrixes[callaza_i_sMtxUID];
                // The form is frozen while the matrix is cleared, refilled and updated, and
                // unfrozen once CALLAZA_m_Update has finished.
                CALLAZA_p_SboForm.Freeze(true);
                callaza_l_clsMatrix.CALLAZA_m_Clear();
                callaza_l_clsMatrix.CALLAZA_m_SetMatrixFromDataSupply(callaza_i_sSelectMatrix);
                // After each refill the selection mode is set to auto, in place of the single mode
                // set in CALLAZA_m_LoadForm.
                callaza_l_clsMatrix.CALLAZA_m_SelectionModeAuto();
                callaza_l_clsMatrix.CALLAZA_m_Update();
                CALLAZA_p_SboForm.Freeze(false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
