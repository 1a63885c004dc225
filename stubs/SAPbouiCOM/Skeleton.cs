// Stand-in of the ERP client's UI API (SAPbouiCOM): skeleton of the members the add-on uses.
using System;
using System.Collections;

namespace SAPbouiCOM
{
    public interface Application
    {
        Company Company { get; }
        Forms Forms { get; }
        object Language { get; }
        bool MetadataAutoRefresh { set; }
        void ActivateMenuItem(string p0);
        void SendKeys(string p0);
    }

    public interface Button
    {
        string Caption { set; }
    }

    public interface Cells : ICells 
    {
    }

    public interface CheckBox
    {
        bool Checked { get; set; }
    }

    public interface ChooseFromList
    {
        string UniqueID { get; }
    }

    public interface ChooseFromListCollection
    {
        ChooseFromList Item(string formUID);
    }

    public interface Column : IColumn 
    {
    }

    public interface Columns : IColumns 
    {
    }

    public interface ComboBox
    {
        BoExpandType ExpandType { set; }
        ValidValue Selected { get; }
        ValidValues ValidValues { get; }
        void SelectExclusive(object oValue, BoSearchKey searchKey);
    }

    public interface Company
    {
        string UserName { get; }
    }

    public interface DataBind
    {
        void SetBound(bool p0, string sTable, string p2);
    }

    public interface DataTable
    {
        string GetValue(string p0, int p1);
    }

    public interface DBDataSource : IDBDataSource 
    {
    }

    public interface EditText
    {
        DataBind DataBind { get; }
        bool IsPassword { set; }
        string String { get; set; }
    }

    public interface Folder
    {
    }

    public interface Form : IForm 
    {
    }

    public interface Forms : IEnumerable 
    {
        Form Item(string sFormUID);
    }

    public interface ICell
    {
        object Specific { get; }
    }

    public interface ICells
    {
        ICell Item(int iRowNum);
    }

    public interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }

    public interface IColumn
    {
        Cells Cells { get; }
        BoFormItemTypes Type { get; }
    }

    public interface IColumns
    {
        Column Item(object p0);
    }

    public interface IDataSource
    {
        IDBDataSources DBDataSources { get; }
        UserDataSources UserDataSources { get; }
    }

    public interface IDBDataSource
    {
        int Size { get; }
        string GetValue(string p0, int p1);
    }

    public interface IDBDataSources
    {
        DBDataSource Item(object p0);
    }

    public interface IForm
    {
        string ActiveItem { get; set; }
        ChooseFromListCollection ChooseFromLists { get; }
        int ClientHeight { get; set; }
        int ClientWidth { get; set; }
        IDataSource DataSources { get; }
        string DefButton { set; }
        Items Items { get; }
        int Left { get; set; }
        BoFormMode Mode { get; set; }
        int PaneLevel { get; set; }
        bool Selected { get; }
        string Title { get; set; }
        int Top { get; set; }
        string TypeEx { get; }
        string UniqueID { get; }
        void Close();
        void Freeze(bool p0);
        void Refresh();
        void Select();
        void Update();
    }

    public interface IItem
    {
        bool AffectsFormMode { set; }
        int BackColor { set; }
        string Description { set; }
        bool Enabled { get; set; }
        int Height { get; set; }
        int Left { get; set; }
        object Specific { get; }
        int TextStyle { set; }
        int Top { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }
        void Click();
        void Click(BoCellClickType cellClickType);
        void Refresh();
    }

    public interface IItems
    {
        Item Add(string p0, BoFormItemTypes formItemTypes);
        Item Item(object p0);
    }

    public interface IMatrix
    {
        Columns Columns { get; }
        int RowCount { get; }
        void AutoResizeColumns();
        void ClearSelections();
        void GetLineData(int row);
    }

    public interface Item : IItem 
    {
    }

    public interface ItemEvent
    {
        bool ActionSuccess { get; }
        int CharPressed { get; }
        string ColUID { get; }
        int FormMode { get; }
        string FormTypeEx { get; }
        string FormUID { get; }
        bool ItemChanged { get; }
        string ItemUID { get; }
        object Modifiers { get; }
        int Row { get; }
    }

    public interface Items : IItems 
    {
    }

    public interface IUserDataSources
    {
        UserDataSource Item(string p0);
    }

    public interface Matrix : IMatrix 
    {
    }

    public interface OptionBtn
    {
        string Caption { get; }
        bool Selected { get; set; }
    }

    public interface Pane
    {
    }

    public interface StaticText
    {
        string Caption { get; set; }
    }

    public interface UserDataSource
    {
        string ValueEx { get; set; }
    }

    public interface UserDataSources : IUserDataSources 
    {
    }

    public interface ValidValue
    {
        string Description { get; }
        string Value { get; }
    }

    public interface ValidValues
    {
        void Add(string p0, string p1);
        ValidValue Item(object valueConverted);
        void Remove(string p0, BoSearchKey searchKey);
    }

    public enum BoCellClickType { ct_Regular }

    public enum BoConditionOperation { co_EQUAL }

    public enum BoExpandType { et_ValueDescription }

    public enum BoFormItemTypes { it_BUTTON, it_EDIT, it_STATIC, it_PICTURE, it_LINKED_BUTTON, it_EXTEDIT, it_CHECK_BOX, it_COMBO_BOX, it_OPTION_BUTTON }

    public enum BoFormMode { fm_ADD_MODE, fm_OK_MODE, fm_UPDATE_MODE }

    public enum BoLinkedObject { lf_JournalPosting, lf_Receipt, lf_GLAccounts }

    public enum BoMessageTime { bmt_Short }

    public enum BoSearchKey { psk_ByValue, psk_ByDescription }

    public enum BoStatusBarMessageType { smt_Success, smt_Error, smt_Warning }
}
namespace SAPbouiCOM.Framework { internal static class NamespaceMarker { } }
