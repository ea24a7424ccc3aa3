using System.Configuration;

/// <summary>A page's way to the database: its dbManager uses the connection string "GradeMaster" of web.config.</summary>
public class AccessDB
{
    public DBManager dbManager = new DBManager(ConfigurationManager.ConnectionStrings["GradeMaster"].ConnectionString);
}
