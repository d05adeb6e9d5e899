<%@ Page Language="C#" AutoEventWireup="true" CodeFile="print_doctor_medicine.aspx.cs" Inherits="print_doctor_medicine" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Medicine Bill</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Bill No</td><td><asp:Label ID="lbl_bill" runat="server" /></td><td>Patient Id</td><td><asp:Label ID="lbl_pid" runat="server" /></td></tr>
            <tr><td>Patient</td><td><asp:Label ID="lbl_patient" runat="server" /></td><td>Phone</td><td><asp:Label ID="lbl_phone" runat="server" /></td></tr>
            <tr><td>Doctor</td><td><asp:Label ID="lbl_doctor" runat="server" /></td><td>Amount</td><td><asp:Label ID="lbl_amount" runat="server" /></td></tr>
        </table>
        <asp:GridView ID="gv_bill" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="grpname" HeaderText="Group" />
                <asp:BoundField DataField="medname" HeaderText="Medicine" />
                <asp:BoundField DataField="quantity" HeaderText="Quantity" />
                <asp:BoundField DataField="amount" HeaderText="Amount" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
