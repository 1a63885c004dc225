/*
 * Holds the cash-register business logic built on the SAP Business One DI API (SAPbobsCOM): it
 * creates payment documents from header and line hashtables, loads add-on and register settings
 * into instance fields, answers yes/no state questions, picks payment table codes, compares
 * returned FM sums with stored values, and prepares journal-entry hashtables. Most queries are SQL
 * templates held in fields, where a "callaza_parameter" placeholder is replaced by a value passed
 * through CALLAZA_m_SqlText. Most state checks compare the first value of a query result with "0"
 * or "-1". Messages go through the shared fields callaza_i_sErrMsg and callaza_i_sFormName.
 * Journal lines must be prepared starting at index 0.
 */
using System;
using System.Collections;
using System.Data;
using SAPbobsCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Aplikacna logika pre registracnu pokladnicu.
    /// </summary>
    public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
    {

        #region public methodes - fiskalny modul

        /// <summary>
        /// Returns the localized business message stored under the key
        /// "CALLAZA_m_PaymentAddress_01" for the current form. Any exception from the lookup is
        /// rethrown to the caller.
        /// </summary>
        public string CALLAZA_m_PaymentAddress()
        {
            string callaza_l_sErrMsg = "";

            try
            {
                callaza_l_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_PaymentAddress_01");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_sErrMsg;

        }

        /// <summary>
        /// Funkcia vytvori novy doklad Platba. Doklad Platba je predvyplneny
        /// podla udajov hlavicky a riadkov.
        /// </summary>
        /// <param name="callaza_a_sType">Prijmovy alebo vydavkovy pokladnicny doklad - IN/OUT</param>
        /// <param name="callaza_a_sOPKL">Pokladnica, podla ktorej sa urci serie dokladu</param>
        /// <param name="callaza_a_sErrMessage">Texty chyb, ktore vznikli pri spracovani dokladu</param>
        /// <param name="callaza_a_htHead">Hash tabulka udajov hlavicky</param>
        /// <param name="callaza_a_htLines">Hash tabulka udajov riadkov</param>
        /// <param name="callaza_a_sDocEntryDP">Kluc vytvoreneho dokladu Platba</param>
        /// <param name="a_iPobocka">Pobocka (BPL)</param>
        /// <returns>True/False podla toho ci sa podarilo alebo nepodarilo vytvorit doklad</returns>
        public bool CALLAZA_m_PaymentAdd(string callaza_a_sType, string callaza_a_sOPKL, out string callaza_a_sErrMessage, Hashtable callaza_a_htHead, Hashtable callaza_a_htLines, out string callaza_a_sDocEntryDP,
                                    int a_iPobocka)
        {
            // Stays false on every path except a successful DI API Add, so a caller can rely on
            // the return value alone.
            bool callaza_l_bResult = false;
            // Both out values are set to empty strings first, so each failure path leaves them
            // defined: "" for the key, and either "" or an error text for the message.
            callaza_a_sErrMessage = "";
            callaza_a_sDocEntryDP = "";

            try
            {
                // The register value has its apostrophes doubled before it replaces the
                // placeholder in the series query.
                string callaza_l_sSQL = callaza_i_sSelectSeries.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sOPKL));

                DataTable callaza_l_dtResult = CALLAZA_m_GetDataTable(callaza_l_sSQL);

                SAPbobsCOM.Payments callaza_l_oPayment = null;

                string callaza_l_sSerie = "";
                // The comparison is exact and case-sensitive. Only "OUT" creates a vendor
                // (outgoing) payment; any other value, including "out", "IN" or null, creates an
                // incoming payment.
                if (callaza_a_sType == "OUT")
                {
                    callaza_l_oPayment = (SAPbobsCOM.Payments)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oVendorPayments);
                    callaza_l_oPayment.DocObjectCode = BoPaymentsObjectType.bopot_OutgoingPayments;
                    // If the series query returns no rows, Rows[0] throws. The catch below turns
                    // this into an error message and a false result.
                    callaza_l_sSerie = callaza_l_dtResult.Rows[0]["srop"].ToString();
                }
                else
                {
                    callaza_l_oPayment = (SAPbobsCOM.Payments)CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oIncomingPayments);
                    callaza_l_oPayment.DocObjectCode = BoPaymentsObjectType.bopot_IncomingPayments;
                    callaza_l_sSerie = callaza_l_dtResult.Rows[0]["srdp"].ToString();
                }

                // Reads the account-lines collection once. Each line is then filled by positioning
                // this same object with SetCurrentLine.
                SAPbobsCOM.Payments_Accounts callaza_l_oPaymentAccounts = callaza_l_oPayment.AccountPayments;

                // BPL Pobocka
                callaza_l_oPayment.BPLID = a_iPobocka;

                //Header
                bool callaza_l_bApplyVAT = callaza_a_htHead["ApplyVAT"].ToString() == "Y";

                //Pevne: platba na ucet.
                callaza_l_oPayment.DocType = BoRcptTypes.rAccount;

                // An empty series column leaves Series unset, so the DI API falls back to its own
                // default series for the object.
                if (callaza_l_sSerie != "")
                {
                    callaza_l_oPayment.Series = CALLAZA_m_ParseInt(callaza_l_sSerie);
                }
                // CashSum is read only when CashAccount is non-empty, so the header needs the
                // "CashSum" key only in that case. The "CashAccount" key itself must always exist,
                // because a missing key gives null and ToString throws.
                if (callaza_a_htHead["CashAccount"].ToString() != "")
                {
                    callaza_l_oPayment.CashAccount = callaza_a_htHead["CashAccount"].ToString();
                    callaza_l_oPayment.CashSum = CALLAZA_m_ParseDouble(callaza_a_htHead["CashSum"].ToString());
                }
                // TransferSum, TransferDate and TransferReference are read only when a transfer
                // account is given. TransferReference is also optional within that case.
                if (callaza_a_htHead["TransferAccount"].ToString() != "")
                {
                    callaza_l_oPayment.TransferAccount = callaza_a_htHead["TransferAccount"].ToString();
                    callaza_l_oPayment.TransferSum = CALLAZA_m_ParseDouble(callaza_a_htHead["TransferSum"].ToString());
                    callaza_l_oPayment.TransferDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["TransferDate"].ToString());
                    if (callaza_a_htHead["TransferReference"].ToString() != "")
                    {
                        callaza_l_oPayment.TransferReference = callaza_a_htHead["TransferReference"].ToString();
                    }
                }

                // All three date keys are required in every header. A missing key makes ToString
                // throw, and the method then returns false with the exception text.
                callaza_l_oPayment.DocDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["DocDate"].ToString());
                callaza_l_oPayment.DueDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["DueDate"].ToString());
                callaza_l_oPayment.TaxDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["TaxDate"].ToString());

                // DPH
                if (callaza_l_bApplyVAT == true)
                {
                    // VatDate is read from the header only when ApplyVAT is "Y". Any other value,
                    // including "y" or "", sets ApplyVAT to tNO and ignores VatDate.
                    callaza_l_oPayment.ApplyVAT = BoYesNoEnum.tYES;
                    callaza_l_oPayment.VatDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["VatDate"].ToString());
                }
                else
                {
                    callaza_l_oPayment.ApplyVAT = BoYesNoEnum.tNO;
                }

                //Pevne: mena = lokalna mena
                callaza_l_oPayment.LocalCurrency = BoYesNoEnum.tYES;

                // Each optional text field is assigned only when it is non-empty, so empty strings
                // never overwrite DI API defaults. The keys still have to be present in the
                // hashtable.
                if (callaza_a_htHead["Reference1"].ToString() != "")
                {
                    callaza_l_oPayment.Reference1 = callaza_a_htHead["Reference1"].ToString();
                }
                if (callaza_a_htHead["Reference2"].ToString() != "")
                {
                    callaza_l_oPayment.Reference2 = callaza_a_htHead["Reference2"].ToString();
                }
                if (callaza_a_htHead["ProjectCode"].ToString() != "")
                {
                    callaza_l_oPayment.ProjectCode = callaza_a_htHead["ProjectCode"].ToString();
                }
                if (callaza_a_htHead["Remarks"].ToString() != "")
                {
                    callaza_l_oPayment.Remarks = callaza_a_htHead["Remarks"].ToString();
                }
                if (callaza_a_htHead["JournalRemarks"].ToString() != "")
                {
                    callaza_l_oPayment.JournalRemarks = callaza_a_htHead["JournalRemarks"].ToString();
                }
                if (callaza_a_htHead["Address"].ToString() != "")
                {
                    callaza_l_oPayment.Address = callaza_a_htHead["Address"].ToString();
                }
                //Lines
                int callaza_l_iLines = CALLAZA_m_ParseInt(callaza_a_htHead["LinesCount"].ToString());
                {
                    // LinesCount in the header decides how many line entries are read. If it is 0,
                    // no account line is filled before Add.
                    for (int callaza_l_iCounter = 0; callaza_l_iCounter < callaza_l_iLines; callaza_l_iCounter++)
                    {
                        // Line keys carry a 3-digit, zero-padded prefix. For example, counter 7
                        // gives "007", so its account is read from "007AccountCode".
                        string callaza_l_sLine = callaza_l_iCounter.ToString().PadLeft(3, '0');

                        // The VAT group is read for every line even when VAT is off, so each line
                        // needs a "VatGroup" key. Without it, ToString on null throws.
                        string callaza_l_sVatGroup = callaza_a_htLines[callaza_l_sLine + "VatGroup"].ToString();

                        if (callaza_l_iCounter > 0)
                        {
                            callaza_l_oPaymentAccounts.Add();
                        }
                        // Positions the shared accounts object on the current index, so the
                        // assignments below fill that line.
                        callaza_l_oPaymentAccounts.SetCurrentLine(callaza_l_iCounter);

                        callaza_l_oPaymentAccounts.AccountCode = callaza_a_htLines[callaza_l_sLine + "AccountCode"].ToString();
                        callaza_l_oPaymentAccounts.SumPaid = CALLAZA_m_ParseDouble(callaza_a_htLines[callaza_l_sLine + "SumPaid"].ToString());

                        // A line's VAT group is used only when the header applies VAT. Otherwise
                        // the line keeps the DI API default even if a group was supplied.
                        if (callaza_l_bApplyVAT == true && callaza_l_sVatGroup != "")
                        {
                            callaza_l_oPaymentAccounts.VatGroup = callaza_l_sVatGroup;
                        }
                        if (callaza_a_htLines[callaza_l_sLine + "ProfitCenter"].ToString() != "")
                        {
                            callaza_l_oPaymentAccounts.ProfitCenter = callaza_a_htLines[callaza_l_sLine + "ProfitCenter"].ToString();
                        }
                        if (callaza_a_htLines[callaza_l_sLine + "ProjectCode"].ToString() != "")
                        {
                            callaza_l_oPaymentAccounts.ProjectCode = callaza_a_htLines[callaza_l_sLine + "ProjectCode"].ToString();
                        }
                        // The hashtable key uses the same spelling as the DI API property
                        // Decription, so callers must supply "Decription", not "Description".
                        if (callaza_a_htLines[callaza_l_sLine + "Decription"].ToString() != "")
                        {
                            callaza_l_oPaymentAccounts.Decription = callaza_a_htLines[callaza_l_sLine + "Decription"].ToString();
                        }
                    }
                }
                // Add returns 0 on success. Any other value is a DI API error code.
                int callaza_l_iRet  = callaza_l_oPayment.Add();

                if (callaza_l_iRet != 0)
                {
                    // Replaces both the return code and the out message with the company's last
                    // error, so the caller receives the DI API's own error text.
                    CALLAZA_p_SboCompany.GetLastError(out callaza_l_iRet, out callaza_a_sErrMessage);
                }
                else
                {
                    // On success, the key of the new document comes from the company object and is
                    // returned through the out parameter.
                    CALLAZA_p_SboCompany.GetNewObjectCode(out callaza_a_sDocEntryDP);
                    callaza_l_bResult = true;
                }
            }
            catch (Exception ex)
            {
                // Every exception (missing keys, an empty series result, parse failures, COM
                // errors) ends here. The method reports only the message text and returns false.
                callaza_a_sErrMessage = ex.Message;
            }

            return callaza_l_bResult;
        }

        /// <summary>
        /// Metoda sprostredkuje nacitanie nastaveni do lokalnych premennych.
        /// </summary>
        public void CALLAZA_m_GetAddOnSettings()
        {
            // The outer catch discards every exception. If the settings query has no row or a
            // column is missing, fields already assigned keep their new values, the rest keep
            // earlier values, and the caller gets no signal.
            try
            {
                try
                {
                    // Only the first row of the settings query is used. The row itself is also
                    // kept in callaza_i_drNast for later reads.
                    callaza_i_drNast = CALLAZA_m_GetDataTable(callaza_i_sSelectNas).Rows[0];

                    // Flag columns become true only for an exact "Y". "N", "", DBNull or lowercase
                    // "y" all give false.
                    callaza_i_bAllocateM = callaza_i_drNast["U_CALLAZA_AHZ"].ToString() == "Y";
                    callaza_i_iUPGR = CALLAZA_m_ParseInt(callaza_i_drNast["U_CALLAZA_UPGR"].ToString());
                    callaza_i_sPDB = callaza_i_drNast["U_CALLAZA_PDB"].ToString();
                    callaza_i_bOFA = callaza_i_drNast["U_CALLAZA_OFA"].ToString() == "Y";
                    callaza_i_dDLM = CALLAZA_m_ParseDecimal(callaza_i_drNast["U_CALLAZA_DLM"].ToString());
                    callaza_i_sPPU = callaza_i_drNast["U_CALLAZA_PPU"].ToString();
                    callaza_i_bFAK = callaza_i_drNast["U_CALLAZA_FAK"].ToString() == "Y";
                    callaza_i_bFAP = callaza_i_drNast["U_CALLAZA_FAP"].ToString() == "Y";
                    callaza_i_bDOD = callaza_i_drNast["U_CALLAZA_DOD"].ToString() == "Y";
                    callaza_i_bPNZ = callaza_i_drNast["U_CALLAZA_PNZ"].ToString() == "Y";
                    callaza_i_sDPUZ = callaza_i_drNast["U_CALLAZA_DPUZ"].ToString();
                    callaza_i_sUSOC = callaza_i_drNast["U_CALLAZA_USOC"].ToString();
                    callaza_i_sDSP = callaza_i_drNast["U_CALLAZA_DSP"].ToString();

                    _sZALO = callaza_i_drNast["U_CALLAZA_ZALO"].ToString();

                    _bZaokr5c = callaza_i_drNast["U_CALLAZA_ZAOK5C"].ToString() == "Y";
                    // If the rounding column is not "Y", the flag can still turn on by date. When
                    // the current time is at or after the date parsed from _sZaokr5c, _bZaokr5c
                    // becomes true. A date already in the past therefore forces rounding on
                    // regardless of the column.
                    if (!_bZaokr5c)
                    {
                        DateTime callaza_l_dZaokruhlovatOd = CALLAZA_m_ConvertDateSqlToDateTime(_sZaokr5c);

                        if (DateTime.Now >= callaza_l_dZaokruhlovatOd)
                        {
                            _bZaokr5c = true;
                        }
                    }
                    _bDOZOZ = callaza_i_drNast["U_CALLAZA_DOZOZ"].ToString() == "Y";
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            catch
            {
            }
        }

        public void CALLAZA_m_GetRPSettings(string callaza_a_sPokl)
        {
            try
            {
                // When CALLAZA_p_RezimBezFM is false, the register parameter is ignored and the
                // first row of the unparameterized register settings is used.
                if (!CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                {
                    callaza_i_drNastRP = CALLAZA_m_GetNastaveniaRP().Rows[0];
                }
                else
                {
                    // The parameter is compared as a string with "0". Any other value is parsed as
                    // an integer and used to select that register's settings.
                    if (callaza_a_sPokl != "0")
                    {
                        callaza_i_drNastRP = CALLAZA_m_GetNastaveniaRP(CALLAZA_m_ParseInt(callaza_a_sPokl)).Rows[0];
                    }
                    else
                    {
                        // For "0", no register is read. A new, detached row with the table's
                        // columns is used instead, so every column holds DBNull.
                        callaza_i_drNastRP = CALLAZA_m_GetNastaveniaRP(0).NewRow();
                    }
                }

                try
                {
                    // DBNull.ToString() gives "", so a new empty row switches logging off. The
                    // inner catch only covers a column that is absent from the result, leaving the
                    // log flag unchanged.
                    CALLAZA_p_AddOn.CALLAZA_p_LogMsg = callaza_i_drNastRP["U_CALLAZA_LOG"].ToString() == "Y";
                }
                catch
                {
                    //Stlpec nieje dostupny
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Existuje aspon jedna inicializovana registracna pokladnica?
        /// </summary>
        /// <param name="callaza_a_bMessage">Zobrazit hlasenie, ak neexistuje</param>
        /// <returns>True, ak existuje</returns>
        public bool CALLAZA_m_ExistInitPokladnica(bool callaza_a_bMessage)
        {
            // Starts as true, so only an exact "0" from the query counts as "no initialized
            // register". An empty result or any other value returns true.
            bool callaza_l_bRet = true;

            try
            {
                string callaza_l_sSQL = callaza_i_sSelectExistInitPokl;

                if (CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL) == "0")
                {
                    callaza_l_bRet = false;

                    // The message box appears only when the caller asks for it. The text is also
                    // left in the shared callaza_i_sErrMsg field.
                    if (callaza_a_bMessage)
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ExistInitPokladnica_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_bRet;
        }

        /// <summary>
        /// Existuje doklad s prevzatymi polozkami z povodnych pokladni?
        /// </summary>
        public bool CALLAZA_m_ExistujeAsponRazPrevzataP()
        {
            // Same rule as the check above: only an exact "0" makes the result false.
            bool callaza_l_bRet = true;

            try
            {
                string callaza_l_sSQL = callaza_i_sSelectExistRazPrevzata;
                if (CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL) == "0")
                {
                    callaza_l_bRet = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_bRet;
        }

        public bool CALLAZA_m_ExistujePrevzataP()
        {
            // Unlike the previous check, the default is false and only an exact "-1" for the
            // current CALLAZA_p_FCisPokl value makes it true.
            bool callaza_l_bRet = false;

            try
            {
                string callaza_l_sSQL = callaza_i_sSelectExistPrevzata.Replace("callaza_parameter", CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl));
                if (CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL) == "-1")
                {
                    callaza_l_bRet = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_bRet;
        }

        /// <summary>
        /// Je registracna pokladnica uzavreta?
        /// </summary>
        public bool CALLAZA_m_JePokladnicaUzavreta()
        {
            // The default is "closed". Only an exact "-1" from the query for CALLAZA_p_FCisPokl
            // reports the register as open, so an empty or unexpected value is treated as closed.
            bool callaza_l_bRet = true;

            try
            {
                string callaza_l_sSQL = callaza_i_sSelectJeUzavreta.Replace("callaza_parameter", CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl));

                if (CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL) == "-1")
                {
                    callaza_l_bRet = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_bRet;
        }

        public DataTable CALLAZA_m_GetOptUct(string callaza_a_sKey)
        {
            DataTable callaza_l_dtOptUct = new DataTable();

            try
            {
                // The key has its apostrophes doubled and replaces the placeholder. The empty
                // DataTable created above is replaced by the query result.
                callaza_l_dtOptUct = CALLAZA_m_GetDataTable(callaza_i_sSelectOptUct.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sKey)));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_dtOptUct;
        }

        /// <summary>
        /// Works like CALLAZA_m_GetOptUct: it fills the key into its own query template and returns
        /// the resulting table, rethrowing any exception.
        /// </summary>
        public DataTable CALLAZA_m_GetManazerFM(string callaza_a_sKey)
        {
            DataTable callaza_l_dtManazer = new DataTable();

            try
            {
                callaza_l_dtManazer = CALLAZA_m_GetDataTable(callaza_i_sSelectManazerFM.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sKey)));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_l_dtManazer;
        }

        public bool CALLAZA_m_SetProdDB(string callaza_a_sParam)
        {

            bool result = false;
            try
            {
                // The update runs first. CALLAZA_p_PDB is set only after the command returns
                // without an exception.
                string sql = callaza_i_sSelectUpdatePDB.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sParam));
                CALLAZA_m_ExecSQLCommand(sql);
                // The property changes only on success. If the command throws, the catch returns
                // false and CALLAZA_p_PDB keeps its old value.
                CALLAZA_p_PDB = callaza_a_sParam;
                result = true;
            }
            catch
            {
            }

            return result;

        }

        /// <summary>
        /// Metoda vrati skupinu DPH pre riadok platby podla mapovania sadzieb DPH.
        /// </summary>
        /// <param name="callaza_a_sType">IN/OUT</param>
        /// <param name="callaza_a_sKey">Sadzba DPH</param>
        /// <returns>Skupina DPH</returns>
        public string CALLAZA_m_MapPaymentVatGroup(string callaza_a_sType, string callaza_a_sKey)
        {
            string callaza_l_sResult = "";

            try
            {
                string callaza_l_sSQL = callaza_i_sSelectKDPH;
                // The two column placeholders are swapped depending on direction. "OUT" puts
                // U_CALLAZA_KOP in place of callaza_parameter1 and U_CALLAZA_KDP in place of
                // callaza_parameter2. Any other value gives the reverse.
                if (callaza_a_sType == "OUT")
                {
                    callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter1", "U_CALLAZA_KOP");
                    callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter2", "U_CALLAZA_KDP");
                }
                else
                {
                    callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter1", "U_CALLAZA_KDP");
                    callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter2", "U_CALLAZA_KOP");
                }
                // The VAT rate key is filled in last, after the column names. The result is the
                // first value of the query.
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter3", CALLAZA_m_SqlText(callaza_a_sKey));

                callaza_l_sResult = CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_sResult;
        }

        /// <summary>
        /// Passes one list holding a single empty string as both ref arguments. This makes the
        /// sentinel check in the main overload true, so every message is shown in a message box and
        /// nothing is added to the list.
        /// </summary>
        public string CALLAZA_m_VyhodnotenieChybFM(string callaza_a_sErr, bool callaza_a_bOperOK, string callaza_a_sErrMsg1, string callaza_a_sErrMsg2)
        {
            var callaza_l_alErrMsg = new System.Collections.ArrayList();
            callaza_l_alErrMsg.Add("");
            return CALLAZA_m_VyhodnotenieChybFM(callaza_a_sErr, callaza_a_bOperOK, callaza_a_sErrMsg1, callaza_a_sErrMsg2, ref callaza_l_alErrMsg, ref callaza_l_alErrMsg);
        }

        public string CALLAZA_m_VyhodnotenieChybFM(string callaza_a_sErr, bool callaza_a_bOperOK, string callaza_a_sErrMsg1, string callaza_a_sErrMsg2,
                                                                    ref System.Collections.ArrayList callaza_a_alErrMsg1,
                                                                    ref System.Collections.ArrayList callaza_a_alErrMsg2)
        {
            string callaza_l_sRT = "";

            try
            {
                // Sentinel rule: a first list holding exactly one empty string means "show
                // messages now". Any other content means "collect messages" instead. A null list
                // throws, and the exception is rethrown.
                bool callaza_l_bPrvy = callaza_a_alErrMsg1.Count == 1 && callaza_a_alErrMsg1[0].ToString() == "";

                // In the CALLAZA_p_IsVerFMeKasa branch, only the error code matters;
                // callaza_a_bOperOK and both message texts are ignored. The result is "0" for code
                // "0". Any other code returns "" and the text comes from the fiscal object's
                // GetError.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    var callaza_l_sRet = callaza_a_sErr;
                    if (callaza_l_sRet == "0")
                    {
                        callaza_l_sRT = "0";
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.GetError(callaza_l_sRet);

                        // In collecting mode, a message is added to the first list and an empty
                        // string to the second, so both lists keep the same length and their
                        // indexes stay paired.
                        if (!callaza_l_bPrvy)
                        {
                            callaza_a_alErrMsg1.Add(callaza_i_sErrMsg);
                            callaza_a_alErrMsg2.Add("");
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }

                }
                else
                {

                    // Outside that branch, the code and the OK flag decide the result: "0" with OK
                    // gives "0"; "0" without OK gives "3" and a localized message; non-zero with
                    // OK gives "1" and the first text; non-zero without OK gives "2" and the
                    // second text.
                    if (callaza_a_sErr == "0")
                    {
                        if (callaza_a_bOperOK)
                        {
                            callaza_l_sRT = "0";
                        }
                        else
                        {
                            callaza_l_sRT = "3";

                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_VyhodnotenieChybFM_01");

                            if (!callaza_l_bPrvy)
                            {
                                callaza_a_alErrMsg1.Add(callaza_i_sErrMsg);
                                callaza_a_alErrMsg2.Add("");
                            }
                            else
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                    }
                    else
                    {
                        // For a non-zero code, the caller-supplied texts are used as they are; the
                        // messages are not looked up by key here.
                        if (callaza_a_bOperOK)
                        {
                            callaza_l_sRT = "1";

                            if (!callaza_l_bPrvy)
                            {
                                callaza_a_alErrMsg1.Add(callaza_a_sErrMsg1);
                                callaza_a_alErrMsg2.Add("");
                            }
                            else
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_a_sErrMsg1, 1, "", "", "");
                            }
                        }
                        else
                        {
                            callaza_l_sRT = "2";

                            if (!callaza_l_bPrvy)
                            {
                                callaza_a_alErrMsg1.Add(callaza_a_sErrMsg2);
                                callaza_a_alErrMsg2.Add("");
                            }
                            else
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_a_sErrMsg2, 1, "", "", "");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_l_sRT;
        }

        /// <summary>
        /// Takes whatever the parameterless overload returns and, when the flag is set, prefixes it
        /// with "00:".
        /// </summary>
        public string CALLAZA_m_GetSeconds(bool callaza_a_bOutputDateSeparator)
        {
            string callaza_l_sRet = CALLAZA_m_GetSeconds();
            if (callaza_a_bOutputDateSeparator)
            {
                callaza_l_sRet = "00:" + callaza_l_sRet;
            }
            return callaza_l_sRet;
        }

        /// <summary>
        /// Returns one of the codes "OJDT", "ORCT" or "OVPM", chosen from the DPD flag, the table
        /// name, whether callaza_a_sOPRS differs from callaza_a_sOPRG, and the sign of
        /// callaza_a_sSUMC.
        /// </summary>
        public string CALLAZA_m_TypPlatbyDOD(string callaza_a_sTable, string callaza_a_sOPRG, string callaza_a_sDPD, string callaza_a_sOPRS, string callaza_a_sSUMC)
        {
            string callaza_l_sTP = "";

            try
            {
                var callaza_l_bDPD = callaza_a_sDPD == "Y";
                var callaza_l_bDokladZPokladneSeries = callaza_a_sOPRS != callaza_a_sOPRG;

                // Only an exact "Y" enables the payment branches. Anything else returns "OJDT"
                // without looking at the table or the sum.
                if (!callaza_l_bDPD) //Doklad patri pokladnici, ktora je definovana ako doklad D platba -> NIE
                {
                    callaza_l_sTP = "OJDT";
                }
                else // Doklad patri pokladnici, ktora je definovana ako doklad D platba -> ANO
                {
                    if (callaza_a_sTable == "ORDN")
                    {
                        // For "ORDN" with differing callaza_a_sOPRS and callaza_a_sOPRG, a query
                        // on callaza_a_sOPRS decides the code: "Y" gives "ORCT", anything else
                        // gives "OVPM".
                        if (callaza_l_bDokladZPokladneSeries)
                        {
                            string callaza_l_sSQL = callaza_i_sSelectDPD.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sOPRS));

                            if (CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSQL) == "Y")
                            {
                                callaza_l_sTP = "ORCT";
                            }
                            else
                            {
                                callaza_l_sTP = "OVPM";
                            }
                        }
                        else
                        {
                            callaza_l_sTP = "OVPM";
                        }
                        // A positive sum flips the code chosen above. For example, "ORDN" with
                        // equal values first gives "OVPM", and a sum of 10 turns it into "ORCT". A
                        // sum of 0 or less keeps the code.
                        if (CALLAZA_m_ParseDecimal(callaza_a_sSUMC) > 0)
                        {
                            callaza_l_sTP = callaza_l_sTP == "ORCT" ? "OVPM" : "ORCT";
                        }
                    }
                    else
                    {
                        // Any table other than "ORDN" gives "ORCT", and only a negative sum
                        // changes it to "OVPM". A zero sum stays "ORCT".
                        callaza_l_sTP = "ORCT";
                        if (CALLAZA_m_ParseDecimal(callaza_a_sSUMC) < 0)
                        {
                            callaza_l_sTP = "OVPM";
                        }
                    }
                }
            }
            catch
            {

            }

            return callaza_l_sTP;
        }

        /// <summary>
        /// Chooses "ORCT" or "OVPM" from the table name, whether callaza_a_sOPRS differs from
        /// callaza_a_sOPRG (used only for "ORIN"), the sum sign, and the two flags. On an
        /// exception, it returns whatever was assigned before the failure, or "".
        /// </summary>
        public string CALLAZA_m_TypPlatbyFAK(string callaza_a_sTable, string callaza_a_sOPRG, string callaza_a_sOPRS, string callaza_a_sSUMC, bool callaza_a_bPartial, bool callaza_a_bStornoBezVT)
        {
            string callaza_l_sTP = "";

            try
            {
                if (callaza_a_sTable == "ORIN")
                {
                    if (callaza_a_sOPRS != callaza_a_sOPRG)
                    {
                        callaza_l_sTP = "ORCT";
                    }
                    else
                    {
                        callaza_l_sTP = "OVPM";
                    }

                    // For "ORIN", a positive sum flips the code. For example, equal values give
                    // "OVPM", and with a sum of 5 the result becomes "ORCT".
                    if (CALLAZA_m_ParseDecimal(callaza_a_sSUMC) > 0)
                    {
                        callaza_l_sTP = callaza_l_sTP == "ORCT" ? "OVPM" : "ORCT";
                    }
                }
                else if (callaza_a_sTable == "ODPI")
                {
                    // "ODPI" always yields "ORCT"; the sum and both flags are not consulted.
                    callaza_l_sTP = "ORCT";
                }
                else
                {
                    callaza_l_sTP = "ORCT";

                    // With callaza_a_bStornoBezVT set, a negative sum gives "ORCT" and zero or
                    // positive gives "OVPM". Without it, only a negative sum gives "OVPM".
                    if (callaza_a_bStornoBezVT)
                    {
                        if (CALLAZA_m_ParseDecimal(callaza_a_sSUMC) < 0)
                        {
                            callaza_l_sTP = "ORCT";
                        }
                        else
                        {
                            callaza_l_sTP = "OVPM";
                        }
                    }
                    else
                    {
                        if (CALLAZA_m_ParseDecimal(callaza_a_sSUMC) < 0)
                        {
                            callaza_l_sTP = "OVPM";
                        }
                    }


                    // The partial flag is applied last and overrides the sign rules. For example,
                    // a sum of -5 with the storno flag off would give "OVPM", but with the partial
                    // flag set the result is "ORCT".
                    if (callaza_a_bPartial)
                    {
                        callaza_l_sTP = "ORCT";
                    }
                }
            }
            catch
            {

            }

            return callaza_l_sTP;
        }

        /// <summary>
        /// Reads the FM totals from the hashtable, loads the stored row for callaza_a_sKey, and
        /// writes the differences (FM minus stored) back into the same hashtable under new keys. If
        /// no row is found, the hashtable is left unchanged.
        /// </summary>
        public void CALLAZA_m_VyhodnotenieNavratenychSumFM(string callaza_a_sMode, string callaza_a_sKey, ref Hashtable callaza_a_htVysledky, string callaza_a_sKeySrc, string callaza_a_sTableSrc)
        {
            DataTable callaza_l_dtUdaje = null;
            DataTable callaza_l_dtUdajeRP = null;

            try
            {
                // All twelve "callaza_loc_dFM_..." keys must exist. A missing key gives null,
                // ToString throws, and the exception is rethrown to the caller.
                decimal callaza_l_dFM_SumPar = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumPar"].ToString());
                decimal callaza_l_dFM_SumZakl0Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl0Par"].ToString());
                decimal callaza_l_dFM_SumZakl1Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl1Par"].ToString());
                decimal callaza_l_dFM_SumZakl2Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl2Par"].ToString());
                decimal callaza_l_dFM_SumZakl3Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl3Par"].ToString());
                decimal callaza_l_dFM_SumZakl4Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl4Par"].ToString());
                decimal callaza_l_dFM_SumZakl5Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumZakl5Par"].ToString());
                decimal callaza_l_dFM_SumDan1Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumDan1Par"].ToString());
                decimal callaza_l_dFM_SumDan2Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumDan2Par"].ToString());
                decimal callaza_l_dFM_SumDan3Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumDan3Par"].ToString());
                decimal callaza_l_dFM_SumDan4Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumDan4Par"].ToString());
                decimal callaza_l_dFM_SumDan5Par = CALLAZA_m_ParseDecimal(callaza_a_htVysledky["callaza_loc_dFM_SumDan5Par"].ToString());

                string callaza_l_sSQL;
                callaza_l_sSQL = callaza_i_sSelectAktPar.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sKey));

                callaza_l_dtUdaje = CALLAZA_m_GetDataTable(callaza_l_sSQL);

                // Only the first row is used. An empty result skips all writes but still releases
                // the tables in finally.
                if (callaza_l_dtUdaje.Rows.Count > 0)
                {
                    DataRow callaza_l_drUdaje = callaza_l_dtUdaje.Rows[0];

                    decimal callaza_l_dSumV = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_SUMV"].ToString());
                    decimal callaza_l_dZakldSumZ0 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL0"].ToString());
                    decimal callaza_l_dZakldSumZ1 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL1"].ToString());
                    decimal callaza_l_dZakldSumZ2 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL2"].ToString());
                    decimal callaza_l_dZakldSumZ3 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL3"].ToString());
                    decimal callaza_l_dZakldSumZ4 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL4"].ToString());
                    decimal callaza_l_dZakldSumZ5 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_ZAKL5"].ToString());
                    decimal callaza_l_dDan = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT"].ToString());
                    decimal callaza_l_dSumDan1 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT1"].ToString());
                    decimal callaza_l_dSumDan2 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT2"].ToString());
                    decimal callaza_l_dSumDan3 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT3"].ToString());
                    decimal callaza_l_dSumDan4 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT4"].ToString());
                    decimal callaza_l_dSumDan5 = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_VAT5"].ToString());
                    decimal callaza_l_dSumC = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_SUMC"].ToString());

                    decimal callaza_l_dSumZakl = callaza_l_dSumV;
                    decimal callaza_l_dSumZaklFM = callaza_l_dFM_SumPar;

                    // Each result is the FM value minus the stored value. For example, an FM base
                    // 1 of 100.00 and a stored U_CALLAZA_ZAKL1 of 99.98 give rzakl1 = 0.02. The
                    // stored values come back as decimals, not strings.
                    callaza_a_htVysledky["rzakl0"] = callaza_l_dFM_SumZakl0Par - callaza_l_dZakldSumZ0;
                    callaza_a_htVysledky["rzakl1"] = callaza_l_dFM_SumZakl1Par - callaza_l_dZakldSumZ1;
                    callaza_a_htVysledky["rzakl2"] = callaza_l_dFM_SumZakl2Par - callaza_l_dZakldSumZ2;
                    callaza_a_htVysledky["rzakl3"] = callaza_l_dFM_SumZakl3Par - callaza_l_dZakldSumZ3;
                    callaza_a_htVysledky["rzakl4"] = callaza_l_dFM_SumZakl4Par - callaza_l_dZakldSumZ4;
                    callaza_a_htVysledky["rzakl5"] = callaza_l_dFM_SumZakl5Par - callaza_l_dZakldSumZ5;
                    // The VAT difference for rate 1 is written under "rvat" with no number, while
                    // rates 2 to 5 use "rvat2" to "rvat5".
                    callaza_a_htVysledky["rvat"] = callaza_l_dFM_SumDan1Par - callaza_l_dSumDan1;
                    callaza_a_htVysledky["rvat2"] = callaza_l_dFM_SumDan2Par - callaza_l_dSumDan2;
                    callaza_a_htVysledky["rvat3"] = callaza_l_dFM_SumDan3Par - callaza_l_dSumDan3;
                    callaza_a_htVysledky["rvat4"] = callaza_l_dFM_SumDan4Par - callaza_l_dSumDan4;
                    callaza_a_htVysledky["rvat5"] = callaza_l_dFM_SumDan5Par - callaza_l_dSumDan5;
                    // The difference between the FM total and the stored U_CALLAZA_SUMV is kept
                    // under "hvfm", and the rounding branch below may reuse it.
                    decimal callaza_l_dHVFM = callaza_l_dSumZaklFM - callaza_l_dSumZakl;
                    callaza_a_htVysledky["hvfm"] = callaza_l_dHVFM;

                    //zaokruhlovanie 5C?
                    if (p_Zaokr5c)
                    {
                        // When p_Zaokr5c is on and the row's U_CALLAZA_EVID is "Y", the base-0
                        // difference is replaced by the total difference, so "rzakl0" equals
                        // "hvfm".
                        if (callaza_l_drUdaje["U_CALLAZA_EVID"].ToString() == "Y")
                        {
                            callaza_a_htVysledky["rzakl0"] = callaza_l_dHVFM;
                        }
                    }

                    // "Back" and "Evid" are filled only when the caller has already placed a
                    // "Back" key in the hashtable. Otherwise neither key is added.
                    if (callaza_a_htVysledky.ContainsKey("Back"))
                    {
                        callaza_a_htVysledky["Back"] = CALLAZA_m_ParseDecimal(callaza_l_drUdaje["U_CALLAZA_BACK"].ToString());
                        callaza_a_htVysledky["Evid"] = callaza_l_drUdaje["U_CALLAZA_EVID"].ToString();
                    }


                }
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every path, including the early return and rethrown exceptions.
                CALLAZA_m_ReleaseDataTable(callaza_l_dtUdaje);
                CALLAZA_m_ReleaseDataTable(callaza_l_dtUdajeRP);
            }


        }//m_VyhodnotenieNavratenychSumFM

        /// <summary>
        /// Shows a localized message first and then opens the "CALLAZA_RP_Nastavenia" menu item, so
        /// the message is displayed before the settings menu is activated.
        /// </summary>
        public void CALLAZA_m_PolozkaUctovanieD_VD()
        {
            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_PolozkaUctovanieD_VD_01");

            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

            CALLAZA_p_SboApplication.ActivateMenuItem("CALLAZA_RP_Nastavenia");
        }

        /// <summary>
        /// Clears the hashtable first, because Hashtable.Add throws on a duplicate key. Without the
        /// Clear, a second call on the same table would fail. All three dates receive the same
        /// current-date string in SQL form.
        /// </summary>
        public void CALLAZA_m_JournalEntryPrepareHead(ref Hashtable callaza_a_htHead)
        {

            try
            {
                callaza_a_htHead.Clear();
                callaza_a_htHead.Add("TaxDate", CALLAZA_m_GetCurrentDateForSQL(false));
                callaza_a_htHead.Add("ReferenceDate", CALLAZA_m_GetCurrentDateForSQL(false));
                callaza_a_htHead.Add("VatDate", CALLAZA_m_GetCurrentDateForSQL(false));
                callaza_a_htHead.Add("Reference", "");
                callaza_a_htHead.Add("Reference2", "");
                callaza_a_htHead.Add("Memo", "");
                callaza_a_htHead.Add("ProjectCode", "");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void CALLAZA_m_JournalEntryPrepareLine(int callaza_a_iLine, ref Hashtable callaza_a_htLines)
        {
            try
            {
                // Only index 0 clears the table, so lines must be prepared in order starting at 0.
                // Preparing the same index twice without restarting at 0 throws on a duplicate
                // key.
                if (callaza_a_iLine == 0)
                {
                    callaza_a_htLines.Clear();
                }

                string callaza_l_sLine = callaza_a_iLine.ToString().PadLeft(3, '0');

                callaza_a_htLines.Add(callaza_l_sLine + "AccountCode", "");
                callaza_a_htLines.Add(callaza_l_sLine + "ContraAccount", "");
                callaza_a_htLines.Add(callaza_l_sLine + "Credit", 0);
                callaza_a_htLines.Add(callaza_l_sLine + "Debit", 0);
                callaza_a_htLines.Add(callaza_l_sLine + "TaxGroup", "");
                callaza_a_htLines.Add(callaza_l_sLine + "BaseSum", 0);
                callaza_a_htLines.Add(callaza_l_sLine + "CostingCode", "");
                callaza_a_htLines.Add(callaza_l_sLine + "ProjectCode", "");
                callaza_a_htLines.Add(callaza_l_sLine + "LineMemo", "");


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region private methodes

        /// <summary>
        /// Upravi hodnotu pre vlozenie do textu SQL prikazu (zdvojenie apostrofov).
        /// </summary>
        private static string CALLAZA_m_SqlText(string callaza_a_sValue)
        {
            // Doubles every apostrophe so the value can sit inside a quoted SQL literal; for
            // example, O'Brien becomes O''Brien. A null value is returned as null, and the
            // caller's Replace then throws.
            return callaza_a_sValue == null ? callaza_a_sValue : callaza_a_sValue.Replace("'", "''");
        }

        #endregion

    }
}
