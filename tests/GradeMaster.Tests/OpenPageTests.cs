/*
 * Checks the page's first load. A browser without a session is sent to sign in. A signed-in one
 * sees the fixture's category and test type beside the stored Mechanical and Tensile rows, with
 * nothing checked and the grade list disabled.
 */
namespace GradeMaster.Tests;

public class OpenPageTests
{
    [Fact]
    public void Without_a_session_the_page_sends_the_visitor_to_sign_in()
    {
        var browser = new Browser();
        browser.Get("MasterForms/frmRVDetails.aspx");
        Assert.EndsWith("/frmLogin.aspx", browser.Address.AbsolutePath);
    }

    [Fact]
    public void Signed_in_the_page_lists_the_categories_and_test_types_of_the_database()
    {
        var f = Site.NewSpecification();
        var browser = Browser.SignedIn();
        foreach (var grid in new[] { "grdCat", "gridGradeCategory" })
        {
            Assert.Contains(">" + f.Category + "<", browser.Element(grid));
            Assert.Contains(">Mechanical<", browser.Element(grid));
        }
        foreach (var grid in new[] { "gridTesstType", "gridGradeTesstType" })
        {
            // The fixture's test type is looked up in the row that shows its category, so both
            // must share a row.
            Assert.Contains(">" + f.TestType + "<", browser.Row(grid, f.Category));
            Assert.Contains(">Tensile<", browser.Element(grid));
            Assert.False(Browser.IsChecked(browser.Element(grid), "chksetdefault"));
        }
        Assert.Contains("disabled", browser.Element("ddlGrade"));
    }
}
