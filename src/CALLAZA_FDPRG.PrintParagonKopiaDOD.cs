/*
 * Sends a stored register document again through the FM layer and records what happened. The
 * document is chosen by the number in form item CALLAZA_EOPRG. CALLAZA_m_PrintParagonKopiaDOD
 * loads that document's header row through query template callaza_i_sSelectPovPOPRG and checks
 * that the requested mode may process it. In "OB" mode it passes only a short reference string to
 * CALLAZA_m_FM_OB. In any other mode it builds an item table, serial and batch texts, a payment
 * array and a header list for CALLAZA_m_FM_TB. The outcome decides whether the copy counter is
 * stored, the whole header record is rewritten, or the CALLAZA_FDGET form is opened. Along the way
 * it reads and sets form fields shared across the partial class, such as callaza_i_sPokladnik,
 * callaza_i_sLCisPokl, _sPAR, _dtDPAR and callaza_i_htParamGET.
 */
namespace CALLAZA.REGPOKLADNA
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Globalization;

  using CALLAZA;
  using CALLAZA.Base;
  using CALLAZA.Base.Form;
  using CALLAZA.FiskalnyModul;

  /// <summary>
  /// ALT+X - FD_PRIJEM UDAJOV DO POKLADNICE
  /// </summary>
  public partial class CALLAZA_FDPRG : CALLAZA_Form
  {
    #region - CALLAZA_m_PrintParagonKopiaDOD -
    /// <summary>
    /// callaza_a_sMode is compared only with "FM" and "OB". Every value other than "OB" takes the
    /// CALLAZA_m_FM_TB path, and the register check below runs only for "FM". a_bStandard is read
    /// only in "OB" mode, where it chooses between the "C" and "CQ" reference strings. Exceptions
    /// thrown before the try block (a bad document number or a missing header row) reach the
    /// caller. Anything thrown later is handled here by asking the user.
    /// </summary>
    private void CALLAZA_m_PrintParagonKopiaDOD( string callaza_a_sMode, bool a_bStandard)
    {
      string callaza_loc_sSeriesName = "";
      int callaza_loc_iPRGN= 0;
      string callaza_loc_sRAPE;
      string callaza_loc_sRASU;
      decimal callaza_loc_dSumReal;
      decimal callaza_loc_dSumStandard;
      
      // The document number comes from form item CALLAZA_EOPRG, not from a parameter, so the form
      // must already show the document when this method runs.
      string callaza_loc_sOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue( this.CALLAZA_p_SboForm, "CALLAZA_EOPRG").ToString();
      long callaza_loc_lOPRG;
      // NumberStyles.Integer accepts surrounding white space and a leading sign but no separators.
      // An empty or non-numeric value throws here, before any query is built.
      if( !long.TryParse( callaza_loc_sOPRG, NumberStyles.Integer, CultureInfo.InvariantCulture, out callaza_loc_lOPRG)) {
        throw new Exception("Nenašiel sa pôvodný doklad!");
      }
      // The parsed number is written back in canonical form, so only digits (and a possible minus)
      // reach the SQL text. Example: " 0042 " parses to 42 and becomes "42". Every later query and
      // UPDATE uses this cleaned value.
      callaza_loc_sOPRG = callaza_loc_lOPRG.ToString( CultureInfo.InvariantCulture);
      // callaza_parameter1 in the template is replaced by plain text. The template must contain
      // that exact marker, or the query runs without a document filter.
      string callaza_loc_sQuery = callaza_i_sSelectPovPOPRG.Replace("callaza_parameter1", callaza_loc_sOPRG);
      DataTable callaza_loc_dtTable = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable( callaza_loc_sQuery);
      
      // A null table and a table with no rows are treated alike, and both throw the same message
      // as a bad number.
      if( callaza_loc_dtTable == null || callaza_loc_dtTable.Rows.Count == 0) {
        throw new Exception("Nenašiel sa pôvodný doklad!");
      }
      
      // Only the first returned row is used. If the template returns more than one row, the others
      // are ignored.
      DataRow callaza_loc_drRow = callaza_loc_dtTable.Rows[0];

      // The DataTable is released while callaza_loc_drRow is still read below. This relies on the
      // row keeping its values after the release.
      CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable( callaza_loc_dtTable);

      // These four values are read before the mode checks because both checks need them: the
      // register code for "FM" and the UID, number and date for "OB".
      string callaza_loc_sOPKL = callaza_loc_drRow["U_CALLAZA_OPKL"].ToString();   //KOD pokladnice povodneho dokladu
      string callaza_loc_sPRGN = callaza_loc_drRow["U_CALLAZA_PRGN"].ToString();   //Cislo povodneho dokladu
      string callaza_loc_sUIDO = callaza_loc_drRow["U_CALLAZA_UID"].ToString();    //UID povodneho dokladu
      string callaza_loc_sDATO = callaza_loc_drRow["DATE"].ToString();         //Datum povodneho dokladu

      // 30.03.2016 - Overenie zadania cisla dokladu
      if( callaza_a_sMode == "FM" && callaza_loc_sOPKL != CALLAZA_p_AddOn.CALLAZA_p_FCisPokl) {
        // The series number and the other register identifier of the original register are read in
        // two separate single-value queries on [@CALLAZA_POPKL], keyed by the original register
        // code. They are used only to fill the message below.
        string callaza_loc_sDKP = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord( "SELECT U_CALLAZA_DKP FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + callaza_loc_sOPKL);
        string callaza_loc_sSerNr = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord( "SELECT U_CALLAZA_SN FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + callaza_loc_sOPKL);

        // The message is shown with one button (type 1), and nothing is sent or written. The user
        // must repeat the action on the register that created the document.
        CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, "! Pokladničný doklad č. " + callaza_loc_sPRGN +
                                      " bol vytvorený na pokladni č. " + callaza_loc_sOPKL + ",\na preto je potrebné ho zapísať do fiškálneho modulu\n" +
                                      "na pôvodnej pokladni č. " + callaza_loc_sOPKL + ", Sér.Č.: " + callaza_loc_sSerNr +
                                      ", DKP: " + callaza_loc_sDKP + " !", 1, "", "", "");

        // The method leaves without an exception and before the try block, so no table needs
        // releasing and no form item is changed.
        return;
      }

      // 09.06.2016 - Vzvarranie DOD k DOKLADU v pripade je EET a FM je prijeaty iba cislo dlohovaeho DOD bez dalsich uadajov
      if( callaza_a_sMode == "OB" && !CALLAZA_p_Bussiness.m_OpisDokladuEnabled( callaza_loc_sUIDO, callaza_loc_sPRGN, callaza_loc_sDATO, callaza_i_iFM_UIDlength)) {
        // The text comes from the language table under key CALLAZA_m_PrintParagonKopiaDOD_03.
        // m_OpisDokladuEnabled gets the original UID, number and date plus the expected UID
        // length, and a false result stops the "OB" path before any FM call.
        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm( callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaDOD_03"); //:SKU
        // The placeholder %par1% in the stored message becomes a line break, so one stored text
        // can span several lines.
        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
        CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
        return;
      }

      // callaza_i_sLCisPokl is a form field, not a local. It is overwritten with the local
      // register number of the loaded document even when the FM call later fails.
      callaza_i_sLCisPokl = callaza_loc_drRow["U_CALLAZA_LPKL"].ToString();        //Lokalne cislo pokladnice
      string callaza_loc_sSDBA = callaza_loc_drRow["U_CALLAZA_SDBA"].ToString();   //Nazov SAP tabulky
      string callaza_loc_sOPRS = callaza_loc_drRow["U_CALLAZA_OPRS"].ToString();   //Vystavitel POD
      string callaza_loc_sMOD = callaza_loc_drRow["U_CALLAZA_MOD"].ToString();     //Modifikator
      string callaza_loc_sJCD = callaza_loc_drRow["U_CALLAZA_JCD"].ToString();     //Priznak vyuzitia ceny z karty ostat
      string callaza_loc_sOINV = callaza_loc_drRow["U_CALLAZA_OINV"].ToString();   //Docentry povodneho SAP dokladu
      string callaza_loc_sINVN = callaza_loc_drRow["U_CALLAZA_INVN"].ToString();   //Docnum-cislo povodneho SAP dokladu
      string callaza_loc_sSER = callaza_loc_drRow["U_CALLAZA_SER"].ToString();     //Series-cislo vyplat.okruhu
      string callaza_loc_sUser = callaza_loc_drRow["U_CALLAZA_USER"].ToString();   //Pokladnik
      string callaza_loc_sCOPY = callaza_loc_drRow["U_CALLAZA_COPY"].ToString();   //Pocet vytlacenych kopii
      // The stored copy count is raised by one now but written only after a copy is confirmed.
      // Example: COPY "2" becomes "3". callaza_loc_iPRGN is reused here as a counter for this.
      callaza_loc_iPRGN = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ParseInt( callaza_loc_sCOPY);
      callaza_loc_iPRGN++;
      callaza_loc_sCOPY = callaza_loc_iPRGN.ToString();

      // CardCode and CardName come from the SAP table named in U_CALLAZA_SDBA, matched on the
      // stored DocEntry. They go into the header list sent in the non-"OB" path.
      string callaza_loc_sCardCode = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT CardCode FROM " + callaza_loc_sSDBA + " WHERE DocEntry=" + callaza_loc_sOINV);
      string callaza_loc_sCardName = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT CardName FROM " + callaza_loc_sSDBA + " WHERE DocEntry=" + callaza_loc_sOINV);
    
      // In "OB" mode the cashier stored with the original document is kept. In every other mode
      // the current issuer from CALLAZA_m_VratVystavitela is used, and that name is also written
      // into U_CALLAZA_USER after success.
      if( callaza_a_sMode == "OB")
        callaza_i_sPokladnik = callaza_loc_sUser;
      else
        callaza_i_sPokladnik = CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela( true, "");

      // These FM results and the sums below are declared outside the try block so the catch block
      // can read them. They stay 0 in "OB" mode and whenever an exception happens before
      // CALLAZA_m_FM_TB returns, and those zeros are then what CALLAZA_FDGET receives.
      int callaza_loc_iPRGN_FM;
      callaza_loc_iPRGN_FM = 0;

      decimal callaza_loc_dFM_SumKasa = 0;
      decimal callaza_loc_dFM_SumDen = 0;
      decimal callaza_loc_dFM_Back = 0;
      decimal callaza_loc_dFM_RZakl0 = 0;
      decimal callaza_loc_dFM_RZakl1 = 0;
      decimal callaza_loc_dFM_RZakl2 = 0;
      decimal callaza_loc_dFM_RZakl3 = 0;
      decimal callaza_loc_dFM_RZakl4 = 0;
      decimal callaza_loc_dFM_RZakl5 = 0;
      decimal callaza_loc_dFM_RVat1 = 0;
      decimal callaza_loc_dFM_RVat2 = 0;
      decimal callaza_loc_dFM_RVat3 = 0;
      decimal callaza_loc_dFM_RVat4 = 0;
      decimal callaza_loc_dFM_RVat5 = 0;
      decimal callaza_loc_dFM_HVFM = 0;

      // The item table is declared outside the try block so the finally block can release it on
      // every exit from the try.
      DataTable callaza_loc_dtTBLN = null;

      try{
        #region - EET -
        // The culture switch happens before any decimal below is turned into text: the payment
        // array, the Hashtable values and the numbers written into the UPDATE statement all use
        // the current culture's ToString.
        CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();

        // The parameter string always starts with the stored modifier from U_CALLAZA_MOD. Extra
        // ";KEY=VALUE" parts are appended only when CALLAZA_p_IsVerFMeKasa is true.
        string callaza_loc_sParameters = callaza_loc_sMOD;
        // Param 1
        string callaza_loc_sParam1 = "";
        if(CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
          // _sPAR and _dtDPAR are instance fields. They are set from the loaded row here and keep
          // these values after the method returns.
          _sPAR = callaza_loc_drRow["U_CALLAZA_PAR"].ToString();
          _dtDPAR = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL( callaza_loc_drRow["DPAR"].ToString());
          // The EXCEPTION flag is added whenever CALLAZA_p_Vynimka is true, independent of _sPAR.
          string callaza_loc_sINT = (CALLAZA_p_AddOn.CALLAZA_p_Vynimka ? ";EXCEPTION=TRUE" : "");
          string callaza_loc_sPAR = "";
          if(_sPAR == "Y") {
            DateTime callaza_loc_dtIssueDate = _dtDPAR;
            // The offset is the local issue time minus its UTC conversion, and only whole hours
            // are kept. Example: a time two hours ahead of UTC gives a TimeSpan of 2:00, so
            // callaza_loc_iTimeZon is 2.
            DateTime callaza_loc_dtUTC = callaza_loc_dtIssueDate.ToUniversalTime();
            TimeSpan callaza_loc_ts = callaza_loc_dtIssueDate - callaza_loc_dtUTC;
            int callaza_loc_iTimeZon = callaza_loc_ts.Hours;
            // The 'T' in the format string is not a format specifier, so it is copied as a
            // literal. With the offset 2, the suffix reads "+02:00" after the date and time part
            // "yyyy.MM.ddTHH:mm:ss".
            string callaza_loc_sDateTime = callaza_loc_dtIssueDate.ToString( "yyyy.MM.ddTHH:mm:ss") + "+" + callaza_loc_iTimeZon.ToString().PadLeft( 2, '0') + ":00";
            // The issue date is sent only when U_CALLAZA_PAR is exactly "Y". Any other value,
            // including empty, sends no PARAGON part.
            callaza_loc_sPAR = ";PARAGON=TRUE;ISSUEDATE=" + callaza_loc_sDateTime;
          }
          // Example: with CALLAZA_p_Vynimka true and _sPAR "Y", callaza_loc_sParameters ends up as
          // the modifier followed by ";EXCEPTION=TRUE;PARAGON=TRUE;ISSUEDATE=" and the formatted
          // time.
          callaza_loc_sParam1 = callaza_loc_sParam1 + callaza_loc_sINT + callaza_loc_sPAR;
        }

        callaza_loc_sParameters = callaza_loc_sParameters + callaza_loc_sParam1;
        // Param (SpecReg)
        string callaza_loc_sParam2 = CALLAZA_p_AddOn.CALLAZA_p_SpecReg;
        // Deklaracia tabulky pre polozky
        callaza_loc_dtTBLN = new DataTable();
        // Deklaracia zoznamu pre polozky
        ArrayList callaza_loc_alPOKTB = new ArrayList();
        // callaza_loc_sTBTyp and callaza_loc_dFM_Cash_TB are reused by all three line loops.
        // callaza_loc_dFM_Cash_TB is reused again later for the cash amount from the form.
        string callaza_loc_sTBTyp;
        decimal callaza_loc_dFM_Cash_TB;
        #region - Polozky
        // An empty stored amount is replaced by "0" before parsing, so CALLAZA_m_ParseDecimal
        // never gets an empty string here.
        callaza_loc_sRAPE = callaza_loc_drRow["U_CALLAZA_RAPE"].ToString();
        callaza_loc_sRAPE = callaza_loc_sRAPE == "" ? "0" : callaza_loc_sRAPE;

        callaza_loc_dSumReal = CALLAZA_m_ParseDecimal( callaza_loc_sRAPE);

        callaza_loc_sRASU = callaza_loc_drRow["U_CALLAZA_RASU"].ToString();
        callaza_loc_sRASU = callaza_loc_sRASU == "" ? "0" : callaza_loc_sRASU;

        callaza_loc_dSumStandard = CALLAZA_m_ParseDecimal( callaza_loc_sRASU);

        // Ak je to storno, *(-1)
        if( callaza_FDPRG_bStorno) {
          // Negation changes only the sign. The later test that decides whether the extra lines
          // are loaded checks only for non-zero, so it gives the same answer for a cancelled
          // document.
          callaza_loc_dSumReal = callaza_loc_dSumReal * -1;
          callaza_loc_dSumStandard = callaza_loc_dSumStandard * -1;
        }

        // Polozky FM dokladu
        callaza_loc_sQuery = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", callaza_loc_sOPRG);
        // U_CALLAZA_JCD "Y" becomes "1" and any other value becomes "0". The same mapping is used
        // for all three line queries.
        callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter2", callaza_loc_sJCD == "Y" ? "1" : "0");
        // The line table name is built by dropping the first character of the header table name
        // and appending "1". Example: "ODLN" gives "DLN1".
        callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter3", callaza_loc_sSDBA.Substring( 1) + "1");

        // The SpecReg setting is inserted as raw SQL text, so callaza_loc_sParam2 holds this value
        // only until it is reused for the series text further down.
        callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter(SpecReg)", callaza_loc_sParam2);

        if(CALLAZA_p_Bussiness.p_ZALO != "0") {
          // With a non-"0" setting, the placeholder becomes a subquery on OITM that reads the item
          // property column with that number for T11.ItemCode. Example: p_ZALO "5" reads
          // QryGroup5. The template must therefore alias its line table as T11.
          callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter(ZALO)", "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)");
        }
        else {
          // Without the setting, every line gets the literal 'N', so the "zo" column compared
          // below never equals "Y".
          callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter(ZALO)", "'N'");
        }

        // This table is the one handed to CALLAZA_m_FM_TB. The extra and rounding rows below are
        // appended to it, so its final row order is: item lines, then extra lines, then rounding
        // lines.
        callaza_loc_dtTBLN = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable( callaza_loc_sQuery);

        // Opis zaokruhlenia sa zobrazuje aj v B2B sluzbe pri tlaci kopie dokladu
        //Cyklus: Tvorba poloziek FM dokladu - kde sa urcuje, ci to bude polozka "jeden predaj" alebo "storno predaja"
        foreach (DataRow callaza_loc_drLine in callaza_loc_dtTBLN.Rows) {
          // Each line is typed by the sign of its "pk" value. Only when CALLAZA_p_IsVerFMeKasa is
          // true is the "zo" flag checked, reference columns cleared and "pk" made positive.
          callaza_loc_dFM_Cash_TB = CALLAZA_m_ParseDecimal(callaza_loc_drLine["pk"].ToString());
          if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
            if (callaza_loc_dFM_Cash_TB >= 0) {
              // With "zo" set to "Y", the line gets type "ZO" whatever its sign, and both REFID
              // and SPECREG are emptied.
              if(callaza_loc_drLine["zo"].ToString() == "Y") {
                callaza_loc_sTBTyp = "ZO";
                callaza_loc_drLine["REFID"] = "";
                callaza_loc_drLine["SPECREG"] = "";
              }
              else {
                // A non-negative ordinary line becomes "LL" and loses its REFID. Only negative
                // ordinary lines ("LV") keep REFID.
                callaza_loc_sTBTyp = "LL";
                callaza_loc_drLine["REFID"] = "";
              }
            }
            else {
              if(callaza_loc_drLine["zo"].ToString() == "Y") {
                callaza_loc_sTBTyp = "ZO";
                callaza_loc_drLine["REFID"] = "";
                callaza_loc_drLine["SPECREG"] = "";
                // For a negative "ZO" line the unit price is negated, so it turns positive like
                // "pk" below. The cast unboxes the cell directly, so the "jc" column must be of
                // type decimal or an InvalidCastException goes to the catch block.
                callaza_loc_drLine["jc"] = (decimal)callaza_loc_drLine["jc"] * -1;
              }
              else {
                callaza_loc_sTBTyp = "LV";
              }
            }
            // 13.10.2015 - Repair: Kladna hodnota polizky na kase vo faktury a s nou aj celkova suma
            callaza_loc_drLine["pk"] = Math.Abs( callaza_loc_dFM_Cash_TB);
          }
          else {
            // Without CALLAZA_p_IsVerFMeKasa, "pk" keeps its sign and REFID and SPECREG stay as
            // the query returned them. Zero counts as a sale ("LL").
            if (callaza_loc_dFM_Cash_TB >= 0) {
              callaza_loc_sTBTyp = "LL";    //Lacny predaj
            }
            else {
              callaza_loc_sTBTyp = "LV";    //Lacne vratenie
            }
          }
          // Every row of the item table gets a kodfm value, so the column must exist in the query
          // result.
          callaza_loc_drLine["kodfm"] = callaza_loc_sTBTyp;
        }

        // Na dal a nasledujuce riadky neplati datum a cas fiskalizacie, 
        // pretoze FM polozku bude sumarizovat a spravi to vramci nastaveneho casoveho intervalu
        //--------------      ( predaj )

        if (callaza_loc_dSumReal != 0) {
          // The extra lines are loaded only when U_CALLAZA_RAPE is non-zero. An empty or zero
          // value skips the query entirely.
          callaza_loc_sQuery = callaza_i_sSelectPP_R3.Replace("callaza_parameter1", callaza_loc_sOPRG);
          callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter2", callaza_loc_sJCD == "Y" ? "1" : "0");
          DataTable callaza_loc_dtTBLN2 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable( callaza_loc_sQuery);
          //-----
          if( callaza_loc_dtTBLN2.Rows.Count > 0) {
            foreach (DataRow callaza_loc_drLine in callaza_loc_dtTBLN2.Rows) {
              callaza_loc_dFM_Cash_TB = CALLAZA_m_ParseDecimal(callaza_loc_drLine["pk"].ToString());
              if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
                // Here a non-negative value becomes "LO" and a negative one "LZ". Only the
                // negative case clears REFID, and "pk" is then made positive as in the item loop.
                if (callaza_loc_dFM_Cash_TB >= 0) {
                  callaza_loc_sTBTyp = "LO";
                }
                else {
                  callaza_loc_sTBTyp = "LZ";
                  callaza_loc_drLine["REFID"] = "";
                }
                callaza_loc_drLine["pk"] = Math.Abs( callaza_loc_dFM_Cash_TB);
              }
              else
              {
                // Without CALLAZA_p_IsVerFMeKasa, non-negative lines become "LP" and negative ones
                // "LZ", and the sign of "pk" is kept.
                if (callaza_loc_dFM_Cash_TB >= 0) {
                  callaza_loc_sTBTyp = "LP";
                }
                else {
                    callaza_loc_sTBTyp = "LZ";
                }
              }
              // Only seven columns are copied into the new row. Every other column of the item
              // table, such as "zo" or SPECREG, keeps the default of a fresh DataRow.
              DataRow callaza_loc_drNew2 = callaza_loc_dtTBLN.NewRow();
              callaza_loc_drNew2["ln"] = callaza_loc_drLine["ln"];       //Kod meny
              callaza_loc_drNew2["pk"] = callaza_loc_drLine["pk"];       //Castka
              callaza_loc_drNew2["jc"] = callaza_loc_drLine["jc"];      //jednotkova cena
              callaza_loc_drNew2["sdph"] = callaza_loc_drLine["sdph"];    //Sadzba DPH
              callaza_loc_drNew2["text"] = callaza_loc_drLine["text"];    //Text polozky
              callaza_loc_drNew2["REFID"] = callaza_loc_drLine["REFID"];  //Original Refreference
              callaza_loc_drNew2["kodfm"] = callaza_loc_sTBTyp;    //Typ fiskalizacnej polozky
              // The new row is added to callaza_loc_dtTBLN, not to the table being iterated, so
              // the foreach over callaza_loc_dtTBLN2 is not disturbed.
              callaza_loc_dtTBLN.Rows.Add( callaza_loc_drNew2);
              //------          
            }
          }
          //-------
          CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable( callaza_loc_dtTBLN2);
        }

        #endregion ---------- END Polozky FM dokladu -----------

        #region --- Zaokruhlenie ------ Zaokruhlenie ------ Zaokruhlenie ------
        // The rounding lines are always queried, whatever U_CALLAZA_RAPE holds, and they are
        // appended after the extra lines.
        callaza_loc_sQuery = callaza_i_sSelectPP_R2.Replace("callaza_parameter1", callaza_loc_sOPRG);
        callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter2", callaza_loc_sJCD == "Y" ? "1" : "0");
        DataTable callaza_loc_dtTBLN3 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable( callaza_loc_sQuery);
        DataRowCollection callaza_loc_drcTBLN = callaza_loc_dtTBLN3.Rows;
          //-----
          if (callaza_loc_dtTBLN3.Rows.Count > 0) {
            foreach (DataRow callaza_loc_drLine in callaza_loc_drcTBLN) {
              // A line is skipped only when both conditions hold: the block currency is "CZK" and
              // the line text is exactly "Zaokrúhlenie". Any other text or currency is copied.
              if (!(CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku == "CZK" && callaza_loc_drLine["text"].ToString() == "Zaokrúhlenie")) {
                callaza_loc_dFM_Cash_TB = CALLAZA_m_ParseDecimal(callaza_loc_drLine["pk"].ToString());
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
                  if (callaza_loc_dFM_Cash_TB >= 0) {
                    callaza_loc_sTBTyp = "LO";
                  }
                  else {
                    // 10.06.2017
                    if(CALLAZA_p_Bussiness.p_Zaokr5c) {
                      callaza_loc_sTBTyp = "LV";
                    }
                    else {
                      callaza_loc_sTBTyp = "LZ";
                      callaza_loc_drLine["REFID"] = "";
                    }
                  }
                  // As in the loops above, the amount is stored as a positive value, and the
                  // direction is carried only by kodfm.
                  callaza_loc_drLine["pk"] = Math.Abs( callaza_loc_dFM_Cash_TB);
                }
                else {
                  if (callaza_loc_dFM_Cash_TB >= 0) {
                    callaza_loc_sTBTyp = "LP";
                  }
                  else {
                    callaza_loc_sTBTyp = "LZ";
                  }
                }
                
                // The row is built the same way as in the extra-line loop, with the same seven
                // columns, and appended to the item table.
                DataRow callaza_loc_drNew2 = callaza_loc_dtTBLN.NewRow();
                callaza_loc_drNew2["ln"] = callaza_loc_drLine["ln"];        //Kod meny
                callaza_loc_drNew2["pk"] = callaza_loc_drLine["pk"];       //Castka
                callaza_loc_drNew2["jc"] = callaza_loc_drLine["jc"];        //jednotkova cena
                callaza_loc_drNew2["sdph"] = callaza_loc_drLine["sdph"];    //Sadzba DPH
                callaza_loc_drNew2["text"] = callaza_loc_drLine["text"];    //Text polozky
                callaza_loc_drNew2["REFID"] = callaza_loc_drLine["REFID"];  //Original Refreference
                callaza_loc_drNew2["kodfm"] = callaza_loc_sTBTyp;    //Typ fiskalizacnej polozky
                callaza_loc_dtTBLN.Rows.Add( callaza_loc_drNew2);
              }
            }
          }
        //-------
        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable( callaza_loc_dtTBLN3);
        #endregion --- ----------------------------------------------------

        // Keys are line numbers padded to three digits, and values are the serial and batch lines
        // for that document line. The table goes to CALLAZA_m_FM_TB together with the items.
        Hashtable callaza_loc_htSerCisSarze = new Hashtable();
        
        string callaza_loc_sTable1 = "";
        // Only "ODLN" and "ORDN" are mapped, to "15" and "16". Any other table name leaves the
        // code empty, and callaza_parameter1 is then replaced by nothing.
        switch (callaza_loc_sSDBA) {
          case "ODLN":
            callaza_loc_sTable1 = "15"; break;
          case "ORDN":
            callaza_loc_sTable1 = "16"; break;
        }     
        
        callaza_loc_sQuery = callaza_i_sSelectSercisSarze.Replace("callaza_parameter1", callaza_loc_sTable1);
        callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter2", callaza_loc_sOINV);
        DataTable callaza_loc_dtTBLN4 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable( callaza_loc_sQuery);
        if (callaza_loc_dtTBLN4.Rows.Count > 0) {
          string callaza_loc_curCislo_riadku = callaza_loc_dtTBLN4.Rows[0]["ln"].ToString();
          string callaza_loc_riadok = "";
          foreach (DataRow callaza_loc_drLine in callaza_loc_dtTBLN4.Rows) {
            if(callaza_loc_drLine["ln"].ToString() == callaza_loc_curCislo_riadku) {
              callaza_loc_riadok = callaza_loc_riadok + callaza_loc_drLine["co"].ToString() + "|" + callaza_loc_drLine["nr"].ToString() + "|" + callaza_loc_drLine["qy"].ToString() + "\r\n";
            }
            else {
              // The padding is applied only to the finished key before it is stored. Example: "7"
              // becomes "007", while "1234" stays as it is.
              callaza_loc_curCislo_riadku = callaza_loc_curCislo_riadku.PadLeft(3, '0');
              callaza_loc_htSerCisSarze.Add(callaza_loc_curCislo_riadku, callaza_loc_riadok);
              callaza_loc_curCislo_riadku = callaza_loc_drLine["ln"].ToString();
              callaza_loc_riadok = callaza_loc_drLine["co"].ToString() + "|" + callaza_loc_drLine["nr"].ToString() + "|" + callaza_loc_drLine["qy"].ToString() + "\r\n";
            }
          }
          // The last group is never closed inside the loop, so it is stored here once the rows run
          // out.
          callaza_loc_curCislo_riadku = callaza_loc_curCislo_riadku.PadLeft(3, '0');
          callaza_loc_htSerCisSarze.Add(callaza_loc_curCislo_riadku, callaza_loc_riadok);
        }
        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable( callaza_loc_dtTBLN4);

        //3-NAZOV A CISLO SERIE
        ArrayList callaza_loc_alFM_TB = new ArrayList();
        
        string callaza_loc_s1U1 = "";
        // The series name is read from NNM1 by the stored series number. An empty result is
        // replaced by the fixed text "Manuálne".
        callaza_loc_sSeriesName = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord( "SELECT SeriesName FROM NNM1 WHERE Series=" + callaza_loc_sSER);
        if( CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty( callaza_loc_sSeriesName)) {
          callaza_loc_sSeriesName = "Manuálne";
        }
        // callaza_loc_sParam2 is reused here and now holds the series name, a space and the
        // document number. Example: series "Manuálne" and number "123" give "Manuálne 123".
        callaza_loc_sParam2 = callaza_loc_sSeriesName + " " + callaza_loc_sINVN;
        // The list is positional. For "ODLN" or "ORDN" it starts with a field name. For any other
        // table name nothing is added, and the list then starts with the series text.
        switch (callaza_loc_sSDBA) {
          case "ODLN":
            callaza_loc_alFM_TB.Add("U_CALLAZA_TDO");   //Nazov daneho dokladu
            break;
          case "ORDN":
            callaza_loc_alFM_TB.Add("U_CALLAZA_TDOS");   //Nazov daneho dokladu
            break;
        }
        callaza_loc_alFM_TB.Add( callaza_loc_sParam2);  //-Cislo seriove a docnum
        callaza_loc_alFM_TB.Add( callaza_loc_sCardCode);  //-Zakaznik
        callaza_loc_alFM_TB.Add( callaza_loc_sCardName);   //CardName
        callaza_loc_alFM_TB.Add( callaza_i_sPokladnik);  //-Pokladnik
        //Maly tlac / velky tlac
        string callaza_loc_sFSTORNO = callaza_loc_sMOD;
        // Only a receipt copy in "OB" mode gets the "C" or "CQ" prefix. "CQ" is used only when the
        // UID has exactly callaza_i_iFM_UIDlength characters. Otherwise the copy is found by
        // number and date.
        if( callaza_a_sMode == "OB") {
          if( ! a_bStandard) {
            callaza_loc_sFSTORNO = "C;" + callaza_loc_sPRGN + ";" + callaza_loc_sDATO;
          }
          else {
            //Ak je zadane cislo UID dokladu, tak UID je vystavovane pre original
            if( callaza_loc_sUIDO.Trim().Length == callaza_i_iFM_UIDlength) {
              // The UID is trimmed only for the length test. The untrimmed value is what follows
              // "CQ;".
              callaza_loc_sFSTORNO = "CQ;" + callaza_loc_sUIDO;
            }
            else {
              callaza_loc_sFSTORNO = "C;" + callaza_loc_sPRGN + ";" + callaza_loc_sDATO;
            }
          }
        }

        #endregion - EET -

        #region - Zoznam poloziek -

        #region - Platby -

        // Cash and card amounts are taken from the form items CALLAZA_ECASH and CALLAZA_ECARD, not
        // from the stored row. They are converted by CALLAZA_m_ConvertNumberSapToSql before
        // parsing.
        callaza_loc_dFM_Cash_TB = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue( this.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
        decimal callaza_loc_dFM_BackCash_TB = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue( this.CALLAZA_p_SboForm, "CALLAZA_ECARD").ToString()));
        decimal callaza_loc_dFM_PLA4 = CALLAZA_m_ParseDecimal( callaza_loc_drRow["U_CALLAZA_PLA4"].ToString());
        decimal callaza_loc_dFM_PLA5 = CALLAZA_m_ParseDecimal( callaza_loc_drRow["U_CALLAZA_PLA5"].ToString());
        decimal callaza_loc_dFM_PLA6 = CALLAZA_m_ParseDecimal( callaza_loc_drRow["U_CALLAZA_PLA6"].ToString());
        // Polozky, ktore idu do struktury
        string[] callaza_loc_asPoTB = new string[6];
        // The six slots are positional for CALLAZA_m_FM_TB. Slot 2 is always "0", and slots 3 to 5
        // hold payment types 4 to 6 from the stored row.
        callaza_loc_asPoTB[0] = callaza_loc_dFM_Cash_TB.ToString();
        callaza_loc_asPoTB[1] = callaza_loc_dFM_BackCash_TB.ToString();
        callaza_loc_asPoTB[2] = "0";
        callaza_loc_asPoTB[3] = callaza_loc_dFM_PLA4.ToString();
        callaza_loc_asPoTB[4] = callaza_loc_dFM_PLA5.ToString();
        callaza_loc_asPoTB[5] = callaza_loc_dFM_PLA6.ToString();

        #endregion - Platby -

        #region - OPIS -

        // OPIS
        if(CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
          // Four empty entries keep the footer in a fixed position after the header entries. With
          // "ODLN" or "ORDN" the list then holds ten entries, and without CALLAZA_p_IsVerFMeKasa
          // it holds five.
          string callaza_loc_sOpis = "";
          callaza_loc_alFM_TB.Add( "");
          callaza_loc_alFM_TB.Add( "");
          callaza_loc_alFM_TB.Add( "");
          callaza_loc_alFM_TB.Add( "");

          // Patka
          callaza_loc_sOpis = CALLAZA_p_AddOn.CALLAZA_p_Pata;

          callaza_loc_alFM_TB.Add( callaza_loc_sOpis);   // Opis
        }

        #endregion - OPIS -

        #endregion - Zoznam poloziek -

        // The header text is built from the mode, the original register code and the positional
        // list. It is appended to an empty string, so it is exactly what CALLAZA_m_PrepareU1U9
        // returns.
        callaza_loc_s1U1 += CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9( callaza_a_sMode, callaza_loc_sOPKL, callaza_loc_alFM_TB);

        // Parametre pre fiskalizaciu
        string callaza_loc_sFM_Err = "";
        string callaza_loc_sFM_Zauc = "";
        decimal callaza_loc_dFM_SumPar = 0;
        decimal callaza_loc_dFM_SumZakl0Par = 0;
        decimal callaza_loc_dFM_SumZakl1Par = 0;
        decimal callaza_loc_dFM_SumZakl2Par = 0;
        decimal callaza_loc_dFM_SumZakl3Par = 0;
        decimal callaza_loc_dFM_SumZakl4Par = 0;
        decimal callaza_loc_dFM_SumZakl5Par = 0;
        decimal callaza_loc_dFM_SumDan1Par = 0;
        decimal callaza_loc_dFM_SumDan2Par = 0;
        decimal callaza_loc_dFM_SumDan3Par = 0;
        decimal callaza_loc_dFM_SumDan4Par = 0;
        decimal callaza_loc_dFM_SumDan5Par = 0;


        // The Hashtable carries results back from the FM call. The code below reads a key only if
        // it was added before the call or is filled by the call.
        Hashtable callaza_loc_htRet = new Hashtable();

        if( callaza_a_sMode == "OB") {
          // In "OB" mode only FM_Err is expected back. The item table, serial texts, payments and
          // header text built above are not passed, only the mode and callaza_loc_sFSTORNO.
          callaza_loc_htRet.Add("FM_Err", "");

          CALLAZA_p_Bussiness.CALLAZA_m_FM_OB( callaza_a_sMode, callaza_loc_sFSTORNO, ref callaza_loc_htRet);
          callaza_loc_sFM_Err = callaza_loc_htRet["FM_Err"].ToString();
          // "1" is set without looking at the result, so the error evaluation below always gets
          // true for its second argument in "OB" mode.
          callaza_loc_sFM_Zauc = "1";
        }
        else
        {
          // Every key read back below has to exist with the right boxed type, or the casts throw.
          // The FM_SumZakl*Par keys are not added here, so CALLAZA_m_FM_TB has to supply them.
          callaza_loc_htRet.Add("FM_Err", "");
          callaza_loc_htRet.Add("FM_UID", "");
          callaza_loc_htRet.Add("FM_Zauc", "");
          callaza_loc_htRet.Add("FM_SumPar", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDan1Par", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDan2Par", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDan3Par", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDan4Par", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDan5Par", (decimal)0);
          callaza_loc_htRet.Add("FM_SumDen", (decimal)0);
          callaza_loc_htRet.Add("FM_SumKasa", (decimal)0);
          callaza_loc_htRet.Add("FM_PRGN", 0);
          callaza_loc_htRet.Add("FM_Back", (decimal)0);

          // The call gets the built item table, serial texts, payment slots, parameter string,
          // price flag and header text, plus an empty ArrayList, false and an empty string.
          CALLAZA_p_Bussiness.CALLAZA_m_FM_TB( callaza_a_sMode, callaza_loc_alPOKTB, callaza_loc_dtTBLN, 
                                       callaza_loc_htSerCisSarze, callaza_loc_asPoTB, callaza_loc_sParameters, 
                                       callaza_loc_sJCD, callaza_loc_s1U1, ref callaza_loc_htRet,false, "");

          callaza_loc_sFM_Err = callaza_loc_htRet["FM_Err"].ToString();
          // The UID returned by the FM call replaces the original UID. From here on, the UPDATE
          // and the CALLAZA_FDGET payload both use the new value.
          callaza_loc_sUIDO = callaza_loc_htRet["FM_UID"].ToString();
          callaza_loc_sFM_Zauc = callaza_loc_htRet["FM_Zauc"].ToString();
          callaza_loc_dFM_SumPar = (decimal)callaza_loc_htRet["FM_SumPar"];
          callaza_loc_dFM_SumZakl0Par = (decimal)callaza_loc_htRet["FM_SumZakl0Par"];
          callaza_loc_dFM_SumZakl1Par = (decimal)callaza_loc_htRet["FM_SumZakl1Par"];
          callaza_loc_dFM_SumZakl2Par = (decimal)callaza_loc_htRet["FM_SumZakl2Par"];
          callaza_loc_dFM_SumZakl3Par = (decimal)callaza_loc_htRet["FM_SumZakl3Par"];
          callaza_loc_dFM_SumZakl4Par = (decimal)callaza_loc_htRet["FM_SumZakl4Par"];
          callaza_loc_dFM_SumZakl5Par = (decimal)callaza_loc_htRet["FM_SumZakl5Par"];
          callaza_loc_dFM_SumDan1Par = (decimal)callaza_loc_htRet["FM_SumDan1Par"];
          callaza_loc_dFM_SumDan2Par = (decimal)callaza_loc_htRet["FM_SumDan2Par"];
          callaza_loc_dFM_SumDan3Par = (decimal)callaza_loc_htRet["FM_SumDan3Par"];
          callaza_loc_dFM_SumDan4Par = (decimal)callaza_loc_htRet["FM_SumDan4Par"];
          callaza_loc_dFM_SumDan5Par = (decimal)callaza_loc_htRet["FM_SumDan5Par"];
          callaza_loc_dFM_SumDen = (decimal)callaza_loc_htRet["FM_SumDen"];
          callaza_loc_dFM_SumKasa = (decimal)callaza_loc_htRet["FM_SumKasa"];
          callaza_loc_dFM_Back = (decimal)callaza_loc_htRet["FM_Back"];
          // FM_PRGN was seeded as a boxed int, so it is unboxed as Int32. A different boxed type
          // placed there by the call would throw here.
          callaza_loc_iPRGN_FM = (Int32)callaza_loc_htRet["FM_PRGN"];
        }

        // Both texts come from the language table under keys _01 and _02 and are passed to the
        // error evaluation, which picks between them.
        string callaza_loc_sErrMsg1 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm( callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaDOD_01");
        string callaza_loc_sErrMsg2 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm( callaza_i_sFormName, "CALLAZA_m_PrintParagonKopiaDOD_02");

        // The evaluation returns a string code. Only "0" and "1" lead to the success branch, and
        // every other value, including an empty one, leads to the failure branch.
        string callaza_loc_sVyhChybFM = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM( callaza_loc_sFM_Err, callaza_loc_sFM_Zauc == "1", callaza_loc_sErrMsg1, callaza_loc_sErrMsg2);

        if( callaza_loc_sVyhChybFM == "0" || callaza_loc_sVyhChybFM == "1") {
          #region - Uspesne odoslanie dat do FM -

          if( callaza_a_sMode == "OB") {
            // In "OB" mode success only stores the copy counter raised earlier and shows it in
            // form item CALLAZA_ECOPY. Example: a stored COPY of "2" is written as 3.
            callaza_loc_sQuery = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + callaza_loc_sCOPY + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sOPRG;
            // An open direct SqlConnection is used when one exists. Otherwise the command goes
            // through CALLAZA_m_ExecSQLCommand. The same choice is repeated before every UPDATE in
            // this method.
            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null) {
                CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sQuery);
            } else {
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sQuery);
            }
            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue( CALLAZA_p_FormUID, "CALLAZA_ECOPY", callaza_loc_sCOPY);
          }
          else {
            //Potrebne pracovat s navratenymi sumami, nakolko do DOD1 sa nemusi a ani by nemuselo zapisat to, co 
            //     si uzivatel misel, ze zapise
            Hashtable callaza_loc_htSums = new Hashtable();
            // The keys use the local variable names as strings.
            // CALLAZA_m_VyhodnotenieNavratenychSumFM must look them up by exactly these names.
            callaza_loc_htSums.Add("callaza_loc_dFM_SumPar", callaza_loc_dFM_SumPar);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl0Par", callaza_loc_dFM_SumZakl0Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl1Par", callaza_loc_dFM_SumZakl1Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl2Par", callaza_loc_dFM_SumZakl2Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl3Par", callaza_loc_dFM_SumZakl3Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl4Par", callaza_loc_dFM_SumZakl4Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumZakl5Par", callaza_loc_dFM_SumZakl5Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumDan1Par", callaza_loc_dFM_SumDan1Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumDan2Par", callaza_loc_dFM_SumDan2Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumDan3Par", callaza_loc_dFM_SumDan3Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumDan4Par", callaza_loc_dFM_SumDan4Par);
            callaza_loc_htSums.Add("callaza_loc_dFM_SumDan5Par", callaza_loc_dFM_SumDan5Par);
            // The result keys are seeded with a decimal 0 so they exist before the call. A key the
            // call leaves untouched still reads back as 0.
            callaza_loc_htSums.Add("rzakl0", (decimal)0);
            callaza_loc_htSums.Add("rzakl1", (decimal)0);
            callaza_loc_htSums.Add("rzakl2", (decimal)0);
            callaza_loc_htSums.Add("rzakl3", (decimal)0);
            callaza_loc_htSums.Add("rzakl4", (decimal)0);
            callaza_loc_htSums.Add("rzakl5", (decimal)0);
            callaza_loc_htSums.Add("rvat", (decimal)0);
            callaza_loc_htSums.Add("rvat2", (decimal)0);
            callaza_loc_htSums.Add("rvat3", (decimal)0);
            callaza_loc_htSums.Add("rvat4", (decimal)0);
            callaza_loc_htSums.Add("rvat5", (decimal)0);
            callaza_loc_htSums.Add("hvfm", (decimal)0);
            // The call receives "PK_DOD", the cleaned document number and the Hashtable by
            // reference, with null for its last two arguments.
            CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM( "PK_DOD", callaza_loc_sOPRG, ref callaza_loc_htSums, null, null);
            // Values are read back through ToString and CALLAZA_m_ParseDecimal instead of a cast,
            // so the call may store any value whose text parses as a number.
            callaza_loc_dFM_RZakl0 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl0"].ToString());
            callaza_loc_dFM_RZakl1 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl1"].ToString());
            callaza_loc_dFM_RZakl2 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl2"].ToString());
            callaza_loc_dFM_RZakl3 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl3"].ToString());
            callaza_loc_dFM_RZakl4 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl4"].ToString());
            callaza_loc_dFM_RZakl5 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rzakl5"].ToString());
            callaza_loc_dFM_RVat1 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rvat"].ToString());
            callaza_loc_dFM_RVat2 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rvat2"].ToString());
            callaza_loc_dFM_RVat3 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rvat3"].ToString());
            callaza_loc_dFM_RVat4 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rvat4"].ToString());
            callaza_loc_dFM_RVat5 = CALLAZA_m_ParseDecimal(callaza_loc_htSums["rvat5"].ToString());
            callaza_loc_dFM_HVFM = CALLAZA_m_ParseDecimal(callaza_loc_htSums["hvfm"].ToString());

            // The status columns are set to 'U' and the document number is replaced by the one the
            // FM call returned. Everything else is appended to this same statement.
            callaza_loc_sQuery = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U',U_CALLAZA_PRGN=" + callaza_loc_iPRGN_FM.ToString();
            
            // 13.11.2015 - povodne sa zapisovalo do @DOD1 meno psokladnika z @DOD, ale potom sa to manualne menilu tak
            //              sa zapisuje meno pokladnika priamo zo zobrazenia
            callaza_loc_sQuery = callaza_loc_sQuery + ",U_CALLAZA_USER=N'" + (callaza_i_sPokladnik ?? "").Replace("'", "''") + "'";

            // Date, time and seconds come from helper methods and are taken at the moment of
            // writing. The decimals are written with ToString, relying on the culture set at the
            // start of the try block.
            callaza_loc_sQuery = callaza_loc_sQuery +   ",U_CALLAZA_DATE='" + CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL( false) + "'" +
                                            ",U_CALLAZA_TIME=" + CALLAZA_p_Bussiness.CALLAZA_m_GetTime( false) +
                                            ",U_CALLAZA_SEC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() +
                                            ",U_CALLAZA_SDEN=" + callaza_loc_dFM_SumDen.ToString() + ",U_CALLAZA_SKAS=" + callaza_loc_dFM_SumKasa.ToString() +
                                            ",U_CALLAZA_RZAKL0=" + callaza_loc_dFM_RZakl0.ToString() + ",U_CALLAZA_RZAKL1=" + callaza_loc_dFM_RZakl1.ToString() +
                                            ",U_CALLAZA_RZAKL2=" + callaza_loc_dFM_RZakl2.ToString() + ",U_CALLAZA_RZAKL3=" + callaza_loc_dFM_RZakl3.ToString() +
                                            ",U_CALLAZA_RZAKL4=" + callaza_loc_dFM_RZakl4.ToString() + ",U_CALLAZA_RZAKL5=" + callaza_loc_dFM_RZakl5.ToString() +
                                            ",U_CALLAZA_RVAT=" + callaza_loc_dFM_RVat1.ToString() + ",U_CALLAZA_RVAT2=" + callaza_loc_dFM_RVat2.ToString() +
                                            ",U_CALLAZA_RVAT3=" + callaza_loc_dFM_RVat3.ToString() + ",U_CALLAZA_RVAT4=" + callaza_loc_dFM_RVat4.ToString() +
                                            ",U_CALLAZA_RVAT5=" + callaza_loc_dFM_RVat5.ToString() + ",U_CALLAZA_HVFM=" + callaza_loc_dFM_HVFM.ToString() +
                                            ",U_CALLAZA_UID=N'" + (callaza_loc_sUIDO ?? "").Replace("'", "''") + "'" + 
                                            ",U_CALLAZA_BACKFM=" + callaza_loc_dFM_Back.ToString() + 
                                            " WHERE U_CALLAZA_OPRG=" + callaza_loc_sOPRG;

            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null) {
                CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sQuery);
            } else {
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sQuery);
            }
            // CALLAZA_m_CloseODLNORDN runs only after the header UPDATE has been executed, and it
            // gets the SAP table name and DocEntry of the original document.
            CALLAZA_m_CloseODLNORDN( callaza_loc_sSDBA, callaza_loc_sOINV);
          }

          #endregion ---------- END Uspesne odoslanie dat do FM -----------
        }
        else {
          #region - Neuspesne odoslanie dat do FM -

          // Uzivatelska vetva
          if( callaza_a_sMode == "OB") {

            // In "OB" mode a failed send does not open the entry form. The user decides whether
            // the copy counter is stored anyway.
            int callaza_loc_iChoice;

            if(CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
              // With CALLAZA_p_IsVerFMeKasa the question is shown without the error text.
              // Otherwise the error text from the FM call is put into the question.
              callaza_loc_iChoice = CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, "Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "");
            }
            else {
              callaza_loc_iChoice = CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, "Vyskytla sa chyba pri komunikácii s fiškálnym modulom (" + callaza_loc_sFM_Err +
                                                "). Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "");
            }

            // A result of 1 is the first button, "&Áno". Only then is the raised counter written,
            // exactly as in the success branch. Any other answer leaves the stored counter
            // unchanged.
            if( callaza_loc_iChoice == 1) {
              callaza_loc_sQuery = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + callaza_loc_sCOPY + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sOPRG;
              if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null) {
                  CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sQuery);
              } else {
                  CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sQuery);
              }
              CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue( CALLAZA_p_FormUID, "CALLAZA_ECOPY", callaza_loc_sCOPY);
            }
          }
          else {
            // Despite its name, this flag is true when the user's answer or
            // CALLAZA_m_DisplayLastRecordFM returns 1, and that is what opens CALLAZA_FDGET.
            bool callaza_loc_bChyby = false;

            if(CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa) {
              callaza_loc_bChyby = CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, "Bola kópia dokladu vytlačená správne?", 2, "&Áno", "&Nie", "") == 1;
            }
            else {
              // Without CALLAZA_p_IsVerFMeKasa, CALLAZA_m_DisplayLastRecordFM is called with "FM"
              // and the error text, and its return value replaces the yes/no question.
              callaza_loc_bChyby = CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM( this, "FM", callaza_loc_sFM_Err) == 1;
            }
            
            if( callaza_loc_bChyby) {
              // callaza_i_htParamGET is a form field and Hashtable.Add throws on duplicate keys.
              // It must be cleared before the payload is filled, or a second opening in the same
              // form would fail.
              callaza_i_htParamGET.Clear();

              // Standardny rezim

              callaza_i_htParamGET.Add("KEY", "PKD");
              // The form, SAP table and DocEntry identify the original document for CALLAZA_FDGET.
              callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
              callaza_i_htParamGET.Add("TABLE", callaza_loc_sSDBA);
              callaza_i_htParamGET.Add("DOCENTRY", callaza_loc_sOINV);

              // The CALLAZA_EP* keys hold the values stored with the original document, parsed to
              // int or decimal, together with the change amount and UID from the FM call. The
              // EP508 key without a suffix is separate from EP508Z and EP508D.
              callaza_i_htParamGET.Add("CALLAZA_EP501", CALLAZA_m_ParseInt(callaza_loc_drRow["U_CALLAZA_PRGN"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_SUMC"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL0"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL1"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL2"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL3"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL4"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL5"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT1"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT2"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT3"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT4"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT5"].ToString()));
              callaza_i_htParamGET.Add("CALLAZA_EP508", callaza_loc_dFM_Back);
              callaza_i_htParamGET.Add("CALLAZA_EP509", callaza_loc_sUIDO);

              // The same stored sums are added a second time under their column names. The day and
              // register totals are added as strings, not decimals.
              callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_SUMC"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL0"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL1"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL2"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL3"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL4"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL5"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT1"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT2"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT3"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT4"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT5"].ToString()));
              callaza_i_htParamGET.Add("U_CALLAZA_OPRG", callaza_loc_sOPRG);
              callaza_i_htParamGET.Add("U_CALLAZA_SDEN", callaza_loc_dFM_SumDen.ToString());
              callaza_i_htParamGET.Add("U_CALLAZA_SKAS", callaza_loc_dFM_SumKasa.ToString());
              callaza_i_htParamGET.Add("U_CALLAZA_USER", callaza_i_sPokladnik);

              // These three form fields are set just before the form is created, so CALLAZA_FDGET
              // is opened with activated true and selected and canceled false.
              callaza_i_bActivatedGET = true;
              callaza_i_bSelectedGET = false;
              callaza_i_bCanceledGET = false;
              // The third argument is true and this form is passed as the owner. The payload must
              // be complete before this call.
              CALLAZA_p_AddOn.CALLAZA_m_CreateForm( "CALLAZA_FDGET", this, true);
            }
          }
          #endregion ---------- END Neuspesne odoslanie dat do FM ---------
        }

        // In "FM" mode the form is refreshed. Item 8 is shown only while CALLAZA_CZAUC is "N", and
        // items 5 and 5A take the opposite state.
        if( callaza_a_sMode == "FM") {
          // The data supply is refreshed before the items, so the item values reflect what was
          // just written. This block runs only when the try block completes, not after an
          // exception.
          this.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
          this.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues( 0);
          // Any value other than "N", including an empty one, counts as closed and hides item 8.
          bool callaza_loc_bCloseRozhlas = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue( this.CALLAZA_p_SboForm, "CALLAZA_CZAUC").ToString() != "N";
          this.CALLAZA_p_SboForm.Items.Item("8").Visible = !callaza_loc_bCloseRozhlas;
          this.CALLAZA_p_SboForm.Items.Item("5").Visible = !this.CALLAZA_p_SboForm.Items.Item("8").Visible;
          this.CALLAZA_p_SboForm.Items.Item("5A").Visible = this.CALLAZA_p_SboForm.Items.Item("5").Visible;
        }
      }
      catch(Exception callaza_loc_e) {
        // In "OB" mode an exception leads to the same yes/no question as a failed send, with the
        // exception message appended.
        if( callaza_a_sMode == "OB") {
          string callaza_loc_sMsg;

          // The prefix is added only when the message does not already contain it. Example:
          // "Timeout" becomes "Vyskytla sa chyba: Timeout", while a message already holding the
          // phrase is shown unchanged.
          if(callaza_loc_e.Message.IndexOf("Vyskytla sa chyba") == -1) {
            callaza_loc_sMsg = "Vyskytla sa chyba: " + callaza_loc_e.Message;
          }
          else {
            callaza_loc_sMsg = callaza_loc_e.Message;
          }

          if( CALLAZA_p_AddOn.CALLAZA_m_MessageBox( callaza_i_sFormName, "Bola kópia dokladu vytlačená správne? " + callaza_loc_sMsg, 2, "&Áno", "&Nie", "") == 1) {
            // callaza_loc_sCOPY and callaza_loc_sOPRG are both set before the try block, so this
            // UPDATE has them even when the exception came from the first query inside it.
            callaza_loc_sQuery = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_COPY=" + callaza_loc_sCOPY + " WHERE U_CALLAZA_OPRG=" + callaza_loc_sOPRG;
            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null) {
                CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_loc_sQuery);
            } else {
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_loc_sQuery);
            }
            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue( CALLAZA_p_FormUID, "CALLAZA_ECOPY", callaza_loc_sCOPY);
          }
        }
        else {
          #region - Ulozenie posledneho zaznamu -

          string callaza_loc_sMsg;

          // The same prefix rule as in the "OB" branch is applied before the message goes to
          // CALLAZA_m_DisplayLastRecordFM.
          if(callaza_loc_e.Message.IndexOf("Vyskytla sa chyba") == -1) {
            callaza_loc_sMsg = "Vyskytla sa chyba: " + callaza_loc_e.Message;
          }
          else {
            callaza_loc_sMsg = callaza_loc_e.Message;
          }
          
          // Here the display is called with "FMEX" instead of "FM". A return of 1 opens
          // CALLAZA_FDGET with the same payload as the failure branch.
          if( CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM( this, "FMEX", callaza_loc_sMsg) == 1) {
            // Clearing is needed for the same reason as in the failure branch, because
            // callaza_i_htParamGET is shared and Add rejects duplicate keys.
            callaza_i_htParamGET.Clear();

            // Standardny rezim
            callaza_i_htParamGET.Add("KEY", "PKD");

            callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
            callaza_i_htParamGET.Add("TABLE", callaza_loc_sSDBA);
            callaza_i_htParamGET.Add("DOCENTRY", callaza_loc_sOINV);

            // Values read from the stored row are unaffected by the exception, since the row was
            // loaded before the try block.
            callaza_i_htParamGET.Add("CALLAZA_EP501", CALLAZA_m_ParseInt(callaza_loc_drRow["U_CALLAZA_PRGN"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_SUMC"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL0"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL1"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL2"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL3"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL4"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL5"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT1"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT2"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT3"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT4"].ToString()));
            callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT5"].ToString()));
            // If the exception happened before CALLAZA_m_FM_TB returned, the change amount and the
            // day and register totals are still 0, and the UID is still the original one.
            callaza_i_htParamGET.Add("CALLAZA_EP508", callaza_loc_dFM_Back);
            callaza_i_htParamGET.Add("CALLAZA_EP509", callaza_loc_sUIDO);

            callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_SUMC"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL0"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL1"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL2"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL3"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL4"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_ZAKL5"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT1"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT2"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT3"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT4"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(callaza_loc_drRow["U_CALLAZA_VAT5"].ToString()));
            callaza_i_htParamGET.Add("U_CALLAZA_OPRG", callaza_loc_sOPRG);
            callaza_i_htParamGET.Add("U_CALLAZA_SDEN", callaza_loc_dFM_SumDen.ToString());
            callaza_i_htParamGET.Add("U_CALLAZA_SKAS", callaza_loc_dFM_SumKasa.ToString());
            callaza_i_htParamGET.Add("U_CALLAZA_USER", callaza_i_sPokladnik);

            // These flags are set just before the form is created, exactly as in the failure
            // branch.
            callaza_i_bActivatedGET = true;
            callaza_i_bSelectedGET = false;
            callaza_i_bCanceledGET = false;
            CALLAZA_p_AddOn.CALLAZA_m_CreateForm( "CALLAZA_FDGET", this, true);
          }
          #endregion
        }
      }
      finally {
        // The main item table is released here on every exit from the try block, whether the send
        // succeeded, failed or threw.
        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable( callaza_loc_dtTBLN);
      }
    }
    #endregion
  }
}
