// Stand-in of the fiscal printer and its library: static settings the add-on hands to the library, VAT-rate list, interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace CALLAZA.FiskalnyModul
{
    /// <summary>VAT rates of the device as the add-on hands them over (key "10".."14" -> rate text).</summary>
    public class CALLAZA_SadzbyDPH
    {
        private readonly List<KeyValuePair<string, string>> callaza_i_lSadzby = new List<KeyValuePair<string, string>>();
        public int Count { get { return callaza_i_lSadzby.Count; } }
        public void Add(string sKey, string sRate) { callaza_i_lSadzby.Add(new KeyValuePair<string, string>(sKey, sRate)); }
        public void Clear() { callaza_i_lSadzby.Clear(); }
    }

    /// <summary>Settings of the library, set by the add-on after it has read the register record.</summary>
    public static class CALLAZA_Mng_FM
    {
        private static readonly CALLAZA_SadzbyDPH callaza_i_clsSadzby = new CALLAZA_SadzbyDPH();
        public static bool BezRezaca { get; set; }
        public static string CestaKSuboru { get; set; }
        public static bool ExportujEsc { get; set; }
        public static bool IsEP2016 { get; set; }
        public static bool IsEPeKasa { get; set; }
        public static bool IsInOutDat { get; set; }
        public static string KodovanieBlocku { get; set; }
        public static string MenaBlocku { get; set; }
        public static CALLAZA_SadzbyDPH SadzbyDPH { get { return callaza_i_clsSadzby; } }
        public static bool SuplikPredDokladom { get; set; }
        public static bool TlacFreeText { get; set; }
        public static bool TlacLogo { get; set; }
        public static bool TlacSarze { get; set; }
        public static bool TlacSercis { get; set; }
        public static bool ZapisFM { get; set; }
    }

    /// <summary>What both device libraries offer alike.</summary>
    public interface IFiskalnyModul
    {
        void Display(string p0, string sRow1t, string sRow2t);
        void Display_TS(string p0, string sRow1t, string sRow2t, string p3, int p4, int p5);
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
        void VytvorKopiuKP(string p0, string sDate);
        void VytvorKopiuKP_TS(string p0, string sDate, string p2, int p3, int p4);
    }

    public interface IFiskalnyModul2010 : IFiskalnyModul
    {
        void NastavTestRezim(bool p0, string p1, ref Hashtable htVratProm);
        void NastavTestRezim_TS(bool p0, string p1, ref Hashtable htVratProm, string p3, int p4, int p5);
        void VkladVyber(string p0, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool p5, string sMemoText);
        void VkladVyber_TS(string p0, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool p5, string sMemoText, string p7, int p8, int p9);
    }

    public interface IFiskalnyModuleKasa : IFiskalnyModul
    {
        string GetError(string sRet);
        void VkladVyber(string p0, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool p6, string sMemoText);
        void VkladVyber_TS(string p0, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool p6, string sMemoText, string p8, int p9, int p10);
    }
}

// Namespaces the add-on imports but takes no type from.
namespace FiskalnyModul { internal static class NamespaceMarker { } }
namespace IJ.FiskalnyModul { internal static class NamespaceMarker { } }
namespace CALLAZA.FiskalnyModul.FiskalnyRegistrator.FiskalnePamati { internal static class NamespaceMarker { } }
