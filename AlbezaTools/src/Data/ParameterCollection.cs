/*
 * Keeps parameters in the order they were added, remembers the last identity parameter added, and
 * acts as its own enumerator, so foreach walks the list through one shared index.
 */
using System.Collections;


namespace Albeza.Tools.Data
{
	/// <summary>
	/// Summary description for ParameterCollection.
	/// </summary>
	public class ParameterCollection : IEnumerable, IEnumerator
	{
		/// <summary>
		/// Add replaces this with each identity parameter it receives, so a second identity takes
		/// the place of the first; adding non-identity parameters leaves it as it is.
		/// </summary>
		Parameter _identity;
		ArrayList _parameters = new ArrayList();
		/// <summary>
		/// Minus one means before the first item; nested loops over the same collection share this
		/// one position.
		/// </summary>
		int _currentIndex = -1;
		
		public ParameterCollection()
		{}
		
		public Parameter Add(string name, object value, bool isIdentity)
		{
			Parameter parameter = new Parameter(name, value,isIdentity);
			parameter.Parent = this;
			Add (parameter);
			return parameter;
		}
		
		public Parameter Add(string name, object value)
		{
			Parameter parameter = new Parameter(name, value);
			parameter.Parent = this;
			Add (parameter);
			return parameter;
		}
		
		public Parameter Add(Parameter parameter)
		{
			_parameters.Add (parameter);
			if (parameter.IsIdentity) _identity = parameter;
			return parameter;
		}
		
		public int Count
		{
			get{	return _parameters.Count ;}	
		}
		
		// for IEnumerable
		public IEnumerator	GetEnumerator ()
		{
			// The collection is its own enumerator, so the position lives in _currentIndex and
			// starts over for each enumeration.
			Reset();
			return this;
		}
		
		// for IEnumerator
		public object Current
		{
			get{	return _parameters[_currentIndex];}	
		}
		/// <summary>
		/// With two items, successive calls move the index to 0, 1 and then 2, and the third call
		/// returns false.
		/// </summary>
		public bool MoveNext()
		{
			_currentIndex++;
			if (_currentIndex > _parameters.Count-1 )
				return false;
			return true;
		}
		
		public void Reset()
		{
			_currentIndex = -1;
		}
		
		public Parameter Identity
		{
			get{	return _identity;}
			set {	_identity = value;}
		}
		
	}
}
