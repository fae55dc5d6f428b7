namespace shop_addons
{
	public class ServoSendgrid
	{
		/// <summary>The SendGrid API key from the program's appSettings; empty when none is set.</summary>
		public static string Sendgrid_apiKey { get { return Seldenix.Email_Utilities.Setting("Sendgrid_apiKey"); } }
	}
}
