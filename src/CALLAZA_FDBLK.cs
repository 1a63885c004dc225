/*
 * Shows the content of a cash-register text file in the multiline item CALLAZA_T, choosing one of
 * two paths in the constructor from the opener's type. In LDX mode, loading reads EASYPOS.LDX from
 * the add-on start-up folder or the terminal-services path, removes two escape sequences and
 * writes the text straight into the item. In TX mode, loading looks up the register's row through
 * SQL query 1 and stores the dialog start folder and tape encoding in fields. It then starts an
 * STA thread that opens a file dialog and renders the chosen tape into the same item. A flag
 * raised for that thread's lifetime stops the form from closing while the dialog is open.
 */
using CALLAZA.Base.Form;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Form that shows a cash register file in the multiline item "CALLAZA_T": the last EASYPOS.LDX
    /// record when opened from another add-on form, or a chosen control-tape (.TX) file when opened
    /// from the menu.
    /// </summary>
    public class CALLAZA_FDBLK : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region 'INTERNAL VARIABLES'

        /// <summary>
        /// Shared add-on object; paths, SQL, dialogs and message boxes all go through it.
        /// </summary>
        CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// True while the file-dialog thread runs: set when the thread starts, cleared in its
        /// finally block, and read by the close handler to refuse closing.
        /// </summary>
        bool callaza_i_bThread;

        string callaza_i_sFormName = "CALLAZA_FDBLK";
        /// <summary>
        /// Holds the last localized message; in TX mode it carries the text handed to the file
        /// dialog, and later error texts overwrite it.
        /// </summary>
        string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// "LDX" or "TX" as set by the constructor; it stays empty when the opener is null or of
        /// another type, and loading then takes the TX branch.
        /// </summary>
        string callaza_i_sMode = "";
        /// <summary>
        /// Start folder for the tape file dialog, set by CALLAZA_m_VyberKontrolnuPasku before the
        /// thread starts and read on that thread.
        /// </summary>
        string callaza_i_sPromptDir = "";
        /// <summary>
        /// Encoding code from the register's U_CALLAZA_DIA column; "CP852" selects code page 852
        /// when the tape is decoded, and any other value selects the system default.
        /// </summary>
        string callaza_i_sDIA = "";
        string callaza_i_sSelectDir = "";
        #endregion

        #region 'CONSTRUCTOR'

        /// <summary>
        /// Konstruktor objektu formuláru 
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Objekt AddOnfilter</param>
        /// <param name="callaza_a_sFormName">reťazec - meno formulára</param>
        /// <param name="callaza_a_ParentObject">objekt Parent Formulára</param>
        /// <remarks></remarks>
        public CALLAZA_FDBLK(CALLAZA_AddOn callaza_a_clsAddOn
        , string callaza_a_sFormName
        , object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (callaza_a_ParentObject != null)
            {
                // The mode depends on the opener's full type name, so renaming or moving one of
                // these classes drops it out of the switch and the form falls back to the empty
                // mode, which loads as TX.
                switch (callaza_a_ParentObject.GetType().FullName)
                {
                    case "CALLAZA.REGPOKLADNA.CALLAZA_SAPFORM":
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDPRG":
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDVV":
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDDUM":
                        callaza_i_sMode = "LDX";
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_SAPMENU":
                        callaza_i_sMode = "TX";
                        break;
                }
            }

            // Query 1 from the form's SQL source is kept with its "callaza_parameter" placeholder
            // and filled with the register number only when the tape is chosen.
            callaza_i_sSelectDir = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
        }

        #endregion

        #region 'PROPERTIES'

        /// <summary>
        /// objekt AddOn
        /// </summary>
        /// <value></value>
        /// <returns>objekt AddOn</returns>
        /// <remarks></remarks>
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }

        /// <summary>
        /// objekt Bussiness
        /// </summary>
        /// <value></value>
        /// <returns>objekt Bussiness</returns>
        /// <remarks></remarks>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; } }

        #endregion

        #region 'EVENT HANDLERS'
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Setting BubbleEvent to false cancels the close, so the form stays open while the dialog
        /// thread may still write the title and CALLAZA_T; the base handler runs only when closing
        /// is allowed.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;

            try
            {
                if (callaza_i_bThread)
                {
                    BubbleEvent = false;
                }
            }
            catch
            {

            }

            if (BubbleEvent)
            {
                base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        #endregion

        #region 'METHODS'


        /// <summary>
        /// Nahrať formulár
        /// </summary>
        /// <remarks></remarks>
        private void CALLAZA_m_LoadForm()
        {
            // vytvoriť id pre formulár
            CALLAZA_GlobalVars.callaza_FDBLK_UID = CALLAZA_p_SboForm.UniqueID;

            // LDX fills the item during load; the TX branch returns at once, and the text arrives
            // later from the dialog thread, or not at all when no register row is found.
            if (callaza_i_sMode == "LDX")
            {
                CALLAZA_p_SboForm.Title = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                //zapišem obsah LDX do textboxu
                string lc_sObjah = CALLAZA_m_LastRecordFM();
                CALLAZA_p_Items["CALLAZA_T"].CALLAZA_p_ValueConverted = lc_sObjah;
            }
            else
            {
                CALLAZA_p_SboForm.Title = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_02");
                CALLAZA_m_VyberKontrolnuPasku();
            }

        }
        /// <summary>
        /// Získa záznam z EASYPOS pre fiskálne účely
        /// </summary>
        /// <returns>text obsahu súboru</returns>
        /// <remarks></remarks>
        private string CALLAZA_m_LastRecordFM()
        {

            string lc_sObsah = "";
            string lc_sCestaLDX = "";
            string lc_Subor = "EASYPOS.LDX";
            try
            {
                // Outside terminal services the file is looked for in the add-on start-up folder,
                // and in a terminal session the folder comes from CALLAZA_m_GetPath_TS. An empty
                // folder returns an empty string with no message.
                if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                {
                    lc_sCestaLDX = CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath;
                }
                else
                {
                    lc_sCestaLDX = CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS();
                }

                if (lc_sCestaLDX != "")
                {
                    string lc_sPathFile = lc_sCestaLDX + "\\" + lc_Subor;

                    if (System.IO.File.Exists(lc_sPathFile))
                    {
                        System.Text.Encoding lc_thedefaultEncoding = null;

                        // The LDX encoding follows the fiscal module's static block-encoding
                        // setting, not the register row used for tapes: "CP852" gives code page
                        // 852, anything else Encoding.Default.
                        if (CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.KodovanieBlocku == "CP852")
                        {
                            lc_thedefaultEncoding = System.Text.Encoding.GetEncoding(852);
                        }
                        else
                        {
                            lc_thedefaultEncoding = System.Text.Encoding.Default;
                        }

                        System.IO.StreamReader lc_Stream = new System.IO.StreamReader(lc_sPathFile, lc_thedefaultEncoding);
                        lc_sObsah = lc_Stream.ReadToEnd();
                        lc_Stream.Close();
                        // Only these two escape sequences are removed on this path; other control
                        // characters reach the item as read.
                        lc_sObsah = lc_sObsah.Replace("\x1BG1", "");
                        lc_sObsah = lc_sObsah.Replace("\x1BG0", "");
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LastRecordFM_01");
                        // A missing file shows the localized text followed by the full path, and
                        // the item receives an empty string.
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, (callaza_i_sErrMsg + "\r\n" + lc_sPathFile), 1, "", "", "");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A read error is shown as its message and the method still returns, so loading
                // continues and the item gets the text built so far.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, (ex.Message), 1, "", "", "");
            }

            return lc_sObsah;
        }

        /// <summary>
        /// Nastavenie súboru cez ľubovolný dialóg
        /// </summary>
        /// <remarks></remarks>
        private void CALLAZA_m_SetFile()
        {
            try
            {
                // The dialog runs on a separate thread marked STA; SetApartmentState has to come
                // before Start because the state cannot change once the thread runs. The caller
                // returns at once, so form loading finishes before the user picks a file.
                System.Threading.Thread lc_thThread = new System.Threading.Thread(new System.Threading.ThreadStart(CALLAZA_m_ThreadSetFile));
                lc_thThread.SetApartmentState(System.Threading.ApartmentState.STA);
                lc_thThread.Start();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        private void CALLAZA_m_ThreadSetFile()
        {
            try
            {
                callaza_i_bThread = true;
                // Passes the start folder, the localized text and the "TX" argument; the returned
                // path goes straight to the tape renderer, which does nothing with an empty path.
                string lc_sPath = CALLAZA_p_AddOn.CALLAZA_m_OpenFileDialog(callaza_i_sPromptDir, callaza_i_sErrMsg, "TX");
                CALLAZA_m_ZobrazKontrolnuPasku(lc_sPath);
            }
            catch (System.Exception ex)
            {
                // Errors on this thread cannot reach the form's event handlers, so they are
                // reported here, and the finally block still clears the close lock.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "CALLAZA_m_ThreadSetFile :: " + ex.Message, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                callaza_i_bThread = false;
            }
        }
        void CALLAZA_m_VyberKontrolnuPasku()
        {

            // The register number from the add-on replaces the placeholder in query 1; with no
            // matching row nothing else happens, so the item stays empty and no dialog opens.
            string lc_sSelect = callaza_i_sSelectDir.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
            System.Data.DataTable lc_dtTable = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(lc_sSelect);
            if (lc_dtTable.Rows.Count > 0)
            {
                switch (CALLAZA_p_AddOn.CALLAZA_p_TypPrip)
                {
                    // "NTS" starts in C:\EasyPos if it exists; "TSL" and "TSR" take the folder
                    // stored in U_CALLAZA_DIR of the first row; any other type leaves the prompt
                    // folder as it was.
                    case "NTS":
                        if (System.IO.Directory.Exists("C:\\EasyPos"))
                        {
                            callaza_i_sPromptDir = "C:\\EasyPos";
                        }
                        else
                        {
                            callaza_i_sPromptDir = CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath;
                        }
                        break;
                    case "TSL":
                    case "TSR":
                        callaza_i_sPromptDir = lc_dtTable.Rows[0]["U_CALLAZA_DIR"].ToString();
                        break;
                }
                // A TSL or TSR row with an empty U_CALLAZA_DIR, or a connection type that set no
                // folder, falls back to the add-on start-up folder.
                if (callaza_i_sPromptDir == "")
                {
                    callaza_i_sPromptDir = CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath;
                }
                // U_CALLAZA_DIA selects the tape encoding; only "CP852" changes it from the system
                // default.
                callaza_i_sDIA = lc_dtTable.Rows[0]["U_CALLAZA_DIA"].ToString();

                // The localized text and the folder are stored before the thread starts, because
                // the thread reads both fields when it calls the file dialog.
                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VyberKontrolnuPasku_01");
                CALLAZA_m_SetFile();
            }

        }
        /// <summary>
        /// Zobraz kontrolnú pásku
        /// </summary>
        /// <returns>obsah súboru</returns>
        /// <remarks></remarks>
        private string CALLAZA_m_ZobrazKontrolnuPasku(string callaza_a_sPathFile)
        {

            string lc_sObsah = "";
            string lc_sPathFile = callaza_a_sPathFile;

            try
            {
                // An empty path leaves the item and the title unchanged.
                if (lc_sPathFile != "")
                {
                    if (System.IO.File.Exists(lc_sPathFile))
                    {
                        string lc_sNazov;
                        // The title gets the file name after the last backslash, upper-cased, with
                        // ".TX" removed; for D:\Pasky\k0105.tx it appends " K0105".
                        if (lc_sPathFile.LastIndexOf("\\") > -1)
                        {
                            try
                            {
                                lc_sNazov = lc_sPathFile.Substring(lc_sPathFile.LastIndexOf("\\") + 1);
                            }
                            catch
                            {
                                lc_sNazov = lc_sPathFile;
                            }
                        }
                        else
                        {
                            lc_sNazov = lc_sPathFile;
                        }
                        lc_sNazov = lc_sNazov.ToUpper().Replace(".TX", "");
                        CALLAZA_p_SboForm.Title += " " + lc_sNazov;
                        System.Text.Encoding lc_thedefaultEncoding = null;

                        // Unlike the LDX path, the tape encoding comes from the register row read
                        // in CALLAZA_m_VyberKontrolnuPasku.
                        if (callaza_i_sDIA == "CP852")
                        {
                            lc_thedefaultEncoding = System.Text.Encoding.GetEncoding(852);
                        }
                        else
                        {
                            lc_thedefaultEncoding = System.Text.Encoding.Default;
                        }

                        //Kontrola pasky
                        if (!CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            // Without the fiscal-module flag the whole file is read at once, and
                            // fixed character sequences are either removed or turned into a
                            // separator line of equals signs followed by blank lines.
                            System.IO.StreamReader lc_Stream = new System.IO.StreamReader(lc_sPathFile, lc_thedefaultEncoding);
                            lc_sObsah = lc_Stream.ReadToEnd();
                            lc_Stream.Close();
                            lc_sObsah = lc_sObsah.Replace("\x1BG1", "");
                            lc_sObsah = lc_sObsah.Replace("\x1BG0", "");
                            lc_sObsah = lc_sObsah.Replace("\0\0\0", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bi", "");
                            lc_sObsah = lc_sObsah.Replace("\x1Cp\x01\0", "");
                            // The four-fold sequences are replaced before the two-fold ones; in
                            // the reverse order a run of four would become two separator lines
                            // instead of one.
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02È\x1Bp\02È\x1Bp\02È\x1Bp\02È", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp 2Č\x1Bp 2Č\x1Bp 2Č\x1Bp 2Č", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02╚\x1Bp\02╚\x1Bp\02╚\x1Bp\02╚", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02Č\x1Bp\02Č\x1Bp\02Č\x1Bp\02Č", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02È\x1Bp\02È", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp 2Č\x1Bp 2Č", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02╚\x1Bp\02╚", "===================================\r\n\n\n");
                            lc_sObsah = lc_sObsah.Replace("\x1Bp\02Č\x1Bp\02Č", "===================================\r\n\n\n");
                        }
                        else
                        {
                            //fiskálny modúl
                            using (System.IO.StreamReader lc_Stream = new System.IO.StreamReader(lc_sPathFile, lc_thedefaultEncoding))
                            {
                                // With the fiscal-module flag the file is read line by line and
                                // each line is cleaned by m_HandleLine; every line, the last
                                // included, gets a CRLF, so the text ends with one.
                                while (lc_Stream.Peek() >= 0)
                                {
                                    string sLine = m_HandleLine(lc_Stream.ReadLine());
                                    lc_sObsah = lc_sObsah + sLine + "\r\n";
                                }
                            }
                        }


                        // Only in the TX flow is this method called, from the dialog thread, so
                        // the item is written from there; an error before this point leaves the
                        // item as it was.
                        CALLAZA_p_Items["CALLAZA_T"].CALLAZA_p_ValueConverted = lc_sObsah;
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ZobrazKontrolnuPasku_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\r\n" + lc_sPathFile, 1, "", "", "");
                    }
                }
            }
            catch (System.Exception ex)
            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, (ex.Message), 1, "", "", "");
            }


            return lc_sObsah;
        }

        private string m_HandleLine(string a_sInput)
        {
            string l_sOutput = "";
            try
            {
                int l_iKod;
                // Trailing whitespace is trimmed first, then NUL characters are removed, and each
                // remaining character below code 32 is dropped except tab: "A\tB", an ESC
                // character and "C " become "A\tBC".
                foreach (char l_cZnak in a_sInput.TrimEnd().Replace("\0", "").ToCharArray())
                {
                    // Convert.ToInt16 throws for a character above 32767; the exception goes up to
                    // CALLAZA_m_ZobrazKontrolnuPasku, which shows it and leaves the item unset.
                    l_iKod = System.Convert.ToInt16(l_cZnak);
                    if (l_iKod < 32)
                    {
                        if (l_iKod == 9)
                        {
                            l_sOutput = l_sOutput + l_cZnak.ToString();
                        }
                    }
                    else
                    {
                        l_sOutput = l_sOutput + l_cZnak.ToString();
                    }
                }
                return l_sOutput;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
