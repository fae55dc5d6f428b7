using System.Xml.Serialization;

using System;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;



namespace Seldenix
{
	// a xml file can be generated that keeps track of the current database version on the local pc
	//
	public class ClamAV_DB_Version
	{

		/// <summary>
		/// Public fields and a public parameterless constructor let XmlSerializer write and read
		/// every value. The version fields stay 0 when no signature file was read.
		/// </summary>
		public DateTime LastUpdate = new DateTime(2000, 1, 1);

		public int MainVersion = 0;
		public int DailyVersion = 0;
		public int BytecodeVersion = 0;
		public DateTime MainDate = new DateTime(0);
		public DateTime DailyDate = new DateTime(0);
		public DateTime BytecodeDate = new DateTime(0);
		public string MainSHA256 = "";
		public string DailySHA256 = "";
		public string ByteccodeSHA256 = "";


		public ClamAV_DB_Version()
		{
			Initialize();
		}

		//Initialize the values of the class.
		//Should be done at creation of the class.
		private void Initialize()
		{
			LastUpdate = new DateTime(2000, 1, 1);

			MainVersion = 0;
			DailyVersion = 0;
			BytecodeVersion = 0;
			MainDate = new DateTime(0);
			DailyDate = new DateTime(0);
			BytecodeDate = new DateTime(0);
			MainSHA256 = "";
			DailySHA256 = "";
			ByteccodeSHA256 = "";
		}
		//copy constructor
		public ClamAV_DB_Version(ClamAV_DB_Version copyfrom)
		{
			// Every field is overwritten below. The strings are shared, but strings are immutable,
			// so the two records stay independent.
			Initialize();
			this.LastUpdate = copyfrom.LastUpdate;
			this.MainVersion = copyfrom.MainVersion;
			this.DailyVersion = copyfrom.DailyVersion;
			this.BytecodeVersion = copyfrom.BytecodeVersion;
			this.MainDate = copyfrom.MainDate;
			this.DailyDate = copyfrom.DailyDate;
			this.BytecodeDate = copyfrom.BytecodeDate;
			this.MainSHA256 = copyfrom.MainSHA256;
			this.DailySHA256 = copyfrom.DailySHA256;
			this.ByteccodeSHA256 = copyfrom.ByteccodeSHA256;
		}

		//Write the class with the file name <filename>
		public static void Write_to_file(ClamAV_DB_Version vers, string filename)
		{
			// Any failure is swallowed, so the caller gets no sign that the file was not written.
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(ClamAV_DB_Version));
				TextWriter FileStream = new StreamWriter(filename);

				serializer.Serialize(FileStream, vers);
				FileStream.Close();
			} catch {};
		}



		//Read file with given file name
		public static ClamAV_DB_Version Read_from_file(string filename)
		{
			// This default is returned when the file is missing or cannot be deserialized, so
			// callers never get null.
			ClamAV_DB_Version local = new ClamAV_DB_Version();
			try {
				if (!File.Exists(filename)) {
					return local;
				} else {
					XmlSerializer deserializer = new XmlSerializer(typeof(ClamAV_DB_Version));
					using (TextReader textReader = new StreamReader(filename)) {
						local = (ClamAV_DB_Version)deserializer.Deserialize(textReader);
					}
				}
			} catch {};
			return local;
		}

		//e.g.: 10 Jun 2017 19-39 +0200
		//returns file date if successful, 0 if not
		public static DateTime ClamAVDate_to_DateTime(string clamavdate)
		{
			DateTime rval = new DateTime(0);
			try {
				//note: 2-digit timezone not supported by C#?
				string formattable_string = clamavdate.Substring(0, clamavdate.Length -2) + ":" + clamavdate.Substring(clamavdate.Length -2);
				rval = new DateTime(0);
				// A failed parse sets rval to the zero date. On success the offset is applied and
				// the result is local time.
				DateTime.TryParseExact(formattable_string, "d MMM yyyy H-m zzz", new CultureInfo("en-US"), DateTimeStyles.None, out rval);
			} catch {};

			return rval;
		}

		//Reads version and date of DB from <foldername>
		//e.g. foldername = \ProgramData\antivir
		// foldername\main.cvd, daily.cvd, bytecode.cvd must all exist
		// or main.cld, daily.cld, bytecode.cld
		//If not, return default object.
		public static ClamAV_DB_Version Read_from_local_DB(string foldername)
		{
			ClamAV_DB_Version localversion = new ClamAV_DB_Version();
			localversion.DailyVersion = 0;
			localversion.DailyDate = DateTime.Parse("1.1.2000");
			localversion.MainVersion = 0;
			localversion.MainDate = DateTime.Parse("1.1.2000");
			localversion.BytecodeVersion = 0;
			localversion.BytecodeDate = DateTime.Parse("1.1.2000");

			// Collapses a doubled separator, so "av\" and "av" both give "av\".
			string prepath = (foldername + "\\").Replace("\\\\", "\\");
			// Files are read in the order daily, main, bytecode, each .cvd before .cld. The first
			// set found missing returns at once. That set and the later ones keep version 0 and
			// the 1.1.2000 date, and LastUpdate keeps its default.
			ClamAV_DB_file_header headerinfo = null;

			//File header:
			//ClamAV-VDB	05 Apr 2019 20-09 +0200	25477	4441498	63	57f568e052e8f6a9511c4886d8651f24	n/a	Sanesecurity	09:Fri Apr 5 20:06:33 2019-1


			headerinfo = getLocalVersion(prepath + "daily.cvd");
			if (headerinfo == null) {
				headerinfo = getLocalVersion(prepath + "daily.cld");
			}
			if (headerinfo != null) {
				localversion.DailyVersion = headerinfo.version;
			} else {
				return localversion; //failed, invalid default object
			}
			localversion.DailyDate = ClamAVDate_to_DateTime(headerinfo.dbDate);
			localversion.DailySHA256 = headerinfo.SHA256;

			headerinfo = getLocalVersion(prepath + "main.cvd");
			if (headerinfo == null) {
				headerinfo = getLocalVersion(prepath + "main.cld");
			}
			if (headerinfo != null) {
				localversion.MainVersion = headerinfo.version;
			} else {
				return localversion; //failed, invalid default object
			}
			localversion.MainDate = ClamAVDate_to_DateTime(headerinfo.dbDate);
			localversion.MainSHA256 = headerinfo.SHA256;


			headerinfo = getLocalVersion(prepath + "bytecode.cvd");
			if (headerinfo == null) {
				headerinfo = getLocalVersion(prepath + "bytecode.cld");
			}
			if (headerinfo != null) {
				localversion.BytecodeVersion = headerinfo.version;
			} else {
				return localversion; //failed, invalid default object
			}
			localversion.BytecodeDate = ClamAVDate_to_DateTime(headerinfo.dbDate);
			localversion.ByteccodeSHA256 = headerinfo.SHA256;

			// Reached only when all three sets were read.
			localversion.LastUpdate = localversion.DailyDate; //for webserver
			return localversion;
		}

		
		public static ClamAV_DB_file_header getLocalVersion(string filename)
		{
			try {
				if (!File.Exists(filename)) {
					return null; //failed, invalid default object
				} else {
					//ClamAV-VDB	05 Apr 2019 20-09 +0200	25477	4441498	63	57f568e052e8f6a9511c4886d8651f24	n/a	Sanesecurity	09:Fri Apr 5 20:06:33 2019-1

					string filetext = "";
					ClamAV_DB_file_header filehead = new ClamAV_DB_file_header();

					using (System.IO.StreamReader mysr = new System.IO.StreamReader(filename)) {
						filetext = mysr.ReadLine();
						mysr.Close();
					}
					// Splits into at most seven fields, so colons inside the last field stay in
					// it. An empty file, fewer than six fields or a non-numeric count throws and
					// yields null, which the caller treats like a missing file.
					string[] tokens = filetext.Split(new char[] { ':' }, 7);
					filehead.ClamAVtag = tokens[0];
					filehead.dbDate = tokens[1];
					filehead.version = int.Parse(tokens[2]);
					filehead.numsigs = int.Parse(tokens[3]);
					filehead.funclevel = int.Parse(tokens[4]);
					filehead.MD5 = tokens[5];

					using (FileStream mystream = File.OpenRead(filename))  {
						var sha = SHA256.Create();
						// The hash covers the whole file, as 64 lowercase hex digits without
						// dashes.
						filehead.SHA256 = BitConverter.ToString(sha.ComputeHash(mystream)).Replace("-", string.Empty).ToLower();
					}

					return filehead;
				}
			} catch {
				return null; //failed, invalid default object
			}
		}
	}

	/// <summary>
	/// Raw fields of the first header line. dbDate keeps the header text until
	/// ClamAVDate_to_DateTime converts it.
	/// </summary>
	public class ClamAV_DB_file_header
	{
		public string ClamAVtag;
		public string dbDate;
		public int version;
		public int numsigs;
		public int funclevel;
		public string MD5;
		public string SHA256;
	}

}
