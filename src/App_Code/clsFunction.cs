/*
 * Holds the audit trail's codes and the method that writes it. Insert_AuditData takes the user,
 * date, category, item id, table name, comment and remark, and stores them as one row of
 * tbAuditData through a parameterized INSERT, on a connection it opens and disposes itself.
 */
using System.Data;

/// <summary>Functions the master pages share: the audit trail.</summary>
public class clsFunction
{
    /// <summary>
    /// These numbers become the stored ActionCategory and ActionComment values once cast to int for
    /// Insert_AuditData.
    /// </summary>
    public enum eActionCategory
    {
        grademaster = 1,
        testCategory = 2,
        testType = 3
    }

    public enum eActionComment
    {
        Created = 1,
        TestCategoryCreated = 2,
        TestTypeCreated = 3
    }

    /// <summary>Writes one audit row: who did what, when, to which row of which table.</summary>
    public void Insert_AuditData(int userId, string actionDate, int actionCategory, int itemId, string tableName, int actionComment, string remark)
    {
        AccessDB dbobj = new AccessDB();
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@UserID", userId, ParameterDirection.Input);
            // ActionDate goes in as the caller's string, without conversion, so its format is
            // whatever the caller built.
            dbobj.dbManager.AddParameters(1, "@ActionDate", actionDate, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@ActionCategory", actionCategory, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@ItemID", itemId, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@TableName", tableName, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@ActionComment", actionComment, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@Remark", remark, ParameterDirection.Input);
            dbobj.dbManager.ExecuteNonQuery(CommandType.Text,
                "INSERT INTO tbAuditData (UserID, ActionDate, ActionCategory, ItemID, TableName, ActionComment, Remark) " +
                "VALUES (@UserID, @ActionDate, @ActionCategory, @ItemID, @TableName, @ActionComment, @Remark)");
        }
        finally
        {
            // Runs whether the insert succeeds or throws; nothing is caught, so a failed insert
            // still reaches the caller after the connection is disposed.
            dbobj.dbManager.Dispose();
        }
    }
}
