/*
 * The public table of contents. It reads every item from Rss.xml, extracts the title and link text
 * from each item's markup, and binds them to Data_Book, with BContent carrying the link. The list
 * is cached in Session["ml"], so a visitor keeps seeing the first list loaded in their session
 * even after Rss.xml is rebuilt. sub shortens long titles for display.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Collections.Generic;

namespace Book
{
    public class index : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected global::Book.Control.Header Header1;
        protected DataList Data_Book;
        protected global::Book.Control.Footer Footer1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Data();
            }
        }

        /// <summary>
        /// 截取字符串
        /// </summary>
        public string sub(string s)
        {
            // Strings over 15 characters keep their first 14 characters plus "..."; for example, a
            // 20-character title becomes 17 characters. A 15-character string is returned
            // unchanged.
            if (s.Length > 15)
            {
                s = s.Substring(0, 14) + "...";
            }
            return s;
        }

        /// <summary>
        /// 导入Rss.xml
        /// </summary>
        public void Data()
        {
            IList<Books> list = new List<Books>();
            if (Session["ml"] == null)
            {
                string path = Server.MapPath("~/Rss.xml");
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNodeList items = xmlDoc.SelectNodes("//item");

                foreach (XmlNode li in items)
                {
                    // 7 is the length of "<title>", and the title runs up to the next '<'. For
                    // example, "<item><title>Ch 1</title>" gives "Ch 1". Because OuterXml is
                    // escaped markup, a title "a&b" comes out as "a&amp;b".
                    int Titlepos1 = li.OuterXml.IndexOf("<title>") + 7;
                    string Title = li.OuterXml.Substring(Titlepos1);
                    Title = Title.Substring(0, Title.IndexOf("<"));

                    // 6 is the length of "<link>", and the link text is extracted the same way as
                    // the title.
                    int pos1 = li.OuterXml.IndexOf("<link>") + 6;
                    string Link = li.OuterXml.Substring(pos1);
                    Link = Link.Substring(0, Link.IndexOf("<"));

                    Books bk = new Books()
                    {
                        Btitle = Title,
                        BContent = Link
                    };
                    list.Add(bk);
                }
                Session["ml"] = list;
            }
            else
            {
                // The as-cast gives null if the session value holds some other type.
                list = Session["ml"] as IList<Books>;
            }

            Data_Book.DataSource = list;
            Data_Book.DataBind();
        }
    }
}
