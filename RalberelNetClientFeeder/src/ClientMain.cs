/*
 * Runs the client's upload passes: it loads the configuration, resets Application.log as the only
 * trace listener, then for each configured connection runs an HttpClient whose Report and
 * Transfered events feed script_Report and script_Transfered. Each connection with a LogPath gets
 * a tab-separated report of the files its client transferred. A pass that hits an error is
 * repeated after RetryDelay seconds until MaxRetry passes have run. If the last pass still failed,
 * the accumulated TraceString is saved to trace.log and mailed with the config files through
 * Notification.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web.Services;

using Ralberel.Net.Client.Feeder.Config;

namespace Ralberel.Net.Client.Feeder
{
	public class ClientMain
	{
		#region Fields

		/// <summary>
		/// Filled by script_Transfered while a client runs and read back to write that connection's
		/// report log.
		/// </summary>
		public ArrayList TransferedFiles = new ArrayList();
		/// <summary>
		/// Copy of every reported message, each followed by an extra "\r\n", that becomes the
		/// trace.log attachment of the error mail.
		/// </summary>
		public string TraceString = "";
		public FileStream TraceFile = null;

		#endregion

		#region Methods

		public void Start()
		{
			// Lit la configuration depuis le fichier client.config.
			ClientConfig config = new ClientConfig();
			config.Load();

			// Initialise les variables de travail.
			bool end = false;
			// Cleared at the start of each pass, so a clean pass ends the run without a mail.
			bool error = false;
			// Counts passes, so it can be compared against config.MaxRetry.
			int step = 0;

			// Resolved against the current directory, which is also where trace.log and the mail
			// attachments are looked up.
			string logFile = Path.Combine(Environment.CurrentDirectory, "Application.log");

			// Efface le log de la derniere utilisation.
			File.Delete(logFile);

			// Clearing first makes Application.log the only Trace output, and the listener added
			// here is the one closed through Listeners[0] at the end.
			Trace.Listeners.Clear();
			Trace.Listeners.Add(new TextWriterTraceListener(new FileStream(logFile, FileMode.OpenOrCreate)));

			#region Prologue

			script_Report("Start of EDI Feeder Client Application\r\n");
			script_Report("\r\n");
			// Builds "Major.Minor.Build" from the assembly version, for example 1.2.30 gives
			// "1.2.30"; the revision number is left out.
			script_Report("   EDI Feeder client version: " + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + "\r\n");
			script_Report("   See in '" + Environment.CurrentDirectory + "'\r\n");
			script_Report("   for config and application log.\r\n");
			script_Report("\r\n");
			script_Report("Developed by Ralberel Technologies (2006).\r\n");
			script_Report("\r\n");

			#endregion

			// Envoi les fichiers vers le serveur distant via HTTP.
			while (!end)
			{
				step++;
				// Only the last pass's error flag decides the retry and the error mail.
				error = false;

				// This try encloses the whole connection loop, so an exception from one client
				// skips the connections after it for this pass.
				try
				{
					foreach (HttpConnection connection in config.Connections)
					{
						HttpClient client = new HttpClient();
						client.HttpConnection = connection;
						client.HttpProxy = config.HttpProxy;

						script_Report("Protocol: HTTP\r\n");
						script_Report("Connection name: " + connection.ConnectionName + "\r\n");

						// An invalid connection is reported and marked as an error but does not
						// stop the other connections from running.
						if (!client.HttpConnection.IsValid())
						{
							script_Report("\r\n");
							script_Report("Check config for missing values !!\r\n");

							// Enregistre l'erreur pour n'envoyer qu'un seul mail.
							error = true;
						}
						else
						{
							// Reset before each client runs, so each connection's report lists
							// only the files that client transferred.
							TransferedFiles = new ArrayList();

							// A new client is built for each connection, so the handlers are
							// attached once per client.
							client.Report += new Common.ReportMessage(script_Report);
							client.Transfered += new Common.FileTransfered(script_Transfered);
							client.Start();

							// Envoi un rapport sous forme de fichier texte.
							if (connection.LogPath != "")
							{
								try
								{
									string dataPath = connection.LogPath;
									// The name has minute precision, so two runs within the same
									// minute, or two connections sharing the folder, append to the
									// same file.
									string logFileName = Path.Combine(dataPath, DateTime.Now.ToString("yyyyMMdd-HHmm") + ".log");

									// No folder or file is created when nothing was transferred.
									if (TransferedFiles.Count != 0)
									{
										if (!Directory.Exists(dataPath))
										{
											Directory.CreateDirectory(dataPath);
										}

										// Opened in append mode, so an existing file with the same
										// minute-stamped name gets more lines instead of being
										// replaced.
										using (StreamWriter file = new StreamWriter(logFileName, true))
										{
											foreach (MessageFile message in TransferedFiles)
											{
												file.Write(message.TimeStamp.ToString("yyyy/MM/dd HH:mm:ss") + "\t");
												// Any direction other than Send, None included, is
												// written as Receive.
												file.Write((message.Direction == TransferDirection.Send ? "Send\t" : "Receive\t"));
												file.Write(message.FileName + "\t");
												file.Write(message.ClientName + "\t");
												file.WriteLine("Transferred");
											}

											file.Flush();
										}

										script_Report("\r\n");
										script_Report("Log file succefully created.\r\n");
										script_Report("\r\n");
									}
									else
									{
										script_Report("\r\n");
										script_Report("No transaction to log.\r\n");
										script_Report("Log file not created.\r\n");
										script_Report("\r\n");
									}
								}
								catch
								{
									// Only failures while writing the report are caught here; they
									// do not set error, so they neither cause a retry nor a mail.
									script_Report("\r\n");
									script_Report("An error occurs during the the writing of the log file.\r\n");
									script_Report("\r\n");
								}
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Enregistre l'erreur pour n'envoyer qu'un seul mail.
					error = true;

					script_Report("\r\n");
					script_Report(exception.Source + "\r\n");
					script_Report(exception.Message + "\r\n");
					script_Report(exception.StackTrace + "\r\n");
					script_Report(exception.InnerException + "\r\n");
				}

				// Arrete le programme apres un nombre défini d'essais infructueux.
				if (step >= config.MaxRetry)
				{
					end = true;
				}
				else if (error)
				{
					// Relance le programme.
					end = false;

					script_Report("\r\n");
					script_Report("\r\n");
					script_Report("An error occurs during the execution of the application.\r\n");

					if (config.RetryDelay > 0)
					{
						// Ends with "\r" rather than a newline, so the console countdown that
						// follows overwrites this line.
						script_Report("The application will automatically retry in " + config.RetryDelay.ToString() + "s.\r");
						for (int i = config.RetryDelay; i > 0; i--)
						{
							// The carriage return rewrites the same console line once per second,
							// for example 5s, 4s and so on down to 1s, and the trailing spaces
							// clear any longer previous text.
							Console.Write("The application will automatically retry in " + i + "s.     \r");
							System.Threading.Thread.Sleep(1000);
						}
						// Blanks the countdown line before the restart messages are printed.
						Console.Write("                                                          \r");
						script_Report("\r\n");
					}
					script_Report("\r\n");
					script_Report("The application is restarting...\r\n");
					script_Report("\r\n");
				}
				else
				{
					end = true;
				}
			}

			#region Epilogue

			// Still set only if the final pass failed.
			if (error)
			{
				script_Report("An error occurs during the execution of the application.\r\n");
				script_Report("Check the file: '" + logFile + "' for more informations.\r\n");

				if (config.Notification.SendError)
				{
					try
					{
						// Sauve la trace dans un fichier temporaire.
						if (File.Exists("trace.log"))
						{
							File.Delete("trace.log");
						}
						// A relative path, so it lands in the current directory where the
						// attachment path below expects it.
						using (StreamWriter file = new StreamWriter("trace.log"))
						{
							file.Write(TraceString);
						}

						// Envoi le rapport d'erreur par mail.
						Notification notification = new Notification();

						// Lower-casing first lets the Replace calls below match the excluded
						// addresses whatever their case in the config; removal leaves empty
						// entries between the semicolons, which Notification.Send skips.
						string mailTo = config.Notification.MailTo.ToLower();
						string mailCc = config.Notification.MailCc.ToLower();

						// Supprime les adresses du support des mails destinataires.
						// Par courtoisie, au cas ou l'application ne ferait que boucler.
						mailTo = mailTo.Replace("support@vendor.example", "");
						mailTo = mailTo.Replace("developer@vendor.example", "");
						mailTo = mailTo.Replace("info@vendor.example", "");

						mailCc = mailCc.Replace("support@vendor.example", "");
						mailCc = mailCc.Replace("developer@vendor.example", "");
						mailCc = mailCc.Replace("info@vendor.example", "");

						// Envoi le rapport au support si le delai est suffisant.
						if (config.Notification.SendSupport && config.RetryDelay >= 300 && config.MaxRetry >= 3)
						{
							mailCc += ";support@vendor.example";
						}

						notification.SMTPServer = config.Notification.SmtpServer;
						notification.From = config.Notification.MailFrom.ToLower();
						notification.To = mailTo;
						notification.Cc = mailCc;
						notification.Template = "TemplateError.txt";
						notification.Attachments.Add(Path.Combine(Environment.CurrentDirectory, "Albeza_Belvano_Client.exe.config"));
						notification.Attachments.Add(Path.Combine(Environment.CurrentDirectory, "trace.log"));
						notification.Attachments.Add(Path.Combine(Environment.CurrentDirectory, "clients.xml"));
						// If sending throws, the catch below runs and trace.log is left in place.
						notification.Send();

						// Efface la trace enregistree dans un fichier temporaire.
						if (File.Exists("trace.log"))
						{
							File.Delete("trace.log");
						}

						script_Report("Notification succesfully sent.\r\n");
					}
					catch(Exception exception)
					{
						script_Report("An error occurs during the notification process.\r\n");
						script_Report(exception.Message + "\r\n");
					}
				}
			}

			script_Report("\r\n");
			script_Report("End of EDI Feeder Client Application\r\n");
			if (config.ClosingDelay > 0)
			{
				script_Report("Wait " + config.ClosingDelay.ToString() + "s before closing the application.\r\n");
				// ClosingDelay is in seconds, hence the conversion to milliseconds.
				System.Threading.Thread.Sleep(config.ClosingDelay * 1000);
			}

			Trace.Flush();
			// Closing the listener releases the Application.log stream it wraps.
			Trace.Listeners[0].Close();

			#endregion
		}

		#endregion

		#region Scripting

		/// <summary>
		/// Each message goes to three places: the timestamped trace log, the console as-is, and
		/// TraceString.
		/// </summary>
		private void script_Report(string message)
		{
			Trace.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " - " + message);
			Console.Write(message);
			TraceString += message + "\r\n";
		}

		private void script_Transfered(MessageFile messageFile)
		{
			// Handler for a client's Transfered event; it runs during client.Start and fills the
			// list the report log is written from.
			TransferedFiles.Add(messageFile);
		}

		#endregion
	}
}
