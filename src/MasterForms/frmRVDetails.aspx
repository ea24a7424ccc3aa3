<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmRVDetails.aspx.cs" Inherits="MasterForms_frmRVDetails" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Grade Master</title>
    <style type="text/css">
        body { font-family: Arial, sans-serif; font-size: 13px; }
        .popup { position: fixed; top: 60px; left: 50%; margin-left: -330px; width: 640px; padding: 10px;
                 background: #fff; border: 2px solid #557; z-index: 50; max-height: 85%; overflow: auto; }
        table.grid { border-collapse: collapse; margin: 4px 0; }
        table.grid td, table.grid th { border: 1px solid #aaa; padding: 2px 6px; }
        fieldset { margin: 6px 0; }
    </style>
    <script type="text/javascript">
        function showPanel(id) { document.getElementById(id).style.display = ''; return false; }
        function hidePanel(id) { document.getElementById(id).style.display = 'none'; return false; }
        // The specification chosen in the autocomplete list: keep its id and post the choice back.
        function SpecificationSelected(sender, e) {
            document.getElementById('<%= hdnSpecid.ClientID %>').value = e.get_value();
            __doPostBack('<%= txtSpecification.UniqueID %>', '');
        }
        // Header box of gridnewpara: check or clear every para.
        function CheckAllParas(header) {
            var boxes = document.getElementById('<%= gridnewpara.ClientID %>').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++)
                if (boxes[i].type == 'checkbox') boxes[i].checked = header.checked;
        }
        // A para's box: the header box is checked while every para is.
        function ChildClick(child, headerId) {
            var boxes = document.getElementById('<%= gridnewpara.ClientID %>').getElementsByTagName('input');
            var all = true;
            for (var i = 0; i < boxes.length; i++)
                if (boxes[i].type == 'checkbox' && boxes[i].id != headerId && !boxes[i].checked) all = false;
            document.getElementById(headerId).checked = all;
        }
    </script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<h2>Grade Master</h2>

<asp:UpdatePanel ID="upGradeMaster" runat="server" UpdateMode="Conditional">
<ContentTemplate>
    <fieldset>
        <legend>Specification and grade</legend>
        Specification
        <asp:TextBox ID="txtSpecification" runat="server" Width="260px" AutoPostBack="true"
            OnTextChanged="txtSpecification_TextChanged" placeholder="Type Alphabet to Get Specification List" />
        <ajaxToolkit:AutoCompleteExtender ID="aceSpecification" runat="server" TargetControlID="txtSpecification"
            ServicePath="~/SpecificationService.asmx" ServiceMethod="GetSpecificationList" MinimumPrefixLength="1"
            CompletionSetCount="20" OnClientItemSelected="SpecificationSelected" />
        <asp:HiddenField ID="hdnSpecid" runat="server" />
        Grade
        <asp:DropDownList ID="ddlGrade" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGrade_SelectedIndexChanged" />
        <asp:Button ID="btnAddGrade" runat="server" Text="Add Grade" UseSubmitBehavior="false"
            OnClientClick="return showPanel('pnlNewGrade');" />
        <br />
        Grade Description
        <asp:TextBox ID="txteditGradeDesc" runat="server" Width="300px" />
        <asp:Button ID="btnUpdateGradeCat" runat="server" Text="Update Grade" OnClick="btnUpdateGradeCat_Click" />
    </fieldset>

    <fieldset>
        <legend>Test categories</legend>
        <asp:GridView ID="grdCat" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="TestCatID"
            OnRowCreated="grdCat_RowCreated" OnRowCommand="grdCat_RowCommand" OnPreRender="grdCat_PreRender">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkdefault" runat="server" Checked='<%# Convert.ToBoolean(Eval("SetDefault")) %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Test Category">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkTestCategory" runat="server" CommandName="TestCategory" Text='<%# Eval("TestCatNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnAddCategory" runat="server" Text="Add Test Category" UseSubmitBehavior="false"
            OnClientClick="return showPanel('pnlNewTestCategory');" />
        <asp:Button ID="btnAddTestType" runat="server" Text="Add Test Type" UseSubmitBehavior="false"
            OnClientClick="return showPanel('pnlNewTestType');" />
    </fieldset>

    <fieldset>
        <legend>Test types</legend>
        <asp:GridView ID="gridTesstType" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="TestTypeID,TestCatID"
            OnRowCreated="gridTesstType_RowCreated" OnRowDataBound="gridTesstType_RowDataBound"
            OnRowCommand="gridTesstType_RowCommand" OnPageIndexChanging="gridTesstType_PageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chksetdefault" runat="server" Checked='<%# Convert.ToBoolean(Eval("SetDefault")) %>'
                            OnCheckedChanged="chkedittesttype_CheckedChanged" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Test Category">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbltestcategory" runat="server" Enabled="false" Text='<%# Eval("TestCatNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TestTypeDescription" HeaderText="Description" />
                <asp:TemplateField HeaderText="Test Type">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbltestType" runat="server" CommandName='<%# Eval("TestTypeNm") %>' Text='<%# Eval("TestTypeNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="GridEditSelectedTestType" runat="server" CssClass="grid" AutoGenerateColumns="false"
            OnPreRender="GridEditSelectedTestType_PreRender" OnRowDataBound="GridEditSelectedTestType_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TestCatNm" HeaderText="Test Category" />
                <asp:BoundField DataField="TestTypeNm" HeaderText="Test Type of the grade" />
            </Columns>
        </asp:GridView>
    </fieldset>

    <fieldset>
        <legend>Paras <asp:Label ID="lblTestTypeTitle" runat="server" /></legend>
        <asp:GridView ID="gridPara" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="ParaID,TestTypeID"
            OnRowEditing="gridPara_RowEditing" OnRowUpdating="gridPara_RowUpdating" OnRowCancelingEdit="gridPara_RowCancelingEdit"
            OnRowDeleting="gridPara_RowDeleting" OnRowDataBound="gridPara_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="No.">
                    <ItemTemplate><%# Container.DataItemIndex + 1 %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ParaNm" HeaderText="Para" ReadOnly="true" />
                <asp:TemplateField HeaderText="Min Value">
                    <ItemTemplate>
                        <asp:TextBox ID="txtminval" runat="server" Width="80px" Text='<%# Eval("MinValue") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max Value">
                    <ItemTemplate>
                        <asp:TextBox ID="txtmaxval" runat="server" Width="80px" Text='<%# Eval("MaxValue") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Default">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkdefault" runat="server" Checked='<%# Eval("SetDefault").ToString() == "True" %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" />
                <asp:CommandField ShowDeleteButton="true" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:HiddenField ID="hdnParaDataType" runat="server" Value='<%# Eval("ParaDataType") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="BtnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    </fieldset>
</ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="updatepanelShowPara" runat="server" UpdateMode="Conditional">
<ContentTemplate>
    <fieldset>
        <legend>Paras to add</legend>
        <asp:Label ID="lblMsg" runat="server" Text="No more paras for this test type." />
        <asp:GridView ID="gridnewpara" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="ParaID"
            OnRowCreated="gridnewpara_RowCreated">
            <Columns>
                <asp:BoundField DataField="ParaNm" HeaderText="Para" />
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:CheckBox ID="ChkAll" runat="server" onclick="CheckAllParas(this);" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="Chk" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="ParaDataType" HeaderText="Data Type" />
                <asp:BoundField DataField="ParaID" HeaderText="Para ID" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="tbnAddPara" runat="server" Text="Add Para" OnClick="tbnAddPara_Click" />
    </fieldset>
</ContentTemplate>
</asp:UpdatePanel>

<asp:Panel ID="pnlNewGrade" runat="server" CssClass="popup" ClientIDMode="Static" style="display: none">
<asp:UpdatePanel ID="upGradeInfo" runat="server" UpdateMode="Conditional">
<ContentTemplate>
    <h3>New Grade</h3>
    Specification <asp:TextBox ID="txtlblSpecification" runat="server" ReadOnly="true" Width="260px" /><br />
    Grade Code <asp:TextBox ID="txtGradeCode" runat="server" /><br />
    Grade Description <asp:TextBox ID="txtGradeDesc" runat="server" Width="300px" />
    <table><tr><td valign="top">
        <asp:GridView ID="gridGradeCategory" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="TestCatID"
            OnRowDataBound="gridGradeCategory_RowDataBound" OnRowCommand="gridGradeCategory_RowCommand">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chksetdefault" runat="server" OnCheckedChanged="chkcategory_CheckedChanged" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Test Category">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkGradeCategory" runat="server" CommandName="TestCategory" Text='<%# Eval("TestCatNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </td><td valign="top">
        <asp:GridView ID="gridGradeTesstType" runat="server" CssClass="grid" AutoGenerateColumns="false" DataKeyNames="TestTypeID,TestCatID"
            OnRowDataBound="gridGradeTesstType_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" OnCheckedChanged="chktesttype_CheckedChanged" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Test Category">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbltestcategory" runat="server" Enabled="false" Text='<%# Eval("TestCatNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TestTypeDescription" HeaderText="Description" />
                <asp:TemplateField HeaderText="Test Type">
                    <ItemTemplate>
                        <asp:LinkButton ID="lbltestType" runat="server" Enabled="false" Text='<%# Eval("TestTypeNm") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="tbnaddTestType" runat="server" Text="Add Checked Test Types" OnClick="tbnaddTestType_Click" />
    </td></tr></table>
    <asp:GridView ID="gridSelectedTestTypes" runat="server" CssClass="grid" AutoGenerateColumns="false"
        OnPreRender="gridSelectedTestTypes_PreRender" OnRowDataBound="gridSelectedTestTypes_RowDataBound">
        <Columns>
            <asp:BoundField DataField="TestCatNm" HeaderText="Test Category" />
            <asp:BoundField DataField="TestTypeNm" HeaderText="Selected Test Type" />
        </Columns>
    </asp:GridView>
    <asp:Button ID="btnSaveGrade" runat="server" Text="Save" OnClick="btnSaveGrade_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" UseSubmitBehavior="false" OnClientClick="return hidePanel('pnlNewGrade');" />
</ContentTemplate>
<Triggers>
    <asp:PostBackTrigger ControlID="btnSaveGrade" />
</Triggers>
</asp:UpdatePanel>
</asp:Panel>

<asp:Panel ID="pnlNewTestCategory" runat="server" CssClass="popup" ClientIDMode="Static" style="display: none">
    <h3>New Test Category</h3>
    Test Category <asp:TextBox ID="txtTestCatNm" runat="server" /><br />
    Description <asp:TextBox ID="txtTestCatDesc" runat="server" Width="300px" /><br />
    <asp:RadioButton ID="rdbtnSingle" runat="server" GroupName="Quantity" Text="Single" Checked="true" />
    <asp:RadioButton ID="rdbtnMultiple" runat="server" GroupName="Quantity" Text="Multiple" /><br />
    <asp:Button ID="btnSaveTestCategory" runat="server" Text="Save" OnClick="btnSaveTestCategory_Click" />
    <asp:Button ID="btnCancelCategory" runat="server" Text="Cancel" UseSubmitBehavior="false" OnClientClick="return hidePanel('pnlNewTestCategory');" />
</asp:Panel>

<asp:Panel ID="pnlNewTestType" runat="server" CssClass="popup" ClientIDMode="Static" style="display: none">
    <h3>New Test Type</h3>
    <asp:Label ID="lblcTestCategory" runat="server" Text="Test Category" />
    <asp:UpdatePanel ID="upNewTestTypeCategory" runat="server" UpdateMode="Always" RenderMode="Inline">
        <ContentTemplate><asp:TextBox ID="txtlbltestcat" runat="server" ReadOnly="true" /></ContentTemplate>
    </asp:UpdatePanel><br />
    Test Type <asp:TextBox ID="txtTestType" runat="server" /><br />
    Description <asp:TextBox ID="txtDescription" runat="server" Width="300px" /><br />
    Observation
    <asp:RadioButton ID="rdbtnYes" runat="server" GroupName="Observation" Text="Yes" />
    <asp:RadioButton ID="rdbtnNo" runat="server" GroupName="Observation" Text="No" Checked="true" /><br />
    <asp:Button ID="btnSaveTestType" runat="server" Text="Save" OnClick="btnSaveTestType_Click" />
    <input type="button" value="Cancel" onclick="hidePanel('pnlNewTestType');" />
</asp:Panel>
</form>
</body>
</html>
