/*
 * Tests the example web site at EXAMPLE_URL over HTTP. Send builds a request, with an optional
 * Basic Authorization header and an optional URL-encoded form body, and returns the response even
 * for an error status. Page signs in with the accepted account, asserts 200 OK and returns the
 * body. Form rebuilds a postback body from a page's HTML, as a browser would post it, so hidden
 * fields travel along with the edits. WebRuleTests calls AuthBasic and DropDownSelectValue
 * directly, without the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using Albeza.Tools;
using Albeza.Tools.Web.Security;
using Xunit;

namespace BackEnd.Tests
{
	/// <summary>
	/// Over HTTP against the AlbezaTools example that run.sh serves: AuthBasic, the e-controls,
	/// WebUtils and Utils.GetAppConfig in a page.
	/// </summary>
	public class WebTests
	{
		static string Url = Environment.GetEnvironmentVariable("EXAMPLE_URL");

		static HttpWebResponse Send(string url, string user, string password, string form)
		{
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
			if (user != null)
			{
				// Basic credentials are base64 of "user:password" in ASCII.
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
			}
			if (form != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] body = Encoding.ASCII.GetBytes(form);
				// Method and content type must be set before the body is written, and the body
				// must be written before GetResponse.
				request.GetRequestStream().Write(body, 0, body.Length);
			}
			try
			{
				return (HttpWebResponse) request.GetResponse();
			}
			catch (WebException exception)
			{
				// An error status raises WebException, whose Response still carries the status and
				// headers the tests check.
				return (HttpWebResponse) exception.Response;
			}
		}

		static string Page(string url, string form)
		{
			using (HttpWebResponse response = Send(url, "jdoe", "PASSWORD_PLACEHOLDER", form))
			{
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				// The body is read in full before the using block disposes the response.
				return new StreamReader(response.GetResponseStream()).ReadToEnd();
			}
		}

		/// <summary>
		/// What a browser posts for the page's form when Submit is pressed, with some fields
		/// changed.
		/// </summary>
		static string Form(string page, Dictionary<string, string> changes)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// Name and value are only picked up when written in double quotes inside the input
			// tag.
			foreach (Match input in Regex.Matches(page, "<input ([^>]*)>"))
			{
				string attributes = input.Groups[1].Value;
				string name = Regex.Match(attributes, "name=\"([^\"]*)\"").Groups[1].Value;
				string value = HttpUtility.HtmlDecode(Regex.Match(attributes, "value=\"([^\"]*)\"").Groups[1].Value);
				bool isChoice = Regex.IsMatch(attributes, "type=\"(checkbox|radio)\"");
				// As in a browser, an unchecked checkbox or radio is left out, and a checked one
				// with no value posts "on".
				if (!isChoice || attributes.Contains("checked"))
				{
					fields[name] = isChoice && value == "" ? "on" : value;
				}
			}
			// Each select is paired with the first option marked selected that follows its name.
			foreach (Match select in Regex.Matches(page, "<select name=\"([^\"]*)\"[\\s\\S]*?<option selected=\"selected\" value=\"([^\"]*)\""))
			{
				fields[select.Groups[1].Value] = select.Groups[2].Value;
			}
			foreach (KeyValuePair<string, string> change in changes)
			{
				// A null change removes the field, which is how an unchecked box is posted.
				if (change.Value == null) fields.Remove(change.Key); else fields[change.Key] = change.Value;
			}
			// Fields are URL-encoded and joined with &, one value per name.
			return string.Join("&", fields.Select(field => HttpUtility.UrlEncode(field.Key) + "=" + HttpUtility.UrlEncode(field.Value)).ToArray());
		}

		[Fact]
		public void NoOrWrongCredentialsAreChallenged()
		{
			// The password runs to the end, past any colon.
			foreach (string password in new string[] {null, "wrong", "PASSWORD_PLACEHOLDER:more"})
			{
				using (HttpWebResponse response = Send(Url, password == null ? null : "jdoe", password, null))
				{
					Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
					Assert.Equal("Basic Realm=\"AlbezaTools example\"", response.Headers["WWW-Authenticate"]);
				}
			}
		}

		[Fact]
		public void AcceptedUserSeesTheEditablePage()
		{
			string page = Page(Url, null);

			Assert.Contains("Signed in as jdoe.", page);
			Assert.Contains("Hello from the app settings.", page);
			// The first row's Name box is expected with the value Bolt and the name
			// Rows$ctl00$Name.
			Assert.Contains("value=\"Bolt\" name=\"Rows$ctl00$Name\"", page);
			Assert.Matches("name=\"Rows\\$ctl01\\$Active\" />", page);
			Assert.Matches("<option selected=\"selected\" value=\"B\">Blue</option>", page);
			// Radio buttons carry underscore names, unlike the $ names of the other fields.
			Assert.Contains("name=\"Rows_ctl01_Size\" value=\"L\" checked>", page);
			// The date picker image must be served with 200, at a path resolved against the page
			// URL.
			Page(new Uri(new Uri(Url), "images/Date_picker.gif").ToString(), null);
		}

		[Fact]
		public void ReadOnlyViewWritesTheValuesAsText()
		{
			string page = Page(Url + "?mode=view", null);

			Assert.DoesNotContain("type=\"text\"", page);
			Assert.DoesNotContain("<select", page);
			Assert.DoesNotContain("type=\"radio\"", page);
			// In view mode, values are written as plain text and booleans as no.gif images.
			Assert.Matches("\\s+Nut\\s+15/11/2023\\s+<img src=\"no.gif\" border=\"0\" />\\s+Blue\\s+<img src=\"no.gif\"", page);
		}

		[Fact]
		public void PostBackKeepsTheEditedValues()
		{
			// Renames the first row, unchecks its Active box, sets its color to G and its size to
			// L, and gives the second row a leap-day date.
			string form = Form(Page(Url, null), new Dictionary<string, string> {
				{"Rows$ctl00$Name", "Big bolt"}, {"Rows$ctl00$Active", null}, {"Rows$ctl00$Color", "G"},
				{"Rows_ctl00_Size", "L"}, {"Rows$ctl01$Date", "29/02/2024"}});

			string page = Page(Url, form);

			Assert.Contains("Page valid: True", page);
			// Each row is expected to be echoed as name; date; active flag; color code and name;
			// size.
			Assert.Contains("Big bolt; 03/04/2024; active False; G Green; size L", page);
			Assert.Contains("Nut; 29/02/2024; active False; B Blue; size L", page);
			Assert.Contains("value=\"Big bolt\"", page);
		}

		[Fact]
		public void BadDateMakesThePageInvalid()
		{
			// The 31st of February must fail date validation and show the message asserted below.
			string form = Form(Page(Url, null), new Dictionary<string, string> {{"Rows$ctl01$Date", "31/02/2024"}});

			string page = Page(Url, form);

			Assert.Contains("Page valid: False", page);
			Assert.Contains("The date must read dd/mm/yyyy.", page);
		}
	}

	public class WebRuleTests
	{
		/// <summary>
		/// A subclass is used so the test can call AuthenticateAgent.
		/// </summary>
		class AccountCheck : AuthBasic
		{
			public bool Accepts(string username, string password)
			{
				string[] groups;
				// A null first argument is passed; the groups are not checked.
				return AuthenticateAgent(null, username, password, out groups);
			}
		}

		[Fact]
		public void WithoutAccountSettingsNoOneIsAccepted()
		{
			// With no account settings in the test process, even the site's accepted account must
			// be refused.
			Assert.False(new AccountCheck().Accepts("jdoe", "PASSWORD_PLACEHOLDER"));
		}

		[Fact]
		public void DropDownSelectValueLeavesOneItemSelected()
		{
			DropDownList list = new DropDownList();
			list.Items.Add("A");
			list.Items.Add("B");
			// Selecting B after A must clear A, and a value that matches no item leaves B
			// selected.
			Utils.DropDownSelectValue(list, "A");
			Utils.DropDownSelectValue(list, "B");
			Utils.DropDownSelectValue(list, "missing");

			Assert.Equal("B", list.SelectedValue);
			Assert.Single(list.Items.Cast<ListItem>().Where(item => item.Selected));
		}
	}
}
