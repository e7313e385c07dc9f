/*
 * Gates an action behind the device lock-screen credential by encrypting with an Android Keystore
 * AES key that can only be used shortly after the user authenticates. ShowSecurityDialog makes
 * sure the key exists, stores the action and tries an encryption. If that succeeds the action runs
 * at once. If the keystore reports the user is not authenticated, the system confirm-credential
 * screen is started instead. Its result arrives through the main activity's ActivityResultCalled
 * event, which retries the encryption and runs the stored action.
 */
using System;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Security.Keystore;
using Android.Util;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Java.Lang;
using Java.Security;
using Java.Security.Cert;
using Javax.Crypto;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Exception = System.Exception;
using String = System.String;

namespace Com.TalmeRex.Launcher.WinX.Services
{
	/// <summary>
	/// Dispose detaches this instance from the activity's result event; until then the activity
	/// keeps delivering results to it.
	/// </summary>
	public class SecurityService : IDisposable
	{
		private const string KEY_NAME = "my_key";
		private const string ANDROID_KEY_STORE = "AndroidKeyStore";
		private static readonly string TAG = "TalmeRexWinX_" + typeof (SecurityService).Name;
		/// <summary>
		/// Seconds that a successful credential check keeps the key usable, so TryEncrypt succeeds
		/// without prompting again during that window.
		/// </summary>
		private static readonly int AUTHENTICATION_DURATION_SECONDS = 20;
		/// <summary>
		/// Fixed input that is encrypted only to test whether the key is usable; the ciphertext is
		/// discarded.
		/// </summary>
		private static readonly byte[] SECRET_BYTE_ARRAY = new byte[] {1, 2, 3, 4, 5, 6};
		private MainActivityBase mainActivity;
		private KeyguardManager keyguardManager;
		/// <summary>
		/// Set by ShowKeyGuardDialog and cleared after it runs, so each request runs at most once.
		/// </summary>
		private Action securityCheckSuccessCallback;
		/// <summary>
		/// Reset when the keystore reports the key invalidated, so the next CreateKey generates a
		/// new key.
		/// </summary>
		private bool passwordKeyGenerated;

		public delegate void ErrorMessageEventHandler(object sender, ErrorMessageEventArgs e);

		public bool UserCancelledScan
		{
			get;
			set;
		}

		public bool ScanForFingerprintsInOnResume
		{
			get;
			set;
		}

		public SecurityService(MainActivityBase ctx)
		{
			Log.Info(TAG, "Inside SecurityService constructor");
			mainActivity = ctx;
			keyguardManager = (KeyguardManager) mainActivity.GetSystemService(Context.KeyguardService);

			// Key generation is attempted only when the lock screen is secured; ShowSecurityDialog
			// checks this again before each use.
			if (IsKeyGuardEnabled)
			{
				CreateKey();
			}

			mainActivity.ActivityResultCalled += MainActivity_ActivityResultCalled;
		}

		private bool IsKeyGuardEnabled => keyguardManager != null && keyguardManager.IsKeyguardSecure;

		#region "Show Security Dialog or Authentication screen"

		public void ShowSecurityDialog(Action callOnSuccess)
		{
			if (IsKeyGuardEnabled)
			{
				ShowKeyGuardDialog(callOnSuccess);
			}
			else
			{
				BaseUtilities.ShowToast(mainActivity, Resource.String.keyguard_disabled, ToastLength.Long);
			}
		}

		#endregion

		/// <summary>
		/// Any failure is logged and leaves passwordKeyGenerated false, so a later call retries.
		/// showErrorIfFailed adds a toast for when a user is waiting.
		/// </summary>
		private void CreateKey(bool showErrorIfFailed = false)
		{
			try
			{
				if (passwordKeyGenerated)
				{
					return;
				}

				KeyStore keyStore = KeyStore.GetInstance(ANDROID_KEY_STORE);
				keyStore.Load(null);

				KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, ANDROID_KEY_STORE);

				KeyGenParameterSpec.Builder builder = new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
				                                      .SetBlockModes(KeyProperties.BlockModeCbc)
				                                      .SetUserAuthenticationRequired(true)
				                                      .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7);

				// API 30 and later take the window together with the allowed authentication kinds;
				// older versions take only the window length.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
				{
					int authenticationType = 3;
					builder.SetUserAuthenticationParameters(AUTHENTICATION_DURATION_SECONDS, authenticationType);
				}
				else
				{
					builder.SetUserAuthenticationValidityDurationSeconds(AUTHENTICATION_DURATION_SECONDS);
				}

				keyGenerator.Init(builder.Build());
				keyGenerator.GenerateKey();

				// Set only after GenerateKey returns, so an exception above leaves the flag false.
				passwordKeyGenerated = true;
			}
			catch (Exception exception)
			{
				Log.Error(TAG, $"CreateKey. Exception: {exception}");
				if (showErrorIfFailed)
				{
					BaseUtilities.ShowToast(mainActivity, Resource.String.fingerprintService_errorDuringAuthentication, ToastLength.Long);
				}
			}
		}

		/// <summary>
		/// Order matters: the key must exist before TryEncrypt looks it up, and the callback must
		/// be stored before TryEncrypt, which runs it on immediate success.
		/// </summary>
		private void ShowKeyGuardDialog(Action callOnSuccessAction)
		{
			CreateKey(true);
			securityCheckSuccessCallback = callOnSuccessAction;
			TryEncrypt();
		}

		/// <summary>
		/// UserNotAuthenticatedException means no check happened within the window, so the
		/// credential screen is shown. KeyPermanentlyInvalidatedException clears the flag so the
		/// key is regenerated, and asks the user to retry.
		/// </summary>
		private bool TryEncrypt()
		{
			try
			{
				KeyStore keyStore = KeyStore.GetInstance(ANDROID_KEY_STORE);
				keyStore.Load(null);
				IKey secretKey = keyStore.GetKey(KEY_NAME, null);
				Cipher cipher = Cipher.GetInstance(KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc + "/" + KeyProperties.EncryptionPaddingPkcs7);
				cipher.Init(CipherMode.EncryptMode, secretKey);
				cipher.DoFinal(SECRET_BYTE_ARRAY);

				InvokeSecurityCheckSuccessCallback();

				return true;
			}
			catch (UserNotAuthenticatedException)
			{
				ShowAuthenticationScreen();
				return false;
			}
			catch (KeyPermanentlyInvalidatedException)
			{
				passwordKeyGenerated = false;
				BaseUtilities.ShowToast(mainActivity, Resource.String.operation_retry, ToastLength.Long);
				return false;
			}
			catch (Exception exception)
			{
				BaseUtilities.ShowToast(mainActivity, Resource.String.fingerprintService_errorDuringAuthentication, ToastLength.Long);
				Log.Error(TAG, $"TryEncrypt. Exception: {exception}");
				return false;
			}
		}

		private void ShowAuthenticationScreen()
		{
			Intent intent = keyguardManager.CreateConfirmDeviceCredentialIntent(null, null);

			// A null intent leaves nothing shown and the callback stored.
			if (intent != null)
			{
				mainActivity.TryStartActivityForResult(intent, ActivityRequestCodes.CONFIRM_DEVICE_CREDENTIALS, Resource.String.fingerprintService_errorDuringAuthentication, nameof(ShowAuthenticationScreen), true);
			}
		}

		/// <summary>
		/// Results for every request come through this shared event, so the request code is
		/// filtered. A cancelled or failed confirmation leaves the callback stored and unrun.
		/// </summary>
		private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
		{
			if (e.RequestCode == ActivityRequestCodes.CONFIRM_DEVICE_CREDENTIALS)
			{
				if (e.ResultCode == Result.Ok)
				{
					// A successful TryEncrypt has already run and cleared the callback, so the
					// next call finds it null and does nothing.
					if (TryEncrypt())
					{
						InvokeSecurityCheckSuccessCallback();
					}
				}
			}
		}

		private void InvokeSecurityCheckSuccessCallback()
		{
			securityCheckSuccessCallback?.Invoke();
			securityCheckSuccessCallback = null;
		}

		#region IDisposable Support

		private bool disposedValue;

		/// <summary>
		/// disposedValue turns repeated calls into no-ops. References are dropped only on the
		/// Dispose() path.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposedValue)
			{
				return;
			}

			if (disposing)
			{
				mainActivity.ActivityResultCalled -= MainActivity_ActivityResultCalled;

				mainActivity = null;
				keyguardManager = null;
				securityCheckSuccessCallback = null;
			}

			disposedValue = true;
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
