<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Albeza.Tools" %>
<%@ Import Namespace="Albeza.Tools.Web.UI.WebControls" %>
<script runat="server">
	// A short page over AlbezaTools: the controls of each Repeater row are found and filled
	// through WebUtils; "?mode=view" renders them read-only.
	bool IsEditable
	{
		get { return Request.QueryString["mode"] != "view"; }
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		User.Text = Server.HtmlEncode(Context.User.Identity.Name);
		Greeting.Text = Server.HtmlEncode(Utils.GetAppConfig("Example.Greeting"));
		Mode.NavigateUrl = IsEditable ? "Default.aspx?mode=view" : "Default.aspx";
		Mode.Text = IsEditable ? "Read-only view" : "Edit view";
		if (!IsPostBack)
		{
			DataTable rows = new DataTable();
			rows.Columns.Add("Name");
			rows.Columns.Add("Date");
			rows.Columns.Add("Active", typeof(bool));
			rows.Columns.Add("Color");
			rows.Columns.Add("Size");
			rows.Rows.Add("Bolt", "03/04/2024", true, "R", "S");
			rows.Rows.Add("Nut", "15/11/2023", false, "B", "L");
			Rows.DataSource = rows;
			Rows.DataBind();
		}
	}

	protected void Rows_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		DataRowView row = (DataRowView) e.Item.DataItem;
		DataTable colors = new DataTable();
		colors.Columns.Add("Value");
		colors.Columns.Add("Text");
		colors.Rows.Add("R", "Red");
		colors.Rows.Add("G", "Green");
		colors.Rows.Add("B", "Blue");

		WebUtils.BindTextBox(e.Item, "Name").Text = (string) row["Name"];
		WebUtils.BindDate(e.Item, "Date").Text = (string) row["Date"];
		WebUtils.BindCheckBox(e.Item, "Active", (bool) row["Active"]);
		eDropDownList color = WebUtils.BindDropDownList(e.Item, "Color", colors, "Value", "Text");
		color.DataBind();
		Utils.DropDownSelectValue(color, (string) row["Color"]);
		WebUtils.BindRadioGroup(e.Item, "SizeS").Checked = (string) row["Size"] == "S";
		WebUtils.BindRadioGroup(e.Item, "SizeL").Checked = (string) row["Size"] == "L";
		foreach (string id in new string[] {"Name", "Date", "Active", "Color", "SizeS", "SizeL"})
		{
			((Albeza.Tools.Web.UI.IEditable) e.Item.FindControl(id)).IsEditable = IsEditable;
		}
	}

	protected void Submit_Click(object sender, EventArgs e)
	{
		string result = "Page valid: " + IsValid + "<br/>";
		foreach (RepeaterItem item in Rows.Items)
		{
			eDropDownList color = WebUtils.BindDropDownList(item, "Color");
			result += Server.HtmlEncode(WebUtils.BindTextBox(item, "Name").Text + "; " + WebUtils.BindDate(item, "Date").Text
				+ "; active " + WebUtils.BindCheckBox(item, "Active").Checked + "; " + color.GetValue() + " " + color.GetText()
				+ "; size " + (WebUtils.BindRadioGroup(item, "SizeS").Checked ? "S" : "") + (WebUtils.BindRadioGroup(item, "SizeL").Checked ? "L" : "")) + "<br/>";
		}
		Result.Text = result;
	}
</script>
<html>
<head>
	<title>AlbezaTools example</title>
	<script type="text/javascript">
		// The date picker that eDateBox links to: asks for the date and writes it into the
		// field named by its path under document, such as "forms[0].Rows_ctl00_Date".
		function show_calendar2(field, value, defaultDate, format)
		{
			var answer = prompt("Date (" + format + "):", value != "" ? value : defaultDate);
			if (answer == null)
				return;
			var target = document;
			var names = field.replace(/\[(\d+)\]/g, ".$1").split(".");
			for (var i = 0; i < names.length; i++)
				target = target[names[i]];
			target.value = answer;
		}
	</script>
</head>
<body>
	<form runat="server">
		<p>Signed in as <asp:Literal id="User" runat="server" />. <asp:Literal id="Greeting" runat="server" />.
			<asp:HyperLink id="Mode" runat="server" /></p>
		<asp:ValidationSummary id="Summary" runat="server" />
		<asp:Repeater id="Rows" runat="server" OnItemDataBound="Rows_ItemDataBound">
			<ItemTemplate>
				<div>
					<e:eTextBox id="Name" runat="server" />
					<e:eDateBox id="Date" runat="server" ErrorMessage="The date must read dd/mm/yyyy." />
					<e:eCheckBox id="Active" runat="server" Text="Active" SelectedImage="yes.gif" UnSelectedImage="no.gif" />
					<e:eDropDownList id="Color" runat="server" />
					<asp:PlaceHolder runat="server">
						<e:eRadioGroup id="SizeS" runat="server" GroupName="Size" Value="S" SelectedImage="yes.gif" UnSelectedImage="no.gif" />S
						<e:eRadioGroup id="SizeL" runat="server" GroupName="Size" Value="L" SelectedImage="yes.gif" UnSelectedImage="no.gif" />L
					</asp:PlaceHolder>
				</div>
			</ItemTemplate>
		</asp:Repeater>
		<asp:Button id="Submit" runat="server" Text="Submit" OnClick="Submit_Click" />
		<p><asp:Literal id="Result" runat="server" /></p>
	</form>
</body>
</html>
