<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.Book" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="~/Control/Header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Footer" Src="~/Control/Footer.ascx" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= title() %></title></head>
<body>
<form id="form1" runat="server">
<uc:Header ID="Header1" runat="server" />
<h2 id="T" runat="server"></h2>
<div id="H" runat="server"></div>
<p><asp:HyperLink ID="HLink_Syy" runat="server" Text="上一页" />
<asp:HyperLink ID="HLink_Xyy" runat="server" Text="下一页" /></p>
<uc:Footer ID="Footer1" runat="server" />
</form>
</body>
</html>
