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

namespace CALLAZA.Base
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_EmailViaSMTP
    {
        public string CALLAZA_p_AttachmentFile { get; set; }
        public string CALLAZA_p_Body { get; set; }
        public string CALLAZA_p_Domain { get; set; }
        public bool CALLAZA_p_EnableSsl { get; set; }
        public string CALLAZA_p_From { get; set; }
        public string CALLAZA_p_FromDisplay { get; set; }
        public string CALLAZA_p_Host { get; set; }
        public string CALLAZA_p_Password { get; set; }
        public int CALLAZA_p_Port { get; set; }
        public string CALLAZA_p_Sender { get; set; }
        public string CALLAZA_p_Subject { get; set; }
        public string CALLAZA_p_To { get; set; }
        public bool CALLAZA_p_UseDefaultCredentials { get; set; }
        public string CALLAZA_p_User { get; set; }
        public void CALLAZA_m_SendEmail(bool p0, out string sErrMsg) { throw new System.NotImplementedException(); }
    }
}
