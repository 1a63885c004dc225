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

namespace CALLAZA.Base.CodeListSql
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_CodeListSQL
    {
        public CALLAZA_CodeListSQL(CALLAZA_AddOn addOn, Company sboCompany, string sCodeListPathAndNameXSD) { throw new System.NotImplementedException(); }
        public string CALLAZA_p_ImportedCodeListLng { get; set; }
        public bool CALLAZA_p_InsertCodeListOK { get; set; }
        public string CALLAZA_p_SelectVERLanguage { get; set; }
        public CALLAZA_Record CALLAZA_p_UpdateVERRecord { get; set; }
        public void CALLAZA_m_DeleteCodeListFromSQL(string p0, string p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_InsertCodeListToSQL(string sCodeListPathAndNameXML) { throw new System.NotImplementedException(); }
        public event callaza_DeletingEventHandler callaza_Deleting;
        public event callaza_InsertingEventHandler callaza_Inserting;
    }
}
