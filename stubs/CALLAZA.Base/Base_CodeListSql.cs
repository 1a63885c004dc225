// Replacement of the maker's framework (CALLAZA.Base): imports a code-list XML into user tables and deletes the imported rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Record;

namespace CALLAZA.Base.CodeListSql
{
    using Company = SAPbobsCOM.Company;
    using DataTable = System.Data.DataTable;

    /// <summary>
    /// Code-list XML (validated against the XSD when that file exists):
    /// &lt;CodeList lng="SK" version="1"&gt;&lt;Table name="CALLAZA_PKDPH"&gt;&lt;Row Code="1" Name="1" U_CALLAZA_KDP="V20" .../&gt;&lt;/Table&gt;&lt;/CodeList&gt;.
    /// Each Row is written to [@name] (a row with the same Code is replaced); a table with the marker field
    /// U_&lt;ns&gt;CALLAZA gets it set to "CALLAZA", so CALLAZA_m_DeleteCodeListFromSQL can remove the imported rows.
    /// </summary>
    public class CALLAZA_CodeListSQL
    {
        readonly CALLAZA_AddOn callaza_i_AddOn;
        readonly Company callaza_i_Company;
        readonly string callaza_i_sXsd;

        public CALLAZA_CodeListSQL(CALLAZA_AddOn addOn, Company sboCompany, string sCodeListPathAndNameXSD)
        {
            callaza_i_AddOn = addOn; callaza_i_Company = sboCompany; callaza_i_sXsd = sCodeListPathAndNameXSD;
            CALLAZA_p_ImportedCodeListLng = ""; CALLAZA_p_ImportedCodeListVersion = ""; CALLAZA_p_ErrorMsg = "";
        }

        /// <summary>lng attribute of the imported code list.</summary>
        public string CALLAZA_p_ImportedCodeListLng { get; private set; }
        /// <summary>version attribute of the imported code list.</summary>
        public string CALLAZA_p_ImportedCodeListVersion { get; private set; }
        public bool CALLAZA_p_InsertCodeListOK { get; private set; }
        /// <summary>Why the last import failed.</summary>
        public string CALLAZA_p_ErrorMsg { get; private set; }
        /// <summary>Select of the version row to stamp: columns Code and (optionally) U_CALLAZA_LNGM; a different non-empty language refuses the import.</summary>
        public string CALLAZA_p_SelectVERLanguage { get; set; }
        /// <summary>After a successful import: record of that version row with U_CALLAZA_VRCL = code-list version (null when no row); the caller runs CALLAZA_m_Update.</summary>
        public CALLAZA_Record CALLAZA_p_UpdateVERRecord { get; private set; }

        public event callaza_DeletingEventHandler callaza_Deleting;
        public event callaza_InsertingEventHandler callaza_Inserting;

        /// <summary>Deletes, in every table having the field sMarkerField (e.g. U_CALLAZA_CALLAZA), the rows whose marker is sMarkerValue.</summary>
        public void CALLAZA_m_DeleteCodeListFromSQL(string sMarkerField, string sMarkerValue)
        {
            string alias = sMarkerField.StartsWith("U_") ? sMarkerField.Substring(2) : sMarkerField;
            List<string> tables = new List<string>();
            foreach (DataRow dr in CALLAZA_DI.Query(callaza_i_Company, "SELECT TableID FROM CUFD WHERE AliasID=" + CALLAZA_DI.Quote(alias)).Rows)
            {
                string t = CALLAZA_DI.ToText(dr[0]).Trim();
                if (t.StartsWith("@")) tables.Add(t);
            }
            for (int i = 0; i < tables.Count; i++)
            {
                CALLAZA_DI.Exec(callaza_i_Company, "DELETE FROM [" + tables[i] + "] WHERE [U_" + alias + "]=" + CALLAZA_DI.Quote(sMarkerValue));
                callaza_DeletingEventHandler h = callaza_Deleting;
                if (h != null) h(this, new CALLAZA_DeletingEventArgs(tables[i], i + 1, tables.Count));
            }
        }

        public void CALLAZA_m_InsertCodeListToSQL(string sCodeListPathAndNameXML)
        {
            CALLAZA_p_InsertCodeListOK = false;
            CALLAZA_p_UpdateVERRecord = null;
            try
            {
                XmlDocument doc = Load(sCodeListPathAndNameXML);
                XmlElement root = doc.DocumentElement;
                CALLAZA_p_ImportedCodeListLng = root.GetAttribute("lng");
                CALLAZA_p_ImportedCodeListVersion = root.GetAttribute("version");
                string verCode = VersionRow();
                XmlNodeList tables = root.SelectNodes("Table");
                int max = root.SelectNodes("Table/Row").Count, current = 0;
                string marker = "U_" + (callaza_i_AddOn.CALLAZA_p_PrefixNamespace2 != "" ? callaza_i_AddOn.CALLAZA_p_PrefixNamespace2 : callaza_i_AddOn.CALLAZA_p_PrefixNamespace) + "CALLAZA";
                foreach (XmlElement t in tables)
                {
                    string name = t.GetAttribute("name").TrimStart('@');
                    bool hasMarker = CALLAZA_DI.Query(callaza_i_Company, "SELECT AliasID FROM CUFD WHERE TableID=" + CALLAZA_DI.Quote("@" + name) + " AND AliasID=" + CALLAZA_DI.Quote(marker.Substring(2))).Rows.Count > 0;
                    XmlNodeList rows = t.SelectNodes("Row");
                    for (int i = 0; i < rows.Count; i++)
                    {
                        CALLAZA_Record rec = new CALLAZA_Record(callaza_i_Company, name);
                        foreach (XmlAttribute a in rows[i].Attributes)
                        {
                            if (a.Name == "Code") rec.CALLAZA_p_Code = a.Value;
                            else if (a.Name == "Name") rec.CALLAZA_p_Name = a.Value;
                            else rec.CALLAZA_m_SetUserFieldAndValue(a.Name, a.Value);
                        }
                        if (hasMarker) rec.CALLAZA_m_SetUserFieldAndValue(marker, "CALLAZA");
                        if (rec.CALLAZA_p_Code != "" && rec.CALLAZA_m_Exists()) rec.CALLAZA_m_Delete();
                        CALLAZA_RecordResult r = rec.CALLAZA_m_Add();
                        if (r.CALLAZA_p_IsError) throw new Exception(r.CALLAZA_p_ErrorDescription);
                        current++;
                        Raise(name, rec.CALLAZA_p_Code, "", current, max, i + 1, rows.Count);
                    }
                }
                if (verCode != null)
                {
                    CALLAZA_p_UpdateVERRecord = new CALLAZA_Record(callaza_i_Company, callaza_i_AddOn.CALLAZA_p_PrefixNamespace + "VER");
                    CALLAZA_p_UpdateVERRecord.CALLAZA_p_Code = verCode;
                    CALLAZA_p_UpdateVERRecord.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_VRCL", CALLAZA_p_ImportedCodeListVersion);
                }
                CALLAZA_p_InsertCodeListOK = true;
            }
            catch (Exception ex)
            {
                CALLAZA_p_ErrorMsg = ex.Message;
                Raise("", "", ex.Message, 0, 0, 0, 0);
            }
        }

        void Raise(string table, string obj, string message, int current, int max, int row, int rows)
        {
            callaza_InsertingEventHandler h = callaza_Inserting;
            if (h != null) h(this, new CALLAZA_InsertingEventArgs(table, obj, message, current, max, row, rows));
        }

        XmlDocument Load(string xml)
        {
            XmlReaderSettings s = new XmlReaderSettings();
            if (!string.IsNullOrEmpty(callaza_i_sXsd) && File.Exists(callaza_i_sXsd))
            {
                s.Schemas.Add(null, callaza_i_sXsd);
                s.ValidationType = ValidationType.Schema;
            }
            XmlDocument doc = new XmlDocument();
            using (XmlReader r = XmlReader.Create(xml, s)) doc.Load(r);
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "CodeList") throw new XmlException("Not a code list: " + xml);
            return doc;
        }

        static string Lng(string s) { s = s.ToUpperInvariant(); return s == "SVK" ? "SK" : s == "CZE" ? "CZ" : s; }

        /// <summary>Code of the version row from CALLAZA_p_SelectVERLanguage (null without select or row); throws on a language mismatch.</summary>
        string VersionRow()
        {
            if (string.IsNullOrEmpty(CALLAZA_p_SelectVERLanguage)) return null;
            DataTable dt = CALLAZA_DI.Query(callaza_i_Company, CALLAZA_p_SelectVERLanguage);
            if (dt.Rows.Count == 0) return null;
            string lng = dt.Columns.Contains("U_CALLAZA_LNGM") ? CALLAZA_DI.ToText(dt.Rows[0]["U_CALLAZA_LNGM"]).Trim() : "";
            if (lng != "" && CALLAZA_p_ImportedCodeListLng != "" && Lng(lng) != Lng(CALLAZA_p_ImportedCodeListLng))
                throw new Exception("Code list language " + CALLAZA_p_ImportedCodeListLng + " differs from the add-on's " + lng);
            return CALLAZA_DI.ToText(dt.Columns.Contains("Code") ? dt.Rows[0]["Code"] : dt.Rows[0][0]).Trim();
        }
    }
}
