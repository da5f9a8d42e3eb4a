/*
 * Holds one named value, a flag marking it as the identity, and a link back to the collection that
 * owns it.
 */
namespace Albeza.Tools.Data
{
	/// <summary>
	/// Summary description for Parameter.
	/// </summary>
	public class Parameter
	{
		object _value;
		/// <summary>
		/// The name-and-value Add overloads of ParameterCollection set this; a Parameter passed
		/// straight to Add(Parameter) keeps whatever Parent it already had.
		/// </summary>
		ParameterCollection _parameterCollection;
		bool _isIdentity = false;
		string _name = "";
		
		public Parameter()
		{}
		
		public Parameter(string name, object  value,bool isIdentity)
		{
			_name = name;
			_value = value;
			_isIdentity = isIdentity;
		}
		
		public Parameter(string name, object  value)
		{
			_name = name;
			_value = value;
		}
		public ParameterCollection Parent
		{
			get{	return _parameterCollection;}
			set {	_parameterCollection = value;}
		}
		
		public string Name
		{
			get{	return _name;}
			set {	_name = value;}
		}
		
		public object Value
		{
			get{	return _value;}
			set {	_value = value;}
		}
		
		public bool IsIdentity
		{
			get{	return _isIdentity;}
			set {	_isIdentity = value;}
		}
		
		
	}
}
