/*
 * Holds the feeder client's settings and stores them as Configuration.xml in the working
 * directory, using a DataSet with a Config table of one settings row and an HttpConnection table
 * of one row per connection. Load reads the file with its embedded schema, or falls back to the
 * empty schema from CreateDataSet. Fill then copies the rows into the retry fields, a new
 * HttpProxy, a new NotificationConfig and the Connections list. Save rebuilds the same schema from
 * the current objects and overwrites the file, so HttpProxy and Notification must be set, by Load
 * or by a caller, before Save runs.
 */
using System;

using System.Data;
using System.IO;

namespace Ralberel.Net.Client.Feeder.Config
{
	/// <summary>
	/// Summary description for ClientConfig.
	/// </summary>
	public class ClientConfig
	{
		#region Private member

		/// <summary>
		/// Starting values for the retry settings: 3, 60 and 10. Fill passes each current value to
		/// the converter together with the matching cell.
		/// </summary>
		private int               _maxRetry = 3;
		private int               _retryDelay = 60;
		private int               _closingDelay = 10;
		private HttpProxy         _httpProxy = null;
		private NotificationConfig _notification = null;
		/// <summary>
		/// Holds HttpConnection instances. Save casts every element to HttpConnection, so an object
		/// of any other type in this list makes Save throw.
		/// </summary>
		private System.Collections.ArrayList _connections = new System.Collections.ArrayList();

		#endregion

		#region Public property

		public int MaxRetry
		{
			get { return _maxRetry; }
			set { _maxRetry = value;}
		}
		
		public int RetryDelay
		{
			get { return _retryDelay; }
			set { _retryDelay = value; }
		}

		public int ClosingDelay
		{
			get { return _closingDelay; }
			set { _closingDelay = value; }
		}

		public HttpProxy HttpProxy
		{
			get { return _httpProxy; }
			set { _httpProxy = value;}
		}

		public NotificationConfig Notification
		{
			get { return _notification; }
			set { _notification = value; }
		}

		public System.Collections.ArrayList Connections
		{
			get { return _connections; }
			set { _connections = value; }
		}

		#endregion

		#region Constructor


		public ClientConfig()
		{
		}

		#endregion

		#region Public method

		/// <summary>
		/// Any exception while opening or reading the file, a missing file included, is swallowed.
		/// The default schema replaces it, with one empty Config row and no connections, so Fill
		/// still finds both tables.
		/// </summary>
		public void Load()
		{
			DataSet dataSet = new DataSet("Configuration");
			try
			{
				using (Stream s=File.OpenRead("Configuration.xml"))
				{
					// ReadSchema uses the schema that Save writes into the file, so the Int32,
					// Boolean and String column types come back as written.
					dataSet.ReadXml(s,System.Data.XmlReadMode.ReadSchema);
				}
			}
			catch(Exception)
			{
				dataSet = CreateDataSet();
			}
			Fill(dataSet);
			dataSet.Dispose();
		}

		/// <summary>
		/// Expects both a Config and an HttpConnection table. HttpProxy and Notification are
		/// replaced by fresh objects on every call, even when the Config row is skipped.
		/// </summary>
		private void Fill(DataSet dataSet)
		{
			_httpProxy = new HttpProxy();
			_notification = new NotificationConfig();
			
			DataTable configTable = dataSet.Tables["Config"] ;
			DataTable httpConnectionTable = dataSet.Tables["HttpConnection"];

			// The Config table is read only when it has exactly one row. With zero or several rows
			// the retry values keep their current settings (3, 60 and 10 on a new object), and the
			// proxy and notification objects keep their own defaults.
			if (configTable.Rows.Count == 1)
			{
				DataRow row = configTable.Rows[0];
				_maxRetry = Albeza.Tools.Utils.ToInt(row["MaxRetry"], _maxRetry);
				_retryDelay = Albeza.Tools.Utils.ToInt(row["RetryDelay"], _retryDelay);
				_closingDelay = Albeza.Tools.Utils.ToInt(row["ClosingDelay"], _closingDelay);
				
				_httpProxy.Address = Albeza.Tools.Utils.ToString(row["ProxyAddress"], "");
				_httpProxy.Port = Albeza.Tools.Utils.ToInt(row["ProxyPort"], 0);
				_httpProxy.Username = Albeza.Tools.Utils.ToString(row["ProxyUsername"], "");
				_httpProxy.Password = Albeza.Tools.Utils.ToString(row["ProxyPassword"], "");

				_notification.SmtpServer = Albeza.Tools.Utils.ToString(row["SmtpServer"], "");
				_notification.MailFrom = Albeza.Tools.Utils.ToString(row["MailFrom"], "");
				_notification.MailTo = Albeza.Tools.Utils.ToString(row["MailTo"], "");
				_notification.MailCc = Albeza.Tools.Utils.ToString(row["MailCc"], "");
				_notification.SendStatus = Albeza.Tools.Utils.ToBoolean(row["SendStatus"]);
				_notification.SendError = Albeza.Tools.Utils.ToBoolean(row["SendError"]);
				_notification.SendSupport = Albeza.Tools.Utils.ToBoolean(row["SendSupport"]);
			}


			// Connections are appended to _connections, which is not cleared here, so entries
			// already in the list stay ahead of the ones read.
			foreach(DataRow row in httpConnectionTable.Rows)
			{
				HttpConnection httpConnection = new HttpConnection();

				httpConnection.ConnectionName = Albeza.Tools.Utils.ToString(row["ConnectionName"], "");
				httpConnection.ServerAddress = Albeza.Tools.Utils.ToString(row["ServerAddress"], "");
				httpConnection.RootPath = Albeza.Tools.Utils.ToString(row["RootPath"], "");
				httpConnection.LogPath = Albeza.Tools.Utils.ToString(row["LogPath"], "");
				httpConnection.UserName = Albeza.Tools.Utils.ToString(row["UserName"], "");
				httpConnection.Password = Albeza.Tools.Utils.ToString(row["Password"], "");

				_connections.Add(httpConnection);
			}
		}

		/// <summary>
		/// Builds the empty schema shared by Load's fallback and by Save. The column names must
		/// match the strings Fill and Save index cells by.
		/// </summary>
		private DataSet CreateDataSet()
		{
			DataSet dataSet = new DataSet("Configuration");
			
			DataTable table = new DataTable("HttpConnection");
			table.Columns.Add(new DataColumn("ConnectionName", Type.GetType("System.String")));
			table.Columns.Add(new DataColumn("ServerAddress", Type.GetType("System.String")));
			table.Columns.Add(new DataColumn("UserName", Type.GetType("System.String")));
			table.Columns.Add(new DataColumn("Password", Type.GetType("System.String")));
			table.Columns.Add(new DataColumn("RootPath", Type.GetType("System.String")));
			table.Columns.Add(new DataColumn("LogPath", Type.GetType("System.String")));
			dataSet.Tables.Add(table);


			DataTable configTable = new DataTable("Config");
			configTable.Columns.Add(new DataColumn("SmtpServer", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("MailFrom", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("MailTo", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("MailCc", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("SendStatus", Type.GetType("System.Boolean")));
			configTable.Columns.Add(new DataColumn("SendError", Type.GetType("System.Boolean")));
			configTable.Columns.Add(new DataColumn("SendSupport", Type.GetType("System.Boolean")));
			configTable.Columns.Add(new DataColumn("MaxRetry", Type.GetType("System.Int32")));
			configTable.Columns.Add(new DataColumn("RetryDelay", Type.GetType("System.Int32")));
			configTable.Columns.Add(new DataColumn("ClosingDelay", Type.GetType("System.Int32")));
			configTable.Columns.Add(new DataColumn("ProxyAddress", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("ProxyPort", Type.GetType("System.Int32")));
			configTable.Columns.Add(new DataColumn("ProxyUsername", Type.GetType("System.String")));
			configTable.Columns.Add(new DataColumn("ProxyPassword", Type.GetType("System.String")));

			// This single blank row is where Save writes its settings through Rows[0]. After a
			// failed read, Fill finds it as the one Config row.
			configTable.Rows.Add(configTable.NewRow());

			dataSet.Tables.Add(configTable);

			return dataSet;
		}


		/// <summary>
		/// Dereferences _httpProxy and _notification, which stay null on a new object until Load or
		/// the setters assign them.
		/// </summary>
		public void Save()
		{
			DataSet dataSet = CreateDataSet();

			DataRow configRow = dataSet.Tables["Config"].Rows[0];

			configRow["MaxRetry"] = _maxRetry;
			configRow["RetryDelay"] = _retryDelay;
			configRow["ClosingDelay"] = _closingDelay;
			configRow["ProxyAddress"] = _httpProxy.Address;
			configRow["ProxyPort"] = _httpProxy.Port;
			configRow["ProxyUsername"] = _httpProxy.Username;
			configRow["ProxyPassword"] = _httpProxy.Password;
			configRow["SmtpServer"] = _notification.SmtpServer;
			configRow["MailFrom"] = _notification.MailFrom;
			configRow["MailTo"] = _notification.MailTo;
			configRow["MailCc"] = _notification.MailCc;
			configRow["SendStatus"] = _notification.SendStatus;
			configRow["SendError"] = _notification.SendError;
			configRow["SendSupport"] = _notification.SendSupport;

			DataTable httpConnectionTable = dataSet.Tables["HttpConnection"];

			DataRow row;
			foreach(HttpConnection httpConnection in _connections)
			{
				row = httpConnectionTable.NewRow();
				row["ConnectionName"] = httpConnection.ConnectionName;
				row["ServerAddress"] = httpConnection.ServerAddress;
				row["RootPath"] = httpConnection.RootPath;
				row["LogPath"] = httpConnection.LogPath;
				row["UserName"] = httpConnection.UserName;
				row["Password"] = httpConnection.Password;

				httpConnectionTable.Rows.Add(row);
			}

			// File.Create truncates any existing Configuration.xml. WriteSchema stores the column
			// types so the next Load can read them with ReadSchema.
			Stream s = File.Create("Configuration.xml");
			dataSet.WriteXml(s, System.Data.XmlWriteMode.WriteSchema);
			s.Close();
		}

		#endregion
	}
}
