/*
 * Assigns sequential numbers to the header fields of a register document. Only the first two
 * members are set explicitly, so each later member takes the previous value plus one, running from
 * FormUID at 2 to FDPRGM_DatParagon at 51.
 */
using System.Dynamic;
using System.Security;
using System.Diagnostics.Contracts;

namespace CALLAZA.REGPOKLADNA
{
    public enum CALLAZA_e_HDInfo
    {
        LCisPokl = 0,
        FormTypeEx = 1,
        /// <summary>
        /// Inserting or removing a member here shifts the number of every member below it.
        /// </summary>
        FormUID,
            REF,
            DocEntry, 
            DocNum,
            Series,
            IsICT,
            SumaBezDPH,
            SumaZakl0,
            SumaZakl1,
            SumaZakl2,
            SumaZakl3,
            SumaZakl4,
            SumaZakl5,
            SumaDPH,
            SumaDPH1,
            SumaDPH2,
            SumaDPH3,
            SumaDPH4,
            SumaDPH5,
            SumaSDPH,
            RabatPerc,
            RabatSuma,
            RabatSmer,
            DodVyd,
            Zaloha,
            DocTotal,
            DocTotal_HIDE,
            Total_146,
            SumaNaUhradu,
            HalieroveVyrovnanie,
            ZaokruhlovaciRozdiel,
            Hotovost,
            HotovostK,
            Vydane,
            VydaneK,
            KodMeny,
        Pokladnik,
        PartialPayment, //pre kupujucich IC pri castokove platbe vzdy false
        PartialCompleted, //pre kupujucich IC pri castokove platbe len ked je celkom uhradena
        PartialSum,
            RowsData,
            FMMode, //0 - normal, 1 - test, 2 - training
            ParagonID,
            PocetKliknutiOK,
        /// <summary>
        /// The FDPRGM_ members continue the same sequence, with FDPRGM_FormUID at 46 and
        /// FDPRGM_DatParagon at 51.
        /// </summary>
        FDPRGM_FormUID,
        FDPRGM_CNUM,
        FDPRGM_Footer,
        FDPRGM_Platidla,
        FDPRGM_Paragon,
        FDPRGM_DatParagon
    }
} 
