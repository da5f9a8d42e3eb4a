using System;
using System.Web;
using System.Text;
using System.Configuration;
using System.Security.Principal;
namespace Albeza.Tools.Web.Security
{
	/// <summary>
	/// Summary description for AuthBasic.
	/// </summary>
	public class AuthBasic : IHttpModule
	{
		public AuthBasic()
		{}
		public void Dispose()
		{}
	
		public void Init(HttpApplication application)
		{
			// Credentials are checked in AuthenticateRequest. EndRequest then adds the challenge
			// header to any 401 response.
			application.AuthenticateRequest += new EventHandler(this.OnAuthenticateRequest);
			application.EndRequest += new EventHandler(this.OnEndRequest);
		}
	
		public void OnAuthenticateRequest(Object source, EventArgs eventArgs)
		{
			HttpApplication  app = (HttpApplication)source;
	            
			// get auth token
			string authStr = app.Request.Headers["Authorization"];
	            
			if (authStr == null || authStr.Length == 0)
			{
				// No credentials; anonymous request
				AccessDenied(app);
				return;
			}
	            
                
			authStr = authStr.Trim();
			// The header must begin with "Basic " and carry something after the space.
			if (authStr.IndexOf("Basic ", 0) != 0)
			{
				AccessDenied(app);
				return;
			}

			string  unencoded;
			string  [] userPass;
			string  username;
			string  password;
			string [] userGroups;
			// "Basic " is 6 characters (5 letters and a space), so Substring(6) leaves only the
			// Base64 user:password part.
			byte [] myBytes;
			try
			{
				myBytes = Convert.FromBase64String(authStr.Substring(6));
			}
			catch (FormatException)
			{
				AccessDenied(app);
				return;
			}
			// ASCII decoding turns bytes above 127 into '?'.
			ASCIIEncoding decoder=new ASCIIEncoding();
			unencoded=decoder.GetString(myBytes);
	            
			// parse user name and password; the password runs from the first colon to the end
			userPass = unencoded.Split(new char[] {':'}, 2);
			if (userPass.Length < 2)
			{
				AccessDenied(app);
				return;
			}
			username = userPass[0];
			password = userPass[1];
	            
			if (AuthenticateAgent(app, username, password, out userGroups))
			{
				// The second argument becomes the identity's AuthenticationType. The groups from
				// AuthenticateAgent become the principal's roles.
				IIdentity userIdentity = new GenericIdentity(username, "HTTPAuth.Components.AuthBasic");
				IPrincipal userPrincipal = new GenericPrincipal(userIdentity, userGroups);
	                
				// Put the principal on the current HTTP context  
				app.Context.User = userPrincipal;
			}
			else
			{
				AccessDenied(app);
			}
	            
			}

		public void OnEndRequest(System.Object source, System.EventArgs eventArgs)
		{
			HttpApplication  app = (HttpApplication)source;
	            
			// This also covers 401s set by AccessDenied, so every rejection carries a challenge.
			if (app.Response.StatusCode==401)
			{
				// Signal the browser to send over credentials (Basic, for various realms)
				String realm=string.Format("Basic Realm=\"{0}\"", ConfigurationSettings.AppSettings["HTTPAuth.Components.AuthBasic_Realm"]);
				app.Response.AppendHeader("WWW-Authenticate", realm); // Ask for the credentials    //
			}    
		}

		///  <devdoc>
		///      Signal to the client that authentication failed.
		///      httpapplication.completerequest is used to ensure that
		///      no extra bytes are sent after the 401 transmission.
		///  </devdoc>
	 
		private void    AccessDenied(HttpApplication app)
		{
			app.Response.StatusCode = 401; //HttpStatus.Unauthorized;              
			app.Response.StatusDescription = "Access Denied";
			app.Response.Write("401 Access Denied");
			//app.Response.End() and app.Response.Close() may cause exception. Instead, app.CompleteRequest
			app.CompleteRequest();
		}

		/// <summary>
		/// Override this to check credentials. The groups returned become role names for IsInRole.
		/// </summary>
		protected  virtual bool AuthenticateAgent(HttpApplication app, string username, string password, out string [] groups)
		{
			// The one account comes from the app settings; without them no one is accepted.
			groups = new string [] {"Admin","Users"};

			if (username==ConfigurationSettings.AppSettings["HTTPAuth.Components.AuthBasic_User"] && password==ConfigurationSettings.AppSettings["HTTPAuth.Components.AuthBasic_Password"])
				return true;
			return false;
		}

	}
}
