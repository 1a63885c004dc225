// Replacement of the maker's framework (CALLAZA.Base): wrapper of one host form item (value in display and in data form).
using System;
using SAPbouiCOM;

namespace CALLAZA.Base.Item
{
    using Item = SAPbouiCOM.Item;

    public class CALLAZA_Item
    {
        private readonly Item callaza_i_sboItem;
        private string callaza_i_sValue = "";   // value of an item without a host item (e.g. a missing primary-key item)

        public CALLAZA_Item(Item sboItem, string sItemUID)
        {
            callaza_i_sboItem = sboItem;
            CALLAZA_p_ItemUID = sItemUID;
        }

        public string CALLAZA_p_ItemUID { get; private set; }
        public Item CALLAZA_p_SboItem { get { return callaza_i_sboItem; } }
        public bool CALLAZA_p_ValueChanged { get; set; }
        public object CALLAZA_p_SboCheckBox { get { return CALLAZA_m_Is(BoFormItemTypes.it_CHECK_BOX) ? callaza_i_sboItem.Specific : null; } }
        public ComboBox CALLAZA_p_SboComboBox { get { return CALLAZA_m_Is(BoFormItemTypes.it_COMBO_BOX) ? (ComboBox)callaza_i_sboItem.Specific : null; } }
        public OptionBtn CALLAZA_p_SboOptionButton { get { return CALLAZA_m_Is(BoFormItemTypes.it_OPTION_BUTTON) ? (OptionBtn)callaza_i_sboItem.Specific : null; } }
        public StaticText CALLAZA_p_SboStaticText { get { return CALLAZA_m_Is(BoFormItemTypes.it_STATIC) ? (StaticText)callaza_i_sboItem.Specific : null; } }

        internal bool CALLAZA_m_Is(BoFormItemTypes t) { return callaza_i_sboItem != null && callaza_i_sboItem.Type == t; }

        // Value as shown (edit text, combo value, check "Y"/"N", caption).
        public string CALLAZA_p_Value
        {
            get { return CALLAZA_m_Get(false); }
            set { CALLAZA_m_Set(value, false); }
        }

        // Value in data form (edit Value: dates yyyyMMdd, numbers invariant; combo value; check "Y"/"N").
        public string CALLAZA_p_ValueConverted
        {
            get { return CALLAZA_m_Get(true); }
            set { CALLAZA_m_Set(value, true); }
        }

        public void CALLAZA_m_Click()
        {
            if (callaza_i_sboItem != null) callaza_i_sboItem.Click(BoCellClickType.ct_Regular);
        }

        private string CALLAZA_m_Get(bool bData)
        {
            if (callaza_i_sboItem == null) return callaza_i_sValue;
            object o = callaza_i_sboItem.Specific;
            switch (callaza_i_sboItem.Type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT:
                    return (bData ? ((EditText)o).Value : ((EditText)o).String) ?? "";
                case BoFormItemTypes.it_COMBO_BOX:
                    ValidValue vv = ((ComboBox)o).Selected;
                    return vv == null ? "" : (vv.Value ?? "");
                case BoFormItemTypes.it_CHECK_BOX: return ((CheckBox)o).Checked ? "Y" : "N";
                case BoFormItemTypes.it_OPTION_BUTTON: return ((OptionBtn)o).Selected ? "Y" : "N";
                case BoFormItemTypes.it_STATIC: return ((StaticText)o).Caption ?? "";
                case BoFormItemTypes.it_BUTTON: return ((Button)o).Caption ?? "";
                default: return callaza_i_sValue;
            }
        }

        private void CALLAZA_m_Set(string s, bool bData)
        {
            s = s ?? "";
            if (callaza_i_sboItem == null) { callaza_i_sValue = s; return; }
            object o = callaza_i_sboItem.Specific;
            switch (callaza_i_sboItem.Type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT:
                    if (bData) ((EditText)o).Value = s; else ((EditText)o).String = s;
                    break;
                case BoFormItemTypes.it_COMBO_BOX:
                    ComboBox cb = (ComboBox)o;
                    try { cb.Select(s, BoSearchKey.psk_ByValue); }
                    catch { if (s != "") throw; }   // empty value not among the valid values: leave the combo as it is
                    break;
                case BoFormItemTypes.it_CHECK_BOX: ((CheckBox)o).Checked = s == "Y"; break;
                case BoFormItemTypes.it_OPTION_BUTTON: if (s == "Y") ((OptionBtn)o).Selected = true; break;
                case BoFormItemTypes.it_STATIC: ((StaticText)o).Caption = s; break;
                case BoFormItemTypes.it_BUTTON: ((Button)o).Caption = s; break;
                default: callaza_i_sValue = s; break;
            }
        }
    }
}
