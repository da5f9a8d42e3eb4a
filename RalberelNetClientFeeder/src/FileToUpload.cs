/*
 * Plain holder for a file's client name, path and file name.
 */
namespace Ralberel.Net.Client.Feeder
{
	public class FileToUpload
	{
		#region Fields

		public string ClientName = "";
		public string FilePath = "";
		public string FileName = "";

		#endregion

		#region Constructors

		public FileToUpload()
		{
		}

		#endregion
	}
}
