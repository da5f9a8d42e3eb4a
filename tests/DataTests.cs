/*
 * Runs three database access classes against live servers and checks the ParameterCollection that
 * DataCommand carries. Each access class is reached through a connection string from an
 * environment variable. Each access test class drops and recreates its table in its constructor
 * and disposes the access object in Dispose; xUnit builds a new instance per test, so every test
 * starts on an empty table whose identity counter starts again at 1. InsertThenUpdate is shared by
 * the MySqlAccess and DataAccess tests, which pass in their own ExecuteScalar and ExecuteRow as
 * delegates. A failing statement is expected to come back as a plain Exception wrapping the
 * provider's own exception.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using Albeza.Tools;
using Albeza.Tools.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace BackEnd.Tests
{
	public class ParameterCollectionTests
	{
		[Fact]
		public void EachEnumerationStartsFromTheFirstParameter()
		{
			ParameterCollection parameters = new ParameterCollection();
			// The third argument marks Id as the identity parameter, which the collection hands
			// back through Identity at the end of the test.
			parameters.Add("Id", 0, true);
			parameters.Add("Name", "a");

			int first = 0, second = 0;
			// Counting twice shows that a second foreach starts over rather than resuming where
			// the first one stopped; both counts must be 2.
			foreach (Parameter parameter in parameters) first++;
			foreach (Parameter parameter in parameters) second++;

			Assert.Equal(2, first);
			Assert.Equal(2, second);
			Assert.Equal("Id", parameters.Identity.Name);
		}

		/// <summary>
		/// ExecuteScalar(DataCommand) of an access class inserts a row to table Item, which holds
		/// one row already, then updates it through the same command.
		/// </summary>
		public static void InsertThenUpdate(Func<DataCommand, int> executeScalar, Func<string, DataRow> executeRow)
		{
			// The same DataCommand is run twice. With the identity parameter at 0 it is expected
			// to insert and return the new identity; with the identity set, it is expected to
			// update that row and return the same value.
			DataCommand dataCommand = new DataCommand("Item");
			Parameter id = dataCommand.Parameters.Add("Id", 0, true);
			Parameter name = dataCommand.Parameters.Add("Name", "washer");
			dataCommand.Parameters.Add("Qty", 7);

			// The caller inserts one row first, so the new row's identity is 2; on an empty table
			// it would be 1 and this assert would fail.
			int newId = executeScalar(dataCommand);
			Assert.Equal(2, newId);

			// Only Id and Name change; Qty keeps 7, which the row read below must still show after
			// the update.
			id.Value = newId;
			// The quote in the value must come back unchanged in the row read at the end.
			name.Value = "o'ring";
			Assert.Equal(newId, executeScalar(dataCommand));

			// ExecuteRow here is the overload taking SQL text, chosen by the Func<string, DataRow>
			// delegate type.
			DataRow row = executeRow("SELECT Name, Qty FROM Item WHERE Id = 2");
			Assert.Equal("o'ring", row["Name"]);
			Assert.Equal(7, row["Qty"]);
		}
	}

	/// <summary>
	/// MySqlAccess on the MariaDB server that run.sh starts.
	/// </summary>
	public class MySqlAccessTests : IDisposable
	{
		/// <summary>
		/// The field initializer runs before the constructor body, so the connection string is read
		/// before the table is rebuilt.
		/// </summary>
		MySqlAccess _access = new MySqlAccess(Environment.GetEnvironmentVariable("MYSQL_CS"));

		public MySqlAccessTests()
		{
			// The table is dropped and recreated for each test, so AUTO_INCREMENT starts again at
			// 1 and the Id values that later asserts rely on hold.
			_access.ExecuteCommand("DROP TABLE IF EXISTS Item");
			_access.ExecuteCommand("CREATE TABLE Item (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Qty INT)");
		}

		public void Dispose()
		{
			_access.Dispose();
		}

		MySqlCommand Insert(string name, int qty)
		{
			// Markers use the "?name" form, and the AddWithValue names below must match them
			// exactly.
			MySqlCommand command = new MySqlCommand("INSERT INTO Item (Name, Qty) VALUES (?name, ?qty)");
			command.Parameters.AddWithValue("?name", name);
			command.Parameters.AddWithValue("?qty", qty);
			return command;
		}

		[Fact]
		public void ExecuteReadsTheInsertedRows()
		{
			_access.ExecuteCommand(Insert("bolt", 3));
			_access.ExecuteCommand(Insert("nut", 5));

			// ORDER BY Id returns the rows in insert order, so index 1 is the second insert,
			// "nut".
			DataTable table = _access.Execute("SELECT Name, Qty FROM Item ORDER BY Id");
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("nut", table.Rows[1]["Name"]);
			Assert.Equal("bolt", _access.ExecuteRow("SELECT Name FROM Item ORDER BY Id")["Name"]);

			MySqlCommand select = new MySqlCommand("SELECT Name, Qty FROM Item WHERE Qty > ?qty");
			select.Parameters.AddWithValue("?qty", 4);
			// Of bolt (3) and nut (5), only nut passes Qty > 4.
			Assert.Equal(5, _access.ExecuteRow(select)["Qty"]);
			// No row matches Id < 0, and ExecuteRow on an empty result is expected to throw
			// IndexOutOfRangeException rather than return null.
			Assert.Throws<IndexOutOfRangeException>(() => _access.ExecuteRow("SELECT Name FROM Item WHERE Id < 0"));
		}

		[Fact]
		public void ExecuteScalarOnTextAndCommand()
		{
			_access.ExecuteCommand(Insert("bolt", 3));
			_access.ExecuteCommand(Insert("nut", 5));

			// The count is compared with the int 2, so the scalar must come back as an int and not
			// as a boxed long.
			Assert.Equal(2, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
			MySqlCommand sum = new MySqlCommand("SELECT SUM(Qty) FROM Item WHERE Name <> ?name");
			sum.Parameters.AddWithValue("?name", "nut");
			// Only bolt passes Name <> 'nut', so the sum is its Qty, 3.
			Assert.Equal(3, _access.ExecuteScalar(sum));
			// Assert.Throws<Exception> needs the exact type Exception, not a subclass; the
			// provider's error must be found as its InnerException.
			Exception error = Assert.Throws<Exception>(() => _access.ExecuteScalar("SELECT COUNT(*) FROM Missing"));
			Assert.IsType<MySqlException>(error.InnerException);
		}

		[Fact]
		public void DataCommandInsertsThenUpdates()
		{
			// This row is the one that InsertThenUpdate expects to be there already, so its own
			// insert gets Id 2.
			_access.ExecuteCommand(Insert("first", 1));
			// The method groups turn into the helper's delegates; each overload is picked by the
			// delegate's signature.
			ParameterCollectionTests.InsertThenUpdate(_access.ExecuteScalar, _access.ExecuteRow);
			// A count of 2 shows that the second ExecuteScalar in the helper updated the row
			// instead of inserting a third.
			Assert.Equal(2, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
		}

		[Fact]
		public void RolledBackTransactionLeavesNoRow()
		{
			// The command is enrolled by setting its Transaction property; after Rollback the
			// count must be 0.
			MySqlTransaction transaction = _access.BeginTransaction("insert");
			MySqlCommand command = Insert("bolt", 3);
			command.Transaction = transaction;
			_access.ExecuteCommand(command);
			transaction.Rollback();

			Assert.Equal(0, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
		}
	}

	/// <summary>
	/// OdbcAccess through unixODBC and the MariaDB driver, on the same server.
	/// </summary>
	public class OdbcAccessTests : IDisposable
	{
		/// <summary>
		/// This class reaches the same database server as the MySqlAccess tests, through ODBC.
		/// </summary>
		OdbcAccess _access = new OdbcAccess(Environment.GetEnvironmentVariable("ODBC_CS"));

		public OdbcAccessTests()
		{
			_access.ExecuteCommand("DROP TABLE IF EXISTS Part");
			_access.ExecuteCommand("CREATE TABLE Part (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Qty INT)");
		}

		public void Dispose()
		{
			_access.Dispose();
		}

		/// <summary>
		/// ODBC markers are positional "?", so every parameter shares the name "?" and the values
		/// must be given in the order of the markers.
		/// </summary>
		OdbcCommand Command(string commandText, params object[] values)
		{
			OdbcCommand command = new OdbcCommand(commandText);
			foreach (object value in values)
			{
				command.Parameters.AddWithValue("?", value);
			}
			return command;
		}

		[Fact]
		public void CommandsWriteAndExecuteReads()
		{
			_access.ExecuteCommand(Command("INSERT INTO Part (Name, Qty) VALUES (?, ?)", "gear", 2));
			_access.ExecuteCommand(Command("INSERT INTO Part (Name, Qty) VALUES (?, ?)", "belt", 4));

			// Both rows have Qty above 1, so two rows come back in Id order.
			DataTable table = _access.Execute(Command("SELECT Name, Qty FROM Part WHERE Qty > ? ORDER BY Id", 1));
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("belt", table.Rows[1]["Name"]);
			// Qty goes through Convert.ToInt32, so the test passes whatever numeric type the
			// driver returns for INT.
			Assert.Equal(4, Convert.ToInt32(table.Rows[1]["Qty"]));
		}

		[Fact]
		public void ExecuteScalarOnTextAndCommand()
		{
			_access.ExecuteCommand(Command("INSERT INTO Part (Name, Qty) VALUES (?, ?)", "gear", 2));

			Assert.Equal(1, _access.ExecuteScalar("SELECT COUNT(*) FROM Part"));
			Assert.Equal(2, _access.ExecuteScalar(Command("SELECT Qty FROM Part WHERE Name = ?", "gear")));
			// ExecuteCommand wraps provider errors in the same way ExecuteScalar does in the other
			// class.
			Exception error = Assert.Throws<Exception>(() => _access.ExecuteCommand("INSERT INTO Missing VALUES (1)"));
			Assert.IsType<OdbcException>(error.InnerException);
		}

		[Fact]
		public void DataCommandUpdatesThroughPositionalMarkers()
		{
			_access.ExecuteCommand(Command("INSERT INTO Part (Name, Qty) VALUES (?, ?)", "gear", 2));
			// The command brackets its columns in the SQL Server style, which MariaDB reads in
			// this mode.
			_access.ExecuteCommand("SET SESSION sql_mode = 'MSSQL'");
			// The only row got Id 1 from AUTO_INCREMENT, so setting the identity parameter to 1
			// makes the command update that row; the scalar is expected to be that identity.
			DataCommand dataCommand = new DataCommand("Part");
			dataCommand.Parameters.Add("Id", 1, true);
			dataCommand.Parameters.Add("Name", "belt");
			dataCommand.Parameters.Add("Qty", 4);

			Assert.Equal(1, _access.ExecuteScalar(dataCommand));
			// The table still holds one row, so Rows[0] is the updated row and no new one was
			// added.
			DataRow row = _access.Execute(Command("SELECT Name, Qty FROM Part")).Rows[0];
			Assert.Equal("belt", row["Name"]);
			Assert.Equal(4, Convert.ToInt32(row["Qty"]));
		}
	}

	/// <summary>
	/// DataAccess through SqlClient on the SQL Server stand-in that run.sh starts.
	/// </summary>
	public class DataAccessTests : IDisposable
	{
		/// <summary>
		/// The connection string comes from SQLSERVER_CS.
		/// </summary>
		DataAccess _access = new DataAccess(Environment.GetEnvironmentVariable("SQLSERVER_CS"));

		public DataAccessTests()
		{
			_access.ExecuteCommand("DROP TABLE IF EXISTS Item");
			// IDENTITY(1,1) starts at 1 and steps by 1, as the Id asserts in InsertThenUpdate
			// need.
			_access.ExecuteCommand("CREATE TABLE Item (Id INT IDENTITY(1,1) PRIMARY KEY, Name NVARCHAR(50), Qty INT, Added DATETIME)");
		}

		public void Dispose()
		{
			_access.Dispose();
		}

		SqlCommand Insert(string name, int qty)
		{
			SqlCommand command = new SqlCommand("INSERT INTO Item (Name, Qty, Added) VALUES (@Name, @Qty, @Added)");
			command.Parameters.AddWithValue("@Name", name);
			command.Parameters.AddWithValue("@Qty", qty);
			// A fixed timestamp lets the Added column be checked as exact text later on.
			command.Parameters.AddWithValue("@Added", new DateTime(2024, 4, 3, 10, 20, 30));
			return command;
		}

		[Fact]
		public void ExecuteReadsTheInsertedRows()
		{
			_access.ExecuteCommand(Insert("bolt", 3));
			_access.ExecuteCommand(Insert("nut", 5));

			DataTable table = _access.Execute("SELECT Name, Qty, Added FROM Item ORDER BY Id");
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("nut", table.Rows[1]["Name"]);
			// Added is compared with a string, so the DATETIME value is expected back as text with
			// milliseconds, not as a DateTime.
			Assert.Equal("2024-04-03 10:20:30.000", table.Rows[1]["Added"]);
			Assert.Equal("bolt", _access.ExecuteRow("SELECT Name FROM Item ORDER BY Id")["Name"]);

			SqlCommand select = new SqlCommand("SELECT Name, Qty FROM Item WHERE Qty > @Qty AND Name <> @Name");
			select.Parameters.AddWithValue("@Qty", 2);
			select.Parameters.AddWithValue("@Name", "bolt");
			// Bolt fails Name <> 'bolt', and nut (5) passes Qty > 2, so one row is left.
			Assert.Equal(5, _access.ExecuteRow(select)["Qty"]);
			// The same command object is run a second time through Execute and must still give one
			// row.
			Assert.Single(_access.Execute(select).Rows);
		}

		[Fact]
		public void ExecuteScalarOnTextAndCommand()
		{
			_access.ExecuteCommand(Insert("bolt", 3));
			_access.ExecuteCommand(Insert("nut", 5));

			Assert.Equal(2, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
			SqlCommand sum = new SqlCommand("SELECT SUM(Qty) FROM Item WHERE Name <> @Name");
			sum.Parameters.AddWithValue("@Name", "nut");
			// Excluding nut leaves only bolt's Qty, 3.
			Assert.Equal(3, _access.ExecuteScalar(sum));
		}

		[Fact]
		public void FailingStatementIsWrapped()
		{
			Exception error = Assert.Throws<Exception>(() => _access.Execute("SELECT Name FROM Missing"));
			// The exact message is asserted, so any change to its wording breaks this test.
			Assert.Equal("Error dureing the procession of the execute.", error.Message);
			Assert.IsType<SqlException>(error.InnerException);
			error = Assert.Throws<Exception>(() => _access.ExecuteScalar("SELECT COUNT(*) FROM Missing"));
			Assert.IsType<SqlException>(error.InnerException);
		}

		[Fact]
		public void DataCommandInsertsThenUpdates()
		{
			_access.ExecuteCommand(Insert("first", 1));
			ParameterCollectionTests.InsertThenUpdate(_access.ExecuteScalar, _access.ExecuteRow);
			Assert.Equal(2, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
		}

		[Fact]
		public void TransactionCommitsAndRollsBack()
		{
			// The first pass commits and the second rolls back, each in a transaction of its own.
			foreach (bool commit in new bool[] {true, false})
			{
				SqlTransaction transaction = _access.BeginTransaction("insert");
				SqlCommand command = Insert(commit ? "kept" : "dropped", 1);
				command.Transaction = transaction;
				_access.ExecuteCommand(command);
				if (commit) transaction.Commit(); else transaction.Rollback();
			}

			// Only the committed row is left, so both the first row and the count show "kept"
			// alone.
			Assert.Equal("kept", _access.ExecuteRow("SELECT Name FROM Item")["Name"]);
			Assert.Equal(1, _access.ExecuteScalar("SELECT COUNT(*) FROM Item"));
		}
	}
}
