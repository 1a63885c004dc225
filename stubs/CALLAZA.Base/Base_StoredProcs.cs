// Replacement of the maker's framework (CALLAZA.Base): runs a stored procedure (EXEC name 'p1', ...) through the data API and returns the host's error (no procedure exists).
using System;
using System.Collections;
using System.Data;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;

namespace CALLAZA.Base.StoredProcs
{
    using Company = SAPbobsCOM.Company;
    using DataTable = System.Data.DataTable;

    /// <summary>Result of a procedure. IsError: the call failed (ResultTable null, ErrorMsg = the host's error text).</summary>
    public class CALLAZA_ResultSP
    {
        public CALLAZA_ResultSP() { CALLAZA_p_ErrorMsg = ""; CALLAZA_p_ErrorDescription = ""; }
        public CALLAZA_ResultSP(bool isError, string errorMsg, string errorDescription, DataTable resultTable)
        { CALLAZA_p_IsError = isError; CALLAZA_p_ErrorMsg = errorMsg; CALLAZA_p_ErrorDescription = errorDescription; CALLAZA_p_ResultTable = resultTable; }
        public string CALLAZA_p_ErrorDescription { get; set; }
        public string CALLAZA_p_ErrorMsg { get; set; }
        public bool CALLAZA_p_IsError { get; set; }
        public DataTable CALLAZA_p_ResultTable { get; set; }
    }

    public class CALLAZA_StoredProc
    {
        readonly Company callaza_i_Company;

        public CALLAZA_StoredProc(CALLAZA_AddOn addOn, Company sboCompany) { callaza_i_Company = sboCompany; }

        /// <summary>EXEC text: strings quoted ('' doubled), integers as they are, other numbers invariant, null as NULL.</summary>
        public static string CALLAZA_m_BuildExec(string sProcedureName, ArrayList al)
        {
            string s = "EXEC " + sProcedureName;
            for (int i = 0; al != null && i < al.Count; i++)
            {
                object o = al[i];
                string v;
                if (o == null || o is DBNull) v = "NULL";
                else if (o is int || o is long || o is short) v = o.ToString();
                else if (o is decimal || o is double || o is float) v = ((IFormattable)o).ToString(null, CALLAZA_DI.Inv);
                else v = "'" + o.ToString().Replace("'", "''") + "'";
                s += (i == 0 ? " " : ", ") + v;
            }
            return s;
        }

        /// <summary>Runs the procedure inside a DI transaction (joins an open one).</summary>
        public CALLAZA_ResultSP CALLAZA_m_RunSP(string sProcedureName, ArrayList al) { return CALLAZA_m_RunSP(sProcedureName, al, true); }

        // The add-on's procedures are not shipped: the data API answers EXEC with the host's error, which is returned.
        public CALLAZA_ResultSP CALLAZA_m_RunSP(string sProcedureName, ArrayList al, bool bTransaction)
        {
            bool own = bTransaction && !callaza_i_Company.InTransaction;
            string msg = "";
            try
            {
                if (own) callaza_i_Company.StartTransaction();
                CALLAZA_DI.Query(callaza_i_Company, CALLAZA_m_BuildExec(sProcedureName, al));
            }
            catch (Exception ex) { msg = ex.Message; }
            if (own && callaza_i_Company.InTransaction) callaza_i_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
            return new CALLAZA_ResultSP(true, msg, sProcedureName + ": " + msg, null);   // no argument values (passwords)
        }
    }
}
