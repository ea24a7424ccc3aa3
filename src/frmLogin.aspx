<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmLogin.aspx.cs" Inherits="frmLogin" %>
<%-- Stand-in for the application's sign-in: it takes a numeric user id and a role, checks no password. --%>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sign in</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>User Id <asp:TextBox ID="txtUserId" runat="server" /></p>
        <p>Role <asp:TextBox ID="txtRole" runat="server" Text="Admin" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
        <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
