<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="Book.admin.Main" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>章节管理</title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="BIDs" runat="server" />
<h1>章节管理</h1>
<asp:GridView ID="GridView_Book" runat="server" DataSourceID="ObjectData" AutoGenerateColumns="false" OnRowCommand="GridView_Book_RowCommand">
<Columns>
<asp:BoundField DataField="BID" HeaderText="编号" />
<asp:BoundField DataField="Btitle" HeaderText="章节标题" />
<asp:TemplateField HeaderText="操作">
<ItemTemplate>
<asp:LinkButton runat="server" CommandName="ed" CommandArgument='<%# Eval("BID") %>' Text="修改" />
<asp:LinkButton runat="server" CommandName="del" CommandArgument='<%# Eval("BID") %>' Text="删除" />
</ItemTemplate>
</asp:TemplateField>
</Columns>
</asp:GridView>
<asp:ObjectDataSource ID="ObjectData" runat="server" TypeName="Book.BookService" SelectMethod="selete">
<SelectParameters><asp:Parameter Name="s" Type="String" DefaultValue="" /></SelectParameters>
</asp:ObjectDataSource>
<p>章节标题：<asp:TextBox ID="txtBookTitle" runat="server" /></p>
<p>章节内容：<textarea id="editor_id" runat="server" rows="20" cols="80"></textarea></p>
<p><asp:Button ID="btnadd" runat="server" Text="添加章节" OnClick="btnadd_Click" />
<asp:Button ID="btnRss" runat="server" Text="生成RSS订阅" OnClick="btnRss_Click" /></p>
</form>
</body>
</html>
