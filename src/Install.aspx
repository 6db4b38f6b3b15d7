<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Install" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>安装 - 数据库设置</title></head>
<body>
<form id="form1" runat="server">
<h1>数据库设置</h1>
<p><asp:RadioButton ID="Radio1" runat="server" Checked="true" Text="SQL Server" /></p>
<p>服务器：<asp:TextBox ID="txtIP" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtIP" ErrorMessage="请填写服务器" /></p>
<p>数据库：<asp:TextBox ID="txtDB" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator9" runat="server" ControlToValidate="txtDB" ErrorMessage="请填写数据库" /></p>
<p>用户名：<asp:TextBox ID="txtName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtName" ErrorMessage="请填写用户名" /></p>
<p>密码：<asp:TextBox ID="txtPwd" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txtPwd" ErrorMessage="请填写密码" /></p>
<p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></p>
</form>
</body>
</html>
