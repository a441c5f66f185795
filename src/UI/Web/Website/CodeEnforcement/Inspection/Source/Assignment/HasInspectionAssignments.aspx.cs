using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement {
	/// <summary>
	/// Page titled "Assignments Exist". Its label, group box, button and navigation bar bind to
	/// markup controls by field name, and Page_Load does nothing.
	/// </summary>
	public class HasInspectionAssignments : Welririx.UI.Web.Controls.Page {
		protected System.Web.UI.WebControls.Label Label1;
		protected GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected NavigationBar NavigationBar1;
		private void Page_Load(object sender, System.EventArgs e) {}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			base.HeaderTitle = "Assignments Exist";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}}
