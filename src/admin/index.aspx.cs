/*
 * The admin login page. It compares the trimmed name and password with the BookUserName and
 * BookUserPass app settings. On a match it stores the entered name in Session["LOGIN"], which the
 * admin and setup pages check, and goes to Main.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book.admin
{
    public class index : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txtName;
        protected TextBox txtPass;
        protected Button btndl;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 登陆
        /// </summary>
        protected void btndl_Click(object sender, EventArgs e)
        {
            // Both values must match exactly after trimming. On a failed login nothing is written
            // and the page simply re-renders.
            if (txtName.Text.Trim() == SqlHelper.GetConfigString("BookUserName") && txtPass.Text.Trim() == SqlHelper.GetConfigString("BookUserPass"))
            {
                Session["LOGIN"] = txtName.Text;
                Response.Redirect("Main.aspx");
            }
        }
    }
}
