/*
 * Builds the last sign-up page: an info blurb asking for a card, and two buttons that report the
 * person's choice through PromptDismissed, true for the now button and false for the later button.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

namespace HotspotAndroid
{
    /// <summary>
    /// Last sign-up page: asks whether to add a payment method now (true) or later (false).
    /// </summary>
    public class AskForPaymentFragment : Fragment
    {
        public event EventHandler<bool> PromptDismissed;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.AskForPaymentFragment, container, false);

            // The blurb is built from a presentation model and added to the layout's container
            // before the fonts are applied, so ApplyFontRecursively also reaches the blurb's text.
            var blurb = InfoBlurbView.InitView (inflater, new InfoBlurbPresModel () {
                Type = InfoBlurbPresModel.InfoType.AskPayment,
                Headline = "ADD PAYMENT INFO",
                Description = "Add a card now so you can check in and get your drink right away. You are only charged when your server confirms a purchase."
            });
            view.FindViewById<LinearLayout> (Resource.Id.askPaymentBlurbContainer).AddView (blurb.RootView);
            view.ApplyFontRecursively ();

            var nowButton = view.FindViewById<Button> (Resource.Id.askPaymentNowButton);
            // The fragment only raises the event; what follows either choice is up to the
            // subscriber.
            nowButton.Click += (sender, e) => PromptDismissed (this, true);

            var laterButton = view.FindViewById<Button> (Resource.Id.askPaymentLaterButton);
            laterButton.Click += (sender, e) => PromptDismissed (this, false);

            return view;
        }
    }
}
