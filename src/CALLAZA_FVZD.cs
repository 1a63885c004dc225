/*
 * Closes SAP Business One delivery notes and return notes found by a status query up to dates
 * entered on the form. When button 3 is pressed, CALLAZA_m_ZatvorDod clears the two result fields
 * and reads the two date fields. For each non-empty date it converts the date to SQL form, creates
 * the matching Documents object and passes it to CALLAZA_m_ZatvorDod1. That method fills the query
 * template with the table name and date, loads each returned document by key, calls Close on it
 * and writes the progress as closed/total into a result field.
 */
using System;
using System.Data;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FVZD : CALLAZA_Form
    {
        #region Attributes

        CALLAZA_AddOn callaza_i_clsAddOn;

        string callaza_i_sFormName = "CALLAZA_FVZD";
        string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Template loaded from index 1 of the SQL source file; callaza_parameter1 is replaced with
        /// the table name and callaza_parameter2 with the SQL date.
        /// </summary>
        string callaza_i_sSelectDocStatus = "";

        #endregion

        #region Constructor

        public CALLAZA_FVZD(CALLAZA_AddOn callaza_a_clsAddOn,
                         string callaza_a_sFormName,
                         object callaza_a_ParentObject) : base(callaza_a_clsAddOn,
                                                      callaza_a_sFormName,
                                                      callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            callaza_i_sSelectDocStatus = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
        }

        #endregion
        #region Properties

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        #endregion

        #region Methods

        //
        // Inicialize Form
        //
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }

        //
        // Button Zatvoriť
        //
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Runs after the press (BeforeAction false) for item 3; the base call then assigns the
            // out parameter BubbleEvent.
            if (pVal.ItemUID == "3")
            {
                CALLAZA_m_ZatvorDod();
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        //
        // Zatvorí všetky doklady prebrané z regpo
        //
        private void CALLAZA_m_ZatvorDod()
        {
            try
            {
                // Both result fields are cleared before any work, so values from an earlier run
                // are not left on screen. Freeze and Update group the two changes into one redraw.
                CALLAZA_p_SboForm.Freeze(true);
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESD", "");
                CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESVD", "");
                CALLAZA_p_SboForm.Freeze(false);
                CALLAZA_p_SboForm.Update();
                //
                // Get Form Items.
                //
                string sDateDSD2SAP = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm,
                                                                                         "CALLAZA_EDD").ToString();
                // EDD sets the date for delivery notes (ODLN) and EDVD for return notes (ORDN);
                // either one alone is enough.
                string sDateDSVD2SAP = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm,
                                                                                          "CALLAZA_EDVD").ToString();
                //
                // Input check.
                //
                if ((sDateDSD2SAP == "") && (sDateDSVD2SAP == ""))
                {
                    // With both dates empty, only a message is shown and no document is touched.
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName,
                                                                  "CALLAZA_m_ZatvorDod_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                  callaza_i_sErrMsg,
                                                  1,
                                                  "",
                                                  "",
                                                  "");
                }
                else
                {
                    string sDateSQL;
                    Documents sboDod = null;
                    if (sDateDSD2SAP != "")
                    {
                        sDateSQL = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(sDateDSD2SAP,
                                                                                             true,
                                                                                             CALLAZA_p_AddOn.CALLAZA_p_SboCompany);
                        // The object type must match the table name passed with it: oDeliveryNotes
                        // with ODLN here, and oReturnNotes with ORDN below.
                        sboDod = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDeliveryNotes);
                        CALLAZA_m_ZatvorDod1("ODLN", sDateSQL, sboDod, "CALLAZA_ESD");
                    }
                    if (sDateDSVD2SAP != "")
                    {
                        sDateSQL = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(sDateDSVD2SAP,
                                                                                             true,
                                                                                             CALLAZA_p_AddOn.CALLAZA_p_SboCompany);
                        sboDod = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oReturnNotes);
                        CALLAZA_m_ZatvorDod1("ORDN", sDateSQL, sboDod, "CALLAZA_ESVD");
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        //
        // Uzavrie doklady rozpracované.
        //
        private void CALLAZA_m_ZatvorDod1(string callaza_a_sTable,
                                       string callaza_a_sDateTo,
                                       Documents callaza_a_sboDoc,
                                       string callaza_a_sItem)
        {
            // Both placeholders are replaced before the try block; the date goes in as the text
            // returned by CALLAZA_m_ConvertDateSapToSql.
            string sQ1 = callaza_i_sSelectDocStatus.Replace("callaza_parameter1", callaza_a_sTable);
            sQ1 = sQ1.Replace("callaza_parameter2", callaza_a_sDateTo);
            try
            {
                System.Data.DataTable resultTable = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sQ1);
                int iRecCount = resultTable.Rows.Count;
                // With no matching rows, the result field shows just "0", with no slash.
                if (iRecCount == 0)
                {
                    CALLAZA_p_SboForm.Freeze(true);
                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm,
                                                                       callaza_a_sItem,
                                                                       iRecCount.ToString());
                    CALLAZA_p_SboForm.Freeze(false);
                    CALLAZA_p_SboForm.Update();
                }
                else
                {
                    // iCtyri counts processed rows minus failed closes. A row whose GetByKey fails
                    // still counts. For example, with 5 rows and a failed close on row 3, the
                    // field shows 1/5, 2/5, 2/5, 3/5 and 4/5.
                    int iCtyri = 0;
                    int iRetVal;
                    string sErrMsg;
                    foreach (DataRow resultRow in resultTable.Rows)
                    {
                        iCtyri = iCtyri + 1;
                        // Column "de" is parsed into the document key, and column "dn" is used
                        // only in the error text.
                        if (callaza_a_sboDoc.GetByKey(CALLAZA_m_ParseInt(resultRow["de"].ToString())))
                        {
                            // Close returns 0 on success. Otherwise GetLastError overwrites
                            // iRetVal with the SDK error code and fills sErrMsg.
                            iRetVal = callaza_a_sboDoc.Close();
                            if (iRetVal != 0)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out iRetVal,
                                                                              out sErrMsg);
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName,
                                                                          "CALLAZA_m_ZatvorDod1_01");
                                // The localized message has four placeholders: the table name, the
                                // row's "dn" value, the error code and the SDK error text.
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", callaza_a_sTable);
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par2%", resultRow["dn"].ToString());
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par3%", iRetVal.ToString());
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par4%", sErrMsg);
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                              callaza_i_sErrMsg,
                                                              1,
                                                              "",
                                                              "",
                                                              "");
                                iCtyri = iCtyri - 1;
                            }
                        }
                        // The result field is updated after every row, so the progress appears
                        // while the loop runs.
                        CALLAZA_p_SboForm.Freeze(true);
                        CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm,
                                                                           callaza_a_sItem,
                                                                           iCtyri.ToString() + "/" + iRecCount.ToString());
                        CALLAZA_p_SboForm.Freeze(false);
                        CALLAZA_p_SboForm.Update();
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        //
        // Načíta záznamy a položky.
        //
        private void CALLAZA_m_LoadForm()
        {
        }
        #endregion
    }
}
