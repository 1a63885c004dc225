/*
 * Checks payments and books the payment for the cash-register form. The check methods run around
 * adding a document and report problems through message boxes. CALLAZA_m_ZauctujPlatbuDodavkyDP
 * books an incoming or outgoing payment for a delivery note or a return. Amounts move through two
 * places: the shared HD value store, keyed by CALLAZA_p_LCisPokl and the form type, and the
 * add-on's cash, card and other-currency amounts. The booking method writes SumaSDPH and the VAT
 * totals back into that store, and CALLAZA_m_TestParagon compares against SumaSDPH.
 * CALLAZA_m_VynulujGlobalnePremenne resets the add-on amounts, the document number and the HD-add
 * flags, and clears the store for the register.
 */
using System;

using System.Collections;






using System.Data;





using SAPbouiCOM;

using SAPbobsCOM;



using CALLAZA;

using CALLAZA.Base;

using CALLAZA.Base.Form;

using CALLAZA.FiskalnyModul;



namespace CALLAZA.REGPOKLADNA

{
    public partial class CALLAZA_SAPFORM : CALLAZA_Form

    {

        /// <summary>
        /// Returns true, after showing a message, when the amount to pay differs from the entered
        /// payment. Returns false when they match or when no payment amount is present yet. The two
        /// amounts come either from stored state or from form items "29" and "31", depending on the
        /// form type.
        /// </summary>
        bool CALLAZA_m_TestPaymentMeans(string callaza_a_sFormTypeEx, string callaza_a_FormUID)

        {

            bool returnValue = false;

            decimal spsuhr = 0;

            decimal fakcelkc = 0;



            // For the listed form types, both sides come from state instead of form items: the
            // amount to pay is the SumaNaUhradu HD value, and the payment is built from the
            // add-on's cash, card and other-currency amounts.
            if (callaza_a_sFormTypeEx == "133" ||

                callaza_a_sFormTypeEx == "60090" ||

                callaza_a_sFormTypeEx == "60091" ||

                callaza_a_sFormTypeEx == "179" ||

                callaza_a_sFormTypeEx == "65308" ||

                callaza_a_sFormTypeEx == "140" ||

                callaza_a_sFormTypeEx == "180")

            {

                decimal callaza_l_dSpSuhrHDValue = (decimal)(CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum));

                spsuhr = (decimal)(CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu));

                // The payment is cash plus card plus cash in the other currency, converted at
                // CALLAZA_p_KurzSKK_EUR before it is added.
                fakcelkc = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_Bussiness.CALLAZA_m_ConvertSKK_EUR(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCashK, CALLAZA_p_AddOn.CALLAZA_p_KurzSKK_EUR);

            }

            else

            {

                // Each item's text goes through three steps before it is compared: the currency
                // code is stripped using the known currencies, the SAP number text is converted to
                // SQL number form, and the result is parsed as a decimal.
                spsuhr = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_FormUID, "29").ToString(), CALLAZA_p_Bussiness.CALLAZA_m_GetCurrencies())));

                fakcelkc = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_FormUID, "31").ToString(), CALLAZA_p_Bussiness.CALLAZA_m_GetCurrencies())));

            }



            // A zero payment is never compared, so a form whose payment side is still empty raises
            // no message. Example: amount 120 with payment 0 returns false; amount 120 with
            // payment 100 shows the message and returns true.
            if (spsuhr != fakcelkc && fakcelkc != 0)

            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Suma na faktúre je odlišná od sumy na formulári ´Spôsob platby´!", 1, "", "", "");

                returnValue = true;

            }



            return returnValue;

        }

        /// <summary>
        /// Returns true, after a message, when the paid amount differs from the stored SumaSDPH
        /// total. The paid amount is the PartialSum HD value when that value is nonzero; otherwise
        /// it is the parsed value of item 29.
        /// </summary>
        bool CALLAZA_m_TestParagon(string callaza_a_sFormTypeEx, string callaza_a_sFormUID)

        {

            bool returnValue = false;

            decimal dsum = 0;

            decimal hsum;

            decimal callaza_l_dSpSuhrHDValue = (decimal)(CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum));

            // A PartialSum of exactly zero counts as not set, so the paid amount falls back to the
            // form item.
            if (callaza_l_dSpSuhrHDValue != 0)

            {

                dsum = callaza_l_dSpSuhrHDValue;

            }

            else

            {

                dsum = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_OdstranKodMeny(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormUID, "29").ToString(), CALLAZA_p_Bussiness.CALLAZA_m_GetCurrencies())));

            }



            hsum = (decimal)(CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH));



            if (CALLAZA_p_Bussiness.p_Zaokr5c)

            {

                hsum = CALLAZA_p_Bussiness.m_Zaokr5c(hsum);

            }



            // A mismatch is reported only while p_Zaokr5c is off. With it on, the method returns
            // false whatever the two sums are.
            if ((dsum != hsum) && !CALLAZA_p_Bussiness.p_Zaokr5c)

            {

                returnValue = true;

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nevyplnená platba k faktúre!", 1, "", "", "");

            }

            return returnValue;

        }

        /// <summary>
        /// Clears the add-on's cash, card and other-currency amounts and the document number first.
        /// It then resets the HD-add flags and the stored HD values through
        /// CALLAZA_m_VynulujPremeneHDAdd. Any exception is passed on to the caller.
        /// </summary>
        void CALLAZA_m_VynulujGlobalnePremenne()

        {

            try

            {

                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;

                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = 0;

                CALLAZA_p_AddOn.CALLAZA_p_ciastkaCashK = 0;

                CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt = "";

                CALLAZA_m_VynulujPremeneHDAdd();

            }

            catch (Exception ex)

            {

                throw ex;

            }

        }

        /// <summary>
        /// Resets every HD-add flag and hides the HESA label and edit items when
        /// callaza_i_sboFormHESA is set. It then clears all HD values stored for
        /// CALLAZA_p_LCisPokl, including the totals that CALLAZA_m_ZauctujPlatbuDodavkyDP writes.
        /// </summary>
        void CALLAZA_m_VynulujPremeneHDAdd()

        {

            callaza_i_bHESA = false;

            callaza_i_bValidateHESA = false;

            if (callaza_i_sboFormHESA != null)

            {

                // Errors while hiding the items are swallowed. A closed form or a missing item
                // therefore does not stop the flags and the HD values below from being reset.
                try

                {

                    callaza_i_sboFormHESA.Items.Item("CALLAZA_LHESA").Visible = false;

                    callaza_i_sboFormHESA.Items.Item("CALLAZA_EHESA").Visible = false;

                }

                catch { }

            }

            callaza_i_bHDAddActivated = false;

            callaza_i_bHDAddConfirmed = false;

            callaza_i_bHDAddPass = false;

            callaza_i_bHDAddOK = false;

            callaza_i_bHDAddCancel = false;

            callaza_i_bHDAddUpdate = false;

            CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_ClearHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

        }

        /// <summary>
        /// Returns true when no open application form has the given unique ID, and false when one
        /// does. The loop keeps going after a match, which does not change the result.
        /// </summary>
        bool CALLAZA_m_JeZatvorenyFormular(string callaza_a_sFormUID)

        {

            bool returnValue = true;



            try

            {

                foreach (SAPbouiCOM.Form item in CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms)

                {

                    if (item.UniqueID == callaza_a_sFormUID)

                    {

                        returnValue = false;

                    }

                }

            }

            catch (Exception ex)

            {

                throw ex;

            }



            return returnValue;

        }

        /// <summary>
        /// Returns true when the document currency in item 63 equals CALLAZA_Mng_FM.MenaBlocku. On
        /// a mismatch it shows a localized message with the document currency appended. Both
        /// callers here therefore leave this case without a message of their own.
        /// </summary>
        bool CALLAZA_m_JeMenaDokumentuOK(string callaza_a_sFormUID)

        {

            bool returnValue = false;



            string DocCur = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormUID, "63").ToString();

            // The test is exact string equality, so any difference in case or spacing counts as a
            // mismatch.
            returnValue = (DocCur == FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku);



            if (!returnValue)

            {

                returnValue = false;

                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_JeMenaDokumentuOK_01");

                callaza_i_sErrMsg = callaza_i_sErrMsg + DocCur + "!";

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

            }



            return returnValue;

        }



        // Metóda kde sa robí bordel

        bool CALLAZA_m_OtvorPlatbuPoOK(out bool BubbleEvent

            , string callaza_a_sFormTypeEx

            , string callaza_a_sFormUID)

        {

            // Acts only once OK has been clicked at least once, as counted by PocetKliknutiOK. If
            // the paragon test finds a mismatch and the stored DocTotal_HIDE text equals item 29's
            // text, it opens the FDPRGM form, cancels the event and returns false. If the test
            // passes, it sets callaza_FDSPR_bUlozitParagon. Every other path returns true and
            // leaves BubbleEvent true.
            BubbleEvent = true;



            if ((int)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PocetKliknutiOK) >= 1)

            {

                // CALLAZA_m_TestParagon shows its own message whenever it returns true, so the
                // user sees that message before the FDPRGM form opens.
                if (CALLAZA_m_TestParagon(callaza_a_sFormTypeEx, callaza_a_sFormUID))

                {



                    // The two values are compared as text. The stored value's ToString output has
                    // to match the item text exactly; otherwise the form is not opened and the
                    // method returns true.
                    if (CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.DocTotal_HIDE).ToString() == CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormUID, "29").ToString())

                    {

                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm(CALLAZA_p_AddOn.CALLAZA_p_FDPRGM, this, true);

                        // Setting BubbleEvent to false stops the application from carrying on with
                        // its own handling of the event while the payment form is shown.
                        BubbleEvent = false;

                        return false;

                    }

                }

                else

                {

                    callaza_FDSPR_bUlozitParagon = true;

                }

            }

            return true;

        }





        // kontrola dokladu pred

        bool CALLAZA_m_KontrolaDokladuPred(string callaza_a_sFormHD)

        {

            // Runs five checks in order: the register is initialized, the register has been taken
            // over, item 4 is not empty, a zero item 29 total is allowed only when
            // CALLAZA_m_IsZeroSAPOK accepts it, and the document currency is correct. The first
            // failing check sets the result and its message key, and the checks after it are
            // skipped.
            bool returnValue = true;



            string returnErrMsg = "";

            if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))

            {

                returnValue = false;

                returnErrMsg = "CALLAZA_m_KontrolaDokladuPred_01";

            }

            else if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistujePrevzataP())

            {

                returnValue = false;

                returnErrMsg = "CALLAZA_m_KontrolaDokladuPred_02";

            }

            else if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormHD, "4").ToString()))

            {

                returnValue = false;

                returnErrMsg = "CALLAZA_m_KontrolaDokladuPred_03";

            }

            else if (CALLAZA_p_Bussiness.CALLAZA_m_IsZeroSAP(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormHD, "29").ToString()))

            {

                // Nulova celkova suma

                if (!CALLAZA_p_Bussiness.CALLAZA_m_IsZeroSAPOK(callaza_a_sFormHD))

                {

                    // A zero total that CALLAZA_m_IsZeroSAPOK accepts leaves returnValue true.
                    // Because the currency check is the next branch of the same else-if chain, it
                    // is then skipped.
                    returnValue = false;

                    returnErrMsg = "CALLAZA_m_KontrolaDokladuPred_04";

                }

            }

            else if (!CALLAZA_m_JeMenaDokumentuOK(callaza_a_sFormHD))

            {

                // No message key is set here because CALLAZA_m_JeMenaDokumentuOK has already shown
                // its message.
                returnValue = false;

            }



            if (!returnValue && returnErrMsg != "")

            {

                // The key is turned into text through CALLAZA_Lang for this form's name, and the
                // text is stored in callaza_i_sErrMsg before it is shown.
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, returnErrMsg);

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

            }



            return returnValue;

        }

        // kontrola dokladu po

        bool CALLAZA_m_KontrolaDokladuPo(string callaza_a_sFormHD)

        {

            // Runs three checks after the document: CALLAZA_m_TestOFA_DLM, then whether all lines
            // are open, then whether operation PR is enabled for CALLAZA_p_FCisPokl. When not all
            // lines are open and callaza_i_bHESA is set, the user is asked instead of refused, and
            // the answer decides the result.
            bool returnValue = true;



            string returnErrMsg = "";

            bool returnYesNoQuestion = false;

            if (!CALLAZA_m_TestOFA_DLM(callaza_a_sFormHD))

            {

                // No message key is set for this failure or for the PR check below, so this method
                // shows nothing for either of them.
                returnValue = false;

            }

            else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_AllLinesOpened(callaza_a_sFormHD, callaza_i_bSKRD))

            {

                if (callaza_i_bHESA)

                {

                    // In HESA mode returnValue stays true, which sends control to the yes/no
                    // question branch below instead of the error branch.
                    returnErrMsg = "CALLAZA_m_KontrolaDokladuPo_02";

                    returnYesNoQuestion = true;

                }

                else

                {

                    returnValue = false;

                    returnErrMsg = "CALLAZA_m_KontrolaDokladuPo_01";

                }

            }

            else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_EnabledOperation2010(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl, "PR"))

            {

                returnValue = false;

            }



            if (!returnValue)

            {

                if (returnErrMsg != "")

                {

                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, returnErrMsg);

                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                }

            }

            else if (returnYesNoQuestion)

            {

                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, returnErrMsg);

                // Only button 1, the CALLAZA_p_MessageYes answer, gives true. Any other answer
                // makes the check fail.
                returnValue = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1);

            }



            return returnValue;

        }



        bool CALLAZA_m_KontrolaFaktury(out bool BubbleEvent

            , string callaza_a_sFormHD)

        {

            // Runs the checks of CALLAZA_m_KontrolaDokladuPred and CALLAZA_m_KontrolaDokladuPo as
            // one chain, but reports the outcome only through BubbleEvent. The method's own return
            // value is always true. Unlike CALLAZA_m_KontrolaDokladuPred, this chain refuses a
            // zero total without asking CALLAZA_m_IsZeroSAPOK.
            BubbleEvent = true;



            if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))

            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladnica nie je inicializovaná!", 1, "OK", "", "");

                BubbleEvent = false;

            }

            else if (!CALLAZA_p_Bussiness.CALLAZA_m_ExistujePrevzataP())

            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladnica nie je prevzatá!", 1, "OK", "", "");

                BubbleEvent = false;

            }

            else if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormHD, "4").ToString()))

            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nezadané údaje hlavičky!", 1, "OK", "", "");

                BubbleEvent = false;

            }

            else if (CALLAZA_p_Bussiness.CALLAZA_m_IsZeroSAP(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_a_sFormHD, "29").ToString()))

            {

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nulová celková suma!", 1, "OK", "", "");

                BubbleEvent = false;

            }

            else if (!CALLAZA_m_JeMenaDokumentuOK(callaza_a_sFormHD))

            {

                BubbleEvent = false;

            }

            else if (!CALLAZA_m_TestOFA_DLM(callaza_a_sFormHD))

            {

                BubbleEvent = false;

            }

            else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_AllLinesOpened(callaza_a_sFormHD, callaza_i_bSKRD))

            {

                // With callaza_i_bHESA set, lines that are not all open are accepted without a
                // question. The PR check is then skipped as well, because it is the next branch of
                // the same chain.
                if (!callaza_i_bHESA)

                {

                    BubbleEvent = false;

                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaFaktury_01");

                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                }

            }

            else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_EnabledOperation2010(CALLAZA_p_AddOn.CALLAZA_p_FCisPokl, "PR"))

            {

                BubbleEvent = false;

            }



            return true;

        }



        /// <summary>
        /// Books the incoming or outgoing payment for a saved delivery note (ODLN) or return (ORDN)
        /// and fills callaza_a_htReturnValues with the receipt totals and VAT breakdown. It returns
        /// the key of the new payment, or an empty string when the table is neither ODLN nor ORDN,
        /// the user lacks permission, the document is not found or the payment fails.
        /// </summary>
        string CALLAZA_m_ZauctujPlatbuDodavkyDP(string callaza_a_sFormTypeEx

            , string callaza_a_sDocEntry

            , string callaza_a_sMaxId

            , string callaza_a_sTable

            , out Hashtable callaza_a_htReturnValues)

        {

            string returnValue = "";

            // The table is created before any other work, so a normal return always hands back a
            // table. It may be empty.
            callaza_a_htReturnValues = new Hashtable();



            // Direction is "IN" or "OUT". It decides the payment type sent to
            // CALLAZA_m_PaymentAdd, the VAT-group mapping for each line and the payment tables
            // used by the totals query.
            string Direction = "";

            string sQry;

            SAPbobsCOM.Documents objDoc = null;

            decimal dSumaNaUhradu = 0;

            // dNasobitel reverses the sign of the booked amounts when the amount to pay is
            // negative. dNasobitelDokument is -1 for returns and reverses only the lines and the
            // values handed back in callaza_a_htReturnValues.
            decimal dNasobitel = 1;

            decimal dNasobitelDokument = 1;



            try

            {

                bool bObjectPermission = false;

                dSumaNaUhradu = (decimal)(CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu));

                if (callaza_a_sTable == "ODLN")

                {

                    // For a delivery note, a non-negative amount to pay gives an incoming payment.
                    // A negative amount gives an outgoing payment with the amounts negated.
                    // Example: SumaNaUhradu -30 gives OUT and dNasobitel -1, so a cash amount of
                    // -30 is booked as CashSum 30.
                    if (dSumaNaUhradu < 0)

                    {

                        Direction = "OUT";

                        dNasobitel = -1;

                    }

                    else

                    {

                        Direction = "IN";

                    }



                    // The document object is created only when the user has permission. Without it
                    // objDoc stays null, and GetByKey below is not called.
                    bObjectPermission = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oDeliveryNotes", true);

                    if (bObjectPermission)

                    {

                        objDoc = (SAPbobsCOM.Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject((SAPbobsCOM.BoObjectTypes.oDeliveryNotes));

                    }

                }

                else if (callaza_a_sTable == "ORDN")

                {

                    dNasobitelDokument = -1;

                    // Returns reverse the delivery-note rule: a non-negative amount to pay is paid
                    // out, and a negative one is received.
                    if (dSumaNaUhradu < 0)

                    {

                        Direction = "IN";

                        dNasobitel = -1;

                    }

                    else

                    {

                        Direction = "OUT";

                    }



                    bObjectPermission = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oReturns", true);

                    if (bObjectPermission)

                    {

                        objDoc = (SAPbobsCOM.Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject((SAPbobsCOM.BoObjectTypes.oReturns));

                    }

                }



                bool bRetVal = false;

                if (bObjectPermission)

                {

                    // When the table is neither ODLN nor ORDN, bObjectPermission stays false.
                    // bRetVal then stays false and the method returns the empty returnValue.
                    bRetVal = objDoc.GetByKey(CALLAZA_m_ParseInt(callaza_a_sDocEntry));

                }

                if (bRetVal)

                {

                    // The document's branch is read here and handed to CALLAZA_m_PaymentAdd
                    // together with the payment.
                    int iBranch = objDoc.BPL_IDAssignedToInvoice;

                    string sAccount, sVatGroup;

                    decimal dSumaRiadkov = 0;

                    decimal dLineTotal, dSumLine;

                    // iLine starts at -1 and grows only when a line is added. Line keys therefore
                    // run from 000 without gaps, and iLine + 1 is the number of lines.
                    int iLine = -1;

                    string ls;



                    Hashtable hashtablePaymentLine = new Hashtable();

                    // callaza_parameter1 in the line query is replaced by the integer parsed from
                    // callaza_a_sMaxId.
                    sQry = callaza_i_sSelectPlatbaODLN_DPAdd.Replace("callaza_parameter1", CALLAZA_m_ParseInt(callaza_a_sMaxId).ToString());

                    System.Data.DataTable dtSelect = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sQry);

                    // When the query returns no rows, neither payment lines nor a rounding line
                    // are built, and the payment is sent with LinesCount 0.
                    if (dtSelect.Rows.Count > 0)

                    {

                        decimal callaza_l_dRozdiel;

                        for (int i = 0; i < dtSelect.Rows.Count; i++)

                        {

                            sAccount = dtSelect.Rows[i]["Acct"].ToString();

                            sVatGroup = dtSelect.Rows[i]["VatGroup"].ToString();

                            // Both sign factors apply to every line. Example: for a return with a
                            // non-negative amount to pay, a LineTotal of 40 becomes -40.
                            dSumLine = (CALLAZA_m_ParseDecimal(dtSelect.Rows[i]["LineTotal"].ToString()) * dNasobitel * dNasobitelDokument);

                            // Zero lines are skipped, so they use up no line number.
                            if (dSumLine != 0)

                            {

                                iLine += 1;

                                CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareLine(iLine, ref hashtablePaymentLine);

                                ls = iLine.ToString().PadLeft(3, '0');

                                hashtablePaymentLine[ls + "AccountCode"] = sAccount;

                                if (sVatGroup == "")

                                {

                                    // A line without a VAT group counts at its net amount in the
                                    // rounding sum.
                                    dLineTotal = dSumLine;

                                }

                                else

                                {

                                    // Outgoing payments map the VAT group through
                                    // CALLAZA_m_MapPaymentVatGroup, and incoming ones through
                                    // CALLAZA_m_GetKDPHRP. The mapped group, not the one from the
                                    // query, is written to the line.
                                    if (Direction == "OUT")

                                    {

                                        sVatGroup = CALLAZA_p_Bussiness.CALLAZA_m_MapPaymentVatGroup(Direction, sVatGroup);

                                    }

                                    else

                                    {

                                        sVatGroup = CALLAZA_p_Bussiness.CALLAZA_m_GetKDPHRP(sVatGroup);

                                    }

                                    decimal dVatPrcnt = CALLAZA_m_ParseDecimal(dtSelect.Rows[i]["VatPrcnt"].ToString());

                                    // The gross line is the net sum plus VAT rounded to
                                    // callaza_i_iRoundingVat places. For example, 100 at 20 % with
                                    // rounding 2 gives 100 + 20.00 = 120.00. Only dSumLine, the
                                    // net sum, is written as SumPaid; the gross value feeds only
                                    // the rounding check.
                                    dLineTotal = dSumLine + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dSumLine * dVatPrcnt / 100, callaza_i_iRoundingVat);

                                }

                                dSumaRiadkov += dLineTotal;

                                hashtablePaymentLine[ls + "SumPaid"] = dSumLine;

                                hashtablePaymentLine[ls + "VatGroup"] = sVatGroup;

                                hashtablePaymentLine[ls + "Decription"] = dtSelect.Rows[i]["Txt"].ToString();

                            }

                        }

                        // The rounding difference is the cash plus card amount, signed by
                        // dNasobitel, minus the gross sum of all lines. Example: cash 100 and card
                        // 20.01 against lines of 120.00 gross leave 0.01, which is booked as an
                        // extra line.
                        callaza_l_dRozdiel = ((CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard) * dNasobitel) - dSumaRiadkov;

                        if (callaza_l_dRozdiel != 0)

                        {

                            // The difference line goes to CALLAZA_p_UctKonHV with no VAT group, so
                            // no tax is applied to it.
                            sAccount = CALLAZA_p_AddOn.CALLAZA_p_UctKonHV;

                            sVatGroup = "";

                            iLine += 1;

                            CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareLine(iLine, ref hashtablePaymentLine);

                            ls = iLine.ToString().PadLeft(3, '0');

                            hashtablePaymentLine[ls + "AccountCode"] = sAccount;

                            hashtablePaymentLine[ls + "SumPaid"] = callaza_l_dRozdiel;

                            hashtablePaymentLine[ls + "VatGroup"] = sVatGroup;

                            hashtablePaymentLine[ls + "Decription"] = "Zaokrúhlenie";

                        }

                    }

                    // The line query table is released once the lines are built, before the
                    // payment is sent.
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtSelect);



                    Hashtable htPayment = new Hashtable();



                    // Hlavička

                    CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareHead(ref htPayment);



                    // Cash goes to CALLAZA_p_UctKonPO. The card amount is added as a transfer to
                    // CALLAZA_p_UctKonKA only when it is nonzero, with its reference taken from
                    // the stored FDPRGM_CNUM value.
                    htPayment["CashAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;

                    htPayment["CashSum"] = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash * dNasobitel;

                    if (CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard != 0)

                    {

                        htPayment["TransferAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;

                        htPayment["TransferSum"] = CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard * dNasobitel;

                        htPayment["TransferReference"] = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM).ToString();

                    }



                    // Reference1 keeps at most the last 8 characters of the document number.
                    // Example: ABCD12345678 becomes 12345678, while ABC1 stays as it is.
                    ls = CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt;

                    if (ls.Length > 8)

                    {

                        htPayment["Reference1"] = ls.Substring(ls.Length - 8);

                    }

                    else

                    {

                        htPayment["Reference1"] = ls;

                    }

                    // Reference2 has to be set before Remarks below, which reads it back from the
                    // table. The prefix tells a delivery-note payment from a return payment.
                    htPayment["Reference2"] = (callaza_a_sTable == "ODLN" ? "PLD:" : "PLDS:") + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;



                    htPayment["ApplyVAT"] = "Y";

                    htPayment["Remarks"] = CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt + ";" + htPayment["Reference2"].ToString();

                    htPayment["JournalRemarks"] = (callaza_a_sTable == "ODLN" ? "Došlá platba - " : "Odoslaná platba - ") + objDoc.CardCode;

                    htPayment["Address"] = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;

                    // LinesCount is iLine + 1, which is 0 when no line was added.
                    htPayment["LinesCount"] = iLine + 1;

                    ls = "";

                    // On failure, ls holds the error text shown to the user. On success,
                    // returnValue holds the new payment's key, which then becomes
                    // callaza_parameter1 in the totals query.
                    if (!CALLAZA_p_Bussiness.CALLAZA_m_PaymentAdd(Direction, CALLAZA_p_AddOn.CALLAZA_p_FCisPokl, out ls, htPayment, hashtablePaymentLine, out returnValue, iBranch))

                    {

                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ls, 1, "", "", "");

                    }

                    else

                    {

                        System.Data.DataTable dtRetValuesSelect = null;

                        try

                        {

                            sQry = callaza_i_sSelectPlatbaODLN_DP.Replace("callaza_parameter1", returnValue);

                            // OVPM and VPM4 are the outgoing payment tables and ORCT and RCT4 the
                            // incoming ones. They are chosen by the same Direction that booked the
                            // payment.
                            if (Direction == "OUT")

                            {

                                sQry = sQry.Replace("callaza_parameter0", "OVPM");

                                sQry = sQry.Replace("callaza_parameter4", "VPM4");

                            }

                            else

                            {

                                sQry = sQry.Replace("callaza_parameter0", "ORCT");

                                sQry = sQry.Replace("callaza_parameter4", "RCT4");

                            }

                            dtRetValuesSelect = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sQry);

                            if (dtRetValuesSelect != null && dtRetValuesSelect.Rows.Count > 0)

                            {

                                // U_CALLAZA_V1 to V5 are the configured VAT rates. Rows of typ 3
                                // match a rate in the card column and carry the tax base in the
                                // cash column. Rows of typ 2 carry the VAT amount for that rate.
                                // The typ 1 row holds the cash and card totals.
                                decimal card1 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"].ToString());

                                decimal card2 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"].ToString());

                                decimal card3 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"].ToString());

                                decimal card4 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"].ToString());

                                decimal card5 = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"].ToString());



                                // Without a typ 1 row, nothing is added to
                                // callaza_a_htReturnValues and no HD totals are set, even though
                                // the payment is already booked.
                                DataRow[] dr = dtRetValuesSelect.Select("typ='1'");

                                if (dr.Length > 0)

                                {

                                    decimal cash_01 = 0

                                        , card_01 = 0

                                        , zakl0 = 0

                                        , zakl1 = 0

                                        , zakl2 = 0

                                        , zakl3 = 0

                                        , zakl4 = 0

                                        , zakl5 = 0

                                        , vat1 = 0

                                        , vat2 = 0

                                        , vat3 = 0

                                        , vat4 = 0

                                        , vat5 = 0;



                                    // Each value read back is multiplied by dNasobitel, which
                                    // undoes the sign change used in booking. Example: for an
                                    // amount to pay of -30 booked as 30, the value reads back as
                                    // -30.
                                    cash_01 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;

                                    card_01 = CALLAZA_m_ParseDecimal(dr[0]["card"].ToString()) * dNasobitel;



                                    // The zero-rate base is taken from the typ 3 row whose card
                                    // column is 0.
                                    dr = dtRetValuesSelect.Select("typ='3' AND card=0");

                                    if (dr.Length > 0)

                                        zakl0 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='3' AND card=" + card1.ToString());

                                    // A base for a configured rate is read only when that rate is
                                    // nonzero. A rate left at 0 therefore does not pick up the
                                    // zero-rate row a second time.
                                    if (dr.Length > 0 && card1 != 0)

                                        zakl1 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='3' AND card=" + card2.ToString());

                                    if (dr.Length > 0 && card2 != 0)

                                        zakl2 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='3' AND card=" + card3.ToString());

                                    if (dr.Length > 0 && card3 != 0)

                                        zakl3 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='3' AND card=" + card4.ToString());

                                    if (dr.Length > 0 && card4 != 0)

                                        zakl4 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    // The VAT amounts are read without the nonzero-rate condition
                                    // that applies to the bases.
                                    dr = dtRetValuesSelect.Select("typ='2' AND card=" + card1.ToString());

                                    if (dr.Length > 0)

                                        vat1 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='2' AND card=" + card2.ToString());

                                    if (dr.Length > 0)

                                        vat2 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='2' AND card=" + card3.ToString());

                                    if (dr.Length > 0)

                                        vat3 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='2' AND card=" + card4.ToString());

                                    if (dr.Length > 0)

                                        vat4 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='2' AND card=" + card5.ToString());

                                    if (dr.Length > 0)

                                        vat5 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    dr = dtRetValuesSelect.Select("typ='3' AND card=" + card5.ToString());

                                    if (dr.Length > 0 && card5 != 0)

                                        zakl5 = CALLAZA_m_ParseDecimal(dr[0]["cash"].ToString()) * dNasobitel;



                                    // Values handed back are also multiplied by
                                    // dNasobitelDokument, so for a return they carry the opposite
                                    // sign. Example: a return paid out with cash 30 and card 0
                                    // gives SUMV -30.
                                    callaza_a_htReturnValues.Add("SUMV", ((cash_01 + card_01) * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL0", (zakl0 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL1", (zakl1 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL2", (zakl2 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL3", (zakl3 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL4", (zakl4 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("ZAKL5", (zakl5 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("VAT1", (vat1 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("VAT2", (vat2 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("VAT3", (vat3 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("VAT4", (vat4 * dNasobitelDokument));

                                    callaza_a_htReturnValues.Add("VAT5", (vat5 * dNasobitelDokument));

                                    // VAT is the sum of the five rate amounts. The bases have no
                                    // combined entry in the table.
                                    callaza_a_htReturnValues.Add("VAT", ((vat1 + vat2 + vat3 + vat4 + vat5) * dNasobitelDokument));



                                    // SumaSDPH is updated here from the posted payment.
                                    // CALLAZA_m_TestParagon later compares this value with the
                                    // document total.
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH, (cash_01 + card_01));

                                    // The HD store gets the values without dNasobitelDokument. For
                                    // returns it therefore keeps the sign that
                                    // callaza_a_htReturnValues reverses.
                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0, zakl0);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1, zakl1);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2, zakl2);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3, zakl3);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4, zakl4);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5, zakl5);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1, vat1);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2, vat2);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3, vat3);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4, vat4);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5, vat5);

                                    CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH, (vat1 + vat2 + vat3 + vat4 + vat5));

                                    dr = null;

                                }

                            }

                        }

                        finally { CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtRetValuesSelect); }

                    }

                }

                // The payment key comes back only from this path. Any exception in the method is
                // passed on to the caller by the catch below.
                return returnValue;

            }

            catch (Exception ex)

            {

                throw ex;

            }

        }

    }

}
