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

namespace CALLAZA.Base.DataSupply
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_DataSupplyColumn
    {
        public string CALLAZA_p_Value { get; set; }
    }

    public class CALLAZA_DataSupplyColumns
    {
        public CALLAZA_DataSupplyColumn this[string name] { get { throw new System.NotImplementedException(); } }
        public CALLAZA_DataSupplyColumn this[int index] { get { throw new System.NotImplementedException(); } }
    }

    public class CALLAZA_DataSupplyRow
    {
        public CALLAZA_DataSupplyColumns CALLAZA_p_Columns { get; set; }
    }

    public class CALLAZA_DataSupplyRows
    {
        public int Count { get; set; }
        public CALLAZA_DataSupplyRow this[int index] { get { throw new System.NotImplementedException(); } }
    }

    public class CALLAZA_DataSupply
    {
        public CALLAZA_DataSupply(Company sboCompany, string sSelect) { throw new System.NotImplementedException(); }
        public CALLAZA_DataSupplyRows CALLAZA_p_Rows { get; set; }
        public void Dispose() { throw new System.NotImplementedException(); }
    }
}
