// The add-on's licence order form: shows the order text (Templates/Objednavka%par%.txt) filled with the request data of FDLICR.
using System;
using System.Collections;
using System.IO;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Objednavka licencie: text sablony s doplnenymi udajmi ziadosti (parent CALLAZA_FDLICR).
    /// Items: CALLAZA_T (text objednavky), "1" potvrdit, "2" zrusit.
    /// </summary>
    public class CALLAZA_FDLICP : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region Deklaracie
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Parent request form. It supplies the parameters in CALLAZA_p_Params and receives the
        /// order text and the accept flag. It is null unless the parent's type is exactly
        /// CALLAZA_FDLICR.
        /// </summary>
        private CALLAZA_FDLICR callaza_i_clsFDLICR;
        private string callaza_i_sFormName = "CALLAZA_FDLICP";
        private string callaza_i_sErrMsg = string.Empty;
        #endregion

        #region Construktor + Properties
        public CALLAZA_FDLICP(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) :
            base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            if (callaza_a_ParentObject != null && this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FDLICR")
                callaza_i_clsFDLICR = (CALLAZA_FDLICR)this.CALLAZA_p_ParentObject;
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        #endregion

        #region Handle Events
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Runs only after a successful press and only when the parent is known. OK copies the
        /// edited text to the parent, marks the order accepted and closes the form. Cancel clears
        /// the text and the flag but does not close the form here.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ActionSuccess && callaza_i_clsFDLICR != null)
                {
                    switch (pVal.ItemUID)
                    {
                        case "1":
                            // potvrdena objednavka: text ide do ziadosti (a do tela e-mailu)
                            callaza_i_clsFDLICR.CALLAZA_p_TextOBJ = this.CALLAZA_p_Items["CALLAZA_T"].CALLAZA_p_ValueConverted;
                            // The parent gets the text first and then the accept flag, so an
                            // accepted order always carries the text shown at that moment.
                            callaza_i_clsFDLICR.CALLAZA_p_Accept = true;
                            this.CALLAZA_p_SboForm.Close();
                            break;
                        // Cancel resets both values, so an order accepted earlier is not left
                        // behind after a later cancel.
                        case "2":
                            callaza_i_clsFDLICR.CALLAZA_p_TextOBJ = "";
                            callaza_i_clsFDLICR.CALLAZA_p_Accept = false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            // Called outside the try, so BubbleEvent is always assigned, even after an error.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion

        #region Metody
        /// <summary>
        /// Nacita sablonu objednavky a doplni %ClientName%, %LStop%, %PartnerN%, %SenderN%, %SenderE%,
        /// %SenderT% a %Licencia% (Y = nova licencia, N = predlzenie) z parametrov FDLICR.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            // The text starts empty, so without a parent or a template file CALLAZA_T is set to
            // "". Before display, "\r\n" is turned into "\r" first and then any lone "\n" into
            // "\r", so each template line break becomes exactly one "\r".
            string callaza_l_sText = "";
            try
            {
                if (callaza_i_clsFDLICR != null)
                {
                    Hashtable callaza_l_htParams = callaza_i_clsFDLICR.CALLAZA_p_Params;
                    // A missing "File" parameter gives "", which takes the error branch below.
                    string callaza_l_sFile = callaza_l_htParams.ContainsKey("File") ? callaza_l_htParams["File"].ToString() : "";

                    if (callaza_l_sFile != "" && File.Exists(callaza_l_sFile))
                    {
                        // The template is read as UTF-8.
                        callaza_l_sText = File.ReadAllText(callaza_l_sFile, System.Text.Encoding.UTF8);
                        // Each %Key% placeholder is replaced with its parameter value. A missing
                        // key makes the Hashtable indexer return null, which is written as "". For
                        // example, ClientName "ABC" turns "%ClientName%" into "ABC".
                        foreach (string callaza_l_sKey in new string[] { "ClientName", "LStop", "PartnerN", "SenderN", "SenderE", "SenderT" })
                        {
                            string callaza_l_sValue = callaza_l_htParams[callaza_l_sKey] == null ? "" : callaza_l_htParams[callaza_l_sKey].ToString();
                            callaza_l_sText = callaza_l_sText.Replace("%" + callaza_l_sKey + "%", callaza_l_sValue);
                        }
                        // Only a boxed bool true counts as a new licence. A string "Y", any other
                        // type or a missing key gives "N".
                        bool callaza_l_bLic = callaza_l_htParams["Licencia"] is bool && (bool)callaza_l_htParams["Licencia"];
                        callaza_l_sText = callaza_l_sText.Replace("%Licencia%", callaza_l_bLic ? "Y" : "N");
                    }
                    else
                    {
                        // The message comes from the language resources for this form, and the
                        // text stays empty.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                // riadky sablony -> riadky textoveho pola
                this.CALLAZA_p_Items["CALLAZA_T"].CALLAZA_p_ValueConverted = callaza_l_sText.Replace("\r\n", "\r").Replace("\n", "\r");
            }
            catch (Exception ex)
            {
                // Errors go up to the load event.
                throw ex;
            }
        }
        #endregion
    }
}
