using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;


namespace Albeza.Tools
{
	/// <summary>
	/// Summary description for DataAccess.
	/// </summary>
	public class DataAccess : IDisposable
	{
		/// <summary>
		/// Public and created empty, so every member shares this one connection; replacing it
		/// through Connection leaves the old one undisposed by this class.
		/// </summary>
		public SqlConnection _connection =new SqlConnection();
		private string _connectionString="";
		
		/// <summary>
		/// Leaves the connection string empty, so OpenConnection(string) must be called before any
		/// query.
		/// </summary>
		public DataAccess()
		{
		}
		
		/// <summary>
		/// Opens the connection immediately, so a bad connection string throws here rather than on
		/// first use.
		/// </summary>
		public DataAccess(string connectionString)
		{
			this._connectionString=connectionString;
			this.OpenConnection();
		}

		/// <summary>
		/// Алхам гүйлгээг эхлүүлэх 
		/// </summary>
		public SqlTransaction BeginTransaction(string transactionName)
		{
			return this._connection.BeginTransaction(transactionName);
		}
		/// <summary>
		/// SQL Serverтэй холбогдох
		/// </summary>
		public void OpenConnection(string connectionString)
		{
			this._connectionString=connectionString;
			this.OpenConnection();
			
		}
		/// <summary>
		/// <b>Connection </b>бол <code>public SqlConnection _connection</code> гэсэн хувьсагч юм
		/// </summary>
		public void OpenConnection()
		{
			// Locking on this serialises with the Execute and Command methods, which take the same
			// lock before opening.
			lock(this)
			{
				// Only a connection in a state other than Open is reassigned; a Broken or
				// Connecting state also reaches Open() here.
				if(_connection.State != System.Data.ConnectionState.Open)
				{
					_connection.ConnectionString = _connectionString;
					_connection.Open();
				}
			}
		}

		/// <summary>
		/// SQL Serverтэй холбогдсон байгаа connectioныг устгах
		/// </summary>
		public void Dispose()
		{
			lock(this)
			{
				// Close and Dispose swallow every exception, so Dispose never throws even if the
				// connection is already unusable.
				if(_connection.State != System.Data.ConnectionState.Closed)
				{
					try
					{
						_connection.Close();
					}
					catch {}
				}
				try
				{
					_connection.Dispose();
				}
				catch {}
			}
		}
		
		/// <summary>
		/// SQL Serverээс өгөгдөл авах, ганц командыг өгөгдлийн санд илгээж, хуснэгт хэлбэрээр үр дүнг буцаана.
		/// </summary>
		public DataTable Execute(string commandText)
		{
			return this.Execute(commandText, 0);
		}
		
		/// <summary>
		/// SQL Serverээс өгөгдөл авах, ганц командыг өгөгдлийн санд илгээж, хуснэгт хэлбэрээр үр дүнг буцаана.
		/// </summary>
		public DataTable Execute(string commandText, int tableIndex)
		{
			// The adapter opens nothing itself here; OpenConnection runs first inside the lock so
			// Fill finds the connection open.
			DataSet dataSet=new DataSet();
			SqlDataAdapter dataAdapter=null;
			DataTable returnTable=null;

			try
			{
				lock (this)
				{
					this.OpenConnection();
					dataAdapter=new SqlDataAdapter(commandText, _connection);
					dataAdapter.Fill(dataSet);
				}
				// A tableIndex beyond the returned result sets throws, and the error is wrapped
				// with the fixed message below.
				returnTable=dataSet.Tables[tableIndex];
			}
			catch(Exception exp)
			{
				throw (new Exception("Error dureing the procession of the execute.", exp));		
			}
			finally
			{
				// The DataSet is disposed but the returned table stays readable, since disposing a
				// DataSet does not clear its tables.
				if(dataSet!=null)
					dataSet.Dispose();
				if(dataAdapter!=null)
					dataAdapter.Dispose();
			}

			return returnTable;
		}
		
		/// <summary>
		/// SqlCommand объекттой команд бичиж үр дүнг авах
		/// </summary>
		/// <param name="Command">SqlCommand</param>
		public DataTable Execute(SqlCommand Command)
		{
			return this.Execute(Command, 0);
		}

		/// <summary>
		/// SqlCommand объекттой команд бичиж үр дүнг авах
		/// </summary>
		/// <param name="Command">SqlCommand</param>
		/// <param name="tableIndex">Тухайн объект дотор чиг хандалтын дагуу байрлалаа тогтоох замаар хүснэгтээ хандан авна</param>
		public DataTable Execute(SqlCommand Command, int tableIndex)
		{
			DataSet dataSet=new DataSet();
			DataTable returnTable=null;
			SqlDataAdapter dataAdapter=null;

			try
			{
				lock (this)
				{
					this.OpenConnection();
					// The caller's command is rebound to this connection, overwriting any
					// connection it carried.
					Command.Connection=_connection;
					dataAdapter=new SqlDataAdapter(Command);
					dataAdapter.Fill(dataSet);
				}
				returnTable=dataSet.Tables[tableIndex];
			}
			catch(Exception exp)
			{
				throw (exp);		
			}
			finally
			{
				if(dataSet!=null)
					dataSet.Dispose();
				if(dataAdapter!=null)
					dataAdapter.Dispose();
			}

			return returnTable;
		}
		
		/// <summary>
		/// SELECT QL-ийн үр дүнгээс сонгон авч өгөгдлийг буцаана
		/// </summary>
		/// <param name="command">SqlCommand</param>
		public DataRow ExecuteRow(SqlCommand command)
		{
			DataTable dataTable = this.Execute(command);
			// Throws when the query returns no rows, as Rows[0] has nothing to index.
			return dataTable.Rows[0];
		}
		
		/// <summary>
		/// SELECT QL-ийн команд xүлээн авч тухайн хүснэгтийн үр дүнгээс эхний бичлэгйг буцаана. 
		/// Мөн бусад командын үр дүнгээс сонгон авч өгөгдлийг буцаана.
		/// </summary>
		/// <param name="commandText">SQL Server сервэрт илгээгдэх command</param>
		public DataRow ExecuteRow(string commandText)
		{
			DataTable dataTable = this.Execute(commandText);
			return dataTable.Rows[0];
		}
		
		/// <summary>
		/// UPDATE, DELETE, INSERT командыг SqlCommand object-c авч өгөгдлийн санд ажиллуулна. 
		/// Энэ тохиолдолд Командын объект SELECT QL-ыг агуулж болоно. Хамагийн гол нь өгөгдлийн санд үйлчилж болно.
		/// </summary>
		/// <param name="Command">SqlCommand Object</param>
		public void ExecuteCommand(SqlCommand Command)
		{
			// The connection is assigned outside the lock, but the command only runs after
			// OpenConnection inside it.
			Command.Connection=_connection;
			try
			{
				lock(this)
				{
					this.OpenConnection();
					Command.ExecuteNonQuery();
				}
			}
			catch(Exception exp)
			{
				throw (new Exception(exp.Message, exp));
			}
		}
		
		/// <summary>
		/// UPDATE, DELETE, INSERT командыг xүлээн авч өгөгдлийн санд ажиллуулна.
		/// Энэ тохиолдолд Командын объект SELECT QL-ыг агуулж болоно. Хамагийн гол нь өгөгдлийн санд үйлчилж болно.
		/// </summary>
		/// <param name="commandText">SQL Server сервэрт илгээгдэх SQL Command</param>
		public void ExecuteCommand(string commandText)
		{
			try
			{
				SqlCommand Command;
				
				lock(this)
				{
					this.OpenConnection();
					Command=new SqlCommand(commandText, _connection);	
					Command.ExecuteNonQuery();
					Command.Dispose();				
				}
			}
			catch(Exception exp)
			{
				throw new Exception(exp.Message, exp);
			}
		}
		/// <summary>
		/// INSERT INTO болон UPDATE гэсэн команд дээр таблицэд үйлчилж тухай тухайн бичлэгний ID-г хадгална
		/// </summary>
		public int ExecuteScalar(Data.DataCommand dataCommand)
		{
			// Builds and runs either an INSERT or an UPDATE from the parameter list, with the
			// identity parameter choosing which.
			int returnValue = 0;
			SqlCommand command = new SqlCommand();
			
			// Эхлээд командын текст бичихээр бэлддэг;
			Data.Parameter identity = dataCommand.Parameters.Identity;
			string commandText = "";
			string commandTextParams = "";
			string commandTextValues= "";
			string commandTextUpdate= "";

			// A parameter is added for every non-identity column, and for the identity only when
			// its value is not zero, so a new record has no @Id in the command.
			foreach(Data.Parameter param in dataCommand.Parameters)
			{
				// Эхлээд командын объект дотор параметрүүдээ хийнэ
				if(!param.IsIdentity || (int)param.Value != 0)
					command.Parameters.Add("@"+param.Name, param.Value);

				// identity утга харгалзах таблицын primary key байгаа бол түүнийг update болон insert дээр оруулахгүй
				if(!param.IsIdentity) 
				{
					commandTextParams += "[" + param.Name + "], ";
					commandTextValues += "@" + param.Name + ", ";
					commandTextUpdate += "[" + param.Name + "] = @" + param.Name + ", ";
				}
			}
			// Each list ends with ", " so the last two characters are trimmed; with no
			// non-identity parameters the strings are empty and Remove throws.
			commandTextParams	= commandTextParams.Remove(commandTextParams.Length - 2, 2);
			commandTextValues	= commandTextValues.Remove(commandTextValues.Length - 2, 2);
			commandTextUpdate   = commandTextUpdate.Remove(commandTextUpdate.Length - 2, 2);

			// final дээр insert эсвэл update =) нь байдаг
			if(identity == null || (int)identity.Value == 0)	// ямар нэг утга өгөөгүй бол insert-ийг сонгох (Constructor)
			{
				commandText = "INSERT INTO " + dataCommand.TableName + " (" + commandTextParams + ") VALUES (" + commandTextValues + ")";
				// SCOPE_IDENTITY returns the identity this batch inserted, not another session's,
				// and the scalar result is converted to int as the new record's key.
				commandText += " SELECT SCOPE_IDENTITY()";
				
				command.CommandText = commandText;
				returnValue = ExecuteScalar(command);
			}
			else							// тухайн утгаар нь update хийнэ
			{
				commandText = "UPDATE " + dataCommand.TableName + " SET " + commandTextUpdate + " WHERE ([" + identity.Name + "] = @" + identity.Name + ")";
				command.CommandText = commandText;
				this.ExecuteCommand(command);
				
				// An update returns the key it was given, whether or not any row matched.
				returnValue = (int) dataCommand.Parameters.Identity.Value;
			}

			return returnValue;
		}
		
		/// <summary>
		/// UPDATE, INSERT TBALES командыг xүлээн авч ажиллуулна бас үр дүнг буцааж өгнө
		/// </summary>
		public int ExecuteScalar(string commandText)
		{
			int returnValue;

			try
			{
				SqlCommand Command; 
				
				lock(this)
				{
					this.OpenConnection();
					Command=new SqlCommand(commandText, _connection);
					// A null or non-numeric scalar becomes 0 through Utils.ToInt.
					returnValue=Utils.ToInt(Command.ExecuteScalar(), 0);
					Command.Dispose();				
				}
			}
			catch(Exception exp)
			{
				throw new Exception("Error dureing the procession of the command.", exp);
			}

			return returnValue;
		}

		/// <summary>
		/// SqlCommand объектын үр дүнг буцааж өгнө. Командыг атомарлаг байдлаар ажиллуулна
		/// </summary>
		/// <param name="Command">SqlCommand</param>
		/// <returns>Аtomic value</returns>
		public int ExecuteScalar(SqlCommand Command)
		{
			object returnValue;
			try
			{
				Command.Connection=_connection;
				
				lock(this)
				{
					this.OpenConnection();
					returnValue=Command.ExecuteScalar();
				}
			}
			catch(Exception exp)
			{
				throw new Exception("Error dureing the procession of the command.", exp);
			}
			
			return Utils.ToInt(returnValue);
		}

		public SqlConnection Connection
		{
			get
			{
				return _connection;
			}
			set
			{
				_connection=value;
			}
		}
	}
}
