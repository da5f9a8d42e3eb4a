using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Albeza.Tools
{
	/// <summary>
	/// ODBC Data Source холболтын класс.
	/// </summary>
	public class OdbcAccess
	{
		#region -- Class variable --

		/// <summary>
		/// ODBC connection объект
		/// </summary>
		private OdbcConnection _odbcConnection;		

		#endregion
		#region -- constructor && destructor --

		/// <summary>
		/// Тухайн хүснэгттэй холбогдох
		/// </summary>
		/// <param name="connectionString">ODBC холболт</param>
		public OdbcAccess(string connectionString)
		{
			// The connection is opened in the constructor and there is no way to reopen it; after
			// Dispose the object cannot be reused.
			this._odbcConnection = new OdbcConnection(connectionString);
			this._odbcConnection.Open();
		}

		/// <summary>
		/// Тухайн хүснэгттэй холболтыг салгах.
		/// Холболтын объктыг устгах, memory-г цэвэрлэх
		/// </summary>
		public void Dispose()
		{
			// Close and Dispose are not wrapped in try, so an exception from Close skips Dispose.
			if(this._odbcConnection != null)
			{
				// холболтоо хаана
				this._odbcConnection.Close();
				// холболтын объктыг устгана
				this._odbcConnection.Dispose();
			}
		}
		#endregion
		#region -- Data access --

		/// <summary>
		/// OdbcCommand объектоор энгийн өгөгдөл болон тухайн хүснэгтийн бүтцийг авна.
		/// </summary>
		/// <param name="command">Хэрэгжүүлэх команд(OdbcCommand)</param>
		/// <returns>Хүснэгт</returns>
		public DataTable Execute(OdbcCommand command)
		{
			// Always returns the first result set; there is no table index overload here.
			DataSet dataSet = new DataSet();
			OdbcDataAdapter dataAdapter = null;				// өгөгдлийн менежер
			DataTable returnTable = null;					// буцаах хүснэгтийг зарлах

			// Тухайн connectionд командоо холбоно
			command.Connection = this._odbcConnection;

			try
			{
				lock (this._odbcConnection)
				{
					// Датагаа ачаалж авна.
					dataAdapter = new OdbcDataAdapter(command);
					dataAdapter.Fill(dataSet);
				}

				// Буцаах хүснэгтийг өгөгдлөөс ялгаж авна
				returnTable = dataSet.Tables[0];
			}
			catch(Exception exp)
			{
				throw (new Exception("Error dureing the procession of the execute.", exp));		
			}
			finally
			{
				// Clearing the tables drops them from the DataSet, so the returned table is kept
				// detached and survives the disposal below.
				dataSet.Tables.Clear(); // бичлэгүүд хадгалах санах ойгоо чөлөөлөнө.
				// If the adapter constructor threw, dataAdapter is still null here and this line
				// throws, hiding the original error.
				dataAdapter.Dispose();
				dataSet.Dispose();
			}

			// Буцаана
			return returnTable;
		}

		/// <summary>
		/// Insert, Update, Delete үйлдэл хийнэ.
		/// Өөрөөр хэлбэл орчны утгыг өөрчлөн бичилт хүснэгтэд командын дагуу хийж гүйцэтгэх үйлдэл юм.
		/// </summary>
		/// <param name="command">Хэрэгжүүлэх команд</param>
		public void ExecuteCommand(OdbcCommand command)
		{
			command.Connection = this._odbcConnection;

			try
			{
				lock(this._odbcConnection)
				{
					command.ExecuteNonQuery();
				}
			}
			catch(Exception exp)
			{
				throw (new Exception(exp.Message, exp));
			}
		}

		/// <summary>
		/// Insert, Update, Delete үйлдэл хийнэ.
		/// Өөрөөр хэлбэл орчны утгыг өөрчлөн бичилт хүснэгтэд командын дагуу хийж гүйцэтгэх үйлдэл юм.
		/// </summary>
		/// <param name="commandText">Хэрэгжүүлэх командын текст</param>
		public void ExecuteCommand(string commandText)
		{
			try
			{
				OdbcCommand command;
				
				lock(this._odbcConnection)
				{
					command = new OdbcCommand(commandText, _odbcConnection);	// Командыг үүсгэнэ
					command.ExecuteNonQuery();		// Командыг ажиллуулна
					command.Dispose();				// Командыг устгана.
				}
			}
			catch(Exception exp)
			{
				throw (new Exception(exp.Message, exp));
			}
		}

		/// <summary>
		/// Өөрчлөлт хийх команд болон шүүж буй командуудын үр дүнд гарч буй нэг утгыг буцаж авах
		/// </summary>
		/// <param name="commandText">Хэрэгжүүлэх командын текст</param>
		public int ExecuteScalar(string commandText)
		{
			int returnValue;

			try
			{
				OdbcCommand command; 				// Хэрэгжүүлэх команд
				
				lock(this._odbcConnection)
				{
					command = new OdbcCommand(commandText, _odbcConnection); // Өгөгдлийн санд үйлчилж байна ямар нэг байдлаар
					// A null or non-numeric scalar is returned as 0.
					returnValue = Utils.ToInt(command.ExecuteScalar(), 0);
					command.Dispose();				// Командыг устгана.
				}
			}
			catch(Exception exp)
			{
				throw (new Exception("Error dureing the procession of the command.", exp));
			}

			// Буцаана.
			return returnValue;
		}

		/// <summary>
		/// Өөрчлөлт хийх команд болон шүүж буй командуудын үр дүнд гарч буй нэг утгыг буцаж авах
		/// </summary>
		/// <param name="Command">Хэрэгжүүлэх команд</param>
		public int ExecuteScalar(OdbcCommand Command)
		{
			object returnValue;
			try
			{
				// Тухайн connectionд командоо холбоно
				Command.Connection = this._odbcConnection;
				
				lock(this._odbcConnection)
				{
					returnValue = Command.ExecuteScalar();
				}
			}
			catch(Exception exp)
			{
				throw (new Exception("Error dureing the procession of the command.", exp));
			}
			
			// Буцаана.
			return Utils.ToInt(returnValue);
		}

		/// <summary>
		/// Insert эсвэл Update үйлдэл хийнэ.
		/// Бичиж байгаа бичлэгийнхээ идентитиг буцааж авна;
		/// 
		/// Хэрвээ идентити параметрийн утга 0 бол Insert-ээр хадгална,
		/// эсрэг тохиолдолд идентитигийн утгаар where дотор хайж Update хийнэ;
		/// </summary>
		/// <param name="dataCommand">Хэрэгжүүлэх датаКоммандны объект</param>
		/// <returns>Идентитийн утга</returns>
		public int ExecuteScalar(Data.DataCommand dataCommand)
		{
			int returnValue = 0;
			OdbcCommand command = new OdbcCommand();
			
			// Эхлээд командын текст бичихээр бэлддэг;
			Data.Parameter identity = dataCommand.Parameters.Identity;
			string commandText = "";
			string commandTextParams = "";
			string commandTextValues= "";
			string commandTextUpdate= "";

			// ODBC binds parameters by position to ? markers, so they are added in the order of the
			// markers: the columns here, the identity after them for an update. Columns are bracketed
			// in the SQL Server style; the ODBC driver must accept that syntax.
			foreach(Data.Parameter param in dataCommand.Parameters)
			{
				// Эхлээд командын объект дотор параметрүүдээ хийнэ
				if(!param.IsIdentity)
					command.Parameters.Add("@"+param.Name, param.Value);

				// identity утга харгалзах таблицын primary key байгаа бол түүнийг update болон insert дээр оруулахгүй
				if(!param.IsIdentity) 
				{
					commandTextParams += "[" + param.Name + "], ";
					commandTextValues += "?, ";
					commandTextUpdate += "[" + param.Name + "] = ?, ";
				}
			}
			// Removes the trailing ", "; with no non-identity parameters the empty string makes
			// Remove throw.
			commandTextParams	= commandTextParams.Remove(commandTextParams.Length - 2, 2);
			commandTextValues	= commandTextValues.Remove(commandTextValues.Length - 2, 2);
			commandTextUpdate   = commandTextUpdate.Remove(commandTextUpdate.Length - 2, 2);

			// final дээр insert эсвэл update =) нь байдаг
			if(identity == null || (int)identity.Value == 0)	// ямар нэг утга өгөөгүй бол insert-ийг сонгох (Constructor)
			{
				commandText = "INSERT INTO " + dataCommand.TableName + " (" + commandTextParams + ") VALUES (" + commandTextValues + ")";
				// SCOPE_IDENTITY is a SQL Server function, so inserts only return a key when the
				// data source is SQL Server. It reads the identity this batch inserted.
				commandText += " SELECT SCOPE_IDENTITY()";
				
				command.CommandText = commandText;
				returnValue = ExecuteScalar(command);
			}
			else							// тухайн утгаар нь update хийнэ
			{
				commandText = "UPDATE " + dataCommand.TableName + " SET " + commandTextUpdate + " WHERE ([" + identity.Name + "] = ?)";
				command.CommandText = commandText;
				command.Parameters.Add("@"+identity.Name, identity.Value);
				this.ExecuteCommand(command);
				
				// An update returns the caller's identity value unchanged.
				returnValue = (int) dataCommand.Parameters.Identity.Value;
			}

			return returnValue;
		}
		
		#endregion

	} // OdbcAccess

} // namespace
