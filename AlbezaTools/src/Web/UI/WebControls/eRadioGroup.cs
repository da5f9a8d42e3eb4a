/*
 * Writes a single radio input by hand so that its name attribute can be chosen freely, letting
 * separate controls form one group; when not editable it renders a checked or unchecked image
 * instead. The name is rebuilt in OnInit, OnLoad and LoadViewState from GroupName, prefixed with
 * the grandparent's client ID while IncludeParentName is true. On postback the checked state comes
 * from the form value posted under that name, falling back to the saved view state.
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
	/// Summary description for eRadioGroup.
	/// </summary>
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:eRadioGroup runat=server></{0}:eRadioGroup>")]
	public class eRadioGroup : WebControl, IEditable
	{
		public eRadioGroup()
		{}

		protected override void OnInit(EventArgs e)
		{
			// With IncludeParentName true, which is the default, a grandparent client ID of
			// grid_ctl02 and a GroupName of Size give the name grid_ctl02_Size, so buttons under
			// different grandparents form separate groups.
			_name = _includeParentName ? Parent.Parent.ClientID + "_" + GroupName : GroupName;
			base.OnInit (e);
		}

		protected override void OnLoad(EventArgs e)
		{
			_name = _includeParentName ? Parent.Parent.ClientID + "_" + GroupName : GroupName;
			base.OnLoad (e);
		}

		protected override void Render (HtmlTextWriter writer)
		{
			if (_isEditable)
			{
				string txt="";
				txt+="<input type=\"radio\"";
				txt+=" id=\"" + ClientID + "\"";
				txt+=" name=\"" + _name + "\"";
				txt+=" value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\"";
				if (_onClick!="")
					txt += " onclick=\"" + _onClick + "\""; 
				if (_checked)
					txt+=" checked";

				txt+=">";

				writer.Write(txt);
			}
			else
			{
				HtmlImage img = new HtmlImage();
				img.Border = 0;
				img.Src = _checked ? _selectedImage : _unSelectedImage;
				img.RenderControl (writer);
			}
			// The base control then writes its own tag and contents after the input or image.
			base.Render (writer);
		}

		protected override void LoadViewState (object savedState)
		{
			base.LoadViewState (savedState);
			_onClick = (string) ViewState["OnClick"];
			_selectedImage = (string) ViewState["SelectedImage"];
			_unSelectedImage = (string) ViewState["UnSelectedImage"];
			_groupName = (string) ViewState["GroupName"];
			_value = (string) ViewState["Value"];
			_includeParentName = (bool) ViewState["IncludeParentName"];
			_name = _includeParentName ? Parent.Parent.ClientID + "_" + GroupName : GroupName;
			try
			{
				// A browser posts only the value of the checked radio in a group, so this button
				// counts as checked when the posted value equals its own. If nothing was posted
				// under the name, Trim throws and the saved state is used instead.
				_checked = Page.Request.Form[_name].Trim() == Value;
			}
			catch
			{
				try
				{
					_checked = (bool) ViewState["Checked"];
				}
				catch
				{
					_checked = false;
				}
			}

		}

		protected override object SaveViewState ()
		{
			ViewState.Add ("OnClick", _onClick);
			ViewState.Add ("IncludeParentName", _includeParentName);
			ViewState.Add ("SelectedImage", _selectedImage);
			ViewState.Add ("UnSelectedImage", _unSelectedImage);
			ViewState.Add ("GroupName", _groupName);
			ViewState.Add ("Value", _value);
			ViewState.Add ("Checked", _checked);
			return base.SaveViewState();
		}

		#region public properties
		public string OnClick
		{
			get { return _onClick;}
			set { _onClick = value;}
		}

		public bool IncludeParentName
		{
			get {	return _includeParentName;}
			set {	_includeParentName = value;}
		}

		public bool Checked
		{
			get {	return _checked;}
			set {	_checked = value;}
		}
		public string GroupName
		{
			get {	return _groupName;}
			set {	_groupName = value;}
		}
		public string Value
		{
			get {	return _value;}
			set {	_value = value;}
		}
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
		public bool IsEditable
		{
			get {	return _isEditable;}
			set {	_isEditable = value;}
		}
		#endregion
		#region private variables

		bool _checked = false;
		bool _isEditable = true;
		bool _includeParentName = true;
		string _groupName="";
		string _value="";
		string _name="";
		string _selectedImage="", _unSelectedImage="";
		string _onClick = "";

		#endregion
	}
}
