/*
 * Drives the add-on's database upgrade from a SAP Business One form. On load it reads the embedded
 * XML definitions for the add-on, company tables, stored procedures and objects. It then reads the
 * installed versions from the current or the older version user table, and shows installed and
 * required versions side by side. Pressing button "1" in update mode starts a worker thread. The
 * thread runs, in order, the table, stored-procedure and object phases through a fresh
 * CALLAZA_DBGenerSQL each, then a batch stored procedure, and finally writes a new version row.
 * Progress reaches the form through the generator's Inserting event, and the Storno button flags
 * the generator currently in use.
 */
using System;
using System.Collections;
using System.Data;
using DataTable = System.Data.DataTable;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Text;
using SAPbobsCOM;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.DBGenerSql;
using CALLAZA.Base.ProgressBar;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Record;
using CALLAZA.Base.StoredProcs;

namespace CALLAZA.REGPOKLADNA
{
	/// <summary>
	/// Upgrade form. Fields filled by CALLAZA_m_LoadForm and CALLAZA_m_InitializeResources are read
	/// later by the worker thread, so the load must finish before button "1" can start generation.
	/// </summary>
	public class CALLAZA_DBGENER : CALLAZA.Base.Form.CALLAZA_Form
	{
		// Premenne
		private CALLAZA_AddOn callaza_i_clsAddOn;
		/// <summary>
		/// Form name used as the key for every localized message looked up through CALLAZA_Lang in
		/// this class.
		/// </summary>
		private string callaza_i_sFormName = "CALLAZA_DBGENER";
		private string callaza_i_sErrMsg = string.Empty;
		/// <summary>
		/// Set after the first resize event has stored the original item positions; later resize
		/// events restore from callaza_i_htResize instead of recording again.
		/// </summary>
		private bool callaza_i_bResize = false;
		/// <summary>
		/// Holds the original Top/Left/Width values captured on the first resize, keyed as item id
		/// plus "_T", "_L" or "_W".
		/// </summary>
		private Hashtable callaza_i_htResize = new Hashtable();
		/// <summary>
		/// Generator of the phase that is running now; it is null between phases, so a Storno press
		/// then has nothing to cancel.
		/// </summary>
		private CALLAZA_DBGenerSQL callaza_i_clsDBGener;
		private CALLAZA_ProgressBar callaza_i_clsProgressBar;
		/// <summary>
		/// Characters per log line handed to each generator, derived from the text-area width in
		/// CALLAZA_m_AktualizaciaDbSpOb.
		/// </summary>
		private int callaza_i_iProcessMessageWidth;
		/// <summary>
		/// Phase results start as true so a phase that is skipped counts as passed in the combined
		/// checks after the phases.
		/// </summary>
		private bool callaza_i_bGenResultDB = true;
		private bool callaza_i_bGenResultSP = true;
		private bool callaza_i_bGenResultOB = true;
		/// <summary>
		/// Result of the batch stored procedure step; it is only recomputed when all three
		/// generation phases succeed.
		/// </summary>
		private bool callaza_i_bResultBA = true;
		/// <summary>
		/// Assigned in CALLAZA_m_InitItems; CALLAZA_m_ProgressMessage writes into it, so progress
		/// messages can only be shown after that call.
		/// </summary>
		private EditText callaza_DBGENER_sboTPS; // Textarea Posunutych Properties
		private EditText callaza_DBGENER_sboEPS; // Editbox Posunutej Properties
		/// <summary>
		/// Add-on name, prefix, code, version, language code and batch version all come from the
		/// first row of the "Addon" table in the add-on resource.
		/// </summary>
		private string callaza_i_sAddOnName = string.Empty;
		private string callaza_i_sAddOnPrefix = string.Empty;
		private string callaza_i_sAddOnCode = string.Empty;
		private string callaza_i_sAddOnVersionTable = string.Empty;
		/// <summary>
		/// Language code required by the resource, compared in CALLAZA_m_VerifyLngSpec with the
		/// code stored in the database.
		/// </summary>
		private string callaza_i_sAddOnLngSpec = string.Empty;
		/// <summary>
		/// Language code read from the "ln" column of the installed version row;
		/// CALLAZA_m_VerifyLngSpec may rewrite it to a two-letter form.
		/// </summary>
		private string callaza_i_sAddOnLngSpecEx = string.Empty;
		private string callaza_i_sAddOnVersion = string.Empty;
		/// <summary>
		/// Required versions taken from the "version" column of each resource; an empty SP or OB
		/// version makes the worker skip that phase.
		/// </summary>
		private string callaza_i_sCompanyFileVersion = string.Empty;
		private string callaza_i_sSPFileVersion = string.Empty;
		private string callaza_i_sOBFileVersion = string.Empty;
		private string callaza_i_sBAVersion = string.Empty;
		/// <summary>
		/// Resource file names; at load each is prefixed with the namespace of the assembly entry
		/// point's declaring type to form the manifest resource name.
		/// </summary>
		private string callaza_i_sResourceAddOn = "Resources.CALLAZA_Addon.xml";
		private string callaza_i_sResourceCompany = "Resources.CALLAZA_Company.xml";
		private string callaza_i_sResourceSP = "Resources.CALLAZA_SP.xml";
		private string callaza_i_sResourceOB = "Resources.CALLAZA_OB.xml";
		/// <summary>
		/// Worker running CALLAZA_m_AktualizaciaDbSpOb; the close handler aborts it if it is still
		/// there.
		/// </summary>
		private Thread callaza_i_WorkThread;
		/// <summary>
		/// Parsed resource definitions; a dataset stays null when its resource stream is not found.
		/// </summary>
		private DataSet callaza_i_dsAddonDataSet;
		private DataSet callaza_i_dsCompanyDataSet;
		private DataSet callaza_i_dsStoredProceduresDataSet;
		private DataSet callaza_i_dsObjectsDataSet;
		/// <summary>
		/// Item counts used to size the progress maximum: tables plus their columns,
		/// procedures/functions/indexes, and objects.
		/// </summary>
		private int callaza_i_iTablesFieldsCount;
		private int callaza_i_iSPCount;
		private int callaza_i_iOBCount;
		/// <summary>
		/// Length of the add-on name taken from the resource.
		/// </summary>
		private int callaza_i_iAddOnNum;
		/// <summary>
		/// Parsed from the first byte of the UTF-16 little-endian encoding of the prefix, e.g. a
		/// prefix starting with "A" gives the byte 65 and so the value 65.
		/// </summary>
		private int callaza_i_iProjectNum;
		private string callaza_i_sVysledokGenerovaniaDB = string.Empty;
		/// <summary>
		/// True when the installed version row carries a non-empty language code; only then is the
		/// language check enforced.
		/// </summary>
		private bool callaza_i_bAddOnLngSpec;
		/// <summary>
		/// Separator appended after each phase heading in the log text area.
		/// </summary>
		private string callaza_i_sPodciarknutie = "********************************************";
		/// <summary>
		/// Localized suffixes appended to each phase's closing message for success and failure.
		/// </summary>
		private string callaza_i_sResultOK="";
		private string callaza_i_sResultChyba="";
		/// <summary>
		/// Log file path, passed by reference into every CALLAZA_DBGenerSQL constructor; it is
		/// written to on batch errors and shown in the final failure message.
		/// </summary>
		private string callaza_i_sLogFile="";
		/// <summary>
		/// Rows of the older-layout version table, loaded at form load and copied into the current
		/// table by CALLAZA_m_WriteResultToCompany before the new version row.
		/// </summary>
		private DataTable callaza_i_dtVer2004;
		/// <summary>
		/// Installed and required versions in a fixed order, handed by reference to each generator.
		/// </summary>
		private ArrayList callaza_i_alVersions = new ArrayList();
        /// <summary>
        /// SQL templates loaded in the constructor by position 1 to 9 from the form's SQL source
        /// file; their "callaza_parameter" placeholders are replaced at load.
        /// </summary>
        private string callaza_i_sSelect2007_1 = "";
        private string callaza_i_sSelect2007_2 = "";
        private string callaza_i_sSelect2004_1 = "";
        private string callaza_i_sSelect2004_2 = "";
        private string callaza_i_sSelect2004_3 = "";
        private string callaza_i_sSelect2004_4 = "";
        private string callaza_i_sSelect2004_5 = "";
        private string callaza_i_sSelect2004_6 = "";
        private string callaza_i_sSelect2004_7 = "";
        // Konstruktor
        public CALLAZA_DBGENER(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
		{
			// Must be assigned before the next lines, because CALLAZA_p_Bussiness reads this field
			// to reach the business object used to load the SQL templates.
			callaza_i_clsAddOn = callaza_a_clsAddOn;
            // The first two templates target the current version table, indexes 3 to 9 the older
            // table layout.
            callaza_i_sSelect2007_1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelect2007_2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelect2004_1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelect2004_2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelect2004_3 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 5);
            callaza_i_sSelect2004_4 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 6);
            callaza_i_sSelect2004_5 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 7);
            callaza_i_sSelect2004_6 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 8);
            callaza_i_sSelect2004_7 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 9);
            // Fetched once here and reused as the ending of every phase's result message.
            callaza_i_sResultOK = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_DBGENER_01");
			callaza_i_sResultChyba = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_DBGENER_02");
		}
		#region Properties
		public CALLAZA_AddOn CALLAZA_p_AddOn // Vlastnosti
		{
			get{return callaza_i_clsAddOn;}
		}
		/// <summary>
		/// Forwards to the add-on's business object; it depends on callaza_i_clsAddOn being set.
		/// </summary>
		public CALLAZA_Bussiness CALLAZA_p_Bussiness
		{
			get{return callaza_i_clsAddOn.CALLAZA_p_Bussiness;}
		}
		#endregion
		#region Methods
		// Pri nacitani formulara
		protected override void CALLAZA_m_FormLoadEvent()
		{
			// Fills the form before the base load handler runs.
			CALLAZA_m_LoadForm();
			base.CALLAZA_m_FormLoadEvent();
		}
		// Formular
		private void CALLAZA_m_LoadForm()
		{
			// Any failure is rethrown to the caller, so a problem reading a resource or a version
			// query stops the form load.
			try
			{
                CALLAZA_DataSupply callaza_lcl_ds;
                // Sprístupni tlačidlá
                base.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);

                // Record which version table layout supplied the installed versions: the current
                // one or the older one.
                bool callaza_lcl_bAddOnVersionTableVer = false;
                bool callaza_lcl_bAddOnVersionTableVer2004 = false;
                string callaza_lcl_sSQL = "";
                string callaza_lcl_sSelect = "";
                string callaza_lcl_sSelectSP = "";
                string callaza_lcl_sAddonVersion = "";
                string callaza_lcl_sDatabaseVersion = "";
                string callaza_lcl_sStoredProceduresVersion = "";
                string callaza_lcl_sObjectsVersion = "";
                
				// Progress bar
				callaza_i_clsProgressBar = new CALLAZA_ProgressBar(this.CALLAZA_p_SboForm, "CALLAZA_EPB");
				// Instancie pre formular
				CALLAZA_m_InitializeResources();
				// Nastavenia casti formulara
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EAN", callaza_i_sAddOnName);
				// Offers every server type as a choice, then selects the type of the connected
				// company so it shows read-only information.
				this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_MSSQL.ToString(), "MSSQL");
				this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_DB_2.ToString(), "DB2");
				this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_SYBASE.ToString(), "SYBASE");
				this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_MSSQL2005.ToString(), "MSSQL_2005");
				this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_MAXDB.ToString(), "MAXDB");
                this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_SboComboBox.ValidValues.Add(BoDataServerTypes.dst_MSSQL2008.ToString(), "MSSQL_2008");
                this.CALLAZA_p_Items["CALLAZA_CTS"].CALLAZA_p_Value = this.CALLAZA_p_SboCompany.DbServerType.ToString();
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EAS", this.CALLAZA_p_SboCompany.Server);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ENF", this.CALLAZA_p_SboCompany.CompanyName);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_END", this.CALLAZA_p_SboCompany.CompanyDB);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EVD", this.CALLAZA_p_SboCompany.Version.ToString());
				// Nacitanie verzie z databazy
				callaza_i_sAddOnVersionTable = CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + "VER";
                // First query against the current table; it must return exactly one row whose
                // "pocet" is the string "5" before the version row is read.
                callaza_lcl_sSelect = callaza_i_sSelect2007_1.Replace("callaza_parameter", callaza_i_sAddOnVersionTable);
                callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value == "5")
				{
                    // Second query takes the table name and the add-on code and returns the
                    // installed versions in columns ad, db, sp, ob and ln.
                    callaza_lcl_sSelect = callaza_i_sSelect2007_2.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);
                    callaza_lcl_sSelect = callaza_lcl_sSelect.Replace("callaza_parameter2", callaza_i_sAddOnCode);
                    callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                    // With no rows the current table is treated as not holding this add-on, and
                    // the older layout is tried next.
                    if (callaza_lcl_ds.CALLAZA_p_Rows.Count > 0)
					{
                        callaza_lcl_sAddonVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ad"].CALLAZA_p_Value;
                        callaza_lcl_sDatabaseVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["db"].CALLAZA_p_Value;
                        callaza_lcl_sStoredProceduresVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["sp"].CALLAZA_p_Value;
                        callaza_lcl_sObjectsVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ob"].CALLAZA_p_Value;
						callaza_lcl_bAddOnVersionTableVer = true;
						callaza_i_sAddOnLngSpecEx = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ln"].CALLAZA_p_Value;
						// Language enforcement follows whether the stored code is empty, not
						// whether the resource defines one.
						callaza_i_bAddOnLngSpec = callaza_i_sAddOnLngSpecEx == "" ? false : true;
					}
				}
				// Fallback to the older layout, whose table name inserts the add-on prefix between
				// namespace and "VER".
				if (!callaza_lcl_bAddOnVersionTableVer) // VER
				{
					callaza_i_sAddOnVersionTable = CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + callaza_i_sAddOnPrefix + "VER";
                    callaza_lcl_sSelect = callaza_i_sSelect2004_1.Replace("callaza_parameter", callaza_i_sAddOnVersionTable);
                    callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                    // The table must be found (non-zero "pocet") and then the second older-layout
                    // check must return exactly "2" before the version is read.
                    if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0")
					{
                        callaza_lcl_sSelect = callaza_i_sSelect2004_2.Replace("callaza_parameter", callaza_i_sAddOnVersionTable);
                        callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                        if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value == "2")
						{
                            // sucasna
                            callaza_lcl_sSQL = callaza_i_sSelect2004_6.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);
                            // Two queries are built in parallel: one reads the current version,
                            // the other (kept in callaza_lcl_sSelectSP) later loads all rows for
                            // copying.
                            callaza_lcl_sSelectSP = callaza_i_sSelect2004_7.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);

                            // Each of the next three checks asks whether an optional column
                            // exists; if so its name goes into the placeholder, otherwise the SQL
                            // literal '' keeps the column position filled.
                            callaza_lcl_sSelect = callaza_i_sSelect2004_3.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);
                            callaza_lcl_sSelect = callaza_lcl_sSelect.Replace("callaza_parameter2", CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace);
                            callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                            if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0")
                            {
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter2", "U_CALLAZA_VRCL");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter2", "U_CALLAZA_VRCL");
                            }
							else
							{
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter2", "''");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter2", "''");
							}
                            callaza_lcl_sSelect = callaza_i_sSelect2004_4.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);
                            callaza_lcl_sSelect = callaza_lcl_sSelect.Replace("callaza_parameter2", CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace);
                            callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                            if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0")
                            {
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter3", "U_CALLAZA_VSP");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter3", "U_CALLAZA_VSP");
                            }
							else
							{
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter3", "''");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter3", "''");
							}
                            callaza_lcl_sSelect = callaza_i_sSelect2004_5.Replace("callaza_parameter1", callaza_i_sAddOnVersionTable);
                            callaza_lcl_sSelect = callaza_lcl_sSelect.Replace("callaza_parameter2", CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace);
                            callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSelect);
                            if (callaza_lcl_ds.CALLAZA_p_Rows.Count == 1 && callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0")
                            {
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter4", "U_CALLAZA_LNGM");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter4", "U_CALLAZA_LNGM");
							}
							else
							{
                                callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter4", "''");
                                callaza_lcl_sSelectSP = callaza_lcl_sSelectSP.Replace("callaza_parameter4", "''");
							}
                            // Runs the version query assembled above; the older layout stores no
                            // objects version, so that value is blank.
                            callaza_lcl_ds = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSQL);
                            if (callaza_lcl_ds.CALLAZA_p_Rows.Count > 0)
							{
                                callaza_lcl_sAddonVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ad"].CALLAZA_p_Value;
                                callaza_lcl_sDatabaseVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["db"].CALLAZA_p_Value;
                                callaza_lcl_sStoredProceduresVersion = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["sp"].CALLAZA_p_Value;
                                callaza_lcl_sObjectsVersion = "";
                                callaza_lcl_bAddOnVersionTableVer2004 = true;
                                callaza_i_sAddOnLngSpecEx = callaza_lcl_ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ln"].CALLAZA_p_Value;
                                callaza_i_bAddOnLngSpec = callaza_i_sAddOnLngSpecEx == "" ? false : true;
							}
						}
					}
				}
				// Reached for both the older layout and a fresh install; only the older layout has
				// rows to preserve.
				if (!callaza_lcl_bAddOnVersionTableVer) // VER
				{
					if (callaza_lcl_bAddOnVersionTableVer2004)
					{
                        // Load the rows through the copy query; CALLAZA_m_WriteResultToCompany
                        // later reads columns db, ad, cl, dt, sp and ln from it.
                        callaza_i_dtVer2004 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lcl_sSelectSP);
					}
					// The name is switched back to the current table even when the old one was
					// found, so generation and the final version write target the new table. The
					// old rows are kept in callaza_i_dtVer2004 and copied over on success.
					callaza_i_sAddOnVersionTable = CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + "VER";
				}
				// The "...2" fields show required versions from the resources and the add-on, the
				// "...1" fields the installed ones.
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EAD2", callaza_i_sAddOnVersion);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EDB2", callaza_i_sCompanyFileVersion);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESP2", callaza_i_sSPFileVersion);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOB2", callaza_i_sOBFileVersion);
				CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECL2", CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionRef);
				
				// callaza_i_alVersions always holds ten entries: five installed versions (add-on,
				// database, SP, objects, code list), followed by five required versions in the
				// same order. The installed ones are blank when nothing is installed. The entries
				// are passed to CALLAZA_DBGenerSQL by position, so this order must not change.
				if (callaza_lcl_bAddOnVersionTableVer || callaza_lcl_bAddOnVersionTableVer2004)
				{
					CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EAD1", callaza_lcl_sAddonVersion);
					CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EDB1", callaza_lcl_sDatabaseVersion);
					CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESP1", callaza_lcl_sStoredProceduresVersion);
					CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOB1", callaza_lcl_sObjectsVersion);
					CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECL1", CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionCur);
					// ArrayList
                    callaza_i_alVersions.Add(callaza_lcl_sAddonVersion);
                    callaza_i_alVersions.Add(callaza_lcl_sDatabaseVersion);
                    callaza_i_alVersions.Add(callaza_lcl_sStoredProceduresVersion);
                    callaza_i_alVersions.Add(callaza_lcl_sObjectsVersion);
					callaza_i_alVersions.Add(CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionCur);
				}
				else
				{
					// Nothing installed: five blanks keep the required versions at positions five
					// to nine.
					callaza_i_alVersions.Add("");
					callaza_i_alVersions.Add("");
					callaza_i_alVersions.Add("");
					callaza_i_alVersions.Add("");
					callaza_i_alVersions.Add("");
				}
				callaza_i_alVersions.Add(callaza_i_sAddOnVersion);
				callaza_i_alVersions.Add(callaza_i_sCompanyFileVersion);
				callaza_i_alVersions.Add(callaza_i_sSPFileVersion);
				callaza_i_alVersions.Add(callaza_i_sOBFileVersion);
				callaza_i_alVersions.Add(CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionRef);
				// Sprístubni mód formulára
				if (this.CALLAZA_p_AddOn.CALLAZA_p_AddOnAllOK)
				{
					// When the add-on reports everything up to date the form opens in OK mode,
					// which keeps button "1" from starting generation.
					this.CALLAZA_m_ModeOk();
				}
				else
				{
					this.CALLAZA_m_ModeUpdate();
				}
			}
			catch (Exception callaza_a_Err)
			{
				throw callaza_a_Err;
			}
		}
		// Po zmene velkosti formulara
		protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			// Tracks whether Freeze(true) was called so the finally block only unfreezes a form it
			// froze.
			bool callaza_lcl_bLocked = false;
			try
			{
				// Every resize after the first puts the labels back at their recorded positions
				// and places each edit box 15 below its label.
				if (callaza_i_bResize)
				{
					this.CALLAZA_p_SboForm.Freeze(true);
					callaza_lcl_bLocked = true;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Top = (int)callaza_i_htResize["CALLAZA_LNF_T"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Left = (int)callaza_i_htResize["CALLAZA_LNF_L"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ENF").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Top + 15;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_ENF").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Left;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Top = (int)callaza_i_htResize["CALLAZA_LND_T"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Left = (int)callaza_i_htResize["CALLAZA_LND_L"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_END").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Top + 15;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_END").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Left;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Top = (int)callaza_i_htResize["CALLAZA_LVD_T"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Left = (int)callaza_i_htResize["CALLAZA_LVD_L"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EVD").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Top + 15;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EVD").Left = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Left;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Top = (int)callaza_i_htResize["CALLAZA_TPS_T"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Left = (int)callaza_i_htResize["CALLAZA_TPS_L"];
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Width = (int)callaza_i_htResize["CALLAZA_TPS_W"];
					// The log area fills the space down to 5 above the status edit box, so its
					// height follows the form size.
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Height = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EPS").Top - this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Top - 5;
				}
				else
				{
					// First resize: remember the starting layout. Hashtable.Add throws on repeated
					// keys, which is why the flag below makes this branch run once.
					callaza_i_htResize.Add("CALLAZA_LNF_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Top);
					callaza_i_htResize.Add("CALLAZA_LNF_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LNF").Left);
					callaza_i_htResize.Add("CALLAZA_LND_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Top);
					callaza_i_htResize.Add("CALLAZA_LND_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LND").Left);
					callaza_i_htResize.Add("CALLAZA_LVD_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Top);
					callaza_i_htResize.Add("CALLAZA_LVD_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LVD").Left);
					callaza_i_htResize.Add("CALLAZA_TPS_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Top);
					callaza_i_htResize.Add("CALLAZA_TPS_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Left);
					callaza_i_htResize.Add("CALLAZA_TPS_W", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Width);
					callaza_i_bResize = true;
				}
			}
			catch{}
			finally
			{
				if (callaza_lcl_bLocked) {this.CALLAZA_p_SboForm.Freeze(false);}
			}
			base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		#region CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE
		protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
		{			
			// Defaults to letting the event continue; only a missing connection cancels it.
			BubbleEvent = true;
			try
			{
				switch (pVal.ItemUID)
				{
					case "1":  // Aktualizácia databázy
					{
						// Generation only starts in update mode; in OK mode the press goes
						// straight to the base handler.
						if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
						{
							if (this.CALLAZA_m_GetDBAccess())
							{
								// Returns as soon as the worker thread starts, so the base handler
								// runs while generation continues in the background.
								this.CALLAZA_m_DBGenerator();
							}
							else
							{
								// Without a company connection the press is cancelled and no
								// thread starts.
								BubbleEvent = false;
							}
						}
						break;
					}
					case "CALLAZA_BST":  // Storno
					{
						// Cancellation reaches only the generator of the phase in progress; each
						// new phase creates its generator with Storno reset to false.
						if (this.callaza_i_clsDBGener != null)
						{
							this.callaza_i_clsDBGener.CALLAZA_p_Storno = true;
						}
						break;
					}
				}
			}
			catch{}
			// The base handler is skipped when the press was cancelled above.
			if (BubbleEvent)
			{
				base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}
		#endregion
		// Po zatvoreni formulara
		protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			try
			{
				// Stop the thread
				if (this.callaza_i_WorkThread != null && this.callaza_i_WorkThread.ThreadState != ThreadState.Aborted)
				{
					// Aborts the worker if it still exists and is not already aborted.
					this.callaza_i_WorkThread.Abort();
				}
				// After all three parts pass their tests the code list is checked against the
				// reference version and the outcome is shown to the user.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_CompanyTestOK && this.CALLAZA_p_AddOn.CALLAZA_p_CompanySPTestOK && this.CALLAZA_p_AddOn.CALLAZA_p_CompanyOBTestOK)
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_CompanyCLTestOK = this.CALLAZA_p_AddOn.CALLAZA_m_TestCodeList(CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionRef, callaza_i_sAddOnVersionTable, true, false);
					if (this.CALLAZA_p_AddOn.CALLAZA_p_CompanyCLTestOK)
					{
						callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FORM_CLOSE_BeforeActionFALSE_01");
					}
					else
					{
						callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_FORM_CLOSE_BeforeActionFALSE_02");
					}
					this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK", "", "");
				}
			}
			catch{}
			// Set back on even if the checks above threw; the worker turns it off at the start of
			// generation.
			this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = true;
			base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		// Nacitanie definicii
		private void CALLAZA_m_InitializeResources()
		{
			// Get Current Assembly refrence 
			Assembly callaza_lcl_CurrentAssembly = Assembly.GetExecutingAssembly();
			// Each of the four resources is optional; a missing stream leaves its dataset null and
			// its version string empty.
			string callaza_lcl_sObjectResourceName = string.Empty;
			Stream callaza_lcl_Stream = null;
			// Addon definition
			callaza_lcl_sObjectResourceName = callaza_lcl_CurrentAssembly.EntryPoint.DeclaringType.Namespace + "." + callaza_i_sResourceAddOn;
			// Resource name example: an entry-point namespace "Ns" gives
			// "Ns.Resources.CALLAZA_Addon.xml".
			callaza_lcl_Stream = callaza_lcl_CurrentAssembly.GetManifestResourceStream(callaza_lcl_sObjectResourceName);
			if (callaza_lcl_Stream != null)
			{
				callaza_i_dsAddonDataSet = new DataSet();
				callaza_i_dsAddonDataSet.ReadXml(callaza_lcl_Stream, XmlReadMode.Auto);
				callaza_lcl_Stream.Close();
				// Every value is read from row 0 of the "Addon" table, so the resource must hold
				// that table with at least one row.
				callaza_i_sAddOnName = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["name"].ToString();
				callaza_i_iAddOnNum = callaza_i_sAddOnName.Length;
				callaza_i_sAddOnPrefix = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["prefix"].ToString();
				Byte[] callaza_lcl_arb = new Byte[1];
				callaza_lcl_arb = System.Text.Encoding.Unicode.GetBytes(callaza_i_sAddOnPrefix);
				callaza_i_iProjectNum = this.CALLAZA_m_ParseInt(callaza_lcl_arb[0].ToString());
				callaza_i_sAddOnCode = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["addoncode"].ToString();
				callaza_i_sAddOnVersion = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["addonversion"].ToString();
				callaza_i_sAddOnLngSpec = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["lngspec"].ToString();
				callaza_i_sBAVersion = callaza_i_dsAddonDataSet.Tables["Addon"].Rows[0]["baversion"].ToString();
			}
			// Company definition
			callaza_lcl_sObjectResourceName = callaza_lcl_CurrentAssembly.EntryPoint.DeclaringType.Namespace + "." + callaza_i_sResourceCompany;
			callaza_lcl_Stream = callaza_lcl_CurrentAssembly.GetManifestResourceStream(callaza_lcl_sObjectResourceName);
			if (callaza_lcl_Stream != null)
			{
				callaza_i_dsCompanyDataSet = new DataSet();
				callaza_i_dsCompanyDataSet.ReadXml(callaza_lcl_Stream, XmlReadMode.Auto);
				callaza_lcl_Stream.Close();
				// Counted before reading the version so the progress maximum includes tables and
				// columns.
				callaza_i_iTablesFieldsCount = this.CALLAZA_m_GetPocetPoloziekDB(callaza_i_dsCompanyDataSet);
				callaza_i_sCompanyFileVersion = callaza_i_dsCompanyDataSet.Tables["Company"].Rows[0]["version"].ToString();
			}
			// Stored Procedure definition
			callaza_lcl_sObjectResourceName = callaza_lcl_CurrentAssembly.EntryPoint.DeclaringType.Namespace + "." + callaza_i_sResourceSP;
			callaza_lcl_Stream = callaza_lcl_CurrentAssembly.GetManifestResourceStream(callaza_lcl_sObjectResourceName);
			if (callaza_lcl_Stream != null)
			{
				// Depending on CALLAZA_p_Sec, the SP and object definitions are either encrypted
				// or plain XML.
				if (CALLAZA_p_AddOn.CALLAZA_p_Sec)
				{
                    // The argument "A" is passed unchanged to CALLAZA_m_DecryptDataG, and the
                    // returned text is parsed as XML.
                    string callaza_lcl_sDecrypted = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", callaza_lcl_Stream);
					callaza_lcl_Stream.Close();
					StringReader callaza_lcl_sr = new StringReader(callaza_lcl_sDecrypted);
					callaza_i_dsStoredProceduresDataSet = new DataSet();
					callaza_i_dsStoredProceduresDataSet.ReadXml(callaza_lcl_sr, XmlReadMode.Auto);
					callaza_lcl_sr.Close();
				}
				else
				{
					callaza_i_dsStoredProceduresDataSet = new DataSet();
					callaza_i_dsStoredProceduresDataSet.ReadXml(callaza_lcl_Stream, XmlReadMode.Auto);
					callaza_lcl_Stream.Close();
				}
				// The SP total adds the rows of "procedure", "function" and "index" tables, each
				// only when present; e.g. 6 procedures and 2 indexes give 8.
				if (callaza_i_dsStoredProceduresDataSet.Tables.Contains("procedure"))
				{
					callaza_i_iSPCount += callaza_i_dsStoredProceduresDataSet.Tables["procedure"].Rows.Count;
				}
				if (callaza_i_dsStoredProceduresDataSet.Tables.Contains("function"))
				{
					callaza_i_iSPCount += callaza_i_dsStoredProceduresDataSet.Tables["function"].Rows.Count;
				}
				if (callaza_i_dsStoredProceduresDataSet.Tables.Contains("index"))
				{
					callaza_i_iSPCount += callaza_i_dsStoredProceduresDataSet.Tables["index"].Rows.Count;
				}
				// The "SP" table with a "version" column must exist, or loading the form fails.
				callaza_i_sSPFileVersion = callaza_i_dsStoredProceduresDataSet.Tables["SP"].Rows[0]["version"].ToString();
			}
			// Objects definition
			callaza_lcl_sObjectResourceName = callaza_lcl_CurrentAssembly.EntryPoint.DeclaringType.Namespace + "." + callaza_i_sResourceOB;
			callaza_lcl_Stream = callaza_lcl_CurrentAssembly.GetManifestResourceStream(callaza_lcl_sObjectResourceName);
			if (callaza_lcl_Stream != null)
			{
				if (CALLAZA_p_AddOn.CALLAZA_p_Sec)
				{
                    string callaza_lcl_sDecrypted = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", callaza_lcl_Stream);
					callaza_lcl_Stream.Close();
					StringReader callaza_lcl_sr = new StringReader(callaza_lcl_sDecrypted);
					callaza_i_dsObjectsDataSet = new DataSet();
					// A schema file on disk, when found, is loaded before the data so the XML is
					// read into its column definitions.
					if (File.Exists(callaza_i_clsAddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_OB" + callaza_i_clsAddOn.CALLAZA_p_SchemaExtension))
					{
						callaza_i_dsObjectsDataSet.ReadXmlSchema(callaza_i_clsAddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_OB" + callaza_i_clsAddOn.CALLAZA_p_SchemaExtension);
					}
					callaza_i_dsObjectsDataSet.ReadXml(callaza_lcl_sr, XmlReadMode.Auto);
					callaza_lcl_sr.Close();
				}
				else
				{
					callaza_i_dsObjectsDataSet = new DataSet();
					if (File.Exists(callaza_i_clsAddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_OB" + callaza_i_clsAddOn.CALLAZA_p_SchemaExtension))
					{
						callaza_i_dsObjectsDataSet.ReadXmlSchema(callaza_i_clsAddOn.CALLAZA_p_SchemaDirectoryPath + "CALLAZA_OB" + callaza_i_clsAddOn.CALLAZA_p_SchemaExtension);
					}
					callaza_i_dsObjectsDataSet.ReadXml(callaza_lcl_Stream, XmlReadMode.Auto);
					callaza_lcl_Stream.Close();
				}
				// One progress step per row of the "Object" table.
				callaza_i_iOBCount = callaza_i_dsObjectsDataSet.Tables["Object"].Rows.Count;
				callaza_i_sOBFileVersion = callaza_i_dsObjectsDataSet.Tables["OB"].Rows[0]["version"].ToString();
			}
		}
		// Zistenie celkoveho poctu poloziek databazy
		private int CALLAZA_m_GetPocetPoloziekDB(DataSet callaza_a_dsCompanyDataSet)
		{
            // Counts each table row once plus one for each of its child columns via the
            // "Table_Column" relation; e.g. tables with 3 and 4 columns give 9.
            int callaza_lcl_iPocet = 0;
			string callaza_lcl_sRelationName = "Table_Column";
			DataRow callaza_lcl_CurrRow;
			DataRow[] callaza_lcl_TableColumnRows;
			foreach(object callaza_lcl_obj in callaza_a_dsCompanyDataSet.Tables["Table"].Rows)
			{
				callaza_lcl_CurrRow = (DataRow)callaza_lcl_obj;
				// Requires the company resource to define a relation named "Table_Column" between
				// the table and column tables.
				callaza_lcl_TableColumnRows = callaza_lcl_CurrRow.GetChildRows(callaza_lcl_sRelationName);
				for(int callaza_lcl_i = 0; callaza_lcl_i < callaza_lcl_TableColumnRows.Length; callaza_lcl_i++)
				{
					callaza_lcl_iPocet++;
				}
				// Adds the table itself after its columns.
				callaza_lcl_iPocet++;
			}
			return callaza_lcl_iPocet;
		}
		// Generovanie databazy
		private void CALLAZA_m_DBGenerator()
		{
			try
			{
				// Pripravi objekty na prislusnych formulari
				this.CALLAZA_m_InitItems();
				// Generation runs off the UI thread so the form can still receive the Storno
				// press.
				callaza_i_WorkThread = new Thread(new ThreadStart(CALLAZA_m_AktualizaciaDbSpOb));
				callaza_i_WorkThread.Start();
			}
			catch (Exception Err)
			{
				throw Err;
			}
		}
		// Pripojenie k databaze
		private bool CALLAZA_m_GetDBAccess()
		{
			// Access is judged only by the company object's Connected flag.
			return this.CALLAZA_p_SboCompany.Connected;
		}
		#region "CALLAZA_m_InitItems"
		// Pripravi objekty
		private void CALLAZA_m_InitItems()
		{
			try
			{
				// EditText - Log
				this.callaza_DBGENER_sboTPS = (EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS").Specific;
				// Clears the log and status fields before a new run so messages from an earlier
				// run are not kept.
				this.callaza_DBGENER_sboTPS.String = "";
				// EditText - Status
				this.callaza_DBGENER_sboEPS = (EditText)this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EPS").Specific;
				this.callaza_DBGENER_sboEPS.String = "";
				// Iba pre istotu
				this.callaza_i_clsProgressBar.CALLAZA_m_Restore();
			}
			catch (Exception Err)
			{
				throw Err;
			}
		}
		#endregion
		// Pre Tread proces
		private void CALLAZA_m_AktualizaciaDbSpOb()
		{
			// Runs on the worker thread. Buttons "1" and "2" stay disabled and Storno enabled
			// until the run ends or an error is caught.
			try
			{
				string callaza_lcl_sErrMsg = string.Empty;
				// Vypnut tlacidla
				this.CALLAZA_m_SwitchItemEnable("1", false);
				this.CALLAZA_m_SwitchItemEnable("2", false);
				this.CALLAZA_m_SwitchItemEnable("CALLAZA_BST", true);
				// Start
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_AktualizaciaDbSpOb_01");
				this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg);
				// Spravnost kodu jazykovej varianty
				if (this.CALLAZA_m_VerifyLngSpec(out callaza_lcl_sErrMsg))
				{
					// 1. Pocet poloziek
					int callaza_lcl_iMaxCounter = 0;
					// The progress maximum counts only the parts that still need generating. It is
					// shared across phases through callaza_lcl_iIncrementCount.
					if (!CALLAZA_p_AddOn.CALLAZA_p_CompanyTestOK)
					{
						// Example: 40 tables and columns, 10 SP items and 5 objects with the SP
						// test already passed give a maximum of 45.
						callaza_lcl_iMaxCounter += callaza_i_iTablesFieldsCount;
					}
					if (!CALLAZA_p_AddOn.CALLAZA_p_CompanySPTestOK)
					{
						callaza_lcl_iMaxCounter += callaza_i_iSPCount;
					}
					if (!CALLAZA_p_AddOn.CALLAZA_p_CompanyOBTestOK)
					{
						callaza_lcl_iMaxCounter += callaza_i_iOBCount;
					}
					// Incremented by reference inside each generator so the progress bar continues
					// across phases instead of restarting.
					int callaza_lcl_iIncrementCount = 0;
					// 2. Sirka spravy pre zobrazenie
	                Item callaza_lcl_Item = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_TPS");  // Citat z textareaTPS
					int callaza_lcl_iMod;
                    // Roughly five pixels per character minus a margin, e.g. a width of 400 gives
                    // 400 / 5 - 10 = 70.
                    callaza_i_iProcessMessageWidth = (Math.DivRem(callaza_lcl_Item.Width, 5, out callaza_lcl_iMod) - 10);
					// 3. Rozbehne proces
					// vypne system
					this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = false;
					// A part whose test has already passed is not regenerated.
					if (!CALLAZA_p_AddOn.CALLAZA_p_CompanyTestOK)
					{
						// databaza
						callaza_i_bGenResultDB = this.CALLAZA_m_GenerateStructureDB(callaza_lcl_iMaxCounter, ref callaza_lcl_iIncrementCount);
					}
					else
					{
						callaza_i_bGenResultDB = true;
					}
					// When the table phase fails the SP and object phases are skipped and their
					// flags keep the values they already had.
					if (callaza_i_bGenResultDB)
					{
						// SP
						if (callaza_i_sSPFileVersion != string.Empty && !CALLAZA_p_AddOn.CALLAZA_p_CompanySPTestOK)
						{
							// Skipped when the SP resource was missing (empty version) or the
							// installed SPs already pass.
							callaza_i_bGenResultSP = this.CALLAZA_m_GenerateStoredProcedures(callaza_lcl_iMaxCounter, ref callaza_lcl_iIncrementCount);
						}
						else
						{
							callaza_i_bGenResultSP = true;
						}
						// OB
						if (callaza_i_sOBFileVersion != string.Empty && !CALLAZA_p_AddOn.CALLAZA_p_CompanyOBTestOK)
						{
							callaza_i_bGenResultOB = this.CALLAZA_m_GenerateObjects(callaza_lcl_iMaxCounter, ref callaza_lcl_iIncrementCount);
						}
						else
						{
							callaza_i_bGenResultOB = true;
						}
					}
					// The batch procedure runs only after all three phases succeeded.
					if (callaza_i_bGenResultDB && callaza_i_bGenResultSP && callaza_i_bGenResultOB)
					{
						callaza_i_bResultBA = this.CALLAZA_m_BatchActions();
					}
					// zapne system
					if (callaza_i_bGenResultDB && callaza_i_bGenResultSP && callaza_i_bGenResultOB && callaza_i_bResultBA)
					{
						// ok
						this.CALLAZA_m_WriteResultToCompany(callaza_i_sAddOnVersionTable);
                        // Runs after the version row write, without checking whether that write
                        // succeeded.
                        CALLAZA_p_Bussiness.m_SendUpgradeMail();
					}
					else
					{
						// chyba
                        callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_AktualizaciaDbSpOb_02");
						this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg);
                        // The failure message includes the log file path collected by the
                        // generators.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_AktualizaciaDbSpOb_03") + '\r' + '\n' + callaza_i_sLogFile;
						this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "OK", "", "");
					}
				}
				else
				{
					// Only the language mismatch message is shown; buttons are re-enabled below as
					// after a normal run.
					this.CALLAZA_m_ProgressMessage(callaza_lcl_sErrMsg);
				}
				// Zapnut tlacidla
				this.CALLAZA_m_SwitchItemEnable("1", true);
				this.CALLAZA_m_SwitchItemEnable("2", true);
				this.CALLAZA_m_SwitchItemEnable("CALLAZA_BST", false);
			}
			catch (Exception callaza_a_Err)
			{
				// Restores metadata refresh and buttons, and shows the error text; failures while
				// doing so are swallowed because this runs on the worker thread.
				try
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MetadataAutoRefresh = true;
					this.CALLAZA_m_SwitchItemEnable("1", true);
					this.CALLAZA_m_SwitchItemEnable("2", true);
					this.CALLAZA_m_SwitchItemEnable("CALLAZA_BST", false);
					this.CALLAZA_m_ProgressMessage("\r\n\r\n" + callaza_a_Err.Message);
				}
				catch{}
			}
		}
		// Kontrola korektnosti kodu jazykovej varianty
		private bool CALLAZA_m_VerifyLngSpec(out string callaza_a_sErrorMessage)
		{
			bool callaza_lcl_bRetVal = false;
			callaza_a_sErrorMessage = string.Empty;
			// Je nadefinovana?
			if (callaza_i_bAddOnLngSpec && !callaza_i_sAddOnLngSpec.Equals(string.Empty))
			{
				// Three-letter stored codes are shortened before comparing, e.g. "SVK" becomes
				// "SK" and matches a resource code "SK".
				switch (callaza_i_sAddOnLngSpecEx)
				{
					case "SVK":
					{
						callaza_i_sAddOnLngSpecEx = "SK";
						break;
					}
					case "CZE":
					{
						callaza_i_sAddOnLngSpecEx = "CZ";
						break;
					}
				}
				if (callaza_i_sAddOnLngSpec == callaza_i_sAddOnLngSpecEx)
				{
					callaza_lcl_bRetVal = true;
				}
				else
				{
					callaza_a_sErrorMessage = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VerifyLngSpec_01");
					// The message names the stored code, e.g. a stored "CZE" against resource "SK"
					// reports "CZ".
					callaza_a_sErrorMessage = callaza_a_sErrorMessage.Replace("%par1%", callaza_i_sAddOnLngSpecEx) ;
				}
			}
			else
			{
				callaza_lcl_bRetVal = true;
			}
			return callaza_lcl_bRetVal;
		}
		// Generovanie databazy
		private bool CALLAZA_m_GenerateStructureDB(int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
		{
			// Starts false so an exception ends with the failure message in the finally block.
			bool callaza_lcl_bRetVal = false;
			this.callaza_i_clsDBGener = null;
			try
			{
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateStructureDB_01");
				this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sPodciarknutie);
				// A new generator per phase, given the shared version list and the log path by
				// reference.
				this.callaza_i_clsDBGener = new CALLAZA_DBGenerSQL(this.callaza_i_clsAddOn, this.CALLAZA_p_SboCompany, ref callaza_i_sLogFile, callaza_i_alVersions);
				this.callaza_i_clsDBGener.CALLAZA_p_Storno = false;
				this.callaza_i_clsDBGener.CALLAZA_p_ProcessMessageWidth = callaza_i_iProcessMessageWidth;
				// Hooks progress reporting; the handler is removed again in the finally block.
				this.callaza_i_clsDBGener.callaza_Inserting += new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				// Progress counter advances by reference so the SP and object phases continue from
				// here.
				callaza_lcl_bRetVal = this.callaza_i_clsDBGener.CALLAZA_m_DBGenerCompany(callaza_i_dsCompanyDataSet, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount);
			}
			catch (Exception Err)
			{
				callaza_lcl_bRetVal = false;
				throw Err;
			}
			finally
			{
				if (this.callaza_i_clsDBGener != null)
				{
					// A new delegate for the same method and target compares equal, so this
					// removes the handler added above.
					this.callaza_i_clsDBGener.callaza_Inserting -= new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				}
				// Clears the field so a Storno press between phases finds no generator.
				callaza_i_clsDBGener = null;
				GC.Collect();
				// The closing message is shown whether the phase returned or threw.
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateStructureDB_02");
				if (callaza_lcl_bRetVal)
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultOK);
				}
				else
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
				}
			}
			return callaza_lcl_bRetVal;
		}
		// Generovanie SP
		private bool CALLAZA_m_GenerateStoredProcedures(int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
		{
			bool callaza_lcl_bRetVal = false;
			string callaza_lcl_sMessage = string.Empty;
			this.callaza_i_clsDBGener = null;
			try
			{
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateStoredProcedures_01");
				this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sPodciarknutie);
				this.callaza_i_clsDBGener = new CALLAZA_DBGenerSQL(this.callaza_i_clsAddOn, this.CALLAZA_p_SboCompany, ref callaza_i_sLogFile, callaza_i_alVersions);
				this.callaza_i_clsDBGener.CALLAZA_p_Storno = false;
				this.callaza_i_clsDBGener.CALLAZA_p_ProcessMessageWidth = callaza_i_iProcessMessageWidth;
				this.callaza_i_clsDBGener.callaza_Inserting += new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				// This generator call also returns a message through its out parameter.
				callaza_lcl_bRetVal = this.callaza_i_clsDBGener.CALLAZA_m_DBGenerStoredProcedures(callaza_i_dsStoredProceduresDataSet, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount, out callaza_lcl_sMessage);
			}
			catch (Exception Err)
			{
				callaza_lcl_bRetVal = false;
				callaza_lcl_sMessage = Err.Message;
				// Keeps only the text after the last "]", e.g. "[A][B] Invalid name" becomes "
				// Invalid name"; with no "]" the index is -1 and the full text is kept.
				int callaza_lcl_iPos = callaza_lcl_sMessage.LastIndexOf("]");
				callaza_lcl_sMessage = callaza_lcl_sMessage.Substring(callaza_lcl_iPos+1);
				this.CALLAZA_m_ProgressMessage(callaza_lcl_sMessage);
				// The trimmed text is shown first; the exception is then rethrown to the worker's
				// catch block.
				throw Err;
			}
			finally
			{
				if (this.callaza_i_clsDBGener != null)
				{
					this.callaza_i_clsDBGener.callaza_Inserting -= new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				}
				callaza_i_clsDBGener = null;
				GC.Collect();
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateStoredProcedures_03");
				if (callaza_lcl_bRetVal)
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultOK);
				}
				else
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
				}
			}
			return callaza_lcl_bRetVal;
		}
		// Generovanie Obj
		private bool CALLAZA_m_GenerateObjects(int callaza_a_iMaxCounter, ref int callaza_a_iIncrementCount)
		{
			bool callaza_lcl_bRetVal = false;
			this.callaza_i_clsDBGener = null;
			try
			{
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateObjects_01");
				this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sPodciarknutie);
				this.callaza_i_clsDBGener = new CALLAZA_DBGenerSQL(this.callaza_i_clsAddOn, this.CALLAZA_p_SboCompany, ref callaza_i_sLogFile, callaza_i_alVersions);
				this.callaza_i_clsDBGener.CALLAZA_p_Storno = false;
				this.callaza_i_clsDBGener.CALLAZA_p_ProcessMessageWidth = callaza_i_iProcessMessageWidth;
				this.callaza_i_clsDBGener.callaza_Inserting += new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				// Object definitions are generated from the objects dataset; the counter continues
				// from the earlier phases.
				callaza_lcl_bRetVal = this.callaza_i_clsDBGener.CALLAZA_m_DBGenerObjects(callaza_i_dsObjectsDataSet, callaza_a_iMaxCounter, ref callaza_a_iIncrementCount);
			}
			catch (Exception Err)
			{
				callaza_lcl_bRetVal = false;
				throw Err;
			}
			finally
			{
				if(this.callaza_i_clsDBGener != null)
				{
					this.callaza_i_clsDBGener.callaza_Inserting -= new callaza_InsertingEventHandler(this.CALLAZA_m_OnInserting);
				}
				callaza_i_clsDBGener = null;
				GC.Collect();
				callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GenerateObjects_02");
				if (callaza_lcl_bRetVal)
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultOK);
				}
				else
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
				}
			}
			return callaza_lcl_bRetVal;
		}
		// Batch
		private bool CALLAZA_m_BatchActions()
		{
			bool callaza_lcl_bRetVal = false;
			// Set only when the batch procedure exists, so the closing message and the follow-up
			// batch appear only for a run that took place.
			bool callaza_lcl_bProcessBeging = false;
			// Example: namespace "N_" and add-on code "X" give "sp_N_X_BatchActions".
			string callaza_lcl_sProcedureName = "sp_" + this.CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + this.callaza_i_sAddOnCode + "_BatchActions";
			try
			{
				// A missing batch procedure is not an error: the step counts as passed with no
				// messages.
				if (CALLAZA_m_VerifySP(callaza_lcl_sProcedureName))
				{
					callaza_lcl_bProcessBeging = true;
					callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_BatchActions_01");
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sPodciarknutie);
					CALLAZA_StoredProc callaza_lcl_StoredProc = new CALLAZA_StoredProc(this.CALLAZA_p_AddOn, this.CALLAZA_p_SboCompany);
					CALLAZA_ResultSP callaza_lcl_ResultSP = null;
					ArrayList callaza_lcl_al = new ArrayList();
					// First argument is the second namespace prefix when it is set, otherwise the
					// main namespace prefix.
					callaza_lcl_al.Add(CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 != "" ? CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace2 : CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace);
					callaza_lcl_al.Add(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode);
					callaza_lcl_al.Add(CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix);
					// The fourth argument depends on CALLAZA_p_TablePrefix: with 2 it is the
					// add-on code, otherwise the add-on prefix.
					callaza_lcl_al.Add(CALLAZA_p_AddOn.CALLAZA_p_TablePrefix == 2 ? CALLAZA_p_AddOn.CALLAZA_p_AddOnCode : CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix);
					callaza_lcl_ResultSP = callaza_lcl_StoredProc.CALLAZA_m_RunSP(callaza_lcl_sProcedureName, callaza_lcl_al);
					// On error, a "CALLAZA_LogErrCode" value in the first result row is shown as
					// "Step=value" before the error description.
					if (callaza_lcl_ResultSP.CALLAZA_p_IsError)
					{
						callaza_lcl_bRetVal = false;
						string callaza_lcl_sLogErrCode = "";
						if (callaza_lcl_ResultSP.CALLAZA_p_ResultTable.Rows.Count > 0)
						{
							if (callaza_lcl_ResultSP.CALLAZA_p_ResultTable.Columns.Contains("CALLAZA_LogErrCode"))
							{
								callaza_lcl_sLogErrCode = callaza_lcl_ResultSP.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString();
							}
							if (callaza_lcl_sLogErrCode != "")
							{
								callaza_lcl_sLogErrCode = "Step=" + callaza_lcl_sLogErrCode + '\r' + '\n';
							}
							// With a log path, the procedure name, step and description are
							// appended to the log file in UTF-8.
							if (callaza_i_sLogFile != "")
							{
								StreamWriter callaza_lcl_sw = new StreamWriter(callaza_i_sLogFile, true, Encoding.UTF8);
								callaza_lcl_sw.WriteLine("");
								callaza_lcl_sw.WriteLine(callaza_lcl_sProcedureName + ":");
								callaza_lcl_sw.WriteLine(callaza_lcl_sLogErrCode + callaza_lcl_ResultSP.CALLAZA_p_ErrorDescription);
								callaza_lcl_sw.Flush();
								callaza_lcl_sw.Close();
							}
						}
						// The error is shown to the user even when the result table has no rows.
						CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_lcl_sLogErrCode + callaza_lcl_ResultSP.CALLAZA_p_ErrorDescription, 1, "", "", "");
					}
					else
					{
						callaza_lcl_bRetVal = true;
					}
				}
				else
				{
					callaza_lcl_bRetVal = true;
				}
			}
			catch (Exception callaza_lcl_Err)
			{
				callaza_lcl_bRetVal = false;
				// Exceptions are turned into a message box and a false result, so the worker still
				// reaches its own failure message.
				CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_lcl_Err.Message, 1, "", "", "");
			}
			finally
			{
				if (callaza_lcl_bProcessBeging)
				{
					callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_BatchActions_02");
					if (callaza_lcl_bRetVal)
					{
						string callaza_lcl_sChyba;
						// After a successful procedure CALLAZA_DBEXEC runs its batch with this
						// form before the OK message.
						CALLAZA_DBEXEC.CALLAZA_m_ExecBatch(this.CALLAZA_p_AddOn, this, out callaza_lcl_sChyba);
						this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultOK);
					}
					else
					{
						this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
					}
				}
			}
			return callaza_lcl_bRetVal;
		}
		// Overi existenciu SP v databaze
		private bool CALLAZA_m_VerifySP(string callaza_a_sNameSP)
		{
			bool callaza_lcl_bRetVal = false;
			CALLAZA_DataSupply callaza_lcl_DS = null;
			// Looks up the name in SQL Server's sysobjects and requires it to be a procedure under
			// the dbo schema.
			string callaza_lcl_sSQL = "select * from dbo.sysobjects where id = object_id(N'[dbo].[callaza_parameter]') and OBJECTPROPERTY(id, N'IsProcedure') = 1";
			try
			{
				callaza_lcl_sSQL = callaza_lcl_sSQL.Replace("callaza_parameter", callaza_a_sNameSP);
				callaza_lcl_DS = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_sSQL);
				if (callaza_lcl_DS.CALLAZA_p_Rows.Count > 0)
				{
					callaza_lcl_bRetVal = true;
				}
			}
			catch (Exception callaza_a_Err)
			{
				// Wrapped with a fixed prefix so the caller's message box shows where the failure
				// came from.
				throw new Exception("CALLAZA_StroredProc :: VerifySP :: " + callaza_a_Err.Message);
			}
			finally
			{
				if (callaza_lcl_DS != null)
				{
					callaza_lcl_DS.Dispose();
				}
			}
			return callaza_lcl_bRetVal;
		}
		// Zapise vysledok generovania do databazy
		private void CALLAZA_m_WriteResultToCompany(string callaza_a_sVersionUserTable)
		{
			CALLAZA_Record callaza_lcl_Rec = null;
			callaza_i_sErrMsg = "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_WriteResultToCompany_01");
			try
			{
				// Rows kept from the older table are copied first, each with a new key, so the
				// current-version row ends up with the highest key.
				if (callaza_i_dtVer2004 != null)
				{
					foreach(DataRow callaza_lcl_row in callaza_i_dtVer2004.Rows)
					{
						// 1. insert
						callaza_lcl_Rec = new CALLAZA_Record(this.CALLAZA_p_SboCompany, callaza_a_sVersionUserTable);
						// PrimaryKey
						string callaza_lcl_sNewPrimaryKeyValue = CALLAZA_m_GetVersionTableNewPrimaryKey(callaza_a_sVersionUserTable);
						CALLAZA_m_SetVersionTablePrimaryKey(callaza_a_sVersionUserTable, callaza_lcl_sNewPrimaryKeyValue, callaza_lcl_Rec);
						// The key is zero-padded to 8 characters and used for both Code and Name,
						// e.g. key 12 gives "00000012".
						callaza_lcl_Rec.CALLAZA_p_Code = CALLAZA_m_DoplnNaPocetZnakov(callaza_lcl_sNewPrimaryKeyValue, 8);
						callaza_lcl_Rec.CALLAZA_p_Name = callaza_lcl_Rec.CALLAZA_p_Code;
						// VersionField
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRDB", callaza_lcl_row["db"].ToString());
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRAD", callaza_lcl_row["ad"].ToString());
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRCL", callaza_lcl_row["cl"].ToString());
						// The stored date is converted through
						// CALLAZA_m_ConvertDateSqlToSqlSeparated before insert.
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_DTIN", CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSqlSeparated(callaza_lcl_row["dt"].ToString()));
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VSP", callaza_lcl_row["sp"].ToString());
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_LNGM", callaza_lcl_row["ln"].ToString());
						callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_ACOD", callaza_i_sAddOnCode);
						callaza_lcl_Rec.CALLAZA_m_Add();
					}
				}
				// New row recording the versions just installed, dated with the current date in
				// "-"-separated SQL form.
				callaza_lcl_Rec = new CALLAZA_Record(this.CALLAZA_p_SboCompany, callaza_a_sVersionUserTable);
				// PrimaryKey
				string callaza_lcl_sNewPrKey = CALLAZA_m_GetVersionTableNewPrimaryKey(callaza_a_sVersionUserTable);
				CALLAZA_m_SetVersionTablePrimaryKey(callaza_a_sVersionUserTable, callaza_lcl_sNewPrKey, callaza_lcl_Rec);
				callaza_lcl_Rec.CALLAZA_p_Code = CALLAZA_m_DoplnNaPocetZnakov(callaza_lcl_sNewPrKey, 8);
				callaza_lcl_Rec.CALLAZA_p_Name = callaza_lcl_Rec.CALLAZA_p_Code;
				// VersionField
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRAD", callaza_i_sAddOnVersion);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRDB", callaza_i_sCompanyFileVersion);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRBA", callaza_i_sBAVersion);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRCL", CALLAZA_p_AddOn.CALLAZA_p_CompanyCLVersionCur);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VSP", callaza_i_sSPFileVersion);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VOB", callaza_i_sOBFileVersion);
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_DTIN", CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL("-"));
				// Language code written is the resource code when it is set, otherwise the code
				// read from the installed row.
				if (!callaza_i_sAddOnLngSpec.Equals(string.Empty))
				{
					callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_LNGM", callaza_i_sAddOnLngSpec);
				}
				else
				{
					callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_LNGM", callaza_i_sAddOnLngSpecEx);
				}
				callaza_lcl_Rec.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_ACOD", callaza_i_sAddOnCode);
				// Only a successful insert marks every part as passed, refreshes the add-on menu
				// and deletes user forms.
				if (!callaza_lcl_Rec.CALLAZA_m_Add().CALLAZA_p_IsError)
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultOK);
					CALLAZA_p_AddOn.CALLAZA_p_CompanyTestOK = true;
					CALLAZA_p_AddOn.CALLAZA_p_CompanySPTestOK = true;
					CALLAZA_p_AddOn.CALLAZA_p_CompanyOBTestOK = true;
					CALLAZA_p_AddOn.CALLAZA_p_AddonVersionChanged = false;
					CALLAZA_p_AddOn.CALLAZA_p_AddOnAllOK = true;
					CALLAZA_p_AddOn.CALLAZA_m_RefreshMenu();
					CALLAZA_p_AddOn.CALLAZA_m_DeleteUserForms();
				}
				else
				{
					this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
				}
			}
			catch (Exception)
			{
				// Any exception, including one from copying the older rows, ends with the failure
				// message only.
				this.CALLAZA_m_ProgressMessage(callaza_i_sErrMsg + callaza_i_sResultChyba);
			}
			finally
			{
				if (callaza_lcl_Rec != null)
				{
					callaza_lcl_Rec.Dispose();
				}
			}
		}
		// Nova hodnota klucaverzionej tabulky
		private string CALLAZA_m_GetVersionTableNewPrimaryKey(string callaza_a_sUserTableName)
		{
			int callaza_lcl_iRetVal = 0;
			CALLAZA_DataSupply callaza_lcl_DS = null;
			try
			{
				// The key column name is "U_CALLAZA_" plus the part of the table name after its
				// last underscore.
				int callaza_lcl_iNamePos = callaza_a_sUserTableName.LastIndexOf("_");
				// Example: table "NS_VER" gives column "U_CALLAZA_VER"; a name with no underscore
				// uses the whole name.
				string callaza_lcl_sEditedUserTableName = "U_CALLAZA_" + callaza_a_sUserTableName.Substring(callaza_lcl_iNamePos + 1);
				// Reads the largest key; with max 7 the next key is "8".
				string callaza_lcl_SQL = "SELECT MAX(" + callaza_lcl_sEditedUserTableName + ") FROM [@" + callaza_a_sUserTableName + "]";
				callaza_lcl_DS = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_lcl_SQL);
				if (callaza_lcl_DS.CALLAZA_p_Rows.Count > 0)
				{
					// The new key is the current maximum plus one. An empty table is expected to
					// give 1, but that depends on how CALLAZA_m_ParseInt treats an empty value.
					// This is not safe when two writers run at the same time.
					callaza_lcl_iRetVal = this.CALLAZA_m_ParseInt(callaza_lcl_DS.CALLAZA_p_Rows[0].CALLAZA_p_Columns[0].CALLAZA_p_Value);
					callaza_lcl_iRetVal++;
				}
			}
			catch(Exception callaza_a_Err)
			{
				throw callaza_a_Err;
			}
			finally
			{
				if (callaza_lcl_DS != null)
				{
					callaza_lcl_DS.Dispose();
				}
			}
			// Returns "0" when the query gives no row.
			return callaza_lcl_iRetVal.ToString();
		}
		// Nastavenie hodnoty primarneho kluca verzionej tabulky
		private void CALLAZA_m_SetVersionTablePrimaryKey(string callaza_a_sUserTableName, string callaza_a_sValuePrimaryKey, CALLAZA_Record callaza_a_clsRecord)
		{
			try
			{
				int callaza_lcl_iNamePos = callaza_a_sUserTableName.LastIndexOf("_");
				// Same column derivation as CALLAZA_m_GetVersionTableNewPrimaryKey, so the key is
				// written to the column that method reads.
				string callaza_lcl_sEditedUserTableName = "U_CALLAZA_" + callaza_a_sUserTableName.Substring(callaza_lcl_iNamePos + 1);
				callaza_a_clsRecord.CALLAZA_m_SetUserFieldAndValue(callaza_lcl_sEditedUserTableName, callaza_a_sValuePrimaryKey);
			}
			catch (Exception callaza_a_Err)
			{
				throw callaza_a_Err;
			}
		}
		// Event pri nastane inserting
		private void CALLAZA_m_OnInserting(object sender, CALLAZA_InsertingEventArgs callaza_EventArgs)
		{
			// Raised by the generator during a phase; feeds the progress bar and appends the
			// event's message to the log.
			try
			{
				// Maximum and current values come from the generator, which already includes the
				// earlier phases via the shared counter.
				this.callaza_i_clsProgressBar.CALLAZA_p_ProgressMaxValue = callaza_EventArgs.CALLAZA_p_InsertingProgressMaxValue;
				this.callaza_i_clsProgressBar.CALLAZA_p_ProgressCurrentValue = callaza_EventArgs.CALLAZA_p_InsertingProgressCurrentValue;
				this.callaza_i_clsProgressBar.CALLAZA_m_Refresh();
				string callaza_lcl_sObject = callaza_EventArgs.CALLAZA_p_InsertingCurrentObject;
				string callaza_lcl_sMessage = callaza_EventArgs.CALLAZA_p_InsertingCurrentMessage;
				this.CALLAZA_m_ProgressMessage("\r\n" + callaza_lcl_sMessage);
			}
			catch (Exception Err)
			{
				throw Err;
			}
			finally
			{
				callaza_EventArgs = null;
				sender = null;
				GC.Collect();
			}
		}
		#region CALLAZA_m_ProgressMessage
		// Naplni text-area a barik dat o prevadzanej akcii
		private void CALLAZA_m_ProgressMessage(string callaza_a_sMessage)
		{
			// Upper bound on the log text length before older text is cut from the front.
			const int callaza_lcl_iTextLenghtMax = 16384;
			string callaza_lcl_sValueTPS = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_TPS").ToString();
			// The status box shows only the latest message, on one line, with tabs widened to two
			// spaces.
			string callaza_lcl_sValueEPS = callaza_a_sMessage.Replace("\r\n","").Replace("\t","  ").Trim();
			// text-area
			callaza_lcl_sValueTPS += callaza_a_sMessage;
			if(callaza_lcl_sValueTPS.Length >= callaza_lcl_iTextLenghtMax)
			{
				// Example: a length of 16400 gives a cut of 16400 - 16379 = 21, and adding ">>> "
				// keeps the result below 16384.
				int callaza_lcl_iPocZnak = (callaza_lcl_sValueTPS.Length - (callaza_lcl_iTextLenghtMax - 5)); // (D) Posun. lebo 4 (3 znaky + \n)
				// The cut moves forward to the next line break so the kept text starts on a whole
				// line; without one it cuts at the computed position.
				int callaza_lcl_iPosRN = callaza_lcl_sValueTPS.IndexOf("\r\n", callaza_lcl_iPocZnak);  // (E) Posuvanie v textareaTPS
				if (callaza_lcl_iPosRN > -1)
				{
					callaza_lcl_sValueTPS = ">>> " + callaza_lcl_sValueTPS.Substring(callaza_lcl_iPosRN);
				}
				else
				{
					callaza_lcl_sValueTPS = ">>> " + callaza_lcl_sValueTPS.Substring(callaza_lcl_iPocZnak);
				}
			}
			callaza_DBGENER_sboTPS.String = callaza_lcl_sValueTPS;
			// editbox
			callaza_DBGENER_sboEPS.String = callaza_lcl_sValueEPS;
		}
		#endregion
		#region CALLAZA_m_CompanyGetLastErrorMessage
		// Error Message
		private string CALLAZA_m_CompanyGetLastErrorMessage()
		{
			int callaza_lcl_iErrCode;
			string callaza_lcl_sErrDesc;
			this.CALLAZA_p_SboCompany.GetLastError(out callaza_lcl_iErrCode, out callaza_lcl_sErrDesc);
			// Example output: "ErrorCode: -1; Description: text" from the company's last error.
			return "ErrorCode: " + callaza_lcl_iErrCode + "; Description: " + callaza_lcl_sErrDesc;
		}
		#endregion
		private string CALLAZA_m_DoplnNaPocetZnakov(int callaza_a_iInputValue, int callaza_a_iPocetZnakov)
		{
			// Formats the number and pads it like the string overload.
			return CALLAZA_m_DoplnNaPocetZnakov(callaza_a_iInputValue.ToString(), callaza_a_iPocetZnakov);
		}
		private string CALLAZA_m_DoplnNaPocetZnakov(string callaza_a_sInputString, int callaza_a_iPocetZnakov)
		{
			string callaza_lcl_sRetVal = "";
			try
			{
				// Length is measured after trimming, but the zeros are prepended to the input as
				// given.
				int callaza_lcl_iPocetAktualnychZnakov = callaza_a_sInputString.Trim().Length;
				int callaza_lcl_iRozdiel = callaza_a_iPocetZnakov - callaza_lcl_iPocetAktualnychZnakov;
				string callaza_lcl_sAkoNuly = "";
				// Inputs already at or above the target length are returned unchanged, e.g.
				// "123456789" with 8 stays as is.
				if (callaza_lcl_iRozdiel > 0)
				{
					for (int callaza_lcl_i = 1; callaza_lcl_i <= callaza_lcl_iRozdiel; callaza_lcl_i++)
					{
						callaza_lcl_sAkoNuly += "0";
					}
					callaza_lcl_sRetVal = callaza_lcl_sAkoNuly + callaza_a_sInputString;
				}
				else
				{
					callaza_lcl_sRetVal = callaza_a_sInputString;
				}
			}
			catch (Exception callaza_lcl_Err)
			{
				throw callaza_lcl_Err;
			}
			return callaza_lcl_sRetVal;
		}
		#endregion
	}
}
