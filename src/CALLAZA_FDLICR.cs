/*
 * Runs a SAP Business One form that collects the data for an add-on licence request and writes it
 * to an XML .dflr file, which it can also send by SMTP. On load it fills the fields from add-on,
 * licence, company and user data, builds the shared parameter table, and enables each button by
 * whether a template file exists and a parameter query succeeds. Button presses are dispatched in
 * CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE. The request button starts a worker thread that asks for
 * a folder, validates the fields and calls CALLAZA_m_CreateLR_File. The handlers share state
 * through callaza_i_htParams, callaza_i_dtModuls, the keystroke-built password and the list of
 * highlighted labels.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.Base.Collection;
using SAPbouiCOM;
using SAPbobsCOM;
using DataTable = System.Data.DataTable;


namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Child forms opened from here get this instance as their parent, so they can reach its state
    /// through the public properties and CALLAZA_m_ModulCount.
    /// </summary>
    public class CALLAZA_FDLICR : CALLAZA_Form
    {
        #region Deklaracie
        #region Objekty
        /// <summary>
        /// Set first in the constructor. CALLAZA_p_AddOn and CALLAZA_p_Bussiness both read through
        /// this field.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Created with eight keys in CALLAZA_m_LoadForm and null until then. File and Licencia are
        /// filled by CALLAZA_m_EnableOBJ, and the sender, partner, client and end-date keys by the
        /// order button.
        /// </summary>
        private Hashtable callaza_i_htParams;

        /// <summary>
        /// Follows the CALLAZA_HYES check box and can also be set from outside through
        /// CALLAZA_p_Accept. The check box handler uses it to enable or disable the request button.
        /// </summary>
        private bool callaza_i_bAccept;
        /// <summary>
        /// True while CALLAZA_m_ThreadSetFolder runs on the worker thread. The close handler reads
        /// it.
        /// </summary>
        private bool callaza_i_bThread;
        /// <summary>
        /// False until the first resize event has stored the reference position of CALLAZA_LAD in
        /// callaza_i_htResize.
        /// </summary>
        private bool callaza_i_bResize;
        private CALLAZA_FDLIC callaza_i_clsFDLIC;

        #endregion
        #region Premenne
        /// <summary>
        /// Used as the form key for localized messages and as the title of every message box shown
        /// here.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FDLICR";
        private string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Written as FileVersion into each request file.
        /// </summary>
        private string callaza_i_sDFLRVer = "9.01.01";

        /// <summary>
        /// Starts empty, so an authenticated send is refused until keystrokes in the password field
        /// have built a value.
        /// </summary>
        private string callaza_i_sPassword = "";

        /// <summary>
        /// Filled by CALLAZA_m_EnableOBJ from the StartDate column of the first row of the
        /// parameter query, and written as StartDate into the request file. It stays empty when the
        /// order template is missing or the query returns no rows.
        /// </summary>
        private string callaza_i_sStartDate = "";
        
        /// <summary>
        /// After load has filled %par%, this name is appended to the templates directory path to
        /// find the licence agreement PDF.
        /// </summary>
        private string callaza_i_sFileLP = "LicencnaZmluva-EULA%par%.pdf";
        /// <summary>
        /// Order template. CALLAZA_m_EnableOBJ requires this file to exist and stores its full path
        /// under the File key.
        /// </summary>
        private string callaza_i_sFileOBJ = "Objednavka%par%.txt";
        private string callaza_i_sTextOBJ = "";

        /// <summary>
        /// Starts with no columns and no rows. CALLAZA_m_ModulCount and CALLAZA_m_CreateLR_File
        /// filter it on CALLAZA_REQ and CALLAZA_FREE and read CALLAZA_CODE, CALLAZA_SCODE and
        /// CALLAZA_FREE. A table set through CALLAZA_p_Moduls therefore needs those columns. With
        /// no rows the filters never run.
        /// </summary>
        private DataTable callaza_i_dtModuls = new DataTable();

        /// <summary>
        /// UIDs of the labels painted by the last failed validation. The list is kept, so the next
        /// button press paints the same labels back in the normal colour before it acts.
        /// </summary>
        private ArrayList callaza_i_alHighLight = new ArrayList();

        //resize = last location
        private Hashtable callaza_i_htResize = new Hashtable();

        /// <summary>
        /// CALLAZA_m_EnableOBJ replaces the callaza_parameter(SGCODE) and callaza_parameter(NAS)
        /// markers in this text with the add-on code and table name before running it.
        /// </summary>
        private string callaza_i_sSelectParam = "";
        /// <summary>
        /// When this is empty, the request file gets no specificinfo table.
        /// </summary>
        private string callaza_i_sSelectSpecificInfo = "";
        #endregion
        #endregion

        #region Construktor + Properties
        /// <summary>
        /// Keeps the add-on, casts the parent when it has the expected type, and reads two select
        /// texts from the form's SQL source file. No items are touched here; CALLAZA_m_LoadForm
        /// fills them later.
        /// </summary>
        public CALLAZA_FDLICR(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) :
            base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // This must come before the select lookups below. CALLAZA_p_Bussiness reads through
            // this field and would throw NullReferenceException while it is still null.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (callaza_a_ParentObject != null)
            {
                // The parent type is checked by its full name as a string, so renaming or moving
                // CALLAZA_FDLIC leaves callaza_i_clsFDLIC null.
                if (this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FDLIC")
                    callaza_i_clsFDLIC = (CALLAZA_FDLIC)this.CALLAZA_p_ParentObject;
            }

            // Query 1 is the parameter select used by CALLAZA_m_EnableOBJ. Query 2 is the optional
            // specific-info select added to the request file.
            callaza_i_sSelectParam = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectSpecificInfo = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 2);
        }

        #region Overrides

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Resolved through the add-on on each access, not cached.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        /// <summary>
        /// Null until the form has loaded. A child form opened with this form as parent can read
        /// the collected order values here.
        /// </summary>
        public Hashtable CALLAZA_p_Params
        {
            get { return callaza_i_htParams; }
        }

        /// <summary>
        /// Write-only. Setting it changes neither the CALLAZA_HYES box nor the request button until
        /// that box is pressed.
        /// </summary>
        public bool CALLAZA_p_Accept
        {
            set { callaza_i_bAccept = value; }
        }

        public string CALLAZA_p_TextOBJ
        {
            set { callaza_i_sTextOBJ = value; }
        }

        /// <summary>
        /// The setter replaces the whole table. CALLAZA_m_ModulCount and CALLAZA_m_CreateLR_File
        /// read whichever instance is current when they run.
        /// </summary>
        public DataTable CALLAZA_p_Moduls
        {
            get { return callaza_i_dtModuls; }
            set { callaza_i_dtModuls = value; }
        }
        #endregion
        #endregion

        #region Handle Events
        /// <summary>
        /// Items are filled and buttons enabled before the base load handler runs.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }
        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // bLock records that Freeze(true) ran. The finally block then unfreezes only a form
            // this handler froze, even when an item lookup throws partway through the layout.
            bool bLock = false;
            try
            {
                if (callaza_i_bResize)
                {
                    this.CALLAZA_p_SboForm.Freeze(true);
                    bLock = true;

                    // These are the positions saved on the first resize. Every later resize puts
                    // CALLAZA_LAD back there and lays out the other items relative to it: +15 or
                    // +30 down for a new row, and +2 as the gap between neighbouring pairs.
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Top = (int)callaza_i_htResize["CALLAZA_LAD_T"];
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Left = (int)callaza_i_htResize["CALLAZA_LAD_L"];

                    // Example: CALLAZA_LAD restored to top 10 and left 5 with width 80 puts
                    // CALLAZA_EAD at top 25, left 5 and CALLAZA_LVAD at top 10, left 85.
                    // CALLAZA_EVAD then lands at top 25, left 85.
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EAD").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Top + 15;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EAD").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Left;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVAD").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVAD").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Width;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EVAD").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EAD").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EVAD").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVAD").Left;

                    // The SMTP block is anchored on CALLAZA_LEMP, which this handler never moves,
                    // so it follows wherever the form has placed that label.
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LEMP").Top + 30;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LEMP").Left;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMHO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMHO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Width;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top;
                    // Example: CALLAZA_ESMHO at left 100 with width 150 puts CALLAZA_LSMPO at left
                    // 252. The extra 2 separates the host pair from the port pair.
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMHO").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMHO").Width + 2;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPO").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPO").Width;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_HSMSS").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_HSMSS").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPO").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPO").Width + 2;

                    // The credentials row sits 30 below the host row and uses the same label,
                    // field, gap-of-2 pattern for user, password and domain.
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Top + 30;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMHO").Left;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMUS").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMUS").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Width;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPA").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPA").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMUS").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMUS").Width + 2;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPA").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPA").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPA").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMPA").Width;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMDO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMDO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPA").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMPA").Width + 2;

                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMDO").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMUS").Top;
                    this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ESMDO").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMDO").Left + this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LSMDO").Width;
                }
                else
                {  
                    // This branch runs only once, on the first resize. Hashtable.Add would throw
                    // on a duplicate key, and callaza_i_bResize keeps it from running again.
                    callaza_i_htResize.Add("CALLAZA_LAD_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Top);
                    callaza_i_htResize.Add("CALLAZA_LAD_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LAD").Left);

                    callaza_i_bResize = true;
                }
            }
            catch
            {

            }
            finally
            {
                // Runs even when a lookup threw. The empty catch swallows the error, and the
                // finally block still executes.
                if (bLock)
                    this.CALLAZA_p_SboForm.Freeze(false);
            }

            // The base handler runs on every resize, whichever branch ran and whether or not it
            // threw.
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        protected override void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Items whose UID contains "CALLAZA_M" never become the focused item. A UID
                // missing from the items collection throws, and the empty catch ignores it.
                if ((this.CALLAZA_p_Items != null) && (this.CALLAZA_p_Items.Count > 0) && 
                    (pVal.ItemUID.IndexOf("CALLAZA_M") < 0))
                    this.CALLAZA_p_FocusedItem = this.CALLAZA_p_Items[pVal.ItemUID];
            }
            catch
            {
            }
            base.CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        protected override void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Keystrokes in the password field go to a helper that builds the password in
                // callaza_i_sPassword. The SMTP password is read from that field, not from the
                // item's text.
                if (pVal.ItemUID == "CALLAZA_ESMPA")
                    CALLAZA_m_CitajHeslo(pVal);
            }
            catch
            {
            }
            base.CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// Dispatches on the pressed item's UID. All cases share one try with an empty catch, so a
        /// failure in any branch is dropped and the base handler still runs.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                ArrayList lstSwitchItems = new ArrayList();
                bool bTemp;
                switch (pVal.ItemUID)
                {
                    // With SMTP switched on, host, port, SSL and the authentication box are
                    // enabled, and user, password and domain follow the current authentication
                    // box. With it switched off, all seven are disabled.
                    case "CALLAZA_HSMYN":
                        if ((bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMYN") == true)
                        {
                            lstSwitchItems.Clear();
                            lstSwitchItems.Add("CALLAZA_ESMHO");
                            lstSwitchItems.Add("CALLAZA_ESMPO");
                            lstSwitchItems.Add("CALLAZA_HSMSS");                            
                            lstSwitchItems.Add("CALLAZA_HSMDC");
                            this.CALLAZA_m_SwitchItemsEnable(lstSwitchItems, true);

                            bTemp = (bool)(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMDC"));
                            lstSwitchItems.Clear();
                            lstSwitchItems.Add("CALLAZA_ESMUS");
                            lstSwitchItems.Add("CALLAZA_ESMPA");
                            lstSwitchItems.Add("CALLAZA_ESMDO");
                            this.CALLAZA_m_SwitchItemsEnable(lstSwitchItems, bTemp);
                        }
                        else
                        {
                            lstSwitchItems.Clear();
                            lstSwitchItems.Add("CALLAZA_ESMHO");
                            lstSwitchItems.Add("CALLAZA_ESMPO");
                            lstSwitchItems.Add("CALLAZA_HSMSS");  
                            lstSwitchItems.Add("CALLAZA_HSMDC");
                            lstSwitchItems.Add("CALLAZA_ESMUS");
                            lstSwitchItems.Add("CALLAZA_ESMPA");
                            lstSwitchItems.Add("CALLAZA_ESMDO");
                            this.CALLAZA_m_SwitchItemsEnable(lstSwitchItems, false);
                        }
                        break;
                    // Only the three credential fields follow this box; host, port and SSL are
                    // left as they are.
                    case "CALLAZA_HSMDC":
                        bTemp = (bool)(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMDC"));
                        lstSwitchItems.Clear();
                        lstSwitchItems.Add("CALLAZA_ESMUS");
                        lstSwitchItems.Add("CALLAZA_ESMPA");
                        lstSwitchItems.Add("CALLAZA_ESMDO");
                        this.CALLAZA_m_SwitchItemsEnable(lstSwitchItems, bTemp);
                        break;                    
                    // Labels painted by an earlier validation are reset before the module form
                    // opens with this form as its parent.
                    case "CALLAZA_BMOD":
                        CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "normal");
                        this.CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDLICM", (object)this, true);
                        break;
                    // Opens the licence agreement PDF named during load. If the file is missing,
                    // nothing happens.
                    case "CALLAZA_BLP":
                        CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "normal");
                        CALLAZA_m_ShowPDF(this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath + callaza_i_sFileLP);
                        break;
                    case "CALLAZA_BOBJ":
                        CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "normal");
                        // All six order fields must be non-empty. Otherwise the labels of the
                        // empty ones are painted, a message is shown, and no order form opens.
                        if ((this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted != "") &&
                            (this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted != "") &&
                            (this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted != "") &&
                            (this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted != "") &&
                            (this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted != "") &&
                            (this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted != "")
                            )
                        {
                            bool bSend = true;
                            // A count of 0 means the add-on has modules but none is marked for
                            // request, so the user is asked whether to go on. A count of -1,
                            // returned when the add-on has no modules, skips the question.
                            if (CALLAZA_m_ModulCount("REQ") == 0)
                            {
                                //=============================================
                                // Ziadny modul nemate vybraty, naozaj chcete dalej pokracovat?
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_02");
                                //=============================================

                                bSend = (this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(
                                    callaza_i_sFormName,
                                    callaza_i_sErrMsg,
                                    2,
                                    this.CALLAZA_p_Bussiness.CALLAZA_p_MessageYes,
                                    this.CALLAZA_p_Bussiness.CALLAZA_p_MessageNo,
                                    "") == 1
                                   );
                            }

                            if (bSend)
                            {
                                // These overwrite keys created in CALLAZA_m_LoadForm. If the table
                                // was never created, the indexer throws and the empty catch drops
                                // the press.
                                callaza_i_htParams["ClientName"] = this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted;
                                string sTemp = this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted;
                                // Reorders an eight-digit CALLAZA_EDO value: 12345678 becomes
                                // 78.56.1234. A value shorter than 8 characters throws
                                // ArgumentOutOfRangeException, which the empty catch swallows, and
                                // the order form never opens.
                                callaza_i_htParams["LStop"] = sTemp.Substring(6, 2) + "." + sTemp.Substring(4, 2) + "." + sTemp.Substring(0, 4);
                                callaza_i_htParams["PartnerN"] = this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted;
                                callaza_i_htParams["SenderN"] = this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted;
                                callaza_i_htParams["SenderE"] = this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted;
                                callaza_i_htParams["SenderT"] = this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted;

                                // The order form gets this form as its parent and can read the
                                // values set above through CALLAZA_p_Params.
                                this.CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDLICP", (object)this, true);
                            }
                        }
                        else
                        {
                            // Cleared first so that only the labels of fields still empty are
                            // painted.
                            callaza_i_alHighLight.Clear();

                            if (this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LICON");

                            if (this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LDO");

                            if (this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LPARN");

                            if (this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LODO");

                            if (this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LEMO");

                            if (this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted == "")
                                callaza_i_alHighLight.Add("CALLAZA_LTELO");

                            CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "error");

                            //=============================================
                            // Nemate vyplnene povinne parametre: svetlo ruzovou farbou
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
                            //=============================================
                            this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                              callaza_i_sErrMsg,
                                                              1,
                                                              "", "", ""
                                                              );
                        }
                        break;
                    case "CALLAZA_HYES":
                        // From here on, the check box drives the request button directly.
                        // CALLAZA_m_LoadForm set the button's first state from the order button.
                        callaza_i_bAccept = (bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HYES");
                        this.CALLAZA_p_Items["CALLAZA_BDFLR"].CALLAZA_p_SboItem.Enabled = callaza_i_bAccept;
                        break;
                    case "CALLAZA_BDFLR":
                        // CALLAZA_m_SetFolder returns as soon as the worker thread has started.
                        // Validation, file writing and mailing all happen on that thread.
                        CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "normal");
                        CALLAZA_m_SetFolder();
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// BubbleEvent starts true and is set false while callaza_i_bThread is set. The base
        /// handler then receives the variable as its own out parameter.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (callaza_i_bThread == true)
                    BubbleEvent = false;
            }
            catch
            {
            }
            base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }
        #endregion     
        #region Methods
        /// <summary>
        /// Builds the parameter table and fills item values from add-on, licence, company, employee
        /// and user data. It then sets the SMTP field states, names the template files by language
        /// and enables the buttons. Any exception is rethrown to the load event.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // All six toolbar icon flags are passed as false.
                this.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);

                string sTemp = "";

                // Must exist before CALLAZA_m_EnableOBJ below writes File and Licencia into it.
                // Licencia starts false, so it stays false when the order template is missing or
                // the parameter query fails.
                callaza_i_htParams = new Hashtable();
                callaza_i_htParams.Add("File", "");
                callaza_i_htParams.Add("Licencia", false);
                callaza_i_htParams.Add("ClientName", "");
                callaza_i_htParams.Add("LStop", "");
                callaza_i_htParams.Add("PartnerN", "");
                callaza_i_htParams.Add("SenderN", "");
                callaza_i_htParams.Add("SenderE", "");
                callaza_i_htParams.Add("SenderT", "");

                this.CALLAZA_p_Items["CALLAZA_EAD"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnName;
                this.CALLAZA_p_Items["CALLAZA_EVAD"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnVersion;

                // Licence data is fetched before the installation, system and hardware-key numbers
                // are read from the add-on.
                this.CALLAZA_p_AddOn.CALLAZA_m_GetSboLicence(false);
                this.CALLAZA_p_Items["CALLAZA_ECI"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_SBOInstallationNumber;
                this.CALLAZA_p_Items["CALLAZA_ECS"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_SBOSystemNumber;
                this.CALLAZA_p_Items["CALLAZA_EHWK"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_SBOHardwareKeyNumber;

                // The client name comes from PrintingHeader, or from CompanyName when
                // PrintingHeader is empty.
                this.CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PrintingHeader", ref sTemp);
                if (sTemp == "")
                    this.CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("CompanyName", ref sTemp);
                this.CALLAZA_p_Items["CALLAZA_EICO"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_CompanyICO;
                this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted = sTemp;

                // The five keys are created with empty strings, so a key the lookup does not fill
                // still reads as empty.
                Hashtable htEmployeeInfo = new Hashtable();
                htEmployeeInfo.Add("FIRSTNAME", "");
                htEmployeeInfo.Add("LASTNAME", "");
                htEmployeeInfo.Add("OFFICETEL", "");
                htEmployeeInfo.Add("MOBILE", "");
                htEmployeeInfo.Add("EMAIL", "");
                this.CALLAZA_p_Bussiness.CALLAZA_m_GetEmployeeInfo(this.CALLAZA_p_SboCompany.UserSignature, ref htEmployeeInfo);
                // A user counts as an employee only when the lookup gave a non-empty last name; a
                // first name alone does not count.
                bool bEmployee = (htEmployeeInfo["LASTNAME"].ToString() != "");

                Hashtable htUserData = this.CALLAZA_p_Bussiness.CALLAZA_m_GetUserContact(this.CALLAZA_p_SboCompany.UserSignature);

                sTemp = "";
                // Sender name is first and last name, or the last name alone when the first is
                // blank. Without an employee record it falls back to the user name.
                if (bEmployee)
                {
                    if (htEmployeeInfo["FIRSTNAME"].ToString().Trim() == "")
                        sTemp = htEmployeeInfo["LASTNAME"].ToString().Trim();
                    else
                        sTemp = htEmployeeInfo["FIRSTNAME"].ToString().Trim() + " " + htEmployeeInfo["LASTNAME"].ToString().Trim();
                }
                if (sTemp == "")
                {
                    this.CALLAZA_p_Bussiness.CALLAZA_m_GetUserName(this.CALLAZA_p_SboCompany.UserSignature, out sTemp);
                }
                this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted = sTemp;

                sTemp = "";
                this.CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PhoneNumber1", ref sTemp);
                this.CALLAZA_p_Items["CALLAZA_ETELF"].CALLAZA_p_ValueConverted = sTemp;

                sTemp = "";
                // Sender phone is the office phone, then the employee's mobile, then the user
                // contact's MobilePhoneNumber.
                if (bEmployee)
                {
                    if (htEmployeeInfo["OFFICETEL"].ToString() != "")
                        sTemp = htEmployeeInfo["OFFICETEL"].ToString();
                    else
                        sTemp = htEmployeeInfo["MOBILE"].ToString();
                }
                if (sTemp == "")
                    sTemp = htUserData["MobilePhoneNumber"].ToString();
                this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted = sTemp;

                // Sender e-mail is the employee e-mail, or the user contact's eMail when that is
                // empty.
                sTemp = "";
                if (bEmployee)
                    sTemp = htEmployeeInfo["EMAIL"].ToString();
                if (sTemp == "")
                    sTemp = htUserData["eMail"].ToString();

                this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted = sTemp;
                // The recipient address for requests comes from the U_CALLAZA_SUPE setting.
                this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_SUPE");

                // When SMTP is on at load, the port is prefilled with 25 and SSL and
                // authentication start unchecked.
                if ((bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMYN") == true)
                {
                    this.CALLAZA_p_Items["CALLAZA_ESMHO"].CALLAZA_p_SboItem.Enabled = true;
                    this.CALLAZA_p_Items["CALLAZA_ESMPO"].CALLAZA_p_SboItem.Enabled = true;
                    this.CALLAZA_p_Items["CALLAZA_HSMSS"].CALLAZA_p_SboItem.Enabled = true;                    
                    this.CALLAZA_p_Items["CALLAZA_ESMPO"].CALLAZA_p_ValueConverted = "25";
                    ((CheckBox)this.CALLAZA_p_Items["CALLAZA_HSMSS"].CALLAZA_p_SboCheckBox).Checked = false;

                    this.CALLAZA_p_Items["CALLAZA_HSMDC"].CALLAZA_p_SboItem.Enabled = true;
                    ((CheckBox)this.CALLAZA_p_Items["CALLAZA_HSMDC"].CALLAZA_p_SboCheckBox).Checked = false;
                    // CALLAZA_HSMDC was unchecked just above, so this read normally leads to the
                    // branch that disables the credentials.
                    if ((bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMDC"))
                    {
                        this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_SboItem.Enabled = true;
                        this.CALLAZA_p_Items["CALLAZA_ESMPA"].CALLAZA_p_SboItem.Enabled = true;
                        this.CALLAZA_p_Items["CALLAZA_ESMDO"].CALLAZA_p_SboItem.Enabled = true;
                    }
                    else
                    {
                        this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_SboItem.Enabled = false;
                        this.CALLAZA_p_Items["CALLAZA_ESMPA"].CALLAZA_p_SboItem.Enabled = false;
                        this.CALLAZA_p_Items["CALLAZA_ESMDO"].CALLAZA_p_SboItem.Enabled = false;
                    }
                }
                else
                {
                    this.CALLAZA_p_Items["CALLAZA_ESMHO"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_ESMPO"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_HSMSS"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_HSMDC"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_ESMPA"].CALLAZA_p_SboItem.Enabled = false;
                    this.CALLAZA_p_Items["CALLAZA_ESMDO"].CALLAZA_p_SboItem.Enabled = false;
                    ((CheckBox)this.CALLAZA_p_Items["CALLAZA_HSMDC"].CALLAZA_p_SboCheckBox).Checked = false;
                }
                // Clearing the folder makes the first request ask for one. Later requests reuse
                // the folder the worker thread stored.
                this.CALLAZA_p_Items["CALLAZA_EODIR"].CALLAZA_p_ValueConverted = "";

                if (this.CALLAZA_p_AddOn.CALLAZA_p_LngSpecCL == "CZ")
                {
                    // The %par% placeholder is replaced in the field itself. It has to happen
                    // before CALLAZA_m_EnableLP and CALLAZA_m_EnableOBJ build paths from these
                    // names. A second pass finds no placeholder left to replace.
                    callaza_i_sFileOBJ = callaza_i_sFileOBJ.Replace("%par%", "CZ");
                    callaza_i_sFileLP = callaza_i_sFileLP.Replace("%par%", "CZ");
                }
                else
                {
                    callaza_i_sFileOBJ = callaza_i_sFileOBJ.Replace("%par%", "SK");
                    callaza_i_sFileLP = callaza_i_sFileLP.Replace("%par%", "SK");
                }

                // Each button has its own check. Modules must be registered on the add-on, the PDF
                // must exist, and the order template must exist with a parameter query that ran
                // and parsed.
                this.CALLAZA_p_Items["CALLAZA_BMOD"].CALLAZA_p_SboItem.Enabled = this.CALLAZA_p_AddOn.CALLAZA_p_Moduls.Count > 0;
                this.CALLAZA_p_Items["CALLAZA_BLP"].CALLAZA_p_SboItem.Enabled = CALLAZA_m_EnableLP();
                this.CALLAZA_p_Items["CALLAZA_BOBJ"].CALLAZA_p_SboItem.Enabled = CALLAZA_m_EnableOBJ();
                // At load the licence-request button is enabled only when the order button is not.
                // After that, ticking CALLAZA_HYES switches it.
                this.CALLAZA_p_Items["CALLAZA_BDFLR"].CALLAZA_p_SboItem.Enabled = !this.CALLAZA_p_Items["CALLAZA_BOBJ"].CALLAZA_p_SboItem.Enabled;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Validates in stages: eight required fields, the date range, the SMTP host when SMTP is
        /// on, credentials when authentication is on, then the empty-module question. The first
        /// failed stage paints its labels and shows a message. On success it writes the file, mails
        /// it when SMTP is on, and closes the form. Any exception is shown in a message box.
        /// </summary>
        private void CALLAZA_m_SendLicenceRequest(SAPbouiCOM.Form callaza_a_sParentForm)
        {
            try
            {
                // Stays true unless a stage fails. With SMTP off the host check is skipped and
                // bStep keeps its value.
                bool bStep = true;

                if ((this.CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_ETELF"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted != "") &&
                    (this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted != "") 
                    )
                {
                    // Both dates are compared as integers, which orders correctly only for digits
                    // in year-month-day order. A range may start and end on the same day. Example:
                    // from 100 to 200 with today at 150 passes; an end of 140 fails because it
                    // lies before today.
                    if (
                        (this.CALLAZA_m_ParseInt(this.CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted) <= this.CALLAZA_m_ParseInt(this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted)) &&
                        (this.CALLAZA_m_ParseInt(this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted) >= this.CALLAZA_m_ParseInt(this.CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false)))
                       )
                    {
                        // bTemp records whether SMTP is on. After the file is written it decides
                        // whether a mail is attempted.
                        bool bTemp = (bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMYN");
                        if (bTemp)
                            bStep = (this.CALLAZA_p_Items["CALLAZA_ESMHO"].CALLAZA_p_ValueConverted != "");

                        if (bStep)
                        {
                            // Authentication is read whether or not SMTP is on. When it is ticked,
                            // both the user name and the keystroke-built password must be
                            // non-empty.
                            bool bAuth = (bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMDC");
                            if (bAuth)
                                bStep = (this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_ValueConverted != "" && callaza_i_sPassword != "");

                            if (bStep)
                            {
                                // A No answer leaves bStep false and ends the request without any
                                // further message.
                                if (CALLAZA_m_ModulCount("REQ") == 0)
                                {
                                    //=============================================
                                    // Ziadny modul nemate vybraty, naozaj chcete dalej pokracovat?
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_09");
                                    //=============================================

                                    bStep = (this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(
                                        callaza_i_sFormName,
                                        callaza_i_sErrMsg,
                                        2,
                                        this.CALLAZA_p_Bussiness.CALLAZA_p_MessageYes,
                                        this.CALLAZA_p_Bussiness.CALLAZA_p_MessageNo,
                                        "") == 1
                                       );
                                }

                                if (bStep)
                                {
                                    // The folder comes from CALLAZA_m_ThreadSetFolder with a
                                    // trailing backslash, because the file name is appended
                                    // directly. Example: add-on name ABC and company ID 123 give
                                    // ABC_123.dflr.
                                    string sDir = this.CALLAZA_p_Items["CALLAZA_EODIR"].CALLAZA_p_ValueConverted;
                                    string sFile = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "_" + this.CALLAZA_p_Items["CALLAZA_EICO"].CALLAZA_p_ValueConverted + ".dflr";

                                    // The start date passed here comes from the parameter query
                                    // run at load. CALLAZA_EOD is written separately as LStart.
                                    if (CALLAZA_m_CreateLR_File(this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted, callaza_i_sStartDate, sDir, sFile))
                                    {
                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_03");

                                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                          callaza_i_sErrMsg + Environment.NewLine + sDir + sFile,
                                                                          1,
                                                                          "", "", ""
                                                                          );

                                        // With SMTP off, no mail is attempted. The else branch
                                        // shows the same _06 message used for a failed send,
                                        // together with the recipient address.
                                        if (bTemp == true)
                                        {
                                            // The subject is built from SAP-, the add-on owner,
                                            // _Licence Request: and the add-on name.
                                            string sSubject = "SAP-" + this.CALLAZA_p_AddOn.CALLAZA_p_AddOnOwner + "_Licence Request: " + this.CALLAZA_p_AddOn.CALLAZA_p_AddOnName;
                                            string sBody = this.callaza_i_sTextOBJ;

                                            CALLAZA_EmailViaSMTP sendEmail = new CALLAZA_EmailViaSMTP();
                                            sendEmail.CALLAZA_p_From = this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted;
                                            sendEmail.CALLAZA_p_To = this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted;
                                            sendEmail.CALLAZA_p_Subject = sSubject;
                                            sendEmail.CALLAZA_p_Body = sBody;
                                            sendEmail.CALLAZA_p_AttachmentFile = sDir + sFile;
                                            sendEmail.CALLAZA_p_Host = this.CALLAZA_p_Items["CALLAZA_ESMHO"].CALLAZA_p_ValueConverted;
                                            sendEmail.CALLAZA_p_Port = this.CALLAZA_m_ParseInt(this.CALLAZA_p_Items["CALLAZA_ESMPO"].CALLAZA_p_ValueConverted);
                                            sendEmail.CALLAZA_p_EnableSsl = (bool)this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_HSMSS");
                                            // Default credentials are used exactly when
                                            // authentication is off. User, password and domain are
                                            // set only when it is on.
                                            sendEmail.CALLAZA_p_UseDefaultCredentials = !bAuth;

                                            if (bAuth == true)
                                            {
                                                sendEmail.CALLAZA_p_User = this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_ValueConverted;
                                                sendEmail.CALLAZA_p_Password = callaza_i_sPassword;
                                                sendEmail.CALLAZA_p_Domain = this.CALLAZA_p_Items["CALLAZA_ESMDO"].CALLAZA_p_ValueConverted;
                                            }
                                            // An empty error text counts as success. Otherwise the
                                            // error text is shown first, followed by the _06
                                            // message with the recipient address.
                                            sendEmail.CALLAZA_m_SendEmail(false, out callaza_i_sErrMsg);

                                            if (callaza_i_sErrMsg == "")
                                            {
                                                //=============================================
                                                // Odoslali sme informacni email aj na nasu adresu: 
                                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_04");
                                                //=============================================

                                                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                                  callaza_i_sErrMsg + Environment.NewLine + this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted,
                                                                                  1,
                                                                                  "", "", ""
                                                                                  );
                                            }
                                            else
                                            {
                                                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                                  callaza_i_sErrMsg,
                                                                                  1,
                                                                                  "", "", ""
                                                                                  );
                                                //=============================================
                                                // Informacny email sa na nasu adresu: nepodarilo odoslat...
                                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_06");
                                                //=============================================

                                                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                                  callaza_i_sErrMsg + Environment.NewLine + this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted,
                                                                                  1,
                                                                                  "", "", ""
                                                                                  );
                                            }
                                        }
                                        else
                                        {
                                            //=============================================
                                            // Informacny email sa na nasu adresu: nepodarilo odoslat...
                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_06");
                                            //=============================================

                                            this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                              callaza_i_sErrMsg + Environment.NewLine + this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted,
                                                                              1,
                                                                              "", "", ""
                                                                              );
                                        }
                                        // The form closes whenever the file was written, whether
                                        // or not the mail went out. A failed write keeps the form
                                        // open after CALLAZA_m_CreateLR_File has shown its
                                        // message.
                                        this.CALLAZA_p_SboForm.Close();
                                    }
                                }
                            }
                            else
                            {
                                // Reached when authentication is on but the user or the password
                                // is missing. Only those two labels can be painted here.
                                callaza_i_alHighLight.Clear();
                                if (this.CALLAZA_p_Items["CALLAZA_ESMUS"].CALLAZA_p_ValueConverted == "")
                                    callaza_i_alHighLight.Add("CALLAZA_LSMUS");
                                if (callaza_i_sPassword == "")
                                    callaza_i_alHighLight.Add("CALLAZA_LSMPA");

                                CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "error");

                                //=============================================
                                // Nemate vyplnene povinne parametre SMTP servera: svetlo ruzovou farbou
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_08");
                                //=============================================
                                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                  callaza_i_sErrMsg,
                                                                  1,
                                                                  "", "", ""
                                                                  );
                            }
                        }
                        else
                        {
                            // Reached when SMTP is on and the host is empty.
                            callaza_i_alHighLight.Clear();
                            callaza_i_alHighLight.Add("CALLAZA_LSMHO");

                            CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "error");

                            //=============================================
                            // Nemate vyplneny server SMTP: svetlo ruzovou farbou
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_07");
                            //=============================================
                            this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                              callaza_i_sErrMsg,
                                                              1,
                                                              "", "", ""
                                                              );
                        }
                    }
                    else
                    {
                        // Reached when the range is reversed or ends before today. Both date
                        // labels are painted.
                        callaza_i_alHighLight.Clear();
                        callaza_i_alHighLight.Add("CALLAZA_LOD");
                        callaza_i_alHighLight.Add("CALLAZA_LDO");

                        CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "error");

                        //=============================================
                        // Nesedia datumy (od). (do)
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_02");
                        //=============================================
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                          callaza_i_sErrMsg,
                                                          1,
                                                          "", "", ""
                                                          );
                    }
                }
                else
                {
                    // Each empty required field has its label painted. This set matches the
                    // condition above and adds CALLAZA_EOD, CALLAZA_ETELF and CALLAZA_EEMP to the
                    // order button's set.
                    callaza_i_alHighLight.Clear();

                    if (this.CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LOD");

                    if (this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LDO");

                    if (this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LPARN");

                    if (this.CALLAZA_p_Items["CALLAZA_ETELF"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LTELF");

                    if (this.CALLAZA_p_Items["CALLAZA_EODO"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LODO");

                    if (this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LEMO");

                    if (this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LTELO");

                    if (this.CALLAZA_p_Items["CALLAZA_EEMP"].CALLAZA_p_ValueConverted == "")
                        callaza_i_alHighLight.Add("CALLAZA_LEMP");

                    CALLAZA_m_HighlightItems(ref callaza_i_alHighLight, "error");

                    //=============================================
                    // Nemate vyplnene povinne parametre: svetlo ruzovou farbou
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SendLicenceRequest_01");
                    //=============================================
                    this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                      callaza_i_sErrMsg,
                                                      1,
                                                      "", "", ""
                                                      );
                }
            }
            catch (Exception ex)
            {
                // An exception from any stage, including the mail call, ends here and its text is
                // shown.
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                    ex.Message,
                                    1,
                                    "", "", ""
                                    );
            }
        }
        /// <summary>
        /// Builds a DataSet holding a one-row table of request data, a modul table and, when the
        /// specific-info select returns rows, a specificinfo table. It writes the set as indented
        /// UTF-8 XML to the path plus file name. Returns true only when the write completed; any
        /// failure is shown in a message box and false is returned.
        /// </summary>
        private bool CALLAZA_m_CreateLR_File(string callaza_a_sUserName, string callaza_a_sStartDate, string callaza_a_sPath, string callaza_a_sFile)
        {
            bool bCreated = false;
            try
            {
                // WriteXml uses the DataSet name as the root element and each table name as the
                // element for its rows.
                DataSet callaza_l_dsLRFile = new DataSet("LicenceRequest");

                DataTable callaza_l_dtInfo = new DataTable("row");
                callaza_l_dtInfo.Columns.Add("FileVersion", typeof(string));
                callaza_l_dtInfo.Columns.Add("File", typeof(string));
                callaza_l_dtInfo.Columns.Add("Date", typeof(string));
                callaza_l_dtInfo.Columns.Add("StartDate", typeof(string));
                callaza_l_dtInfo.Columns.Add("AddOnOwner", typeof(string));
                callaza_l_dtInfo.Columns.Add("AddOnName", typeof(string));
                callaza_l_dtInfo.Columns.Add("AddOnVersion", typeof(string));
                callaza_l_dtInfo.Columns.Add("LngSpec", typeof(string));
                callaza_l_dtInfo.Columns.Add("ClientID", typeof(string));
                callaza_l_dtInfo.Columns.Add("ClientName", typeof(string));
                callaza_l_dtInfo.Columns.Add("ClientTel", typeof(string));
                callaza_l_dtInfo.Columns.Add("ClientAddress", typeof(string));
                callaza_l_dtInfo.Columns.Add("InstNr", typeof(string));
                callaza_l_dtInfo.Columns.Add("SystemNr", typeof(string));
                callaza_l_dtInfo.Columns.Add("HWKey", typeof(string));
                callaza_l_dtInfo.Columns.Add("DBVersion", typeof(string));
                callaza_l_dtInfo.Columns.Add("DBPlatform", typeof(string));
                callaza_l_dtInfo.Columns.Add("PartnerN", typeof(string));
                callaza_l_dtInfo.Columns.Add("SenderN", typeof(string));
                callaza_l_dtInfo.Columns.Add("SenderE", typeof(string));
                callaza_l_dtInfo.Columns.Add("SenderT", typeof(string));
                callaza_l_dtInfo.Columns.Add("TextOBJ", typeof(string));
                callaza_l_dtInfo.Columns.Add("LStart", typeof(string));
                callaza_l_dtInfo.Columns.Add("LStop", typeof(string));
                callaza_l_dtInfo.Columns.Add("Lic", typeof(string));

                callaza_l_dsLRFile.Tables.Add(callaza_l_dtInfo);

                DataRow newRow = callaza_l_dtInfo.NewRow();
                newRow["FileVersion"] = callaza_i_sDFLRVer;
                newRow["File"] = callaza_a_sFile;
                // Date is the current date as returned by the SQL date helper called with false.
                newRow["Date"] = this.CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                newRow["StartDate"] = callaza_a_sStartDate;
                newRow["AddOnOwner"] = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnOwner;
                newRow["AddOnName"] = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnName;
                newRow["AddOnVersion"] = this.CALLAZA_p_AddOn.CALLAZA_p_AddOnVersion;
                newRow["LngSpec"] = this.CALLAZA_p_AddOn.CALLAZA_p_LngSpecCL;
                newRow["ClientID"] = this.CALLAZA_p_Items["CALLAZA_EICO"].CALLAZA_p_ValueConverted;
                newRow["ClientName"] = this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted;
                newRow["ClientTel"] = this.CALLAZA_p_Items["CALLAZA_ETELF"].CALLAZA_p_ValueConverted;

                string sTemp = "";
                this.CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("Address", ref sTemp);
                newRow["ClientName"] = this.CALLAZA_p_Items["CALLAZA_EICON"].CALLAZA_p_ValueConverted;
                newRow["ClientAddress"] = sTemp;

                newRow["InstNr"] = this.CALLAZA_p_AddOn.CALLAZA_p_SBOInstallationNumber;
                newRow["SystemNr"] = this.CALLAZA_p_AddOn.CALLAZA_p_SBOSystemNumber;
                newRow["HWKey"] = this.CALLAZA_p_AddOn.CALLAZA_p_SBOHardwareKeyNumber;
                newRow["DBVersion"] = this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.Version.ToString();
                newRow["DBPlatform"] = "SQL";
                newRow["PartnerN"] = this.CALLAZA_p_Items["CALLAZA_EPARN"].CALLAZA_p_ValueConverted;
                newRow["SenderN"] = callaza_a_sUserName;
                newRow["SenderE"] = this.CALLAZA_p_Items["CALLAZA_EEMO"].CALLAZA_p_ValueConverted;
                newRow["SenderT"] = this.CALLAZA_p_Items["CALLAZA_ETELO"].CALLAZA_p_ValueConverted;
                // This is empty unless it was set through CALLAZA_p_TextOBJ. The same text is used
                // as the e-mail body.
                newRow["TextOBJ"] = callaza_i_sTextOBJ;
                newRow["LStart"] = this.CALLAZA_p_Items["CALLAZA_EOD"].CALLAZA_p_ValueConverted;
                newRow["LStop"] = this.CALLAZA_p_Items["CALLAZA_EDO"].CALLAZA_p_ValueConverted;
                // This is "Y" when CALLAZA_m_EnableOBJ found no existing licence count.
                newRow["Lic"] = (bool)callaza_i_htParams["Licencia"] ? "Y" : "N";

                callaza_l_dtInfo.Rows.Add(newRow);

                // The modul table is added to the DataSet even when no module is requested.
                DataTable tblModul = new DataTable("modul");
                tblModul.Columns.Add("code", typeof(string));
                tblModul.Columns.Add("subcode", typeof(string));
                tblModul.Columns.Add("free", typeof(string));

                callaza_l_dsLRFile.Tables.Add(tblModul);

                if (callaza_i_dtModuls.Rows.Count > 0)
                {
                    // Only modules marked CALLAZA_REQ='Y' are written, with their code, subcode
                    // and free flag.
                    DataRow[] arrTemp = callaza_i_dtModuls.Select("CALLAZA_REQ='Y'");
                    if (arrTemp.Length > 0)
                    {
                        foreach (DataRow rowTemp in arrTemp)
                        {
                            DataRow newRowMod = tblModul.NewRow();
                            newRowMod["code"] = rowTemp["CALLAZA_CODE"];
                            newRowMod["subcode"] = rowTemp["CALLAZA_SCODE"];
                            newRowMod["free"] = rowTemp["CALLAZA_FREE"];

                            tblModul.Rows.Add(newRowMod);
                        }
                    }
                }

                // The query result is renamed and attached as it is, so its column names become
                // the child element names in the file.
                if (callaza_i_sSelectSpecificInfo != "")
                {
                    DataTable tblSpecInfo = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_i_sSelectSpecificInfo);

                    if (tblSpecInfo.Rows.Count > 0)
                    {
                        tblSpecInfo.TableName = "specificinfo";
                        callaza_l_dsLRFile.Tables.Add(tblSpecInfo);
                    }
                }

                // XmlWriter.Create replaces an existing file of the same name. The using block
                // closes the writer before bCreated is set.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = System.Text.Encoding.UTF8;

                using (XmlWriter writer = XmlWriter.Create(callaza_a_sPath + callaza_a_sFile, settings))
                    callaza_l_dsLRFile.WriteXml(writer);

                bCreated = true;
            }
            catch (Exception ex)
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                    ex.Message,
                                    1,
                                    "", "", ""
                                    );
            }
            return bCreated;
        }
        /// <summary>
        /// Passes the key, its modifiers, the field item and a copy of the password to the business
        /// helper. The result is stored back only after the helper returns, so an exception leaves
        /// the earlier value.
        /// </summary>
        private void CALLAZA_m_CitajHeslo(ItemEvent pVal)
        {
            string sTemp = callaza_i_sPassword;

            this.CALLAZA_p_Bussiness.CALLAZA_m_CitajHeslo(pVal.CharPressed, pVal.Modifiers, this.CALLAZA_p_Items[pVal.ItemUID], ref sTemp);

            callaza_i_sPassword = sTemp;
        }
        /// <summary>
        /// Called only during load, so a PDF added later does not enable the button until the form
        /// is opened again.
        /// </summary>
        private bool CALLAZA_m_EnableLP()
        {
            return File.Exists(this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath + callaza_i_sFileLP);
        }
        /// <summary>
        /// Enables the order button only if the order template exists and the parameter query runs
        /// and its LicCnt parses as an integer. Example: a first row with LicCnt 3 gives Licencia
        /// false, so the file's Lic is N. No rows keep 0, giving true and Y. Any exception in the
        /// query or the parse disables the button and leaves File and Licencia unchanged.
        /// </summary>
        private bool CALLAZA_m_EnableOBJ()
        {
            bool bEnable = false;
            string sFileOBJ = this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath + callaza_i_sFileOBJ;

            if (File.Exists(sFileOBJ))
            {
                bEnable = true;
                try
                {
                    bool bLic = false;
                    string sCount = "0";
                    string sTemp = callaza_i_sSelectParam.Replace("callaza_parameter(SGCODE)", this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode);
                    sTemp = sTemp.Replace("callaza_parameter(NAS)", this.CALLAZA_p_AddOn.CALLAZA_p_TableNAS);

                    DataTable dtTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sTemp);
                    if (dtTemp.Rows.Count > 0)
                    {
                        callaza_i_sStartDate = dtTemp.Rows[0]["StartDate"].ToString();
                        sCount = dtTemp.Rows[0]["LicCnt"].ToString();
                    }
                    bLic = int.Parse(sCount) == 0;

                    callaza_i_htParams["File"] = sFileOBJ;
                    callaza_i_htParams["Licencia"] = bLic;
                }
                catch
                {
                    bEnable = false;
                }
            }
            return bEnable;
        }
        /// <summary>
        /// Tries AcroRd32.exe, then Acrobat.exe, quoting the path so that spaces survive. Only a
        /// failure of the second start is shown. A missing file does nothing.
        /// </summary>
        private void CALLAZA_m_ShowPDF(string callaza_a_sFilePath)
        {
            if (File.Exists(callaza_a_sFilePath))
            {
                try
                {
                    Process.Start("AcroRd32.exe", "\"" + callaza_a_sFilePath + "\"");
                }
                catch
                {
                    try
                    {
                        Process.Start("Acrobat.exe", "\"" + callaza_a_sFilePath + "\"");
                    }
                    catch (Exception ex)
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
                    }
                }
            }
        }
        /// <summary>
        /// Mode normal paints with -1 and mode error with 8421631. Any other mode leaves iColor at
        /// -9, and nothing is painted.
        /// </summary>
        private void CALLAZA_m_HighlightItems(ref ArrayList callaza_a_alItems, string callaza_a_sMode)
        {
            if (callaza_a_alItems.Count > 0)
            {
                int iColor = -9;
                switch (callaza_a_sMode)
                {
                    case "normal":
                        iColor = -1;
                        break;
                    case "error":
                        iColor = 8421631;     // LightPink
                        break;
                    default:
                        break;
                }
                if (iColor > -9)
                {
                    foreach (string sUID in callaza_a_alItems)
                    {
                        this.CALLAZA_p_Items[sUID].CALLAZA_p_SboItem.BackColor = iColor;
                    }
                }
            }
        }
        /// <summary>
        /// Starts the worker on a new STA thread and returns at once. The apartment state has to be
        /// set before Start, because it cannot be changed once the thread is running.
        /// </summary>
        private void CALLAZA_m_SetFolder()
        {
            try
            {
                Thread newThread = new Thread(new ThreadStart(CALLAZA_m_ThreadSetFolder));
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Asks for a folder only when CALLAZA_EODIR is empty. An empty result from the dialog ends
        /// the request with no message. The chosen folder gets a trailing backslash, is written
        /// back into CALLAZA_EODIR, and the form is put into update mode before the request runs.
        /// The finally block clears callaza_i_bThread even after an exception.
        /// </summary>
        private void CALLAZA_m_ThreadSetFolder()
        {
            try
            {
                callaza_i_bThread = true;
                // Unlike the other message lookups here, this one passes the add-on code as an
                // extra first argument.
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ThreadSetFolder_01");
                string sDir = this.CALLAZA_p_Items["CALLAZA_EODIR"].CALLAZA_p_ValueConverted;
                if (sDir == "")
                    sDir = this.CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialog(
                        Environment.SpecialFolder.Desktop,
                        callaza_i_sErrMsg
                        );
                if (sDir != "")
                {
                    if (sDir.EndsWith("\\") == false)
                        sDir = sDir + "\\";

                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(
                        this.CALLAZA_p_SboForm,
                        "CALLAZA_EODIR",
                        sDir
                        );

                    this.CALLAZA_m_ModeUpdate();

                    CALLAZA_m_SendLicenceRequest(this.CALLAZA_p_SboForm);
                }
            }
            catch (Exception ex)
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            finally
            {
                callaza_i_bThread = false;
            }
        }
        /// <summary>
        /// Returns -1 when the add-on has no modules or the mode is neither REQ nor REQ_NOT_FREE.
        /// Returns 0 when the add-on has modules but the form's table has no rows, and otherwise
        /// the count of matching rows. Example: three rows with CALLAZA_REQ Y, one of them with
        /// CALLAZA_FREE N, give 3 for REQ and 1 for REQ_NOT_FREE.
        /// </summary>
        public int CALLAZA_m_ModulCount(string callaza_a_sMode)
        {
            int Ret = -1;
            try
            {
                if (this.CALLAZA_p_AddOn.CALLAZA_p_Moduls.Count > 0)
                {
                    if (callaza_i_dtModuls.Rows.Count > 0)
                    {
                        switch (callaza_a_sMode)
                        {
                            case "REQ":
                                // Select filters with DataTable expression syntax. A filter that
                                // fails, such as on a missing column, is rethrown to the caller.
                                Ret = callaza_i_dtModuls.Select("CALLAZA_REQ='Y'").Length;
                                break;
                            case "REQ_NOT_FREE":
                                Ret = callaza_i_dtModuls.Select("CALLAZA_REQ='Y' AND CALLAZA_FREE='N'").Length;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                        Ret = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Ret;
        }
        #endregion
    }
}
