using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Albeza.Tools
{
	/// <summary>
	/// Stateless helpers; every member is static. Parsing and display use the "fr-be" culture, so
	/// day comes before month.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Replaces every span from startZone through the next endZone, markers included, with
		/// newZone. Matching is case- and culture-sensitive (string.IndexOf). A startZone
		/// with no endZone after it ends the loop and leaves the rest unchanged.
		/// </summary>
		public static string ReplaceZone(string original, string startZone, string endZone, string newZone) {			
			int startAt = 0;
			int endAt = -1;
			// début de zone :
			startAt = original.IndexOf(startZone);
			while (startAt > -1) {

				// fin de zone :
				if (startAt >= 0)
					endAt = original.IndexOf(endZone, startAt);
				
				// endAt now points at the last character of endZone, so Substring(endAt+1) keeps
				// what follows it. Example: "a[x]b" with "[" and "]" gives startAt 1 and endAt 3,
				// so the result is "a" + newZone + "b".
				if (endAt > 0)
					endAt += endZone.Length-1;
				else
					startAt = -1;
				
				if (endAt > 0 && startAt >= 0) {
					original = original.Substring(0, startAt) + newZone
						+ original.Substring(endAt+1, (original.Length-endAt-1));
					// The search resumes after the inserted text, so newZone is never searched.
					startAt = original.IndexOf(startZone, startAt + newZone.Length);					
				}
			}
			return original;
		}
		
		
		/// <summary>
		/// Case-insensitive replacement of oldValue by newValue. Positions found in the lower-cased
		/// copy are used to cut the original, so the kept text keeps its case. Example: ("Hello
		/// HELLO", "hello", "x") gives "x x".
		/// </summary>
		public static string Replace(string original, string oldValue, string newValue) {
			string newString = "";

			string lowerOriginal = original.ToLower();
			string lowerOldValue = oldValue.ToLower();
			
			int startIndex = lowerOriginal.IndexOf(lowerOldValue, 0);
			int chunkIndex = 0;
			
			// string-based replacement:
			while (chunkIndex < original.Length) {
				if (startIndex < 0) {
					newString += original.Substring(chunkIndex, original.Length-chunkIndex);
					chunkIndex = original.Length;
				}
				else {
					// chunkIndex moves by oldValue.Length. It stays aligned with lowerOriginal only
					// while ToLower keeps the string's length.
					newString += original.Substring(chunkIndex, startIndex-chunkIndex) + newValue;
					chunkIndex = startIndex + oldValue.Length;
					startIndex = lowerOriginal.IndexOf(lowerOldValue, chunkIndex);
				}
			}
			
			return newString;						
		}


		/// <summary>
		/// Strict check on an address that is first trimmed and lower-cased. Only ASCII letters,
		/// digits and "_-.@" are allowed, with exactly one "@" and non-empty parts. The domain
		/// needs at least one dot and no empty label. Example: "a@b..c" fails because of the empty
		/// label.
		/// </summary>
		public static bool IsValidEmail(string email) {			
			email = email.Trim().ToLower();
			ArrayList validCharacters = new ArrayList("abcdefghijklmnopqrstuvwxyz0123456789_-.@".ToCharArray());
			foreach (char c in email.ToCharArray())
				if (!validCharacters.Contains(c))
					return false;
			string[] splitEmail = email.Split("@".ToCharArray());
			if (splitEmail.Length != 2)
				return false;
			if (splitEmail[0] == "" || splitEmail[1] == "")
				return false;
			string[] splitDomain = splitEmail[1].Split(".".ToCharArray());
			if (splitDomain.Length == 1)
				return false;
			foreach (string s in splitDomain)
				if (s == "")
					return false;
			return true;
		}
		
		
		
		/// <summary>
		/// Retourne une chaine de caractères numériques de longueur 8
		/// </summary>
		/// <returns>Chaine de caractères aléatoires</returns>
		public static string GetRandomNumber() {
			// Each new Random() is seeded from the clock. Calls made close together may return the
			// same string; pass a shared Random to avoid this.
			return GetRandomNumber(new Random(), 8);
		}
		
		public static string GetRandomNumber(int charCount) {
			return GetRandomNumber(new Random(), charCount);
		}
		
		public static string GetRandomNumber(Random random) {
			return GetRandomNumber(random, 8);
		}

		/// <summary>
		/// Retourne une chaine de caractères numériques de longueur charCount
		/// </summary>
		/// <param name="charCount">longueur de la chaine</param>
		/// <returns>Chaine de caractères aléatoires</returns>
		public static string GetRandomNumber(Random random, int charCount) {
			// random.Next(0, 10) has an exclusive upper bound, so each digit is 0 to 9. charCount
			// of zero or less gives "".
			string res = "";
			while (res.Length < charCount)
				res += random.Next(0, 10).ToString();
			return res;
		}

		/// <summary>
		/// Retourne une chaine de caractères alphabétiques de longueur 8
		/// </summary>
		/// <returns>Chaine de caractères aléatoires</returns>
		public static string GetRandomChars() {
			return GetRandomChars(new Random(), 8);
		}

		/// <summary>
		/// Retourne une chaine de caractères alphabétiques de longueur charCount
		/// </summary>
		/// <param name="charCount">longueur de la chaine</param>
		/// <returns>Chaine de caractères aléatoires</returns>
		public static string GetRandomChars(int charCount) {
			return GetRandomChars(new Random(), charCount);
		}
		
		public static string GetRandomChars(Random random) {
			return GetRandomChars(random, 8);
		}
	
		/// <summary>
		/// Retourne une chaine de caractères alphabétiques de longueur charCount
		/// </summary>
		/// <param name="charCount">longueur de la chaine</param>
		/// <returns>Chaine de caractères aléatoires</returns>
		public static string GetRandomChars(Random random, int charCount) {
			// Draws ASCII codes in the range 65 to 122 ('A' to 'z'), because Next's upper bound is
			// exclusive.
			int c = 0; // compteur de lettres
			System.Text.ASCIIEncoding asci = new System.Text.ASCIIEncoding();
			// A negative charCount makes this allocation throw. Zero gives "".
			byte[] byteArray = new byte[charCount];
			while (c < charCount) {
				byte b = Convert.ToByte(random.Next(65, 123));
				// Codes 91 to 96 are punctuation between "Z" and "a", so they are skipped.
				if ((b < 91) || (b > 96)) {
					// Leaves out 73 and 108 ("I" and "l").
					if ((b != 73) && (b != 108)) {
						byteArray[c] = b;
						c++;
					}
				}
			}
			return asci.GetString(byteArray);
		}


		#region Date

		/// <summary>
		/// Retrourne le reste de la division
		/// </summary>
		/// <param name="iNumber">Nombre</param>
		/// <param name="iDivide">Diviseur</param>
		/// <returns>Modulo</returns>
		public static int Modulo(int iNumber, int iDivide) {
			// Integer division truncates toward zero, so the result has the sign of iNumber, the
			// same as the % operator. Example: Modulo(-7, 3) is -1. A divisor of zero throws
			// DivideByZeroException.
			int iIntegerPart = iNumber / iDivide;
			int iRemainder = iNumber - (iIntegerPart * iDivide);
			
			return iRemainder;
		}
		
		/// <summary>
		/// Retourne le dernier jour du mois donné
		/// </summary>
		/// <param name="iMonth">Mois</param>
		/// <returns>Dernier jour du mois (sous la forme d'un datetime)</returns>
		public static DateTime GetLastDayOfMonth(int iMonth) {
			return GetLastDayOfMonth(iMonth, DateTime.Now.Year);
		}

		/// <summary>
		/// Retourne le dernier jour du mois donné
		/// </summary>
		/// <param name="iMonth">Mois</param>
		/// <param name="iYear">Année</param>
		/// <returns>Dernier jour du mois (sous la forme d'un datetime)</returns>
		public static DateTime GetLastDayOfMonth(int iMonth, int iYear) {
			DateTime dDate = DateTime.Now;
			// Tries days 31, 30, 29 and 28 in turn. The first one the DateTime constructor accepts
			// is the last day of the month. Example: February 2024 gives the 29th.
			for (int i=31; i>27; i--) {
				try {
					dDate = new DateTime(iYear, iMonth, i);
					return dDate;
				}
				catch {
				}
			}
			
			// Reached only when no day is valid, for an invalid month or year. The current time is
			// then returned instead of throwing.
			return dDate;
		}

		/// <summary>
		/// Retourne la semaine correspondant à la date donnée
		/// </summary>
		/// <param name="dDate">Date</param>
		/// <returns>Numéro de semaine</returns>
		public static int WeekOfYear(DateTime dDate) {
			// The start of the year comes from dDate's year.
			DateTime beginYear = new DateTime(dDate.Year, 1, 1);
			
			int firstDay = (int)beginYear.DayOfWeek;
			// firstWeekDay is the day of the year on which the first Sunday falls. DayOfWeek
			// counts Sunday as 0, so a year that starts on a Sunday gives day 1.
			int firstWeekDay = (7 - firstDay) % 7 + 1;
			int currentYearDay = dDate.DayOfYear;
			int diffDay = currentYearDay - firstWeekDay;
			int weeks = diffDay / 7;
			
			int week = weeks + 1;
			// Any leftover days past full weeks start a new week. Example: beginYear on a Monday
			// (1) gives firstWeekDay 7; day 15 gives diffDay 8 and weeks 1, so the week is 3.
			if (weeks*7 < diffDay)
				week++;
			
			return week;
		}
		#endregion
		
		// ====================================================
		#region File Path

		/// <summary>
		/// Retourne le chemin formaté d'un fichier
		/// </summary>
		/// <param name="sDirectory">Répertoire du fichier</param>
		/// <param name="sFileName">Nom du fichier</param>
		/// <returns>Chemin du fichier formaté correctement</returns>
		public static string MakeFilePath(string sDirectory, string sFileName) {			
			// Forward slashes become backslashes. One trailing separator on the directory and one
			// leading separator on the file name are removed, so exactly one backslash joins them.
			sFileName = sFileName.Replace("/", "\\");
			sDirectory = sDirectory.Replace("/", "\\");			
			if (sDirectory.EndsWith("\\"))
				sDirectory = sDirectory.Remove(sDirectory.Length-1, 1);

			if (sFileName.StartsWith("\\"))
				sFileName = sFileName.Remove(0,1);
			
			return sDirectory + "\\" + sFileName;

		}

		/// <summary>
		/// Retourne le chemin formaté d'un fichier
		/// </summary>
		/// <param name="sDirectory">Répertoire du fichier</param>
		/// <param name="sFileName">Nom du fichier</param>
		/// <param name="isUnixSystem">Vrai si l'enchainement de répertoire est du type Unix</param>
		/// <returns>Chemin du fichier formaté correctement</returns>
		public static string MakeFilePath(string sDirectory, string sFileName, bool isUnixSystem) {
			// Builds the path with backslashes, then turns every backslash into "/", including any
			// that were in the inputs.
			if (isUnixSystem)
				return MakeFilePath(sDirectory, sFileName).Replace("\\", "/");
			else
				return MakeFilePath(sDirectory, sFileName);
		}

		/// <summary>
		/// Retourne le chemin formaté d'un fichier
		/// </summary>
		/// <param name="asPathPart">Array contenant tous les répertoires menant au fichier</param>
		/// <returns>Chemin du fichier formaté correctement</returns>
		public static string MakeFilePath(string[] asPathPart) {
			string sPath = "";

			// Parts are joined left to right, one pair at a time. A single part is returned
			// unchanged, without slash normalisation. An empty array gives "".
			switch (asPathPart.Length) {
				// no content
				case 0:
					sPath = "";
					break;
				// only 1 dir
				case 1:
					sPath = asPathPart[0];
					break;
				// no more than 2 dirs
				case 2:
					sPath = MakeFilePath(asPathPart[0], asPathPart[1]);
					break;
				// more than 2 dirs
				default:
					// init path
					sPath = asPathPart[0];
					// add dirs betwwen first and last directory
					for (int i=1; i<asPathPart.Length-1; i++)
						sPath = MakeFilePath(sPath, asPathPart[i]);
					// add last directory
					sPath = MakeFilePath(sPath, asPathPart[asPathPart.Length-1]);
					break;
			}
			return sPath;
		}

		/// <summary>
		/// Retourne le chemin formaté d'un fichier
		/// </summary>
		/// <param name="asPathPart">Array contenant tous les répertoires menant au fichier</param>
		/// <param name="isUnixSystem">Vrai si l'enchainement de répertoire est du type "Unix"</param>
		/// <returns>Chemin du fichier formaté correctement</returns>
		public static string MakeFilePath(string[] asPathPart, bool isUnixSystem) {
			if (isUnixSystem)
				return MakeFilePath(asPathPart).Replace("\\", "/");
			else
				return MakeFilePath(asPathPart);
		}
		
		/// <summary>
		/// Retourne le nom d'un fichier à partir de son chemin
		/// </summary>
		/// <param name="sFilePath">Chemin d'un fichier <example>C:\repertoire\fichier.ext</example></param>
		/// <returns>Nom d'un fichier<example>fichier.ext</example></returns>
		public static string FileName(string sFilePath) {
			// Splits on backslash only. A path without one gives LastIndexOf -1, so the whole
			// string is returned.
			int lastIndex = sFilePath.LastIndexOf("\\");
			string filename = sFilePath.Substring(lastIndex+1, sFilePath.Length-lastIndex-1);
			return filename;
		}
		
		public static string GetPath(string sFilePath) {
			int lastIndex = sFilePath.LastIndexOf("\\");
			// Without a backslash, LastIndexOf returns -1 and Substring throws.
			return sFilePath.Substring(0, lastIndex);
		}
		
		/// <summary>
		/// Retourne l'extension d'un fichier à partir de son chemin
		/// </summary>
		/// <param name="sFileName">Chemin d'un fichier <example>C:\repertoire\fichier.ext</example></param>
		/// <returns>Extension du fichier<example>ext</example></returns>
		public static string GetFileExtension(string sFileName) {
			int lastpointIndex = sFileName.LastIndexOf( "." );
			// Without a dot, the whole name is returned. The dot may also belong to a directory
			// name.
			return sFileName.Substring( lastpointIndex + 1, sFileName.Length - lastpointIndex -1 );
		}
		
		/// <summary>
		/// Retourne le chemin d'un fichier sans son extension
		/// </summary>
		/// <param name="sFileName">Chemin d'un fichier <example>C:\repertoire\fichier.ext</example></param>
		/// <returns>Chemin du fichier sans extension<example>C:\repertoire\fichier</example></returns>
		public static string GetFileWoExtension(string sFileName) {
			int lastpointIndex = sFileName.LastIndexOf( "." );
			// Without a dot, the whole name is returned.
			if (lastpointIndex < 0)
				return sFileName;
			return sFileName.Substring( 0, lastpointIndex );
		}
		
		#endregion
		
		// ====================================================
		#region Convertisseurs
		
		/// <summary>
		/// Convertis un objet en Boolean
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <returns>Objet converté en booleen</returns>
		public static bool ToBoolean(object Value) {
			try {
				// Définitions des valeurs acceptables
				string val = Value.ToString().Trim().ToLower();
				// Only "-1", "1", "on" and "true" count as true, after trimming and ignoring case.
				// Anything else, and null (through the caught exception), gives false.
				if (val == "-1" || val == "1" || val == "on" || val == "true")
					return true;
				return false;
				
			}
			catch {
				// Si une erreur reviens à false
				return false;
			}
		}	
		
		/// <summary>
		/// Convertis un objet en Float
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <param name="DefaultValue">Valeur au cas où la valeur ne serait pas convertible</param>
		/// <returns>Valeur convertie en float</returns>
		public static float ToFloat(object Value, float DefaultValue) {
			try {
				if (Value == null)
					return DefaultValue;
				return Convert.ToSingle(Value);
			}
			catch {
				return DefaultValue;
			}
		}
		
		/// <summary>
		/// Convertis un objet en Float pour vérifier si c'est un float ou non
		/// </summary>
		/// <param name="Value">Objet à vérifier</param>
		/// <returns>True si la valeur est convertible en float, False sinon</returns>
		public static bool IsFloat(object Value) {
			try {
				// Conversion follows the current thread culture, so the decimal separator depends
				// on it. Convert.ToSingle(null) returns 0, so null counts as a float.
				Convert.ToSingle(Value);
				return true;
			}
			catch {
				return false;
			}			
		}
		
		/// <summary>
		/// Convertis un objet en Float
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <returns>Valeur convertie en float</returns>
		public static float ToFloat(object Value) {
			return Convert.ToSingle(Value);
		}
		
		public static Guid ToGuid(string value, Guid defaultGuid) {
			Guid reelValue;
			try {
				// Any format the Guid constructor rejects, or null, gives defaultGuid.
				reelValue = new Guid(value);
			}
			catch {
				reelValue = defaultGuid;
			}
			return reelValue;

		}
		
		/// <summary>
		/// Convertis un objet en double
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <param name="DefaultValue">Valeur au cas où la valeur ne serait pas convertible</param>
		/// <returns>Valeur convertie en double</returns>
		public static double ToDouble(object Value, double DefaultValue) {
			try {
				if (Value == null)
					return DefaultValue;
				return Convert.ToDouble(Value);
			}
			catch {
				return DefaultValue;
			}
		}
		
		/// <summary>
		/// Convertis un objet en double
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <returns>Valeur convertie en double</returns>
		public static double ToDouble(object Value) {
			return Convert.ToDouble(Value);
		}

		
		/// <summary>
		/// Convertis un objet en Long
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <param name="DefaultValue">Valeur au cas où la valeur ne serait pas convertible</param>
		/// <returns>Valeur convertie en Long</returns>
		public static long ToLong(object Value, long DefaultValue) {
			try {
				if (Value == null)
					return DefaultValue;
				return Convert.ToInt64(Value);
			}
			catch {
				return DefaultValue;
			}
		}

		/// <summary>
		/// Convertis un objet en Int32
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <param name="DefaultValue">Valeur au cas où la valeur ne serait pas convertible</param>
		/// <returns>Valeur convertie en Int32</returns>
		public static int ToInt(object Value, int DefaultValue) {
			try {
				if (Value == null)
					return DefaultValue;
				return Convert.ToInt32(Value);
			}
			catch {
				return DefaultValue;
			}
		}
		
		/// <summary>
		/// Convertis un objet en Long
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <returns>Valeur convertie en Long</returns>
		public static long ToLong(object Value) {
			return Convert.ToInt64(Value);
		}

		/// <summary>
		/// Convertis un objet en Int32
		/// </summary>
		/// <param name="Value">Objet à convertir</param>
		/// <returns>Valeur convertie en int</returns>
		public static int ToInt(object Value) {
			return Convert.ToInt32(Value);
		}
		
		/// <summary>
		/// Convertit une date formattée en dateTime
		/// </summary>
		/// <param name="dateString">La date au format jj/mm/aaaa hh:mm:ss</param>
		/// <returns>La date convertie</returns>
		public static DateTime StringToDate(string dateString) {
			return ToDate(dateString);
		}

		/// <summary>
		/// Convertit un objet en dateTime
		/// </summary>
		/// <param name="Value">L'objet à convertir</param>
		/// <returns>La date convertie</returns>
		public static DateTime ToDate(object Value) {
			// Parsing under "fr-be" reads "03/04/2024" as 3 April.
			return Convert.ToDateTime(Value, new System.Globalization.CultureInfo("fr-be"));
		}
		
		/// <summary>
		/// Convertit un objet en dateTime, retourne defaultValue en cas d'erreur
		/// </summary>
		/// <param name="Value">L'objet à convertir</param>
		/// <param name="defaultValue">La date si erreur</param>
		/// <returns>La date convertie</returns>
		public static DateTime ToDate(object Value, DateTime defaultValue) {
			if (IsDate(Value))
				return Convert.ToDateTime(Value, new System.Globalization.CultureInfo("fr-be"));
			else
				return defaultValue;
		}

		/// <summary>
		/// Vérifie si la valeur donnée peut être convertie en date ou pas
		/// </summary>
		/// <param name="dateValue">La valeur a tester</param>
		/// <returns>True si la valeur peut être convertie en date, False sinon</returns>
		public static bool IsDate(object dateValue) {
			bool retour = true;
			try {
				// Dates in the year 1900 or before are treated as not valid. This also rejects
				// DateTime.MinValue, which Convert gives for null.
				retour = (Convert.ToDateTime(dateValue, new System.Globalization.CultureInfo("fr-be")).Year > 1900);
			}
			catch {
				retour = false;
			}
			return retour;

		}

		/// <summary>
		/// Convertit une date formattée en dateTime
		/// </summary>
		/// <param name="dateString">La date au format jj/mm/aaaa hh:mm:ss</param>
		/// <returns>La date convertie</returns>
		public static DateTime ToDate(string dateString) {			
			// Keeps only the part before the first space, so the time is dropped. Expects
			// day/month/year. Fewer than three parts throw IndexOutOfRangeException, and an
			// invalid day or month throws ArgumentOutOfRangeException.
			dateString = dateString.Trim();
			int idxSpace = dateString.IndexOf(" ");
			if (idxSpace >= 0)
				dateString = dateString.Substring(0, idxSpace);
			string[] tabDate = dateString.Split("/".ToCharArray());
			
			DateTime dateRetour = new DateTime(ToInt(tabDate[2]), ToInt(tabDate[1]), ToInt(tabDate[0]));
			return dateRetour;
		}
		
		/// <summary>
		/// Vérifie si le string donné peut être converti en date ou pas
		/// </summary>
		/// <param name="dateString">Le string donné</param>
		/// <returns>True si le string peut être converti en date, False sinon</returns>
		public static bool IsDate(string dateString) {
			try {
				ToDate(dateString);
			}
			catch {
				return false;
			}
			return true;

		}

		/// <summary>
		/// Vérifie si le string donné est bien au format e-mail ou pas
		/// </summary>
		/// <param name="emailValue">Le string donné</param>
		/// <returns>True si le string est une adresse e-mail valide, False sinon</returns>
		public static bool IsEmail(string emailValue) {
			// Looser than IsValidEmail: it only needs no inner space, exactly one "@" and a dot
			// after it. Empty parts and other characters are not checked.
			emailValue = emailValue.Trim();
			// Pas d'espace entre les caractères
			if (emailValue.IndexOf(" ") > -1)
				return false;
			string[] emailTable = emailValue.Split("@".ToCharArray());
			if (emailTable.Length == 2) {
				string[] domainParts = emailTable[1].Split(".".ToCharArray());
				if (domainParts.Length < 2)
					return false;
			} else {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Convertis un objet en Entier pour vérifier si c'est un Entier ou non
		/// </summary>
		/// <param name="Value">Objet à vérifier</param>
		/// <returns>True si la valeur est convertible en Entier, False sinon</returns>
		public static bool IsInt(object Value) {
			try {
				Convert.ToInt32(Value);
				return true;
			}
			catch {
				return false;
			}			
		}
		
		/// <summary>
		/// Convertit un objet en String, s'il est vide, retourne DefaultValue
		/// </summary>
		public static string ToString(object Value, string DefaultValue) {
			try {
				// Convert.ToString(null) returns empty, so null gives DefaultValue. So does
				// whitespace only.
				string val = Convert.ToString(Value).Trim();
				if (val.Length == 0)
					return DefaultValue;
				return val;
			}
			catch {
				return DefaultValue;
			}
		}
		
		/// <summary>
		/// Converti des caractères en ASCII, pour que ce soit interpretable partout
		/// </summary>
		public static string ToASCII(string text) {
			string ls_Return = "";
			System.Text.Encoder encoder = System.Text.Encoding.ASCII.GetEncoder();
			Byte[] bytes = new Byte[text.Length];

			// The ASCII encoder replaces each character outside ASCII with "?". The buffer has one
			// byte per UTF-16 unit, which fits because ASCII writes one byte for each.
			encoder.GetBytes(text.ToCharArray(), 0, text.Length, bytes, 0, true);

			foreach (byte c in bytes) {
				ls_Return += (char)c;
			}
			return ls_Return;
		}
		
		/// <summary>
		/// Convertit un object en string
		/// </summary>
		public static string ToString(object Value) {
			return Convert.ToString(Value).Trim();
		}

		#endregion
		
		// ====================================================
		#region Display functions
		/// <summary>
		/// Retourne l'object donné au format "dd/mm/yyyy hh:mm:ss"
		/// </summary>
		/// <param name="date">L'objet à convertir</param>
		/// <returns>L'object converti</returns>
		public static string DisplayLongDate(DateTime date) {
			string sReturn = "";
			sReturn += date.Day.ToString("0#");
			sReturn += "/";
			sReturn += date.Month.ToString("0#");
			sReturn += "/";
			// "0#" pads the year to at least two digits only; a four-digit year prints as it is.
			sReturn += date.Year.ToString("0#");
			sReturn += " ";
			sReturn += date.Hour.ToString("0#");
			sReturn += ":";
			sReturn += date.Minute.ToString("0#");
			sReturn += ":";
			sReturn += date.Second.ToString("0#");
			return sReturn;
		}
		
		/// <summary>
		/// Retourne l'object donné au format "dd/mm/yyyy hh:mm:ss"
		/// </summary>
		/// <param name="dateObject">L'objet à convertir</param>
		/// <returns>L'object converti</returns>
		public static string DisplayLongDate(object dateObject) {
			string sReturn = "";

			// Empty string is returned for anything IsDate rejects, including years 1900 or
			// before.
			if (IsDate(dateObject)) {
				DateTime date = ToDate(dateObject);
				sReturn += date.Day.ToString("0#");
				sReturn += "/";
				sReturn += date.Month.ToString("0#");
				sReturn += "/";
				sReturn += date.Year.ToString("0#");
				sReturn += " ";
				sReturn += date.Hour.ToString("0#");
				sReturn += ":";
				sReturn += date.Minute.ToString("0#");
				sReturn += ":";
				sReturn += date.Second.ToString("0#");
			}
			
			return sReturn;
		}
		
		/// <summary>
		/// Retourne returnValueIfNull si testValue est null, sinon testValue
		/// </summary>
		/// <param name="testValue">L'objet à tester</param>
		/// <param name="returnValueIfNull">La valeur si null</param>
		/// <returns>La valeur retenue</returns>
		public static object IsNull(object testValue, object returnValueIfNull) {
			return IsNull(testValue, returnValueIfNull, testValue);
		}
		
		/// <summary>
		/// Retourne returnValueIfNull si testValue est null, sinon returnValueIfNotNull
		/// </summary>
		/// <param name="testValue">L'objet à tester</param>
		/// <param name="returnValueIfNull">La valeur si null</param>
		/// <param name="returnValueIfNotNull">La valeur si non null</param>
		/// <returns>La valeur retenue</returns>
		public static object IsNull(object testValue, object returnValueIfNull, object returnValueIfNotNull) {
			if (testValue == null)
				return returnValueIfNull;
			else
				return returnValueIfNotNull;
		}
		
		/// <summary>
		/// Retourne la date donnée au format "dd/MM/yyyy"
		/// </summary>
		/// <param name="date">La date à convertir</param>
		/// <returns>La date convertie</returns>
		public static string DisplayShortDate(DateTime date) {
			return date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
		}


		public static string DisplayPrice(object value) {
			// A value that cannot be converted displays as "0,00 €". fr-be uses a comma for
			// decimals.
			return ToFloat(value, 0f).ToString("0.00 €", new System.Globalization.CultureInfo("fr-be"));
		}
		
		#endregion
		#region AppConfig
		/// <summary>
		/// Retourne la valeur du param sKey dans l'application config file
		/// </summary>
		/// <param name="sKey">La clé de la valeur</param>
		/// <returns>La valeur du param</returns>
		public static string GetAppConfig(string sKey) {
			string sMachine = System.Environment.MachineName;
			return GetAppConfig(sKey, sMachine);
		}
		
		/// <summary>
		/// Retourne la valeur du param sKey dans l'application config file
		/// </summary>
		/// <param name="sKey">La clé de la valeur</param>
		/// <returns>La valeur du param</returns>
		public static string GetAppConfig(string sKey, string sMachineName) {
			string sValue;
			try {
				// A setting prefixed with the machine name overrides the plain key. A missing key
				// makes ToString throw on null, which falls through to the plain key, and then to
				// null.
				sValue = System.Configuration.ConfigurationSettings.AppSettings[sMachineName + "." + sKey].ToString();
			}
			catch {
				try {
					sValue = System.Configuration.ConfigurationSettings.AppSettings[sKey].ToString();
				}
				catch {
					sValue = null;
				}
			}
			return sValue;
		}
		#endregion AppConfig
		#region Web UI
		
		public static void DropDownSelectValue(DropDownList ddl, string sValue) {
			try {
				// A value not in the list makes FindByValue return null and leaves the selection
				// unchanged. Otherwise the earlier selection is cleared, as a DropDownList holds one.
				ListItem item = ddl.Items.FindByValue(sValue);
				if (item != null) {
					ddl.ClearSelection();
					item.Selected = true;
				}
			}
			catch {
				
			}
		}
		
		#endregion Web UI
	}
}
