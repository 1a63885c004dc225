/*
 * Posts the payment of a cash-register delivery or return as one journal entry through the SAP
 * Business One DI API, then reads that entry back to fill per-rate totals for the fiscal receipt.
 * The source document supplies only its branch. Debit lines come from the cash and card amounts
 * held on the add-on object, and credit lines come from rows of a query keyed on callaza_a_sMaxId.
 * After Add succeeds, the saved header is patched with SQL and a second query over the new entry
 * yields bases and VAT per configured rate. These results go both to the out hashtable and to the
 * register's HD store, and the COM objects are released in the outer finally.
 */
namespace CALLAZA.REGPOKLADNA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using SAPbobsCOM;
    using SAPbouiCOM;
    using FiskalnyModul;
    using FiskalnyModul.FiskalnyRegistrator.FiskalnePamati;
    using CALLAZA.Base.Misc;
    using CALLAZA.Base.Form;
    using System.Drawing.Drawing2D;

    public partial class CALLAZA_SAPFORM : CALLAZA_Form
    {
        /// <summary>
        /// Posts one journal entry for the delivery (ODLN) or return (ORDN) given by
        /// callaza_a_sDocEntry. It debits the cash and card accounts, credits the revenue and VAT
        /// lines and any rounding gap, then stores the per-rate bases and VAT for the receipt. It
        /// returns the new entry key, or an empty string.
        /// </summary>
        private string CALLAZA_m_ZauctujPlatbuDodavkyUZ(string callaza_a_sFormTypeEx, string callaza_a_sDocEntry, string callaza_a_sMaxId, string callaza_a_sTable, out Hashtable callaza_a_htReturnValues)
        {
            // Stays empty unless the journal entry is added. A document key that matches nothing,
            // or a failed Add, therefore returns "" with an empty hashtable.
            string sRetVal = "";
            callaza_a_htReturnValues = new Hashtable();
            
            // Holds either the delivery or the return object. It is declared null outside the try
            // so that the finally block can release whichever one was created.
            Documents oOP = null;
            JournalEntries oJE = null;

            try
            {
                // Only "ODLN" and "ORDN" select a business object. Permission is checked before
                // GetBusinessObject, and a missing right throws, which the outer catch passes on
                // to the caller.
                if (callaza_a_sTable == "ODLN")
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oDeliveryNotes", false)) oOP = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes);
                    else throw new Exception("Nemáte oprávnenie na objekt Dodávka.\r\nZaúčtovanie dodávky sa nepodarilo.");
                }
                else if (callaza_a_sTable == "ORDN")
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oReturns", false)) oOP = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oReturns);
                    else throw new Exception("Nemáte oprávnenie na objekt Vrátené dodávky.\r\nZaúčtovanie vrátenej dodávky sa nepodarilo.");
                }

                // The document entry string is parsed to an int key. When no document matches,
                // nothing is posted and the method falls through to return "".
                if (oOP.GetByKey(CALLAZA_m_ParseInt(callaza_a_sDocEntry)))
                {
                    // Every line of the entry gets this branch as its BPLID, so the entry is
                    // posted to the same branch as the source document.
                    int iBPL_ID = oOP.BPL_IDAssignedToInvoice;

                    if (CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oJournalEntries", false)) oJE = (JournalEntries)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oJournalEntries);
                    else throw new Exception("Nemáte oprávnenie na objekt Účtovný zápis.\r\nZaúčtovanie dodávky - vrátenej dodávky sa nepodarilo.");
                    
                    // The total due is read from the HD store for this register and form type. It
                    // sets the debit side, not the tendered cash.
                    decimal dCelkSum = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu);
                    int iRadka = -1;
                    // The value is 1 for deliveries and -1 for returns. It multiplies the debits,
                    // the tendered total in the gap check and every HD value, so a return with
                    // 12.00 due debits -12.00.
                    int iZnamienko = callaza_a_sTable == "ODLN" ? 1 : -1;

                    // Reference takes the invoice document number. Reference2 takes the register
                    // number with a prefix that differs between a delivery and a return.
                    string sReferencia1 = CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt;
                    string sReferencia2 = callaza_a_sTable == "ODLN" ? "PLD:" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl : "PLDS:" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                    // Holds the account code of the last debit line written, and every credit line
                    // uses it as its ContraAccount. If both cash and card are used, the card
                    // account ends up here because its block runs second; if neither is used, it
                    // stays "".
                    string sLineMemo = "";

                    // The dates are read once and copied to the other header dates and to each
                    // line, so the header and all lines share one timestamp.
                    oJE.ReferenceDate = DateTime.Now;
                    oJE.TaxDate = oJE.ReferenceDate;
                    oJE.VatDate = oJE.ReferenceDate;
                    oJE.DueDate = oJE.ReferenceDate;
                    oJE.Memo = (callaza_a_sTable == "ODLN" ? "Došlá platba - " : "(Storno) - ") + oOP.CardCode;
                    oJE.Reference = sReferencia1;
                    oJE.Reference2 = sReferencia2;

                    // The cash line debits the whole due total when no card amount was entered,
                    // and otherwise the due total minus the card amount. For example, due 50.00
                    // with card 20.00 debits 30.00, whatever cash amount was actually tendered.
                    if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash != 0)
                    {
                        sLineMemo = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;

                        iRadka++;
                        if (iRadka > 0) oJE.Lines.Add();
                        oJE.Lines.SetCurrentLine(iRadka);
                        oJE.Lines.BPLID = iBPL_ID;
                        oJE.Lines.AccountCode = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                        oJE.Lines.ContraAccount = "";
                        oJE.Lines.Credit = 0;
                        if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard == 0) oJE.Lines.Debit = (double)(iZnamienko * dCelkSum);
                        else oJE.Lines.Debit = (double)(iZnamienko * (dCelkSum - CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard));
                        oJE.Lines.ShortName = oJE.Lines.AccountCode;
                        oJE.Lines.DueDate = oJE.DueDate;
                        oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                        oJE.Lines.TaxDate = oJE.TaxDate;
                        oJE.Lines.VatDate = oJE.VatDate;
                    }

                    // The card line debits the full due total when no cash was entered, and
                    // otherwise exactly the card amount. In the example above it debits 20.00, so
                    // the two debits together equal the 50.00 due.
                    if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard != 0)
                    {
                        sLineMemo = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;

                        iRadka++;
                        if (iRadka > 0) oJE.Lines.Add();
                        oJE.Lines.SetCurrentLine(iRadka);
                        oJE.Lines.BPLID = iBPL_ID;
                        oJE.Lines.AccountCode = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
                        oJE.Lines.ContraAccount = "";
                        oJE.Lines.Credit = 0;
                        if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash == 0) oJE.Lines.Debit = (double)(iZnamienko * dCelkSum);
                        else oJE.Lines.Debit = (double)(iZnamienko * CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                        oJE.Lines.ShortName = oJE.Lines.AccountCode;
                        oJE.Lines.DueDate = oJE.DueDate;
                        oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                        oJE.Lines.TaxDate = oJE.TaxDate;
                        oJE.Lines.VatDate = oJE.VatDate;

                        // Only the card line carries an additional reference, which is read from
                        // the HD store for this register and form type.
                        oJE.Lines.AdditionalReference = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString();
                    }

                    // The rows to credit come from a query built from callaza_a_sMaxId.
                    string sSelect = callaza_i_sSelectPlatbaODLN_UZAdd.Replace("callaza_parameter1", callaza_a_sMaxId);
                    // Each row supplies Acct, AcctVat, VatGroup, VatPrcnt and LineTotal. If the
                    // query returns no rows, the entry holds only the debit lines and no gap line
                    // is added.
                    System.Data.DataTable dtTmp = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSelect);
                    if (dtTmp.Rows.Count > 0)
                    {
                        string sVatGroup;
                        decimal dSumLineTotal = 0;
                        decimal dLineTotal;
                        decimal dCelkTotal;
                        decimal dVatPrcnt;
                        decimal dVatSum;
                        foreach (DataRow oRow in dtTmp.Rows)
                        {
                            sVatGroup = oRow["VatGroup"].ToString();
                            // The row's VAT group is mapped through CALLAZA_m_GetKDPHRP. An empty
                            // result means the row gets a single credit line, and its base alone
                            // counts toward the running total.
                            sVatGroup = CALLAZA_p_Bussiness.CALLAZA_m_GetKDPHRP(sVatGroup);
                            dLineTotal = CALLAZA_m_ParseDecimal(oRow["LineTotal"].ToString());

                            iRadka++;
                            if (iRadka > 0) oJE.Lines.Add();
                            oJE.Lines.SetCurrentLine(iRadka);
                            oJE.Lines.BPLID = iBPL_ID;
                            oJE.Lines.AccountCode = oRow["Acct"].ToString();
                            oJE.Lines.ContraAccount = sLineMemo;
                            // Credits are not multiplied by iZnamienko. Line totals keep whatever
                            // sign the query returns, while the debits carry the sign set above.
                            oJE.Lines.Credit = (double)dLineTotal;
                            oJE.Lines.Debit = 0;
                            oJE.Lines.ShortName = oJE.Lines.AccountCode;
                            oJE.Lines.DueDate = oJE.DueDate;
                            oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                            oJE.Lines.TaxDate = oJE.TaxDate;
                            oJE.Lines.VatDate = oJE.VatDate;

                            // Rows without VAT count at their base. Rows with VAT count at base
                            // plus rounded VAT, which is the same amount the two credit lines
                            // post.
                            if (sVatGroup == "") dCelkTotal = dLineTotal;
                            else
                            {
                                dVatPrcnt = CALLAZA_m_ParseDecimal(oRow["VatPrcnt"].ToString());
                                // VAT is computed per row and rounded to callaza_i_iRoundingVat
                                // places before adding. For example, a base of 8.33 at 20 percent
                                // gives 1.666, which rounds to 1.67 at two places, so the line is
                                // worth 10.00.
                                dVatSum = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((dLineTotal * dVatPrcnt) / 100, callaza_i_iRoundingVat);
                                dCelkTotal = dLineTotal + dVatSum;

                                // The revenue line for a taxed row is left with an empty TaxGroup.
                                // The tax group and base sum go only on the separate VAT line
                                // added below.
                                oJE.Lines.AccountCode = oRow["Acct"].ToString();
                                oJE.Lines.ContraAccount = sLineMemo;
                                oJE.Lines.Credit = (double)dLineTotal;
                                oJE.Lines.Debit = 0;
                                oJE.Lines.ShortName = oJE.Lines.AccountCode;
                                oJE.Lines.DueDate = oJE.DueDate;
                                oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                                oJE.Lines.TaxDate = oJE.TaxDate;
                                oJE.Lines.VatDate = oJE.VatDate;
                                oJE.Lines.TaxGroup = "";

                                // A VAT amount of zero, from a zero rate or from rounding, adds no
                                // VAT line, but dCelkTotal still counts the base. Add is called
                                // without a check here because iRadka is already at least 0.
                                if (dVatSum != 0)
                                {
                                    iRadka++;
                                    oJE.Lines.Add();
                                    oJE.Lines.SetCurrentLine(iRadka);
                                    oJE.Lines.BPLID = iBPL_ID;
                                    oJE.Lines.AccountCode = oRow["AcctVat"].ToString();
                                    oJE.Lines.ContraAccount = sLineMemo;
                                    oJE.Lines.Credit = (double)dVatSum;
                                    oJE.Lines.Debit = 0;
                                    oJE.Lines.ShortName = oJE.Lines.AccountCode;
                                    oJE.Lines.DueDate = oJE.DueDate;
                                    oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                                    oJE.Lines.TaxDate = oJE.TaxDate;
                                    oJE.Lines.VatDate = oJE.VatDate;
                                    oJE.Lines.TaxGroup = sVatGroup;
                                    // BaseSum records the net base behind this VAT line; in the
                                    // rounding example it is 8.33 against a credit of 1.67.
                                    oJE.Lines.BaseSum = (double)dLineTotal;
                                }
                            }
                            
                            // Accumulates base plus rounded VAT for every row. The gap check that
                            // follows compares this total with the tendered amount.
                            dSumLineTotal += dCelkTotal;
                        }

                        // Any gap between what was tendered (cash plus card, signed) and the
                        // summed line totals including computed VAT goes to the CALLAZA_p_UctKonHV
                        // account so the entry balances. For example, tendered 10.00 against line
                        // totals of 9.98 gives a 0.02 credit line; a negative gap posts a negative
                        // credit.
                        decimal dRozdiel = ((CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard) * iZnamienko) - dSumLineTotal;
                        if (dRozdiel != 0)
                        {
                            sVatGroup = "";
                            iRadka++;
                            oJE.Lines.Add();
                            oJE.Lines.SetCurrentLine(iRadka);
                            oJE.Lines.BPLID = iBPL_ID;
                            oJE.Lines.AccountCode = CALLAZA_p_AddOn.CALLAZA_p_UctKonHV;
                            oJE.Lines.ContraAccount = sLineMemo;
                            oJE.Lines.Credit = (double)dRozdiel;
                            oJE.Lines.Debit = 0;
                            oJE.Lines.ShortName = oJE.Lines.AccountCode;
                            oJE.Lines.DueDate = oJE.DueDate;
                            oJE.Lines.ReferenceDate1 = oJE.ReferenceDate;
                            oJE.Lines.TaxDate = oJE.TaxDate;
                            oJE.Lines.VatDate = oJE.VatDate;
                            oJE.Lines.TaxGroup = "";
                        }
                    }
                    // The row table is released after the lines are built and before Add, whether
                    // or not any rows came back.
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTmp);

                    // A nonzero result from Add means failure. The error code and text from
                    // GetLastError are shown in a message box, no exception is raised, and the
                    // method returns "".
                    if (oJE.Add() != 0)
                    {
                        int iErr = 0;
                        string sMsg = "";
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out iErr, out sMsg);
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Journal Entry :: " + iErr.ToString() + "/" + sMsg, 1, "", "", "");
                    }
                    else
                    {
                        // GetNewObjectCode returns the TransId of the entry just added. That key
                        // is the return value and is also used by the update and the query below.
                        CALLAZA_p_SboCompany.GetNewObjectCode(out sRetVal);

                        // BaseRef and CreatedBy are written directly on the saved entry after Add,
                        // and both take their value from the invoice document number. If that
                        // number is not numeric, CreatedBy gets whatever CALLAZA_m_ParseInt
                        // returns for it.
                        sSelect = "UPDATE OJDT SET BaseRef='" + (sReferencia1 ?? "").Replace("'", "''") + "',CreatedBy=" + CALLAZA_m_ParseInt(sReferencia1).ToString() + " WHERE TransId=" + sRetVal;
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSelect);

                        System.Data.DataTable dtRozl = null;
                        
                        try
                        {
                            // The query for the new entry substitutes the TransId and the cash and
                            // card account codes. In its result, typ '1' holds cash and card
                            // totals, typ '3' holds bases, and typ '2' holds VAT, with the card
                            // column carrying the rate for types 2 and 3.
                            sSelect = callaza_i_sSelectPlatbaODLN_UZ.Replace("callaza_parameter1", sRetVal);
                            sSelect = sSelect.Replace("callaza_parameter2", CALLAZA_p_AddOn.CALLAZA_p_UctKonPO);
                            sSelect = sSelect.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_UctKonKA);
                            dtRozl = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSelect);

                            // A null or empty result leaves the hashtable empty and the HD values
                            // untouched, although the entry itself stays posted.
                            if (dtRozl != null && dtRozl.Rows.Count > 0)
                            {
                                // The five configured VAT rates come from the settings row. Each
                                // one picks the typ '2' and typ '3' rows whose card column equals
                                // it, which places amounts into slots 1 to 5.
                                decimal dNastV1 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString());
                                decimal dNastV2 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString());
                                decimal dNastV3 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString());
                                decimal dNastV4 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString());
                                decimal dNastV5 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString());
                                DataRow[] oRowsTmp;

                                // Totals are filled only when a typ '1' row exists, and only its
                                // first row is read for cash and card.
                                oRowsTmp = dtRozl.Select("typ='1'");

                                if (oRowsTmp.Length > 0)
                                {
                                    decimal dCash = 0;
                                    decimal dCard = 0;
                                    decimal dZakl0 = 0;
                                    decimal dZakl1 = 0;
                                    decimal dZakl2 = 0;
                                    decimal dZakl3 = 0;
                                    decimal dZakl4 = 0;
                                    decimal dZakl5 = 0;
                                    decimal dVat1 = 0;
                                    decimal dVat2 = 0;
                                    decimal dVat3 = 0;
                                    decimal dVat4 = 0;
                                    decimal dVat5 = 0;
                                    
                                    dCash = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());
                                    dCard = CALLAZA_m_ParseDecimal(oRowsTmp[0]["card"].ToString());

                                    // The base at zero rate comes from the typ '3' row whose rate
                                    // column is 0. Slot 0 has a base but no VAT value.
                                    oRowsTmp = dtRozl.Select("typ='3' AND card=0");
                                    if (oRowsTmp.Length > 0) dZakl0 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    // A slot whose configured rate is 0 keeps a zero base, because
                                    // that base is already taken as dZakl0. For example, V1 = 20
                                    // and a typ '3' row with card 20 and cash 100.00 give ZAKL1 =
                                    // 100.00.
                                    oRowsTmp = dtRozl.Select("typ='3' AND card=" + dNastV1.ToString());
                                    if (oRowsTmp.Length > 0 && dNastV1 != 0) dZakl1 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='3' AND card=" + dNastV2.ToString());
                                    if (oRowsTmp.Length > 0 && dNastV2 != 0) dZakl2 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='3' AND card=" + dNastV3.ToString());
                                    if (oRowsTmp.Length > 0 && dNastV3 != 0) dZakl3 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='3' AND card=" + dNastV4.ToString());
                                    if (oRowsTmp.Length > 0 && dNastV4 != 0) dZakl4 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    // The VAT lookups skip the nonzero-rate check used for bases.
                                    // A slot configured as 0 therefore takes any typ '2' row at
                                    // rate 0.
                                    oRowsTmp = dtRozl.Select("typ='2' AND card=" + dNastV1.ToString());
                                    if (oRowsTmp.Length > 0) dVat1 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='2' AND card=" + dNastV2.ToString());
                                    if (oRowsTmp.Length > 0) dVat2 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='2' AND card=" + dNastV3.ToString());
                                    if (oRowsTmp.Length > 0) dVat3 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='2' AND card=" + dNastV4.ToString());
                                    if (oRowsTmp.Length > 0) dVat4 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    // Slot 5 follows the same rules as slots 1 to 4; its base
                                    // needs a nonzero rate and its VAT does not.
                                    oRowsTmp = dtRozl.Select("typ='3' AND card=" + dNastV5.ToString());
                                    if (oRowsTmp.Length > 0 && dNastV5 != 0) dZakl5 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    oRowsTmp = dtRozl.Select("typ='2' AND card=" + dNastV5.ToString());
                                    if (oRowsTmp.Length > 0) dVat5 = CALLAZA_m_ParseDecimal(oRowsTmp[0]["cash"].ToString());

                                    // The hashtable values keep the sign from the query and are
                                    // not multiplied by iZnamienko, unlike the HD values below.
                                    // SUMV is cash plus card from the typ '1' row.
                                    callaza_a_htReturnValues.Add("SUMV", (dCash + dCard));
                                    callaza_a_htReturnValues.Add("ZAKL0", dZakl0);
                                    callaza_a_htReturnValues.Add("ZAKL1", dZakl1);
                                    callaza_a_htReturnValues.Add("ZAKL2", dZakl2);
                                    callaza_a_htReturnValues.Add("ZAKL3", dZakl3);
                                    callaza_a_htReturnValues.Add("ZAKL4", dZakl4);
                                    callaza_a_htReturnValues.Add("ZAKL5", dZakl5);

                                    callaza_a_htReturnValues.Add("VAT1", dVat1);
                                    callaza_a_htReturnValues.Add("VAT2", dVat2);
                                    callaza_a_htReturnValues.Add("VAT3", dVat3);
                                    callaza_a_htReturnValues.Add("VAT4", dVat4);
                                    callaza_a_htReturnValues.Add("VAT5", dVat5);

                                    // VAT is the sum of slots 1 to 5 only. Using Add on this fresh
                                    // hashtable means each key is written once per call.
                                    callaza_a_htReturnValues.Add("VAT", (dVat1 + dVat2 + dVat3 + dVat4 + dVat5));

                                    // These values feed the fiscal receipt for the cash register
                                    // named by CALLAZA_p_LCisPokl and this form type.
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH, (dCash + dCard) * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0, dZakl0 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1, dZakl1 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2, dZakl2 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3, dZakl3 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4, dZakl4 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5, dZakl5 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1, dVat1 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2, dVat2 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3, dVat3 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4, dVat4 * iZnamienko);
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5, dVat5 * iZnamienko);

                                    // The total VAT is stored with the sign of the document, so a
                                    // return records it as negative.
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH, (dVat1 + dVat2 + dVat3 + dVat4 + dVat5) * iZnamienko);

                                    oRowsTmp = null;
                                }
                            }
                        }
                        finally
                        {
                            // The second table is released in this inner finally even if the query
                            // or the parsing throws. The journal entry has already been added by
                            // then.
                            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtRozl);
                        }
                    }
                }

                // The result is returned from inside the try, so the finally below still releases
                // both COM objects.
                return sRetVal;
            }
            catch (Exception callaza_a_oException)
            {
                // Any failure, including the permission exceptions above, reaches the caller after
                // the finally has run.
                throw callaza_a_oException;
            }
            finally
            {
                // Marshal.ReleaseComObject frees the DI API objects at once rather than leaving
                // them until garbage collection. The null check covers an exception thrown before
                // either object was created.
                if (oOP != null) { Marshal.ReleaseComObject(oOP); oOP = null; }
                if (oJE != null) { Marshal.ReleaseComObject(oJE); oJE = null; }
            }
        }
    }
}
