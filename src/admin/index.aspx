<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.admin.index" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>管理登录</title></head>
<body>
<form id="form1" runat="server">
<h1>管理登录</h1>
<p>用户名：<asp:TextBox ID="txtName" runat="server" /></p>
<p>密码：<asp:TextBox ID="txtPass" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="btndl" runat="server" Text="登录" OnClick="btndl_Click" /></p>
</form>
</body>
</html>
