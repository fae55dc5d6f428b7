/*
 * Sends license notification emails through SendGrid when the base licensing class calls either of
 * its two warning hooks. Each hook loads the configuration fresh, writes log entry 10, and sends
 * mail only if notifications are enabled and a recipient is set. It uses a German template when
 * the current thread culture's two-letter language is DE and an English one otherwise. Both hooks
 * fill the same private template-data type with the product label and machine name.
 */
namespace POPconService
{
	using System;
	using System.Threading;
	using SendGrid;
	using SendGrid.Helpers.Mail;
	using Newtonsoft.Json;

	public class P_Licensing : Seldenix.LicensingWithoutUI
	{
		public P_Licensing(string softwarename, Seldenix.Settings_with_Licensing inSettings) : base(softwarename, inSettings)
		{
		}

		public P_Licensing(string softwarename_standard, string softwarename_pro, Seldenix.Settings_with_Licensing inSettings) : base(softwarename_standard, softwarename_pro, inSettings)
		{
		}

		public override void do_warn_about_5_days_trial_left()
		{
			POPcon.POPconConfiguration config = new POPcon.POPconConfiguration();
			config.LoadSettings(bClearLogin: true);

			string language = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
			PService.Log.Write(10);

			// Both conditions must hold; an empty notification address skips sending entirely.
			if ((config.NotifyOnLicenseExpired)&&(config.LicenseNotificationEmail!=""))
			{

				var client = new SendGridClient(shop_addons.ServoSendgrid.Sendgrid_apiKey);
				var msg = new SendGridMessage();
				msg.SetFrom(new EmailAddress("info@licensing.example", "Seldenix"));

				msg.AddTo(new EmailAddress(config.LicenseNotificationEmail));

				// The match ignores case, so a culture reporting "de" picks the German template,
				// while any other language, such as "fr", gets the English one.
				if (string.Equals(language, "DE", StringComparison.OrdinalIgnoreCase))
				{
					msg.SetTemplateId("d-TEMPLATE_ID_TRIAL_DE");
				}
				else
				{
					msg.SetTemplateId("d-TEMPLATE_ID_TRIAL_EN");
				}
				
				var messageData = new SendGridTemplateData
				{
					productname = "POPcon/POPcon PRO",
					machinename = System.Environment.MachineName
				};
				msg.SetTemplateData(messageData);

				// Blocks until the send task completes, so an exception from the send surfaces
				// here wrapped in an AggregateException.
				client.SendEmailAsync(msg).Wait();
			}

		}

		public override void do_warn_about_license_expired()
		{
			POPcon.POPconConfiguration config = new POPcon.POPconConfiguration();
			config.LoadSettings(bClearLogin: true);

			string language = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
			PService.Log.Write(10);

			// Uses the same gate as the other hook.
			if ((config.NotifyOnLicenseExpired)&&(config.LicenseNotificationEmail!=""))
			{

				var client = new SendGridClient(shop_addons.ServoSendgrid.Sendgrid_apiKey);
				var msg = new SendGridMessage();
				msg.SetFrom(new EmailAddress("info@licensing.example", "Seldenix"));

				msg.AddTo(new EmailAddress(config.LicenseNotificationEmail));

				if (string.Equals(language, "DE", StringComparison.OrdinalIgnoreCase))
				{
					msg.SetTemplateId("d-TEMPLATE_ID_EXPIRED_DE");
				}
				else
				{
					msg.SetTemplateId("d-TEMPLATE_ID_EXPIRED_EN");
				}
				
				var messageData = new SendGridTemplateData
				{
					productname = "POPcon/POPcon PRO",
					machinename = System.Environment.MachineName
				};
				msg.SetTemplateData(messageData);

				client.SendEmailAsync(msg).Wait();
			}
		}



/// <summary>
/// JsonProperty pins the serialized keys to productname and machinename for the template data.
/// </summary>
private class SendGridTemplateData
{
  [JsonProperty("productname")]
  public string productname { get; set; }
  [JsonProperty("machinename")]
  public string machinename { get; set; }
}
	 } 
}
