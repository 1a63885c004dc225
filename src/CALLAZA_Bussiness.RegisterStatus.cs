/*
 * Business helpers for a point-of-sale add-on on the SAP Business One UI API. The date helpers
 * convert between SAP form items, DateTime and SQL date strings. m_StavInfo fills a caller-owned
 * status Hashtable that puts day totals from the database (CALLAZA_m_GetTrzInfo) beside totals
 * read from the fiscal module through CALLAZA_m_GetSumaVPokladni. It reads the module only after a
 * database row is found. m_KorekciaHot and m_Zaokr5c round cash amounts to multiples of 0.05 and
 * report the correction this causes.
 */
using System;
using System.Collections;
using System.Data;
using DataTable = System.Data.DataTable;
using System.Globalization;

using SAPbouiCOM;

using CALLAZA.Base;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.DataLayer;
using CALLAZA.FiskalnyModul.Easypos;

using GetValue = CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue;


namespace CALLAZA.REGPOKLADNA
{
	public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
	{
        //Base
        #region Base

        public DateTime m_SapDateTime(Form a_sboForm, string a_sDateItem, string a_sHHItem, string a_sMMItem, string a_sSSItem)
        {
            // Reads the four form items, converts the date text from SAP format to SQL format,
            // then hands all four strings to the string overload below, which builds the DateTime.
            DateTime dResult;
            try
            {
                string sDate = CALLAZA_m_GetItemValue(a_sboForm, a_sDateItem).ToString();
                string sHH = CALLAZA_m_GetItemValue(a_sboForm, a_sHHItem).ToString();
                string sMM = CALLAZA_m_GetItemValue(a_sboForm, a_sMMItem).ToString();
                string sSS = CALLAZA_m_GetItemValue(a_sboForm, a_sSSItem).ToString();

                dResult = m_SapDateTime(CALLAZA_m_ConvertDateSapToSql(sDate, false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany), sHH, sMM, sSS);
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return dResult;
        }

        public DateTime m_SapDateTime(string a_sDate, string a_sHH, string a_sMM, string a_sSS)
        {
            // Starts from the date at midnight and adds the parsed hour, minute and second, so
            // "08", "30", "05" give 08:30:05 on that date. Because AddHours is used, a value past
            // the normal range such as 25 hours carries into the next day and does not fail.
            DateTime dResult;
            try
            {
                DateTime dDate = CALLAZA_m_ConvertDateSqlToDateTime(a_sDate);
                dDate = dDate.AddHours(CALLAZA_m_ParseInt(a_sHH));
                dDate = dDate.AddMinutes(CALLAZA_m_ParseInt(a_sMM));
                dDate = dDate.AddSeconds(CALLAZA_m_ParseInt(a_sSS));

                dResult = dDate;
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return dResult;
        }

        public void m_DateTimeSap(DateTime a_dtDateTime, out string a_sDate, out string a_sHH, out string a_sMM, out string a_sSS)
        {
            // Works the other way from m_SapDateTime: the date becomes SQL text and each time part
            // becomes two zero-padded digits, so 7:05:09 gives "07", "05", "09", which the string
            // overload can read back.
            try
            {
                a_sDate = CALLAZA_m_ConvertDateTimeToSql(a_dtDateTime);
                a_sHH = a_dtDateTime.Hour.ToString().PadLeft(2, '0');
                a_sMM = a_dtDateTime.Minute.ToString().PadLeft(2, '0');
                a_sSS = a_dtDateTime.Second.ToString().PadLeft(2, '0');
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

		public string CALLAZA_m_ConvertDateTimeToSqlDate(DateTime a_dDateTime)
		{
			string sResult = "";
			try
			{
				// Compact yyyyMMdd form with the invariant culture, so the digits and calendar do
				// not depend on the thread's current culture.
				sResult = a_dDateTime.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
			}
			catch (Exception exc)
			{
				throw exc;
			}
			return sResult;
		}

		public string CALLAZA_m_ConvertDateTimeToSqlDateTime(DateTime a_dDateTime)
		{
			string sResult = "";
			try
			{
				// HH is the 24-hour clock, so 15:04:09 stays "15:04:09" and not "03:04:09".
				sResult = a_dDateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
			}
			catch (Exception e)
			{
				throw e;
			}
			return sResult;
		}

        #endregion

        /// <summary>
        /// These fields are static, so one value is shared by every instance of the class in the
        /// process.
        /// </summary>
        private static bool callaza_i_bAllocateM = false;

        private static int callaza_i_iUPGR = 0;

        private static String callaza_i_sPDB = "";

        private static bool callaza_i_bOFA = false;

        private static Decimal callaza_i_dDLM = 0;

        private static String callaza_i_sPPU = "";

        private static bool callaza_i_bFAK = false;

        private static bool callaza_i_bFAP = false;

        private static bool callaza_i_bDOD = false;

        private static bool callaza_i_bPNZ = false;

        private static String callaza_i_sDPUZ = "";

        private static String callaza_i_sUSOC = "";

        private static String callaza_i_sDSP = "";

        private static String _sZALO = "0";

        private static Boolean _bZaokr5c = false;

        private static Boolean _bDOZOZ = false;

        //SC_Stav
        #region SC_Stav

        public void m_StavInfo(ref Hashtable a_htParamStav)  
        {
            // Any exception in this method is shown in a message box and not rethrown. In that
            // case a_htParamStav may be left cleared or only partly filled.
            try
            {
                bool bTrz = false;
                string sErrMsg = "";
                //TRZ

                decimal dVkladTRZ = 0;
                decimal dVyberTRZ = 0;
                decimal dHotTRZ = 0;
                decimal dKartaTRZ = 0;

                decimal dKP1TRZ = 0;
                decimal dVV14TRZ = 0;
                decimal dVV15TRZ = 0;
                decimal dVV16TRZ = 0;
                decimal dPLAT41TRZ = 0;
                decimal dPLAT51TRZ = 0;
                decimal dPLAT61TRZ = 0;
                decimal dPHOT1TRZ = 0;
                decimal dSHOT1TRZ = 0;
                decimal dTRZBA1TRZ = 0;
                decimal dZAKLDPH1TRZ = 0;
                decimal dVV14TRZMDB = 0;
                decimal dVV15TRZMDB = 0;
                decimal dVV16TRZMDB = 0;

                //FM1
                Decimal vklad1 = 0;
                Decimal vyber1 = 0;
                Decimal plat11 = 0;
                Decimal plat41 = 0;
                Decimal plat51 = 0;
                Decimal plat61 = 0;
                Decimal phot1 = 0;
                Decimal hot = 0;
                Decimal plat21 = 0;
                Decimal trzba1FM1 = 0;
                Decimal zakldph1 = 0;

                string sStatus = "";
                int iId_POHOT = 0;
                string sERR = "";
                string sCasModulu = "";

                // Only the first row of the database result is used; when there is no table or no
                // row, bTrz stays false and every amount below is written as zero.
                DataTable dt = CALLAZA_m_GetTrzInfo();
                if (dt != null && dt.Rows.Count > 0)
                {
                    dKP1TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["kp"].ToString());
                    dVV14TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["kp4"].ToString());
                    dVV15TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["kp5"].ToString());
                    dVV16TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["kp6"].ToString());

                    dVkladTRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["vklad"].ToString());
                    // The withdrawal column and, below, the vvplat4 to vvplat6 columns are
                    // sign-flipped, so a stored -50 is reported as 50.
                    dVyberTRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["vyber"].ToString()) * -1;

                    dVV14TRZMDB = CALLAZA_m_ParseDecimal(dt.Rows[0]["vvplat4"].ToString()) * -1;
                    dVV15TRZMDB = CALLAZA_m_ParseDecimal(dt.Rows[0]["vvplat5"].ToString()) * -1;
                    dVV16TRZMDB = CALLAZA_m_ParseDecimal(dt.Rows[0]["vvplat6"].ToString()) * -1;

                    dHotTRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["hot"].ToString());
                    dPLAT41TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["plat4"].ToString());
                    dPLAT51TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["plat5"].ToString());
                    dPLAT61TRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["plat6"].ToString());
                    // Cash minus payment types 4 to 6: hot 250 with plat4 20, plat5 10 and plat6 0
                    // gives 220.
                    dPHOT1TRZ = dHotTRZ - dPLAT41TRZ - dPLAT51TRZ - dPLAT61TRZ;
                    // Opening amount plus cash plus deposit minus withdrawal (already
                    // sign-flipped): kp 100, hot 250, vklad 50, vyber 30 gives 370.
                    dSHOT1TRZ = dKP1TRZ + dHotTRZ + dVkladTRZ - dVyberTRZ;

                    dKartaTRZ = CALLAZA_m_ParseDecimal(dt.Rows[0]["karta"].ToString());
                    // Turnover is cash plus card, for example 250 + 80 = 330.
                    dTRZBA1TRZ = dHotTRZ + dKartaTRZ;

                    //nastavenie params
                    iId_POHOT = CALLAZA_m_ParseInt(dt.Rows[0]["idPOHOT"].ToString());
                    sStatus = dt.Rows[0]["status"].ToString();
                    CALLAZA_m_ParseDecimal(dt.Rows[0]["vstHot"].ToString());
                    CALLAZA_m_ParseDecimal(dt.Rows[0]["hotPOHOT"].ToString());

                    bTrz = true;
                }

                // The fiscal module is queried only when the database row exists; a failure there
                // turns bTrz back off.
                if(bTrz)
                {
                    // An exception thrown here is caught and reported through sErrMsg below.
                    Hashtable ht = null;
                    try
                    {
                        // The callee sets sErrMsg before it rethrows, and the catch copies the
                        // message again, so either way a non-empty message means ht must not be
                        // used.
                        ht = CALLAZA_m_GetSumaVPokladni(out sErrMsg);
                    }
                    catch (Exception excSuma)
                    {
                        sErrMsg = excSuma.Message;
                    }
                    if (sErrMsg == "")
                    {
                        // An empty sErrMsg is taken to mean ht was returned with every key from
                        // CALLAZA_m_GetSumaVPokladni, so these lookups rely on that key set.
                        sERR = ht["ERR"].ToString();
                        sCasModulu = ht["CasModulu"].ToString();
                        
                        vklad1 = CALLAZA_m_ParseDecimal(ht["VKLAD"].ToString());
                        vyber1 = CALLAZA_m_ParseDecimal(ht["VYBER"].ToString());
                        plat11 = CALLAZA_m_ParseDecimal(ht["PLAT1"].ToString());
                        plat41 = CALLAZA_m_ParseDecimal(ht["PLAT4"].ToString());
                        plat51 = CALLAZA_m_ParseDecimal(ht["PLAT5"].ToString());
                        plat61 = CALLAZA_m_ParseDecimal(ht["PLAT6"].ToString());
                        // Same cash split as on the database side: payment type 1 minus types 4, 5
                        // and 6.
                        phot1 = plat11 - plat41 - plat51 - plat61;
                        hot = CALLAZA_m_ParseDecimal(ht["HOT"].ToString());
                        plat21 = CALLAZA_m_ParseDecimal(ht["PLAT2"].ToString());

                        // Fiscal-module turnover is payment type 1 plus type 2, matching cash plus
                        // card on the database side.
                        trzba1FM1 = plat11 + plat21;
                    }
                    else
                    {
                        // Clearing bTrz makes every amount below zero. POHOT and status from the
                        // database row are still written, while ERR and CasModulu stay empty.
                        bTrz = false;
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sErrMsg, 1, "", "", "");
                    }
                }

                string sTotalsAccuracy = "";
                // The admin setting TotalsAccuracy is passed on to the caller as SumDec.
                CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref sTotalsAccuracy);
                int iTotalsAccuracy = CALLAZA_m_ParseInt(sTotalsAccuracy);

                // Hashtable.Add throws on a duplicate key, so the table must be cleared before it
                // is filled again.
                a_htParamStav.Clear();

                a_htParamStav.Add("KEY", "");
                a_htParamStav.Add("SumDec", iTotalsAccuracy);
                a_htParamStav.Add("POHOT", iId_POHOT);
                a_htParamStav.Add("status", sStatus);
                a_htParamStav.Add("ERR", sERR);
                a_htParamStav.Add("CasModulu", sCasModulu);

                // Keys ending in 1 hold database figures and keys ending in 2 hold fiscal-module
                // figures, so the caller can compare them pair by pair.
                if(bTrz)
                {
                    a_htParamStav.Add("KP1", dKP1TRZ);
                    a_htParamStav.Add("KP14", dVV14TRZ);
                    a_htParamStav.Add("KP15", dVV15TRZ);
                    a_htParamStav.Add("KP16", dVV16TRZ);

                    a_htParamStav.Add("VKLAD1", dVkladTRZ);
                    a_htParamStav.Add("VYBER1", dVyberTRZ);
                    a_htParamStav.Add("VV14", dVV14TRZMDB);
                    a_htParamStav.Add("VV15", dVV15TRZMDB);
                    a_htParamStav.Add("VV16", dVV16TRZMDB);

                    a_htParamStav.Add("PLAT11", dHotTRZ);
                    a_htParamStav.Add("PHOT1", dPHOT1TRZ);
                    a_htParamStav.Add("PLAT41", dPLAT41TRZ);
                    a_htParamStav.Add("PLAT51", dPLAT51TRZ);
                    a_htParamStav.Add("PLAT61", dPLAT61TRZ);
                    a_htParamStav.Add("SHOT1", dSHOT1TRZ);
                    a_htParamStav.Add("KARTA1", dKartaTRZ);
                    a_htParamStav.Add("TRZBA1", dTRZBA1TRZ);
                    a_htParamStav.Add("ZAKLDPH1", dZAKLDPH1TRZ);

                    a_htParamStav.Add("VKLAD2", vklad1);
                    a_htParamStav.Add("VYBER2", vyber1);
                    a_htParamStav.Add("PLAT12", plat11);
                    a_htParamStav.Add("PHOT2", phot1);
                    a_htParamStav.Add("PLAT42", plat41);
                    a_htParamStav.Add("PLAT52", plat51);
                    a_htParamStav.Add("PLAT62", plat61);
                    a_htParamStav.Add("SHOT2", hot);
                    a_htParamStav.Add("KARTA2", plat21);
                    a_htParamStav.Add("TRZBA2", trzba1FM1);
                    a_htParamStav.Add("ZAKLDPH2", zakldph1);
                }
                else
                {
                    // The 0m literals keep every amount a decimal in both branches, so a consumer
                    // can cast without checking the type.
                    a_htParamStav.Add("KP1", 0m);
                    a_htParamStav.Add("KP14", 0m);
                    a_htParamStav.Add("KP15", 0m);
                    a_htParamStav.Add("KP16", 0m);

                    a_htParamStav.Add("VKLAD1", 0m);
                    a_htParamStav.Add("VYBER1", 0m);
                    a_htParamStav.Add("VV14", 0m);
                    a_htParamStav.Add("VV15", 0m);
                    a_htParamStav.Add("VV16", 0m);

                    a_htParamStav.Add("PLAT11", 0m);
                    a_htParamStav.Add("PHOT1", 0m);
                    a_htParamStav.Add("PLAT41", 0m);
                    a_htParamStav.Add("PLAT51", 0m);
                    a_htParamStav.Add("PLAT61", 0m);
                    a_htParamStav.Add("SHOT1", 0m);
                    a_htParamStav.Add("KARTA1", 0m);
                    a_htParamStav.Add("TRZBA1", 0m);
                    a_htParamStav.Add("ZAKLDPH1", 0m);

                    a_htParamStav.Add("VKLAD2", 0m);
                    a_htParamStav.Add("VYBER2", 0m);
                    a_htParamStav.Add("PLAT12", 0m);
                    a_htParamStav.Add("PHOT2", 0m);
                    a_htParamStav.Add("PLAT42", 0m);
                    a_htParamStav.Add("PLAT52", 0m);
                    a_htParamStav.Add("PLAT62", 0m);
                    a_htParamStav.Add("SHOT2", 0m);
                    a_htParamStav.Add("KARTA2", 0m);
                    a_htParamStav.Add("TRZBA2", 0m);
                    a_htParamStav.Add("ZAKLDPH2", 0m);
                }
            }
            catch (Exception exc)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, exc.Message, 1, "", "", "");
            }
        }

        public Hashtable CALLAZA_m_GetSumaVPokladni(out string a_sErrMsg)
        {
            // The fiscal module is asked for values by handing it a Hashtable of wanted keys with
            // empty values, which it fills by reference. The answers are then copied to stable
            // names (ERR, HOT, PLAT1..6, VKLAD, VYBER, ZAKL*, DPH*, ZAOKR, FAKT) that m_StavInfo
            // reads.
            Hashtable ret = new Hashtable();
            a_sErrMsg = "";

            try
            {
                Hashtable ht = new Hashtable();
                int i = 0;
                //EasyPOSKasa
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    //Novy
                    ht.Add("0", "");
                    ht.Add("19", "");

                    ht.Add(GetValue.hotovost, "");
                    ht.Add(GetValue.Sden_plat1, "");
                    ht.Add(GetValue.Sden_plat2, "");
                    ht.Add(GetValue.Sden_plat3, "");
                    ht.Add(GetValue.Sden_plat4, "");
                    ht.Add(GetValue.Sden_plat5, "");
                    ht.Add(GetValue.Sden_plat6, "");
                    ht.Add("38", "");

                    ht.Add("40", "");

                    ht.Add(GetValue.Sden_z0, "");
                    ht.Add(GetValue.Sden_z1, "");
                    ht.Add(GetValue.Sden_z2, "");
                    ht.Add(GetValue.Sden_d1, "");
                    ht.Add(GetValue.Sden_d2, "");

                    ht.Add(GetValue.Sden_hv, "");

                    ht.Add("36", "");

                    // The number of requested keys is recorded so that, after the read, any key
                    // the module added or a table that was cleared can be detected.
                    i = ht.Count;

                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        try
                        {
                            // A local read failure empties the table, so the count check below
                            // turns it into the localized GetSumaVPokladni_01 error.
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref ht);
                        }
                        catch { ht.Clear(); }
                    }
                    else
                    {
                        // Under Terminal Services the read goes through another call, given a
                        // path, a name built from "pl_" plus CALLAZA_p_LCisPokl, and the loop-time
                        // and attempt-count settings; exceptions from it are not caught here.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref ht, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "pl_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    // Any change in key count counts as a failed read. The message is stored in
                    // a_sErrMsg and also thrown, and the outer catch sets it again.
                    if (ht.Count != i)
                    {
                        a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "GetSumaVPokladni_01");
                        throw new Exception(a_sErrMsg);
                    }

                    ret.Add("ERR", ht["0"]);
                    ret.Add("CasModulu", ht["19"]);

                    ret.Add("HOT", ht[GetValue.hotovost]);

                    ret.Add("PLAT1", ht[GetValue.Sden_plat1]);
                    ret.Add("PLAT2", ht[GetValue.Sden_plat2]);
                    ret.Add("PLAT3", ht[GetValue.Sden_plat3]);
                    ret.Add("PLAT4", ht[GetValue.Sden_plat4]);
                    ret.Add("PLAT5", ht[GetValue.Sden_plat5]);
                    ret.Add("PLAT6", ht[GetValue.Sden_plat6]);

                    ret.Add("VKLAD", ht["38"]);
                    ret.Add("VYBER", ht["40"]);

                    ret.Add("ZAKL0", ht[GetValue.Sden_z0]);
                    ret.Add("ZAKL1", ht[GetValue.Sden_z1]);
                    ret.Add("ZAKL2", ht[GetValue.Sden_z2]);

                    ret.Add("ZAKL3", ht["71"]);
                    ret.Add("ZAKL4", ht["74"]);
                    ret.Add("ZAKL5", ht["77"]);

                    ret.Add("DPH1", ht[GetValue.Sden_d1]);
                    ret.Add("DPH2", ht[GetValue.Sden_d2]);

                    ret.Add("DPH3", ht["72"]);
                    ret.Add("DPH4", ht["75"]);
                    ret.Add("DPH5", ht["78"]);

                    ret.Add("ZAOKR", ht[GetValue.Sden_hv]);

                    ret.Add("FAKT", ht["36"]);
                }
                else
                {
                    //Stary
                    ht.Add("0", "");
                    ht.Add("19", "");

                    ht.Add("119", "");
                    ht.Add("52", "");
                    ht.Add("53", "");
                    ht.Add("54", "");
                    ht.Add("55", "");
                    ht.Add("56", "");
                    ht.Add("57", "");

                    ht.Add("36", "");
                    ht.Add("38", "");

                    ht.Add("40", "");
                    ht.Add("41", "");
                    ht.Add("43", "");
                    ht.Add("45", "");
                    ht.Add("47", "");

                    ht.Add("42", "");
                    ht.Add("44", "");
                    ht.Add("46", "");
                    ht.Add("48", "");

                    ht.Add("49", "");
                    ht.Add("152", "");

                    i = ht.Count;

                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        try
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref ht);
                        }
                        catch { ht.Clear(); }
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref ht, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "pl_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    if (ht.Count != i)
                    {
                        a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "GetSumaVPokladni_01");
                        throw new Exception(a_sErrMsg);
                    }

                    ret.Add("ERR", ht["0"]);
                    ret.Add("CasModulu", ht["19"]);

                    ret.Add("HOT", ht["119"]);

                    ret.Add("PLAT1", ht["52"]);
                    ret.Add("PLAT2", ht["53"]);
                    ret.Add("PLAT3", ht["54"]);
                    ret.Add("PLAT4", ht["55"]);
                    ret.Add("PLAT5", ht["56"]);
                    ret.Add("PLAT6", ht["57"]);

                    // In this branch deposit and withdrawal come from "36" and "38", and "40" is
                    // the first tax base, unlike the branch above.
                    ret.Add("VKLAD", ht["36"]);
                    ret.Add("VYBER", ht["38"]);

                    ret.Add("ZAKL0", ht["40"]);
                    ret.Add("ZAKL1", ht["41"]);
                    ret.Add("ZAKL2", ht["43"]);
                    ret.Add("ZAKL3", ht["45"]);
                    ret.Add("ZAKL4", ht["47"]);

                    ret.Add("DPH1", ht["42"]);
                    ret.Add("DPH2", ht["44"]);
                    ret.Add("DPH3", ht["46"]);
                    ret.Add("DPH4", ht["48"]);

                    ret.Add("ZAOKR", ht["49"]);

                    ret.Add("FAKT", ht["152"]);
                }
            }
            catch (Exception e)
            {
                // The message is placed in the out parameter before rethrowing, so a caller gets
                // it through the exception and through a_sErrMsg.
                a_sErrMsg = e.Message;
                throw e;
            }

            return ret;
        }

        # endregion

        //SC_RegPokladna
        #region SC_RegPokladna

        public Boolean m_OpisDokladuEnabled(String a_sUidBl, String a_sCisBl, String a_sDate, int a_iFM_UIDlength)
        {
            // Enabled when the UID has exactly the length the fiscal module expects, or when a
            // receipt number is given together with an 8-character date such as yyyyMMdd text.
            Boolean bResult = false;

            if (a_sUidBl.Length == a_iFM_UIDlength || (a_sCisBl != "" && a_sDate.Length == 8))
                bResult = true;

            return bResult;
        }

        public Boolean m_KorekciaHot(Decimal a_dUhrada, Decimal a_dHot, Decimal a_dOstatne, Decimal a_dVydat, out Decimal a_dHotKor, ref decimal a_dKor, ref Form a_sboForm)
        {
            // Rounds the amount left for cash after other payments to 0.05 and moves the cash
            // amount to fit. When a_dHot is 0 nothing changes and the result is false. Example:
            // uhrada 10.03, ostatne 0, hot 10.00 gives difference 10.03, rounded 10.05 and a_dKor
            // 0.02. Since 10.00 < 10.05 the cash becomes 10.05 and the method returns true.
            Boolean bResult = false;
            a_dHotKor = a_dHot;
            a_dKor = 0;
            try
            {
                if (a_dHot != 0)
                {
                    Decimal dRozdiel = a_dUhrada - a_dOstatne;
                    Decimal dRozdielZaokruhlenihoPorovnania = m_Zaokr5c(a_dUhrada - a_dOstatne);

                    // a_dKor is the rounding shift alone (rounded minus exact difference) and may
                    // be negative, for example 10.02 rounds to 10.00 and gives -0.02.
                    a_dKor = dRozdielZaokruhlenihoPorovnania - dRozdiel;

                    if (a_dUhrada > 0)
                    {
                        //ak rozdiel je 0 ...ake rozdiel pokladnica nepozna, tak hot zostane nezmenena a tak sa naformuluje doklad
                        if (a_dHot == dRozdielZaokruhlenihoPorovnania)
                            a_dHotKor = a_dHot;
                        else if (a_dHot < dRozdielZaokruhlenihoPorovnania)
                        {
                            a_dHotKor = dRozdielZaokruhlenihoPorovnania;
                        }
                        else 
                        {
                            // When more cash is given than is owed, the cash itself is rounded and
                            // not the difference, so 20.03 becomes 20.05.
                            a_dHotKor = m_Zaokr5c(a_dHot);
                        }
                    }
                    else //a_dUhrada<=0
                    {
                        //ak rozdiel je 0 ...ake rozdiel pokladnica nepozna, tak hot zostane nezmenena a tak sa naformuluje doklad
                        if (a_dHot == dRozdielZaokruhlenihoPorovnania)
                            a_dHotKor = a_dHot;
                        else 
                        {
                            // For a zero or negative total, cash is always set to the rounded
                            // difference, even when it was larger.
                            a_dHotKor = dRozdielZaokruhlenihoPorovnania;
                            bResult = true;
                        }
                    }

                    // The return value depends only on whether rounding shifted the amount, and it
                    // replaces the value set in the branch above.
                    bResult = (a_dKor != 0);
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }

            return bResult;
        }

        public decimal m_Zaokr5c(decimal a_dValue)
        {
            // Rounds to the nearest 0.05 by the hundredths digit: a remainder of 1 or 2 rounds
            // down and 3 or 4 rounds up. So 12.37 becomes 12.35, 12.38 becomes 12.40 and 12.99
            // becomes 13.00. The work is done on the absolute value and the sign is put back at
            // the end.
            decimal dResult = a_dValue;

            try
            {
                decimal dAbsValue = Math.Abs(dResult);

                // The explicit decimal-to-int casts truncate. A magnitude above int.MaxValue
                // throws OverflowException, which the catch rethrows.
                int cely = (int)dAbsValue;
                // Only the first two decimals count: 12.378 gives desatinne 37, and in cases 1 to
                // 4 the result is rebuilt from cely and desatinne, so the third decimal is
                // dropped.
                int desatinne = (int)((dAbsValue - cely) * 100);

                int zostatok = desatinne % 5;

                // Exactly 0.01 and 0.02 are raised to 0.05 and not rounded down to zero, so a one-
                // or two-cent amount stays non-zero.
                if(dAbsValue == (decimal)0.01 || dAbsValue == (decimal)0.02)
                {
                    dResult = (decimal)0.05;
                }
                else switch(zostatok)
                {
                    case 1:
                    case 2:
                        dResult = cely + (decimal)(desatinne - zostatok) / 100;
                    break;
                    case 3:
                    case 4:
                        dResult = cely + (decimal)(desatinne - zostatok + 5) / 100;
                    break;
                    default:
                        dResult = dAbsValue;
                    break;
                }

                //ak povodna hodnota bola zaporna, aj vysledok je zaporny
                if (a_dValue < 0)
                {
                    // The sign is restored after rounding the magnitude, so -12.37 becomes -12.35
                    // and -0.01 becomes -0.05.
                    dResult = dResult * -1;
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return dResult;

        }

        #endregion
	}
}
