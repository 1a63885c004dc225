/*
 * Manages one settings row in the user table CALLAZA_NAS on an SAP Business One form, together
 * with a login user name and its password. Loading runs query 1 from the form's SQL source file
 * and creates a new record when that query returns no rows. It then decrypts the stored password
 * from field CALLAZA_ERPT0 into a private field and shows asterisks in its place. Keystrokes in
 * the three password fields are collected into private buffers through the business layer, and the
 * password buttons compare these buffers with the decrypted password before saving. A new password
 * is stored encrypted in the settings row; with button CALLAZA_BRPTP it is first applied to the
 * database user, either by the business layer or by query 2, while the checkbox CALLAZA_HRPTIS
 * enables or disables the six password controls.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using SAPbouiCOM;
using CALLAZA.Base.Form;
using CALLAZA.Base.Record;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.AddOn;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Each override does its form-specific step first and then calls the matching base method, so
    /// base handling runs after this class's work.
    /// </summary>
    public class CALLAZA_FDNASX: CALLAZA_Form
    {
        /// <summary>
        /// Add-on passed to the constructor; the business layer and the message boxes are reached
        /// through it.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        
        /// <summary>
        /// Item UIDs: the checkbox, the user name field, the current-password field, the two
        /// new-password fields and the two password buttons.
        /// </summary>
        private const string callaza_cs_ITEM_HRPTIS = "CALLAZA_HRPTIS";
        private const string callaza_cs_ITEM_ERPTN = "CALLAZA_ERPTN";
        private const string callaza_cs_ITEM_ERPT0 = "CALLAZA_ERPT0";
        private const string callaza_cs_ITEM_ERPT1 = "CALLAZA_ERPT1";
        private const string callaza_cs_ITEM_ERPT2 = "CALLAZA_ERPT2";
        private const string callaza_cs_ITEM_BRPTP = "CALLAZA_BRPTP";
        private const string callaza_cs_ITEM_BRPTP1 = "CALLAZA_BRPTP1";
        
        /// <summary>
        /// Table name passed to record establish, update and delete.
        /// </summary>
        private string callaza_i_sUserTableName = "CALLAZA_NAS";
        
        /// <summary>
        /// Passed to each message box in this class and used to look up the localized error texts.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FDNASX";
        
        /// <summary>
        /// Holds the latest error text, filled either as an out value by business-layer calls or by
        /// a localized lookup, before it is shown.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;
        
        /// <summary>
        /// Decrypted stored password; the typed current password must match it, and it is replaced
        /// by the new password after a successful save.
        /// </summary>
        private string callaza_i_sRPT = ""; //Heslo zo SAP BD     
        /// <summary>
        /// Text typed into CALLAZA_ERPT0, CALLAZA_ERPT1 and CALLAZA_ERPT2, built keystroke by
        /// keystroke in CALLAZA_m_CitajHeslo; validation reads these buffers and not the fields.
        /// </summary>
        private string callaza_i_sRPT0 = ""; 
        private string callaza_i_sRPT1 = "";
        private string callaza_i_sRPT2 = "";
        
        /// <summary>
        /// Query texts loaded once in the constructor.
        /// </summary>
        private string callaza_i_sSelectNastavenia = "";
        private string callaza_i_sSelectAlterPassword = "";
        
        /// <summary>
        /// CALLAZA_FDNASX Constructor
        /// </summary>
        /// <param name="callaza_a_clsAddOn"></param>
        /// <param name="callaza_a_sFormName"></param>
        /// <param name="callaza_a_ParentObject"></param>
        public CALLAZA_FDNASX(CALLAZA_AddOn callaza_a_clsAddOn,string callaza_a_sFormName, object callaza_a_ParentObject):
            base(callaza_a_clsAddOn,callaza_a_sFormName,callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // Query 1 reads the settings row. Query 2 is the template for changing the login
            // password, filled in by CALLAZA_m_AktualizujHeslo.
            callaza_i_sSelectNastavenia = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(
                base.CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectAlterPassword = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(
                base.CALLAZA_p_SqlSourceFileName, 2);
        }
        
        /// <summary>
        /// CALLAZA addOn
        /// </summary>
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }
        
        /// <summary>
        /// CALLAZA Bussiness
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                // Read through the add-on on each access; the form keeps no reference of its own.
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }
        
        #region "override methods"

        /// <summary>
        /// Executes when the form is loaded
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // Data is loaded, decrypted and masked before the base load handling runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }
        
        /// <summary>
        /// Executes when the item's event is KEY_DOWN and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            // Only keystrokes in the three password fields are captured into buffers; every key
            // still reaches the base handler.
            switch (pVal.ItemUID)
            {
                case callaza_cs_ITEM_ERPT0:
                case callaza_cs_ITEM_ERPT1:
                case callaza_cs_ITEM_ERPT2:
                    CALLAZA_m_CitajHeslo(pVal);
                    break;
            }
            
            base.CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes when the item's event is COMBO_SELECT and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemChanged)
                {
                    // Flags the item as edited; if the UID has no entry in CALLAZA_p_Items, the
                    // exception is caught and the base handler still runs.
                    CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                }
            }
            catch
            {
            }
            
            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes then the item's event is VALIDATE and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemChanged)
                {
                    // Same marking as for combo selection, applied to edited fields.
                    CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                }
            }
            catch
            {
            }
            
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes when the item's event is ITEM_PRESSED and BeforeAction = TRUE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                switch (pVal.ItemUID)
                {
                    case callaza_cs_ITEM_HRPTIS:
                        // Marked as changed here so the checkbox is part of CALLAZA_p_ItemsChanged
                        // when the settings are updated.
                        CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                        break;
                    case "1":
                        // Item "1" saves the settings only in update mode; in any other mode the
                        // press goes straight to the base handler.
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        {
                            CALLAZA_m_AktualizujNastavenie();
                        }
                        break;
                        
                    case callaza_cs_ITEM_BRPTP:
                        // The password buttons work only in OK mode. Unsaved setting changes must
                        // be saved first, because the password update also writes
                        // CALLAZA_p_ItemsChanged.
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            // true: also change the database login password. Button CALLAZA_BRPTP1
                            // below passes false and only stores the new password in the settings.
                            CALLAZA_m_AktualizujHeslo(true);
                        }
                        else
                        {
                            // Message key _01 is shared with button CALLAZA_BRPTP1.
                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");	
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1,
                                                         CALLAZA_p_Bussiness.CALLAZA_p_MessageOK, "", "");
                        }
                        break;
                        
                    case callaza_cs_ITEM_BRPTP1:
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            CALLAZA_m_AktualizujHeslo(false);
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");	
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1,
                                                         CALLAZA_p_Bussiness.CALLAZA_p_MessageOK, "", "");
                        }
                        break;
                }
            }
            catch
            {
            }
            
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes when the item's event is ITEM_PRESSED and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Runs after the press has been processed and re-reads the checkbox value to
                // switch the password controls.
                if (pVal.ItemUID == callaza_cs_ITEM_HRPTIS)
                {
                    CALLAZA_m_HandleItems(pVal.ItemUID);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes when the item's event is FORM_CLOSE and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // The record created at load for an empty table is deleted on close while
                // CALLAZA_p_RecordOnlyEstablished reports it as only established.
                if (base.CALLAZA_p_FormDataProcess.CALLAZA_p_RecordOnlyEstablished)
                {
                    base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(callaza_i_sUserTableName, base.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);
                
                }
            }
            catch
            {
            }
            
            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        
        /// <summary>
        /// Executes when the item's event is GOT_FOCUS and BeforeAction = FALSE
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Items whose UID contains "CALLAZA_M" are never recorded as the focused item.
                if ((CALLAZA_p_Items.Count > 0)&&(pVal.ItemUID.IndexOf("CALLAZA_M") < 0))
                {
                    // Remembers the item for the base class; an unknown UID makes the lookup fail,
                    // and that failure is caught.
                    base.CALLAZA_p_FocusedItem = base.CALLAZA_p_Items[pVal.ItemUID];
                }
            }
            catch
            {
            }
            
            base.CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }       
         
        #endregion
        
        /// <summary>
        /// Loading: Nastavit DataBind
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // All six toolbar switches passed to the base are turned off.
                base.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);
                
                // Query 1 fills the data supply, and its row count decides between using row 0 and
                // creating a record.
                base.CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_i_sSelectNastavenia);
                
                if (base.CALLAZA_p_FormDataSupply.CALLAZA_p_RecordCount == 0)
                {
                    string callaza_l_sPrimaryKeyValue = ""; 
                    // Creates a new record in CALLAZA_NAS; its generated key becomes the primary
                    // key item's value, so later updates and the close handler address this
                    // record.
                    CALLAZA_RecordResult callaza_l_clsRecordResult = base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordEstablish(
                                                                          callaza_i_sUserTableName, out callaza_l_sPrimaryKeyValue, null, null);
                    
                    if (!callaza_l_clsRecordResult.CALLAZA_p_IsError)
                    {
                        base.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = callaza_l_sPrimaryKeyValue;
                    }
                    else
                    {
                        // On failure the error is shown and loading continues without a key value.
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,callaza_l_clsRecordResult.CALLAZA_p_ErrorDescription, 
                                                     1,"","","");
                    }
                }
                else
                {
                    // When a row exists, row 0 is copied into the form items.
                    base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
                }
                
                // After the refresh the field holds the stored encrypted value, which is decrypted
                // with the "G" argument into callaza_i_sRPT.
                callaza_i_sRPT = CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted; 
                callaza_i_sRPT = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", callaza_i_sRPT);
                // Buffers start empty on each load.
                callaza_i_sRPT0 = ""; 
                callaza_i_sRPT1 = "";
                callaza_i_sRPT2 = "";
              
                // With "Y" the current-password field is left empty, and all password controls are
                // disabled by the call to CALLAZA_m_HandleItems below.
                if (base.CALLAZA_p_Items[callaza_cs_ITEM_HRPTIS].CALLAZA_p_ValueConverted == "Y")
                {
                    base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "";  
                }
                else 
                {
                    // Masks the field with one asterisk per character of the decrypted password,
                    // e.g. a 6-character password shows "******"; the real value stays only in
                    // callaza_i_sRPT.
                    base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "".PadLeft(callaza_i_sRPT.Length,'*');  
                }
                
                // The two new-password fields start empty.
                base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT1].CALLAZA_p_ValueConverted = "";  
                base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT2].CALLAZA_p_ValueConverted = "";  
                
                // Enables or disables the password controls to match the checkbox value just
                // loaded.
                CALLAZA_m_HandleItems(callaza_cs_ITEM_HRPTIS);
                
                if (CALLAZA_p_SboForm.Selected != true)
                {
                    CALLAZA_p_SboForm.Select();    
                }
                
                // Ends the load in OK mode, which the two password buttons require.
                base.CALLAZA_m_ModeOk();
            }
            catch (Exception ex)
            {
            	throw ex;
            }
        }
        
        /// <summary>
        /// Aktualiuje nastavenie 
        /// </summary>
        private void CALLAZA_m_AktualizujNastavenie()
        {
            string callaza_l_sMessage = "";
            // The update goes ahead only when the base mandatory-item check passes; otherwise the
            // message from that check is shown.
            if (CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out callaza_l_sMessage))
            {
               // Passes the changed items with null additive values.
               CALLAZA_RecordResult callaza_l_clsRecordResult = CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(this.callaza_i_sUserTableName,
                                                       CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value, CALLAZA_p_ItemsChanged,null);
                
               // Reloads from the database before the items are refreshed from row 0, so the form
               // shows what was saved.
               base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
               base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
               
               // The reload puts the encrypted value back into the password field, so the buffers
               // are emptied and the fields masked again as on load.
               callaza_i_sRPT0 = ""; 
               callaza_i_sRPT1 = "";
               callaza_i_sRPT2 = "";
               if (base.CALLAZA_p_Items[callaza_cs_ITEM_HRPTIS].CALLAZA_p_ValueConverted == "Y")
               {
                   base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "";  
               }
               else 
               {
                   base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "".PadLeft(callaza_i_sRPT.Length,'*');  
               }
               base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT1].CALLAZA_p_ValueConverted = "";  
               base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT2].CALLAZA_p_ValueConverted = "";  
               
               // The error is shown only after the fields have been reset, so the form is masked
               // again even when the update failed.
               if (callaza_l_clsRecordResult.CALLAZA_p_IsError)
               {
                   CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,callaza_l_clsRecordResult.CALLAZA_p_ErrorDescription,1,"","","");
               }
            }
            else
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,callaza_l_sMessage,1,"","","");
            }
        }
        
        /// <summary>
        /// Validuje nastavenia
        /// </summary>
        /// <returns></returns>
        private bool CALLAZA_m_ValidateNastavenie()
        {
            // Runs three checks in order, and the first that fails shows its own message: the
            // current password matches, both new entries match, and the new password is not empty.
            bool callaza_l_bRetVal = true;
                  
            try
            {
                // Example: stored "abc" and typed "abc" pass; typed "ab" fails with message _01.
                callaza_l_bRetVal = callaza_l_bRetVal && (callaza_i_sRPT0 == callaza_i_sRPT);
                
                if (callaza_l_bRetVal)
                {
                    // Example: new "x1" with confirmation "x2" fails with message _02.
                    callaza_l_bRetVal = callaza_l_bRetVal && (callaza_i_sRPT2 == callaza_i_sRPT1);
                    
                    if (!callaza_l_bRetVal)
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ValidateNastavenie_02");         	
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1,"", "", "");    
                    }
                    else
                    {
                        // Two empty new buffers match each other, so this step rejects an empty
                        // new password with message _03.
                        callaza_l_bRetVal = callaza_l_bRetVal && (callaza_i_sRPT2 != "");

                        if (!callaza_l_bRetVal)
                        {
                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ValidateNastavenie_03");             	
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1,"", "", ""); 
                        }
                    }
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ValidateNastavenie_01");         	
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1,"", "", "");
                }
                    
                // Any failure clears all three buffers and masks CALLAZA_ERPT0 regardless of the
                // checkbox, so every field must be typed again.
                if (!callaza_l_bRetVal)
                {
                    callaza_i_sRPT0 = ""; 
                    callaza_i_sRPT1 = "";
                    callaza_i_sRPT2 = "";
                	
                    base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "".PadLeft(callaza_i_sRPT.Length,'*');
                    base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT1].CALLAZA_p_ValueConverted = "";  
                    base.CALLAZA_p_Items[callaza_cs_ITEM_ERPT2].CALLAZA_p_ValueConverted = "";  
                    
                    // Redraws the form so the reset values appear.
                    this.CALLAZA_p_SboForm.Update();
                }
            }
            catch (Exception ex)
            {
            	throw ex;
            }
                        
            return callaza_l_bRetVal;
        }

        /// <summary>
        /// Cita z klavesnice heslo
        /// </summary>
        /// <param name="pVal"></param>
        private void CALLAZA_m_CitajHeslo(SAPbouiCOM.ItemEvent pVal)
        {
            // Picks the buffer of the field that received the key.
            string callaza_l_sPOld = "";
                           
            //ziskaj aktualnu hodnotu
            switch (pVal.ItemUID)
            {
                case callaza_cs_ITEM_ERPT0:
                    callaza_l_sPOld = callaza_i_sRPT0; 
                    break;
                case callaza_cs_ITEM_ERPT1:
                    callaza_l_sPOld = callaza_i_sRPT1; 
                    break;
                case callaza_cs_ITEM_ERPT2:
                    callaza_l_sPOld = callaza_i_sRPT2;  
                    break;
            }
                                                
            // The business layer receives the key, its modifiers and the form item, and returns
            // the updated buffer through the ref argument, which is then written back to the same
            // buffer.
            CALLAZA_p_Bussiness.CALLAZA_m_CitajHeslo(pVal.CharPressed, pVal.Modifiers, CALLAZA_p_Items[pVal.ItemUID], ref callaza_l_sPOld);
                       
            //nastav hodnoty
            switch (pVal.ItemUID)
            {
                case callaza_cs_ITEM_ERPT0:
                    callaza_i_sRPT0 = callaza_l_sPOld; 
                    break;
                case callaza_cs_ITEM_ERPT1:
                    callaza_i_sRPT1 = callaza_l_sPOld; 
                    break;
                case callaza_cs_ITEM_ERPT2:
                    callaza_i_sRPT2 = callaza_l_sPOld;  
                    break;
            }
        }

        /// <summary>
        /// Zmenit heslo
        /// </summary>
        /// <param name="callaza_a_bAlterPassword">Ak je true, tak sa zmeni heslo aj v DB</param>
        private void CALLAZA_m_AktualizujHeslo(bool callaza_a_bAlterPassword)
        {
            // The user name is taken from CALLAZA_ERPTN; an empty name stops the change with
            // message _02 before any validation.
            string callaza_l_sUser = CALLAZA_p_Items[callaza_cs_ITEM_ERPTN].CALLAZA_p_Value;
            
            if (callaza_l_sUser != "")
            {
            	// A failed validation has already shown its message and reset the buffers, so
            	// nothing more happens here.
            	if (CALLAZA_m_ValidateNastavenie())
                {
            		bool callaza_l_bUpdate = false;
            		
                	//aktualizuj heslo aj na DB
                	if (callaza_a_bAlterPassword)
                	{   	
                    	// Called with the user name and the new password; its return value picks
                    	// the path, and callaza_i_sErrMsg receives its error text.
                    	int callaza_l_iRetValue = CALLAZA_p_Bussiness.CALLAZA_m_CreateDbUser(callaza_l_sUser, callaza_i_sRPT2, out callaza_i_sErrMsg);
                        
                    	// Example: a result of 100 or more saves directly without query 2; 0 to 99
                    	// runs query 2; -1 shows the returned error; below -1 saves nothing and
                    	// shows no message.
                    	if (callaza_l_iRetValue >= 100)
                    	{
                        	callaza_l_bUpdate = true;
                    	}
                    	else if (callaza_l_iRetValue > -1)
                    	{
                        	// The placeholders callaza_parameter1 and callaza_parameter2 in query
                        	// 2 receive the user name and the new password, with each single quote
                        	// doubled as inside an SQL string literal.
                        	string callaza_l_sSQL = callaza_i_sSelectAlterPassword.Replace("callaza_parameter1",callaza_l_sUser.Replace("'", "''"));
                            callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter2",callaza_i_sRPT2.Replace("'", "''"));    
                          
                            if(CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSQL, out callaza_i_sErrMsg))
                            {
                                callaza_l_bUpdate = true;
                            }
                            else
                            {
                            	callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_AktualizujHeslo_01");
                            	
                            	// When query 2 fails, the user is asked, and a dialog result of 1
                            	// still saves the new password in the settings.
                            	callaza_l_bUpdate = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg,
                            	                1, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                            }
                    	}
                        else if (callaza_l_iRetValue == -1)
                    	{
                        	// A result of -1 leaves callaza_l_bUpdate false, so the settings row
                        	// is not changed.
                        	CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg,1, "", "", "");
                    	}
                	}
                    else 
                    {
                    	// With false the database user is not touched and only the settings row
                    	// changes.
                    	callaza_l_bUpdate = true;
                    }
                    
                    // The new password is stored encrypted, with the "G" argument, in column
                    // U_CALLAZA_RPTP through an additive value rather than through a form item.
                    if (callaza_l_bUpdate)
                    {
                        //heslo sa musi zakodovat lebo do BD sa nemoze ulozit v cistom tvare
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_RPTP", this.callaza_i_sUserTableName, "U_CALLAZA_RPTP", 
                        					CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", callaza_i_sRPT2));
                        
                        // This update sends the changed items together with the additive value.
                        CALLAZA_RecordResult callaza_l_clsRecordResult = CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(this.callaza_i_sUserTableName, 
                        													CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value, CALLAZA_p_ItemsChanged, CALLAZA_p_AdditiveValues);
                
                		// Cleared at once so the encrypted value is not carried into later uses of
                		// CALLAZA_p_AdditiveValues.
                		CALLAZA_p_AdditiveValues.Clear();
                
                		//refreshni DataSupply
                		CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
                		CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
                		
                        // On error the buffers and the reference password keep their previous
                        // values.
                        if (callaza_l_clsRecordResult.CALLAZA_p_IsError)
                        {
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                        }
                        else
                        {
                            // Only after a successful save does the new password become the
                            // reference compared in CALLAZA_m_ValidateNastavenie. The typed
                            // buffers are then emptied.
                            callaza_i_sRPT = callaza_i_sRPT2;
                            callaza_i_sRPT0 = ""; 
                            callaza_i_sRPT1 = "";
                            callaza_i_sRPT2 = "";
                	
                            // Example: a new password "secret1" is shown as seven asterisks.
                            CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "".PadLeft(callaza_i_sRPT.Length,'*');
                            CALLAZA_p_Items[callaza_cs_ITEM_ERPT1].CALLAZA_p_ValueConverted = "";  
                            CALLAZA_p_Items[callaza_cs_ITEM_ERPT2].CALLAZA_p_ValueConverted = "";  
                        }
                    }
                }
            }
            else
            {
            	// Message for an empty user name.
            	callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_AktualizujHeslo_02");
            	
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
            }
        }
        
        /// <summary>
        /// Aktualizuje Zobrazenie podla checkboxu CALLAZA_HRPTIS
        /// </summary>
        /// <param name="callaza_a_sItemUID"></param>
        private void CALLAZA_m_HandleItems(string callaza_a_sItemUID)
        {
            try
            {
                if (callaza_a_sItemUID == callaza_cs_ITEM_HRPTIS)
                {
                    // These six controls are switched together.
                    System.Collections.ArrayList callaza_l_alVisibleItems = new System.Collections.ArrayList();

                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_ERPTN);
                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_ERPT0);
                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_ERPT1);
                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_ERPT2);
                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_BRPTP1);
                    callaza_l_alVisibleItems.Add(callaza_cs_ITEM_BRPTP);

                    // "Y" disables them, and any other value enables them.
                    if (CALLAZA_p_Items[callaza_a_sItemUID].CALLAZA_p_ValueConverted == "Y")
                    {
                        base.CALLAZA_m_SwitchItemsEnable(callaza_l_alVisibleItems, false);
                    }
                    else
                    {
                        base.CALLAZA_m_SwitchItemsEnable(callaza_l_alVisibleItems, true);
                        // Masks the current-password field again when the controls are enabled,
                        // because a load with "Y" leaves it empty.
                        CALLAZA_p_Items[callaza_cs_ITEM_ERPT0].CALLAZA_p_ValueConverted = "".PadLeft(callaza_i_sRPT.Length,'*');  
                    }
                }
            }
            catch(Exception ex)
            {
                // Adds the form name and method to the message; only the original exception's
                // message is carried over.
                throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_HandleItems :: " + ex.Message);
            }
        }
    }
}
