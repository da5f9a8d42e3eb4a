<%@ WebService Language="C#" Class="Upload" %>
// Stand-in for the HttpConnector web service that the feeder talks to, which can't be had. It
// serves the five operations of FeederClientCommon.HttpConnector.Upload over the data folder
// that HTTPCONNECTOR_DATA names: <client>/waiting holds the files that wait for download,
// <client>/received the files uploaded for that client. Credentials are not checked.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;

[WebService(Namespace="http://tempuri.org/")]
public class Upload : WebService
{
	#region Web methods

	[WebMethod]
	public string[] GetClients()
	{
		string[] clients = Directory.GetDirectories(DataPath);
		for (int i = 0; i < clients.Length; i++)
		{
			clients[i] = Path.GetFileName(clients[i]);
		}
		Array.Sort(clients);
		return clients;
	}

	[WebMethod]
	public string[] GetFiles()
	{
		System.Collections.ArrayList files = new System.Collections.ArrayList();
		foreach (string client in GetClients())
		{
			string waitingPath = Path.Combine(Path.Combine(DataPath, client), "waiting");
			if (Directory.Exists(waitingPath))
			{
				foreach (string file in Directory.GetFiles(waitingPath))
				{
					files.Add(client + "/" + Path.GetFileName(file));
				}
			}
		}
		return (string[]) files.ToArray(typeof(string));
	}

	[WebMethod]
	public string GetFile(string filePath)
	{
		return Convert.ToBase64String(File.ReadAllBytes(WaitingFile(filePath)));
	}

	[WebMethod]
	public void DeleteFile(string filePath, string hash)
	{
		string file = WaitingFile(filePath);
		CheckHash(File.ReadAllBytes(file), hash);
		File.Delete(file);
	}

	[WebMethod]
	public void UploadFile(string base64File, string fileName, string to, string hash)
	{
		byte[] content = Convert.FromBase64String(base64File);
		CheckHash(content, hash);
		string receivedPath = Path.Combine(ClientPath(to), "received");
		Directory.CreateDirectory(receivedPath);
		File.WriteAllBytes(Path.Combine(receivedPath, Path.GetFileName(fileName)), content);
	}

	#endregion

	#region Private method

	private string DataPath
	{
		get { return Environment.GetEnvironmentVariable("HTTPCONNECTOR_DATA"); }
	}

	/// <summary>
	/// The folder of a known client; any other name answers with a SOAP fault.
	/// </summary>
	private string ClientPath(string client)
	{
		if (Array.IndexOf(GetClients(), client) < 0)
		{
			throw new SoapException("Unknown client '" + client + "'.", SoapException.ClientFaultCode);
		}
		return Path.Combine(DataPath, client);
	}

	/// <summary>
	/// Resolves "client/fileName", as GetFiles gives it, to the waiting file.
	/// </summary>
	private string WaitingFile(string filePath)
	{
		string[] parts = filePath.Split('/');
		string file = Path.Combine(Path.Combine(ClientPath(parts[0]), "waiting"), Path.GetFileName(parts[parts.Length - 1]));
		if (parts.Length != 2 || !File.Exists(file))
		{
			throw new SoapException("Unknown file '" + filePath + "'.", SoapException.ClientFaultCode);
		}
		return file;
	}

	/// <summary>
	/// Builds the hash as the feeder does (MD5, each byte as ToString("X")) and compares it.
	/// </summary>
	private static void CheckHash(byte[] content, string hash)
	{
		string expected = "";
		foreach (byte b in MD5.Create().ComputeHash(content))
		{
			expected += b.ToString("X");
		}
		if (expected != hash)
		{
			throw new SoapException("Wrong hash.", SoapException.ClientFaultCode);
		}
	}

	#endregion
}
