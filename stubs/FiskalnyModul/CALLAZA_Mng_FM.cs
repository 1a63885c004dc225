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
        void Display(string sName, string sRow1t, string sRow2t);
        void Display_TS(string sName, string sRow1t, string sRow2t, string sPath, int iLoop, int iAttempts);
        void KopiaDU(string sName, string sKey);
        void KopiaDU_TS(string sName, string sKey, string sPath, int iLoop, int iAttempts);
        void KopiaParagonFM(string sName, string sKodFM);
        void KopiaParagonFM_TS(string sName, string sKodFM, string sPath, int iLoop, int iAttempts, ref Hashtable htZdanenie);
        void KorekciaPlatidiel(string sName, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string sLog, bool bPrint);
        void KorekciaPlatidiel_TS(string sName, ref Hashtable htParamsIn, ArrayList alVstupneHodnoty, ref Hashtable htParamsOut, string sLog, bool bPrint, string sPath, int iLoop, int iAttempts);
        void NacitajHodnotyZapisaneNaFM(ref Hashtable ht);
        void NacitajHodnotyZapisaneNaFM_TS(ref Hashtable ht, string sPath, string sName, int iLoop, int iAttempts);
        bool NastavCas(string sPassword, string sName);
        bool NastavCas_TS(string sPassword, string sName, string sPath, int iLoop, int iAttempts);
        void OtvorSuplik(string sName);
        void OtvorSuplik_TS(string sName, string sPath, int iLoop, int iAttempts);
        int StartLibProcedure();
        void StornoParagonuFM(DataTable dtRiadky, string sMOD, string sName, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand);
        void StornoParagonuFM_TS(DataTable dtRiadky, string sMOD, string sPath, string sName, int iLoop, int iAttempts, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htZdanenie, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand);
        void TlacParagonFM(DataTable dtRiadky, string sMOD, string sName, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand, string sLog);
        void TlacParagonFM_TS(DataTable dtRiadky, string sMOD, string sPath, string sName, int iLoop, int iAttempts, ArrayList alKodFiskalu, string[] sCashCard, string sRetPreFM, ref Hashtable htHodnoty, Hashtable htSercisSarze, bool bJCD, bool bSKRE, string sAfterCommand, string sLog);
        void TlacPoslednyParagonFM(string sName);
        void TlacPoslednyParagonFM_TS(string sName, string sPath, int iLoop, int iAttempts);
        void TlacText(string sName, ArrayList aPrintBuffer);
        void TlacText_TS(string sName, ArrayList aPrintBuffer, string sPath, int iLoop, int iAttempts);
        void TlacUzavierkaFM(string sName, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS);
        void TlacUzavierkaFM_TS(string sName, string sDoklUzav, ref Hashtable htPostData, ref Hashtable htResult, string sIDS_DS, string sPath, int iLoop, int iAttempts);
        void VytvorKopiuKP(string sName, string sDate);
        void VytvorKopiuKP_TS(string sName, string sDate, string sPath, int iLoop, int iAttempts);
    }

    public interface IFiskalnyModul2010 : IFiskalnyModul
    {
        void NastavTestRezim(bool bTest, string sName, ref Hashtable htVratProm);
        void NastavTestRezim_TS(bool bTest, string sName, ref Hashtable htVratProm, string sPath, int iLoop, int iAttempts);
        void VkladVyber(string sName, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText);
        void VkladVyber_TS(string sName, ref Hashtable htPostData, decimal dOpSHOT2, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText, string sPath, int iLoop, int iAttempts);
    }

    public interface IFiskalnyModuleKasa : IFiskalnyModul
    {
        string GetError(string sRet);
        void VkladVyber(string sName, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText);
        void VkladVyber_TS(string sName, ref Hashtable htPostData, decimal dOpSHOT2, string sTitles, ref Hashtable htResult, string sIDS_DS, bool bPrint, string sMemoText, string sPath, int iLoop, int iAttempts);
    }
}

// Namespaces the add-on imports but takes no type from.
namespace FiskalnyModul { internal static class NamespaceMarker { } }
namespace IJ.FiskalnyModul { internal static class NamespaceMarker { } }
namespace CALLAZA.FiskalnyModul.FiskalnyRegistrator.FiskalnePamati { internal static class NamespaceMarker { } }
