/*
 * Implements one reusable SAP Business One dialog for a cash register add-on. Its pane, title,
 * size and fields depend on which parent form opened it and on the "KEY" entry in that parent's
 * parameter Hashtable. The constructor binds to at most one of eight parent types,
 * CALLAZA_m_LoadForm fills the chosen pane from the Hashtable, and the event overrides validate
 * input and keep the EP4xx row totals current. On button "1" the handlers copy the entered values
 * back into the Hashtable and close the form. Parents are told the outcome through their
 * ActivatedGET, SelectedGET and CanceledGET flags. For SAPFORM, FDPRG and FDDUM parents, a close
 * after confirmation also writes the values to user tables through CALLAZA_m_AlternativnyZapis or
 * CALLAZA_m_AlternativnyZapis1PODUZ.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using CALLAZA.DIHelper;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.Base.FormData;
using CALLAZA.REGPOKLADNA;
using SAPbouiCOM;
using SAPbobsCOM;
using IJ.FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
	/// <summary>
	/// Every behaviour of this form branches on which parent reference field the constructor set,
	/// so those fields act as a mode selector. Only one of them is ever assigned. The else-if
	/// chains in the handlers test them in the same fixed order, FDSTAV first and FZDU last, and
	/// that order decides which branch runs.
	/// </summary>
	public class CALLAZA_FDGET : CALLAZA_Form
	{
		private CALLAZA_AddOn callaza_i_clsAddOn;
		/// <summary>
		/// Parameter Hashtable taken from the parent's CALLAZA_p_ParamGET in the constructor. It
		/// carries the KEY that selects the pane and the values to display, and it receives the
		/// values confirmed here.
		/// </summary>
		private Hashtable callaza_i_htParam;
		/// <summary>
		/// Decides whether the three extra amount fields EP417S to EP419S become editable on the
		/// count pane. It is read from "PLAT456" only for FDVV and FDPRGM0 parents and stays false
		/// for every other parent.
		/// </summary>
		private bool callaza_i_bEditPlat456 = false;
		/// <summary>
		/// Parent references: at most one is non-null, chosen by the parent's runtime type name in
		/// the constructor.
		/// </summary>
		private CALLAZA_FDSTAV callaza_i_clsFDSTAV;
		private CALLAZA_FDSPR callaza_i_clsFDSPR;
		private CALLAZA_FDVV callaza_i_clsFDVV;
		private CALLAZA_FDPRGM0 callaza_i_clsFDPRGM0;
		private CALLAZA_SAPFORM callaza_i_clsSAPFORM;
		private CALLAZA_FDPRG callaza_i_clsFDPRG;
		private CALLAZA_FDDUM callaza_i_clsFDDUM;
		private CALLAZA_FZDU callaza_i_clsFZDU;
		/// <summary>
		/// Holds the last error text, filled by validation, by the PAR date check and by the out
		/// parameters of the database helpers before it is shown.
		/// </summary>
		private string callaza_i_sErrMsg = string.Empty;
		/// <summary>
		/// KEY value copied from the parameters in CALLAZA_m_LoadForm; it decides which pane and
		/// layout are used.
		/// </summary>
		private string callaza_i_sKey = "";
		/// <summary>
		/// Texts read from settings U_CALLAZA_PLA4, PLA5 and PLA6 for an FDSTAV parent. They are
		/// shown as row captions with a leading minus on panes 1 and 2.
		/// </summary>
		private string callaza_i_sPlat4 = "";
		private string callaza_i_sPlat5 = "";
		private string callaza_i_sPlat6 = "";
		/// <summary>
		/// When true, the total EP416S is computed from the fifteen count rows. When false (FDPRGM0
		/// parent with "PLMI" false), the count fields are locked and EP416S is typed in directly;
		/// see CALLAZA_m_SumMincovka.
		/// </summary>
		private bool callaza_i_bPLMI = true;

		/// <summary>
		/// Matches the parent by comparing its runtime full type name, so a subclass of a listed
		/// parent matches no case and leaves every parent field and the Hashtable null. The FDVV
		/// and FDPRGM0 cases unbox flags from the Hashtable. Their keys must hold boxed bools, or
		/// the cast throws and the constructor fails.
		/// </summary>
		public CALLAZA_FDGET(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
		{
			callaza_i_clsAddOn = callaza_a_clsAddOn;
			if (base.CALLAZA_p_ParentObject != null)
			{
				switch (base.CALLAZA_p_ParentObject.GetType().FullName)
				{
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDSTAV":
					callaza_i_clsFDSTAV = (CALLAZA_FDSTAV)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDSTAV.CALLAZA_p_ParamGET;
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDSPR":
					callaza_i_clsFDSPR = (CALLAZA_FDSPR)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDSPR.CALLAZA_p_ParamGET;
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDVV":
					callaza_i_clsFDVV = (CALLAZA_FDVV)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDVV.CALLAZA_p_ParamGET;
					callaza_i_bEditPlat456 = (bool)callaza_i_htParam["PLAT456"];
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDPRGM0":
					callaza_i_clsFDPRGM0 = (CALLAZA_FDPRGM0)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDPRGM0.CALLAZA_p_ParamGET;
					callaza_i_bPLMI = (bool)callaza_i_htParam["PLMI"];
					callaza_i_bEditPlat456 = (bool)callaza_i_htParam["PLAT456"];
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_SAPFORM":
					callaza_i_clsSAPFORM = (CALLAZA_SAPFORM)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsSAPFORM.CALLAZA_p_ParamGET;
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDPRG":
					callaza_i_clsFDPRG = (CALLAZA_FDPRG)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDPRG.CALLAZA_p_ParamGET;
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FDDUM":
					callaza_i_clsFDDUM = (CALLAZA_FDDUM)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFDDUM.CALLAZA_p_ParamGET;
					break;
				case "CALLAZA.REGPOKLADNA.CALLAZA_FZDU":
					callaza_i_clsFZDU = (CALLAZA_FZDU)base.CALLAZA_p_ParentObject;
					callaza_i_htParam = callaza_i_clsFZDU.CALLAZA_p_ParamGET;
					break;
				}
			}
		}

		public CALLAZA_AddOn CALLAZA_p_AddOn => callaza_i_clsAddOn;

		/// <summary>
		/// Shortcut to the add-on's business helper, used below for settings, SQL statements, date
		/// conversion and permission checks.
		/// </summary>
		public CALLAZA_Bussiness CALLAZA_p_Bussiness => CALLAZA_p_AddOn.CALLAZA_p_Bussiness;

		/// <summary>
		/// The pane is laid out and filled before the base load handling runs, so the base sees the
		/// form already configured.
		/// </summary>
		protected override void CALLAZA_m_FormLoadEvent()
		{
			CALLAZA_m_LoadForm();
			base.CALLAZA_m_FormLoadEvent();
		}

		/// <summary>
		/// Applies to the fifteen count fields and the four sum fields EP416S to EP419S. Key code
		/// 40 sends Tab and key code 38 sends Shift+Tab, moving focus to the next or previous field
		/// in tab order. Errors are ignored so the base handler always runs.
		/// </summary>
		protected override void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			try
			{
				switch (pVal.ItemUID)
				{
				case "CALLAZA_EP401P":
				case "CALLAZA_EP402P":
				case "CALLAZA_EP403P":
				case "CALLAZA_EP404P":
				case "CALLAZA_EP405P":
				case "CALLAZA_EP406P":
				case "CALLAZA_EP407P":
				case "CALLAZA_EP408P":
				case "CALLAZA_EP409P":
				case "CALLAZA_EP410P":
				case "CALLAZA_EP411P":
				case "CALLAZA_EP412P":
				case "CALLAZA_EP413P":
				case "CALLAZA_EP414P":
				case "CALLAZA_EP415P":
				case "CALLAZA_EP416S":
				case "CALLAZA_EP417S":
				case "CALLAZA_EP418S":
				case "CALLAZA_EP419S":
					if (pVal.CharPressed == 40)
					{
						base.CALLAZA_p_SboApplication.SendKeys("{TAB}");
					}
					else if (pVal.CharPressed == 38)
					{
						base.CALLAZA_p_SboApplication.SendKeys("+{TAB}");
					}
					break;
				}
			}
			catch
			{
			}
			base.CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}

		/// <summary>
		/// Handles presses before SAP acts on them. Only the branch for the bound parent runs. In
		/// most branches button "1" copies the visible values into the Hashtable, clears
		/// ActivatedGET, sets SelectedGET and closes the form. Setting BubbleEvent to false stops
		/// the press, and the base handler is then skipped.
		/// </summary>
		protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			BubbleEvent = true;
			try
			{
				if (callaza_i_clsFDSTAV != null)
				{
					switch (pVal.ItemUID)
					{
					// Opens CALLAZA_FDRIA with this form as its parent, without the rights check.
					case "CALLAZA_NP101L":
					{
						CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDRIA", this, bWithoutRightCheck: true);
						break;
					}
					// These buttons go ahead only if the OACT object permission check returns
					// true. A false result cancels the press and also skips the base handler at
					// the end.
					case "CALLAZA_NP102L":
					case "CALLAZA_NP108L":
						BubbleEvent = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermissionOACT(true);
						break;
					case "CALLAZA_NP201L":
					case "CALLAZA_NP205L":
						BubbleEvent = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermissionOACT(true);
						break;
					case "1":
					{
						// Values are copied only while the parent is still waiting and the form is
						// in OK mode. Otherwise the press falls through unchanged to the base
						// handling of button 1.
						if (!callaza_i_clsFDSTAV.CALLAZA_p_ActivatedGET || base.CALLAZA_p_SboForm.Mode != BoFormMode.fm_OK_MODE)
						{
							break;
						}
						// ActivatedGET is cleared before Close, so the close handler treats the
						// dialog as answered and does not mark the parent as canceled.
						callaza_i_clsFDSTAV.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDSTAV.CALLAZA_p_SelectedGET = true;
						// Rows 1 to 15 have a count (P) and a sum (S); rows 16 to 20 have only a
						// sum. PadLeft gives two digits, so i = 7 yields CALLAZA_EP407P and
						// CALLAZA_EP407S, and i = 18 yields only CALLAZA_EP418S.
						for (int i = 1; i <= 20; i++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');
							if (i <= 15)
							{
								callaza_i_htParam[callaza_l_sItem + "P"] = base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted;
							}
							callaza_i_htParam[callaza_l_sItem + "S"] = base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted;
						}
						base.CALLAZA_p_SboForm.Close();
						break;
					}
					}
				}
				else if (callaza_i_clsFDSPR != null)
				{
					// Same copy as for FDSTAV, guarded by the same active, button and OK-mode
					// conditions.
					if (callaza_i_clsFDSPR.CALLAZA_p_ActivatedGET && pVal.ItemUID == "1" && base.CALLAZA_p_SboForm.Mode == BoFormMode.fm_OK_MODE)
					{
						callaza_i_clsFDSPR.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDSPR.CALLAZA_p_SelectedGET = true;
						for (int j = 1; j <= 20; j++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
							if (j <= 15)
							{
								callaza_i_htParam[callaza_l_sItem + "P"] = base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted;
							}
							callaza_i_htParam[callaza_l_sItem + "S"] = base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted;
						}
						base.CALLAZA_p_SboForm.Close();
					}
				}
				else if (callaza_i_clsFDVV != null)
				{
					// FDVV uses the same twenty-row copy; whether rows 17 to 19 were editable
					// depended on PLAT456 at load time.
					if (callaza_i_clsFDVV.CALLAZA_p_ActivatedGET && pVal.ItemUID == "1" && base.CALLAZA_p_SboForm.Mode == BoFormMode.fm_OK_MODE)
					{
						callaza_i_clsFDVV.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDVV.CALLAZA_p_SelectedGET = true;
						for (int k = 1; k <= 20; k++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + k.ToString().PadLeft(2, '0');
							if (k <= 15)
							{
								callaza_i_htParam[callaza_l_sItem + "P"] = base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted;
							}
							callaza_i_htParam[callaza_l_sItem + "S"] = base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted;
						}
						base.CALLAZA_p_SboForm.Close();
					}
				}
				else if (callaza_i_clsFDPRGM0 != null)
				{
					// FDPRGM0 copies the same keys. When PLMI is false the counts were locked, so
					// the P values come back as they were loaded.
					if (callaza_i_clsFDPRGM0.CALLAZA_p_ActivatedGET && pVal.ItemUID == "1" && base.CALLAZA_p_SboForm.Mode == BoFormMode.fm_OK_MODE)
					{
						callaza_i_clsFDPRGM0.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDPRGM0.CALLAZA_p_SelectedGET = true;
						for (int l = 1; l <= 20; l++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + l.ToString().PadLeft(2, '0');
							if (l <= 15)
							{
								callaza_i_htParam[callaza_l_sItem + "P"] = base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted;
							}
							callaza_i_htParam[callaza_l_sItem + "S"] = base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted;
						}
						base.CALLAZA_p_SboForm.Close();
					}
				}
				else if (callaza_i_clsSAPFORM != null)
				{
					// Unlike the count-pane parents, the pane 5 confirmation does not require OK
					// mode.
					if (pVal.ItemUID == "1" && callaza_i_clsSAPFORM.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsSAPFORM.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsSAPFORM.CALLAZA_p_SelectedGET = true;
						// Fields 501 to 509 use three key shapes. For m = 1, 2, 8 and 9 the plain
						// name is used (CALLAZA_EP501). For m = 3 only the Z suffix is used
						// (CALLAZA_EP503Z). For m = 4 to 7 both Z and D are used (CALLAZA_EP505Z
						// and CALLAZA_EP505D).
						for (int m = 1; m <= 9; m++)
						{
							string callaza_l_sItem = "CALLAZA_EP50" + m;
							if (m >= 3 && m <= 7)
							{
								callaza_i_htParam[callaza_l_sItem + "Z"] = base.CALLAZA_p_Items[callaza_l_sItem + "Z"].CALLAZA_p_ValueConverted;
								if (m >= 4)
								{
									callaza_i_htParam[callaza_l_sItem + "D"] = base.CALLAZA_p_Items[callaza_l_sItem + "D"].CALLAZA_p_ValueConverted;
								}
							}
							else
							{
								callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
							}
						}
						base.CALLAZA_p_SboForm.Close();
					}
				}
				else if (callaza_i_clsFDPRG != null)
				{
					switch (pVal.ItemUID)
					{
					case "1":
						// KEY "PAR" means the date and time pane (pane 9); any other key uses the
						// EP5xx fields of pane 5.
						if (callaza_i_htParam["KEY"].ToString() == "PAR")
						{
							// When EP901 is "Y", m_SapDateTime combines EP902 to EP905, which
							// validation limits to a date, hours 0–23 and minutes or seconds 0–59.
							// The result must not lie in the future. A later value shows an error
							// looked up for the form named by "FORM", with this form's title
							// appended, and blocks the press.
							if (base.CALLAZA_p_Items["CALLAZA_EP901"].CALLAZA_p_ValueConverted == "Y" && CALLAZA_p_Bussiness.m_SapDateTime(base.CALLAZA_p_SboForm, "CALLAZA_EP902", "CALLAZA_EP903", "CALLAZA_EP904", "CALLAZA_EP905") > DateTime.Now)
							{
								callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(base.CALLAZA_p_SboApplication.Forms.Item(callaza_i_htParam["FORM"].ToString()).TypeEx, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
								callaza_i_sErrMsg += base.CALLAZA_p_SboForm.Title;
								CALLAZA_p_AddOn.CALLAZA_m_MessageBox(base.CALLAZA_p_SboForm.TypeEx, callaza_i_sErrMsg, 1, "", "", "");
								BubbleEvent = false;
							}
							// BubbleEvent is still true only if the date check passed. A rejected
							// date leaves the parent active and the form open for correction.
							if (BubbleEvent && callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET)
							{
								callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET = false;
								callaza_i_clsFDPRG.CALLAZA_p_SelectedGET = true;
								// Copies CALLAZA_EP901 to CALLAZA_EP905 under their own names.
								for (int i = 1; i <= 5; i++)
								{
									string callaza_l_sItem = "CALLAZA_EP90" + i;
									callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
								}
								base.CALLAZA_p_SboForm.Close();
							}
						}
						else if (callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET)
						{
							// Same key layout as the SAPFORM copy above: plain keys, a Z-only key,
							// and Z-plus-D keys for fields 501 to 509.
							callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET = false;
							callaza_i_clsFDPRG.CALLAZA_p_SelectedGET = true;
							for (int i = 1; i <= 9; i++)
							{
								string callaza_l_sItem = "CALLAZA_EP50" + i;
								if (i >= 3 && i <= 7)
								{
									callaza_i_htParam[callaza_l_sItem + "Z"] = base.CALLAZA_p_Items[callaza_l_sItem + "Z"].CALLAZA_p_ValueConverted;
									if (i >= 4)
									{
										callaza_i_htParam[callaza_l_sItem + "D"] = base.CALLAZA_p_Items[callaza_l_sItem + "D"].CALLAZA_p_ValueConverted;
									}
								}
								else
								{
									callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
								}
							}
							base.CALLAZA_p_SboForm.Close();
						}
						break;
					// Pressing EP901 toggles the four date and time fields and their two labels
					// together. The visibility of EP902 stands for the state of the whole group.
					case "CALLAZA_EP901":
						if (!base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP902").Visible)
						{
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP902").Visible = true;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP903").Visible = true;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_LP901").Visible = true;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP904").Visible = true;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_LP902").Visible = true;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP905").Visible = true;
						}
						else
						{
							// Focus moves to button 1 first, so none of the items about to be
							// hidden is the active item.
							base.CALLAZA_p_SboForm.ActiveItem = "1";
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP902").Visible = false;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP903").Visible = false;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_LP901").Visible = false;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP904").Visible = false;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_LP902").Visible = false;
							base.CALLAZA_p_SboForm.Items.Item("CALLAZA_EP905").Visible = false;
						}
						break;
					}
				}
				else if (callaza_i_clsFDDUM != null)
				{
					if (pVal.ItemUID == "1" && callaza_i_clsFDDUM.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDDUM.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDDUM.CALLAZA_p_SelectedGET = true;
						// Copies CALLAZA_EP601 to CALLAZA_EP618. The loop stops at 18, so the keys
						// CALLAZA_EP619 and CALLAZA_EP620 keep the values they came in with.
						for (int i = 1; i <= 18; i++)
						{
							string callaza_l_sItem = "CALLAZA_EP6" + i.ToString().PadLeft(2, '0');
							callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
						}
						base.CALLAZA_p_SboForm.Close();
					}
				}
				else if (callaza_i_clsFZDU != null && pVal.ItemUID == "1" && callaza_i_clsFZDU.CALLAZA_p_ActivatedGET)
				{
					callaza_i_clsFZDU.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFZDU.CALLAZA_p_SelectedGET = true;
					// For BZUR only the number field EP701 is returned; its uniqueness was checked
					// in the validate handler, which also set "OK".
					if (callaza_i_htParam["KEY"].ToString() == "CALLAZA_BZUR")
					{
						for (int i = 1; i <= 1; i++)
						{
							string callaza_l_sItem = "CALLAZA_EP7" + i.ToString().PadLeft(2, '0');
							callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
						}
					}
					else
					{
						bool callaza_l_bOK = true;
						// Copies EP802 to EP805 and checks them again here, independent of field
						// validation. EP802 must be non-empty, EP803 must be 0–23, and EP804 and
						// EP805 must be 0–59. For example, EP803 = "24" clears the flag.
						for (int n = 2; n <= 5; n++)
						{
							string callaza_l_sItem = "CALLAZA_EP8" + n.ToString().PadLeft(2, '0');
							callaza_i_htParam[callaza_l_sItem] = base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted;
							switch (callaza_l_sItem)
							{
							case "CALLAZA_EP802":
								callaza_l_bOK &= callaza_i_htParam[callaza_l_sItem].ToString() != "";
								break;
							case "CALLAZA_EP803":
							{
								// CALLAZA_m_ParseInt decides how non-numeric text is treated; the
								// range test then applies to its result.
								int callaza_l_iValue = base.CALLAZA_m_ParseInt(callaza_i_htParam[callaza_l_sItem].ToString());
								callaza_l_bOK &= callaza_l_iValue >= 0 && callaza_l_iValue <= 23;
								break;
							}
							case "CALLAZA_EP804":
							case "CALLAZA_EP805":
							{
								int callaza_l_iValue = base.CALLAZA_m_ParseInt(callaza_i_htParam[callaza_l_sItem].ToString());
								callaza_l_bOK &= callaza_l_iValue >= 0 && callaza_l_iValue <= 59;
								break;
							}
							}
						}
						// Stores "Y" only when all four checks passed; the values themselves are
						// copied either way.
						callaza_i_htParam["OK"] = (callaza_l_bOK ? "Y" : "N");
					}
					// The close happens for both keys. Because ActivatedGET is already false, the
					// close handler leaves the parent marked as selected.
					base.CALLAZA_p_SboForm.Close();
				}
				// The reset button is handled after the parent-specific branches and for every
				// parent type.
				if (pVal.ItemUID == "CALLAZA_NUL")
				{
					CALLAZA_m_Nulovanie();
				}
			}
			catch
			{
				// Any exception in the branches above is reported to the parent as a cancellation:
				// ActivatedGET false and CanceledGET true. BubbleEvent keeps the value it had, so
				// a press already allowed still reaches the base handler.
				if (callaza_i_clsFDSTAV != null)
				{
					callaza_i_clsFDSTAV.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDSTAV.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFDSPR != null)
				{
					callaza_i_clsFDSPR.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDSPR.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFDVV != null)
				{
					callaza_i_clsFDVV.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDVV.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFDPRGM0 != null)
				{
					callaza_i_clsFDPRGM0.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDPRGM0.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsSAPFORM != null)
				{
					callaza_i_clsSAPFORM.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsSAPFORM.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFDPRG != null)
				{
					callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDPRG.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFDDUM != null)
				{
					callaza_i_clsFDDUM.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFDDUM.CALLAZA_p_CanceledGET = true;
				}
				else if (callaza_i_clsFZDU != null)
				{
					callaza_i_clsFZDU.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFZDU.CALLAZA_p_CanceledGET = true;
				}
			}
			if (BubbleEvent)
			{
				base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}

		/// <summary>
		/// Rejects an edited value by setting BubbleEvent to false, which also skips the base
		/// validation. Exceptions are swallowed with BubbleEvent still true, so a value whose check
		/// throws is accepted.
		/// </summary>
		protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			BubbleEvent = true;
			try
			{
				switch (pVal.ItemUID)
				{
				case "CALLAZA_EP401P":
				case "CALLAZA_EP402P":
				case "CALLAZA_EP403P":
				case "CALLAZA_EP404P":
				case "CALLAZA_EP405P":
				case "CALLAZA_EP406P":
				case "CALLAZA_EP407P":
				case "CALLAZA_EP408P":
				case "CALLAZA_EP409P":
				case "CALLAZA_EP410P":
				case "CALLAZA_EP411P":
				case "CALLAZA_EP412P":
				case "CALLAZA_EP413P":
				case "CALLAZA_EP414P":
				case "CALLAZA_EP415P":
				{
					// Counts must be whole numbers from 0 to 999 after parsing by the base
					// CALLAZA_m_ParseInt.
					int callaza_l_iValue = base.CALLAZA_m_ParseInt(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
					BubbleEvent = callaza_l_iValue >= 0 && callaza_l_iValue < 1000;
					break;
				}
				case "CALLAZA_EP701":
				{
					string callaza_l_sNUZ = base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted;
					// An empty number is accepted without a lookup and leaves "OK" untouched.
					if (callaza_l_sNUZ != "")
					{
						// "OK" is reset to "N" before the lookup, so an exception during the query
						// leaves it at "N" while the value itself passes.
						callaza_i_sErrMsg = "";
						callaza_i_htParam["OK"] = "N";
						// Counts the rows of @CALLAZA_PODUZ for this register (CALLAZA_p_FCisPokl)
						// that have the same number and PRED = 'N'. The number is inserted as the
						// parsed integer, so input "007" is queried as 7.
						string callaza_l_sSelect = "SELECT COUNT(*) FROM [@CALLAZA_PODUZ] WHERE U_CALLAZA_OPKL=callaza_parameter(OPKL) AND U_CALLAZA_NUZ=callaza_parameter(NUZ) AND U_CALLAZA_PRED='N'".Replace("callaza_parameter(OPKL)", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
						callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter(NUZ)", base.CALLAZA_m_ParseInt(callaza_l_sNUZ).ToString());
						// A count of "0" means the number is free, and "OK" becomes "Y". Any other
						// result rejects the value and shows an error whose text is found under
						// the form type stored in "FORMTYPE".
						if (CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect) == "0")
						{
							callaza_i_htParam["OK"] = "Y";
						}
						else
						{
							BubbleEvent = false;
							callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_htParam["FORMTYPE"].ToString(), "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_04");
							CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_htParam["FORMTYPE"].ToString(), callaza_i_sErrMsg, 1, "", "", "");
						}
					}
					break;
				}
				// Same rules as the FZDU re-check in the press handler: EP802 non-empty, EP803
				// 0–23, EP804 and EP805 0–59.
				case "CALLAZA_EP802":
					BubbleEvent = base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted != "";
					break;
				case "CALLAZA_EP803":
				{
					int callaza_l_iValue = base.CALLAZA_m_ParseInt(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
					BubbleEvent = callaza_l_iValue >= 0 && callaza_l_iValue <= 23;
					break;
				}
				case "CALLAZA_EP804":
				case "CALLAZA_EP805":
				{
					int callaza_l_iValue = base.CALLAZA_m_ParseInt(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
					BubbleEvent = callaza_l_iValue >= 0 && callaza_l_iValue <= 59;
					break;
				}
				case "CALLAZA_EP902":
				{
					// The form value is read through the business helper, converted from the SAP
					// date format, and must not be later than the current moment.
					DateTime dateTime = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToDateTime(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, pVal.ItemUID).ToString());
					BubbleEvent = dateTime <= DateTime.Now;
					break;
				}
				case "CALLAZA_EP903":
				{
					// The hour must be 0–23; EP904 and EP905 below must be 0–59.
					int callaza_l_iValue = base.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, pVal.ItemUID).ToString());
					BubbleEvent = callaza_l_iValue >= 0 && callaza_l_iValue < 24;
					break;
				}
				case "CALLAZA_EP904":
				case "CALLAZA_EP905":
				{
					int callaza_l_iValue = base.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(base.CALLAZA_p_SboForm, pVal.ItemUID).ToString());
					BubbleEvent = callaza_l_iValue >= 0 && callaza_l_iValue < 60;
					break;
				}
				}
			}
			catch
			{
			}
			if (BubbleEvent)
			{
				base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}

		/// <summary>
		/// Runs after validation. It marks the item as changed unless its UID contains "CALLAZA_M",
		/// then refreshes the dependent sums. ActionSuccess is false when the before-action check
		/// rejected the value, and the sums are then left as they were.
		/// </summary>
		protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			if (pVal.ItemUID.IndexOf("CALLAZA_M", 0, StringComparison.CurrentCulture) < 0)
			{
				// Needs an entry in CALLAZA_p_Items for every validated UID that does not contain
				// CALLAZA_M.
				base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
			}
			switch (pVal.ItemUID)
			{
			case "CALLAZA_EP401P":
			case "CALLAZA_EP402P":
			case "CALLAZA_EP403P":
			case "CALLAZA_EP404P":
			case "CALLAZA_EP405P":
			case "CALLAZA_EP406P":
			case "CALLAZA_EP407P":
			case "CALLAZA_EP408P":
			case "CALLAZA_EP409P":
			case "CALLAZA_EP410P":
			case "CALLAZA_EP411P":
			case "CALLAZA_EP412P":
			case "CALLAZA_EP413P":
			case "CALLAZA_EP414P":
			case "CALLAZA_EP415P":
				if (pVal.ActionSuccess)
				{
					// Drops the trailing P to reach the row stem, so CALLAZA_EP403P becomes
					// CALLAZA_EP403. The row's H field is read and its S field written. With H =
					// 0.5 and a count of 4, the row sum is 2.
					string callaza_l_sItem = pVal.ItemUID.Substring(0, pVal.ItemUID.Length - 1);
					decimal callaza_l_dPocet = base.CALLAZA_m_ParseInt(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
					decimal callaza_l_dSuma = base.CALLAZA_m_ParseDecimal(base.CALLAZA_p_Items[callaza_l_sItem + "H"].CALLAZA_p_ValueConverted) * callaza_l_dPocet;
					base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted = callaza_l_dSuma.ToString();
					// Recomputes the totals after every accepted count, so EP416S and EP420S
					// always follow the rows.
					CALLAZA_m_SumMincovka();
				}
				break;
			case "CALLAZA_EP416S":
			case "CALLAZA_EP417S":
			case "CALLAZA_EP418S":
			case "CALLAZA_EP419S":
				// Edits of the total or of the three extra amounts only trigger the recomputation;
				// no row sum changes.
				if (pVal.ActionSuccess)
				{
					CALLAZA_m_SumMincovka();
				}
				break;
			}
			base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}

		/// <summary>
		/// Runs after the form has closed. If the parent is still waiting (ActivatedGET true), the
		/// dialog was left without confirmation and the parent is marked canceled. Otherwise
		/// SAPFORM and FDPRG parents write the pane 5 values and FDDUM writes a new PODUZ record,
		/// so these writes run from the Close call in the press handler. Exceptions are swallowed
		/// so the base handler always runs.
		/// </summary>
		protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			try
			{
				if (callaza_i_clsFDSTAV != null)
				{
					if (callaza_i_clsFDSTAV.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDSTAV.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDSTAV.CALLAZA_p_CanceledGET = true;
					}
				}
				else if (callaza_i_clsFDSPR != null)
				{
					if (callaza_i_clsFDSPR.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDSPR.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDSPR.CALLAZA_p_CanceledGET = true;
					}
				}
				else if (callaza_i_clsFDVV != null)
				{
					if (callaza_i_clsFDVV.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDVV.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDVV.CALLAZA_p_CanceledGET = true;
					}
				}
				else if (callaza_i_clsFDPRGM0 != null)
				{
					if (callaza_i_clsFDPRGM0.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDPRGM0.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDPRGM0.CALLAZA_p_CanceledGET = true;
					}
				}
				else if (callaza_i_clsSAPFORM != null)
				{
					if (callaza_i_clsSAPFORM.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsSAPFORM.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsSAPFORM.CALLAZA_p_CanceledGET = true;
					}
					else
					{
						// Reached only after confirmation, because the press handler clears
						// ActivatedGET before calling Close. The confirmed values are already in
						// the Hashtable at this point.
						CALLAZA_m_AlternativnyZapis(callaza_i_htParam);
					}
				}
				else if (callaza_i_clsFDPRG != null)
				{
					if (callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDPRG.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDPRG.CALLAZA_p_CanceledGET = true;
					}
					else
					{
						// With KEY "PAR" the same method runs, but its switch has no PAR case, so
						// no update statement is issued for it.
						CALLAZA_m_AlternativnyZapis(callaza_i_htParam);
					}
				}
				else if (callaza_i_clsFDDUM != null)
				{
					if (callaza_i_clsFDDUM.CALLAZA_p_ActivatedGET)
					{
						callaza_i_clsFDDUM.CALLAZA_p_ActivatedGET = false;
						callaza_i_clsFDDUM.CALLAZA_p_CanceledGET = true;
					}
					else
					{
						// Allocates and fills a PODUZ record from the confirmed pane 6 values.
						CALLAZA_m_AlternativnyZapis1PODUZ(callaza_i_htParam);
					}
				}
				else if (callaza_i_clsFZDU != null && callaza_i_clsFZDU.CALLAZA_p_ActivatedGET)
				{
					callaza_i_clsFZDU.CALLAZA_p_ActivatedGET = false;
					callaza_i_clsFZDU.CALLAZA_p_CanceledGET = true;
				}
			}
			catch
			{
			}
			base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}

		/// <summary>
		/// Chooses the pane from the parent and its KEY, sizes the form, places buttons 1 and 2 at
		/// the bottom and fills the fields from the Hashtable. A key not listed for a parent leaves
		/// the default pane with only the final width change. Values are unboxed with (decimal) and
		/// (int) casts, so the Hashtable must hold exactly those boxed types. Any failure is
		/// rethrown to the load event.
		/// </summary>
		private void CALLAZA_m_LoadForm()
		{
			try
			{
				base.CALLAZA_m_SwitchToolBarIcons(bSwitchOff: false, bSwitchFind: false, bSwitchAdd: false, bSwitchPrevious: false, bSwitchNext: false, bSwitchDelete: false);
				if (callaza_i_clsFDSTAV != null)
				{
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					// The PLA texts are read only for FDSTAV, the only parent whose panes show
					// them as captions.
					callaza_i_sPlat4 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA4"].ToString();
					callaza_i_sPlat5 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA5"].ToString();
					callaza_i_sPlat6 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA6"].ToString();
					switch (callaza_i_sKey)
					{
					case "CALLAZA_NHOT":
					{
						// Pane 1 shows four blocks of rows: EP101–105, EP106–111, EP112–116 and
						// EP117–121. The F column repeats the last three blocks with the "…2"
						// parameters (VKLAD2, VYBER2, PLAT12, PHOT2, SHOT2, PLAT42–62). The KP and
						// VV values are shared by both columns.
						base.CALLAZA_p_SboForm.PaneLevel = 1;
						base.CALLAZA_p_SboForm.Title = "Hotovosť";
						base.CALLAZA_p_SboForm.ClientHeight = 390;
						base.CALLAZA_p_SboForm.ClientWidth += 45;
						// Button 1 sits 25 units above the bottom, and button 2 is aligned with it
						// but hidden, so only confirmation is offered.
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = false;
						base.CALLAZA_p_Items["CALLAZA_LP101"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP103"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat4;
						base.CALLAZA_p_Items["CALLAZA_LP104"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat5;
						base.CALLAZA_p_Items["CALLAZA_LP105"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat6;
						base.CALLAZA_p_Items["CALLAZA_EP102"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP103"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP104"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP105"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_LP106"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP107"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP109"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat4;
						base.CALLAZA_p_Items["CALLAZA_LP110"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat5;
						base.CALLAZA_p_Items["CALLAZA_LP111"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat6;
						base.CALLAZA_p_Items["CALLAZA_EP108"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP109"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP110"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP111"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP108F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP109F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP110F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP111F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_LP112"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP114"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat4;
						base.CALLAZA_p_Items["CALLAZA_LP115"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat5;
						base.CALLAZA_p_Items["CALLAZA_LP116"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat6;
						base.CALLAZA_p_Items["CALLAZA_EP113"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP114"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP115"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP116"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP113F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP114F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP115F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP116F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_LP117"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP119"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat4;
						base.CALLAZA_p_Items["CALLAZA_LP120"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat5;
						base.CALLAZA_p_Items["CALLAZA_LP121"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat6;
						base.CALLAZA_p_Items["CALLAZA_EP118"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP119"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP120"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP121"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP118F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP119F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP120F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP121F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP101L"].CALLAZA_p_ValueConverted = callaza_i_htParam["POHOT"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP101"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP1"], (int)callaza_i_htParam["SumDec"]);
						// The unnamed row of the first block is KP1 minus the three PLA amounts.
						// For example, KP1 100 with KP14 10, KP15 5 and KP16 0 gives 85, formatted
						// with SumDec decimals.
						base.CALLAZA_p_Items["CALLAZA_EP102"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP1"] - (decimal)callaza_i_htParam["KP14"] - (decimal)callaza_i_htParam["KP15"] - (decimal)callaza_i_htParam["KP16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP103"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP14"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP104"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP15"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP105"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP106L"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_UctKonVV;
						base.CALLAZA_p_Items["CALLAZA_EP106"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VKLAD1"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP107"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VYBER1"], (int)callaza_i_htParam["SumDec"]);
						// Same split for the second block: VYBER1 minus VV14, VV15 and VV16.
						base.CALLAZA_p_Items["CALLAZA_EP108"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VYBER1"] - (decimal)callaza_i_htParam["VV14"] - (decimal)callaza_i_htParam["VV15"] - (decimal)callaza_i_htParam["VV16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP109"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV14"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP110"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV15"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP111"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP112L"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
						base.CALLAZA_p_Items["CALLAZA_EP112"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT11"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP113"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PHOT1"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP114"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT41"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP115"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT51"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP116"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT61"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP117"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["SHOT1"], (int)callaza_i_htParam["SumDec"]);
						// The unnamed row of the last block is SHOT1 minus three terms KP1x − VV1x
						// + PLATx1. EP119 to EP121 show those terms, so EP118 plus EP119 to EP121
						// equals SHOT1. For example, SHOT1 200 with terms 20, 10 and 0 gives 170.
						base.CALLAZA_p_Items["CALLAZA_EP118"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["SHOT1"] - ((decimal)callaza_i_htParam["KP14"] - (decimal)callaza_i_htParam["VV14"] + (decimal)callaza_i_htParam["PLAT41"]) - ((decimal)callaza_i_htParam["KP15"] - (decimal)callaza_i_htParam["VV15"] + (decimal)callaza_i_htParam["PLAT51"]) - ((decimal)callaza_i_htParam["KP16"] - (decimal)callaza_i_htParam["VV16"] + (decimal)callaza_i_htParam["PLAT61"]), (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP119"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP14"] - (decimal)callaza_i_htParam["VV14"] + (decimal)callaza_i_htParam["PLAT41"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP120"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP15"] - (decimal)callaza_i_htParam["VV15"] + (decimal)callaza_i_htParam["PLAT51"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP121"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP16"] - (decimal)callaza_i_htParam["VV16"] + (decimal)callaza_i_htParam["PLAT61"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP106F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VKLAD2"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP107F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VYBER2"], (int)callaza_i_htParam["SumDec"]);
						// The F column uses VYBER2 but subtracts the same VV14 to VV16 as the
						// first column.
						base.CALLAZA_p_Items["CALLAZA_EP108F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VYBER2"] - (decimal)callaza_i_htParam["VV14"] - (decimal)callaza_i_htParam["VV15"] - (decimal)callaza_i_htParam["VV16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP109F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV14"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP110F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV15"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP111F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["VV16"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP112F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT12"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP113F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PHOT2"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP114F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT42"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP115F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT52"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP116F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT62"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP117F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["SHOT2"], (int)callaza_i_htParam["SumDec"]);
						// As EP118, but from SHOT2 and PLAT42, PLAT52, PLAT62; the KP1x and VV1x
						// terms are unchanged.
						base.CALLAZA_p_Items["CALLAZA_EP118F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["SHOT2"] - ((decimal)callaza_i_htParam["KP14"] - (decimal)callaza_i_htParam["VV14"] + (decimal)callaza_i_htParam["PLAT42"]) - ((decimal)callaza_i_htParam["KP15"] - (decimal)callaza_i_htParam["VV15"] + (decimal)callaza_i_htParam["PLAT52"]) - ((decimal)callaza_i_htParam["KP16"] - (decimal)callaza_i_htParam["VV16"] + (decimal)callaza_i_htParam["PLAT62"]), (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP119F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP14"] - (decimal)callaza_i_htParam["VV14"] + (decimal)callaza_i_htParam["PLAT42"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP120F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP15"] - (decimal)callaza_i_htParam["VV15"] + (decimal)callaza_i_htParam["PLAT52"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP121F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KP16"] - (decimal)callaza_i_htParam["VV16"] + (decimal)callaza_i_htParam["PLAT62"], (int)callaza_i_htParam["SumDec"]);
						break;
					}
					case "CALLAZA_NTRZ":
					{
						// Pane 2 copies PLAT11/12, PHOT1/2, PLAT41–62, KARTA1/2 and TRZBA1/2 into
						// the plain and F columns without arithmetic. The account labels EP201L
						// and EP206L come from add-on properties.
						base.CALLAZA_p_SboForm.PaneLevel = 2;
						base.CALLAZA_p_SboForm.Title = "Tržba";
						base.CALLAZA_p_SboForm.ClientHeight = 180;
						base.CALLAZA_p_SboForm.ClientWidth += 45;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = false;
						base.CALLAZA_p_Items["CALLAZA_LP201"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP203"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat4;
						base.CALLAZA_p_Items["CALLAZA_LP204"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat5;
						base.CALLAZA_p_Items["CALLAZA_LP205"].CALLAZA_p_SboStaticText.Caption = "-" + callaza_i_sPlat6;
						base.CALLAZA_p_Items["CALLAZA_LP206"].CALLAZA_p_SboItem.TextStyle = 4;
						base.CALLAZA_p_Items["CALLAZA_LP207"].CALLAZA_p_SboItem.TextStyle = 1;
						base.CALLAZA_p_Items["CALLAZA_EP202"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP203"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP204"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP205"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP202F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP203F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP204F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP205F"].CALLAZA_p_SboItem.BackColor = Color.Bisque.ToArgb();
						base.CALLAZA_p_Items["CALLAZA_EP201L"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
						base.CALLAZA_p_Items["CALLAZA_EP201"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT11"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP202"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PHOT1"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP203"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT41"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP204"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT51"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP205"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT61"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP206L"].CALLAZA_p_ValueConverted = CALLAZA_p_AddOn.CALLAZA_p_UctKonKA;
						base.CALLAZA_p_Items["CALLAZA_EP206"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KARTA1"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP207"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["TRZBA1"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP201F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT12"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP202F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PHOT2"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP203F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT42"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP204F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT52"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP205F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["PLAT62"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP206F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["KARTA2"], (int)callaza_i_htParam["SumDec"]);
						base.CALLAZA_p_Items["CALLAZA_EP207F"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString((decimal)callaza_i_htParam["TRZBA2"], (int)callaza_i_htParam["SumDec"]);
						break;
					}
					case "CALLAZA_BTM":
					{
						// Pane 4 opened from FDSTAV sits level with the parent's top and 5 units
						// to the right of its client area. Here button 2 stays visible next to
						// button 1 and the reset button CALLAZA_NUL.
						base.CALLAZA_p_SboForm.PaneLevel = 4;
						base.CALLAZA_p_SboForm.Title = "Tlač mincovky";
						base.CALLAZA_p_SboForm.ClientHeight = 375;
						base.CALLAZA_p_SboForm.ClientWidth += 20;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = true;
						base.CALLAZA_p_SboForm.Items.Item("CALLAZA_NUL").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Top = callaza_i_clsFDSTAV.CALLAZA_p_SboForm.Top;
						base.CALLAZA_p_SboForm.Left = callaza_i_clsFDSTAV.CALLAZA_p_SboForm.Left + callaza_i_clsFDSTAV.CALLAZA_p_SboForm.ClientWidth + 5;
						// Loads the twenty rows. H and P are loaded only for rows 1–15, and S for
						// every row. Each caption goes into the label named by replacing CALLAZA_E
						// with CALLAZA_L and adding T (CALLAZA_EP401 becomes CALLAZA_LP401T).
						// Every key must exist, since ToString on a missing entry throws.
						for (int i = 1; i <= 20; i++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');
							if (i <= 15)
							{
								base.CALLAZA_p_Items[callaza_l_sItem + "H"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "H"].ToString();
								base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "P"].ToString();
							}
							base.CALLAZA_p_Items[callaza_l_sItem.Replace("CALLAZA_E", "CALLAZA_L") + "T"].CALLAZA_p_SboStaticText.Caption = callaza_i_htParam[callaza_l_sItem + "T"].ToString();
							base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "S"].ToString();
						}
						// For an FDSTAV parent, the extra amounts in rows 17 to 19 are always
						// editable.
						for (int j = 17; j <= 19; j++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
							base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_SboItem.Enabled = true;
						}
						break;
					}
					}
				}
				else if (callaza_i_clsFDSPR != null || callaza_i_clsFDVV != null || callaza_i_clsFDPRGM0 != null)
				{
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					switch (callaza_i_sKey)
					{
					case "CALLAZA_NVST":
					case "CALLAZA_NVYS":
					case "CALLAZA_NSUM":
					case "CALLAZA_NCASH":
					{
						// The four keys share pane 4, and each positions the form next to a
						// specific parent. NVST and NVYS use the FDSPR reference and NSUM the FDVV
						// reference, so they depend on being opened from that parent. Only NCASH
						// checks its reference before use.
						base.CALLAZA_p_SboForm.PaneLevel = 4;
						switch (callaza_i_sKey)
						{
						case "CALLAZA_NVST":
							base.CALLAZA_p_SboForm.Title = "Vstupná hotovosť";
							base.CALLAZA_p_SboForm.Top = callaza_i_clsFDSPR.CALLAZA_p_SboForm.Top;
							base.CALLAZA_p_SboForm.Left = callaza_i_clsFDSPR.CALLAZA_p_SboForm.Left + callaza_i_clsFDSPR.CALLAZA_p_SboForm.ClientWidth + 5;
							break;
						case "CALLAZA_NVYS":
							base.CALLAZA_p_SboForm.Title = "Skutočná výstupná hotovosť";
							base.CALLAZA_p_SboForm.Top = callaza_i_clsFDSPR.CALLAZA_p_SboForm.Top;
							base.CALLAZA_p_SboForm.Left = callaza_i_clsFDSPR.CALLAZA_p_SboForm.Left + callaza_i_clsFDSPR.CALLAZA_p_SboForm.ClientWidth + 5;
							break;
						case "CALLAZA_NSUM":
							base.CALLAZA_p_SboForm.Title = "Vložiť/Vybrať";
							base.CALLAZA_p_SboForm.Top = callaza_i_clsFDVV.CALLAZA_p_SboForm.Top;
							base.CALLAZA_p_SboForm.Left = callaza_i_clsFDVV.CALLAZA_p_SboForm.Left + callaza_i_clsFDVV.CALLAZA_p_SboForm.ClientWidth + 5;
							break;
						case "CALLAZA_NCASH":
							base.CALLAZA_p_SboForm.Title = "Zaplatená hotovosť";
							if (callaza_i_clsFDPRGM0 != null)
							{
								base.CALLAZA_p_SboForm.Top = callaza_i_clsFDPRGM0.CALLAZA_p_SboForm.Top;
								base.CALLAZA_p_SboForm.Left = callaza_i_clsFDPRGM0.CALLAZA_p_SboForm.Left + callaza_i_clsFDPRGM0.CALLAZA_p_SboForm.ClientWidth + 5;
							}
							break;
						}
						// Size and button layout are the same as for the FDSTAV BTM case.
						base.CALLAZA_p_SboForm.ClientHeight = 375;
						base.CALLAZA_p_SboForm.ClientWidth += 20;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = true;
						base.CALLAZA_p_SboForm.Items.Item("CALLAZA_NUL").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						// Same twenty-row load as in the BTM case above.
						for (int i = 1; i <= 20; i++)
						{
							string callaza_l_sItem = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');
							if (i <= 15)
							{
								base.CALLAZA_p_Items[callaza_l_sItem + "H"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "H"].ToString();
								base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "P"].ToString();
							}
							base.CALLAZA_p_Items[callaza_l_sItem.Replace("CALLAZA_E", "CALLAZA_L") + "T"].CALLAZA_p_SboStaticText.Caption = callaza_i_htParam[callaza_l_sItem + "T"].ToString();
							base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem + "S"].ToString();
						}
						// For FDVV, rows 17 to 19 become editable only when PLAT456 came in true.
						if (callaza_i_clsFDVV != null && callaza_i_bEditPlat456)
						{
							for (int j = 17; j <= 19; j++)
							{
								string callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
								base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_SboItem.Enabled = true;
							}
						}
						// The remaining adjustments apply only to an FDPRGM0 parent.
						if (callaza_i_clsFDPRGM0 == null)
						{
							break;
						}
						if (callaza_i_bEditPlat456)
						{
							for (int j = 17; j <= 19; j++)
							{
								string callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
								base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_SboItem.Enabled = true;
							}
						}
						// Without PLMI, the fifteen counts are locked and EP416S opens for direct
						// entry. CALLAZA_m_SumMincovka then reads EP416S as typed instead of
						// summing the rows.
						if (!callaza_i_bPLMI)
						{
							for (int j = 1; j <= 15; j++)
							{
								string callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
								base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_SboItem.Enabled = false;
							}
							base.CALLAZA_p_Items["CALLAZA_EP416S"].CALLAZA_p_SboItem.Enabled = true;
						}
						break;
					}
					}
				}
				else if (callaza_i_clsSAPFORM != null || (callaza_i_clsFDPRG != null && !(callaza_i_htParam["KEY"].ToString() == "PAR")))
				{
					// Reached for any SAPFORM parent, and for an FDPRG parent whose KEY is not
					// PAR.
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					switch (callaza_i_sKey)
					{
					case "PPD":
					case "PPF":
					case "SPD":
					case "SPF":
					case "PKD":
					case "PKF":
					{
						// Pane 5 widens the form by 195 and has no default button, so Enter does
						// not trigger button 1.
						base.CALLAZA_p_SboForm.PaneLevel = 5;
						base.CALLAZA_p_SboForm.Title = "Hodnoty z vytlačeného dokladu";
						base.CALLAZA_p_SboForm.ClientHeight = 195;
						base.CALLAZA_p_SboForm.ClientWidth += 195;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = false;
						base.CALLAZA_p_SboForm.DefButton = "";
						// Each EP5xx field is loaded from the Hashtable key with the same name, so
						// every key must be present.
						base.CALLAZA_p_Items["CALLAZA_EP501"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP501"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP502"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP502"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP503Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP503Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP504Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP504Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP504D"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP504D"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP505Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP505Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP505D"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP505D"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP506Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP506Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP506D"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP506D"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP507Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP507Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP507D"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP507D"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP508Z"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP508Z"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP508D"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP508D"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP508"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP508"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP509"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP509"].ToString();
						break;
					}
					}
				}
				else if (callaza_i_clsFDPRG != null && callaza_i_htParam["KEY"].ToString() == "PAR")
				{
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					if (callaza_i_sKey == "PAR")
					{
						// The pane 9 title gets a test marker only when both
						// CALLAZA_p_IsVerFMeKasa and CALLAZA_p_Test are true.
						base.CALLAZA_p_SboForm.PaneLevel = 9;
						base.CALLAZA_p_SboForm.Title = "Dátum a čas paragónu";
						if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && CALLAZA_p_AddOn.CALLAZA_p_Test)
						{
							base.CALLAZA_p_SboForm.Title += "  !!! TEST bloček !!!";
						}
						base.CALLAZA_p_SboForm.ClientHeight = 90;
						base.CALLAZA_p_SboForm.ClientWidth += 90;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = false;
						base.CALLAZA_p_SboForm.DefButton = "";
						// Loads the flag EP901 and the date and time parts EP902 to EP905; the
						// EP901 button later toggles their visibility.
						base.CALLAZA_p_Items["CALLAZA_EP901"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP901"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP902"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP902"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP903"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP903"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP904"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP904"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP905"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP905"].ToString();
					}
				}
				else if (callaza_i_clsFDDUM != null)
				{
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					switch (callaza_i_sKey)
					{
					case "DX":
					case "DZ":
					{
						// DX and DZ share pane 6 with twenty fields. They differ only after
						// confirmation, where DZ also links documents in
						// CALLAZA_m_AlternativnyZapis1PODUZ.
						base.CALLAZA_p_SboForm.PaneLevel = 6;
						base.CALLAZA_p_SboForm.Title = "Hodnoty z vytlačenej uzávierky";
						base.CALLAZA_p_SboForm.ClientHeight = 330;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.Items.Item("2").Visible = false;
						base.CALLAZA_p_SboForm.DefButton = "";
						base.CALLAZA_p_Items["CALLAZA_EP601"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP601"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP602"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP602"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP603"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP603"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP604"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP604"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP605"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP605"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP606"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP606"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP607"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP607"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP608"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP608"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP609"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP609"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP610"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP610"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP611"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP611"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP612"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP612"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP613"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP613"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP614"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP614"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP615"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP615"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP616"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP616"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP617"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP617"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP618"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP618"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP619"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP619"].ToString();
						base.CALLAZA_p_Items["CALLAZA_EP620"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP620"].ToString();
						break;
					}
					}
				}
				else if (callaza_i_clsFZDU != null)
				{
					callaza_i_sKey = callaza_i_htParam["KEY"].ToString();
					switch (callaza_i_sKey)
					{
					case "CALLAZA_BZUR":
					{
						// BZUR shows the single number field EP701 and makes button 1 the default
						// button.
						base.CALLAZA_p_SboForm.PaneLevel = 7;
						base.CALLAZA_p_SboForm.Title = "Číslo chýbajúcej uzávierky";
						base.CALLAZA_p_SboForm.ClientHeight = 75;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.DefButton = "1";
						base.CALLAZA_p_Items["CALLAZA_EP701"].CALLAZA_p_ValueConverted = callaza_i_htParam["CALLAZA_EP701"].ToString();
						break;
					}
					case "CALLAZA_BZUW":
					{
						// BZUW shows EP801 to EP808, but confirmation copies back only EP802 to
						// EP805.
						base.CALLAZA_p_SboForm.PaneLevel = 8;
						base.CALLAZA_p_SboForm.Title = "Chýbajúca uzávierka";
						base.CALLAZA_p_SboForm.ClientHeight = 180;
						base.CALLAZA_p_SboForm.Items.Item("1").Top = base.CALLAZA_p_SboForm.ClientHeight - 25;
						base.CALLAZA_p_SboForm.Items.Item("2").Top = base.CALLAZA_p_SboForm.Items.Item("1").Top;
						base.CALLAZA_p_SboForm.DefButton = "";
						for (int k = 1; k <= 8; k++)
						{
							string callaza_l_sItem = "CALLAZA_EP8" + k.ToString().PadLeft(2, '0');
							base.CALLAZA_p_Items[callaza_l_sItem].CALLAZA_p_ValueConverted = callaza_i_htParam[callaza_l_sItem].ToString();
						}
						break;
					}
					}
				}
				// This width change applies to every path, including unmatched parents and keys.
				base.CALLAZA_p_SboForm.ClientWidth += 5;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Computes the total EP416S and the grand total EP420S from the sums on the form. With
		/// PLMI true, EP416S is overwritten with the sum of S over rows 1–15; with PLMI false, it
		/// is read as entered. EP420S is that total plus EP417S to EP419S. For example, row sums
		/// 10, 5 and 2.5 give 17.5, and with 3, 0 and 1 in rows 17–19 the grand total is 21.5.
		/// </summary>
		private void CALLAZA_m_SumMincovka()
		{
			string callaza_l_sItem;
			decimal callaza_l_dSumaMincovka = default(decimal);
			decimal callaza_l_dSumaOstatne = default(decimal);
			if (!callaza_i_bPLMI)
			{
				callaza_l_dSumaMincovka = base.CALLAZA_m_ParseDecimal(base.CALLAZA_p_Items["CALLAZA_EP416S"].CALLAZA_p_ValueConverted);
			}
			else
			{
				for (int i = 1; i <= 15; i++)
				{
					callaza_l_sItem = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');
					callaza_l_dSumaMincovka += base.CALLAZA_m_ParseDecimal(base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted);
				}
				base.CALLAZA_p_Items["CALLAZA_EP416S"].CALLAZA_p_ValueConverted = callaza_l_dSumaMincovka.ToString();
			}
			for (int j = 17; j <= 19; j++)
			{
				callaza_l_sItem = "CALLAZA_EP4" + j.ToString().PadLeft(2, '0');
				callaza_l_dSumaOstatne += base.CALLAZA_m_ParseDecimal(base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted);
			}
			base.CALLAZA_p_Items["CALLAZA_EP420S"].CALLAZA_p_ValueConverted = (callaza_l_dSumaMincovka + callaza_l_dSumaOstatne).ToString();
		}

		/// <summary>
		/// Resets counts and sums of rows 1–15 and the sums of rows 16–20, totals included, to "0";
		/// the H values stay. The parent's "MINCOVKA" entry is set to "N" only if the key already
		/// exists. SAPFORM, FDPRG, FDDUM and FZDU parents are not touched.
		/// </summary>
		private void CALLAZA_m_Nulovanie()
		{
			try
			{
				// Freezing stops redraws during the many writes. The finally block unfreezes even
				// if a write throws, and the exception then reaches the press handler's catch.
				base.CALLAZA_p_SboForm.Freeze(true);
				for (int i = 1; i <= 20; i++)
				{
					string callaza_l_sItem = "CALLAZA_EP4" + i.ToString().PadLeft(2, '0');
					if (i <= 15)
					{
						base.CALLAZA_p_Items[callaza_l_sItem + "P"].CALLAZA_p_ValueConverted = "0";
						base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted = "0";
					}
					if (i >= 16 && i <= 20)
					{
						base.CALLAZA_p_Items[callaza_l_sItem + "S"].CALLAZA_p_ValueConverted = "0";
					}
				}
				// The flag is written through the parent's CALLAZA_p_ParamGET property rather than
				// the cached Hashtable field.
				if (callaza_i_clsFDSTAV != null)
				{
					if (callaza_i_clsFDSTAV.CALLAZA_p_ParamGET.Contains("MINCOVKA"))
					{
						callaza_i_clsFDSTAV.CALLAZA_p_ParamGET["MINCOVKA"] = "N";
					}
				}
				else if (callaza_i_clsFDSPR != null)
				{
					if (callaza_i_clsFDSPR.CALLAZA_p_ParamGET.Contains("MINCOVKA"))
					{
						callaza_i_clsFDSPR.CALLAZA_p_ParamGET["MINCOVKA"] = "N";
					}
				}
				else if (callaza_i_clsFDVV != null)
				{
					if (callaza_i_clsFDVV.CALLAZA_p_ParamGET.Contains("MINCOVKA"))
					{
						callaza_i_clsFDVV.CALLAZA_p_ParamGET["MINCOVKA"] = "N";
					}
				}
				else if (callaza_i_clsFDPRGM0 != null && callaza_i_clsFDPRGM0.CALLAZA_p_ParamGET.Contains("MINCOVKA"))
				{
					callaza_i_clsFDPRGM0.CALLAZA_p_ParamGET["MINCOVKA"] = "N";
				}
			}
			finally
			{
				base.CALLAZA_p_SboForm.Freeze(false);
			}
			// Placed after the finally block, so the form returns to OK mode only when every reset
			// succeeded.
			base.CALLAZA_m_ModeOk();
		}

		private void CALLAZA_m_AlternativnyZapis(Hashtable callaza_a_htParamGET)
		{
			try
			{
				// EP501 is parsed as an integer by CALLAZA_m_ParseInt before it goes into
				// U_CALLAZA_PRGN.
				int callaza_l_iPRGN = base.CALLAZA_m_ParseInt(callaza_a_htParamGET["CALLAZA_EP501"].ToString());
				decimal callaza_l_dHVFM = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP502"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_SUMC"].ToString());
				// EP503Z to EP508Z minus ZAKL0 to ZAKL5 give six Z differences. EP504D to EP508D
				// minus VAT1 to VAT5 give five D differences, since EP503 has no D field.
				decimal callaza_l_dRZakl0 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP503Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL0"].ToString());
				decimal callaza_l_dRZakl1 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP504Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL1"].ToString());
				decimal callaza_l_dRZakl2 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP505Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL2"].ToString());
				decimal callaza_l_dRZakl3 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP506Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL3"].ToString());
				decimal callaza_l_dRZakl4 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP507Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL4"].ToString());
				decimal callaza_l_dRZakl5 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP508Z"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_ZAKL5"].ToString());
				decimal callaza_l_dRVat1 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP504D"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_VAT1"].ToString());
				decimal callaza_l_dRVat2 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP505D"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_VAT2"].ToString());
				decimal callaza_l_dRVat3 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP506D"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_VAT3"].ToString());
				decimal callaza_l_dRVat4 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP507D"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_VAT4"].ToString());
				decimal callaza_l_dRVat5 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP508D"].ToString()) - base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["U_CALLAZA_VAT5"].ToString());
				// EP508 is stored as parsed, not as a difference.
				decimal callaza_l_dBackFM = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP508"].ToString());
				// Single quotes are doubled before the value goes inside the N'…' literal.
				string callaza_l_sUID = callaza_a_htParamGET["CALLAZA_EP509"].ToString().Replace("'", "''");
				switch (callaza_a_htParamGET["KEY"].ToString())
				{
				case "PPD":
				case "PPF":
					// The decimals and the SDEN, SKAS and OPRG values are concatenated into the
					// statement as text. The decimals use the current culture's number formatting.
					CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U',U_CALLAZA_PRGN=" + callaza_l_iPRGN + ",U_CALLAZA_HVFM=" + callaza_l_dHVFM + ",U_CALLAZA_RZAKL0=" + callaza_l_dRZakl0 + ",U_CALLAZA_RZAKL1=" + callaza_l_dRZakl1 + ",U_CALLAZA_RZAKL2=" + callaza_l_dRZakl2 + ",U_CALLAZA_RZAKL3=" + callaza_l_dRZakl3 + ",U_CALLAZA_RZAKL4=" + callaza_l_dRZakl4 + ",U_CALLAZA_RZAKL5=" + callaza_l_dRZakl5 + ",U_CALLAZA_RVAT=" + callaza_l_dRVat1 + ",U_CALLAZA_RVAT2=" + callaza_l_dRVat2 + ",U_CALLAZA_RVAT3=" + callaza_l_dRVat3 + ",U_CALLAZA_RVAT4=" + callaza_l_dRVat4 + ",U_CALLAZA_RVAT5=" + callaza_l_dRVat5 + ",U_CALLAZA_BACKFM=" + callaza_l_dBackFM + ",U_CALLAZA_SDEN=" + callaza_a_htParamGET["U_CALLAZA_SDEN"].ToString() + ",U_CALLAZA_SKAS=" + callaza_a_htParamGET["U_CALLAZA_SKAS"].ToString() + ",U_CALLAZA_UID=N'" + callaza_l_sUID + "' WHERE U_CALLAZA_OPRG=" + callaza_a_htParamGET["U_CALLAZA_OPRG"].ToString());
					break;
				case "SPD":
				case "SPF":
					// SPD and SPF issue the same update, then close the form named in "FORM" if it
					// is still open; a failed close is ignored.
					CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U',U_CALLAZA_PRGN=" + callaza_l_iPRGN + ",U_CALLAZA_HVFM=" + callaza_l_dHVFM + ",U_CALLAZA_RZAKL0=" + callaza_l_dRZakl0 + ",U_CALLAZA_RZAKL1=" + callaza_l_dRZakl1 + ",U_CALLAZA_RZAKL2=" + callaza_l_dRZakl2 + ",U_CALLAZA_RZAKL3=" + callaza_l_dRZakl3 + ",U_CALLAZA_RZAKL4=" + callaza_l_dRZakl4 + ",U_CALLAZA_RZAKL5=" + callaza_l_dRZakl5 + ",U_CALLAZA_RVAT=" + callaza_l_dRVat1 + ",U_CALLAZA_RVAT2=" + callaza_l_dRVat2 + ",U_CALLAZA_RVAT3=" + callaza_l_dRVat3 + ",U_CALLAZA_RVAT4=" + callaza_l_dRVat4 + ",U_CALLAZA_RVAT5=" + callaza_l_dRVat5 + ",U_CALLAZA_BACKFM=" + callaza_l_dBackFM + ",U_CALLAZA_SDEN=" + callaza_a_htParamGET["U_CALLAZA_SDEN"].ToString() + ",U_CALLAZA_SKAS=" + callaza_a_htParamGET["U_CALLAZA_SKAS"].ToString() + ",U_CALLAZA_UID=N'" + callaza_l_sUID + "' WHERE U_CALLAZA_OPRG=" + callaza_a_htParamGET["U_CALLAZA_OPRG"].ToString());
					if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_a_htParamGET["FORM"].ToString()))
					{
						try
						{
							base.CALLAZA_p_SboApplication.Forms.Item(callaza_a_htParamGET["FORM"].ToString()).Close();
						}
						catch
						{
						}
					}
					break;
				case "PKD":
				case "PKF":
					// PKD and PKF also record the user, with quotes doubled, and the current date,
					// time and seconds from the business helper.
					CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U',U_CALLAZA_PRGN=" + callaza_l_iPRGN + ",U_CALLAZA_HVFM=" + callaza_l_dHVFM + ",U_CALLAZA_RZAKL0=" + callaza_l_dRZakl0 + ",U_CALLAZA_RZAKL1=" + callaza_l_dRZakl1 + ",U_CALLAZA_RZAKL2=" + callaza_l_dRZakl2 + ",U_CALLAZA_RZAKL3=" + callaza_l_dRZakl3 + ",U_CALLAZA_RZAKL4=" + callaza_l_dRZakl4 + ",U_CALLAZA_RZAKL5=" + callaza_l_dRZakl5 + ",U_CALLAZA_RVAT=" + callaza_l_dRVat1 + ",U_CALLAZA_RVAT2=" + callaza_l_dRVat2 + ",U_CALLAZA_RVAT3=" + callaza_l_dRVat3 + ",U_CALLAZA_RVAT4=" + callaza_l_dRVat4 + ",U_CALLAZA_RVAT5=" + callaza_l_dRVat5 + ",U_CALLAZA_BACKFM=" + callaza_l_dBackFM + ",U_CALLAZA_SDEN=" + callaza_a_htParamGET["U_CALLAZA_SDEN"].ToString() + ",U_CALLAZA_SKAS=" + callaza_a_htParamGET["U_CALLAZA_SKAS"].ToString() + ",U_CALLAZA_UID=N'" + callaza_l_sUID + "',U_CALLAZA_USER=N'" + callaza_a_htParamGET["U_CALLAZA_USER"].ToString().Replace("'", "''") + "',U_CALLAZA_DATE='" + CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(bInterface: false) + "',U_CALLAZA_TIME=" + CALLAZA_p_Bussiness.CALLAZA_m_GetTime(bInterface: false) + ",U_CALLAZA_SEC=" + CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() + " WHERE U_CALLAZA_OPRG=" + callaza_a_htParamGET["U_CALLAZA_OPRG"].ToString());
					if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_a_htParamGET["FORM"].ToString()))
					{
						try
						{
							// This refresh path uses the FDPRG parent reference. When TABLE is not
							// empty, TABLE and DOCENTRY are passed to CALLAZA_m_CloseODLNORDN.
							if (callaza_a_htParamGET["TABLE"].ToString() != "")
							{
								callaza_i_clsFDPRG.CALLAZA_m_CloseODLNORDN(callaza_a_htParamGET["TABLE"].ToString(), callaza_a_htParamGET["DOCENTRY"].ToString());
							}
							SAPbouiCOM.Form callaza_l_sboForm = base.CALLAZA_p_SboApplication.Forms.Item(callaza_a_htParamGET["FORM"].ToString());
							callaza_i_clsFDPRG.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
							callaza_i_clsFDPRG.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
							// After the parent's data is reloaded, item 8 is shown while
							// CALLAZA_CZAUC is "N" and item 5 otherwise, so exactly one of the two
							// is visible.
							callaza_l_sboForm.Items.Item("8").Visible = callaza_i_clsFDPRG.CALLAZA_p_Items["CALLAZA_CZAUC"].CALLAZA_p_ValueConverted == "N";
							callaza_l_sboForm.Items.Item("5").Visible = !callaza_l_sboForm.Items.Item("8").Visible;
							callaza_l_sboForm.Update();
							callaza_l_sboForm = null;
						}
						catch
						{
						}
					}
					break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Prepares a value for a quoted SQL literal by doubling single quotes, so a'b becomes
		/// a''b. A null value throws NullReferenceException, so every key passed in must exist in
		/// the Hashtable.
		/// </summary>
		private static string CALLAZA_m_SqlLiteral(object callaza_a_Value)
		{
			return callaza_a_Value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// Creates a record in the PODUZ table for the confirmed pane 6. It allocates an ID,
		/// verifies the allocation and fills the "SelectUpdate1PODUZ" template. For key DZ it also
		/// links each document returned by "SelectDokl" to the new ID. The templates come from the
		/// Hashtable and are completed by replacing callaza_parameter placeholders. Failures throw
		/// and end in a message box for the form type in "FORMTYPE".
		/// </summary>
		private void CALLAZA_m_AlternativnyZapis1PODUZ(Hashtable callaza_a_htParamGET)
		{
			string callaza_l_sFormTypeEx = callaza_a_htParamGET["FORMTYPE"].ToString();
			System.Data.DataTable callaza_l_dtDokl = null;
			try
			{
				string callaza_l_sNewID = "";
				string callaza_l_sSelectVerify = callaza_a_htParamGET["SelectVerifyPODUZ"].ToString();
				string callaza_l_sSelectUpdate = callaza_a_htParamGET["SelectUpdate1PODUZ"].ToString();
				string callaza_l_sVerify = "";
				string callaza_l_sCondOPKL = "";
				Hashtable callaza_l_htKorekt = (Hashtable)callaza_a_htParamGET["Korekt"];
				bool callaza_l_bAllocated = false;
				string callaza_l_sErrZapis = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_l_sFormTypeEx, "CALLAZA_m_Zapis1PODUZ_01");
				// On success, callaza_l_sNewID holds the allocated ID. The verify template gets
				// that ID for callaza_parameter2 and the register number for callaza_parameter3.
				if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecordsPODUZ(out callaza_l_sNewID, out callaza_i_sErrMsg))
				{
					// Appended to the ID in the update condition to limit the update to this
					// register.
					callaza_l_sCondOPKL = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
					callaza_l_sVerify = callaza_l_sSelectVerify.Replace("callaza_parameter2", callaza_l_sNewID);
					callaza_l_sVerify = callaza_l_sVerify.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
					callaza_l_bAllocated = true;
				}
				else
				{
					throw new Exception(callaza_i_sErrMsg);
				}
				if (callaza_l_bAllocated)
				{
					// The update runs only if the allocated record passes the verify query;
					// otherwise the helper's message is thrown.
					if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOKPODUZ(callaza_l_sVerify, callaza_l_sNewID, out callaza_i_sErrMsg))
					{
						throw new Exception(callaza_i_sErrMsg);
					}
					// The sum of EP605 to EP607 is stored negated, so 3 + 2 + 0 gives −5.
					decimal callaza_l_dStor = (base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP605"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP606"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP607"].ToString())) * decimal.MinusOne;
					// Each DS value adds a pair of fields: DS1 = EP610 + EP611, so 10 + 2 gives
					// 12. DS2 to DS4 use 612/613, 614/615 and 616/617.
					decimal callaza_l_dDS1 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP610"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP611"].ToString());
					decimal callaza_l_dDS2 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP612"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP613"].ToString());
					decimal callaza_l_dDS3 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP614"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP615"].ToString());
					decimal callaza_l_dDS4 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP616"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP617"].ToString());
					decimal callaza_l_dDS5 = base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP619"].ToString()) + base.CALLAZA_m_ParseDecimal(callaza_a_htParamGET["CALLAZA_EP620"].ToString());
					// Placeholder callaza_parameter(cond) becomes the new ID followed by the
					// register condition, for example 15 AND U_CALLAZA_OPKL=3.
					string callaza_l_sUpdate = callaza_l_sSelectUpdate.Replace("callaza_parameter(cond)", callaza_l_sNewID + callaza_l_sCondOPKL);
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_GT2)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP603"]));
					// GT3 is negated in SQL by appending *(-1), so "15" becomes 15*(-1).
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_GT3)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP604"]) + "*(-1)");
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS0)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP609"]));
					// Computed decimals are formatted with the invariant culture, so they always
					// use a period. Raw field values go in as text with quotes doubled.
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS1)", callaza_l_dDS1.ToString(System.Globalization.CultureInfo.InvariantCulture));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS2)", callaza_l_dDS2.ToString(System.Globalization.CultureInfo.InvariantCulture));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS3)", callaza_l_dDS3.ToString(System.Globalization.CultureInfo.InvariantCulture));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS4)", callaza_l_dDS4.ToString(System.Globalization.CultureInfo.InvariantCulture));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV1)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP611"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV2)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP613"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV3)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP615"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV4)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP617"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV5)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP620"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_STOR)", callaza_l_dStor.ToString(System.Globalization.CultureInfo.InvariantCulture));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_DSF)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP608"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_CISD)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP602"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_NUZ)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP601"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_NZM)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_NZM"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_NPRG)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_NPRG"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_HVDU)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_HVDU"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RDDU)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RDDU"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU0)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU0"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU1)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU1"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU2)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU2"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU3)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU3"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU4)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU4"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU5)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RZDU5"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RVDU"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU2)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RVDU2"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU3)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RVDU3"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU4)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RVDU4"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU5)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_RVDU5"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_PRED)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_PRED"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_USER"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_LC)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_LC"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_VFM"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_UID)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["CALLAZA_EP618"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_UPGR"]));
					callaza_l_sUpdate = callaza_l_sUpdate.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_m_SqlLiteral(callaza_a_htParamGET["U_CALLAZA_UPGR"]));
					// A failed update throws the localized write error followed by the helper's
					// message.
					if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sUpdate, out callaza_i_sErrMsg))
					{
						throw new Exception(callaza_l_sErrZapis + "\r\n" + callaza_i_sErrMsg);
					}
				}
				// DZ only: the document query gets the register number in place of
				// callaza_parameter. For each returned row, the link template gets the new ID and
				// that row's oprg value and is executed; each execution result is ignored.
				if (callaza_a_htParamGET["KEY"].ToString() == "DZ")
				{
					string callaza_l_sSelectDokl = callaza_a_htParamGET["SelectDokl"].ToString();
					string callaza_l_sSelectZapisLink = callaza_a_htParamGET["SelectZapisLink"].ToString();
					string callaza_l_sSql = callaza_l_sSelectDokl.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
					callaza_l_dtDokl = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSql);
					string callaza_l_sZapisLink = callaza_l_sSelectZapisLink.Replace("callaza_parameter(ODUZ)", callaza_l_sNewID);
					foreach (System.Data.DataRow row in callaza_l_dtDokl.Rows)
					{
						callaza_l_sSql = callaza_l_sZapisLink.Replace("callaza_parameter(OPRG)", row["oprg"].ToString());
						CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSql);
					}
				}
				// Closes the form named in "FORM" if it is still open; a failed close is ignored.
				if (!CALLAZA_p_Bussiness.CALLAZA_m_IsFormClosed(callaza_a_htParamGET["FORM"].ToString()))
				{
					try
					{
						base.CALLAZA_p_SboApplication.Forms.Item(callaza_a_htParamGET["FORM"].ToString()).Close();
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				// On any failure the document table is released and the exception message is
				// shown; nothing is rethrown.
				CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtDokl);
				CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_l_sFormTypeEx, ex.Message, 1, "", "", "");
			}
		}
	}
}
