/*
 * Records a cash-register receipt for a sales document that is already posted in SAP Business One,
 * with the document type chosen by form type, and then tries to settle it with an incoming
 * payment. It first locates the document and the handover values kept in CALLAZA_p_HDInfoClass and
 * reserves receipt records. Inside one company transaction it then fills the header row in
 * [@CALLAZA_POPRG], writes item, extra-expense, rounding, discount and deposit rows into
 * [@CALLAZA_PPRG1] to [@CALLAZA_PPRG4], and collects serial and batch lines for the caller. How
 * the payment step turns out decides whether the receipt is deleted, committed with an error link,
 * or committed normally. Any exception rolls back an open transaction and shows the message; once
 * a receipt id and a DocEntry both exist, it also writes an error link.
 */
using System;
using System.Data;
using System.Collections;
using SAPbobsCOM;

using CALLAZA_REGPOKLADNA.Objekty;

namespace CALLAZA.REGPOKLADNA
{
    partial class CALLAZA_SAPFORM 
    {
        /// <summary>
        /// Returns the commit flag set by the branches near the end. callaza_a_htSercisSarze is
        /// refilled with one text block per document line, keyed by the line number padded to three
        /// digits. callaza_a_sMaxID receives the reserved receipt id, and callaza_a_sDocID becomes
        /// "table;DocEntry" only on the normal settlement path. When callaza_a_bHESA is true, no
        /// payment is created or linked and the header also gets U_CALLAZA_ZAUC and U_CALLAZA_PRNT
        /// set to 'U'. callaza_a_sIsICT only matters together with form type "133".
        /// </summary>
        private bool CALLAZA_m_SaveParagonFAKT(string callaza_a_sFormTypeEx, string callaza_a_sFormUID,string callaza_a_sIsICT, 
                                           ref Hashtable callaza_a_htSercisSarze, out string callaza_a_sDocID,out string callaza_a_sMaxID,bool callaza_a_bHESA)
        {
            // Stays false unless one of three branches near the end sets it. These are: committing
            // after writing an error link, writing an error link when no transaction is open, and
            // committing the settled receipt. A later exception does not reset it.
            bool callaza_lf_bCommit = false;
            // The caller's table is emptied first, so a stopped or failed save hands it back empty
            // instead of holding lines from an earlier call.
            callaza_a_htSercisSarze.Clear();
            // Both out values start empty. The catch block tests callaza_a_sMaxID for emptiness to
            // learn whether a receipt had been reserved before the failure.
            callaza_a_sDocID = "";
            callaza_a_sMaxID = "";

            string callaza_lf_sPocetDSIC = "";

            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_lf_sPocetDSIC);            

		    string callaza_lf_sVerifyPoprg ="";
		    string callaza_lf_sVerifyPprgx ="";
		    // Holds each SQL text in turn: header and line updates, the cancellation updates, and
		    // also the SELECT texts for the RCT2 and header lookups in the payment step.
		    string callaza_lf_sUpdateReceiptNum ="";
		    string callaza_lf_sUpdReceiptXXX = "";
		    string callaza_lf_sPozn ="";
		    string callaza_lf_spocetPrgx = "";
            // Reused for two things: first the serial and batch query texts, then the text block
            // being built for one document line.
            string callaza_lf_sChckPaym = "";
            string callaza_lf_sWherePokl = "";
            string callaza_lf_sMode = "";
            string callaza_lf_sDocPaym = "";
            // Receives the record id returned by each CALLAZA_m_AllocatedRecordOK call, which the
            // next UPDATE targets.
            string callaza_lf_sRecordID = "";
            
		    // Settings read once per call. "tp" is the document indicator written at the end, and
		    // "tps" replaces it when the callaza_i_bSKRD indicator applies. "dex" becomes the
		    // TransportationCode unless it is empty or "0", and U_CALLAZA_SKRE set to "Y" adds the
		    // document label to item descriptions and sets U_CALLAZA_EVID. These lines run before
		    // the try block, so an exception here reaches the caller without the rollback or
		    // message handling below.
		    string callaza_lf_sTPBUPF = CALLAZA_p_Bussiness.CALLAZA_p_Nast["tp"].ToString();
		    string callaza_lf_sTPBSUF = CALLAZA_p_Bussiness.CALLAZA_p_Nast["tps"].ToString();
		    string callaza_lf_sdex = CALLAZA_p_Bussiness.CALLAZA_p_Nast["dex"].ToString();
            string callaza_lf_sLib = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRE"].ToString();
            
            // Becomes true only for OINV, ORIN and ODPI documents whose form is not excluded
            // below, and only when callaza_i_bSKRD is set. It then forces U_CALLAZA_CNTR to 1,
            // sets U_CALLAZA_SKRD to "Y" and swaps the indicator to "tps".
            bool callaza_lf_bLibra = false;

            // Also runs outside the try block, so a failure to find the form by its UID is not
            // handled by the catch below.
            SAPbouiCOM.Form callaza_lf_SAPForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);
            
            string callaza_lf_sTable;
		    string callaza_lf_sTableLine;
		    string callaza_lf_sObjCode;
            // Maps the form type to the header table, its line table and the object type code. For
            // example "140" gives ODLN, DLN1 and "15". Every other value, "133" and "60090"
            // included, falls to OINV, INV1 and "13". The header name is also stored in the
            // CALLAZA_sTabulka field, which the down payment check near the end reads. The object
            // code feeds the serial and batch query, the InvType filter of the RCT2 lookup and the
            // payment remarks.
            switch (callaza_a_sFormTypeEx)
            {
                case "179":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ORIN";
			        callaza_lf_sTableLine = "RIN1";
                    callaza_lf_sObjCode = "14";
                    break;
                case "65308":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ODPI";
			        callaza_lf_sTableLine = "DPI1";
                    callaza_lf_sObjCode = "203";
                    break;
                case "140":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ODLN";
			        callaza_lf_sTableLine = "DLN1";
                    callaza_lf_sObjCode = "15";
                    break;
                case "180":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ORDN";
			        callaza_lf_sTableLine = "RDN1";
                    callaza_lf_sObjCode = "16";
                    break;

                default:              
			        callaza_lf_sTable = CALLAZA_sTabulka = "OINV";
			        callaza_lf_sTableLine = "INV1";
                    callaza_lf_sObjCode = "13";
                    break;
            }
                               
            
            // Declared outside the try block because catch and finally use them. The items table
            // is released in finally, and the DocEntry decides whether an error link is written.
            // The payment object is updated after the commit only when callaza_lf_bExists is set.
            DataTable callaza_lf_oTabItems = null;
            string callaza_lf_sDocEntr = "";
            Payments callaza_lf_oPay = null;
            bool callaza_lf_bExists = false;
            try
            {
                // The SQL statements below embed decimals through ToString(), which follows the
                // current culture. The culture set here therefore decides which decimal separator
                // reaches the statements.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();
                
                // The partial-payment values keep false and 0 unless the handover data marks the
                // sale as partial. A sum of 0 later means element 6 of callaza_i_aDocumentItems is
                // left unchanged.
                bool callaza_lf_bIsPartialPayment = false;
                bool callaza_lf_bCompletedPartialPayment = false;
                
                decimal callaza_lf_dInvoicesSumInPartialPayment = 0;

                string callaza_lf_sPokladnica;
                string callaza_lf_sCisObch;
                string callaza_lf_sCisRada;
                // Reads the handover register id, DocEntry, document number and series for this
                // register and form type. The DocEntry read here is replaced by one of the two
                // lookups that follow.
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, out callaza_lf_sPokladnica, out callaza_lf_sDocEntr, out callaza_lf_sCisObch, out callaza_lf_sCisRada);                

                // Only invoices, credit notes and down payments can switch to the alternate
                // indicator. Deliveries and returns always keep "tp".
                switch (callaza_lf_sTable)
                {
                    case "OINV":
                    case "ORIN":
                    case "ODPI":
                        // Forms 60090, and 133 when the ICT flag is "Y", keep the regular "tp"
                        // indicator. Only the other invoice, credit note and down payment forms
                        // switch to the "tps" indicator when callaza_i_bSKRD is set.
                        if (callaza_a_sFormTypeEx != "60090" && !(callaza_a_sFormTypeEx == "133" && callaza_a_sIsICT == "Y"))
                        {
				            callaza_lf_bLibra = callaza_i_bSKRD;
				            if (callaza_lf_bLibra)
				            {
						            callaza_lf_sTPBUPF = callaza_lf_sTPBSUF;
				            }
                        }
                        break;
                }

                // Without the marker that the document exists, the document is found by a user
                // reference built from the register number, a colon and the handover register id;
                // this lookup also refreshes the number and series. With the marker, it is found
                // by the number and series read from the handover data.
                if (!callaza_i_bHDzExistDokl)
                {
			            CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByUserRef(callaza_lf_sTable,CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ":" + callaza_lf_sPokladnica, out callaza_lf_sDocEntr, out callaza_lf_sCisObch, out callaza_lf_sCisRada);
                }
                else
                {
                        callaza_lf_sDocEntr = CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByFormValues(callaza_lf_sTable, callaza_lf_sCisObch, callaza_lf_sCisRada);
                }

                // This throw comes before any records are reserved. callaza_a_sMaxID is therefore
                // still empty, and the catch block shows the message without writing an error
                // link.
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocEntr))
                {
                    throw new Exception("Nenašiel sa predajný doklad");
                }

                // This and the handover values below are unboxed with direct casts. A stored value
                // of another type throws InvalidCastException, which ends in the catch block
                // before anything is reserved.
                int callaza_lf_iFMMode = (int)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx,
                                                                                         CALLAZA_e_HDInfo.FMMode);
                

                // Mode 1 gives mode "C" with note "N", mode 2 gives "A"/"N" and mode 3 gives
                // "A"/"Y". Any other mode leaves both empty, and they are written as empty strings
                // into U_CALLAZA_MOD and U_CALLAZA_JCD.
                switch (callaza_lf_iFMMode)
                {
                    case 1:
                        callaza_lf_sMode = "C";
                        callaza_lf_sPozn = "N";
                        break;
                    case 2:
                        callaza_lf_sMode = "A";
                        callaza_lf_sPozn = "N";
                        break;
                    case 3:
                        callaza_lf_sMode = "A";
                        callaza_lf_sPozn = "Y";
                        break;
                    default:
                        break;
                }

                

                // Holds all receipt rows, told apart by their TYPR column. The finally block
                // releases it whatever happens.
                callaza_lf_oTabItems = (DataTable)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RowsData);

                //Sužtovaný rabat, dodavateľské výdaje, záloha, zaokrultovací rozdiel
                decimal callaza_lf_dSuperRabatVal = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma);
                // These header amounts decide which row types are selected below. A type whose
                // header amount is zero is neither reserved nor written, even if rows of that type
                // exist in the table.
                decimal callaza_lf_dSuperRabatPerc = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc);
                decimal callaza_lf_dDVydaje = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd);
                decimal callaza_lf_dSuperZaloha = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha);
                decimal callaza_lf_dZaokDifVal = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel);

                callaza_lf_bIsPartialPayment = (bool) CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialPayment);

                // PartialCompleted and PartialSum are read only for a partial sale. The completed
                // flag matters only for the ODPI down payment check, and the sum replaces DocTotal
                // for the payment.
                if (callaza_lf_bIsPartialPayment)
                {
                    callaza_lf_bCompletedPartialPayment = (bool)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialCompleted);
                    callaza_lf_dInvoicesSumInPartialPayment = (decimal) CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum);
                }

                CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_lf_SAPForm, "3").ToString();

                // Publishes the document number on the add-on object so that code outside this
                // method can read it.
                CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt = callaza_lf_sCisObch;


                DataTable callaza_lf_oTabTemp1 = null;
			    // Placeholders 0 to 3 of the start query template receive the header table, the
			    // line table, the DocEntry and the series, in that order.
			    callaza_lf_sVerifyPoprg = callaza_i_sSelectStartSaveParagon.Replace("callaza_parameter0", callaza_lf_sTable);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter1",callaza_lf_sTableLine);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter2",callaza_lf_sDocEntr);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter3",callaza_lf_sCisRada);
			    // A direct SQL connection is used for this read when one is configured; otherwise
			    // the add-on's GetDataTable runs the same text.
			    if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
			    {
				    callaza_lf_oTabTemp1 = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_lf_sVerifyPoprg);
			    }
			    else
			    {
				    callaza_lf_oTabTemp1 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sVerifyPoprg);
			    }
			    // Only the first row is used. An empty result throws here, inside the try block,
			    // before any records are reserved.
			    DataRow callaza_lf_oRow = callaza_lf_oTabTemp1.Rows[0];

                // The currency is written unchanged as U_CALLAZA_CURR in the header update.
                string callaza_lf_sDocCurrency = callaza_lf_oRow["DocCur"].ToString();
                
			    // The "pocet" value is written later as U_CALLAZA_CNTR, unless callaza_lf_bLibra
			    // forces it to 1.
			    callaza_lf_spocetPrgx = callaza_lf_oRow["pocet"].ToString();
			    base.CALLAZA_m_ParseDecimal(callaza_lf_oRow["DocTotal"].ToString());
			    // The business partner code and name are kept on the form class fields for later
			    // use.
			    CALLAZA_sCardCode=callaza_lf_oRow["CardCode"].ToString();
			    CALLAZA_sCardName=callaza_lf_oRow["CardName"].ToString();
			    string callaza_lf_sSeriesNM=callaza_lf_oRow["SeriesName"].ToString();
			    // A document without a series name is labelled "Manuálne", so CALLAZA_sDoklad is
			    // never just " <number>".
			    if (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sSeriesNM)){callaza_lf_sSeriesNM="Manuálne";}
			    // For example, series "FA" and number "1045" give "FA 1045". Item descriptions
			    // reuse this label when the callaza_i_bSKRD indicator and U_CALLAZA_SKRE both
			    // apply.
			    CALLAZA_sDoklad=callaza_lf_sSeriesNM+" "+callaza_lf_sCisObch;
                // The down payment percentage is formatted to two decimal places. It appears only
                // in the labels of ODPI item rows.
                string callaza_lf_sDPCnt =  CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(base.CALLAZA_m_ParseDecimal(callaza_lf_oRow["DpmPrcnt"].ToString()),2);
			    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabTemp1);

			    bool callaza_lf_bAllocatePrgx = false;

			    bool callaza_lf_bDataSerial = false;
			    bool callaza_lf_bDataSuperDiscount=false;
			    // Identifies this reservation, for example "(OINV)12/1045". After a successful
			    // reservation the receipt id is appended, as in "(OINV)12/1045[57]", and the
			    // result replaces %par1% in the error message template.
			    string callaza_lf_sAllocId="("+callaza_lf_sTable+")"+callaza_lf_sCisRada+"/"+callaza_lf_sCisObch;
			    // Error template for the write statements. Every failed write below throws it,
			    // followed by a line break and the database message.
			    string callaza_lf_sErrMsgX=CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_01");
                 
                // These counts feed CALLAZA_m_AllocateRecords in this order: items, P plus V rows,
                // discount rows, deposit rows. A count stays 0 when its row type is not selected.
                int callaza_lf_iTabCount=0;
                int callaza_lf_iDopTabCount=0;
                int callaza_lf_iSTLZCount=0;
                int callaza_lf_iSuperRabCount=0;
                int callaza_lf_iZaokDifCount=0;

                DataRow[] callaza_lf_oRowArray_T = null;
                DataRow[] callaza_lf_oRowArray_P = null;
                DataRow[] callaza_lf_oRowArray_Z = null;
                DataRow[] callaza_lf_oRowArray_R = null;
                DataRow[] callaza_lf_oRowArray_V = null;

                // Item rows "T" are always selected. The other types are selected only when their
                // header amount is nonzero; otherwise their arrays stay null, and the loops that
                // use them are guarded by the same amounts and counts.
                callaza_lf_oRowArray_T = callaza_lf_oTabItems.Select("TYPR='T'");
                callaza_lf_iTabCount = callaza_lf_oRowArray_T.Length;
                if (callaza_lf_dDVydaje != 0)
                {
                    callaza_lf_oRowArray_P = callaza_lf_oTabItems.Select("TYPR='P'");
                    callaza_lf_iDopTabCount = callaza_lf_oRowArray_P.Length;
                }
                if (callaza_lf_dSuperZaloha != 0)
                {
                    callaza_lf_oRowArray_Z = callaza_lf_oTabItems.Select("TYPR='Z'");
                    callaza_lf_iSTLZCount = callaza_lf_oRowArray_Z.Length;
                }
                if (callaza_lf_dSuperRabatPerc != 0 || callaza_lf_dSuperRabatVal != 0)
                {
                    callaza_lf_oRowArray_R = callaza_lf_oTabItems.Select("TYPR='R'");
                    callaza_lf_iSuperRabCount = callaza_lf_oRowArray_R.Length;
                }
                if (callaza_lf_dZaokDifVal != 0)
                {
                    callaza_lf_oRowArray_V = callaza_lf_oTabItems.Select("TYPR='V'");
                    callaza_lf_iZaokDifCount = callaza_lf_oRowArray_V.Length;
                }

                // P rows and V rows are counted together because both are written to
                // [@CALLAZA_PPRG2]. If the allocation fails, its error message is thrown before a
                // transaction is started.
                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(callaza_lf_iTabCount,
                                                    callaza_lf_iDopTabCount + callaza_lf_iZaokDifCount,
                                                    callaza_lf_iSuperRabCount, 
                                                    callaza_lf_iSTLZCount,
                                                    callaza_lf_sAllocId, out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {
                    // Header updates below are limited to the first and last register numbers.
                    // callaza_lf_sUpdReceiptXXX adds the receipt id to that pair for the
                    // line-table updates.
                    callaza_lf_sWherePokl = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    callaza_lf_sUpdReceiptXXX = " AND U_CALLAZA_OPRG=" + callaza_a_sMaxID + " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    // The verify templates receive the receipt id and the register pair.
                    // CALLAZA_m_AllocatedRecordOK uses them to check each reserved record before
                    // it is written.
                    callaza_lf_sVerifyPoprg = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);                    
                    callaza_lf_sVerifyPprgx = callaza_i_sSelectVerifyPPRGx.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_lf_sVerifyPprgx = callaza_lf_sVerifyPprgx.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    callaza_lf_sVerifyPprgx = callaza_lf_sVerifyPprgx.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);                    

                    // Adds the receipt id only after a successful reservation. Messages from the
                    // later write failures therefore name both the document and the receipt.
                    callaza_lf_sAllocId = callaza_lf_sAllocId + "[" + callaza_a_sMaxID + "]";
                    callaza_lf_sErrMsgX = callaza_lf_sErrMsgX.Replace("%par1%", callaza_lf_sAllocId);
                    
                    callaza_lf_bAllocatePrgx = true;
                }
                else
                {
                    // A failed reservation ends in the catch block with the reservation message.
                    // No transaction has been started at this point.
                    throw new Exception(callaza_i_sErrMsg);
                }
                                
                if (callaza_lf_bAllocatePrgx)
                                {
                    // Returns and credit notes get a "(-1)*" prefix in front of each signed
                    // amount, so SQL stores the negated value. For example, a sum of 120.50 is
                    // sent as (-1)*120.50 and stored as -120.50.
                    string callaza_lf_sIsCredit=(callaza_lf_sTable=="ORDN" || callaza_lf_sTable=="ORIN"?"(-1)*":"");
                    // The payment string is split on ';'. Element 0 is written as U_CALLAZA_CASH
                    // and elements 3, 4 and 5 as U_CALLAZA_PLA4 to U_CALLAZA_PLA6, while elements
                    // 0 and 1 make up the paid sum. With fewer than six elements an
                    // IndexOutOfRangeException ends in the catch block.
                    string[] callaza_lf_sArrayPlatidla = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Platidla).ToString().Split(';');
                    callaza_lf_bDataSerial=true;

                    // The amount to pay is rounded with callaza_i_iFMRoundingSum before it is
                    // compared with the paid sum. The header later stores the same rounding as
                    // U_CALLAZA_SUMC.
                    decimal callaza_lf_dSumToPaid = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu), callaza_i_iFMRoundingSum);
                    decimal callaza_lf_dPaidSum = CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]) + CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[1]);

                    // If elements 0 and 1 are both zero, an amount to pay of zero marks a fully
                    // discounted receipt that needs no payment, while a nonzero amount stops the
                    // save with message 02. Otherwise, an amount to pay above the paid sum stops
                    // it with message 05; for example, 100.00 to pay against 60.00 plus 30.00
                    // paid. Absolute values let negative credit amounts pass the same test. A
                    // stopped save only shows the message: no transaction starts, nothing is
                    // written, the caller's table stays empty and the method returns false.
                    if ((CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]) == 0) && (CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[1]) == 0))
                            {
                        if (callaza_lf_dSumToPaid == 0)
                                {
                                    callaza_lf_bDataSuperDiscount = true;
                                }
                                else
                                {
                                    callaza_lf_bDataSerial = false;
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_02");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }
                    else if (Math.Abs(callaza_lf_dSumToPaid) > Math.Abs(callaza_lf_dPaidSum))
                        {
                            callaza_lf_bDataSerial = false;
                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_05");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }

                    if (callaza_lf_bDataSerial)
                    {
                        // From here on every write belongs to one company transaction. It is
                        // committed near the end or rolled back in the catch block.
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        // Category "0" checks the reserved header row. A failed check throws and
                        // rolls back the transaction that has just started.
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"0", callaza_lf_sVerifyPoprg, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                        {
                            throw new Exception(callaza_i_sErrMsg);
                        }

                        string callaza_lf_sUpdCANC = "";
                        // Adds two more SET clauses to the header update. The text starts with a
                        // comma so it can follow U_CALLAZA_SBD directly.
                        if (callaza_a_bHESA)
                        {
                            callaza_lf_sUpdCANC = ",U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U' ";
                        }

                        string callaza_lf_sDate, callaza_lf_sTime, callaza_lf_sZone, callaza_lf_sSec;
                        // The current time is split into the SAP date, time, zone and seconds
                        // strings used by the header. The same moment also serves as the paragon
                        // date when the flag is "N".
                        DateTime callaza_lf_DT = DateTime.Now;
                        CALLAZA_p_Bussiness.m_DateTimeSap(callaza_lf_DT, out callaza_lf_sDate, out callaza_lf_sTime, out callaza_lf_sZone, out callaza_lf_sSec);                        

                        string callaza_lf_sParIsNew = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Paragon).ToString();
                        DateTime callaza_lf_DParNewDate = (DateTime)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_DatParagon);                        
                        // A paragon flag of "N" replaces the handover date with the current time.
                        // The flag itself is stored in U_CALLAZA_PAR.
                        if (callaza_lf_sParIsNew == "N")
                        {
                            callaza_lf_DParNewDate = callaza_lf_DT;
                        }

                        // Fills the pre-allocated header row. Amounts are signed through
                        // callaza_lf_sIsCredit, and the paid and to-pay amounts are rounded with
                        // callaza_i_iFMRoundingSum. With the callaza_i_bSKRD indicator set, the
                        // counter is forced to 1 instead of the document's "pocet".
                        callaza_lf_sUpdateReceiptNum =
                              "UPDATE [@CALLAZA_POPRG] SET "
                            + "U_CALLAZA_PRGN=" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ParagonID).ToString() + ","
                            + "U_CALLAZA_OINV=" + callaza_lf_sDocEntr + ","
                            + "U_CALLAZA_INVN=" + callaza_lf_sCisObch + ","
                            + "U_CALLAZA_SER=" + callaza_lf_sCisRada + ","
                            + "U_CALLAZA_CURR='" + callaza_lf_sDocCurrency + "',"
                            + "U_CALLAZA_SUM=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaBezDPH).ToString() + ","
                            + "U_CALLAZA_RAPE=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc).ToString() + ","
                            + "U_CALLAZA_RASU=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma).ToString() + ","
                            + "U_CALLAZA_RADP='" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSmer).ToString() + "',"
                            + "U_CALLAZA_ZAL=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha).ToString() + ","
                            + "U_CALLAZA_DVS=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd).ToString() + ","
                            + "U_CALLAZA_RDIF=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel).ToString() + ","
                            + "U_CALLAZA_ZAKL0=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0).ToString() + ","
                            + "U_CALLAZA_ZAKL1=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1).ToString() + ","
                            + "U_CALLAZA_ZAKL2=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2).ToString() + ","
                            + "U_CALLAZA_ZAKL3=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3).ToString() + ","
                            + "U_CALLAZA_ZAKL4=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4).ToString() + ","
                            + "U_CALLAZA_ZAKL5=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5).ToString() + ","
                            + "U_CALLAZA_VAT=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH).ToString() + ","
                            + "U_CALLAZA_VAT1=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1).ToString() + ","
                            + "U_CALLAZA_VAT2=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2).ToString() + ","
                            + "U_CALLAZA_VAT3=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3).ToString() + ","
                            + "U_CALLAZA_VAT4=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4).ToString() + ","
                            + "U_CALLAZA_VAT5=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5).ToString() + ","
                            + "U_CALLAZA_SUMV=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH).ToString() + ","
                            + "U_CALLAZA_COMP=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.HalieroveVyrovnanie).ToString() + ","
                            + "U_CALLAZA_SUMC=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
                                                                                                      callaza_a_sFormTypeEx,
                                                                                                      CALLAZA_e_HDInfo.SumaNaUhradu), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CASH=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA4=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[3]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA5=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[4]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA6=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[5]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CARD=" + callaza_lf_sIsCredit                            
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard, callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CSHK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.HotovostK) + 
                                (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK)), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_BACK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_BCKK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_DATE='" + callaza_lf_sDate
                            + "',U_CALLAZA_TIME=" + callaza_lf_sTime + callaza_lf_sZone
                            + ",U_CALLAZA_SEC=" + callaza_lf_sSec                            
                            + ",U_CALLAZA_PAR='" + callaza_lf_sParIsNew
                            + "',U_CALLAZA_DPAR='" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSqlDateTime(callaza_lf_DParNewDate)
                            + "',U_CALLAZA_USER=N'" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,callaza_a_sFormTypeEx,CALLAZA_e_HDInfo.Pokladnik).ToString().Replace("'", "''")
                            + "',U_CALLAZA_CNTR=" + (callaza_lf_bLibra ? "1" : callaza_lf_spocetPrgx) 
                            + ",U_CALLAZA_SDBA='" + callaza_lf_sTable
                            + "',U_CALLAZA_DPD=N'" + CALLAZA_p_Bussiness.CALLAZA_p_DPUZ
                            + "',U_CALLAZA_UPGR=" + CALLAZA_p_Bussiness.CALLAZA_p_UPGR
                            + ",U_CALLAZA_MOD=N'" + callaza_lf_sMode
                            + "',U_CALLAZA_JCD=N'" + callaza_lf_sPozn
                            + "',U_CALLAZA_EVID='" + (callaza_lf_bLibra && callaza_lf_sLib=="Y" ? "Y" : "N")
                            + "',U_CALLAZA_SKRD='" + (callaza_lf_bLibra ? "Y" : "N")
                            + "',U_CALLAZA_CIAST='" + (callaza_lf_bIsPartialPayment ? "Y" : "N")
                            + "',U_CALLAZA_VFM=N'" + CALLAZA_p_AddOn.CALLAZA_p_VerFM
                            + "',U_CALLAZA_SBD='N' " + callaza_lf_sUpdCANC
                            + "WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;
                        
                        // A failed header update throws with the filled template, which rolls back
                        // the transaction in the catch block.
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                        {
                            throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                        }

                        //storno
                        if (callaza_lf_sTable == "ORDN" || callaza_lf_sTable == "ORIN")
                        {
                            // If the global holds a source receipt id, the new receipt points to
                            // that source. The source receipt is marked cancelled with the current
                            // date, time and seconds and points back to the new one. The global is
                            // then cleared, so a later save does not link to the same source
                            // again.
                            if (CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG != "")
                            {
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='S',"
                                    + "U_CALLAZA_OPRS=" + CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG
                                    + " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }

                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET " +
                                  "U_CALLAZA_CANC='Y'," + //doklad je stornovany
                                  "U_CALLAZA_DTC='" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratDnesDatumInt() +
                                  "',U_CALLAZA_TIC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt() +
                                  ",U_CALLAZA_SCC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() +
                                  ",U_CALLAZA_OPRS=" + callaza_a_sMaxID +//ID dokladu, ktory storno
                                  " WHERE U_CALLAZA_OPRG=" + CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }

                                // Cleared only after both updates have succeeded. A failure before
                                // this keeps the id for another attempt after the rollback.
                                CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";
                            }
                            else
                            {
                                // Without a source id, the new receipt points to itself; for
                                // example, receipt 57 gets U_CALLAZA_OPRS = 57.
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='S',"
                                    + "U_CALLAZA_OPRS=" + callaza_a_sMaxID
                                    + " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                            }
                        }

                        //Polozky dokladu
                        if (callaza_lf_iTabCount > 0)
                        {
                            // Row numbers start at 0 for each target table and are written as
                            // U_CALLAZA_PRRN.
                            int callaza_lf_iRadPol = 0;

                            // The document label is appended to item descriptions only when the
                            // callaza_i_bSKRD indicator is set and U_CALLAZA_SKRE is "Y". Down
                            // payments also get their percentage, e.g. " INV 1045 (30.00%)".
                            string callaza_lf_sPozL="";
                            if (callaza_lf_bLibra && callaza_lf_sLib=="Y")
                            {
                                callaza_lf_sPozL=" "+CALLAZA_sDoklad;
                                if (callaza_lf_sTable=="ODPI")
                                {
                                    callaza_lf_sPozL=callaza_lf_sPozL+" ("+callaza_lf_sDPCnt+"%)";
                                }
                            }

                            // Rows are written in the order the Select returned them.
                            foreach (DataRow callaza_eo_Row in callaza_lf_oRowArray_T)
                            {
                                // If CALLAZA_p_AllocateM is false, each row fills a reserved
                                // record: category "1" checks it and returns its id, and an UPDATE
                                // writes the values into that record. If it is true, a new row is
                                // inserted instead.
                                if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"1", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_i_sErrMsg);
                                    }

                                    callaza_lf_sUpdateReceiptNum =
                                    "UPDATE [@CALLAZA_PPRG1] SET "
                                    + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                    + "U_CALLAZA_DSCR=N'" + (callaza_eo_Row["U_CALLAZA_DSCR"].ToString()+callaza_lf_sPozL).Replace("'","''").Replace(";",":") + "',"
                                    + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                    + "U_CALLAZA_UPR=" + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                    + "U_CALLAZA_UPRV=" + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                    + "U_CALLAZA_VATT=" + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                    + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                    + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                    + "U_CALLAZA_KDPH=N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                    + "U_CALLAZA_UCET=N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                    + "WHERE U_CALLAZA_PRG1=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                }
                else
                {
                                    // The new id is the table's current maximum plus one, computed
                                    // under TABLOCKX. Code and Name get the same id padded to
                                    // eight digits; for example, a maximum of 41 gives 42 and
                                    // "00000042". An empty table starts at 1 through ISNULL.
                                    callaza_lf_sUpdateReceiptNum =
                                    "INSERT INTO [@CALLAZA_PPRG1]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG1,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                    + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8),"
                                    + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8),"
                                    + "ISNULL(MAX(U_CALLAZA_PRG1),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                    + callaza_lf_iRadPol.ToString() + ",N'"
                                    + (callaza_eo_Row["U_CALLAZA_DSCR"].ToString() + callaza_lf_sPozL).Replace("'", "''").Replace(";", ":") + "',"
                                    + callaza_lf_sIsCredit +  callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                    + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                    + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                    + "N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                    + "N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                    + "FROM [@CALLAZA_PPRG1]";
                                }

                                // The counter moves on before the statement runs. Any failure
                                // throws, so the written rows are numbered 0, 1, 2 without gaps.
                                callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                                }
                            }
                        }

                        // Extra-expense and rounding rows share [@CALLAZA_PPRG2]. Each part runs
                        // only when its own count is nonzero.
                        if (callaza_lf_dDVydaje != 0 || callaza_lf_dZaokDifVal!=0)
                        {
                            if ((callaza_lf_iDopTabCount + callaza_lf_iZaokDifCount) > 0)
                            {
                                // P rows and V rows share this counter, so rounding rows continue
                                // after the extra-expense rows in [@CALLAZA_PPRG2]. For example, P
                                // rows 0 and 1 are followed by V row 2.
                                int callaza_lf_iRadPol = 0;


                                if (callaza_lf_iDopTabCount > 0)
                                {
                                    foreach (DataRow callaza_eo_RowP in callaza_lf_oRowArray_P)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                        {
                                            // P and V rows both use category "2", which matches
                                            // their shared reservation count.
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"2", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                            {
                                                throw new Exception(callaza_i_sErrMsg);
                                            }

                                            callaza_lf_sUpdateReceiptNum =
                                            "UPDATE [@CALLAZA_PPRG2] SET "
                                            + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                            + "U_CALLAZA_DSCR=N'" + callaza_eo_RowP["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_QNTY"].ToString() + ","
                                            + "U_CALLAZA_UPR=" + callaza_eo_RowP["U_CALLAZA_UPR"].ToString() + ","
                                            + "U_CALLAZA_UPRV=" + callaza_eo_RowP["U_CALLAZA_UPRV"].ToString() + ","
                                            + "U_CALLAZA_VATT=" + callaza_eo_RowP["U_CALLAZA_VATT"].ToString() + ","
                                            + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SS"].ToString() + ","
                                            + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SSV"].ToString() + ","

                                            + "U_CALLAZA_KDPH=N'" + callaza_eo_RowP["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "U_CALLAZA_UCET=N'" + callaza_eo_RowP["U_CALLAZA_UCET"].ToString() + "' "
                                            + "WHERE U_CALLAZA_PRG2=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                        }
                                        else
                                        {
                                            callaza_lf_sUpdateReceiptNum =
                                            "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                            + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                            + callaza_lf_iRadPol.ToString() + ",N'"
                                            + callaza_eo_RowP["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + callaza_lf_sIsCredit +  callaza_eo_RowP["U_CALLAZA_QNTY"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_UPR"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_UPRV"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_VATT"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SS"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SSV"].ToString() + ","

                                            + "N'" + callaza_eo_RowP["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "N'" + callaza_eo_RowP["U_CALLAZA_UCET"].ToString() + "' "
                                            + "FROM [@CALLAZA_PPRG2]";
                                        }

                                        // Counting continues across the P and V loops instead of
                                        // restarting.
                                        callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                        }
                                    }
                                }

                                // Rounding rows start numbering where the extra-expense rows
                                // stopped.
                                if (callaza_lf_iZaokDifCount > 0)
                                {                                  

                                    foreach (DataRow callaza_eo_RowV in callaza_lf_oRowArray_V)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                        {
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"2", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                            {
                                                throw new Exception(callaza_i_sErrMsg);
                                            }

                                            callaza_lf_sUpdateReceiptNum =
                                            "UPDATE [@CALLAZA_PPRG2] SET "
                                            + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                            + "U_CALLAZA_DSCR=N'" + callaza_eo_RowV["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_QNTY"].ToString() + ","
                                            + "U_CALLAZA_UPR=" + callaza_eo_RowV["U_CALLAZA_UPR"].ToString() + ","
                                            + "U_CALLAZA_UPRV=" + callaza_eo_RowV["U_CALLAZA_UPRV"].ToString() + ","
                                            + "U_CALLAZA_VATT=" + callaza_eo_RowV["U_CALLAZA_VATT"].ToString() + ","
                                            + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SS"].ToString() + ","
                                            + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SSV"].ToString() + ","

                                            + "U_CALLAZA_KDPH=N'" + callaza_eo_RowV["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "U_CALLAZA_UCET=N'" + callaza_eo_RowV["U_CALLAZA_UCET"].ToString() + "' "
                                            + "WHERE U_CALLAZA_PRG2=" + callaza_lf_sRecordID + callaza_lf_sUpdReceiptXXX;
                                        }
                                        else
                                        {
                                            callaza_lf_sUpdateReceiptNum =
                                            "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                            + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                            + callaza_lf_iRadPol.ToString() + ",N'"
                                            + callaza_eo_RowV["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_QNTY"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_UPR"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_UPRV"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_VATT"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SS"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SSV"].ToString() + ","

                                            + "N'" + callaza_eo_RowV["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "N'" + callaza_eo_RowV["U_CALLAZA_UCET"].ToString() + "' "
                                            + "FROM [@CALLAZA_PPRG2]";
                                        }

                                        callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                        }
                                    }

                                }

                            }
                        }

                        // Deposit rows go to [@CALLAZA_PPRG4], with their own counter starting at
                        // 0.
                        if (callaza_lf_dSuperZaloha != 0)
                        {
                            if (callaza_lf_iSTLZCount > 0)
                            {
                                int callaza_lf_iRadPol = 0;                                

                                foreach (DataRow callaza_eo_RowZ in callaza_lf_oRowArray_Z)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                    {
                                        // Deposit rows are verified under category "4" and
                                        // discount rows under category "3". These match
                                        // [@CALLAZA_PPRG4] and [@CALLAZA_PPRG3].
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"4", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_i_sErrMsg);
                                        }

                                        callaza_lf_sUpdateReceiptNum =
                                        "UPDATE [@CALLAZA_PPRG4] SET "
                                        + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                        + "U_CALLAZA_DSCR=N'" + callaza_eo_RowZ["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_QNTY"].ToString() + ","
                                        + "U_CALLAZA_UPR=" + callaza_eo_RowZ["U_CALLAZA_UPR"].ToString() + ","
                                        + "U_CALLAZA_UPRV=" + callaza_eo_RowZ["U_CALLAZA_UPRV"].ToString() + ","
                                        + "U_CALLAZA_VATT=" + callaza_eo_RowZ["U_CALLAZA_VATT"].ToString() + ","
                                        + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SS"].ToString() + ","
                                        + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SSV"].ToString() + ","

                                        + "U_CALLAZA_KDPH=N'" + callaza_eo_RowZ["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "U_CALLAZA_UCET=N'" + callaza_eo_RowZ["U_CALLAZA_UCET"].ToString() + "' "
                                        + "WHERE U_CALLAZA_PRG4=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                    }
                                    else
                                    {
                                        callaza_lf_sUpdateReceiptNum =
                                        "INSERT INTO [@CALLAZA_PPRG4]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG4,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                        + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8),"
                                        + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8),"
                                        + "ISNULL(MAX(U_CALLAZA_PRG4),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                        + callaza_lf_iRadPol.ToString() + ",N'"
                                        + callaza_eo_RowZ["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_QNTY"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_UPR"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_UPRV"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_VATT"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SS"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SSV"].ToString() + ","

                                        + "N'" + callaza_eo_RowZ["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "N'" + callaza_eo_RowZ["U_CALLAZA_UCET"].ToString() + "' "
                                        + "FROM [@CALLAZA_PPRG4]";
                                    }

                                    callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                                    }
                                }
                            }
                        }

                        // Discount rows go to [@CALLAZA_PPRG3], with their own counter starting at
                        // 0.
                        if (callaza_lf_dSuperRabatPerc != 0 || callaza_lf_dSuperRabatVal!=0)
                        {
                            if (callaza_lf_iSuperRabCount > 0)
                            {
                                int callaza_lf_iRadPol = 0;

                                foreach (DataRow callaza_eo_Row in callaza_lf_oRowArray_R)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"3", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_i_sErrMsg);
                                        }

                                        callaza_lf_sUpdateReceiptNum =
                                        "UPDATE [@CALLAZA_PPRG3] SET "
                                        + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                        + "U_CALLAZA_DSCR=N'" + callaza_eo_Row["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                        + "U_CALLAZA_UPR=" + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                        + "U_CALLAZA_UPRV=" + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                        + "U_CALLAZA_VATT=" + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                        + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                        + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                        + "U_CALLAZA_KDPH=N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "U_CALLAZA_UCET=N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                        + "WHERE U_CALLAZA_PRG3=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                    }
                                    else
                                    {
                                        callaza_lf_sUpdateReceiptNum =
                                        "INSERT INTO [@CALLAZA_PPRG3]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG3,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                        + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8),"
                                        + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8),"
                                        + "ISNULL(MAX(U_CALLAZA_PRG3),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                        + callaza_lf_iRadPol.ToString() + ",N'"
                                        + callaza_eo_Row["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                        + "N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                        + "FROM [@CALLAZA_PPRG3]";
                        }
                                    callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                    }
                    }
                }
            }

						// Reads the serial and batch lines of the document by object code and
						// DocEntry. Each row carries a line number "ln" and the values "co", "nr"
						// and "qy".
						callaza_lf_sChckPaym = callaza_i_sSelectSercisSarze.Replace("callaza_parameter1",callaza_lf_sObjCode);
						callaza_lf_sChckPaym = callaza_lf_sChckPaym.Replace("callaza_parameter2",callaza_lf_sDocEntr);
						DataTable callaza_lf_oTabSercisSarze=CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sChckPaym);

                        if (callaza_lf_oTabSercisSarze.Rows.Count > 0)
						{
							        // When serial rows exist, a second query on the line table
							        // returns LineNum values. Each serial row's line number is
							        // then lowered by how many of those values are below it; for
							        // example, ln 5 with LineNum 1 and 3 in that result becomes 3.
							        callaza_lf_sChckPaym = callaza_i_sSelectSercisSarzeNul.Replace("callaza_parameter1",callaza_lf_sTableLine);
							        callaza_lf_sChckPaym = callaza_lf_sChckPaym.Replace("callaza_parameter2",callaza_lf_sDocEntr);
							        DataTable callaza_lf_oTabSercisSarzeNul=CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sChckPaym);
							        // A null or empty result skips the renumbering, so the line
							        // numbers stay as they were read.
							        if (callaza_lf_oTabSercisSarzeNul != null && callaza_lf_oTabSercisSarzeNul.Rows.Count > 0)
							        {
									        DataRow[] callaza_lf_oRowArrayTemp;
									        foreach (DataRow rw in callaza_lf_oTabSercisSarze.Rows )
									        {
											        callaza_lf_oRowArrayTemp = callaza_lf_oTabSercisSarzeNul.Select("LineNum<"+rw["ln"].ToString());
											        if (callaza_lf_oRowArrayTemp.Length!=0){rw["ln"]=base.CALLAZA_m_ParseInt(rw["ln"].ToString())-callaza_lf_oRowArrayTemp.Length;}
									        }
							        }
							        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabSercisSarzeNul);
							
							        // Builds one text block per line number from consecutive rows,
							        // adding one "co|nr|qy" line ending in \r\n per row. The
							        // grouping relies on rows arriving ordered by line number; a
							        // number that comes back after a different one would be added
							        // a second time, and Hashtable.Add would throw
							        // ArgumentException into the catch block.
							        string callaza_lf_sLineNum = callaza_lf_oTabSercisSarze.Rows[0]["ln"].ToString();
							        callaza_lf_sChckPaym = "";
							
							        foreach (DataRow callaza_eo_Row in callaza_lf_oTabSercisSarze.Rows )
							        {
									        if (callaza_eo_Row["ln"].ToString()==callaza_lf_sLineNum)
									        {
											        callaza_lf_sChckPaym=callaza_lf_sChckPaym+callaza_eo_Row["co"].ToString()+"|"+callaza_eo_Row["nr"].ToString()+"|"+callaza_eo_Row["qy"].ToString()+"\r\n";
									        }
									        else
									        {
											        callaza_lf_sLineNum=callaza_lf_sLineNum.PadLeft(3,'0');
											        callaza_a_htSercisSarze.Add(callaza_lf_sLineNum,callaza_lf_sChckPaym);
											        callaza_lf_sLineNum = callaza_eo_Row["ln"].ToString();
											        callaza_lf_sChckPaym=callaza_eo_Row["co"].ToString()+"|"+callaza_eo_Row["nr"].ToString()+"|"+callaza_eo_Row["qy"].ToString()+"\r\n";
									        }
							        }
							        // The last group is added after the loop, because inside the
							        // loop a group is only added when the next line number begins.
							        callaza_lf_sLineNum=callaza_lf_sLineNum.PadLeft(3,'0');
							        callaza_a_htSercisSarze.Add(callaza_lf_sLineNum,callaza_lf_sChckPaym);
						        }
						        // Released after both serial and batch queries are done. The
						        // resulting table in the caller holds only text.
						        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabSercisSarze);
                    }
                }

                // Both flags are true whenever a transaction was started. A save stopped by the
                // payment checks skips all settlement below.
                if (callaza_lf_bAllocatePrgx & callaza_lf_bDataSerial)
                {

                    // Set when a payment was requested or created for the document. It stays false
                    // with callaza_a_bHESA, and also for forms "60090" and ICT "133", which only
                    // look up an existing payment.
                    bool callaza_lf_bPlatba = false;
                    if (!callaza_a_bHESA){
                        // Deliveries and returns create their payment through one of two methods,
                        // chosen by callaza_i_bSaveParagonDOD. Both return the payment number and
                        // a table of totals.
                        if (callaza_lf_sTable == "ODLN" || callaza_lf_sTable == "ORDN")
                        {
                            callaza_lf_bPlatba = true;
                            if (!callaza_lf_bDataSuperDiscount)
                            {
                                Hashtable callaza_lf_oInvoicesPrices;
                                callaza_lf_sDocPaym = callaza_i_bSaveParagonDOD ? CALLAZA_m_ZauctujPlatbuDodavkyDP(callaza_a_sFormTypeEx, callaza_lf_sDocEntr, callaza_a_sMaxID, callaza_lf_sTable, out callaza_lf_oInvoicesPrices) : CALLAZA_m_ZauctujPlatbuDodavkyUZ(callaza_a_sFormTypeEx, callaza_lf_sDocEntr, callaza_a_sMaxID, callaza_lf_sTable, out callaza_lf_oInvoicesPrices);

                                // A created payment overwrites the header totals written earlier
                                // with the returned values, keyed SUMV, ZAKL0 to ZAKL5 and VAT to
                                // VAT5, and stores the payment number in U_CALLAZA_RCTN.
                                if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym))
                                {
                                    callaza_lf_sUpdateReceiptNum =
                                     "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + callaza_lf_sDocPaym +
                                        ",U_CALLAZA_SUMV=" + callaza_lf_oInvoicesPrices["SUMV"].ToString() +
                                        ",U_CALLAZA_ZAKL0=" + callaza_lf_oInvoicesPrices["ZAKL0"].ToString() +
                                        ",U_CALLAZA_ZAKL1=" + callaza_lf_oInvoicesPrices["ZAKL1"].ToString() +
                                        ",U_CALLAZA_ZAKL2=" + callaza_lf_oInvoicesPrices["ZAKL2"].ToString() +
                                        ",U_CALLAZA_ZAKL3=" + callaza_lf_oInvoicesPrices["ZAKL3"].ToString() +
                                        ",U_CALLAZA_ZAKL4=" + callaza_lf_oInvoicesPrices["ZAKL4"].ToString() +
                                        ",U_CALLAZA_ZAKL5=" + callaza_lf_oInvoicesPrices["ZAKL5"].ToString() +
                                        ",U_CALLAZA_VAT=" + callaza_lf_oInvoicesPrices["VAT"].ToString() +
                                        ",U_CALLAZA_VAT1=" + callaza_lf_oInvoicesPrices["VAT1"].ToString() +
                                        ",U_CALLAZA_VAT2=" + callaza_lf_oInvoicesPrices["VAT2"].ToString() +
                                        ",U_CALLAZA_VAT3=" + callaza_lf_oInvoicesPrices["VAT3"].ToString() +
                                        ",U_CALLAZA_VAT4=" + callaza_lf_oInvoicesPrices["VAT4"].ToString() +
                                        ", U_CALLAZA_VAT5=" + callaza_lf_oInvoicesPrices["VAT5"].ToString() + 
                                        " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                    }
                                }
                            }
                            else
                            {
                                // A fully discounted delivery or return has no payment. The header
                                // therefore gets a NULL payment link and every total set to 0.
                                callaza_lf_sUpdateReceiptNum =
                                    "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=NULL" + 
                                    ",U_CALLAZA_SUMV=0" +
                                    ",U_CALLAZA_ZAKL0=0" +
                                    ",U_CALLAZA_ZAKL1=0" +
                                    ",U_CALLAZA_ZAKL2=0" +
                                    ",U_CALLAZA_ZAKL3=0" +
                                    ",U_CALLAZA_ZAKL4=0" +
                                    ",U_CALLAZA_ZAKL5=0" +
                                    ",U_CALLAZA_VAT=0" +
                                    ",U_CALLAZA_VAT1=0" +
                                    ",U_CALLAZA_VAT2=0" +
                                    ",U_CALLAZA_VAT3=0" +
                                    ",U_CALLAZA_VAT4=0" +
                                    ",U_CALLAZA_VAT5=0" +
                                    " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                            }
                    }
                        else if (callaza_i_bHDzExistDokl)
                        { 
                            callaza_lf_bPlatba = true;
                            if (callaza_lf_dInvoicesSumInPartialPayment != 0)
                            {
                                callaza_i_aDocumentItems.SetValue(callaza_lf_dInvoicesSumInPartialPayment.ToString(), 6);
                            }
                            if (!callaza_lf_bDataSuperDiscount)
                            {
                                callaza_lf_sDocPaym = CALLAZA_m_VytvorDosluPlatbu(callaza_a_sFormTypeEx, callaza_lf_sTable);
                        }
                    }
                        else
                        {
                            if (callaza_a_sFormTypeEx == "60090" || (callaza_a_sFormTypeEx == "133" && callaza_a_sIsICT == "Y"))
                        {
                                // Forms "60090" and ICT "133" create no payment. The payment
                                // already linked to the invoice is looked up in RCT2 by object
                                // type and DocEntry, together with the invoice address.
                                callaza_lf_sUpdateReceiptNum = "SELECT T2.DocNum AS dn,T1.Address AS ad FROM RCT2 T2 INNER JOIN OINV T1 ON T1.DocEntry=T2.DocEntry WHERE T2.InvType='" + callaza_lf_sObjCode +
                                    "' AND T2.DocEntry=" + callaza_lf_sDocEntr;
                                DataTable callaza_eo_Table = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sUpdateReceiptNum);
                                if (callaza_eo_Table.Rows.Count > 0)
                                {
                                    //cislo dochadzajucej platby
                                    callaza_lf_sDocPaym = callaza_eo_Table.Rows[0]["dn"].ToString();
                                    if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym))
                                    {
                                        // Loads the payment through the DI API. When it is found,
                                        // its remarks become the object code and DocEntry, for
                                        // example "13/2231". Its address becomes the payment
                                        // address prefix plus the first register number, followed
                                        // by a carriage return and the invoice address when that
                                        // is not empty.
                                        callaza_lf_oPay = (Payments)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oIncomingPayments);
                                        if (callaza_lf_oPay.GetByKey(base.CALLAZA_m_ParseInt(callaza_lf_sDocPaym)))
                                        {
                                            string callaza_lf_sAdresa = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                                            if (callaza_eo_Table.Rows[0]["ad"].ToString() != "")
                                            {
                                                callaza_lf_sAdresa = callaza_lf_sAdresa + "\r" + callaza_eo_Table.Rows[0]["ad"].ToString();
                                            }
                                            // Keeps the first 254 characters of the address.
                                            if (callaza_lf_sAdresa.Length > 254) { callaza_lf_sAdresa = callaza_lf_sAdresa.Substring(0, 254); }

                                            callaza_lf_oPay.Remarks = callaza_lf_sObjCode + "/" + callaza_lf_sDocEntr;
                                            callaza_lf_oPay.Address = callaza_lf_sAdresa;                                            
                                            // The changed payment is saved only after the
                                            // transaction commits.
                                            callaza_lf_bExists = true;
                                        }
                                    }                    
                                }
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_eo_Table);
                            }
                            else
                            {
                                // Reloads the header row and passes its values to the payment step
                                // as callaza_i_aDocumentItems. The order is Tab, DocEntry,
                                // ObjType, CardCode, CardName, DocCur, DocTotal, Address, so
                                // element 6 is DocTotal. The DocEntry was found earlier, so
                                // Rows[0] exists unless the row disappeared in the meantime.
                                callaza_i_aDocumentItems = null;
                                callaza_lf_sUpdateReceiptNum = "SELECT '" + callaza_lf_sTable + "' AS Tab,DocEntry,ObjType,CardCode,CardName,DocCur,DocTotal,Address FROM " + callaza_lf_sTable + " WHERE DocEntry=" + callaza_lf_sDocEntr;
                                DataTable callaza_lf_oTabToPay = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sUpdateReceiptNum);
                                DataRow callaza_lf_oRowToPay = callaza_lf_oTabToPay.Rows[0];
                                callaza_i_aDocumentItems = callaza_lf_oRowToPay.ItemArray;
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabToPay);

                                if (callaza_lf_dInvoicesSumInPartialPayment != 0)
                                {
                                    // For a partial sale, the partial sum replaces DocTotal as
                                    // text, so the payment covers only that sum.
                                    callaza_i_aDocumentItems.SetValue(callaza_lf_dInvoicesSumInPartialPayment.ToString(), 6);
                            }

                                callaza_lf_bPlatba = true;

                                if (!callaza_lf_bDataSuperDiscount)
                                {
                                    callaza_lf_sDocPaym = CALLAZA_m_VytvorDosluPlatbu(callaza_a_sFormTypeEx, callaza_lf_sTable);
                                }
                            }
                        }
                    }

                        // There is no payment number and the receipt is not fully discounted. When
                        // a payment was requested, the reserved receipt is deleted and the
                        // exception leads to the rollback in the catch block.
                        if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) && !callaza_lf_bDataSuperDiscount)
                        {
                            if (callaza_lf_bPlatba)
                            {
                            if (!callaza_a_bHESA)
                            {
                                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DeleteParagon(Int32.Parse(callaza_a_sMaxID));

                                throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                            }
                            }
                            else
                            {
                                // Reached with callaza_a_bHESA, or for forms "60090" and ICT "133"
                                // when no payment was found. The receipt is kept and an error link
                                // is written; an open transaction is committed with message 04,
                                // and the method returns true.
                                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                {
                                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);

                                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_04");
                                    CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                    callaza_lf_bCommit = true;
                                }
                                else
                                {
                                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_04");
                                    CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                    callaza_lf_bCommit = true;
                                }
                            }
                        }
                        else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) | callaza_lf_bDataSuperDiscount)
                        {
                            if (!callaza_a_bHESA)
                            {
                                // An empty payment number, which means the fully discounted case,
                                // is written as NULL.
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + (callaza_lf_sDocPaym == "" ? "NULL" : callaza_lf_sDocPaym) +
                                               " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                                // Checks the CALLAZA_sTabulka field set by the table switch at the
                                // start, so only down payment documents reach the creation below.
                                if (CALLAZA_sTabulka == "ODPI")
                                {
                                    // A down payment is created only for non-CZK receipts that are
                                    // either not partial or whose partial payment is completed,
                                    // and only when U_CALLAZA_PZF is "Y".
                                    if (CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku != "CZK")
                                    {
                                        if (!callaza_lf_bIsPartialPayment || (callaza_lf_bIsPartialPayment && callaza_lf_bCompletedPartialPayment))
                                        {                                              
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PZF"].ToString() == "Y")
                                            {                                                
                                                CALLAZA_m_CreateDownPayment(callaza_lf_sDocEntr);
                                            }
                                        }
                                    }
                                }
                            }
                            
                            // Commits the receipt and its rows. If no transaction is open, nothing
                            // is committed and the flag stays false, but the document update and
                            // the delivery checks below still run.
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);                           
                                if (callaza_lf_bExists)
                                {
                                    // The payment loaded through RCT2 is saved after the commit,
                                    // so it is not part of the transaction.
                                    callaza_lf_oPay.Update();
                                }                    
                    
                                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_03");
                                CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                callaza_lf_bCommit = true;
                            }

                            // Only settings that are set are sent: the indicator unless it is
                            // empty, and the transport code unless it is empty or "0", parsed to
                            // an int. An empty table skips the document update.
                            Hashtable callaza_lf_oValues = new Hashtable();
                            if (callaza_lf_sTPBUPF != "")
                            {
                                callaza_lf_oValues.Add("Indicator", callaza_lf_sTPBUPF);
                            }
                            if (callaza_lf_sdex != "" && callaza_lf_sdex!="0")
                            {
                                callaza_lf_oValues.Add("TransportationCode", base.CALLAZA_m_ParseInt(callaza_lf_sdex));
                            }

                            if (callaza_lf_oValues.Count > 0)
                            {
                                CALLAZA_m_UpdateDoc(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_lf_oValues);                    
                            }

                            // Deliveries and returns are loaded by DocEntry through the DI object.
                            // An exception sets the type to 1 and picks the longer message that
                            // names the object, while a false result picks the shorter one. In
                            // both cases only a message is shown, and the return value stays as
                            // already set.
                            if (callaza_lf_sTable == "ODLN" || callaza_lf_sTable == "ORDN")
                            {
                                int callaza_lf_iTypeDoc = 0;
                                bool callaza_lf_bGet = false;
                                if (callaza_lf_sTable == "ODLN")
                                {
                                    try
                                    {
                                        callaza_lf_bGet = ((Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes)).GetByKey(Int32.Parse(callaza_lf_sDocEntr));
                                    }
                                    catch (Exception)
                                    {
                                        callaza_lf_iTypeDoc = 1;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        callaza_lf_bGet = ((Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oReturns)).GetByKey(Int32.Parse(callaza_lf_sDocEntr));
                                    }
                                    catch (Exception)
                                    {
                                        callaza_lf_iTypeDoc = 1;
                                    }
                                }

                                if (callaza_lf_bGet == false || callaza_lf_iTypeDoc != 0)
                                {
                                    if (callaza_lf_sTable == "ODLN")
                                    {
                                        if (callaza_lf_iTypeDoc == 1)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemáte oprávnenie na objekt Dodávka (oDeliveryNotes).\r\nZatvorenie dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Zatvorenie dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                    }
                                    else
                                    {
                                        if (callaza_lf_iTypeDoc == 1)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemáte oprávnenie na objekt Vrátené dodávky (oReturns).\r\nZatvorenie vrátenej dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Zatvorenie vrátenej dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                    }
                                }
                            }

                            // For example "ODLN;2231". This value is set only on the settlement
                            // path.
                            callaza_a_sDocID = callaza_lf_sTable + ";" + callaza_lf_sDocEntr;
                        }

                    // With callaza_a_bHESA false and no payment requested, only forms "60090" and
                    // ICT "133" without a payment reach this point, after the receipt has already
                    // been kept with an error link. The message adds the last error text.
                    if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) && !callaza_lf_bDataSuperDiscount && !callaza_a_bHESA && !callaza_lf_bPlatba)
                    {                        
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "SaveParagon ::" + callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                
            }
            catch (Exception ex)
            {
                // An exception from any step, including a failed write, first rolls back the open
                // transaction and then shows the message.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "SaveParagon ::" + ex.Message, 1, "", "", "");
                // An error link needs both a receipt id and a DocEntry. Failures before the
                // reservation therefore leave no link.
                if (callaza_a_sMaxID != "" && callaza_lf_sDocEntr != "")
                {
                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);
                }
            }
            finally
            {
                // The items table is released whether the save succeeded, was stopped or failed.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabItems);
            }

            // False also covers a save stopped by the payment checks, where only a message was
            // shown.
            return callaza_lf_bCommit;
        }
    }
}
