/*
 * Mail notification settings: an SMTP server, sender, recipient and copy addresses, and three
 * on/off flags that are all false by default. The string fields start empty rather than null.
 * ClientConfig fills every property from the single Config row and writes each one back to the
 * same column in Save.
 */
namespace Ralberel.Net.Client.Feeder.Config
{
	/// <summary>
	/// Summary description for NotificationConfig.
	/// </summary>
	public class NotificationConfig
	{
		#region Private member

		private string _smtpServer = "";
		private string _mailFrom = "";
		private string _mailTo = "";
		private string _mailCc = "";
		private bool _sendStatus = false;
		private bool _sendError = false;
		private bool _sendSupport = false;

		#endregion

		#region Public property

		public string SmtpServer
		{
			get { return _smtpServer; }
			set { _smtpServer = value;}
		}

		public string MailFrom
		{
			get { return _mailFrom; }
			set { _mailFrom = value; }
		}
		
		public string MailTo
		{
			get { return _mailTo; }
			set { _mailTo = value; }
		}

		public string MailCc
		{
			get { return _mailCc; }
			set { _mailCc = value; }
		}

		public bool SendStatus
		{
			get { return _sendStatus; }
			set { _sendStatus = value; }
		}

		public bool SendError
		{
			get { return _sendError; }
			set { _sendError = value; }
		}

		public bool SendSupport
		{
			get { return _sendSupport; }
			set { _sendSupport = value; }
		}

		#endregion

		#region Constructor

		public NotificationConfig()
		{
		}

		#endregion
	}
}
