using System.Configuration;

public class common
{
    // The connection string of the hospital database, from web.config
    public static string connect()
    {
        return ConfigurationManager.ConnectionStrings["hospital"].ConnectionString;
    }
}
