/*
 * Covers the para grids of a grade's test type. gridPara lists the paras stored for the grade with
 * their limits in tbElementDetails, and gridnewpara lists the test type's other paras. OpenParas
 * builds a grade, stores limits for P1 only and follows the test type link. Tests then add, edit,
 * cancel and delete paras and compare the grids with the rows that Limits reads back.
 */
namespace GradeMaster.Tests;

public class ParaTests
{
    /// <summary>A grade whose test type has paras P1 (in the grade, 10 to 20, default), P2 (a number) and P3 (text).</summary>
    private static (Browser, Fixture, int) OpenParas()
    {
        var f = Site.NewSpecification(("P1", 1), ("P2", 1), ("P3", 2));
        var gradeId = Site.AddGrade(f);
        // MaxValue is quoted with backticks as a MySQL identifier. Only P1 gets a row, so P2 and
        // P3 start out in gridnewpara.
        Site.Scalar("INSERT INTO tbElementDetails (ParaID, GradeID, MinValue, `MaxValue`, SetDefault) VALUES (@p, @g, 10, 20, 1)",
            ("@p", f.ParaIds[0]), ("@g", gradeId));
        var browser = Steps.OpenGrade(f);
        browser.Follow(browser.Row("gridTesstType", f.TestType), f.TestType);
        return (browser, f, gradeId);
    }

    /// <summary>
    /// gridPara has the para name in its second cell, gridnewpara in its first.
    /// </summary>
    private static List<string> Paras(Browser browser, string grid) =>
        browser.Rows(grid).Select(r => Browser.Cells(r)[grid == "gridPara" ? 1 : 0]).ToList();

    /// <summary>
    /// Returns "min/max/default", such as "10.00/20.00/1". With no row the scalar is null, and so
    /// is the result.
    /// </summary>
    private static string Limits(int paraId, int gradeId) =>
        (string)Site.Scalar("SELECT CONCAT(MinValue, '/', `MaxValue`, '/', SetDefault) FROM tbElementDetails WHERE ParaID = @p AND GradeID = @g",
            ("@p", paraId), ("@g", gradeId));

    /// <summary>
    /// All named boxes are ticked in one form and sent with the single tbnAddPara click.
    /// </summary>
    private static void Add(Browser browser, params string[] paras) =>
        browser.Click("tbnAddPara", form => { foreach (var p in paras) form[Browser.Name(browser.Row("gridnewpara", p), "Chk")] = "on"; });

    [Fact]
    public void A_test_type_of_the_grade_shows_its_paras_and_the_ones_to_add()
    {
        var (browser, f, _) = OpenParas();
        Assert.Contains("id=\"lblTestTypeTitle\">" + f.TestType + "<", browser.Html);
        Assert.Equal(["P1"], Paras(browser, "gridPara"));
        var row = browser.Row("gridPara", "P1");
        Assert.Contains("value=\"10.00\"", row);
        Assert.Contains("value=\"20.00\"", row);
        Assert.True(Browser.IsChecked(row, "chkdefault"));
        Assert.Equal(["P2", "P3"], Paras(browser, "gridnewpara"));
        Assert.Null(browser.Element("lblMsg"));
    }

    [Fact]
    public void Checked_paras_join_the_grade()
    {
        var (browser, f, gradeId) = OpenParas();
        Add(browser, "P2", "P3");
        // Added paras get limits 0 and 0 with SetDefault 1.
        Assert.Equal("0.00/0.00/1", Limits(f.ParaIds[1], gradeId));
        Assert.Equal("0.00/0.00/1", Limits(f.ParaIds[2], gradeId));
        Assert.Equal(["P1", "P2", "P3"], Paras(browser, "gridPara"));
        Assert.Empty(Paras(browser, "gridnewpara"));
        // lblMsg appears only after an add; at opening it is absent.
        Assert.NotNull(browser.Element("lblMsg"));
    }

    [Fact]
    public void A_test_type_without_a_grade_row_gets_one_with_its_first_paras()
    {
        var f = Site.NewSpecification(("P1", 1));
        var other = Site.NewSpecification(("Q1", 1), ("Q2", 2));
        Site.AddGrade(f);
        var browser = Steps.OpenGrade(f);
        // The other fixture's test type has no row in this grade, so its grid shows the "No Para"
        // row.
        browser.Follow(browser.Row("gridTesstType", other.TestType), other.TestType);
        Assert.Equal(["No Para"], Paras(browser, "gridPara"));
        Add(browser, "Q2");
        // Adding a para creates the grade row for that test type, under f's specification and
        // grade code, with one audit row.
        var gradeId = Site.Id("SELECT GradeID FROM tbGradeMaster WHERE SpecID = @s AND GradeCode = @g AND TestTypeID = @t",
            ("@s", f.SpecId), ("@g", f.Grade), ("@t", other.TestTypeId));
        Assert.Equal(1, Site.Id("SELECT COUNT(*) FROM tbAuditData WHERE TableName = 'tbGradeMaster' AND ItemID = @g", ("@g", gradeId)));
        Assert.Equal("0.00/0.00/1", Limits(other.ParaIds[1], gradeId));
        Assert.Equal(["Q2"], Paras(browser, "gridPara"));
        Assert.Equal(["Q1"], Paras(browser, "gridnewpara"));
    }

    [Fact]
    public void Edit_then_update_saves_the_limits_and_cancel_leaves_them()
    {
        var (browser, f, gradeId) = OpenParas();
        Add(browser, "P2");
        browser.Follow(browser.Row("gridPara", "P1"), "Edit");
        var row = browser.Row("gridPara", "P1");
        // Min 5 and max 15.5, with the default box left out of the form, store "5.00/15.50/0",
        // shown back with two decimals.
        browser.Follow(row, "Update", form => { form[Browser.Name(row, "txtminval")] = "5"; form[Browser.Name(row, "txtmaxval")] = "15.5"; form.Remove(Browser.Name(row, "chkdefault")); });
        Assert.Equal("5.00/15.50/0", Limits(f.ParaIds[0], gradeId));
        Assert.Contains("value=\"15.50\"", browser.Row("gridPara", "P1"));
        Assert.DoesNotContain("Update", browser.Element("gridPara"));

        browser.Follow(browser.Row("gridPara", "P2"), "Edit");
        row = browser.Row("gridPara", "P2");
        // Cancel drops the typed 7, so the stored and shown values stay at zero.
        browser.Follow(row, "Cancel", form => form[Browser.Name(row, "txtminval")] = "7");
        Assert.Equal("0.00/0.00/1", Limits(f.ParaIds[1], gradeId));
        Assert.Contains("value=\"0.00\"", browser.Row("gridPara", "P2"));
    }

    [Fact]
    public void A_number_para_needs_both_limits_and_a_text_para_shows_none()
    {
        var (browser, f, gradeId) = OpenParas();
        Add(browser, "P3");
        // A text para's row is read-only and shows no number.
        Assert.Contains("readonly", browser.Row("gridPara", "P3"));
        Assert.DoesNotContain("value=\"0.00\"", browser.Row("gridPara", "P3"));

        browser.Follow(browser.Row("gridPara", "P1"), "Edit");
        var row = browser.Row("gridPara", "P1");
        // An empty MinValue with MaxValue 30 is refused, and the stored limits stay 10, 20 and 1.
        browser.Follow(row, "Update", form => { form[Browser.Name(row, "txtminval")] = ""; form[Browser.Name(row, "txtmaxval")] = "30"; });
        Assert.Contains("Please Enter MinValue or MaxValue", browser.Alerts());
        Assert.Equal("10.00/20.00/1", Limits(f.ParaIds[0], gradeId));
    }

    [Fact]
    public void Delete_takes_a_para_off_the_grade_but_not_the_no_para_row()
    {
        var (browser, f, gradeId) = OpenParas();
        browser.Follow(browser.Row("gridPara", "P1"), "Delete");
        Assert.Contains("Para Deleted Successfully.", browser.Alerts());
        // Deleting removes the tbElementDetails row, so Limits is null, and P1 returns to the list
        // of paras to add.
        Assert.Null(Limits(f.ParaIds[0], gradeId));
        Assert.Equal(["P1", "P2", "P3"], Paras(browser, "gridnewpara"));
        Assert.Equal(["No Para"], Paras(browser, "gridPara"));

        browser.Follow(browser.Row("gridPara", "No Para"), "Delete");
        // The "No Para" row cannot be deleted; the page answers with an alert instead.
        Assert.Contains("You Can Not Delete This Row .", browser.Alerts());
    }

    [Fact]
    public void Add_opens_a_row_for_editing()
    {
        var (browser, _, _) = OpenParas();
        // With one para, BtnAdd shows an Insert link in the P1 row.
        browser.Click("BtnAdd");
        Assert.Contains(">Insert<", browser.Row("gridPara", "P1"));
        Add(browser, "P2");
        browser.Click("BtnAdd");
        Assert.Equal(3, browser.Rows("gridPara").Count);
        // Rows skips the text before the first row and the header, so index 2 is the third data
        // row.
        Assert.Contains(">Insert<", browser.Rows("gridPara")[2]);
        browser.Follow(browser.Rows("gridPara")[2], "Cancel");
        Assert.Equal(["P1", "P2"], Paras(browser, "gridPara"));

        // Tensile's grid shows only "No Para", so BtnAdd turns that row itself into the insert
        // row.
        browser.Follow(browser.Row("gridTesstType", "Tensile"), "Tensile");
        Assert.Equal(["No Para"], Paras(browser, "gridPara"));
        browser.Click("BtnAdd");
        Assert.Contains(">Insert<", browser.Row("gridPara", "No Para"));
    }
}
