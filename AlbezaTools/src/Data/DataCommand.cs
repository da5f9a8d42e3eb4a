/*
 * Pairs a table name with a set of named parameters; both start empty and either can be replaced
 * through its setter.
 */
namespace Albeza.Tools.Data
{
	/// <summary>
	/// Summary description for DataCommand.
	/// </summary>
	public class DataCommand
	{
		string _tableName = "";
		ParameterCollection _parameters = new ParameterCollection();
		
		public DataCommand()
		{}
		public DataCommand(string tableName)
		{
			_tableName = tableName;
		}
		public ParameterCollection Parameters
		{
			get{	return _parameters;}
			set {	_parameters = value;}
		}
		
		public string TableName
		{
			get{	return _tableName;}
			set {	_tableName = value;}
		}
		
	}
}
