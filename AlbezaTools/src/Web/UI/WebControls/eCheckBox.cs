/*
 * Extends the check box so that, when not editable, it renders an image for the checked or
 * unchecked state in place of the input. The image paths, value, editable flag and checked state
 * are kept in view state: SaveViewState adds them before the base state is saved, LoadViewState
 * reads them back on postback, and OnLoad re-applies the saved checked state for a read-only box,
 * since no input was rendered to post one.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Albeza.Tools.Web.UI.WebControls
{
	/// <summary>
	/// Summary description for eCheckBox.
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:eCheckBox runat=server></{0}:eCheckBox>")]
	public class eCheckBox : CheckBox , IEditable
	{
		#region overidden functions

		protected override void OnLoad(EventArgs e)
		{
			if (Page.IsPostBack && !IsEditable)
			{
				try
				{
					// Restores the checked state saved as Checked2; if it is missing, the cast
					// fails and the current value stays.
					Checked = (bool) ViewState["Checked2"];
				}
				catch{}
			}
			base.OnLoad (e);
		}

		protected override void LoadViewState (object savedState)
		{
			base.LoadViewState (savedState);
			_selectedImage = (string) ViewState["SelectedImage"];
			_unSelectedImage = (string) ViewState["UnSelectedImage"];
			// The flag is stored inverted as IsNotEditable, so this negation turns it back.
			_isEditable = !Utils.ToBoolean(ViewState["IsNotEditable"]);
			_value = (string) ViewState["Value"];

			if (!IsEditable)
				Checked = (bool) ViewState["Checked2"];

		}

		protected override void Render (HtmlTextWriter writer)
		{
			if (!_isEditable)
			{
				HtmlImage img = new HtmlImage();
				img.Border = 0;
				img.Src = Checked ? _selectedImage : _unSelectedImage;
				img.RenderControl (writer);
			}
			else
				base.Render (writer);
		}

		protected override object SaveViewState ()
		{
			ViewState.Add ("SelectedImage", _selectedImage);
			ViewState.Add ("UnSelectedImage", _unSelectedImage);
			ViewState.Add ("Checked2", Checked);
			ViewState.Add ("IsNotEditable", !_isEditable);
			ViewState.Add ("Value", _value);
			return base.SaveViewState();
		}

		#endregion
		#region public properties

		public string SelectedImage
		{
			get {	return _selectedImage;}
			set {	_selectedImage = value;}
		}

		public string UnSelectedImage
		{
			get {	return _unSelectedImage;}
			set {	_unSelectedImage = value;}
		}

		public string Value
		{
			get {	return _value;}
			set {	_value = value;}
		}




		public bool IsEditable
		{
			get {	return _isEditable;}
			set {	_isEditable = value;}
		}

		#endregion
		#region private variables
		bool _isEditable = true;
		string _value="";
		string _selectedImage="", _unSelectedImage="";
		#endregion
	}
}
