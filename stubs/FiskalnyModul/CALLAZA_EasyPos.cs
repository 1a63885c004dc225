// Stand-in of the fiscal printer and its library: the two library classes the add-on creates (2010 and eKasa), delegating to the device.
using System;
using System.Collections;
using System.Data;

namespace CALLAZA.FiskalnyModul.Easypos
{
    /// <summary>What both libraries do alike; the eKasa flag selects the device's answers of that library.</summary>
    public abstract class CALLAZA_EasyPos
    {
        private readonly bool callaza_i_bKasa;
        protected CALLAZA_EasyPos(bool bKasa) { callaza_i_bKasa = bKasa; }
        public int StartLibProcedure() { return CALLAZA_FM_Zariadenie.CALLAZA_m_Start(); }
        public static Hashtable VratHodnotyZRegFM(string sRegister) { return CALLAZA_FM_Zariadenie.CALLAZA_m_Register(sRegister); }
        public void NacitajHodnotyZapisaneNaFM(ref Hashtable ht) { CALLAZA_FM_Zariadenie.CALLAZA_m_Citaj(ht, callaza_i_bKasa); }
        public void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable ht, string sPath, string sName, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Citaj(ht, callaza_i_bKasa); }
        public void TlacParagonFM(DataTable dtRiadky, string sMOD, string sName, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand, string sLog)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_Paragon(false, dtRiadky, sMOD, sCashCard, sRetPreFM, htHodnoty, htSercisSarze, bJCD, bSKRE, sAfterCommand, callaza_i_bKasa); }
        public void TlacParagonFM_TS(DataTable dtRiadky, string sMOD, string sPath, string sName, int iLoop, int iAttempts, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand, string sLog)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_Paragon(false, dtRiadky, sMOD, sCashCard, sRetPreFM, htHodnoty, htSercisSarze, bJCD, bSKRE, sAfterCommand, callaza_i_bKasa); }
        public void StornoParagonuFM(DataTable dtRiadky, string sMOD, string sName, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_Paragon(true, dtRiadky, sMOD, sCashCard, sRetPreFM, htZdanenie, htSercisSarze, bJCD, bSKRE, sAfterCommand, callaza_i_bKasa); }
        public void StornoParagonuFM_TS(DataTable dtRiadky, string sMOD, string sPath, string sName, int iLoop, int iAttempts, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_Paragon(true, dtRiadky, sMOD, sCashCard, sRetPreFM, htZdanenie, htSercisSarze, bJCD, bSKRE, sAfterCommand, callaza_i_bKasa); }
        public void KopiaParagonFM(string sName, string sKodFM) { CALLAZA_FM_Zariadenie.CALLAZA_m_Kopia(sKodFM, null, callaza_i_bKasa); }
        public void KopiaParagonFM_TS(string sName, string sKodFM, string sPath, int iLoop, int iAttempts, ref Hashtable htZdanenie) { CALLAZA_FM_Zariadenie.CALLAZA_m_Kopia(sKodFM, htZdanenie, callaza_i_bKasa); }
        public void TlacPoslednyParagonFM(string sName) { CALLAZA_FM_Zariadenie.CALLAZA_m_PoslednyParagon(); }
        public void TlacPoslednyParagonFM_TS(string sName, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_PoslednyParagon(); }
        public void TlacUzavierkaFM(string sName, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS) { CALLAZA_FM_Zariadenie.CALLAZA_m_Uzavierka(sDoklUzav, htPostData, htResult, sIDS_DS, callaza_i_bKasa); }
        public void TlacUzavierkaFM_TS(string sName, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Uzavierka(sDoklUzav, htPostData, htResult, sIDS_DS, callaza_i_bKasa); }
        public void KopiaDU(string sName, string sKey) { CALLAZA_FM_Zariadenie.CALLAZA_m_KopiaDU(sKey); }
        public void KopiaDU_TS(string sName, string sKey, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_KopiaDU(sKey); }
        public void KorekciaPlatidiel(string sName, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string sLog, bool bPrint) { CALLAZA_FM_Zariadenie.CALLAZA_m_Korekcia(alVstupneHodnoty, htParamsIn, htParamsOut, callaza_i_bKasa); }
        public void KorekciaPlatidiel_TS(string sName, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string sLog, bool bPrint, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Korekcia(alVstupneHodnoty, htParamsIn, htParamsOut, callaza_i_bKasa); }
        public void TlacText(string sName, ArrayList aPrintBuffer) { CALLAZA_FM_Zariadenie.CALLAZA_m_Text(aPrintBuffer); }
        public void TlacText_TS(string sName, ArrayList aPrintBuffer, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Text(aPrintBuffer); }
        public void OtvorSuplik(string sName) { CALLAZA_FM_Zariadenie.CALLAZA_m_Suplik(); }
        public void OtvorSuplik_TS(string sName, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Suplik(); }
        public void Display(string sName, string sRow1t, string sRow2t) { CALLAZA_FM_Zariadenie.CALLAZA_m_Display(sRow1t, sRow2t); }
        public void Display_TS(string sName, string sRow1t, string sRow2t, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_Display(sRow1t, sRow2t); }
        public bool NastavCas(string sPassword, string sName) { return CALLAZA_FM_Zariadenie.CALLAZA_m_NastavCas(); }
        public bool NastavCas_TS(string sPassword, string sName, string sPath, int iLoop, int iAttempts) { return CALLAZA_FM_Zariadenie.CALLAZA_m_NastavCas(); }
        public void VytvorKopiuKP(string sName, string sDate) { CALLAZA_FM_Zariadenie.CALLAZA_m_KopiaKP(sDate); }
        public void VytvorKopiuKP_TS(string sName, string sDate, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_KopiaKP(sDate); }
    }

    public class CALLAZA_EasyPos2010 : CALLAZA_EasyPos, IFiskalnyModul2010
    {
        public CALLAZA_EasyPos2010() : base(false) { }
        public void VkladVyber(string sName, ref Hashtable htPostData, decimal dSuma, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_VkladVyber(dSuma, sIDS_DS, sMemoText, htPostData, htResult, false); }
        public void VkladVyber_TS(string sName, ref Hashtable htPostData, decimal dSuma, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText, string sPath, int iLoop, int iAttempts)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_VkladVyber(dSuma, sIDS_DS, sMemoText, htPostData, htResult, false); }
        public void NastavTestRezim(bool bTest, string sName, ref Hashtable htVratProm) { CALLAZA_FM_Zariadenie.CALLAZA_m_TestRezim(bTest, htVratProm); }
        public void NastavTestRezim_TS(bool bTest, string sName, ref Hashtable htVratProm, string sPath, int iLoop, int iAttempts) { CALLAZA_FM_Zariadenie.CALLAZA_m_TestRezim(bTest, htVratProm); }
    }

    public class CALLAZA_EasyPoseKasa : CALLAZA_EasyPos, IFiskalnyModuleKasa
    {
        public CALLAZA_EasyPoseKasa() : base(true) { }
        public string GetError(string sRet) { return CALLAZA_FM_Zariadenie.CALLAZA_m_Chyba(sRet); }
        public void VkladVyber(string sName, ref Hashtable htPostData, decimal dSuma, string sTitles, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_VkladVyber(dSuma, sIDS_DS, sMemoText, htPostData, htResult, true); }
        public void VkladVyber_TS(string sName, ref Hashtable htPostData, decimal dSuma, string sTitles, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText, string sPath, int iLoop, int iAttempts)
        { CALLAZA_FM_Zariadenie.CALLAZA_m_VkladVyber(dSuma, sIDS_DS, sMemoText, htPostData, htResult, true); }

        /// <summary>Numeric keys of the eKasa values (layout of version 35001 and later; the add-on reassigns them for older versions).</summary>
        public static class GetValue
        {
            public static string B_d1 { get; set; } = "95";
            public static string B_d2 { get; set; } = "98";
            public static string B_hv { get; set; } = "90";
            public static string B_sum { get; set; } = "89";
            public static string B_z0 { get; set; } = "91";
            public static string B_z1 { get; set; } = "94";
            public static string B_z2 { get; set; } = "97";
            public static string DUdocs { get; set; } = "80";
            public static string Doklad { get; set; } = "81";
            public static string Sden_d1 { get; set; } = "66";
            public static string Sden_d1_U { get; set; } = "204";
            public static string Sden_d2 { get; set; } = "69";
            public static string Sden_d2_U { get; set; } = "206";
            public static string Sden_date { get; set; } = "61";
            public static string Sden_docs { get; set; } = "50";
            public static string Sden_docs2 { get; set; } = "51";
            public static string Sden_hv { get; set; } = "47";
            public static string Sden_paragon_docs { get; set; } = "82";
            public static string Sden_plat1 { get; set; } = "52";
            public static string Sden_plat1_U { get; set; } = "207";
            public static string Sden_plat2 { get; set; } = "53";
            public static string Sden_plat2_U { get; set; } = "208";
            public static string Sden_plat3 { get; set; } = "54";
            public static string Sden_plat3_U { get; set; } = "209";
            public static string Sden_plat4 { get; set; } = "55";
            public static string Sden_plat4_U { get; set; } = "210";
            public static string Sden_plat5 { get; set; } = "56";
            public static string Sden_plat5_U { get; set; } = "211";
            public static string Sden_plat6 { get; set; } = "57";
            public static string Sden_plat6_U { get; set; } = "212";
            public static string Sden_sum { get; set; } = "60";
            public static string Sden_z0 { get; set; } = "62";
            public static string Sden_z0_U { get; set; } = "202";
            public static string Sden_z1 { get; set; } = "65";
            public static string Sden_z1_U { get; set; } = "203";
            public static string Sden_z2 { get; set; } = "68";
            public static string Sden_z2_U { get; set; } = "205";
            public static string Skasa { get; set; } = "58";
            public static string Skasa2 { get; set; } = "59";
            public static string hotovost { get; set; } = "119";
            public static string riadok_hlavicky1 { get; set; } = "120";
            public static string riadok_hlavicky10 { get; set; } = "129";
            public static string riadok_hlavicky11 { get; set; } = "130";
            public static string riadok_hlavicky12 { get; set; } = "131";
            public static string riadok_hlavicky13 { get; set; } = "132";
            public static string riadok_hlavicky14 { get; set; } = "133";
            public static string riadok_hlavicky2 { get; set; } = "121";
            public static string riadok_hlavicky3 { get; set; } = "122";
            public static string riadok_hlavicky4 { get; set; } = "123";
            public static string riadok_hlavicky5 { get; set; } = "124";
            public static string riadok_hlavicky6 { get; set; } = "125";
            public static string riadok_hlavicky7 { get; set; } = "126";
            public static string riadok_hlavicky8 { get; set; } = "127";
            public static string riadok_hlavicky9 { get; set; } = "128";
            public static string vydavok { get; set; } = "115";
        }
    }
}
