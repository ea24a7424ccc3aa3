/*
 * Maintains grade details for a specification. The user types a specification, picks or creates a
 * grade code, chooses the test categories and test types that belong to the grade, and edits each
 * parameter's min, max and default values. Every database call goes through the shared
 * dbobj.dbManager in the same pattern: Open, CreateParameters with a count, AddParameters by
 * position, run a stored procedure, then read outputs back through Parameters[index]. State
 * between postbacks lives in ViewState (SpecID, GradeID, TestTypeID, TestCatID, CurrentTable for
 * the parameter grid, and the IDs waiting for removal) and in Session (GradeTestType for a new
 * grade's test types, EditGradeTestType for the edited grade's test types). Many handlers look up
 * the specification ID again from the typed text, and getGradeID combines it with the selected
 * grade code and a test type, so the text box and grade list must be set before any parameter work
 * succeeds.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using System.Drawing;
using System.Data.SqlClient;

public partial class MasterForms_frmRVDetails : System.Web.UI.Page
{
    /// <summary>
    /// Per-request table of the test types picked for a new grade. A field starts empty on every
    /// request and only the Session["GradeTestType"] copy lasts between postbacks, so handlers
    /// reload it from Session.
    /// </summary>
    DataTable dttest = new DataTable();
    /// <summary>
    /// Per-request table of the test types picked for the grade being edited. It is filled from
    /// Session["EditGradeTestType"] or from the grade query's second result table, and its column
    /// count decides whether chkedittesttype_CheckedChanged does any work.
    /// </summary>
    DataTable dtedittesttype = new DataTable();
    /// <summary>
    /// Holds the second result table in BindCategoryNewGrade so that the rows flagged SetDefault=1
    /// can be copied out of it.
    /// </summary>
    DataTable dtnewGradetesttype = new DataTable();
    /// <summary>
    /// Every query on the page uses this one object's dbManager. Each call builds its parameter
    /// list by count, fills it by position, runs a stored procedure and reads outputs back through
    /// Parameters[index], so the positions used in AddParameters and in the later reads must match.
    /// </summary>
    AccessDB dbobj = new AccessDB();
    /// <summary>
    /// Four-column table (TestTypeID, TestCatID, TestCatNm, TestTypeNm) that
    /// ddlGrade_SelectedIndexChanged and chkGrdcat_CheckedChanged fill before storing it as
    /// Session["EditGradeTestType"].
    /// </summary>
    DataTable dtTestType = new DataTable();
    /// <summary>
    /// Table name read from the last output parameter of a grade save. It is passed to the audit
    /// record together with newGradeid.
    /// </summary>
    string strtablename = "";
   
    /// <summary>
    /// Category IDs unticked in grdCat that are waiting to be removed from the grade. They are kept
    /// between postbacks in ViewState["DeleteCatID"] and processed by btnUpdateGradeCat_Click.
    /// </summary>
    ArrayList arrlst_DeleteCatID = new ArrayList();
    /// <summary>
    /// Test type IDs unticked in gridTesstType that are waiting to be removed. They are kept in
    /// ViewState["DeleteTestTypeID"] and processed by btnUpdateGradeCat_Click.
    /// </summary>
    ArrayList arrlst_DeleteTestTypeID = new ArrayList();
    /// <summary>
    /// Scratch column reused while the four-column selection tables are built.
    /// </summary>
    DataColumn Column;
    /// <summary>
    /// Grade ID read from the OutParaID output after a successful grade insert. It feeds the audit
    /// record and, in tbnAddPara_Click, the links between the new grade and the ticked parameters.
    /// </summary>
    int newGradeid;
    DataTable dtPara;

    /// <summary>
    /// Sends the user to the login page unless the session carries both UserId and UserRole. On the
    /// first request it resets every ViewState key the page reads, clears both selection lists in
    /// Session and binds the starting grids, with the grade controls disabled until a specification
    /// is entered.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Session.Count == 0 catches a new or expired session; the two key checks catch a session
        // that holds other values but no login.
        if ((Session.Count == 0) || (Session["UserId"] == null) || (Session["UserRole"] == null))
            Response.Redirect("~/frmLogin.aspx");

        if (!Page.IsPostBack)
        {
            dttest.Rows.Clear();
            dtedittesttype.Rows.Clear();
            // Both selection lists are dropped so that a new visit does not show test types picked
            // during an earlier view of the page.
            Session["GradeTestType"] = null;
            Session["EditGradeTestType"] = null;

            BtnAdd.Visible = false;
            btnUpdateGradeCat.Enabled = false;
            lblMsg.Visible = false;
            lblTestTypeTitle.Text = "";
            // Keys are set to empty strings rather than left null because the rest of the page
            // tests Convert.ToString(ViewState[key]) != "" to decide whether a value exists.
            // CurrentTable later holds a DataTable, and DeleteCatID and DeleteTestTypeID hold
            // ArrayLists.
            ViewState["CurrentTable"] = "";
            ViewState["EditTestTypeTable"] = "";
            ViewState["sortOrder"] = "";
            ViewState["SpecID"] = "";
            ViewState["TestCatID"] = "";
            ViewState["TestCatNm"] = "";
            ViewState["TestTypeID"] = "";
            ViewState["GradeID"] = "";
            ViewState["DeleteCatID"] = "";
            // FillTestCategory only queries when the specification box has text, while
            // FillTestType loads the full test type list into gridTesstType.
            FillTestCategory();
            FillTestType();

            // These controls stay disabled until txtSpecification_TextChanged or
            // BindGridForSpecification enables them for a chosen specification.
            btnAddGrade.Enabled = false;
            btnAddTestType.Enabled = false;
            btnAddCategory.Enabled = false;
            ddlGrade.Enabled = false;

            // The first call fills grdCat; the next two fill the category and test type grids used
            // when a new grade is built.
            BindTestCategory();
            BindTestCategoryForNewGrade();
            BindTestTypeForNewGrade();

        }

    }

    /// <summary>
    /// Fills grdCat with the test categories returned by sp_tbTestCategory. The name, description
    /// and quantity inputs carry fixed values, and the three output parameters are declared but not
    /// read here.
    /// </summary>
    private void BindTestCategory()
    {
        DataSet dscat = new DataSet();
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(8);
        dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(1, "@TestCatId", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(2, "@TestCatNm", "temp", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(3, "@TestCatDescription", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(4, "@Quantity", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(5, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(6, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(7, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

        dscat = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestCategory");

        // The grid is rebound only when the procedure returned at least one table. A returned
        // table with no rows still rebinds and empties the grid.
        if (dscat.Tables.Count != 0)
        {
            grdCat.DataSource = dscat;
            grdCat.DataBind();
            // Update refreshes the update panel that holds the grid during a partial postback.
            upGradeMaster.Update();
        }
    }

    /// <summary>
    /// Loads the current grade's parameter rows for one test type into ViewState["CurrentTable"]
    /// and shows them through BindParaData. Nothing happens until ViewState["SpecID"] is set.
    /// getGradeID finds the grade from the typed specification, the selected grade code and this
    /// test type. When it returns 0, or the query returns a table with no rows, CurrentTable
    /// becomes "" so that BindParaData shows the single "No Para" row built by fnInit.
    /// </summary>
    public void BindPara(int testtypeid)
    {
        int intGradeID = 0;
        if (Convert.ToString(ViewState["SpecID"]) != "")
        {
            // getGradeID looks up the specification again from the text box instead of using
            // ViewState["SpecID"], so the box must still hold the specification name.
            intGradeID = getGradeID(testtypeid);

            DataSet dspara = new DataSet();
            if (intGradeID != 0)
            {
                dbobj.dbManager.Open();
                dbobj.dbManager.CreateParameters(9);
                dbobj.dbManager.AddParameters(0, "@flag", 10, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(1, "@GradeID",intGradeID,  ParameterDirection.Input);
                dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"]), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(3, "@TestTypeID", testtypeid, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(4, "@GradeCode", "", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

                dspara = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");


                // If the procedure returns no tables at all, neither branch runs and CurrentTable
                // and the grid keep their previous content.
                if (dspara.Tables.Count != 0)
                {
                    if (dspara.Tables[0].Rows.Count > 0)
                    {
                        // The DataTable is kept in ViewState so that the edit, add and cancel
                        // handlers can rebind gridPara on later postbacks without another query.
                        ViewState["CurrentTable"] = dspara.Tables[0];
                        BindParaData();
                    }
                    else
                    {
                        // A zero-row result is turned into "" instead of being stored, so
                        // BindParaData uses fnInit's one-row table rather than FnAddNewRow.
                        ViewState["CurrentTable"] = "";
                        BindParaData();
                    }
                }
            }
            else
            {
                // The same fallback applies when no grade row exists yet for this specification,
                // grade code and test type.
                ViewState["CurrentTable"] = "";
                BindParaData();

            }
        }

    }

    /// <summary>
    /// Looks up the specification ID from the typed name. When a real grade is also selected, it
    /// binds grdCat with what the grade query returns for that specification and grade code.
    /// </summary>
    private void FillTestCategory()
    {
        int intSpecID = 0;

        if (txtSpecification.Text != "")
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            // The scalar result is read as the specification ID. A null result converts to 0,
            // which leaves ViewState["SpecID"] at its earlier value and skips the grade query
            // below.
            intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));


            if (intSpecID != 0)
            {
                ViewState["SpecID"] = intSpecID.ToString();
            }

        }
        // SelectedIndex > 0 skips the "Select" entry that is inserted at index 0 of the list.
        // Without a resolved specification ID, grdCat is left unchanged.
        if (ddlGrade.SelectedIndex > 0 && ddlGrade.SelectedValue != "Select" && intSpecID != 0)
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 9, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

            DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
            dbobj.dbManager.Close();
            if (ds.Tables.Count != 0)
            {
                grdCat.DataSource = ds;
                grdCat.DataBind();
                upGradeMaster.Update();
            }
        }


    }
    /// <summary>
    /// Loads every test type from sp_tbTestTypeMaster into gridTesstType. A failure is shown in the
    /// browser as an alert, with the message passed through HttpUtility.JavaScriptStringEncode so
    /// that quotes or line breaks in it cannot end the script string early.
    /// </summary>
    private void FillTestType()
    {
        try
        {
            DataSet dstype = new DataSet();
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(10);
            dbobj.dbManager.AddParameters(0, "@flag", 13, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@TestCatID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@Observation", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@Remark", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(7, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

            dstype = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");

            if (dstype.Tables.Count != 0)
            {
                gridTesstType.DataSource = dstype;
                gridTesstType.DataBind();
                // Column 2 is hidden after each binding of this grid, here and in the other
                // handlers that rebind it. Moving that column in the markup means changing every
                // such line.
                gridTesstType.Columns[2].Visible = false;
            }
        }
        catch (Exception ex)
        {
            string script = "<script language=\"javascript\">" + "alert('" + HttpUtility.JavaScriptStringEncode("Test Types Could Not Be Loaded: " + ex.Message) + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "LoadError", script, false);
        }
        finally
        {
            // Dispose runs on success as well as on failure. Methods called later in the same
            // request, such as BindTestCategory during the first load, call Open on the same
            // manager again.
            dbobj.dbManager.Dispose();
        }
    }
    protected void bindNewTestType()
    {
    }

    /// <summary>
    /// Handles a change in the specification box. A blank box or the hint text clears the new-grade
    /// selection and its grids; otherwise the text is copied into txtlblSpecification. In both
    /// cases the edit-side grids and selection are then reset. The grade list is reloaded from the
    /// specification ID held in hdnSpecid, which is also copied into ViewState["SpecID"].
    /// </summary>
    protected void txtSpecification_TextChanged(object sender, EventArgs e)
    {
        lblTestTypeTitle.Text = "";
        // The hint sentence is compared literally, as it is in BindGridForSpecification and
        // grdCat_RowCommand, so changing the hint in the markup means changing all three tests.
        if (txtSpecification.Text == "Type Alphabet to Get Specification List" || txtSpecification.Text == "")
        {
            Session["GradeTestType"] =  null;
            txtlblSpecification.Text = "";
            BindTestCategoryForNewGrade();
            BindTestTypeForNewGrade();
            gridSelectedTestTypes.DataBind();
            upGradeInfo.Update();
            ddlGrade.Enabled = false;
            btnAddGrade.Enabled = false;
            btnAddTestType.Enabled = false;
            // hdnSpecid is emptied here, which sends this request into the final else branch
            // further down, where the grade list is disabled again.
            hdnSpecid.Value = "";
            ddlGrade.Items.Clear();
            BindTestCategory();
            FillTestType();
            btnAddCategory.Enabled = false;
            btnUpdateGradeCat.Enabled = false;
            gridTesstType.DataBind();
            Session["EditGradeTestType"] = null;
            GridEditSelectedTestType.DataBind();
            upGradeMaster.Update();

        }
        else
        {
            txtlblSpecification.Text = txtSpecification.Text;
            upGradeInfo.Update();
        }
        // These lines run for every change. Example: for a box cleared to "", hdnSpecid was
        // emptied above, so ddlGrade and btnAddGrade are enabled here and then disabled by the
        // final branch, which leaves only "Select" in the list.
        ddlGrade.Items.Clear();
        ddlGrade.Enabled = true;
        btnAddGrade.Enabled = true;
        btnAddTestType.Enabled = false;
        txteditGradeDesc.Text = "";
        grdCat.DataBind();
        BindTestCategory();
        FillTestType();
        gridTesstType.DataBind();
        Session["EditGradeTestType"] = null;
        GridEditSelectedTestType.DataBind();
        upGradeMaster.Update();
        // The grade list comes from the ID in hdnSpecid, not from the typed text, so a text change
        // while the hidden field is empty loads no grades.
        if (hdnSpecid.Value != "")
        {
            ViewState["SpecID"] = hdnSpecid.Value;
            ddlGrade.Items.Clear();
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 3, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", hdnSpecid.Value, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", DateTime.Now, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecification");// To fetch category, test type and grade description if it is existing


            if (ds.Tables[0].Rows.Count > 0)
            {
                // GradeCode is used as both text and value, so SelectedValue is the grade code
                // that every later grade query sends as @GradeCode.
                ddlGrade.DataSource = ds.Tables[0];
                ddlGrade.DataTextField = "GradeCode";
                ddlGrade.DataValueField = "GradeCode";
                ddlGrade.DataBind();
                // "Select" is inserted after DataBind so that it stays at index 0, the index the
                // grade handlers treat as no choice.
                ddlGrade.Items.Insert(0, "Select");
            }
            else
            {
                ddlGrade.Items.Clear();
                ddlGrade.Items.Insert(0, "Select");
            }
        }
        else
        {
            ddlGrade.Enabled = false;
            btnAddGrade.Enabled = false;
            ddlGrade.Items.Clear();
            ddlGrade.Items.Insert(0, "Select");
        }

    }
    /// <summary>
    /// Reloads the grade view after a new grade is saved. It looks up the specification ID, runs
    /// the grade query for the selected code, binds categories to grdCat and test types to
    /// gridTesstType, and copies the test types flagged SetDefault=1 into
    /// Session["EditGradeTestType"] for GridEditSelectedTestType. It also sets CurrentTable to
    /// null, so BindParaData falls back to fnInit and shows only the "No Para" row.
    /// </summary>
    private void BindCategoryNewGrade()
    {
        int intSpecID = 0;
        if (txtSpecification.Text != "")
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));


            if (intSpecID != 0)
            {
                ViewState["SpecID"] = intSpecID.ToString();
            }

        }
        // Without a resolved specification ID, nothing is rebound and the session selection is
        // left as it was.
        if (intSpecID != 0)
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 9, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);


            DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
            dbobj.dbManager.Close();
            if (ds.Tables.Count != 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    grdCat.DataSource = ds;
                    grdCat.DataBind();
                    upGradeInfo.Update();
                }
                // The second result table is read without a count check, so the query must return
                // at least two tables here.
                if (ds.Tables[1].Rows.Count > 0)
                {
                    gridTesstType.DataSource = ds.Tables[1];
                    gridTesstType.DataBind();
                    upGradeMaster.Update();

                }
                DataRow[] selectedRows = null;
                DataTable table = new DataTable();
                DataTable newTable = new DataTable();
                // table was just created with no columns, so this block runs on every call and
                // stores the empty table in Session before any rows are added.
                if (table.Columns.Count == 0)
                {
                    DataColumn myDataColumnSelected = new DataColumn();
                    myDataColumnSelected.ColumnName = "TestTypeID";
                    table.Columns.Add(myDataColumnSelected);
                    myDataColumnSelected = new DataColumn();
                    myDataColumnSelected.ColumnName = "TestCatID";
                    table.Columns.Add(myDataColumnSelected);
                    myDataColumnSelected = new DataColumn();
                    myDataColumnSelected.ColumnName = "TestCatNm";
                    table.Columns.Add(myDataColumnSelected);
                    myDataColumnSelected = new DataColumn();
                    myDataColumnSelected.ColumnName = "TestTypeNm";
                    table.Columns.Add(myDataColumnSelected);
                    Session["EditGradeTestType"] = table;
                }

                if (ds.Tables.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    dtnewGradetesttype = ds.Tables[1];
                    // Only the test types flagged SetDefault=1 in the grade's result become the
                    // current selection.
                    selectedRows = dtnewGradetesttype.Select("SetDefault=1");
                    if (selectedRows != null)
                    {
                        if (selectedRows.Length > 0)
                        {
                            DataRow myDataRowSelected = null;
                            for (int j = 0; j < selectedRows.Length; j++)
                            {
                                myDataRowSelected = table.NewRow();
                                // ItemArray positions 0, 3, 4 and 1 are read as TestTypeID,
                                // TestCatID, TestCatNm and TestTypeNm, so they depend on the
                                // column order of the procedure's second result table.
                                myDataRowSelected["TestTypeID"] = selectedRows[j].ItemArray[0].ToString();
                                myDataRowSelected["TestCatID"] = selectedRows[j].ItemArray[3].ToString();
                                myDataRowSelected["TestCatNm"] = selectedRows[j].ItemArray[4].ToString();
                                myDataRowSelected["TestTypeNm"] = selectedRows[j].ItemArray[1].ToString();
                                table.Rows.Add(myDataRowSelected);
                            }
                        }
                        // Session gets the table even when no row was flagged, which replaces an
                        // earlier selection with an empty one.
                        Session["EditGradeTestType"] = table;
                        if (Session["EditGradeTestType"] != null)
                        {
                            newTable = (DataTable)Session["EditGradeTestType"];

                            GridEditSelectedTestType.Visible = true;
                            GridEditSelectedTestType.DataSource = newTable;
                            GridEditSelectedTestType.DataBind();
                            // A null CurrentTable converts to "", so BindParaData builds the "No
                            // Para" row through fnInit.
                            ViewState["CurrentTable"] = null;
                            BindParaData();
                            BtnAdd.Visible = false;
                            upGradeMaster.Update();
                        }
                    }
                }

            }
        }



    }
    /// <summary>
    /// Bind Grid of  drop down based on the Specfication Typed in the Textbox    
    ///     
    /// </summary>
    protected void BindGridForSpecification()
    {
        // Enables the grade controls and fills ddlGrade with the grade codes for the specification
        // ID in hdnSpecid. The blank-text test below turns the controls off, but the three lines
        // after it turn ddlGrade and btnAddGrade back on for every input, so both are enabled on
        // return whatever the text.
        ddlGrade.Enabled = true;
        if (txtSpecification.Text == "" || txtSpecification.Text == "Type Alphabet to Get Specification List")
        {
            ddlGrade.Enabled = false;
            btnAddGrade.Enabled = false;
            btnAddTestType.Enabled = false;
        }
        ddlGrade.Enabled = true;
        btnAddGrade.Enabled = true;
        btnAddTestType.Enabled = false;
        // ViewState["SpecID"] changes only when the hidden field has a value, yet the query below
        // sends hdnSpecid.Value in either case.
        if (hdnSpecid.Value != "")
        {
            ViewState["SpecID"] = hdnSpecid.Value;
        }
        ddlGrade.Items.Clear();

        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(7);
        dbobj.dbManager.AddParameters(0, "@flag", 3, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(1, "@SpecID", hdnSpecid.Value, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(2, "@SpecNm", DateTime.Now, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
        dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbSpecification");

        // As in txtSpecification_TextChanged, "Select" goes in at index 0 after binding, and an
        // empty result leaves it as the only item.
        if (ds.Tables[0].Rows.Count > 0)
        {
            ddlGrade.DataSource = ds.Tables[0];
            ddlGrade.DataTextField = "GradeCode";
            ddlGrade.DataValueField = "GradeCode";
            ddlGrade.DataBind();
            ddlGrade.Items.Insert(0, "Select");
        }
        else
        {
            ddlGrade.Items.Insert(0, "Select");
        }

    }
    /// <summary>
    /// Loads everything for the chosen grade code. It looks up the specification ID from the text.
    /// For a real grade it clears the edit selection, binds categories to grdCat, enables
    /// btnUpdateGradeCat only if the grade has categories, and binds test types to gridTesstType.
    /// Choosing "Select" reloads the full lists and clears the selection instead. Afterwards the
    /// test types flagged SetDefault=1 become Session["EditGradeTestType"], and a reader query
    /// fills txteditGradeDesc with the grade's description.
    /// </summary>
    protected void ddlGrade_SelectedIndexChanged(object sender, EventArgs e)
    {
        lblTestTypeTitle.Text = "";
        int intSpecID = 0;
        DataSet dsedit = new DataSet();
        // Add Category is enabled for any selection, including "Select".
        btnAddCategory.Enabled = true;
        txteditGradeDesc.Text = "";
        if (txtSpecification.Text != "")
        {
            /*Get the Specification ID */
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));

            if (intSpecID != 0)
            {
                ViewState["SpecID"] = intSpecID.ToString();
            }
        }
        if (ddlGrade.SelectedIndex > 0)
        {
            // The previous grade's selection is dropped before the new grade's defaults are copied
            // in below.
            Session["EditGradeTestType"] = null;
            if (ddlGrade.SelectedValue != "Select")
            {
                if (intSpecID!=0)
                {
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 9, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

                    dsedit = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");

                    dbobj.dbManager.Close();
                    if (dsedit.Tables.Count != 0)
                    {
                        if (dsedit.Tables[0].Rows.Count > 0)
                        {
                            grdCat.DataSource = dsedit.Tables[0];
                            grdCat.DataBind();
                            upGradeMaster.Update();
                            // Updating is allowed only for a grade that returned categories; a
                            // grade with none keeps the button disabled.
                            btnUpdateGradeCat.Enabled = true;
                        }
                        else
                        {
                            btnUpdateGradeCat.Enabled = false;
                        }
                        if (dsedit.Tables[1].Rows.Count > 0)
                        {
                            gridTesstType.DataSource = dsedit.Tables[1];
                            gridTesstType.DataBind();
                            gridTesstType.Columns[2].Visible = false;
                            upGradeMaster.Update();

                        }
                    }
                    // The result of this second grade query is not assigned, so it changes none of
                    // the grids. The manager is then closed and disposed before the description
                    // query opens it again.
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 13, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

                    dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");

                    dbobj.dbManager.Close();

                    dbobj.dbManager.Dispose();

                }

            }
            else
            {
                FillTestCategory();
                FillTestType();
            }
        }
        else
        {
            BindTestCategory();
            FillTestType();
            btnAddTestType.Enabled = false;
            gridTesstType.DataBind();
            Session["EditGradeTestType"] = null;
            GridEditSelectedTestType.DataBind();
            upGradeMaster.Update();
        }

        // dsedit stays an empty DataSet when the grade query did not run, so Tables.Count is 0 and
        // the copy of default rows below is skipped.
        DataRow[] selectedRows = null;
        DataTable dtEditTesttype = new DataTable();
        // dtTestType has no columns at the start of every request, so its columns are added here
        // and the empty table is put in Session even when "Select" was chosen.
        if (dtTestType.Columns.Count == 0)
        {
            DataColumn myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestTypeID";
            dtTestType.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestCatID";
            dtTestType.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestCatNm";
            dtTestType.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestTypeNm";
            dtTestType.Columns.Add(myDataColumnSelected);
            Session["EditGradeTestType"] = dtTestType;
        }

        if (dsedit.Tables.Count > 0 && dsedit.Tables[1].Rows.Count > 0)
        {
            dtedittesttype = dsedit.Tables[1];
            selectedRows = dtedittesttype.Select("SetDefault=1");
            if (selectedRows != null)
            {
                if (selectedRows.Length > 0)
                {
                    DataRow myDataRowSelected = null;
                    for (int j = 0; j < selectedRows.Length; j++)
                    {
                        myDataRowSelected = dtTestType.NewRow();
                        // These are the same column positions as in BindCategoryNewGrade: 0 for
                        // the test type ID, 3 for the category ID, 4 for the category name and 1
                        // for the test type name.
                        myDataRowSelected["TestTypeID"] = selectedRows[j].ItemArray[0].ToString();
                        myDataRowSelected["TestCatID"] = selectedRows[j].ItemArray[3].ToString();
                        myDataRowSelected["TestCatNm"] = selectedRows[j].ItemArray[4].ToString();
                        myDataRowSelected["TestTypeNm"] = selectedRows[j].ItemArray[1].ToString();
                        dtTestType.Rows.Add(myDataRowSelected);
                    }
                }
                Session["EditGradeTestType"] = dtTestType;
                if (Session["EditGradeTestType"] != null)
                {
                    dtEditTesttype = (DataTable)Session["EditGradeTestType"];

                    GridEditSelectedTestType.Visible = true;
                    GridEditSelectedTestType.DataSource = dtEditTesttype;
                    GridEditSelectedTestType.DataBind();
                    upGradeMaster.Update();
                }
            }
        }
        // This query runs for every selection, including "Select", and sends only @GradeCode with
        // a value; the specification input is "0".
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(9);
        dbobj.dbManager.AddParameters(0, "@flag", 17, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(1, "@GradeID", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(2, "@SpecID", "0", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(3, "@TestTypeID", "0", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

        dbobj.dbManager.ExecuteReader(CommandType.StoredProcedure, "sp_tbGradeMaster");

        // Rows with an empty GradeDescription are skipped, so the last non-empty value read wins.
        // If there is none, the box stays empty because it was cleared at the start of the
        // handler.
        while (dbobj.dbManager.DataReader.Read())
        {
            if (dbobj.dbManager.DataReader["GradeDescription"].ToString() != "")
            {
                txteditGradeDesc.Text = dbobj.dbManager.DataReader["GradeDescription"].ToString();
            }

        }
        dbobj.dbManager.Close();
    }



    /// <summary>
    /// Appends a "No Para" row to the DataTable in ViewState["CurrentTable"] and stores it back.
    /// The cast is unchecked, so CurrentTable must hold a DataTable; BindParaData calls this only
    /// when that table has no rows. The values are strings to match the untyped columns.
    /// </summary>
    private void FnAddNewRow()
    {
        DataTable dtnewrow = null;

        dtnewrow = (DataTable)ViewState["CurrentTable"];
        DataRow myDataRowpara = null;
        myDataRowpara = dtnewrow.NewRow();
        myDataRowpara["ParaID"] = "0";
        myDataRowpara["TestTypeID"] = "0";
        myDataRowpara["ParaNm"] = "No Para";
        myDataRowpara["MinValue"] = "0";
        myDataRowpara["MaxValue"] = "0";
        myDataRowpara["SetDefault"] = "False";
        myDataRowpara["ParaDataType"] = "0";

        dtnewrow.Rows.Add(myDataRowpara);
        ViewState["CurrentTable"] = dtnewrow;

        // The grid is rebound only if it already shows rows; otherwise the new row waits in
        // ViewState until the next binding.
        if (gridPara.Rows.Count > 0)
        {
            gridPara.DataSource = dtnewrow;
            gridPara.DataBind();

        }
    }

    /// <summary>
    /// initilize the para data in grid when no child rows in database
    /// for the selected also be specification,grade and test type
    /// user can able to edit by click add button 
    /// </summary>
    private void fnInit()
    {
        // Builds the seven-column table that gridPara binds to, adds one "No Para" row and stores
        // it as CurrentTable, so the grid has a row to show when the grade has no parameters. No
        // DataType is set, so every column holds strings.
        DataTable dt = new DataTable("Para");
        DataColumn myDataColumn;
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "ParaID";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "TestTypeID";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "ParaNm";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "MinValue";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "MaxValue";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "SetDefault";
        dt.Columns.Add(myDataColumn);
        myDataColumn = new DataColumn();
        myDataColumn.ColumnName = "ParaDataType";
        dt.Columns.Add(myDataColumn);
        DataRow myDataRowpara = dt.NewRow();
        myDataRowpara["ParaID"] = "0";
        myDataRowpara["TestTypeID"] = "0";
        myDataRowpara["ParaNm"] = "No Para";
        myDataRowpara["MinValue"] = "0";
        myDataRowpara["MaxValue"] = "0";
        myDataRowpara["SetDefault"] = "False";
        myDataRowpara["ParaDataType"] = "0";
        dt.Rows.Add(myDataRowpara);
        // Storing the table lets btnAdd_Click and the edit handlers rebind from it on the next
        // postback.
        ViewState["CurrentTable"] = dt;
        if (dt.Rows.Count > 0)
        {
            gridPara.DataSource = dt;
            gridPara.DataBind();


            // Cells 4, 5 and 6 hold the default checkbox, the edit link and the delete control, as
            // read in BindParaData, btnAdd_Click and gridPara_RowDataBound. Disabling them means
            // the "No Para" row cannot be marked, edited or deleted.
            gridPara.Rows[0].Cells[4].Enabled = false;
            gridPara.Rows[0].Cells[5].Enabled = false;
            gridPara.Rows[0].Cells[6].Enabled = false;
        }

    }

    /// <summary>
    /// Shows ViewState["CurrentTable"] in gridPara. A DataTable with rows is bound as it is. A
    /// DataTable with no rows first gets a "No Para" row from FnAddNewRow. Anything else, such as
    /// "" or null, is replaced by fnInit's one-row table. BtnAdd is made visible in all three
    /// cases.
    /// </summary>
    private void BindParaData()
    {
        DataTable dttemppara = new DataTable();
        // Convert.ToString on a DataTable returns its TableName. This test therefore passes for a
        // stored table with a non-empty name, such as fnInit's "Para", and a stored table with an
        // empty name is handled like "".
        if (Convert.ToString(ViewState["CurrentTable"]) != "")
        {
            dttemppara = (DataTable)ViewState["CurrentTable"];
            if (dttemppara.Rows.Count > 0)
            {
                BtnAdd.Visible = true;
                gridPara.DataSource = dttemppara;
                gridPara.DataBind();
                // Column 7 carries the hidden para-type field that gridPara_RowDataBound and
                // gridPara_RowUpdating read. It is hidden after binding instead of being removed.
                gridPara.Columns[7].Visible = false;
                if (gridPara.Rows.Count > 0)
                {
                    foreach (GridViewRow row in gridPara.Rows)
                    {
                        // The checkbox is found by position, Controls[1] of cell 4, so the
                        // template must keep that layout.
                        CheckBox chkSetdefault = (CheckBox)row.Cells[4].Controls[1];
                        // The row in edit mode carries the Edit state flag, so neither comparison
                        // matches and it is the only row whose default checkbox stays enabled.
                        if (row.RowState == DataControlRowState.Normal || row.RowState == DataControlRowState.Alternate)
                        {
                            chkSetdefault.Enabled = false;
                        }
                        else
                        {
                            chkSetdefault.Enabled = true;
                        }
                            
                    }
                }
                upGradeMaster.Update();
            }
            else
            {
                // BtnAdd is shown after FnAddNewRow so the user can start adding to a grade whose
                // parameter list came back empty.
                FnAddNewRow();
                BtnAdd.Visible = true;
            }
        }
        else
        {
            fnInit();
            BtnAdd.Visible = true;
        }

    }

    /// <summary>
    /// Fills gridnewpara with the parameters that can be added for a test type. It needs a non-zero
    /// test type and ViewState["SpecID"]. getGradeID runs first in either case and may return 0,
    /// which is passed to the query unchanged. A result with rows shows the grid and enables
    /// tbnAddPara; no rows, or a missing test type or specification, hides the grid, shows lblMsg
    /// and disables the button.
    /// </summary>
    private void BindNewPara(int testtypeid)
    {
        DataSet dspara = new DataSet();
        int intGradeID = 0;
        
        intGradeID = getGradeID(testtypeid);
        if (testtypeid != 0 && Convert.ToString(ViewState["SpecID"]) != "")
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 14, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", intGradeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToString(ViewState["SpecID"]), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", testtypeid, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@GradeCode", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dspara = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");

            // A result with no tables leaves the grid, message and button as they were.
            if (dspara.Tables.Count != 0)
            {
                if (dspara.Tables[0].Rows.Count > 0)
                {
                    gridnewpara.Visible = true;
                    lblMsg.Visible = false;
                    tbnAddPara.Enabled = true;
                    gridnewpara.DataSource = dspara.Tables[0];
                    gridnewpara.DataBind();
                    // Column 3 of gridnewpara is hidden after each binding.
                    gridnewpara.Columns[3].Visible = false;
                    updatepanelShowPara.Update();

                }
                else
                {
                    gridnewpara.Visible = false;
                    lblMsg.Visible = true;
                    tbnAddPara.Enabled = false;
                    updatepanelShowPara.Update();
                }
            }
        }
        else
        {
            gridnewpara.Visible = false;
            lblMsg.Visible = true;
            tbnAddPara.Enabled = false;
            updatepanelShowPara.Update();
        }
    }

    /// <summary>
    /// click the add button on the paradetail page
    /// add the new row to the exixting
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Puts gridPara into insert mode; count is the index of the last grid row. Unless the grid
        // has exactly one row, a blank row is added to a copy of CurrentTable after the last row
        // and that row is edited. Example: 3 rows give count 2, so the blank row lands at index 3
        // and EditIndex becomes 3. With exactly one row, such as the "No Para" row, that row
        // itself opens for editing. An empty grid gives count -1, so the blank row goes in at
        // index 0.
        DataTable dt = new DataTable();
        int count = gridPara.Rows.Count - 1;

        if (count != 0)
        {
            // This branch casts CurrentTable directly and needs a DataTable there. Only the copy
            // gets the blank row, so ViewState keeps the stored rows and a cancel rebinds without
            // it.
            dt = ((DataTable)ViewState["CurrentTable"]).Copy();
            DataRow dr = dt.NewRow();
            dt.Rows.InsertAt(dr, count + 1);
            gridPara.EditIndex = count + 1;
            gridPara.DataSource = dt;
            // After binding, the edit link in cell 5 of the new row is relabelled "Insert".
            // Binding recreates the controls, so the label must be set after this call.
            gridPara.DataBind();
            ((LinkButton)gridPara.Rows[count + 1].Cells[5].Controls[0]).Text = "Insert";
        }
        else
        {
            // If CurrentTable is "", dt stays the new empty table created at the start.
            if (Convert.ToString(ViewState["CurrentTable"]) != "")
            {
                dt = (DataTable)ViewState["CurrentTable"];
            }
            gridPara.EditIndex = 0;
            gridPara.DataSource = dt;
            gridPara.DataBind();
            LinkButton lnk = (LinkButton)gridPara.Rows[0].Cells[5].Controls[0];
            lnk.Text = "Insert";
        }
    }

    /// <summary>
    /// delete the para . check for used or not . if used no delete
    /// if not used delete
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridPara_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // Removes one parameter from the grade. ParaID and TestTypeID come from the row's
        // DataKeys, in that order. The "No Para" row has ParaID 0 and is rejected, as is any row
        // whose grade cannot be found. After the delete call, the grade's parameters are reloaded
        // into CurrentTable and both parameter grids are rebound.
        string msg = "";
        string script = "";
        int intParaID = 0;
        int intGradeID = 0;
        int intTestTypeID = 0;

        intParaID = Convert.ToInt32(gridPara.DataKeys[e.RowIndex].Values[0].ToString());
        intTestTypeID = Convert.ToInt32(gridPara.DataKeys[e.RowIndex].Values[1].ToString());

        // The grade is looked up from the row's own test type together with the typed
        // specification and the selected grade code.
        intGradeID = getGradeID(intTestTypeID);
        if (intParaID != 0 && intGradeID != 0)
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@ParaID", intParaID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@GradeID", intGradeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@MinValue", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@MaxValue", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@SetDefault", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbElementDetails");
            // ResultId "0" is read as deleted. Any other value is reported as a parameter still in
            // use, and the grid is refreshed in both cases.
            if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "0") // it means it is deleted successfully
            {
                msg = "Para Deleted Successfully.";
                script = string.Format("alert('{0}');", msg);
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "MyScript", script, true);

            }
            else
            {
                msg = "You Can Not Delete Para Because It Is IN Used.";
                script = string.Format("alert('{0}');", msg);
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "MyScript", script, true);
            }
            //Refresh Grid after deleting
            DataSet dspara = new DataSet();
            dbobj.dbManager.Close();
            dbobj.dbManager.Open();

            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 10, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", intGradeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"]), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", intTestTypeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@GradeCode", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dspara = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
            // CurrentTable is replaced whenever a table comes back, even an empty one, and
            // BindParaData then adds a "No Para" row. Example: deleting the last parameter leaves
            // a zero-row table, so the grid shows only "No Para".
            if (dspara.Tables.Count > 0)
            {
                this.ViewState["CurrentTable"] = dspara.Tables[0];

            }
            // The list of parameters that can be added is refreshed along with the grade's own
            // grid.
            BindNewPara(intTestTypeID);
            BindParaData();
            upGradeMaster.Update();

        }
        else
        {
            msg = "You Can Not Delete This Row .";
            script = string.Format("alert('{0}');", msg);
            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "MyScript", script, true);
        }
    }

    /// <summary>
    /// click edit button to modify the minvalue,maxvalue or Setdefault to the para row
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridPara_RowEditing(object sender, GridViewEditEventArgs e)
    {

        // Opens the clicked row for editing by setting EditIndex on the sending grid and rebinding
        // from ViewState, with no database call.
        GridView gridView1 = (GridView)sender;
        gridView1.EditIndex = e.NewEditIndex;
        BindParaData();


    }


    public bool CheckParaValidation(string para)
    {

        // Only the exact empty string fails; whitespace or any other text returns true.
        if (para == "")
        {
            string strpara = "Enter Para Name ";
            string strscriptpara = "<script language=\"javascript\">" + "alert('" + strpara + "');" + " </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "ParaName", strscriptpara, false);
            return false;

        }

        return true;

    }

    /// <summary>
    /// click update button while the row is in edit mode    
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridPara_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        // Saves min, max and default for the row being edited. Rows whose para type is "1" must
        // have both values. Other types are saved with 0 for both limits because
        // gridPara_RowDataBound clears their boxes. The grade comes from ViewState["TestTypeID"],
        // set when a test type is clicked, through getGradeID; if no grade is found, nothing is
        // saved. In every case except the validation failure, the row leaves edit mode and the
        // grid is rebound from CurrentTable.
        int intGradeID = 0;
        int intTestTypeid = 0;
        decimal MinValue = 0;
        decimal MaxValue = 0;

        // DataKeys are read by name here but by position in gridPara_RowDeleting, so ParaID must
        // stay the first key name.
        int intParaID = Convert.ToInt32(gridPara.DataKeys[e.RowIndex].Values["ParaID"].ToString());
        TextBox txtmin = (TextBox)gridPara.Rows[e.RowIndex].Cells[2].FindControl("txtminval");
        TextBox txtmax = (TextBox)gridPara.Rows[e.RowIndex].Cells[3].FindControl("txtmaxval");
        CheckBox chkdefault = (CheckBox)gridPara.Rows[e.RowIndex].Cells[4].FindControl("chkdefault");
        HiddenField paratype = (HiddenField)gridPara.Rows[e.RowIndex].Cells[7].Controls[1];
        // The validation return leaves the row in edit mode with the user's input still in place.
        if (paratype.Value == "1")
        {
            if (txtmin.Text == "" || txtmax.Text == "")
            {
                string msgpara = "Please Enter MinValue or MaxValue ";
                string mscripttpara = String.Format("alert('{0}');", msgpara);
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "MyScript", mscripttpara, true);
                return;
            }
        }
        if (Convert.ToString(ViewState["TestTypeID"]) != "")
        {
            intTestTypeid = Convert.ToInt32(ViewState["TestTypeID"]);
        }
        // With no test type stored, intGradeID stays 0 and the save below is skipped without a
        // message.
        if (intTestTypeid != 0)
        {
            intGradeID = getGradeID(intTestTypeid);
        }
        dtPara = (DataTable)ViewState["CurrentTable"];
        if (intGradeID != 0)
        {
            int IChkval = 0;
            // SetDefault is sent as 1 or 0 from the checkbox.
            if (chkdefault.Checked == true)
            {
                IChkval = 1;
            }
            else
            {
                IChkval = 0;
            }

            if (txtmax != null && txtmax.Text != "")
            {
                // Text that is not a number makes Convert.ToDecimal throw FormatException, which
                // this handler does not catch. The parse follows the server's current culture.
                MaxValue = Convert.ToDecimal(txtmax.Text);
            }
            if (txtmin != null && txtmin.Text != "")
            {
                MinValue = Convert.ToDecimal(txtmin.Text);
            }
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@ParaID", intParaID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@GradeID", intGradeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@MinValue", MinValue, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@MaxValue", MaxValue, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@SetDefault", IChkval, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbElementDetails");
            dbobj.dbManager.Close();
            DataSet dspara = new DataSet();

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 10, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", intGradeID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"]), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", intTestTypeid, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@GradeCode", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

            dspara = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
            // CurrentTable is replaced only when the reload returns rows; otherwise the grid is
            // redrawn from the table held before the save.
            if (dspara.Tables[0].Rows.Count > 0)
            {
                this.ViewState["CurrentTable"] = dspara.Tables[0];
            }

        }

        gridPara.EditIndex = -1;
        BindParaData();

    }
    /// <summary>
    /// while adding new row to check whether the Grade is Existed or not in database.
    /// </summary>
    /// <param name="testtypeid"></param>
    /// <returns></returns>
    protected int getGradeID(int testtypeid)
    {
        // Returns the grade ID for the typed specification, the selected grade code and a test
        // type, or 0. It makes two scalar calls: the specification name to its ID, then the grade
        // lookup. An empty text box, an unknown name or no matching grade all give 0. Clicking a
        // test type calls this from gridTesstType_RowCommand, BindPara and BindNewPara, so the
        // pair of queries runs three times.
        int intSpecID = 0;
        int intGradeID = 0;
        if (txtSpecification.Text != "")
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));
            dbobj.dbManager.Close();
            // The manager is closed and disposed after the first query and opened again for the
            // second.
            dbobj.dbManager.Dispose();
        }
        if (intSpecID != 0)
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(9);
            dbobj.dbManager.AddParameters(0, "@flag", 11, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeID", testtypeid, ParameterDirection.Input);
            // SelectedValue is sent as it is, so with "Select" chosen the lookup is made for that
            // literal code.
            dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            intGradeID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbGradeMaster"));
            dbobj.dbManager.Close();

        }

        return intGradeID;
    }

    /// <summary>
    /// click cancel buuton while edit mode on the row
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridPara_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        // Leaves edit mode and rebinds from ViewState. A blank row added by btnAdd_Click
        // disappears because only its copy of the table held it.
        gridPara.EditIndex = -1;
        BindParaData();


    }
    /// <summary>
    /// enable or disable the min value and max values textbox based on test type para type
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridPara_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Header and footer rows have RowIndex -1 and are skipped.
        if (e.Row.RowIndex == -1)
        {
            return;
        }
        // Prepares each data row. The delete cell asks for confirmation in the browser. For para
        // types other than "1", the min and max boxes are emptied and made read-only, without
        // border or background, so only type "1" parameters take limits.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            LinkButton lnkedit = (LinkButton)e.Row.Cells[5].Controls[0];
            HiddenField paratype = (HiddenField)e.Row.Cells[7].Controls[1];
            // The confirm is attached to cell 6, the same cell that fnInit disables on the "No
            // Para" row.
            e.Row.Cells[6].Attributes.Add("onclick", "javascript:return confirm('Are you sure about deleting Para?');");

            TextBox txtmin = (TextBox)e.Row.Cells[2].Controls[1];
            TextBox txtmax = (TextBox)e.Row.Cells[3].Controls[1];

            if (paratype.Value != "1")
            {
                // The text is cleared on every binding, including the row in edit mode.
                // gridPara_RowUpdating then finds empty boxes and saves 0 for both limits of such
                // a parameter.
                txtmin.Text = "";
                txtmax.Text = "";
                txtmin.BackColor = Color.Transparent;
                txtmin.BorderStyle = BorderStyle.None;
                txtmin.Attributes.Add("readonly", "readonly");
                txtmax.BackColor = Color.Transparent;
                txtmax.BorderStyle = BorderStyle.None;
                txtmax.Attributes.Add("readonly", "readonly");
            }

            else if (paratype.Value == "1")
            {
                lnkedit.Enabled = true;
            }


        }
    }
    /// <summary>
    /// Creates the new grade by calling the grade procedure once for each test type in
    /// Session["GradeTestType"], with the typed grade code and description; a list of three test
    /// types makes three insert calls. ResultId "1" means saved: the returned grade ID and table
    /// name go to the audit log, the grade list is reloaded, the new code is selected and the edit
    /// view is rebuilt through BindCategoryNewGrade. "2" means the grade already exists. With no
    /// session list, nothing is saved and no message is shown.
    /// </summary>
    private void fnSaveGrade()
    {
        string script = string.Empty;
        string stralert = string.Empty;
        int intTestTypeId = 0;
        if(Session["GradeTestType"] !=null )
        {
                // The cast expects the DataTable that tbnaddTestType_Click or
                // chktesttype_CheckedChanged stored in Session.
                dttest = (DataTable)Session["GradeTestType"];
                if (dttest.Rows.Count > 0 )
                {
                            for (int i = 0; i < dttest.Rows.Count; i++)
                            {
                                intTestTypeId = Convert.ToInt32(dttest.Rows[i]["TestTypeID"]);
                            // A row is skipped, with no message, when no specification ID is
                            // stored.
                            if (Convert.ToString(ViewState["SpecID"]) != "")
                            {
                                dbobj.dbManager.Open();
                                dbobj.dbManager.CreateParameters(9);
                                dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"].ToString()), ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(3, "@TestTypeID", intTestTypeId, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(4, "@GradeCode", txtGradeCode.Text, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(5, "@GradeDescription", txtGradeDesc.Text, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");
                                // The success branch runs once per saved test type, so the audit
                                // record, list reload and alert registration repeat for each row.
                                if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")  // IT Means it is saved successfully 
                                {                                   
                                    // An empty output leaves newGradeid at its previous value, and
                                    // that value then goes to the audit record.
                                    if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                                        newGradeid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());                                  
                                    if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                                        strtablename = dbobj.dbManager.Parameters[8].Value.ToString().Trim();

                                    clsFunction clsfunc = new clsFunction();
                                    DateTime dtime = DateTime.Now;
                                    // The "/" in the custom format is replaced by the current
                                    // culture's date separator, and the year has two digits.
                                    string strdtime = dtime.ToString("MM/dd/yy HH:mm");
                                    clsfunc.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strdtime, Convert.ToInt32(clsFunction.eActionCategory.grademaster), newGradeid, strtablename, Convert.ToInt32(clsFunction.eActionComment.Created), "Received");
                                    pnlNewGrade.Style.Add("display", "none");                                    
                                    BindGridForSpecification();
                                    // The list must be reloaded first so that the new code is
                                    // among its items; BindCategoryNewGrade then queries with this
                                    // SelectedValue.
                                    ddlGrade.SelectedValue = txtGradeCode.Text;
                                    BindCategoryNewGrade(); 
                                    stralert = "Record Saved Successfully. ";
                                    script = "<script language=\"javascript\">" + "alert('" + stralert + "'); </script>";
                                    ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
                                    
                                }
                                else if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "2") // IT Means It is already Existed 
                                {
                                    pnlNewGrade.Style.Add("display", "none");                                    
                                    stralert = "Grade Already Exist! ";
                                    script = "<script language=\"javascript\">" + "alert('" + stralert + "');</script>";
                                    ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
                                }
                        }
                    }

                }

        }
        // Both buttons are restyled on every path, including when nothing was saved.
        btnCancel.Style.Add("Display",  "");
        btnSaveGrade.Style.Add("Display",  "" );

    }
    protected void btnSaveGrade_Click(object sender, EventArgs e)
    { 
        fnSaveGrade();
    }
    /// <summary>
    /// Saves a new test type under the category in ViewState["TestCatID"], which grdCat_RowCommand
    /// sets, and then links it to the selected grade. The first call's ResultId is at index 7
    /// because this procedure takes ten parameters; "1" means saved and "2" means the name exists.
    /// After a save, the new ID and table name are audited and the test type is added to the grade
    /// through the grade procedure, whose ResultId is at index 6. Only a "1" there hides the panel
    /// and shows the success alert. Any exception becomes an alert, and the finally block clears
    /// the inputs in every case.
    /// </summary>
    private void fnSaveTestType()
    {
        string script = string.Empty;
        string stralert = string.Empty;
        // Observation is 1 when Yes is checked and 0 otherwise, including when neither button is
        // checked.
        string fobser = "0";
        if(rdbtnYes.Checked )
            fobser ="1";
        else if (rdbtnNo.Checked)
                 fobser ="0";
        int NewTestTypeid = 0;
        try
        {
            // Without a chosen category, nothing is saved and no message is shown, though the
            // finally block still clears the inputs.
            if (Convert.ToString(this.ViewState["TestCatID"]) != "")
            {
                dbobj.dbManager.Open();
                dbobj.dbManager.CreateParameters(10);
                dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(2, "@TestCatID", Convert.ToInt32(ViewState["TestCatID"]), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(3, "@TestTypeNm", txtTestType.Text.Trim(), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(4, "@TestTypeDescription", txtDescription.Text.Trim(), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(5, "@Observation", Convert.ToInt32(fobser), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(6, "@Remark", 0, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(7, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
                if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() == "1")
                { // to check if Test Type saved successfully
                    // This local hides the field of the same name, so the field keeps its value
                    // from any earlier save.
                    string strtablename = "";
                    
                    if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                        NewTestTypeid = Convert.ToInt32(dbobj.dbManager.Parameters[8].Value.ToString().Trim());                    
                    if (dbobj.dbManager.Parameters[9].Value.ToString().Trim() != "")
                        strtablename = dbobj.dbManager.Parameters[9].Value.ToString().Trim();
                    clsFunction clsfunc = new clsFunction();
                    DateTime dtime = DateTime.Now;
                    string strdtime = dtime.ToString("MM/dd/yy HH:mm");
                    clsfunc.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strdtime, Convert.ToInt32(clsFunction.eActionCategory.testType), NewTestTypeid, strtablename, Convert.ToInt32(clsFunction.eActionComment.TestTypeCreated), "Test Type Added");
                    dbobj.dbManager.Close();
                    //To Auto Add Test Type in the new Grades
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                    // If ViewState["SpecID"] is still "", Convert.ToInt32 throws FormatException
                    // here, and the catch below reports it as an alert.
                    dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"].ToString()), ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", NewTestTypeid, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");
                    // If this link call does not return "1", the test type stays saved but the
                    // panel stays open and no alert is shown.
                    if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")
                    {   // It means it is saved successfully 
                        if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                            newGradeid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());
                        if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                        strtablename = dbobj.dbManager.Parameters[8].Value.ToString().Trim();

                        dtime = DateTime.Now;
                        strdtime = dtime.ToString("MM/dd/yy HH:mm");
                        clsfunc.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strdtime, Convert.ToInt32(clsFunction.eActionCategory.grademaster), newGradeid, strtablename, Convert.ToInt32(clsFunction.eActionComment.Created), "TestType Added");
                        pnlNewTestType.Style.Add("display", "none");
                        stralert = "Record Saved Successfully. ";
                        script = "<script language=\"javascript\">" + "alert('" + stralert + "'); </script>";
                        ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
                    }

                }
                else if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() == "2") // IT Means It is already Existed 
                {
                    pnlNewTestType.Style.Add("display", "none");
                    stralert = "TestType Already Exist! ";
                    script = "<script language=\"javascript\">" + "alert('" + stralert + "');</script>";
                    ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
                }

                btnCancel.Style.Add("Display",  "" );
                btnSaveTestType.Style.Add("Display",  "" );

            }
        }
        catch (Exception ex)
        {
            script = "<script language=\"javascript\">" + "alert('" + HttpUtility.JavaScriptStringEncode("Test Type Not Saved: " + ex.Message) + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
        }
        finally
        {
            txtTestType.Text = string.Empty;
            txtDescription.Text = string.Empty;
        }
    }
    
    
    protected void btnSaveTestType_Click(object sender, EventArgs e)
    {
        fnSaveTestType();
    }
    protected void chklstcategory_TextChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Handles a click on a category link in grdCat. The specification box (not the hint) and a
    /// real grade must be set, and the row's checkbox must be ticked; each failed condition gives
    /// its own alert. A ticked row stores the category ID and name for the new test type panel,
    /// enables btnAddTestType, hides the parameter grid, and shows in gridTesstType the test types
    /// that the grade query returns for this category.
    /// </summary>
    protected void grdCat_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        GridViewRow Gridrow = (((Control)e.CommandSource).NamingContainer as GridViewRow);
        // Commands from header or footer rows have RowIndex -1 and are ignored.
        if (Gridrow.RowIndex == -1)
            return;
        CheckBox chkdefault = (CheckBox)Gridrow.FindControl("chkdefault");
        LinkButton lnkcatname = (LinkButton)e.CommandSource;
        int TestCatID = 0;
        int intSpecID = 0;
        if (txtSpecification.Text != "" && txtSpecification.Text != "Type Alphabet to Get Specification List" && ddlGrade.SelectedValue != "Select")
        {

            // The row checkbox decides whether the click counts; an unticked category is one that
            // chkGrdcat_CheckedChanged has queued for removal.
            if (chkdefault.Checked)
            {
                
                TestCatID = int.Parse(grdCat.DataKeys[Gridrow.RowIndex].Value.ToString());              
                ViewState["TestCatID"] = TestCatID.ToString();
                if (lblcTestCategory != null)
                {
                    ViewState["TestCatNm"] = lnkcatname.Text;
                    if (Convert.ToString(ViewState["TestCatNm"]) != "")
                    {
                        txtlbltestcat.Text = Convert.ToString(ViewState["TestCatNm"]);
                    }
                }
                btnAddTestType.Enabled = true;
                gridPara.Visible = false;
                BtnAdd.Visible = false;
                lblTestTypeTitle.Text = "";
                if (txtSpecification.Text != "")
                {
                    /*Get the Specification ID */
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(7);
                    dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
                    dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                    intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));


                    if (intSpecID != 0)
                    {
                         ViewState["SpecID"] = intSpecID.ToString();
                    }
                }
                DataSet ds = new DataSet();
                dbobj.dbManager.Open();
                dbobj.dbManager.CreateParameters(9);
                dbobj.dbManager.AddParameters(0, "@flag", 13, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
                // The category ID is passed in the @TestTypeID position, since this call shape of
                // the grade procedure has no category parameter.
                dbobj.dbManager.AddParameters(3, "@TestTypeID", TestCatID, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbGradeMaster");
                dbobj.dbManager.Close();
                if (ds.Tables.Count != 0)
                {
                    // An empty result keeps the test types shown before.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        gridTesstType.DataSource = ds;
                        gridTesstType.DataBind();
                        gridTesstType.Columns[2].Visible = false;

                    }
                }
            }
            else
            {
                string msg = "Please Select Checkbox";
                string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
            }
        }
        else
        {
            string msg = "Please Select Specification and Grade";
            string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);

        }
    }
    /// <summary>
    /// On selecting teh test type for the selected grade
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void gridTesstType_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // Handles a click on a test type. It stores the test type ID and its grade ID in ViewState
        // for later parameter saves and for tbnAddPara_Click, titles the parameter section with
        // the command name, and fills both parameter grids.
        GridViewRow Gridrow = (((Control)e.CommandSource).NamingContainer as GridViewRow);
        if (Gridrow.RowIndex == -1)
            return;
        int intTestTypeId = 0;
        int intGradeID = 0;
        intTestTypeId = int.Parse(gridTesstType.DataKeys[Gridrow.RowIndex].Value.ToString());
        ViewState["TestTypeID"] = intTestTypeId.ToString();
        // ViewState["GradeID"] may become "0" when the grade has no row for this test type;
        // tbnAddPara_Click then creates one.
        intGradeID = getGradeID(intTestTypeId);
        ViewState["GradeID"] = Convert.ToString(intGradeID);
        gridPara.Visible = true;       
        lblTestTypeTitle.Text = e.CommandName;
        BindPara(intTestTypeId);
        BindNewPara(intTestTypeId);
    }
    
    /// <summary>
    /// Records a tick change in grdCat. Unticking adds the category ID to the pending removal list,
    /// once only; ticking takes it out. Unticking also drops that category's test types from
    /// Session["EditGradeTestType"]. Ticking does not put them back into the session list.
    /// </summary>
    protected void chkGrdcat_CheckedChanged(object sender, EventArgs e)
    {
        int intcategoryId = 0;
        CheckBox chk = (CheckBox)sender;
        // chk.Parent.Parent reaches the GridViewRow because the checkbox sits directly in a cell.
        // Convert.ToInt16 limits the key to 32767, and a larger ID throws OverflowException.
        intcategoryId = Convert.ToInt16(grdCat.DataKeys[((GridViewRow)chk.Parent.Parent).RowIndex].Value);


        DataRow[] selectedRows = null;
        if (Convert.ToString(this.ViewState["DeleteCatID"]) != "")
            arrlst_DeleteCatID = (ArrayList)this.ViewState["DeleteCatID"];
        // Example: unticking category 5 twice in a row gives the list [5], not [5, 5]; ticking it
        // again empties the list.
        if (!chk.Checked && !arrlst_DeleteCatID.Contains(intcategoryId))
        {
            arrlst_DeleteCatID.Add(intcategoryId);
        }
        else if (chk.Checked)
        {
            arrlst_DeleteCatID.Remove(intcategoryId);
        }
        this.ViewState["DeleteCatID"] = arrlst_DeleteCatID;
        upGradeMaster.Update();
        DataView newDataView = new DataView();
        // Nothing is rebuilt when ticking or when no session list exists; selectedRows then stays
        // null and Session is left alone.
        if (Session["EditGradeTestType"] != null && chk.Checked == false)
        {
            if (dtTestType.Columns.Count == 0)
            {
                DataColumn myDataColumnSelected = new DataColumn();
                myDataColumnSelected.ColumnName = "TestTypeID";
                dtTestType.Columns.Add(myDataColumnSelected);
                myDataColumnSelected = new DataColumn();
                myDataColumnSelected.ColumnName = "TestCatID";
                dtTestType.Columns.Add(myDataColumnSelected);
                myDataColumnSelected = new DataColumn();
                myDataColumnSelected.ColumnName = "TestCatNm";
                dtTestType.Columns.Add(myDataColumnSelected);
                myDataColumnSelected = new DataColumn();
                myDataColumnSelected.ColumnName = "TestTypeNm";
                dtTestType.Columns.Add(myDataColumnSelected);
            }
            dttest = (DataTable)Session["EditGradeTestType"];

            if (dttest.Rows.Count > 0)
            {
                // Example: session rows in categories 5, 5 and 7. Unticking 5 selects only the row
                // of category 7, and that row becomes the whole new list.
                selectedRows = dttest.Select("TestCatID <>" + intcategoryId);
            }
        }
        if (selectedRows != null)
        {
            if (selectedRows.Length > 0)
            {
                DataRow myDataRowSelected = null;
                for (int j = 0; j < selectedRows.Length; j++)
                {
                    myDataRowSelected = dtTestType.NewRow();
                    myDataRowSelected["TestTypeID"] = selectedRows[j].ItemArray[0].ToString();
                    // Here positions 0 to 3 follow the four-column session table, unlike the 0, 3,
                    // 4, 1 mapping used on the procedure's result.
                    myDataRowSelected["TestCatID"] = selectedRows[j].ItemArray[1].ToString();
                    myDataRowSelected["TestCatNm"] = selectedRows[j].ItemArray[2].ToString();
                    myDataRowSelected["TestTypeNm"] = selectedRows[j].ItemArray[3].ToString();
                    dtTestType.Rows.Add(myDataRowSelected);
                }
            }

            newDataView = dtTestType.DefaultView;

            // ToTable with distinct set to true keeps one copy of each group of identical rows.
            DataTable newTable = newDataView.ToTable(true, "TestTypeID", "TestCatID", "TestCatNm", "TestTypeNM");
            Session["EditGradeTestType"] = newTable;
            // If every row belonged to the unticked category, the list becomes empty and the grid
            // is hidden.
            if (newTable.Rows.Count > 0)
            {
                GridEditSelectedTestType.Visible = true;
                GridEditSelectedTestType.DataSource = newTable;
                GridEditSelectedTestType.DataBind();
                upGradeMaster.Update();
            }
            else
            {
                GridEditSelectedTestType.Visible = false;
            }
        }
    }
    /// <summary>
    /// Wires each data row's checkbox to post back and call chkedittesttype_CheckedChanged. This
    /// handler is attached only to rows bound during the current request.
    /// </summary>
    protected void gridTesstType_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowIndex == -1)
        {
            return;
        }
        CheckBox chk = (CheckBox)e.Row.FindControl("chksetdefault");
        chk.AutoPostBack = true;
        chk.CheckedChanged += new EventHandler(this.chkedittesttype_CheckedChanged);
    }




    

    /// <summary>
    /// Adds or removes one test type in Session["EditGradeTestType"] when its checkbox in
    /// gridTesstType changes, then shows the list sorted by category. All the work sits inside the
    /// column check, so it runs only while dtedittesttype is still the column-less table a request
    /// starts with. Ticking appends a row with the IDs from DataKeys and the names from the row's
    /// links. Unticking removes every row with that test type ID.
    /// </summary>
    protected void chkedittesttype_CheckedChanged(object sender, EventArgs e)
    {
        int intTestTypeId = 0;
        int intTestcatID = 0;
        CheckBox chk = (CheckBox)sender;
        GridViewRow Gridrow = (GridViewRow)chk.Parent.Parent;
        // The DataKeys order is test type ID, then category ID. Convert.ToInt16 throws
        // OverflowException above 32767.
        intTestTypeId = Convert.ToInt16(gridTesstType.DataKeys[Gridrow.RowIndex].Values[0]);
        intTestcatID = Convert.ToInt16(gridTesstType.DataKeys[Gridrow.RowIndex].Values[1]);
        if (dtedittesttype.Columns.Count == 0)
        {
            Column = new DataColumn();
            Column.ColumnName = "TestTypeID";
            dtedittesttype.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatID";
            dtedittesttype.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatNm";
            dtedittesttype.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestTypeNm";
            dtedittesttype.Columns.Add(Column);

            if (chk.Checked)
            {
                
                if (Session["EditGradeTestType"] != null)
                {
                    // The session table replaces the field, so the row is added to the same table
                    // that is stored back.
                    dtedittesttype = (DataTable)Session["EditGradeTestType"];

                    DataRow myDataRowSelected = dtedittesttype.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intTestcatID;
                    myDataRowSelected["TestCatNm"] = ((LinkButton)Gridrow.FindControl("lbltestcategory")).Text;
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)Gridrow.FindControl("lbltestType")).Text;
                    dtedittesttype.Rows.Add(myDataRowSelected);
                    
                }
                else
                {
                    DataRow myDataRowSelected = dtedittesttype.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intTestcatID;
                    myDataRowSelected["TestCatNm"] = ((LinkButton)Gridrow.FindControl("lbltestcategory")).Text; 
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)Gridrow.FindControl("lbltestType")).Text;
                    dtedittesttype.Rows.Add(myDataRowSelected);
                }
                Session["EditGradeTestType"] = dtedittesttype;

            }
            else
            {
                if (Session["EditGradeTestType"] != null)
                {

                    dtedittesttype = (DataTable)Session["EditGradeTestType"];
                    

                    if (dtedittesttype.Rows.Count > 0)
                    {

                        // The loop runs from the end so that RemoveAt does not shift rows not yet
                        // visited. Example: rows A, B, A with A removed: index 2 goes, index 1 (B)
                        // stays and index 0 goes, leaving only B.
                        for (int index = dtedittesttype.Rows.Count - 1; index >= 0; index--)
                        {

                            if (Convert.ToString(dtedittesttype.Rows[index]["TestTypeID"]) == intTestTypeId.ToString())
                            {
                                dtedittesttype.Rows.RemoveAt(index);
                                dtedittesttype.AcceptChanges();
                                Session["EditGradeTestType"] = dtedittesttype;
                            }
                        }

                    }
                }
            }

            // When the list becomes empty, the grid is left as it was and stays visible.
            if (dtedittesttype.Rows.Count > 0)
            {
               
                DataView dview = dtedittesttype.DefaultView;
                
                // Sorting by category keeps the rows of one category next to each other for the
                // merge step that follows.
                dview.Sort = "TestCatID";
                GridEditSelectedTestType.Visible = true;
                
                GridEditSelectedTestType.DataSource = dview.ToTable();
                GridEditSelectedTestType.DataBind();
                GridDecorator.MergeRows(GridEditSelectedTestType);
                upGradeMaster.Update();
            }

        }
    }




    protected void gridTesstType_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {

    }
    /// <summary>
    /// Adds a client onclick to each data row's checkbox. It passes the header checkbox's client ID
    /// to the ChildClick script function. Rows in edit state do not get the attribute.
    /// </summary>
    protected void gridnewpara_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if (e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate)
            {
                CheckBox chk = (CheckBox)e.Row.Cells[1].FindControl("Chk");
                CheckBox chkall = (CheckBox)gridnewpara.HeaderRow.FindControl("ChkAll");
                //Add Attribute to CHildCheckboxes within Grid
                chk.Attributes["onclick"] = string.Format("javascript:ChildClick(this,'{0}');", chkall.ClientID);
            }
        }
    }
    /// <summary>
    /// Links the parameters ticked in gridnewpara to the grade in ViewState["GradeID"], with limits
    /// 0 and SetDefault 1. When that grade ID is 0, it first creates the grade for the stored
    /// specification, test type and selected code; on success it audits the grade and links the
    /// ticked parameters to the returned ID. Afterwards, both parameter grids and grdCat are
    /// refreshed for the current test type. An empty GradeID does nothing.
    /// </summary>
    protected void tbnAddPara_Click(object sender, EventArgs e)
    {
        CheckBox cbItem;
        int intParaid = 0;
        int intgradeid = 0;
        if (Convert.ToString(ViewState["GradeID"]) != "")
        {
            intgradeid = Convert.ToInt32(ViewState["GradeID"]);
            if (intgradeid != 0)
            {
                foreach (GridViewRow item in gridnewpara.Rows)
                {
                    cbItem = (CheckBox)item.FindControl("Chk");

                    if (cbItem.Checked)
                    {
                        intParaid = Convert.ToInt32(gridnewpara.DataKeys[item.RowIndex].Value.ToString());

                        dbobj.dbManager.Open();
                        dbobj.dbManager.CreateParameters(9);
                        dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(1, "@ParaID", intParaid, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(2, "@GradeID", intgradeid, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(3, "@MinValue", 0, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(4, "@MaxValue", 0, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(5, "@SetDefault", 1, ParameterDirection.Input);
                        dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                        dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                        dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                        dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbElementDetails");
                        // The manager is closed and disposed only after a "1" result; the next
                        // ticked row opens it again.
                        if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")
                        {
                            dbobj.dbManager.Close();                            
                            dbobj.dbManager.Dispose();
                        }      
                    }
                }
            }
            else
            {

                // Both IDs must be set. An empty TestTypeID skips grade creation, and the ticked
                // parameters are then not saved.
                if (ViewState["SpecID"].ToString() != "" && Convert.ToString(ViewState["TestTypeID"]) != "")
                {
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"].ToString()), ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", Convert.ToInt32(ViewState["TestTypeID"]), ParameterDirection.Input);
                    // ListItem.ToString returns the item's text, which equals its value here
                    // because ddlGrade binds GradeCode to both.
                    dbobj.dbManager.AddParameters(4, "@GradeCode", Convert.ToString(ddlGrade.SelectedItem), ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");

                    if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")  // IT Means it is saved successfully 
                    {

                        if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                            newGradeid = Convert.ToInt32(dbobj.dbManager.Parameters[7].Value.ToString().Trim());

                        if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                            strtablename = dbobj.dbManager.Parameters[8].Value.ToString().Trim();

                        clsFunction clsfunc = new clsFunction();
                        DateTime dtime = DateTime.Now;
                        string strdtime = dtime.ToString("MM/dd/yy HH:mm");
                        clsfunc.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strdtime, Convert.ToInt32(clsFunction.eActionCategory.grademaster), newGradeid, strtablename, Convert.ToInt32(clsFunction.eActionComment.Created), "Received");


                        foreach (GridViewRow item in gridnewpara.Rows)
                        {
                            cbItem = (CheckBox)item.FindControl("Chk");

                            if (cbItem.Checked)
                            {
                                intParaid = Convert.ToInt32(gridnewpara.DataKeys[item.RowIndex].Value.ToString());

                                dbobj.dbManager.Open();
                                dbobj.dbManager.CreateParameters(9);
                                dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(1, "@ParaID", intParaid, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(2, "@GradeID", newGradeid, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(3, "@MinValue", 0, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(4, "@MaxValue", 0, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(5, "@SetDefault", 1, ParameterDirection.Input);
                                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                                dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbElementDetails");
                            }

                        }
                    }
                }
            }
            // BindPara and BindNewPara look up the grade again through getGradeID instead of
            // reading ViewState["GradeID"].
            if (Convert.ToString(ViewState["TestTypeID"]) != "")
            {
                BindPara(Convert.ToInt32(ViewState["TestTypeID"]));
                BindNewPara(Convert.ToInt32(ViewState["TestTypeID"]));
                FillTestCategory();
            }
        }
    }


    /// <summary>
    /// Saves a new test category with quantity 1 for single, 2 for multiple, or 0 when neither is
    /// checked. ResultId is at index 5 of eight parameters. "1" audits the new ID and table name,
    /// rebinds both category grids and the test types, then calls ClearAllGrid, which empties the
    /// specification box and grade list so the user has to choose them again. "2" means the name
    /// already exists. Any exception becomes an alert, and the inputs are cleared in every case.
    /// </summary>
    private void fnSaveTestCategory()
    {
      string script = string.Empty;
        string stralert = string.Empty;
        int fquan = 0;        
        if (rdbtnSingle.Checked)
            fquan = 1;
        else if ( rdbtnMultiple.Checked )
                fquan = 2;

        try
        {
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(8);
            dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@TestCatId", "0", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@TestCatNm", txtTestCatNm.Text, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestCatDescription", txtTestCatDesc.Text, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@Quantity", fquan, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbTestCategory");


            if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() == "1")
            {   // It means it is saved successfully 
                int Newcategoryid=0; string strtablename = "";
                if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() != "")
                    Newcategoryid = Convert.ToInt32(dbobj.dbManager.Parameters[6].Value.ToString().Trim());

                if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() != "")
                    strtablename = dbobj.dbManager.Parameters[7].Value.ToString().Trim();
                clsFunction clsfunc = new clsFunction();
                DateTime dtime = DateTime.Now;
                string strdtime = dtime.ToString("MM/dd/yy HH:mm");
                clsfunc.Insert_AuditData(Convert.ToInt32(Session["UserId"]), strdtime, Convert.ToInt32(clsFunction.eActionCategory.testCategory), Newcategoryid, strtablename, Convert.ToInt32(clsFunction.eActionComment.TestCategoryCreated), "Received");
                BindTestCategory();
                BindTestCategoryForNewGrade();
                FillTestType();
                ClearAllGrid();
                pnlNewTestCategory.Style.Add("display", "none");
                stralert = "Test Category Saved Successfully. ";
                script = "<script language=\"javascript\">" + "alert('" + stralert + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
                    

            }
            else if (dbobj.dbManager.Parameters[5].Value.ToString().Trim() == "2") // IT Means It is already Existed 
            {
                pnlNewTestCategory.Style.Add("display", "none");
                stralert = "Test Category Already Exist! ";
                script = "<script language=\"javascript\">" + "alert('" + stralert + "');</script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
            
            }
            

            btnCancelCategory.Style.Add("Display",  "" );
            btnSaveTestCategory.Style.Add("Display",  "" );

        }
        catch (Exception ex)
        {
            script = "<script language=\"javascript\">" + "alert('" + HttpUtility.JavaScriptStringEncode("Test Category Not Saved: " + ex.Message) + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "UserMessage", script, false);
        }
        finally
        {
            txtTestCatNm.Text = string.Empty;
            txtTestCatDesc.Text = string.Empty;
        }
    }
 
    protected void btnSaveTestCategory_Click(object sender, EventArgs e)
    {
        fnSaveTestCategory();
    }
    /// <summary>
    /// Fills gridGradeCategory, the category list used for a new grade; an empty result leaves the
    /// rows shown before. Errors become an alert, and the manager is disposed in every case.
    /// </summary>
    private void BindTestCategoryForNewGrade()
    {
        try
        {

            DataSet dscat = new DataSet();

            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(8);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@TestCatId", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@TestCatNm", "temp", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestCatDescription", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@Quantity", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(7, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);


            dscat = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestCategory");
            if (dscat.Tables.Count != 0)
            {
                if (dscat.Tables[0].Rows.Count > 0)
                {
                    gridGradeCategory.DataSource = dscat;
                    gridGradeCategory.DataBind();
                    upGradeInfo.Update();
                }

            }
        }
        catch (Exception ex)
        {
            string script = "<script language=\"javascript\">" + "alert('" + HttpUtility.JavaScriptStringEncode("Test Categories Could Not Be Loaded: " + ex.Message) + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "LoadError", script, false);
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }

    /// <summary>
    /// Fills gridGradeTesstType with the full test type list for a new grade and hides its column
    /// 2. An empty result leaves the previous rows, and the manager is disposed in every case.
    /// </summary>
    private void BindTestTypeForNewGrade()
    {
        try
        {
            DataSet dstype = new DataSet();
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(10);
            dbobj.dbManager.AddParameters(0, "@flag", 2, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@TestCatID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(5, "@Observation", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(6, "@Remark", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(7, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);

            dstype = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
            if (dstype.Tables.Count != 0)
            {
                if(dstype.Tables [0].Rows.Count > 0)
                {
                    gridGradeTesstType.DataSource = dstype;
                    gridGradeTesstType.DataBind();
                    gridGradeTesstType.Columns[2].Visible = false;
                    upGradeInfo.Update();
                }
            }
        }
        catch (Exception ex)
        {
            string script = "<script language=\"javascript\">" + "alert('" + HttpUtility.JavaScriptStringEncode("Test Types Could Not Be Loaded: " + ex.Message) + "'); </script>";
            ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "LoadError", script, false);
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }
    /// <summary>
    /// Wires each data row's checkbox to post back and call chkcategory_CheckedChanged.
    /// </summary>
    protected void gridGradeCategory_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowIndex == -1)
        {
            return;
        }
        CheckBox chk = (CheckBox)e.Row.FindControl("chksetdefault");
        chk.AutoPostBack = true;
        chk.CheckedChanged += new EventHandler(this.chkcategory_CheckedChanged);
    }

    /// <summary>
    /// New-grade counterpart of chkGrdcat_CheckedChanged, without a removal list. Unticking a
    /// category drops its test types from Session["GradeTestType"]; ticking changes nothing.
    /// Example: rows in categories 2, 3 and 3; unticking 3 leaves the single row of category 2. If
    /// every row belongs to that category, the list becomes an empty table and
    /// gridSelectedTestTypes is hidden.
    /// </summary>
    protected void chkcategory_CheckedChanged(object sender, EventArgs e)
    {
        int intcategoryId = 0;
        DataTable newTable = new DataTable();

        CheckBox chk = (CheckBox)sender;
        // Convert.ToInt16 throws OverflowException for a category key above 32767.
        intcategoryId = Convert.ToInt16(gridGradeCategory.DataKeys[((GridViewRow)chk.Parent.Parent).RowIndex].Value);
        DataRow[] selectedRows = null;
        if (Session["GradeTestType"] != null && chk.Checked == false)
        {
            DataColumn myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestTypeID";
            newTable.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestCatID";
            newTable.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestCatNm";
            newTable.Columns.Add(myDataColumnSelected);
            myDataColumnSelected = new DataColumn();
            myDataColumnSelected.ColumnName = "TestTypeNm";
            newTable.Columns.Add(myDataColumnSelected);
            dttest = (DataTable)Session["GradeTestType"];

            if (dttest.Rows.Count > 0)
            {
                selectedRows = dttest.Select("TestCatID <>" + intcategoryId);
            }
        }
        if (selectedRows != null)
        {
            if (selectedRows.Length > 0)
            {
                DataRow myDataRowSelected = null;
                for (int j = 0; j < selectedRows.Length; j++)
                {
                    myDataRowSelected = newTable.NewRow();
                    myDataRowSelected["TestTypeID"] = selectedRows[j].ItemArray[0].ToString();
                    myDataRowSelected["TestCatID"] = selectedRows[j].ItemArray[1].ToString();
                    myDataRowSelected["TestCatNm"] = selectedRows[j].ItemArray[2].ToString();
                    myDataRowSelected["TestTypeNm"] = selectedRows[j].ItemArray[3].ToString();
                    newTable.Rows.Add(myDataRowSelected);
                }
            }
            Session["GradeTestType"] = newTable;
            if (newTable.Rows.Count > 0)
            {
                gridSelectedTestTypes.Visible = true;
                gridSelectedTestTypes.DataSource = newTable;
                gridSelectedTestTypes.DataBind();
                upGradeInfo.Update();
            }
            else
            {
                gridSelectedTestTypes.Visible = false;
            }
        }
    }
    /// <summary>
    /// Lists in gridGradeTesstType the test types of the clicked category. An empty result keeps
    /// the previous list, and header or footer commands are ignored.
    /// </summary>
    protected void gridGradeCategory_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        GridViewRow Gridrow = (((Control)e.CommandSource).NamingContainer as GridViewRow);
        if (Gridrow.RowIndex == -1)
            return;
        int intcategoryId = 0;
        intcategoryId = int.Parse(gridGradeCategory.DataKeys[Gridrow.RowIndex].Value.ToString());       
        DataSet dstype = new DataSet();
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(10);
        dbobj.dbManager.AddParameters(0, "@flag", 12, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(2, "@TestCatID", intcategoryId, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", ParameterDirection.Input);
        dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(5, "@Observation", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(6, "@Remark", 0, ParameterDirection.Input);
        dbobj.dbManager.AddParameters(7, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
        dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
        dstype = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
        if (dstype.Tables.Count != 0)
        {
            if (dstype.Tables[0].Rows.Count > 0)
            {
                gridGradeTesstType.DataSource = dstype;
                gridGradeTesstType.DataBind();
                gridGradeTesstType.Columns[2].Visible = false;
                upGradeInfo.Update();
            }
        }
    }
    /// <summary>
    /// Adds each ticked test type in gridGradeTesstType to Session["GradeTestType"]. The field
    /// table gets its columns first because a new request starts with none. Example with no session
    /// list and two ticked rows: the first row goes into the field table, which is stored in
    /// Session; for the second, that same table is read back from Session and appended, ending with
    /// two rows.
    /// </summary>
    protected void tbnaddTestType_Click(object sender, EventArgs e)
    {
        int intcatid = 0;
        int intTestTypeId = 0;
        if (dttest.Columns.Count == 0)
        {
            Column = new DataColumn();
            Column.ColumnName = "TestTypeID";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatID";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatNm";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestTypeNm";
            dttest.Columns.Add(Column);
        }

        
        foreach (GridViewRow item in gridGradeTesstType.Rows)
        {
            CheckBox cbItem = (CheckBox)item.FindControl("chkbox");

            if (cbItem.Checked)
            {
                intTestTypeId = Convert.ToInt32(gridGradeTesstType.DataKeys[item.RowIndex].Values[0].ToString());
                // This grid's DataKeys hold the test type ID, then the category ID; the names come
                // from the row's lbltestcategory and lbltestType links.
                intcatid = Convert.ToInt32(gridGradeTesstType.DataKeys[item.RowIndex].Values[1].ToString());
                if (Session["GradeTestType"] != null)
                {
                    dttest = (DataTable)Session["GradeTestType"];

                    DataRow myDataRowSelected = dttest.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intcatid;
                    myDataRowSelected["TestCatNm"] = ((LinkButton)item.FindControl("lbltestcategory")).Text;
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)item.FindControl("lbltestType")).Text;
                    dttest.Rows.Add(myDataRowSelected);
                }
                else
                {
                    DataRow myDataRowSelected = dttest.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intcatid;
                    myDataRowSelected["TestCatNm"] = ((LinkButton)item.FindControl("lbltestcategory")).Text;
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)item.FindControl("lbltestType")).Text;
                    dttest.Rows.Add(myDataRowSelected);
                }
                Session["GradeTestType"] = dttest;

            }

            // This binding sits inside the loop, so once the list has rows the grid is rebound
            // once for each grid row.
            if (dttest.Rows.Count > 0)
            {
                gridSelectedTestTypes.Visible = true;
                gridSelectedTestTypes.DataSource = dttest;
                gridSelectedTestTypes.DataBind();
                upGradeInfo.Update();
            }
        }
    }

    /// <summary>
    /// Rebinds gridSelectedTestTypes from Session before every render, sorted by category so that
    /// gridSelectedTestTypes_RowDataBound can merge equal neighbouring cells. An empty list leaves
    /// the grid's visibility as it was.
    /// </summary>
    protected void gridSelectedTestTypes_PreRender(object sender, EventArgs e)
    {
        DataTable table = new DataTable();
        if (Session["GradeTestType"] != null)
        {
            dttest = (DataTable)Session["GradeTestType"];
            DataView dataview = dttest.DefaultView;
            dataview.Sort = "TestCatID";
            table = dataview.ToTable();

            if (table.Rows.Count > 0)
            {
                gridSelectedTestTypes.Visible = true;
                gridSelectedTestTypes.DataSource = table;
                gridSelectedTestTypes.DataBind();
                upGradeInfo.Update();
            }
        }
    }
    /// <summary>
    /// Wires each data row's checkbox to post back and call chktesttype_CheckedChanged.
    /// </summary>
    protected void gridGradeTesstType_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowIndex == -1)
        {
            return;
        }
        CheckBox chk = (CheckBox)e.Row.FindControl("chkbox");
        chk.AutoPostBack = true;
        chk.CheckedChanged += new EventHandler(this.chktesttype_CheckedChanged);

    }

    /// <summary>
    /// New-grade counterpart of chkedittesttype_CheckedChanged, working on Session["GradeTestType"]
    /// and dttest. Ticking appends a row, unticking removes every row with that ID by scanning
    /// backward, and the grid is shown or hidden depending on whether rows remain. As there,
    /// nothing happens unless dttest still has no columns.
    /// </summary>
    protected void chktesttype_CheckedChanged(object sender, EventArgs e)
    {
        int intTestTypeId = 0;
        int intTestcatID = 0;
        CheckBox chk = (CheckBox)sender;
        GridViewRow Gridrow = (GridViewRow)chk.Parent.Parent;
        intTestTypeId = Convert.ToInt16(gridGradeTesstType.DataKeys[Gridrow.RowIndex].Values[0]);
        intTestcatID = Convert.ToInt16(gridGradeTesstType.DataKeys[Gridrow.RowIndex].Values[1]);
        if (dttest.Columns.Count == 0)
        {
            Column = new DataColumn();
            Column.ColumnName = "TestTypeID";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatID";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestCatNm";
            dttest.Columns.Add(Column);
            Column = new DataColumn();
            Column.ColumnName = "TestTypeNm";
            dttest.Columns.Add(Column);

            if (chk.Checked)
            {

                if (Session["GradeTestType"] != null)
                {
                    dttest = (DataTable)Session["GradeTestType"];

                    DataRow myDataRowSelected = dttest.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intTestcatID;
                    myDataRowSelected["TestCatNm"] = ((LinkButton)Gridrow.FindControl("lbltestcategory")).Text;
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)Gridrow.FindControl("lbltestType")).Text;
                    dttest.Rows.Add(myDataRowSelected);
                }
                else
                {
                    DataRow myDataRowSelected = dttest.NewRow();
                    myDataRowSelected["TestTypeID"] = intTestTypeId;
                    myDataRowSelected["TestCatID"] = intTestcatID;
                    
                    myDataRowSelected["TestCatNm"] = ((LinkButton)Gridrow.FindControl("lbltestcategory")).Text;
                    myDataRowSelected["TestTypeNm"] = ((LinkButton)Gridrow.FindControl("lbltestType")).Text;
                    dttest.Rows.Add(myDataRowSelected);
                }
                Session["GradeTestType"] = dttest;

            }
            else
            {
                if (Session["GradeTestType"] != null)
                {

                    dttest = (DataTable)Session["GradeTestType"];

                    if (dttest.Rows.Count > 0)
                    {
                        for (int index = dttest.Rows.Count - 1; index >= 0; index--)
                        {

                            if (Convert.ToString(dttest.Rows[index]["TestTypeID"]) == intTestTypeId.ToString())
                            {
                                dttest.Rows.RemoveAt(index);
                                dttest.AcceptChanges();
                                Session["GradeTestType"] = dttest;
                            }
                        }

                    }
                }
            }

            if (dttest.Rows.Count > 0)
            {
                gridSelectedTestTypes.Visible = true;
                gridSelectedTestTypes.DataSource = dttest;
                gridSelectedTestTypes.DataBind();
                upGradeInfo.Update();
            }
            else
            {
                gridSelectedTestTypes.Visible = false;
            }
        }
    }

    protected void btnUpdateGradeCat_Click(object sender, EventArgs e)
    {
        bool booleditcat = false;
        bool booleditgradedesc = false;
        bool booledittesttype = false;
        bool booltesttypeinuse = false;
        int intSpecID = 0;
        if (txtSpecification.Text != "")
        {
            /*Get the Specification ID */
            dbobj.dbManager.Open();
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@flag", 8, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(1, "@SpecID", 0, ParameterDirection.Input);
            dbobj.dbManager.AddParameters(2, "@SpecNm", txtSpecification.Text.Trim(), ParameterDirection.Input);
            dbobj.dbManager.AddParameters(3, "@SpecDescription", "", ParameterDirection.Input);
            dbobj.dbManager.AddParameters(4, "@ResultId", 0, ParameterDirection.Output);
            dbobj.dbManager.AddParameters(5, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
            dbobj.dbManager.AddParameters(6, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
            intSpecID = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbSpecification"));

            if (intSpecID != 0)
            {
                ViewState["SpecID"] = intSpecID.ToString();
            }
        }
        if (this.ViewState["DeleteCatID"] != null && Convert.ToString(this.ViewState["DeleteCatID"]) != "")
        {
           arrlst_DeleteCatID = (ArrayList)this.ViewState["DeleteCatID"];
           
        }
        // A failed category removal registers the in-use alert but does not stop the remaining
        // removals or the later passes.
        if (arrlst_DeleteCatID.Count > 0)
        {
            for (int i = 0; i < arrlst_DeleteCatID.Count; i++)
            {
                dbobj.dbManager.Open();
                dbobj.dbManager.CreateParameters(9);
                dbobj.dbManager.AddParameters(0, "@flag", 16, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(2, "@SpecID", "0", ParameterDirection.Input);
                dbobj.dbManager.AddParameters(3, "@TestTypeID", 0, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                dbobj.dbManager.AddParameters(5, "@GradeDescription", arrlst_DeleteCatID[i].ToString(), ParameterDirection.Input);
                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");
                if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1")  // it means it is updated successfully
                {
                    booleditcat = true;
                }
                else
                {
                    string msg = "Can\\'t Delete Category Because It Is In Use";
                    string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                    ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "CategoryInUse", script, false);
                }
                dbobj.dbManager.Close();
                dbobj.dbManager.Dispose();
                
            }
        }

        // The pending lists are read but not reset here, so the same IDs are sent again on a later
        // click.
        if (Convert.ToString(this.ViewState["DeleteTestTypeID"]) != "")
        {
            arrlst_DeleteTestTypeID = (ArrayList)this.ViewState["DeleteTestTypeID"];
        }
        if (arrlst_DeleteTestTypeID.Count > 0)
        {
            
            for (int i = 0; i < arrlst_DeleteTestTypeID.Count; i++)
            {
                // Test type removals need the specification ID resolved from the text during this
                // request; ViewState["SpecID"] alone is not enough.
                if (intSpecID != 0)
                {
                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(9);
                    dbobj.dbManager.AddParameters(0, "@flag", 20, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(2, "@SpecID", intSpecID, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(3, "@TestTypeID", Convert.ToInt32(arrlst_DeleteTestTypeID[i].ToString()), ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(5, "@GradeDescription", "", ParameterDirection.Input);
                    dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");
                    if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "0")  // it means it is updated successfully
                    {
                        booledittesttype = true;
                    }
                    else
                    {
                        booltesttypeinuse = true;
                    }
                    dbobj.dbManager.Close();
                    dbobj.dbManager.Dispose();
                }

            }
            }

            DataTable table = new DataTable();
            if (Session["EditGradeTestType"] != null)
            {
                table = (DataTable)Session["EditGradeTestType"];
               
                if (table.Rows.Count > 0)
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        // Rows are saved only when ViewState["SpecID"] holds an ID, which the
                        // lookup at the start refreshes when the name resolves.
                        if (Convert.ToString(this.ViewState["SpecID"]) != "")
                        {
                            dbobj.dbManager.Open();
                            dbobj.dbManager.CreateParameters(9);
                            dbobj.dbManager.AddParameters(0, "@flag", 1, ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(1, "@GradeID", "0", ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(2, "@SpecID", Convert.ToInt32(ViewState["SpecID"].ToString()), ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(3, "@TestTypeID", Convert.ToInt32(table.Rows[i]["TestTypeID"]), ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(4, "@GradeCode", ddlGrade.SelectedValue, ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(5, "@GradeDescription", txteditGradeDesc.Text, ParameterDirection.Input);
                            dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", ParameterDirection.Output, 150);
                            dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", ParameterDirection.Output, 150);
                            dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", ParameterDirection.Output, 150);
                            dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbGradeMaster");
                            if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "1" && booleditgradedesc == false)  // it means it is updated successfully
                            {
                                booleditgradedesc = true;
                            }
                            else if (dbobj.dbManager.Parameters[6].Value.ToString().Trim() == "2" && booleditgradedesc == false) // it means it is updated successfully
                            {
                                booleditgradedesc = true;
                            }

                        }

                    }

                }
            }
            // Example: a saved description together with a test type in use shows only "Grade
            // Updated Successfully", because the in-use alert sits inside the branch for an
            // unsaved description.
            if (booleditgradedesc == true)
            {
                string msg = "Grade Updated Successfully";
                string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "GradeUpdated", script, false);
            }
            if (booleditgradedesc == false)
            {
            if (booleditcat == true)
            {
                string msg = "Grade Updated Successfully";
                string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "GradeUpdated", script, false);

            }
            else if (booledittesttype == true)
            {
                string msg = "Grade Updated Successfully";
                string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "GradeUpdated", script, false);

            }
            if (booltesttypeinuse == true)
            {
                string msg = "Can\\'t Delete TestType Because It Is In Use";
                string script = "<script language=\"javascript\">" + "alert('" + msg + "'); </script>";
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "TestTypeInUse", script, false);
            }
            
            }
    }
    /// <summary>
    /// Wires each data row's checkbox in grdCat to post back and call chkGrdcat_CheckedChanged.
    /// RowCreated also runs when rows are rebuilt from view state on postback, so the handler is
    /// attached before change events are raised.
    /// </summary>
    protected void grdCat_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            CheckBox chk = (CheckBox)e.Row.FindControl("chkdefault");
            chk.AutoPostBack = true;
            chk.CheckedChanged += new EventHandler(this.chkGrdcat_CheckedChanged);
        }
    }
    /// <summary>
    /// Rebinds GridEditSelectedTestType from Session before every render, unsorted; an empty list
    /// leaves the grid as it was.
    /// </summary>
    protected void GridEditSelectedTestType_PreRender(object sender, EventArgs e)
    {
        if (Session["EditGradeTestType"] != null)
        {
            dtedittesttype = (DataTable)Session["EditGradeTestType"];
            if (dtedittesttype.Rows.Count > 0)
            {
                GridEditSelectedTestType.Visible = true;
                GridEditSelectedTestType.DataSource = dtedittesttype;
                GridEditSelectedTestType.DataBind();
            }
        }
    }
    protected void grdCat_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Merges runs of equal cells down each column. Working from the second-to-last row upward, a
    /// cell whose Text equals the cell below takes a RowSpan one larger than that cell's (2 when
    /// the lower cell has no span), and the lower cell is hidden. Example with three rows showing
    /// category "A": row 1 gets span 2 and row 2 is hidden, then row 0 gets span 3 and row 1 is
    /// hidden. The comparison is exact string equality and runs on every RowDataBound event over
    /// the grid's Rows collection.
    /// </summary>
    protected void GridEditSelectedTestType_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        for (int rowIndex = GridEditSelectedTestType.Rows.Count - 2;
            rowIndex >= 0; rowIndex--)
        {
            GridViewRow gvRow = GridEditSelectedTestType.Rows[rowIndex];
            GridViewRow gvPreviousRow = GridEditSelectedTestType.Rows[rowIndex + 1];
            for (int cellCount = 0; cellCount < gvRow.Cells.Count; cellCount++)
            {
                if (gvRow.Cells[cellCount].Text == gvPreviousRow.Cells[cellCount].Text)
                {
                    if (gvPreviousRow.Cells[cellCount].RowSpan < 2)
                    {
                        gvRow.Cells[cellCount].RowSpan = 2;
                    }
                    else
                    {
                        gvRow.Cells[cellCount].RowSpan =
                            gvPreviousRow.Cells[cellCount].RowSpan + 1;
                    }
                    gvPreviousRow.Cells[cellCount].Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Same merge for gridSelectedTestTypes, whose rows gridSelectedTestTypes_PreRender sorts by
    /// category first so that equal categories are neighbours.
    /// </summary>
    protected void gridSelectedTestTypes_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        for (int rowIndex = gridSelectedTestTypes.Rows.Count - 2;
            rowIndex >= 0; rowIndex--)
        {
            GridViewRow gvRow = gridSelectedTestTypes.Rows[rowIndex];
            GridViewRow gvPreviousRow = gridSelectedTestTypes.Rows[rowIndex + 1];
            for (int cellCount = 0; cellCount < gvRow.Cells.Count; cellCount++)
            {
                if (gvRow.Cells[cellCount].Text == gvPreviousRow.Cells[cellCount].Text)
                {
                    if (gvPreviousRow.Cells[cellCount].RowSpan < 2)
                    {
                        gvRow.Cells[cellCount].RowSpan = 2;
                    }
                    else
                    {
                        gvRow.Cells[cellCount].RowSpan =
                            gvPreviousRow.Cells[cellCount].RowSpan + 1;
                    }
                    gvPreviousRow.Cells[cellCount].Visible = false;
                }
            }
        }
    }
    /// <summary>
    /// Resets the specification box, hidden ID, grade list and edit selection after a category is
    /// saved, and disables the grade controls until a new specification is entered.
    /// Session["GradeTestType"] and ViewState["SpecID"] are left as they are.
    /// </summary>
    public void ClearAllGrid()
    {
        txtSpecification.Text = "";
        ddlGrade.Enabled = false;
        ddlGrade.Items.Clear();
        btnAddGrade.Enabled = false;
        btnAddTestType.Enabled = false;
        hdnSpecid.Value = "";
        gridTesstType.DataBind();
        Session["EditGradeTestType"] = null;
        GridEditSelectedTestType.DataBind();
        upGradeMaster.Update();
    }
    /// <summary>
    /// Wires each data row's checkbox to post back and call chkEditTestType_CheckedChanged. Because
    /// gridTesstType_RowDataBound also attaches chkedittesttype_CheckedChanged, a row bound during
    /// this request has both handlers.
    /// </summary>
    protected void gridTesstType_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            CheckBox chk = (CheckBox)e.Row.FindControl("chksetdefault");
            chk.AutoPostBack = true;
            chk.CheckedChanged += new EventHandler(this.chkEditTestType_CheckedChanged);
        }
    }
    /// <summary>
    /// Records a tick change in gridTesstType in the pending removal list. Unticking adds the test
    /// type ID once and ticking removes it; the list then goes back to
    /// ViewState["DeleteTestTypeID"] for btnUpdateGradeCat_Click. The ID is the first DataKeys
    /// value, and Convert.ToInt16 throws OverflowException above 32767.
    /// </summary>
    private void chkEditTestType_CheckedChanged(object sender, EventArgs e)
    {
        int intTestTypeId = 0;
        CheckBox chk = (CheckBox)sender;
        intTestTypeId = Convert.ToInt16(gridTesstType.DataKeys[((GridViewRow)chk.Parent.Parent).RowIndex].Value);
        if (Convert.ToString(this.ViewState["DeleteTestTypeID"]) != "")
            arrlst_DeleteTestTypeID = (ArrayList)this.ViewState["DeleteTestTypeID"];
        if (!chk.Checked && !arrlst_DeleteTestTypeID.Contains(intTestTypeId))
        {
            arrlst_DeleteTestTypeID.Add(intTestTypeId);
        }
        else if (chk.Checked)
        {
            arrlst_DeleteTestTypeID.Remove(intTestTypeId);
        }
        this.ViewState["DeleteTestTypeID"] = arrlst_DeleteTestTypeID;
        upGradeMaster.Update();
    }

}
