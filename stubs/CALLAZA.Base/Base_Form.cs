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

namespace CALLAZA.Base.Form
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_FormDataProcess
    {
        public bool CALLAZA_p_RecordOnlyEstablished { get; set; }
        public CALLAZA_RecordResult CALLAZA_m_RecordDelete(string sUserTableName, string value) { throw new System.NotImplementedException(); }
        public CALLAZA_RecordResult CALLAZA_m_RecordEstablish(string sUserTableName, out string sPrimaryKeyValue, object p2, object p3) { throw new System.NotImplementedException(); }
        public CALLAZA_RecordResult CALLAZA_m_RecordInsert(string sUserTableName, out string sIDCiselnik, CALLAZA_Items itemsChanged, CALLAZA_AdditiveValues p3) { throw new System.NotImplementedException(); }
        public CALLAZA_RecordResult CALLAZA_m_RecordUpdate(string sUserTableName, string value, CALLAZA_Items itemsChanged, CALLAZA_AdditiveValues additiveValues) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_TestMandatoryItems(out string sResult) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_FormDataSupply
    {
        public bool CALLAZA_p_AlwaysRefreshRecord { get; set; }
        public int CALLAZA_p_RecordCount { get; set; }
        public void CALLAZA_m_GetDataSupply(string p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_MoveFirst() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RefreshDataSupply() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RefreshItemsValues() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RefreshItemsValues(int p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetItemsValuesFromRecord(string query) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_Items
    {
        public int Count { get; set; }
        public CALLAZA_Item this[string uid] { get { throw new System.NotImplementedException(); } }
        public CALLAZA_Item this[int index] { get { throw new System.NotImplementedException(); } }
    }

    public class CALLAZA_Matrixes
    {
        public CALLAZA_Matrix this[string uid] { get { throw new System.NotImplementedException(); } }
    }

    public class CALLAZA_AdditiveValues
    {
        public void CALLAZA_m_Add(string p0, string sUserTableName, string p2, string value) { throw new System.NotImplementedException(); }
        public void Clear() { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_Form
    {
        public CALLAZA_Form(CALLAZA_AddOn clsAddOn, string sFormName, object parentObject) { throw new System.NotImplementedException(); }
        public CALLAZA_AdditiveValues CALLAZA_p_AdditiveValues { get; set; }
        public CALLAZA_Form CALLAZA_p_CallerForm { get; set; }
        public CALLAZA_Item CALLAZA_p_FocusedItem { get; set; }
        public CALLAZA_FormDataProcess CALLAZA_p_FormDataProcess { get; set; }
        public CALLAZA_FormDataSupply CALLAZA_p_FormDataSupply { get; set; }
        public string CALLAZA_p_FormName { get; set; }
        public CALLAZA_Items CALLAZA_p_Items { get; set; }
        public CALLAZA_Items CALLAZA_p_ItemsChanged { get; set; }
        public CALLAZA_Matrixes CALLAZA_p_Matrixes { get; set; }
        public object CALLAZA_p_ParentObject { get; set; }
        public CALLAZA_Item CALLAZA_p_PrimaryKeyItem { get; set; }
        public Application CALLAZA_p_SboApplication { get; set; }
        public Company CALLAZA_p_SboCompany { get; set; }
        public Form CALLAZA_p_SboForm { get; set; }
        public string CALLAZA_p_SqlSourceFileName { get; set; }
        protected virtual void CALLAZA_m_CHOOSE_FROM_LIST_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FORM_ACTIVATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_FormLoadEvent() { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_LOST_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_ModeAdd() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_ModeOk() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_ModeUpdate() { throw new System.NotImplementedException(); }
        public decimal CALLAZA_m_ParseDecimal(string p0) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_ParseInt(string p0) { throw new System.NotImplementedException(); }
        public ChooseFromList CALLAZA_m_SetCFL_Item(Form sboForm, string p1, string p2, string p3, string p4, BoConditionOperation conditionOperation, string p6, string p7) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetItemValidValuesDB(ComboBox p0, string sSelectVV_OVTG, bool p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SwitchItemEnable(string p0, bool p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SwitchItemsEnable(ArrayList lstSwitchItems, bool p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SwitchToolBarIcons(bool bSwitchOff, bool bSwitchFind, bool bSwitchAdd, bool bSwitchPrevious, bool bSwitchNext, bool bSwitchDelete) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_Matrix
    {
        public Matrix CALLAZA_p_SboMatrix { get; set; }
        public void CALLAZA_m_Clear() { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetCellValue(string p0, int iRow) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_RowsCount() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SelectionModeAuto() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SelectionModeSingle() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetCellValue(string p0, int iRow, string sEnbl) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetMatrixFromDataSupply(string sSelectMatrix) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_Update() { throw new System.NotImplementedException(); }
    }
}
