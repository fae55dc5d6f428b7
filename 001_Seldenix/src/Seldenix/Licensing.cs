using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using Microsoft.Win32;

/// <summary>
/// The licence states that LicensingWithoutUI.Licensestate() answers.
/// </summary>
public class Licensing
{
	public class States
	{
		public const int Expired = 0;	// trial over, no licence
		public const int Trial = 1;		// the first TrialDays days after the first start, with PRO features
		public const int Limited = 2;	// a licence whose antivirus part ends at AV_end_date
		public const int Licensed = 3;
	}
}

namespace Seldenix
{
	/// <summary>
	/// Settings that carry the licence data. The entered key is checked online; the state and
	/// the antivirus end date are written here by the licence check for display only.
	/// </summary>
	public class Settings_with_Licensing
	{
		public string License_Key = "";
		public int License_State = Licensing.States.Trial;
		public DateTime License_AV_end_date = new DateTime(2000, 1, 1);

		public virtual void SaveSettings()
		{
		}
	}

	/// <summary>
	/// The licence check. A new install runs a trial with the PRO features for TrialDays days from
	/// its first start, recorded in the registry. A licence comes only from the licence server,
	/// whose address is the appSetting "LicenseServer"; no key is accepted offline.
	/// </summary>
	public class LicensingWithoutUI
	{
		public const int TrialDays = 30;
		public DateTime AV_end_date = new DateTime(2000, 1, 1);

		protected string Softwarename_standard;
		protected string Softwarename_pro;
		protected Settings_with_Licensing Settings;
		DateTime trial_start;
		int online_state = Licensing.States.Expired;
		string online_product = "";
		bool warned_trial_left, warned_expired;

		public LicensingWithoutUI(string softwarename, Settings_with_Licensing inSettings) : this(softwarename, softwarename, inSettings)
		{
		}

		public LicensingWithoutUI(string softwarename_standard, string softwarename_pro, Settings_with_Licensing inSettings)
		{
			Softwarename_standard = softwarename_standard;
			Softwarename_pro = softwarename_pro;
			Settings = inSettings;
		}

		/// <summary>
		/// Records the first start (once) and reports whether the program may run licensed or in
		/// its trial.
		/// </summary>
		public bool At_Program_Start()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Seldenix\Licensing\" + Softwarename_standard))
			{
				if (!DateTime.TryParseExact(key.GetValue("Trial_Start", "") as string, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out trial_start))
				{
					trial_start = DateTime.Now;
					key.SetValue("Trial_Start", trial_start.ToString("o", CultureInfo.InvariantCulture));
				}
			}
			Store_State();
			return Licensestate() != Licensing.States.Expired;
		}

		public int Trial_days_left()
		{
			return TrialDays - (int)(DateTime.Now - trial_start).TotalDays;
		}

		public int Licensestate()
		{
			if (online_state == Licensing.States.Licensed || online_state == Licensing.States.Limited) return online_state;
			return Trial_days_left() > 0 ? Licensing.States.Trial : Licensing.States.Expired;
		}

		public bool Licensed_as_PRO()
		{
			int state = Licensestate();
			return state == Licensing.States.Trial || (state != Licensing.States.Expired && online_product == Softwarename_pro);
		}

		/// <summary>
		/// Sends the entered key to the licence server. It answers "VALID &lt;product&gt; &lt;state&gt;
		/// &lt;antivirus end yyyy-MM-dd&gt;" or a refusal; any other answer leaves the program
		/// unlicensed (in its trial while that lasts). An unreachable server changes nothing.
		/// </summary>
		public void Validate_license_online()
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					NameValueCollection values = new NameValueCollection();
					values.Add("product", Softwarename_pro);
					values.Add("key", Settings.License_Key);
					values.Add("machine", Environment.MachineName);
					string url = Email_Utilities.Setting("LicenseServer");
					string answer = Encoding.UTF8.GetString(client.UploadValues(url, values)).Trim();
					LogWriter.debuglog("Licence server " + url + " answers: " + answer);
					string[] parts = answer.Split(' ');
					online_state = Licensing.States.Expired;
					if (parts.Length == 4 && parts[0] == "VALID")
					{
						online_product = parts[1];
						online_state = int.Parse(parts[2]);
						AV_end_date = DateTime.ParseExact(parts[3], "yyyy-MM-dd", CultureInfo.InvariantCulture);
					}
				}
			}
			catch (Exception ex)
			{
				LogWriter.debuglog("Licence server not reachable: " + ex.Message);
			}
			Store_State();
		}

		void Store_State()
		{
			if (Settings.License_State != Licensestate() || Settings.License_AV_end_date != AV_end_date)
			{
				Settings.License_State = Licensestate();
				Settings.License_AV_end_date = AV_end_date;
				Settings.SaveSettings();
			}
		}

		/// <summary>
		/// Warns once a run when five days or fewer of the trial are left, and once when it has
		/// ended without a licence. A failing warning is logged and does not stop the caller.
		/// </summary>
		public void Maybe_warn_about_5_days_trial_left()
		{
			try
			{
				int state = Licensestate();
				if (state == Licensing.States.Trial && Trial_days_left() <= 5 && !warned_trial_left)
				{
					warned_trial_left = true;
					do_warn_about_5_days_trial_left();
				}
				if (state == Licensing.States.Expired && !warned_expired)
				{
					warned_expired = true;
					do_warn_about_license_expired();
				}
			}
			catch (Exception ex)
			{
				LogWriter.debuglog("Licence warning failed: " + ex.ToString());
			}
		}

		public virtual void do_warn_about_5_days_trial_left()
		{
		}

		public virtual void do_warn_about_license_expired()
		{
		}
	}
}
