/*
 * Hosts two HotspotListFragment pages, deals and happy hours, in a ViewPager and turns their
 * selections into HotspotSelected events carrying the view model to show. HomePageViewModel drives
 * it: CurrentViewChanged moves the pager to the matching page, and LoadingStateChanged toggles
 * both spinners and, when loading ends, refills both adapters. A refresh request from either list
 * calls ReloadData. Both list fragments are recreated with each view, and view-model subscriptions
 * are made in OnCreateView and removed in OnDestroyView.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using HotspotShared;
using Android.Support.V4.View;

namespace HotspotAndroid
{
    /// <summary>
    /// Carries the chosen view model and whether to open its details; GoToDetails defaults to true.
    /// </summary>
    public class HotspotSelectedEventArgs : EventArgs
    {
        public HotspotSelectedEventArgs(IHotspotDetailsViewModel vm, bool showDetails = true)
        {
            this.DetailsViewModel = vm;
            this.GoToDetails = showDetails;
        }

        public IHotspotDetailsViewModel DetailsViewModel { get; private set; }
        public bool GoToDetails { get; private set; }
    }

    public class HotspotListSwitcherFragment : Fragment
    {
        private HomePageViewModel viewModel;
        private ViewPager mPager;
        private HomePagePagerAdapter mPagerAdapter;
        private HotspotListFragment dealsFragment;
        private HotspotListFragment happyHourFragment;

        public HotspotListSwitcherFragment(HomePageViewModel vm)
        {
            this.viewModel = vm;
        }

        public event EventHandler<HotspotSelectedEventArgs> HotspotSelected;

        /// <summary>
        /// Resolves the index through viewModel.CurrentItemCollection, whichever list raised it.
        /// Event rows open details only when not reserved, hotspot rows always open them, and any
        /// other item type raises nothing.
        /// </summary>
        private void OnItemSelected (object sender, int index)
        {
            var type = viewModel.CurrentItemCollection.GetItemTypeAtIndex (index);
            if (type == HotspotCollectionViewModelBase.EVENT_TYPE)
            {
                var eventModel = viewModel.CurrentItemCollection.GetEventModelForIndex(index);
                var goToDetails = !eventModel.IsReserved;
                HotspotSelected (this, new HotspotSelectedEventArgs (eventModel, goToDetails));
            }
            else if (type == HotspotCollectionViewModelBase.HOTSPOT_TYPE)
            {
                var venueModel = viewModel.CurrentItemCollection.GetVenueForIndex(index);
                HotspotSelected (this, new HotspotSelectedEventArgs (venueModel, true));
            }
        }

        /// <summary>
        /// Only the deals list forwards sponsored-event picks. Reserved events again get
        /// GoToDetails set to false.
        /// </summary>
        private void SponsoredEventSelected (object sender, HotspotShared.SponsoredEventViewModel e)
        {
            var goToDetails = !e.IsReserved;
            HotspotSelected (this, new HotspotSelectedEventArgs (e, goToDetails));
        }

        public override View OnCreateView(LayoutInflater inflater,ViewGroup container,Bundle savedInstanceState) 
        {
            var view = inflater.Inflate(Resource.Layout.hotspot_list_switcher, container, false);

            // New list fragments and adapters are built for each view, so these fields always
            // refer to the pages of the current view.
            dealsFragment = new HotspotListFragment(new HotspotListAdapter(Activity, viewModel.Deals));
            happyHourFragment = new HotspotListFragment(new HotspotListAdapter(Activity, viewModel.HappyHours));

            dealsFragment.ItemSelected += OnItemSelected;
            happyHourFragment.ItemSelected += OnItemSelected;

            dealsFragment.SponsoredEventSelected += SponsoredEventSelected;

            mPager = view.FindViewById<ViewPager>(Resource.Id.mainPager);
            mPagerAdapter = new HomePagePagerAdapter(ChildFragmentManager, 
                new List<Fragment> { dealsFragment, happyHourFragment });
            mPager.Adapter = mPagerAdapter;
            // A limit of 2 keeps both pages alive off screen, so both lists keep their views and
            // spinner state.
            mPager.OffscreenPageLimit = 2;
            mPager.SetPageTransformer (true, new ZoomOutPageTransformer());
            mPager.SetCurrentItem (0, false);

            // These view-model subscriptions are added per view creation and removed in
            // OnDestroyView.
            viewModel.LoadingStateChanged += ViewModel_LoadingStateChanged;
            viewModel.CurrentViewChanged += ViewModel_CurrentViewChanged;
            dealsFragment.RefreshRequested += RefreshRequested;
            happyHourFragment.RefreshRequested += RefreshRequested;

            return view;
        }

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
            viewModel.LoadingStateChanged -= ViewModel_LoadingStateChanged;
            viewModel.CurrentViewChanged -= ViewModel_CurrentViewChanged;
        }

        void ViewModel_Deals_FilterChangeClicked (object sender, EventArgs e)
        {
        }

        void RefreshRequested (object sender, EventArgs e)
        {
            viewModel.ReloadData ();
        }

        void ViewModel_CurrentViewChanged (object sender, HomePageViewModel.ViewChangedEventArgs e)
        {
            // The page change is animated except when coming from the map view. Deals maps to page
            // 0 and any other item type to page 1.
            var animate = e.PreviousPage != HomePageViewModel.CurrentPage.MapView;
            var index = e.NewType == HomePageViewModel.CurrentItemType.Deals ? 0 : 1;
            mPager.SetCurrentItem (index, animate);

            if (e.FilterChanged)
            {
                UpdateLists();
            }
        }

        /// <summary>
        /// Both spinners show while loading. When loading ends, both stop and both adapters receive
        /// the latest Deals and HappyHours.
        /// </summary>
        void ViewModel_LoadingStateChanged (object sender, EventArgs e)
        {
            if (viewModel.IsLoading)
            {
                dealsFragment.IsRefreshing = true;
                happyHourFragment.IsRefreshing = true;
            }
            else
            {
                dealsFragment.IsRefreshing = false;
                happyHourFragment.IsRefreshing = false;
                UpdateLists ();
            }
        }

        void UpdateLists ()
        {
            dealsFragment.Adapter.SetItems (viewModel.Deals);
            happyHourFragment.Adapter.SetItems (viewModel.HappyHours);
        }
    }
}
