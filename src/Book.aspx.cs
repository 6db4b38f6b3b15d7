/*
 * Shows one chapter. On the first load it reads BID from the query string, fills T and H with that
 * chapter's title and content through BookService.selete, and builds the previous and next links
 * from BookService.SID and XID. The WebSystemWJT setting chooses between "/Book/{id}.html" links
 * and "/Book.aspx?BID={id}" links. BID() reparses the query string on every call.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Book
{
    public class Book : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected global::Book.Control.Header Header1;
        protected HtmlGenericControl T;
        protected HtmlGenericControl H;
        protected HyperLink HLink_Syy;
        protected HyperLink HLink_Xyy;
        protected global::Book.Control.Footer Footer1;

        /// <summary>
        /// Content and links are filled only on the initial request, not on postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Data();
                URL(); 
            }
        }

        /// <summary>
        /// 获取章节ID
        /// </summary>
        public int BID()
        {
            // A missing BID reaches Convert.ToInt32 as null and gives 0. A non-numeric or
            // out-of-range value throws; the alert-and-redirect script is written and 0 is
            // returned.
            try
            {
                return Convert.ToInt32(Request.QueryString["BID"]);
            }
            catch (System.Exception)
            {
                Response.Write("<script>alert('对不起,请您不要尝试破坏程序');document.location.replace('/index.aspx');</script>");
            }
            return 0;
        }

        /// <summary>
        /// 读取章节标题
        /// </summary>
        public string title()
        {
            string str = "";
            try
            {
                // Any exception from the lookup is swallowed and the empty title is returned.
                Books bk = BookService.selete(BID());
                if (bk != null)
                {
                    str = bk.Btitle;
                }
                else
                {
                    Response.Write("<script>alert('对不起,找不到该章节,请联系管理员');document.location.replace('/index.aspx');</script>");
                }
            }
            catch (System.Exception)
            {
                
            }
            return str;
        }

        /// <summary>
        /// 读取章节内容
        /// </summary>
        public void Data()
        {
            try
            {
                // A missing chapter writes the alert-and-redirect script. Any exception from the
                // lookup is swallowed, so T and H keep whatever the markup gave them.
                Books bk = BookService.selete(BID());
                if (bk != null)
                {
                    T.InnerHtml = bk.Btitle;
                    H.InnerHtml = bk.BContent;
                }
                else
                {
                    Response.Write("<script>alert('对不起,找不到该章节,请联系管理员');document.location.replace('/index.aspx');</script>");
                }
            }
            catch (System.Exception)
            {
                
            }
        }

        /// <summary>
        /// 生成上一页和下一页URL
        /// </summary>
        private void URL()
        {
            string sy = SqlHelper.GetConfigString("WebSystemWJT");
            // SID returns 0 when there is no earlier chapter or the query fails; the previous link
            // then points back at the current chapter. For example, with chapters 3, 4 and 7 and
            // BID 3, the previous link goes to 3 and the next link to 4.
            int s = BookService.SID(BID());
            if (s!=0)
            {
                // This is an exact string comparison, so any other value, including a missing
                // setting, gives query-string links.
                if (sy == "True")
                {
                    HLink_Syy.NavigateUrl = "/Book/" + s + ".html";
                }
                else
                {
                    HLink_Syy.NavigateUrl = "/Book.aspx?BID=" + s;
                }
            }
            else
            {
                if (sy == "True")
                {
                    HLink_Syy.NavigateUrl = "/Book/" + BID() + ".html";
                }
                else
                {
                    HLink_Syy.NavigateUrl = "/Book.aspx?BID=" + BID();
                }
            }

            // The same rule applies to the next link: 0 from XID means the last chapter, so the
            // link stays on the current one.
            int x = BookService.XID(BID());
            if (x != 0)
            {
                if (sy == "True")
                {
                    HLink_Xyy.NavigateUrl = "/Book/" + x + ".html";
                }
                else
                {
                    HLink_Xyy.NavigateUrl = "/Book.aspx?BID=" + x;
                }
            }
            else
            {
                if (sy == "True")
                {
                    HLink_Xyy.NavigateUrl = "/Book/" + BID() + ".html";
                }
                else
                {
                    HLink_Xyy.NavigateUrl = "/Book.aspx?BID=" + BID();
                }
            }
        }
    }
}
