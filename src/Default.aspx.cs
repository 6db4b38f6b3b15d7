/*
 * The second setup step. It saves the book name, author, description, keywords, admin user name
 * and password, and author page into the appSettings of web.config. It then creates the BookRead
 * table and moves on to index.aspx. The page is reachable only while BookUserName is empty or the
 * visitor has a LOGIN session value. web.config is edited as a plain XmlDocument and saved back to
 * disk.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Book
{
    public class _Default : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txtBookName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox txtZZ;
        protected RequiredFieldValidator RequiredFieldValidator6;
        protected TextBox txtBookDesc;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox txtBookKey;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected TextBox txturl;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected TextBox txtUserName;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected TextBox txtUserPwd;
        protected RequiredFieldValidator RequiredFieldValidator5;
        protected Button btnNew;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Once BookUserName is set, a visitor without the LOGIN session value is redirected to
            // index.aspx.
            if (SqlHelper.GetConfigString("BookUserName") != "" && Session["LOGIN"] == null)
            {
                Response.Redirect("~/index.aspx");
            }
        }

        protected void btnNew_Click(object sender, EventArgs e)
        {
            // MapPath is resolved relative to the current request's folder, so this targets the
            // web.config beside this page.
            string path = Server.MapPath("web.config");
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(path);
            }
            catch
            {
                Response.Write("<script>alert('请检查 Web.config 文件是否存在!')</script>");
                return;
            }

            // Only direct children of the root are scanned. The first appSettings element is
            // edited, and the break ends the loop after it.
            XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes("*");
            foreach (XmlElement element in nodeList)
            {
                if (element.Name == "appSettings")
                {
                    XmlNodeList nodeList2 = element.SelectNodes("*");
                    if (nodeList2.Count > 0)
                    {
                        foreach (XmlElement element2 in nodeList2)
                        {
                            // SelectNodes("*") returns elements only, so comments inside
                            // appSettings are skipped. An element without a key attribute makes
                            // Attributes["key"] null and throws. Keys not listed in the switch
                            // keep their values.
                            switch (element2.Attributes["key"].InnerXml)
                            {
                                case "BookName":
                                    element2.Attributes["value"].Value = txtBookName.Text.Trim();
                                    break;
                                case "BookAuthor":
                                    element2.Attributes["value"].Value = txtZZ.Text.Trim();
                                    break;
                                case "BookDesc":
                                    element2.Attributes["value"].Value = txtBookDesc.Text.Trim();
                                    break;
                                case "BookKey":
                                    element2.Attributes["value"].Value = txtBookKey.Text.Trim();
                                    break;
                                case "BookUserName":
                                    element2.Attributes["value"].Value = txtUserName.Text.Trim();
                                    break;
                                case "BookUserPass":
                                    element2.Attributes["value"].Value = txtUserPwd.Text.Trim();
                                    break;
                                case "AuthorPage":
                                    element2.Attributes["value"].Value = txturl.Text.Trim();
                                    break;
                            }
                        }
                    }
                    break;
                }

            }

            try
            {
                // If saving fails, the handler returns before the table is created.
                xmlDoc.Save(path);
            }
            catch
            {
                Response.Write("<script>alert('写文件时错误,请检查 Web.config 文件是否有写的权限!')</script>");
                return;
            }
            // The table is created using the ConnectionString saved by Install.aspx. An error from
            // creating the table propagates out of this handler.
            BookService.SQL();
            Response.Redirect("index.aspx");
        }
    }
}
