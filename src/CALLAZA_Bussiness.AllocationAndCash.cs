/*
 * Handles several cash-register tasks: setting the fiscal module's clock and display, moving
 * processed files into a zip archive, laying out and printing the euro coin and banknote count,
 * checking that a cash movement keeps the register's cash balance at or above zero, and reserving
 * record numbers through stored procedures. The coin-count methods share one Hashtable.
 * MincovkaEURInit creates its keys, the P and S entries are filled in between, and
 * MincovkaEURPrepare reads them to build printable lines. The allocation methods call a procedure
 * repeatedly until its first row carries code "0", then check the result with a select. Failures
 * are reported by filling a localized template and appending the underlying error text.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.InteropServices;
using CALLAZA.Base;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.StoredProcs;
using Microsoft.Win32;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
    {
        #region FISKALNY MODUL METHODS
        /// <summary>
        /// Sets the fiscal module's clock. CALLAZA_p_IsVerFMeKasa chooses between the two module
        /// objects. Within each, the _TS variant is used when a terminal-services session is
        /// connected, and it also receives a path, a loop time and an attempt count from the
        /// add-on. The second argument is "NC_" followed by CALLAZA_p_LCisPokl, so a value of "5"
        /// gives "NC_5". A false result shows a message. Exceptions are rethrown.
        /// </summary>
        public void CALLAZA_m_NastavCasFM()
        {
            try
            {
                bool callaza_l_bRes = false;

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        callaza_l_bRes = CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NastavCas("3738", "NC_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                    }
                    else
                    {
                        callaza_l_bRes = CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NastavCas_TS("3738", "NC_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
                else
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        callaza_l_bRes = CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NastavCas("3738", "NC_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                    }
                    else
                    {
                        callaza_l_bRes = CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NastavCas_TS("3738", "NC_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }

                // All four calls lead to the same localized message when they return false. The
                // module call is made only once and is not retried here.
                if (!callaza_l_bRes)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavCasFM_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region BACKUP ZAL
        /// <summary>
        /// Moves every file in the input directory that matches the pattern into a new zip package
        /// under an "archiv" subfolder. The package is named "DOKL", then
        /// CALLAZA_m_GetCurrentDateForSQL(false), then a three-digit counter, then ".zip". Nothing
        /// happens when the directory is missing. When no file matches, no package is created.
        /// </summary>
        public void CALLAZA_m_BackupZAL(string callaza_a_sInputDir, string callaza_a_sInputFilePattern)
        {
            if (Directory.Exists(callaza_a_sInputDir))
            {
                try
                {
                    string callaza_l_sBackupDir = callaza_a_sInputDir + "\\archiv";
                    if (!Directory.Exists(callaza_l_sBackupDir))
                    { Directory.CreateDirectory(callaza_l_sBackupDir); }
                    string callaza_l_sBackupFile = callaza_l_sBackupDir + "\\DOKL" + CALLAZA_m_GetCurrentDateForSQL(false);
                    string callaza_l_sBackupExt = ".zip";
                    string callaza_l_sBackupFile2;
                    // Takes the first unused counter, counting up from 000 to 998. For example, if
                    // DOKL<date>000.zip and DOKL<date>001.zip already exist, the new package
                    // becomes DOKL<date>002.zip.
                    for (int i = 0; i < 999; i++)
                    {
                        callaza_l_sBackupFile2 = callaza_l_sBackupFile + i.ToString().PadLeft(3, '0') + callaza_l_sBackupExt;
                        if (!File.Exists(callaza_l_sBackupFile2))
                        {
                            callaza_l_sBackupFile = callaza_l_sBackupFile2;
                            break;
                        }
                    }
                    // GetFiles with a pattern searches only the top directory, so zips already
                    // stored in the archiv subfolder are not picked up again.
                    string[] callaza_l_sFilesInDir = Directory.GetFiles(callaza_a_sInputDir, callaza_a_sInputFilePattern);
                    if (callaza_l_sFilesInDir.Length > 0)
                    {
                        // FileMode.Create replaces any existing file of that name. The package is
                        // written to disk when the using block closes it, and that happens before
                        // the existence check below.
                        using (Package package = Package.Open(callaza_l_sBackupFile, FileMode.Create))
                        {
                            foreach (string callaza_l_sFileInDir in callaza_l_sFilesInDir)
                            {
                                // Each part is named by the file name alone, which is the text
                                // after the last backslash, so C:\in\a.txt becomes part /a.txt.
                                // Every part gets the content type "text/plain" and maximum
                                // compression, whatever the file holds.
                                Uri partUriDocument = PackUriHelper.CreatePartUri(new Uri(callaza_l_sFileInDir.Substring(callaza_l_sFileInDir.LastIndexOf("\\") + 1), UriKind.Relative));
                                PackagePart packagePartDocument = package.CreatePart(partUriDocument, "text/plain", CompressionOption.Maximum);
                                using (FileStream fileStream = new FileStream(callaza_l_sFileInDir, FileMode.Open, FileAccess.Read))
                                {
                                    CALLAZA_m_CopyStream(fileStream, packagePartDocument.GetStream());
                                }
                            }
                        }
                        // Deleting waits until the package has been closed and its file exists. If
                        // writing the package threw, the source files stay in place.
                        if (File.Exists(callaza_l_sBackupFile))
                        {
                            foreach (string callaza_l_sFileInDir in callaza_l_sFilesInDir)
                            {
                                File.Delete(callaza_l_sFileInDir);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Copies the source stream into the target in 4096-byte chunks until Read returns 0. Only
        /// the bytes actually read are written, so a last partial chunk is not padded. Neither
        /// stream is closed here.
        /// </summary>
        private void CALLAZA_m_CopyStream(Stream callaza_a_strSource, Stream callaza_a_strTarget)
        {
            const int callaza_l_iBufSize = 0x1000;
            byte[] callaza_l_bufByte = new byte[callaza_l_iBufSize];
            int callaza_l_iReadBytes = 0;
            while ((callaza_l_iReadBytes = callaza_a_strSource.Read(callaza_l_bufByte, 0, callaza_l_iBufSize)) > 0)
            {
                callaza_a_strTarget.Write(callaza_l_bufByte, 0, callaza_l_iReadBytes);
            }
        }
        #endregion

        #region MINCOVKA EUR
        /// <summary>
        /// Adds the euro cash-count layout to the table as rows 00 to 20. Each key is
        /// "CALLAZA_EP4", a two-digit row number, and a suffix: T is the label, P the count, S the
        /// sum and H the face value. Rows 01-15 are the denominations from 0.01 to 500. Row 16 is
        /// the subtotal, rows 17-19 are labelled from settings, and row 20 is the grand total. Row
        /// 00 has only a label. Hashtable.Add throws on a duplicate key, so the table must not
        /// already contain these keys.
        /// </summary>
        public void CALLAZA_m_MincovkaEURInit(ref Hashtable callaza_a_htTemp)
        {
            try
            {
                callaza_a_htTemp.Add("CALLAZA_EP400T", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_MincovkaEUR_00"));

                string callaza_l_sNum;
                for (int i = 1; i <= 15; i++)
                {
                    // For example, i = 7 builds "CALLAZA_EP407", whose H entry below is 1.
                    callaza_l_sNum = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');

                    callaza_a_htTemp.Add(callaza_l_sNum + "T", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_MincovkaEUR_" + i.ToString().PadLeft(2, '0')));
                    // P and S start as the string "0". Prepare reads S through
                    // CALLAZA_m_ParseDecimal and prints P as it is stored.
                    callaza_a_htTemp.Add(callaza_l_sNum + "P", "0");
                    callaza_a_htTemp.Add(callaza_l_sNum + "S", "0");
                }

                callaza_a_htTemp.Add("CALLAZA_EP416T", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_MincovkaEUR_16"));
                callaza_a_htTemp.Add("CALLAZA_EP416P", "0");
                callaza_a_htTemp.Add("CALLAZA_EP416S", "0");

                // Labels for rows 17-19 come from the register settings, so CALLAZA_p_Nast must be
                // loaded before this runs.
                callaza_a_htTemp.Add("CALLAZA_EP417T", CALLAZA_p_Nast["U_CALLAZA_PLA4"].ToString());
                // The U_CALLAZA_PLA4, PLA5 and PLA6 settings supply labels for rows 17 to 19. The
                // labels are taken exactly as stored, with no localization lookup.
                callaza_a_htTemp.Add("CALLAZA_EP418T", CALLAZA_p_Nast["U_CALLAZA_PLA5"].ToString());
                callaza_a_htTemp.Add("CALLAZA_EP419T", CALLAZA_p_Nast["U_CALLAZA_PLA6"].ToString());

                for (int i = 17; i <= 19; i++)
                {
                    callaza_l_sNum = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');

                    callaza_a_htTemp.Add(callaza_l_sNum + "P", "0");
                    callaza_a_htTemp.Add(callaza_l_sNum + "S", "0");
                }

                callaza_a_htTemp.Add("CALLAZA_EP420T", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_MincovkaEUR_20"));
                callaza_a_htTemp.Add("CALLAZA_EP420P", "0");
                callaza_a_htTemp.Add("CALLAZA_EP420S", "0");

                // Face values are stored as doubles. Rows 16-20 get 0 because they are not
                // denominations.
                callaza_a_htTemp.Add("CALLAZA_EP401H", 0.01);
                callaza_a_htTemp.Add("CALLAZA_EP402H", 0.02);
                callaza_a_htTemp.Add("CALLAZA_EP403H", 0.05);
                callaza_a_htTemp.Add("CALLAZA_EP404H", 0.1);
                callaza_a_htTemp.Add("CALLAZA_EP405H", 0.2);
                callaza_a_htTemp.Add("CALLAZA_EP406H", 0.5);
                callaza_a_htTemp.Add("CALLAZA_EP407H", 1d);
                callaza_a_htTemp.Add("CALLAZA_EP408H", 2d);
                callaza_a_htTemp.Add("CALLAZA_EP409H", 5d);
                callaza_a_htTemp.Add("CALLAZA_EP410H", 10d);
                callaza_a_htTemp.Add("CALLAZA_EP411H", 20d);
                callaza_a_htTemp.Add("CALLAZA_EP412H", 50d);
                callaza_a_htTemp.Add("CALLAZA_EP413H", 100d);
                callaza_a_htTemp.Add("CALLAZA_EP414H", 200d);
                callaza_a_htTemp.Add("CALLAZA_EP415H", 500d);
                callaza_a_htTemp.Add("CALLAZA_EP416H", 0d);
                callaza_a_htTemp.Add("CALLAZA_EP417H", 0d);
                callaza_a_htTemp.Add("CALLAZA_EP418H", 0d);
                callaza_a_htTemp.Add("CALLAZA_EP419H", 0d);
                callaza_a_htTemp.Add("CALLAZA_EP420H", 0d);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends printable lines to the list in this order: the heading, fifteen denomination
        /// lines, the subtotal, three extra lines and the grand total, 21 lines in all. Each line
        /// starts with a space, and each amount carries two decimals followed by the local
        /// currency. The keys must come from MincovkaEURInit first. A missing key reads as null, so
        /// ToString throws, and the exception is rethrown.
        /// </summary>
        public void CALLAZA_m_MincovkaEURPrepare(ref Hashtable callaza_a_htTemp, ref ArrayList callaza_a_alHodnoty)
        {
            try
            {
                callaza_a_alHodnoty.Add(" " + callaza_a_htTemp["CALLAZA_EP400T"].ToString());

                string callaza_l_sNum;
                decimal callaza_l_dHodnota;
                decimal callaza_l_dSpolu = decimal.Zero;
                decimal callaza_l_dSpolu2 = decimal.Zero;

                for (int i = 1; i <= 15; i++)
                {
                    callaza_l_sNum = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');

                    callaza_l_dHodnota = CALLAZA_m_ParseDecimal(callaza_a_htTemp[callaza_l_sNum + "S"].ToString());

                    // The columns are the label padded to 16, the count right-aligned in 3, and
                    // the amount right-aligned in 11. For example, P "4" and S "2" give "  4" and
                    // then the 2-decimal text of 2 padded to 11 characters. PadRight never
                    // truncates, so a label longer than 16 characters shifts the columns to its
                    // right.
                    callaza_a_alHodnoty.Add(" " + callaza_a_htTemp[callaza_l_sNum + "T"].ToString().PadRight(16) + callaza_a_htTemp[callaza_l_sNum + "P"].ToString().PadLeft(3) + CALLAZA_m_TransformNumberToString(callaza_l_dHodnota, 2).PadLeft(11) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);

                    // The subtotal adds the stored S values. It does not multiply P by H, so the
                    // sums must already be correct in the table.
                    callaza_l_dSpolu += callaza_l_dHodnota;
                }

                // Total lines pad the label to 19 characters, which equals 16 + 3. This lines
                // their amounts up with the row amounts above.
                callaza_a_alHodnoty.Add(" " + callaza_a_htTemp["CALLAZA_EP416T"].ToString().PadRight(19) + CALLAZA_m_TransformNumberToString(callaza_l_dSpolu, 2).PadLeft(11) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                // The grand total starts from the subtotal and adds rows 17-19. For example, a
                // subtotal of 120.50 plus 30 in row 17 gives 150.50.
                callaza_l_dSpolu2 = callaza_l_dSpolu;

                for (int i = 17; i <= 19; i++)
                {
                    callaza_l_sNum = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');

                    callaza_l_dHodnota = CALLAZA_m_ParseDecimal(callaza_a_htTemp[callaza_l_sNum + "S"].ToString());

                    callaza_a_alHodnoty.Add(" " + callaza_a_htTemp[callaza_l_sNum + "T"].ToString().PadRight(16) + callaza_a_htTemp[callaza_l_sNum + "P"].ToString().PadLeft(3) + CALLAZA_m_TransformNumberToString(callaza_l_dHodnota, 2).PadLeft(11) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);

                    callaza_l_dSpolu2 += callaza_l_dHodnota;
                }

                callaza_a_alHodnoty.Add(" " + callaza_a_htTemp["CALLAZA_EP420T"].ToString().PadRight(19) + CALLAZA_m_TransformNumberToString(callaza_l_dSpolu2, 2).PadLeft(11) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Checks whether a document's cash change would push the register's cash balance below
        /// zero. The balance is the sum of four columns from the first row of CALLAZA_m_GetHotInfo,
        /// or 0 when there are no rows. The change is cash minus back, multiplied by a sign. The
        /// method returns true when balance plus change is at least zero. Otherwise the user is
        /// asked, and only answer 1 turns the result back to true.
        /// </summary>
        public bool CALLAZA_m_TestHotovost(string callaza_a_sMode, string callaza_a_sTable, decimal callaza_a_dCash, decimal callaza_a_dBack)
        {
            bool callaza_l_bRes = true;
            DataTable callaza_l_dtTab = null;

            try
            {
                callaza_l_dtTab = CALLAZA_m_GetHotInfo();

                decimal callaza_l_dHot;
                callaza_l_dHot = (decimal)0.0;
                decimal callaza_l_dHot1;
                decimal callaza_l_dHot2;
                decimal callaza_l_dHot3;

                if (callaza_l_dtTab.Rows.Count > 0)
                {
                    callaza_l_dHot1 = CALLAZA_m_ParseDecimal(callaza_l_dtTab.Rows[0]["vstHot"].ToString());
                    callaza_l_dHot2 = CALLAZA_m_ParseDecimal(callaza_l_dtTab.Rows[0]["hotPODUZ"].ToString());
                    callaza_l_dHot3 = CALLAZA_m_ParseDecimal(callaza_l_dtTab.Rows[0]["vkladPODUZ"].ToString());
                    decimal callaza_l_dHot4 = CALLAZA_m_ParseDecimal(callaza_l_dtTab.Rows[0]["vyberPODUZ"].ToString());
                    // All four values are added as they are stored, so the sign of each one comes
                    // from the query.
                    callaza_l_dHot = callaza_l_dHot1 + callaza_l_dHot2 + callaza_l_dHot3 + callaza_l_dHot4;
                }

                decimal callaza_l_dZmena;
                callaza_l_dZmena = callaza_a_dCash - callaza_a_dBack;

                decimal callaza_l_dSign;
                // The sign is -1 for ORDN and ORIN and +1 for any other table, and mode "SB" flips
                // it. For example, with cash 50 and back 10 on ORIN in a mode other than "SB", the
                // change is -40. With a balance of 30, the total is 30 - 40 = -10, which triggers
                // the prompt. The same document in "SB" mode gives +40.
                if (callaza_a_sTable == "ORDN" || callaza_a_sTable == "ORIN")
                {
                    callaza_l_dSign = decimal.MinusOne;
                }
                else
                {
                    callaza_l_dSign = decimal.One;
                }
                if (callaza_a_sMode == "SB")
                {
                    callaza_l_dSign *= decimal.MinusOne;
                }
                callaza_l_dZmena *= callaza_l_dSign;

                string callaza_l_sErrK = "";
                if ((callaza_l_dHot + callaza_l_dZmena) < decimal.Zero)
                {
                    callaza_l_bRes = false;

                    // "SB" selects message _01 and every other mode selects _02, so each direction
                    // has its own question text.
                    if (callaza_a_sMode == "SB")
                    {
                        callaza_l_sErrK = "CALLAZA_m_TestHotovost_01";
                    }
                    else
                    {
                        callaza_l_sErrK = "CALLAZA_m_TestHotovost_02";
                    }
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, callaza_l_sErrK);
                    // A return of 1 means the first button, labelled CALLAZA_p_MessageYes, which
                    // accepts the negative balance. Any other answer keeps false.
                    if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_MessageYes, CALLAZA_p_MessageNo, "") == 1)
                    {
                        callaza_l_bRes = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every path, including when the query threw.
                CALLAZA_m_ReleaseDataTable(callaza_l_dtTab);
            }

            return callaza_l_bRes;
        }

        /// <summary>
        /// Compares only the date parts of the fiscal module's time and the server time, both
        /// expected in the form "dd.MM.yyyy HH:mm". An empty server string means the local clock is
        /// used. On a mismatch, the out message is filled from a template: %par1% is the module
        /// value cut to 16 characters and %par2% is the server value. The message is shown only
        /// when callaza_a_bMsg is true. A module string shorter than 16 characters, or a server
        /// string shorter than 10, makes Substring throw.
        /// </summary>
        public bool CALLAZA_m_CompareDates(string callaza_a_sDatumCasFM, string callaza_a_sDatumCasServera, out string callaza_a_sErrMsg, bool callaza_a_bMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sErrMsg = "";

            try
            {
                //format callaza_a_sDatumCasFM = "07.07.2014 09:15:07"                

                callaza_a_sDatumCasFM = callaza_a_sDatumCasFM.Substring(0, 16);
                // Following the format above, the module value becomes "07.07.2014 09:15" and the
                // date key becomes "07072014". Times are ignored, so 23:59 and 00:01 on the same
                // day match.
                string callaza_l_sDatumCasFM = callaza_a_sDatumCasFM.Substring(0, 10).Replace(".", "");
                string callaza_l_sDatumCasServera = "";

                if (callaza_a_sDatumCasServera == "")
                {
                    // The invariant culture keeps the dots and digits the same in every user
                    // locale, matching the module's format.
                    callaza_a_sDatumCasServera = DateTime.Now.ToString("dd.MM.yyyy HH:mm", DateTimeFormatInfo.InvariantInfo);
                }
                callaza_l_sDatumCasServera = callaza_a_sDatumCasServera.Substring(0, 10).Replace(".", "");

                // This is an ordinal string comparison of the two ddMMyyyy keys. Leading zeros
                // must therefore match, and "7.7.2014" would not equal "07.07.2014".
                callaza_l_bRes = (callaza_l_sDatumCasFM == callaza_l_sDatumCasServera);

                if (!callaza_l_bRes)
                {
                    callaza_a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_CompareDates_01");
                    callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par1%", callaza_a_sDatumCasFM);
                    callaza_a_sErrMsg = callaza_a_sErrMsg.Replace("%par2%", callaza_a_sDatumCasServera);

                    if (callaza_a_bMsg)
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_a_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_l_bRes;
        }

        /// <summary>
        /// Sends two 20-character rows from the settings U_CALLAZA_DSP1 and U_CALLAZA_DSP2 to the
        /// fiscal module's display. The module object and the _TS variant are chosen the same way
        /// as in CALLAZA_m_NastavCasFM, with the prefix "DS_". When CALLAZA_p_RezimBezFM is set,
        /// nothing is sent and a message is shown instead. The display calls' results are not
        /// checked.
        /// </summary>
        public void CALLAZA_m_DisplayFM()
        {
            try
            {
                if (!CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM)
                {
                    // PadRight fills shorter text with spaces up to 20 characters. Longer text is
                    // passed on unchanged.
                    string callaza_l_sRow1t = CALLAZA_p_Nast["U_CALLAZA_DSP1"].ToString().PadRight(20, ' ');
                    string callaza_l_sRow2t = CALLAZA_p_Nast["U_CALLAZA_DSP2"].ToString().PadRight(20, ' ');

                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.Display("DS_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sRow1t, callaza_l_sRow2t);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.Display_TS("DS_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sRow1t, callaza_l_sRow2t, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                    else
                    {
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.Display("DS_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sRow1t, callaza_l_sRow2t);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.Display_TS("DS_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sRow1t, callaza_l_sRow2t, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_DisplayFM_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region PROCEDURES ALLOCATE RECORDS

        /// <summary>
        /// Runs the select up to 10 times, 200 ms apart, until its first value is non-empty, and
        /// returns that value as the new ID. An exception stops the polling and keeps its message.
        /// On failure, the out message is the _01 template with %par1% set to the key and %par2%
        /// set to the table name, followed on a new line by any exception text.
        /// </summary>
        public bool CALLAZA_m_InsertedRecord(string callaza_a_sMode, string callaza_a_sKey, string callaza_a_sSelect, out string callaza_a_sNewID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sNewID = "";
            callaza_a_sErrMsg = "";

            try
            {
                for (int i = 0; i < 10; i++)
                {
                    callaza_a_sNewID = CALLAZA_m_GetFirstValueFromRecord(callaza_a_sSelect);
                    if (!CALLAZA_m_IsEmpty(callaza_a_sNewID))
                    {
                        callaza_l_bRes = true;
                        break;
                    }
                    // The pause also runs after the last attempt, so a complete failure takes
                    // about 10 × 200 ms = 2 s.
                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InsertedRecord_01");
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_a_sKey);
                // Mode "0" names the header table. Any other mode names the line table with that
                // mode appended, e.g. "2" gives CALLAZA_PPRG2.
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", (callaza_a_sMode == "0" ? "CALLAZA_POPRG" : "CALLAZA_PPRG" + callaza_a_sMode));

                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }
            return callaza_l_bRes;
        }

        /// <summary>
        /// Runs the select once and succeeds only if its first value equals the expected ID. A
        /// value of "0" selects template _02. Any other mismatch selects _01, with %par2% set to
        /// the value found. Then %par0% is set to the key and %par1% to the expected ID. On an
        /// exception the template is cleared, so the out message is a line break followed by the
        /// exception text.
        /// </summary>
        public bool CALLAZA_m_InsertedRecordOK(string callaza_a_sKey, string callaza_a_sSelect, string callaza_a_sNewID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sErrMsg = "";

            try
            {
                string callaza_l_sFirstValue = CALLAZA_m_GetFirstValueFromRecord(callaza_a_sSelect);

                if (callaza_l_sFirstValue == callaza_a_sNewID)
                {
                    callaza_l_bRes = true;
                }
                else if (callaza_l_sFirstValue == "0")
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InsertedRecordOK_02");
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InsertedRecordOK_01");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", callaza_l_sFirstValue);
                }
            }
            catch (Exception ex)
            {
                callaza_i_sErrMsg = "";
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par0%", callaza_a_sKey);
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_a_sNewID);

                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }

            return callaza_l_bRes;
        }

        /// <summary>
        /// Calls a stored procedure to reserve record numbers for the register and returns the ID
        /// from column OPRG. The procedure name is "sp_", the prefix, the add-on code and
        /// "_AllocatePOPRG", with "_M" added when CALLAZA_p_AllocateM is set. The _M form receives
        /// only the two register numbers, and the other form also receives the four counts. There
        /// are up to 20 attempts, 200 ms apart, until the first row's CALLAZA_LogErrCode is "0". On
        /// failure, the _01 template with %par1% set to the key is followed by the last attempt's
        /// error.
        /// </summary>
        public bool CALLAZA_m_AllocateRecords(int callaza_a_iPocet1, int callaza_a_iPocet2, int callaza_a_iPocet3, int callaza_a_iPocet4, string callaza_a_sKey, out string callaza_a_sNewID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sNewID = "";
            callaza_a_sErrMsg = "";

            try
            {
                string callaza_l_sSP;
                string callaza_l_sSP1 = "_AllocatePOPRG";
                string callaza_l_sSP2 = "_AllocatePOPRG_M";

                ArrayList callaza_l_alPar = new ArrayList();
                callaza_l_alPar.Add(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                callaza_l_alPar.Add(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

                if (!CALLAZA_p_AllocateM)
                {
                    callaza_l_sSP = callaza_l_sSP1;
                    callaza_l_alPar.Add(callaza_a_iPocet1);
                    callaza_l_alPar.Add(callaza_a_iPocet2);
                    callaza_l_alPar.Add(callaza_a_iPocet3);
                    callaza_l_alPar.Add(callaza_a_iPocet4);
                }
                else
                {
                    callaza_l_sSP = callaza_l_sSP2;
                }

                // With a direct SQL connection, the procedure is looked up over ADO.NET and run by
                // CALLAZA_m_SQL_RunSP. Otherwise it runs through the base stored-procedure helper.
                // Both paths read the same result columns.
                if (callaza_i_sqlConnection != null)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        // The error is cleared on each attempt, so only the last attempt's error
                        // reaches the failure message.
                        callaza_a_sErrMsg = "";
                        DataTable callaza_l_dtT = CALLAZA_m_SQL_RunSP("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode + callaza_l_sSP, callaza_l_alPar, out callaza_a_sErrMsg);

                        // An error text, a null or empty table, or a nonzero code all lead to
                        // another attempt. For example, if the procedure returns code 1 on all 20
                        // attempts, the last row's CALLAZA_ErrMsg is reported.
                        if (callaza_a_sErrMsg == "")
                        {
                            if (callaza_l_dtT != null && callaza_l_dtT.Rows.Count > 0)
                            {
                                if (callaza_l_dtT.Rows[0]["CALLAZA_LogErrCode"].ToString() == "0")
                                {
                                    callaza_a_sNewID = callaza_l_dtT.Rows[0]["OPRG"].ToString();
                                    callaza_l_bRes = true;
                                    break;
                                }
                                else
                                {
                                    callaza_a_sErrMsg = callaza_l_dtT.Rows[0]["CALLAZA_ErrMsg"].ToString();
                                }
                            }
                        }
                        // The 200 ms pause runs after every failed attempt, so 20 failures take
                        // about 4 s.
                        Thread.Sleep(200);
                    }
                }
                else
                {
                    CALLAZA_ResultSP callaza_l_rsp = null;

                    for (int i = 0; i < 20; i++)
                    {
                        callaza_a_sErrMsg = "";
                        callaza_l_rsp = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode + callaza_l_sSP, callaza_l_alPar);

                        // This path has no null check on the result table, so it relies on
                        // CALLAZA_m_RunStoredProcedure returning a table whenever
                        // CALLAZA_p_IsError is false.
                        if (callaza_l_rsp.CALLAZA_p_IsError)
                        {
                            callaza_a_sErrMsg = callaza_l_rsp.CALLAZA_p_ErrorMsg;
                        }
                        else if (callaza_l_rsp.CALLAZA_p_ResultTable.Rows.Count > 0)
                        {
                            if (callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString() == "0")
                            {
                                callaza_a_sNewID = callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["OPRG"].ToString();
                                callaza_l_bRes = true;
                                break;
                            }
                            else
                            {
                                callaza_a_sErrMsg = callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_ErrMsg"].ToString();
                            }
                        }

                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_AllocateRecords_01");
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_a_sKey);

                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }

            return callaza_l_bRes;
        }

        /// <summary>
        /// Checks an allocation by running the select with callaza_parameter1 replaced by the mode.
        /// Any non-empty first value counts as success. For any mode other than "0", that value is
        /// returned as the new ID, while for "0" the ID stays empty. On failure, template _01 is
        /// filled with %par0% set to the key and %par1% set to the table name, as in
        /// CALLAZA_m_InsertedRecord.
        /// </summary>
        public bool CALLAZA_m_AllocatedRecordOK(string callaza_a_sKey, string callaza_a_sMode, string callaza_a_sSelect, string callaza_a_sMainID, out string callaza_a_sNewID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sNewID = "";
            callaza_a_sErrMsg = "";

            try
            {
                // Replace substitutes every occurrence of the marker as plain text, so the mode
                // ends up wherever the select uses callaza_parameter1.
                callaza_a_sSelect = callaza_a_sSelect.Replace("callaza_parameter1", callaza_a_sMode);

                string callaza_l_sFirstValue = CALLAZA_m_GetFirstValueFromRecord(callaza_a_sSelect);

                if (CALLAZA_m_IsEmpty(callaza_l_sFirstValue))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_AllocatedRecordOK_01");
                }
                else
                {
                    if (callaza_a_sMode != "0")
                    {
                        callaza_a_sNewID = callaza_l_sFirstValue;
                    }
                    callaza_l_bRes = true;
                }
            }
            catch (Exception ex)
            {
                callaza_i_sErrMsg = "";
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par0%", callaza_a_sKey);
                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", (callaza_a_sMode == "0" ? "CALLAZA_POPRG" : "CALLAZA_PPRG" + callaza_a_sMode));

                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }
            return callaza_l_bRes;
        }

        /// <summary>
        /// Works like the retry loop in CALLAZA_m_AllocateRecords, but for "_AllocatePODUZ". It
        /// passes only CALLAZA_p_FCisPokl and returns the ID from column ODUZ. It always goes
        /// through CALLAZA_m_RunStoredProcedure, whether or not a direct SQL connection exists.
        /// There are up to 20 attempts, 200 ms apart. On failure, the _01 template, with no
        /// placeholders filled, is followed by the last error.
        /// </summary>
        public bool CALLAZA_m_AllocateRecordsPODUZ(out string callaza_a_sNewID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sNewID = "";
            callaza_a_sErrMsg = "";

            try
            {
                ArrayList callaza_l_alPar = new ArrayList();
                callaza_l_alPar.Add(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);

                CALLAZA_ResultSP callaza_l_rsp = null;

                for (int i = 0; i < 20; i++)
                {
                    callaza_a_sErrMsg = "";
                    callaza_l_rsp = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode + "_AllocatePODUZ", callaza_l_alPar);

                    if (callaza_l_rsp.CALLAZA_p_IsError)
                    {
                        callaza_a_sErrMsg = callaza_l_rsp.CALLAZA_p_ErrorMsg;
                    }
                    else if (callaza_l_rsp.CALLAZA_p_ResultTable.Rows.Count > 0)
                    {
                        if (callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString() == "0")
                        {
                            callaza_a_sNewID = callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["ODUZ"].ToString();
                            callaza_l_bRes = true;
                            break;
                        }
                        else
                        {
                            callaza_a_sErrMsg = callaza_l_rsp.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_ErrMsg"].ToString();
                        }
                    }

                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_AllocateRecordsPODUZ_01");

                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }

            return callaza_l_bRes;
        }

        /// <summary>
        /// Succeeds when the select's first value is non-empty, and the value itself is not
        /// returned. An exception clears the template, so the message becomes a line break followed
        /// by the exception text.
        /// </summary>
        public bool CALLAZA_m_AllocatedRecordOKPODUZ(string callaza_a_sSelect, string callaza_a_sMainID, out string callaza_a_sErrMsg)
        {
            bool callaza_l_bRes = false;
            callaza_a_sErrMsg = "";

            try
            {
                string callaza_l_sFirstValue = CALLAZA_m_GetFirstValueFromRecord(callaza_a_sSelect);

                if (CALLAZA_m_IsEmpty(callaza_l_sFirstValue))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_AllocatedRecordOKPODUZ_01");
                }
                else
                {
                    callaza_l_bRes = true;
                }
            }
            catch (Exception ex)
            {
                callaza_i_sErrMsg = "";
                callaza_a_sErrMsg = ex.Message;
            }

            if (!callaza_l_bRes)
            {
                if (callaza_a_sErrMsg != "")
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg + "\r\n" + callaza_a_sErrMsg;
                }
                else
                {
                    callaza_a_sErrMsg = callaza_i_sErrMsg;
                }
            }
            return callaza_l_bRes;
        }


        #endregion

        public void CALLAZA_m_RestoreSPAR()
        {
            try
            {
                CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_PNAS] SET U_CALLAZA_SPAR=0");
            }
            catch
            {
                //neupozornovat
                //ignorovat aby aspon fungoval tlac cheques
            }
        }

        #region HESLO ADMIN
        /// <summary>
        /// Decrypts the U_CALLAZA_HESA setting through CALLAZA_p_GlobalCrypting with "A" as the
        /// first argument, and returns the result through the out parameter. The method returns
        /// true only when that text is neither null nor empty. On false, a message is shown only
        /// when callaza_a_bMsg is set. With no try block, exceptions from the settings lookup or
        /// from decryption reach the caller directly.
        /// </summary>
        public bool CALLAZA_m_GetHESA(out string callaza_a_sHESA, bool callaza_a_bMsg)
        {
            callaza_a_sHESA = CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", CALLAZA_p_Nast["U_CALLAZA_HESA"].ToString());
            bool callaza_l_bRes = !string.IsNullOrEmpty(callaza_a_sHESA);

            if (!callaza_l_bRes && callaza_a_bMsg)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_GetHESA_01");
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
            }

            return callaza_l_bRes;
        }
        #endregion

        #region CASH IN CASH OUT
        /// <summary>
        /// Runs callaza_i_sSelectHotInfo with callaza_parameter1 replaced by CALLAZA_p_FCisPokl,
        /// which limits the query to this register. The caller owns the returned table;
        /// CALLAZA_m_TestHotovost releases it in its finally block.
        /// </summary>
        public DataTable CALLAZA_m_GetHotInfo()
        {
            DataTable callaza_l_dtTab = null;

            try
            {
                string callaza_l_sQuery = callaza_i_sSelectHotInfo.Replace("callaza_parameter1", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);

                callaza_l_dtTab = CALLAZA_m_GetDataTable(callaza_l_sQuery);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_l_dtTab;

        }

        /// <summary>
        /// Works the same way as CALLAZA_m_GetHotInfo, but uses callaza_i_sSelectTrzInfo, and the
        /// caller owns the returned table.
        /// </summary>
        public DataTable CALLAZA_m_GetTrzInfo()
        {
            DataTable callaza_l_dtTab = null;
            try
            {
                string callaza_l_sQuery = callaza_i_sSelectTrzInfo.Replace("callaza_parameter1", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);

                callaza_l_dtTab = CALLAZA_m_GetDataTable(callaza_l_sQuery);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_l_dtTab;
        }

        /// <summary>
        /// Tests access to the chart-of-accounts object by asking the SAP Business One company
        /// object to create one. Success returns true. Any exception returns false and shows a
        /// message only when requested. The object is released in finally, so nothing stays held
        /// after a failed or successful check.
        /// </summary>
        public bool CALLAZA_m_ObjectPermissionOACT(bool callaza_a_bMsg)
        {
            bool callaza_l_bRes = false;
            SAPbobsCOM.ChartOfAccounts callaza_l_objXX = null;

            try
            {
                //objekty su - OACT SAPbobsCOM.BoObjectTypes.oChartOfAccounts 
                callaza_l_objXX = (SAPbobsCOM.ChartOfAccounts)CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oChartOfAccounts);

                callaza_l_bRes = true;
            }

            catch (Exception)
            {
                if (callaza_a_bMsg)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ObjectPermissionOACT_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }

            finally
            {
                if (callaza_l_objXX != null)
                {
                    // ReleaseComObject drops the runtime wrapper's reference at once instead of
                    // waiting for garbage collection.
                    Marshal.ReleaseComObject(callaza_l_objXX);
                    callaza_l_objXX = null;
                }
            }
            return callaza_l_bRes;
        }
        #endregion

        /// <summary>
        /// Returns the settings rows for this register by replacing callaza_parameter1 with
        /// CALLAZA_p_FCisPokl. The empty table created first is replaced by the query result.
        /// </summary>
        public DataTable CALLAZA_m_GetNastaveniaRP()
        {
            DataTable callaza_vdtTab = new DataTable();
            try
            {
                string callaza_vsQuery = callaza_i_sSelectNastaveniaRP.Replace("callaza_parameter1", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                callaza_vdtTab = CALLAZA_m_GetDataTable(callaza_vsQuery);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_vdtTab;
        }

        /// <summary>
        /// Same query as the overload above, but for any key. For example, 3 replaces
        /// callaza_parameter1 with "3".
        /// </summary>
        public DataTable CALLAZA_m_GetNastaveniaRP(int callaza_a_iKey)
        {
            DataTable callaza_vdtTab = new DataTable();
            try
            {
                string callaza_vsQuery = callaza_i_sSelectNastaveniaRP.Replace("callaza_parameter1", callaza_a_iKey.ToString());
                callaza_vdtTab = CALLAZA_m_GetDataTable(callaza_vsQuery);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_vdtTab;
        }

    }
}
