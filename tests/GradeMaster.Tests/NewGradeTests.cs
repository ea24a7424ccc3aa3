/*
 * Covers the new-grade panel and the saving of categories and test types, driving the page through
 * Browser and checking the database directly. OpenNewGrade prepares a specification whose category
 * has two test types and opens that category in the panel. Checking, unchecking or adding test
 * types changes gridSelectedTestTypes, and saving writes a tbGradeMaster row per test type, each
 * with an audit row. Audit rows are counted for user 7, the id Browser.SignedIn signs in with.
 */
namespace GradeMaster.Tests;

public class NewGradeTests
{
    private static int AuditRows(string table, int itemId) =>
        Site.Id("SELECT COUNT(*) FROM tbAuditData WHERE UserID = 7 AND TableName = @t AND ItemID = @i", ("@t", table), ("@i", itemId));

    /// <summary>
    /// Fetches the test type ids one row at a time with OFFSET, in ascending order. Two stored rows
    /// give offsets 0 and 1 and a two-item list; no rows give an empty list.
    /// </summary>
    private static List<int> GradeTestTypes(Fixture f, string grade) =>
        Enumerable.Range(0, Site.Id("SELECT COUNT(*) FROM tbGradeMaster WHERE SpecID = @s AND GradeCode = @g", ("@s", f.SpecId), ("@g", grade)))
            .Select(i => Site.Id("SELECT TestTypeID FROM tbGradeMaster WHERE SpecID = @s AND GradeCode = @g ORDER BY TestTypeID LIMIT 1 OFFSET " + i,
                ("@s", f.SpecId), ("@g", grade))).ToList();

    /// <summary>A specification chosen, and the category of the fixture opened in the new-grade panel (two test types).</summary>
    private static (Browser, Fixture, string) OpenNewGrade()
    {
        var f = Site.NewSpecification();
        var second = Site.Unique("Type");
        Site.NewTestType(f.CategoryId, second);
        var browser = Browser.SignedIn();
        Steps.ChooseSpecification(browser, f);
        Assert.Equal(f.Spec, browser.Value("txtlblSpecification"));
        // Following the category link fills gridGradeTesstType, whose third cell holds the test
        // type name. Both sides are sorted, so row order does not matter.
        browser.Follow(browser.Row("gridGradeCategory", f.Category), f.Category);
        Assert.Equal(new[] { f.TestType, second }.Order(), browser.Rows("gridGradeTesstType").Select(r => Browser.Cells(r)[2]).Order());
        return (browser, f, second);
    }

    private static List<string> Selected(Browser browser) =>
        browser.Rows("gridSelectedTestTypes").Select(r => Browser.Cells(r).Last()).ToList();

    [Fact]
    public void Checked_test_types_are_saved_as_a_new_grade()
    {
        var (browser, f, second) = OpenNewGrade();
        // Each Check posts back, so the selected list follows the box at once; clearing the box
        // empties the list again.
        browser.Check(Browser.Name(browser.Row("gridGradeTesstType", second), "chkbox"));
        Assert.Equal([second], Selected(browser));
        browser.Check(Browser.Name(browser.Row("gridGradeTesstType", second), "chkbox"), false);
        Assert.Empty(Selected(browser));
        browser.Check(Browser.Name(browser.Row("gridGradeTesstType", f.TestType), "chkbox"));
        browser.Check(Browser.Name(browser.Row("gridGradeTesstType", second), "chkbox"));
        Assert.Equal([f.TestType, second], Selected(browser));

        // An "N" code with six random hex digits never equals the "G" codes that Site.AddGrade
        // makes.
        var grade = "N" + Guid.NewGuid().ToString("N")[..6];
        browser.Click("btnSaveGrade", form => { form["txtGradeCode"] = grade; form["txtGradeDesc"] = "New grade"; });
        Assert.Contains("Record Saved Successfully.", browser.Alerts());
        var gradeIds = GradeTestTypes(f, grade).Select(t => Site.Id("SELECT GradeID FROM tbGradeMaster WHERE GradeCode = @g AND TestTypeID = @t", ("@g", grade), ("@t", t)));
        // One grade row per checked test type, each with exactly one audit row, gives the count 2.
        Assert.Equal(2, gradeIds.Count(id => AuditRows("tbGradeMaster", id) == 1));
        // Element stops at the select tag's closing bracket, so the page from the ddlGrade id
        // onward is appended to reach the options. The new grade must be the selected one.
        Assert.Contains("<option selected=\"selected\" value=\"" + grade + "\">", browser.Element("ddlGrade") + browser.Html[browser.Html.IndexOf("id=\"ddlGrade\"")..]);
        Assert.True(Browser.IsChecked(browser.Row("gridTesstType", f.TestType), "chksetdefault"));

        browser.Click("btnSaveGrade", form => { form["txtGradeCode"] = grade; form["txtGradeDesc"] = ""; });
        Assert.Contains("Grade Already Exist!", browser.Alerts());
    }

    [Fact]
    public void Unchecking_a_category_takes_its_test_types_out()
    {
        var (browser, f, _) = OpenNewGrade();
        var category = Browser.Name(browser.Row("gridGradeCategory", f.Category), "chksetdefault");
        // The category box is checked first, so unchecking it later removes a test type that is
        // already in the selected list.
        browser.Check(category);
        browser.Check(Browser.Name(browser.Row("gridGradeTesstType", f.TestType), "chkbox"));
        Assert.Equal([f.TestType], Selected(browser));
        browser.Check(category, false);
        Assert.Empty(Selected(browser));
    }

    [Fact]
    public void The_add_button_puts_in_the_checked_test_types()
    {
        var (browser, f, _) = OpenNewGrade();
        var box = Browser.Name(browser.Row("gridGradeTesstType", f.TestType), "chkbox");
        // The box is set only in the submitted form, with no postback of its own. The add button
        // alone must read it and put the test type in.
        browser.Click("tbnaddTestType", form => form[box] = "on");
        Assert.Contains(f.TestType, Selected(browser));
        var grade = "N" + Guid.NewGuid().ToString("N")[..6];
        browser.Click("btnSaveGrade", form => form["txtGradeCode"] = grade);
        Assert.Equal([f.TestTypeId], GradeTestTypes(f, grade));
    }

    [Fact]
    public void A_new_test_category_is_saved_once()
    {
        var name = Site.Unique("Category");
        var browser = Browser.SignedIn();
        // The radio option rdbtnMultiple is stored as Quantity 2, as the query below checks.
        browser.Click("btnSaveTestCategory", form => { form["txtTestCatNm"] = name; form["txtTestCatDesc"] = "Made here"; form["Quantity"] = "rdbtnMultiple"; });
        Assert.Contains("Test Category Saved Successfully.", browser.Alerts());
        var id = Site.Id("SELECT TestCatID FROM tbTestCategory WHERE TestCatNm = @n AND TestCatDescription = 'Made here' AND Quantity = 2", ("@n", name));
        Assert.Equal(1, AuditRows("tbTestCategory", id));
        Assert.Contains(">" + name + "<", browser.Element("grdCat"));
        Assert.Contains(">" + name + "<", browser.Element("gridGradeCategory"));

        // The repeated name is refused, and the table still holds one row with that name.
        browser.Click("btnSaveTestCategory", form => form["txtTestCatNm"] = name);
        Assert.Contains("Test Category Already Exist!", browser.Alerts());
        Assert.Equal(1, Site.Id("SELECT COUNT(*) FROM tbTestCategory WHERE TestCatNm = @n", ("@n", name)));
    }

    [Fact]
    public void A_category_of_the_grade_lists_its_test_types_and_takes_a_new_one()
    {
        var f = Site.NewSpecification();
        Site.AddGrade(f);
        var browser = Steps.OpenGrade(f);
        // A partial postback from upGradeMaster: only the panels in the answer are redrawn into
        // the last page.
        browser.Follow(browser.Row("grdCat", f.Category), f.Category, panel: "upGradeMaster");
        Assert.Equal([f.TestType], browser.Rows("gridTesstType").Select(r => Browser.Cells(r).Last()));
        Assert.True(Browser.IsChecked(browser.Row("gridTesstType", f.TestType), "chksetdefault"));
        Assert.DoesNotContain("disabled", browser.Element("btnAddTestType"));
        Assert.Equal(f.Category, browser.Value("txtlbltestcat"));

        var name = Site.Unique("Type");
        // rdbtnYes is stored as Observation 1. The new test type also joins the open grade, so
        // tbTestTypeMaster and tbGradeMaster each get one audit row.
        browser.Click("btnSaveTestType", form => { form["txtTestType"] = name; form["Observation"] = "rdbtnYes"; });
        Assert.Contains("Record Saved Successfully.", browser.Alerts());
        var id = Site.Id("SELECT TestTypeID FROM tbTestTypeMaster WHERE TestCatID = @c AND TestTypeNm = @n AND Observation = 1", ("@c", f.CategoryId), ("@n", name));
        var gradeId = Site.Id("SELECT GradeID FROM tbGradeMaster WHERE SpecID = @s AND GradeCode = @g AND TestTypeID = @t", ("@s", f.SpecId), ("@g", f.Grade), ("@t", id));
        Assert.Equal(1, AuditRows("tbTestTypeMaster", id));
        Assert.Equal(1, AuditRows("tbGradeMaster", gradeId));

        browser.Click("btnSaveTestType", form => form["txtTestType"] = name);
        Assert.Contains("TestType Already Exist!", browser.Alerts());
    }

    [Fact]
    public void A_category_needs_a_grade_and_its_box_checked()
    {
        var f = Site.NewSpecification();
        Site.AddGrade(f);
        var browser = Browser.SignedIn();
        // Without a chosen specification and grade, a category link only raises an alert.
        browser.Follow(browser.Row("grdCat", f.Category), f.Category);
        Assert.Contains("Please Select Specification and Grade", browser.Alerts());

        browser = Steps.OpenGrade(f);
        // Removing the category's chkdefault from the form posts the row as unchecked, which the
        // page rejects.
        browser.Follow(browser.Row("grdCat", f.Category), f.Category,
            form => form.Remove(Browser.Name(browser.Row("grdCat", f.Category), "chkdefault")));
        Assert.Contains("Please Select Checkbox", browser.Alerts());
    }
}
