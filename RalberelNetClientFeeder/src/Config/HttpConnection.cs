/*
 * Describes one server connection: the web service address, the local root and log folders, and
 * the account used to sign in. ClientConfig loads and saves one per HttpConnection row, and
 * HttpClient reads the address, account and root folder from it.
 */
namespace Ralberel.Net.Client.Feeder.Config
{
	/// <summary>
	/// Summary description for HttpConnection.
	/// </summary>
	public class HttpConnection
	{
		#region Private member

		private string _connectionName = "";
		private string _logPath = @"c:\feeder";
		private string _rootPath = @"c:\feeder";
		private string _serverAddress = "http://httpconnector.example/httpconnector01.asmx";
		private string _userName = "";
		private string _password = "";

		#endregion

		#region Public property

		public string ConnectionName
		{
			get { return _connectionName; }
			set { _connectionName = value;}
		}

		public string LogPath
		{
			get { return _logPath; }
			set { _logPath = value; }
		}
		
		public string RootPath
		{
			get { return _rootPath; }
			set { _rootPath = value; }
		}

		public string ServerAddress
		{
			get { return _serverAddress; }
			set { _serverAddress = value;}
		}

		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		#endregion

		#region Constructor

		public HttpConnection()
		{
		}

		#endregion

		#region method

		/// <summary>
		/// ConnectionName and LogPath are not checked. A new object has the default root folder and
		/// address but an empty user name and password, so it is not valid until both are set.
		/// </summary>
		public bool IsValid()
		{
			if (_rootPath == "" || _serverAddress == "" || _userName == "" || _password == "")
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
