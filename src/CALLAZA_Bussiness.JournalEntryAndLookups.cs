/*
 * Builds and posts journal entries through the SAPbobsCOM company object and supplies the lookups
 * and helpers around it. Header and line data arrive as two hashtables of strings. The lookups
 * fill SQL templates held in fields of the class: each placeholder is replaced and every user
 * value goes through CALLAZA_m_SqlText before CALLAZA_m_GetFirstValueFromRecord or
 * CALLAZA_m_GetDataTable runs the query. The remaining methods convert amounts at a rate, check
 * form matrices, call a stored procedure and show a Yes/No box. That box writes to the shared
 * field callaza_i_sErrMsg and the global callaza_FDBLK_UID.
 */
using System;
using System.Timers;
using System.Linq;
using System.Collections;
using System.Runtime.InteropServices;

//												   CALLAZA_Bussiness   _("Business")
//------------------------------------------------------------------------------
namespace CALLAZA.REGPOKLADNA
{
	public partial class CALLAZA_Bussiness:Base.Bussiness.CALLAZA_Bussiness
	{
        //---                                   CALLAZA_m_JournalEntryAdd                   _("Add Journal Entry")
		// Popis: Add Journal Entry
		#region "CALLAZA_m_JournalEntryAdd"
		public bool CALLAZA_m_JournalEntryAdd( string callaza_a_sOPKL, out string callaza_a_sErrMessage,
									       System.Collections.Hashtable callaza_a_htHead, System.Collections.Hashtable callaza_a_htLines,
									       out string callaza_a_sTransId )
		{
			// The result stays false unless Add succeeds, and the same error code variable then
			// receives the code from GetLastError.
			bool	  callaza_l_bResult			= false;
			int		  callaza_l_iErrCode				= 0;
			callaza_a_sErrMessage		            = "";
			callaza_a_sTransId                      = "";

			// A missing hashtable key makes ToString fail on null. Any exception ends up in the
			// catch, which returns its message with a false result and an empty transaction id.
			try
			{
				SAPbobsCOM.JournalEntries callaza_l_clsJournalEntries = null;

				// create a journal entry instance
				callaza_l_clsJournalEntries = (SAPbobsCOM.JournalEntries)CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oJournalEntries);
				// set header
				callaza_l_clsJournalEntries.TaxDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["TaxDate"].ToString());
				// The line dates later copy these header dates, so the header must be set before
				// the lines loop.
				callaza_l_clsJournalEntries.ReferenceDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["ReferenceDate"].ToString());
				callaza_l_clsJournalEntries.VatDate = CALLAZA_m_ParseDateTime(callaza_a_htHead["VatDate"].ToString());

				// These optional header fields are assigned only when non-empty, so an empty
				// string leaves the object's default value in place.
				if (callaza_a_htHead["Reference"].ToString() != "")
				{
					callaza_l_clsJournalEntries.Reference = callaza_a_htHead["Reference"].ToString();
				}
				if (callaza_a_htHead["Reference2"].ToString() != "")
				{
					callaza_l_clsJournalEntries.Reference2 = callaza_a_htHead["Reference2"].ToString();
				}
				if (callaza_a_htHead["Memo"].ToString() != "")
				{
					callaza_l_clsJournalEntries.Memo = callaza_a_htHead["Memo"].ToString();
				}
				if (callaza_a_htHead["ProjectCode"].ToString() != "")
				{
					callaza_l_clsJournalEntries.ProjectCode = callaza_a_htHead["ProjectCode"].ToString();
				}
				
				// add lines
				string callaza_l_sNumLine;
				// LinesCount in the header sets how many line key groups are read. With 0 the loop
				// is skipped and Add runs on a header with no lines set.
				int callaza_l_iLinesCount = CALLAZA_m_ParseInt(callaza_a_htHead["LinesCount"].ToString());
				for (int i = 0; i < callaza_l_iLinesCount; i++)
				{
					// The line keys are prefixed by the index padded to three digits. For example
					// i = 7 gives "007", so the keys read are "007AccountCode", "007Debit" and so
					// on. An index of 1000 would give a four-digit "1000".
					callaza_l_sNumLine = (i).ToString().PadLeft(3, '0');
					// Index 0 is filled without calling Add. Each later line is appended first,
					// then SetCurrentLine(i) selects it for the assignments below.
					if (i > 0)
					{
						callaza_l_clsJournalEntries.Lines.Add();
					}

					callaza_l_clsJournalEntries.Lines.SetCurrentLine(i);
					// Every line gets the add-on's default branch, whatever the hashtables hold.
					callaza_l_clsJournalEntries.Lines.BPLID = CALLAZA_p_AddOn.p_DefaultBranch;
					callaza_l_clsJournalEntries.Lines.AccountCode = callaza_a_htLines[callaza_l_sNumLine + "AccountCode"].ToString();
					callaza_l_clsJournalEntries.Lines.ContraAccount = callaza_a_htLines[callaza_l_sNumLine + "ContraAccount"].ToString();
					callaza_l_clsJournalEntries.Lines.Credit = CALLAZA_m_ParseDouble(callaza_a_htLines[callaza_l_sNumLine + "Credit"].ToString());
					callaza_l_clsJournalEntries.Lines.Debit = CALLAZA_m_ParseDouble(callaza_a_htLines[callaza_l_sNumLine + "Debit"].ToString());
					// ShortName takes the same AccountCode value as AccountCode.
					callaza_l_clsJournalEntries.Lines.ShortName = callaza_a_htLines[callaza_l_sNumLine + "AccountCode"].ToString();
					callaza_l_clsJournalEntries.Lines.TaxDate = callaza_l_clsJournalEntries.TaxDate;
					callaza_l_clsJournalEntries.Lines.ReferenceDate1 = callaza_l_clsJournalEntries.ReferenceDate;
					callaza_l_clsJournalEntries.Lines.VatDate = callaza_l_clsJournalEntries.VatDate;


					// TaxGroup and BaseSum go together. The BaseSum key is read only when the line
					// has a non-empty TaxGroup.
					if (callaza_a_htLines[callaza_l_sNumLine + "TaxGroup"].ToString() != "")
					{
						callaza_l_clsJournalEntries.Lines.TaxGroup = callaza_a_htLines[callaza_l_sNumLine + "TaxGroup"].ToString();
						callaza_l_clsJournalEntries.Lines.BaseSum = CALLAZA_m_ParseDouble(callaza_a_htLines[callaza_l_sNumLine + "BaseSum"].ToString());
					}

	                if (callaza_a_htLines[callaza_l_sNumLine + "CostingCode"].ToString() != "")
					{
						callaza_l_clsJournalEntries.Lines.CostingCode = callaza_a_htLines[callaza_l_sNumLine + "CostingCode"].ToString();
					}

					if (callaza_a_htLines[callaza_l_sNumLine + "ProjectCode"].ToString() != "")
					{
						callaza_l_clsJournalEntries.Lines.ProjectCode = callaza_a_htLines[callaza_l_sNumLine + "ProjectCode"].ToString();
					}

					if (callaza_a_htLines[callaza_l_sNumLine + "LineMemo"].ToString() != "")
					{
						callaza_l_clsJournalEntries.Lines.LineMemo = callaza_a_htLines[callaza_l_sNumLine + "LineMemo"].ToString();
					}
				}

				// Add returns 0 on success. On any other value GetLastError overwrites both the
				// code and the out message.
				callaza_l_iErrCode = callaza_l_clsJournalEntries.Add();

				if (callaza_l_iErrCode != 0)
				{
					CALLAZA_p_SboCompany.GetLastError (out callaza_l_iErrCode, out callaza_a_sErrMessage);
				}
				else
				{
					// get new code in doc_entry and s.number
					CALLAZA_p_SboCompany.GetNewObjectCode (out callaza_a_sTransId);
					
					// Before this, GetNewObjectCode has placed the key of the new entry in the out
					// transaction id.
					callaza_l_bResult = true;
				}
			}
			catch (System.Exception excp)
			{
				callaza_a_sErrMessage = excp.Message;
			}
												
			return callaza_l_bResult;
		}
		#endregion
        //---                                   CALLAZA_m_AddonRecordsSKKCount                   _("recordsSKK count")
		#region "CALLAZA_m_AddonRecordsSKKCount"

		public int CALLAZA_m_AddonRecordsSKKCount(string callaza_a_sLCOld, string callaza_a_sDate)
		{
			int callaza_l_iCount = 0;

			try
			{
				// Both values are escaped by CALLAZA_m_SqlText before substitution. The first
				// value of the first record is then parsed as the count.
				string callaza_l_sValue = callaza_i_sSelectAddonRecordsSKK.Replace("callaza_parameter1", CALLAZA_m_SqlText(callaza_a_sLCOld));
				callaza_l_sValue = callaza_l_sValue.Replace("callaza_parameter2", CALLAZA_m_SqlText(callaza_a_sDate));

				callaza_l_iCount = CALLAZA_m_ParseInt(CALLAZA_m_GetFirstValueFromRecord(callaza_l_sValue));
			}
			catch (System.Exception excp)
			{
				// Exceptions are not handled here; they reach the caller.
				throw excp;
			}

			return callaza_l_iCount;
		}

        #endregion

		#region "CALLAZA_m_ConvertSKK_EUR"
		public decimal CALLAZA_m_ConvertSKK_EUR(decimal callaza_a_dSKK, decimal callaza_a_dKurz)
		{
			decimal callaza_l_dResult;
			callaza_l_dResult = 0;

			try
			{
				// A rate of zero raises DivideByZeroException, which is rethrown. Example: 1000 /
				// 25 = 40, then CALLAZA_m_ZaokruhliMatematicky is applied with 2.
				callaza_l_dResult = callaza_a_dSKK / callaza_a_dKurz;
				callaza_l_dResult = CALLAZA_m_ZaokruhliMatematicky(callaza_l_dResult, 2);
			}
			catch (System.Exception excp)
			{
				throw excp;
			}
			return callaza_l_dResult;
		}
		#endregion
		#region "CALLAZA_m_ConvertEUR_SKK"
		public decimal CALLAZA_m_ConvertEUR_SKK(decimal callaza_a_dEUR, decimal callaza_a_dKurz)
		{
			decimal callaza_l_dResult;
			callaza_l_dResult = 0;

			try
			{
				// This is the inverse of CALLAZA_m_ConvertSKK_EUR: it multiplies by the rate and
				// goes through the same 2-place call. Example: 40 * 25 = 1000. A decimal overflow
				// raises OverflowException, which is rethrown.
				callaza_l_dResult = callaza_a_dEUR * callaza_a_dKurz;
				callaza_l_dResult = CALLAZA_m_ZaokruhliMatematicky(callaza_l_dResult, 2);
			}
			catch (System.Exception excp)
			{
				throw excp;
			}
			return callaza_l_dResult;
		}
		#endregion

        #region "CALLAZA_m_GetRecordIdByUserRef"
		public void CALLAZA_m_GetRecordIdByUserRef(string callaza_a_sTable, string callaza_a_sREF, out string callaza_a_sDocEntry, out string callaza_a_sDocNum, out string callaza_a_sSeries)
		{
			callaza_a_sDocEntry = "";
			callaza_a_sDocNum = "";
			callaza_a_sSeries = "";

			try
			{
				// Retrieve code from the user reference number
				string callaza_l_sValue = callaza_i_sSelectRecordIdByUserRef.Replace("callaza_parameter0", callaza_a_sTable);
				// The table name fills callaza_parameter0 as given, so the caller must pass the
				// exact table name. Only the reference is passed through CALLAZA_m_SqlText.
				callaza_l_sValue = callaza_l_sValue.Replace("callaza_parameter1", CALLAZA_m_SqlText(callaza_a_sREF));
				
				System.Data.DataTable callaza_l_dtData = CALLAZA_m_GetDataTable(callaza_l_sValue);

				// The out values are filled only on exactly one match. Zero or several rows leave
				// all three as empty strings.
				if (callaza_l_dtData.Rows.Count == 1)
				{
					callaza_a_sDocEntry = callaza_l_dtData.Rows[0]["DocEntry"].ToString();
					callaza_a_sDocNum = callaza_l_dtData.Rows[0]["DocNum"].ToString();
					callaza_a_sSeries = callaza_l_dtData.Rows[0]["Series"].ToString();
				}
			}
			catch (System.Exception excp)
			{
				throw excp;
			}
		}


		public string CALLAZA_m_GetRecordIdByFormValues(string callaza_a_sTable, string callaza_a_sDocNum, string callaza_a_sSeries)
		{
			string callaza_l_sDocEntry = "";

			try
			{
				// DocNum and Series together identify the record. The first value returned by the
				// query is the DocEntry.
				string callaza_l_sValue = callaza_i_sSelectRecordIdByFormValues.Replace("callaza_parameter0", callaza_a_sTable);
				callaza_l_sValue = callaza_l_sValue.Replace("callaza_parameter1", CALLAZA_m_SqlText(callaza_a_sDocNum));
				callaza_l_sValue = callaza_l_sValue.Replace("callaza_parameter2", CALLAZA_m_SqlText(callaza_a_sSeries));

				callaza_l_sDocEntry = CALLAZA_m_GetFirstValueFromRecord(callaza_l_sValue);
			}
			catch (System.Exception excp)
			{
				throw excp;
			}

			return callaza_l_sDocEntry;
		}
		#endregion
		#region "CALLAZA_m_GetTS_Data"
		public System.Data.DataTable CALLAZA_m_GetTS_Data(string callaza_a_sUSRC)
		{
			System.Data.DataTable callaza_l_dtDataTable = new System.Data.DataTable();

			try
			{
				// One placeholder, callaza_parameter, is replaced and the whole result table is
				// returned to the caller.
				callaza_l_dtDataTable = CALLAZA_m_GetDataTable(callaza_i_sSelectTS.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sUSRC)));
			}
			catch (System.Exception excp)
			{
				throw excp;
			}
												
			return callaza_l_dtDataTable;
		}
		#endregion
		#region "CALLAZA_m_GetMPKL"
		public string CALLAZA_m_GetMPKL(string callaza_a_sSerCislo)
		{
			string callaza_l_sMPKL = "";

			try
			{
				// The single escaped value fills the template, and the first value of the first
				// record is returned.
				callaza_l_sMPKL = CALLAZA_m_GetFirstValueFromRecord(callaza_i_sSelectMPKL.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sSerCislo)));
			}
			catch (System.Exception excp)
			{
				throw excp;
			}
												
			return callaza_l_sMPKL;
		}
		#endregion

        #region "CALLAZA_m_GetTableDescr"
		public string CALLAZA_m_GetTableDescr(string callaza_a_sTableName)
		{
			string callaza_l_sTableDescr = "";

			try
			{
				// A leading "@" is stripped, e.g. "@ABC" becomes "ABC". That stripped name is used
				// both in the query and as the fallback result.
				if (callaza_a_sTableName.StartsWith("@")) // table description only (not standard table)
				{
					callaza_a_sTableName = callaza_a_sTableName.Substring(1, callaza_a_sTableName.Length - 1);
				}

				// Retrieve user table description from Namespace_AddOnCode prefix
				string callaza_l_sValue = callaza_i_sSelectTableDescr.Replace("callaza_parameter", CALLAZA_m_SqlText(callaza_a_sTableName));
				
				callaza_l_sTableDescr = CALLAZA_m_GetFirstValueFromRecord(callaza_l_sValue);

				// When no description is found, the stripped table name itself is returned.
				if (callaza_l_sTableDescr == "")
				{
					callaza_l_sTableDescr = callaza_a_sTableName;
				}
				else
				{
					// Every "_" in the namespace prefix gets the add-on prefix inserted before it,
					// and the result is removed from the description. Example: namespace "AB_"
					// with prefix "CD" removes "ABCD_".
					callaza_l_sTableDescr = callaza_l_sTableDescr.Replace(CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace.Replace("_", CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix + "_"), "");
				}
			}
			catch
			{
				// Any failure during the lookup falls back to the table name rather than throwing.
				callaza_l_sTableDescr = callaza_a_sTableName;
			}

			return callaza_l_sTableDescr;
		}
		#endregion

        #region "CALLAZA_m_Right"
		public string CALLAZA_m_Right(string callaza_a_sString, int callaza_a_iLength)
		{
			string callaza_l_sResult = "";
			// Returns the last callaza_a_iLength characters, e.g. ("ABCDE", 3) gives "CDE". A
			// string no longer than the length is returned whole.
			if (callaza_a_sString.Length > callaza_a_iLength)
			{
				callaza_l_sResult = callaza_a_sString.Substring(callaza_a_sString.Length - callaza_a_iLength);
			}
			else
			{
				callaza_l_sResult = callaza_a_sString;
			}
			return callaza_l_sResult;
		}
		#endregion

        #region "CALLAZA_m_GetFieldDescr"
		public string CALLAZA_m_GetFieldDescr(string callaza_a_sTableName, string callaza_a_sFieldName)
		{
			string callaza_l_sFieldDescr = "";

			try
			{
				// A "U_" prefix is stripped, e.g. "U_Amount" becomes "Amount". The table name is
				// passed unchanged.
				if (callaza_a_sFieldName.StartsWith("U_")) // user field (not standard field)
				{
					callaza_a_sFieldName = callaza_a_sFieldName.Substring(2, callaza_a_sFieldName.Length - 2);
				}

				// Retrieve user field description from Namespace_AddOnCode prefix
				string callaza_l_sValue = callaza_i_sSelectFieldDescr.Replace("callaza_parameter1", CALLAZA_m_SqlText(callaza_a_sTableName));
				callaza_l_sValue = callaza_l_sValue.Replace("callaza_parameter2", CALLAZA_m_SqlText(callaza_a_sFieldName));

				callaza_l_sFieldDescr = CALLAZA_m_GetFirstValueFromRecord(callaza_l_sValue);

				if (callaza_l_sFieldDescr == "")
				{
					callaza_l_sFieldDescr = callaza_a_sFieldName;
				}
			}
			catch
			{
				callaza_l_sFieldDescr = callaza_a_sFieldName;
			}

			return callaza_l_sFieldDescr;
		}
		#endregion

		#region "CALLAZA_m_IsZeroSAP"
		public  bool CALLAZA_m_IsZeroSAP(string callaza_a_sString)
		{
			bool callaza_l_bResult = false;

			// A blank or whitespace-only string counts as zero. Otherwise the currency code is
			// removed, the number is converted to SQL format, parsed, and compared with 0.
			if (callaza_a_sString.Trim() == "") 
			{
				callaza_l_bResult = true;
			}
			else
			{
				callaza_l_bResult = (CALLAZA_m_ParseDecimal(CALLAZA_m_ConvertNumberSapToSql(CALLAZA_m_OdstranKodMeny(callaza_a_sString))) == 0);
			}
 
			return callaza_l_bResult;
		}
		#endregion
		#region "CALLAZA_m_IsZeroSAPOK"
		public bool CALLAZA_m_IsZeroSAPOK(string callaza_a_sFormUID)
		{
			bool callaza_l_bResult = false;

			SAPbouiCOM.Form callaza_l_sboForm = null;
			SAPbouiCOM.Matrix callaza_l_sboMatrix = null;

			try
			{
				callaza_l_sboForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);

                // Forms of type "65308" or "60090", and type "133" when CALLAZA_m_IsICT is true,
                // skip the matrix check and return false.
                if ((callaza_l_sboForm.TypeEx != "65308") && (callaza_l_sboForm.TypeEx != "60090"))
				{
					if ((callaza_l_sboForm.TypeEx != "133") || (!CALLAZA_m_IsICT(callaza_a_sFormUID)))
					{
						// The value of item "3" chooses the matrix: "S" selects item "39", any
						// other value selects "38".
						string callaza_l_sLocale = CALLAZA_m_GetItemValue(callaza_l_sboForm, "3").ToString();
						callaza_l_sboMatrix = (SAPbouiCOM.Matrix)callaza_l_sboForm.Items.Item(callaza_l_sLocale == "S" ? "39" : "38").Specific;

						// 1 riadok moze ostat prazdny
						if ((callaza_l_sboForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE) && (callaza_l_sboMatrix.RowCount > 1))
						{
							callaza_l_bResult = true;
							// Returning inside the try still runs the finally block, so the COM
							// objects are released on this path too.
							return callaza_l_bResult;
						}

						if ((callaza_l_sboForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) && (callaza_l_sboMatrix.RowCount > 0))
						{
							callaza_l_bResult = true;
							return callaza_l_bResult;
						}
					}
				}
			}
			finally
			{
				// Both COM wrappers are released in finally on every exit, including exceptions,
				// which still propagate.
				if (callaza_l_sboForm != null)
				{
					Marshal.ReleaseComObject(callaza_l_sboForm);
					callaza_l_sboForm = null;
				}
				if (callaza_l_sboMatrix != null)
				{
					Marshal.ReleaseComObject(callaza_l_sboMatrix);
					callaza_l_sboMatrix = null;
				}
			}

			return callaza_l_bResult;
		}
		#endregion

		#region "CALLAZA_m_CreateDbUser"
		public int CALLAZA_m_CreateDbUser(string callaza_a_sUser, string callaza_a_sPassword, out string callaza_a_sErrorMessage)
		{
            // The result stays -1 on any error, or when the procedure returns no result rows.
            int callaza_l_iRETURN = -1;

            callaza_a_sErrorMessage = "";

			try
			{
				// Stored Procedure Parameters
				System.Collections.ArrayList callaza_l_alParameters = new System.Collections.ArrayList();
				callaza_l_alParameters.Add(callaza_a_sUser);
				callaza_l_alParameters.Add(callaza_a_sPassword);
				
				// The procedure name is built as "sp_" + namespace prefix + add-on code +
				// "_VerifyDbUser". The user and the password are passed in that order.
				Base.StoredProcs.CALLAZA_ResultSP callaza_l_slvResultSP = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_AddOnCode + "_VerifyDbUser", callaza_l_alParameters, false);
				if (callaza_l_slvResultSP.CALLAZA_p_IsError)
				{
					// A result table present on error supplies a message key in CALLAZA_LogErrMsg,
					// translated through CALLAZA_m_GetErrMsgBusiness. Otherwise the raw error
					// description is used.
					if (callaza_l_slvResultSP.CALLAZA_p_ResultTable != null)
					{
					callaza_a_sErrorMessage	= CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_SP", callaza_l_slvResultSP.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString());
					}
					else
					{
						callaza_a_sErrorMessage = callaza_l_slvResultSP.CALLAZA_p_ErrorDescription;
					}
				}
				else
				{
					if (callaza_l_slvResultSP.CALLAZA_p_ResultTable != null && callaza_l_slvResultSP.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						// On success the code comes from CALLAZA_LogErrCode in the first row.
						callaza_l_iRETURN = CALLAZA_m_ParseInt(callaza_l_slvResultSP.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString());
					}
				}
			}
			catch (System.Exception excp) 	
			{
				callaza_a_sErrorMessage	= excp.Message;
			}

			return callaza_l_iRETURN;
		}
		#endregion

		#region "CALLAZA_m_DisplayLastRecordFM"
		public int CALLAZA_m_DisplayLastRecordFM(Base.Form.CALLAZA_Form callaza_a_clsForm, string callaza_a_sMode, string callaza_a_sErr)
		{
			int callaza_l_iRes = 0;

			try
			{
				string callaza_l_sError = "";

				// The plain modes and their "EX" variants map to two message keys. An unlisted
				// mode leaves the key empty, and the lookup still runs with it.
				switch (callaza_a_sMode)
				{
					case "TB":
					case "SB":
					case "FM":
					case "VV":
					case "DX":
                    case "DZ":
						callaza_l_sError = "CALLAZA_m_DisplayLastRecordFM_01";
						break;
					case "TBEX":
					case "SBEX":
					case "FMEX":
					case "VVEX":
						callaza_l_sError = "CALLAZA_m_DisplayLastRecordFM_02";
						break;
				}

				// The shared field callaza_i_sErrMsg is overwritten. %par1% becomes the caller's
				// text and %par2% a line break.
				callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, callaza_l_sError);
				callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_a_sErr);
				callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", "\r\n");

				// The CALLAZA_FDBLK form is opened before the message box and closed after it
				// through the UID stored in CALLAZA_GlobalVars, which is then cleared.
				CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDBLK", callaza_a_clsForm, true);

				// The box has two buttons, Yes and No, and its return value is passed back
				// unchanged.
				callaza_l_iRes = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_MessageYes, CALLAZA_p_MessageNo, "");

				CALLAZA_p_SboApplication.Forms.Item(CALLAZA_GlobalVars.callaza_FDBLK_UID).Close();
				CALLAZA_GlobalVars.callaza_FDBLK_UID = "";
			}
			catch (System.Exception excp)
			{
				// On failure the exception text is shown with a single button and 0 is returned.
				CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, excp.Message, 1, "", "", "");
			}

			return callaza_l_iRes;
		}
		#endregion

    }
}
