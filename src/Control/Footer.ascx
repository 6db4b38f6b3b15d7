<%@ Control Language="C#" AutoEventWireup="true" Inherits="Book.Control.Footer" %>
<div id="legal" runat="server">Copyright &copy; FENLEREL 单本小说管理系统</div>
