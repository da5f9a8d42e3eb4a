/*
 * Sends the error report by SMTP: the subject and body come from a template file, the recipients
 * come from semicolon-separated To and Cc strings, and the attachments are file paths.
 */
using System;
using System.Collections;
using System.IO;

using Quiksoft.EasyMail.SMTP;

namespace Ralberel.Net.Client.Feeder
{
	public class Notification
	{
		#region Fields

		public string SMTPServer = "";
		public string From = "";
		public string To = "";
		public string Cc = "";
		public string Template = "";
		public ArrayList Attachments = new ArrayList();

		#endregion

		#region Constructors

		public Notification()
		{
		}

		#endregion

		#region Methods

		public void Send()
		{
			// Splitting on ';' yields empty entries for doubled or trailing separators, which the
			// blank checks below drop.
			string[] to = To.Split(";".ToCharArray());
			string[] cc = Cc.Split(";".ToCharArray());
			string subject = "";
			string message = "";

			using (StreamReader reader = new StreamReader(Template))
			{
				// The template's first line is the subject and everything after it is the body.
				subject = reader.ReadLine();
				message = reader.ReadToEnd();
			}

			License.Key = "YOUR-EASYMAIL-LICENSE-KEY";
			EmailMessage em = new EmailMessage();

			em.From = new Address(From);
			foreach(string address in to)
			{
				if (address.Trim() != string.Empty)
				{
					em.Recipients.Add(address, "", RecipientType.To);
				}
			}
			foreach (string address in cc)
			{
				if (address.Trim() != string.Empty)
				{
					em.Recipients.Add(address, "", RecipientType.CC);
				}
			}
			em.Subject = subject;
			em.BodyParts.Add(message);

			foreach (string file in Attachments)
			{
				// Attachments that do not exist on disk are skipped without error.
				if (File.Exists(file))
				{
					em.Attachments.Add(file);
				}
			}

			SMTP smtp = new SMTP(SMTPServer);
			smtp.Send(em);
		}

		#endregion
	}
}
