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

namespace CALLAZA.Base.Record
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_DeletingEventArgs
    {
        public string CALLAZA_p_DeletingCurrentTable { get; set; }
        public object CALLAZA_p_DeletingProgressCurrentValue { get; set; }
        public object CALLAZA_p_DeletingProgressMaxValue { get; set; }
    }

    public class CALLAZA_InsertingEventArgs
    {
        public string CALLAZA_p_InsertingCurrentMessage { get; set; }
        public string CALLAZA_p_InsertingCurrentObject { get; set; }
        public string CALLAZA_p_InsertingCurrentTable { get; set; }
        public object CALLAZA_p_InsertingProgressCurrentValue { get; set; }
        public object CALLAZA_p_InsertingProgressMaxValue { get; set; }
        public object CALLAZA_p_InsertingTableCurrentRow { get; set; }
        public object CALLAZA_p_InsertingTableRowsCount { get; set; }
    }

    public class CALLAZA_Record
    {
        public CALLAZA_Record(Company sboCompany, string sVersionUserTable) { throw new System.NotImplementedException(); }
        public string CALLAZA_p_Code { get; set; }
        public string CALLAZA_p_Name { get; set; }
        public ArrayList CALLAZA_p_UserFields { get; set; }
        public ArrayList CALLAZA_p_UserValues { get; set; }
        public CALLAZA_RecordResult CALLAZA_m_Add() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetUserFieldAndValue(string p0, string p1) { throw new System.NotImplementedException(); }
        public CALLAZA_RecordResult CALLAZA_m_Update() { throw new System.NotImplementedException(); }
        public void Dispose() { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_RecordResult
    {
        public string CALLAZA_p_ErrorDescription { get; set; }
        public string CALLAZA_p_ErrorMsg { get; set; }
        public bool CALLAZA_p_IsError { get; set; }
    }

    public delegate void callaza_DeletingEventHandler(object sender, CALLAZA_DeletingEventArgs e);

    public delegate void callaza_InsertingEventHandler(object sender, CALLAZA_InsertingEventArgs e);
}
