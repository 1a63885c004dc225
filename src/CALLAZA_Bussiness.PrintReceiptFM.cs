/*
 * Prints a receipt through one of two fiscal module objects on CALLAZA_p_AddOn and copies the
 * totals the module reports into a caller-supplied Hashtable under "FM_" keys. CALLAZA_m_FM_TB
 * picks the module by CALLAZA_p_IsVerFMeKasa. Each branch then runs the same three steps: a check
 * read of keys "0" and "19", a print call given a table of requested result keys, and the mapping
 * of those keys to sums, error code, UID and receipt number. Each module call has a direct form
 * and a _TS form, chosen by CALLAZA_m_TerminalServicesConnected; the _TS form also takes a path, a
 * name, a time loop and an attempt count. A failed check throws before printing starts.
 */
using System;
using System.Collections;
using System.Data;

using CALLAZA.Base;
using CALLAZA.Base.Bussiness;

namespace CALLAZA.REGPOKLADNA
{
	public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
	{

		#region -- CALLAZA methods --

		#region -- Public CALLAZA methods --
		/// <summary>
		/// Writes into callaza_a_htFM_Hodnoty through its indexer, so keys already there are
		/// overwritten and keys a branch does not set keep the caller's values. callaza_a_sJCD
		/// counts as true only when it is exactly "Y". callaza_a_bSKRE switches the sums to a
		/// single total with zero tax. Errors surface only as exceptions; nothing is returned.
		/// </summary>
		public void CALLAZA_m_FM_TB(string callaza_a_sKod, ArrayList callaza_a_alKodFiskalu, DataTable callaza_a_dtRiadky, Hashtable callaza_a_htSercisSarze, string[] callaza_a_sCashCard, string callaza_a_sMOD, string callaza_a_sJCD, string callaza_a_sRetPreFM, ref Hashtable callaza_a_htFM_Hodnoty, bool callaza_a_bSKRE, string callaza_a_sAfterCommand)
		{
			// One request/response table, reused for both module calls: keys are added with empty
			// values and the module fills in the values, so the set of keys is the request itself.
			Hashtable callaza_l_htHodnoty = new Hashtable();           

			// Key count before the check read, used to detect that the module added keys it was
			// not asked for.
			int callaza_l_iPocetPrv;

			// When CALLAZA_p_IsVerFMeKasa is set, the code talks to CALLAZA_p_FiskalnyModuleKasa
			// and reads results under GetValue constants plus literal keys; otherwise it uses
			// CALLAZA_p_FiskalnyModul2010 with literal keys only.
			if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
			{	
				callaza_l_htHodnoty.Add("0", "");
				callaza_l_htHodnoty.Add("19", "");
				// Records 2 as the expected count after the read.
				callaza_l_iPocetPrv = callaza_l_htHodnoty.Count;
				// The _TS read gets a name built from the lower-cased code and CALLAZA_p_LCisPokl:
				// code "ABC" and till value "3" give "abc_3". The print call below keeps the
				// code's case and gives "ABC_3".
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htHodnoty);
				else
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htHodnoty, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());														
				// A changed count means the reply did not match the request. This, and any value
				// other than "0" under key "0", throws the same communication error before
				// anything is printed.
				if (callaza_l_htHodnoty.Count != callaza_l_iPocetPrv)
                    throw new Exception("Chyba v komunikácii s FM!");                                 
				// The check's error code is written to the caller's table first, so it is there
				// even when the next line throws.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htHodnoty["0"].ToString();                          
				if (callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0") 
                    throw new Exception("Chyba v komunikácii s FM!");
				// The value under key "19" goes to CALLAZA_m_CompareDates. On false, the message
				// it returns through callaza_i_sErrMsg becomes the exception text and no receipt
				// is printed.
				if (!this.CALLAZA_m_CompareDates(callaza_l_htHodnoty["19"].ToString().Trim(), "", out callaza_i_sErrMsg, false))
                    throw new Exception(callaza_i_sErrMsg);

				// Clearing drops the check keys before the print request is built; "0" is added
				// again below so that the print call reports its own error code.
				callaza_l_htHodnoty.Clear();				
				// Hashtable.Add throws on a duplicate key, so the GetValue constants must differ
				// from each other and from the literal keys in this list.
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z0, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z1, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z2, "");				
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d1, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d2, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_hv, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_sum, "");
				callaza_l_htHodnoty.Add("151", "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_sum, "");
				callaza_l_htHodnoty.Add("36", "");
				callaza_l_htHodnoty.Add("0", "");
				callaza_l_htHodnoty.Add("15", "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.hotovost, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.vydavok, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
				callaza_l_htHodnoty.Add(CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Doklad, "");
				callaza_l_htHodnoty.Add("160", "");				
				// Six more keys are requested only when CALLAZA_p_VerFM parses to 35001 or higher.
				// The mapping below repeats the same test, so the two must change together;
				// otherwise the mapping would read keys that were never requested and ToString
				// would fail on the null.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && base.CALLAZA_m_ParseInt(this.CALLAZA_p_AddOn.CALLAZA_p_VerFM) >= 35001)
				{
					callaza_l_htHodnoty.Add("100", "");
					callaza_l_htHodnoty.Add("103", "");
                    callaza_l_htHodnoty.Add("106", "");  					
					callaza_l_htHodnoty.Add("101", "");
					callaza_l_htHodnoty.Add("104", "");
					callaza_l_htHodnoty.Add("107", "");
				}
                
				// The print call hands its results back in callaza_l_htHodnoty through ref. The
				// log file name is passed only when CALLAZA_p_LogMsg is set, otherwise an empty
				// string.
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacParagonFM(callaza_a_dtRiadky, callaza_a_sMOD, callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_alKodFiskalu, callaza_a_sCashCard, callaza_a_sRetPreFM, ref callaza_l_htHodnoty, callaza_a_htSercisSarze, callaza_a_sJCD == "Y", callaza_a_bSKRE, callaza_a_sAfterCommand, this.CALLAZA_p_AddOn.CALLAZA_p_LogMsg ? this.CALLAZA_p_AddOn.CALLAZA_p_LogMsgFile : "");				
				else
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacParagonFM_TS(callaza_a_dtRiadky, callaza_a_sMOD, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(), callaza_a_alKodFiskalu, callaza_a_sCashCard, callaza_a_sRetPreFM, ref callaza_l_htHodnoty, callaza_a_htSercisSarze, callaza_a_sJCD == "Y", callaza_a_bSKRE, callaza_a_sAfterCommand, this.CALLAZA_p_AddOn.CALLAZA_p_LogMsg ? this.CALLAZA_p_AddOn.CALLAZA_p_LogMsgFile : "");

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() && !this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htHodnoty);                                                               
				// From here on, values come from the table as the print call left it; "0", "160"
				// and "15" are copied as strings, not parsed.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htHodnoty["0"].ToString();           
				callaza_a_htFM_Hodnoty["FM_UID"] = callaza_l_htHodnoty["160"].ToString();        
				callaza_a_htFM_Hodnoty["FM_Zauc"] = callaza_l_htHodnoty["15"].ToString();        				

				// With callaza_a_bSKRE, the whole amount under "151" is stored as both FM_SumPar
				// and FM_SumZakl0Par, and every other base and tax slot, 1 to 5, is set to zero.
				if (callaza_a_bSKRE)
				{
					callaza_a_htFM_Hodnoty["FM_SumPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["151"].ToString());          
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["151"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl5Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan5Par"] = decimal.Zero;               					
				}
				else
				{					
					// Without callaza_a_bSKRE, the total, bases 0 to 2 and taxes 1 and 2 come from
					// the GetValue keys.
					callaza_a_htFM_Hodnoty["FM_SumPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_sum].ToString());          
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z0].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z1].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_z2].ToString());					
					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString());               
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString());				
					
					// Same version test as when the keys were requested. FM_SumDanPar is the sum
					// of five tax values: B_d1 2.00, B_d2 1.00, "101" 0.50, "104" 0 and "107" 0
					// give 3.50.
					if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && base.CALLAZA_m_ParseInt(this.CALLAZA_p_AddOn.CALLAZA_p_VerFM) >= 35001)
					{
						callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["100"].ToString());		
						callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["103"].ToString());		
						callaza_a_htFM_Hodnoty["FM_SumZakl5Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["106"].ToString());						                
						callaza_a_htFM_Hodnoty["FM_SumDanPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString()) +													 
															 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString()) + 
															 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["101"].ToString()) + 
															 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["104"].ToString()) + 
															 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["107"].ToString());		
						callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["101"].ToString());		
						callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["104"].ToString());		
						callaza_a_htFM_Hodnoty["FM_SumDan5Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["107"].ToString());												
					}
					else
					{
						// Below 35001, slots 3 to 5 are zeroed and the total tax covers only B_d1
						// and B_d2.
						callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = decimal.Zero;		
						callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = decimal.Zero;		
						callaza_a_htFM_Hodnoty["FM_SumZakl5Par"] = decimal.Zero;						                					
						callaza_a_htFM_Hodnoty["FM_SumDanPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString()) +													 
															 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString());															
						callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = decimal.Zero;		
						callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = decimal.Zero;		
						callaza_a_htFM_Hodnoty["FM_SumDan5Par"] = decimal.Zero; 
					}
				}          
				// FM_SumDen adds two values, Sden_sum and "36": 100.00 and 20.00 give 120.00.
				callaza_a_htFM_Hodnoty["FM_SumDen"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_sum].ToString()) + 
					                              base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["36"].ToString());                   
				// FM_SumKasa and FM_Back are parsed as decimals from the hotovost and vydavok
				// values.
				callaza_a_htFM_Hodnoty["FM_SumKasa"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.hotovost].ToString());   
				callaza_a_htFM_Hodnoty["FM_Back"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.vydavok].ToString());      
				// FM_PRGN is the only integer result, parsed from the Doklad value.
				callaza_a_htFM_Hodnoty["FM_PRGN"] = base.CALLAZA_m_ParseInt(callaza_l_htHodnoty[CALLAZA.FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Doklad].ToString());   				
			}
			else
			{
				// Same check read as above, sent to CALLAZA_p_FiskalnyModul2010 instead.
				callaza_l_htHodnoty.Add("0", "");
				callaza_l_htHodnoty.Add("19", "");
				callaza_l_iPocetPrv = callaza_l_htHodnoty.Count;
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htHodnoty);
				else
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htHodnoty, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());														
				// Same count and error-code checks as above; the expected count is again 2.
				if (callaza_l_htHodnoty.Count != callaza_l_iPocetPrv)
                    throw new Exception("Chyba v komunikácii s FM!");                                 
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htHodnoty["0"].ToString();                          
				if (callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0") 
                    throw new Exception("Chyba v komunikácii s FM!");
				if (!this.CALLAZA_m_CompareDates(callaza_l_htHodnoty["19"].ToString().Trim(), "", out callaza_i_sErrMsg, false))
                    throw new Exception(callaza_i_sErrMsg);

				// All result keys for this module are literals; "0" again carries the print call's
				// error code.
				callaza_l_htHodnoty.Clear();				
				callaza_l_htHodnoty.Add("90", "");
				callaza_l_htHodnoty.Add("91", "");
				callaza_l_htHodnoty.Add("93", "");				
				callaza_l_htHodnoty.Add("95", "");
				callaza_l_htHodnoty.Add("97", "");
				callaza_l_htHodnoty.Add("92", "");
				callaza_l_htHodnoty.Add("94", "");
				callaza_l_htHodnoty.Add("96", "");
				callaza_l_htHodnoty.Add("98", "");
				callaza_l_htHodnoty.Add("99", "");
				callaza_l_htHodnoty.Add("89", "");
				callaza_l_htHodnoty.Add("151", "");
				callaza_l_htHodnoty.Add("60", "");
				callaza_l_htHodnoty.Add("152", "");
				callaza_l_htHodnoty.Add("0", "");
				callaza_l_htHodnoty.Add("15", "");
				callaza_l_htHodnoty.Add("119", "");
				callaza_l_htHodnoty.Add("115", "");
				callaza_l_htHodnoty.Add("50", "");
				callaza_l_htHodnoty.Add("66", "");
				callaza_l_htHodnoty.Add("160", "");
				
				// Same print call shape as above, with identical arguments except the module
				// object.
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacParagonFM(callaza_a_dtRiadky, callaza_a_sMOD, callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_alKodFiskalu, callaza_a_sCashCard, callaza_a_sRetPreFM, ref callaza_l_htHodnoty, callaza_a_htSercisSarze, callaza_a_sJCD == "Y", callaza_a_bSKRE, callaza_a_sAfterCommand, this.CALLAZA_p_AddOn.CALLAZA_p_LogMsg ? this.CALLAZA_p_AddOn.CALLAZA_p_LogMsgFile : "");
				else
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacParagonFM_TS(callaza_a_dtRiadky, callaza_a_sMOD, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(), callaza_a_alKodFiskalu, callaza_a_sCashCard, callaza_a_sRetPreFM, ref callaza_l_htHodnoty, callaza_a_htSercisSarze, callaza_a_sJCD == "Y", callaza_a_bSKRE, callaza_a_sAfterCommand, this.CALLAZA_p_AddOn.CALLAZA_p_LogMsg ? this.CALLAZA_p_AddOn.CALLAZA_p_LogMsgFile : "");

				// When neither the _TS path nor CALLAZA_p_IsVerFM2016 applies, values are read
				// again after printing and the mapping uses that second read; otherwise it uses
				// what the print call returned.
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() && !this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htHodnoty);                                                               
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htHodnoty["0"].ToString();           
				callaza_a_htFM_Hodnoty["FM_UID"] = callaza_l_htHodnoty["160"].ToString();        
				callaza_a_htFM_Hodnoty["FM_Zauc"] = callaza_l_htHodnoty["15"].ToString();        				

				// This module has four base and tax slots besides 0. FM_SumZakl5Par and
				// FM_SumDan5Par are never written here, so any earlier values in the caller's
				// table stay.
				if (callaza_a_bSKRE)
				{
					callaza_a_htFM_Hodnoty["FM_SumPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["151"].ToString());          
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["151"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = decimal.Zero;               
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = decimal.Zero;															
				}
				else
				{					
					// Bases come from "90", "91", "93", "95" and "97", taxes from "92", "94", "96"
					// and "98". FM_SumDanPar is the sum of the four taxes: 1.00 + 2.00 + 0 + 0.50
					// = 3.50.
					callaza_a_htFM_Hodnoty["FM_SumPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["89"].ToString());          
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["90"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["91"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["93"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["95"].ToString());		
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["97"].ToString());					
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["92"].ToString()) + 
													 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["94"].ToString()) + 
													 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["96"].ToString()) + 
													 base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["98"].ToString());														                
					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["92"].ToString());               
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["94"].ToString());               
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["96"].ToString());               
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["98"].ToString());				
				}          
				// FM_SumDen adds "60" and "152": 80.00 and 5.00 give 85.00.
				callaza_a_htFM_Hodnoty["FM_SumDen"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["60"].ToString()) + 
					                              base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["152"].ToString());                   
				// FM_SumKasa and FM_Back come from "119" and "115", parsed as decimals.
				callaza_a_htFM_Hodnoty["FM_SumKasa"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["119"].ToString());   
				callaza_a_htFM_Hodnoty["FM_Back"] = base.CALLAZA_m_ParseDecimal(callaza_l_htHodnoty["115"].ToString());      
                
				// The receipt number is read from "66" when CALLAZA_p_IsVerFM2016 is set and from
				// "50" otherwise. Both keys were requested above, so either one is present.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
					callaza_a_htFM_Hodnoty["FM_PRGN"] = base.CALLAZA_m_ParseInt(callaza_l_htHodnoty["66"].ToString());   
				else
					callaza_a_htFM_Hodnoty["FM_PRGN"] = base.CALLAZA_m_ParseInt(callaza_l_htHodnoty["50"].ToString());   
			}	
		}
		#endregion 

		#endregion

	}
}
