/*
 * A dialog that offers help for a deal: an info blurb, a call-us link, a report-issue link and a
 * cancel button, all filled from the NeedHelpDialogPresModel given to the constructor. The call
 * link shows CallUsPhoneNumber but dials PhoneNumber. Reporting shows a spinner, sends the deal id
 * to the API on a background task, then hides the spinner and closes the dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;

using HotspotShared;

namespace HotspotAndroid
{
    public class NeedHelpFragment :DialogFragment
    {
		NeedHelpDialogPresModel presModel;

		public NeedHelpFragment(NeedHelpDialogPresModel presModel)
		{
			this.presModel = presModel;
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The window feature must be requested before the dialog's content is set, so this
            // comes ahead of inflating the layout.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            View view = inflater.Inflate(Resource.Layout.NeedHelpFragment, container, false);
			view.ApplyFontRecursively ();

			new InfoBlurbView (view.FindViewById<LinearLayout> (Resource.Id.InfoBlurbContainer), presModel.InfoBlurb);

			var callUsButton = view.FindViewById<ClickableTextView> (Resource.Id.NeedHelpCallUsButton);
			callUsButton.SetColor (HotspotShared.Constants.DealBlue.AndroidColor);
			callUsButton.Text = presModel.CallUsPhoneNumber;
			// A null typeface keeps the current font family and only sets the style to normal.
			callUsButton.SetTypeface (null, TypefaceStyle.Normal);
			callUsButton.TextSize = 14;
			callUsButton.Click += CallUsButton_Click;

			var callUsTitle = view.FindViewById<TextView> (Resource.Id.NeedHelpCallUsText);
			callUsTitle.Text = presModel.CallUsHeader;

			var reportIssueButton = view.FindViewById<ClickableTextView> (Resource.Id.NeedHelpReportIssueButton);
			reportIssueButton.SetColor (HotspotShared.Constants.HotspotOrange.AndroidColor);
			reportIssueButton.Text = presModel.ReportIssueText;
			reportIssueButton.SetTypeface (null, TypefaceStyle.Normal);
			reportIssueButton.TextSize = 14;
			reportIssueButton.Click += ReportIssueButton_Click;

			var cancelButton = view.FindViewById<Button> (Resource.Id.NeedHelpCancelButton);
			// The cancel button is 55 dp tall, converted to pixels for this device.
			cancelButton.SetHeight (AndroidUtilities.DipToPixels (this.Activity, 55));
			cancelButton.Click += DismissButton_Click;

            return view;
        }

		void DismissButton_Click (object sender, EventArgs e)
		{
			Dismiss ();
		}

		void CallUsButton_Click (object sender, EventArgs e)
		{
			var intent = new Intent (Intent.ActionDial);
			// ActionDial opens the dialer with the number filled in but does not place the call.
			intent.SetData (Android.Net.Uri.Parse ("tel:" + presModel.PhoneNumber));
			this.StartActivity (intent);
		}

		void ReportIssueButton_Click (object sender, EventArgs e)
		{
			Utilities.ShowSpinner ("Uploading Feedback");

			// The continuation runs whether the report succeeded or threw, so the spinner is
			// hidden and the dialog closed in both cases.
			System.Threading.Tasks.Task.Run (() => HotspotApi.Instance.Deal_ReportIssue (presModel.DealId)).ContinueWith (t => {
				Utilities.HideSpinner ();
				Dismiss();
			});
		}
    }
}
