/*
 * Extends the text box into a date field. When editable, it renders the box with a fixed width and
 * a 10-character limit, followed by a calendar-picker link and a dd/mm/yyyy hint; when read-only,
 * it writes the encoded text. A server-only custom validator added in OnLoad marks the page
 * invalid when the text is not a date, and its error message and the picker's default date travel
 * in view state.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Albeza.Tools.Web.UI.WebControls
{
	/// <summary>
	/// Summary description for eDateBox.
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:eDateBox runat=server></{0}:eDateBox>")]
	public class eDateBox : TextBox, IEditable
	{
		bool _isEditable = true;
		CustomValidator valDate = new CustomValidator();
		public string ErrorMessage=""; // don't make it private : used in page
		/// <summary>
		/// This is set when the control is created, so without a value from view state or the page
		/// it is the request time; it goes to the picker as dd/MM/yyyy.
		/// </summary>
		public DateTime DefaultDate = DateTime.Now;

		protected override void OnLoad(EventArgs e)
		{
			valDate.EnableClientScript = false;
			valDate.ErrorMessage = ErrorMessage;
			// Display None keeps the validator from drawing its message inline, so the message
			// shows only where the page gathers validator messages.
			valDate.Display = ValidatorDisplay.None;
			valDate.ServerValidate += new ServerValidateEventHandler(valDate_ServerValidate);
			Controls.Add (valDate);
			base.OnLoad (e);
		}

		protected override void LoadViewState (object savedState)
		{
			base.LoadViewState (savedState);
			ErrorMessage = (string) ViewState["ErrorMessage"];
			DefaultDate = (DateTime) ViewState["DefaultDate"];
		}
		
		protected override object SaveViewState ()
		{
			ViewState.Add ("ErrorMessage", ErrorMessage);
			ViewState.Add ("DefaultDate", DefaultDate);
			return base.SaveViewState();
		}

		[Category("Appearance"),
		DefaultValue(""),
		Bindable(true)]
		public bool IsEditable
		{
			get { return _isEditable;}
			set { _isEditable = value;}
		}
		#region Render
		protected override void Render(HtmlTextWriter output)
		{
			MaxLength = 10;
			Style.Add ("width","80px");
			if (_isEditable)
			{
				base.Render(output);
				output.Write ("&nbsp;");
				HtmlAnchor anchor = new HtmlAnchor ();
				HtmlImage img = new HtmlImage ();
				anchor.Controls.Add (img);
				anchor.HRef = "JavaScript:show_calendar2('forms[0]." + ClientID + "', document.forms[0]." + ClientID + ".value, '" + DefaultDate.ToString ("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "','dd/mm/yyyy' )";
				img.Border = 0;
				img.Src = "images/Date_picker.gif";
				img.Alt = "Date Picker - click to select date";
				anchor.RenderControl (output);
				output.Write ("&nbsp;" + "dd/mm/yyyy");
			}
			else
				output.Write (HttpUtility.HtmlEncode(Text));
		}
		#endregion

		private void valDate_ServerValidate(object source, ServerValidateEventArgs args)
		{
			if (!Utils.IsDate(Text))
				args.IsValid = false;
		}

	}
}
