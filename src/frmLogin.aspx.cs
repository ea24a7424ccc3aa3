// Stand-in for the application's sign-in: it sets the session values the pages check, Session["UserId"]
// (a number) and Session["UserRole"], and checks no password.
using System;

public partial class frmLogin : System.Web.UI.Page
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        int userId;
        if (!int.TryParse(txtUserId.Text.Trim(), out userId))
        {
            lblMessage.Text = "User Id must be a number.";
            return;
        }
        Session["UserId"] = userId;
        Session["UserRole"] = txtRole.Text.Trim();
        Response.Redirect("~/MasterForms/frmRVDetails.aspx");
    }
}
