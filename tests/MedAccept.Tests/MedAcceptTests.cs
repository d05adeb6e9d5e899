using System.Net;
using Xunit;

// The jobs of med_accept.aspx, run over HTTP against the started program (start.sh), on rows each test inserts.
public class MedAcceptTests
{
    static async Task<Browser> Patient(int hid, string pid)
    {
        var browser = await Browser.SignedIn(hid);
        await browser.PostBack("LinkButton1");
        await browser.PostBack("DropDownList1", ("DropDownList1", pid));
        return browser;
    }

    [Fact]
    public async Task Guard_sends_a_visitor_without_session_to_sign_in_and_opens_with_tables_hidden()
    {
        var browser = new Browser();
        foreach (var page in new[] { "med_accept.aspx", "print_doctor_medicine.aspx?bill=OUT-MED1&pid=P1" })
        {
            await browser.Get(page);
            Assert.Equal(HttpStatusCode.Found, browser.Response.StatusCode);
            Assert.Equal("/AccountDeptUserid.aspx", browser.Response.Headers.Location!.OriginalString);
        }

        browser = await Browser.SignedIn(Db.NewHospital());
        Assert.Equal(HttpStatusCode.OK, browser.Response.StatusCode);
        Assert.True(browser.Shows("LinkButton1"));
        foreach (var hidden in new[] { "LinkButton2", "tr_pid", "tbl_amount", "tbl_patient", "tbl_entryform", "tbl_edit" })
            Assert.False(browser.Shows(hidden), hidden);
    }

    [Fact]
    public async Task Show_patient_ids_lists_the_patients_with_unsold_medicines_of_this_hospital()
    {
        int hid = Db.NewHospital(), other = Db.NewHospital();
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 2);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 1);
        Db.Prescribe(hid, "P2", "M1", "Paracetamol", 3);
        Db.Prescribe(hid, "P3", "M1", "Paracetamol", 3, billno: "OUT-MED55555", status: "1", amount: "30");
        Db.Prescribe(other, "P4", "M1", "Paracetamol", 3);
        var browser = await Browser.SignedIn(hid);
        await browser.PostBack("LinkButton1");
        Assert.Equal(["P1", "P2", "Select Patient Id"], browser.Options("DropDownList1").Order());

        browser = await Browser.SignedIn(Db.NewHospital());
        await browser.PostBack("LinkButton1");
        Assert.Contains("alert('No Patient Id Found.')", browser.Page);
    }

    [Fact]
    public async Task Select_patient_gives_all_rows_one_bill_and_shows_grid_and_total()
    {
        int hid = Db.NewHospital();
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 2);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 1);
        Db.Prescribe(hid, "P2", "M1", "Paracetamol", 2);
        Db.Prescribe(hid, "P2", "M2", "Aspirin", 1, billno: "OUT-MED12345", status: "1", amount: "25.5");

        var browser = await Patient(hid, "P1");
        string bill = browser.Text("lblbill");
        Assert.Matches("^OUT-MED[0-9]{5}$", bill);
        Assert.Equal(2L, Db.Scalar("select count(*) from out_medicine where hid=$1 and pid='P1' and billno=$2", hid, bill));
        Assert.Contains("Paracetamol", browser.Page);
        Assert.Contains("Aspirin", browser.Page);
        Assert.Equal("0", browser.Text("Label9"));

        await browser.PostBack("DropDownList1", ("DropDownList1", "P2"));
        Assert.Equal("OUT-MED12345", browser.Text("lblbill"));
        Assert.Equal(2L, Db.Scalar("select count(*) from out_medicine where hid=$1 and pid='P2' and billno='OUT-MED12345'", hid));
        Assert.Equal("25.5", browser.Text("Label9"));
        Assert.Matches("<td>Aspirin</td>.*<td>Done</td><td>Not-Editable</td>", browser.Page);

        await browser.PostBack("DropDownList1", ("DropDownList1", "Select Patient Id"));
        Assert.Contains("alert('Please Select The Patient id Atfirst.')", browser.Page);
        Assert.False(browser.Shows("gv_outmed"));
    }
}
