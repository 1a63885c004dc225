// Replacement of the maker's framework (CALLAZA.Base): hidden WinForms form that owns a folder dialog; the dialog asks
// through the host's prompt (no desktop dialog is shown).
using System;
using System.Windows.Forms;

namespace CALLAZA.Base.BaseForm
{
    public class CALLAZA_BaseForm : System.Windows.Forms.Form
    {
        private readonly CALLAZA_FolderDialog callaza_i_clsFBD = new CALLAZA_FolderDialog();

        public CALLAZA_BaseForm()
        {
            Opacity = 0;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Size = new System.Drawing.Size(1, 1);
        }

        public CALLAZA_FolderDialog CALLAZA_p_FolderBrowserDialog { get { return callaza_i_clsFBD; } }
    }

    // Folder choice with the members of FolderBrowserDialog the add-on uses, answered on the host's prompt line.
    public class CALLAZA_FolderDialog : IDisposable
    {
        public string Description { get; set; } = "";
        public string SelectedPath { get; set; } = "";

        public DialogResult ShowDialog()
        {
            string s = CALLAZA.Base.AddOn.CALLAZA_AddOn.CALLAZA_m_AskPath(Description == "" ? "Folder" : Description, SelectedPath);
            if (s == "") return DialogResult.Cancel;
            SelectedPath = s;
            return DialogResult.OK;
        }

        public void Dispose() { }
    }
}
