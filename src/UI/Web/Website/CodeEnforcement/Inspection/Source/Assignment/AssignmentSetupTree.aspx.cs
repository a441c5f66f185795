using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.Core;

namespace Welririx.CDR.CodeEnforcement {
	/// <summary>
	/// Field names must match the control IDs in the page markup for binding.
	/// </summary>
	public class AssignmentSetupTree : Welririx.UI.Web.Controls.Page {
		protected NavigationBar nbCaseWorkflowManager;
		protected MenuCommand mcCreateFeeGroup;
		protected MenuCommand mcCreateFeeType;
		protected TreeNodeWeb treeNodePermitSetup;
		protected GroupBox GroupBox1;
		protected GroupBox GroupBox2;
		protected Splitter Splitter1;
		protected Tree trCaseTypeTree;
		protected UserControlContainer uccTypes;
		private void Page_Load(object sender, System.EventArgs e) {}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// HeaderTitle is set in InitializeComponent, which runs before base.OnInit, so the
			// title is in place while the base page initialises.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			base.HeaderTitle = "Process Manager";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
