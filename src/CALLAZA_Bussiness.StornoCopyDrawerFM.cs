/*
 * Drives two families of fiscal printer: one reached through CALLAZA_p_FiskalnyModuleKasa when
 * CALLAZA_p_IsVerFMeKasa is set, the other through CALLAZA_p_FiskalnyModul2010. It uses them to
 * void a receipt, print a receipt copy and send the OtvorSuplik command. Each call goes either
 * directly or, when CALLAZA_m_TerminalServicesConnected is true, through a _TS variant that also
 * takes a path, a loop time and an attempt count. Values are exchanged through Hashtables whose
 * keys are seeded with empty strings and filled by the printer calls through ref. The void and
 * copy operations first read the printer status and stop on any mismatch. The void also rolls back
 * or commits the open SAPbobsCOM company transaction before anything is printed, and then copies
 * the returned fields into the caller's table as strings, decimals and ints.
 */
using System;
using System.Collections;
using System.Data;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.REGPOKLADNA
{
	public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
	{
		#region Metody

		/// <summary>
		/// Voids a receipt on the fiscal printer and fills callaza_a_htFM_Hodnoty with its status,
		/// identifier, tax bases, taxes, day total, cash balance and receipt number. One of two
		/// printer families is used, chosen by CALLAZA_p_IsVerFMeKasa. The printer status and date
		/// are checked first, and the open company transaction is ended before printing.
		/// </summary>
		public void CALLAZA_m_FM_SB(string callaza_a_sKod, ArrayList callaza_a_alKodFiskalu, DataTable callaza_a_dtRiadky, Hashtable callaza_a_htSercisSarze, string [] callaza_a_sCashCard, string callaza_a_sMOD, string callaza_a_sJCD, string callaza_a_sRetPreFM, ref Hashtable callaza_a_htFM_Hodnoty, bool callaza_a_bSKRE, string callaza_a_sAfterCommand, string callaza_a_sErrMsg)
		{
			// Both branches run the same sequence: read the status, check it, settle the
			// transaction, void, then copy the results. They differ only in the printer object and
			// in which keys carry each value.
			if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
			{
				// The keys of this table act as the request list. Only seeded keys are filled by
				// the read, so "0" (the status tested below) and "19" (the value passed to
				// CALLAZA_m_CompareDates) must be added before the call.
				Hashtable callaza_l_htZdanenie = new Hashtable();

				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("19", "");

				// The seeded key count is remembered. A read that returns a table with more or
				// fewer keys is treated as a communication failure at the next check.
				int callaza_l_iCountHtZdanenie = callaza_l_htZdanenie.Count;

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				else
				{
					// The TS read gets a code made of callaza_a_sKod in lower case, an underscore
					// and CALLAZA_p_LCisPokl. For example, "ABC" and "2" give "abc_2". The void
					// call below uses callaza_a_sKod without lowering it.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htZdanenie, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
				}

				// The rollback runs before the throw, so an open company transaction is not left
				// pending when the exception leaves the method.
				if (callaza_l_htZdanenie.Count != callaza_l_iCountHtZdanenie)
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception("Chyba v komunikácii s FM!");
				}

				// CALLAZA_m_CompareDates writes its message into callaza_i_sErrMsg through out.
				// That name is not declared in this method, so it is instance state and still
				// holds the message after the throw.
				if (!CALLAZA_m_CompareDates(callaza_l_htZdanenie["19"].ToString().Trim(), "", out callaza_i_sErrMsg, false))
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception(callaza_i_sErrMsg);
				}

				// FM_Err is written into the caller's table before the check. Because the table is
				// shared by reference, the caller still sees the failing status after the
				// exception.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			
				// Only the status "0" lets the void go ahead. Any other status rolls back the open
				// company transaction and stops with the same message as a failed read.
				if(callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0")
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception("Chyba v komunikácii s FM!");
				}

				// The open company transaction is committed only after the printer checks pass
				// and before the void is printed. A later printer failure therefore cannot roll
				// back the ERP documents already written.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
				{
					// The log call passes the callaza_a_sErrMsg parameter, not the message set by
					// CALLAZA_m_CompareDates.
					this.CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_a_sErrMsg);
					this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
				}

				// The table is cleared and reseeded with the keys the void must return.
				// Hashtable.Add throws on a duplicate key, so any GetValue constant that matches
				// one of the literal keys here would make this setup fail.
				callaza_l_htZdanenie.Clear();
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_z0, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_z1, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_z2, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_d1, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_d2, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_hv, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.B_sum, "");
				callaza_l_htZdanenie.Add("151", "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_sum, "");
				callaza_l_htZdanenie.Add("36", "");
				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("15", "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.hotovost, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
				callaza_l_htZdanenie.Add(CALLAZA_EasyPoseKasa.GetValue.Doklad, "");
				callaza_l_htZdanenie.Add("160", "");

				// The first test repeats the branch condition, so only the version number decides.
				// When it is 35001 or higher, the six keys read below as bases 3 to 5 ("100",
				// "103", "106") and taxes 3 to 5 ("101", "104", "107") are also requested.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && base.CALLAZA_m_ParseInt(this.CALLAZA_p_AddOn.CALLAZA_p_VerFM) >= 35001)
				{
					callaza_l_htZdanenie.Add("100", "");
					callaza_l_htZdanenie.Add("103", "");
					callaza_l_htZdanenie.Add("106", "");
					callaza_l_htZdanenie.Add("101", "");
					callaza_l_htZdanenie.Add("104", "");
					callaza_l_htZdanenie.Add("107", "");
				}
			
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					// The printer fills the seeded keys of callaza_l_htZdanenie through ref.
					// callaza_a_sJCD is turned into a bool by an exact, case-sensitive compare, so
					// only "Y" gives true.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.StornoParagonuFM(
						callaza_a_dtRiadky,
						callaza_a_sMOD,
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						callaza_a_alKodFiskalu,
						callaza_a_sCashCard,
						callaza_a_sRetPreFM,
						ref callaza_l_htZdanenie,
						callaza_a_htSercisSarze,
						callaza_a_sJCD == "Y",
						callaza_a_bSKRE,
						callaza_a_sAfterCommand
						);
				}
				else
				{
					// The TS variant takes the same data, but the path and the wait settings sit
					// between callaza_a_sMOD and the code. Keep the argument order when changing
					// either call.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.StornoParagonuFM_TS(
						callaza_a_dtRiadky,
						callaza_a_sMOD,						
						this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(),
						callaza_a_alKodFiskalu,
						callaza_a_sCashCard,
						callaza_a_sRetPreFM,
						ref callaza_l_htZdanenie,
						callaza_a_htSercisSarze,
						callaza_a_sJCD == "Y",
						callaza_a_bSKRE,
						callaza_a_sAfterCommand
						);
				}

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() && !this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				
				// The status after the void is only handed back in FM_Err. Unlike the pre-check, a
				// value other than "0" here does not throw, so the caller must test it.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
				// The values under "160" and "15" are copied as raw strings, with no parsing.
				callaza_a_htFM_Hodnoty["FM_UID"] = callaza_l_htZdanenie["160"].ToString();
                callaza_a_htFM_Hodnoty["FM_Zauc"] = callaza_l_htZdanenie["15"].ToString();
			
				// When callaza_a_bSKRE is set, both the receipt total and tax base 0 come from key
				// "151". All other bases and taxes are zero, so their sum stays equal to the
				// receipt total.
				if (callaza_a_bSKRE)
				{
					callaza_a_htFM_Hodnoty["FM_SumPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["151"].ToString());

					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["151"].ToString());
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
					// Without callaza_a_bSKRE, the total, bases 0 to 2 and taxes 1 to 2 come from
					// the GetValue keys. Bases 3 to 5, taxes 3 to 5 and the total tax are set in
					// the version block below.
					callaza_a_htFM_Hodnoty["FM_SumPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_sum].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_z0].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_z1].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_z2].ToString());

					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString());
				}

				// This test must stay identical to the one that seeded "100" to "107". If the two
				// differ, the Hashtable indexer returns null for the missing key and ToString
				// throws. In callaza_a_bSKRE mode this block also replaces the zero bases 3 to 5
				// set above.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && base.CALLAZA_m_ParseInt(this.CALLAZA_p_AddOn.CALLAZA_p_VerFM) >= 35001)
				{
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["100"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["103"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl5Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["106"].ToString());

					// This replaces any total tax set in the callaza_a_bSKRE branch above. In
					// either mode, FM_SumDanPar ends up as the sum of the printer's tax fields.
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["101"].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["104"].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["107"].ToString());
					// The per-rate taxes 3 to 5 reuse the same three fields that were added into
					// FM_SumDanPar.
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["101"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["104"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan5Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["107"].ToString());
				}
				else
				{
					// On older printer versions, bases and taxes 3 to 5 are forced to zero, so
					// every FM_Sum field is present in the caller's table on both paths.
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumZakl5Par"] = decimal.Zero;

					// For example, if B_d1 holds 1.20 and B_d2 holds 0.50, FM_SumDanPar becomes
					// 1.70.
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d1].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.B_d2].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = decimal.Zero;
					callaza_a_htFM_Hodnoty["FM_SumDan5Par"] = decimal.Zero;
				}

				// The day total is the sum of two printer fields. For example, Sden_sum 100.00 and
				// key "36" 5.00 give 105.00.
				callaza_a_htFM_Hodnoty["FM_SumDen"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.Sden_sum].ToString())
												  + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["36"].ToString());
							
				callaza_a_htFM_Hodnoty["FM_SumKasa"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.hotovost].ToString());

				// The receipt number is parsed as an int, while every amount goes through
				// CALLAZA_m_ParseDecimal.
				callaza_a_htFM_Hodnoty["FM_PRGN"] = this.CALLAZA_m_ParseInt(callaza_l_htZdanenie[CALLAZA_EasyPoseKasa.GetValue.Doklad].ToString());
			}
			else
			{
				// The pre-check sequence mirrors the branch above: same keys "0" and "19", same
				// rollback-then-throw on failure, same commit. It runs against
				// CALLAZA_p_FiskalnyModul2010.
				Hashtable callaza_l_htZdanenie = new Hashtable();

				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("19", "");

				int callaza_l_iCountHtZdanenie = callaza_l_htZdanenie.Count;

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				else
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htZdanenie, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
				}

				if (callaza_l_htZdanenie.Count != callaza_l_iCountHtZdanenie)
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception("Chyba v komunikácii s FM!");
				}

				if (!CALLAZA_m_CompareDates(callaza_l_htZdanenie["19"].ToString().Trim(), "", out callaza_i_sErrMsg, false))
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception(callaza_i_sErrMsg);
				}

				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			
				if(callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0")
				{
					if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction) {this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);}
					throw new Exception("Chyba v komunikácii s FM!");
				}

				if (this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
				{
					this.CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_a_sErrMsg);
					this.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
				}

				// In this family all keys are literals. "89" is the total, "90", "91", "93", "95"
				// and "97" are bases 0 to 4, and "92", "94", "96" and "98" are taxes 1 to 4. "60"
				// with "152" give the day total, "119" the cash, and "50" or "66" the receipt
				// number.
				callaza_l_htZdanenie.Clear();
				callaza_l_htZdanenie.Add("90", "");
				callaza_l_htZdanenie.Add("91", "");
				callaza_l_htZdanenie.Add("93", "");
				callaza_l_htZdanenie.Add("95", "");
				callaza_l_htZdanenie.Add("97", "");
				callaza_l_htZdanenie.Add("92", "");
				callaza_l_htZdanenie.Add("94", "");
				callaza_l_htZdanenie.Add("96", "");
				callaza_l_htZdanenie.Add("98", "");
				callaza_l_htZdanenie.Add("99", "");
				callaza_l_htZdanenie.Add("89", "");
				callaza_l_htZdanenie.Add("151", "");
				callaza_l_htZdanenie.Add("60", "");
				callaza_l_htZdanenie.Add("152", "");
				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("15", "");
				callaza_l_htZdanenie.Add("119", "");
				callaza_l_htZdanenie.Add("50", "");
				callaza_l_htZdanenie.Add("66", "");
				callaza_l_htZdanenie.Add("160", "");
			
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					// Same call shape as the other family. The table passed through ref must
					// already hold every key read below, or the later ToString calls fail on null.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.StornoParagonuFM(
						callaza_a_dtRiadky,
						callaza_a_sMOD,
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						callaza_a_alKodFiskalu,
						callaza_a_sCashCard,
						callaza_a_sRetPreFM,
						ref callaza_l_htZdanenie,
						callaza_a_htSercisSarze,
						callaza_a_sJCD == "Y",
						callaza_a_bSKRE,
						callaza_a_sAfterCommand
						);
				}
				else
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.StornoParagonuFM_TS(
						callaza_a_dtRiadky,
						callaza_a_sMOD,						
						this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(),
						callaza_a_alKodFiskalu,
						callaza_a_sCashCard,
						callaza_a_sRetPreFM,
						ref callaza_l_htZdanenie,
						callaza_a_htSercisSarze,
						callaza_a_sJCD == "Y",
						callaza_a_bSKRE,
						callaza_a_sAfterCommand
						);
				}

				// The values are read again only on a direct connection and when
				// CALLAZA_p_IsVerFM2016 is false. That read replaces what the void returned for
				// the same keys.
				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() && !this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
				callaza_a_htFM_Hodnoty["FM_UID"] = callaza_l_htZdanenie["160"].ToString();
                callaza_a_htFM_Hodnoty["FM_Zauc"] = callaza_l_htZdanenie["15"].ToString();
			
				// This family has bases 0 to 4 and taxes 1 to 4 only. FM_SumZakl5Par and
				// FM_SumDan5Par are never written here, so the caller's table keeps whatever it
				// held before.
				if (callaza_a_bSKRE)
				{
					callaza_a_htFM_Hodnoty["FM_SumPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["151"].ToString());

					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["151"].ToString());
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
					// Without callaza_a_bSKRE, each base and tax comes from its own printer key,
					// and the total comes from "89" rather than "151".
					callaza_a_htFM_Hodnoty["FM_SumPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["89"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl0Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["90"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl1Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["91"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl2Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["93"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl3Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["95"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumZakl4Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["97"].ToString());

					// The total tax is the sum of the four per-rate taxes. For example, 0.20 +
					// 1.90 + 0 + 0 gives 0.40 + 1.90 = 2.10 minus nothing, which is 2.10.
					callaza_a_htFM_Hodnoty["FM_SumDanPar"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["92"].ToString()) 
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["94"].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["96"].ToString())
														 + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["98"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan1Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["92"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan2Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["94"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan3Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["96"].ToString());
					callaza_a_htFM_Hodnoty["FM_SumDan4Par"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["98"].ToString());
				}

				// The day total is "60" plus "152". For example, 250.00 and 10.00 give 260.00.
				callaza_a_htFM_Hodnoty["FM_SumDen"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["60"].ToString())
												  + this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["152"].ToString());
							
				callaza_a_htFM_Hodnoty["FM_SumKasa"] = this.CALLAZA_m_ParseDecimal(callaza_l_htZdanenie["119"].ToString());

				// The receipt number key depends on CALLAZA_p_IsVerFM2016: "66" when it is set,
				// "50" otherwise. Both keys are seeded above, so either choice finds a value.
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
				{
					callaza_a_htFM_Hodnoty["FM_PRGN"] = this.CALLAZA_m_ParseInt(callaza_l_htZdanenie["66"].ToString());
				}
				else
				{
					callaza_a_htFM_Hodnoty["FM_PRGN"] = this.CALLAZA_m_ParseInt(callaza_l_htZdanenie["50"].ToString());
				}
			}
		}

		/// <summary>
		/// Prints a copy of the receipt identified by callaza_a_sKodFM. Only the printer status is
		/// checked first, and no company transaction is touched, so a failure simply throws.
		/// </summary>
		public void CALLAZA_m_FM_OB(string callaza_a_sKod, string callaza_a_sKodFM, ref Hashtable callaza_a_htFM_Hodnoty)
		{
			// The copy runs the same family selection as the void, but it checks only the status
			// "0" and skips the date comparison.
			if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
			{
				Hashtable callaza_l_htZdanenie = new Hashtable();

				callaza_l_htZdanenie.Add("0", "");

				int callaza_l_iCountHtZdanenie = callaza_l_htZdanenie.Count;

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				else
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htZdanenie, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
				}

				// No company transaction is involved here, so a failed read simply throws.
				if (callaza_l_htZdanenie.Count != callaza_l_iCountHtZdanenie)
				{
					throw new Exception("Chyba v komunikácii s FM!");
				}

				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			
				if(callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0")
				{
					throw new Exception("Chyba v komunikácii s FM!");
				}

				// The table is reseeded for the copy. Only "0" is passed back to the caller
				// afterwards.
				callaza_l_htZdanenie.Clear();
				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("160", "");

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					// The direct copy call does not receive the table, so "0" stays empty until
					// the read that follows fills it.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaParagonFM(callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sKodFM);
				}
				else
				{
					// The TS copy call receives the table through ref and fills it itself, which
					// is why no follow-up read is made on that path.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaParagonFM_TS(
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						callaza_a_sKodFM,						
						this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(),
						ref callaza_l_htZdanenie
						);
				}

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				
				// As with the void, a nonzero status after the copy is returned in FM_Err, not
				// thrown.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			}
			else
			{
				// Mirrors the branch above for the other printer family, with the same status
				// check and the same handling of the table on each transport.
				Hashtable callaza_l_htZdanenie = new Hashtable();

				callaza_l_htZdanenie.Add("0", "");

				int callaza_l_iCountHtZdanenie = callaza_l_htZdanenie.Count;

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				else
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htZdanenie, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), callaza_a_sKod.ToLower() + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
				}

				if (callaza_l_htZdanenie.Count != callaza_l_iCountHtZdanenie)
				{
					throw new Exception("Chyba v komunikácii s FM!");
				}

				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			
				if(callaza_a_htFM_Hodnoty["FM_Err"].ToString() != "0")
				{
					throw new Exception("Chyba v komunikácii s FM!");
				}

				callaza_l_htZdanenie.Clear();
				callaza_l_htZdanenie.Add("0", "");
				callaza_l_htZdanenie.Add("160", "");

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					// As in the other family, the direct call has no table. The read below
					// supplies the status.
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KopiaParagonFM(callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sKodFM);
				}
				else
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KopiaParagonFM_TS(
						callaza_a_sKod + "_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
						callaza_a_sKodFM,						
						this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
						this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS(),
						ref callaza_l_htZdanenie
						);
				}

				if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
				{
					this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htZdanenie);
				}
				
				// The status from the copy is returned in FM_Err without being checked.
				callaza_a_htFM_Hodnoty["FM_Err"] = callaza_l_htZdanenie["0"].ToString();
			}
		}

		/// <summary>
		/// Sends OtvorSuplik to the active printer family. It performs no status read and returns
		/// no values. The code is always "BX_" plus CALLAZA_p_LCisPokl, for example "BX_2", and is
		/// not taken from any caller argument.
		/// </summary>
		public void CALLAZA_m_OtvorSuplik()
		{
			try
			{
				if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
				{
					if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					{
						this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.OtvorSuplik("BX_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
					}
					else
					{
						this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.OtvorSuplik_TS("BX_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
					}
				}
				else
				{
					if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
					{
						this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.OtvorSuplik("BX_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
					}
					else
					{
						this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.OtvorSuplik_TS("BX_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
					}
				}	
			}
			catch (Exception ex)
			{
				// Rethrowing with throw ex starts the exception's stack trace at this method, so a
				// printer failure reaches callers as if raised here.
				throw ex;
			}
		}

		#endregion
	}
}
