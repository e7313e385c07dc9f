/*
 * Sends report and crash e-mails through the SendGrid mail-send HTTP API. Both internal entry
 * points funnel into SendEmailAsync. It picks a sender address and bearer key from two flags,
 * prefixes the body with device details, serializes the nested private classes into the JSON body
 * and posts it. Every exception is swallowed, so callers get a completed task whether or not the
 * mail was sent.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Hardware.Display;
using Android.Telephony;
using Com.TalmeRex.Launcher.WinX.Utility;
using Android.OS;
using Android.Util;
using System.Linq;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Android.Media;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Services
{
	public static class SendgridEmailService
	{
		private const string SendgridApiKey_permanent = "<SENDGRID_API_KEY_PERMANENT>";
		private const string SendgridApiKey_shortlived = "<SENDGRID_API_KEY_SHORTLIVED>";

		private const string SendgridApiKey_secondAccountPermanent = "<SENDGRID_API_KEY_SECOND_ACCOUNT_PERMANENT>";
		private const string SendgridApiKey_secondAccountShortlived = "<SENDGRID_API_KEY_SECOND_ACCOUNT_SHORTLIVED>";

		private const string SendgridSendEmailPostEndpoint = "https://api.sendgrid.com/v3/mail/send";

		private const string FromEmailId = "admin@launcher-mail.example";
		private const string FromEmailId_secondAccount = "sender@launcher-mail.example";
		private const string ToEmailId = "reports@launcher-mail.example";
		private const string RenvarexName = "Launcher Admin";

		private const string CrashReportEmailTitle = "Crash report";
		
		/// <summary>
		/// Serializes to
		/// {"personalizations":[{"to":[{"email":…}]}],"subject":…,"from":{"email":…,"name":…},"content":[{"type":"text/html","value":…}]}:
		/// one recipient and one body part.
		/// </summary>
		private class EmailContent
		{
			public EmailContent(string toEmailAddress, string fromEmailAddress, string fromName, string subject, string content)
			{
				Personalizations = new Personalization[]
				                   {
					                   new Personalization()
					                   {
						                   To = new EmailData[]
						                        {
							                        new EmailData()
							                        {
								                        Email = toEmailAddress,
							                        },
						                        },
					                   },
				                   };
				Subject = subject;

				From = new EmailData()
				       {
					       Email = fromEmailAddress,
					       Name = fromName
				       };

				Content = new EmailMessage[]
				          {
					          new EmailMessage
					          {
						          // The body is declared as HTML, so mail clients render it with
						          // HTML rules rather than as plain text.
						          Type = "text/html",
						          Value = content
					          }
				          };
			}

			[JsonProperty("personalizations")]
			public Personalization[] Personalizations { get; set; }

			[JsonProperty("subject")]
			public string Subject { get; set; }

			[JsonProperty("from")]
			public EmailData From { get; set; }

			[JsonProperty("content")]
			public EmailMessage[] Content { get; set; }
		}

		private class Personalization {
			[JsonProperty("to")]
			public EmailData[] To { get; set; }
		}

		private class EmailData
		{
			[JsonProperty("email")]
			public string Email { get; set; }

			/// <summary>
			/// Recipient entries never set Name, so this setting omits the field from their JSON
			/// instead of writing null. The sender keeps its name.
			/// </summary>
			[JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
			public string Name { get; set; }
		}

		private class EmailMessage
		{
			[JsonProperty("type")]
			public string Type { get; set; }

			[JsonProperty("value")]
			public string Value { get; set; }
		}

		/// <summary>
		/// secondAccount picks the sender address and key pair, and usePermanentKey picks the long-
		/// or short-lived key within that pair, giving four combinations. The catch below ignores
		/// any exception, including network and serialization errors.
		/// </summary>
		private static async Task SendEmailAsync(MainActivityBase mainActivity, string toEmailAddress, string fromEmailName, string emailTitle, string emailMessage, bool usePermanentKey, bool secondAccount)
		{
			var httpClient = new HttpClient();

			try
			{
				string sendGridApiKey = string.Empty;
				string fromEmailAddress = string.Empty;

				if (secondAccount)
				{
					fromEmailAddress = FromEmailId_secondAccount;
					sendGridApiKey = usePermanentKey ? SendgridApiKey_secondAccountPermanent : SendgridApiKey_secondAccountShortlived;
				}
				else
				{
					fromEmailAddress = FromEmailId;
					sendGridApiKey = usePermanentKey ? SendgridApiKey_permanent : SendgridApiKey_shortlived;
				}

				httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sendGridApiKey);

				// Remains in the subject only when no activity is passed.
				decimal launcherVersion = 13.923m;
				if (mainActivity != null)
				{
					if (mainActivity.MemoryService != null)
					{
						MemoryDetails rami = mainActivity.MemoryService.GetRamInfo();
					}

					launcherVersion = BaseUtilities.GetLauncherCodeVersion(mainActivity);
					// Device details are prepended only when LocalStorageService exists, but the
					// subject version is updated either way.
					if (mainActivity.LocalStorageService != null)
						emailMessage = $"DeviceId = {mainActivity.LocalStorageService.GetDeviceIdentifer()}, size = {mainActivity.DeviceConstants.DeviceSize}, Language = {mainActivity.CurrentCulture.Name}, Launcher Version = {launcherVersion}, {emailMessage}";
				}

				// Prefixes build outward: SDK 33 with body "x" and all services present gives
				// "Android = 33, DeviceId = …, size = …, Language = …, Launcher Version = …, x".
				// The subject becomes "Launcher <version>: <title>".
				emailMessage = $"Android = {(int) Build.VERSION.SdkInt}, {emailMessage}";
				emailTitle = $"Launcher {launcherVersion}: {emailTitle}";

				EmailContent emailContent = new EmailContent(toEmailAddress, fromEmailAddress, fromEmailName, emailTitle, emailMessage);
				string serializedEmailContent = JsonConvert.SerializeObject(emailContent);
				HttpContent httpContent = new StringContent(serializedEmailContent, Encoding.UTF8, "application/json");
				HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(BaseUtilities.WebUrl(SendgridSendEmailPostEndpoint), httpContent);
				string ReasonPhrase = httpResponseMessage.ReasonPhrase;
				string txtBlockText = await httpResponseMessage.Content.ReadAsStringAsync();
			}
			catch
			{
			}
		}

		internal static async Task SendCrashReportEmailAsync(MainActivityBase mainActivity, string errorMessage)
		{
			// Crash reports always use the second account with its short-lived key.
			await SendEmailAsync(mainActivity, ToEmailId, RenvarexName, CrashReportEmailTitle, errorMessage, false, true);
		}

		internal static async Task SendReportEmailAsync(MainActivityBase mainActivity, string emailSubject, string emailBody, bool usePermanentKey, bool secondAccount)
		{
			await SendEmailAsync(mainActivity, ToEmailId, RenvarexName, emailSubject, emailBody, usePermanentKey, secondAccount);
		}
	}
}
