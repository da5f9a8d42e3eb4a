/*
 * Unit tests of the Utils static helpers, grouped by area: text, random strings, dates, file
 * paths, conversions and app settings. Dates are read and shown day first. GetAppConfig is run in
 * a separate AppDomain that loads this test assembly's config file. The assembly attribute turns
 * off parallel test runs for every class in the assembly. The other test classes need this, since
 * they change the current directory and Console.Out and reuse the same tables.
 */
using System;
using System.Linq;
using Albeza.Tools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
	public class UtilsTextTests
	{
		[Fact]
		public void ReplaceZonePutsNewZoneInPlaceOfEachZone()
		{
			// Each zone is replaced whole, its markers included, whatever its length: "[x]" and
			// "[yy]" both become "<b>".
			Assert.Equal("a<b>c<b>d", Utils.ReplaceZone("a[x]c[yy]d", "[", "]", "<b>"));
			// The inserted text holds a start marker; it is not searched again.
			Assert.Equal("a[b", Utils.ReplaceZone("a[x]b", "[", "]", "["));
			// A start marker with no end marker leaves the rest as it is.
			Assert.Equal("a-b[c", Utils.ReplaceZone("a[x]b[c", "[", "]", "-"));
		}

		[Fact]
		public void ReplaceIgnoresCaseAndKeepsTheRest()
		{
			// Both casings of "hello" are replaced, and the rest of the text is kept as it was.
			Assert.Equal("x x World", Utils.Replace("Hello HELLO World", "hello", "x"));
			Assert.Equal("nothing", Utils.Replace("nothing", "zz", "x"));
		}

		[Fact]
		public void EmailChecks()
		{
			Assert.True(Utils.IsValidEmail(" John.Doe@Example.com "));
			Assert.False(Utils.IsValidEmail("a@b..c"));
			Assert.False(Utils.IsValidEmail("a+b@c.d"));
			Assert.False(Utils.IsValidEmail("a@b@c.d"));
			Assert.False(Utils.IsValidEmail("a@bc"));
			Assert.True(Utils.IsEmail("a+b@c.d"));
			Assert.False(Utils.IsEmail("a b@c.d"));
			Assert.False(Utils.IsEmail("ab@cd"));
		}

		[Fact]
		public void ToAsciiReplacesOtherCharacters()
		{
			// é is outside ASCII and becomes '?', so the length stays the same.
			Assert.Equal("caf? ok", Utils.ToASCII("café ok"));
		}
	}

	public class UtilsRandomTests
	{
		[Fact]
		public void GetRandomNumberGivesEveryDigit()
		{
			// Seed 1 makes the output repeatable, and 300 digits are enough for all ten to appear
			// with this seed.
			string digits = Utils.GetRandomNumber(new Random(1), 300);
			Assert.Equal(300, digits.Length);
			Assert.Equal("0123456789", new string(digits.Distinct().OrderBy(c => c).ToArray()));
			// With no arguments the length defaults to 8.
			Assert.Equal(8, Utils.GetRandomNumber().Length);
		}

		[Fact]
		public void GetRandomCharsGivesLettersButIAndL()
		{
			string chars = Utils.GetRandomChars(new Random(1), 2000);
			Assert.Equal(2000, chars.Length);
			// Every character must be an ASCII letter other than 'I' and 'l'.
			Assert.All(chars, c => Assert.True(char.IsLetter(c) && c < 128 && c != 'I' && c != 'l', c.ToString()));
			Assert.Contains('z', chars);
			Assert.Contains('A', chars);
			Assert.Equal(8, Utils.GetRandomChars().Length);
		}
	}

	public class UtilsDateTests
	{
		[Fact]
		public void ModuloKeepsTheSignOfTheNumber()
		{
			Assert.Equal(1, Utils.Modulo(7, 3));
			// The result takes the sign of the first number: -7 mod 3 gives -1, as C#'s % does,
			// not 2.
			Assert.Equal(-1, Utils.Modulo(-7, 3));
		}

		[Fact]
		public void GetLastDayOfMonth()
		{
			// A leap year ends February on the 29th, the year after on the 28th.
			Assert.Equal(new DateTime(2024, 2, 29), Utils.GetLastDayOfMonth(2, 2024));
			Assert.Equal(new DateTime(2023, 2, 28), Utils.GetLastDayOfMonth(2, 2023));
			Assert.Equal(new DateTime(2023, 4, 30), Utils.GetLastDayOfMonth(4, 2023));
			// An invalid month gives the current time instead of throwing.
			Assert.Equal(DateTime.Now.Date, Utils.GetLastDayOfMonth(13, 2023).Date);
		}

		[Fact]
		public void WeekOfYearStartsFromTheDatesOwnYear()
		{
			// 2021 starts on a Friday, 2026 on a Thursday: the same day of the year falls in
			// another week.
			Assert.Equal(2, Utils.WeekOfYear(new DateTime(2021, 1, 4)));
			// Weeks run Monday to Sunday, and the first days of the year form week 1. The fourth
			// day of the year is a Monday in the first case, which opens week 2, and a Sunday
			// here, which closes week 1.
			Assert.Equal(1, Utils.WeekOfYear(new DateTime(2026, 1, 4)));
			// That year starts on a Monday: days 1 to 7 are week 1, days 8 to 14 week 2, and day
			// 15 opens week 3.
			Assert.Equal(3, Utils.WeekOfYear(new DateTime(2024, 1, 15)));
			// 2023 starts on a Sunday, which ends the first week.
			Assert.Equal(1, Utils.WeekOfYear(new DateTime(2023, 1, 1)));
			// Day 1 alone is week 1; days 2 to 8 make week 2.
			Assert.Equal(2, Utils.WeekOfYear(new DateTime(2023, 1, 8)));
		}

		[Fact]
		public void DatesAreReadDayFirst()
		{
			// "03/04" is read as the 3rd of April. ToDate on a string returns the date alone and
			// drops the time, while the object overload below keeps it.
			Assert.Equal(new DateTime(2024, 4, 3), Utils.ToDate("03/04/2024 10:20:30"));
			Assert.Equal(new DateTime(2024, 4, 3), Utils.StringToDate("03/04/2024"));
			Assert.Equal(new DateTime(2024, 4, 3, 10, 20, 30), Utils.ToDate((object)"03/04/2024 10:20:30"));
			// February has no 31st, so the fallback given is returned.
			Assert.Equal(new DateTime(2000, 1, 1), Utils.ToDate((object)"31/02/2024", new DateTime(2000, 1, 1)));
			Assert.True(Utils.IsDate("31/12/2024"));
			Assert.False(Utils.IsDate("31/13/2024"));
			Assert.False(Utils.IsDate("2024"));
			// The first day of 1900 is expected to count as no date.
			Assert.False(Utils.IsDate((object)"01/01/1900"));
			Assert.False(Utils.IsDate((object)null));
		}

		[Fact]
		public void DisplayDates()
		{
			DateTime date = new DateTime(2024, 4, 3, 5, 6, 7);
			// Long format is dd/MM/yyyy HH:mm:ss; the object overload gives "" for text that is
			// not a date.
			Assert.Equal("03/04/2024 05:06:07", Utils.DisplayLongDate(date));
			Assert.Equal("03/04/2024 05:06:07", Utils.DisplayLongDate((object)"03/04/2024 05:06:07"));
			Assert.Equal("", Utils.DisplayLongDate((object)"not a date"));
			Assert.Equal("03/04/2024", Utils.DisplayShortDate(date));
		}
	}

	public class UtilsFilePathTests
	{
		[Fact]
		public void MakeFilePathJoinsWithOneSeparator()
		{
			// Separators where the parts meet are merged into one, and the default separator is
			// the backslash.
			Assert.Equal(@"c:\a\b.txt", Utils.MakeFilePath(@"c:\a\", "/b.txt"));
			// True gives forward slashes and false gives backslashes, and the leading separator is
			// turned as well.
			Assert.Equal("/a/b.txt", Utils.MakeFilePath("/a/", "b.txt", true));
			Assert.Equal(@"\a\b.txt", Utils.MakeFilePath("/a/", "b.txt", false));
			Assert.Equal(@"r\c\import\f.edi", Utils.MakeFilePath(new string[] {"r", "c", "import", "f.edi"}));
			Assert.Equal("/r/c/import", Utils.MakeFilePath(new string[] {"/r", "c", "import"}, true));
			// A single part is returned as it is, with no separator changed.
			Assert.Equal("a/b", Utils.MakeFilePath(new string[] {"a/b"}));
			Assert.Equal("", Utils.MakeFilePath(new string[0]));
		}

		[Fact]
		public void FileNameParts()
		{
			Assert.Equal("f.ext", Utils.FileName(@"c:\dir\f.ext"));
			Assert.Equal("f.ext", Utils.FileName("f.ext"));
			Assert.Equal(@"c:\dir", Utils.GetPath(@"c:\dir\f.ext"));
			// A name with no separator is expected to throw rather than return "".
			Assert.Throws<ArgumentOutOfRangeException>(() => Utils.GetPath("f.ext"));
			Assert.Equal("ext", Utils.GetFileExtension(@"c:\dir\f.ext"));
			// With no dot, both GetFileExtension and GetFileWoExtension return the whole name.
			Assert.Equal("noext", Utils.GetFileExtension("noext"));
			Assert.Equal(@"c:\dir\f", Utils.GetFileWoExtension(@"c:\dir\f.ext"));
			Assert.Equal("noext", Utils.GetFileWoExtension("noext"));
		}
	}

	public class UtilsConversionTests
	{
		[Fact]
		public void ToBooleanAcceptsFourTrueValues()
		{
			// The value is trimmed and compared without case; "On", "-1" and true count as true,
			// while "yes" and null do not.
			Assert.True(Utils.ToBoolean(" On "));
			Assert.True(Utils.ToBoolean("-1"));
			Assert.True(Utils.ToBoolean(true));
			Assert.False(Utils.ToBoolean("yes"));
			Assert.False(Utils.ToBoolean(null));
		}

		[Fact]
		public void NumbersFallBackToTheDefault()
		{
			Assert.Equal(42, Utils.ToInt("42", 0));
			Assert.Equal(7, Utils.ToInt("x", 7));
			Assert.Equal(7, Utils.ToInt(null, 7));
			Assert.Equal(5000000000L, Utils.ToLong("5000000000", 0));
			Assert.Equal(3L, Utils.ToLong(null, 3));
			Assert.Equal(1.5f, Utils.ToFloat(1.5, 0f));
			Assert.Equal(2f, Utils.ToFloat("x", 2f));
			Assert.Equal(2.5, Utils.ToDouble(2.5f, 0));
			Assert.Equal(4.0, Utils.ToDouble("x", 4.0));
			// With no default given, bad input throws FormatException instead of falling back.
			Assert.Throws<FormatException>(() => Utils.ToInt("x"));
			Assert.True(Utils.IsInt("12"));
			Assert.False(Utils.IsInt("1.2.3"));
			// Null is expected to count as a float.
			Assert.True(Utils.IsFloat(null));
			Assert.False(Utils.IsFloat("abc"));
		}

		[Fact]
		public void GuidStringAndNull()
		{
			Guid guid = Guid.NewGuid();
			Assert.Equal(guid, Utils.ToGuid(guid.ToString(), Guid.Empty));
			Assert.Equal(Guid.Empty, Utils.ToGuid("bad", Guid.Empty));
			// The value is trimmed, and text that is empty after trimming gives the default.
			Assert.Equal("v", Utils.ToString("  v ", "d"));
			Assert.Equal("d", Utils.ToString("   ", "d"));
			Assert.Equal("d", Utils.ToString(null, "d"));
			Assert.Equal("a", Utils.IsNull(null, "a"));
			Assert.Equal("b", Utils.IsNull("b", "a"));
			// With three arguments, a non-null first value gives the third: "b" is not null, so
			// "n".
			Assert.Equal("n", Utils.IsNull("b", "a", "n"));
		}

		[Fact]
		public void DisplayPriceUsesTheBelgianFormat()
		{
			// The price has a comma decimal separator and two decimals, with the euro sign after a
			// space; a non-number shows as zero.
			Assert.Equal("12,50 €", Utils.DisplayPrice(12.5));
			Assert.Equal("0,00 €", Utils.DisplayPrice("x"));
		}

		[Fact]
		public void GetAppConfigPrefersTheMachineKey()
		{
			// The runner keeps the tests in its own domain, so the settings of this assembly's
			// config file are read in a domain of their own.
			AppDomainSetup setup = new AppDomainSetup();
			// The new domain's base is the folder of the Utils assembly, so it can load the
			// helpers.
			setup.ApplicationBase = System.IO.Path.GetDirectoryName(typeof(Utils).Assembly.Location);
			// The settings come from the test assembly's own .config file.
			setup.ConfigurationFile = typeof(UtilsConversionTests).Assembly.Location + ".config";
			AppDomain domain = AppDomain.CreateDomain("AppConfig", null, setup);
			try
			{
				domain.DoCallBack(ReadAppConfig);
				// A host-specific key wins for TESTHOST. Another host and no host both fall back
				// to the plain key, and a missing key gives null.
				Assert.Equal(new string[] {"machine", "plain", "plain", null}, (string[]) domain.GetData("values"));
			}
			finally
			{
				// Unloaded in finally so the domain is released even when the assert fails.
				AppDomain.Unload(domain);
			}
		}

		static void ReadAppConfig()
		{
			// Runs inside the other domain. The callback returns nothing, so the values are handed
			// back through SetData, where GetData picks them up.
			AppDomain.CurrentDomain.SetData("values", new string[] {Utils.GetAppConfig("Setting", "TESTHOST"), Utils.GetAppConfig("Setting", "OTHERHOST"), Utils.GetAppConfig("Setting"), Utils.GetAppConfig("Missing")});
		}
	}
}
