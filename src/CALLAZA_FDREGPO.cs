/*
 * Shows and saves the settings of one register row in the [@CALLAZA_POPKL] table across five panes
 * of a SAP Business One form. On load it reads values back from the fiscal module object into
 * callaza_i_htHodnotyFM. It also decides whether the register is subordinate (its first and last
 * register numbers differ) and enables fields by user name and register kind. It then fills the
 * form from the add-on's current settings or, when opened through a linked button, from the
 * calling form and the stored record. Each pane button raises its counter in callaza_i_iPaneClick,
 * and pressing "1" in update mode runs CALLAZA_m_UpdatePokladnica, which writes only the blocks of
 * panes that were opened. After those writes it copies the values into add-on properties and
 * CALLAZA_Mng_FM settings. Static fields in CALLAZA_GlobalVars carry the form UID, the
 * linked-button flag, the linked register number and saved values between this form and others.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;

#region CALLAZA

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Registracne pokladnice
    /// </summary>
    public class CALLAZA_FDREGPO : CALLAZA_Form
    {
        #region Premenne

        /// <summary>
        /// Kept from the constructor argument. CALLAZA_p_AddOn returns it and CALLAZA_p_Bussiness
        /// reaches the business object through it, so nothing that uses either property may run
        /// before the constructor assigns it.
        /// </summary>
        private CALLAZA_AddOn               callaza_i_clsAddOn;                   
        /// <summary>
        /// Passed as the form key to CALLAZA_Lang.CALLAZA_m_GetErrMsgForm and as the first argument
        /// of every message box shown by this class, so localized texts are looked up under this
        /// name.
        /// </summary>
        private string                  callaza_i_sFormName = "CALLAZA_FDREGPO";  
        private string                  callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Per-pane click counters, indexed by PaneLevel. Index 1 starts at -1, so the FM block in
        /// CALLAZA_m_UpdatePokladnica (which needs &gt; -1) is written only after CALLAZA_FZAKL has
        /// been pressed at least once. Panes 2 to 5 start at 0 and are saved only after at least
        /// one click (&gt; 0).
        /// </summary>
        private int[]                   callaza_i_iPaneClick = new int[] { 0, -1, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Polling interval of the terminal-services link. It is copied from the add-on on a normal
        /// load and read from CALLAZA_EPCO on a linked load. CALLAZA_m_TerminalServices replaces a
        /// zero with 500, and CALLAZA_m_NonTerminalServices sets it back to 0.
        /// </summary>
        private int                     callaza_i_iTimeLoop;                  
        /// <summary>
        /// Attempt count of the terminal-services link, handled like the interval: copied from the
        /// add-on, read from CALLAZA_EPPO on a linked load, defaulted to 100 when zero, and reset
        /// to 0 for NTS.
        /// </summary>
        private int                     callaza_i_iAttemptNumber;             
        /// <summary>
        /// True when the first and last register numbers differ. It chooses the number in the save
        /// WHERE clause, which extra fields are shown, which fields are enabled, and which SQL
        /// blocks in CALLAZA_m_UpdatePokladnica are skipped.
        /// </summary>
        private bool                    callaza_i_bPodriadenaPokladna;        
        /// <summary>
        /// Set in CALLAZA_m_LoadFormStandard when the module values differ from the stored record.
        /// Nothing in this class sets it back to false, so once true it keeps that instance from
        /// being switched to OK mode on a later standard load.
        /// </summary>
        private bool                    callaza_i_bModify;                    
        /// <summary>
        /// Connection type such as "NTS", "TSL" or "TSR". It is saved as U_CALLAZA_ITP and passed
        /// to CALLAZA_m_GetClientName when pane 3 is saved.
        /// </summary>
        private string                  callaza_i_sTypPrip = "";              
        /// <summary>
        /// EasyComm folder cached for CALLAZA_m_TerminalServices, which writes it to CALLAZA_EDIR
        /// or CALLAZA_EDIRL. CALLAZA_m_NonTerminalServices clears it.
        /// </summary>
        private string                  callaza_i_sPathToEasyComm = "";       
        private string                  callaza_i_sSerCislo = "";             
        /// <summary>
        /// First register number. On a master register it is the number in the save WHERE clause,
        /// and it is always the one passed to CALLAZA_m_GetRPSettings after a save.
        /// </summary>
        private string                  callaza_i_sFCisPokl = "";             
        /// <summary>
        /// Last register number. It fills the load query and, for a subordinate register, the save
        /// WHERE clause. On a normal load the form is filled only when both numbers are non-empty.
        /// </summary>
        private string                  callaza_i_sLCisPokl = "";              
        /// <summary>
        /// Choose-from-list objects created in CALLAZA_m_LoadForm for the MANAGER and SERVISPO
        /// users, one for each account field on pane 5.
        /// </summary>
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UCT;               
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UKA;               
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UHV;               
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UZA;               
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UDP;               
        private SAPbouiCOM.ChooseFromList callaza_i_sboCFL_UVV;               
        /// <summary>
        /// Values read from the fiscal module, keyed by string codes that CALLAZA_m_LoadForm
        /// inserts with empty values before the read. When the table is empty, the linked load
        /// falls back to a date query and "?" markers instead of parsing it.
        /// </summary>
        private System.Collections.Hashtable callaza_i_htHodnotyFM = new System.Collections.Hashtable(); 
        /// <summary>
        /// Set only when the parent object is a CALLAZA_FDPRG. CALLAZA_m_LoadFormLinkedButton reads
        /// the first register number from its CALLAZA_EOPKL field when that form is the caller.
        /// </summary>
        private CALLAZA_FDPRG callaza_i_clsFDPRG;

        /// <summary>
        /// SQL templates loaded once in the constructor, each holding the text "callaza_parameter"
        /// that is replaced before execution. Template 1 loads the register record, 3 looks up a
        /// connection type, 4 runs a date difference, and 5 and 6 fill the CALLAZA_CV*U and
        /// CALLAZA_CV*K combo boxes.
        /// </summary>
        private string callaza_i_sSelectRegPo = "";
        private string callaza_i_sSelectITP_SN = "";
        private string callaza_i_sSelectITP_MPKL = "";
        private string callaza_i_sSelectDateDiff = "";
        private string callaza_i_sSelectVV_OVTG = "";
        private string callaza_i_sSelectVV_OVTG2 = "";        

       #endregion

        #region  Konstruktor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callaza_a_clsAddOn"></param>
        /// <param name="callaza_a_sFormName"></param>
        /// <param name="callaza_a_ParentObject"></param>
        public CALLAZA_FDREGPO(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // Must come before the query loads below, because CALLAZA_p_Bussiness reaches the
            // business object through this field.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (CALLAZA_p_ParentObject != null)
            {
                // The parent is compared by full type name. Only a CALLAZA_FDPRG parent is kept,
                // and the linked path relies on it when the caller is CALLAZA_FDPRG.
                if (CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FDPRG")
                {
                    callaza_i_clsFDPRG = (CALLAZA_FDPRG)CALLAZA_p_ParentObject;
                }
            }

            // Positions 1 to 6 in CALLAZA_p_SqlSourceFileName map, in order, to the six template
            // fields declared above.
            callaza_i_sSelectRegPo = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectITP_SN = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectITP_MPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName,3);
            callaza_i_sSelectDateDiff = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectVV_OVTG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
            callaza_i_sSelectVV_OVTG2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 6);
        }
        #endregion

        #region public property section

        /// <summary>
        /// 
        /// </summary>
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public CALLAZA_Bussiness  CALLAZA_p_Bussiness
        {
            get
            {
                // Resolved through the add-on on each access rather than cached in this form.
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }
        #endregion

        #region Metody

        /// <summary>
        /// 
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The form is filled and its controls are set up before the base load handler runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }
        /// <summary>
        /// COMBO_SELECT
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Any exception from either case is ignored, so the base handler below still runs
                // and sets BubbleEvent.
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_CITP":
                        // The connection type is reapplied only when the choice actually changed,
                        // so picking the same type again does not reset the folder and polling
                        // fields.
                        if (pVal.ItemChanged)
                        {
                            CALLAZA_m_SetITP();
                        }
                        break;

                    case "CALLAZA_CSUB":
                        // Runs on every selection of CALLAZA_CSUB to enable or disable the
                        // file-path browse button.
                        CALLAZA_m_TestSuboru();
                        break;
                }
            }
            catch
            { }
            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_CHOOSE_FROM_LIST_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            SAPbouiCOM.IChooseFromListEvent pChooseSource = (SAPbouiCOM.IChooseFromListEvent)pVal;
            string FormUID = pChooseSource.ChooseFromListUID;
            // The list object is found on the form by the UID carried in the event, and its
            // UniqueID gives the target field below.
            SAPbouiCOM.ChooseFromList oCFL = this.CALLAZA_p_SboForm.ChooseFromLists.Item(FormUID);
            SAPbouiCOM.DataTable dt = pChooseSource.SelectedObjects;


            // When the event carries no selection table nothing is written. A failure to find the
            // field or the AcctCode column is ignored and the base handler still runs.
            if (dt != null)
            {
                try
                {
                    // The field receiving the account is derived from the list UID:
                    // CALLAZA_CFL_UKA becomes CALLAZA_EUKA. A new list must follow this naming.
                    string oItemUID = oCFL.UniqueID.Replace("_CFL_", "_E");
                    // Only the first selected row is used, and its AcctCode column becomes the
                    // field value.
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, oItemUID, dt.GetValue("AcctCode", 0).ToString());
                }
                catch
                { }
            }
            base.CALLAZA_m_CHOOSE_FROM_LIST_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Item "1" is the form's main button. In update mode this handler saves before the
                // default action; in OK mode it closes the form.
                if (pVal.ItemUID == "1")
                {                    
                    if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        // If saving throws, the catch below shows the message and cancels the
                        // event. The mode change at the end of the save is never reached, so the
                        // form stays in update mode with its edits.
                        CALLAZA_m_UpdatePokladnica();
                    }
                    else if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        CALLAZA_p_SboForm.Close();
                    }
                }
                else if (pVal.ItemUID.IndexOf("CALLAZA_N") > -1)
                {
                    // CALLAZA_N* link arrows open the G/L account only while the accounts pane (5)
                    // is shown.
                    if (CALLAZA_p_SboForm.PaneLevel == 5)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, SAPbouiCOM.BoLinkedObject.lf_GLAccounts);
                    }
                }

            }
            catch (Exception e)
            {
                // Message type 0 here, as for module errors in CALLAZA_m_LoadForm. Setting
                // BubbleEvent to false and returning skips both the base handler and the button's
                // default action.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, e.Message, 0, "", "", "");
                BubbleEvent = false;
                return;
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            string pathFromBrowserDialog = "";
            try
            {                
                // Each pane button raises its own counter in callaza_i_iPaneClick before switching
                // PaneLevel. CALLAZA_m_UpdatePokladnica later saves a pane's block only when its
                // counter shows the pane was opened.
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_FZAKL":                        
                        // The counter starts at -1, so this lookup runs on the second press of
                        // CALLAZA_FZAKL (counter 0), and only when no connection type is cached
                        // yet. The first press only raises the counter from -1 to 0.
                        if (callaza_i_iPaneClick[1] == 0)                        
                        {
                            if (callaza_i_sTypPrip == "")
                            {
                                // Queries from the SQL source file carry the literal placeholder
                                // "callaza_parameter", which is replaced by plain text
                                // substitution before execution.
                                string query = callaza_i_sSelectITP_MPKL.Replace("callaza_parameter", callaza_i_sFCisPokl);
                                // The first value of the first record becomes the cached
                                // connection type, later saved as U_CALLAZA_ITP and passed to
                                // CALLAZA_m_GetClientName.
                                callaza_i_sTypPrip = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(query);
                            }
                        }
                        callaza_i_iPaneClick[1]++;                        
                        // Pane 1 is shown on every press, after the counter has been updated.
                        CALLAZA_p_SboForm.PaneLevel = 1;

                        break;

                    case "CALLAZA_FREG":
                        callaza_i_iPaneClick[2]++;
                        CALLAZA_p_SboForm.PaneLevel = 2;
                        break;

                    case "CALLAZA_FKOM":
                        callaza_i_iPaneClick[3]++;
                        CALLAZA_p_SboForm.PaneLevel = 3;
                        break;

                    case "CALLAZA_FOPT":
                        callaza_i_iPaneClick[4]++;
                        CALLAZA_p_SboForm.PaneLevel = 4;
                        break;

                    case "CALLAZA_FUCT":
                        callaza_i_iPaneClick[5]++;
                        CALLAZA_p_SboForm.PaneLevel = 5;
                        // Marks this form as the caller while the accounts pane is in use;
                        // CALLAZA_m_FORM_CLOSE_BeforeActionFALSE sets it back to null.
                        CALLAZA_p_CallerForm = this;
                        break;

                    case "CALLAZA_BSUBC":
                        // The localized text is the dialog's description. The picked folder goes
                        // to CALLAZA_ESUBC only when the dialog returns a non-empty path, so an
                        // empty result keeps the old value.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01");
                        pathFromBrowserDialog = CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialogWitPath(Environment.CurrentDirectory, callaza_i_sErrMsg);
                        if (pathFromBrowserDialog != "")
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESUBC", pathFromBrowserDialog);
                        }
                        break;

                    case "CALLAZA_BDIR":
                    case "CALLAZA_BDIRL":
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_02");
                        // The dialog starts at \\tsclient, the share through which a Remote
                        // Desktop session reaches the client's drives. The chosen folder is stored
                        // only when CALLAZA_m_TestEasyComm finds Easycomm.exe in it.
                        pathFromBrowserDialog = CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialogWitPath("\\\\tsclient", callaza_i_sErrMsg);
                        if (CALLAZA_m_TestEasyComm(pathFromBrowserDialog))
                        {
                            // The target field is derived from the button UID: CALLAZA_BDIR to
                            // CALLAZA_EDIR, and CALLAZA_BDIRL to CALLAZA_EDIRL.
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, pVal.ItemUID.Replace("CALLAZA_B", "CALLAZA_E"), pathFromBrowserDialog);
                        }
                        else
                        {
                            pathFromBrowserDialog = CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialogWitPath("\\\\tsclient", callaza_i_sErrMsg);
                        }                        
                        break;
                }
            }
            catch
            { }
            
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_LOST_FOCUS_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            // Both text checks only warn with message type 1. BubbleEvent stays true, so focus
            // still leaves the field and the text is kept as typed.
            BubbleEvent = true;
            try
            {
                string sHEAD = "";
                string sFOOT = "";
                string sEND = "";
                switch(pVal.ItemUID)
                {
                    case "CALLAZA_THEAD":

                        // An empty header gets its own message, and only a non-empty one is
                        // checked against the formatted length limit.
                        sHEAD = CALLAZA_p_Items["CALLAZA_THEAD"].CALLAZA_p_ValueConverted;
                        if (sHEAD.Length == 0)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LOST_FOCUS_BeforeActionFALSE_01");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        else
                        {
                            // The 254-character limit applies to the text after the module
                            // formatting done by CALLAZA_m_UpravHeadFootFM, not to the raw field.
                            if (CALLAZA_p_Bussiness.CALLAZA_m_UpravHeadFootFM(sHEAD).Length > 254)
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LOST_FOCUS_BeforeActionFALSE_02");
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                        break;

                    case "CALLAZA_TFOOT":
                    case "CALLAZA_EEND":

                        // Leaving either the footer or the end text checks both together, because
                        // their formatted lengths share one 254-character limit. For example, 200
                        // formatted footer characters plus 60 of end text gives 260 and a warning.
                        sFOOT = CALLAZA_p_Items["CALLAZA_TFOOT"].CALLAZA_p_ValueConverted;
                        sEND = CALLAZA_p_Items["CALLAZA_EEND"].CALLAZA_p_ValueConverted;

                        // An empty footer is reported on its own, and in that case the combined
                        // length is not checked.
                        if (sFOOT.Length == 0)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LOST_FOCUS_BeforeActionFALSE_03");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        else
                        {
                            if (CALLAZA_p_Bussiness.CALLAZA_m_UpravHeadFootFM(sFOOT).Length + CALLAZA_p_Bussiness.CALLAZA_m_UpravEndFM(sEND).Length > 254)
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LOST_FOCUS_BeforeActionFALSE_04");
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                        break;
                }
            }
            catch 
            { }

            // BubbleEvent is set to true above and no path changes it, so the base handler always
            // runs.
            if (BubbleEvent)
            {
                base.CALLAZA_m_LOST_FOCUS_BeforeActionFALSE(ref pVal, out BubbleEvent);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {                
                // An emptied account field is refilled at once with the company value from
                // CALLAZA_m_GetCompanyServicesInfo("LINKACT_3"), the same fallback used when pane
                // 5 is saved.
                if (pVal.ItemUID == "CALLAZA_EUCT")
                {
                    string uct = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUCT").ToString();                    
                    if (uct == "")
                    {
                        uct = CALLAZA_p_AddOn.CALLAZA_m_GetCompanyServicesInfo("LINKACT_3", null);
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUCT", uct);
                    }
                }
            }
            catch
            { }
            // The event is always allowed to continue; this override does not call the base
            // handler.
            BubbleEvent = true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            // Undoes the global form UID set in CALLAZA_m_LoadForm and the caller link set by
            // CALLAZA_FUCT, before the base close handling runs.
            CALLAZA_GlobalVars.callaza_FDREGPO_sForm = "";
            CALLAZA_p_CallerForm = null;
            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion        

        #region Metody do org.f.

        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            // Stores the form UID in a global while the form is open; the close handler clears it
            // again.
            CALLAZA_GlobalVars.callaza_FDREGPO_sForm = CALLAZA_p_SboForm.UniqueID;

            // Starts on pane 1 without touching callaza_i_iPaneClick, so showing pane 1 at load
            // does not count as opening it for the save.
            CALLAZA_p_SboForm.PaneLevel = 1;

            // predajne zobraz len ak su povolene predajne
            if (CALLAZA_p_AddOn.p_EnableBranches)
            {                
                CALLAZA_p_SboForm.Items.Item("CALLAZA_LPOB").Visible = true;
                CALLAZA_p_SboForm.Items.Item("CALLAZA_CPOB").Visible = true;
            }

            // The module is read only when the add-on is not in its no-module mode. Otherwise the
            // table is neither cleared nor filled and stays empty on a first load.
            if (!CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
            {
                // Cleared first because Hashtable.Add throws on an existing key. The keys are
                // added with empty values and the readers below fill them by reference; eKasa uses
                // 17, 155 and 0, the 2010 module 17, 157, 156, 155 and 0.
                callaza_i_htHodnotyFM.Clear();

                // For the eKasa variant the fields and labels that only the 2010 module fills are
                // hidden, and the CALLAZA_LDSE label gets a new caption.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EDSEZ").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EPDSE").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EPDZ").Visible = false;
                    ((SAPbouiCOM.StaticText)CALLAZA_p_SboForm.Items.Item("CALLAZA_LDSE").Specific).Caption = "Certifikát (autentifikačné údaje) platný do";
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LDSEZ").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LPDSE").Visible = false;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LPDZ").Visible = false;

                    callaza_i_htHodnotyFM.Add("17", "");
                    callaza_i_htHodnotyFM.Add("155", "");
                    callaza_i_htHodnotyFM.Add("0", "");
                }
                else
                {                    
                    callaza_i_htHodnotyFM.Add("17", "");
                    callaza_i_htHodnotyFM.Add("157", "");
                    callaza_i_htHodnotyFM.Add("156", "");
                    callaza_i_htHodnotyFM.Add("155", "");
                    callaza_i_htHodnotyFM.Add("0", "");
                }

                // Key count before the read. If a reader adds or removes keys the count changes
                // and an error message is shown, but loading goes on.
                int pocet = callaza_i_htHodnotyFM.Count;
                try
                {
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        // NTS reads the module directly. Any other type passes the
                        // terminal-services folder, an "se_" name built from the last register
                        // number (register 3 gives "se_3"), the polling interval and the attempt
                        // count.
                        if (CALLAZA_p_AddOn.CALLAZA_p_TypPrip == "NTS")
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_i_htHodnotyFM);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_i_htHodnotyFM, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "se_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                    else
                    {
                        if (CALLAZA_p_AddOn.CALLAZA_p_TypPrip == "NTS")
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_i_htHodnotyFM);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_i_htHodnotyFM, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "se_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                    
                    if (callaza_i_htHodnotyFM.Count != pocet)
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                    }
                }
                catch (Exception e)
                {
                    // A read failure is shown as message type 0, and loading continues with
                    // whatever values the table holds.
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, e.Message, 0, "", "", "");
                }
            }

            // There are two load paths: a normal open copies settings from the add-on, while an
            // open through a linked button takes them from the calling form and the loaded record.
            if (!CALLAZA_GlobalVars.callaza_FDPRG_bLinkedButton)
            {                
                // These copies of the add-on's settings are what later pane actions change; the
                // add-on itself changes only when CALLAZA_m_UpdatePokladnica saves.
                callaza_i_sTypPrip = CALLAZA_p_AddOn.CALLAZA_p_TypPrip;
                callaza_i_sPathToEasyComm = CALLAZA_p_AddOn.CALLAZA_p_PathToEasyComm;
                callaza_i_iTimeLoop = CALLAZA_p_AddOn.CALLAZA_p_TimeLoop;
                callaza_i_iAttemptNumber = CALLAZA_p_AddOn.CALLAZA_p_AttemptNumber;
                callaza_i_sSerCislo = CALLAZA_p_AddOn.CALLAZA_p_SerCislo;
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                callaza_i_sLCisPokl = CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;                
                
                // With either register number empty, no field is enabled, no combo or list is
                // prepared and no data is loaded.
                if (callaza_i_sFCisPokl != "" && callaza_i_sLCisPokl != "")
                {
                    // A register whose last number differs from the first is treated as
                    // subordinate. For example, first 1 and last 4 gives true, while first and
                    // last both 1 gives false.
                    callaza_i_bPodriadenaPokladna = (callaza_i_sFCisPokl == callaza_i_sLCisPokl) ? false : true;

                    // UIDs collected here are all enabled together at the end; anything not added
                    // keeps its current enabled state.
                    ArrayList AItemUIDs = new ArrayList();

                    // parametre FM
                    if (!CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                    {
                        // The three check boxes CALLAZA_HPUS, CALLAZA_HDPH and CALLAZA_HODB are
                        // open to every user, but only on a master register with the module
                        // active.
                        if (!callaza_i_bPodriadenaPokladna)
                        {
                            AItemUIDs.Add("CALLAZA_HPUS");
                            AItemUIDs.Add("CALLAZA_HDPH");
                            AItemUIDs.Add("CALLAZA_HODB");
                        }
                    }

                    // povoli zmenu vsetky parametre 
                    if (this.CALLAZA_p_SboCompany.UserName.ToUpper() == "MANAGER" || this.CALLAZA_p_SboCompany.UserName.ToUpper() == "SERVISPO")
                    {
                        if (!CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                        {
                            if (!callaza_i_bPodriadenaPokladna)
                            {
                                AItemUIDs.Add("CALLAZA_THEAD");
                                AItemUIDs.Add("CALLAZA_TFOOT");
                                AItemUIDs.Add("CALLAZA_EEND");
                                AItemUIDs.Add("CALLAZA_CITP");
                                AItemUIDs.Add("CALLAZA_BDIR");
                                AItemUIDs.Add("CALLAZA_EPCO");
                                AItemUIDs.Add("CALLAZA_EPPO");                                
                            }
                            else
                            {
                                // Among the module fields, a subordinate register may change only
                                // its own EasyComm folder button.
                                AItemUIDs.Add("CALLAZA_BDIRL");
                            }
                        }
                        
                        // Master register fields. A subordinate register gets only its own
                        // description field CALLAZA_EDSCL, in the else branch.
                        if (!callaza_i_bPodriadenaPokladna)
                        {
                            AItemUIDs.Add("CALLAZA_EDSC");
                            AItemUIDs.Add("CALLAZA_EPLOM");
                            AItemUIDs.Add("CALLAZA_CV0U");
                            AItemUIDs.Add("CALLAZA_CV1U");
                            AItemUIDs.Add("CALLAZA_CV2U");
                            AItemUIDs.Add("CALLAZA_CV3U");
                            AItemUIDs.Add("CALLAZA_CV4U");
                            AItemUIDs.Add("CALLAZA_CV5U");
                            AItemUIDs.Add("CALLAZA_CV0K");
                            AItemUIDs.Add("CALLAZA_CV1K");
                            AItemUIDs.Add("CALLAZA_CV2K");
                            AItemUIDs.Add("CALLAZA_CV3K");
                            AItemUIDs.Add("CALLAZA_CV4K");
                            AItemUIDs.Add("CALLAZA_CV5K");

                            // The six U combos are filled from template 5 and the six K combos
                            // from template 6.
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV0U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV1U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV2U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV3U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV4U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV5U").Specific), callaza_i_sSelectVV_OVTG, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV0K").Specific), callaza_i_sSelectVV_OVTG2, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV1K").Specific), callaza_i_sSelectVV_OVTG2, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV2K").Specific), callaza_i_sSelectVV_OVTG2, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV3K").Specific), callaza_i_sSelectVV_OVTG2, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV4K").Specific), callaza_i_sSelectVV_OVTG2, false);
                            CALLAZA_m_SetItemValidValuesDB(((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CV5K").Specific), callaza_i_sSelectVV_OVTG2, false);

                            AItemUIDs.Add("CALLAZA_EKP");
                            AItemUIDs.Add("CALLAZA_CDIA");
                            AItemUIDs.Add("CALLAZA_CSPEC");
                            AItemUIDs.Add("CALLAZA_HVYN");                            
                            AItemUIDs.Add("CALLAZA_HTEST");
                            AItemUIDs.Add("CALLAZA_HLOGO");                            
                            AItemUIDs.Add("CALLAZA_CSUB");
                            AItemUIDs.Add("CALLAZA_BSUBC");
                            AItemUIDs.Add("CALLAZA_HKAR");
                            AItemUIDs.Add("CALLAZA_HUDO");
                            AItemUIDs.Add("CALLAZA_HTSC");
                            AItemUIDs.Add("CALLAZA_HTSZ");
                            AItemUIDs.Add("CALLAZA_HTFT");                            
                            AItemUIDs.Add("CALLAZA_HZPDT");
                            AItemUIDs.Add("CALLAZA_HZPDX");
                            AItemUIDs.Add("CALLAZA_TZPPT");
                            AItemUIDs.Add("CALLAZA_HZPPX");
                            AItemUIDs.Add("CALLAZA_HLOG");
                            AItemUIDs.Add("CALLAZA_TPATA");
                            AItemUIDs.Add("CALLAZA_EUCT");
                            AItemUIDs.Add("CALLAZA_EUKA");
                            AItemUIDs.Add("CALLAZA_EUHV");
                            AItemUIDs.Add("CALLAZA_EUZA");
                            AItemUIDs.Add("CALLAZA_EUDP");
                            AItemUIDs.Add("CALLAZA_EUVV");
                            AItemUIDs.Add("CALLAZA_HAVV");
                            // CALLAZA_CDPS and CALLAZA_COPS get an extra "0"/"-" entry. The branch
                            // combo gets "-1"/"-", which the save reads back through
                            // CALLAZA_m_ParseInt for U_CALLAZA_POB when no branch is chosen.
                            AItemUIDs.Add("CALLAZA_CDPS");
                            ((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CDPS").Specific).ValidValues.Add("0", "-");
                            AItemUIDs.Add("CALLAZA_COPS");
                            ((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_COPS").Specific).ValidValues.Add("0", "-");

                            //predajna                          
                            AItemUIDs.Add("CALLAZA_CPOB");
                            ((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CPOB").Specific).ValidValues.Add("-1", "-");                            
                        }
                        else
                        {   
                    
                            AItemUIDs.Add("CALLAZA_EDSCL");                            
                        }
                        // Each list offers only postable G/L accounts. Its UID maps to the edit
                        // field by replacing "_CFL_" with "_E", for example CALLAZA_CFL_UCT to
                        // CALLAZA_EUCT, as the choose-from-list handler expects.
                        callaza_i_sboCFL_UCT = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUCT", "CALLAZA_CFL_UCT", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                        callaza_i_sboCFL_UKA = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUKA", "CALLAZA_CFL_UKA", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                        callaza_i_sboCFL_UHV = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUHV", "CALLAZA_CFL_UHV", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                        callaza_i_sboCFL_UZA = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUZA", "CALLAZA_CFL_UZA", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                        callaza_i_sboCFL_UDP = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUDP", "CALLAZA_CFL_UDP", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                        callaza_i_sboCFL_UVV = CALLAZA_m_SetCFL_Item(CALLAZA_p_SboForm, "CALLAZA_EUVV", "CALLAZA_CFL_UVV", "1", "AcctCode", SAPbouiCOM.BoConditionOperation.co_EQUAL, "Postable", "Y");
                    }
                    // Enabling happens once, after every branch above has added its UIDs.
                    CALLAZA_m_SwitchItemsEnable(AItemUIDs, true);

                    // nastav popis pole "dic" a naplna data z datasupply
                    CALLAZA_p_Items["CALLAZA_LDIC"].CALLAZA_p_SboStaticText.Caption = "DIČ";
                    // Fills the fields from the stored record and the module values; on the normal
                    // path this is the only data load.
                    CALLAZA_m_LoadFormStandard();
                }
            }
            else
            {
                // Nezobrazuj select na pokladnici
                CALLAZA_m_SwitchItemEnable("1", false);
                // With button "1" disabled just above, the linked view cannot be saved from this
                // form.
                CALLAZA_m_LoadFormLinkedButton();
                // The linked flag is reset right after use, so the next open takes the normal
                // path. callaza_glo_bZNP is set to true, which stops CALLAZA_m_UpdatePokladnica
                // from showing its second message.
                CALLAZA_GlobalVars.callaza_FDPRG_bLinkedButton = false;
                CALLAZA_GlobalVars.callaza_glo_bZNP = true;
            }
        }

        /// <summary>
        /// Naplni data z DataSupply ak je registracna pokladnica otvorena selectom
        /// </summary>
        private void CALLAZA_m_LoadFormStandard()
        {
            try
            {
                string query = "";
                if (CALLAZA_GlobalVars.callaza_glo_bZNP)
                {
                    query = callaza_i_sSelectRegPo.Replace("callaza_parameter", callaza_i_sLCisPokl);
                }
                else
                {
                    query = callaza_i_sSelectRegPo.Replace("callaza_parameter", callaza_i_sLCisPokl);
                }
                                  
                // A subordinate register shows its own number, description, client user and folder
                // fields, which stay hidden otherwise.
                if (callaza_i_bPodriadenaPokladna)
                {
                    CALLAZA_p_Items["CALLAZA_LOPKLL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EOPKLL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_LDSCL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EDSCL"].CALLAZA_p_SboItem.Visible = true;
                    
                    CALLAZA_p_Items["CALLAZA_LUSRCL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EUSRCL"].CALLAZA_p_SboItem.Visible = true;
                    
                    CALLAZA_p_Items["CALLAZA_LDIRL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EDIRL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_BDIRL"].CALLAZA_p_SboItem.Visible = true;
                }

                // naplni data z datasupply
                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(query);
                // The record is loaded and made current before the snapshot below, so the snapshot
                // holds the stored values rather than the module's.
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
                               
                CALLAZA_p_SboForm.PaneLevel = 1;

                // v ak je w mode uz by docasne hodnoty mali existovat
                bool bIsThisUpdate = (CALLAZA_p_SboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE);

                // Vytvori docasnu informaciu na porovnanie 
                ArrayList oDocData = new ArrayList();                
                // The stored date and size are captured before the module values overwrite the
                // fields. Comparing them afterwards shows whether the stored record differs from
                // the module.
                oDocData.Add(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE"));
                oDocData.Add(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKSD"));
                
                string[] aPamet;
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // The module reports two sizes in one string, separated by "/" for eKasa and
                    // by "," for the 2010 module. Both parts must exist, or indexing aPamet[1]
                    // throws and the exception is rethrown.
                    aPamet = callaza_i_htHodnotyFM["155"].ToString().ToLower().Trim().Split('/');
                }
                else
                {
                    aPamet = callaza_i_htHodnotyFM["155"].ToString().ToLower().Trim().Split(',');
                }
                
                // A "k" suffix multiplies by 1024 and an "m" by 1048576; for example "64k,32k"
                // gives 65536 and 32768. Without a suffix the multiplier stays 1, and lower-casing
                // first lets "K" and "M" work too.
                long dtl = 1; long dtp = 1;
                if (aPamet[0].IndexOf("k") > -1) { aPamet[0] = aPamet[0].Replace("k", ""); dtl = 1024; }
                if (aPamet[0].IndexOf("m") > -1) { aPamet[0] = aPamet[0].Replace("m", ""); dtl = (long)Math.Pow(1024, 2); }
                if (aPamet[1].IndexOf("k") > -1) { aPamet[1] = aPamet[1].Replace("k", ""); dtp = 1024; }
                if (aPamet[1].IndexOf("m") > -1) { aPamet[1] = aPamet[1].Replace("m", ""); dtp = (long)Math.Pow(1024, 2); }

                // Both module kinds fill CALLAZA_EDSE from key 17. The 2010 module also fills
                // CALLAZA_EPDSE and CALLAZA_EPDZ from keys 157 and 156, fields that
                // CALLAZA_m_LoadForm hides for eKasa.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE", callaza_i_htHodnotyFM["17"].ToString());
                }
                else
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE", callaza_i_htHodnotyFM["17"].ToString());
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDSE", callaza_i_htHodnotyFM["157"].ToString());
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDZ", callaza_i_htHodnotyFM["156"].ToString());
                }

                // CALLAZA_EKSD always receives the first size multiplied out to a plain number.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKSD", (long.Parse(aPamet[0]) * dtl).ToString());
                
                // For eKasa, CALLAZA_EVKSD gets the first size minus the second, so "2m/512k"
                // gives 2097152 - 524288 = 1572864. For the 2010 module it gets the second size as
                // it is.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVKSD", (((long.Parse(aPamet[0]) * dtl) - (long.Parse(aPamet[1]) * dtp))));
                }
                else
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVKSD", (long.Parse(aPamet[1]) * dtp));                    
                }
                
                // Any difference between the stored and module values marks the record as
                // modified, which keeps the form from being switched to OK mode below.
                if (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE").ToString() != oDocData[0].ToString())
                {
                    callaza_i_bModify = true;
                }

                if (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKSD").ToString() != oDocData[1].ToString())
                {
                    callaza_i_bModify = true;
                }

                // OK mode is set only when nothing differs and the form was not already in update
                // mode; a form already in update mode is left there.
                if (!callaza_i_bModify && !bIsThisUpdate)
                {
                    CALLAZA_m_ModeOk();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_LoadFormLinkedButton()
        {
            try
            {
                // kontroluje sa hlavne kvoli ZNP
                if (CALLAZA_p_CallerForm != null)
                {
                    // The caller's name decides where both register numbers come from.
                    // CALLAZA_FDPRG gives its CALLAZA_EOPKL field, CALLAZA_FDPRGM the add-on's
                    // number, and CALLAZA_FDDU or CALLAZA_FDMU the linked number for both. Any
                    // other caller, or none, leaves the numbers empty.
                    switch (CALLAZA_p_CallerForm.CALLAZA_p_FormName)
                    {
                        case "CALLAZA_FDPRG":
                            // Needs callaza_i_clsFDPRG, which the constructor sets only for a
                            // CALLAZA_FDPRG parent.
                            callaza_i_sFCisPokl = callaza_i_clsFDPRG.CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
                            callaza_i_sLCisPokl = CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton;
                            break;

                        case "CALLAZA_FDPRGM":
                            callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                            callaza_i_sLCisPokl = CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton;
                            break;

                        case "CALLAZA_FDDU":
                        case "CALLAZA_FDMU":
                            callaza_i_sFCisPokl = CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton;
                            callaza_i_sLCisPokl = CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton;
                            break;
                    }
                }              

                // Computed here because the normal-path computation was skipped. With both numbers
                // empty they are equal, so the register is treated as master.
                callaza_i_bPodriadenaPokladna = (callaza_i_sFCisPokl == callaza_i_sLCisPokl) ? false : true;
                if (callaza_i_bPodriadenaPokladna)
                {
                    CALLAZA_p_Items["CALLAZA_LOPKLL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EOPKLL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_LDSCL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EDSCL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_LUSRCL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EUSRCL"].CALLAZA_p_SboItem.Visible = true;                    
                    CALLAZA_p_Items["CALLAZA_LDIRL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_EDIRL"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_BDIRL"].CALLAZA_p_SboItem.Visible = true;
                }

                // On this path the record always comes from the last register number.
                string query = callaza_i_sSelectRegPo.Replace("callaza_parameter", callaza_i_sLCisPokl);

                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(query);
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
               
                CALLAZA_p_SboForm.PaneLevel = 1;

                // With module values present, both sizes are parsed with the same separator and
                // k/m rules as on the normal path, and CALLAZA_EVKSD takes the second size
                // unchanged.
                if (callaza_i_htHodnotyFM.Count > 0)
                {
                    string[] aPamet;
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        aPamet = callaza_i_htHodnotyFM["155"].ToString().ToLower().Trim().Split('/');
                    }
                    else
                    {
                        aPamet = callaza_i_htHodnotyFM["155"].ToString().ToLower().Trim().Split(',');
                    }
                    long dtl = 1; long dtp = 1;

                    if (aPamet[0].IndexOf("k") > -1) { aPamet[0] = aPamet[0].Replace("k", ""); dtl = 1024; }
                    if (aPamet[0].IndexOf("m") > -1) { aPamet[0] = aPamet[0].Replace("m", ""); dtl = (long)Math.Pow(1024, 2); }
                    if (aPamet[1].IndexOf("k") > -1) { aPamet[1] = aPamet[1].Replace("k", ""); dtp = 1024; }
                    if (aPamet[1].IndexOf("m") > -1) { aPamet[1] = aPamet[1].Replace("m", ""); dtp = (long)Math.Pow(1024, 2); }

                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE", callaza_i_htHodnotyFM["17"].ToString());
                    }
                    else
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE", callaza_i_htHodnotyFM["17"].ToString());
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDSE", callaza_i_htHodnotyFM["157"].ToString());
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDZ", callaza_i_htHodnotyFM["156"].ToString());
                    }
                    
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKSD", (long.Parse(aPamet[0]) * dtl).ToString());
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVKSD", (long.Parse(aPamet[1]) * dtp));
                }
                else
                {
                    // Without module values, CALLAZA_EPDSE comes from template 4 fed with the
                    // stored CALLAZA_EDSE value, and the two fields that need the module show "?".
                    query = callaza_i_sSelectDateDiff.Replace("callaza_parameter", CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE").ToString());
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDSE", CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(query));
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPDZ", "?");
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVKSD", "?");
                }

                // A linked view always ends in OK mode, whatever was loaded.
                CALLAZA_m_ModeOk();

                // The cached connection settings are taken from the loaded record's fields rather
                // than from the add-on, so later pane actions and browse buttons use the linked
                // register's values.
                callaza_i_sTypPrip = CALLAZA_p_Items["CALLAZA_CITP"].CALLAZA_p_ValueConverted;
                if (!callaza_i_bPodriadenaPokladna)
                {
                    // A master register's folder is in CALLAZA_EDIR, a subordinate register's in
                    // CALLAZA_EDIRL.
                    callaza_i_sPathToEasyComm = CALLAZA_p_Items["CALLAZA_EDIR"].CALLAZA_p_ValueConverted;
                }
                else
                {
                    callaza_i_sPathToEasyComm = CALLAZA_p_Items["CALLAZA_EDIRL"].CALLAZA_p_ValueConverted;
                }
                // An empty field means 0, which CALLAZA_m_TerminalServices later replaces with its
                // defaults.
                if (CALLAZA_p_Items["CALLAZA_EPCO"].CALLAZA_p_ValueConverted == "")
                {
                    callaza_i_iTimeLoop = 0;
                }
                else
                {
                    callaza_i_iTimeLoop = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EPCO"].CALLAZA_p_ValueConverted);
                }
                if (CALLAZA_p_Items["CALLAZA_EPPO"].CALLAZA_p_ValueConverted == "")
                {
                    callaza_i_iAttemptNumber = 0;
                }
                else
                {
                    callaza_i_iAttemptNumber = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EPPO"].CALLAZA_p_ValueConverted);
                }
                callaza_i_sSerCislo = CALLAZA_p_Items["CALLAZA_ESN"].CALLAZA_p_ValueConverted;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
           
        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_SetITP()
        {
            try
            {
                callaza_i_sTypPrip = CALLAZA_p_Items["CALLAZA_CITP"].CALLAZA_p_ValueConverted;
                // The combo value is stored before the switch, so any other value still replaces
                // the cached type; only NTS, TSL and TSR also reset fields.
                switch (callaza_i_sTypPrip)
                {
                    case "NTS":
                        CALLAZA_m_NonTerminalServices();
                        break;
                    case "TSL":
                    case "TSR":
                        CALLAZA_m_TerminalServices(callaza_i_sTypPrip);
                        break;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callaza_a_sType"></param>
        private void CALLAZA_m_TerminalServices(string callaza_a_sType)
        {
            try
            {
                callaza_i_sTypPrip = callaza_a_sType;
                // Freeze stops redraws while several fields change; Freeze(false) and Update() at
                // the end redraw once.
                CALLAZA_p_SboForm.Freeze(true);
                // On a master register, a polling field that parses to 0 gets a default, 500 for
                // the interval and 100 for the attempt count, and the default is written back to
                // its field.
                if (!callaza_i_bPodriadenaPokladna)
                {
                    callaza_i_iTimeLoop = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EPCO"].CALLAZA_p_ValueConverted);
                    if (callaza_i_iTimeLoop == 0)
                    {
                        callaza_i_iTimeLoop = 500;
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPCO", callaza_i_iTimeLoop.ToString());
                    }
                    callaza_i_iAttemptNumber = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EPPO"].CALLAZA_p_ValueConverted);
                    if (callaza_i_iAttemptNumber == 0)
                    {
                        callaza_i_iAttemptNumber = 100;
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPPO", callaza_i_iAttemptNumber.ToString());
                    }                
                    // A cached folder is shown as it is. Otherwise the add-on's default EasyComm
                    // folder is fetched, cached and shown.
                    if (callaza_i_sPathToEasyComm != "")
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDIR", callaza_i_sPathToEasyComm);
                    }
                    else
                    {
                        callaza_i_sPathToEasyComm = CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_GetFolderToEasyComm();
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDIR", callaza_i_sPathToEasyComm);
                    }
                }
                else                
                {
                      // A subordinate register writes its own EasyComm folder into CALLAZA_EDIRL
                      // instead of CALLAZA_EDIR.
                      if (callaza_i_sPathToEasyComm != "")
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDIRL", callaza_i_sPathToEasyComm);
                    }
                    else
                    {
                        callaza_i_sPathToEasyComm = CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_GetFolderToEasyComm();
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDIRL", callaza_i_sPathToEasyComm);
                    }
                }
                
                CALLAZA_p_SboForm.Freeze(false);
                CALLAZA_p_SboForm.Update();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_NonTerminalServices()
        {
            try
            {
                // Switching to NTS clears the folder and zeroes both counters in the cache and in
                // CALLAZA_EDIR, CALLAZA_EPCO and CALLAZA_EPPO, so a later save of pane 3 reads
                // these zeros.
                callaza_i_sTypPrip = "NTS";   
                callaza_i_sPathToEasyComm = "";
                callaza_i_iTimeLoop = 0;
                callaza_i_iAttemptNumber = 0;
                

                CALLAZA_p_SboForm.Freeze(true);                

                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDIR", callaza_i_sPathToEasyComm);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPCO", callaza_i_iTimeLoop.ToString());
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPPO", callaza_i_iAttemptNumber.ToString());
                                
                CALLAZA_p_SboForm.Freeze(false);
                CALLAZA_p_SboForm.Update();                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callaza_a_sPathToEasyComm"></param>
        /// <returns></returns>
        private bool CALLAZA_m_TestEasyComm(string callaza_a_sPathToEasyComm)
        {
            bool bCheck = false;
            try
            {
                // Only the presence of the file is tested. When it is missing a type 1 message is
                // shown and false is returned.
                if (File.Exists(callaza_a_sPathToEasyComm + "\\\\Easycomm.exe"))
                {
                    bCheck = true;
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestEasyComm_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return bCheck;
        }

        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_TestSuboru()
        {
            try
            {
                // Value "1" disables the file-path button. Any other value enables it, matching
                // CALLAZA_m_SetUpManazeraFM, where only "2" turns ESC export on.
                if (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CSUB").ToString() == "1")
                {
                    CALLAZA_m_SwitchItemEnable("CALLAZA_BSUBC", false);
                }
                else
                {
                    CALLAZA_m_SwitchItemEnable("CALLAZA_BSUBC", true);
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Zdvoji apostrofy v texte vkladanom do SQL retazca
        /// </summary>
        /// <param name="callaza_a_sValue"></param>
        /// <returns></returns>
        private static string CALLAZA_m_SqlText(string callaza_a_sValue)
        {
            // Null becomes an empty string and each apostrophe is doubled, so the value stays
            // inside its quoted SQL literal; for example a'b becomes a''b.
            return (callaza_a_sValue ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 
        /// </summary>
        private void CALLAZA_m_UpdatePokladnica()
        {
            try
            {
                #region Vypracovanie parametrov na zapis do databazy(formulara)
                                                   
                string dia = "", head = "", foot = "", end = "", kp = "", spec = "", logo = "";                
                string sSQLpata = "", sWhere_UPDATE = "", tsc = "", tsz = "", tft = "", dpc = "", dpcl = "";
                int pob;

                string sSQL = "";

                // If no register numbers are cached, they are read from the form's CALLAZA_EOPKL
                // and CALLAZA_EOPKLL fields.
                if (callaza_i_sFCisPokl == "") { callaza_i_sFCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL").ToString(); }
                if (callaza_i_sLCisPokl == "") { callaza_i_sLCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKLL").ToString(); }
                
                // Every UPDATE below is limited by this clause to one register row: the first
                // number on a master register, the last on a subordinate one.
                if (!callaza_i_bPodriadenaPokladna)
                {
                sWhere_UPDATE = " WHERE U_CALLAZA_OPKL=" + callaza_i_sFCisPokl;
                }
                else
                {
                    sWhere_UPDATE = " WHERE U_CALLAZA_OPKL=" + callaza_i_sLCisPokl;
                }
                #region blok pre pole Nazev(DSC)
                // The master description is also kept in a global. This name update runs on every
                // save, whichever panes were opened.
                CALLAZA_GlobalVars.callaza_FDREGPO_sDSC = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSC").ToString();                                
                // A subordinate register saves its own description field CALLAZA_EDSCL instead of
                // CALLAZA_EDSC.
                sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                if (callaza_i_bPodriadenaPokladna)
                {
                    sSQL = sSQL + "U_CALLAZA_DSC=N'" + CALLAZA_m_SqlText(CALLAZA_p_Items["CALLAZA_EDSCL"].CALLAZA_p_ValueConverted) + "'";
                }
                else
                {
                    sSQL = sSQL + "U_CALLAZA_DSC=N'" + CALLAZA_m_SqlText(CALLAZA_GlobalVars.callaza_FDREGPO_sDSC) + "'";
                }
                                
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                #endregion

                #region fiskalny modul FM
                // These values are read before the pane checks because CALLAZA_m_SetUpManazeraFM
                // and the add-on globals after the blocks need them even when their panes were not
                // opened.
                dia = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CDIA").ToString();
                spec = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CSPEC").ToString();                                
                logo = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HLOGO").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                CALLAZA_GlobalVars.callaza_FDREGPO_sSUB = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CSUB").ToString();
                CALLAZA_GlobalVars.callaza_FDREGPO_sSUBC = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESUBC").ToString();
                tsc = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HTSC").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                tsz = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HTSZ").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                tft = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HTFT").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                string dtd = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HZPDT").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                string dtx = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HZPDX").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                string dtt = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TZPPT").ToString();
                string dpt = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HZPPX").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                string fumat = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HLOG").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                sSQLpata = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TPATA").ToString();
                // Read here so the add-on's default branch is set at the end even when pane 5 was
                // not opened.
                pob = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CPOB").ToString());

                // Pane 1 block, master register only: CALLAZA_EPLOM, CALLAZA_EDSE, CALLAZA_EKSD
                // and the twelve CALLAZA_CV* combo values.
                if (callaza_i_iPaneClick[1] > -1 && !callaza_i_bPodriadenaPokladna)
                {
                    string nlom = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPLOM").ToString();
                    string dse = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDSE").ToString();
                    string ksd = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKSD").ToString();
                    string v0u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV0U").ToString();
                    string v1u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV1U").ToString();
                    string v2u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV2U").ToString();
                    string v3u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV3U").ToString();
                    string v4u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV4U").ToString();
                    string v5u = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV5U").ToString();
                    string v0k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV0K").ToString();
                    string v1k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV1K").ToString();
                    string v2k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV2K").ToString();
                    string v3k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV3K").ToString();
                    string v4k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV4K").ToString();
                    string v5k = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CV5K").ToString();

                    sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                    sSQL = sSQL + "U_CALLAZA_PLOM=N'" + CALLAZA_m_SqlText(nlom) + "',";
                    sSQL = sSQL + "U_CALLAZA_DSE=N'" + CALLAZA_m_SqlText(dse) + "',";
                    sSQL = sSQL + "U_CALLAZA_KSD='" + CALLAZA_m_SqlText(ksd) + "',";
                    sSQL = sSQL + "U_CALLAZA_V0U='" + CALLAZA_m_SqlText(v0u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V1U='" + CALLAZA_m_SqlText(v1u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V2U='" + CALLAZA_m_SqlText(v2u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V3U='" + CALLAZA_m_SqlText(v3u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V4U='" + CALLAZA_m_SqlText(v4u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V5U='" + CALLAZA_m_SqlText(v5u) + "',";
                    sSQL = sSQL + "U_CALLAZA_V0K='" + CALLAZA_m_SqlText(v0k) + "',";
                    sSQL = sSQL + "U_CALLAZA_V1K='" + CALLAZA_m_SqlText(v1k) + "',";
                    sSQL = sSQL + "U_CALLAZA_V2K='" + CALLAZA_m_SqlText(v2k) + "',";
                    sSQL = sSQL + "U_CALLAZA_V3K='" + CALLAZA_m_SqlText(v3k) + "',";
                    sSQL = sSQL + "U_CALLAZA_V4K='" + CALLAZA_m_SqlText(v4k) + "',";
                    sSQL = sSQL + "U_CALLAZA_V5K='" + CALLAZA_m_SqlText(v5k) + "'";                    
                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                }

                // Pane 2 block. The exception and test flags reach the add-on for any register,
                // but the database row is updated only for a master register.
                if (callaza_i_iPaneClick[2] > 0)
                {
                    string pus = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HPUS").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                    string dph = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HDPH").ToString().ToUpper() == "TRUE") ? "Y" : "N";
                    string odb = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HODB").ToString().ToUpper() == "TRUE") ? "Y" : "N";

                    head = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_THEAD").ToString();
                    foot = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TFOOT").ToString();
                    end = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EEND").ToString();
                    // The CALLAZA_EKP value is saved upper-cased.
                    kp = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EKP").ToString().ToUpper();
                    string vyn = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HVYN").ToString().ToUpper() == "TRUE") ? "Y" : "N";                    
                    string test = (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HTEST").ToString().ToUpper() == "TRUE") ? "Y" : "N";                    

                    // These add-on flags change at once, even if a later UPDATE in this save
                    // fails.
                    CALLAZA_p_AddOn.CALLAZA_p_Vynimka = (vyn == "Y");
                    CALLAZA_p_AddOn.CALLAZA_p_Test = (test == "Y");

                    if (!callaza_i_bPodriadenaPokladna)
                    {
                        sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                        sSQL = sSQL + "U_CALLAZA_DIA=N'" + CALLAZA_m_SqlText(dia) + "',";
                        sSQL = sSQL + "U_CALLAZA_SPEC=N'" + CALLAZA_m_SqlText(spec) + "',";
                        sSQL = sSQL + "U_CALLAZA_VYN=N'" + vyn + "',";
                        sSQL = sSQL + "U_CALLAZA_TEST=N'" + test + "',";
                        sSQL = sSQL + "U_CALLAZA_LOGO=N'" + logo + "',";
                        sSQL = sSQL + "U_CALLAZA_KP=N'" + CALLAZA_m_SqlText(kp) + "',";
                        sSQL = sSQL + "U_CALLAZA_PUS=N'" + pus + "',";
                        sSQL = sSQL + "U_CALLAZA_DPH=N'" + dph + "',";
                        sSQL = sSQL + "U_CALLAZA_ODB=N'" + odb + "',";
                        sSQL = sSQL + "U_CALLAZA_HEAD=N'" + CALLAZA_m_SqlText(head) + "',";
                        sSQL = sSQL + "U_CALLAZA_FOOT=N'" + CALLAZA_m_SqlText(foot) + "',";
                        sSQL = sSQL + "U_CALLAZA_END=N'" + CALLAZA_m_SqlText(end) + "'";
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                    }
                }
                // Pane 3 block. Empty counter fields count as "0", and the parsed values go to the
                // add-on first and are then written from there, so the row and the add-on hold the
                // same numbers.
                if (callaza_i_iPaneClick[3] > 0)
                {
                    dpc = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPCO").ToString();                    
                    dpcl = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPPO").ToString();
                    if (dpc == "") dpc = "0";
                    if (dpcl == "") dpcl = "0";
                    // The client user name is resolved for the cached connection type and saved
                    // for both master and subordinate registers.
                    string userClient = CALLAZA_p_AddOn.CALLAZA_m_GetClientName(callaza_i_sTypPrip);

                    CALLAZA_p_AddOn.CALLAZA_p_TimeLoop = CALLAZA_m_ParseInt(dpc);
                    CALLAZA_p_AddOn.CALLAZA_p_AttemptNumber = CALLAZA_m_ParseInt(dpcl); 


                    if (!callaza_i_bPodriadenaPokladna)
                    {
                        sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                        sSQL = sSQL + "U_CALLAZA_ITP=N'" + CALLAZA_m_SqlText(callaza_i_sTypPrip) + "',";
                        // The saved folder comes from CALLAZA_EDIR.
                        sSQL = sSQL + "U_CALLAZA_DIR=N'" + CALLAZA_m_SqlText(CALLAZA_p_Items["CALLAZA_EDIR"].CALLAZA_p_ValueConverted) + "',";
                        sSQL = sSQL + "U_CALLAZA_PCO=" + CALLAZA_p_AddOn.CALLAZA_p_TimeLoop.ToString() + ",";
                        sSQL = sSQL + "U_CALLAZA_PPO=" + CALLAZA_p_AddOn.CALLAZA_p_AttemptNumber.ToString() + ",";
                        sSQL = sSQL + "U_CALLAZA_SUB=N'" + CALLAZA_m_SqlText(CALLAZA_GlobalVars.callaza_FDREGPO_sSUB) + "',";
                        sSQL = sSQL + "U_CALLAZA_SUBC=N'" + CALLAZA_m_SqlText(CALLAZA_GlobalVars.callaza_FDREGPO_sSUBC) + "',";
                        sSQL = sSQL + "U_CALLAZA_USRC=N'" + CALLAZA_m_SqlText(userClient) + "'";
                    }
                    else
                    {
                        // A subordinate register saves only its own folder from CALLAZA_EDIRL and
                        // the client user.
                        sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                        sSQL = sSQL + "U_CALLAZA_DIR=N'" + CALLAZA_m_SqlText(CALLAZA_p_Items["CALLAZA_EDIRL"].CALLAZA_p_ValueConverted) + "',";
                        sSQL = sSQL + "U_CALLAZA_USRC=N'" + CALLAZA_m_SqlText(userClient) + "'";
                    }
                    
                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                }

                // Pane 4 block. The add-on card flag follows CALLAZA_HKAR, CALLAZA_p_ZatvorDodavku
                // is set to true on every save of this pane, and CALLAZA_HUDO's value is saved as
                // U_CALLAZA_UDO.
                if (callaza_i_iPaneClick[4] > 0)
                {
                    string kar = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HKAR").ToString().ToUpper() == "TRUE" ? "Y" : "N";
                    string udo = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HUDO").ToString().ToUpper() == "TRUE" ? "Y" : "N";

                    CALLAZA_p_AddOn.CALLAZA_p_PouziKartu = (kar == "Y");
                    CALLAZA_p_AddOn.CALLAZA_p_ZatvorDodavku = true;

                    if (!callaza_i_bPodriadenaPokladna)
                    {
                        sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                        sSQL = sSQL + "U_CALLAZA_KAR=N'" + kar + "',";
                        sSQL = sSQL + "U_CALLAZA_UDO=N'" + udo + "',";
                        sSQL = sSQL + "U_CALLAZA_TSC=N'" + tsc + "',";
                        sSQL = sSQL + "U_CALLAZA_TSZ=N'" + tsz + "',";
                        sSQL = sSQL + "U_CALLAZA_TFT=N'" + tft + "',";                        
                        sSQL = sSQL + "U_CALLAZA_ZPDT=N'" + dtd + "',";
                        sSQL = sSQL + "U_CALLAZA_ZPDX=N'" + dtx + "',";
                        sSQL = sSQL + "U_CALLAZA_ZPPT=N'" + CALLAZA_m_SqlText(dtt) + "',";                        
                        sSQL = sSQL + "U_CALLAZA_ZPPX=N'" + dpt + "', ";
                        // U_CALLAZA_PATA stores the raw text, while the add-on's CALLAZA_p_Pata
                        // gets the text passed through CALLAZA_m_FormatText below.
                        sSQL = sSQL + "U_CALLAZA_PATA=N'" + CALLAZA_m_SqlText(sSQLpata) + "',";
                        sSQL = sSQL + "U_CALLAZA_LOG=N'" + fumat + "' ";
                        
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                    }
                }
                             
                // Pane 5 block. The add-on's account properties are updated for any register, but
                // the row is written only for a master register.
                if (callaza_i_iPaneClick[5] > 0)
                {
                    string uct = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUCT").ToString();
                    string uka = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUKA").ToString();
                    string uhv = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUHV").ToString();
                    string uza = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUZA").ToString();
                    string udp = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUDP").ToString();
                    string uvv = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUVV").ToString();
                    string avv = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HAVV").ToString().ToUpper() == "TRUE" ? "Y" : "N";
                    string dps = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_CDPS").ToString();
                    string ops = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_COPS").ToString();

                    // An empty CALLAZA_EUCT is replaced by the company value for "LINKACT_3" only
                    // when it differs from the current add-on value.
                    if (uct != CALLAZA_p_AddOn.CALLAZA_p_UctKonPO)
                    {
                        if (uct == "")
                        {
                            uct = CALLAZA_p_AddOn.CALLAZA_m_GetCompanyServicesInfo("LINKACT_3", null);
                        }
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonPO = uct;
                    }
                    if (uka != CALLAZA_p_AddOn.CALLAZA_p_UctKonKA)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonKA = uka;
                    }
                    if (uhv != CALLAZA_p_AddOn.CALLAZA_p_UctKonHV)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonHV = uhv;
                    }
                    if (uza != CALLAZA_p_AddOn.CALLAZA_p_UctKonZA)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonZA = uza;
                    }
                    if (udp != CALLAZA_p_AddOn.CALLAZA_p_UctKonDP)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonDP = udp;
                    }
                    if (uvv != CALLAZA_p_AddOn.CALLAZA_p_UctKonVV)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonVV = uvv;
                    }

                    if (!callaza_i_bPodriadenaPokladna)
                    {
                        sSQL = "UPDATE [@CALLAZA_POPKL] SET ";
                        sSQL = sSQL + "U_CALLAZA_UCT=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonPO) + "',";
                        sSQL = sSQL + "U_CALLAZA_UKA=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonKA) + "',";
                        sSQL = sSQL + "U_CALLAZA_UHV=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonHV) + "',";
                        sSQL = sSQL + "U_CALLAZA_UZA=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonZA) + "',";
                        sSQL = sSQL + "U_CALLAZA_UDP=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonDP) + "',";
                        sSQL = sSQL + "U_CALLAZA_UVV=N'" + CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonVV) + "',";
                        sSQL = sSQL + "U_CALLAZA_AVV=N'" + avv + "',";
                        sSQL = sSQL + "U_CALLAZA_DPS=N'" + CALLAZA_m_SqlText(dps) + "',";
                        sSQL = sSQL + "U_CALLAZA_OPS=N'" + CALLAZA_m_SqlText(ops) + "',";
                        // U_CALLAZA_POB is a number taken from CALLAZA_m_ParseInt; the "-" branch
                        // choice carries the value -1.
                        sSQL = sSQL + "U_CALLAZA_POB=" + pob.ToString();
                        
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL + sWhere_UPDATE);
                    }
                } 
                #endregion
                #endregion

                // Nastav parametre FM managera 
                CALLAZA_m_SetUpManazeraFM(dia, CALLAZA_GlobalVars.callaza_FDREGPO_sSUB, CALLAZA_GlobalVars.callaza_FDREGPO_sSUBC, tsc, tsz, tft, logo);
                // nastav globalnu premennu pre ostatne registrcne pokladnice pata
                if (sSQLpata != "")
                {
                    // A non-empty footer text is formatted before it becomes the add-on's
                    // CALLAZA_p_Pata; an empty one clears that property.
                    sSQLpata = CALLAZA_p_Bussiness.CALLAZA_m_FormatText(sSQLpata);
                }
                CALLAZA_p_AddOn.CALLAZA_p_Pata = sSQLpata;
                // These add-on values and the default branch are set on every save, whichever
                // panes were opened.
                CALLAZA_p_AddOn.CALLAZA_p_SpecReg = spec;
                // nastav globalnu premennu pre ostatne registracne pokladnice default predajňa
                CALLAZA_p_AddOn.p_DefaultBranch = pob;

                // Reached only after every UPDATE succeeded; an exception above leaves the form in
                // update mode.
                CALLAZA_p_SboForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UpdatePokladnica_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                // Settings are reloaded for the first register number once the save is done.
                CALLAZA_p_Bussiness.CALLAZA_m_GetRPSettings(callaza_i_sFCisPokl);
                
                // The second message is skipped when callaza_glo_bZNP is set, which
                // CALLAZA_m_LoadForm does on a linked open.
                if (!CALLAZA_GlobalVars.callaza_glo_bZNP)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UpdatePokladnica_02");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK", "", "");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callaza_a_sDIA"></param>
        /// <param name="callaza_a_sSUB"></param>
        /// <param name="callaza_a_sSUBC"></param>
        /// <param name="callaza_a_sTSC"></param>
        /// <param name="callaza_a_sTSZ"></param>
        /// <param name="callaza_a_sTFT"></param>
        /// <param name="a_sLOGO"></param>
        private void CALLAZA_m_SetUpManazeraFM(string callaza_a_sDIA, string callaza_a_sSUB, string callaza_a_sSUBC,  string callaza_a_sTSC, string callaza_a_sTSZ, string callaza_a_sTFT, string a_sLOGO)
        {
            try
            {
                // The encoding name is matched case-insensitively, so "cp852" and "Nodiac" both
                // match. Any other value, including an empty one, sets KodovanieBlocku to an empty
                // string.
                switch (callaza_a_sDIA.ToUpper())
                {
                    case "CP852":
                        CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.KodovanieBlocku = "CP852";
                        break;

                    case "NODIAC":
                        CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.KodovanieBlocku = "NODIAC";
                        break;

                    default:
                        CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.KodovanieBlocku = "";
                        break;
                }

                // Only "1" and "2" change the export flag; any other value leaves ExportujEsc as
                // it was.
                if (callaza_a_sSUB == "1")
                {
                    CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.ExportujEsc = false;
                }
                else if (callaza_a_sSUB == "2")
                {
                    CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.ExportujEsc = true;
                }
                // The path is copied as given, and each flag becomes true only for "Y". ZapisFM is
                // switched on by every call.
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.CestaKSuboru = callaza_a_sSUBC;
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.TlacSercis = callaza_a_sTSC == "Y";
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.TlacSarze = callaza_a_sTSZ == "Y";
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.TlacFreeText = callaza_a_sTFT == "Y";
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.TlacLogo = a_sLOGO == "Y";
                CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.ZapisFM = true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }           

        #endregion
    }
}
#endregion
