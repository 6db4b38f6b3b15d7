<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book._Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>安装 - 书籍设置</title></head>
<body>
<form id="form1" runat="server">
<h1>书籍设置</h1>
<p>书名：<asp:TextBox ID="txtBookName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtBookName" ErrorMessage="请填写书名" /></p>
<p>作者：<asp:TextBox ID="txtZZ" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtZZ" ErrorMessage="请填写作者" /></p>
<p>简介：<asp:TextBox ID="txtBookDesc" runat="server" TextMode="MultiLine" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtBookDesc" ErrorMessage="请填写简介" /></p>
<p>关键字：<asp:TextBox ID="txtBookKey" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtBookKey" ErrorMessage="请填写关键字" /></p>
<p>作者主页：<asp:TextBox ID="txturl" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txturl" ErrorMessage="请填写作者主页" /></p>
<p>管理员：<asp:TextBox ID="txtUserName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtUserName" ErrorMessage="请填写管理员" /></p>
<p>管理员密码：<asp:TextBox ID="txtUserPwd" runat="server" TextMode="Password" /><asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtUserPwd" ErrorMessage="请填写管理员密码" /></p>
<p><asp:Button ID="btnNew" runat="server" Text="保存" OnClick="btnNew_Click" /></p>
</form>
</body>
</html>
