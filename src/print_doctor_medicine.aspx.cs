/*
 * Renders a printed bill. With no hospital id in the session the page redirects to the sign-in
 * page. Otherwise it reads the bill's header row from med_customer and its medicine lines from
 * cus_mid_details, filtering both by the session's hospital id and the bill query-string value,
 * and binds the lines to the grid.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public partial class print_doctor_medicine : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Checking the session first keeps the Convert.ToInt32 calls below from running on a
        // missing hospital id.
        if (Session["hhid"] == null)
        {
            Response.Redirect("AccountDeptUserid.aspx");
        }
        else
        {
            show_bill();
        }
    }

    // The bill's med_customer row and its cus_mid_details lines, for the hospital in the session
    private void show_bill()
    {
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        try
        {
            cnn.Open();
            SqlCommand cmd = new SqlCommand("select * from med_customer where hid=@hid and bill=@bill", cnn);
            // The session value is converted through its text, so a value that is not an integer
            // throws a FormatException here.
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@bill", Request.QueryString["bill"]);
            DataSet customer = new DataSet();
            new SqlDataAdapter(cmd).Fill(customer);
            // The bill and patient-id labels come straight from the query string, so they show
            // even when no header row matches.
            lbl_bill.Text = Request.QueryString["bill"];
            lbl_pid.Text = Request.QueryString["pid"];
            // With no matching header row, the patient, phone, doctor and amount labels keep their
            // markup defaults, and the line grid still binds.
            if (customer.Tables[0].Rows.Count > 0)
            {
                DataRow row = customer.Tables[0].Rows[0];
                lbl_patient.Text = row["pname"].ToString();
                lbl_phone.Text = row["phno"].ToString();
                lbl_doctor.Text = row["docname"].ToString();
                lbl_amount.Text = row["amount"].ToString();
            }

            cmd = new SqlCommand("select * from cus_mid_details where hid=@hid and bill=@bill", cnn);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@bill", Request.QueryString["bill"]);
            DataSet lines = new DataSet();
            new SqlDataAdapter(cmd).Fill(lines);
            gv_bill.DataSource = lines;
            gv_bill.DataBind();
        }
        finally
        {
            // The finally block closes the connection even when a query or a conversion throws;
            // the exception still propagates to the page.
            cnn.Close();
        }
    }
}
