/*
 * Registers a fiscal cash register when the user presses button 3 with option CALLAZA_OFMC2
 * selected. The button reads a fixed set of register numbers from the fiscal module into a
 * Hashtable, either directly or through the terminal-services variant. For the non-eKasa module it
 * also checks the last registration result. It then compares two register values with the
 * company's tax IDs before CALLAZA_m_VlozZaznamPokladnica builds an insert from the SQL template
 * loaded in the constructor and runs it in a company transaction. Shared state lives on the add-on
 * object (TypFM, TypPrip, SerCislo, FCisPokl, LCisPokl and the account properties), and exceptions
 * from either method end in a message box in CALLAZA_m_Inicializacia.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.FiskalnyModul.Easypos;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Form that reads the fiscal module's registers, checks its tax IDs against the company's and
    /// stores the cash register, or a subordinate one, in the database. On success it opens the
    /// CALLAZA_FDREGPO form and closes itself.
    /// </summary>
    public class CALLAZA_FVSERVIS : CALLAZA_Form
    {
        #region Attributes

        /// <summary>
        /// Add-on instance given to the constructor; every business, fiscal-module and message-box
        /// call goes through it via CALLAZA_p_AddOn.
        /// </summary>
        CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// Passed as the form key to CALLAZA_Lang.CALLAZA_m_GetErrMsgForm and as the first argument
        /// of CALLAZA_m_MessageBox, so it must match the entries of the localized message file.
        /// </summary>
        string callaza_i_sFormName = "CALLAZA_FVSERVIS";
        /// <summary>
        /// Holds the last localized message text; it is overwritten just before each message box
        /// that uses it.
        /// </summary>
        string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// SQL templates filled by string replacement on each use. String.Replace returns a new
        /// string, so these stay unchanged and can be reused if the button is pressed again.
        /// </summary>
        string callaza_i_sSelectRegPo = "";
        string callaza_i_sSelectDuplSN = "";
        string callaza_i_sSelectMaxOPKL = "";
        string callaza_i_sSelectNadriadID = "";

        #endregion

        #region Constructor

        public CALLAZA_FVSERVIS(CALLAZA_AddOn callaza_a_clsAddOn,
                         string callaza_a_sFormName,
                         object callaza_a_ParentObject) : base(callaza_a_clsAddOn,
                                                      callaza_a_sFormName,
                                                      callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            // The shared logical register number is cleared when the form is built; only a
            // successful insert sets it again.
            CALLAZA_p_AddOn.CALLAZA_p_LCisPokl = "";

            // Templates are read by index from the form's SQL source file: 1 is the statement
            // executed to store the register, 2 is the duplicate serial-number query, 3 gives the
            // current maximum logical number, and 4 looks up the parent register ID for a serial
            // number.
            callaza_i_sSelectRegPo = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectDuplSN = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectMaxOPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectNadriadID = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
        }

        #endregion
        #region Properties

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }

        /// <summary>
        /// Shortcut to the add-on's business helper, used for SQL execution, admin info and
        /// message-box button captions.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        #endregion

        #region Methods

        //
        // Button Inicializácia
        //
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // The handler runs after the press has been processed (BeforeAction false), and only
            // when SAP reports the action as successful.
            if ((pVal.ItemUID == "3") && (pVal.ActionSuccess))
            {
                CALLAZA_m_Inicializacia();
            }
            // The base call assigns the out parameter BubbleEvent, so it must run on every path,
            // including when item 3 is not the one pressed.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        //
        // Inicializácia poklasnice.
        //
        private void CALLAZA_m_Inicializacia()
        {
            try
            {
                // htColDescFMReg maps register numbers to values that the fiscal-module read fills
                // in. vrathtRegistersFM is filled only on the non-eKasa path and later supplies
                // the "DP" entry. Both are passed on to the insert method.
                Hashtable htColDescFMReg = new Hashtable();
                Hashtable vrathtRegistersFM = new Hashtable();
                Hashtable HashtableInfoFM = new Hashtable();

                //
                // Kôd fiskalného modulu.
                //
                OptionBtn optbtn = (OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OFMC2").Specific;
                // Only the CALLAZA_OFMC2 option sets the module type to "2". If it is not selected
                // the method returns silently, with no message.
                if (optbtn.Selected)
                {
                    string optbtnCaption = optbtn.Caption;
                    // TypFM is set on the shared add-on before any module read, so that code
                    // reading it during this initialization sees module type "2".
                    CALLAZA_p_AddOn.CALLAZA_p_TypFM = "2";
                }
                else
                {
                    return;
                }
                //
                // Hodnoty registrov fiskálneho modulu.
                //
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // Each key is a register number with an empty starting value. Later code calls
                    // ToString() on keys 1, 2, 3, 4, 5, 7, 10, 11 and 1000, so all of them must
                    // stay in the table after the read. The eKasa list has nine keys.
                    htColDescFMReg.Add("2", ""); // DKP
                    htColDescFMReg.Add("3", ""); // DIC
                    htColDescFMReg.Add("4", ""); // ICDPH
                    htColDescFMReg.Add("1", ""); // SN
                    htColDescFMReg.Add("5", ""); // FMD
                    htColDescFMReg.Add("1000", ""); // VFM
                    htColDescFMReg.Add("7", ""); // DC
                    htColDescFMReg.Add("10", ""); // SPOT
                    htColDescFMReg.Add("11", ""); // POT
                    //
                    // Načítaj register na fiskálnom module.
                    //
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        // Direct read when not in a terminal-services session; the table is passed
                        // by ref and its values are filled for the keys listed above.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htColDescFMReg);
                    }
                    else
                    {
                        // Terminal-services read: it also gets a path, an identifier built as
                        // "id_" plus the current FCisPokl, a loop time and an attempt count, all
                        // taken from the add-on.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htColDescFMReg,
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
                                                                                            "id_" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl,
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
                else
                {
                    // The non-eKasa list adds registers 12 and 13, which the insert later writes
                    // to V3 and V4. The eKasa insert writes 0 there instead.
                    htColDescFMReg.Add("2", ""); // DKP
                    htColDescFMReg.Add("3", ""); // DIC
                    htColDescFMReg.Add("4", ""); // ICDPH
                    htColDescFMReg.Add("1", ""); // SN
                    htColDescFMReg.Add("5", ""); // FMD
                    htColDescFMReg.Add("1000", ""); // VFM
                    htColDescFMReg.Add("7", ""); // DC
                    htColDescFMReg.Add("10", ""); // SPOT
                    htColDescFMReg.Add("11", ""); // POT
                    htColDescFMReg.Add("12", ""); // PDP
                    htColDescFMReg.Add("13", ""); // PVV
                    //
                    // Načítaj register na fiskálnom module.
                    //
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htColDescFMReg);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htColDescFMReg,
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
                                                                                            "id_" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl,
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
                                                                                            CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
                //
                // Kontrola, či načítal kľúče.
                //
                int iKeysCount = htColDescFMReg.Count;
                if (htColDescFMReg.Count == iKeysCount)
                {
                    bool boFMOK = false;
                    //
                    // Hodnoty poslednej registracie na fiskálnom module.
                    //
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        // For the eKasa module no registration check is made, and the flow goes
                        // straight to the tax-ID comparison.
                        boFMOK = true;
                    }
                    else
                    {
                        // The last registration values are looked up by the value of register 1.
                        // Entry "I" must parse with bool.Parse: any text other than True or False,
                        // or a missing entry, throws, and the outer catch shows that message.
                        vrathtRegistersFM = CALLAZA_EasyPos2010.VratHodnotyZRegFM(htColDescFMReg["1"].ToString());
                        boFMOK = bool.Parse(vrathtRegistersFM["I"].ToString());
                    }
                    //
                    // Sú hodnoty TRUE, registrácia OK.
                    //
                    if (boFMOK)
                    {
                        bool boVlozZaznam = false;
                        // The "DIC" variable takes register 3 and the "DKP" variable takes
                        // register 4, both trimmed; the branches below fill them the same way.
                        string sDICFirstTry = "";
                        string sDKPFirstTry = "";
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            sDICFirstTry = htColDescFMReg["3"].ToString().Trim();
                            sDKPFirstTry = htColDescFMReg["4"].ToString().Trim();
                        }
                        else
                        {
                            sDICFirstTry = htColDescFMReg["3"].ToString().Trim();
                            sDKPFirstTry = htColDescFMReg["4"].ToString().Trim();
                        }
                        string sCompDIC = "";
                        string sCompICDPH = "";
                        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("FederalTaxID", ref sCompDIC);
                        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("FederalTaxID2", ref sCompICDPH);

                        // The company's FederalTaxID must equal register 4, and FederalTaxID2 must
                        // equal register 3. Only the module values are trimmed here, so any other
                        // difference in either pair leads to the confirmation question.
                        if ((sCompDIC == sDKPFirstTry) && (sCompICDPH == sDICFirstTry))
                        {
                            boVlozZaznam = true;
                        }
                        if (!boVlozZaznam)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Inicializacia_03");
                            // On a mismatch the user can still continue: a result of 1, the first
                            // button (CALLAZA_p_MessageYes), allows the insert; any other answer
                            // leads to the refusal message and closing.
                            boVlozZaznam = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                                  callaza_i_sErrMsg,
                                                                  2,
                                                                  CALLAZA_p_Bussiness.CALLAZA_p_MessageYes,
                                                                  CALLAZA_p_Bussiness.CALLAZA_p_MessageNo,
                                                                  "") == 1);
                        }
                        //
                        // Je potrebné vložiť príznak pokladnica a vytvoriť formulár pre položky.
                        //
                        if (boVlozZaznam)
                        {
                            // "EASY-POS.2010" is passed as the module code for both module kinds
                            // and is written only into the FMC column of a main-register insert.
                            // If the insert throws, opening CALLAZA_FDREGPO and closing are
                            // skipped and the outer catch shows the error.
                            CALLAZA_m_VlozZaznamPokladnica("EASY-POS.2010",
                                                          htColDescFMReg,
                                                          vrathtRegistersFM,
                                                          HashtableInfoFM);
                            //
                            // Ver. 8.8.1.4 (pre postupne načítanie).
                            //
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDREGPO", this);
                            //
                            // Zavri tento formulár.
                            //
                            CALLAZA_p_SboForm.Close();
                        }
                        else
                        {
                            // The user refused to continue despite the tax-ID mismatch: show the
                            // message and close the form without writing anything.
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Inicializacia_02");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                          callaza_i_sErrMsg,
                                                          1,
                                                          "",
                                                          "",
                                                          "");
                            //
                            // Zavri tento formulár.
                            //
                            CALLAZA_p_SboForm.Close();
                        }
                    }
                    else
                    {
                        // The module's registration check returned false. The form stays open, so
                        // the user can press the button again.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Inicializacia_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                      callaza_i_sErrMsg,
                                                      1,
                                                      "",
                                                      "",
                                                      "");
                    }
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Inicializacia_04");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                  callaza_i_sErrMsg,
                                                  1,
                                                  "",
                                                  "",
                                                  "");
                }
            }
            catch (Exception err)
            {
                // Shows the exception text, including messages rethrown from
                // CALLAZA_m_VlozZaznamPokladnica; this catch does not close the form.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                              err.Message,
                                              1,
                                              "",
                                              "",
                                              "");
            }
        }

        //
        // Zdvojí apostrofy v hodnote vkladanej do SQL.
        //
        private static string CALLAZA_m_SqlEsc(string callaza_a_sValue)
        {
            // Doubles each apostrophe so that a value can sit inside a SQL string literal; for
            // example O'Hara becomes O''Hara. A null input returns null.
            return callaza_a_sValue == null ? null : callaza_a_sValue.Replace("'", "''");
        }

        //
        // Vloží položky poklasnice.
        //
        private void CALLAZA_m_VlozZaznamPokladnica(string callaza_a_sFMC,
                                                    Hashtable callaza_a_htHodnotyFM,
                                                    Hashtable callaza_a_htRegisterFM,
                                                    Hashtable callaza_a_htInfoFM)
        {
            try
            {
                // boCreateForm is true only when the serial number already exists and the user
                // chose to add a subordinate register. boNadriad decides whether any insert
                // happens at all.
                bool boCreateForm = false;
                bool boNadriad = false;
                string sQuery;

                string sTypPrip = "";
                string sPathToEasyComm = "";
                string sUserOSUserName = "";
                // Outside terminal services the loop and attempt values stay "0" and the path and
                // user name stay empty; these values still go into the main-register query.
                string sTimeLoop = "0";
                string sAttemptNumber = "0";
                string sSerCislo = "";

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // Both module kinds take the stored serial number from register 7.
                    sSerCislo = callaza_a_htHodnotyFM["7"].ToString();
                }
                else
                {
                    sSerCislo = callaza_a_htHodnotyFM["7"].ToString();
                }
                // In a terminal-services session the connection type, client name, EasyComm path
                // and timing values come from the add-on. Otherwise the connection type is the
                // fixed "NTS".
                if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                {
                    sTypPrip = CALLAZA_p_AddOn.CALLAZA_p_TypPrip;
                    sUserOSUserName = CALLAZA_p_AddOn.CALLAZA_m_GetClientName(sTypPrip);
                    sPathToEasyComm = CALLAZA_p_AddOn.CALLAZA_p_PathToEasyComm;
                    sTimeLoop = CALLAZA_p_AddOn.CALLAZA_p_TimeLoop.ToString();
                    // A stored value of 0 is replaced by a default: a TimeLoop of 0 gives "500",
                    // while a TimeLoop of 250 stays "250". AttemptNumber is handled the same way
                    // with a default of 100.
                    if (sTimeLoop == "0") sTimeLoop = "500";
                    sAttemptNumber = CALLAZA_p_AddOn.CALLAZA_p_AttemptNumber.ToString();
                    if (sAttemptNumber == "0") sAttemptNumber = "100";
                }
                else
                {
                    sTypPrip = "NTS";
                }
                //
                // Kontrola na duplicitu sériového čísla.
                //
                sQuery = callaza_i_sSelectDuplSN.Replace("callaza_parameter", CALLAZA_m_SqlEsc(sSerCislo));
                // The first value of the duplicate query is compared as text with "0". A result of
                // "0" leads to a main-register insert. A non-zero result in a terminal-services
                // session asks whether to add a subordinate register. A non-zero result with "NTS"
                // sets neither flag, which leads to the error branch.
                string sResult = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sQuery);
                if ((sResult != "0") && (sTypPrip != "NTS"))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VlozZaznamPokladnica_02");
                    boCreateForm = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                          callaza_i_sErrMsg,
                                                          2,
                                                          CALLAZA_p_Bussiness.CALLAZA_p_MessageYes,
                                                          CALLAZA_p_Bussiness.CALLAZA_p_MessageNo,
                                                          "") == 1);
                    // Answering No leaves both flags false, so the form is closed and an exception
                    // is thrown below.
                    boNadriad = boCreateForm;
                }
                else if (sResult == "0")
                {
                    boNadriad = true;
                }
                if (boNadriad)
                {
                    //
                    // Logické číslo pokladnice (podľa MAX v DB).
                    //
                    sQuery = callaza_i_sSelectMaxOPKL;
                    // The next logical number is the database maximum plus 1. For example, a
                    // maximum of 7 gives "8", padded to 8 characters for parameter0. If the value
                    // can't be parsed, the result depends on CALLAZA_m_ParseInt.
                    string sMaxOPKL = (CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sQuery)) + 1).ToString();
                    //
                    // Je to podriadená pokladnica.
                    //
                    if (boCreateForm)
                    {
                        // The parent register ID is looked up with the same serial number. Its raw
                        // text replaces MPKL with no quotes added, and it later becomes the shared
                        // FCisPokl.
                        sQuery = callaza_i_sSelectNadriadID.Replace("callaza_parameter", CALLAZA_m_SqlEsc(sSerCislo));
                        string sMPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sQuery);
                        // Parameter0 is replaced first. Replacing "callaza_parameter" before the
                        // longer names would corrupt them.
                        sQuery = callaza_i_sSelectRegPo.Replace("callaza_parameter0",
                                                              CALLAZA_p_Bussiness.CALLAZA_m_DoplnNaPocetZnakov(sMaxOPKL, 8));
                        // A subordinate row gets values only for parameter0, MPKL, ITP, DIR and
                        // USRC; every other column becomes SQL NULL.
                        sQuery = sQuery.Replace("callaza_parameter(MPKL)", sMPKL);
                        sQuery = sQuery.Replace("callaza_parameter(FMD)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(VFM)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(SN)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(DKP)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(DIC)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(ICDPH)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(V1)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(V2)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(V3)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(V4)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(KP)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(PLD)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(DIA)", "NULL");
                        // ITP, DIR and USRC receive the escaped text without quotes added here;
                        // outside terminal services DIR and USRC are empty strings.
                        sQuery = sQuery.Replace("callaza_parameter(ITP)", CALLAZA_m_SqlEsc(sTypPrip));
                        sQuery = sQuery.Replace("callaza_parameter(FMC)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(DIR)", CALLAZA_m_SqlEsc(sPathToEasyComm));
                        sQuery = sQuery.Replace("callaza_parameter(PCO)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(PPO)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(USRC)", CALLAZA_m_SqlEsc(sUserOSUserName));
                        sQuery = sQuery.Replace("callaza_parameter(UCT)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(UKA)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(UHV)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(UZA)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(UDP)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(UVV)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(REUR)", "NULL");
                        sQuery = sQuery.Replace("callaza_parameter(CURR)", "NULL");
                        //
                        // Vlož pokladnicu do DB.
                        //
                        CALLAZA_p_SboCompany.StartTransaction();
                        // If CALLAZA_m_ExistInitPokladnica(false) returns false, the company
                        // database name is set as the production database inside the open
                        // transaction, before the insert runs.
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetProdDB(CALLAZA_p_SboCompany.CompanyDB);
                        }
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sQuery);
                        // The commit is issued only while the company object still reports an open
                        // transaction. If the insert throws, the catch below rolls back instead.
                        if (CALLAZA_p_SboCompany.InTransaction)
                        {
                            CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                        }
                        // After a subordinate insert, FCisPokl holds the parent's ID and LCisPokl
                        // the new logical number. A main-register insert sets both to the new
                        // number.
                        CALLAZA_p_AddOn.CALLAZA_p_TypPrip = sTypPrip;
                        CALLAZA_p_AddOn.CALLAZA_p_SerCislo = sSerCislo;
                        CALLAZA_p_AddOn.CALLAZA_p_FCisPokl = sMPKL;
                        CALLAZA_p_AddOn.CALLAZA_p_LCisPokl = sMaxOPKL;
                    }
                    else
                    {
                        // eKasa always uses true. Otherwise entry "DP" from the registration table
                        // is parsed with bool.Parse, which throws on text other than True or
                        // False.
                        bool boDiacritics = false;
                        string sPrintLogoBeforePrint = "N";
                        string sPrintOnline = "N";
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            boDiacritics = true;
                        }
                        else
                        {
                            boDiacritics = bool.Parse(callaza_a_htRegisterFM["DP"].ToString());
                        }
                        // iVypisUloz is fixed at 1, so sPrintOnline is always "Y", while
                        // sPrintLogoBeforePrint follows boDiacritics.
                        int iVypisUloz = 1;

                        sPrintLogoBeforePrint = boDiacritics ? "Y" : "N";
                        sPrintOnline = (iVypisUloz != 0) ? "Y" : "N";
                        // The account properties are set on the shared add-on before the query
                        // reads them. PO comes from company services key LINKACT_3, and the others
                        // are fixed literals.
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonPO = CALLAZA_p_AddOn.CALLAZA_m_GetCompanyServicesInfo("LINKACT_3", null);
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonKA = "315";
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonHV = "648";
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonZA = "648";
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonDP = "648";
                        CALLAZA_p_AddOn.CALLAZA_p_UctKonVV = "648";
                        // In a main-register row MPKL gets the new number itself, while parameter0
                        // gets it padded to 8 characters. For example, a new number "8" gives MPKL
                        // 8 and parameter0 the 8-character padded form.
                        sQuery = callaza_i_sSelectRegPo.Replace("callaza_parameter0",
                                                              CALLAZA_p_Bussiness.CALLAZA_m_DoplnNaPocetZnakov(sMaxOPKL, 8));
                        sQuery = sQuery.Replace("callaza_parameter(MPKL)", sMaxOPKL);
                        // Text values are doubled-apostrophe escaped and wrapped as N'...' Unicode
                        // literals.
                        sQuery = sQuery.Replace("callaza_parameter(SN)", "N'" + CALLAZA_m_SqlEsc(sSerCislo) + "'");
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            sQuery = sQuery.Replace("callaza_parameter(FMD)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["5"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(VFM)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["1000"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(DKP)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["2"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(DIC)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["3"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(ICDPH)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["4"].ToString()) + "'");
                            // V1 to V4 are inserted without quotes. The eKasa branch uses
                            // registers 10 and 11 for V1 and V2 and writes 0 for V3 and V4,
                            // because registers 12 and 13 are not read for that module.
                            sQuery = sQuery.Replace("callaza_parameter(V1)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["10"].ToString()));
                            sQuery = sQuery.Replace("callaza_parameter(V2)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["11"].ToString()));
                            sQuery = sQuery.Replace("callaza_parameter(V3)", "0");
                            sQuery = sQuery.Replace("callaza_parameter(V4)", "0");
                        }
                        else
                        {
                            sQuery = sQuery.Replace("callaza_parameter(FMD)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["5"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(VFM)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["1000"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(DKP)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["2"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(DIC)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["3"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(ICDPH)",
                                                      "N'" + CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["4"].ToString()) + "'");
                            sQuery = sQuery.Replace("callaza_parameter(V1)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["10"].ToString()));
                            sQuery = sQuery.Replace("callaza_parameter(V2)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["11"].ToString()));
                            sQuery = sQuery.Replace("callaza_parameter(V3)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["12"].ToString()));
                            sQuery = sQuery.Replace("callaza_parameter(V4)", CALLAZA_m_SqlEsc(callaza_a_htHodnotyFM["13"].ToString()));
                        }
                        // KP and PLD get Y/N flags as Unicode literals, and DIA gets the fixed
                        // literal 'CP852'.
                        sQuery = sQuery.Replace("callaza_parameter(KP)", "N'" + sPrintOnline + "'");
                        sQuery = sQuery.Replace("callaza_parameter(PLD)", "N'" + sPrintLogoBeforePrint + "'");
                        sQuery = sQuery.Replace("callaza_parameter(DIA)", "'CP852'");
                        sQuery = sQuery.Replace("callaza_parameter(ITP)", CALLAZA_m_SqlEsc(sTypPrip));
                        sQuery = sQuery.Replace("callaza_parameter(FMC)", "N'" + CALLAZA_m_SqlEsc(callaza_a_sFMC) + "'");
                        sQuery = sQuery.Replace("callaza_parameter(DIR)", CALLAZA_m_SqlEsc(sPathToEasyComm));
                        // PCO and PPO get the timing values as bare numbers: "0" outside terminal
                        // services, otherwise the add-on values with the 500/100 defaults.
                        sQuery = sQuery.Replace("callaza_parameter(PCO)", sTimeLoop);
                        sQuery = sQuery.Replace("callaza_parameter(PPO)", sAttemptNumber);
                        sQuery = sQuery.Replace("callaza_parameter(USRC)", CALLAZA_m_SqlEsc(sUserOSUserName));
                        //
                        // K36/13/-/23
                        //
                        sQuery = sQuery.Replace("callaza_parameter(UCT)", "N'" + CALLAZA_m_SqlEsc(CALLAZA_p_AddOn.CALLAZA_p_UctKonPO) + "'");
                        // UKA to UVV take the fixed account literals set above, quoted but not
                        // passed through CALLAZA_m_SqlEsc.
                        sQuery = sQuery.Replace("callaza_parameter(UKA)", "N'" + CALLAZA_p_AddOn.CALLAZA_p_UctKonKA + "'");
                        sQuery = sQuery.Replace("callaza_parameter(UHV)", "N'" + CALLAZA_p_AddOn.CALLAZA_p_UctKonHV + "'");
                        sQuery = sQuery.Replace("callaza_parameter(UZA)", "N'" + CALLAZA_p_AddOn.CALLAZA_p_UctKonZA + "'");
                        sQuery = sQuery.Replace("callaza_parameter(UDP)", "N'" + CALLAZA_p_AddOn.CALLAZA_p_UctKonDP + "'");
                        sQuery = sQuery.Replace("callaza_parameter(UVV)", "N'" + CALLAZA_p_AddOn.CALLAZA_p_UctKonVV + "'");
                        // The exchange rate uses ToString() with the invariant culture, so the SQL
                        // always gets a decimal point.
                        sQuery = sQuery.Replace("callaza_parameter(REUR)", CALLAZA_p_AddOn.CALLAZA_p_KurzSKK_EUR.ToString(CultureInfo.InvariantCulture));
                        // CURR takes the add-on's local currency as an escaped Unicode literal.
                        sQuery = sQuery.Replace("callaza_parameter(CURR)", "N'" + CALLAZA_m_SqlEsc(CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency) + "'");
                        //
                        // Vlož pokladnicu a register do DB.
                        //
                        CALLAZA_p_SboCompany.StartTransaction();
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetProdDB(CALLAZA_p_SboCompany.CompanyDB);
                        }
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sQuery);
                        if (CALLAZA_p_SboCompany.InTransaction)
                        {
                            CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                        }
                        // These shared values describe the registered cash register for the rest
                        // of the add-on, here with FCisPokl equal to LCisPokl.
                        CALLAZA_p_AddOn.CALLAZA_p_TypPrip = sTypPrip;
                        CALLAZA_p_AddOn.CALLAZA_p_SerCislo = sSerCislo;
                        CALLAZA_p_AddOn.CALLAZA_p_FCisPokl = sMaxOPKL;
                        CALLAZA_p_AddOn.CALLAZA_p_LCisPokl = sMaxOPKL;
                    }
                }
                else
                {
                    // No insert was made: the form is closed first, and the localized message is
                    // then thrown so that the caller's catch displays it.
                    CALLAZA_p_SboForm.Close();
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName,
                                                             "CALLAZA_m_VlozZaznamPokladnica_01");
                    throw new Exception(callaza_i_sErrMsg);
                }
            }
            catch (Exception err)
            {
                // Any failure rolls back a transaction that is still open, then passes the
                // exception to CALLAZA_m_Inicializacia, which shows its message.
                if (CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                throw err;
            }
        }
        #endregion
    }
}
