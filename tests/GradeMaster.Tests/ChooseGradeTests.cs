/*
 * Checks the path from typing a specification to seeing its grade. The autocomplete's web method
 * is called directly with JSON, the choice is posted back as the page would receive it, and then
 * the grade list, grids and buttons of the returned HTML are inspected. Steps bundles these moves
 * so the other test classes open a grade the same way.
 */
using System.Text;
using System.Text.Json;

namespace GradeMaster.Tests;

public class ChooseGradeTests
{
    [Fact]
    public void Typing_a_specification_offers_it_and_choosing_it_lists_its_grades()
    {
        var f = Site.NewSpecification();
        Site.AddGrade(f);
        // The full name as prefix yields exactly one pair: the name and its id as a string.
        Assert.Equal([(f.Spec, f.SpecId.ToString())], Steps.Complete(f.Spec));
        var browser = Browser.SignedIn();
        Steps.ChooseSpecification(browser, f);
        Assert.Equal(["Select", f.Grade], browser.Options("ddlGrade"));
        Assert.DoesNotContain("disabled", browser.Element("ddlGrade"));
        Assert.DoesNotContain("disabled", browser.Element("btnAddGrade"));

        // Emptying the box and posting back disables the grade list and the add button again.
        browser.PostBack("txtSpecification", form => form["txtSpecification"] = "");
        Assert.Contains("disabled", browser.Element("ddlGrade"));
        Assert.Contains("disabled", browser.Element("btnAddGrade"));
    }

    [Fact]
    public void A_prefix_that_matches_no_specification_gets_an_empty_list()
    {
        // A random Guid in the prefix matches no row, so the method answers with an empty "d"
        // array.
        Assert.Empty(Steps.Complete("No such specification " + Guid.NewGuid()));
    }

    [Fact]
    public void Choosing_a_grade_shows_its_categories_test_types_and_description()
    {
        var f = Site.NewSpecification();
        Site.AddGrade(f, "Grade for boilers");
        var browser = Steps.OpenGrade(f);
        // Mechanical and Tensile are rows the database already holds, outside the fixture. Only
        // the fixture's category and test type belong to the grade, so only they are checked.
        Assert.True(Browser.IsChecked(browser.Row("grdCat", f.Category), "chkdefault"));
        Assert.False(Browser.IsChecked(browser.Row("grdCat", "Mechanical"), "chkdefault"));
        Assert.True(Browser.IsChecked(browser.Row("gridTesstType", f.TestType), "chksetdefault"));
        Assert.False(Browser.IsChecked(browser.Row("gridTesstType", "Tensile"), "chksetdefault"));
        Assert.Equal([[f.Category, f.TestType]], browser.Rows("GridEditSelectedTestType").Select(Browser.Cells));
        Assert.Equal("Grade for boilers", browser.Value("txteditGradeDesc"));
        Assert.DoesNotContain("disabled", browser.Element("btnUpdateGradeCat"));
        Assert.DoesNotContain("disabled", browser.Element("btnAddCategory"));

        // Going back to "Select" in the grade list clears every checkbox of both grids.
        browser.PostBack("ddlGrade", form => form["ddlGrade"] = "Select");
        Assert.DoesNotContain("checked=", browser.Element("grdCat"));
        Assert.DoesNotContain("checked=", browser.Element("gridTesstType"));
    }
}

/// <summary>The steps a user takes to open a grade.</summary>
public static class Steps
{
    /// <summary>The autocomplete's call, as the extender makes it in the browser.</summary>
    public static List<(string Text, string Value)> Complete(string prefix)
    {
        Site.EnsureStarted();
        using var http = new HttpClient();
        var body = new StringContent(JsonSerializer.Serialize(new { prefixText = prefix, count = 10 }), Encoding.UTF8, "application/json");
        var answer = http.PostAsync(Site.Url + "SpecificationService.asmx/GetSpecificationList", body).Result;
        Assert.True(answer.IsSuccessStatusCode);
        // Script services wrap the result in a "d" property. Each element is itself a JSON string
        // of the First/Second pair, so it is parsed a second time.
        var items = JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement.GetProperty("d");
        return items.EnumerateArray().Select(i => JsonDocument.Parse(i.GetString()).RootElement)
            .Select(p => (p.GetProperty("First").GetString(), p.GetProperty("Second").GetString())).ToList();
    }

    /// <summary>Types a specification's first letters, picks it from the list, and the choice posts back.</summary>
    public static void ChooseSpecification(Browser browser, Fixture f)
    {
        // Spec is "Spec " plus eight hex digits, so the first ten characters include five random
        // digits. Single then picks the exact name among the answers.
        var (text, value) = Complete(f.Spec[..10]).Single(i => i.Text == f.Spec);
        // Sets both the box text and the hidden hdnSpecid to the chosen pair before the box's
        // postback.
        browser.PostBack("txtSpecification", form => { form["txtSpecification"] = text; form["hdnSpecid"] = value; });
    }

    public static Browser OpenGrade(Fixture f)
    {
        var browser = Browser.SignedIn();
        ChooseSpecification(browser, f);
        browser.PostBack("ddlGrade", form => form["ddlGrade"] = f.Grade);
        return browser;
    }
}
