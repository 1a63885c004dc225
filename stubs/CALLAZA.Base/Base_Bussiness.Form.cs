// Replacement of the maker's framework (CALLAZA.Base): base business class - values of items and matrix cells on host forms.
using System;
using System.Data;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Item;
using SAPbouiCOM;

namespace CALLAZA.Base.Bussiness
{
    using Form = SAPbouiCOM.Form;
    using Matrix = SAPbouiCOM.Matrix;
    using DataTable = System.Data.DataTable;

    public partial class CALLAZA_Bussiness
    {
        Form FormOf(object form) { return form as Form ?? CALLAZA_p_SboApplication.Forms.Item(form.ToString()); }

        /// <summary>Value shown by an item/cell: edit -> String, combo -> selected value, check/option -> bool, static/button -> caption.</summary>
        static object SpecificValue(object sp)
        {
            if (sp is EditText) return ((EditText)sp).String;
            if (sp is ComboBox) { ValidValue v = ((ComboBox)sp).Selected; return v == null ? "" : v.Value; }
            if (sp is CheckBox) return ((CheckBox)sp).Checked;
            if (sp is OptionBtn) return ((OptionBtn)sp).Selected;
            if (sp is StaticText) return ((StaticText)sp).Caption;
            if (sp is Button) return ((Button)sp).Caption;
            return "";
        }

        /// <summary>Sets an item/cell; bDbForm: an edit gets the database form (Value) instead of the display form (String).</summary>
        static void SetSpecific(object sp, object value, bool bDbForm)
        {
            string s = value == null ? "" : Convert.ToString(value, Inv);
            if (sp is EditText) { if (bDbForm) ((EditText)sp).Value = s; else ((EditText)sp).String = s; }
            else if (sp is ComboBox)
            {
                // a combo filled at run time (e.g. the register numbers) gets the value it is set to
                ComboBox cb = (ComboBox)sp;
                if (s == "") return;
                bool known = false;
                for (int i = 0; i < cb.ValidValues.Count && !known; i++) known = cb.ValidValues.Item(i).Value == s;
                if (!known) cb.ValidValues.Add(s, s);
                cb.Select(s, BoSearchKey.psk_ByValue);
            }
            else if (sp is CheckBox) ((CheckBox)sp).Checked = value is bool ? (bool)value : (s == "Y" || s.ToUpper() == "TRUE" || s == ((CheckBox)sp).ValOn);
            else if (sp is OptionBtn) ((OptionBtn)sp).Selected = value is bool ? (bool)value : (s == "Y" || s.ToUpper() == "TRUE");
            else if (sp is StaticText) ((StaticText)sp).Caption = s;
            else if (sp is Button) ((Button)sp).Caption = s;
        }

        /// <summary>Value of an item of a form (the form or its UID).</summary>
        public object CALLAZA_m_GetItemValue(object sboForm, string sItemUID) { return SpecificValue(FormOf(sboForm).Items.Item(sItemUID).Specific); }

        /// <summary>
        /// Value of an item of the form of type iFormType / count iFormCount (host forms). When no such form is open,
        /// items "15" and "16" give the host's current date (display form) and time ("HH:mm").
        /// </summary>
        public object CALLAZA_m_GetItemValue(int iFormType, int iFormCount, string sItemUID)
        {
            try { return CALLAZA_m_GetItemValue(CALLAZA_p_SboApplication.Forms.GetForm(iFormType.ToString(), iFormCount), sItemUID); }
            catch (Exception)
            {
                if (sItemUID == "15") return CALLAZA_m_GetCurrentDateForSAP();
                if (sItemUID == "16") return CALLAZA_m_GetCurrentTimeForSAP();
                throw;
            }
        }

        public void CALLAZA_m_SetItemValue(Form sboForm, string sItemUID, object value) { SetSpecific(sboForm.Items.Item(sItemUID).Specific, value, false); }
        public void CALLAZA_m_SetItemValue(string sFormUID, string sItemUID, string value) { CALLAZA_m_SetItemValue(FormOf(sFormUID), sItemUID, value); }

        public void CALLAZA_m_EnableItem(Form sboForm, string sItemUID) { sboForm.Items.Item(sItemUID).Enabled = true; }
        public void CALLAZA_m_EnableItem(Form sboForm, string sItemUID, bool bEnable) { sboForm.Items.Item(sItemUID).Enabled = bEnable; }
        public void CALLAZA_m_DisableItem(Form sboForm, string sItemUID) { sboForm.Items.Item(sItemUID).Enabled = false; }

        /// <summary>Clicks the item (selects a folder tab, focuses an edit) on the form with that UID.</summary>
        public void CALLAZA_m_SetFocus(string sFormUID, string sItemUID) { FormOf(sFormUID).Items.Item(sItemUID).Click(BoCellClickType.ct_Regular); }

        /// <summary>Sets the object a linked-button (arrow) item opens.</summary>
        public void CALLAZA_m_LinkToBObject(Form sboForm, string itemUID, BoLinkedObject linkedObject) { ((LinkedButton)sboForm.Items.Item(itemUID).Specific).LinkedObject = linkedObject; }

        /// <summary>Value of the data source an item is bound to (database form: numbers "12.5"); unbound -> the edit's Value.</summary>
        public string CALLAZA_m_GetValueFromTableComponent(Form sboForm, string sItemUID)
        {
            object sp = sboForm.Items.Item(sItemUID).Specific;
            EditText e = sp as EditText;
            DataBind b = e != null ? e.DataBind : sp is ComboBox ? ((ComboBox)sp).DataBind : sp is CheckBox ? ((CheckBox)sp).DataBind : null;
            if (b != null && b.DataBound && !string.IsNullOrEmpty(b.Alias))
            {
                if (!string.IsNullOrEmpty(b.TableName))
                {
                    DBDataSource ds = sboForm.DataSources.DBDataSources.Item(b.TableName);
                    return ds.GetValue(b.Alias, ds.Offset).Trim();
                }
                return sboForm.DataSources.UserDataSources.Item(b.Alias).ValueEx.Trim();
            }
            return e != null ? e.Value.Trim() : SpecificValue(sp).ToString();
        }

        public string CALLAZA_m_GetMatrixCellValue(Matrix oMatrix, string sColUID, int iRow) { return SpecificValue(oMatrix.Columns.Item(sColUID).Cells.Item(iRow).Specific).ToString(); }
        public string CALLAZA_m_GetMatrixCellValue(Form sboForm, string sMatrix, string sColUID, int iRow) { return CALLAZA_m_GetMatrixCellValue((Matrix)sboForm.Items.Item(sMatrix).Specific, sColUID, iRow); }
        public void CALLAZA_m_SetMatrixCellValue(Matrix sboMatrix, string sColUID, int iRowNum, string sValue) { SetSpecific(sboMatrix.Columns.Item(sColUID).Cells.Item(iRowNum).Specific, sValue, false); }
        public void CALLAZA_m_SetMatrixClear(Form frmSource, string sMatrix) { ((Matrix)frmSource.Items.Item(sMatrix).Specific).Clear(); }

        /// <summary>
        /// Fills a matrix with the select's rows: matrix column i gets result column i (database form), through the
        /// column's bound user data source when it has one and in the cell itself.
        /// </summary>
        public void CALLAZA_m_SetMatrixFromDataSupply(Form sboForm, string sMatrix, string sSelect)
        {
            Matrix m = (Matrix)sboForm.Items.Item(sMatrix).Specific;
            DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, sSelect);
            int n = Math.Min(m.Columns.Count, dt.Columns.Count);
            m.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < n; i++)
                {
                    DataBind b = m.Columns.Item(i).DataBind;
                    if (b != null && b.DataBound && string.IsNullOrEmpty(b.TableName) && !string.IsNullOrEmpty(b.Alias))
                        sboForm.DataSources.UserDataSources.Item(b.Alias).ValueEx = DbValue(dr[i]);
                }
                m.AddRow(1, -1);
                for (int i = 0; i < n; i++) SetSpecific(m.Columns.Item(i).Cells.Item(m.RowCount).Specific, DbValue(dr[i]), true);
            }
        }

        /// <summary>Database form of a value for a user data source / edit Value: dates 'yyyyMMdd', numbers invariant.</summary>
        static string DbValue(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyyMMdd", Inv);
            string s = CALLAZA_DI.ToText(v);
            DateTime d;
            if (s.Length == 10 && s[4] == '-' && DateTime.TryParseExact(s, "yyyy-MM-dd", Inv, System.Globalization.DateTimeStyles.None, out d)) return d.ToString("yyyyMMdd", Inv);
            return s;
        }

        /// <summary>
        /// Password typing (KEY_DOWN): keeps the real text in sTemp (backspace removes the last character, printable
        /// characters are added) and shows '*' for each character in the item.
        /// </summary>
        public void CALLAZA_m_CitajHeslo(int charPressed, object modifiers, CALLAZA_Item item, ref string sTemp)
        {
            int mod = Convert.ToInt32(modifiers);
            if (charPressed == 8) { if (sTemp.Length > 0) sTemp = sTemp.Substring(0, sTemp.Length - 1); }
            else if (charPressed >= 32 && charPressed != 127 && (mod & (int)BoModifiersEnum.mt_CTRL) == 0 && (mod & (int)BoModifiersEnum.mt_ALT) == 0) sTemp += (char)charPressed;
            EditText e = item.CALLAZA_p_SboItem.Specific as EditText;
            if (e != null) e.String = new string('*', sTemp.Length);
        }
    }
}
