/*
 * Drives an SAP Business One settings form that edits one record of the user table CALLAZA_PNAS.
 * On load it fills the items from the first SQL in the form's XML source, decrypts the stored HESA
 * value and clears the HESA edit fields, and enables editing only for two user names. Item event
 * overrides keep UI rules in step: they block one combo and checkbox combination, normalize a time
 * field to HH:MM, switch panes, and run a folder picker on its own STA thread. Pressing item "1"
 * in update mode saves through CALLAZA_m_AktualizujNastavenie, which checks mandatory items and
 * HESA first and reloads data and add-on settings afterwards. Each BeforeActionTRUE override calls
 * its base only while BubbleEvent is still true.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.Form;
using CALLAZA.Base.Record;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
	public class CALLAZA_FDNAS : CALLAZA.Base.Form.CALLAZA_Form
	{
		private CALLAZA_AddOn callaza_i_clsAddOn;
		/// <summary>
		/// True while the folder-picker thread runs; the form-close handler reads it and refuses to
		/// close in the meantime.
		/// </summary>
		private bool callaza_i_bThread;
		/// <summary>
		/// Set when CALLAZA_EHES1 or CALLAZA_EHES2 is changed. While it is true, a save first runs
		/// CALLAZA_m_ValidateHESA and also writes the encrypted new value to U_CALLAZA_HESA.
		/// </summary>
		private bool callaza_i_bHESA;
		/// <summary>
		/// False until the first resize event has recorded the original positions in
		/// callaza_i_htResize.
		/// </summary>
		private bool callaza_i_bResize;
		private string callaza_i_sUserTableName = "CALLAZA_PNAS";
		private string callaza_i_sFormName = "CALLAZA_FDNAS";
		private string callaza_i_sErrMsg = String.Empty;
		
		/// <summary>
		/// Decrypted stored value that CALLAZA_EHES0 must match. The other two hold copies of the
		/// new entries, taken during validation.
		/// </summary>
		private string callaza_i_sHESA = "";
		private string callaza_i_sHES1 = "";
		private string callaza_i_sHES2 = "";
		
		/// <summary>
		/// Boxed Int32 positions keyed by item ID plus "_T" for Top or "_L" for Left; filled once
		/// on the first resize.
		/// </summary>
		private Hashtable callaza_i_htResize = new Hashtable();
		
		/// <summary>
		/// Both SQL texts are read once, in the constructor. The second one contains the
		/// placeholder "callaza_parameter1", which is replaced by a table name before use.
		/// </summary>
		private string callaza_i_sSelectNastavenia = "";
		private string callaza_i_sSelectSAPFieldName = "";
		
		public CALLAZA_FDNAS(CALLAZA_AddOn callaza_a_clsAddOn, String callaza_a_sFormName, Object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
		{
			this.callaza_i_clsAddOn = callaza_a_clsAddOn;
			
			this.callaza_i_sSelectNastavenia = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
			this.callaza_i_sSelectSAPFieldName = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 2);
		}
		
		#region Properties
		public CALLAZA_AddOn CALLAZA_p_AddOn
		{
			get
			{
				return this.callaza_i_clsAddOn;
			}
		}
		
		public CALLAZA_Bussiness CALLAZA_p_Bussiness
		{
			get
			{
				return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
			}
		}
		#endregion
		
		/// <summary>
		/// The form's own items are set up before the base load logic runs.
		/// </summary>
		protected override void CALLAZA_m_FormLoadEvent()
		{
			this.CALLAZA_m_LoadForm();
			
			base.CALLAZA_m_FormLoadEvent();
		}
		
		/// <summary>
		/// The first resize only records the positions of the CALLAZA_LOUT/EOUT/BOUT row. Every
		/// later resize puts that row back at its first-seen place, and EOUT and BOUT take LOUT's
		/// Top so the three stay on one line.
		/// </summary>
		protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			try
			{
				if (this.callaza_i_bResize)
				{
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Top = (Int32) this.callaza_i_htResize["CALLAZA_LOUT_T"]; 
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Left = (Int32) this.callaza_i_htResize["CALLAZA_LOUT_L"];
					
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EOUT").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Top;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EOUT").Left = (Int32) this.callaza_i_htResize["CALLAZA_EOUT_L"];
					
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BOUT").Top = this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Top;
					this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BOUT").Left = (Int32) this.callaza_i_htResize["CALLAZA_BOUT_L"];
				}
				else
				{
					this.callaza_i_htResize.Add("CALLAZA_LOUT_T", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Top);
					this.callaza_i_htResize.Add("CALLAZA_LOUT_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_LOUT").Left);
					
					this.callaza_i_htResize.Add("CALLAZA_EOUT_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_EOUT").Left);
					this.callaza_i_htResize.Add("CALLAZA_BOUT_L", this.CALLAZA_p_SboForm.Items.Item("CALLAZA_BOUT").Left);
					
					// The flag is set after the four Adds, so the keys are added once; a second
					// Add of the same key would throw.
					this.callaza_i_bResize = true;
				}
			}
			catch
			{
			}
			
			base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		
		protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			try
			{
				// Marking the item lets the later record update include it among the changed
				// items.
				if (pVal.ItemChanged)
				{
					this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
				}
				
				switch (pVal.ItemUID)
				{
					case "CALLAZA_CMOD":
						string s_ModPouzitia = this.CALLAZA_p_Items["CALLAZA_CMOD"].CALLAZA_p_ValueConverted;
						string s_ZdrojovyKod = this.CALLAZA_p_Items["CALLAZA_HJCD"].CALLAZA_p_ValueConverted;
						
						// Mode "C" together with CALLAZA_HJCD "Y" is not allowed. Here the
						// checkbox side gives way and is reset to "N"; pressing the checkbox
						// resets the mode instead.
						if ((s_ModPouzitia + s_ZdrojovyKod) == "CY")
						{
							this.CALLAZA_p_Items["CALLAZA_HJCD"].CALLAZA_p_ValueConverted = "N";
							this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_COMBO_SELECT_BeforeActionFALSE_01");
							this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg);
						}
						
						break;
					case "CALLAZA_CTCN":
						// With "T" the CALLAZA_CTPN combo is shown and enabled for any user. On
						// load it is enabled only for the two privileged user names.
						if (this.CALLAZA_p_Items["CALLAZA_CTCN"].CALLAZA_p_ValueConverted == "T")
						{
							this.CALLAZA_p_Items["CALLAZA_LTPN"].CALLAZA_p_SboItem.Visible = true;
							this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Visible = true;
							this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Enabled = true;
						}
						else
						{
							this.CALLAZA_p_Items["CALLAZA_LTPN"].CALLAZA_p_SboItem.Visible = false;
							this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Visible = false;
							this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Enabled = false;
						}
						
						break;
				}
			}
			catch
			{
			}
			
			base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		
		protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			BubbleEvent = true;
			
			try
			{
				int i_iPocet = 0;
				string s_Cas = "";
				
				switch (pVal.ItemUID)
				{
					// Accepts 0 to 64 inclusive; for example "65" or "-1" cancels the validation
					// and keeps focus on the item.
					case "CALLAZA_ELCV":
						i_iPocet = this.CALLAZA_m_ParseInt(this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
						BubbleEvent = ((i_iPocet >= 0) && (i_iPocet <= 64));
						break;
					case "CALLAZA_EMDUT":
						// Normalizes the entry to HH:MM. Examples: "" or "0" becomes "00:00",
						// "930" becomes "09:30", "1745" becomes "17:45", "9:30" becomes "09:30",
						// and "5" or "12345" is rejected.
						s_Cas = this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value.Trim();
						
						if (s_Cas.IndexOf(":") < 0)
						{
							switch (s_Cas.Length)
							{
								case 0:
									s_Cas = "00:00";
									this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = "00:00";
									break;
								case 1:
									if (s_Cas == "0")
									{
										s_Cas = "00:00";
										this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = "00:00";
									}
									else
									{
										BubbleEvent = false;
									}
									break;
								case 2:
									// A two-character entry such as "12" is left as typed.
									// Substring(3, 2) below then throws, and the inner catch
									// rejects it.
									break;
								case 3:
									s_Cas = "0" + s_Cas.Substring(0, 1) + ":" + s_Cas.Substring(1, 2);
									// The rewritten text is stored before the range check, so
									// "975" is already shown as "09:75" when it is rejected.
									this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = s_Cas;
									break;
								case 4:
									s_Cas = s_Cas.Substring(0, 2) + ":" + s_Cas.Substring(2, 2);
									this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = s_Cas;
									break;
								default:
									BubbleEvent = false;
									break;
							}
						}
						else
						{
							switch (s_Cas.Length)
							{
								case 4:
									s_Cas = "0" + s_Cas;
									this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = s_Cas;
									break;
								case 5:
									break;
								default:
									BubbleEvent = false;
									break;
							}
						}
						
						if (BubbleEvent)
						{
							try
							{
								// Minutes above 59 are rejected. Hours above 24 are rejected, and
								// so is 24 with any minutes; "24:00" is accepted and stored as
								// "00:00".
								if (this.CALLAZA_m_ParseInt(s_Cas.Substring(3, 2)) > 59)
								{
									BubbleEvent = false;
								}
								else if (this.CALLAZA_m_ParseInt(s_Cas.Substring(0, 2)) > 24)
								{
									BubbleEvent = false;
								}
								else if ((this.CALLAZA_m_ParseInt(s_Cas.Substring(0, 2)) == 24) && (this.CALLAZA_m_ParseInt(s_Cas.Substring(3, 2)) > 0))
								{
									BubbleEvent = false;
								}
								else if ((this.CALLAZA_m_ParseInt(s_Cas.Substring(0, 2)) == 24) && (this.CALLAZA_m_ParseInt(s_Cas.Substring(3, 2)) == 0))
								{
									this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_Value = "00:00";
								}
							}
							catch
							{
								BubbleEvent = false;
							}
						}
						
						break;
				}
			}
			catch
			{
			}
			
			// Only a value that passed validation reaches the base handler.
			if (BubbleEvent)
			{
				base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}
		
		protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			try
			{
				if (pVal.ItemChanged)
				{
					this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
				}
				
				switch (pVal.ItemUID)
				{
					// A change to either new-HESA field marks the HESA change as pending. The
					// field's own changed flag is cleared, so at save the value is written only
					// through the additive value set in CALLAZA_m_AktualizujNastavenie. The form
					// is switched to update mode so that item "1" triggers a save.
					case "CALLAZA_EHES1":
					case "CALLAZA_EHES2":
						if (pVal.ItemChanged)
						{
							this.callaza_i_bHESA = true;
							this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = false;
				            this.CALLAZA_m_ModeUpdate();
						}
						
						break;
				}
			}
			catch
			{
			}
			
			base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		
		protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			BubbleEvent = true;
			
			try
			{
				switch (pVal.ItemUID)
				{
					// Checkbox side of the "C" + "Y" rule: here the mode combo is reset to "A" and
					// a message is shown.
					case "CALLAZA_HJCD":
						string s_ModPouzitia = this.CALLAZA_p_Items["CALLAZA_CMOD"].CALLAZA_p_ValueConverted;
						string s_ZdrojovyKod = this.CALLAZA_p_Items["CALLAZA_HJCD"].CALLAZA_p_ValueConverted;
						
						if ((s_ModPouzitia + s_ZdrojovyKod) == "CY")
						{
							this.CALLAZA_p_Items["CALLAZA_CMOD"].CALLAZA_p_ValueConverted = "A";
							this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
							this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg);
						}
						
						break;
					case "1":
						// In update mode the save result decides BubbleEvent, so a failed save
						// stops the base handling of the press.
						if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
						{
							BubbleEvent = this.CALLAZA_m_AktualizujNastavenie();
						}
						
						break;
					case "CALLAZA_NSUPW":
						// Opens the value of CALLAZA_ESUPW with msedge.exe. If starting it throws,
						// iexplore.exe is tried, and only if that also fails is the error message
						// shown.
						try
						{
							System.Diagnostics.Process.Start("msedge.exe", this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUPW").ToString());
						}
						catch
						{
							try
							{
								System.Diagnostics.Process.Start("iexplore.exe", this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESUPW").ToString());
							}
							catch(Exception ex)
							{
								CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message);
							}
						}
						
						break;
				}
			}
			catch
			{
			}
			
			if (BubbleEvent)
			{
				base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}
		
		protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			try
			{
				// Every press on an item whose ID starts with "CALLAZA_H" marks it as changed,
				// even when the event does not report a change.
				if (pVal.ItemUID.StartsWith("CALLAZA_H") || pVal.ItemChanged)
				{
					this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
				}
				
				switch (pVal.ItemUID)
				{
					// The folder buttons select pane levels 1, 2 and 3; CALLAZA_FGEN uses level 9.
					case "CALLAZA_F1":
			 			this.CALLAZA_p_SboForm.PaneLevel = 1;
						break;
					case "CALLAZA_F2":
			 			this.CALLAZA_p_SboForm.PaneLevel = 2;
						break;
					case "CALLAZA_F3":
			 			this.CALLAZA_p_SboForm.PaneLevel = 3;
						break;
					case "CALLAZA_FGEN":
			 			this.CALLAZA_p_SboForm.PaneLevel = 9;
						break;
					case "CALLAZA_BOUT":
						// Opens the folder picker without waiting for it; the chosen path later
						// lands in CALLAZA_EOUT.
						this.CALLAZA_m_SetFolder();
						break;
				}
			}
			catch
			{
			}
			
			base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
		}
		
		protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out Boolean BubbleEvent)
		{
			BubbleEvent = true;
			
			// The form cannot close while the folder-picker thread is running.
			if (this.callaza_i_bThread)
			{
				BubbleEvent = false;
			}
			
			// An empty CALLAZA_CDPUZ always produces the message. The close is cancelled, and the
			// combo clicked, only when that combo is enabled; otherwise the form still closes.
			if (this.CALLAZA_p_Items["CALLAZA_CDPUZ"].CALLAZA_p_ValueConverted == "")
			{
				this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_FORM_CLOSE_BeforeActionTRUE_01");
				this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg);
				
				if (this.CALLAZA_p_Items["CALLAZA_CDPUZ"].CALLAZA_p_SboItem.Enabled)
				{
					BubbleEvent = false;
					this.CALLAZA_p_Items["CALLAZA_CDPUZ"].CALLAZA_p_SboItem.Click();
				}
			}
			
			if (BubbleEvent)
			{
				base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
			}
		}
		
		private void CALLAZA_m_LoadForm()
		{
			try
			{
				// All six toolbar icons are switched off for this form.
				this.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);
				
				Boolean b_Mana = false;
				
				// Only these two user names get the editable items enabled. The excluded IDs, and
				// every item whose ID starts with "CALLAZA_L", keep their default state.
				if ((this.CALLAZA_p_SboCompany.UserName.ToUpper() == "MANAGER") || (this.CALLAZA_p_SboCompany.UserName.ToUpper() == "SERVISPO"))
				{
					b_Mana = true;
					
					ArrayList arRule = new ArrayList();
					string s_ItemUID;
					
					for (int i = 0; i < this.CALLAZA_p_Items.Count; i++)
					{
						s_ItemUID = this.CALLAZA_p_Items[i].CALLAZA_p_ItemUID;
						
						if ((s_ItemUID != "CALLAZA_ENAS@") && (s_ItemUID != "CALLAZA_EUPGR") && (s_ItemUID != "1") && (s_ItemUID != "2") && (s_ItemUID != "CALLAZA_CSKRD") && (s_ItemUID != "CALLAZA_CSKRE") && (!s_ItemUID.StartsWith("CALLAZA_L")))
						{
							arRule.Add(s_ItemUID);
						}
					}
					
					this.CALLAZA_m_SwitchItemsEnable(arRule, true);
				}

				// Data is loaded with the first SQL from the XML source and then copied into the
				// items.
				this.CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(this.callaza_i_sSelectNastavenia);
				
				this.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues();

				this.callaza_i_sHESA = this.CALLAZA_p_Items["CALLAZA_EHES0"].CALLAZA_p_ValueConverted;
				// The stored value is decrypted with the same "A" argument that the save uses to
				// encrypt it. Clearing CALLAZA_EHES0 afterwards means the user must type the old
				// value for CALLAZA_m_ValidateHESA to match it.
				this.callaza_i_sHESA = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", this.callaza_i_sHESA);
				
				this.CALLAZA_p_Items["CALLAZA_EHES0"].CALLAZA_p_ValueConverted = "";
				this.callaza_i_sHES1 = "";
				this.callaza_i_sHES2 = "";
				this.CALLAZA_p_Items["CALLAZA_EHES1"].CALLAZA_p_ValueConverted = "";
				this.CALLAZA_p_Items["CALLAZA_EHES2"].CALLAZA_p_ValueConverted = "";
				
				// Fills the two combos with field names of the OCRD and OINV tables, using the
				// second SQL.
				this.CALLAZA_m_IsValidSAPField((SAPbouiCOM.ComboBox) this.CALLAZA_p_SboForm.Items.Item("CALLAZA_CSBPF").Specific, "OCRD");
				this.CALLAZA_m_IsValidSAPField((SAPbouiCOM.ComboBox) this.CALLAZA_p_SboForm.Items.Item("CALLAZA_CSBDF").Specific, "OINV");
				
				this.CALLAZA_p_Items["CALLAZA_CTCN"].CALLAZA_p_SboComboBox.ExpandType = BoExpandType.et_ValueDescription;
				this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboComboBox.ExpandType = BoExpandType.et_ValueDescription;
				// Same show rule as on combo selection, but CALLAZA_CTPN is enabled only for the
				// privileged users.
				if (this.CALLAZA_p_Items["CALLAZA_CTCN"].CALLAZA_p_ValueConverted == "T")
				{
					this.CALLAZA_p_Items["CALLAZA_LTPN"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_CTPN"].CALLAZA_p_SboItem.Enabled = b_Mana;
				}
				
				// The display and time items, including CALLAZA_EMDUT, are shown only when the
				// add-on does not report CALLAZA_p_IsVerFMeKasa.
				if (!this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
				{
					this.CALLAZA_p_Items["CALLAZA_LDSP1"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_LDSP2"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_LMDUT"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_EDSP1"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_EDSP2"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_HMDU"].CALLAZA_p_SboItem.Visible = true;
					this.CALLAZA_p_Items["CALLAZA_EMDUT"].CALLAZA_p_SboItem.Visible = true;
				}
				
				this.CALLAZA_p_Items["CALLAZA_LPLA4"].CALLAZA_p_SboItem.Visible = true;
				this.CALLAZA_p_Items["CALLAZA_LPLA5"].CALLAZA_p_SboItem.Visible = true;
				this.CALLAZA_p_Items["CALLAZA_LPLA6"].CALLAZA_p_SboItem.Visible = true;
				this.CALLAZA_p_Items["CALLAZA_EPLA4"].CALLAZA_p_SboItem.Visible = true;
				this.CALLAZA_p_Items["CALLAZA_EPLA5"].CALLAZA_p_SboItem.Visible = true;
				this.CALLAZA_p_Items["CALLAZA_EPLA6"].CALLAZA_p_SboItem.Visible = true;
				
				// OK mode is set after all values are filled, so the load itself does not leave
				// the form in update mode.
				this.CALLAZA_m_ModeOk();
				
				this.CALLAZA_p_SboForm.PaneLevel = 1;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// Save sequence: mandatory items are checked, with s_SQL receiving the message on failure;
		/// then HESA is checked; then the changed items are updated by primary key; then data and
		/// add-on settings are reloaded. Returns true only when the record update reports no error.
		/// </summary>
		private Boolean CALLAZA_m_AktualizujNastavenie()
		{
			Boolean b_Aktu = false;
			
			string s_SQL = "";
			
			if (this.CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out s_SQL))
			{
				// If the HESA check fails, CALLAZA_m_ValidateHESA has already shown its own
				// message, and nothing is saved.
				if (this.CALLAZA_m_ValidateHESA())
				{
		            // Cleared first so that additive values from an earlier save are not written
		            // again.
		            this.CALLAZA_p_AdditiveValues.Clear();
		            
		            if (this.callaza_i_bHESA)
		            {
		            	this.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_HESA", this.callaza_i_sUserTableName, "U_CALLAZA_HESA", this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("A", this.callaza_i_sHES1));
		            }
		            
		            CALLAZA_RecordResult r_RecordResult = this.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(this.callaza_i_sUserTableName, this.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_ValueConverted, this.CALLAZA_p_ItemsChanged, this.CALLAZA_p_AdditiveValues);
		
		            b_Aktu = !r_RecordResult.CALLAZA_p_IsError;
		            
		            if (b_Aktu == false)
		            {
						this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, r_RecordResult.CALLAZA_p_ErrorDescription);
					}
					else
					{
						// A changed output folder triggers CALLAZA_m_HandleUserReports, but only
						// after a successful update.
						if (this.CALLAZA_p_Items["CALLAZA_EOUT"].CALLAZA_p_ValueChanged)
						{
							this.CALLAZA_p_AddOn.CALLAZA_m_HandleUserReports();
						}
					}
		              
		            // The refresh runs whether or not the update succeeded, so the items show what
		            // is stored in the table.
		            this.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
		            this.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues();
		            
		            this.CALLAZA_p_Bussiness.CALLAZA_m_GetAddOnSettings();
		            // Copies the CALLAZA_HSPT checkbox straight into the fiscal module's static
		            // setting, so it takes effect without a restart.
		            CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.SuplikPredDokladom = (this.CALLAZA_p_Items["CALLAZA_HSPT"].CALLAZA_p_ValueConverted == "Y");
		            // The reload puts the encrypted password back into the old-password field, so it
		            // is cleared as on load.
		            this.CALLAZA_p_Items["CALLAZA_EHES0"].CALLAZA_p_ValueConverted = "";
		            
		            // After saving, the new value becomes the one expected on the next change and
		            // the inputs are cleared. The pending flag is reset, so a later save checks
		            // the HESA fields only after they are edited again.
		            if (this.callaza_i_bHESA)
		            {
		            	this.callaza_i_bHESA = false;
		            	this.callaza_i_sHESA = this.callaza_i_sHES1;
		            	
		                this.callaza_i_sHES1 = "";
		                this.callaza_i_sHES2 = "";
		                this.CALLAZA_p_Items["CALLAZA_EHES1"].CALLAZA_p_ValueConverted = "";
		                this.CALLAZA_p_Items["CALLAZA_EHES2"].CALLAZA_p_ValueConverted = "";
		            }
		        }
        	}
        	else
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, s_SQL);
            }
            
            return b_Aktu;
        }
        
        private void CALLAZA_m_SetFolder()
        {
			try
			{
				Thread thread_setPath = new Thread(new ThreadStart(this.CALLAZA_m_ThreadSetFolder));
		        // The folder dialog runs on its own thread, which is given a single-threaded
		        // apartment as Windows common dialogs require.
		        thread_setPath.SetApartmentState(ApartmentState.STA);
		        thread_setPath.Start();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
        
        private void CALLAZA_m_ThreadSetFolder()
        {
			try
			{
				// Set on the worker thread itself, and cleared in finally even when the dialog
				// fails, so closing the form is blocked only while the dialog is open.
				this.callaza_i_bThread = true;
				
				// The dialog starts at the Desktop and uses the CALLAZA_LOUT caption as its text;
				// the returned path is written to CALLAZA_EOUT as returned.
				string s_Path = this.CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialog(System.Environment.SpecialFolder.Desktop, this.CALLAZA_p_Items["CALLAZA_LOUT"].CALLAZA_p_SboStaticText.Caption);

				this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOUT", s_Path);
			}
			catch(Exception ex)
			{
				this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, "CALLAZA_m_ThreadSetFolder :: " + ex.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel);
			}
			finally
			{
				this.callaza_i_bThread = false;
			}
		}
		
		/// <summary>
		/// When no HESA field was changed, the check passes at once. Otherwise CALLAZA_EHES0 must
		/// equal the decrypted stored value, and the first new value must be non-blank and exactly
		/// equal to the second.
		/// </summary>
		private Boolean CALLAZA_m_ValidateHESA()
		{
			Boolean b_Return = false;
			
			if (!this.callaza_i_bHESA)
			{
				return true;
			}
			
			try
			{
				string s_ErrMsgID = "";
				
				if (this.CALLAZA_p_Items["CALLAZA_EHES0"].CALLAZA_p_ValueConverted == this.callaza_i_sHESA)
				{
					// The entries are copied into the fields here; the save encrypts
					// callaza_i_sHES1 and later uses it as the new expected value.
					this.callaza_i_sHES1 = this.CALLAZA_p_Items["CALLAZA_EHES1"].CALLAZA_p_ValueConverted;
					this.callaza_i_sHES2 = this.CALLAZA_p_Items["CALLAZA_EHES2"].CALLAZA_p_ValueConverted;
					
					// Only the blank test trims. The comparison is exact, so "abc" against "abc "
					// fails with message _03.
					if (this.callaza_i_sHES1.Trim() == "")
					{
						s_ErrMsgID = "CALLAZA_m_ValidateHESA_02";
					}
					else if (this.callaza_i_sHES2 != this.callaza_i_sHES1)
					{
						s_ErrMsgID = "CALLAZA_m_ValidateHESA_03";
					}
					else
					{
						b_Return = true;
					}
				}
				else
				{
					s_ErrMsgID = "CALLAZA_m_ValidateHESA_01";
				}
				
				// The message IDs are _01 for a wrong old value, _02 for an empty new value and
				// _03 for two values that differ.
				if (!b_Return)
				{
					this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, s_ErrMsgID);
					this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg);
				}
			}
			catch
			{
			}
			
			return b_Return;
		}
		
		private Boolean CALLAZA_m_IsValidSAPField(SAPbouiCOM.ComboBox callaza_a_sboComboBox, string callaza_a_sTable)
		{
			Boolean b_Return = false;
			
			try
			{
				// Puts the table name into the second SQL, for example "OCRD", and loads the query
				// result as the combo's valid values.
				this.CALLAZA_m_SetItemValidValuesDB(callaza_a_sboComboBox, this.callaza_i_sSelectSAPFieldName.Replace("callaza_parameter1", callaza_a_sTable), true);
			}
            catch (Exception ex)
            {
	            throw ex;
            }
			
			return b_Return;
		}
	}
}
