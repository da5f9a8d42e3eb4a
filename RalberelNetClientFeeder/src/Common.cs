/*
 * Holds the two delegate types the client events use, and loads or saves a configuration DataSet
 * kept as Configuration.xml in isolated storage scoped to the current user and assembly.
 * LoadDataSet reads the file with its schema. If reading fails for any reason, it instead returns
 * a DataSet holding one empty Connections table with five string columns. SaveDataSet writes the
 * DataSet with its schema, so a later LoadDataSet restores the same tables and column types.
 */
using System;
using System.Data;
using System.IO;
using System.IO.IsolatedStorage;

namespace Ralberel.Net.Client.Feeder
{
	public class Common
	{
		#region Delegates

		/// <summary>
		/// Signature of the report handlers that HttpClient events call with a message text.
		/// </summary>
		public delegate void ReportMessage(string message);
		public delegate void FileTransfered(MessageFile messageFile);

		#endregion

		#region Methods

		public Common()
		{
		}

		/// <summary>
		/// The catch covers a missing store file as well as unreadable XML, so callers always get a
		/// DataSet back and never an exception from the read.
		/// </summary>
		public static DataSet LoadDataSet()
		{
			DataSet dataSet = new DataSet("Configuration");

			IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
			try
			{
				using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream("Configuration.xml", FileMode.Open, FileAccess.Read, FileShare.Read, isolatedStorageFile))
				{
					dataSet.ReadXml(isolatedStorageFileStream, XmlReadMode.ReadSchema);
				}
			}
			catch
			{
				// Create the table arbo.
				DataTable dataTableConnections = new DataTable("Connections");
				dataTableConnections.Columns.Add(new DataColumn("ConnectionName", Type.GetType("System.String")));
				dataTableConnections.Columns.Add(new DataColumn("UserName", Type.GetType("System.String")));
				dataTableConnections.Columns.Add(new DataColumn("Password", Type.GetType("System.String")));
				dataTableConnections.Columns.Add(new DataColumn("InstallPath", Type.GetType("System.String")));
				dataTableConnections.Columns.Add(new DataColumn("LogPath", Type.GetType("System.String")));

				dataSet.Tables.Add(dataTableConnections);
			}
			finally
			{
				// Runs on both paths, so the store is released whether the read succeeded or the
				// default table was built.
				isolatedStorageFile.Close();
				isolatedStorageFile.Dispose();
			}

			return dataSet;
		}

		public static void SaveDataSet(DataSet dataSet)
		{
			IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
			// FileMode.Create replaces any earlier Configuration.xml completely.
			IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream("Configuration.xml", FileMode.Create, FileAccess.Write, FileShare.None, isolatedStorageFile);

			dataSet.WriteXml(isolatedStorageFileStream, XmlWriteMode.WriteSchema);
			isolatedStorageFileStream.Close();

			isolatedStorageFile.Close();
			isolatedStorageFile.Dispose();
		}

		#endregion
	}
}
