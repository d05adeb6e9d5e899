/*
 * Test helper that writes rows for one hospital id straight into PostgreSQL and reads values back.
 * NewHospital gives each test an empty id, Stock and Prescribe insert rows under it, and Scalar
 * checks what the pages changed.
 */
using Npgsql;

// The hospital database of the running program: each test works in a hospital id of its own.
static class Db
{
    const string Connection = "Host=127.0.0.1;Username=med;Password=med;Database=hospital";

    public static int NewHospital()
    {
        // The id is random in [1000, int.MaxValue). Deleting any leftover rows under it in the
        // four tables means a repeated id still starts empty.
        int hid = Random.Shared.Next(1000, int.MaxValue);
        foreach (var table in new[] { "mastermedicine", "out_medicine", "med_customer", "cus_mid_details" })
            Execute($"delete from {table} where hid=$1", hid);
        return hid;
    }

    /// <summary>
    /// The values are inserted by column position, so they must keep the table's column order:
    /// group, id, name, stock, outlet.
    /// </summary>
    public static void Stock(int hid, string group, string medid, string name, int stock, int outlet) =>
        Execute("insert into mastermedicine values($1,$2,$3,$4,$5,$6)", hid, group, medid, name, stock, outlet);

    /// <summary>
    /// The patient, phone, doctor and date are fixed. The defaults (bill "----", status "0", amount
    /// "0") give a row with no bill that is still unsold.
    /// </summary>
    public static void Prescribe(int hid, string pid, string medid, string medname, int quantity, string group = "Tablet",
        string billno = "----", string status = "0", string amount = "0") =>
        Execute("insert into out_medicine(hid,pid,pname,phno,did,docname,grpname,medid,medname,quantity,p_date,billno,send_status,amount)" +
            " values($1,$2,'Ravi Kumar','9800000001','D7','Dr. Sen',$3,$4,$5,$6,'2026-08-01',$7,$8,$9)",
            hid, pid, group, medid, medname, quantity, billno, status, amount);

    public static object? Scalar(string sql, params object[] values)
    {
        using var db = new NpgsqlConnection(Connection);
        db.Open();
        using var cmd = new NpgsqlCommand(sql, db);
        // Unnamed parameters bind in order to $1, $2 and so on, so the values must follow their
        // placeholders.
        foreach (var value in values) cmd.Parameters.Add(new NpgsqlParameter { Value = value });
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Execute discards the scalar result; it is used only for deletes, inserts and updates.
    /// </summary>
    public static void Execute(string sql, params object[] values) => Scalar(sql, values);
}
