/*
 * Tests for the grade update page. Each test builds specifications, test types and grade rows in
 * the database through Site, then opens the grade page with Steps.OpenGrade. It ticks or clears
 * checkboxes in the category and test type grids and clicks the update button. It then checks both
 * the alert text and the rows left in tbGradeMaster. GivePara adds a tbElementDetails row pointing
 * at a grade row, which makes that row count as in use.
 */
namespace GradeMaster.Tests;

public class UpdateGradeTests
{
    private static string Name(int testTypeId) => (string)Site.Scalar("SELECT TestTypeNm FROM tbTestTypeMaster WHERE TestTypeID = @t", ("@t", testTypeId));

    private static void GivePara(int gradeId) =>
        Site.Scalar("INSERT INTO tbElementDetails (ParaID, GradeID) VALUES (1, @g)", ("@g", gradeId));

    /// <summary>
    /// Joins each matching row as TestTypeID:GradeDescription, ordered by TestTypeID. For example,
    /// types 5 and 9 with description New give "5:New,9:New". When no rows match, GROUP_CONCAT
    /// yields NULL and the "as string" cast returns null.
    /// </summary>
    private static string Rows(Fixture f) =>
        Site.Scalar("SELECT GROUP_CONCAT(CONCAT(TestTypeID, ':', GradeDescription) ORDER BY TestTypeID) FROM tbGradeMaster WHERE SpecID = @s AND GradeCode = @g",
            ("@s", f.SpecId), ("@g", f.Grade)) as string;

    /// <summary>
    /// Takes the last cell of each row in the selected test type grid, which holds the test type
    /// name.
    /// </summary>
    private static List<string> Listed(Browser browser) => browser.Rows("GridEditSelectedTestType").Select(r => Browser.Cells(r).Last()).ToList();

    /// <summary>
    /// Finds the row in the grid whose text matches and sets the named checkbox in that row.
    /// </summary>
    private static void Check(Browser browser, string grid, string text, string box, bool on) =>
        browser.Check(Browser.Name(browser.Row(grid, text), box), on);

    [Fact]
    public void Update_saves_the_checked_test_types_and_the_description()
    {
        var f = Site.NewSpecification();
        int b = Site.NewTestType(f.CategoryId, Site.Unique("Type")), e = Site.NewTestType(f.CategoryId, Site.Unique("Type"));
        var other = Site.NewSpecification();
        Site.AddGrade(f, "Old");
        Site.AddToGrade(f, b, "Old");
        Site.AddToGrade(f, other.TestTypeId, "Old");
        var browser = Steps.OpenGrade(f);
        // Three rows are listed: the fixture's own test type, b, and the other specification's
        // type.
        Assert.Equal(3, Listed(browser).Count);

        // Clearing a category removes its test types from the selected list before any update.
        Check(browser, "grdCat", other.Category, "chkdefault", false);
        Assert.DoesNotContain(other.TestType, Listed(browser));
        Check(browser, "gridTesstType", Name(b), "chksetdefault", false);
        Check(browser, "gridTesstType", Name(e), "chksetdefault", true);
        // The order of the list is not fixed, so both sides are sorted before comparing.
        Assert.Equal(new[] { f.TestType, Name(e) }.Order(), Listed(browser).Order());
        browser.Click("btnUpdateGradeCat", form => form["txteditGradeDesc"] = "New");
        Assert.Equal(["Grade Updated Successfully"], browser.Alerts());
        // The update creates e's row with the new description, rewrites the fixture's own row, and
        // deletes b's row.
        Assert.Equal($"{f.TestTypeId}:New,{e}:New", Rows(f));

        browser = Steps.OpenGrade(f);
        Assert.Equal(new[] { f.TestType, Name(e) }.Order(), Listed(browser).Order());
        Assert.Equal("New", browser.Value("txteditGradeDesc"));
    }

    [Fact]
    public void Update_removes_each_unchecked_category_and_keeps_one_checked_again()
    {
        var f = Site.NewSpecification();
        var other = Site.NewSpecification();
        var again = Site.NewSpecification();
        Site.AddGrade(f);
        Site.AddToGrade(f, other.TestTypeId);
        Site.AddToGrade(f, again.TestTypeId);
        var browser = Steps.OpenGrade(f);
        Check(browser, "grdCat", f.Category, "chkdefault", false);
        Check(browser, "grdCat", other.Category, "chkdefault", false);
        Check(browser, "grdCat", again.Category, "chkdefault", false);
        // Unchecking and then checking again leaves this category selected. Only its row survives,
        // and the trailing colon shows an empty description.
        Check(browser, "grdCat", again.Category, "chkdefault", true);
        browser.Click("btnUpdateGradeCat");
        Assert.Equal(["Grade Updated Successfully"], browser.Alerts());
        Assert.Equal($"{again.TestTypeId}:", Rows(f));
    }

    [Fact]
    public void Update_removes_each_unchecked_test_type()
    {
        var f = Site.NewSpecification();
        int b = Site.NewTestType(f.CategoryId, Site.Unique("Type"));
        Site.AddGrade(f);
        Site.AddToGrade(f, b);
        var browser = Steps.OpenGrade(f);
        Check(browser, "gridTesstType", f.TestType, "chksetdefault", false);
        Check(browser, "gridTesstType", Name(b), "chksetdefault", false);
        browser.Click("btnUpdateGradeCat");
        Assert.Equal(["Grade Updated Successfully"], browser.Alerts());
        // Every row for the grade was removed, so Rows returns null.
        Assert.Null(Rows(f));
    }

    [Fact]
    public void A_category_whose_rows_have_paras_stays()
    {
        var f = Site.NewSpecification();
        var other = Site.NewSpecification();
        Site.AddGrade(f);
        // AddToGrade returns the new row's id, which GivePara links to.
        GivePara(Site.AddToGrade(f, other.TestTypeId));
        var browser = Steps.OpenGrade(f);
        Check(browser, "grdCat", other.Category, "chkdefault", false);
        browser.Click("btnUpdateGradeCat");
        Assert.Contains("Can't Delete Category Because It Is In Use", browser.Alerts());
        // Both rows are still there, because the delete was refused.
        Assert.Equal($"{f.TestTypeId}:,{other.TestTypeId}:", Rows(f));
    }

    [Fact]
    public void A_test_type_whose_row_has_paras_stays()
    {
        var f = Site.NewSpecification();
        GivePara(Site.AddGrade(f));
        var browser = Steps.OpenGrade(f);
        Check(browser, "gridTesstType", f.TestType, "chksetdefault", false);
        browser.Click("btnUpdateGradeCat");
        // Unlike the category case, this alert must be the only one shown.
        Assert.Equal(["Can't Delete TestType Because It Is In Use"], browser.Alerts());
        Assert.Equal($"{f.TestTypeId}:", Rows(f));
    }
}
