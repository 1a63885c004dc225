/*
 * Drives the form that removes the add-on's local cash register. On load it asks the fiscal module
 * for its serial number and maps it to a main register number. When that number matches the
 * add-on's configured main register, the form shows the serial, main and local numbers and records
 * whether the local register is subordinate. Pressing item "3" runs the removal, which stops while
 * taken-over documents exist or while a main register still has subordinates; otherwise it deletes
 * the local register record, clears the add-on's register settings and unloads the extended menu.
 * The load step must run before removal, because removal relies on the register numbers and the
 * subordinate flag set there.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using SAPbobsCOM;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDDEI : CALLAZA.Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn                                       callaza_i_clsAddOn;

        //Stavy
        private bool                                            callaza_i_bPodriadenaPokladna;

        //Pozn. premenl
        private string                                          callaza_i_sFormName = "CALLAZA_FDDEI";
        /// <summary>
        /// Reused buffer for the localized message text, built before each message box and filled
        /// through its %par1%/%par2% placeholders.
        /// </summary>
        private string                                          callaza_i_sErrMsg = String.Empty;
        /// <summary>
        /// Main register number resolved from the fiscal module's serial number in
        /// CALLAZA_m_LoadForm; stays empty when the add-on has no local register number.
        /// </summary>
        private string                                          callaza_i_sFCisPokl = "";
        /// <summary>
        /// Local register number copied from the add-on at load, kept here so the success message
        /// can still name it after the add-on property has been cleared.
        /// </summary>
        private string                                          callaza_i_sLCisPokl = "";

        //SQL Select
        private string                                          callaza_i_sSelectPodriad = "";
        /// <summary>
        /// Like the subordinate-register query above, this delete template holds a
        /// callaza_parameter placeholder that CALLAZA_m_Deinicializacia replaces with an escaped
        /// register number before running it.
        /// </summary>
        private string                                          callaza_i_sSelectDeletePokl = "";


        //Konstruktor
        public CALLAZA_FDDEI(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, Object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // The add-on is stored first because CALLAZA_p_Bussiness reads through it; the two
            // templates are then taken from the form's SQL source file by index 1 and 2.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            //Prirad hodnoty premennym
            callaza_i_sSelectPodriad = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectDeletePokl = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
        }




        #region "ADD-ON - Properties"

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Delegates to the add-on, so it works only after the constructor has set
        /// callaza_i_clsAddOn.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        #endregion



        #region "CALLAZA - Events"

        //Pred otvorenim formulara
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // Fields and register numbers are filled before the base initialization runs.
            CALLAZA_m_LoadForm();

            //Inicializacia
            base.CALLAZA_m_FormLoadEvent();
        }

        #endregion

        #region "SBO - Events"

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Removal runs only on the after-action pass for item "3", and only when that action
            // succeeded; every other item goes straight to the base handler.
            switch (pVal.ItemUID)
            {
                case "3": if (pVal.ActionSuccess) CALLAZA_m_Deinicializacia();
                    break;
            }

            // The base handler is called for every item, also after removal has closed the form.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        #endregion




        #region "Vlastné - Funkcie"

        //Načitanie formuláru
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // With no local register number in the add-on the whole load is skipped, leaving
                // the fields empty and the subordinate flag false.
                if (CALLAZA_p_AddOn.CALLAZA_p_LCisPokl != "")
                {
                    callaza_i_sLCisPokl = CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                    string sSerCislo = "";
                    Hashtable htParameters = new Hashtable();

                    // The fiscal module object is chosen by the add-on's version flag; both
                    // branches fill and read the same key.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        // Key "7" is seeded with an empty value so the fiscal module call can fill
                        // it; whatever is under that key after the call is taken as the serial
                        // number.
                        htParameters.Add("7", "");
                        // Over a terminal-services session the _TS variant is used, given a path,
                        // the file name "sn_" plus the local register number, a wait interval and
                        // an attempt count from the add-on.
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htParameters);
                        else
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htParameters, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "sn_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());

                        sSerCislo = htParameters["7"].ToString();
                    }
                    else
                    {
                        htParameters.Add("7", "");
                        if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htParameters);
                        else
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htParameters, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "sn_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());

                        sSerCislo = htParameters["7"].ToString();
                    }

                    // Resolves the main register number that owns this serial number.
                    callaza_i_sFCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetMPKL(sSerCislo);

                    // Fields are shown only when the resolved main register equals the add-on's
                    // configured one; on a mismatch the form stays blank and the subordinate flag
                    // stays false, so removal treats the register as a main register.
                    if (callaza_i_sFCisPokl == CALLAZA_p_AddOn.CALLAZA_p_FCisPokl)
                    {
                        // A register is subordinate when its local number differs from its main
                        // number: main 01 with local 01 gives false, main 01 with local 03 gives
                        // true.
                        callaza_i_bPodriadenaPokladna = (callaza_i_sFCisPokl != callaza_i_sLCisPokl);
                        
                        //Zobraz
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESN", sSerCislo);
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EMPKL", callaza_i_sFCisPokl);
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL", callaza_i_sLCisPokl);
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        //Deinicializácia CALLAZA-doplnku (Odstránenie CALLAZA-doplnku)
        private void CALLAZA_m_Deinicializacia()
        {
            try
            {
                //Test na existenciu prevzatých účtovných pokladničných dokladov
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExistujePrevzataP())
                {
                    // Existing taken-over cash documents block removal outright: only message 01
                    // is shown, the form stays open and no record, file or setting is touched.
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                else
                {
                    // Set only after the delete command succeeds; it decides whether the settings
                    // are cleared and the menu is unloaded.
                    bool bMozemSaIt = false;

                    // Starts true, so a subordinate register is deleted without further checks;
                    // only a main register that still has subordinates turns it false.
                    bool bMozemMazat = true;
                    string sSelect;
                    System.Data.DataTable dtPokladne;
                    string sPokladne = "";

                    //Ak nejde o podriadenú pokladňu (premenná sa nastavuje pri načítaní formulára), tak ide o odstránenie hlavnej pokladne.
                    //Hlavnú pokladňu nemožno odstrániť, kým k nej existujú podriadené pokladne
                    if (!callaza_i_bPodriadenaPokladna)
                    {
                        // The subordinate query is keyed by the main register number, with its
                        // quotes doubled by CALLAZA_m_SqlText.
                        sSelect = callaza_i_sSelectPodriad.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_i_sFCisPokl));

                        dtPokladne = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSelect);

                        if (dtPokladne.Rows.Count > 0)
                        {
                            // Any returned row blocks deletion; each row adds its opkl value and,
                            // in brackets, its usrc value to the list shown in message 02.
                            bMozemMazat = false;
                        
                            foreach (DataRow xRow in dtPokladne.Rows)
                            {
                                sPokladne = sPokladne + xRow["opkl"].ToString() + "(" + xRow["usrc"].ToString() + "), ";
                            }
                            // Cuts the trailing ", ": rows 02/u1 and 03/u2 build "02(u1), 03(u2),
                            // ", which becomes "02(u1), 03(u2)". At least one row exists here, so
                            // the string is never shorter than two characters.
                            sPokladne = sPokladne.Substring(0, sPokladne.Length - 2);

                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_02");
                            // Message 02 gets the main register number for %par1% and the
                            // subordinate list plus a line break for %par2%.
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_i_sFCisPokl);
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", sPokladne + "\r\n");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }
                    else
                    {
                        // A subordinate register only triggers this message with its main and
                        // local numbers; bMozemMazat stays true, so the deletion below still runs.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_06");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_i_sFCisPokl);
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", callaza_i_sLCisPokl);
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                    //Ak je všetko OK, potom môžeme vymazať záznam lokálnej pokladne
                    if (bMozemMazat)
                    {
                        // The delete is keyed by the local register number; for a main register
                        // this equals the main number checked above.
                        sSelect = callaza_i_sSelectDeletePokl.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_i_sLCisPokl));

                        //Vymaž záznam lokálnej pokladne
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSelect, out sPokladne))
                        {
                            bMozemMazat = false;
                            // On failure sPokladne no longer holds the register list but the error
                            // text returned by the command, which is appended to message 03 on its
                            // own line.
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_03");
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_i_sLCisPokl);
                            callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n" + sPokladne;
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        else
                        {
                            bMozemSaIt = true;
                        }
                    }

                    // The TypeConnection.CALLAZA file in the add-on's start-up folder is deleted
                    // whatever the delete outcome; any error while deleting it is ignored.
                    if (File.Exists(CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA"))
                    {
                        try
                        {
                            File.Delete(CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA");
                        }
                        catch
                        { }
                    }

                    //Hláška
                    if (bMozemSaIt)
                    {
                        //Nastav položky hodnôt lokálnej pokladne na prázdno
                        CALLAZA_p_AddOn.CALLAZA_p_TypFM = "";
                        // Together with the line above, this clears the add-on's in-memory
                        // register configuration: fiscal module type, connection type, path,
                        // timing values, serial number and both register numbers.
                        CALLAZA_p_AddOn.CALLAZA_p_TypPrip = "";
                        CALLAZA_p_AddOn.CALLAZA_p_PathToEasyComm = "";
                        CALLAZA_p_AddOn.CALLAZA_p_TimeLoop = 0;
                        CALLAZA_p_AddOn.CALLAZA_p_AttemptNumber = 0;

                        CALLAZA_p_AddOn.CALLAZA_p_SerCislo = "";

                        // Clearing these add-on properties does not change the messages below,
                        // which use the local number kept in callaza_i_sLCisPokl.
                        CALLAZA_p_AddOn.CALLAZA_p_FCisPokl = "";
                        CALLAZA_p_AddOn.CALLAZA_p_LCisPokl = "";

                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_04");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_i_sLCisPokl);
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                        // A second message follows. After it the form closes and the extended menu
                        // is unloaded; when the delete was blocked or failed, only the form
                        // closes.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Deinicializacia_05");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                        //Zatvor formulár
                        CALLAZA_p_SboForm.Close();

                        //Odstráň rozšírené menu
                        CALLAZA_p_AddOn.CALLAZA_m_UnLoadCallazaExtendedMenu();
                    }
                    else
                        CALLAZA_p_SboForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }

        }

        //Zdvojenie apostrofov v hodnote vkladanej do SQL
        private static string CALLAZA_m_SqlText(string callaza_a_sValue)
        {
            // Doubles each single quote so the value can sit inside an SQL string literal, e.g.
            // a'b becomes a''b; null is returned unchanged.
            return (callaza_a_sValue == null) ? callaza_a_sValue : callaza_a_sValue.Replace("'", "''");
        }


        #endregion
    }
}
