<%-- Stand-in for the accounts department sign-in, which is not part of this project:
     it checks nothing, puts the hospital id typed in into Session["hhid"] and goes to med_accept.aspx. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void btn_signin_Click(object sender, EventArgs e)
    {
        Session["hhid"] = txt_hid.Text;
        Response.Redirect("med_accept.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Accounts Department Sign-in (stand-in)</title></head>
<body>
    <form id="form1" runat="server">
        Hospital Id: <asp:TextBox ID="txt_hid" runat="server" />
        <asp:Button ID="btn_signin" runat="server" Text="Sign in" OnClick="btn_signin_Click" />
    </form>
</body>
</html>
