/*
 * Keeps the screen state of a cash register in one dictionary keyed "<register>|<screen type>",
 * whose records hold strings, amounts, flags and a row table. The record under
 * "<register>|CALLAZA" is a control record: its FormUID field holds the current screen type, which
 * CALLAZA_m_SetHDFormType writes. CALLAZA_m_SetHDValues replaces a whole record, while the
 * single-field setter and getter pick one field through a switch on the enum key. The setter
 * without a screen type, CALLAZA_m_GetHDFormValues and CALLAZA_m_ClearHDValues first read the
 * current type, so they do nothing until it names an existing record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Windows;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// CALLAZA_HDInfoClass - Informácie o stave obrazoviek pokladne.
    /// </summary>
    public class CALLAZA_HDInfoClass
    {
        /// <summary>
        /// Holds every record of this instance under keys built as "&lt;register&gt;|&lt;screen
        /// type&gt;". For example, register "01" and screen "133" give "01|133", and the control
        /// record for that register is "01|CALLAZA".
        /// </summary>
        private Dictionary<string, CALLAZA_HDInfoStruct> callaza_i_dicHDInfo = new Dictionary<string, CALLAZA_HDInfoStruct>();

        /// <summary>
        /// Konštruktor
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        public CALLAZA_HDInfoClass(string callaza_a_sLCisPokl)
        {
            // The constructor seeds the control entry "CALLAZA" and every known screen type for
            // this register with empty strings. Setters that use ContainsKey ignore any pair that
            // is not seeded here. Each instance covers one register only.
            callaza_i_dicHDInfo.Clear();

            // The control record is seeded first with an empty FormUID, so the current screen type
            // is "" until CALLAZA_m_SetHDFormType is called.
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "CALLAZA", "", "", "", "", "", "", "");
            // Each of the remaining calls seeds one screen type with empty strings. The
            // single-field setter only writes to these keys and to keys added later by
            // CALLAZA_m_SetHDValues.
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "133", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "60090", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "60091", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "179", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "65308", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "140", "", "", "", "", "", "", "");
            CALLAZA_m_SetHDValues(callaza_a_sLCisPokl, "180", "", "", "", "", "", "", "");
        }

        /// <summary>
        /// CALLAZA_p_HDInfo ... hodnoty podľa kľúča pokladňa|typ obrazovky
        /// </summary>
        public Dictionary<string, CALLAZA_HDInfoStruct> CALLAZA_p_HDInfo
        {
            // Replacing the dictionary drops the seeded records unless the new one contains them.
            // After a null is assigned, every method that calls ContainsKey throws
            // NullReferenceException.
            set { callaza_i_dicHDInfo = value; }
            // Returns the live dictionary, not a copy, so changes made through it affect this
            // instance directly.
            get { return callaza_i_dicHDInfo; }
        }

        /// <summary>
        /// Stores a whole new record for the register and screen type, adding the key if needed.
        /// Every field not passed here comes from a freshly constructed record, so amounts, flags
        /// and rows written earlier under the same key are replaced.
        /// </summary>
        public void CALLAZA_m_SetHDValues(string callaza_a_sLCisPokl, string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string a_sFormMode, string callaza_a_sREF, string callaza_a_sDocEntry, string callaza_a_sDocNum, string callaza_a_sSeries, string callaza_a_sIsICT)
        {
            // The seven string parameters go into the new record; the screen type is used only in
            // the key, not stored in the record.
            CALLAZA_HDInfoStruct callaza_l_strHDInfo = new CALLAZA_HDInfoStruct();
            callaza_l_strHDInfo.CALLAZA_p_FormUID = callaza_a_sFormUID;
            callaza_l_strHDInfo.p_FormMode = a_sFormMode;
            callaza_l_strHDInfo.CALLAZA_p_REF = callaza_a_sREF;
            callaza_l_strHDInfo.CALLAZA_p_DocEntry = callaza_a_sDocEntry;
            callaza_l_strHDInfo.CALLAZA_p_DocNum = callaza_a_sDocNum;
            callaza_l_strHDInfo.CALLAZA_p_Series = callaza_a_sSeries;
            callaza_l_strHDInfo.CALLAZA_p_IsICT = callaza_a_sIsICT;

            // The key uses the same "register|type" format as every other method here; for
            // example, "01" and "60090" give "01|60090".
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, callaza_a_sFormTypeEx);

            // After this block the key exists in both cases, and the assignment below puts the new
            // record in place. A second call with the same pair therefore overwrites the record
            // and never throws a duplicate-key error.
            if (!callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                //Dictionary neobsahuje KeyEntry, bude sa pridávať
                callaza_i_dicHDInfo.Add(callaza_l_sHashKey, new CALLAZA_HDInfoStruct());
            }

            // This is the step that actually stores the record built above. The placeholder added
            // just before is always replaced here.
            callaza_i_dicHDInfo[callaza_l_sHashKey] = callaza_l_strHDInfo;
        }

        /// <summary>
        /// Writes one field of the screen that is current for the register. The current screen type
        /// is read from the control entry "&lt;register&gt;|CALLAZA" and passed on as the screen
        /// key. If the control entry is missing, nothing is written. If the current type is still
        /// empty, the key becomes "&lt;register&gt;|", which matches no seeded entry, so the write
        /// is dropped.
        /// </summary>
        public void CALLAZA_m_SetHDValue(string callaza_a_sLCisPokl, CALLAZA_e_HDInfo callaza_a_eKey, object callaza_a_oValue)
        {
            // The "CALLAZA" entry is a control record, not a real screen. Its FormUID field holds
            // the current screen type, such as "133" or "60090", not a form UID.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, "CALLAZA");


            // If the control record is missing, for example after the dictionary was replaced
            // through the property, the write is skipped and nothing throws.
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];
                // The second argument is a string, so this call goes to the four-parameter
                // overload below with the current screen type as the key part.
                CALLAZA_m_SetHDValue(callaza_a_sLCisPokl, callaza_l_strHDInfo.CALLAZA_p_FormUID, callaza_a_eKey, callaza_a_oValue);
            }
        }

        /// <summary>
        /// Writes one field into the entry for the register and screen type. Nothing happens when
        /// that pair was never added by CALLAZA_m_SetHDValues or the constructor. The value must be
        /// boxed as the exact type the field expects. An int passed for a decimal field throws
        /// InvalidCastException. A null value throws on the unboxing casts and on ToString().
        /// </summary>
        public void CALLAZA_m_SetHDValue(string callaza_a_sLCisPokl, string callaza_a_sFormTypeEx, CALLAZA_e_HDInfo callaza_a_eKey, object callaza_a_oValue)
        {
            // The key is built exactly as in CALLAZA_m_SetHDValues, so only pairs stored there or
            // seeded by the constructor match.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, callaza_a_sFormTypeEx);
            // A missing key ends the method silently; the caller gets no sign that the value was
            // dropped.
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                // The flag becomes false only in the default branch, so an enum value with no case
                // leaves the stored record as it was.
                bool callaza_l_bVysledok = true;
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];

                // Each case converts the object to the field's type. Amounts unbox to decimal,
                // text fields use ToString(), the partial-payment flags unbox to bool, the
                // counters and IDs unbox to int, and the receipt date unboxes to DateTime.
                switch (callaza_a_eKey)
                {
                    #region Sumy
                    case CALLAZA_e_HDInfo.SumaBezDPH:
                        // Unboxing needs the exact type: a boxed 12.5m works, but a boxed double
                        // 12.5 throws InvalidCastException before anything is stored.
                        callaza_l_strHDInfo.CALLAZA_p_SumaBezDPH = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl0:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl0 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl1:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl1 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl2:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl2 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl3:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl3 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl4:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl4 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl5:
                        callaza_l_strHDInfo.CALLAZA_p_SumaZakl5 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH1:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH1 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH2:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH2 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH3:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH3 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH4:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH4 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH5:
                        callaza_l_strHDInfo.CALLAZA_p_SumaDPH5 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaSDPH:
                        callaza_l_strHDInfo.CALLAZA_p_SumaSDPH = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.RabatPerc:
                        callaza_l_strHDInfo.CALLAZA_p_RabatPerc = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.RabatSuma:
                        callaza_l_strHDInfo.CALLAZA_p_RabatSuma = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.RabatSmer:
                        // ToString() accepts any non-null object. A boxed 12.5m would be stored as
                        // the text of the current culture, for example "12,5" under a culture that
                        // uses a decimal comma.
                        callaza_l_strHDInfo.CALLAZA_p_RabatSmer = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.DodVyd:
                        callaza_l_strHDInfo.CALLAZA_p_DodVyd = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.Zaloha:
                        callaza_l_strHDInfo.CALLAZA_p_Zaloha = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.DocTotal:
                        callaza_l_strHDInfo.CALLAZA_p_DocTotal = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.DocTotal_HIDE:
                        // This field is text, even though the matching DocTotal field is a
                        // decimal. A decimal passed here is stored as its culture-formatted
                        // string.
                        callaza_l_strHDInfo.CALLAZA_p_DocTotal_HIDE = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.Total_146:
                        callaza_l_strHDInfo.CALLAZA_p_Total_146 = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.SumaNaUhradu:
                        callaza_l_strHDInfo.CALLAZA_p_SumaNaUhradu = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.HalieroveVyrovnanie:
                        callaza_l_strHDInfo.CALLAZA_p_HalieroveVyrovnanie = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel:
                        callaza_l_strHDInfo.CALLAZA_p_ZaokruhlovaciRozdiel = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.Hotovost:
                        callaza_l_strHDInfo.CALLAZA_p_Hotovost = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.HotovostK:
                        callaza_l_strHDInfo.CALLAZA_p_HotovostK = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.Vydane:
                        callaza_l_strHDInfo.CALLAZA_p_Vydane = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.VydaneK:
                        callaza_l_strHDInfo.CALLAZA_p_VydaneK = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.KodMeny:
                        callaza_l_strHDInfo.CALLAZA_p_KodMeny = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.Pokladnik:
                        callaza_l_strHDInfo.CALLAZA_p_Pokladnik = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.PartialPayment:
                        // Only a boxed bool is accepted here; a string such as "Y" throws
                        // InvalidCastException.
                        callaza_l_strHDInfo.CALLAZA_p_PartialPayment = (bool)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.PartialCompleted:
                        callaza_l_strHDInfo.CALLAZA_p_PartialCompleted = (bool)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.PartialSum:
                        callaza_l_strHDInfo.CALLAZA_p_PartialSum = (decimal)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.RowsData:
                        // Only the reference is stored. Clearing the current screen entry disposes
                        // this table, and any other holder of the same table then sees a disposed
                        // object.
                        callaza_l_strHDInfo.CALLAZA_p_RowsData = (DataTable)callaza_a_oValue;
                        break;
                    #endregion
                    #region Iné
                    case CALLAZA_e_HDInfo.FMMode:
                        // FMMode, ParagonID and PocetKliknutiOK need a boxed int; a boxed long or
                        // short throws InvalidCastException even when its value fits.
                        callaza_l_strHDInfo.CALLAZA_p_FMMode = (int)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.ParagonID:
                        callaza_l_strHDInfo.CALLAZA_p_ParagonID = (int)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.PocetKliknutiOK:
                        callaza_l_strHDInfo.CALLAZA_p_PocetKliknutiOK = (int)callaza_a_oValue;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_FormUID:
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_FormUID = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_CNUM:
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_CNUM = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Footer:
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Footer = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Platidla:
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Platidla = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Paragon:
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Paragon = callaza_a_oValue.ToString();
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_DatParagon:
                        // Needs a boxed DateTime; a date string is not parsed and throws
                        // InvalidCastException.
                        callaza_l_strHDInfo.CALLAZA_p_FDPRGM_DatParagon = (DateTime)callaza_a_oValue;
                        break;
                    #endregion
                    // Any enum value without a case lands here and clears the flag, so no
                    // write-back happens.
                    default:
                        callaza_l_bVysledok = false;
                        break;
                }

                // A failed cast throws before the property assignment, so the record in the
                // dictionary is never left half-written by a bad value.
                if (callaza_l_bVysledok)
                {
                    // Stores the updated record back under the same key that it was read from.
                    callaza_i_dicHDInfo[callaza_l_sHashKey] = callaza_l_strHDInfo;
                }
            }
        }

        /// <summary>
        /// CALLAZA_m_GetHDFormType - Vráti typ aktuálnej obrazovky (default, cancel, payment atď).
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        public string CALLAZA_m_GetHDFormType(string callaza_a_sLCisPokl)
        {
            // The default "" is returned when the control record is missing, so callers cannot
            // tell a missing record from an unset type.
            string callaza_l_sFormTypeEx = "";
            // Reads from the control record only; the records of the screens themselves are not
            // involved.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, "CALLAZA");

            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];
                // The control record's FormUID is the current screen type, as written by
                // CALLAZA_m_SetHDFormType; it is "" right after construction.
                callaza_l_sFormTypeEx = callaza_l_strHDInfo.CALLAZA_p_FormUID;
            }

            return callaza_l_sFormTypeEx;
        }

        /// <summary>
        /// CALLAZA_m_GetHDFormValues
        /// Vráti hodnoty aktuálnej obrazovky (aktuálny typ obrazovky, formUID a mód obrazovky sa ber z default).
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        /// <param name="callaza_a_sFormTypeEx">Typ obrazovky (default, cancel, payment)</param>
        public void CALLAZA_m_GetHDFormValues(string callaza_a_sLCisPokl, out string callaza_a_sFormTypeEx, out string callaza_a_sFormUID, out string a_sFormMode,out string callaza_a_sIsICT)
        {
            // All outputs get defaults first, so callers always receive non-null values when both
            // lookups fail, as long as the stored strings are not null.
            callaza_a_sFormTypeEx = "";
            callaza_a_sFormUID = "";
            a_sFormMode = "";
            // IsICT defaults to "N" here. A seeded record that was never written holds "" instead,
            // because the constructor passes "", so the result is "" for that case.
            callaza_a_sIsICT = "N";

            // First lookup: the control record, to find which screen type is current.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, "CALLAZA");

            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];
                // The screen type is returned even when the second lookup below finds no record
                // for it.
                callaza_a_sFormTypeEx = callaza_l_strHDInfo.CALLAZA_p_FormUID;

                // Second lookup: the current screen's own record. With an unset type the key is
                // "<register>|", which no seeded entry matches, so only the type output is filled.
                callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, callaza_a_sFormTypeEx);
                if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
                {
                    callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];
                    // This FormUID comes from the screen record and is a real form identifier,
                    // unlike the control record's FormUID, which holds a screen type.
                    callaza_a_sFormUID = callaza_l_strHDInfo.CALLAZA_p_FormUID;
                    a_sFormMode = callaza_l_strHDInfo.p_FormMode;
                    callaza_a_sIsICT = callaza_l_strHDInfo.CALLAZA_p_IsICT;
                }
            }
        }

        /// <summary>
        /// CALLAZA_m_GetHDValues
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        /// <param name="callaza_a_sFormTypeEx">Typ obrazovky (default, cancel, payment)</param>
        public void CALLAZA_m_GetHDValues(string callaza_a_sLCisPokl, string callaza_a_sFormTypeEx, out string callaza_a_sREF, out string callaza_a_sDocEntry, out string callaza_a_sDocNum, out string callaza_a_sSeries)
        {
            // The four outputs start as "" so a missing key yields empty strings instead of
            // unassigned values.
            callaza_a_sREF = "";
            callaza_a_sDocEntry = "";
            callaza_a_sDocNum = "";
            callaza_a_sSeries = "";

            // Unlike CALLAZA_m_GetHDFormValues, this does not resolve the current screen; the
            // caller must pass the screen type explicitly.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, callaza_a_sFormTypeEx);

            // FormUID, FormMode and IsICT are not returned here; CALLAZA_m_GetHDFormValues returns
            // those for the current screen.
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];

                callaza_a_sREF = callaza_l_strHDInfo.CALLAZA_p_REF;
                callaza_a_sDocEntry = callaza_l_strHDInfo.CALLAZA_p_DocEntry;
                callaza_a_sDocNum = callaza_l_strHDInfo.CALLAZA_p_DocNum;
                callaza_a_sSeries = callaza_l_strHDInfo.CALLAZA_p_Series;
            }
        }

        /// <summary>
        /// Returns one field boxed as object, or null when the key is missing or the enum value has
        /// no case. Unboxing that null into a value type, for example (decimal)result, throws
        /// NullReferenceException, so callers of a possibly unseeded pair must check for null
        /// first.
        /// </summary>
        public object CALLAZA_m_GetHDValue(string callaza_a_sLCisPokl, string callaza_a_sFormTypeEx, CALLAZA_e_HDInfo callaza_a_eKey)
        {
            // Null stays the result for both a missing key and an unhandled enum value; the two
            // cases cannot be told apart.
            object callaza_l_oValue = null;

            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, callaza_a_sFormTypeEx);
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];

                // The cases mirror those of the setter, and each returns the value boxed in the
                // same type that the setter expects, so a value read here can be passed back to
                // the setter unchanged.
                switch (callaza_a_eKey)
                {
                    #region Sumy
                    // Decimal amounts come back boxed as decimal; a caller must unbox them as
                    // decimal, not as double or int.
                    case CALLAZA_e_HDInfo.SumaBezDPH:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaBezDPH;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl0:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl0;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl1:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl1;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl2:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl2;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl3:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl3;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl4:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl4;
                        break;
                    case CALLAZA_e_HDInfo.SumaZakl5:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaZakl5;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH1:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH1;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH2:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH2;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH3:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH3;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH4:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH4;
                        break;
                    case CALLAZA_e_HDInfo.SumaDPH5:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaDPH5;
                        break;
                    case CALLAZA_e_HDInfo.SumaSDPH:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaSDPH;
                        break;
                    case CALLAZA_e_HDInfo.RabatPerc:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_RabatPerc;
                        break;
                    case CALLAZA_e_HDInfo.RabatSuma:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_RabatSuma;
                        break;
                    case CALLAZA_e_HDInfo.RabatSmer:
                        // Text fields come back as string, and for a seeded record that was never
                        // written they hold whatever the freshly constructed record holds.
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_RabatSmer;
                        break;
                    case CALLAZA_e_HDInfo.DodVyd:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_DodVyd;
                        break;
                    case CALLAZA_e_HDInfo.Zaloha:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_Zaloha;
                        break;
                    case CALLAZA_e_HDInfo.DocTotal:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_DocTotal;
                        break;
                    case CALLAZA_e_HDInfo.DocTotal_HIDE:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_DocTotal_HIDE;
                        break;
                    case CALLAZA_e_HDInfo.Total_146:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_Total_146;
                        break;
                    case CALLAZA_e_HDInfo.SumaNaUhradu:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_SumaNaUhradu;
                        break;
                    case CALLAZA_e_HDInfo.HalieroveVyrovnanie:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_HalieroveVyrovnanie;
                        break;
                    case CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_ZaokruhlovaciRozdiel;
                        break;
                    case CALLAZA_e_HDInfo.Hotovost:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_Hotovost;
                        break;
                    case CALLAZA_e_HDInfo.HotovostK:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_HotovostK;
                        break;
                    case CALLAZA_e_HDInfo.Vydane:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_Vydane;
                        break;
                    case CALLAZA_e_HDInfo.VydaneK:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_VydaneK;
                        break;
                    case CALLAZA_e_HDInfo.KodMeny:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_KodMeny;
                        break;
                    case CALLAZA_e_HDInfo.Pokladnik:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_Pokladnik;
                        break;
                    case CALLAZA_e_HDInfo.PartialPayment:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_PartialPayment;
                        break;
                    case CALLAZA_e_HDInfo.PartialCompleted:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_PartialCompleted;
                        break;
                    case CALLAZA_e_HDInfo.PartialSum:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_PartialSum;
                        break;
                    case CALLAZA_e_HDInfo.RowsData:
                        // Returns the stored DataTable reference itself. It is null after
                        // CALLAZA_m_ClearHDValues, and a reference taken before a clear points to
                        // a disposed table afterwards.
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_RowsData;
                        break;
                    #endregion
                    #region Iné
                    case CALLAZA_e_HDInfo.FMMode:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FMMode;
                        break;
                    case CALLAZA_e_HDInfo.ParagonID:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_ParagonID;
                        break;
                    case CALLAZA_e_HDInfo.PocetKliknutiOK:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_PocetKliknutiOK;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_FormUID:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_FormUID;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_CNUM:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_CNUM;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Footer:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Footer;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Platidla:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Platidla;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_Paragon:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Paragon;
                        break;
                    case CALLAZA_e_HDInfo.FDPRGM_DatParagon:
                        callaza_l_oValue = callaza_l_strHDInfo.CALLAZA_p_FDPRGM_DatParagon;
                        break;
                    #endregion
                    // Unhandled enum values return null, the same as a missing key.
                    default:
                        break;
                }
            }

            // The record itself is not changed by a read; only one field's value is handed out.
            return callaza_l_oValue;
        }

        /// <summary>
        /// CALLAZA_m_SetHDFormType - Nastaví typ aktuálnej obrazovky (default, cancel, payment atď).
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        public void CALLAZA_m_SetHDFormType(string callaza_a_sLCisPokl, string callaza_a_sFormTypeEx)
        {
            // Only the control record is touched; the new screen's own record keeps its earlier
            // values.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, "CALLAZA");

            // Without a control record the new type is dropped silently.
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];
                // Any string is accepted, including one that has no record. Current-screen
                // operations then build a key that matches nothing and do nothing.
                callaza_l_strHDInfo.CALLAZA_p_FormUID = callaza_a_sFormTypeEx;
                callaza_i_dicHDInfo[callaza_l_sHashKey] = callaza_l_strHDInfo;
            }
        }

        /// <summary>
        /// CALLAZA_m_ClearHDValues - vynuluje hodnoty v hlavnej dynamickej forme.
        /// </summary>
        /// <param name="callaza_a_sLCisPokl">Logické číslo pokladne</param>
        public void CALLAZA_m_ClearHDValues(string callaza_a_sLCisPokl)
        {
            // Resets the entry of the current screen, such as "<register>|133", whose type is read
            // from the control entry "<register>|CALLAZA". The control entry keeps the current
            // screen type.
            string callaza_l_sHashKey = string.Format(@"{0}|{1}", callaza_a_sLCisPokl, CALLAZA_m_GetHDFormType(callaza_a_sLCisPokl));

            // With no current type, or a type that has no record, the key matches nothing and the
            // method does nothing.
            if (callaza_i_dicHDInfo.ContainsKey(callaza_l_sHashKey))
            {
                CALLAZA_HDInfoStruct callaza_l_strHDInfo = callaza_i_dicHDInfo[callaza_l_sHashKey];

                // The form identifiers of the current screen are cleared as well as its amounts,
                // so CALLAZA_m_GetHDFormValues then returns "" for FormUID and FormMode.
                callaza_l_strHDInfo.CALLAZA_p_FormUID = "";
                callaza_l_strHDInfo.p_FormMode = "";
                callaza_l_strHDInfo.CALLAZA_p_REF = "";
                callaza_l_strHDInfo.CALLAZA_p_DocEntry = "";
                callaza_l_strHDInfo.CALLAZA_p_DocNum = "";
                callaza_l_strHDInfo.CALLAZA_p_Series = "";
                // IsICT is reset to "N" here, to match the default returned by
                // CALLAZA_m_GetHDFormValues.
                callaza_l_strHDInfo.CALLAZA_p_IsICT = "N";

                // Each amount goes back to zero, except Hotovost below.
                callaza_l_strHDInfo.CALLAZA_p_SumaBezDPH = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl0 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl1 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl2 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl3 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl4 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaZakl5 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH1 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH2 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH3 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH4 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaDPH5 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaSDPH = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_RabatPerc = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_RabatSuma = 0.0M;
                // The text fields reset to "", the same value the constructor gives the identifier
                // fields.
                callaza_l_strHDInfo.CALLAZA_p_RabatSmer = "";
                callaza_l_strHDInfo.CALLAZA_p_DodVyd = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_Zaloha = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_DocTotal = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_DocTotal_HIDE = "";
                callaza_l_strHDInfo.CALLAZA_p_Total_146 = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_SumaNaUhradu = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_HalieroveVyrovnanie = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_ZaokruhlovaciRozdiel = 0.0M;
                // Unlike the other amounts, Hotovost resets to -1.0; code reading it after a clear
                // gets -1.0, not 0.
                callaza_l_strHDInfo.CALLAZA_p_Hotovost = -1.0M;
                callaza_l_strHDInfo.CALLAZA_p_HotovostK = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_Vydane = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_VydaneK = 0.0M;
                callaza_l_strHDInfo.CALLAZA_p_KodMeny = "";
                callaza_l_strHDInfo.CALLAZA_p_Pokladnik = "";
                callaza_l_strHDInfo.CALLAZA_p_PartialPayment = false;
                callaza_l_strHDInfo.CALLAZA_p_PartialCompleted = false;
                callaza_l_strHDInfo.CALLAZA_p_PartialSum = 0.0M;
                // The table is disposed only when one is present, then the field is set to null. A
                // later GetHDValue for RowsData returns null, not the disposed table.
                if (callaza_l_strHDInfo.CALLAZA_p_RowsData != null)
                {
                    // Disposing here affects every holder of this same table, including the caller
                    // that first passed it to the setter.
                    callaza_l_strHDInfo.CALLAZA_p_RowsData.Dispose();
                    callaza_l_strHDInfo.CALLAZA_p_RowsData = null;
                }

                // The counters and IDs reset to 0, which a caller can read back as a boxed int.
                callaza_l_strHDInfo.CALLAZA_p_FMMode = 0;
                callaza_l_strHDInfo.CALLAZA_p_ParagonID = 0;
                callaza_l_strHDInfo.CALLAZA_p_PocetKliknutiOK = 0;
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_FormUID = "";
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_CNUM = "";
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Footer = "";
                // The reset value is this fixed six-part semicolon-separated string, not an empty
                // string, so readers of this field must handle it.
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Platidla = "0;0;0;0;0;0";
                // Reset to "N", not to "", unlike the other text fields.
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_Paragon = "N";
                // The date resets to the current local time, so two clears at different moments
                // leave different values.
                callaza_l_strHDInfo.CALLAZA_p_FDPRGM_DatParagon = DateTime.Now;

                // This stores the cleared record back under the current screen key so the resets
                // take effect.
                callaza_i_dicHDInfo[callaza_l_sHashKey] = callaza_l_strHDInfo;
            }
        }

    }
}
