<%@ Page Language="C#" AutoEventWireup="true" CodeFile="med_accept.aspx.cs" Inherits="med_accept" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Outlet Medicine Billing</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:LinkButton ID="LinkButton1" runat="server" OnClick="LinkButton1_Click">Show Patient Id</asp:LinkButton>
        <asp:LinkButton ID="LinkButton2" runat="server" OnClick="LinkButton2_Click">Print Bill</asp:LinkButton>
        <p>Bill No: <asp:Label ID="lblbill" runat="server" /></p>
        <table>
            <tr id="tr_pid" runat="server">
                <td>Patient Id</td>
                <td><asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" DataTextField="pid" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" /></td>
            </tr>
        </table>
        <asp:GridView ID="gv_outmed" runat="server" AutoGenerateColumns="false" DataKeyNames="medid" OnRowCommand="gv_outmed_RowCommand">
            <Columns>
                <asp:BoundField DataField="pid" HeaderText="Patient Id" />
                <asp:BoundField DataField="grpname" HeaderText="Group" />
                <asp:BoundField DataField="medname" HeaderText="Medicine" />
                <asp:BoundField DataField="quantity" HeaderText="Quantity" />
                <asp:BoundField DataField="p_date" HeaderText="Date" />
                <asp:BoundField DataField="did" HeaderText="Doctor Id" />
                <asp:BoundField DataField="docname" HeaderText="Doctor" />
                <asp:TemplateField HeaderText="Sell">
                    <ItemTemplate><asp:LinkButton ID="LinkButton3" runat="server" CommandName="sell" Text='<%# Eval("send_status") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Edit">
                    <ItemTemplate><asp:LinkButton ID="LinkButton4" runat="server" CommandName="editing" Text="Edit" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Delete">
                    <ItemTemplate><asp:LinkButton ID="LinkButton5" runat="server" CommandName="deleting" Text="Delete" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <table id="tbl_amount" runat="server">
            <tr><td>Total Amount</td><td><asp:Label ID="Label9" runat="server" /></td></tr>
        </table>
        <table id="tbl_patient" runat="server">
            <tr><td>Patient</td><td><asp:Label ID="lbl_patient" runat="server" /></td><td>Phone</td><td><asp:Label ID="lbl_patient_phn" runat="server" /></td></tr>
            <tr><td>Doctor Id</td><td><asp:Label ID="lbl_doctor" runat="server" /></td><td>Doctor</td><td><asp:Label ID="lbl_doctorname" runat="server" /></td></tr>
        </table>
        <table id="tbl_entryform" runat="server">
            <tr><td>Group</td><td><asp:Label ID="lbl_grpname" runat="server" /></td></tr>
            <tr><td>Medicine</td><td><asp:Label ID="lbl_medname" runat="server" /> (<asp:Label ID="lbl_medid" runat="server" />)</td></tr>
            <tr><td>Quantity</td><td><asp:Label ID="lbl_quantity" runat="server" /></td></tr>
            <tr><td>Outlet Stock</td><td><asp:Label ID="Label13" runat="server" /></td></tr>
            <tr><td>Main Stock</td><td><asp:Label ID="Label14" runat="server" /></td></tr>
            <tr><td>Info</td><td><asp:TextBox ID="TextBox2" runat="server" /></td></tr>
            <tr><td>Amount</td><td><asp:TextBox ID="TextBox3" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Sell" OnClick="ImageButton1_Click" /></td>
                <td><asp:ImageButton ID="ImageButton4" runat="server" AlternateText="Back" OnClick="ImageButton4_Click" /></td></tr>
        </table>
        <table id="tbl_edit" runat="server">
            <tr><td>Doctor</td><td><asp:Label ID="Label5" runat="server" /></td></tr>
            <tr><td>Patient Id</td><td><asp:Label ID="Label6" runat="server" /></td></tr>
            <tr><td>Group</td>
                <td><asp:Label ID="Label1" runat="server" />
                    <asp:LinkButton ID="lnk_change" runat="server" OnClick="lnk_change_Click">Change</asp:LinkButton>
                    <asp:LinkButton ID="lnk_cancel" runat="server" OnClick="lnk_cancel_Click">Cancel</asp:LinkButton>
                    <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" DataTextField="group_name" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" /></td></tr>
            <tr><td>Medicine</td>
                <td><asp:Label ID="Label4" runat="server" />
                    <asp:DropDownList ID="DropDownList3" runat="server" DataTextField="medicineName" DataValueField="Medicine_Id" /></td></tr>
            <tr><td>Quantity</td><td><asp:TextBox ID="txtquantity" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="Save" OnClick="ImageButton2_Click" /></td>
                <td><asp:ImageButton ID="ImageButton3" runat="server" AlternateText="Back" OnClick="ImageButton3_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
