<%@ Page Language="C#" AutoEventWireup="true" Inherits="Book.index" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="~/Control/Header.ascx" %>
<%@ Register TagPrefix="uc" TagName="Footer" Src="~/Control/Footer.ascx" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>目录</title></head>
<body>
<form id="form1" runat="server">
<uc:Header ID="Header1" runat="server" />
<asp:DataList ID="Data_Book" runat="server">
<ItemTemplate><a href='<%# Eval("BContent") %>'><%# sub((string)Eval("Btitle")) %></a></ItemTemplate>
</asp:DataList>
<uc:Footer ID="Footer1" runat="server" />
</form>
</body>
</html>
