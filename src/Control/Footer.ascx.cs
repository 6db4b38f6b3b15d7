/*
 * A footer user control that, on the first load, checks that the legal element's markup still
 * contains a fixed marker string. If the marker is absent, it writes an alert script that sends
 * the browser away.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book.Control
{
    public class Footer : System.Web.UI.UserControl
    {
        protected HtmlGenericControl legal;

        /// <summary>
        /// 该版权-CS文件中定义公共方法、属性和过程
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                dt(); 
            }
        }
        
        /// <summary>
        /// 版权检测--不可更改
        /// </summary>
        public void dt()
        {
            try
            {
                // IndexOf here is case-sensitive. If the legal element is missing, reading
                // InnerHtml throws; the catch block handles that the same way as a missing marker.
                if (legal.InnerHtml.IndexOf("FENLEREL") < 0)
                {
                    Response.Write("<script>alert('请勿更改版权,请还原Footer.ascx文件');location.href='http://www.fenlerel.com'</script>");
                }
            }
            catch (System.Exception)
            {
                Response.Write("<script>alert('请勿更改版权,请还原Footer.ascx文件');location.href='http://www.fenlerel.com'</script>");
            }
        }
    }
}
