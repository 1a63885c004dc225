// Stand-in of the ERP client's UI API (SAPbouiCOM): enumerations with SAP's published names and values.
namespace SAPbouiCOM
{
    public enum BoEventTypes
    {
        et_ALL_EVENTS = -1, et_ITEM_PRESSED = 1, et_KEY_DOWN = 2, et_GOT_FOCUS = 3, et_LOST_FOCUS = 4, et_COMBO_SELECT = 5,
        et_CLICK = 6, et_DOUBLE_CLICK = 7, et_MATRIX_LINK_PRESSED = 8, et_MATRIX_COLLAPSE_PRESSED = 9, et_VALIDATE = 10,
        et_MATRIX_LOAD = 11, et_DATASOURCE_LOAD = 12, et_FORM_LOAD = 16, et_FORM_UNLOAD = 17, et_FORM_ACTIVATE = 18,
        et_FORM_DEACTIVATE = 19, et_FORM_CLOSE = 20, et_FORM_RESIZE = 21, et_FORM_KEY_DOWN = 22, et_FORM_MENU_HILIGHT = 23,
        et_PRINT = 24, et_PRINT_DATA = 25, et_EDIT_REPORT = 26, et_CHOOSE_FROM_LIST = 27, et_RIGHT_CLICK = 28,
        et_MENU_CLICK = 32, et_FORM_DATA_ADD = 33, et_FORM_DATA_UPDATE = 34, et_FORM_DATA_DELETE = 35, et_FORM_DATA_LOAD = 36,
        et_PICKER_CLICKED = 37
    }
    public enum BoAppEventTypes { aet_ShutDown = 64, aet_CompanyChanged = 65, aet_LanguageChanged = 66, aet_ServerTerminition = 67, aet_FontChanged = 68 }
    public enum BoFormItemTypes
    {
        it_BUTTON = 4, it_STATIC = 8, it_EDIT = 16, it_FOLDER = 99, it_RECTANGLE = 100, it_ACTIVE_X = 102, it_PANE_COMBO_BOX = 104,
        it_COMBO_BOX = 113, it_LINKED_BUTTON = 116, it_PICTURE = 117, it_EXTEDIT = 118, it_CHECK_BOX = 121, it_OPTION_BUTTON = 122,
        it_MATRIX = 127, it_GRID = 128
    }
    public enum BoFormMode { fm_FIND_MODE = 0, fm_OK_MODE = 1, fm_UPDATE_MODE = 2, fm_ADD_MODE = 3, fm_VIEW_MODE = 4, fm_PRINT_MODE = 5, fm_EDIT_MODE = 6 }
    public enum BoMessageTime { bmt_Short = 5, bmt_Medium = 20, bmt_Long = 50 }
    public enum BoStatusBarMessageType { smt_None = -1, smt_Warning = 1, smt_Error = 2, smt_Success = 3 }
    public enum BoSearchKey { psk_ByValue = 0, psk_ByDescription = 1, psk_Index = 2 }
    public enum BoExpandType { et_DescriptionOnly = 0, et_ValueOnly = 1, et_ValueDescription = 2 }
    public enum BoCellClickType { ct_Regular = 0, ct_Double = 1, ct_Linked = 2, ct_Collapsed = 3 }
    public enum BoConditionOperation
    {
        co_NONE = 0, co_EQUAL = 1, co_GRATER_THAN = 2, co_LESS_THAN = 3, co_GRATER_EQUAL = 4, co_LESS_EQUAL = 5, co_NOT_EQUAL = 6,
        co_CONTAIN = 7, co_NOT_CONTAIN = 8, co_START = 9, co_END = 10, co_BETWEEN = 11, co_NOT_BETWEEN = 12, co_IS_NULL = 13, co_NOT_NULL = 14
    }
    public enum BoDataType
    {
        dt_LONG_NUMBER = 0, dt_SHORT_NUMBER = 1, dt_QUANTITY = 2, dt_PRICE = 3, dt_RATE = 4, dt_MEASURE = 5, dt_SUM = 6,
        dt_PERCENT = 7, dt_LONG_TEXT = 8, dt_SHORT_TEXT = 9, dt_DATE = 10
    }
    public enum BoMenuType { mt_STRING = 1, mt_POPUP = 2, mt_SEPERATOR = 3 }
    public enum BoCreatableObjectType { cot_MenuCreationParams = 0, cot_FormCreationParams = 1, cot_Conditions = 2, cot_ChooseFromListCreationParams = 3 }
    public enum BoModifiersEnum { mt_None = 0, mt_SHIFT = 512, mt_ALT = 2048, mt_CTRL = 4096 }
    public enum BoLanguages
    {
        ln_Hebrew = 1, ln_Spanish_Ar = 2, ln_English = 3, ln_Polish = 5, ln_English_Sg = 6, ln_Spanish_Pa = 7, ln_English_Gb = 8,
        ln_German = 9, ln_Serbian = 10, ln_Danish = 11, ln_Norwegian = 12, ln_Italian = 13, ln_Hungarian = 14, ln_Chinese = 15,
        ln_Dutch = 16, ln_Finnish = 17, ln_Greek = 18, ln_Portuguese = 19, ln_Swedish = 20, ln_English_Cy = 21, ln_French = 22,
        ln_Spanish = 23, ln_Russian = 24, ln_Spanish_La = 25, ln_Czech_Cz = 26, ln_Slovak_Sk = 27, ln_Korean_Kr = 28,
        ln_Portuguese_Br = 29, ln_Japanese_Jp = 30, ln_Turkish_Tr = 31, ln_Arabic = 32, ln_Ukrainian = 33, ln_TrdtnlChinese_Hk = 35
    }
    public enum BoLinkedObject
    {
        lf_None = -1, lf_UserDefinedObject = 0, lf_GLAccounts = 1, lf_BusinessPartner = 2, lf_Items = 4, lf_VatGroup = 5,
        lf_User = 12, lf_Invoice = 13, lf_InvoiceCreditMemo = 14, lf_DeliveryNotes = 15, lf_DeliveryNotesReturns = 16,
        lf_Receipt = 24, lf_JournalPosting = 30, lf_VendorPayment = 46
    }
}
