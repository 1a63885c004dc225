/*
 * Imports a code list from a user-chosen XML file into the company database and shows progress on
 * an SAP Business One form. CALLAZA_BC opens a file dialog on its own STA thread and writes the
 * chosen path into CALLAZA_EC. The first press of button "3" validates that path, binds the
 * progress fields and starts an import thread. That thread deletes the existing code list tables,
 * inserts the new ones, processes user-defined fields, updates the version record, runs the
 * default setup procedure and registers modules. The two thread flags block closing while work
 * runs. The delete step must run first because it sets the schema path that the insert step reads.
 */
using System;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.CodeListSql;
using CALLAZA.Base.Other;
using CALLAZA.Base.PublData;
using CALLAZA.Base.PublFunctions;
using CALLAZA.Base.StoredProcs;
using CALLAZA.Base.Record;
using CALLAZA.Base.UdfProcessor;
using CALLAZA.Base.ProgressBar;
using CALLAZA.Base.ExceptionMessage;
using CALLAZA.Base.Form;
using CALLAZA.Base;
using SAPbouiCOM;
using System.Collections;
using System.IO;
using System.Threading;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Form class whose overridden base-form event hooks drive the file selection, the import and
    /// the close handling described above.
    /// </summary>
    public class CALLAZA_FDIC : CALLAZA_Form
    {
        #region CLASS VARIABLES

        /// <summary>
        /// Used as the key for localized message lookup and as the form name passed to every
        /// message box.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FDIC";
        /// <summary>
        /// Scratch holder for the most recent localized message; both the UI thread and the worker
        /// threads overwrite it.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Saved original position of CALLAZA_LC under the keys "CALLAZA_LC_T" and "CALLAZA_LC_L",
        /// filled by the first resize event.
        /// </summary>
        private Hashtable callaza_i_htResize = new Hashtable();
        /// <summary>
        /// Stays false until the first resize has stored the positions in callaza_i_htResize.
        /// </summary>
        private bool callaza_i_bResize;
        /// <summary>
        /// Full path of the XML code list, copied from CALLAZA_EC by CALLAZA_m_TestFile and read
        /// later by the import thread.
        /// </summary>
        private string callaza_i_sCodeListPathAndNameXML = "";
        /// <summary>
        /// Schema path for the code list; empty until CALLAZA_m_DeleteCodeList sets it, after which
        /// CALLAZA_m_FillCodeList passes it to the importer.
        /// </summary>
        private string callaza_i_sCodeListPathAndNameXSD = "";
        /// <summary>
        /// Created in CALLAZA_m_FormLoadEvent and bound to CALLAZA_ESPR; the import reset and
        /// CALLAZA_m_OnInserting both assume it exists.
        /// </summary>
        private CALLAZA_ProgressBar callaza_loc_clsProgressBar;
        /// <summary>
        /// Name of the table last written to the log by a progress handler.
        /// </summary>
        private string callaza_i_sCurrentTable = "";
        /// <summary>
        /// Row count, as text, of the table last written to the log.
        /// </summary>
        private string callaza_i_sCurrentTableRowsCount = "";
        /// <summary>
        /// Progress-bar sign count at the last UI update, used to skip updates until the bar
        /// visibly grows; reset to 0 at the start of each fill.
        /// </summary>
        private long callaza_i_lCountOfLastDrawingSigns = 0;
        /// <summary>
        /// Cached edit-field handles, null until CALLAZA_m_SetItems binds them; both progress
        /// handlers write through these, so binding must happen before the import thread starts.
        /// </summary>
        private SAPbouiCOM.EditText callaza_FDIC_sboENT;
        private SAPbouiCOM.EditText callaza_FDIC_sboEPR;
        private SAPbouiCOM.EditText callaza_FDIC_sboEAR;
        private SAPbouiCOM.EditText callaza_FDIC_sboECPZ;
        private SAPbouiCOM.EditText callaza_FDIC_sboEAPZ;
        private SAPbouiCOM.EditText callaza_FDIC_sboTPS;
        /// <summary>
        /// True while the file dialog thread runs.
        /// </summary>
        private bool callaza_i_bThread;
        /// <summary>
        /// True from just before the import thread starts until its finally block; it blocks
        /// closing and makes button "3" do nothing.
        /// </summary>
        private bool callaza_i_bImportThread;
        /// <summary>
        /// True until a file passes validation; it decides whether button "3" starts the import or
        /// closes the form.
        /// </summary>
        private bool callaza_i_bFirstTime = true;
        /// <summary>
        /// Language selection query with its placeholder already substituted; the importer receives
        /// it through CALLAZA_p_SelectVERLanguage.
        /// </summary>
        private string callaza_i_sSelectNastavenieJazyka = "";

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Stores the add-on and prepares the language query once, so every import on this form
        /// instance reuses it.
        /// </summary>
        public CALLAZA_FDIC(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            //Výber nastavení jazyka
            callaza_i_sSelectNastavenieJazyka = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            // The query text from the SQL source file contains the token "callaza_parameter1",
            // which is replaced by the add-on code before use.
            callaza_i_sSelectNastavenieJazyka = callaza_i_sSelectNastavenieJazyka.Replace("callaza_parameter1", callaza_i_clsAddOn.CALLAZA_p_AddOnCode);
        }

        #endregion

        #region PROPERTIES

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Shortcut to the add-on's business layer, which this form uses for item values, stored
        /// procedures and module registration.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return callaza_i_clsAddOn.CALLAZA_p_Bussiness; }
        }
        #endregion

        #region EVENTS

        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            bool callaza_loc_bFreeze = false;

            try
            {
                // The first resize event only records the original position of CALLAZA_LC; every
                // later resize lays out the row from those saved values. Hashtable.Add throws on a
                // duplicate key, so the recording branch must run only once, which the flag
                // ensures.
                if (callaza_i_bResize)
                {
                    // Freezing stops the form repainting after each item move; the finally block
                    // unfreezes only when this branch froze it.
                    CALLAZA_p_SboForm.Freeze(true);
                    callaza_loc_bFreeze = true;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Top = (int)callaza_i_htResize["CALLAZA_LC_T"];
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Left = (int)callaza_i_htResize["CALLAZA_LC_L"];

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EC").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Top;
                    // CALLAZA_EC starts at the right edge of CALLAZA_LC and takes the width left
                    // over. For example, ClientWidth 500, LC width 80 and BC width 30 give an EC
                    // width of 500 - 80 - 30 - 10 = 380.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EC").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Left + CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Width;
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_EC").Width = CALLAZA_p_SboForm.ClientWidth - CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Width - CALLAZA_p_SboForm.Items.Item("CALLAZA_BC").Width - 10;

                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BC").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Top;
                    // CALLAZA_BC follows the right edge of CALLAZA_EC, so the label, field and
                    // button stay in one row whatever the form width.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BC").Left = CALLAZA_p_SboForm.Items.Item("CALLAZA_EC").Left + CALLAZA_p_SboForm.Items.Item("CALLAZA_EC").Width;

                    // The progress field is kept 15 pixels below CALLAZA_LASS.
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_ESPR").Top = CALLAZA_p_SboForm.Items.Item("CALLAZA_LASS").Top + 15;
                }
                else
                {
                    callaza_i_htResize.Add("CALLAZA_LC_T", CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Top);
                    callaza_i_htResize.Add("CALLAZA_LC_L", CALLAZA_p_SboForm.Items.Item("CALLAZA_LC").Left);

                    callaza_i_bResize = true;
                }
            }
            catch {}
            finally
            {
                if (callaza_loc_bFreeze) { CALLAZA_p_SboForm.Freeze(false); }
            }

            // The base handler runs after the layout even when the layout fails, because the catch
            // above discards the exception.
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                switch (pVal.ItemUID)
                {
                    case ("CALLAZA_BC"):
                        // Returns at once; the dialog runs on its own thread and fills CALLAZA_EC
                        // later.
                        CALLAZA_m_SetFile();
                        break;
                    case ("3"):
                        // The same button starts the import the first time and only closes the
                        // form afterwards; CALLAZA_m_RestoreTextBoxes clears the first-time flag
                        // and renames the button to OK.
                        if (callaza_i_bFirstTime)
                        {
                            // If validation fails, the first-time flag stays set, so the next
                            // press tries the import again.
                            CALLAZA_m_ImportCodeList();
                        }
                        else if (!callaza_i_bImportThread)
                        {
                            CALLAZA_p_SboForm.Close();
                        }
                        break;
                }
            }
            catch {}

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;

            try
            {
                // Closing is blocked while the file dialog thread or the import thread is
                // running.
                if (callaza_i_bThread || callaza_i_bImportThread) { BubbleEvent = false; }
            }
            catch { }

            // The base close handling runs only when closing is allowed, so a blocked close stops
            // here.
            if (BubbleEvent) { base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent); }
        }

        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The progress bar must exist before any import, since the import resets it and the
            // insert handler updates it.
            callaza_loc_clsProgressBar = new CALLAZA_ProgressBar(CALLAZA_p_SboForm, "CALLAZA_ESPR");
            base.CALLAZA_m_FormLoadEvent();
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Starts the file dialog thread in single-threaded apartment mode, which Windows common
        /// dialogs require.
        /// </summary>
        private void CALLAZA_m_SetFile()
        {
            try
            {
                Thread callaza_loc_clsThread = new Thread(CALLAZA_m_ThreadSetFile);
                callaza_loc_clsThread.SetApartmentState(ApartmentState.STA);
                callaza_loc_clsThread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs on the dialog thread. It sets callaza_i_bThread, shows the dialog in the code list
        /// directory with a localized title and the "XML" filter, then writes the result into
        /// CALLAZA_EC and sends an END keystroke to the application.
        /// </summary>
        private void CALLAZA_m_ThreadSetFile()
        {
            try
            {
                callaza_i_bThread = true;

                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SetFile_01");
                string callaza_loc_sFile = CALLAZA_p_AddOn.CALLAZA_m_OpenFileDialog(CALLAZA_p_AddOn.CALLAZA_p_CodeListDirectoryPath, callaza_i_sErrMsg, "XML");

                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EC", callaza_loc_sFile);
                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.SendKeys("{END}");
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CALLAZA_m_ThreadSetFile :: " + ex.Message, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                // Cleared in finally so that the form can be closed again even when the dialog
                // throws.
                callaza_i_bThread = false;
            }
        }

        /// <summary>
        /// Validates the path, binds the edit fields, clears the log, renames button "3", refreshes
        /// the form and resets the progress bar. It then starts the import thread and returns
        /// without waiting for it.
        /// </summary>
        private void CALLAZA_m_ImportCodeList()
        {
            try
            {
                if (CALLAZA_m_TestFile())
                {
                    CALLAZA_m_SetItems();
                    CALLAZA_m_RestoreTextBoxes();
                    this.CALLAZA_p_SboForm.Refresh();
                    callaza_loc_clsProgressBar.CALLAZA_m_Restore();

                    Thread callaza_loc_clsThread = new Thread(CALLAZA_m_FillCodeListThread);
                    // Set before Start so that the thread's finally, which clears it, cannot run
                    // first and leave the flag stuck at true; if Start throws, the flag is reset
                    // and the error is rethrown.
                    callaza_i_bImportThread = true;
                    try
                    {
                        callaza_loc_clsThread.Start();
                    }
                    catch
                    {
                        callaza_i_bImportThread = false;
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes and then inserts, in that order, because the delete step sets the schema path
        /// that the insert step reads. Any error is shown in a message box, and a failure of the
        /// message box itself is swallowed so the finally still clears the import flag.
        /// </summary>
        private void CALLAZA_m_FillCodeListThread()
        {
            try
            {
                CALLAZA_m_DeleteCodeList();
                CALLAZA_m_FillCodeList(); 
            }
            catch (Exception ex)
            {
                try
                {
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CALLAZA_m_FillCodeListThread :: " + ex.Message, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
                }
                catch { }
            }
            finally
            {
                callaza_i_bImportThread = false;
            }
        }

        /// <summary>
        /// Runs on the import thread after the delete step. It inserts the code list with progress
        /// events, and on success processes user-defined fields, stores the version, runs default
        /// setup, registers modules and marks the company code list as tested.
        /// </summary>
        private void CALLAZA_m_FillCodeList()
        {
            CALLAZA_CodeListSQL callaza_loc_clsCodeListSQL = null;

            try
            {
                // Reset so that the first insert event always updates the progress fields.
                callaza_i_lCountOfLastDrawingSigns = 0;

                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_01");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LPSS", callaza_i_sErrMsg);

                string callaza_loc_sLog = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TPS").ToString();
                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_02");
                // Appends a localized header and a dashed separator to the log left by the delete
                // step, rather than replacing it.
                callaza_FDIC_sboTPS.String = callaza_loc_sLog + "\r\n\r\n" + callaza_i_sErrMsg + "\r\n--------------------";

                callaza_loc_clsCodeListSQL = new CALLAZA_CodeListSQL(CALLAZA_p_AddOn, CALLAZA_p_AddOn.CALLAZA_p_SboCompany, callaza_i_sCodeListPathAndNameXSD);
                callaza_loc_clsCodeListSQL.CALLAZA_p_SelectVERLanguage = callaza_i_sSelectNastavenieJazyka;
                // Subscribed here and removed in finally, so the importer never calls back into
                // this form after this method ends.
                callaza_loc_clsCodeListSQL.callaza_Inserting += new callaza_InsertingEventHandler(CALLAZA_m_OnInserting);
                callaza_loc_clsCodeListSQL.CALLAZA_m_InsertCodeListToSQL(callaza_i_sCodeListPathAndNameXML);

                // If the importer reports failure, only status message 05 is shown and metadata
                // auto-refresh is turned back on.
                if (callaza_loc_clsCodeListSQL.CALLAZA_p_InsertCodeListOK)
                {
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_03");
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LPSS", callaza_i_sErrMsg);

                    CALLAZA_UdfProcessor callaza_loc_clsUdfProcessor = new CALLAZA_UdfProcessor(CALLAZA_p_Bussiness);
                    // Default UDF definition: UDF directory + "CALLAZA_ComboUdf" + extension. If
                    // the imported language is "SK" and "CALLAZA_ComboUdf_SK" + extension exists
                    // there, that file is used instead.
                    string callaza_loc_sUdfXMLFile = CALLAZA_p_AddOn.CALLAZA_p_CodeListUdfDirectoryPath + "CALLAZA_ComboUdf" + CALLAZA_p_AddOn.CALLAZA_p_CodeListExtension;

                    // A language-specific UDF file is used only when the imported code list
                    // reports a language and that file exists; otherwise the general
                    // CALLAZA_ComboUdf file is used.
                    if (callaza_loc_clsCodeListSQL.CALLAZA_p_ImportedCodeListLng != "" && File.Exists(CALLAZA_p_AddOn.CALLAZA_p_CodeListUdfDirectoryPath + "CALLAZA_ComboUdf_" + callaza_loc_clsCodeListSQL.CALLAZA_p_ImportedCodeListLng + CALLAZA_p_AddOn.CALLAZA_p_CodeListExtension))
                    {
                        callaza_loc_sUdfXMLFile = CALLAZA_p_AddOn.CALLAZA_p_CodeListUdfDirectoryPath + "CALLAZA_ComboUdf_" + callaza_loc_clsCodeListSQL.CALLAZA_p_ImportedCodeListLng + CALLAZA_p_AddOn.CALLAZA_p_CodeListExtension;
                    }

                    string callaza_loc_sUdfXSDFile = CALLAZA_p_AddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_ComboUdf" + CALLAZA_p_AddOn.CALLAZA_p_SchemaExtension;
                    // Metadata auto-refresh is off while UDFs are processed and is turned back on
                    // only after the success message further down.
                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = false;
                    callaza_loc_clsUdfProcessor.CALLAZA_m_StartUdfProcessing(callaza_loc_sUdfXMLFile, callaza_loc_sUdfXSDFile);

                    // The version is updated only when the importer left a pending version record.
                    if (callaza_loc_clsCodeListSQL.CALLAZA_p_UpdateVERRecord != null)
                    {
                        string callaza_loc_sVersion = "";

                        // The version is read from the U_CALLAZA_VRCL entry of the pending version
                        // record; if that field is not present, an empty version is stored.
                        for (int callaza_loc_iCounter = 0; callaza_loc_iCounter < callaza_loc_clsCodeListSQL.CALLAZA_p_UpdateVERRecord.CALLAZA_p_UserFields.Count; callaza_loc_iCounter++)
                        {
                            if (callaza_loc_clsCodeListSQL.CALLAZA_p_UpdateVERRecord.CALLAZA_p_UserFields[callaza_loc_iCounter].ToString() == "U_CALLAZA_VRCL")
                            {
                                callaza_loc_sVersion = callaza_loc_clsCodeListSQL.CALLAZA_p_UpdateVERRecord.CALLAZA_p_UserValues[callaza_loc_iCounter].ToString();
                                break;
                            }
                        }

                        CALLAZA_RecordResult callaza_loc_clsRecordResult = null;
                        callaza_loc_clsRecordResult = callaza_loc_clsCodeListSQL.CALLAZA_p_UpdateVERRecord.CALLAZA_m_Update();

                        if (!callaza_loc_clsRecordResult.CALLAZA_p_IsError)
                        {
                            // The current company code list version changes only when the record
                            // update succeeds; otherwise the error message is thrown to the thread
                            // handler.
                            callaza_i_clsAddOn.CALLAZA_p_CompanyCLVersionCur = callaza_loc_sVersion;
                        }
                        else
                        {
                            throw new Exception(callaza_loc_clsRecordResult.CALLAZA_p_ErrorMsg);
                        }
                    }

                    // Default setup and module registration run only after the code list and UDFs
                    // are in place.
                    CALLAZA_m_DefaultSetup();
                    CALLAZA_m_SetModuls();

                    // Marks the company's code list test as passed before the final status and
                    // message box are shown.
                    CALLAZA_p_AddOn.CALLAZA_p_CompanyCLTestOK = true;
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_04");
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LPSS", callaza_i_sErrMsg);

                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_06"), 1, "", "", "");
                    
                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = true;
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FillCodeList_05");
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LPSS", callaza_i_sErrMsg);

                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Unsubscribes only if the importer was created, since the constructor may have
                // thrown before the subscription.
                if (callaza_loc_clsCodeListSQL != null)
                {
                    callaza_loc_clsCodeListSQL.callaza_Inserting -= new callaza_InsertingEventHandler(CALLAZA_m_OnInserting);
                }

                callaza_loc_clsCodeListSQL = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Called by the importer for each insert step. It always updates the progress bar, but
        /// updates the text fields only when the bar has drawn more signs since the last update or
        /// a table has reached its last row. For example, with 12 signs already drawn, row 40 of
        /// 100 is skipped, while row 100 of 100 is shown.
        /// </summary>
        private void CALLAZA_m_OnInserting(object sender, CALLAZA_InsertingEventArgs callaza_EventArgs)
        {
            try
            {
                callaza_loc_clsProgressBar.CALLAZA_p_ProgressCurrentValue = callaza_EventArgs.CALLAZA_p_InsertingProgressCurrentValue;
                callaza_loc_clsProgressBar.CALLAZA_p_ProgressMaxValue = callaza_EventArgs.CALLAZA_p_InsertingProgressMaxValue;
                callaza_loc_clsProgressBar.CALLAZA_m_Refresh();

                if (callaza_loc_clsProgressBar.CALLAZA_p_CountOfDrawingSigns > callaza_i_lCountOfLastDrawingSigns || callaza_EventArgs.CALLAZA_p_InsertingTableRowsCount == callaza_EventArgs.CALLAZA_p_InsertingTableCurrentRow)
                {
                    callaza_i_sCurrentTable = callaza_EventArgs.CALLAZA_p_InsertingCurrentTable;
                    callaza_i_lCountOfLastDrawingSigns = callaza_loc_clsProgressBar.CALLAZA_p_CountOfDrawingSigns;
                    callaza_i_sCurrentTableRowsCount = callaza_EventArgs.CALLAZA_p_InsertingTableRowsCount.ToString();

                    // When the current row equals the table's row count, a line such as "TABLE
                    // ..... 100" is appended to the log, one line per finished table.
                    if (callaza_EventArgs.CALLAZA_p_InsertingTableRowsCount == callaza_EventArgs.CALLAZA_p_InsertingTableCurrentRow)
                    {
                        string callaza_loc_sLog = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TPS").ToString();
                        this.callaza_FDIC_sboTPS.String = this.callaza_FDIC_sboTPS.String + "\r\n" + callaza_i_sCurrentTable + "  ..... " + callaza_i_sCurrentTableRowsCount;
                    }
                    
                    callaza_FDIC_sboENT.String = callaza_EventArgs.CALLAZA_p_InsertingCurrentTable;
                    callaza_FDIC_sboEPR.String = callaza_EventArgs.CALLAZA_p_InsertingTableRowsCount.ToString();
                    callaza_FDIC_sboEAR.String = callaza_EventArgs.CALLAZA_p_InsertingTableCurrentRow.ToString();
                    callaza_FDIC_sboECPZ.String = callaza_EventArgs.CALLAZA_p_InsertingProgressMaxValue.ToString();
                    callaza_FDIC_sboEAPZ.String = callaza_EventArgs.CALLAZA_p_InsertingProgressCurrentValue.ToString();
                }
            }
            catch (Exception ex)
            {
                // Clears the progress field and rethrows, so the error reaches the importer that
                // raised the event.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESPR", "");
                throw ex;
            }
            finally
            {
                callaza_EventArgs = null;
                sender = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Sets the schema path for the following insert, resets the log to a localized header and
        /// deletes the existing code list tables, reporting each table through
        /// CALLAZA_m_OnDeleting.
        /// </summary>
        private void CALLAZA_m_DeleteCodeList()
        {
            CALLAZA_CodeListSQL callaza_loc_clsCodeListSQL = null;

            try
            {
                callaza_i_sCodeListPathAndNameXSD = CALLAZA_p_AddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_CodeList" + CALLAZA_p_AddOn.CALLAZA_p_SchemaExtension;
                
                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_DeleteCodeList_01");
                // A localized message is put into the progress field while deletion runs; finally
                // clears it whether deletion succeeds or fails.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESPR", callaza_i_sErrMsg);

                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_DeleteCodeList_02");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LPSS", callaza_i_sErrMsg);

                string callaza_loc_sLog = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TPS").ToString();
                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_DeleteCodeList_03");
                // Unlike the insert step, this replaces the log text, which starts a new log for
                // each import.
                callaza_FDIC_sboTPS.String = callaza_i_sErrMsg + "\r\n" + "--------------------";

                callaza_loc_clsCodeListSQL = new CALLAZA_CodeListSQL(CALLAZA_p_AddOn, CALLAZA_p_AddOn.CALLAZA_p_SboCompany, callaza_i_sCodeListPathAndNameXSD);
                callaza_loc_clsCodeListSQL.callaza_Deleting += new callaza_DeletingEventHandler(CALLAZA_m_OnDeleting);
                // Tables are deleted under the second namespace prefix when one is set, otherwise
                // under the main prefix. CALLAZA_m_DefaultSetup chooses its first parameter by the
                // same rule.
                if (CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 != "")
                {
                    // With PrefixNamespace2 "AB", the first argument becomes "U_ABCALLAZA".
                    callaza_loc_clsCodeListSQL.CALLAZA_m_DeleteCodeListFromSQL("U_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 + "CALLAZA", "CALLAZA");
                }
                else
                {
                    callaza_loc_clsCodeListSQL.CALLAZA_m_DeleteCodeListFromSQL("U_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + "CALLAZA", "CALLAZA");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (callaza_loc_clsCodeListSQL != null)
                {
                    callaza_loc_clsCodeListSQL.callaza_Deleting -= new callaza_DeletingEventHandler(CALLAZA_m_OnDeleting);
                }

                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESPR", "");
            }
        }

        /// <summary>
        /// A log line is added only when the table name differs from what CALLAZA_ENT currently
        /// shows, so each table is logged once as deletion moves on. The row fields are then filled
        /// with the delete progress: EPR and ECPZ both receive the maximum, and EAR and EAPZ both
        /// receive the current value.
        /// </summary>
        private void CALLAZA_m_OnDeleting(object sender, CALLAZA_DeletingEventArgs callaza_EventArgs)
        {
            if (CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ENT").ToString() != callaza_EventArgs.CALLAZA_p_DeletingCurrentTable)
            {
                callaza_i_sCurrentTable = callaza_EventArgs.CALLAZA_p_DeletingCurrentTable;
                string callaza_loc_sLog = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_TPS").ToString();
                this.callaza_FDIC_sboTPS.String = this.callaza_FDIC_sboTPS.String + "\r\n" + callaza_i_sCurrentTable;
            }

            callaza_FDIC_sboENT.String = callaza_EventArgs.CALLAZA_p_DeletingCurrentTable;
            callaza_FDIC_sboEPR.String = callaza_EventArgs.CALLAZA_p_DeletingProgressMaxValue.ToString();
            callaza_FDIC_sboEAR.String = callaza_EventArgs.CALLAZA_p_DeletingProgressCurrentValue.ToString();
            callaza_FDIC_sboECPZ.String = callaza_EventArgs.CALLAZA_p_DeletingProgressMaxValue.ToString();
            callaza_FDIC_sboEAPZ.String = callaza_EventArgs.CALLAZA_p_DeletingProgressCurrentValue.ToString();
        }

        /// <summary>
        /// After this runs, button "3" reads "OK" and, through the cleared flag, only closes the
        /// form.
        /// </summary>
        private void CALLAZA_m_RestoreTextBoxes()
        {
            try
            {
                callaza_FDIC_sboTPS.String = "";

                ((SAPbouiCOM.Button)CALLAZA_p_SboForm.Items.Item("3").Specific).Caption = "OK";

                callaza_i_bFirstTime = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the six progress and log edit fields once, so the handlers can write their
        /// String values without searching the form on every event.
        /// </summary>
        private void CALLAZA_m_SetItems()
        {
            try
            {
                callaza_FDIC_sboENT = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ENT").Specific;
                callaza_FDIC_sboEPR = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EPR").Specific;
                callaza_FDIC_sboEAR = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EAR").Specific;
                callaza_FDIC_sboECPZ = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ECPZ").Specific;
                callaza_FDIC_sboEAPZ = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EAPZ").Specific;
                callaza_FDIC_sboTPS = (SAPbouiCOM.EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Specific;  
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Calls "sp_" + PrefixNamespace + AddOnCode + "_DefaultSetup"; with PrefixNamespace "X"
        /// and AddOnCode "RP" the name is "sp_XRP_DefaultSetup". The first parameter is the second
        /// namespace prefix when set, otherwise the main one. The second parameter is the add-on
        /// code when CALLAZA_p_TablePrefix is 2, otherwise the add-on prefix. An error result is
        /// turned into an exception.
        /// </summary>
        private void CALLAZA_m_DefaultSetup()
        {
            try
            {
                ArrayList callaza_loc_alStoredProcedureParams = new ArrayList();
                callaza_loc_alStoredProcedureParams.Add((CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 != "") ? CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 : CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace);
                callaza_loc_alStoredProcedureParams.Add((CALLAZA_p_AddOn.CALLAZA_p_TablePrefix == 2) ? CALLAZA_p_AddOn.CALLAZA_p_AddOnCode : CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix);

                CALLAZA_ResultSP callaza_loc_clsResultSP = CALLAZA_p_Bussiness.CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode + "_DefaultSetup", callaza_loc_alStoredProcedureParams);

                if (callaza_loc_clsResultSP.CALLAZA_p_IsError)
                {
                    throw new Exception(callaza_loc_clsResultSP.CALLAZA_p_ErrorMsg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Does nothing when no modules are defined; otherwise registers each submodule once with
        /// its module.
        /// </summary>
        private void CALLAZA_m_SetModuls()
        {
            try
            {
                if (CALLAZA_p_AddOn.CALLAZA_p_Moduls.Count > 0)
                {
                    ArrayList callaza_loc_alS300AddOnModulsParams = new ArrayList();

                    foreach (DictionaryEntry callaza_loc_deItem in CALLAZA_p_AddOn.CALLAZA_p_SubModuls)
                    {
                        // Each submodule key has the form "module;submodule", and its module is
                        // looked up by the first part. For example, key "M1;S1", module "a;b;c"
                        // and submodule value "x;y;z" give the parameters M1, S1, c, z. The module
                        // and value strings need at least three parts.
                        string[] callaza_loc_sItem = callaza_loc_deItem.Key.ToString().Split(';');
                        string[] callaza_loc_sModul = CALLAZA_p_AddOn.CALLAZA_p_Moduls[callaza_loc_sItem[0]].ToString().Split(';');
                        string[] callaza_loc_sSubModul = callaza_loc_deItem.Value.ToString().Split(';');

                        // One list is reused across iterations, so it is cleared before each
                        // submodule's parameters are added.
                        callaza_loc_alS300AddOnModulsParams.Clear();
                        callaza_loc_alS300AddOnModulsParams.Add(callaza_loc_sItem[0]);
                        callaza_loc_alS300AddOnModulsParams.Add(callaza_loc_sItem[1]);
                        callaza_loc_alS300AddOnModulsParams.Add(callaza_loc_sModul[2]);
                        callaza_loc_alS300AddOnModulsParams.Add(callaza_loc_sSubModul[2]);
                        CALLAZA_p_Bussiness.CALLAZA_m_SetModuls(callaza_loc_alS300AddOnModulsParams);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies CALLAZA_EC into the XML path field. It returns false after a localized message
        /// box when the path is empty (message 01) or the file does not exist (message 02). Any
        /// exception is rethrown with the form name and "TestFile" prepended.
        /// </summary>
        private bool CALLAZA_m_TestFile()
        {
            bool callaza_loc_bTestFile = true;

            try
            {
                callaza_i_sCodeListPathAndNameXML = this.CALLAZA_p_Items["CALLAZA_EC"].CALLAZA_p_Value;

                if (callaza_i_sCodeListPathAndNameXML == string.Empty)
                {
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestFile_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK", "", "");
                    callaza_loc_bTestFile = false;
                }
                else if (!File.Exists(callaza_i_sCodeListPathAndNameXML))
                {
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_TestFile_02");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK", "", "");
                    callaza_loc_bTestFile = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(callaza_i_sFormName + " :: TestFile :: " + ex.Message);
            }

            return callaza_loc_bTestFile;
        }
        #endregion
    }
}
