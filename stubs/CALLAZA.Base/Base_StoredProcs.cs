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

namespace CALLAZA.Base.StoredProcs
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_ResultSP
    {
        public string CALLAZA_p_ErrorDescription { get; set; }
        public string CALLAZA_p_ErrorMsg { get; set; }
        public bool CALLAZA_p_IsError { get; set; }
        public DataTable CALLAZA_p_ResultTable { get; set; }
    }

    public class CALLAZA_StoredProc
    {
        public CALLAZA_StoredProc(CALLAZA_AddOn addOn, Company sboCompany) { throw new System.NotImplementedException(); }
        public CALLAZA_ResultSP CALLAZA_m_RunSP(string sProcedureName, ArrayList al) { throw new System.NotImplementedException(); }
    }
}
