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
			HyperLink hyperlinkSanta = (HyperLink) item.FindControl(controlName);
			return hyperlinkSanta;
		}
		
		public static HyperLink BindHyperLink(RepeaterItem item, string controlName, string text, string navigateUrl){
			HyperLink hyperlink = BindHyperLink(item, controlName);
			hyperlink.Text = text;
			hyperlink.NavigateUrl = navigateUrl;
			return hyperlink;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eDateBox BindDate(RepeaterItem item, string controlName){
			Albeza.Tools.Web.UI.WebControls.eDateBox textBoxSanta = (Albeza.Tools.Web.UI.WebControls.eDateBox) item.FindControl(controlName);
			return textBoxSanta;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eRadioGroup BindRadioGroup(RepeaterItem item, string controlName){
			Albeza.Tools.Web.UI.WebControls.eRadioGroup radioGroupSanta = (Albeza.Tools.Web.UI.WebControls.eRadioGroup) item.FindControl(controlName);
			return radioGroupSanta;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eTextBox BindTextBox(RepeaterItem item, string controlName){
			Albeza.Tools.Web.UI.WebControls.eTextBox textBoxSanta = (Albeza.Tools.Web.UI.WebControls.eTextBox) item.FindControl(controlName);
			return textBoxSanta;
		}
		
		public static Literal BindLiteral(RepeaterItem item, string controlName){
			Literal literalSanta = (Literal)item.FindControl(controlName);
			return literalSanta;
		}
		
		public static Literal BindLiteral(RepeaterItem item, string controlName, string text){
			Literal litteral = BindLiteral(item, controlName);
			litteral.Text = text;
			return litteral;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eCheckBox BindCheckBox(RepeaterItem item, string controlName){
			Albeza.Tools.Web.UI.WebControls.eCheckBox checkBoxSanta = (Albeza.Tools.Web.UI.WebControls.eCheckBox) item.FindControl(controlName);
			return checkBoxSanta;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eCheckBox BindCheckBox(RepeaterItem item, string controlName, bool isChecked){
			Albeza.Tools.Web.UI.WebControls.eCheckBox checkBoxsanta = BindCheckBox(item, controlName);
			checkBoxsanta.Checked = isChecked;
			return checkBoxsanta;
		}
		
		public static Albeza.Tools.Web.UI.WebControls.eDropDownList BindDropDownList(RepeaterItem item, string controlName){
			Albeza.Tools.Web.UI.WebControls.eDropDownList dropdownSanta = (Albeza.Tools.Web.UI.WebControls.eDropDownList) item.FindControl(controlName);
			return dropdownSanta;
		}
		
		/// <summary>
		/// Only sets the data source and field names. The caller must still call DataBind.
		/// </summary>
		public static Albeza.Tools.Web.UI.WebControls.eDropDownList BindDropDownList(RepeaterItem item, string controlName, object dataSource, string valueField, string textField){
			Albeza.Tools.Web.UI.WebControls.eDropDownList dropdown = BindDropDownList(item, controlName);
			dropdown.DataSource = dataSource;
			dropdown.DataTextField = textField;
			dropdown.DataValueField = valueField;
			return dropdown;
		}
		
	}
}
