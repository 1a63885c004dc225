using System;
using System.Windows.Forms;
using System.Drawing;
using SBO.CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
	/// <summary>
	/// Summary description for CALLAZA_StartForm.
	/// </summary>
	public class CALLAZA_StartForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.Container components;

        // *********************************************************************
        //  CALLAZA_AddOn from CALLAZA_Base.dll
        // *********************************************************************
        private CALLAZA_AddOn callaza_i_clsAddOn;
        // ** Do not delete these lines!!!!!
        private string callaza_i_sPrefixNamespace2 = ""; //namespace prefix used for the Menu and forms
        // ** End Do not delete

        // ----------------------------------------------------------------
        //  Declares Add-On name, Prefix, connection mode..etc
        // ----------------------------------------------------------------
        private string callaza_i_sAddOnName = "REGPOKLADNA";
        /// <summary>
        /// The code and prefix below are passed to CALLAZA_AddOn at load, so changing them changes
        /// how the add-on is registered with the host.
        /// </summary>
        private string callaza_i_sAddOnCode = "RP";
        private string callaza_i_sAddOnPrefix = "P";
        
        /// <summary>
        /// Passed to CALLAZA_AddOn as the last constructor argument, the table prefix.
        /// </summary>
        private int callaza_i_iTablePrefix = 1;
        /// <summary>
        /// Passed as the connect mode argument; the value here is "B".
        /// </summary>
        private string callaza_i_sConnectMode = "B";
        
        // ----------------------------------------------------------------
        //  Declare Share directory folder here
        // ----------------------------------------------------------------
       
        private string callaza_i_sForms = "Forms";			
        /// <summary>
        /// Each folder name is passed to CALLAZA_AddOn alongside Application.StartupPath, so a
        /// folder renamed on disk must be renamed here too.
        /// </summary>
        private string callaza_i_sMenu = "Menu";				
        private string callaza_i_sCodeList = "CodeList";	
        private string callaza_i_sHelp = "Help";				
        private string callaza_i_sImages = "Images";		
        private string callaza_i_sMessages = "Messages";	
        private string callaza_i_sReports = "Reports";	    
        private string callaza_i_sRpt = "Rpt";				
        private string callaza_i_sSchema = "Schema";		
        private string callaza_i_sSqlSource = "SqlSource";	
        private string callaza_i_sTemplates = "Templates";	

        /// <summary>
        /// The form exists only to host the add-on. It is disabled, fully transparent, minimized
        /// and kept out of the taskbar, so the user never sees it.
        /// </summary>
        public CALLAZA_StartForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are released here, and only when Dispose was called
			// explicitly rather than from the finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(115, 26);
            this.ControlBox = false;
            this.Enabled = false;
            this.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CALLAZA_StartForm";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.CALLAZA_StartForm_Load);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]

		static void Main() 
		{
			// Application.Run keeps the process alive after load, so the add-on stays connected
			// until the message loop ends.
			try
			{
				Application.Run(new CALLAZA_StartForm());
			}
			catch( System.Exception ex)
			{
				// Errors that escape the message loop are only shown in a message box, after which
				// Main returns and the process ends.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The host connection is made on Load, not in the constructor, so it runs only once the
		/// message loop has started.
		/// </summary>
		private void CALLAZA_StartForm_Load(object sender, System.EventArgs e)
		{
			try
			{
                // Argument order must follow the CALLAZA_AddOn constructor, because most arguments
                // are strings and a swap would still compile.
                callaza_i_clsAddOn = new CALLAZA_AddOn(callaza_i_sAddOnName, // Addon's name
                                                callaza_i_sAddOnPrefix,	// Add-On's Prefix
                                                callaza_i_sConnectMode, // Connect Mode (Multiple or Single)
                                                Application.StartupPath, // start folder
                                                callaza_i_sForms, // Add-On's Form folder
                                                callaza_i_sMenu, // Add-On's Menu folder
                                                callaza_i_sCodeList, // Add-On's Codelist folder 
                                                callaza_i_sHelp, // Add-On's Help folder
                                                callaza_i_sMessages, // Add-On's Messages folder
                                                callaza_i_sReports,	// Alias for Rpt
                                                callaza_i_sRpt,		// Add-On's Crystal Report folder
                                                callaza_i_sSchema,	// Add-On's Schema folder
                                                callaza_i_sSqlSource,	// Add-On's Sql Source folder
                                                callaza_i_sImages, // Add-On's images forlder
                                                callaza_i_sTemplates,
                                                callaza_i_sPrefixNamespace2,  // Add-On's prefix that uses in UDO and UDT
                                                callaza_i_sAddOnCode, // Add-On's code that uses for license
                                                callaza_i_iTablePrefix); // Table's Prefix

            }
			catch( System.Exception ex)
			{
				// Rethrowing with "throw ex" resets the stack trace to this line.
				throw ex;
			}
		}
	}
}
