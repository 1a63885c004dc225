/*
 * Splits a form's amount due between the cash field CALLAZA_ECASH and the card field
 * CALLAZA_ESUMK, shows change in CALLAZA_EBACK, and decides when item 3 is enabled and when the
 * payment is committed. CALLAZA_m_InsertCashCard runs for each item event. It reads the three
 * fields and picks a branch by the pressed item and character code. It then lets
 * CALLAZA_m_PrepocetSum write a rounded split back into the form and instance fields, rereads the
 * form and rechecks the split with CALLAZA_m_IsCashCardOK. Both methods share
 * callaza_i_dSumaNaUhradu, callaza_i_dHotovost, callaza_i_dVydane and the add-on's
 * CALLAZA_p_ciastkaCash and CALLAZA_p_ciastkaCard, which hold the last applied split. A commit
 * starts only on character 13 or 1 when item 3 was enabled as the event began; it checks
 * CALLAZA_m_TestHotovost, may ask for confirmation, stores HD info values, rewrites item 16 and
 * closes this form if it is still open.
 */
using System;
using System.Windows.Forms;
using FiskalnyModul;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRGM0 : CALLAZA.Base.Form.CALLAZA_Form
    {
        # region Metody vo vlastny

        /// <summary>
        /// Returns false only when the cash or card field cannot be read and parsed; every other
        /// path returns true or rethrows. callaza_a_sItemPressed is the item that raised the event
        /// and callaza_a_iCharPressed its character code: 0 blocks any commit, 9 (Tab) moves focus
        /// to CALLAZA_ECNUM after a card edit, and 13 (Enter) or 1 may commit.
        /// </summary>
        private bool CALLAZA_m_InsertCashCard(string callaza_a_sItemPressed, int callaza_a_iCharPressed)
        {
            bool callaza_l_bRetVal = true;
            SAPbouiCOM.Item _CALLAZA_t_itm3;
            bool _CALLAZA_t_bIsCreditMemo;
            decimal _CALLAZA_t_dCash;
            decimal _CALLAZA_t_dCard;
            decimal _CALLAZA_t_dExcess;
            decimal _CALLAZA_t_dCashTemp;
            decimal _CALLAZA_t_dSumaNaUhradu;
            string _CALLAZA_t_sCashTemp;
            SAPbouiCOM.Form _CALLAZA_t_sboFormDrL;
            string _CALLAZA_t_sDescText;
            string _CALLAZA_t_sUP;
            string _CALLAZA_t_sDOWN;
            string _CALLAZA_t_sMessage;
            decimal _CALLAZA_t_dTotal146;

            // Item 3 acts as the gate: its Enabled flag says whether the current split passed the
            // checks, and on Enter during a commit it is clicked.
            _CALLAZA_t_itm3 = base.CALLAZA_p_SboForm.Items.Item("3");
            // True when the amount due has the sign opposite to what the form type expects:
            // positive on types 179 or 180, or negative on any other type. For example 12.50 due
            // on type 179 gives true, -12.50 on type 133 gives true, and 12.50 on type 133 gives
            // false. While true, every computed change is forced to 0.
            _CALLAZA_t_bIsCreditMemo = (this.callaza_i_dSumaNaUhradu > 0 && (this.callaza_i_sFormTypeEx == "180" || this.callaza_i_sFormTypeEx == "179")) ||
                                    (this.callaza_i_dSumaNaUhradu < 0 && (this.callaza_i_sFormTypeEx != "180" && this.callaza_i_sFormTypeEx != "179"));

            #region priprava premennych

            // Only these two reads are guarded; a failure leaves the form untouched and returns
            // false. The change read below is outside the try, so its failure propagates to the
            // caller.
            try
            {
                _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
            }
            catch
            {
                callaza_l_bRetVal = false;
                return callaza_l_bRetVal;
            }
            _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));
            // Previous stored cash value; the cash branch compares against it to tell whether the
            // user changed the cash field since the last applied split.
            _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;

            // With the rounding flag p_Zaokr5c on and an empty cash field, a nonzero card makes
            // cash the m_Zaokr5c result of the remainder and rebuilds the due as cash plus card,
            // so the due follows the rounding. Example: due 30.03 and card 10 give cash
            // m_Zaokr5c(20.03) and a due of that plus 10.
            if (this.CALLAZA_p_Bussiness.p_Zaokr5c && _CALLAZA_t_dCash == 0)
            {
                if (_CALLAZA_t_dCard != 0)
                {
                    _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.m_Zaokr5c(this.callaza_i_dSumaNaUhradu - _CALLAZA_t_dCard);
                    this.callaza_i_dSumaNaUhradu = _CALLAZA_t_dCash + _CALLAZA_t_dCard;
                }
                // After the card case above this test is false, so it only fires when cash and
                // card are both 0 and the due is not. The due then goes back to _dSumaNaUhraduX,
                // the rounding difference is recomputed and the due field CALLAZA_ESUMC is
                // rewritten.
                if (this.callaza_i_dSumaNaUhradu != _CALLAZA_t_dCash + _CALLAZA_t_dCard)
                {
                    this.callaza_i_dSumaNaUhradu = this._dSumaNaUhraduX;
                    // Keeps HalieroveVyrovnanie equal to the due minus callaza_i_dSumaSDPH, the
                    // same rule CALLAZA_m_PrepocetSum applies; a due of 10.05 against 10.03 gives
                    // 0.02.
                    this.callaza_i_dHalieroveVyrovnanie = this.callaza_i_dSumaNaUhradu - this.callaza_i_dSumaSDPH;
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMC", this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.callaza_i_dSumaNaUhradu.ToString()));
                }
            }

            // Local snapshot of the due. CALLAZA_m_PrepocetSum overwrites the field, so every
            // branch below refreshes this copy after calling it.
            _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
            // Cash as a two-decimal string in the form's number format; the changed-cash branch
            // parses it back to set callaza_i_dHotovost.
            _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));

            #endregion priprava premennych

            #region hlavny kod metody
            SAPbouiCOM.Form _CALLAZA_t_sboForm = null;
            string _CALLAZA_t_sCODE;

            // Commit flag. It is set only for character 13 or 1, and CALLAZA_m_TestHotovost or a
            // declined confirmation can still clear it before anything is stored.
            bool _CALLAZA_l__t_bIsCashRegrcnclOpen = false;
            try
            {
                // Captures whether item 3 was enabled as the event began. Commit branches copy
                // this value, so an Enter that itself makes the split valid only enables item 3,
                // and a further Enter is needed to commit.
                this.callaza_i_bCashCardWasOK = _CALLAZA_t_itm3.Enabled;
                // Item 3 is disabled when the split read from the form fails
                // CALLAZA_m_IsCashCardOK.
                if (!this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo))
                {
                    _CALLAZA_t_itm3.Enabled = false;
                }
                else
                {
                    // The add-on's ciastka values hold the split last applied by
                    // CALLAZA_m_PrepocetSum, so inequality here means the form shows typed values
                    // not yet applied, and item 3 must wait for a new check.
                    if (_CALLAZA_t_dCash != this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash || _CALLAZA_t_dCard != this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard)
                    {
                        _CALLAZA_t_itm3.Enabled = false;
                    }
                }
                // Code 0 disables item 3 and clears the captured state, so this event can never
                // commit.
                if (callaza_a_iCharPressed == 0)
                {
                    _CALLAZA_t_itm3.Enabled = false;
                    this.callaza_i_bCashCardWasOK = false;
                }
                // Card field edited. Every branch stores a new split, lets CALLAZA_m_PrepocetSum
                // rewrite the fields, and then reads all values back from the form. Later checks
                // therefore see the rounded values, not the typed ones.
                if (callaza_a_sItemPressed == "CALLAZA_ESUMK")
                {
                    // Empty card: the whole due goes to cash. CALLAZA_m_PrepocetSum disables item
                    // 3 and writes the fields, so the values are reread, change is zeroed for
                    // _bIsCreditMemo, and item 3 is re-enabled only if the rounded split passes.
                    if (_CALLAZA_t_dCard == 0)
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = _CALLAZA_t_dSumaNaUhradu;
                        this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;
                        this.CALLAZA_m_PrepocetSum("CALLAZA_ESUMK", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                        _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                        _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                        _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost; ;
                        _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                        _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                        _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                        if (_CALLAZA_t_bIsCreditMemo)
                            _CALLAZA_t_dExcess = 0;

                        // callaza_i_dVydane mirrors the change read back, and a later commit
                        // stores it in HD info.
                        this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                        _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                    }
                    else
                    {
                        // Card equals the due: the whole due goes to card, and
                        // CALLAZA_m_PrepocetSum runs in cash mode with cash 0.
                        if (_CALLAZA_t_dCard == _CALLAZA_t_dSumaNaUhradu)
                        {
                            this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = 0;
                            this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dSumaNaUhradu;
                            this.CALLAZA_m_PrepocetSum("CALLAZA_ECASH", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                            _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                            _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                            _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                            _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                            _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                            _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                            if (_CALLAZA_t_bIsCreditMemo)
                                _CALLAZA_t_dExcess = 0;

                            this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                            _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                        }
                        else
                        {
                            // Card at or above a non-negative due is clamped to the due with zero
                            // cash; a due of 30 and a card of 50 give card 30 and cash 0. A
                            // negative due always takes the else branch.
                            if (_CALLAZA_t_dCard >= _CALLAZA_t_dSumaNaUhradu & _CALLAZA_t_dSumaNaUhradu >= 0)
                            {
                                this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = 0;
                                this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dSumaNaUhradu;
                                this.CALLAZA_m_PrepocetSum("CALLAZA_ECASH", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                                _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                                _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                                _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                                _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                                _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                                if (_CALLAZA_t_bIsCreditMemo)
                                    _CALLAZA_t_dExcess = 0;

                                this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                            }
                            else
                            {
                                // Card below the due: cash takes the remainder. A due of 30 and a
                                // card of 12.40 give cash 17.60 before CALLAZA_m_PrepocetSum
                                // rounds it, and with p_Zaokr5c on that rounding can change the
                                // due.
                                this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = _CALLAZA_t_dSumaNaUhradu - _CALLAZA_t_dCard;
                                this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dCard;
                                this.CALLAZA_m_PrepocetSum("CALLAZA_ESUMK", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                                _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                                _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                                _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                                _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                                _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                                if (_CALLAZA_t_bIsCreditMemo)
                                    _CALLAZA_t_dExcess = 0;

                                this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                            }
                            // Shared check for both branches above; the clamping branch relies on
                            // this line alone.
                            _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                        }
                    }
                    // Tab after a card edit moves focus to CALLAZA_ECNUM by clicking it.
                    if (callaza_a_iCharPressed == 9)
                        this.CALLAZA_p_Items["CALLAZA_ECNUM"].CALLAZA_p_SboItem.Click();
                    // A commit on Enter or code 1 needs item 3 enabled now and at the start of the
                    // event.
                    if (_CALLAZA_t_itm3.Enabled && (callaza_a_iCharPressed == 13 || callaza_a_iCharPressed == 1))
                        _CALLAZA_l__t_bIsCashRegrcnclOpen = this.callaza_i_bCashCardWasOK;
                }
                else
                {
                    // The cash field or item 3 raised the event. Any other item reaches none of
                    // these branches, only the final rounding check below.
                    if (callaza_a_sItemPressed == "CALLAZA_ECASH" || callaza_a_sItemPressed == "3")
                    {
                        if (_CALLAZA_t_dCash == 0)
                        {

                            // Cash is empty and item 3 is disabled, so a default split is filled
                            // in. It is all card when the add-on's CALLAZA_p_PouziKartu is set and
                            // all cash otherwise; the split is then reread and checked.
                            if (!_CALLAZA_t_itm3.Enabled)
                            {
                                if (this.CALLAZA_p_AddOn.CALLAZA_p_PouziKartu)
                                {
                                    this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = 0;
                                    this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dSumaNaUhradu;
                                    this.CALLAZA_m_PrepocetSum("CALLAZA_ECASH", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                    _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                                    _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                                    _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                                    _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                                    _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                                    _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                                    if (_CALLAZA_t_bIsCreditMemo)
                                        _CALLAZA_t_dExcess = 0;

                                    this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                                }
                                else
                                {
                                    this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = _CALLAZA_t_dSumaNaUhradu;
                                    this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = 0;
                                    this.CALLAZA_m_PrepocetSum("CALLAZA_ESUMK", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                    _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                                    _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                                    _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                                    _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                                    _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                                    _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                                    if (_CALLAZA_t_bIsCreditMemo)
                                        _CALLAZA_t_dExcess = 0;

                                    this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                                }
                                // Decides item 3 for both defaults after the rereads.
                                _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                            }
                            else
                            {
                                // Cash is 0 but OK was already enabled. Commit or enable only when
                                // the split is valid and CALLAZA_m_BackCash agrees. Otherwise OK
                                // is disabled.
                                if (this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo) && this.CALLAZA_m_BackCash())
                                {
                                    if (callaza_a_iCharPressed == 13 || callaza_a_iCharPressed == 1)
                                        _CALLAZA_l__t_bIsCashRegrcnclOpen = this.callaza_i_bCashCardWasOK;
                                    else
                                    {
                                        // Any other key with a valid split enables item 3 and
                                        // records it as enabled.
                                        _CALLAZA_t_itm3.Enabled = true;
                                        this.callaza_i_bCashCardWasOK = true;
                                    }
                                }
                                else
                                {
                                    _CALLAZA_t_itm3.Enabled = false;
                                }
                            }
                        }
                        else
                        {
                            // Cash was changed: the typed amount is stored, and change is cash
                            // minus the cash share of the due. A share of 17.60 with 20 tendered
                            // gives change 2.40; with _bIsCreditMemo it stays 0. Card and due are
                            // left as they are, and the two data sources are written directly,
                            // without CALLAZA_m_PrepocetSum.
                            if (_CALLAZA_t_dCash != _CALLAZA_t_dCashTemp)
                            {
                                // callaza_i_dHotovost takes the typed cash at two decimals. The
                                // next event compares against it, so retyping the same amount
                                // reaches the unchanged-cash branch.
                                this.callaza_i_dHotovost = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(_CALLAZA_t_sCashTemp));
                                _CALLAZA_t_dExcess = _CALLAZA_t_dCash - this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash;

                                if (_CALLAZA_t_bIsCreditMemo)
                                    _CALLAZA_t_dExcess = 0;

                                this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                                this._sboUds_ECASH.ValueEx = this.callaza_i_dHotovost.ToString();
                                this._sboUds_EBACK.ValueEx = this.callaza_i_dVydane.ToString();
                                _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                            }
                            else
                            {
                                // Cash is unchanged since the last event. Commit or enable only
                                // when the split is valid and CALLAZA_m_BackCash agrees.
                                if (this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo) && this.CALLAZA_m_BackCash())
                                {
                                    if (callaza_a_iCharPressed == 13 || callaza_a_iCharPressed == 1)
                                        _CALLAZA_l__t_bIsCashRegrcnclOpen = this.callaza_i_bCashCardWasOK;
                                    else
                                    {
                                        // Unlike the empty-cash case, the captured state is not
                                        // set here; the next event reads Enabled again at its
                                        // start.
                                        _CALLAZA_t_itm3.Enabled = true;
                                    }
                                }
                                else
                                {
                                    _CALLAZA_t_itm3.Enabled = false;
                                }
                            }
                        }
                    }
                }

                // Final rounding step while item 3 is enabled and p_Zaokr5c is on. m_KorekciaHot
                // returns a cash value through its out parameter; when it reports true, the split
                // is reapplied in card mode, reread and checked again.
                if (_CALLAZA_t_itm3.Enabled && this.CALLAZA_p_Bussiness.p_Zaokr5c)
                {
                    decimal _CALLAZA_t_dCashLoc = _CALLAZA_t_dCash;
                    decimal _CALLAZA_t_dEcommerce = 0;
                    _CALLAZA_t_sboForm = this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(this.callaza_i_sFormUID);

                    if (this.CALLAZA_p_Bussiness.m_KorekciaHot(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, out _CALLAZA_t_dCashLoc, ref _CALLAZA_t_dEcommerce, ref _CALLAZA_t_sboForm))
                    {
                        // In card mode CALLAZA_m_PrepocetSum computes cash from
                        // callaza_i_dSumaNaUhradu minus this card and then rounds it.
                        this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = _CALLAZA_t_dCashLoc;
                        this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dCard;
                        this.CALLAZA_m_PrepocetSum("CALLAZA_ESUMK", this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                        _CALLAZA_t_dCash = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()));
                        _CALLAZA_t_dCard = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()));
                        _CALLAZA_t_dCashTemp = this.callaza_i_dHotovost;
                        _CALLAZA_t_dSumaNaUhradu = this.callaza_i_dSumaNaUhradu;
                        _CALLAZA_t_sCashTemp = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));
                        _CALLAZA_t_dExcess = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()));

                        if (_CALLAZA_t_bIsCreditMemo)
                            _CALLAZA_t_dExcess = 0;

                        this.callaza_i_dVydane = _CALLAZA_t_dExcess;
                        _CALLAZA_t_itm3.Enabled = this.CALLAZA_m_IsCashCardOK(_CALLAZA_t_dSumaNaUhradu, _CALLAZA_t_dCash, _CALLAZA_t_dCard, _CALLAZA_t_dExcess, _CALLAZA_t_bIsCreditMemo);
                    }
                }
                // Commit path. The form type picks a document code for CALLAZA_m_TestHotovost; a
                // type not listed leaves the code empty.
                if (_CALLAZA_l__t_bIsCashRegrcnclOpen)
                {
                    _CALLAZA_t_sCODE = "";
                    switch (this.callaza_i_sFormTypeEx)
                    {
                        case "133":
                        case "60090":
                        case "60091":
                            _CALLAZA_t_sCODE = "OINV";
                            break;
                        case "179":
                            _CALLAZA_t_sCODE = "ORIN";
                            break;
                        case "65308":
                            _CALLAZA_t_sCODE = "ODPI";
                            break;
                        case "140":
                            _CALLAZA_t_sCODE = "ODLN";
                            break;
                        case "180":
                            _CALLAZA_t_sCODE = "ORDN";
                            break;
                    }

                    // The check gets "TB", the code, the cash field and the change field. If it
                    // fails, the commit is dropped and item 3 is disabled.
                    if (this.CALLAZA_p_Bussiness.CALLAZA_m_TestHotovost("TB", _CALLAZA_t_sCODE, this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString())),
                               this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString()))))
                    {
                        //--->    Mincovka
                        if (this.callaza_i_htParamGET["MINCOVKA"].ToString() == "Y" &&
                            this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString())) != this.CALLAZA_m_ParseDecimal(this.callaza_i_htParamGET["CALLAZA_EP420SX"].ToString()))
                        {
                            // When parameter MINCOVKA is "Y" and the cash field differs from
                            // parameter CALLAZA_EP420SX, the user is asked with message
                            // CALLAZA_m_InsertCashCard_01, with %par1% turned into a line break.
                            // Only a return of 1, the button labelled CALLAZA_p_MessageYes, keeps
                            // the commit. MINCOVKA then becomes "N", so the plain payment string
                            // is built below.
                            this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_InsertCashCard_01");
                            this.callaza_i_sErrMsg = this.callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                            _CALLAZA_l__t_bIsCashRegrcnclOpen = this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg, 2, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                            if (_CALLAZA_l__t_bIsCashRegrcnclOpen)
                                this.callaza_i_htParamGET["MINCOVKA"] = "N";
                        }
                        if (_CALLAZA_l__t_bIsCashRegrcnclOpen)
                        {
                            // Stores the CALLAZA_ECNUM value for register CALLAZA_p_LCisPokl and
                            // this form type.
                            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_CNUM,
                                this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECNUM").ToString());

                            // Six ';'-separated values. With MINCOVKA "Y" they are EP420SX, the
                            // card, 0 and the parameters EP417S, EP418S and EP419S. Reaching that
                            // branch means the cash field matched EP420SX, because a mismatch
                            // either dropped the commit or switched MINCOVKA to "N". Otherwise
                            // they are cash, card and four zeros: cash 20 and card 10.5 give
                            // 20;10.5;0;0;0;0 in ConvertNumberSapToSql's format.
                            string _CALLAZA_t_sPlatidla;
                            if (this.callaza_i_htParamGET["MINCOVKA"].ToString() == "Y")
                            {
                                _CALLAZA_t_sPlatidla = this.callaza_i_htParamGET["CALLAZA_EP420SX"].ToString() + ";" + this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString())).ToString() + ";0;" +
                                     this.callaza_i_htParamGET["CALLAZA_EP417S"].ToString() + ";" +
                                     this.callaza_i_htParamGET["CALLAZA_EP418S"].ToString() + ";" +
                                     this.callaza_i_htParamGET["CALLAZA_EP419S"].ToString();
                            }
                            else
                            {
                                _CALLAZA_t_sPlatidla = this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ECASH").ToString()) + ";" +
                                     this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMK").ToString()) + ";0;0;0;0";
                            }
                            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Platidla,
                                _CALLAZA_t_sPlatidla);

                            // Log text: the first six values are each formatted to six decimals
                            // and joined by "; ", the trailing "; " is cut off, and ": " and the
                            // change field are appended. The loop reads six parts, and both
                            // strings above supply at least six.
                            string _CALLAZA_t_sPlatidla1 = "";
                            string[] _CALLAZA_t_guSPL1 = _CALLAZA_t_sPlatidla.Split(new Char[] { ';' });
                            for (int zzLP = 0; zzLP < 6; zzLP++)
                            {
                                _CALLAZA_t_sPlatidla1 = _CALLAZA_t_sPlatidla1 + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(this.CALLAZA_m_ParseDecimal(_CALLAZA_t_guSPL1[zzLP]), 6) + "; ";
                            }
                            _CALLAZA_t_sPlatidla1 = _CALLAZA_t_sPlatidla1.Substring(0, _CALLAZA_t_sPlatidla1.Length - 2);
                            _CALLAZA_t_sPlatidla1 = _CALLAZA_t_sPlatidla1 + ": " + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EBACK").ToString())), 6);

                            // Logs message CALLAZA_m_InsertCashCard_02 followed by that text.
                            this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_InsertCashCard_02");
                            this.CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", this.callaza_i_sFormName, this.callaza_i_sErrMsg + _CALLAZA_t_sPlatidla1);
                        }
                    }
                    else
                    {
                        _CALLAZA_l__t_bIsCashRegrcnclOpen = false;
                        _CALLAZA_t_itm3.Enabled = false;
                    }
                }

                // Commit step: stores cash and change in HD info, updates item 16, clicks item 3
                // on Enter and then closes the form.
                if (_CALLAZA_l__t_bIsCashRegrcnclOpen)
                {
                    // Stores callaza_i_dHotovost and callaza_i_dVydane as left by the branch that
                    // set the commit flag.
                    this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Hotovost, this.callaza_i_dHotovost);
                    this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Vydane, this.callaza_i_dVydane);

                    _CALLAZA_t_sDescText = "";

                    // Item 16 is read from and written to the form found by callaza_i_sFormUID,
                    // not through base.CALLAZA_p_SboForm.
                    _CALLAZA_t_sboFormDrL = this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(this.callaza_i_sFormUID);
                    // A partial payment with an amount already paid picks the partial variants of
                    // the two texts.
                    if (this.callaza_i_bPartialPayment && this.callaza_i_dPaidToDate != 0)
                    {
                        _CALLAZA_t_sUP = _CALLAZA_t_sDescText + "Vrátená platba v hotovosti čiast.";
                        _CALLAZA_t_sDOWN = _CALLAZA_t_sDescText + "Prijatá platba v hotovosti čiast.";
                    }
                    else
                    {
                        _CALLAZA_t_sUP = _CALLAZA_t_sDescText + "Vrátená platba v hotovosti";
                        _CALLAZA_t_sDOWN = _CALLAZA_t_sDescText + "Prijatá platba v hotovosti";
                    }
                    // At most one earlier payment text is removed from item 16: the first text, if
                    // found, and otherwise the second. A repeated commit with the same texts
                    // therefore does not stack them. A leading line break is then dropped and the
                    // new text is appended on its own line; an empty item 16 ends up holding only
                    // the new text.
                    _CALLAZA_t_sMessage = this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(_CALLAZA_t_sboFormDrL, "16").ToString().Trim();
                    if (_CALLAZA_t_sMessage.IndexOf(_CALLAZA_t_sUP) > -1)
                        _CALLAZA_t_sMessage = _CALLAZA_t_sMessage.Replace(_CALLAZA_t_sUP, " ");
                    else
                    {
                        if (_CALLAZA_t_sMessage.IndexOf(_CALLAZA_t_sDOWN) > -1)
                            _CALLAZA_t_sMessage = _CALLAZA_t_sMessage.Replace(_CALLAZA_t_sDOWN, " ");
                    }
                    if (_CALLAZA_t_sMessage.StartsWith("\r\n"))
                        _CALLAZA_t_sMessage = _CALLAZA_t_sMessage.Substring(2).Trim();

                    _CALLAZA_t_sMessage = _CALLAZA_t_sMessage + (_CALLAZA_t_sMessage == "" ? "" : "\r\n");
                    // Form types 179 and 180 get the first text; all other types get the second.
                    if (this.callaza_i_sFormTypeEx == "179" || this.callaza_i_sFormTypeEx == "180")
                        _CALLAZA_t_sMessage = _CALLAZA_t_sMessage + _CALLAZA_t_sUP;
                    else
                        _CALLAZA_t_sMessage = _CALLAZA_t_sMessage + _CALLAZA_t_sDOWN;

                    // Written only when CALLAZA_p_HDAddPass is off, limited by CALLAZA_m_Right to
                    // 254 characters.
                    if (!this.callaza_i_clsSAPFORM.CALLAZA_p_HDAddPass)
                        this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(_CALLAZA_t_sboFormDrL, "16", this.CALLAZA_p_Bussiness.CALLAZA_m_Right(_CALLAZA_t_sMessage, 254));


                    // On Enter, HDAddOK is set first when HDAddPass is on, and then item 3 is
                    // clicked.
                    if (callaza_a_iCharPressed == 13)
                    {
                        if (this.callaza_i_clsSAPFORM.CALLAZA_p_HDAddPass)
                            this.callaza_i_clsSAPFORM.CALLAZA_p_HDAddOK = true;
                        _CALLAZA_t_itm3.Click();
                    }

                    // The form is closed only if CALLAZA_m_IsFormClosed reports it still open
                    // after the optional click. Total_146 is stored as the applied cash share plus
                    // the card share, for example 17.60 + 12.40 = 30.00.
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(base.CALLAZA_p_SboForm.UniqueID))
                    {
                        _CALLAZA_t_dTotal146 = this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard;
                        this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Total_146, _CALLAZA_t_dTotal146);

                        if (this.callaza_i_clsSAPFORM.CALLAZA_p_HDAddPass)
                            this.callaza_i_clsSAPFORM.CALLAZA_p_HDAddOK = true;
                        base.CALLAZA_p_SboForm.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            #endregion hlavny kod metody
            // Reached on every path that did not return false or throw, so the result stays true.
            return callaza_l_bRetVal;
        }

        /// <summary>
        /// Splits the current due between cash and card with rounding and pushes the result to the
        /// instance fields, the add-on, the form and HD info. callaza_a_sItem selects the field
        /// that is kept: "CALLAZA_ECASH" keeps the given cash and derives card, "CALLAZA_ESUMK"
        /// keeps the given card and derives cash, and any other value leaves both inputs unrounded.
        /// It always disables item 3 and zeroes change, so callers must reread the form and recheck
        /// the split.
        /// </summary>
        private void CALLAZA_m_PrepocetSum(string callaza_a_sItem, decimal callaza_a_dCash, decimal callaza_a_dCard)
        {
            decimal _CALLAZA_t_dCash = callaza_a_dCash;
            decimal _CALLAZA_t_dCard = callaza_a_dCard;
            decimal _CALLAZA_t_dTot;
            int _CALLAZA_t_iNumDecimal = 2;

            // Old due and old rounding difference, kept so that CALLAZA_ESUMC is rewritten only
            // when one of them changes.
            decimal _CALLAZA_t_dOldTot = this.callaza_i_dSumaNaUhradu;
            decimal _CALLAZA_t_dOldHalVyr = this.callaza_i_dHalieroveVyrovnanie;

            _CALLAZA_t_dTot = this.callaza_i_dSumaNaUhradu;

            // Cash mode: cash is rounded to 2 places by CALLAZA_m_ZaokruhliMatematicky, and then
            // by m_Zaokr5c when p_Zaokr5c is on. Card takes the rest of the due and is rounded to
            // 2 places. Without p_Zaokr5c, a due of 30 and cash of 17.60 give card 12.40.
            if (callaza_a_sItem == "CALLAZA_ECASH")
            {
                if (_CALLAZA_t_dCash == 0 || _CALLAZA_t_dCard == _CALLAZA_t_dTot)
                {
                    _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCash, 2);

                    if (this.CALLAZA_p_Bussiness.p_Zaokr5c)
                        _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.m_Zaokr5c(_CALLAZA_t_dCash);

                    _CALLAZA_t_dCard = _CALLAZA_t_dTot - _CALLAZA_t_dCash;
                }
                else
                {
                    _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCash, 2);

                    if (this.CALLAZA_p_Bussiness.p_Zaokr5c)
                        _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.m_Zaokr5c(_CALLAZA_t_dCash);

                    _CALLAZA_t_dCard = _CALLAZA_t_dTot - _CALLAZA_t_dCash;
                }
                _CALLAZA_t_dCard = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCard, _CALLAZA_t_iNumDecimal);
            }
            // Card mode: card is rounded to 2 places, and cash is the due minus card, passed
            // through m_Zaokr5c when p_Zaokr5c is on and then rounded to 2 places. Rounding
            // therefore lands on cash, and card stays as given.
            if (callaza_a_sItem == "CALLAZA_ESUMK")
            {
                if (_CALLAZA_t_dCash == 0 || _CALLAZA_t_dCard == _CALLAZA_t_dTot)
                {
                    _CALLAZA_t_dCard = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCard, _CALLAZA_t_iNumDecimal);
                    _CALLAZA_t_dCash = _CALLAZA_t_dTot - _CALLAZA_t_dCard;

                    if (this.CALLAZA_p_Bussiness.p_Zaokr5c)
                        _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.m_Zaokr5c(_CALLAZA_t_dCash);
                }
                else
                {
                    _CALLAZA_t_dCard = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCard, _CALLAZA_t_iNumDecimal);
                    _CALLAZA_t_dCash = _CALLAZA_t_dTot - _CALLAZA_t_dCard;

                    if (this.CALLAZA_p_Bussiness.p_Zaokr5c)
                        _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.m_Zaokr5c(_CALLAZA_t_dCash);
                }
                _CALLAZA_t_dCash = this.CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(_CALLAZA_t_dCash, 2);
            }

            // The due is rebuilt from the rounded parts, so any m_Zaokr5c rounding shifts it. If
            // m_Zaokr5c turned cash of 20.03 into 20.05 with card 10, the due would go from 30.03
            // to 30.05 and the rounding difference would grow by 0.02. Formatting and parsing keep
            // the due at two decimals.
            _CALLAZA_t_dTot = _CALLAZA_t_dCash + _CALLAZA_t_dCard;
            this.callaza_i_dSumaNaUhradu = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dTot, 2));
            this.callaza_i_dHalieroveVyrovnanie = this.callaza_i_dSumaNaUhradu - this.callaza_i_dSumaSDPH;

            // The add-on values become the applied split that CALLAZA_m_InsertCashCard compares
            // typed values against. Change is reset to 0 for every new split.
            this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash = _CALLAZA_t_dCash;
            this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard = _CALLAZA_t_dCard;
            this.callaza_i_dVydane = 0;

            // callaza_i_dHotovost takes the two-decimal cash share, which the changed-cash test in
            // CALLAZA_m_InsertCashCard compares against.
            this.callaza_i_dHotovost = this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(_CALLAZA_t_dCash, 2));

            // Updates happen while the form is frozen, and the form is unfrozen afterwards. Item 3
            // is left disabled, so the caller must recheck the split and re-enable it.
            base.CALLAZA_p_SboForm.Freeze(true);
            if (this.callaza_i_dSumaNaUhradu != _CALLAZA_t_dOldTot || this.callaza_i_dHalieroveVyrovnanie != _CALLAZA_t_dOldHalVyr)
                this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_ESUMC", this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(this.callaza_i_dSumaNaUhradu.ToString()));

            this._sboUds_ECASH.ValueEx = this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash, 2);
            this._sboUds_ESUMK.ValueEx = this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(this.CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard, 2);
            this._sboUds_EBACK.ValueEx = "0";
            base.CALLAZA_p_SboForm.Items.Item("3").Enabled = false;
            base.CALLAZA_p_SboForm.Freeze(false);

            // The same four values are stored in HD info for register CALLAZA_p_LCisPokl and this
            // form type.
            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu, this.callaza_i_dSumaNaUhradu);
            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.HalieroveVyrovnanie, this.callaza_i_dHalieroveVyrovnanie);
            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Hotovost, this.callaza_i_dHotovost);
            this.CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_SetHDValue(this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.callaza_i_sFormTypeEx, CALLAZA_e_HDInfo.Vydane, this.callaza_i_dVydane);
        }
        #endregion
    }
}
