/*
 * A header user control that exposes the BookDesc and BookKey app settings through Desc() and
 * key(); its Page_Load does nothing.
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
    public class Header : System.Web.UI.UserControl
    {
        /// <summary>
        /// 该头部-CS文件中定义公共方法、属性和过程
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 读取Desc
        /// </summary>
        public string Desc()
        {
             // Each call reads the setting through SqlHelper.GetConfigString, with no caching
             // here.
             return SqlHelper.GetConfigString("BookDesc");
        }

        /// <summary>
        /// 读取key
        /// </summary>
        public string key()
        {
            return SqlHelper.GetConfigString("BookKey");
        }
    }
}
