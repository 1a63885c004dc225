// Stand-in of the ERP client's UI API (SAPbouiCOM): the public COM-interop style interfaces and event delegates.
using System.Collections;

namespace SAPbouiCOM
{
    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_AppEventEventHandler(BoAppEventTypes EventType);
    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);

    public interface Application
    {
        Company Company { get; }
        BoLanguages Language { get; }
        Forms Forms { get; }
        Menus Menus { get; }
        StatusBar StatusBar { get; }
        bool MetadataAutoRefresh { get; set; }
        object CreateObject(BoCreatableObjectType Object);
        int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "");
        void LoadBatchActions(ref string Actions);
        string GetLastBatchResults();
        void ActivateMenuItem(string MenuUID);
        void SendKeys(string Keys);
        /// <summary>Stand-in extra: prints "PROMPT: title" and reads the next input line (null at end of input).</summary>
        string PromptLine(string title);
        event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        event _IApplicationEvents_AppEventEventHandler AppEvent;
        event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;
    }

    public interface Company
    {
        string Name { get; }
        string UserName { get; }
        object GetDICompany();
    }

    public interface StatusBar
    {
        void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error);
    }

    public interface Forms : IEnumerable
    {
        int Count { get; }
        Form Item(object Index);
        Form GetForm(string Type, int Count);
    }

    public interface Menus : IEnumerable
    {
        int Count { get; }
        bool Exists(string UID);
        MenuItem Item(object Index);
        MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position);
        MenuItem AddEx(MenuCreationParams oParams);
        void RemoveEx(string UID);
    }

    public interface MenuItem
    {
        string UID { get; }
        string String { get; set; }
        BoMenuType Type { get; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        string Image { get; set; }
        Menus SubMenus { get; }
    }

    public interface MenuCreationParams
    {
        string UniqueID { get; set; }
        string String { get; set; }
        BoMenuType Type { get; set; }
        int Position { get; set; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        string Image { get; set; }
    }

    // ---- events ----
    public interface ItemEvent
    {
        BoEventTypes EventType { get; }
        bool BeforeAction { get; }
        bool ActionSuccess { get; }
        string FormUID { get; }
        string FormTypeEx { get; }
        int FormMode { get; }
        string ItemUID { get; }
        string ColUID { get; }
        int Row { get; }
        int CharPressed { get; }
        BoModifiersEnum Modifiers { get; }
        bool ItemChanged { get; }
    }

    public interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }

    public interface MenuEvent
    {
        string MenuUID { get; }
        bool BeforeAction { get; }
    }

    public interface BusinessObjectInfo
    {
        string FormUID { get; }
        string FormTypeEx { get; }
        string Type { get; }
        BoEventTypes EventType { get; }
        bool BeforeAction { get; }
        bool ActionSuccess { get; }
    }

    // ---- forms ----
    public interface IForm
    {
        string UniqueID { get; }
        string TypeEx { get; }
        int Type { get; }
        string Title { get; set; }
        BoFormMode Mode { get; set; }
        int PaneLevel { get; set; }
        bool Visible { get; set; }
        bool Selected { get; }
        int Left { get; set; }
        int Top { get; set; }
        int ClientWidth { get; set; }
        int ClientHeight { get; set; }
        string ActiveItem { get; set; }
        string DefButton { get; set; }
        Items Items { get; }
        IDataSource DataSources { get; }
        ChooseFromListCollection ChooseFromLists { get; }
        void Close();
        void Freeze(bool newVal);
        void Refresh();
        void Select();
        void Update();
    }
    public interface Form : IForm { }

    public interface IItems : IEnumerable
    {
        int Count { get; }
        Item Item(object Index);
        Item Add(string UniqueID, BoFormItemTypes Type);
    }
    public interface Items : IItems { }

    public interface IItem
    {
        string UniqueID { get; }
        BoFormItemTypes Type { get; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        string Description { get; set; }
        bool AffectsFormMode { get; set; }
        int BackColor { get; set; }
        int TextStyle { get; set; }
        object Specific { get; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular);
        void Refresh();
    }
    public interface Item : IItem { }

    public interface DataBind
    {
        bool DataBound { get; }
        string TableName { get; }
        string Alias { get; }
        void SetBound(bool Bound, string TableName = "", string Alias = "");
    }

    public interface EditText
    {
        Item Item { get; }
        string Value { get; set; }
        string String { get; set; }
        bool IsPassword { get; set; }
        DataBind DataBind { get; }
        string ChooseFromListUID { get; set; }
        string ChooseFromListAlias { get; set; }
    }

    public interface StaticText
    {
        Item Item { get; }
        string Caption { get; set; }
        DataBind DataBind { get; }
    }

    public interface Button
    {
        Item Item { get; }
        string Caption { get; set; }
    }

    public interface LinkedButton
    {
        Item Item { get; }
        BoLinkedObject LinkedObject { get; set; }
        string LinkedObjectType { get; set; }
    }

    public interface ValidValue
    {
        string Value { get; }
        string Description { get; }
    }

    public interface ValidValues : IEnumerable
    {
        int Count { get; }
        ValidValue Item(object Index);
        ValidValue Add(string Value, string Description);
        void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
    }

    public interface ComboBox
    {
        Item Item { get; }
        ValidValues ValidValues { get; }
        ValidValue Selected { get; }
        string Value { get; }
        BoExpandType ExpandType { get; set; }
        DataBind DataBind { get; }
        void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
        void SelectExclusive(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index);
    }

    public interface CheckBox
    {
        Item Item { get; }
        string Caption { get; set; }
        bool Checked { get; set; }
        string ValOn { get; set; }
        DataBind DataBind { get; }
    }

    public interface OptionBtn
    {
        Item Item { get; }
        string Caption { get; set; }
        bool Selected { get; set; }
        string ValOn { get; set; }
        DataBind DataBind { get; }
    }

    /// <summary>
    /// Folder has no members in this stub, unlike the UI API's folder, which offers members such as
    /// Caption, Select and GroupWith.
    /// </summary>
    public interface Folder { }

    public interface Pane { }

    // ---- matrix ----
    public interface IMatrix
    {
        Item Item { get; }
        Columns Columns { get; }
        int RowCount { get; }
        void AddRow(int RowCount = 1, int Position = -1);
        void Clear();
        void GetLineData(int Row);
        void ClearSelections();
        void AutoResizeColumns();
    }
    public interface Matrix : IMatrix { }

    public interface IColumns : IEnumerable
    {
        int Count { get; }
        Column Item(object Index);
        Column Add(string UniqueID, BoFormItemTypes Type);
    }
    public interface Columns : IColumns { }

    public interface IColumn
    {
        string UniqueID { get; }
        BoFormItemTypes Type { get; }
        string Title { get; set; }
        bool Visible { get; set; }
        int Width { get; set; }
        string Description { get; set; }
        DataBind DataBind { get; }
        ValidValues ValidValues { get; }
        Cells Cells { get; }
    }
    public interface Column : IColumn { }

    public interface ICells : IEnumerable
    {
        int Count { get; }
        Cell Item(object Index);
    }
    public interface Cells : ICells { }

    public interface ICell
    {
        object Specific { get; }
        void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0);
    }
    public interface Cell : ICell { }

    // ---- data sources ----
    public interface IDataSource
    {
        IDBDataSources DBDataSources { get; }
        UserDataSources UserDataSources { get; }
    }

    public interface IDBDataSources : IEnumerable
    {
        int Count { get; }
        DBDataSource Item(object Index);
        DBDataSource Add(string TableName);
    }
    public interface DBDataSources : IDBDataSources { }

    public interface IDBDataSource
    {
        string TableName { get; }
        int Size { get; }
        int Offset { get; set; }
        string GetValue(object Index, int RecordNumber);
        void SetValue(object Index, int RecordNumber, string NewVal);
        void Query(Conditions pConditions = null);
        void Clear();
    }
    public interface DBDataSource : IDBDataSource { }

    public interface IUserDataSources : IEnumerable
    {
        int Count { get; }
        UserDataSource Item(object Index);
        UserDataSource Add(string UID, BoDataType DataType, int Length = 10);
    }
    public interface UserDataSources : IUserDataSources { }

    public interface UserDataSource
    {
        string UID { get; }
        BoDataType DataType { get; }
        int Length { get; }
        string Value { get; set; }
        string ValueEx { get; set; }
    }

    /// <summary>
    /// Only GetValue is offered here, while the UI API's DataTable also has row and column
    /// collections, SetValue and ExecuteQuery.
    /// </summary>
    public interface DataTable
    {
        object GetValue(object Column, int rowIndex);
    }

    public interface Conditions : IEnumerable
    {
        int Count { get; }
        Condition Item(object Index);
        Condition Add();
    }

    public interface Condition
    {
        string Alias { get; set; }
        BoConditionOperation Operation { get; set; }
        string CondVal { get; set; }
    }

    public interface ChooseFromListCreationParams
    {
        string UniqueID { get; set; }
        string ObjectType { get; set; }
        bool MultiSelection { get; set; }
    }

    public interface ChooseFromListCollection : IEnumerable
    {
        int Count { get; }
        ChooseFromList Item(object Index);
        ChooseFromList Add(ChooseFromListCreationParams CreationParams);
    }

    public interface ChooseFromList
    {
        string UniqueID { get; }
        string ObjectType { get; }
        bool MultiSelection { get; }
        Conditions GetConditions();
        void SetConditions(Conditions Conditions);
    }
}
// The add-on imports this namespace (the SDK's form framework) without using a type of it.
namespace SAPbouiCOM.Framework { internal static class NamespaceMarker { } }
