using System;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Data.OleDb;

namespace Albeza.Tools
{
	/// <summary>
	/// Summary description for MySqlAccess.
	/// </summary>
	public class MySqlAccess : IDisposable
	{
		/// <summary>
		/// The only place a connection string is stored is on this object; there is no separate
		/// field and no reopen without a string.
		/// </summary>
		public MySqlConnection _connection =new MySqlConnection();
		
		public MySqlAccess()
		{
		}
		
		public MySqlAccess(string connectionString)
		{
			// Opens at once, so a bad connection string throws in the constructor.
			OpenConnection(connectionString);
		}

		/// <summary>
		/// Алхам гүйлгээг эхлүүлэх 
		/// </summary>
		public MySqlTransaction BeginTransaction(string transactionName)
		{
			// The name argument is ignored; the transaction is started without one.
			return this._connection.BeginTransaction();
		}
		/// <summary>
		/// MySQL сервертэй холбогдох
		/// </summary>
		public void OpenConnection(string connectionString)
		{
			// Unlike the SQL Server class, nothing here takes a lock, and an already open
			// connection keeps its old string.
			if(_connection.State != System.Data.ConnectionState.Open)
			{
				_connection.ConnectionString = connectionString;
				_connection.Open();
			}
		}

		/// <summary>
		/// MySQL Serverтэй холбогдсон байгаа connectioныг устгах
		/// </summary>
		public void Dispose()
		{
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
		
		/// <summary>
		/// MySQL Серверээс өгөгдөл авах, ганц командыг өгөгдлийн санд илгээж, хуснэгт хэлбэрээр үр дүнг буцаана.
		/// </summary>
		public DataTable Execute(string commandText)
		{
			return this.Execute(commandText, 0);
		}
		
		/// <summary>
		/// MySQL Серверээс өгөгдөл авах, ганц командыг өгөгдлийн санд илгээж, хуснэгт хэлбэрээр үр дүнг буцаана.
		/// </summary>
		public DataTable Execute(string commandText, int tableIndex)
		{
			DataSet dataSet=new DataSet();
			MySqlDataAdapter dataAdapter=null;
			DataTable returnTable=null;

			try
			{
				// The other methods in this class never call OpenConnection, so the connection
				// must already be open when the adapter is given it.
				lock (this._connection)
				{
					dataAdapter=new MySqlDataAdapter(commandText, this.Connection);
					dataAdapter.Fill(dataSet);
				}
				returnTable=dataSet.Tables[tableIndex];
			}
			catch(Exception exp)
			{
				// Rethrowing with throw exp resets the stack trace to this line.
				throw exp;	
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
		/// MySQLCommand объекттой команд бичиж үр дүнг авах
		/// </summary>
		/// <param name="Command">MySqlCommand</param>
		public DataTable Execute(MySqlCommand Command)
		{
			return this.Execute(Command, 0);
		}

		/// <summary>
		/// MySQLCommand объекттой команд бичиж үр дүнг авах
		/// </summary>
		/// <param name="Command">MySqlCommand</param>
		/// <param name="tableIndex">Тухайн объект дотор чиг хандалтын дагуу байрлалаа тогтоох замаар хүснэгтээ хандан авна</param>
		public DataTable Execute(MySqlCommand Command, int tableIndex)
		{
			DataSet dataSet=new DataSet();
			MySqlDataAdapter dataAdapter=null;
			DataTable returnTable=null;

			try
			{
				lock (this._connection)
				{
					Command.Connection=_connection;
					// The inner lock is on the same object the thread already holds, so it
					// re-enters at once and adds no further exclusion.
					lock (this._connection)
					{
						dataAdapter=new MySqlDataAdapter(Command);
					}
					dataAdapter.Fill(dataSet);
				}
				returnTable=dataSet.Tables[tableIndex];
			}
			catch(Exception exp)
			{
				throw exp;		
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
		/// <param name="command">MySqlCommand</param>
		public DataRow ExecuteRow(MySqlCommand command)
		{
			DataTable dataTable = this.Execute(command);
			return dataTable.Rows[0];
		}
		
		/// <summary>
		/// SELECT QL-ийн команд xүлээн авч тухайн хүснэгтийн үр дүнгээс эхний бичлэгйг буцаана. 
		/// Мөн бусад командын үр дүнгээс сонгон авч өгөгдлийг буцаана.
		/// </summary>
		/// <param name="commandText">MySQL сервэрт илгээгдэх command</param>
		public DataRow ExecuteRow(string commandText)
		{
			DataTable dataTable = this.Execute(commandText);
			return dataTable.Rows[0];
		}
		
		/// <summary>
		/// UPDATE, DELETE, INSERT командыг MySqlCommand object-c авч өгөгдлийн санд ажиллуулна. 
		/// Энэ тохиолдолд Командын объект SELECT QL-ыг агуулж болоно. Хамагийн гол нь өгөгдлийн санд үйлчилж болно.
		/// </summary>
		/// <param name="Command">MySqlCommand Object</param>
		public void ExecuteCommand(MySqlCommand Command)
		{
			Command.Connection=_connection;
			try
			{
				lock(this._connection)
				{
					Command.ExecuteNonQuery();
				}
			}
			catch(Exception exp)
			{
				throw new Exception(exp.Message, exp);
			}
		}
		
		/// <summary>
		/// UPDATE, DELETE, INSERT командыг xүлээн авч өгөгдлийн санд ажиллуулна.
		/// Энэ тохиолдолд Командын объект SELECT QL-ыг агуулж болоно. Хамагийн гол нь өгөгдлийн санд үйлчилж болно.
		/// </summary>
		/// <param name="commandText">MySQL Server сервэрт илгээгдэх MySqlCommand</param>
		public void ExecuteCommand(string commandText)
		{
			try
			{
				MySqlCommand Command;
				
				lock(this._connection)
				{
					Command=new MySqlCommand(commandText, _connection);	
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
			int returnValue = 0;
			MySqlCommand command = new MySqlCommand();
			
			// Эхлээд командын текст бичихээр бэлддэг;
			Data.Parameter identity = dataCommand.Parameters.Identity;
			string commandText = "";
			string commandTextParams = "";
			string commandTextValues= "";
			string commandTextUpdate= "";

			// Same insert-or-update rules as the SQL Server version, but parameters use the ?
			// prefix and column names are not bracketed.
			foreach(Data.Parameter param in dataCommand.Parameters)
			{
				// Эхлээд командын объект дотор параметрүүдээ хийнэ
				if(!param.IsIdentity || (int)param.Value != 0)
					command.Parameters.AddWithValue("?"+param.Name, param.Value);

				// identity утга харгалзах таблицын primary key байгаа бол түүнийг update болон insert дээр оруулахгүй
				if(!param.IsIdentity) 
				{
					commandTextParams += param.Name + ", ";
					commandTextValues += "?" + param.Name + ", ";
					commandTextUpdate += param.Name + " = ?" + param.Name + ", ";
				}
			}
			// Trims the trailing ", "; a command with only an identity parameter leaves an empty
			// string and Remove throws.
			commandTextParams	= commandTextParams.Remove(commandTextParams.Length - 2, 2);
			commandTextValues	= commandTextValues.Remove(commandTextValues.Length - 2, 2);
			commandTextUpdate   = commandTextUpdate.Remove(commandTextUpdate.Length - 2, 2);

			// final дээр insert эсвэл update =) нь байдаг
			if(identity == null || (int)identity.Value == 0)	// ямар нэг утга өгөөгүй бол insert-ийг сонгох (Constructor)
			{
				// The INSERT and the SELECT are sent as one batch, so LAST_INSERT_ID reads the id
				// generated on this same connection.
				commandText = "INSERT INTO " + dataCommand.TableName + " (" + commandTextParams + ") VALUES (" + commandTextValues + ");";
				commandText += " SELECT LAST_INSERT_ID() ";
				command.CommandText = commandText;
				returnValue = ExecuteScalar(command);
			}
			else							// тухайн утгаар нь update хийнэ
			{
				commandText = "UPDATE " + dataCommand.TableName + " SET " + commandTextUpdate + " WHERE (" + identity.Name + " = ?" + identity.Name + ")";
				command.CommandText = commandText;
				this.ExecuteCommand(command);
				
				// The key returned for an update is the one supplied, not read back from the
				// table.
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
				MySqlCommand Command; 
				
				lock(this._connection)
				{
					Command=new MySqlCommand(commandText, _connection);
					// Null or non-numeric results become 0.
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
		/// MySqlCommand объектын үр дүнг буцааж өгнө. Командыг атомарлаг байдлаар ажиллуулна
		/// </summary>
		/// <param name="Command">MySqlCommand</param>
		/// <returns>Аtomic value</returns>
		public int ExecuteScalar(MySqlCommand Command)
		{
			object returnValue;
			try
			{
				Command.Connection=_connection;
				
				lock(this._connection)
				{
					returnValue=Command.ExecuteScalar();
				}
			}
			catch(Exception exp)
			{
				throw new Exception("Error dureing the procession of the command.", exp);
			}
			
			return Utils.ToInt(returnValue);
		}

		public MySqlConnection Connection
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
