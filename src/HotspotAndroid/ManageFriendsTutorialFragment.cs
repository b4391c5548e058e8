/*
 * A tutorial dialog with an info blurb and two buttons. Continue raises DialogDismissed with true
 * and then dismisses the dialog, while cancel only dismisses it. OnDismiss raises DialogDismissed
 * with false on every dismissal. A subscriber therefore sees true then false after continue, and
 * only false after cancel or any other dismissal.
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
    /// Shown before the first check-in visible to friends. DialogDismissed gets true when the
    /// person goes on, then false from OnDismiss, as with the event confirmation dialog.
    /// </summary>
    public class ManageFriendsTutorialFragment : DialogFragment
    {
        public event EventHandler<bool> DialogDismissed;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Android requires the title feature to be requested on the dialog's window before its
            // content is set, so this call comes first in OnCreateView.
            Dialog.Window.RequestFeature (WindowFeatures.NoTitle);
            var view = inflater.Inflate (Resource.Layout.ManageFriendsTutorialFragment, container, false);

            var blurb = InfoBlurbView.InitView (inflater, new InfoBlurbPresModel () {
                Type = InfoBlurbPresModel.InfoType.ManageFriends,
                Headline = "FRIENDS SEE YOUR CHECK-IN",
                Description = "Your friends on Hotspot will see that you checked in here, so they can join you. To keep a check-in private, switch to Only Me. You can manage your friends from the menu."
            });
            view.FindViewById<LinearLayout> (Resource.Id.tutorialBlurbContainer).AddView (blurb.RootView);
            view.ApplyFontRecursively ();

            var continueButton = view.FindViewById<Button> (Resource.Id.tutorialContinueButton);
            continueButton.Click += (sender, e) => {
                // Raised before Dismiss so that the true result reaches subscribers ahead of the
                // false one from OnDismiss.
                if (DialogDismissed != null)
                    DialogDismissed (this, true);
                Dismiss ();
            };

            var cancelButton = view.FindViewById<Button> (Resource.Id.tutorialCancelButton);
            cancelButton.Click += (sender, e) => Dismiss ();

            return view;
        }

        public override void OnDismiss (Android.Content.IDialogInterface dialog)
        {
            base.OnDismiss (dialog);
            if (DialogDismissed != null)
                DialogDismissed (this, false);
        }
    }
}
