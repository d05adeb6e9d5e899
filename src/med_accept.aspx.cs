/*
 * Runs an outlet page where staff pick a patient with pending prescribed medicines, see that
 * patient's lines in a grid, edit, delete or sell a line against outlet stock, and print the bill.
 * Every query is scoped by the hospital id in Session["hhid"], and the page redirects when that id
 * is missing. show_all is the central redraw: it gives the patient's out_medicine lines a shared
 * bill number, binds the grid and totals the amounts, and many handlers call it after a change.
 * The grid's row commands copy the chosen line into labels and ViewState. The sell and edit
 * buttons then read those values both as the new data and as the keys of the line to change.
 * Printing requires every line on the bill to be sold, stores the total in med_customer and
 * redirects to the print page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class med_accept : System.Web.UI.Page
{
    /// <summary>
    /// Holds the date part of the server time as split by right_time. A field lives for one request
    /// only, so the value reaches later postbacks through ViewState["time"].
    /// </summary>
    string date = "";
    /// <summary>
    /// Gets the rest of the time text, including its leading space.
    /// </summary>
    string time = "";
    /// <summary>
    /// Redirects when there is no hospital id. On the first request only, it hides the working
    /// panels so that just the patient selector link shows, and it calls right_time to store the
    /// date for later sales.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the request here, so none of the event handlers below run without
        // a hospital id.
        if (Session["hhid"] == null)
        {
            // To Handle Back Button Problem
            Response.Redirect("AccountDeptUserid.aspx");
        }
        else
        {
            // On postbacks the panels keep the visibility that the last handler saved in view
            // state, so they are hidden only on first load.
            if (!IsPostBack)
            {
                LinkButton2.Visible = false;
                tbl_amount.Visible = false;
                DropDownList2.Visible = false;
                DropDownList3.Visible = false;
                tbl_patient.Visible = false;
                tr_pid.Visible = false;
                right_time();
                tbl_entryform.Visible = false;
                tbl_edit.Visible = false;
                lnk_cancel.Visible = false;

            }
        }

    }
    #region Show Group Name

    /// <summary>
    /// Lists the distinct group names of this hospital's master medicines in DropDownList2. Index 0
    /// holds a prompt that showmedname and ImageButton2_Click treat as no choice. The list stays
    /// hidden until lnk_change_Click shows it.
    /// </summary>
    private void showgrp()
    {
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;

        try
        {
            cnn.Open();
            string qry_list = "select distinct(group_name) from mastermedicine where hid=@hid";
            cmd = new SqlCommand(qry_list, cnn);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter = new SqlDataAdapter();
            DataSet trn_dataset = new DataSet();
            trn_adapter.SelectCommand = cmd;
            trn_adapter.Fill(trn_dataset);

            // With no groups the list is not bound and gets only a message item, followed by an
            // alert.
            if (trn_dataset.Tables[0].Rows.Count > 0)
            {
                DropDownList2.DataSource = trn_dataset;
                DropDownList2.DataBind();
                DropDownList2.Items.Insert(0, "Select Group Name");
                DropDownList2.Visible = false;
            }
            else
            {

                DropDownList2.Items.Insert(0, "No Group Name Found");
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No Group Name Is Inserted...');</script>");
            }

        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }
        finally
        {
            cnn.Close();
            cnn.Dispose();
        }
    }

    #endregion
    #region  right_time()

    /// <summary>
    /// Asks the stored procedure for the current time for this hospital and splits its text at the
    /// first space: a text "&lt;d&gt; &lt;t&gt;" gives date "&lt;d&gt;" and time " &lt;t&gt;". Only
    /// the date part goes into ViewState["time"], so a sale that parses it later carries midnight
    /// of that day. On any failure the catch leaves ViewState["time"] as it was.
    /// </summary>
    private void right_time()
    {
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        try
        {
            cnn.Open();
            SqlCommand cmd = new SqlCommand("HOS_righttime", cnn);
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter param = new SqlParameter("@hid", SqlDbType.Int);
            param.Direction = ParameterDirection.Input;
            param.Value = Session["hhid"].ToString();
            cmd.Parameters.Add(param);
            // A null or DBNull result makes this cast throw, and the catch below absorbs it, so
            // the stored date stays unchanged.
            DateTime dtime = (DateTime)cmd.ExecuteScalar();

            // The split relies on DateTime.ToString, under the server culture, putting a space
            // between the date and the time.
            date = dtime.ToString().Substring(0, dtime.ToString().IndexOf(' '));
            time = dtime.ToString().Substring(dtime.ToString().IndexOf(' '));

            ViewState["time"] = date;

        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }
        finally
        {
            cnn.Close();
        }
    }
    #endregion
    #region Link Button Click - To Show Patient ID

    /// <summary>
    /// Clears the patient panels and loads the patient list. lblbill shows a prompt until show_all
    /// writes the bill number.
    /// </summary>
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        gv_outmed.Visible = false;
        tbl_patient.Visible = false;
        tbl_entryform.Visible = false;
        tr_pid.Visible = false;
        lblbill.Text = "Select The Patient Id";
        show_pid();
    }

    /// <summary>
    /// Fills DropDownList1 with the patients of this hospital that have at least one unsold line
    /// (send_status '0'). Index 0 is a prompt, which DropDownList1_SelectedIndexChanged rejects.
    /// </summary>
    private void show_pid()
    {
        tr_pid.Visible = true;
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;

        string qry_list = "";
        try
        {
            cnn.Open();
            // distinct keeps one entry per patient even when several of that patient's medicines
            // are pending.
            qry_list = "select distinct(pid) from out_medicine where hid=@hid and send_status='0'";
            cmd = new SqlCommand(qry_list, cnn);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter = new SqlDataAdapter(cmd);
            DataSet trn_dataset = new DataSet();
            trn_adapter.Fill(trn_dataset);

            if (trn_dataset.Tables[0].Rows.Count > 0)
            {
                DropDownList1.DataSource = trn_dataset;
                DropDownList1.DataBind();
                DropDownList1.Items.Insert(0, "Select Patient Id");

            }
            else
            {

                DropDownList1.Items.Insert(0, "No Patient Id Found");
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No Patient Id Found.');</script>");
            }


        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }
        finally
        {
            cnn.Close();
            cnn.Dispose();
        }
    }
    #endregion
    #region To Show All

    /// <summary>
    /// Reads all lines of the patient chosen in DropDownList1, sold or not, and makes them share
    /// one bill number, with "----" marking a line that has none. It then binds the lines to
    /// gv_outmed and shows their total amount. Because it is the redraw after most changes, the
    /// bill handling runs again on every call.
    /// </summary>
    private void show_all()
    {
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;

        string qry_list = "";
        try
        {

            cnn.Open();
            qry_list = "select * from out_medicine where hid=@hid and pid=@pid";
            cmd = new SqlCommand(qry_list, cnn);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter = new SqlDataAdapter(cmd);
            DataSet trn_dataset = new DataSet();
            trn_adapter.Fill(trn_dataset);
            if (trn_dataset.Tables[0].Rows.Count > 0)
            {

                //***********get billno

                string bill = "----";
                // Keeps the first bill number that is not "----". If every line is "----", bill
                // ends as "----" from the last line.
                for (int i = 0; i < trn_dataset.Tables[0].Rows.Count; i++)
                {
                    bill = trn_dataset.Tables[0].Rows[i]["billno"].ToString();
                    if (bill != "----")
                        break;
                }
                // No line has a bill yet, so a new number is drawn that is unique within this
                // hospital.
                if (bill == "----")
                {
                    Random rand = new Random();
                    string billno;
                    do
                    {
                        // Example: Next() returns 1234567, D10 gives "0001234567", Substring(2,5)
                        // gives "01234", and the bill is "OUT-MED01234". Only 100000 such numbers
                        // exist, so the loop repeats more often as they are used up.
                        int u = rand.Next();
                        billno = u.ToString("D10"); // padded to ten digits, so that a small number has five digits from the third on too
                        billno = "OUT-MED" + billno.Substring(2, 5);
                        //*********** A bill number that the hospital has given already is drawn again
                        cmd = new SqlCommand("select count(*) from out_medicine where hid=@hid and billno=@billno", cnn);
                        cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                        cmd.Parameters.AddWithValue("@billno", billno);
                    } while (Convert.ToInt32(cmd.ExecuteScalar()) > 0);


                    //*********** Set the new bill number on the patient's medicines

                    qry_list = "update out_medicine set billno=@billno where hid=@hid and pid=@pid";
                    // The update stamps every line of the patient, so all of them share the bill.
                    cmd = new SqlCommand(qry_list, cnn);
                    cmd.Parameters.AddWithValue("@billno", billno);
                    cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                    cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());
                    // n counts the stamped lines. With zero, the table still holds "----", and
                    // that is what lblbill shows below.
                    int n = cmd.ExecuteNonQuery();
                    if (n > 0)
                    {
                        lblbill.Text = billno;
                        qry_list = "select * from out_medicine where hid=@hid and pid=@pid";
                        cmd = new SqlCommand(qry_list, cnn);
                        cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                        cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());
                        cmd.CommandType = CommandType.Text;
                        // The refill runs trn_adapter's own select command from above, whose query
                        // and parameters match, so the table now holds the stamped bill number.
                        trn_dataset.Clear();
                        trn_adapter.Fill(trn_dataset);
                    }
                }
                else if (bill != "----")
                {

                    // Some line already has a bill. If any line still lacks one, all of the
                    // patient's lines are stamped once with that bill and the loop stops.
                    for (int j = 0; j < trn_dataset.Tables[0].Rows.Count; j++)
                    {
                        if (trn_dataset.Tables[0].Rows[j]["billno"].ToString() == "----")
                        {
                            qry_list = "update out_medicine set billno=@billno where hid=@hid and pid=@pid";
                            cmd = new SqlCommand(qry_list, cnn);
                            cmd.Parameters.AddWithValue("@billno", bill);
                            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                            cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());
                            int m = cmd.ExecuteNonQuery();
                            if (m > 0)
                            {
                                lblbill.Text = bill;
                                qry_list = "select * from out_medicine where hid=@hid and pid=@pid";
                                cmd = new SqlCommand(qry_list, cnn);
                                cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                                cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());
                                cmd.CommandType = CommandType.Text;
                                trn_dataset.Clear();
                                trn_adapter.Fill(trn_dataset);
                                break;

                            }
                        }
                    }
                }


                // Name, phone and bill are taken from the first line; after a successful stamping
                // every line has the same bill.
                lbl_patient.Text = trn_dataset.Tables[0].Rows[0]["pname"].ToString();
                lbl_patient_phn.Text = trn_dataset.Tables[0].Rows[0]["phno"].ToString();
                lblbill.Text = trn_dataset.Tables[0].Rows[0]["billno"].ToString();

                //show all in grid view

                gv_outmed.Visible = true;
                gv_outmed.DataSource = trn_dataset;
                gv_outmed.DataBind();

                //To Validate Send and Not Editable Before Click Billing
                int g = gv_outmed.Rows.Count;
                string d = "";
                float amt = 0.0f;
                // Grid rows and table rows are read with the same index i, so the total relies on
                // the grid showing every row of the table in order.
                for (int i = 0; i < g; i++)
                {
                    // Column 4 holds p_date, cut at the first space to keep the date: "<d> <t>"
                    // becomes "<d>". A text without a space makes Substring throw, and the catch
                    // below hides the grid and the total.
                    TableCell cl = gv_outmed.Rows[i].Cells[4];
                    d = cl.Text;
                    d = d.Substring(0, d.IndexOf(' '));
                    cl.Text = d;
                    int e = 0;
                    LinkButton lb_so = (LinkButton)gv_outmed.Rows[i].FindControl("LinkButton3");
                    LinkButton lb_ed = (LinkButton)gv_outmed.Rows[i].FindControl("LinkButton4");
                    LinkButton lb_dt = (LinkButton)gv_outmed.Rows[i].FindControl("LinkButton5");
                    // LinkButton3 is bound to the line's send status. A value of 1 means sold: the
                    // sell, edit and delete links are hidden and the line shows as done. A value
                    // of 0 replaces the number with link text. A text that is not a number throws.
                    e = Convert.ToInt32(lb_so.Text);
                    if (e == 1)
                    {
                        lb_so.Visible = false;
                        lb_ed.Visible = false;
                        lb_dt.Visible = false;
                        gv_outmed.Rows[i].Cells[7].Text = "Done";
                        gv_outmed.Rows[i].Cells[8].Text = "Not-Editable";
                    }
                    else if (e == 0)
                    {
                        lb_so.Visible = true;
                        lb_ed.Visible = true;
                        lb_dt.Visible = true;
                        lb_so.Text = "Click Here..";
                        lb_ed.Text = "Click Here..";
                    }
                    // Amounts are parsed with the server culture: lines of "12.5" and "7.5" give a
                    // total of 20.
                    amt += Convert.ToSingle(trn_dataset.Tables[0].Rows[i]["amount"].ToString());
                }
                tbl_amount.Visible = true;
                Label9.Text = amt.ToString();

            }
            else
            {
                // The patient has no lines, so the patient list is reloaded and another patient
                // can be chosen.
                tbl_patient.Visible = false;
                gv_outmed.Visible = false;
                show_pid();
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No Record Found.');</script>");

            }

        }
        catch (Exception ex)
        {
            ex.Message.ToString();
            gv_outmed.Visible = false;
            tbl_amount.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('The Medicines Could Not Be Shown. Try Again Later.');</script>");
        }
        finally
        {
            cnn.Close();
            cnn.Dispose();
        }


    }
    #endregion
    #region Send Button-To Insert into medcustomer and update Into out_medicine
    /// <summary>
    /// Sells the line chosen by the "sell" row command, whose labels and ViewState values it reads,
    /// so that command must run first. It checks the quantity against the medicine's outlet stock.
    /// In one transaction it then lowers the stock, marks the line sold with its note and amount,
    /// adds a cus_mid_details record, and adds a med_customer record the first time this bill is
    /// sold against.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {


        tbl_edit.Visible = false;
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;
        string qry_list = "";
        int out_stock = 0;
        try
        {

            // right_time refreshes ViewState["time"], so the sale gets today's date and not the
            // date of the first page load.
            right_time();
            cnn.Open();
            // One transaction for the sale: the stock is taken off only with the sale recorded, and a concurrent sale of
            // the same medicine fails instead of overwriting this one's stock. Closing cnn rolls back what is not committed.
            SqlTransaction tran = cnn.BeginTransaction(IsolationLevel.RepeatableRead);
            qry_list = "select * from out_medicine where hid=@hid and pid=@pid";
            cmd = new SqlCommand(qry_list, cnn, tran);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@pid", ViewState["pid"].ToString());

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter1 = new SqlDataAdapter();
            DataSet trn_dataset1 = new DataSet();
            trn_adapter1.SelectCommand = cmd;
            trn_adapter1.Fill(trn_dataset1);
            //*******Check whether it is purchased before
            qry_list = "select * from med_customer where hid=@hid and bill=@bill";
            cmd = new SqlCommand(qry_list, cnn, tran);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@bill", lblbill.Text);

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter2 = new SqlDataAdapter();
            DataSet trn_dataset2 = new DataSet();
            trn_adapter2.SelectCommand = cmd;
            trn_adapter2.Fill(trn_dataset2);
            // The master row is matched on hospital, group, name and id together, exactly as shown
            // in the entry labels.
            qry_list = "select * from mastermedicine where hid=@hid and  group_name=@grpname and medicineName=@medname and Medicine_Id=@medid";
            cmd = new SqlCommand(qry_list, cnn, tran);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@grpname", lbl_grpname.Text);
            cmd.Parameters.AddWithValue("@medname", lbl_medname.Text);
            cmd.Parameters.AddWithValue("@medid", lbl_medid.Text);
            cmd.CommandType = CommandType.Text;
            // this query is used to get master quantity
            SqlDataAdapter trn_adapter = new SqlDataAdapter();
            DataSet trn_dataset = new DataSet();
            trn_adapter.SelectCommand = cmd;
            trn_adapter.Fill(trn_dataset);


            // Without a matching master row nothing is written, and the alert sends the user to
            // the edit command.
            if (trn_dataset.Tables[0].Rows.Count > 0)
            {
                out_stock = Convert.ToInt32(trn_dataset.Tables[0].Rows[0]["outlet"].ToString());

                // Example: outlet 10 and quantity 3 give u = 7, which is later stored. Quantity 12
                // gives -2 and the alert, and nothing is written.
                int u = out_stock - Convert.ToInt32(lbl_quantity.Text);
                if (u < 0)
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Unit(s) Should Be Less Than The Available Unit(s).');</script>");

                }
                else if (lblbill.Text == "0")
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('This Medicine Is Not Avaliable Right Now.');</script>");

                }
                else
                {

                    out_stock = Convert.ToInt32(trn_dataset.Tables[0].Rows[0]["outlet"].ToString());
                    out_stock = out_stock - Convert.ToInt32(lbl_quantity.Text);
                    // ViewState["time"] holds only the date text, so dt is that date at midnight.
                    DateTime dt = Convert.ToDateTime(ViewState["time"].ToString());
                    //Update the remaining quantity in Master Table For outlet stock

                    qry_list = "update mastermedicine set outlet=@outlet where hid=@hid and  group_name=@grpname and medicineName=@medname and Medicine_Id=@medid";
                    cmd = new SqlCommand(qry_list, cnn, tran);
                    cmd.Parameters.AddWithValue("@outlet", out_stock);
                    cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                    cmd.Parameters.AddWithValue("@grpname", lbl_grpname.Text);
                    cmd.Parameters.AddWithValue("@medname", lbl_medname.Text);
                    cmd.Parameters.AddWithValue("@medid", lbl_medid.Text);
                    int k = cmd.ExecuteNonQuery();


                    // k is zero when no master row was updated. Nothing is committed then, and
                    // closing the connection discards the transaction.
                    if (k > 0)
                    {

                        // The line is found by medicine, patient, doctor and prescription date.
                        // send_status '1' is what show_all and LinkButton2_Click read as sold.
                        qry_list = "update out_medicine set s_date=@sdate,billno=@bill , send_info=@info,amount=@amount,send_status='1' where medid=@medid and  hid=@hid and pid=@pid and did=@did and p_date=@pdate";
                        cmd = new SqlCommand(qry_list, cnn, tran);
                        cmd.Parameters.AddWithValue("@sdate", dt.ToString());
                        cmd.Parameters.AddWithValue("@bill", lblbill.Text);
                        cmd.Parameters.AddWithValue("@info", TextBox2.Text);
                        cmd.Parameters.AddWithValue("@amount", TextBox3.Text);
                        cmd.Parameters.AddWithValue("@medid", lbl_medid.Text);
                        cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                        cmd.Parameters.AddWithValue("@pid", ViewState["pid"].ToString());
                        cmd.Parameters.AddWithValue("@did", lbl_doctor.Text);
                        // The prescription date text taken from the grid is parsed and written
                        // back in the server culture's full date-time form for the match.
                        cmd.Parameters.AddWithValue("@pdate", Convert.ToDateTime(ViewState["pdate"].ToString()).ToString());
                        int i = cmd.ExecuteNonQuery();
                        int l;
                        int m;

                        if (i > 0)
                        {

                            // cus_mid_details gets one record per sold line, with nine positional
                            // values in the table's column order.
                            qry_list = "insert into cus_mid_details values(@hid,@bill,@medid,@medname,@quantity,@amount,@date,@grpname,'1')";
                            cmd = new SqlCommand(qry_list, cnn, tran);
                            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                            cmd.Parameters.AddWithValue("@bill", lblbill.Text);
                            cmd.Parameters.AddWithValue("@medid", lbl_medid.Text);
                            cmd.Parameters.AddWithValue("@medname", lbl_medname.Text);
                            cmd.Parameters.AddWithValue("@quantity", lbl_quantity.Text);
                            cmd.Parameters.AddWithValue("@amount", TextBox3.Text);
                            cmd.Parameters.AddWithValue("@date", dt.ToString());
                            cmd.Parameters.AddWithValue("@grpname", lbl_grpname.Text);
                            l = cmd.ExecuteNonQuery();
                            if (l > 0)
                            {
                                // The commit comes only after the per-line insert. When the bill
                                // already has a med_customer row, no new row is added.
                                if (trn_dataset2.Tables[0].Rows.Count > 0)
                                {
                                    tran.Commit();
                                    // show_all runs after Commit, so the grid shows the line as
                                    // sold.
                                    show_all();
                                    tbl_entryform.Visible = false;
                                    tbl_patient.Visible = false;

                                }
                                else
                                {
                                    // The first sale on a bill creates its med_customer row with
                                    // two fixed trailing values. LinkButton2_Click later sets that
                                    // row's amount to the total.
                                    qry_list = "insert into med_customer values(@hid,@bill,@pname,@docname,@phno,'----','0')";
                                    cmd = new SqlCommand(qry_list, cnn, tran);
                                    cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                                    cmd.Parameters.AddWithValue("@bill", lblbill.Text);
                                    cmd.Parameters.AddWithValue("@pname", lbl_patient.Text);
                                    cmd.Parameters.AddWithValue("@docname", lbl_doctorname.Text);
                                    cmd.Parameters.AddWithValue("@phno", lbl_patient_phn.Text);
                                    m = cmd.ExecuteNonQuery();
                                    if (m > 0)
                                    {
                                        tran.Commit();
                                        show_all();
                                        tbl_entryform.Visible = false;
                                        tbl_patient.Visible = false;
                                    }
                                    else
                                    {
                                        tbl_patient.Visible = false;
                                        tbl_entryform.Visible = false;
                                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
                                    }
                                }

                            }
                            else
                            {
                                tbl_patient.Visible = false;
                                tbl_entryform.Visible = false;
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
                            }

                            // These lines run after the branch above whether or not it committed.
                            // RegisterStartupScript keeps only the first script for the same type
                            // and key, so a failure alert registered above takes the place of this
                            // success alert.
                            LinkButton2.Visible = true;
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Successfully Done');</script>");


                        }
                        else
                        {
                            tbl_patient.Visible = false;
                            tbl_entryform.Visible = false;
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
                        }
                    }
                    else
                    {
                        tbl_entryform.Visible = false;
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
                    }
                }
            }
            else
            {
                tbl_entryform.Visible = false;
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No Medicine Found.Change The Medicine With The Help Of EDIT Option.');</script>");
            }


        }
        catch (Exception ex)
        {
            // An exception in any step, such as a non-numeric quantity or a missing ViewState
            // value, lands here before Commit, so none of the sale's writes remain.
            ex.Message.ToString();
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
        }
        finally
        {
            cnn.Close();
            cnn.Dispose();
        }
    }

    #endregion

    #region Edit,Delete and Send

    /// <summary>
    /// Handles the three row links. Grid columns are read by position: 0 patient, 1 group, 2
    /// medicine name, 3 quantity, 4 prescription date, 5 doctor id, 6 doctor name. The medicine id
    /// comes from DataKeys. "sell" fills the entry form and the stock figures for
    /// ImageButton1_Click, "deleting" removes the line, and "editing" stores the line's original
    /// values for ImageButton2_Click.
    /// </summary>
    protected void gv_outmed_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "sell")
        {
            tbl_edit.Visible = false;
            GridViewRow gvrow = (GridViewRow)((LinkButton)e.CommandSource).NamingContainer;
            TableCell grpname = gv_outmed.Rows[gvrow.RowIndex].Cells[1];
            TableCell medname = gv_outmed.Rows[gvrow.RowIndex].Cells[2];
            TableCell qty = gv_outmed.Rows[gvrow.RowIndex].Cells[3];
            TableCell date = gv_outmed.Rows[gvrow.RowIndex].Cells[4];
            TableCell pid = gv_outmed.Rows[gvrow.RowIndex].Cells[0];
            TableCell did = gv_outmed.Rows[gvrow.RowIndex].Cells[5];
            TableCell docname = gv_outmed.Rows[gvrow.RowIndex].Cells[6];
            // ViewState keeps these values across the postback of the later button click.
            ViewState["pid"] = pid.Text;


            string medid = gv_outmed.DataKeys[gvrow.RowIndex].Value.ToString();
            tbl_patient.Visible = true;
            lbl_doctor.Text = did.Text;
            lbl_doctorname.Text = docname.Text;
            lbl_grpname.Text = grpname.Text;
            lbl_medname.Text = medname.Text;
            lbl_quantity.Text = qty.Text;
            lbl_medid.Text = medid;
            ViewState["pdate"] = date.Text;
            TextBox2.Text = "";
            TextBox3.Text = "";
            tbl_entryform.Visible = true;
            string s = common.connect();
            SqlConnection cnn = new SqlConnection(s);
            SqlCommand cmd = null;
            string qry_list = "";

            try
            {
                cnn.Open();
                qry_list = "select * from mastermedicine where hid=@hid and  group_name=@grpname and medicineName=@medname and Medicine_Id=@medid";
                cmd = new SqlCommand(qry_list, cnn);
                cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                cmd.Parameters.AddWithValue("@grpname", grpname.Text);
                cmd.Parameters.AddWithValue("@medname", medname.Text);
                cmd.Parameters.AddWithValue("@medid", medid);
                cmd.CommandType = CommandType.Text;
                // this query is used to get master quantity
                SqlDataAdapter trn_adapter = new SqlDataAdapter();
                DataSet trn_dataset = new DataSet();
                trn_adapter.SelectCommand = cmd;
                trn_adapter.Fill(trn_dataset);
                // Label13 shows the outlet stock and Label14 the stock column. With no matching
                // master row, both keep their earlier text.
                if (trn_dataset.Tables[0].Rows.Count > 0)
                {
                    Label13.Text = trn_dataset.Tables[0].Rows[0]["outlet"].ToString();
                    Label14.Text = trn_dataset.Tables[0].Rows[0]["stock"].ToString();
                }

            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
            }

            // show_all rebinds the grid, which is why the row's cells are read before this call.
            show_all();
        }
        #region Deleting Section
        else if (e.CommandName == "deleting")
        {
            tbl_edit.Visible = false;
            tbl_entryform.Visible = false;
            GridViewRow gvrow = (GridViewRow)((LinkButton)e.CommandSource).NamingContainer;
            TableCell grpname = gv_outmed.Rows[gvrow.RowIndex].Cells[1];
            TableCell medname = gv_outmed.Rows[gvrow.RowIndex].Cells[2];
            TableCell qty = gv_outmed.Rows[gvrow.RowIndex].Cells[3];
            TableCell date = gv_outmed.Rows[gvrow.RowIndex].Cells[4];
            TableCell pid = gv_outmed.Rows[gvrow.RowIndex].Cells[0];
            TableCell did = gv_outmed.Rows[gvrow.RowIndex].Cells[5];

            string medid = gv_outmed.DataKeys[gvrow.RowIndex].Value.ToString();

            string s = common.connect();
            SqlConnection cnn = new SqlConnection(s);
            SqlCommand cmd = null;
            string qry_list = "";

            try
            {
                cnn.Open();
                // The line is matched on every shown field plus the medicine id, so identical
                // lines are all removed together.
                qry_list = "delete from out_medicine where did=@did and pid=@pid and hid=@hid and grpname=@grpname and medid=@medid and medname=@medname and p_date=@pdate and quantity=@quantity";
                cmd = new SqlCommand(qry_list, cnn);
                cmd.Parameters.AddWithValue("@did", did.Text);
                cmd.Parameters.AddWithValue("@pid", pid.Text);
                cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                cmd.Parameters.AddWithValue("@grpname", grpname.Text);
                cmd.Parameters.AddWithValue("@medid", medid);
                cmd.Parameters.AddWithValue("@medname", medname.Text);
                // The date goes in as the grid text, while the sell and edit paths parse it and
                // rewrite it first.
                cmd.Parameters.AddWithValue("@pdate", date.Text);
                cmd.Parameters.AddWithValue("@quantity", qty.Text);

                // d counts the deleted lines; zero gives the failure alert.
                int d = cmd.ExecuteNonQuery();
                if (d > 0)
                {
                    show_all();
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Deletion Successfully Done.');</script>");
                }
                else
                {
                    show_all();
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Deletion Faild. Try Again Later.');</script>");
                }

            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
            }
            // show_all runs again after the call inside try, so the grid is redrawn on the
            // exception path too.
            show_all();
        }
        #endregion
        else if (e.CommandName == "editing")
        {
            GridViewRow gvrow = (GridViewRow)((LinkButton)e.CommandSource).NamingContainer;
            TableCell grpname = gv_outmed.Rows[gvrow.RowIndex].Cells[1];
            TableCell medname = gv_outmed.Rows[gvrow.RowIndex].Cells[2];
            TableCell qty = gv_outmed.Rows[gvrow.RowIndex].Cells[3];
            TableCell date = gv_outmed.Rows[gvrow.RowIndex].Cells[4];
            TableCell pid = gv_outmed.Rows[gvrow.RowIndex].Cells[0];
            TableCell docname = gv_outmed.Rows[gvrow.RowIndex].Cells[6];
            TableCell did = gv_outmed.Rows[gvrow.RowIndex].Cells[5];
            string medid = gv_outmed.DataKeys[gvrow.RowIndex].Value.ToString();
            // The original values go to ViewState because ImageButton2_Click finds the line by
            // them, while the form supplies the new values.
            txtquantity.Text = qty.Text;
            ViewState["grpname"] = grpname.Text;
            ViewState["medname"] = medname.Text;
            ViewState["medid"] = medid;
            ViewState["pdate"] = date.Text;
            ViewState["quantity"] = qty.Text;
            ViewState["did"] = did.Text;
            lbl_doctor.Text = did.Text;
            lbl_doctorname.Text = docname.Text;
            Label5.Text = docname.Text;
            Label6.Text = pid.Text;
            Label1.Text = grpname.Text;
            Label4.Visible = true;
            Label4.Text = medname.Text;
            Label1.Visible = true;
            // showgrp fills the group list but leaves it hidden. Label1 and Label4 show the
            // current group and medicine until lnk_change_Click brings in the lists.
            showgrp(); // for group name 

            tbl_edit.Visible = true;
            lnk_cancel.Visible = false;
            lnk_change.Visible = true;
            tbl_entryform.Visible = false;
            DropDownList2.Visible = false;
            DropDownList3.Visible = false;
            show_all();
            tbl_patient.Visible = true;
        }

    }
    #endregion

    /// <summary>
    /// Index 0 is the prompt inserted by show_pid. Any other choice hides the forms and loads that
    /// patient through show_all.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (DropDownList1.SelectedIndex == 0)
        {
            tbl_edit.Visible = false;
            tbl_patient.Visible = false;
            gv_outmed.Visible = false;
            tbl_entryform.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Please Select The Patient id Atfirst.');</script>");

        }
        else
        {
            tbl_edit.Visible = false;
            tbl_patient.Visible = false;
            gv_outmed.Visible = false;
            tbl_entryform.Visible = false;
            tbl_edit.Visible = false;
            show_all();

        }
    }
    #region group name and medicine name
    /// <summary>
    /// Loads the chosen group's medicines and hides the change link and the fixed medicine label,
    /// so the list takes their place.
    /// </summary>
    protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
    {
        showmedname(DropDownList2.SelectedItem.ToString());
        lnk_change.Visible = false;
        Label4.Visible = false;
    }

    /// <summary>
    /// Binds DropDownList3 to the group's medicines, with a prompt at index 0. ImageButton2_Click
    /// uses its selected value as the medicine id. When DropDownList2 is on its prompt, the
    /// medicine list is hidden and emptied.
    /// </summary>
    private void showmedname(string grpname)
    {
        if (DropDownList2.SelectedIndex != 0)
        {

            string s = common.connect();
            SqlConnection cnn = new SqlConnection(s);
            SqlCommand cmd = null;

            try
            {
                cnn.Open();
                string qry_list = "select medicineName,Medicine_Id from mastermedicine where hid=@hid and  group_name=@grpname";
                cmd = new SqlCommand(qry_list, cnn);
                cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                cmd.Parameters.AddWithValue("@grpname", grpname);
                cmd.CommandType = CommandType.Text;
                SqlDataAdapter trn_adapter = new SqlDataAdapter();
                DataSet trn_dataset = new DataSet();
                trn_adapter.SelectCommand = cmd;
                trn_adapter.Fill(trn_dataset);
                if (trn_dataset.Tables[0].Rows.Count > 0)
                {
                    DropDownList3.DataSource = trn_dataset;
                    DropDownList3.DataBind();
                    DropDownList3.Items.Insert(0, "Select Medicine Name");
                    DropDownList3.Visible = true;
                }
                else
                {
                    DropDownList3.Visible = true;
                    DropDownList3.Items.Insert(0, "No Medicine Name Found.");
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No Medicine Name Is Inserted Under This Group Name...');</script>");

                }


            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
            }
        }
        else if (DropDownList2.SelectedIndex == 0)
        {
            DropDownList3.Visible = false;
            DropDownList3.Items.Clear();
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Please Select The Group Name Atfirst.');</script>");
        }
    }
    #endregion
    #region Edit Send
    /// <summary>
    /// Saves an edited line. Group and medicine each come from their list when the list is visible
    /// with a real choice. Otherwise they come from the labels and ViewState kept by the "editing"
    /// command, and a visible list left on its prompt stops the save. The update finds the line by
    /// its original values and writes the new quantity, medicine id, group and name.
    /// </summary>
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        string grp = "", medid = "", medname = "";

        if (DropDownList2.Visible)
        {
            if (DropDownList2.SelectedIndex == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Please Select The Group Name.');</script>");
                return;
            }
        }
        if (DropDownList3.Visible)
        {
            if (DropDownList3.SelectedIndex == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Please Select The Medicine Name.');</script>");
                return;
            }
        }
        // Example: after lnk_change_Click and a pick in both lists, group and medicine come from
        // the lists. After lnk_cancel_Click both lists are hidden, and the original label values
        // are kept.
        if (DropDownList2.Visible && DropDownList2.SelectedIndex != 0)
        {
            grp = DropDownList2.SelectedItem.ToString();
        }
        else
        {
            grp = Label1.Text;
        }
        if (DropDownList3.Visible && DropDownList3.SelectedIndex != 0)
        {

            medname = DropDownList3.SelectedItem.ToString();


            medid = DropDownList3.SelectedValue;
        }
        else
        {
            medname = Label4.Text;
            medid = ViewState["medid"].ToString();
        }
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;


        string qry_list = "";

        try
        {
            cnn.Open();

            qry_list = "update out_medicine set  quantity=@newquantity,medid=@newmedid" +
                ",grpname=@newgrpname,medname=@newmedname  where pid=@pid and hid=@hid" +
                " and grpname=@grpname and medid=@medid" +
                " and medname=@medname and p_date=@pdate" +
                " and quantity=@quantity and did=@did";

            cmd = new SqlCommand(qry_list, cnn);
            // The new quantity is passed as the text box text, without conversion.
            cmd.Parameters.AddWithValue("@newquantity", txtquantity.Text);
            cmd.Parameters.AddWithValue("@newmedid", medid);
            cmd.Parameters.AddWithValue("@newgrpname", grp);
            cmd.Parameters.AddWithValue("@newmedname", medname);
            cmd.Parameters.AddWithValue("@pid", Label6.Text);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@grpname", ViewState["grpname"].ToString());
            cmd.Parameters.AddWithValue("@medid", ViewState["medid"].ToString());
            cmd.Parameters.AddWithValue("@medname", ViewState["medname"].ToString());
            cmd.Parameters.AddWithValue("@pdate", Convert.ToDateTime(ViewState["pdate"].ToString()).ToString());
            cmd.Parameters.AddWithValue("@quantity", ViewState["quantity"].ToString());
            cmd.Parameters.AddWithValue("@did", ViewState["did"].ToString());

            // s1 is zero when no line still has all the original values, for instance after it was
            // sold or edited since the edit began.
            int s1 = cmd.ExecuteNonQuery();
            if (s1 > 0)
            {
                tbl_edit.Visible = false;
                tbl_patient.Visible = false;
                show_all();
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Successfully Done.');</script>");

            }
            else
            {
                tbl_edit.Visible = false;
                tbl_patient.Visible = false;
                show_all();
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");

            }
        }
        catch (Exception ex)
        {
            ex.Message.ToString();
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Updation Faild. Try Again Later.');</script>");
        }
        finally
        {
            cnn.Close();
            cnn.Dispose();
        }
    }

    #endregion

    /// <summary>
    /// Shows the group list, reset to its prompt, and hides the fixed group label. The medicine
    /// list appears only after a group is picked.
    /// </summary>
    protected void lnk_change_Click(object sender, EventArgs e)
    {

        DropDownList2.Visible = true;
        DropDownList2.SelectedIndex = 0;
        lnk_change.Visible = true;
        lnk_cancel.Visible = true;
        Label1.Visible = false;

    }
    /// <summary>
    /// Hides both lists and brings the labels back, so ImageButton2_Click keeps the original group
    /// and medicine.
    /// </summary>
    protected void lnk_cancel_Click(object sender, EventArgs e)
    {

        DropDownList3.Visible = false;
        DropDownList2.Visible = false;
        lnk_cancel.Visible = false;
        lnk_change.Visible = true;
        Label1.Visible = true;
        Label4.Visible = true;
    }

    #region Back Button To Go Edit Form
    /// <summary>
    /// Back from the edit form: hides the edit and patient panels and redraws the grid.
    /// </summary>
    protected void ImageButton3_Click(object sender, ImageClickEventArgs e)
    {
        tbl_patient.Visible = false;
        tbl_edit.Visible = false;
        show_all();

    }

    #endregion

    #region Back Button To Go Entry Form
    /// <summary>
    /// Back from the entry form: redraws the grid, then hides the entry and patient panels.
    /// </summary>
    protected void ImageButton4_Click(object sender, ImageClickEventArgs e)
    {
        show_all();
        tbl_entryform.Visible = false;
        tbl_patient.Visible = false;

    }
    #endregion

    #region Print Button To Go To Bill Print
    /// <summary>
    /// Prints the bill. It reads the patient's lines on the current bill and stops with an alert
    /// while any of them is unsold. Otherwise it sums the amounts of the patient's sold lines,
    /// stores the total on the bill's med_customer row, and redirects to the print page with the
    /// bill, hospital and patient in the query string.
    /// </summary>
    protected void LinkButton2_Click(object sender, EventArgs e)
    {
        int send = 0;
        string s = common.connect();
        SqlConnection cnn = new SqlConnection(s);
        SqlCommand cmd = null;
        string qry_list = "";

        try
        {
            cnn.Open();
            qry_list = "select * from out_medicine where hid=@hid and billno=@bill and pid=@pid";
            cmd = new SqlCommand(qry_list, cnn);
            cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
            cmd.Parameters.AddWithValue("@bill", lblbill.Text);
            cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());

            cmd.CommandType = CommandType.Text;
            SqlDataAdapter trn_adapter = new SqlDataAdapter();
            DataSet trn_dataset = new DataSet();
            trn_adapter.SelectCommand = cmd;
            trn_adapter.Fill(trn_dataset);
            if (trn_dataset.Tables[0].Rows.Count > 0)
            {
                // The loop stops at the first unsold line, so send ends as 0 when any line is
                // unsold. Statuses 1, 0, 1 stop at the second line with send 0.
                for (int i = 0; i < trn_dataset.Tables[0].Rows.Count; i++)
                {
                    send = Convert.ToInt32(trn_dataset.Tables[0].Rows[i]["send_status"].ToString());
                    if (send == 0)
                    {
                        break;
                    }

                }
                if (send == 0)
                {
                    show_all();
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('Please Sell All Medicine.');</script>");

                }
                else
                {
                    // The sum covers every sold line of the patient, selected by hid and pid and
                    // not by bill. The amounts are stored as text and cast to float in SQL.
                    qry_list = "select sum(cast(amount as float))as amount from out_medicine where hid=@hid and pid=@pid and send_status='1'";
                    cmd = new SqlCommand(qry_list, cnn);
                    cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                    cmd.Parameters.AddWithValue("@pid", DropDownList1.SelectedItem.ToString());
                    cmd.CommandType = CommandType.Text;
                    string amt = cmd.ExecuteScalar().ToString();

                    qry_list = "update med_customer set amount=@amount where hid=@hid and bill=@bill";
                    cmd = new SqlCommand(qry_list, cnn);
                    cmd.Parameters.AddWithValue("@amount", amt);
                    cmd.Parameters.AddWithValue("@hid", Convert.ToInt32(Session["hhid"].ToString()));
                    cmd.Parameters.AddWithValue("@bill", lblbill.Text);

                    int i = cmd.ExecuteNonQuery();
                    // When no med_customer row matches the bill, no alert appears and there is no
                    // redirect.
                    if (i > 0)
                    {
                        Response.Redirect("print_doctor_medicine.aspx?bill=" + lblbill.Text + "&hid=" + Session["hhid"].ToString() + "&pid=" + DropDownList1.SelectedItem.ToString());
                    }
                }
            }
            else
            {
                // The patient has no lines on this bill, so the grid is hidden and an alert is
                // shown.
                gv_outmed.Visible = false;
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('No  Bill Details  Found.');</script>");

            }


        }
        catch (Exception ex)
        {
            ex.Message.ToString();
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "getalert", "<script language='javascript'> alert('The Bill Could Not Be Made. Try Again Later.');</script>");
        }
        finally
        {
            cnn.Close();
        }

    }

    #endregion

}
