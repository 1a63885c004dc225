/*
 * Supports a cash-register add-on. It checks matrix rows, produces time strings, deletes a
 * receipt's rows inside a transaction, and fills UI matrix cells. It also decides whether a
 * register operation may run, checks documents for closed lines, reads and writes register
 * settings, formats printer header and footer text, builds escape-prefixed U1–U5 command lines,
 * and prepares default payment hashtables. Most methods take a query template field, replace its
 * literal "callaza_parameterN" placeholders with plain string substitution, and pass the text to
 * the base helpers CALLAZA_m_GetFirstValueFromRecord, CALLAZA_m_GetDataTable or
 * CALLAZA_m_ExecSQLCommand. The enabled-operation checks overwrite the shared field
 * callaza_i_sErrMsg, and several methods read or set global flags on CALLAZA_p_AddOn.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using SAPbobsCOM;
using SAPbouiCOM;
using FiskalnyModul;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
   public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
   {
      #region METHODS

      #region CALLAZA_m_RiadokJeNenulovy
      /// <summary>
      /// Decides whether a row counts as nonzero. Rows of any matrix other than "38" always pass.
      /// For matrix "38", the cell in column "11" of the given row is converted from SAP number
      /// text to SQL number text and parsed to decimal. A value that parses to 0 makes the method
      /// return false.
      /// </summary>
      public bool CALLAZA_m_RiadokJeNenulovy(Form callaza_a_sboForm, string callaza_a_sMatrix, int callaza_a_iRow)
      {
         bool callaza_l_bOk = true;
         // The check applies to matrix "38" only, so a row of any other matrix id passes.
         if (callaza_a_sMatrix == "38")
         {
            string callaza_l_sCelka = base.CALLAZA_m_GetMatrixCellValue(callaza_a_sboForm, callaza_a_sMatrix, "11", callaza_a_iRow);
            callaza_l_bOk = (base.CALLAZA_m_ParseDecimal(base.CALLAZA_m_ConvertNumberSapToSql(callaza_l_sCelka)) != 0);
         }

         return callaza_l_bOk;
      }
      #endregion

      #region CALLAZA_m_GetCurrentHHMMSS
      /// <summary>
      /// Builds a six-character HHMMSS string from the local clock, padding each part to two
      /// digits. At 9:05:07 the result is "090507", and at 14:30:59 it is "143059". The catch block
      /// only rethrows.
      /// </summary>
      public string CALLAZA_m_GetCurrentHHMMSS()
      {
         string callaza_l_sReturn = "";

         try
         {
            DateTime callaza_l_dtNow = DateTime.Now;

            int callaza_l_iHour = callaza_l_dtNow.Hour;
            int callaza_l_iMinute = callaza_l_dtNow.Minute;
            int callaza_l_iSecond = callaza_l_dtNow.Second;

            // Numbers below 10 get a leading "0", which keeps each part two characters wide and
            // the result six characters long.
            string callaza_l_sHour = (callaza_l_iHour < 10 ? "0" + callaza_l_iHour.ToString() : callaza_l_iHour.ToString());
            string callaza_l_sMinute = (callaza_l_iMinute < 10 ? "0" + callaza_l_iMinute.ToString() : callaza_l_iMinute.ToString());
            string callaza_l_sSecond = (callaza_l_iSecond < 10 ? "0" + callaza_l_iSecond.ToString() : callaza_l_iSecond.ToString());

            callaza_l_sReturn = callaza_l_sHour + callaza_l_sMinute + callaza_l_sSecond;
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region CALLAZA_m_GetRecordset
      /// <summary>
      /// Creates a recordset from the add-on's company connection and runs the given query on it.
      /// The recordset is returned after DoQuery, so the caller reads the results. Exceptions are
      /// rethrown unchanged.
      /// </summary>
      private Recordset CALLAZA_m_GetRecordset(string sSQLCommand)
      {
          Recordset oRecordSet;
          try
          {
              oRecordSet = (Recordset)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
              oRecordSet.DoQuery(sSQLCommand);
          }
          catch (Exception callaza_l_cException)
          {
              throw callaza_l_cException;
          }

          return oRecordSet;
      }
      #endregion

      #region CALLAZA_m_IsEmpty
      /// <summary>
      /// Returns true for null, for whitespace-only text, and for "0" after trimming, so " 0 "
      /// counts as empty. The comparison is exact string equality, so "00" or "0.0" is not empty.
      /// </summary>
      public bool CALLAZA_m_IsEmpty(string callaza_a_sString)
      {
         bool callaza_l_bReturn = false;

         if ((callaza_a_sString == null) || (callaza_a_sString.Trim() == "") || (callaza_a_sString.Trim() == "0"))
         {
            callaza_l_bReturn = true;
         }

         return callaza_l_bReturn;
      }
      #endregion

      #region CALLAZA_m_DeleteParagon
      /// <summary>
      /// Deletes every row for receipt number callaza_a_iOPRG from the four numbered tables PPRG1
      /// to PPRG4 and then from POPRG. It returns true only when all five deletes run without an
      /// exception. If the company already has a transaction open, the method joins it; otherwise
      /// it starts its own. It commits or rolls back only a transaction it started itself.
      /// </summary>
      public bool CALLAZA_m_DeleteParagon(int callaza_a_iOPRG)
      {
         bool callaza_l_bReturn = false;
         string callaza_l_sSelect = "";
         // Records whether the caller already owned a transaction, so that the commit and rollback
         // below act only on a transaction opened here.
         bool callaza_l_bTran = false;

         try
         {
            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
            {
               callaza_l_bTran = true;
            }
            else
            {
               CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
            }

            // The integer key is turned into text and concatenated into each statement. The four
            // numbered tables are cleared before POPRG.
            callaza_l_sSelect = "DELETE FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_OPRG=" + callaza_a_iOPRG.ToString();
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect);

            callaza_l_sSelect = "DELETE FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + callaza_a_iOPRG.ToString();
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect);

            callaza_l_sSelect = "DELETE FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + callaza_a_iOPRG.ToString();
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect);

            callaza_l_sSelect = "DELETE FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + callaza_a_iOPRG.ToString();
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect);

            callaza_l_sSelect = "DELETE FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + callaza_a_iOPRG.ToString();
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect);

            // Commits only when this method opened the transaction. When the caller owns it, the
            // commit is left to the caller.
            if (!callaza_l_bTran && CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
            {
               CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
            }

            callaza_l_bReturn = true;

         }
         catch
         {
            // The last error code and message are fetched, but they are neither returned nor
            // shown. A false return is the only sign of failure a caller gets.
            int callaza_l_iErrorCode;
            string callaza_l_sErrorMsg;
            CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out callaza_l_iErrorCode, out callaza_l_sErrorMsg);

            // Rolls back only a transaction this method started. A caller's transaction stays
            // open, so the caller must act on the false result.
            if (!callaza_l_bTran && CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
            {
               CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
            }
         }

         return callaza_l_bReturn;
      }
      #endregion

      #region CALLAZA_m_SetMatrixRowValues
      /// <summary>
      /// Writes the i-th value into the column named by the i-th entry of
      /// callaza_a_alColumnIndexes, on row callaza_a_iRow. Each entry is passed to Columns.Item, so
      /// it can be an index or a UID. If the two lists differ in length, nothing is written and no
      /// error is raised.
      /// </summary>
      public void CALLAZA_m_SetMatrixRowValues(Matrix callaza_a_sboMatrix, ArrayList callaza_a_alColumnIndexes, int callaza_a_iRow, ArrayList callaza_a_alValues)
      {
         Cells callaza_l_sboCells = null;

         if (callaza_a_alColumnIndexes.Count == callaza_a_alValues.Count)
         {
            try
            {
               // Called once, before the loop converts any value to text with ToString.
               CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();

               for (int callaza_l_iI = 0; callaza_l_iI < callaza_a_alColumnIndexes.Count; callaza_l_iI++)
               {
                  object callaza_l_oColumnIndex = callaza_a_alColumnIndexes[callaza_l_iI];
                  object callaza_l_oValue = callaza_a_alValues[callaza_l_iI];

                  Column callaza_l_sboColumn = callaza_a_sboMatrix.Columns.Item(callaza_l_oColumnIndex);
                  callaza_l_sboCells = callaza_a_sboMatrix.Columns.Item(callaza_l_oColumnIndex).Cells;
                  // Picture columns are skipped. Edit, linked button and extended edit cells are
                  // all set through EditText.String as text. Check boxes and option buttons take
                  // bool values. Column types not listed are ignored.
                  switch (callaza_l_sboColumn.Type)
                  {
                     case BoFormItemTypes.it_PICTURE:
                        break;
                     case BoFormItemTypes.it_EDIT:
                        ((EditText)callaza_l_sboCells.Item(callaza_a_iRow).Specific).String = callaza_l_oValue.ToString();
                        break;
                     case BoFormItemTypes.it_LINKED_BUTTON:
                        ((EditText)callaza_l_sboCells.Item(callaza_a_iRow).Specific).String = callaza_l_oValue.ToString();
                        break;
                     case BoFormItemTypes.it_EXTEDIT:
                        ((EditText)callaza_l_sboCells.Item(callaza_a_iRow).Specific).String = callaza_l_oValue.ToString();
                        break;
                     case BoFormItemTypes.it_CHECK_BOX:
                        ((CheckBox)callaza_l_sboCells.Item(callaza_a_iRow).Specific).Checked = (bool)callaza_l_oValue;
                        break;
                     case BoFormItemTypes.it_COMBO_BOX:
                        ComboBox callaza_l_sboCombo = null;
                        try
                        {
                           // Selection is tried by value first. If that throws, the catch retries
                           // by description. If that also fails, the cell keeps its previous
                           // selection and no error is raised. With a valid value pair ("A",
                           // "Alpha"), passing "A" matches by value and passing "Alpha" matches
                           // only through the fallback.
                           callaza_l_sboCombo = (ComboBox)callaza_l_sboCells.Item(callaza_a_iRow).Specific;

                           // pre prazdnu hodnotu docasne pridam polozku ""
                           if (callaza_l_oValue.ToString() == "")
                           {
                              callaza_l_sboCombo.ValidValues.Add("", "-");
                           }

                           callaza_l_sboCombo.SelectExclusive(callaza_l_oValue, BoSearchKey.psk_ByValue);
                        }
                        catch
                        {
                           // This is the fallback for when no valid value matched the key.
                           try
                           {
                              callaza_l_sboCombo.SelectExclusive(callaza_l_oValue, BoSearchKey.psk_ByDescription);
                           }
                           catch
                           { }
                        }

                        // ak nie je platna hodnota "" tak ju odstranim s comba
                        if ((callaza_l_oValue.ToString() == "") && (callaza_l_sboCombo != null))
                        {
                           // Runs whenever the value is "" and the combo was obtained, even if
                           // both selection attempts failed. If the cast to ComboBox threw, the
                           // combo stays null and the removal is skipped.
                           callaza_l_sboCombo.ValidValues.Remove("", BoSearchKey.psk_ByValue);
                        }
                        break;
                     case BoFormItemTypes.it_OPTION_BUTTON:
                        ((OptionBtn)callaza_l_sboCells.Item(callaza_a_iRow).Specific).Selected = (bool)callaza_l_oValue;
                        break;

                     default:
                        break;
                  }
               }
            }
            catch (Exception callaza_l_cException)
            {
               throw callaza_l_cException;
            }
         }
      }
      #endregion

      #region CALLAZA_m_EnabledOperation
      /// <summary>
      /// Decides whether mode callaza_a_sMode may run on register callaza_a_sPokl. One query is
      /// built from the register type, the register and today's SQL date. The first four characters
      /// of its first value are read as the flags Online, Vyp, Inf and Komm, where "1" means set. A
      /// result shorter than four characters makes Substring throw, and the exception is rethrown.
      /// </summary>
      public bool CALLAZA_m_EnabledOperation(string callaza_a_sPokl, string callaza_a_sMode, bool callaza_a_bMsg)
      {
         bool callaza_l_bReturn = false;

         try
         {
            string callaza_l_sParam = "";

            string callaza_l_sSelect = callaza_i_sSelectEnabledOper.Replace("callaza_parameter0", CALLAZA_p_AddOn.CALLAZA_p_TypFM);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter1", callaza_a_sPokl);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", base.CALLAZA_m_GetCurrentDateForSQL(false));
            string callaza_l_sVals = base.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect);

            // Example: the value "1010" gives Online = true, Vyp = false, Inf = true and Komm =
            // false.
            bool callaza_l_bOnline = (callaza_l_sVals.Substring(0, 1) == "1");
            bool callaza_l_bVyp = (callaza_l_sVals.Substring(1, 1) == "1");
            bool callaza_l_bInf = (callaza_l_sVals.Substring(2, 1) == "1");
            bool callaza_l_bKomm = (callaza_l_sVals.Substring(3, 1) == "1");
            bool callaza_l_bQues = false;

            // ak je online tak nepotrebujem kontrolovat dalsie veci
            switch (callaza_a_sMode)
            {
               // In mode "P", an online register is allowed at once. Otherwise message 02 is
               // chosen when Vyp is set, or message 03 when Inf is set. callaza_l_bQues is always
               // true on this path, so the user's answer decides. If neither flag is set, no
               // message is chosen and the result stays false without a prompt.
               case "P":
                  if (callaza_l_bOnline)
                  {
                     callaza_l_bReturn = true;
                     break;
                  }

                  if (callaza_l_bVyp)
                  {
                     callaza_l_sParam = "CALLAZA_m_EnabledOperation_02";
                  }
                  else if (callaza_l_bInf)
                  {
                     callaza_l_sParam = "CALLAZA_m_EnabledOperation_03";
                  }

                  callaza_l_bQues = !callaza_l_bReturn;
                  break;

               // "DZ" is allowed when Vyp is set. Otherwise message 05 is shown as plain
               // information (bQues stays false) and the method returns false. "DX" is allowed
               // when Komm is set. Otherwise message 01 is asked as a yes/no question.
               case "DX":
               case "DZ":
                  if (callaza_a_sMode == "DZ")
                  {
                     if (!callaza_l_bVyp)
                     {
                        callaza_l_sParam = "CALLAZA_m_EnabledOperation_05";
                     }
                     else
                     {
                        callaza_l_bReturn = true;
                     }
                  }
                  else
                  {
                     if (callaza_l_bKomm)
                     {
                        callaza_l_bReturn = true;
                     }
                     else
                     {
                        callaza_l_sParam = "CALLAZA_m_EnabledOperation_01";
                     }

                     callaza_l_bQues = !callaza_l_bReturn;
                  }
                  break;

               // Mode "M" is allowed when Inf is set. Otherwise it asks message 02 when Vyp is
               // set, or message 04 when Online is set. With none of the three flags set, it
               // returns false without any prompt.
               case "M":
                  if (callaza_l_bInf)
                  {
                     callaza_l_bReturn = true;
                  }
                  else if (callaza_l_bVyp)
                  {
                     callaza_l_sParam = "CALLAZA_m_EnabledOperation_02";
                  }
                  else if (callaza_l_bOnline)
                  {
                     callaza_l_sParam = "CALLAZA_m_EnabledOperation_04";
                  }

                  callaza_l_bQues = !callaza_l_bReturn;
                  break;

               // An unknown mode returns false and shows nothing.
               default:
                  break;
            }

            // A message appears only when one was chosen and callaza_a_bMsg is true. With
            // callaza_a_bMsg false, a refused operation returns false silently, including the
            // cases that would otherwise have asked a question.
            if ((callaza_l_sParam != "") & callaza_a_bMsg)
            {
               // The text is stored in the shared field callaza_i_sErrMsg, replacing its previous
               // content. For questions, message 06 is appended, and the result is true only when
               // the dialog returns 1 (the first, Yes, button).
               callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, callaza_l_sParam);
               if (callaza_l_bQues)
               {
                  callaza_i_sErrMsg += CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_EnabledOperation_06");
                  callaza_l_bReturn = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_MessageYes, CALLAZA_p_MessageNo, "") == 1);
               }
               else
               {
                  CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
               }
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw (callaza_l_cException);
         }

         return callaza_l_bReturn;
      }
      #endregion

      #region CALLAZA_m_EnabledOperation2010
      /// <summary>
      /// Leaves the decision to a single query that returns "result;messageKey". The MDU setting
      /// becomes "Y" only when it is exactly "Y"; anything else becomes "N". Modes FM and OB are
      /// both sent as PR with MDU forced to "N". Mode VV is sent as PR and keeps the MDU setting.
      /// </summary>
      public bool CALLAZA_m_EnabledOperation2010(string callaza_a_sPokl, string callaza_a_sMode)
      {
          bool callaza_l_bReturn = false;
          try
         {
             string callaza_l_sMDU = CALLAZA_p_Nast["U_CALLAZA_MDU"].ToString();
             callaza_l_sMDU = (callaza_l_sMDU == "Y") ? "Y" : "N";

             if ((callaza_a_sMode == "FM") || (callaza_a_sMode == "OB"))
             {
                 callaza_l_sMDU = "N";
                 callaza_a_sMode = "PR";
             }

             if (callaza_a_sMode == "VV")
             {
                 callaza_a_sMode = "PR";
             }

             string callaza_l_sSelect = callaza_i_sSelectEnabledOper2010.Replace("callaza_parameter1", callaza_a_sPokl);
             callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", callaza_a_sMode);
             callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter3", callaza_l_sMDU);
             string[] callaza_l_sValues = base.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect).Split(';');

             // A first field of "1" allows the operation. "X" asks a yes/no question whose text
             // comes from the second field. Any other first field shows the message and refuses.
             // For every result other than "1", the value must contain a ';'; otherwise index 1 is
             // out of range and the exception is rethrown.
             if (callaza_l_sValues[0] == "1")
             {
                 callaza_l_bReturn = true;
             }
             else if (callaza_l_sValues[0] == "X")
             {
                 // Message texts are looked up under "CALLAZA_SP" rather than the form name, while
                 // the dialog still uses the form name as its owner.
                 callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_SP", callaza_l_sValues[1]);
                 callaza_l_bReturn = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_MessageYes, CALLAZA_p_MessageNo, "") == 1);
             }
             else
             {
                 callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_SP", callaza_l_sValues[1]);
                 CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                 callaza_l_bReturn = false;
             }
         }
         catch (Exception callaza_l_cException)
         {
            throw (callaza_l_cException);
         }

          return callaza_l_bReturn;
      }
      #endregion

      #region CALLAZA_m_AllLinesOpened
      /// <summary>
      /// Finds the form by UID and maps its TypeEx to a header table. It reads the document number
      /// from item "8" and the series from item "88". Outside add mode, it asks the three-argument
      /// overload whether the document has closed lines. If it does, the result becomes
      /// callaza_a_bSKRD &amp; callaza_l_bSKRDmod, so the caller's flag can override only for form
      /// types marked as eligible. The form reference is released in finally.
      /// </summary>
      public bool CALLAZA_m_AllLinesOpened(string callaza_a_sForm, bool callaza_a_bSKRD)
      {
         bool callaza_l_bOK = true;
         Form callaza_l_sboForm = null;

         try
         {
            callaza_l_sboForm = CALLAZA_p_SboApplication.Forms.Item(callaza_a_sForm);
            string callaza_l_sTable = "";
            string callaza_l_sDocNum = "";
            string callaza_l_sSeries = "";

            bool callaza_l_bSKRDmod = false;
         
            switch (callaza_l_sboForm.TypeEx)
            {
               // Types 133, 60090 and 60091 use OINV. They are eligible for the override except
               // 60090, and except 133 when CALLAZA_m_IsICT returns true. For example, "60091" is
               // eligible, while "133" with IsICT true is not.
               case "133":
               case "60090":
               case "60091":
                  callaza_l_sTable = "OINV";
                  callaza_l_bSKRDmod = !((callaza_l_sboForm.TypeEx == "60090") || ((callaza_l_sboForm.TypeEx == "133") && CALLAZA_m_IsICT(callaza_l_sboForm.UniqueID)));
                  break;

               case "179":
                  callaza_l_sTable = "ORIN";
                  callaza_l_bSKRDmod = true;
                  break;

               case "65308":
                  callaza_l_sTable = "ODPI";
                  callaza_l_bSKRDmod = true;
                  break;

               // Types 140 and 180 leave callaza_l_bSKRDmod false, so closed lines there always
               // give a false result.
               case "140":
                  callaza_l_sTable = "ODLN";
                  break;

               case "180":
                  callaza_l_sTable = "ORDN";
                  break;

               // An unknown form type leaves the table and document number empty. The query is
               // then skipped and the method returns true.
               default:
                  break;
            }

            if (callaza_l_sTable != "")
            {
               callaza_l_sDocNum = base.CALLAZA_m_GetItemValue(callaza_l_sboForm, "8").ToString();
               callaza_l_sSeries = base.CALLAZA_m_GetItemValue(callaza_l_sboForm, "88").ToString();
            }

            // In add mode, the document number is not looked up in the database, so no query runs
            // and the result stays true.
            if ((callaza_l_sDocNum != "") && (callaza_l_sboForm.Mode != BoFormMode.fm_ADD_MODE))
            {
               callaza_l_bOK = CALLAZA_m_AllLinesOpened(callaza_l_sTable, callaza_l_sDocNum, callaza_l_sSeries);
            }

            if (!callaza_l_bOK)
            {
               callaza_l_bOK = callaza_a_bSKRD & callaza_l_bSKRDmod;
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw (callaza_l_cException);
         }
         finally
         {
            if (callaza_l_sboForm != null)
            {
               Marshal.ReleaseComObject(callaza_l_sboForm);
               callaza_l_sboForm = null;
            }
         }

         return callaza_l_bOK;
      }
      #endregion

      #region CALLAZA_m_AllLinesOpened
      /// <summary>
      /// Fills the template with the header table, the line table, the document number and the
      /// series. The line table is derived by dropping the first letter and appending "1": "OINV"
      /// becomes "INV1" and "ORIN" becomes "RIN1". Any answer other than exactly "0", including an
      /// empty string, makes the result false.
      /// </summary>
      public bool CALLAZA_m_AllLinesOpened(string callaza_a_sTable, string callaza_a_sDocNum, string callaza_a_sSeries)
      {
         bool callaza_l_bOK = true;

         try
         {
            string callaza_l_sSelect = callaza_i_sSelectClosedLines.Replace("callaza_parameter0", callaza_a_sTable);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter1", callaza_a_sTable.Substring(1) + "1");
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", callaza_a_sDocNum);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter3", callaza_a_sSeries);
            string callaza_l_sAnsw = base.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect);

            if (callaza_l_sAnsw != "0")
            {
               callaza_l_bOK = false;
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw (callaza_l_cException);
         }

         return callaza_l_bOK;
      }
      #endregion

      #region CALLAZA_m_GetHodnotyPOPKL
      /// <summary>
      /// Reads the first row of register settings. The template is chosen by the
      /// CALLAZA_p_IsVerFMeKasa flag. Its placeholders are the key, the register and the current
      /// time, formatted as dd.MM.yyyy HH:mm with the invariant culture so the separators do not
      /// depend on the machine. It returns an empty hashtable when no row is found.
      /// </summary>
      public Hashtable CALLAZA_m_GetHodnotyPOPKL(string callaza_a_sKey, string callaza_a_sTypFM, string callaza_a_sReg)
      {
         Hashtable callaza_l_htReturn = new Hashtable();

         try
         {
             string callaza_l_sSelect = "";
             if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
             {
                 callaza_l_sSelect = callaza_i_sSelectPOPKL1_eK.Replace("callaza_parameter1", callaza_a_sKey);
             }
             else
             {
                 callaza_l_sSelect = callaza_i_sSelectPOPKL1_2010.Replace("callaza_parameter1", callaza_a_sKey);
             }
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", callaza_a_sReg);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter3", DateTime.Now.ToString("dd.MM.yyyy HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo));

            System.Data.DataTable callaza_l_dtTable = base.CALLAZA_m_GetDataTable(callaza_l_sSelect);

            if (callaza_l_dtTable.Rows.Count > 0)
            {
               string callaza_l_sPole;

               for (int callaza_l_iI = 0; callaza_l_iI < callaza_l_dtTable.Columns.Count; callaza_l_iI++)
               {
                  // Every occurrence of "IV" is removed from the column name, so "IVA1" becomes
                  // "A1". If two columns reduce to the same name, Hashtable.Add throws
                  // ArgumentException, which is rethrown. Each value is stored as its string form.
                  callaza_l_sPole = callaza_l_dtTable.Columns[callaza_l_iI].ColumnName.Replace("IV", "");
                  callaza_l_htReturn.Add(callaza_l_sPole, callaza_l_dtTable.Rows[0].ItemArray.GetValue(callaza_l_iI).ToString());
               }
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_htReturn;
      }
      #endregion

      #region CALLAZA_m_SetHodnotyPOPKL
      /// <summary>
      /// Writes register settings through the template chosen by the same version flag. Errors are
      /// returned through callaza_a_sErrMsg instead of being thrown, and "" means success.
      /// </summary>
      public void CALLAZA_m_SetHodnotyPOPKL(string callaza_a_sKey, Hashtable callaza_a_htValues, out string callaza_a_sErrMsg, string callaza_a_sTypFM, bool _bZmenaKDPH1, bool _bZmenaKDPH2)
      {
         callaza_a_sErrMsg = "";

         try
         {
            string callaza_l_sSelect = "";
             if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
            {
               callaza_l_sSelect = callaza_i_sSelectPOPKL2_eK.Replace("callaza_parameter0", callaza_a_sKey);
            }
            else
            {
               callaza_l_sSelect = callaza_i_sSelectPOPKL2_2010.Replace("callaza_parameter0", callaza_a_sKey);
            }

            // Each entry replaces the literal text "callaza_parameter(Key)" with the value's
            // string form. A key with no matching placeholder changes nothing. Values are inserted
            // as raw text, so any SQL quoting must come from the template or the value itself.
            foreach (DictionaryEntry callaza_l_de in callaza_a_htValues)
            {
               callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter(" + callaza_l_de.Key.ToString() + ")", callaza_l_de.Value.ToString());
            }

            // Only the eKasa version fills the "callaza_parameter1" and "callaza_parameter2"
            // placeholders. When both flags are true, they receive extra assignments and updates;
            // otherwise they are replaced by "". The non-eKasa path leaves both placeholders as
            // they are.
            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
            {
                if (_bZmenaKDPH1 & _bZmenaKDPH2)
                {
                    // Adds SET assignments that copy the V1 and V2 values into the V3 to V5
                    // columns, but only for rows where U_CALLAZA_A250101 is not yet 'Y'. The same
                    // statement then sets that flag to 'Y', so the copy happens once per row.
                    // Example: flag null, V1K = 5 and V2K = 7 give V3K = 5, V4K = 5, V5K = 7, and
                    // a second run leaves them unchanged.
                    callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter1", ", U_CALLAZA_V3K = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V1K else U_CALLAZA_V3K end, U_CALLAZA_V4K = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V1K else U_CALLAZA_V4K end, U_CALLAZA_V5K = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V2K else U_CALLAZA_V5K end, U_CALLAZA_V3U = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V1U else U_CALLAZA_V3U end, U_CALLAZA_V4U = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V1U else U_CALLAZA_V4U end, U_CALLAZA_V5U = case when isnull(U_CALLAZA_A250101, 'N') = 'N' then U_CALLAZA_V2U else U_CALLAZA_V5U end, U_CALLAZA_A250101 = 'Y' ");
                    // Moves slot 1 and 2 amounts into slots 4 and 5 and zeroes the originals, in
                    // both POPRG and PODUZ, for this register key. Within one UPDATE, the
                    // right-hand sides see pre-update values, so ZAKL1 = 100 becomes ZAKL4 = 100
                    // and ZAKL1 = 0. These updates have no once-only flag, so each run moves
                    // whatever slots 1 and 2 currently hold.
                    callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", "Update \"@CALLAZA_POPRG\" set U_CALLAZA_ZAKL4=U_CALLAZA_ZAKL1, U_CALLAZA_ZAKL1=0, U_CALLAZA_ZAKL5=U_CALLAZA_ZAKL2, U_CALLAZA_ZAKL2=0, U_CALLAZA_VAT4=U_CALLAZA_VAT1, U_CALLAZA_VAT1=0, U_CALLAZA_VAT5=U_CALLAZA_VAT2, U_CALLAZA_VAT2=0, U_CALLAZA_RVAT4=U_CALLAZA_RVAT, U_CALLAZA_RVAT=0, U_CALLAZA_RVAT5=U_CALLAZA_RVAT2, U_CALLAZA_RVAT2=0 WHERE U_CALLAZA_OPKL=" + callaza_a_sKey + "; " +
                        "Update \"@CALLAZA_PODUZ\" set U_CALLAZA_DS4=U_CALLAZA_DS1, U_CALLAZA_DS1=0, U_CALLAZA_DS5=U_CALLAZA_DS2, U_CALLAZA_DS2=0, U_CALLAZA_DV4=U_CALLAZA_DV1, U_CALLAZA_DV1=0, U_CALLAZA_DV5=U_CALLAZA_DV2, U_CALLAZA_DV2=0, U_CALLAZA_RZDU4=U_CALLAZA_RZDU1, U_CALLAZA_RZDU1=0, U_CALLAZA_RZDU5=U_CALLAZA_RZDU2, U_CALLAZA_RZDU2=0, U_CALLAZA_RVDU4=U_CALLAZA_RVDU, U_CALLAZA_RVDU=0, U_CALLAZA_RVDU5=U_CALLAZA_RVDU2, U_CALLAZA_RVDU2=0 WHERE U_CALLAZA_OPKL=" + callaza_a_sKey+";");
                }
                else
                {
                   callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter1", "");
                   callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter2", "");
                }
            }

            // Any error reported by execution is passed out through callaza_a_sErrMsg.
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect, out callaza_a_sErrMsg);
         }
         catch (Exception callaza_l_cException)
         {
            callaza_a_sErrMsg = callaza_l_cException.Message;
         }
      }
      #endregion

      #region 
      /// <summary>
      /// Funkcia nastavi glob sadz. premenne podla POPKL
      /// <param name="a_sKey">DEF_OPKL</param>
      /// </summary>
      public void m_SetHodnotyeKasa(string a_sKey)
      {
          // Loads one settings row for the given key and copies four values into add-on globals:
          // the VYN and TEST flags (true when the trimmed value is "Y"), the footer text and the
          // SPEC value. The footer is trimmed at the end and passed through CALLAZA_m_FormatText
          // only when it is not empty. If no row is found, the globals keep their previous values.
          // The table is released in finally on every path.
          System.Data.DataTable l_dtb = null;
          try
          {
              string l_ssqlCommand = callaza_i_sSelectPOPKLeKasa.Replace("callaza_parameter", a_sKey);
              l_dtb = CALLAZA_m_GetDataTable(l_ssqlCommand);
              if (l_dtb != null && l_dtb.Rows.Count > 0)
              {
                  CALLAZA_p_AddOn.CALLAZA_p_Vynimka = l_dtb.Rows[0]["U_CALLAZA_VYN"].ToString().Trim() == "Y";
                  CALLAZA_p_AddOn.CALLAZA_p_Test = l_dtb.Rows[0]["U_CALLAZA_TEST"].ToString().Trim() == "Y";
                  string l_spata = l_dtb.Rows[0]["U_CALLAZA_PATA"].ToString().TrimEnd();
                  if (l_spata != "")
                  {
                      l_spata = CALLAZA_m_FormatText(l_spata);
                  }
                  CALLAZA_p_AddOn.CALLAZA_p_Pata = l_spata;
                  CALLAZA_p_AddOn.CALLAZA_p_SpecReg = l_dtb.Rows[0]["U_CALLAZA_SPEC"].ToString();
              }
          }
          catch (Exception l_Exception)
          {
              throw l_Exception;
          }
          finally
          {
              CALLAZA_m_ReleaseDataTable(l_dtb);
          }
      }
      #endregion

      #region CALLAZA_m_GetTypFM
      /// <summary>
      /// Returns the first value of the first record from the type query keyed by USRC.
      /// </summary>
      public string CALLAZA_m_GetTypFM(string callaza_a_sUSRC)
      {
         string callaza_l_sReturn = "";

         try
         {
            string callaza_l_sSelect = callaza_i_sSelectTypFM.Replace("callaza_parameter", callaza_a_sUSRC);
            callaza_l_sReturn = base.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect);
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }

      /// <summary>
      /// This overload looks up the same type by register number instead of by USRC.
      /// </summary>
      public string CALLAZA_m_GetTypFM(int callaza_a_iCisPokl)
      {
         string callaza_l_sReturn = "";

         try
         {
            string callaza_l_sSelect = callaza_i_sSelectTypFMbyOPKL.Replace("callaza_parameter", callaza_a_iCisPokl.ToString());
            callaza_l_sReturn = base.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelect);
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region CALLAZA_m_GetTypesFM
      /// <summary>
      /// Collects the first column of every row into an array. It returns null, not an empty array,
      /// when there are no rows. Rows "A" and "B" give "A;B;", which is trimmed to "A;B" and split
      /// into ["A", "B"]. A value that itself contains ';' ends up as two entries.
      /// </summary>
      public string[] CALLAZA_m_GetTypesFM()
      {
         string[] callaza_l_sReturn = null;

         try
         {
            string callaza_l_sSelect = callaza_i_sSelectTypesFM;
            System.Data.DataTable callaza_l_dtTable = base.CALLAZA_m_GetDataTable(callaza_l_sSelect);

            if (callaza_l_dtTable.Rows.Count > 0)
            {
               string callaza_l_sPole = "";
               foreach (System.Data.DataRow callaza_l_drRow in callaza_l_dtTable.Rows)
               {
                  callaza_l_sPole += callaza_l_drRow[0].ToString() + ";";
               }

               callaza_l_sPole = callaza_l_sPole.Substring(0, callaza_l_sPole.Length - 1);
               callaza_l_sReturn = callaza_l_sPole.Split(';');
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region 
      /// <summary>
      /// Funkcia nastavi USRC na POS-ke
      /// <param name="callaza_a_sKey">DEF_OPKL</param>
      /// <param name="callaza_a_sValue">hodnota USRC</param>
      /// <param name="callaza_a_sErrMsg">ok alebo error message</param>
      /// </summary>
      public void CALLAZA_m_SetUSRC(string callaza_a_sKey, string callaza_a_sValue, out string callaza_a_sErrMsg)
      {
         // Fills the update template with the key and the new USRC value and executes it. Errors
         // are returned through callaza_a_sErrMsg.
         callaza_a_sErrMsg = "";

         try
         {
            string callaza_l_sSelect = callaza_i_sSelectUpdateUSRC.Replace("callaza_parameter0", callaza_a_sKey);
            callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter1", callaza_a_sValue);
            base.CALLAZA_m_ExecSQLCommand(callaza_l_sSelect, out callaza_a_sErrMsg);
         }
         catch (Exception callaza_l_cException)
         {
            callaza_a_sErrMsg = callaza_l_cException.Message;
         }
      }
      #endregion

      #region CALLAZA_m_UpravHeadFootFM
      /// <summary>
      /// Centers each line on a 40-character width by adding (40 − length) / 2 spaces on the left.
      /// "ABCD" gets 18 spaces. Lines longer than 40 stay unchanged, because PadLeft never shortens
      /// text. Lines in the result are separated by "\n" only.
      /// </summary>
      public string CALLAZA_m_UpravHeadFootFM(string callaza_a_sText)
      {
         string callaza_l_sReturn = "";
         int callaza_l_iNumChar = 40;

         //vycentruje riadky hlavicky / paty
         callaza_a_sText = callaza_a_sText.Trim();
         // CR is turned into LF, so a CRLF pair becomes two LFs. That produces an extra line
         // holding 19 spaces and a newline between the two text lines.
         string callaza_l_sStr2 = callaza_a_sText.Replace("\r", "\n");
         try
         {
            if (callaza_a_sText != "")
            {
               string callaza_l_sStr;
               int callaza_l_iCislo = callaza_l_sStr2.IndexOf("\n");
               int callaza_l_iIndex;
               while (callaza_l_iCislo > -1)
               {
                  // Each segment keeps its trailing "\n", which counts toward its length. So
                  // "AB\n" gets 18 spaces, while a final "AB" with no newline gets 19.
                  callaza_l_sStr = callaza_l_sStr2.Substring(0, callaza_l_iCislo + 1);
                  callaza_l_iIndex = (callaza_l_iNumChar - callaza_l_sStr.Length) / 2;
                  callaza_l_sStr = callaza_l_sStr.PadLeft(callaza_l_iIndex + callaza_l_sStr.Length);
                  callaza_l_sReturn += callaza_l_sStr;

                  callaza_l_sStr2 = callaza_l_sStr2.Substring(callaza_l_iCislo + 1);
                  callaza_l_iCislo = callaza_l_sStr2.IndexOf("\n");
               }

               callaza_l_sStr = callaza_l_sStr2;
               callaza_l_iIndex = (callaza_l_iNumChar - callaza_l_sStr.Length) / 2;
               callaza_l_sStr = callaza_l_sStr.PadLeft(callaza_l_iIndex + callaza_l_sStr.Length);
               callaza_l_sReturn += callaza_l_sStr;
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region CALLAZA_m_UpravEndFM
      /// <summary>
      /// Reads the text in groups of four characters. The last two characters of each group are
      /// parsed as hex and become one char, and the first two are ignored. For example, "ab1F"
      /// gives the char with code 31. Characters beyond the last full group of four are dropped. A
      /// non-hex pair throws FormatException, which is rethrown.
      /// </summary>
      public string CALLAZA_m_UpravEndFM(string callaza_a_sText)
      {
         string callaza_l_sReturn = "";

         //prevedie koncovku FM z hexa kodov na znaky
         callaza_a_sText = callaza_a_sText.Trim();
         string callaza_l_sStr2 = callaza_a_sText.Replace("\r", "\n");
         string callaza_l_sStr;

         int callaza_l_iRows = callaza_l_sStr2.Length / 4;
         try
         {
            if ((callaza_a_sText != "") && (callaza_l_iRows > 0))
            {
               for (int callaza_l_iI = 0; callaza_l_iI < callaza_l_iRows; callaza_l_iI++)
               {
                  callaza_l_sStr = callaza_l_sStr2.Substring(callaza_l_iI * 4, 4);
                  callaza_l_sStr = callaza_l_sStr.Substring(2, 2);
                  callaza_l_sReturn += ((char)Convert.ToInt16(callaza_l_sStr, 16)).ToString();
               }
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region CALLAZA_m_PrepareU1U9
      /// <summary>
      /// Builds printer user-line commands. Each line is ESC (char 27), then ";U&lt;n&gt;;", then
      /// text, then CR. For the 2016 version, three ";STPLAT;n;" lines are written first. Modes
      /// other than the two groups below return "".
      /// </summary>
      public string CALLAZA_m_PrepareU1U9(string callaza_a_sParam, string callaza_a_sKey, ArrayList callaza_a_alValues)
      {
         string callaza_l_sReturn = "";

         string callaza_l_sU1 = "";
         string callaza_l_sU2 = "";
         string callaza_l_sU3 = "";
         string callaza_l_sU4 = "";
         string callaza_l_sU5 = "";

         string callaza_l_sPus = "N";
         string callaza_l_sPla4 = "";
         string callaza_l_sPla5 = "";
         string callaza_l_sPla6 = "";

         try
         {
            // PUS comes from the register settings row callaza_i_drNastRP. The PLA4 to PLA6 texts
            // come from the general settings row callaza_i_drNast.
            callaza_l_sPus = callaza_i_drNastRP["U_CALLAZA_PUS"].ToString();

            callaza_l_sPla4 = callaza_i_drNast["U_CALLAZA_PLA4"].ToString();
            callaza_l_sPla5 = callaza_i_drNast["U_CALLAZA_PLA5"].ToString();
            callaza_l_sPla6 = callaza_i_drNast["U_CALLAZA_PLA6"].ToString();

             bool callaza_l_bVerFM2016 = CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016;
             bool callaza_l_bVerFMeKasa = CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa;
            switch (callaza_a_sParam)
            {
               // In receipt modes, alValues[0] names a column in callaza_i_drNast whose value
               // labels alValues[1]. alValues[4] is the issuer and is used only when PUS is "Y".
               // The list therefore needs at least five entries when PUS is "Y" and at least two
               // otherwise.
               case "TB":
               case "OB":
               case "SB":
               case "FM":
                  if (callaza_l_sPus == "Y")
                  {
                     callaza_l_sU1 = callaza_a_alValues[4].ToString();
                  }
                  else
                  {
                     callaza_l_sU1 = "";
                  }

                  // Example: a label value "L" with alValues[1] = "123" gives "L: 123".
                  callaza_l_sU2 = callaza_i_drNast[callaza_a_alValues[0].ToString()].ToString() + ": " + callaza_a_alValues[1].ToString();

                  callaza_l_sU3 = callaza_l_sPla4;
                  callaza_l_sU4 = callaza_l_sPla5;
                  callaza_l_sU5 = callaza_l_sPla6;

                  // In the 2016 and eKasa versions, U1 becomes a block of 40 spaces. U2 carries
                  // "Vystavil: issuer", padded to 40 characters, followed by the label text, so
                  // the label starts in the next 40-character block.
                  if (callaza_l_bVerFM2016 | callaza_l_bVerFMeKasa)
                  {
                     string callaza_l_sVyst = callaza_l_sU1;
                     string callaza_l_sPozn = callaza_l_sU2;

                     callaza_l_sU1 = "".PadRight(40, ' ');
                     callaza_l_sU2 = "";
                     if (callaza_l_sVyst != "")
                     {
                        callaza_l_sU2 = ("Vystavil: " + callaza_l_sVyst).PadRight(40, ' ');
                     }

                     if (callaza_l_sPozn != "")
                     {
                        callaza_l_sU2 += callaza_l_sPozn;
                     }

                     if (callaza_l_bVerFM2016)
                     {
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;3;" + callaza_l_sU3 + "\r";
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;4;" + callaza_l_sU4 + "\r";
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;5;" + callaza_l_sU5 + "\r";
                     }

                     callaza_l_sU3 = "";
                     callaza_l_sU4 = "";
                     callaza_l_sU5 = "";

                     if (callaza_l_bVerFMeKasa)
                     {
                        string callaza_l_sTmp = "";

                        // When ODB is "Y", alValues[3] is read without a count check, so the list
                        // must have at least four entries.
                        if (callaza_i_drNastRP["U_CALLAZA_ODB"].ToString() == "Y" && callaza_a_alValues[3].ToString() != "")
                        {
                            callaza_l_sTmp = CALLAZA_m_FormatText("Zákazník: " + callaza_a_alValues[3].ToString());
                           callaza_l_sU3 += callaza_l_sTmp;
                        }

                        // The optional entries 6 to 9 are read only when the list is long enough.
                        // U3 gets alValues[6] padded to 40 characters, then 40 spaces plus
                        // alValues[9]. U4 gets 40 spaces plus alValues[7], and U5 gets
                        // alValues[8].
                        if (callaza_a_alValues.Count >= 7)
                        {
                           callaza_l_sTmp = callaza_a_alValues[6].ToString();
                           if (callaza_l_sTmp != "")
                           {
                              callaza_l_sTmp = callaza_l_sTmp.PadRight(40, ' ');
                              callaza_l_sU3 += callaza_l_sTmp;
                           }

                           if ((callaza_a_alValues.Count >= 10) && (callaza_a_alValues[9].ToString() != ""))
                           {
                              callaza_l_sU3 += "".PadRight(40, ' ');
                              callaza_l_sU3 += callaza_a_alValues[9].ToString();
                           }
                        }

                        if (callaza_a_alValues.Count >= 8)
                        {
                           callaza_l_sU4 = callaza_a_alValues[7].ToString();

                           if (callaza_l_sU4 != "")
                           {
                              callaza_l_sU4 = "".PadRight(40, ' ') + callaza_l_sU4;
                           }
                        }

                        if (callaza_a_alValues.Count >= 9)
                        {
                           callaza_l_sU5 = callaza_a_alValues[8].ToString();
                        }
                     }
                  }

                  // All five U lines are always emitted, even with empty text.
                  callaza_l_sReturn += "" + (char)27 + ";U1;" + callaza_l_sU1 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U2;" + callaza_l_sU2 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U3;" + callaza_l_sU3 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U4;" + callaza_l_sU4 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U5;" + callaza_l_sU5 + "\r";
                  break;

               // In cash-operation modes, U1 comes from CALLAZA_m_VratVystavitela. Only VV uses
               // alValues[0] as the note in U2.
               case "DX":
               case "DZ":
               case "MI":
               case "MD":
               case "VV":
                  callaza_l_sU1 = CALLAZA_m_VratVystavitela(true, "");

                  if (callaza_a_sParam == "VV")
                  {
                     callaza_l_sU2 = callaza_a_alValues[0].ToString();
                  }
                  else
                  {
                     callaza_l_sU2 = "";
                  }

                  callaza_l_sU3 = callaza_l_sPla4;
                  callaza_l_sU4 = callaza_l_sPla5;
                  callaza_l_sU5 = callaza_l_sPla6;

                  if (callaza_l_bVerFM2016 | callaza_l_bVerFMeKasa)
                  {
                     string callaza_l_sVyst = callaza_l_sU1;
                     string callaza_l_sPozn = callaza_l_sU2;

                     callaza_l_sU1 = "".PadRight(40, ' ');
                     // "Vystavil" and "Poznámka" are both eight characters long, so PadRight(8)
                     // keeps their colons aligned. The issuer part is padded to 40 characters so
                     // the note starts in the next block.
                     callaza_l_sU2 = ("Vystavil".PadRight(8) + ": " + callaza_l_sVyst).PadRight(40, ' ');

                     if (callaza_l_sPozn != "")
                     {
                        callaza_l_sU2 += "Poznámka".PadRight(8) + ": " + callaza_l_sPozn;
                     }

                     if (callaza_l_bVerFM2016)
                     {
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;3;" + callaza_l_sU3 + "\r";
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;4;" + callaza_l_sU4 + "\r";
                        callaza_l_sReturn += "" + (char)27 + ";STPLAT;5;" + callaza_l_sU5 + "\r";
                     }

                     callaza_l_sU3 = "";
                     callaza_l_sU4 = "";
                     callaza_l_sU5 = "";
                  }

                  // In every version, alValues[1] overrides U3 whenever the list has two or more
                  // entries. Otherwise U3 stays PLA4 in the older format and "" in the 2016 and
                  // eKasa formats.
                  if (callaza_a_alValues.Count > 1)
                  {
                     callaza_l_sU3 = callaza_a_alValues[1].ToString();
                  }

                  callaza_l_sReturn += "" + (char)27 + ";U1;" + callaza_l_sU1 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U2;" + callaza_l_sU2 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U3;" + callaza_l_sU3 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U4;" + callaza_l_sU4 + "\r";
                  callaza_l_sReturn += "" + (char)27 + ";U5;" + callaza_l_sU5 + "\r";
                  break;

               default:
                  break;
            }
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }

         return callaza_l_sReturn;
      }
      #endregion

      #region REGPOKLADNA PAGMENT
      /// <summary>
      /// Clears the hashtable and fills it with default payment header entries: empty accounts and
      /// texts, sums as boxed int 0, ApplyVAT "Y", and all five dates set to the current
      /// SQL-formatted date. Because the table is cleared first, Add cannot hit a duplicate key.
      /// </summary>
      public void CALLAZA_m_PaymentPrepareHead(ref Hashtable callaza_a_htHead)
      {
         try
         {
            callaza_a_htHead.Clear();
            callaza_a_htHead.Add("CashAccount", "");
            callaza_a_htHead.Add("CashSum", 0);
            callaza_a_htHead.Add("TransferAccount", "");
            callaza_a_htHead.Add("TransferSum", 0);
            callaza_a_htHead.Add("DocDate", base.CALLAZA_m_GetCurrentDateForSQL(false));
            callaza_a_htHead.Add("DueDate", base.CALLAZA_m_GetCurrentDateForSQL(false));
            callaza_a_htHead.Add("TaxDate", base.CALLAZA_m_GetCurrentDateForSQL(false));
            callaza_a_htHead.Add("VatDate", base.CALLAZA_m_GetCurrentDateForSQL(false));
            callaza_a_htHead.Add("TransferDate", base.CALLAZA_m_GetCurrentDateForSQL(false));
            callaza_a_htHead.Add("ApplyVAT", "Y");
            callaza_a_htHead.Add("Reference1", "");
            callaza_a_htHead.Add("Reference2", "");
            callaza_a_htHead.Add("TransferReference", "");
            callaza_a_htHead.Add("ProjectCode", "");
            callaza_a_htHead.Add("Remarks", "");
            callaza_a_htHead.Add("JournalRemarks", "");
            callaza_a_htHead.Add("LinesCount", 0);
            callaza_a_htHead.Add("Address", "");
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }
      }

      public void CALLAZA_m_PaymentPrepareLine(int callaza_a_iLine, ref Hashtable callaza_a_htLines)
      {
         try
         {
            if (callaza_a_iLine == 0)
            {
               callaza_a_htLines.Clear();
            }

            string callaza_l_sNum = callaza_a_iLine.ToString().PadLeft(3, '0');
            callaza_a_htLines.Add(callaza_l_sNum + "AccountCode", "");
            callaza_a_htLines.Add(callaza_l_sNum + "SumPaid", 0);
            callaza_a_htLines.Add(callaza_l_sNum + "GrossAmount", 0);
            callaza_a_htLines.Add(callaza_l_sNum + "VatGroup", "");
            callaza_a_htLines.Add(callaza_l_sNum + "ProfitCenter", "");
            callaza_a_htLines.Add(callaza_l_sNum + "ProjectCode", "");
            // Readers must use the exact key "Decription" as spelled here.
            callaza_a_htLines.Add(callaza_l_sNum + "Decription", "");
         }
         catch (Exception callaza_l_cException)
         {
            throw callaza_l_cException;
         }
      }
      #endregion

      #endregion
   }
}
