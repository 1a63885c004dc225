// Replacement of the maker's framework (CALLAZA.Base): applies valid values of user fields (UserFieldsMD) from an XML file.
using System;
using System.Data;
using System.IO;
using System.Xml;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.DataSupply;
using SAPbobsCOM;

namespace CALLAZA.Base.UdfProcessor
{
    /// <summary>
    /// XML (validated against the XSD when that file exists; a missing XML file means nothing to do):
    /// &lt;ComboUdf&gt;&lt;Field table="@CALLAZA_PNAS" name="CALLAZA_DPUZ"&gt;&lt;ValidValue value="1" description="..."/&gt;...&lt;/Field&gt;&lt;/ComboUdf&gt;.
    /// table: "@" + user table or a host table (OINV); name without "U_". Existing values get the description,
    /// new values are added; the field is saved by UserFieldsMD.Update. A field that does not exist is an error.
    /// </summary>
    public class CALLAZA_UdfProcessor
    {
        readonly CALLAZA_Bussiness callaza_i_Bussiness;

        public CALLAZA_UdfProcessor(CALLAZA_Bussiness bussiness) { callaza_i_Bussiness = bussiness; }

        public void CALLAZA_m_StartUdfProcessing(string sUdfXMLFile, string sUdfXSDFile)
        {
            if (!File.Exists(sUdfXMLFile)) return;
            XmlReaderSettings s = new XmlReaderSettings();
            if (!string.IsNullOrEmpty(sUdfXSDFile) && File.Exists(sUdfXSDFile)) { s.Schemas.Add(null, sUdfXSDFile); s.ValidationType = ValidationType.Schema; }
            XmlDocument doc = new XmlDocument();
            using (XmlReader r = XmlReader.Create(sUdfXMLFile, s)) doc.Load(r);
            Company company = callaza_i_Bussiness.CALLAZA_p_SboCompany;
            foreach (XmlElement f in doc.SelectNodes("/ComboUdf/Field"))
            {
                string table = f.GetAttribute("table"), name = f.GetAttribute("name");
                if (name.StartsWith("U_")) name = name.Substring(2);
                string id = callaza_i_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT FieldID FROM CUFD WHERE TableID=" + CALLAZA_DI.Quote(table) + " AND AliasID=" + CALLAZA_DI.Quote(name));
                UserFieldsMD md = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                if (id == "" || !md.GetByKey(table, callaza_i_Bussiness.CALLAZA_m_ParseInt(id))) throw new Exception("CALLAZA_UdfProcessor :: no user field " + table + ".U_" + name);
                ValidValuesMD vv = md.ValidValues;
                foreach (XmlElement v in f.SelectNodes("ValidValue"))
                {
                    string value = v.GetAttribute("value"), descr = v.GetAttribute("description");
                    int line = -1;
                    for (int i = 0; i < vv.Count; i++) { vv.SetCurrentLine(i); if (vv.Value == value) { line = i; break; } }
                    if (line < 0)
                    {
                        if (vv.Count > 0) { vv.SetCurrentLine(vv.Count - 1); if (vv.Value != "") vv.Add(); }
                        vv.Value = value;
                    }
                    vv.Description = descr;
                }
                if (md.Update() != 0) throw new Exception("CALLAZA_UdfProcessor :: " + table + ".U_" + name + " :: " + CALLAZA_DI.LastError(company));
            }
        }
    }
}
