/*
 * Acceptance tests for med_accept.aspx and the bill print page. Each test takes a fresh hospital
 * id from Db, inserts its rows, and drives the page through Browser postbacks and image-button
 * clicks. Each test then checks the alerts and labels in the returned HTML and the rows left in
 * the database.
 */
using System.Net;
using Xunit;

// The jobs of med_accept.aspx, run over HTTP against the started program (start.sh), on rows each test inserts.
public class MedAcceptTests
{
    /// <summary>
    /// The order matters: the LinkButton1 postback fills the patient-id list, which the guard test
    /// shows hidden at first. Only then can DropDownList1 be posted back with an id.
    /// </summary>
    static async Task<Browser> Patient(int hid, string pid)
    {
        var browser = await Browser.SignedIn(hid);
        await browser.PostBack("LinkButton1");
        await browser.PostBack("DropDownList1", ("DropDownList1", pid));
        return browser;
    }

    // Patient P1 with Paracetamol (4 of an outlet stock of 10) and Aspirin (1 of 5) prescribed, selected.
    static async Task<(Browser, int Hid, string Bill)> TwoMedicines()
    {
        int hid = Db.NewHospital();
        Db.Stock(hid, "Tablet", "M1", "Paracetamol", 100, 10);
        Db.Stock(hid, "Tablet", "M2", "Aspirin", 50, 5);
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 4);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 1);
        var browser = await Patient(hid, "P1");
        // The bill is read from the label after selecting the patient. The bill test checks that
        // it is OUT-MED plus five digits and that every row of the patient carries it.
        return (browser, hid, browser.Text("lblbill"));
    }

    /// <summary>
    /// ClickInRow takes the first table row containing the text, so the medicine name must appear
    /// in only one row. The amount goes in TextBox3 and ImageButton1 submits the sale.
    /// </summary>
    static async Task Sell(Browser browser, string medicine, string amount)
    {
        await browser.ClickInRow(medicine, "LinkButton3");
        await browser.Click("ImageButton1", ("TextBox3", amount));
    }

    /// <summary>
    /// ExecuteScalar returns only the first row's value, so tests using this keep a single
    /// prescription in the hospital.
    /// </summary>
    static object? Prescription(int hid) =>
        Db.Scalar("select grpname||' '||medid||' '||medname||' '||quantity from out_medicine where hid=$1", hid);

    [Fact]
    public async Task Guard_sends_a_visitor_without_session_to_sign_in_and_opens_with_tables_hidden()
    {
        // A fresh Browser has no session cookie, and its client does not follow redirects, so the
        // 302 response and its Location header can be checked directly.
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
        // Right after sign-in only the link that lists the patient ids is rendered.
        foreach (var hidden in new[] { "LinkButton2", "tr_pid", "tbl_amount", "tbl_patient", "tbl_entryform", "tbl_edit" })
            Assert.False(browser.Shows(hidden), hidden);
    }

    [Fact]
    public async Task Show_patient_ids_lists_the_patients_with_unsold_medicines_of_this_hospital()
    {
        // P3 already has a bill with status "1", so it is left out, and P4 belongs to another
        // hospital. P1 is listed once despite its two rows. Order() makes the check independent of
        // option order, and "Select Patient Id" is the prompt option.
        int hid = Db.NewHospital(), other = Db.NewHospital();
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 2);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 1);
        Db.Prescribe(hid, "P2", "M1", "Paracetamol", 3);
        Db.Prescribe(hid, "P3", "M1", "Paracetamol", 3, billno: "OUT-MED55555", status: "1", amount: "30");
        Db.Prescribe(other, "P4", "M1", "Paracetamol", 3);
        var browser = await Browser.SignedIn(hid);
        await browser.PostBack("LinkButton1");
        Assert.Equal(["P1", "P2", "Select Patient Id"], browser.Options("DropDownList1").Order());

        // A new hospital with no prescriptions gives the no-patient alert instead of a list.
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
        // P2 already has one sold row with a bill. Selecting P2 puts that same bill on its unsold
        // row (count 2), and Label9 totals the sold amount, 25.5, where P1 with nothing sold shows
        // 0.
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

        // Choosing the prompt option again raises an alert and hides the grid.
        await browser.PostBack("DropDownList1", ("DropDownList1", "Select Patient Id"));
        Assert.Contains("alert('Please Select The Patient id Atfirst.')", browser.Page);
        Assert.False(browser.Shows("gv_outmed"));
    }

    [Fact]
    public async Task Sell_takes_the_quantity_off_the_outlet_and_records_the_sale()
    {
        var (browser, hid, bill) = await TwoMedicines();
        await browser.ClickInRow("Paracetamol", "LinkButton3");
        // The entry form shows the medicine's outlet stock (10) and its total stock (100).
        Assert.Equal(("10", "100"), (browser.Text("Label13"), browser.Text("Label14")));
        Assert.Equal(("Ravi Kumar", "9800000001", "Dr. Sen"), (browser.Text("lbl_patient"), browser.Text("lbl_patient_phn"), browser.Text("lbl_doctorname")));
        await browser.Click("ImageButton1", ("TextBox2", "after food"), ("TextBox3", "40"));
        // The outlet stock drops by the prescribed quantity: 10 − 4 = 6, which Npgsql returns as
        // an int for an integer column.
        Assert.Equal(6, Db.Scalar("select outlet from mastermedicine where hid=$1 and Medicine_Id='M1'", hid));
        // One boolean query checks status, amount, info, bill and sale date of the row together.
        Assert.Equal(true, Db.Scalar("select send_status='1' and amount='40' and send_info='after food' and billno=$2 and s_date=current_date" +
            " from out_medicine where hid=$1 and medid='M1'", hid, bill));
        Assert.Equal("Paracetamol 4 40", Db.Scalar("select medname||' '||quantity||' '||amount from cus_mid_details where hid=$1 and bill=$2", hid, bill));
        Assert.Equal("Ravi Kumar Dr. Sen 9800000001", Db.Scalar("select pname||' '||docname||' '||phno from med_customer where hid=$1 and bill=$2", hid, bill));
        // The print link appears once a medicine of the bill has been sold.
        Assert.True(browser.Shows("LinkButton2"));
        Assert.Matches("<td>Paracetamol</td>.*<td>Done</td>", browser.Page);
    }

    [Fact]
    public async Task Sell_refuses_more_than_the_outlet_stock_and_a_medicine_missing_from_the_master_and_undoes_a_failed_sale()
    {
        int hid = Db.NewHospital();
        Db.Stock(hid, "Tablet", "M1", "Paracetamol", 100, 10);
        Db.Stock(hid, "Tablet", "M2", "Aspirin", 50, 5);
        // Paracetamol asks for 11 against an outlet stock of 10, M9 is absent from mastermedicine,
        // and Aspirin is valid but gets an over-long info below.
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 11);
        Db.Prescribe(hid, "P1", "M9", "Unlisted", 1);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 1);
        var browser = await Patient(hid, "P1");

        await browser.ClickInRow("Paracetamol", "LinkButton3");
        Assert.True(browser.Shows("tbl_entryform"));
        // ImageButton4 closes the entry form and brings the grid back.
        await browser.Click("ImageButton4");
        Assert.False(browser.Shows("tbl_entryform"));
        Assert.True(browser.Shows("gv_outmed"));

        await Sell(browser, "Paracetamol", "110");
        Assert.Contains("alert('Unit(s) Should Be Less Than The Available Unit(s).')", browser.Page);
        await Sell(browser, "Unlisted", "5");
        Assert.Contains("alert('No Medicine Found.Change The Medicine With The Help Of EDIT Option.')", browser.Page);
        // an info longer than its column fails the sale after the stock was taken off
        await browser.ClickInRow("Aspirin", "LinkButton3");
        await browser.Click("ImageButton1", ("TextBox2", new string('x', 501)), ("TextBox3", "5"));
        Assert.Contains("alert('Updation Faild. Try Again Later.')", browser.Page);

        // After the three failures the outlets are still 10 and 5 (ordered M1, M2), no row's
        // status changed, and no bill rows exist. So the Aspirin stock taken off before the
        // failing step is back.
        Assert.Equal("10 5", Db.Scalar("select string_agg(outlet::text, ' ' order by Medicine_Id) from mastermedicine where hid=$1", hid));
        Assert.Equal(0L, Db.Scalar("select count(*) from out_medicine where hid=$1 and send_status<>'0'", hid));
        Assert.Equal(0L, Db.Scalar("select count(*) from cus_mid_details where hid=$1", hid));
        Assert.Equal(0L, Db.Scalar("select count(*) from med_customer where hid=$1", hid));
    }

    [Fact]
    public async Task Delete_removes_the_prescribed_medicine_and_fails_on_a_row_that_no_longer_matches()
    {
        int hid = Db.NewHospital();
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 2);
        Db.Prescribe(hid, "P1", "M2", "Aspirin", 3);
        Db.Prescribe(hid, "P1", "M3", "Cetirizine", 1);
        var browser = await Patient(hid, "P1");

        // LinkButton5 deletes the row, and the grid is redrawn without it.
        await browser.ClickInRow("Paracetamol", "LinkButton5");
        Assert.Contains("alert('Deletion Successfully Done.')", browser.Page);
        Assert.Equal("M2 M3", Db.Scalar("select string_agg(medid, ' ' order by medid) from out_medicine where hid=$1", hid));
        Assert.DoesNotContain("Paracetamol", browser.Page);

        // Changing the quantity behind the page makes its delete fail. The grid still shows 3 for
        // Aspirin, the row no longer matches what was shown, and both rows remain.
        Db.Execute("update out_medicine set quantity=7 where hid=$1 and medid='M2'", hid);
        await browser.ClickInRow("Aspirin", "LinkButton5");
        Assert.Contains("alert('Deletion Faild. Try Again Later.')", browser.Page);
        Assert.Equal(2L, Db.Scalar("select count(*) from out_medicine where hid=$1", hid));
    }

    [Fact]
    public async Task Edit_saves_a_new_quantity_and_through_change_another_group_and_medicine()
    {
        int hid = Db.NewHospital();
        Db.Stock(hid, "Tablet", "M1", "Paracetamol", 100, 10);
        Db.Stock(hid, "Syrup", "S1", "Benadryl", 20, 5);
        Db.Stock(hid, "Syrup", "S2", "Ascoril", 20, 5);
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 4);
        var browser = await Patient(hid, "P1");

        // LinkButton4 opens the edit table with the row's group, medicine and patient in Label1,
        // Label4 and Label6.
        await browser.ClickInRow("Paracetamol", "LinkButton4");
        Assert.Equal(("Tablet", "Paracetamol", "P1"), (browser.Text("Label1"), browser.Text("Label4"), browser.Text("Label6")));
        await browser.Click("ImageButton2", ("txtquantity", "6"));
        Assert.Contains("alert('Updation Successfully Done.')", browser.Page);
        Assert.Equal("Tablet M1 Paracetamol 6", Prescription(hid));

        await browser.ClickInRow("Paracetamol", "LinkButton4");
        // lnk_change shows the group list built from the groups in mastermedicine. Picking a group
        // then fills DropDownList3 with that group's medicines.
        await browser.PostBack("lnk_change");
        Assert.Equal(["Select Group Name", "Syrup", "Tablet"], browser.Options("DropDownList2").Order());
        await browser.PostBack("DropDownList2", ("DropDownList2", "Syrup"));
        Assert.Equal(["Ascoril", "Benadryl", "Select Medicine Name"], browser.Options("DropDownList3").Order());
        // DropDownList3 posts the medicine id S2 while showing its name. The saved row takes the
        // new group, id and name with the quantity.
        await browser.Click("ImageButton2", ("DropDownList3", "S2"), ("txtquantity", "2"));
        Assert.Equal("Syrup S2 Ascoril 2", Prescription(hid));
    }

    [Fact]
    public async Task Edit_asks_for_group_and_medicine_and_cancel_keeps_the_old_ones()
    {
        int hid = Db.NewHospital();
        Db.Stock(hid, "Tablet", "M1", "Paracetamol", 100, 10);
        Db.Stock(hid, "Syrup", "S1", "Benadryl", 20, 5);
        Db.Prescribe(hid, "P1", "M1", "Paracetamol", 4);
        var browser = await Patient(hid, "P1");

        await browser.ClickInRow("Paracetamol", "LinkButton4");
        await browser.PostBack("lnk_change");
        // With the lists shown, saving asks first for a group, then for a medicine.
        await browser.Click("ImageButton2");
        Assert.Contains("alert('Please Select The Group Name.')", browser.Page);
        await browser.PostBack("DropDownList2", ("DropDownList2", "Syrup"));
        await browser.Click("ImageButton2");
        Assert.Contains("alert('Please Select The Medicine Name.')", browser.Page);

        // lnk_cancel hides the lists so the old group and medicine stay. A non-numeric quantity
        // then fails the update without changing the row, as the later value 5 shows.
        await browser.PostBack("lnk_cancel");
        Assert.False(browser.Shows("DropDownList2"));
        await browser.Click("ImageButton2", ("txtquantity", "five"));
        Assert.Contains("alert('Updation Faild. Try Again Later.')", browser.Page);
        await browser.Click("ImageButton2", ("txtquantity", "5"));
        Assert.Equal("Tablet M1 Paracetamol 5", Prescription(hid));

        await browser.ClickInRow("Paracetamol", "LinkButton4");
        // ImageButton3 closes the edit table and shows the grid again.
        await browser.Click("ImageButton3");
        Assert.False(browser.Shows("tbl_edit"));
        Assert.True(browser.Shows("gv_outmed"));
    }

    [Fact]
    public async Task Print_asks_to_sell_all_then_sums_the_bill_and_goes_to_the_bill_print()
    {
        var (browser, hid, bill) = await TwoMedicines();
        await Sell(browser, "Paracetamol", "40");
        // Printing while Aspirin is still unsold raises an alert instead of redirecting.
        await browser.PostBack("LinkButton2");
        Assert.Contains("alert('Please Sell All Medicine.')", browser.Page);

        await Sell(browser, "Aspirin", "25.5");
        // Each sale adds a line to cus_mid_details, but the bill keeps a single med_customer row.
        Assert.Equal(2L, Db.Scalar("select count(*) from cus_mid_details where hid=$1 and bill=$2", hid, bill));
        Assert.Equal(1L, Db.Scalar("select count(*) from med_customer where hid=$1", hid));
        await browser.PostBack("LinkButton2");
        Assert.Equal(HttpStatusCode.Found, browser.Response.StatusCode);
        // The stored amount is the sum of the sales, 40 + 25.5 = 65.5, read back as text.
        Assert.Equal("65.5", Db.Scalar("select amount from med_customer where hid=$1 and bill=$2", hid, bill));
        string print = browser.Response.Headers.Location!.OriginalString;
        // The print link carries bill, hid and pid, but the print page reads only bill and pid
        // from it and takes the hospital id from the session.
        Assert.Equal($"/print_doctor_medicine.aspx?bill={bill}&hid={hid}&pid=P1", print);

        await browser.Get(print);
        Assert.Equal((bill, "P1", "Ravi Kumar", "Dr. Sen", "65.5"),
            (browser.Text("lbl_bill"), browser.Text("lbl_pid"), browser.Text("lbl_patient"), browser.Text("lbl_doctor"), browser.Text("lbl_amount")));
        // Removing line endings lets the pattern's dots span the cells of both grid rows.
        Assert.Matches("<td>Paracetamol</td><td>4</td><td>40</td>.*<td>Aspirin</td><td>1</td><td>25.5</td>", browser.Page.ReplaceLineEndings(""));
    }

    [Fact]
    public async Task A_medicine_sold_without_an_amount_makes_the_grid_and_the_print_say_that_they_failed()
    {
        var (browser, _, _) = await TwoMedicines();
        await Sell(browser, "Paracetamol", "40");
        // An empty amount is accepted as a sale, after which the grid cannot be drawn and printing
        // the bill fails, each with its own alert.
        await Sell(browser, "Aspirin", "");
        Assert.Contains("alert('The Medicines Could Not Be Shown. Try Again Later.')", browser.Page);
        Assert.False(browser.Shows("gv_outmed"));
        await browser.PostBack("LinkButton2");
        Assert.Contains("alert('The Bill Could Not Be Made. Try Again Later.')", browser.Page);
    }
}
