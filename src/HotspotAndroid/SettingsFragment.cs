/*
 * Settings page. Its list comes from a SettingsViewModel through SettingsAdapter, and item taps
 * handle sign-out, web pages for terms and privacy, and a feedback email. Three taps on the heart
 * ask the view model to try its secret menu. It is given a callback that schedules a relaunch of
 * LaunchActivity and ends the process. The heart character shows whether the staging server is in
 * use. The view model is created in OnCreateView, so GetNavigationBarView and item clicks depend
 * on the view having been created.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

namespace HotspotAndroid
{
    public class SettingsFragment : PageFragmentBase
    {
        private SettingsViewModel viewModel;

        public SettingsFragment ()
        {
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.SettingsFragment, container, false);
            view.ApplyFontRecursively ();

            viewModel = new SettingsViewModel ();

            var listView = view.FindViewById<ListView> (Resource.Id.settingsListView);
            var adapter = new SettingsAdapter (viewModel);
            listView.Adapter = adapter;
            listView.ItemClick += SettingsItemClicked;

            // The counter is captured by the click closure and is fresh for each created view; it
            // is reset when the third tap is handled.
            var tapCount = 0;

            var heartButton = view.FindViewById<RelativeLayout>(Resource.Id.heartButton);
            var heartTextView = heartButton.FindViewById<TextView>(Resource.Id.horizontalLabel);
            heartButton.Click += (sender, e) =>
            {
                tapCount++;

                if (tapCount == 3)
                {
                    // The secret-menu attempt runs later on the view's message queue instead of
                    // inside the click handler.
                    this.View.Post( () => {
                        tapCount = 0;
                        viewModel.TryShowSecretMenu( ()=> {

                            // Reboot this sucka!
                            var intent = new Intent( this.Activity, typeof(LaunchActivity) );
                            int pendingIntentId = 123456;
                            // CancelCurrent cancels any pending intent with this request code
                            // before making the new one.
                            var pendingIntent = PendingIntent.GetActivity( this.Activity, pendingIntentId, intent, PendingIntentFlags.CancelCurrent);

                            AlarmManager alarmManager = (AlarmManager) this.Activity.GetSystemService(Context.AlarmService);

                            // The alarm fires 250 ms after the process exits and relaunches the
                            // app at LaunchActivity.
                            alarmManager.Set(AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis() + 250, pendingIntent);
                            Java.Lang.JavaSystem.Exit(0);
                        } );
                    });
                }
            };

            UpdateHeartColor(heartTextView);

            return view;
        }

        private void UpdateHeartColor(TextView heartView)
        {
            var heart = Settings.UsingStagingServer ? "💙" : "♥";
            heartView.Text = heart;
        }

        public static string TagName
        {
            get { return "Settings"; }
        }

        public override string GetTag ()
        {
            return SettingsFragment.TagName;
        }

        private void SettingsItemClicked (object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = viewModel.Items [e.Position];

            switch (item.ItemType)
            {
                case SettingsViewModel.SettingsType.Logout:
                    // After sign-out the launch screen is started and the current activity
                    // finished, so the user cannot return with Back.
                    viewModel.SignOut ();
                    this.Activity.StartActivity (typeof(LaunchActivity));
                    this.Activity.Finish ();
                    break;

                case SettingsViewModel.SettingsType.Terms:
                case SettingsViewModel.SettingsType.Privacy:
                    // Terms and Privacy share one path: a web page for the item's URL with a
                    // navigation bar built for that item, pushed onto the stack.
                    var fragment = new SimpleWebViewFragment (item.ItemUrl, viewModel.GetNavigationBarForSettingsItem (item));
                    OnNavigationRequested (new NavigationRequestEventArgs () { NewFragment = fragment, NavType = NavigationRequestEventArgs.NavigationType.Push });
                    break;
                case SettingsViewModel.SettingsType.Feedback:
                    var email = new Intent (Android.Content.Intent.ActionSend);
                    // message/rfc822 limits the chooser to apps that send email. When no app can
                    // handle the intent, StartActivity throws ActivityNotFoundException and a
                    // toast is shown instead.
                    email.SetType ("message/rfc822");
                    email.PutExtra (Android.Content.Intent.ExtraEmail, new [] { Constants.FeedbackEmail });
                    email.PutExtra (Android.Content.Intent.ExtraSubject, "Feedback");
                    try
                    {
                        this.Activity.StartActivity (Android.Content.Intent.CreateChooser (email, "Send Feeback..."));
                    }
                    catch (Android.Content.ActivityNotFoundException)
                    {
                        Toast.MakeText (this.Activity, "There are no email clients installed", ToastLength.Short).Show ();
                    }
                    break;
            }
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return viewModel.GetNavigationBar ();
        }
    }

    /// <summary>
    /// Exposes SettingsViewModel.Items as list rows labelled with each item's Label, using
    /// positions as ids and the indexer for item access.
    /// </summary>
    public class SettingsAdapter : BaseAdapter<SettingsViewModel.SettingsItem>
    {
        private SettingsViewModel vm;

        public SettingsAdapter (SettingsViewModel vm)
        {
            this.vm = vm;
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Recycled rows skip inflation and font setup; only the label is rebound.
            if (view == null)
            {
                var inflater = LayoutInflater.From (parent.Context);

                view = inflater.Inflate (Resource.Layout.SettingsItem, parent, false);
                view.ApplyFontRecursively ();
            }

            var label = view.FindViewById<TextView> (Resource.Id.horizontalLabel);
            label.Text = vm.Items [position].Label;
            return view;
        }

        public override int Count
        {
            get { return vm.Items.Count; }
        }

        public override SettingsViewModel.SettingsItem this [int index]
        {
            get { return vm.Items [index]; }
        }
    }
}
