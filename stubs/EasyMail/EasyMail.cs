// Stand-in for Quiksoft EasyMail SMTP (Quiksoft.EasyMail.SMTP), which no package registry serves.
// It holds only the members that Notification.Send calls, and hands the sending on to
// System.Net.Mail.SmtpClient on the server's port 25.
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;

namespace Quiksoft.EasyMail.SMTP
{
	/// <summary>
	/// Kept as the caller sets it; the stand-in makes up no key and checks none.
	/// </summary>
	public class License
	{
		public static string Key = "";
	}

	public enum RecipientType
	{
		To,
		CC
	}

	public class Address
	{
		public string EmailAddress = "";
		public string Name = "";

		public Address(string emailAddress) : this(emailAddress, "")
		{
		}

		public Address(string emailAddress, string name)
		{
			EmailAddress = emailAddress;
			Name = name;
		}
	}

	public class RecipientCollection : List<KeyValuePair<Address, RecipientType>>
	{
		public void Add(string emailAddress, string name, RecipientType recipientType)
		{
			Add(new KeyValuePair<Address, RecipientType>(new Address(emailAddress, name), recipientType));
		}
	}

	public class EmailMessage
	{
		#region Fields

		public Address From = null;
		public string Subject = "";
		public RecipientCollection Recipients = new RecipientCollection();
		/// <summary>
		/// Text parts, joined in order into the body.
		/// </summary>
		public ArrayList BodyParts = new ArrayList();
		/// <summary>
		/// Paths of the files to attach.
		/// </summary>
		public ArrayList Attachments = new ArrayList();

		#endregion
	}

	public class SMTP
	{
		private string _server = "";

		public SMTP(string server)
		{
			_server = server;
		}

		public void Send(EmailMessage emailMessage)
		{
			using (MailMessage mail = new MailMessage())
			{
				mail.From = new MailAddress(emailMessage.From.EmailAddress, emailMessage.From.Name);
				foreach (KeyValuePair<Address, RecipientType> recipient in emailMessage.Recipients)
				{
					MailAddress address = new MailAddress(recipient.Key.EmailAddress, recipient.Key.Name);
					(recipient.Value == RecipientType.CC ? mail.CC : mail.To).Add(address);
				}
				mail.Subject = emailMessage.Subject;
				mail.Body = string.Concat(emailMessage.BodyParts.ToArray());
				foreach (string file in emailMessage.Attachments)
				{
					mail.Attachments.Add(new Attachment(file));
				}

				new SmtpClient(_server, 25).Send(mail);
			}
		}
	}
}
