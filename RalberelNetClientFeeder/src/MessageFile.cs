/*
 * Records one transferred file for the report log, stamped with local time when the record is
 * created.
 */
using System;

namespace Ralberel.Net.Client.Feeder
{
	public class MessageFile
	{
		#region Fields

		public DateTime TimeStamp;
		public string FileName = "";
		public string ClientName = "";
		public TransferDirection Direction = TransferDirection.None;

		#endregion

		#region Constructors

		public MessageFile(string fileName, string clientName, TransferDirection direction)
		{
			FileName = fileName;
			ClientName = clientName;
			Direction = direction;

			// Local time of construction, which the caller creates when the transfer is reported.
			TimeStamp = DateTime.Now;
		}

		#endregion
	}
}
