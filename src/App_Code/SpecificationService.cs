/*
 * Answers the specification box's autocomplete. Each call opens its own database connection, runs
 * sp_tbSpecification with the typed prefix and fixed values for the other parameters, and disposes
 * the connection. It then turns at most count rows into items. Each item is a JSON object whose
 * First is the name and Second the id; the extender's script parses it to show the name and hand
 * back the id.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Services;
using System.Web.Services;
using AjaxControlToolkit;

/// <summary>Script service of the specification box's autocomplete: the specifications whose names start with the typed text.</summary>
[WebService(Namespace = "http://tempuri.org/")]
[ScriptService]
public class SpecificationService : WebService
{
    [WebMethod]
    public string[] GetSpecificationList(string prefixText, int count)
    {
        AccessDB dbobj = new AccessDB();
        List<string> items = new List<string>();
        DataSet ds;
        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 4, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", prefixText, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecification");
        }
        finally
        {
            // The connection is disposed whether the procedure succeeds or throws; an exception
            // still reaches the caller, since nothing is caught.
            dbobj.dbManager.Dispose();
        }
        // The stop test runs before each add. So count 0 gives an empty array, and a count that is
        // never reached, such as a negative one, returns every row. With count 10 and 12 matching
        // rows, the first 10 come back.
        foreach (DataRow row in ds.Tables[0].Rows)
        {
            if (items.Count == count)
                break;
            items.Add(AutoCompleteExtender.CreateAutoCompleteItem(row["SpecNm"].ToString(), row["SpecID"].ToString()));
        }
        return items.ToArray();
    }
}
