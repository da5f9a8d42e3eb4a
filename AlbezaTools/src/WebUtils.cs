/*
 * Static helpers that find one control by ID inside a RepeaterItem with FindControl and cast it to
 * a built-in Web Forms type or to one of the e-prefixed control types. Overloads with extra
 * arguments first call the matching lookup overload, then set properties on the control they get
 * back and return it, so callers can keep working on that same instance. Casting null gives null,
 * so the lookup-only overloads return null for an unknown ID instead of throwing.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Albeza.Tools
{
	/// <summary>
	/// Finds controls by ID inside one Repeater row. Cast errors surface here as
	/// InvalidCastException.
	/// </summary>
	public class WebUtils
	{
		public static HyperLink BindHyperLink(RepeaterItem item, string controlName){
			// FindControl returns null for an unknown ID. Overloads that set properties then throw
			// NullReferenceException.
			return (HyperLink) item.FindControl(controlName);
		}
		
		public static HyperLink BindHyperLink(RepeaterItem item, string controlName, string text, string navigateUrl){
			HyperLink hyperlink = BindHyperLink(item, controlName);
			// Both properties are overwritten on every call, so an empty text or URL replaces
			// whatever the row's template had set.
			hyperlink.Text = text;
			hyperlink.NavigateUrl = navigateUrl;
			return hyperlink;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eDateBox BindDate(RepeaterItem item, string controlName){
			return (Albeza.Tools.Web.UI.WebControls.eDateBox) item.FindControl(controlName);
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eRadioGroup BindRadioGroup(RepeaterItem item, string controlName){
			return (Albeza.Tools.Web.UI.WebControls.eRadioGroup) item.FindControl(controlName);
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eTextBox BindTextBox(RepeaterItem item, string controlName){
			return (Albeza.Tools.Web.UI.WebControls.eTextBox) item.FindControl(controlName);
		}
		
		public static Literal BindLiteral(RepeaterItem item, string controlName){
			return (Literal)item.FindControl(controlName);
		}
		
		public static Literal BindLiteral(RepeaterItem item, string controlName, string text){
			Literal literal = BindLiteral(item, controlName);
			literal.Text = text;
			return literal;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eCheckBox BindCheckBox(RepeaterItem item, string controlName){
			return (Albeza.Tools.Web.UI.WebControls.eCheckBox) item.FindControl(controlName);
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eCheckBox BindCheckBox(RepeaterItem item, string controlName, bool isChecked){
			Albeza.Tools.Web.UI.WebControls.eCheckBox checkBox = BindCheckBox(item, controlName);
			// Each RepeaterItem holds its own copy of the template's controls, so this sets the
			// check box for this row only.
			checkBox.Checked = isChecked;
			return checkBox;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eDropDownList BindDropDownList(RepeaterItem item, string controlName){
			return (Albeza.Tools.Web.UI.WebControls.eDropDownList) item.FindControl(controlName);
		}
		
		/// <summary>
		/// Only sets the data source and field names. The caller must still call DataBind.
		/// </summary>
		public static Albeza.Tools.Web.UI.WebControls.eDropDownList BindDropDownList(RepeaterItem item, string controlName, object dataSource, string valueField, string textField){
			Albeza.Tools.Web.UI.WebControls.eDropDownList dropdown = BindDropDownList(item, controlName);
			// The parameters come as value field then text field, but the assignment order here
			// does not matter, because nothing is read until the caller binds.
			dropdown.DataSource = dataSource;
			dropdown.DataTextField = textField;
			dropdown.DataValueField = valueField;
			return dropdown;
		}
		
	}
}
