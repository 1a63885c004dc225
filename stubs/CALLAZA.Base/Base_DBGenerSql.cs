// Replacement of the maker's framework (CALLAZA.Base): skeleton of the members the add-on uses.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.BaseForm;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.CodeListSql;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.DBGenerSql;
using CALLAZA.Base.Form;
using CALLAZA.Base.Hash;
using CALLAZA.Base.Item;
using CALLAZA.Base.Menu;
using CALLAZA.Base.ProgressBar;
using CALLAZA.Base.Record;
using CALLAZA.Base.StoredProcs;
using CALLAZA.Base.UdfProcessor;

namespace CALLAZA.Base.DBGenerSql
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public static class CALLAZA_DBEXEC
    {
        public static void CALLAZA_m_ExecBatch(CALLAZA_AddOn addOn, CALLAZA_Form p1, out string sChyba) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_DBGenerSQL
    {
        public CALLAZA_DBGenerSQL(CALLAZA_AddOn clsAddOn, Company sboCompany, ref string sLogFile, ArrayList alVersions) { throw new System.NotImplementedException(); }
        public int CALLAZA_p_ProcessMessageWidth { get; set; }
        public bool CALLAZA_p_Storno { get; set; }
        public bool CALLAZA_m_DBGenerCompany(DataSet dsCompanyDataSet, int iMaxCounter, ref int iIncrementCount) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_DBGenerObjects(DataSet dsObjectsDataSet, int iMaxCounter, ref int iIncrementCount) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_DBGenerStoredProcedures(DataSet dsStoredProceduresDataSet, int iMaxCounter, ref int iIncrementCount, out string sMessage) { throw new System.NotImplementedException(); }
        public event callaza_InsertingEventHandler callaza_Inserting;
    }
}
