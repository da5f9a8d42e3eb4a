/*
 * Runs the feeder client end to end. Each test makes a fresh temp folder the current directory,
 * saves a configuration there through ClientConfig.Save, and seeds the server's data folder and
 * the local root with files. It then calls ClientMain.Start and checks the moved files, the
 * transfer log, Application.log and the mail folder. The constructor wipes the server data folder
 * so that files from an earlier test are not picked up, and Dispose puts back the current
 * directory before deleting the folder. These tests change process-wide state (current directory
 * and Console.Out), which is why the assembly runs its tests one at a time. SettingsTests checks
 * the save and load round trips of ClientConfig and Common in a folder of their own.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralberel.Net.Client.Feeder;
using Ralberel.Net.Client.Feeder.Config;
using Xunit;

namespace BackEnd.Tests
{
	/// <summary>
	/// Runs ClientMain.Start as the program does, in a folder of its own, against the HttpConnector
	/// stand-in and the SMTP server that run.sh starts.
	/// </summary>
	public class FeederTests : IDisposable
	{
		/// <summary>
		/// Captured before the constructor changes the directory, so Dispose can restore it.
		/// </summary>
		string _previousDirectory = Environment.CurrentDirectory;
		/// <summary>
		/// The "N" format gives 32 hex digits with no hyphens, so each test gets a folder of its
		/// own.
		/// </summary>
		string _folder = Path.Combine(Path.GetTempPath(), "feeder-" + Guid.NewGuid().ToString("N"));
		string _serverData = Environment.GetEnvironmentVariable("HTTPCONNECTOR_DATA");
		/// <summary>
		/// Delivered mail is counted as files in the "new" subfolder of MAIL_DIR.
		/// </summary>
		string _mailDir = Path.Combine(Environment.GetEnvironmentVariable("MAIL_DIR"), "new");

		public FeederTests()
		{
			Directory.CreateDirectory(_folder);
			// The configuration file, Application.log and TemplateError.txt are all used from the
			// current directory, as the helpers below read them from _folder.
			Environment.CurrentDirectory = _folder;
			if (Directory.Exists(_serverData))
			{
				// Removes files left by an earlier test so they are not transferred again.
				Directory.Delete(_serverData, true);
			}
			Directory.CreateDirectory(_serverData);
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = _previousDirectory;
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// RetryDelay 1 and ClosingDelay 0 keep runs short. MailTo and MailCc each hold one local
		/// address and one vendor address, separated by a semicolon, which the failure-mail test
		/// expects to be filtered.
		/// </summary>
		ClientConfig SaveConfig(string serverAddress, string password, int maxRetry, bool sendError)
		{
			ClientConfig config = new ClientConfig();
			config.MaxRetry = maxRetry;
			config.RetryDelay = 1;
			config.ClosingDelay = 0;
			config.HttpProxy = new HttpProxy();
			config.Notification = new NotificationConfig();
			config.Notification.SmtpServer = "localhost";
			config.Notification.MailFrom = "Feeder@Localhost";
			config.Notification.MailTo = "ops@localhost;Support@Vendor.example";
			config.Notification.MailCc = "info@vendor.example;boss@localhost";
			config.Notification.SendError = sendError;
			config.Notification.SendSupport = true;

			HttpConnection connection = new HttpConnection();
			connection.ConnectionName = "test";
			connection.ServerAddress = serverAddress;
			connection.UserName = "feeder";
			connection.Password = password;
			connection.RootPath = Path.Combine(_folder, "root");
			connection.LogPath = Path.Combine(_folder, "log");
			config.Connections.Add(connection);
			// Save writes into the current directory, which is where ClientMain.Start looks for
			// its configuration.
			config.Save();
			return config;
		}

		static void Write(string path, string content)
		{
			// Creates every missing parent folder, so seeded paths can be several levels deep.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
		}

		string ApplicationLog()
		{
			return File.ReadAllText(Path.Combine(_folder, "Application.log"));
		}

		int MailCount()
		{
			// The folder may not exist before the first mail is delivered; in that case the count
			// is 0.
			return Directory.Exists(_mailDir) ? Directory.GetFiles(_mailDir).Length : 0;
		}

		[Fact]
		public void TransferRunMovesFilesBothWays()
		{
			SaveConfig(Environment.GetEnvironmentVariable("FEEDER_SERVER"), "secret", 3, false);
			// Server files wait under a subfolder per partner (A, B) and must arrive in the local
			// import folder. Local export files must arrive in the server's received folder.
			Write(Path.Combine(_serverData, "A", "waiting", "in1.edi"), "order 1");
			// The newline and the non-ASCII character must survive the download unchanged.
			Write(Path.Combine(_serverData, "B", "waiting", "in2.edi"), "order 2\n\u00e9");
			Write(Path.Combine(_folder, "root", "A", "export", "out1.edi"), "invoice 1");
			Write(Path.Combine(_folder, "root", "B", "export", "out2.edi"), "invoice 2");
			// Taken before the run, to bound the Application.log stamp afterwards.
			DateTime started = DateTime.Now;

			new ClientMain().Start();

			Assert.Equal("invoice 1", File.ReadAllText(Path.Combine(_serverData, "A", "received", "out1.edi")));
			Assert.Equal("invoice 2", File.ReadAllText(Path.Combine(_serverData, "B", "received", "out2.edi")));
			Assert.Equal("order 1", File.ReadAllText(Path.Combine(_folder, "root", "A", "import", "in1.edi")));
			Assert.Equal("order 2\n\u00e9", File.ReadAllText(Path.Combine(_folder, "root", "B", "import", "in2.edi")));
			Assert.Empty(Directory.GetFiles(Path.Combine(_folder, "root", "A", "export")));
			Assert.Empty(Directory.GetFiles(Path.Combine(_serverData, "A", "waiting")));

			// Single fails unless the log folder holds exactly one .log file.
			string[] lines = File.ReadAllLines(Directory.GetFiles(Path.Combine(_folder, "log"), "*.log").Single());
			// Each line reads stamp, direction, file name, partner subfolder and status, separated
			// by tabs.
			Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\tSend\tout1\.edi\tA\tTransferred$", lines[0]);
			Assert.Contains("\tReceive\tin2.edi\tB\tTransferred", lines[3]);
			// One pass only: a clean run does not retry.
			Assert.Single(Regex.Matches(ApplicationLog(), "Connection name: test"));
			Assert.DoesNotContain("An error occurs", ApplicationLog());
			// Application.log stamps in 24-hour time, as the transfer log does.
			DateTime stamp = DateTime.ParseExact(ApplicationLog().Substring(0, 19), "yyyy/MM/dd HH:mm:ss", null);
			// The stamp is truncated to whole seconds, so it can fall up to a second before
			// started.
			Assert.InRange(stamp, started.AddSeconds(-1), DateTime.Now);
		}

		[Fact]
		public void InvalidConnectionIsReportedWithoutMail()
		{
			// An empty password makes the connection invalid; with MaxRetry 1 and SendError false,
			// the run is expected to stop after one pass and send no mail.
			SaveConfig(Environment.GetEnvironmentVariable("FEEDER_SERVER"), "", 1, false);
			int mails = MailCount();

			new ClientMain().Start();

			Assert.Contains("Check config for missing values !!", ApplicationLog());
			Assert.Contains("An error occurs during the execution of the application.", ApplicationLog());
			// The root folder is never created, which shows that no transfer was tried.
			Assert.False(Directory.Exists(Path.Combine(_folder, "root")));
			Assert.Equal(mails, MailCount());
		}

		[Fact]
		public void UnreachableServerRunsMaxRetryPasses()
		{
			// Nothing is expected to answer on port 1. With MaxRetry 2 the run should make two
			// passes with one restart between them.
			SaveConfig("http://127.0.0.1:1/httpconnector01.asmx", "secret", 2, false);

			new ClientMain().Start();

			string log = ApplicationLog();
			Assert.Equal(2, Regex.Matches(log, "Connection name: test").Count);
			Assert.Single(Regex.Matches(log, "The application is restarting..."));
			Assert.Contains("The application will automatically retry in 1s.", log);
		}

		/// <summary>
		/// Console output that takes a file out of the import folder when the program announces a
		/// retry, as the EDI system that reads the folder would.
		/// </summary>
		class ConsumeOnRetry : StringWriter
		{
			/// <summary>
			/// Set through the object initializer when the writer is installed.
			/// </summary>
			public string FilePath;

			/// <summary>
			/// The text is not stored; this writer only reacts to the retry announcement by
			/// deleting the file.
			/// </summary>
			public override void Write(string value)
			{
				if (value.Contains("will automatically retry")) File.Delete(FilePath);
			}
		}

		[Fact]
		public void DownloadThatCannotBeMovedIsFetchedAgainOnRetry()
		{
			// SendError is on here, so the unchanged mail count at the end shows the clean second
			// pass sent nothing.
			SaveConfig(Environment.GetEnvironmentVariable("FEEDER_SERVER"), "secret", 3, true);
			Write(Path.Combine(_serverData, "A", "waiting", "in1.edi"), "order 1");
			string imported = Path.Combine(_folder, "root", "A", "import", "in1.edi");
			// This file with the same name already sits in the import folder when the first pass
			// runs; ConsumeOnRetry deletes it when the retry is announced.
			Write(imported, "order 0");
			int mails = MailCount();
			TextWriter console = Console.Out;
			Console.SetOut(new ConsumeOnRetry { FilePath = imported });
			try
			{
				new ClientMain().Start();
			}
			finally
			{
				// Restored in finally, so later tests write to the real console even if Start
				// throws.
				Console.SetOut(console);
			}

			// The server keeps the file that the first pass could not move; the second pass
			// brings it in and, being clean, ends the run without a mail.
			Assert.Equal("order 1", File.ReadAllText(imported));
			Assert.Equal(2, Regex.Matches(ApplicationLog(), "Connection name: test").Count);
			Assert.Equal(mails, MailCount());
		}

		[Fact]
		public void FailedRunMailsTheTemplateWithTheTrace()
		{
			// The empty password fails the run in one pass, and SendError makes it mail the
			// failure.
			SaveConfig(Environment.GetEnvironmentVariable("FEEDER_SERVER"), "", 1, true);
			// The first line of the template is expected as the subject and the rest in the body,
			// as the asserts on Subject and "See the trace." show.
			File.WriteAllText(Path.Combine(_folder, "TemplateError.txt"), "Feeder failed\r\nSee the trace.\r\n");
			int mails = MailCount();

			new ClientMain().Start();

			Assert.Contains("Notification succesfully sent.", ApplicationLog());
			// trace.log must not be left in the folder, although the mail mentions it.
			Assert.False(File.Exists(Path.Combine(_folder, "trace.log")));
			Assert.Equal(mails + 1, MailCount());
			// The folder may hold mails from earlier tests, so the newest by write time is the one
			// this run sent.
			string mail = File.ReadAllText(Directory.GetFiles(_mailDir).OrderBy(f => File.GetLastWriteTimeUtc(f)).Last());
			// The sender is expected in lower case, angle brackets are optional, and \r? allows
			// CRLF lines; (?m) anchors ^ and $ per line.
			Assert.Matches(@"(?m)^From: <?feeder@localhost>?\r?$", mail);
			Assert.Matches(@"(?m)^To: <?ops@localhost>?\r?$", mail);
			// Vendor addresses are taken out, and support is not copied with a short retry delay.
			Assert.Matches(@"(?m)^Cc: <?boss@localhost>?\r?$", mail);
			// Lowering the text catches the vendor domain in any casing.
			Assert.DoesNotContain("vendor.example", mail.ToLower());
			Assert.Matches(@"(?m)^Subject: Feeder failed\r?$", mail);
			Assert.Contains("See the trace.", mail);
			Assert.Contains("trace.log", mail);
		}
	}

	/// <summary>
	/// Works in its own temp folder, since Configuration.xml is read and written in the current
	/// directory.
	/// </summary>
	public class SettingsTests : IDisposable
	{
		string _previousDirectory = Environment.CurrentDirectory;
		string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));

		public SettingsTests()
		{
			Directory.CreateDirectory(_folder);
			Environment.CurrentDirectory = _folder;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = _previousDirectory;
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void ClientConfigSaveThenLoad()
		{
			// Each value set here differs from the default that
			// ClientConfigLoadWithoutFileKeepsDefaults checks, so a field that fails to load shows
			// up.
			ClientConfig config = new ClientConfig();
			config.MaxRetry = 5;
			config.RetryDelay = 300;
			config.ClosingDelay = 0;
			config.HttpProxy = new HttpProxy();
			config.HttpProxy.Address = "proxy.local";
			config.HttpProxy.Port = 3128;
			config.Notification = new NotificationConfig();
			config.Notification.SmtpServer = "mail.local";
			config.Notification.MailCc = "a@b.c";
			config.Notification.SendSupport = true;
			HttpConnection connection = new HttpConnection();
			connection.ConnectionName = "one";
			connection.RootPath = "/srv/feeder";
			config.Connections.Add(connection);
			config.Save();

			ClientConfig loaded = new ClientConfig();
			loaded.Load();

			Assert.Equal(5, loaded.MaxRetry);
			Assert.Equal(300, loaded.RetryDelay);
			Assert.Equal(0, loaded.ClosingDelay);
			Assert.Equal("proxy.local", loaded.HttpProxy.Address);
			Assert.Equal(3128, loaded.HttpProxy.Port);
			Assert.Equal("mail.local", loaded.Notification.SmtpServer);
			Assert.Equal("a@b.c", loaded.Notification.MailCc);
			Assert.True(loaded.Notification.SendSupport);
			// SendError is never set, so it must come back false.
			Assert.False(loaded.Notification.SendError);
			HttpConnection loadedConnection = (HttpConnection) loaded.Connections[0];
			Assert.Equal("one", loadedConnection.ConnectionName);
			Assert.Equal("/srv/feeder", loadedConnection.RootPath);
			// ServerAddress is never set, and the loaded connection is expected to carry this
			// default address.
			Assert.Equal("http://httpconnector.example/httpconnector01.asmx", loadedConnection.ServerAddress);
			// Blank values come back as the empty string, which IsValid refuses.
			Assert.False(loadedConnection.IsValid());
		}

		[Fact]
		public void ClientConfigLoadWithoutFileKeepsDefaults()
		{
			// A Configuration.xml that is not XML is expected to leave every default in place,
			// without Load throwing.
			File.WriteAllText("Configuration.xml", "not xml");
			ClientConfig config = new ClientConfig();
			config.Load();

			Assert.Equal(3, config.MaxRetry);
			Assert.Equal(60, config.RetryDelay);
			Assert.Equal(10, config.ClosingDelay);
			Assert.Empty(config.Connections);
			// Notification must exist by default, with an empty SmtpServer.
			Assert.Equal("", config.Notification.SmtpServer);
		}

		[Fact]
		public void CommonSaveThenLoadDataSet()
		{
			DataSet dataSet = new DataSet("Configuration");
			DataTable table = dataSet.Tables.Add("Connections");
			table.Columns.Add("ConnectionName", typeof(string));
			table.Columns.Add("Port", typeof(int));
			table.Rows.Add("one", 8080);

			Common.SaveDataSet(dataSet);
			DataSet loaded = Common.LoadDataSet();

			Assert.Equal("one", loaded.Tables["Connections"].Rows[0]["ConnectionName"]);
			// Comparing with the int 8080 only passes if the Port column comes back typed as int,
			// not as text.
			Assert.Equal(8080, loaded.Tables["Connections"].Rows[0]["Port"]);
		}
	}
}
