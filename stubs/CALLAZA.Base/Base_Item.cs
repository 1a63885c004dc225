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

namespace CALLAZA.Base.Item
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_Item
    {
        public string CALLAZA_p_ItemUID { get; set; }
        public object CALLAZA_p_SboCheckBox { get; set; }
        public ComboBox CALLAZA_p_SboComboBox { get; set; }
        public Item CALLAZA_p_SboItem { get; set; }
        public OptionBtn CALLAZA_p_SboOptionButton { get; set; }
        public StaticText CALLAZA_p_SboStaticText { get; set; }
        public string CALLAZA_p_Value { get; set; }
        public bool CALLAZA_p_ValueChanged { get; set; }
        public string CALLAZA_p_ValueConverted { get; set; }
        public void CALLAZA_m_Click() { throw new System.NotImplementedException(); }
    }
}
