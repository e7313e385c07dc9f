/*
 * Abstract Android layout that lists billing products as radio buttons and records which one the
 * user picks. Initialize stores the activity, lets the subclass register its events and then
 * starts an asynchronous purchase fetch. The two product lists are read here but never assigned in
 * this class, so subclasses must fill them before calling the refresh helpers. Each product yields
 * a radio button tagged with its product id and a description line; a product that is found among
 * the purchases also gets a panel showing its purchase date, its state and, for the donation
 * product, the days until the next donation. Clicking a button sets SelectedSkuDetails and asks
 * the subclass to enable its OK button, while OnDismiss unregisters events and drops the activity
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.BillingClient.Api;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ButtonBinding = Android.Widget.Button;
using Com.TalmeRex.Launcher.WinX.Utility;
using _Microsoft.Android.Resource.Designer;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public abstract class PaymentControlBase : LinearLayout
    {
        protected MainActivityBase mainActivity;
        /// <summary>
        /// Products offered for sale; null or empty makes the description view show the "no sku
        /// list found" string.
        /// </summary>
        protected IList<Android.BillingClient.Api.ProductDetails> productDetailsList;
        /// <summary>
        /// Existing purchases, matched against products by product id; it must be non-null whenever
        /// radio buttons are built or enabled.
        /// </summary>
        protected IList<Android.BillingClient.Api.Purchase> purchasedProductList;

        public Android.BillingClient.Api.ProductDetails SelectedSkuDetails { get; protected set; }
        public string OldSkuPurchaseToken { get; internal set; }

        public PaymentControlBase(Context context) : base(context) {}
        public PaymentControlBase(Context context, IAttributeSet attrs) : base(context, attrs) {}
        public PaymentControlBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {}
        protected PaymentControlBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}
        
        public void Initialize(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            // Handlers are registered before the fetch starts, so the subclass's handlers are
            // already in place when its results arrive.
            RegisterOrUnRegisterEvents(true);
            this.mainActivity.BillingService.FetchPurchaseDetailsAsync(true);
        }

        protected void RefreshPaymentsRadioButtonsView(RadioGroup skuRadioGroup)
        {
            // Clearing first keeps repeated refreshes from stacking duplicate buttons,
            // descriptions and purchase panels.
            skuRadioGroup.RemoveAllViews();
            if (productDetailsList != null)
            {
                foreach (var skuDetails in productDetailsList)
                {
                    try
                    {
                        // An exception for one product is swallowed so the remaining products are
                        // still shown, though views already added for the failing product stay in
                        // the group.
                        CreateRadioButtonAndAddToRadioGroup(skuDetails, skuRadioGroup);
                    }
                    catch {}
                }
            }
        }
        
        protected void RefreshSkuDescriptionTextView(TextView skuDescription)
        {
            if (productDetailsList == null || productDetailsList.Count == 0)
            {
                skuDescription.Text = mainActivity.GetString(_Microsoft.Android.Resource.Designer.Resource.String.paymentControl_noSkuListFound);
                return;
            }
            
            skuDescription.Text = string.Empty;
        }

        private void CreateRadioButtonAndAddToRadioGroup(Android.BillingClient.Api.ProductDetails skuDetails, RadioGroup skuRadioGroup)
        {
            // Keeps the text before the first '(', so "Gold (My App)" becomes "Gold " with its
            // trailing space; a title without '(' is kept whole.
            var title = skuDetails.Title.Split(new char[] { '(' }, 2)[0];
            var priceText = string.Empty;
            if (skuDetails.ProductType == BillingClient.ProductType.Subs)
            {
                var offers = skuDetails.GetSubscriptionOfferDetails();
                if (offers is not null && offers.Count > 0)
                {
                    // Only the first offer is used, and its last pricing phase gives the price;
                    // for a plan with a free trial followed by a monthly charge, the monthly price
                    // is shown.
                    IList<Android.BillingClient.Api.ProductDetails.PricingPhase> pricingPhases = offers[0].PricingPhases.PricingPhaseList;
                    int pricingPhasesCount = pricingPhases.Count;
                    if (pricingPhasesCount > 0)
                    {
                        priceText = pricingPhases[pricingPhasesCount - 1].FormattedPrice;
                    }
                }
            }
            else
            {
                // Non-subscription products take their price from the one-time purchase offer
                // instead.
                priceText = skuDetails.GetOneTimePurchaseOfferDetails().FormattedPrice;
            }
            
            var paymentModeRadioButton = new RadioButton(mainActivity)
            {
                Text = $"{title} ({priceText})",
                Tag = skuDetails.ProductId,
                TextSize = mainActivity.DeviceConstants.TextSize,
                TextAlignment = TextAlignment.ViewStart
            };

            paymentModeRadioButton.SetTextColor(ThemeUtilities.MyTextColor);
            
            var spacing = mainActivity.DeviceConstants.ControlMargin;
            var margin = mainActivity.DeviceConstants.XXWideMargin;
            paymentModeRadioButton.SetPaddingRelative(0, spacing, 0, spacing);
            // This handler is attached here and detached again in DisposeSkuRadioButtons.
            BaseUtilities.ConfigureAsyncButtonHandlers(paymentModeRadioButton, SkuRadioButton_Click);
            skuRadioGroup.AddView(paymentModeRadioButton);

            var paymentModeDescription = new TextView(mainActivity)
            {
                Text = skuDetails.Description.Replace(Environment.NewLine, string.Empty),
                TextSize = mainActivity.DeviceConstants.SmallTextSize
            };
            
            paymentModeDescription.SetPaddingRelative(margin, 0, margin, spacing);
            skuRadioGroup.AddView(paymentModeDescription);
            
            // Takes the first purchase that lists this product id; a null purchase list throws
            // here, and the refresh loop catches it.
            var purchasedProduct = purchasedProductList.FirstOrDefault(t => t.Products.Contains(skuDetails.ProductId));
            if (purchasedProduct != null)
            {
                var layoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                {
                    MarginStart = margin,
                    MarginEnd = margin
                };
                
                var container = new LinearLayout(mainActivity)
                {
                    Orientation = Orientation.Vertical,
                    LayoutParameters = layoutParams
                };
                
                container.SetBackgroundResource(_Microsoft.Android.Resource.Designer.Resource.Drawable.rounded_rectangle);
                container.SetRoundedViewColorAndRadius(
                    ThemeUtilities.WindowColorGradient2,
                    mainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : mainActivity.DeviceConstants.NarrowRadius,
                    ThemeUtilities.OutlineColor1);
                container.SetPaddingRelative(0, 0, 0, mainActivity.DeviceConstants.TinyMargin);
                
                var formattedDate = BaseUtilities.DisplayableDateLocalTime(mainActivity, purchasedProduct.PurchaseTime, "{0} {1}");
                AddPurchaseRelatedTextBox(container, _Microsoft.Android.Resource.Designer.Resource.String.paymentControl_purchasedDateFormat, formattedDate);
                AddPurchaseRelatedTextBox(container, _Microsoft.Android.Resource.Designer.Resource.String.paymentControl_purchasedStatusFormat, purchasedProduct.PurchaseState.ToString());

                if (purchasedProduct.Products.Contains(GetDonationSkuName()))
                {
                    var lastPurchase = purchasedProduct.PurchaseTime;
                    var purchasedDate = BaseUtilities.ConvertLongToDateTime(lastPurchase, false);
                    // The next donation is allowed seven days after the purchase time. diff.Days
                    // truncates, so adding 1 rounds a partial day up: with a purchase 2.5 days
                    // ago, 4.5 days remain, Days is 4 and the text shows 5.
                    var nextPurchaseDate = purchasedDate.AddDays(7);
                    var diff = nextPurchaseDate - DateTime.Now;
                    AddPurchaseRelatedTextBox(container, _Microsoft.Android.Resource.Designer.Resource.String.paymentControl_nextDonationDateDisplayFormat, $"{diff.Days + 1}");
                }
                
                skuRadioGroup.AddView(container);
            }
            
            // Already purchased products stay listed with their purchase panel but cannot be
            // selected.
            paymentModeRadioButton.Enabled = ShouldThisSkuBeEnabledForPurchase(skuDetails);
        }

        private void AddPurchaseRelatedTextBox(LinearLayout container, int stringFormatResourceId, string data)
        {
            TextView timestampTextView = new TextView(mainActivity)
            {
                Text = string.Format(mainActivity.GetString(stringFormatResourceId), data),
                TextSize = mainActivity.DeviceConstants.SmallTextSize
            };
            
            var spacing = mainActivity.DeviceConstants.ControlMargin;
            var verticalMargin = mainActivity.DeviceConstants.TinyMargin;
            timestampTextView.SetPaddingRelative(spacing, verticalMargin, spacing, 0);
            container.AddView(timestampTextView);
        }

        private void SkuRadioButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    ((RadioButton)sender).Checked = true;
                }

                // The tag is the product id set when the button was created; any exception in this
                // handler is swallowed.
                var selectedSku = (string)((View)sender).Tag;
                if (selectedSku != null)
                {
                    // If no product matches the tag, SelectedSkuDetails becomes null.
                    SelectedSkuDetails = productDetailsList.FirstOrDefault(t => t.ProductId == selectedSku);
                }
                
                EnablePaymentDialogOKButton();
            }
            catch { }
        }

        protected virtual bool ShouldThisSkuBeEnabledForPurchase(Android.BillingClient.Api.ProductDetails skuDetails)
        {
            // Only purchases in the Purchased state disable a product, so a pending purchase
            // leaves it selectable; subclasses may override this rule.
            var purchase = purchasedProductList.Any(t => t.Products.Contains(skuDetails.ProductId) && t.PurchaseState == PurchaseState.Purchased);
            if (purchase) return false;
            return true;
        }

        public virtual void OnDismiss()
        {
            RegisterOrUnRegisterEvents(false);
            // After dismissal the activity is null, so the refresh and build methods must not be
            // called again.
            mainActivity = null;
        }
        
        /// <summary>
        /// Product id of the donation item, used to decide which purchase gets the seven-day
        /// countdown.
        /// </summary>
        protected abstract string GetDonationSkuName();

        protected void DisposeSkuRadioButtons(RadioGroup skuRadioGroup)
        {
            try
            {
                if (skuRadioGroup is null) return;
            
                // The group also holds description TextViews and purchase panels, and the 'as'
                // cast yields null for those children.
                int childCount = skuRadioGroup.ChildCount;
                for (int i = 0; i < childCount; i++)
                {
                    var skuRadioButton = skuRadioGroup.GetChildAt(i) as RadioButton;
                    skuRadioButton.RemoveButtonHandlers(SkuRadioButton_Click);
                    skuRadioButton?.Dispose();
                }

                // The children are disposed without being removed from the group, and the group
                // itself is then disposed.
                skuRadioGroup?.Dispose();
            }
            catch { }
        }
        
        /// <summary>
        /// Called after every radio button click, once SelectedSkuDetails has been updated.
        /// </summary>
        protected abstract void EnablePaymentDialogOKButton();
        
        /// <summary>
        /// Receives true from Initialize and false from OnDismiss.
        /// </summary>
        protected abstract void RegisterOrUnRegisterEvents(bool register);
    }
}
