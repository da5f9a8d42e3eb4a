/*
 * Proxy settings that HttpClient applies to the web service client. An empty Address means no
 * proxy is used, Port 0 builds the proxy from the address alone, and an empty Username means no
 * proxy credentials are sent.
 */
namespace Ralberel.Net.Client.Feeder.Config
{
	/// <summary>
	/// Summary description for HttpProxy.
	/// </summary>
	public class HttpProxy
	{
		#region Private member

		private string _address = "";
		private int _port = 0;
		private string _username = "";
		private string _password = "";

		#endregion

		#region Public property

		public string Address
		{
			get { return _address; }
			set { _address = value;}
		}
		
		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		public string Username
		{
			get { return _username; }
			set { _username = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		#endregion
	}
}
