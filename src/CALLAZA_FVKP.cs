/*
 * Drives a dialog whose behaviour is set by the menu code of its CALLAZA_SAPMENU parent. In
 * CALLAZA_RP_PaskaVytv mode it shows pane 2 and keeps button 3 disabled until the date item
 * validates. On the press it asks a fiscal module object to create a control tape copy for that
 * date. In any other mode it shows pane 1, and button 3 just closes the form. A separate STA
 * thread can run a file dialog that fills CALLAZA_ENAZ, and a shared flag stops the form from
 * closing while that thread is open.
 */
using System;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Dialog whose behaviour depends on the menu code of the parent SAP menu entry. In
    /// CALLAZA_RP_PaskaVytv mode it creates a copy of the fiscal printer's control tape for one
    /// date.
    /// </summary>
    public class CALLAZA_FVKP : Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn = null;

        #region Variables
        // -- Global -- //
        private string callaza_i_sFormName = "CALLAZA_FVKP";
        private string callaza_i_sErrMsg = String.Empty;
        /// <summary>
        /// True only while the file-dialog thread runs. It is set on that worker thread and read by
        /// the close handler on the SAP event thread.
        /// </summary>
        private bool callaza_i_bThread = false;
        // -- Local -- //
        private string callaza_i_sPromptDir = "";
        /// <summary>
        /// Menu code of the parent menu entry, or empty. It picks the pane at load and decides
        /// whether button 3 makes a tape copy.
        /// </summary>
        private string callaza_i_sMode = "";
        private string callaza_i_sSelectDir = "";
        private CALLAZA_SAPMENU callaza_i_clsSAPMENU = null;
        #endregion        

        #region Properties
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        #endregion

        #region Constructors
        public CALLAZA_FVKP(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            // The mode is taken only from a CALLAZA_SAPMENU parent. With any other parent, or
            // none, the mode stays empty, OK only closes the form, and no tape copy is made.
            if (callaza_a_ParentObject != null)
            {
                // The full type name must match exactly, so a parent class derived from
                // CALLAZA_SAPMENU would not set the mode.
                if (this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_SAPMENU")
                {
                    callaza_i_clsSAPMENU = (CALLAZA_SAPMENU)callaza_a_ParentObject;
                    callaza_i_sMode = callaza_i_clsSAPMENU.CALLAZA_p_KodCiselnika;
                }
            }

            callaza_i_sSelectDir = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
        }
        #endregion

        #region Events
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }
        /// <summary>
        /// Runs after SAP has handled the press. The empty catch swallows an exception from the
        /// tape copy, so the form then stays open and the base handler still runs.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemUID == "3")
                {
                    bool bSuccess = true;
                    // Outside this mode bSuccess stays true, and OK only closes the dialog.
                    if (callaza_i_sMode == "CALLAZA_RP_PaskaVytv")
                    {
                        bSuccess = CALLAZA_m_VytvorKopiuKontrolnejPasky();
                    }
                    /*Ak je vsetko v poriadku,
                    zatvorime okno*/
                    if (bSuccess)
                    { this.CALLAZA_p_SboForm.Close(); }
                }
            }
            catch { }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// Button 3 is enabled once the date passes validation and is never disabled again. A date
        /// cleared later therefore reaches the tape method, which returns false and leaves the form
        /// open.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemUID == "CALLAZA_EDAT")
                {
                    if (pVal.ActionSuccess)
                    { this.CALLAZA_p_SboForm.Items.Item("3").Enabled = true; }
                }
            }
            catch { }
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// Refusing the close while the file-dialog thread is open keeps alive the form that thread
        /// writes the chosen path into.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (callaza_i_bThread == true)
                { BubbleEvent = false; }
            }
            catch { }
            if (BubbleEvent)
            {
                base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// Must run after the constructor has set the mode. Button 3 starts disabled in both panes
        /// and is enabled only by a successful validation of the date item.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            if (callaza_i_sMode == "CALLAZA_RP_PaskaVytv")
            {
                this.CALLAZA_p_SboForm.PaneLevel = 2;
            }
            else
            {
                this.CALLAZA_p_SboForm.PaneLevel = 1;
            }
            this.CALLAZA_p_SboForm.Items.Item("3").Enabled = false;
        }

        /// <summary>
        /// Returns false only when the date is empty. Otherwise it returns true once the module
        /// call returns; that call's result is not read, so true means only that nothing was
        /// thrown. Exceptions go up to the press handler.
        /// </summary>
        private bool CALLAZA_m_VytvorKopiuKontrolnejPasky()
        {
            bool bSuccess = false;
            try
            {
                string sDate = this.CALLAZA_p_Items["CALLAZA_EDAT"].CALLAZA_p_ValueConverted;
                if (sDate != "")
                {
                    // The add-on's version flag picks the module object. Every call gets "SD_"
                    // plus the add-on's register code as its first argument, for example SD_01 for
                    // register 01, and the date text as the item holds it.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        // In a terminal-services session the _TS call is used, which also takes a
                        // path, a time loop and an attempt count from the add-on.
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VytvorKopiuKP("SD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDate); }
                        else
                        { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VytvorKopiuKP_TS("SD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDate, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS()); }
                    }
                    else
                    {
                        // Same session choice as above, for the 2010 module object.
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VytvorKopiuKP("SD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDate); }
                        else
                        { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VytvorKopiuKP_TS("SD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, sDate, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS()); }
                    }
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bSuccess;
        }

        /// <summary>
        /// Runs the file dialog on a new thread set to STA, the apartment Windows common dialogs
        /// need, so the SAP event thread is not blocked while the dialog is open.
        /// </summary>
        private void CALLAZA_m_SetFile()
        {
            try
            {
                System.Threading.Thread CALLAZA_SetFile = new System.Threading.Thread(CALLAZA_m_ThreadSetFile);
                CALLAZA_SetFile.SetApartmentState(System.Threading.ApartmentState.STA);
                CALLAZA_SetFile.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Raises the close-blocking flag first and lowers it in finally, so the flag is cleared
        /// even when the dialog or the item write fails. The dialog gets the prompt folder and the
        /// "TX" code, and the chosen path goes into CALLAZA_ENAZ. The END key then moves the caret
        /// to the end of that text.
        /// </summary>
        private void CALLAZA_m_ThreadSetFile()
        {
            try
            {
                callaza_i_bThread = true;
                string sFilepath = CALLAZA_p_AddOn.CALLAZA_m_OpenFileDialog(callaza_i_sPromptDir, callaza_i_sErrMsg, "TX");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ENAZ", sFilepath);
                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.SendKeys("{END}");
            }
            catch (Exception ex)
            {
                // Errors are reported here because an exception left unhandled on a worker thread
                // ends the process rather than reaching the form's handlers.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CALLAZA_m_ThreadSetFile :: " + ex.Message, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                callaza_i_bThread = false;
            }
        }

        #endregion
    }
}
