using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	/// <summary>
	/// Dispose is declared here rather than through IDisposable, so a using block cannot call it.
	/// </summary>
	public interface IBillingService
	{
		/// <summary>
		/// To be called after all subscription purchase related activity is complete
		/// 
		/// Call this whenever you want to verify if purchase still holds good before going ahead with an operation that needs a payment to hae been done
		/// 
		/// Specifically call this at the start of every Fragment that represent the HomeScreen
		/// </summary>
		bool DoesUserHaveActiveSubscription( bool showBuyDialogIfNot = true );

		/// <summary>
		/// Shows the purchase dialog directly, without checking the current subscription.
		/// </summary>
		void ShowPaymentDialog();

		/// <summary>
		/// Raised when product and purchase details have been fetched from the store.
		/// </summary>
		event Services.BillingService.BillingDataEventHandler BillingDataFetched;

		/// <summary>
		/// Tries to acknowledge any pending purchases. Do this after your app is initialized, to avoid delay in app start up
		/// </summary>
		Task FetchPurchaseDetailsAsync(bool getSkuDetails);

		void Dispose();

		List<string> InAppListOtherThanDonation { get; }
	}
}
