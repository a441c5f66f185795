using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>
    /// Code-behind for the assignment group page. The grid's add, update and delete checks run in
    /// AssignmentGroupApplet, whose PageUrl points here.
    /// </summary>
    public class AssignmentGroup : Welririx.UI.Web.Controls.Page
    {
        protected NavigationBar NavigationBar1;
        protected GridColumn gcAGKey;
        protected GridColumn gcGroup;
        protected GridColumn gcObjectModel;
        protected GridColumn gcProperties;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected GridColumn gcEffectiveDate;
        protected GridColumn gcExpireDate;
        /// <summary>
        /// AssignmentGroupApplet finds this grid's rendered control ID by the suffix
        /// "gdAssignmentGroup", so renaming it breaks its validation messages.
        /// </summary>
        protected Grid gdAssignmentGroup;
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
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
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
