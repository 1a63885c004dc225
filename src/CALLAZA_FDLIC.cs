/*
 * Runs an add-on's licence dialog on an SBO form. At load it fills read-only fields with company,
 * version, installation, system and hardware-key data and the current licence period. It also
 * fills a module matrix from an SQL select, after swapping the select's table placeholder for the
 * module table. The browse button opens a file dialog on a separate STA thread, and picking a file
 * puts the form into update mode. Pressing item "1" in update mode with an existing file parses
 * the licence file, hashes company data into a key, stores and verifies the key, then registers
 * the licensed modules and reloads the matrix. Module rows can be toggled and saved in OK mode,
 * and resizes lay items out around a position recorded at the first resize.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using System.Threading;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.Hash;


namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDLIC : CALLAZA_Form
    {
        /// <summary>
        /// Set once in the constructor; CALLAZA_p_AddOn and CALLAZA_p_Bussiness both read through
        /// it.
        /// </summary>
        private readonly CALLAZA_AddOn callaza_i_clsAddOn;
        private readonly string callaza_i_sFormName = "CALLAZA_FDLIC";
        /// <summary>
        /// Shared buffer for the last localized message text; each method overwrites it just before
        /// showing a message box.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;
        private string callaza_i_sDFLVer = "";
        /// <summary>
        /// Filled as an out parameter by CALLAZA_m_ParseLicenceDFL in CALLAZA_m_RegistryLicenceKey
        /// and read afterwards by CALLAZA_m_RegistryModuls, so it holds the module rows from the
        /// last successful parse.
        /// </summary>
        private DataRow[] callaza_i_drcLicM;
        /// <summary>
        /// Assigned in CALLAZA_m_LoadForm only when the add-on has modules; the matrix click, the
        /// module save and the module registration read it.
        /// </summary>
        private CALLAZA_Matrix callaza_i_clsMatrix;
        /// <summary>
        /// Written by the worker thread in CALLAZA_m_ThreadSetFile and read by the close handler on
        /// the form's event side.
        /// </summary>
        private bool callaza_i_bThread;
        /// <summary>
        /// False until the first resize event has stored the CALLAZA_LLF label's Top and Left in
        /// callaza_i_htResize under the keys CALLAZA_LLF_T and CALLAZA_LLF_L; later resizes put the
        /// label back at those values.
        /// </summary>
        private bool callaza_i_bResize;
        private Hashtable callaza_i_htResize = new Hashtable();
        /// <summary>
        /// Select template with its callaza_parameter placeholder still in place; every use
        /// replaces into a new string, so the template stays reusable for the next reload.
        /// </summary>
        private string callaza_i_sSelectModuls = "";

        public CALLAZA_FDLIC(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            // Read once per form instance from entry 1 of the SQL source file; both the initial
            // matrix fill and the reload after module registration reuse it.
            callaza_i_sSelectModuls = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }


        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        /// <summary>
        /// Fills this form's fields and matrix before passing the event on to the base class.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            bool callaza_l_bFreeze = false;
            try
            {
                // The form is frozen only on this path, and callaza_l_bFreeze records that, so the
                // finally unfreezes only when this call froze it.
                if (callaza_i_bResize)
                {
                    CALLAZA_p_SboForm.Freeze(true);
                    callaza_l_bFreeze = true;
                    // The stored values are boxed ints from the Hashtable, hence the casts.
                    // Everything else in this branch is placed relative to this label.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Top = (int)callaza_i_htResize["CALLAZA_LLF_T"];
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Left = (int)callaza_i_htResize["CALLAZA_LLF_L"];

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ELF").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Top;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ELF").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Left + CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Width;
                    // The licence-file row is label, edit box, then button. The edit box takes the
                    // width left over minus 10. Example: ClientWidth 600, label width 100 at Left
                    // 5, button width 30 gives edit width 470 at Left 105, so the button lands at
                    // Left 575 and ends at 605, 5 past ClientWidth.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ELF").Width = CALLAZA_p_SboForm.ClientWidth - CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Width - CALLAZA_p_SboForm.Items.Item("CALLAZA_BLF").Width - 10;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BLF").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Top;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BLF").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_ELF").Left + CALLAZA_p_SboForm.Items.Item("CALLAZA_ELF").Width;

                    // Label L3 sits 5 px inside rectangle R3. The LOD, LDO and LICO labels stack
                    // 15 px apart below it, and their edit boxes share each label's Top, with EDO
                    // and EICO aligned to EOD's Left.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_R3").Top + 5;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_R3").Left + 5;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Top + 15;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Left;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LDO").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Top + 15;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LDO").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Left;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LICO").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LDO").Top + 15;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LICO").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_L3").Left;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EOD").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Top;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EOD").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Left + CALLAZA_p_SboForm.Items.Item("CALLAZA_LOD").Width;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EDO").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LDO").Top;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EDO").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_EOD").Left;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EICO").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LICO").Top;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EICO").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_EOD").Left;

                    // R4 frames the module matrix: 20 px above it, 5 px to the left, height plus
                    // 25 (5 px below) and width plus 10 (5 px each side). Caption L4 is then
                    // placed 5 px inside R4's corner.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_MMOD").Top - 20;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_MMOD").Left - 5;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Height = CALLAZA_p_SboForm.Items.Item("CALLAZA_MMOD").Height + 25;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Width = CALLAZA_p_SboForm.Items.Item("CALLAZA_MMOD").Width + 10;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_L4").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Top + 5;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_L4").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_R4").Left + 5;
                }
                else
                {
                    // Hashtable.Add throws on a duplicate key, but callaza_i_bResize is set right
                    // after, so this branch runs only once.
                    callaza_i_htResize.Add("CALLAZA_LLF_T", CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Top);
                    callaza_i_htResize.Add("CALLAZA_LLF_L", CALLAZA_p_SboForm.Items.Item("CALLAZA_LLF").Left);
                    callaza_i_bResize = true;
                }
            }
            catch { }
            finally
            {
                if (callaza_l_bFreeze) CALLAZA_p_SboForm.Freeze(false);
            }
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Routes a press by item UID. The licence request and module save act only in OK mode.
        /// Registration through item "1" acts only in update mode, which CALLAZA_m_ThreadSetFile
        /// sets after a file is picked, and only when CALLAZA_m_TestFile passes.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_BLF":
                        // Returns at once, because the file dialog runs on its own thread.
                        CALLAZA_m_SetFile();
                        break;
                    case "CALLAZA_BLR":
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            CALLAZA_m_LicenceRequest(CALLAZA_p_SboForm);
                        }
                        break;
                    case "CALLAZA_BMOD":
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            CALLAZA_m_ActiveModuls();
                        }
                        break;
                    case "1":
                        if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE && CALLAZA_m_TestFile())
                        {
                            CALLAZA_m_RegistryLicenceKey();
                        }
                        break;
                    case "CALLAZA_MMOD":
                        // Clicks below the last filled row are ignored, so CALLAZA_m_SelectOne
                        // only gets existing row indexes.
                        if (pVal.Row <= callaza_i_clsMatrix.CALLAZA_m_RowsCount())
                        {
                            if (pVal.ColUID == "CALLAZA_ENBL")
                            {
                                CALLAZA_m_SelectOne(pVal.Row);
                            }
                        }
                        break;
                }
            }
            catch { }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// While the file-dialog thread runs, BubbleEvent is set false, which cancels the close and
        /// skips the base handler; otherwise closing proceeds through the base class.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (callaza_i_bThread)
                {
                    BubbleEvent = false;
                }
            }
            catch { }
            if (BubbleEvent)
            {
                base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // All six toolbar icons are switched off for this form.
                CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);
                bool callaza_l_bCompanyLicenceTest = false;
                bool callaza_l_bCompanyLicenceActive = false;
                CALLAZA_p_Items["CALLAZA_EPAR"].CALLAZA_p_Value = CALLAZA_p_Bussiness.CALLAZA_m_GetAssemblyAttribute("Company");
                CALLAZA_p_Items["CALLAZA_EAD"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_AddOnName;
                // The licence key file value comes back from the add-on along with two out flags
                // that this method keeps only in locals.
                CALLAZA_p_Items["CALLAZA_ELIC"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_m_GetLicenceKeyFile(out callaza_l_bCompanyLicenceTest, out callaza_l_bCompanyLicenceActive);
                CALLAZA_p_Items["CALLAZA_EVAD"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_AddOnVersion;
                CALLAZA_p_Items["CALLAZA_EVDB"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_CompanyFileVersion;
                CALLAZA_p_Items["CALLAZA_EVSP"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_CompanySPFileVersion;
                CALLAZA_p_Items["CALLAZA_EVOB"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_CompanyOBFileVersion;
                CALLAZA_p_Items["CALLAZA_EVCL"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionCur;
                CALLAZA_p_Items["CALLAZA_ECI"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_SBOInstallationNumber;
                CALLAZA_p_Items["CALLAZA_ECS"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_SBOSystemNumber;
                CALLAZA_p_Items["CALLAZA_EHWK"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_SBOHardwareKeyNumber;
                CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceFrom;
                CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceTo;
                CALLAZA_p_Items["CALLAZA_EICO"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceICO;

                // The modules button is usable only when the add-on has at least one module;
                // otherwise the matrix is neither bound nor filled.
                CALLAZA_p_Items["CALLAZA_BMOD"].CALLAZA_p_SboItem.Enabled = CALLAZA_p_AddOn.CALLAZA_p_Moduls.Count > 0;
                if (CALLAZA_p_AddOn.CALLAZA_p_Moduls.Count > 0)
                {
                    CALLAZA_p_Items["CALLAZA_BMOD"].CALLAZA_p_SboItem.Enabled = true;
                    callaza_i_clsMatrix = CALLAZA_p_Matrixes["CALLAZA_MMOD"];
                    // The select comes from the SQL source file. Its callaza_parameter placeholder
                    // is replaced with the module table name before the query runs.
                    string callaza_l_sSelectModuls = callaza_i_sSelectModuls.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_TableMODUL);
                    // Fills matrix CALLAZA_MMOD on this form from the result of the prepared
                    // select.
                    CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MMOD", callaza_l_sSelectModuls);
                }
                if (CALLAZA_p_AddOn.CALLAZA_p_CompanyCLTestOK)
                {
                    CALLAZA_p_Items["CALLAZA_EVCL"].CALLAZA_p_SboItem.BackColor = -1;
                }
            }
            catch (Exception ex)
            {
                // Load errors are rethrown to the caller rather than shown here.
                throw ex;
            }
        }

        /// <summary>
        /// Runs CALLAZA_m_ThreadSetFile on a new thread. The apartment state is set to STA before
        /// Start, because it can't be changed once the thread is running.
        /// </summary>
        private void CALLAZA_m_SetFile()
        {
            try
            {
                Thread callaza_l_clsTread = new Thread(new ThreadStart(CALLAZA_m_ThreadSetFile));
                callaza_l_clsTread.SetApartmentState(ApartmentState.STA);
                callaza_l_clsTread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This runs on a worker thread. While it runs, callaza_i_bThread stays true, and the close
        /// handler uses it to refuse closing the form. The finally block always clears the flag,
        /// even when the dialog throws.
        /// </summary>
        private void CALLAZA_m_ThreadSetFile()
        {
            try
            {
                callaza_i_bThread = true;
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SetFile_01");
                // An empty return means no file was chosen; the edit box and form mode then stay
                // as they were.
                string callaza_l_sFileName = CALLAZA_p_AddOn.CALLAZA_m_OpenFileDialog(CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath, callaza_i_sErrMsg, "DFL");
                if (callaza_l_sFileName != "")
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ELF", callaza_l_sFileName);
                    // Update mode is what later lets a press on item "1" start the registration.
                    CALLAZA_m_ModeUpdate();
                }
                // Sent whether or not a file was chosen.
                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.SendKeys("{END}");
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box on the worker thread instead of propagating,
                // because nothing would catch them there.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CALLAZA_m_ThreadSetFile :: " + ex.Message, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel);
            }
            finally
            {
                callaza_i_bThread = false;
            }
        }

        /// <summary>
        /// Returns false, with a localized message, when the licence-file field is empty or names a
        /// file that does not exist. It returns true otherwise, and also when an exception occurs,
        /// because the return value starts as true and the catch only shows the error.
        /// </summary>
        private bool CALLAZA_m_TestFile()
        {
            bool callaza_l_bReturnValue = true;
            try
            {
                string callaza_l_sFileName = CALLAZA_p_Items["CALLAZA_ELF"].CALLAZA_p_Value;
                if (callaza_l_sFileName == string.Empty)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestFile_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK");
                    callaza_l_bReturnValue = false;
                }
                else if (!File.Exists(callaza_l_sFileName))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestFile_02");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK");
                    callaza_l_bReturnValue = false;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sFormName + " :: TestFile:: " + ex.Message, 1, "OK");
            }
            return callaza_l_bReturnValue;
        }

        /// <summary>
        /// Does nothing further when CALLAZA_m_ParseLicenceDFL fails. On success it backs up the
        /// old licence, derives and stores a key, then branches on verification, and refreshes the
        /// menu after either outcome.
        /// </summary>
        private void CALLAZA_m_RegistryLicenceKey()
        {
            // Loads the current SBO licence data before the file is parsed against it.
            CALLAZA_p_AddOn.CALLAZA_m_GetSboLicence(false);
            if (CALLAZA_p_AddOn.CALLAZA_m_ParseLicenceDFL(CALLAZA_p_Items["CALLAZA_ELF"].CALLAZA_p_Value, CALLAZA_p_SboForm, out callaza_i_sDFLVer, out callaza_i_drcLicM))
            {
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_BackupOldLicence();
                // The hash key bytes are the first character of the add-on code, then the add-on
                // name, then its second character. Example: code "AB" with name "X" gives "AXB".
                // The add-on code needs at least two characters, or Substring throws.
                byte[] callaza_l_arrKey = Encoding.ASCII.GetBytes(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode.Substring(0, 1) + CALLAZA_p_AddOn.CALLAZA_p_AddOnName + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode.Substring(1, 1));
                // The fields are joined with no separators in a fixed order, so changing the order
                // or adding a field changes every computed key.
                string callaza_l_sCompanyData = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceFrom + CALLAZA_p_AddOn.CALLAZA_p_DFLicenceTo + CALLAZA_p_AddOn.CALLAZA_p_SBOInstallationNumber +
                                            CALLAZA_p_AddOn.CALLAZA_p_SBOSystemNumber + CALLAZA_p_AddOn.CALLAZA_p_SBOHardwareKeyNumber + CALLAZA_p_AddOn.CALLAZA_p_DFLicenceACOD + CALLAZA_p_AddOn.CALLAZA_p_DFLicenceICO;
                // The hash is computed from the values that CALLAZA_m_ParseLicenceDFL has just set
                // on the add-on, so it must stay after the parse.
                string callaza_l_sLicKey = new CALLAZA_Hashing(callaza_l_arrKey, Encoding.ASCII).CALLAZA_m_ComputeHash(callaza_l_sCompanyData);
                // The computed key is stored before verification, and CALLAZA_m_VerifyLicences
                // runs against it. The second store, CALLAZA_m_RegistryLicenceKeyDB, happens only
                // when verification passes.
                CALLAZA_p_AddOn.CALLAZA_m_RegistryLicenceKeyDB2(callaza_l_sLicKey);
                if (CALLAZA_p_AddOn.CALLAZA_m_VerifyLicences())
                {
                    CALLAZA_p_AddOn.CALLAZA_m_RegistryLicenceKeyDB();
                    // Modules are registered only after verification passes. The text it returns
                    // is shown after the success message, and only when it is not empty.
                    string callaza_l_sMRegMsg = CALLAZA_m_RegistryModuls();
                    CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceFrom;
                    CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceTo;
                    CALLAZA_p_Items["CALLAZA_EICO"].CALLAZA_p_Value = CALLAZA_p_AddOn.CALLAZA_p_DFLicenceICO;
                    // Demo mode is switched off when verification passes and on when it fails
                    // (CALLAZA_m_UseDemoSettingT in the else branch).
                    CALLAZA_p_AddOn.CALLAZA_m_UseDemoSettingF();
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_RegistryLicenceKey_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                    if (callaza_l_sMRegMsg != "") CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_sMRegMsg);
                }
                else
                {
                    CALLAZA_p_AddOn.CALLAZA_m_UseDemoSettingT();
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_RegistryLicenceKey_02");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                }
                CALLAZA_p_AddOn.CALLAZA_m_RefreshMenu();
            }
        }

        /// <summary>
        /// Opens the CALLAZA_FDLICR form with this form as its parent, but only when the company
        /// ICO is filled in; otherwise it shows a localized message.
        /// </summary>
        private void CALLAZA_m_LicenceRequest(SAPbouiCOM.Form callaza_a_sParentForm)
        {
            if (CALLAZA_p_AddOn.CALLAZA_p_CompanyICO != "")
            {
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDLICR", this, true);
            }
            else
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LicenceRequest_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
            }
        }

        /// <summary>
        /// Toggles a row's ENBL cell, except for rows whose REG cell is "Y", which get their
        /// current value written back unchanged. Example: REG "N" and ENBL "Y" gives "N"; REG "N"
        /// and any other ENBL value gives "Y". The freeze is always undone in the finally.
        /// </summary>
        private void CALLAZA_m_SelectOne(int callaza_a_iRow)
        {
            CALLAZA_p_SboForm.Freeze(true);
            try
            {
                string callaza_l_sReg = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_REG", callaza_a_iRow);
                string callaza_l_sEnbl = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_ENBL", callaza_a_iRow);
                string callaza_l_sEnblR = (callaza_l_sEnbl == "Y") ? "N" : "Y";
                if (callaza_l_sReg == "Y")
                {
                    callaza_i_clsMatrix.CALLAZA_m_SetCellValue("CALLAZA_ENBL", callaza_a_iRow, callaza_l_sEnbl);
                }
                else
                {
                    callaza_i_clsMatrix.CALLAZA_m_SetCellValue("CALLAZA_ENBL", callaza_a_iRow, callaza_l_sEnblR);
                }
            }
            finally
            {
                CALLAZA_p_SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Sends each matrix row, from 1 to the row count, to the business layer as a list of code,
        /// subcode and enabled flag. The same ArrayList is cleared and refilled before each call.
        /// The confirmation message and menu refresh happen only when there was at least one row.
        /// </summary>
        private void CALLAZA_m_ActiveModuls()
        {
            try
            {
                ArrayList callaza_l_alModul = new ArrayList();
                int callaza_l_iRows = callaza_i_clsMatrix.CALLAZA_m_RowsCount();
                for (int callaza_l_iLoop = 1; callaza_l_iLoop <= callaza_l_iRows; callaza_l_iLoop++)
                {
                    string callaza_l_sCode = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_CODE", callaza_l_iLoop);
                    string callaza_l_sSCode = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_SCODE", callaza_l_iLoop);
                    string callaza_l_sEnbl = callaza_i_clsMatrix.CALLAZA_m_GetCellValue("CALLAZA_ENBL", callaza_l_iLoop);
                    callaza_l_alModul.Clear();
                    callaza_l_alModul.Add(callaza_l_sCode);
                    callaza_l_alModul.Add(callaza_l_sSCode);
                    callaza_l_alModul.Add(callaza_l_sEnbl);
                    CALLAZA_p_Bussiness.CALLAZA_m_ActiveModuls(callaza_l_alModul);
                }
                if (callaza_l_iRows > 0)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ActiveModuls_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg);
                    CALLAZA_p_AddOn.CALLAZA_m_RefreshMenu();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes every module row from the last licence parse (columns code, subcode and reg)
        /// through the business layer, then clears and refills the matrix with the same select used
        /// at load. It returns the localized confirmation, or an empty string when there were no
        /// rows, so the caller shows no second message.
        /// </summary>
        private string CALLAZA_m_RegistryModuls()
        {
            string callaza_l_sMRegMsg = "";
            CALLAZA_p_SboForm.Freeze(true);
            try
            {
                // With no parsed module rows, nothing is written and the matrix keeps its
                // contents, though the form is still frozen and unfrozen.
                if (callaza_i_drcLicM != null && callaza_i_drcLicM.Length > 0)
                {
                    ArrayList callaza_l_alModulLic = new ArrayList();
                    foreach (DataRow callaza_l_drcRow in callaza_i_drcLicM)
                    {
                        callaza_l_alModulLic.Clear();
                        callaza_l_alModulLic.Add(callaza_l_drcRow["code"]);
                        callaza_l_alModulLic.Add(callaza_l_drcRow["subcode"]);
                        callaza_l_alModulLic.Add(callaza_l_drcRow["reg"]);
                        CALLAZA_p_Bussiness.CALLAZA_m_RegistryModuls(callaza_l_alModulLic);
                    }
                    callaza_i_clsMatrix.CALLAZA_m_Clear();
                    string callaza_l_sSelectModuls = callaza_i_sSelectModuls.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_TableMODUL);
                    CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MMOD", callaza_l_sSelectModuls);
                    CALLAZA_p_AddOn.CALLAZA_m_RefreshMenu();
                    callaza_l_sMRegMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_RegistryModuls_01");
                    // The %par1% marker in the localized text becomes a line break.
                    callaza_l_sMRegMsg = callaza_l_sMRegMsg.Replace("%par1%", "\r\n");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CALLAZA_p_SboForm.Freeze(false);
            }
            return callaza_l_sMRegMsg;
        }
    }
}
