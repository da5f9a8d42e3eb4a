/*
 * Extends the text box so that, when IsEditable is false, it writes the HTML-encoded text in place
 * of an input element; the flag itself is not kept in view state.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Albeza.Tools.Web.UI.WebControls
{
	/// <summary>
	/// Summary description for eTextBox.
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:eTextBox runat=server></{0}:eTextBox>")]
	public class eTextBox : TextBox, IEditable
	{
		bool _isEditable = true;

		[Category("Appearance"),
		DefaultValue(""),
		Bindable(true)]
		public bool IsEditable
		{
			get { return _isEditable;}
			set { _isEditable = value;}
		}

		protected override void Render(HtmlTextWriter output)
		{
			if (_isEditable)
				base.Render(output);
			else
				output.Write (HttpUtility.HtmlEncode(Text));
		}
	}
}
