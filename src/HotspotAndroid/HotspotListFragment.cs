/*
 * Shows one hotspot list in a ListView inside a SwipeRefreshLayout, backed by a HotspotListAdapter
 * supplied by the caller. Row taps are forwarded as ItemSelected with the row position, adapter
 * sponsored-event picks as SponsoredEventSelected, and refresh gestures as RefreshRequested.
 * IsRefreshing can be set before the view exists, and the stored value is applied shortly after
 * inflation. A free-drinks banner is shown or hidden from the adapter's view model when the view
 * is created, on refresh, and on each data change.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace HotspotAndroid
{
    public class HotspotListFragment : Fragment
    {
        private SwipeRefreshLayout refresher;
        /// <summary>
        /// Starts as true, so the spinner shows on first display. It holds the last requested
        /// state, which the delayed call in OnCreateView applies.
        /// </summary>
        private bool _isRefreshing = true;

        public HotspotListFragment(HotspotListAdapter adapter) : base()
        {
            this.Adapter = adapter;

            // Re-raises the adapter's event. It is subscribed once per fragment in the
            // constructor, not once per view.
            Adapter.SponsoredEventSelected += (sender, e) => 
            {
                SponsoredEventSelected(sender, e);
            };
        }
        public event EventHandler RefreshRequested;
        public event EventHandler<int> ItemSelected;
        public event EventHandler<HotspotShared.SponsoredEventViewModel> SponsoredEventSelected;

        public HotspotListAdapter Adapter { get; private set; }

        /// <summary>
        /// Before the view exists, get returns the stored flag; afterwards it reads the refresher's
        /// actual state. Set always updates the stored flag as well, so the delayed call in
        /// OnCreateView still applies it.
        /// </summary>
        public bool IsRefreshing 
        { 
            get 
            { 
                if (refresher == null) return _isRefreshing;
                return refresher.Refreshing;
            }
            set 
            {
                _isRefreshing = value;
                if (refresher != null) refresher.Refreshing = value;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View view = inflater.Inflate(Resource.Layout.city_list, container, false);
            view.ApplyFontRecursively ();

            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.cityRefresher);

            AndroidUtilities.SetRefresherColors(refresher);
            // work around for a Xamarin bug, where this call gets ignored
            refresher.PostDelayed(()=>
                {
                    refresher.Refreshing = _isRefreshing;
                    // Disabling the refresher turns off its pull gesture, so the spinner is
                    // controlled through IsRefreshing.
                    refresher.Enabled = false;
                }, 50);

            refresher.Refresh += (s, e) =>
            {
                UpdateFreeDrinkMessage(view);
                RefreshRequested(s, e);
            };

            ListView = view.FindViewById<ListView>(Resource.Id.lstCity);
            ListView.Divider = new ColorDrawable(Color.White);
            // Rows are separated by a white divider 5 dp high.
            ListView.DividerHeight = AndroidUtilities.DipToPixels(Activity, 5);
            ListView.Adapter = Adapter;
            ListView.ClearChoices();
            ListView.OverScrollMode = OverScrollMode.Never;
            ListView.ItemClick += (sender, e) =>
            {
                // Passes only the row position; HotspotListSwitcherFragment uses it as an index
                // into its current item collection.
                ItemSelected(this, e.Position);
            };
            UpdateFreeDrinkMessage (view);

            // The adapter outlives this view, so OnDestroyView removes the handler again.
            dataSetChanged = (sender, e) => {
                UpdateFreeDrinkMessage(view);
            };
            Adapter.DataSetChanged += dataSetChanged;

            return view;
        }

        EventHandler dataSetChanged;

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
            Adapter.DataSetChanged -= dataSetChanged;
        }

        /// <summary>
        /// Looks up the banner in the view passed in each time, so the handlers that capture the
        /// view can call it later.
        /// </summary>
        private void UpdateFreeDrinkMessage(View v)
        {
            var messageView = v.FindViewById (Resource.Id.freeDrinksMessage);
            if (Adapter.viewModel.ShowFreeDrinksInfo)
            {
                messageView.Visibility = ViewStates.Visible;
                var textView = messageView.FindViewById<TextView> (Resource.Id.locationDescriptionLabel);
                textView.Text = Adapter.viewModel.FreeDrinksInfoText;
            }
            else
            {
                messageView.Visibility = ViewStates.Gone;
            }
        }

        public ListView ListView { get; private set; }
    }
}
