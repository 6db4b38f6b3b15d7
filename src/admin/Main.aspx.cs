/*
 * The admin page for chapters. It adds or updates a chapter from the title box and editor, handles
 * edit and delete commands from the grid, and rebuilds Rss.xml. A rebuild runs three steps in
 * order. First, del removes every channel from the rss root. Next, Channel appends a new channel
 * with the book name, author and description. Finally, Rss appends one item per chapter in
 * ascending BID order. Each step reloads Rss.xml from disk and saves it, and the shared xmlDoc
 * field holds only the latest step's document. Edit mode is carried between postbacks by the
 * button text and the hidden BIDs field.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Book.admin
{
    public class Main : System.Web.UI.Page
    {
        public XmlDocument xmlDoc;
        protected HtmlForm form1;
        protected HtmlInputHidden BIDs;
        protected GridView GridView_Book;
        protected TextBox txtBookTitle;
        protected HtmlTextArea editor_id;
        protected Button btnadd;
        protected Button btnRss;
        protected ObjectDataSource ObjectData;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Any request without a LOGIN session value is sent back to the site's index.aspx.
            if (Session["LOGIN"] == null)
            {
                Response.Redirect("~/index.aspx");
            }
        }

        /// <summary>
        /// 创建Rss.xml
        /// </summary>
        public void Rss()
        {
            // del has to run before Channel; otherwise each rebuild would add another channel to
            // the feed.
            del();
            string sy = SqlHelper.GetConfigString("WebSystemWJT");
            string url = HttpContext.Current.Request.Url.Host;
            Channel(url);
            // selete("") returns every chapter in ascending BID order.
            foreach (Books bk in BookService.selete(""))
            {
                // The file is loaded and saved once per chapter, so n chapters mean n
                // load-and-save cycles. SelectSingleNode takes the first channel under rss, which
                // after del and Channel is the newly added one.
                string path = Server.MapPath("~/Rss.xml");
                xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNode node = xmlDoc.SelectSingleNode("rss");
                XmlNode channel = node.SelectSingleNode("channel");
                XmlElement item = xmlDoc.CreateElement("item");

                XmlElement title = xmlDoc.CreateElement("title");
                title.InnerText = bk.Btitle;
                item.AppendChild(title);

                XmlElement link = xmlDoc.CreateElement("link");
                if (sy == "True")
                {
                    link.InnerText = "http://" + url + "/book/" + bk.BID + ".html";
                }
                else
                {
                    link.InnerText = "http://" + url + "/Book.aspx?BID=" + bk.BID;
                }
                item.AppendChild(link);

                XmlElement author = xmlDoc.CreateElement("author");
                author.InnerText = SqlHelper.GetConfigString("BookAuthor");
                item.AppendChild(author);

                XmlElement pubDate = xmlDoc.CreateElement("pubDate");
                // The value is the rebuild time formatted in the server's current culture, not the
                // chapter's own time, so all items get nearly the same value.
                pubDate.InnerText = DateTime.Now.ToString();
                item.AppendChild(pubDate);

                XmlElement description = xmlDoc.CreateElement("description");
                // The description keeps at most the first 100 characters of the content; for
                // example, 250 characters become 100. Setting InnerText escapes any markup in the
                // content.
                if (bk.BContent.Length > 100)
                {
                    description.InnerText = bk.BContent.Substring(0, 100);
                }
                else
                {
                    description.InnerText = bk.BContent;
                }
                item.AppendChild(description);

                channel.AppendChild(item);

                xmlDoc.Save(path);
            }
        }

        /// <summary>
        /// 创建Rss.xml的channel节点
        /// </summary>
        public void Channel(string url)
        {
            string path = Server.MapPath("~/Rss.xml");
            xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            XmlNode node = xmlDoc.SelectSingleNode("rss");

            XmlElement channel = xmlDoc.CreateElement("channel");

            XmlElement title = xmlDoc.CreateElement("title");
            // The channel title joins the book name, the author and a fixed suffix with " - ".
            title.InnerText = SqlHelper.GetConfigString("BookName") + " - " + SqlHelper.GetConfigString("BookAuthor") + " - 【FENLEREL】单本小说管理系统";
            channel.AppendChild(title);

            XmlElement link = xmlDoc.CreateElement("link");
            link.InnerText = "http://"+url;
            channel.AppendChild(link);

            XmlElement desc = xmlDoc.CreateElement("description");
            desc.InnerText = SqlHelper.GetConfigString("BookDesc");
            channel.AppendChild(desc);

            node.AppendChild(channel);
            xmlDoc.Save(path);
        }
        /// <summary>
        /// 删除Rss.xml中的channel节点
        /// </summary>
        public void del()
        {
            try
            {
                string path = Server.MapPath("~/Rss.xml");
                xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNode node = xmlDoc.SelectSingleNode("rss");
                // Every channel found is removed from the rss element. Any failure, including a
                // missing file, shows the write-permission alert, and the rebuild then continues.
                XmlNodeList channels = xmlDoc.SelectNodes("//channel");
                foreach (XmlNode channel in channels)
                {
                    node.RemoveChild(channel);
                }
                xmlDoc.Save(path);
            }
            catch (System.Exception)
            {

                Response.Write("<script>alert('Rss.xml文件没有可写权限')</script>");
            }

        }

        /// <summary>
        /// 操作章节
        /// </summary>
        protected void btnadd_Click(object sender, EventArgs e)
        {
            string title = txtBookTitle.Text;
            string content = editor_id.Value;
            // Single quotes in the content are replaced with spaces before saving.
            content = content.Replace("'", " ");
            Books bk ;
            // The button text is the mode flag. "添加章节" inserts a new row; any other text updates
            // the row whose id is in BIDs.
            if (btnadd.Text == "添加章节")
            {
                bk = new Books() { Btitle = title, BContent = content };
                BookService.add(bk);
            }
            else
            {
                // BIDs is set by the "ed" row command. If it is empty, Convert.ToInt32 throws
                // FormatException.
                bk = new Books() { BID = Convert.ToInt32(BIDs.Value), Btitle = title, BContent = content };
                BookService.update(bk);
            }
            // The feed is rebuilt after every add or update, so the listing read from Rss.xml
            // includes the change.
            Rss();
            Response.Redirect("Main.aspx");
            
        }

        /// <summary>
        /// 执行行中的命令
        /// </summary>
        protected void GridView_Book_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // "ed" switches the page to edit mode. The command argument is the chapter's BID, and
            // the chapter's title and content are loaded into the form.
            if (e.CommandName == "ed")
            {
                btnadd.Text = "修改章节";
                BIDs.Value = Convert.ToString(e.CommandArgument);

                Books book = BookService.selete(Convert.ToInt32(e.CommandArgument));
                if (book != null)
                {
                    txtBookTitle.Text = book.Btitle;
                    editor_id.Value = book.BContent;
                }
            }
            if (e.CommandName == "del")
            {
                int BID = Convert.ToInt32(e.CommandArgument);
                // Deleting does not rebuild Rss.xml. The deleted chapter stays in the feed until
                // the next add, update or RSS button press.
                BookService.delete(BID);
                Response.Redirect("Main.aspx");
            }
        }

        /// <summary>
        /// 生成RSS订阅
        /// </summary>
        protected void btnRss_Click(object sender, EventArgs e)
        {
            Rss();
        }
    }
}
