// Replacement of the maker's framework (CALLAZA.Base): base of the add-on's forms (loads Forms/<name>.srf into the host,
// wraps its items and matrixes, binds data, dispatches the host's item events to CALLAZA_m_<EVENT>_BeforeAction* hooks).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using SAPbouiCOM;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Item;

namespace CALLAZA.Base.Form
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using Item = SAPbouiCOM.Item;
    using Matrix = SAPbouiCOM.Matrix;

    public class CALLAZA_Form
    {
        private readonly CALLAZA_AddOn callaza_i_clsAddOn;
        private bool callaza_i_bClosed;
        internal bool[] callaza_i_abToolBar = new bool[6];   // state of CALLAZA_m_SwitchToolBarIcons
        internal readonly Hashtable callaza_i_htMandatory = new Hashtable();   // mandatory item UID -> caption of its label

        public CALLAZA_Form(CALLAZA_AddOn clsAddOn, string sFormName, object parentObject)
        {
            callaza_i_clsAddOn = clsAddOn;
            CALLAZA_p_FormName = sFormName;
            CALLAZA_p_ParentObject = parentObject;
            CALLAZA_Form parentForm = parentObject as CALLAZA_Form;
            if (parentForm != null) CALLAZA_p_CallerForm = parentForm.CALLAZA_p_CallerForm;
            CALLAZA_p_SqlSourceFileName = clsAddOn.CALLAZA_p_SqlSourceDirectoryPath + sFormName + clsAddOn.CALLAZA_p_SqlSourceExtension;
            CALLAZA_p_Items = new CALLAZA_Items();
            CALLAZA_p_Matrixes = new CALLAZA_Matrixes();
            CALLAZA_p_AdditiveValues = new CALLAZA_AdditiveValues();
            CALLAZA_p_FormDataSupply = new CALLAZA_FormDataSupply(this);
            CALLAZA_p_FormDataProcess = new CALLAZA_FormDataProcess(this);

            string sFile = clsAddOn.CALLAZA_p_FormsDirectoryPath + sFormName + ".srf";
            if (sFormName != clsAddOn.CALLAZA_p_PrefixNamespace + "SAPFORM")   // CALLAZA_SAPFORM has no form of its own: host events only
            {
                if (!File.Exists(sFile)) throw new FileNotFoundException("Form definition not found: " + sFile, sFile);
                string sUID = clsAddOn.CALLAZA_m_NewFormUID(sFormName);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(clsAddOn.CALLAZA_m_AssignSboFormEventCall(File.ReadAllText(sFile)));
                foreach (XmlElement e in doc.SelectNodes("//form")) e.SetAttribute("uid", sUID);
                foreach (XmlElement e in doc.SelectNodes("//item[starts-with(@description,'*')]"))   // "*" in description = mandatory
                {
                    XmlElement lbl = doc.SelectSingleNode("//item[@linkto='" + e.GetAttribute("uid") + "']/specific") as XmlElement;
                    callaza_i_htMandatory[e.GetAttribute("uid")] = lbl != null && lbl.GetAttribute("caption") != "" ? lbl.GetAttribute("caption") : e.GetAttribute("uid");
                }
                string sXml = doc.OuterXml;
                CALLAZA_p_SboApplication.LoadBatchActions(ref sXml);
                try { CALLAZA_p_SboForm = CALLAZA_p_SboApplication.Forms.Item(sUID); }
                catch { throw new InvalidOperationException(sFile + ": " + CALLAZA_p_SboApplication.GetLastBatchResults()); }
                clsAddOn.CALLAZA_m_RegisterForm(sUID, this);
                for (int i = 0; i < CALLAZA_p_SboForm.Items.Count; i++)
                {
                    Item it = CALLAZA_p_SboForm.Items.Item(i);
                    CALLAZA_Item ci = new CALLAZA_Item(it, it.UniqueID);
                    CALLAZA_p_Items.CALLAZA_m_Add(ci);
                    if (it.Type == BoFormItemTypes.it_MATRIX) CALLAZA_p_Matrixes.CALLAZA_m_Add(it.UniqueID, new CALLAZA_Matrix(this, (Matrix)it.Specific));
                    if (CALLAZA_Items.CALLAZA_m_ColumnOf(it.UniqueID) == "Code" && CALLAZA_p_PrimaryKeyItem == null) CALLAZA_p_PrimaryKeyItem = ci;   // not its label (LBL_..@)
                }
            }
            if (CALLAZA_p_PrimaryKeyItem == null) CALLAZA_p_PrimaryKeyItem = new CALLAZA_Item(null, "@");   // key held by the form only
        }

        // The add-on releases host objects with Marshal.ReleaseComObject; the stand-ins are no COM objects (Mono refuses them).
        protected static class Marshal
        {
            /// <summary>
            /// For an object that is not a COM object this returns 0, whereas
            /// System.Runtime.InteropServices.Marshal.ReleaseComObject throws an ArgumentException;
            /// for a COM object it passes the call through and returns the new reference count.
            /// </summary>
            public static int ReleaseComObject(object o) { return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0; }
        }

        #region properties
        public string CALLAZA_p_FormName { get; private set; }
        public object CALLAZA_p_ParentObject { get; private set; }
        public CALLAZA_Form CALLAZA_p_CallerForm { get; set; }
        public string CALLAZA_p_SqlSourceFileName { get; private set; }
        public Form CALLAZA_p_SboForm { get; private set; }
        public Application CALLAZA_p_SboApplication { get { return callaza_i_clsAddOn.CALLAZA_p_SboApplication; } }
        public Company CALLAZA_p_SboCompany { get { return callaza_i_clsAddOn.CALLAZA_p_SboCompany; } }
        public CALLAZA_Items CALLAZA_p_Items { get; private set; }
        public CALLAZA_Matrixes CALLAZA_p_Matrixes { get; private set; }
        public CALLAZA_Item CALLAZA_p_PrimaryKeyItem { get; private set; }
        public CALLAZA_Item CALLAZA_p_FocusedItem { get; set; }
        public CALLAZA_AdditiveValues CALLAZA_p_AdditiveValues { get; private set; }
        public CALLAZA_FormDataSupply CALLAZA_p_FormDataSupply { get; private set; }
        public CALLAZA_FormDataProcess CALLAZA_p_FormDataProcess { get; private set; }

        // Items marked as changed (CALLAZA_p_ValueChanged).
        public CALLAZA_Items CALLAZA_p_ItemsChanged
        {
            get
            {
                CALLAZA_Items r = new CALLAZA_Items();
                for (int i = 0; i < CALLAZA_p_Items.Count; i++) if (CALLAZA_p_Items[i].CALLAZA_p_ValueChanged) r.CALLAZA_m_Add(CALLAZA_p_Items[i]);
                return r;
            }
        }
        #endregion

        #region event dispatch
        // Host item event of this form -> CALLAZA_m_<EVENT>_BeforeAction{TRUE|FALSE}(ref ItemEvent, out bool).
        internal void CALLAZA_m_DispatchItemEvent(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            string sName = pVal.EventType.ToString();
            if (sName.StartsWith("et_")) sName = sName.Substring(3);
            MethodInfo m = GetType().GetMethod("CALLAZA_m_" + sName + "_BeforeAction" + (pVal.BeforeAction ? "TRUE" : "FALSE"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(ItemEvent).MakeByRefType(), typeof(bool).MakeByRefType() }, null);
            if (m != null)
            {
                object[] a = new object[] { pVal, true };
                try { m.Invoke(this, a); }
                catch (TargetInvocationException ex) { throw ex.InnerException; }
                BubbleEvent = a[1] is bool ? (bool)a[1] : true;
            }
            if (!pVal.BeforeAction && (pVal.EventType == BoEventTypes.et_FORM_CLOSE || pVal.EventType == BoEventTypes.et_FORM_UNLOAD)) CALLAZA_m_Unregister();
        }

        // Events of the host's own forms reach only the add-on's form without a form file (CALLAZA_SAPFORM).
        internal void CALLAZA_m_DispatchSboItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent) { CALLAZA_m_SboItemEvent(FormUID, ref pVal, out BubbleEvent); }
        internal void CALLAZA_m_DispatchSboFormDataEvent(ref BusinessObjectInfo info, out bool BubbleEvent) { CALLAZA_m_SboFormDataEvent(ref info, out BubbleEvent); }
        internal void CALLAZA_m_CallFormLoadEvent() { CALLAZA_m_FormLoadEvent(); }

        internal void CALLAZA_m_Unregister()
        {
            if (callaza_i_bClosed || CALLAZA_p_SboForm == null) return;
            callaza_i_bClosed = true;
            callaza_i_clsAddOn.CALLAZA_m_UnregisterForm(CALLAZA_p_SboForm.UniqueID);
        }

        // Closes the host form if it is still open (the host then raises FORM_CLOSE).
        internal void CALLAZA_m_Close()
        {
            if (callaza_i_bClosed || CALLAZA_p_SboForm == null) return;
            try { CALLAZA_p_SboForm.Close(); } catch { }
            CALLAZA_m_Unregister();
        }
        #endregion

        #region hooks (defaults do what a base form does)
        protected virtual void CALLAZA_m_SboItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_SboFormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FormLoadEvent() { }

        protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            CALLAZA_Item ci = CALLAZA_p_Items.CALLAZA_m_Find(pVal.ItemUID);
            if (ci != null && (ci.CALLAZA_m_Is(BoFormItemTypes.it_CHECK_BOX) || ci.CALLAZA_m_Is(BoFormItemTypes.it_OPTION_BUTTON))) ci.CALLAZA_p_ValueChanged = true;
            // "1"/"2" are the host's: "2" closes (a user close, so FORM_CLOSE hooks may refuse it), "1" closes in OK mode.
        }
        protected virtual void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_CLICK_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_DOUBLE_CLICK_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_COMBO_SELECT_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; CALLAZA_m_MarkChanged(pVal); }
        protected virtual void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; CALLAZA_m_MarkChanged(pVal); }
        protected virtual void CALLAZA_m_GOT_FOCUS_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            CALLAZA_Item ci = CALLAZA_p_Items.CALLAZA_m_Find(pVal.ItemUID);
            if (ci != null) CALLAZA_p_FocusedItem = ci;
        }
        protected virtual void CALLAZA_m_LOST_FOCUS_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_LOST_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_KEY_DOWN_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_KEY_DOWN_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_CHOOSE_FROM_LIST_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_CHOOSE_FROM_LIST_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_ACTIVATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_RESIZE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
        protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; CALLAZA_m_Unregister(); }

        private void CALLAZA_m_MarkChanged(ItemEvent pVal)
        {
            CALLAZA_Item ci = pVal.ItemChanged ? CALLAZA_p_Items.CALLAZA_m_Find(pVal.ItemUID) : null;
            if (ci != null) ci.CALLAZA_p_ValueChanged = true;
        }

        internal void CALLAZA_m_ResetChanged() { for (int i = 0; i < CALLAZA_p_Items.Count; i++) CALLAZA_p_Items[i].CALLAZA_p_ValueChanged = false; }
        #endregion

        #region modes, enabling, helpers
        public void CALLAZA_m_ModeAdd() { CALLAZA_m_SetMode(BoFormMode.fm_ADD_MODE); }
        public void CALLAZA_m_ModeOk() { CALLAZA_m_SetMode(BoFormMode.fm_OK_MODE); }
        public void CALLAZA_m_ModeUpdate() { CALLAZA_m_SetMode(BoFormMode.fm_UPDATE_MODE); }
        private void CALLAZA_m_SetMode(BoFormMode m) { if (CALLAZA_p_SboForm != null) CALLAZA_p_SboForm.Mode = m; }

        public void CALLAZA_m_SwitchItemEnable(string sItemUID, bool bEnable)
        {
            try { CALLAZA_p_SboForm.Items.Item(sItemUID).Enabled = bEnable; } catch { }   // e.g. the focused item cannot be disabled
        }

        public void CALLAZA_m_SwitchItemsEnable(ArrayList lstItems, bool bEnable)
        {
            if (lstItems != null) foreach (object o in lstItems) CALLAZA_m_SwitchItemEnable(Convert.ToString(o), bEnable);
        }

        // The host's toolbar is not part of the stand-in: only the requested state is kept.
        public void CALLAZA_m_SwitchToolBarIcons(bool bSwitchOff, bool bSwitchFind, bool bSwitchAdd, bool bSwitchPrevious, bool bSwitchNext, bool bSwitchDelete)
        {
            callaza_i_abToolBar = new bool[] { bSwitchOff, bSwitchFind, bSwitchAdd, bSwitchPrevious, bSwitchNext, bSwitchDelete };
        }

        public decimal CALLAZA_m_ParseDecimal(string s) { return callaza_i_clsAddOn.CALLAZA_m_ParseDecimal(s); }
        public int CALLAZA_m_ParseInt(string s) { return callaza_i_clsAddOn.CALLAZA_m_ParseInt(s); }

        // Combo valid values from a select: column 0 = value, column 1 (if any) = description.
        public void CALLAZA_m_SetItemValidValuesDB(ComboBox sboCombo, string sSelect, bool bClearFirst)
        {
            if (bClearFirst) while (sboCombo.ValidValues.Count > 0) sboCombo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            CALLAZA.Base.DataSupply.CALLAZA_DataSupply ds = new CALLAZA.Base.DataSupply.CALLAZA_DataSupply(CALLAZA_p_SboCompany, sSelect);
            try
            {
                for (int r = 0; r < ds.CALLAZA_p_Rows.Count; r++)
                {
                    string v = ds.CALLAZA_p_Rows[r].CALLAZA_p_Columns[0].CALLAZA_p_Value, d = v;
                    try { var c = ds.CALLAZA_p_Rows[r].CALLAZA_p_Columns[1]; if (c != null) d = c.CALLAZA_p_Value; } catch { }
                    try { sboCombo.ValidValues.Add(v, d ?? ""); } catch { }   // duplicate value
                }
            }
            finally { ds.Dispose(); }
        }

        // Choose-from-list on an edit item: host object type, return alias and one condition (alias op value).
        public ChooseFromList CALLAZA_m_SetCFL_Item(Form sboForm, string sItemUID, string sCflUID, string sObjectType, string sAlias,
            BoConditionOperation conditionOperation, string sCondAlias, string sCondValue)
        {
            ChooseFromList cfl = null;
            try { cfl = sboForm.ChooseFromLists.Item(sCflUID); } catch { }
            if (cfl == null)
            {
                ChooseFromListCreationParams p = (ChooseFromListCreationParams)CALLAZA_p_SboApplication.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
                p.MultiSelection = false;
                p.ObjectType = sObjectType;
                p.UniqueID = sCflUID;
                cfl = sboForm.ChooseFromLists.Add(p);
            }
            if (!string.IsNullOrEmpty(sCondAlias))
            {
                Conditions cons = cfl.GetConditions();
                Condition con = cons.Add();
                con.Alias = sCondAlias;
                con.Operation = conditionOperation;
                con.CondVal = sCondValue;
                cfl.SetConditions(cons);
            }
            EditText et = (EditText)sboForm.Items.Item(sItemUID).Specific;
            et.ChooseFromListUID = sCflUID;
            et.ChooseFromListAlias = sAlias;
            return cfl;
        }
        #endregion
    }
}
