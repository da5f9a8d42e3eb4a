/*
 * Extends the drop-down list so that, when not editable, it writes only the HTML-encoded text of
 * the selected item, and it keeps that flag in view state. SetValue, GetValue and GetText catch
 * their own errors instead of throwing.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Albeza.Tools.Web.UI.WebControls
{
	/// <summary>
	/// Summary description for eDropDownList.
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:eDropDownList runat=server></{0}:eDropDownList>")]
	public class eDropDownList : DropDownList, IEditable
	{
		#region private variables
		bool _isEditable = true;
		#endregion
		#region public properties
		[Category("Appearance"),
		DefaultValue(""),
		Bindable(true)]
		public bool IsEditable
		{
			get { return _isEditable;}
			set { _isEditable = value;}
		}
		#endregion

		#region overridden functions
		protected override void LoadViewState (object savedState)
		{
			base.LoadViewState (savedState);
			_isEditable = (bool) ViewState["IsEditable"];
		}

		protected override void Render(HtmlTextWriter output)
		{
			if (_isEditable)
				base.Render(output);
			else
			{
				try
				{
					output.Write (Page.Server.HtmlEncode(SelectedItem.Text));
				}
				catch{}
			}
			
		}
		protected override object SaveViewState ()
		{
			ViewState.Add ("IsEditable", _isEditable);
			return base.SaveViewState();
		}
		#endregion

		public void SetValue(string value)
		{
			try
			{
				ListItem li = Items.FindByValue (value);
				// FindByValue gives null for an unknown value, and this runs before that null is
				// used, so an unknown value clears the selection and the caught exception stops
				// there.
				ClearSelection();
				li.Selected = true;
			}
			catch{}
		}

		public string GetValue()
		{
			// Callers get this empty string when the lookup of the selected item throws.
			string val="";
			try
			{
				val = SelectedItem.Value;
			}
			catch{}
			return val;
		}

		public string GetText()
		{
			string val="";
			try
			{
				val= SelectedItem.Text;
			}
			catch{}
			return val;
		}
	}
}
