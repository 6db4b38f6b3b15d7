/*
 * The first setup step. It builds a SQL Server connection string from the server, database, user
 * and password boxes, writes it into the ConnectionString entry of web.config appSettings, and
 * moves on to Default.aspx. Access follows the same rule as Default.aspx: open while BookUserName
 * is empty, otherwise only with a LOGIN session value.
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
    public class Install : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected RadioButton Radio1;
        protected TextBox txtIP;
        protected RequiredFieldValidator RequiredFieldValidator6;
        protected TextBox txtDB;
        protected RequiredFieldValidator RequiredFieldValidator9;
        protected TextBox txtName;
        protected RequiredFieldValidator RequiredFieldValidator7;
        protected TextBox txtPwd;
        protected RequiredFieldValidator RequiredFieldValidator8;
        protected Button btnSave;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (SqlHelper.GetConfigString("BookUserName") != "" && Session["LOGIN"] == null)
            {
                Response.Redirect("~/index.aspx");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            string path = Server.MapPath("web.config");
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.Load(path);
            }
            catch
            {
                Response.Write("<script>alert('请检查 Web.config 文件是否存在!')</script>");
                return;
            }

            System.Xml.XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes("*");
            foreach (System.Xml.XmlElement element in nodeList)
            {
                if (element.Name == "appSettings")
                {
                    System.Xml.XmlNodeList nodeList2 = element.SelectNodes("*");
                    if (nodeList2.Count > 0)
                    {
                        foreach (System.Xml.XmlElement element2 in nodeList2)
                        {
                            switch (element2.Attributes["key"].InnerXml)
                            {
                                case "ConnectionString":
                                    // SqlConnectionStringBuilder quotes values that contain
                                    // separators, so a password containing ';' stays a single
                                    // value. Only an existing ConnectionString entry is replaced;
                                    // if there is none, the file is saved unchanged.
                                    element2.Attributes["value"].Value = new System.Data.SqlClient.SqlConnectionStringBuilder { DataSource = txtIP.Text.Trim(), InitialCatalog = txtDB.Text.Trim(), UserID = txtName.Text.Trim(), Password = txtPwd.Text.Trim() }.ConnectionString;
                                    break;
                            }
                        }
                    }
                    break;
                }
            }
            try
            {
                xmlDoc.Save(path);
            }
            catch
            {
                Response.Write("<script>alert('写文件时错误,请检查 Web.config 文件是否有写的权限!')</script>");
                return;
            }
            Response.Redirect("Default.aspx");
        }
    }
}
