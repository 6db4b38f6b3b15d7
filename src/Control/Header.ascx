<%@ Control Language="C#" AutoEventWireup="true" Inherits="Book.Control.Header" %>
<meta name="description" content="<%= Desc() %>" />
<meta name="keywords" content="<%= key() %>" />
<div id="header">
<h1><asp:Literal runat="server" Text="<%$ AppSettings:BookName %>" /></h1>
<p>作者：<asp:HyperLink runat="server" NavigateUrl="<%$ AppSettings:AuthorPage %>" Text="<%$ AppSettings:BookAuthor %>" /></p>
</div>
