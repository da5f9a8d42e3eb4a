/*
 * Runs one synchronisation pass for a single connection against the web service client. Start sets
 * up the optional proxy and the account, fetches the client list and creates the import and export
 * folders for each client. It then uploads and deletes every file in those export folders, and
 * downloads each waiting file into the matching import folder, confirming it with its MD5 hash.
 * Progress goes out through Report via Write, and each finished file through Transfered. Any
 * exception stops the pass where it occurs.
 */
using System;
using System.IO;
using System.Net;
using Ralberel.Net.Client.Feeder;
using Ralberel.Net.Client.Feeder.Config;
using FeederClientCommon.HttpConnector;

namespace Ralberel.Net.Client.Feeder
{
	/// <summary>
	/// Summary description for HttpClient.
	/// </summary>
	public class HttpClient
	{
		#region Private member

		private HttpProxy _httpProxy = null;
		private HttpConnection _httpConnection = null;

		/// <summary>
		/// Per-client subfolder names. With RootPath c:\feeder and client acme, uploads come from
		/// c:\feeder\acme\export and downloads land in c:\feeder\acme\import.
		/// </summary>
		private string exportFolder = "export";
		private string importFolder = "import";

		#endregion

		#region Event and Deletegate

		public event Common.ReportMessage Report;
		
		/// <summary>
		/// Raised without a null check in Start, so a handler must be attached before any file is
		/// transferred.
		/// </summary>
		public event Common.FileTransfered Transfered;

		#endregion

		#region Public property

		public HttpProxy HttpProxy
		{
			get { return _httpProxy; }
			set { _httpProxy = value; }
		}
		
		public HttpConnection HttpConnection
		{
			get { return _httpConnection; }
			set { _httpConnection = value; }
		}

		#endregion

		#region Constructor

		public HttpClient()
		{
		}

		#endregion

		#region Public method

		/// <summary>
		/// HttpProxy and HttpConnection must be set first, since both are dereferenced before the
		/// first web call.
		/// </summary>
		public void Start()
		{
			System.Collections.ArrayList filesToUpload = new System.Collections.ArrayList();
			
			string[] clients = new string[] {};

			//
			// Create an instance of the proxy client.
			//
			Upload httpConnector = new Upload();

			//
			// Set the Proxy
			//
			if (_httpProxy.Address.Trim() != string.Empty)
			{
				WebProxy proxy;

				if (_httpProxy.Port == 0)
				{
					proxy = new WebProxy(_httpProxy.Address);
				}
				else
				{
					proxy = new WebProxy(_httpProxy.Address, _httpProxy.Port);
				}
				
				if (_httpProxy.Username.Trim() != string.Empty)
				{
					proxy.Credentials = new NetworkCredential(_httpProxy.Username, _httpProxy.Password);
				}

				httpConnector.Proxy = proxy;
			}

			//
			// Set the server address from the web service proxy file ".asmx".
			//
			httpConnector.Url = _httpConnection.ServerAddress;

			//
			// Create a credential for the web service and add them to ours.
			//
			NetworkCredential httpCredentials = new NetworkCredential(_httpConnection.UserName, _httpConnection.Password);

			httpConnector.PreAuthenticate = true;
			httpConnector.Credentials = httpCredentials;
			
			//
			// Get the list of the clients and create the directory for the client if not exist.
			//
			Write("Downloading of the clients list ...", false);
			clients = httpConnector.GetClients();
			Write("Download of the clients list OK", true);

			Directory.CreateDirectory(_httpConnection.RootPath);

			foreach(string client in clients)
			{
				string clientPath = Path.Combine(_httpConnection.RootPath,client);

				// A client name that is absolute or climbs with '..' would leave RootPath after
				// Combine. The check rejects it before its folder is created, and the exception
				// ends the whole pass.
				if (!IsInsideFolder(clientPath, _httpConnection.RootPath))
				{
					throw new Exception("The client name '" + client + "' does not resolve to a folder inside " + _httpConnection.RootPath);
				}
				
				Directory.CreateDirectory(clientPath);

				Directory.CreateDirectory(Path.Combine(clientPath, importFolder));
				Directory.CreateDirectory(Path.Combine(clientPath, exportFolder));
			}
			
			//
			// Retrieve all file to upload and save them in the list.
			//
			foreach(string client in clients)
			{
				string clientPath = Path.Combine(_httpConnection.RootPath,client);
				string clientExportPath = Path.Combine(clientPath, exportFolder);
				
				if (Directory.Exists(clientExportPath))
				{

					// Lists only files directly in the export folder. The list for all clients is
					// complete before the first upload, so files added during the uploads wait for
					// the next pass.
					string[] files = Directory.GetFiles(clientExportPath);
				
					foreach(string file in files)
					{
						FileToUpload fileToUpload = new FileToUpload();
					
						fileToUpload.ClientName = client;
						fileToUpload.FilePath = file;
						fileToUpload.FileName = Path.GetFileName(file);

						filesToUpload.Add(fileToUpload);
					}
				}
			}
				
			//
			// Upload all the file and delete them in our export folder
			//
			if (filesToUpload.Count > 0)
			{
				foreach(FileToUpload file in filesToUpload)
				{
					Write("Uploading of the file '" + file.FileName + "' to " + file.ClientName + " ...", false);
					
					// Throws on any failure, which ends Start before the remaining uploads and all
					// downloads.
					UploadFile(file, httpConnector);

					Write("Upload of the file '" + file.FileName + "' to " + file.ClientName + " OK", true);
					Transfered(new MessageFile(file.FileName, file.ClientName, TransferDirection.Send));
				}
			}
			else
			{
				Write("No file to upload.", true);
			}

			
			//
			// Retrieve all the files ready to download.
			//

			Write("Downloading of the list of awaiting files ...", false);
			string[] awaitingFiles = httpConnector.GetFiles();
			Write("Download of the list of awaiting files OK", true);

			if (awaitingFiles.Length > 0)
				foreach(string file in awaitingFiles)
				{
					// Expects exactly "client/fileName"; a name without "/" makes clientAndFile[1]
					// throw.
					string[] clientAndFile = file.Split("/".ToCharArray());
					
					Write("Downloading of the file '" + clientAndFile[1] + "' from " + clientAndFile[0] + " ...", false);
					//
					// Read the content of the file
					//

					string base64File = httpConnector.GetFile(file);

					//
					// Create the file path
					//
					string tempFile = Path.Combine(System.Environment.CurrentDirectory, Guid.NewGuid().ToString() + ".tmp");
					// Both paths are built from the server's entry and checked against RootPath
					// before anything is written. A file part such as ..\x resolves outside the
					// import folder and is refused.
					string importPath = Albeza.Tools.Utils.MakeFilePath(new string[] {_httpConnection.RootPath, clientAndFile[0], importFolder}, Path.DirectorySeparatorChar == '/');
					string filePath = Albeza.Tools.Utils.MakeFilePath(new string[] {importPath, clientAndFile[1]}, Path.DirectorySeparatorChar == '/');

					if (!IsInsideFolder(importPath, _httpConnection.RootPath) || !IsInsideFolder(filePath, importPath))
					{
						throw new Exception("The file '" + file + "' does not resolve to a path inside " + _httpConnection.RootPath);
					}

					try
					{
						// Writes the decoded bytes to the GUID-named .tmp file in the working
						// directory and returns their hex MD5, which DeleteFile sends below.
						string md5 = WriteBase64File(base64File, tempFile);
						// The file is moved into place before the server is told it was received,
						// so a failed write or move leaves the server's copy for the next pass.
						Directory.CreateDirectory(importPath);
						// File.Move throws if filePath already exists, so a file of the same name
						// still in the import folder stops this download.
						File.Move(tempFile, filePath);
						httpConnector.DeleteFile(file, md5);

						Write("Download of the file '" + clientAndFile[1] + "' from " + clientAndFile[0] + " OK", true);
						Transfered(new MessageFile(clientAndFile[1], clientAndFile[0], TransferDirection.Receive));

					}
					catch (Exception e)
					{
						// Removes the temp file after any failure; after a successful Move it no
						// longer exists. The wrapped exception ends the pass.
						if (File.Exists(tempFile))
						{
							File.Delete(tempFile);
						}
						throw new Exception("An error occurs during the download of the file '" + clientAndFile[1] + "' from " + clientAndFile[0], e);
					}
				}
			else 
			{
				Write("No file to download.", true);
			}
		}


		/// <summary>
		/// Reads the whole file into memory, hashes it, encodes it as base64 and sends it with its
		/// file name and client name. The local file is deleted only after the upload returns, so a
		/// failed transfer leaves it in the export folder. Each step rethrows with the file path
		/// attached.
		/// </summary>
		private void UploadFile(FileToUpload fileToUpload, Upload httpConnector)
		{
			FileStream stream;
			Byte[] fileContent = null;

			try
			{
				stream = new FileStream(fileToUpload.FilePath, FileMode.Open, FileAccess.Read);
				fileContent = new Byte[stream.Length];
				stream.Read(fileContent, 0, (int)stream.Length);
				stream.Close();
			}
			catch (Exception e)
			{
				throw new Exception("Upload: An errors occurs during the reading of the file: " + fileToUpload.FilePath, e);
			}
			
			//
			// Calculate the hash for the file
			//
			string hash = "";
			try
			{
				System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
				byte[] bResult = md5.ComputeHash(fileContent);

				foreach(byte b in bResult)
				{ 
					// Each byte is written as uppercase hex without padding: 0x0A gives "A" and
					// 0xFF gives "FF". WriteBase64File builds its hash in the same format.
					hash += b.ToString("X");
				}
			
			}
			catch (System.ArgumentNullException e)
			{
				throw new Exception("Upload: An errors occurs during the generation fo the HASH: " + fileToUpload.FilePath, e);
			}
			

			string base64Entry = null;
			//
			// Convert to base 64
			//
			try
			{
				base64Entry = System.Convert.ToBase64String(fileContent, 0, fileContent.Length);
			}
			catch (System.ArgumentNullException e)
			{
				throw new Exception("Upload: An errors occurs during the convertion of the file into base64: " + fileToUpload.FilePath, e);
			}
			
			//
			// Upload the file on the server
			//
			try
			{
				httpConnector.UploadFile(base64Entry, fileToUpload.FileName, fileToUpload.ClientName, hash);
			}
			catch (Exception e)
			{
				throw new Exception("Upload: An errors occurs during the tranfer of the file: " + fileToUpload.FilePath, e);
			}
			//
			// Delete the file
			//
			try
			{
				File.Delete(fileToUpload.FilePath);
			}
			catch (Exception e)
			{
				throw new Exception("Upload: An errors occurs during the deleting of the file: " + fileToUpload.FilePath, e);
			}
		}
		
		/// <summary>
		/// Decodes the base64 text, computes the MD5 of the decoded bytes in the same hex form as
		/// UploadFile, then creates or overwrites filePath with those bytes. The hash is returned
		/// only if the write succeeds.
		/// </summary>
		private string WriteBase64File(string base64File, string filePath)
		{
			byte[] fileToWrite = null;

			try
			{
				fileToWrite = System.Convert.FromBase64String(base64File);				
			}
			catch (System.ArgumentNullException e) 
			{
				throw new Exception("Base 64 string is null.", e);
			}
			catch (System.FormatException e) 
			{
				throw new Exception("Base 64 string length is not 4 or is not an even multiple of 4.", e);
			}

			System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] bResult = md5.ComputeHash(fileToWrite);
			string hash = "";

			foreach(byte b in bResult)
			{ 
				hash += b.ToString("X");
			}
			


			try 
			{
				using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
				{
					fs.Write(fileToWrite, 0, fileToWrite.Length);
				}
			}
			catch (Exception e) 
			{
				throw new Exception("An error occurs during the writing of the file: " + filePath, e);
			}
			return hash;
		}


		#endregion
		#region Private method

		/// <summary>
		/// Appending one separator to the base keeps sibling folders out. With base c:\feeder,
		/// c:\feeder\acme passes, while c:\feederX and c:\feeder\..\x (which resolves to c:\x)
		/// fail. The base itself also fails, so an empty client name or '.' is refused. The
		/// comparison ignores case.
		/// </summary>
		private static bool IsInsideFolder(string path, string baseFolder)
		{
			string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reports the specified message, padded to the line width.
		/// </summary>
		/// <param name="message"></param>
		private void Write(string message, bool isCR) 
		{
			if (Report != null)
			{
				// The leading \r returns to the start of the line, and padding to 79 characters
				// covers a longer earlier message. For example, a 30-character message gets 49
				// spaces, and one over 79 characters gets none. With isCR false, the next message
				// replaces this one on the same line.
				Report("\r" + message + new String(' ', Math.Max(0, 79 - message.Length)));
				if (isCR)
				{
					Report("\r\n");
				}
			}
		}

		#endregion
	}
}
