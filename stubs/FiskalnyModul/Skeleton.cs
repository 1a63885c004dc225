// Stand-in of the fiscal printer device and its library (CALLAZA.FiskalnyModul): skeleton of the members the add-on uses.
using System;
using System.Collections;
using System.Data;

namespace CALLAZA.FiskalnyModul
{
    public class CALLAZA_SadzbyDPH
    {
        public int Count { get; set; }
        public void Add(string p0, string p1) { throw new System.NotImplementedException(); }
        public void Clear() { throw new System.NotImplementedException(); }
    }

    public static class CALLAZA_Mng_FM
    {
        public static bool BezRezaca { get; set; }
        public static string CestaKSuboru { get; set; }
        public static bool ExportujEsc { get; set; }
        public static bool IsEP2016 { get; set; }
        public static bool IsEPeKasa { get; set; }
        public static bool IsInOutDat { get; set; }
        public static string KodovanieBlocku { get; set; }
        public static string MenaBlocku { get; set; }
        public static CALLAZA_SadzbyDPH SadzbyDPH { get; set; }
        public static bool SuplikPredDokladom { get; set; }
        public static bool TlacFreeText { get; set; }
        public static bool TlacLogo { get; set; }
        public static bool TlacSarze { get; set; }
        public static bool TlacSercis { get; set; }
        public static bool ZapisFM { get; set; }
    }

    public interface IFiskalnyModul2010
    {
        void Display(string p0, string sRow1t, string sRow2t);
        void Display_TS(string p0, string sRow1t, string sRow2t, string p3, int p4, int p5);
        void KopiaDU(string p0, string sNUZ);
        void KopiaDU_TS(string p0, string sNUZ, string p2, int p3, int p4);
        void KopiaParagonFM(string p0, string sKodFM);
        void KopiaParagonFM_TS(string p0, string sKodFM, string p2, int p3, int p4, ref Hashtable htZdanenie);
        void KorekciaPlatidiel(string p0, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string p4, bool p5);
        void KorekciaPlatidiel_TS(string p0, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string p4, bool p5, string p6, int p7, int p8);
        void NacitajHodnotyZapisaneNaFM(ref Hashtable p0);
        void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable p0, string p1, string p2, int p3, int p4);
        bool NastavCas(string p0, string p1);
        bool NastavCas_TS(string p0, string p1, string p2, int p3, int p4);
        void NastavTestRezim(bool p0, string p1, ref Hashtable htVratProm);
        void NastavTestRezim_TS(bool p0, string p1, ref Hashtable htVratProm, string p3, int p4, int p5);
        void OtvorSuplik(string p0);
        void OtvorSuplik_TS(string p0, string p1, int p2, int p3);
        int StartLibProcedure();
        void StornoParagonuFM(DataTable dtRiadky, string sMOD, string p2, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool p8, bool bSKRE, string sAfterCommand);
        void StornoParagonuFM_TS(DataTable dtRiadky, string sMOD, string p2, string p3, int p4, int p5, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool p11, bool bSKRE, string sAfterCommand);
        void TlacParagonFM(DataTable dtRiadky, string sMOD, string p2, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool p8, bool bSKRE, string sAfterCommand, string p11);
        void TlacParagonFM_TS(DataTable dtRiadky, string sMOD, string p2, string p3, int p4, int p5, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool p11, bool bSKRE, string sAfterCommand, string p14);
        void TlacPoslednyParagonFM(string p0);
        void TlacPoslednyParagonFM_TS(string p0, string p1, int p2, int p3);
        void TlacText(string p0, ArrayList aPrintBuffer);
        void TlacText_TS(string p0, ArrayList aPrintBuffer, string p2, int p3, int p4);
        void TlacUzavierkaFM(string p0, string p1, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS);
        void TlacUzavierkaFM_TS(string p0, string p1, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS, string p5, int p6, int p7);
        void VkladVyber(string p0, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool p5, string sMemoText);
        void VkladVyber_TS(string p0, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool p5, string sMemoText, string p7, int p8, int p9);
        void VytvorKopiuKP(string p0, string sDate);
        void VytvorKopiuKP_TS(string p0, string sDate, string p2, int p3, int p4);
    }

    public interface IFiskalnyModuleKasa
    {
        void Display(string p0, string sRow1t, string sRow2t);
        void Display_TS(string p0, string sRow1t, string sRow2t, string p3, int p4, int p5);
        string GetError(string sRet);
        void KopiaDU(string p0, string sKey);
        void KopiaDU_TS(string p0, string sKey, string p2, int p3, int p4);
        void KopiaParagonFM(string p0, string sKodFM);
        void KopiaParagonFM_TS(string p0, string sKodFM, string p2, int p3, int p4, ref Hashtable htZdanenie);
        void KorekciaPlatidiel(string p0, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string p4, bool p5);
        void KorekciaPlatidiel_TS(string p0, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string p4, bool p5, string p6, int p7, int p8);
        void NacitajHodnotyZapisaneNaFM(ref Hashtable p0);
        void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable p0, string p1, string p2, int p3, int p4);
        bool NastavCas(string p0, string p1);
        bool NastavCas_TS(string p0, string p1, string p2, int p3, int p4);
        void OtvorSuplik(string p0);
        void OtvorSuplik_TS(string p0, string p1, int p2, int p3);
        int StartLibProcedure();
        void StornoParagonuFM(DataTable dtRiadky, string sMOD, string p2, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool p8, bool bSKRE, string sAfterCommand);
        void StornoParagonuFM_TS(DataTable dtRiadky, string sMOD, string p2, string p3, int p4, int p5, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool p11, bool bSKRE, string sAfterCommand);
        void TlacParagonFM(DataTable dtRiadky, string sMOD, string p2, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool p8, bool bSKRE, string sAfterCommand, string p11);
        void TlacParagonFM_TS(DataTable dtRiadky, string sMOD, string p2, string p3, int p4, int p5, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool p11, bool bSKRE, string sAfterCommand, string p14);
        void TlacPoslednyParagonFM(string p0);
        void TlacPoslednyParagonFM_TS(string p0, string p1, int p2, int p3);
        void TlacText(string p0, ArrayList aPrintBuffer);
        void TlacText_TS(string p0, ArrayList aPrintBuffer, string p2, int p3, int p4);
        void TlacUzavierkaFM(string p0, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS);
        void TlacUzavierkaFM_TS(string p0, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS, string p5, int p6, int p7);
        void VkladVyber(string p0, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool p6, string sMemoText);
        void VkladVyber_TS(string p0, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool p6, string sMemoText, string p8, int p9, int p10);
        void VytvorKopiuKP(string p0, string sDate);
        void VytvorKopiuKP_TS(string p0, string sDate, string p2, int p3, int p4);
    }
}

namespace CALLAZA.FiskalnyModul.Easypos
{
    public class CALLAZA_EasyPos2010
    {
        public static Hashtable VratHodnotyZRegFM(string p0) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_EasyPoseKasa
    {
        public static Hashtable VratHodnotyZRegFM(string sErrCode2) { throw new System.NotImplementedException(); }
        public static class GetValue
        {
            public static string B_d1 { get; set; }
            public static string B_d2 { get; set; }
            public static string B_hv { get; set; }
            public static string B_sum { get; set; }
            public static string B_z0 { get; set; }
            public static string B_z1 { get; set; }
            public static string B_z2 { get; set; }
            public static string DUdocs { get; set; }
            public static string Doklad { get; set; }
            public static string Sden_d1 { get; set; }
            public static string Sden_d1_U { get; set; }
            public static string Sden_d2 { get; set; }
            public static string Sden_d2_U { get; set; }
            public static string Sden_date { get; set; }
            public static string Sden_docs { get; set; }
            public static string Sden_docs2 { get; set; }
            public static string Sden_hv { get; set; }
            public static string Sden_paragon_docs { get; set; }
            public static string Sden_plat1 { get; set; }
            public static string Sden_plat1_U { get; set; }
            public static string Sden_plat2 { get; set; }
            public static string Sden_plat2_U { get; set; }
            public static string Sden_plat3 { get; set; }
            public static string Sden_plat3_U { get; set; }
            public static string Sden_plat4 { get; set; }
            public static string Sden_plat4_U { get; set; }
            public static string Sden_plat5 { get; set; }
            public static string Sden_plat5_U { get; set; }
            public static string Sden_plat6 { get; set; }
            public static string Sden_plat6_U { get; set; }
            public static string Sden_sum { get; set; }
            public static string Sden_z0 { get; set; }
            public static string Sden_z0_U { get; set; }
            public static string Sden_z1 { get; set; }
            public static string Sden_z1_U { get; set; }
            public static string Sden_z2 { get; set; }
            public static string Sden_z2_U { get; set; }
            public static string Skasa { get; set; }
            public static string Skasa2 { get; set; }
            public static string hotovost { get; set; }
            public static string riadok_hlavicky1 { get; set; }
            public static string riadok_hlavicky10 { get; set; }
            public static string riadok_hlavicky11 { get; set; }
            public static string riadok_hlavicky12 { get; set; }
            public static string riadok_hlavicky13 { get; set; }
            public static string riadok_hlavicky14 { get; set; }
            public static string riadok_hlavicky2 { get; set; }
            public static string riadok_hlavicky3 { get; set; }
            public static string riadok_hlavicky4 { get; set; }
            public static string riadok_hlavicky5 { get; set; }
            public static string riadok_hlavicky6 { get; set; }
            public static string riadok_hlavicky7 { get; set; }
            public static string riadok_hlavicky8 { get; set; }
            public static string riadok_hlavicky9 { get; set; }
            public static string vydavok { get; set; }
        }
    }
}

// Namespaces the add-on imports but takes no type from.
namespace FiskalnyModul { internal static class NamespaceMarker { } }
namespace IJ.FiskalnyModul { internal static class NamespaceMarker { } }
namespace CALLAZA.FiskalnyModul.FiskalnyRegistrator.FiskalnePamati { internal static class NamespaceMarker { } }
