/*
 * Produces the footer text for a fiscal receipt and holds the direct SQL Server helpers that the
 * add-on uses next to the SAP Business One data API. CALLAZA_m_PrepareFooter reads settings rows
 * and the open form's data sources, passes each text block through CALLAZA_m_FormatText (lines of
 * 40 characters) and adds cut commands between blocks. CALLAZA_m_SQL_Connection must open
 * callaza_i_sqlConnection before the SQL_ methods run commands, read single values or tables, or
 * check for and run stored procedures. Other members send a payment correction to the fiscal
 * module, mail a service CSV report or an upgrade notice, map tax group codes to printer VAT
 * codes, check payments, and convert fiscal-module and SQL date strings.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;

using CALLAZA.Base;
using SAPbobsCOM;
using SAPbouiCOM;

using CALLAZA.FiskalnyModul;

using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using DataColumn = System.Data.DataColumn;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
    {
        #region "---- P A T I ----"
        /// <summary>
        /// Builds up to four footer blocks in a fixed order: a text filled from a business partner
        /// field, a text filled from a document field, the form's Footer field, and a fixed closing
        /// text. Each block can be preceded by a cut command when its "X" flag is "Y" and the
        /// printer has a cutter. The first two blocks share one flag. The result is "" when no
        /// block produces text.
        /// </summary>
        public string CALLAZA_m_PrepareFooter(ref SAPbouiCOM.Form callaza_a_sboForm)
        {
            string s_Ret = "";
            // Holds the data source fetched last; the finally block hands it back through COM
            // interop.
            DBDataSource sboDataSource = null;

            try
            {
                //// PODPEDIE
                bool b_Vyplnit;
                string s_IdPodpisuField;
                string s_IdPodpisu = "";
                string s_Text;
                string s_Hlavicka = "";
                string s_HlavickaF = "";
                int i_NumFieldFormat = 0;

                s_HlavickaF = "";

                #region ### OBJP objednavky
                // A field setting of "-" means no field is chosen and counts as empty, so the
                // block is skipped unless both the field name and the template text are set.
                s_IdPodpisuField = callaza_i_drNast["U_CALLAZA_SBPF"].ToString();
                s_IdPodpisuField = (s_IdPodpisuField == "-" ? "" : s_IdPodpisuField);
                s_Text = callaza_i_drNast["U_CALLAZA_SBPT"].ToString();
                if (s_IdPodpisuField != "" && s_Text != "")
                {
                    sboDataSource = callaza_a_sboForm.DataSources.DBDataSources.Item("OCRD");
                    b_Vyplnit = true;
                    try
                    {
                        // Reads row 0 of the chosen OCRD column. If the field has a numeric
                        // format, the value is parsed as a decimal and printed again with that
                        // format, so the placeholder gets formatted digits rather than the raw
                        // database text.
                        s_IdPodpisu = sboDataSource.GetValue(s_IdPodpisuField, 0).Trim();
                        i_NumFieldFormat = CALLAZA_m_GetNumFieldFormat("OCRD", s_IdPodpisuField);
                        if (i_NumFieldFormat > 0)
                        {
                            s_IdPodpisu = CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(s_IdPodpisu), i_NumFieldFormat);
                        }
                    }
                    catch
                    {
                        // Any failure, such as a column that the data source does not have, drops
                        // this block and lets the rest of the footer continue.
                        b_Vyplnit = false;
                    }
                    if (b_Vyplnit)
                    {
                        // Every "#" in the template takes the value. For example, a template
                        // "Customer #" with the value 123 gives "Customer 123".
                        s_Text = s_Text.Replace("#", s_IdPodpisu);
                        s_HlavickaF += CALLAZA_m_FormatText(s_Text);
                    }
                }
                #endregion

                #region ### OBJP faktury
                s_IdPodpisuField = callaza_i_drNast["U_CALLAZA_SBDF"].ToString();
                s_IdPodpisuField = (s_IdPodpisuField == "-" ? "" : s_IdPodpisuField);
                s_Text = callaza_i_drNast["U_CALLAZA_SBDT"].ToString();
                if (s_IdPodpisuField != "" && s_Text != "")
                {
                    // Uses the form's first DB data source. The numeric format is looked up under
                    // OINV whatever table index 0 holds.
                    sboDataSource = callaza_a_sboForm.DataSources.DBDataSources.Item(0);
                    b_Vyplnit = true;
                    try
                    {
                        s_IdPodpisu = sboDataSource.GetValue(s_IdPodpisuField, 0).Trim();
                        i_NumFieldFormat = CALLAZA_m_GetNumFieldFormat("OINV", s_IdPodpisuField);
                        if (i_NumFieldFormat > 0)
                        {
                            s_IdPodpisu = CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(s_IdPodpisu), i_NumFieldFormat);
                        }
                    }
                    catch
                    {
                        b_Vyplnit = false;
                    }
                    if (b_Vyplnit)
                    {
                        s_Text = s_Text.Replace("#", s_IdPodpisu);
                        s_HlavickaF += CALLAZA_m_FormatText(s_Text);
                    }
                }
                #endregion

                // The business partner block and the document block were added to the same string,
                // so one SBX flag decides whether a single cut comes before both.
                if (s_HlavickaF != "")
                {
                    if (callaza_i_drNast["U_CALLAZA_SBX"].ToString() == "Y")
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca)
                        {
                            // The cut command is ESC, ";CUT", CR. It is left out when
                            // CALLAZA_Mng_FM.BezRezaca is true, and the text then follows without
                            // a break.
                            s_Ret += "" + (char)27 + ";CUT" + (char)(13);
                        }
                        s_Ret += s_HlavickaF;
                    }
                    else
                    {
                        s_Ret += s_HlavickaF;
                    }
                }

                // Resetting s_Hlavicka makes the next two blocks each decide their own cut
                // separately.
                s_Hlavicka = "";
                #region ### Z. PROGRAMU dolna cast - AL
                // This block is controlled by callaza_i_drNastRP, not callaza_i_drNast. GetValue
                // here has no local catch, so a failure ends the whole method and goes to the
                // caller.
                if (callaza_i_drNastRP["U_CALLAZA_ZPDT"].ToString() == "Y")
                {
                    sboDataSource = callaza_a_sboForm.DataSources.DBDataSources.Item(0);
                    s_IdPodpisuField = "Footer";
                    s_Text = sboDataSource.GetValue(s_IdPodpisuField, 0).Trim();
                    if (s_Text != "")
                    {
                        s_Hlavicka += CALLAZA_m_FormatText(s_Text);
                    }
                }

                #endregion

                if (s_Hlavicka != "")
                {
                    if (callaza_i_drNastRP["U_CALLAZA_ZPDX"].ToString() == "Y")
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca)
                        {
                            s_Ret += "" + (char)27 + ";CUT" + (char)(13);
                        }
                        s_Ret += s_Hlavicka;
                    }
                    else
                    {
                        s_Ret += s_Hlavicka;
                    }
                }

                s_Hlavicka = "";
                #region ### Z. PROGRAMU posledna - AL
                // The closing text comes straight from the settings row, with no "#" replacement.
                s_Text = callaza_i_drNastRP["U_CALLAZA_ZPPT"].ToString();
                if (s_Text != "")
                {
                    s_Hlavicka += CALLAZA_m_FormatText(s_Text);
                }
                #endregion

                if (s_Hlavicka != "")
                {
                    if (callaza_i_drNastRP["U_CALLAZA_ZPPX"].ToString() == "Y")
                    {
                        if (!CALLAZA_Mng_FM.BezRezaca)
                        {
                            s_Ret += "" + (char)27 + ";CUT" + (char)(13);
                        }
                        s_Ret += s_Hlavicka;
                    }
                    else
                    {
                        s_Ret += s_Hlavicka;
                    }
                }

            }
            finally
            {
                // Runs whether or not the body threw, so the COM reference is released on every
                // path.
                if (sboDataSource != null)
                {
                    Marshal.ReleaseComObject(sboDataSource);
                    sboDataSource = null;
                }
            }

            return s_Ret;
        }

        /// <summary>
        /// Puts the table and field names into the query template callaza_i_sSelectNumFieldFormat
        /// and parses the first value returned. An empty or null result gives 0, which
        /// CALLAZA_m_PrepareFooter treats as "no numeric formatting". Errors are thrown again to
        /// the caller.
        /// </summary>
        private int CALLAZA_m_GetNumFieldFormat(string callaza_a_sTable, string callaza_a_sField)
        {
            int i_Ret;

            try
            {
                string s_SelectNumFieldFormat = callaza_i_sSelectNumFieldFormat.Replace("callaza_parameter1", callaza_a_sTable);
                s_SelectNumFieldFormat = s_SelectNumFieldFormat.Replace("callaza_parameter2", callaza_a_sField);
                string s_NumFieldFormat = CALLAZA_m_GetFirstValueFromRecord(s_SelectNumFieldFormat);
                i_Ret = (string.IsNullOrEmpty(s_NumFieldFormat) ? 0 : CALLAZA_m_ParseInt(s_NumFieldFormat));
            }
            catch (Exception ex)
            {
                i_Ret = 0;
                throw ex;
            }
            return i_Ret;
        }

        /// <summary>
        /// Splits the input at CR and cuts each segment into pieces of 40 characters. When
        /// CALLAZA_p_IsVerFMeKasa is true, the output is plain text with every piece padded to 40
        /// characters. Otherwise each piece is wrapped in an ESC ";T;" … CR text command. For
        /// example, a 90-character segment becomes pieces of 40, 40 and 10 characters: 120
        /// characters of padded text in the first mode, or three commands in the second.
        /// </summary>
        public string CALLAZA_m_FormatText(string callaza_a_sInput)
        {
            string s_Ret = "";
            try
            {
                // Empty input returns "" at once, so an unset footer adds nothing to the receipt.
                if (callaza_a_sInput == "")
                {
                    return s_Ret;
                }

                string s_PadRightField = "";
                // One printed line is 40 characters wide in both modes. The second mode uses the
                // literal 40, which must stay equal to this value.
                int i_Length = 40;

                string[] s_InputArray = callaza_a_sInput.Split('\r');
                foreach (string s_Input in s_InputArray)
                {
                    s_PadRightField = s_Input;
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        if (s_PadRightField == "")
                        {
                            // An empty segment becomes 40 spaces, so the printed text stays in
                            // records of fixed width and a blank line is kept.
                            s_Ret += s_PadRightField.PadRight(i_Length, ' ');
                            continue;
                        }
                        // Cuts full 40-character pieces from the front until at most 40 characters
                        // remain. The remainder is then padded once below.
                        while (s_PadRightField.Length > i_Length)
                        {
                            s_Ret += s_PadRightField.Substring(0, i_Length);
                            s_PadRightField = s_PadRightField.Substring(i_Length);
                        }
                        if (s_PadRightField.Length > 0)
                        {
                            s_Ret += s_PadRightField.PadRight(i_Length, ' ');
                        }
                    }
                    else
                    {
                        if (s_PadRightField == "")
                        {
                            // An empty segment still sends a text command with no content, so the
                            // printer still prints a blank line.
                            s_Ret += "" + (char)27 + ";T;" + s_PadRightField + (char)13;
                            continue;
                        }
                        while (s_PadRightField.Length > i_Length)
                        {
                            // Sends each full piece as its own text command, then continues with
                            // the rest of the segment.
                            s_Ret += "" + (char)27 + ";T;" + s_PadRightField.Substring(0, 40) + (char)13;
                            s_PadRightField = s_PadRightField.Substring(40);
                        }
                        if (s_PadRightField.Length > 0)
                        {
                            s_Ret += "" + (char)27 + ";T;" + s_PadRightField + (char)13;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s_Ret;
        }

        /// <summary>
        /// Reminds the cashier to record the daily cash deposit. When callaza_a_bAlways is true,
        /// the reminder is always raised and shown in the status bar. Otherwise it is raised only
        /// once the configured time of day has passed, and it is shown in a message box.
        /// </summary>
        public void CALLAZA_m_PripomienkaDU(bool callaza_a_bAlways, string callaza_a_sMDU, string callaza_a_sMDUT)
        {
            // The bAlways path skips the time check. The other path compares the current time with
            // a configured time of day.
            try
            {
                bool b_Error = false;

                if (callaza_a_bAlways)
                {
                    b_Error = true;
                }
                else
                {
                    // When the caller passes an empty flag, both the flag and the time are loaded
                    // from CALLAZA_p_Nast, and any time the caller passed is replaced.
                    if (callaza_a_sMDU == "")
                    {
                        callaza_a_sMDU = CALLAZA_p_Nast["U_CALLAZA_MDU"].ToString();
                        callaza_a_sMDUT = CALLAZA_p_Nast["U_CALLAZA_MDUT"].ToString().Trim();
                    }
                    // A time of "0" turns the reminder off even when the flag is "Y".
                    if (callaza_a_sMDU == "Y" && callaza_a_sMDUT != "0")
                    {
                        try
                        {
                            // The time is stored as an integer in HHmm form. Values above 959 are
                            // used as they are. Smaller values get leading zeros: 830 becomes
                            // "0830" and 45 becomes "0045".
                            int i_MJC = CALLAZA_m_ParseInt(callaza_a_sMDUT);
                            string s_MJC;
                            if (i_MJC > 959)
                            {
                                s_MJC = i_MJC.ToString();
                            }
                            else if (i_MJC > 59)
                            {
                                s_MJC = "0" + i_MJC.ToString();
                            }
                            else if (i_MJC > 9)
                            {
                                s_MJC = "00" + i_MJC.ToString();
                            }
                            else
                            {
                                s_MJC = "000" + i_MJC.ToString();
                            }

                            string s_DATUM = DateTime.Now.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
                            string s_DATUMCAS = DateTime.Now.ToString("yyyyMMddHHmm", DateTimeFormatInfo.InvariantInfo);

                            // Puts today's date before the configured time and compares it as a
                            // number with the current yyyyMMddHHmm. For a setting of 1730 and a
                            // current time of 1745 on the same day, the first number is smaller,
                            // so the reminder is raised. Any parse failure leaves b_Error false
                            // through the empty catch.
                            b_Error = (Int64.Parse(s_DATUM + s_MJC) <= Int64.Parse(s_DATUMCAS));
                        }
                        catch { }
                    }
                }

                // In eKasa mode the reminder is never shown, not even when bAlways is true.
                b_Error = b_Error && !CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa;

                if (b_Error)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_PripomienkaDU_01");
                    // The bAlways path writes to the status bar. The time-based path opens a
                    // message box.
                    if (callaza_a_bAlways)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_Message = callaza_i_sErrMsg;
                        try
                        {
                            // A failure to show the status bar message is ignored, so the reminder
                            // cannot break its caller.
                            CALLAZA_p_AddOn.CALLAZA_m_SetStatusBarMessage(BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        catch { }
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        public void CALLAZA_m_SQL_Connection()
        {
            DataTable vDT = null;
            try
            {
                string s_SelectFromDB = "SELECT U_CALLAZA_RPTN,U_CALLAZA_RPTP,U_CALLAZA_RPTIS FROM [@CALLAZA_NAS]";
                vDT = CALLAZA_m_GetDataTable(s_SelectFromDB);

                if (vDT != null && vDT.Rows.Count > 0)
                {
                    string s_RPTN = vDT.Rows[0]["U_CALLAZA_RPTN"].ToString();
                    string s_RPTP = vDT.Rows[0]["U_CALLAZA_RPTP"].ToString();
                    bool b_RPTIS = (vDT.Rows[0]["U_CALLAZA_RPTIS"].ToString() == "Y");

                    if ((s_RPTN != "" && s_RPTP != "") || b_RPTIS)
                    {
                        System.Data.SqlClient.SqlConnectionStringBuilder vSB = new System.Data.SqlClient.SqlConnectionStringBuilder();
                        vSB.DataSource = CALLAZA_p_SboCompany.Server;
                        vSB.InitialCatalog = CALLAZA_p_SboCompany.CompanyDB;

                        vSB.IntegratedSecurity = b_RPTIS;
                        if (!b_RPTIS)
                        {
                            vSB.UserID = s_RPTN;
                            // The stored password is encrypted. It is decrypted through the global
                            // crypting helper with the "G" selector before it goes into the
                            // connection string.
                            vSB.Password = CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", s_RPTP);
                        }
                        callaza_i_sqlConnection = new System.Data.SqlClient.SqlConnection(vSB.ConnectionString);

                        // A failure here falls into the catch below, which disposes the connection
                        // object that was not opened.
                        callaza_i_sqlConnection.Open();

                    }
                }
            }
            catch
            {
                // Any failure leaves callaza_i_sqlConnection null and is not reported. Callers of
                // the SQL_ methods therefore depend on this having succeeded earlier.
                if (callaza_i_sqlConnection != null)
                {
                    callaza_i_sqlConnection.Dispose();
                    callaza_i_sqlConnection = null;
                }
            }
            finally
            {
                // The settings table is released on success and on failure.
                CALLAZA_m_ReleaseDataTable(vDT);
            }
        }

        /// <summary>
        /// Runs a statement on callaza_i_sqlConnection, so CALLAZA_m_SQL_Connection must already
        /// have opened it. It switches the add-on to US culture first and throws errors again to
        /// the caller. The command is disposed in every case.
        /// </summary>
        public void CALLAZA_m_SQL_ExecNonQuery(string callaza_a_sSQLCommand)
        {
            SqlCommand vSqlCommand = null;

            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();
                vSqlCommand = new System.Data.SqlClient.SqlCommand(callaza_a_sSQLCommand, callaza_i_sqlConnection);
                vSqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (vSqlCommand != null)
                {
                    vSqlCommand.Dispose();
                    vSqlCommand = null;
                }
            }
        }
        

        /// <summary>
        /// Same as the overload above, but it does not throw. It returns true on success; on
        /// failure it returns false and the exception message goes to the out parameter.
        /// </summary>
        public bool CALLAZA_m_SQL_ExecNonQuery(string callaza_a_sSQLCommand, out string callaza_a_sErrMsg)
        {
            bool b_Return = false;
            callaza_a_sErrMsg = "";
            SqlCommand vSqlCommand = null;

            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();
                vSqlCommand = new System.Data.SqlClient.SqlCommand(callaza_a_sSQLCommand, callaza_i_sqlConnection);
                vSqlCommand.ExecuteNonQuery();
                b_Return = true;
            }
            catch (Exception ex)
            {
                callaza_a_sErrMsg = ex.Message;
            }
            finally
            {
                if (vSqlCommand != null)
                {
                    vSqlCommand.Dispose();
                    vSqlCommand = null;
                }
            }
            return b_Return;
        }

        /// <summary>
        /// Returns the first column of the first row as a string, or "" when the query returns no
        /// rows. b_continue stops the loop after one row, so later rows are never read. A database
        /// NULL also gives "", because DBNull converts to an empty string.
        /// </summary>
        public string CALLAZA_m_SQL_GetValueFromDB(string callaza_a_sSelect)
        {
            string s_Ret = "";
            System.Data.SqlClient.SqlCommand o_SQLcmd = null;
            System.Data.SqlClient.SqlDataReader o_SQLreader = null;

            try
            {
                o_SQLcmd = new System.Data.SqlClient.SqlCommand(callaza_a_sSelect, callaza_i_sqlConnection);
                o_SQLreader = o_SQLcmd.ExecuteReader();

                try
                {
                    bool b_continue = true;
                    while (b_continue && o_SQLreader.Read())
                    {
                        b_continue = false;
                        s_Ret = o_SQLreader.GetValue(0).ToString();
                    }
                }
                finally
                {
                    // Closes the reader before the outer finally disposes the command and the
                    // reader.
                    o_SQLreader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (o_SQLcmd != null)
                {
                    o_SQLcmd.Dispose();
                    o_SQLcmd = null;
                }

                if (o_SQLreader != null)
                {
                    o_SQLreader.Dispose();
                    o_SQLreader = null;
                }
            }
            return s_Ret;
        }

        /// <summary>
        /// Copies a query result into a DataTable. The columns take their names and CLR types from
        /// the reader when the first row arrives. For example, 3 rows of 2 columns give a table
        /// with those 2 typed columns and 3 rows. With no rows, the empty table created at the
        /// start is returned, with no columns at all.
        /// </summary>
        public DataTable CALLAZA_m_SQL_GetTableFromDB(string callaza_a_sSelect)
        {
            DataTable dtTMP = new DataTable();
            System.Data.SqlClient.SqlCommand o_SQLcmd = null;
            System.Data.SqlClient.SqlDataReader o_SQLreader = null;

            try
            {
                o_SQLcmd = new System.Data.SqlClient.SqlCommand(callaza_a_sSelect, callaza_i_sqlConnection);
                o_SQLreader = o_SQLcmd.ExecuteReader();

                try
                {
                    bool b_NotFill = true;
                    int i_FieldCount = 0;
                    while (o_SQLreader.Read())
                    {
                        if (b_NotFill)
                        {
                            b_NotFill = false;
                            dtTMP = new DataTable();
                            i_FieldCount = o_SQLreader.FieldCount;

                            for (int inx = 0; inx < i_FieldCount; inx++)
                            {
                                // The schema is taken once from the first row; every later row is
                                // assumed to have the same field count.
                                dtTMP.Columns.Add(o_SQLreader.GetName(inx), o_SQLreader.GetFieldType(inx));
                            }
                        }
                        // Guards against a result row with no fields, which would otherwise add
                        // empty rows.
                        if (i_FieldCount > 0)
                        {
                            DataRow drTMP = dtTMP.NewRow();

                            for (int inx = 0; inx < i_FieldCount; inx++)
                            {
                                drTMP[inx] = o_SQLreader.GetValue(inx);
                            }

                            dtTMP.Rows.Add(drTMP);
                        }
                    }
                }
                finally
                {
                    o_SQLreader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (o_SQLcmd != null)
                {
                    o_SQLcmd.Dispose();
                    o_SQLcmd = null;
                }

                if (o_SQLreader != null)
                {
                    o_SQLreader.Dispose();
                    o_SQLreader = null;
                }
            }
            return dtTMP;
        }

        /// <summary>
        /// Checks through the direct SQL connection that dbo has the procedure, builds an EXEC
        /// statement and runs it through the SAP data API inside a company transaction. It returns
        /// null and sets the out message when the procedure is missing or anything fails. It never
        /// throws to the caller.
        /// </summary>
        public DataTable CALLAZA_m_SQL_RunSP(string callaza_a_sNameSP, ArrayList callaza_a_alParams, out String callaza_a_sErrMsg)
        {
            DataTable dtRet = null;
            callaza_a_sErrMsg = "";

            bool alreadyTransaction = false;
            Type valueType = null;
            string es = " ";
            string ls = "";

            try
            {
                // Joins a transaction the caller already opened. Only a transaction started here
                // is committed or rolled back below.
                if (CALLAZA_p_SboCompany.InTransaction)
                {
                    alreadyTransaction = true;
                }
                else
                {
                    CALLAZA_p_SboCompany.StartTransaction();
                }
                // Needs callaza_i_sqlConnection to be open, because the check uses
                // CALLAZA_m_SQL_GetValueFromDB.
                if (CALLAZA_m_SQL_VerifySP(callaza_a_sNameSP))
                {
                    int i = 0;
                    int iCount = callaza_a_alParams.Count;
                    foreach (object o in callaza_a_alParams)
                    {
                        i++;
                        // Only String and Int32 values are written; values of other types are left
                        // out of the list. Strings have single quotes doubled. For example, the
                        // values "A'B" and 5 give " 'A''B', 5". The leading space in es separates
                        // the procedure name from the arguments.
                        valueType = o.GetType();
                        if (i == iCount)
                            ls = "";
                        else
                            ls = ", ";

                        switch (valueType.Name)
                        {
                            case "String":
                                es = es + "'" + o.ToString().Replace("'", "''") + "'" + ls;
                                break;
                            case "Int32":
                                es = es + o.ToString() + ls;
                                break;
                        }
                    }
                    callaza_i_clsAddOn.CALLAZA_m_SetCultureInfoUS();
                    string s_Exec = "EXEC " + callaza_a_sNameSP + es;
                    // The call goes through the data API, so the transaction above covers it.
                    dtRet = CALLAZA_m_GetDataTable(s_Exec);
                }
                else
                {
                    callaza_a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_SQL_RunSP_01");
                    callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par1%", callaza_a_sNameSP);
                }
                // The transaction is committed even when the procedure was not found, because that
                // case only sets the message.
                if (!alreadyTransaction)
                {
                    CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception ex)
            {
                if (!alreadyTransaction)
                {
                    // The rollback happens only when this method started the transaction. An outer
                    // transaction is left for its owner to end.
                    CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                callaza_a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_SQL_RunSP_02");
                callaza_a_sErrMsg = callaza_a_sErrMsg + " {" + callaza_a_sNameSP + "} : \r\n" + ex.Message;
            }
            return dtRet;
        }

        /// <summary>
        /// Counts the sysobjects rows whose id matches [dbo].[name] and that are procedures. Any
        /// result other than "0" means the procedure exists. Single quotes in the name are doubled
        /// before it is put into the literal. Errors are thrown again with a prefix.
        /// </summary>
        private bool CALLAZA_m_SQL_VerifySP(string callaza_a_sNameSP)
        {
            bool b_Ret = false;
            string s_Select =
@"select COUNT(*) from dbo.sysobjects where id = object_id(N'[dbo].[callaza_parameter]')
and OBJECTPROPERTY(id, N'IsProcedure') = 1";

            try
            {
                s_Select = s_Select.Replace("callaza_parameter", callaza_a_sNameSP.Replace("'", "''"));
                if (CALLAZA_m_SQL_GetValueFromDB(s_Select) != "0")
                {
                    b_Ret = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CALLAZA_StroredProc :: VerifySP :: " + ex.Message);
            }
            return b_Ret;
        }

        #region "---- P R I P R A V U J   P O K L A D N I C N Y    D O K L A D   --- Start ---"

        /// <summary>
        /// Loads into callaza_i_dtVTG1 the table returned by the prepared query
        /// callaza_i_sSelectVTG1.
        /// </summary>
        public void CALLAZA_m_GetSAPdataVTG1()
        {
            try
            {
                callaza_i_dtVTG1 = CALLAZA_m_GetDataTable(callaza_i_sSelectVTG1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads into callaza_i_dtOEXD the table returned by the prepared query
        /// callaza_i_sSelectOEXD.
        /// </summary>
        public void CALLAZA_m_GetSAPdataOEXD()
        {
            try
            {
                callaza_i_dtOEXD = CALLAZA_m_GetDataTable(callaza_i_sSelectOEXD);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends a payment correction for the given amount to the fiscal module under the document
        /// name "KP_" plus the cash register number. It chooses the eKasa module or the 2010
        /// module, and the _TS call with path, loop time and attempt count when a terminal services
        /// session is connected. It returns true only when the module writes "0" under key "0".
        /// </summary>
        public bool CALLAZA_m_KorektBackFM(decimal a_dDifBacFM)
        {
            bool b_Ret = false;

            try
            {
                Hashtable htParamsIn = new Hashtable();
                System.Collections.Hashtable htParamsOut = new System.Collections.Hashtable();

                // vyplnenie ocakavanych vystupov do htParamsOut:
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // Key "0" is created first as "" so that the module has a slot for its result
                    // code and the check below can read it.
                    htParamsOut.Add("0", "");

                    ArrayList alVstupneHodnoty = new ArrayList();
                    // The order is fixed: the correction amount first, then five payment amounts
                    // that are all 0 here.
                    alVstupneHodnoty.Add(a_dDifBacFM);		// suma korekcie
                    alVstupneHodnoty.Add(0m);			// suma platby v hotovosti - intHotovost
                    alVstupneHodnoty.Add(0m);			// suma platby kartou - intKartou
                    alVstupneHodnoty.Add(0m);			// suma platby ine - intIne
                    alVstupneHodnoty.Add(0m);			// suma platby - stravnymi listkami - intStrav
                    alVstupneHodnoty.Add(0m);			// suma platby - poukazka - intPoukazka
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KorekciaPlatidiel("KP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htParamsIn, alVstupneHodnoty, ref htParamsOut, "", false);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KorekciaPlatidiel_TS("KP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htParamsIn, alVstupneHodnoty, ref htParamsOut, "", false, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    b_Ret = (htParamsOut["0"].ToString() == "0");
                }
                else
                {

                    // This branch matches the eKasa branch and differs only in which module object
                    // receives the call.
                    htParamsOut.Add("0", "");

                    ArrayList alVstupneHodnoty = new ArrayList();
                    alVstupneHodnoty.Add(a_dDifBacFM);		// suma korekcie
                    alVstupneHodnoty.Add(0m);			// suma platby v hotovosti - intHotovost
                    alVstupneHodnoty.Add(0m);			// suma platby kartou - intKartou
                    alVstupneHodnoty.Add(0m);			// suma platby ine - intIne
                    alVstupneHodnoty.Add(0m);			// suma platby - stravnymi listkami - intStrav
                    alVstupneHodnoty.Add(0m);			// suma platby - poukazka - intPoukazka
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KorekciaPlatidiel("KP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htParamsIn, alVstupneHodnoty, ref htParamsOut, "", false);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KorekciaPlatidiel_TS("KP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htParamsIn, alVstupneHodnoty, ref htParamsOut, "", false, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    b_Ret = (htParamsOut["0"].ToString() == "0");

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return b_Ret;
        }

        /// <summary>
        /// Writes the service query result to a CSV file in the reports directory, named
        /// addon_SERVIS_yyyyMMdd_HHmm_company.csv, and mails it as an attachment. Nothing is sent
        /// if the file cannot be written. The directory path is joined to the file name directly,
        /// so it must end with a separator. All exceptions are swallowed; a send error text ends up
        /// in callaza_i_sErrMsg.
        /// </summary>
        public void CALLAZA_m_SendEMail_Servis(string callaza_a_sFrom, string callaza_a_sTo, string callaza_a_sBody,
                                            string callaza_a_sSelect, Hashtable callaza_a_htParams, bool a_bServisZ)
        {
            try
            {
                string s_DirectoryPath = CALLAZA_p_AddOn.CALLAZA_p_ReportsDirectoryPath;
                string s_File = CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "_SERVIS_"
                            + DateTime.Now.ToString("yyyyMMdd_HHmm", DateTimeFormatInfo.InvariantInfo) + "_"
                            + CALLAZA_p_AddOn.CALLAZA_p_CompanyName + ".csv";

                if (!CALLAZA_m_CreateFile_Servis(callaza_a_sSelect, callaza_a_htParams, s_DirectoryPath, s_File, a_bServisZ))
                {
                    return;
                }

                string s_Subject = "SAP-" + CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "_Servis EASY-POS.201x: "
                                 + CALLAZA_p_AddOn.CALLAZA_p_CompanyName;
                string s_Body = callaza_a_sBody;

                CALLAZA_EmailViaSMTP vMail = new CALLAZA_EmailViaSMTP();

                vMail.CALLAZA_p_Sender = callaza_a_sFrom;
                vMail.CALLAZA_p_From = callaza_a_sFrom;
                vMail.CALLAZA_p_FromDisplay = callaza_a_sFrom;

                vMail.CALLAZA_p_To = callaza_a_sTo;
                vMail.CALLAZA_p_Subject = s_Subject;
                vMail.CALLAZA_p_Body = s_Body;
                vMail.CALLAZA_p_AttachmentFile = s_DirectoryPath + s_File;

                // This value is fixed to true, so default credentials are off and the account
                // below is always used.
                bool b_CredenlialsFromServer = true;
                vMail.CALLAZA_p_Host = "mail.vendor.example";
                vMail.CALLAZA_p_Port = 25;
                vMail.CALLAZA_p_EnableSsl = false;
                // Port 25 without SSL, logging in with the account set below.
                vMail.CALLAZA_p_UseDefaultCredentials = !b_CredenlialsFromServer;

                if (b_CredenlialsFromServer)
                {
                    vMail.CALLAZA_p_User = "mailuser";
                    vMail.CALLAZA_p_Password = CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", "<ENCRYPTED_SMTP_PASSWORD>");
                    vMail.CALLAZA_p_Domain = "";
                }

                vMail.CALLAZA_m_SendEmail(false, out callaza_i_sErrMsg);
            }
            catch { }
        }

        /// <summary>
        /// Fills the callaza_parameter(...) placeholders in the service query from
        /// callaza_a_htParams and writes the result as a CSV file separated by semicolons, with a
        /// header row. Each key must be present in the table.
        /// </summary>
        private bool CALLAZA_m_CreateFile_Servis(string callaza_a_sSelect, Hashtable callaza_a_htParams,
                                            string callaza_a_sPath, string callaza_a_sFile, bool a_bServisZ)
        {
            // Returns true once the file is written, even when the query returns no rows and the
            // file is empty. Any exception returns false.
            bool b_Ret = false;

            try
            {
                string s_Select = "";
                // Both branches use callaza_i_sSelectServis01, so the selector value does not
                // change the query.
                if (callaza_a_sSelect == "01")
                {
                    s_Select = callaza_i_sSelectServis01;
                }
                else
                {
                    s_Select = callaza_i_sSelectServis01;
                }
                // A missing key makes the indexer return null, and ToString then throws, which
                // leads to the false result.
                s_Select = s_Select.Replace("callaza_parameter(LCisPokl)", callaza_a_htParams["LCisPokl"].ToString());
                s_Select = s_Select.Replace("callaza_parameter(DniDoServis)", callaza_a_htParams["DniDoServis"].ToString());
                s_Select = s_Select.Replace("callaza_parameter(KapSDVolna)", callaza_a_htParams["KapSDVolna"].ToString());
                s_Select = s_Select.Replace("callaza_parameter(ZostatokDU)", callaza_a_htParams["ZostatokDU"].ToString());
                s_Select = s_Select.Replace("callaza_parameter(DatInit)", callaza_a_htParams["DatInit"].ToString());
                s_Select = s_Select.Replace("callaza_parameter(ServisZ)", (a_bServisZ ? "Y" : "N"));

                DataTable dtData = CALLAZA_m_GetDataTable(s_Select);
                // The second argument false overwrites any file of the same name instead of adding
                // to it.
                StreamWriter vStreamWriter = new StreamWriter(callaza_a_sPath + callaza_a_sFile, false);

                if (dtData != null && dtData.Rows.Count > 0)
                {
                    string s_Char = ";";
                    string s_Line = "";

                    foreach (DataColumn dc in dtData.Columns)
                    {
                        s_Line += dc.ColumnName + s_Char;
                    }
                    // Removes the trailing separator. For example, columns A and B give "A;B;",
                    // which becomes "A;B".
                    s_Line = s_Line.Substring(0, (s_Line.Length - s_Char.Length));
                    vStreamWriter.WriteLine(s_Line);

                    foreach (DataRow dr in dtData.Rows)
                    {
                        s_Line = "";
                        foreach (DataColumn dc in dtData.Columns)
                        {
                            // Values are written with ToString and without quoting, in the order
                            // of the table's columns.
                            s_Line += dr[dc].ToString() + s_Char;
                        }
                        s_Line = s_Line.Substring(0, (s_Line.Length - s_Char.Length));
                        vStreamWriter.WriteLine(s_Line);
                    }
                }

                vStreamWriter.Flush();
                vStreamWriter.Close();
                vStreamWriter.Dispose();

                b_Ret = true;
            }
            catch { }

            return b_Ret;
        }

        #endregion

        /// <summary>
        /// Mails an upgrade notice whose body is key=value lines: add-on name, version, company ID,
        /// company name, SAP version, DPUZ setting and a timestamp. The platform is always written
        /// as SQL. Any failure is swallowed, so the call never interrupts its caller.
        /// </summary>
        public void m_SendUpgradeMail()
        {
            try
            {
                CALLAZA_EmailViaSMTP vMail = new CALLAZA_EmailViaSMTP();
                vMail.CALLAZA_p_From = "addonupgrader@vendor.example";
                vMail.CALLAZA_p_To = "upgrades@vendor.example";
                vMail.CALLAZA_p_Subject = CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "_upgrade_"
                                       + CALLAZA_p_AddOn.CALLAZA_p_CompanyName;
                /////
                string param = "";
                param += "addon=" + CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "\r\n";
                param += "version=" + CALLAZA_p_AddOn.CALLAZA_p_AddOnVersion + "\r\n";
                param += "companyid=" + CALLAZA_p_AddOn.CALLAZA_p_CompanyICO + "\r\n";
                param += "companyname=" + CALLAZA_p_SboCompany.CompanyName + "\r\n";
                param += "sapversion=" + CALLAZA_p_SboCompany.Version.ToString() + "\r\n";
                param += "sapplatform=" + "SQL" + "\r\n";
                // The DPUZ value is read from the first record of @CALLAZA_PNAS.
                param += "specific=DPUZ:" + CALLAZA_m_GetFirstValueFromRecord(@"SELECT U_CALLAZA_DPUZ FROM ""@CALLAZA_PNAS""") + "\r\n";
                param += "date=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                /////
                vMail.CALLAZA_p_Body = param;

                vMail.CALLAZA_p_Host = "mail.vendor.example";
                vMail.CALLAZA_p_Port = 25;
                vMail.CALLAZA_p_EnableSsl = false;
                vMail.CALLAZA_p_UseDefaultCredentials = false;

                vMail.CALLAZA_p_User = "mailuser";
                // The SMTP password is decrypted here with the "G" selector. The service mail
                // above uses "A".
                vMail.CALLAZA_p_Password = CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", "<ENCRYPTED_SMTP_PASSWORD>");
                vMail.CALLAZA_p_Domain = "";

                vMail.CALLAZA_m_SendEmail(false, out callaza_i_sErrMsg);
            }
            catch { }
        }

        #region Common methods
        /// <summary>
        /// Maps a tax group code to the printer's VAT code. It reads the group's rate from OVTG and
        /// compares it with the configured rates V1 to V5 in that order. The first equal rate whose
        /// code is not empty wins, and a rate of 0 falls back to V0K. With no match the input code
        /// is returned unchanged, and an empty input returns "". For example, with V1=10 and V2=20,
        /// V2K="B", a group rated 20 gives "B".
        /// </summary>
        public string CALLAZA_m_GetKDPHRP(string a_sCode)
        {
            string s_Ret = a_sCode;
            try
            {
                if (a_sCode != "")
                {
                    string s_OVTG = @"SELECT Rate FROM OVTG WHERE Code=N'callaza_parameter1'";
                    // Single quotes are doubled so that the code stays inside the N'...' literal.
                    s_OVTG = s_OVTG.Replace("callaza_parameter1", a_sCode.Replace("'", "''"));
                    decimal d_Rate = CALLAZA_m_ParseDecimal(CALLAZA_m_GetFirstValueFromRecord(s_OVTG));

                    if (CALLAZA_p_NastRP["U_CALLAZA_V1K"].ToString() != "" && d_Rate == CALLAZA_m_ParseDecimal(CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString()))
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V1K"].ToString();
                    }
                    else if (CALLAZA_p_NastRP["U_CALLAZA_V2K"].ToString() != "" && d_Rate == CALLAZA_m_ParseDecimal(CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString()))
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V2K"].ToString();
                    }
                    else if (CALLAZA_p_NastRP["U_CALLAZA_V3K"].ToString() != "" && d_Rate == CALLAZA_m_ParseDecimal(CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString()))
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V3K"].ToString();
                    }
                    else if (CALLAZA_p_NastRP["U_CALLAZA_V4K"].ToString() != "" && d_Rate == CALLAZA_m_ParseDecimal(CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString()))
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V4K"].ToString();
                    }
                    else if (CALLAZA_p_NastRP["U_CALLAZA_V5K"].ToString() != "" && d_Rate == CALLAZA_m_ParseDecimal(CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString()))
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V5K"].ToString();
                    }
                    else if (CALLAZA_p_NastRP["U_CALLAZA_V0K"].ToString() != "" && d_Rate == 0.0m)
                    {
                        s_Ret = CALLAZA_p_NastRP["U_CALLAZA_V0K"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return s_Ret;
        }
        /// <summary>
        /// Returns true only when the form's OINV data source has IsICT "Y" in row 0. Any failure,
        /// such as a missing form or a form without OINV, gives false.
        /// </summary>
        public bool CALLAZA_m_IsICT(string a_sFormUID)
        {
            bool b_Ret = false;

            try
            {
                if (CALLAZA_p_SboApplication.Forms.Item(a_sFormUID).DataSources.DBDataSources.Item("OINV").GetValue("IsICT", 0) == "Y")
                {
                    b_Ret = true;
                }
            }
            catch { }

            return b_Ret;
        }
        /// <summary>
        /// Returns true only for a string that is not empty and in which every character passes
        /// Char.IsDigit. That check also accepts decimal digits from other Unicode scripts, not
        /// just 0 to 9.
        /// </summary>
        public bool CALLAZA_m_IsDigit(string a_sString)
        {
            bool b_Ret = false;

            try
            {
                if (a_sString != "")
                {
                    b_Ret = true;
                    for (int i = 0; i < a_sString.Length; i++)
                    {
                        if (!Char.IsDigit(a_sString[i]))
                        {
                            b_Ret = false;
                            break;
                        }
                    }
                }
            }
            catch { }

            return b_Ret;
        }
        /// <summary>
        /// Checks that the entered cash and card amounts cover the amount due, comparing magnitudes
        /// so that refunds work too. With no payment entered, only an amount due of zero passes.
        /// For example, a due amount of 12.50 against 10 in cash and 2 by card gives 12.50 &gt; 12,
        /// so it fails with message 02. A due amount of -12.50 against -13 passes.
        /// </summary>
        public bool CALLAZA_m_VerifyPlatidla(decimal a_dSumaNaUhradu, decimal a_dHot, decimal a_dKarta)
        {
            bool b_Ret = true;
            try
            {
                if (a_dHot == 0.0m && a_dKarta == 0.0m)
                {
                    if (a_dSumaNaUhradu != 0.0m)
                    {
                        b_Ret = false;
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_VerifyPlatidla_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                else
                {
                    // The cash and card amounts are added before the absolute value is taken, so
                    // amounts with opposite signs cancel each other.
                    if (Math.Abs(a_dSumaNaUhradu) > Math.Abs(a_dHot + a_dKarta))
                    {
                        b_Ret = false;
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_VerifyPlatidla_02");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                b_Ret = false;
                throw ex;
            }

            return b_Ret;
        }

        /// <summary>
        /// Reads the fiscal module's date and time by character position: day 0–1, month 3–4, year
        /// 6–9, hour 11–12, minute 14–15, second 17–18. The separators are not checked. The result
        /// is in SQL layout when a_bSql is true, otherwise in _sFormatDateTime. A string that is
        /// too short or has values out of range throws.
        /// </summary>
        public string CALLAZA_m_ConvertDateTimeFromFM(string a_sValueFM, bool a_bSql)
        {
            string s_Ret = "";
            try
            {
                DateTime dtTime = CultureInfo.InvariantCulture.Calendar.ToDateTime(
                        int.Parse(a_sValueFM.Substring(6, 4)),     // year
                        int.Parse(a_sValueFM.Substring(3, 2)),     // month
                        int.Parse(a_sValueFM.Substring(0, 2)),     // day
                        int.Parse(a_sValueFM.Substring(11, 2)),    // hour
                        int.Parse(a_sValueFM.Substring(14, 2)),    // minute
                        int.Parse(a_sValueFM.Substring(17, 2)),    // second
                        0);                                        // millisecond

                if (a_bSql)
                {
                    // This layout is the one CALLAZA_m_ConvertDateTimeFromSQL reads back.
                    s_Ret = dtTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                }
                else
                {
                    s_Ret = dtTime.ToString(_sFormatDateTime, DateTimeFormatInfo.InvariantInfo);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s_Ret;
        }

        /// <summary>
        /// Expects "yyyy-MM-dd HH:mm:ss" read by character position, which is the same layout that
        /// CALLAZA_m_ConvertDateTimeFromFM produces when a_bSql is true.
        /// </summary>
        public DateTime CALLAZA_m_ConvertDateTimeFromSQL(string a_sValueSQL)
        {
            // Separators are not validated. A string that is too short throws from Substring, and
            // values out of range throw from ToDateTime; both are thrown again to the caller.
            try
            {
                return CultureInfo.InvariantCulture.Calendar.ToDateTime(
                        int.Parse(a_sValueSQL.Substring(0, 4)),        // year
                        int.Parse(a_sValueSQL.Substring(5, 2)),        // month
                        int.Parse(a_sValueSQL.Substring(8, 2)),        // day
                        int.Parse(a_sValueSQL.Substring(11, 2)),       // hour
                        int.Parse(a_sValueSQL.Substring(14, 2)),       // minute
                        int.Parse(a_sValueSQL.Substring(17, 2)),       // second
                        0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
