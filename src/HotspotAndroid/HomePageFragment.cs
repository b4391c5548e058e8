/*
 * Shows the home page as a two-page ViewPager, with the list switcher at index 0 and the map at
 * index 1. The constructor wires the child fragments and the deals view model, so that selections
 * and button taps become navigation requests raised through OnNavigationRequested. OnCreateView
 * builds the toggle button and the pager, subscribes to loading and view-change events, then
 * reloads data and selects the list of deals. OnDestroyView removes those subscriptions. Whenever
 * loading ends, or the item type or filter changes, UpdateLists pushes the view model's last
 * position and venue list into the map fragment.
 */
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

using HotspotShared;

using Xamarin.Geolocation;

namespace HotspotAndroid
{
    public class HomePageFragment : PageFragmentBase
    {
        private ViewPager mPager;
        private HomePagePagerAdapter mPagerAdapter;
        private HotspotListSwitcherFragment listsFragment;
        private HotspotMapFragment mapFragment;
        private HomePageViewModel viewModel;
        private Button toggleMapButton;

        private FilterEditingFragment filterFragment;

        public HomePageFragment(HomePageViewModel viewModel, FilterEditingFragment filterFragment)
        {
            this.viewModel = viewModel;
            this.filterFragment = filterFragment;
            listsFragment = new HotspotListSwitcherFragment (viewModel);
            listsFragment.HotspotSelected += OnHotspotSelected;
            viewModel.Deals.FilterChangeClicked += EditFilterClicked;
            viewModel.Deals.WhatsThisClicked += ViewModel_Deals_WhatsThisClicked;

            mapFragment = new HotspotMapFragment ();
            // A map selection is always wrapped with GoToDetails set to true, so it always opens
            // the details page and never the redemption path.
            mapFragment.HotspotSelected += (sender, e) => OnHotspotSelected(sender, new HotspotSelectedEventArgs(e, true));
            mapFragment.ReloadRequested += MapFragment_ReloadRequested;
        }

        /// <summary>
        /// Opens the "what's this" dialog for the given model; its FAQ link raises a modal
        /// navigation request for a new FAQFragment.
        /// </summary>
        void ViewModel_Deals_WhatsThisClicked (object sender, WhatsThisPresModel e)
        {
            var transaction = this.FragmentManager.BeginTransaction();
            var dialogFragment = new WhatsThisDialogFragment(e);
            dialogFragment.ShowFAQ += (s1, e1) => OnNavigationRequested(new NavigationRequestEventArgs(){
                NavType = NavigationRequestEventArgs.NavigationType.Modal,
                NewFragment = new FAQFragment()});
            dialogFragment.Show(transaction, "dialog_fragment");
        }

        /// <summary>
        /// The map asks for data around a position it chose. The position is stored in the view
        /// model before the reload so the reload uses it. The spinner stays up until
        /// ViewModel_LoadingStateChanged sees IsLoading turn false.
        /// </summary>
        void MapFragment_ReloadRequested (object sender, Position e)
        {
            viewModel.SetCustomPosition (e);

            Utilities.ShowSpinner ();
            viewModel.ReloadData ();
        }

        public static string TagName
        {
            get { return "HomePage"; }
        }

        public override string GetTag()
        {
            return HomePageFragment.TagName;
        }

        /// <summary>
        /// Picks the next page. A details page reloads the home data when it signals
        /// DataReloadNeeded; otherwise a redemption page is built from the selection cast to
        /// SponsoredEventViewModel. Navigation requests from the new page are re-raised from this
        /// fragment. The final request sets no NavType, so it takes Push, the enum's first member.
        /// </summary>
        void OnHotspotSelected (object sender, HotspotSelectedEventArgs e)
        {
            PageFragmentBase newFragment;
            if (e.GoToDetails)
            {
                var detailsFragment = new HotspotDetailsFragment (e.DetailsViewModel);
                detailsFragment.DataReloadNeeded += (s1, e1) =>
                    {
                        viewModel.ReloadData ();
                    };
                newFragment = detailsFragment;
            }
            else
            {
                var eventViewModel = new EventRedemptionViewModel (e.DetailsViewModel as SponsoredEventViewModel);
                newFragment = new RedemptionWrapperFragment (new DealRedemptionFragment (eventViewModel, this.Activity));
            }

            newFragment.NavigationRequested += (s1, e1) => OnNavigationRequested(e1);
            OnNavigationRequested(new NavigationRequestEventArgs(){ NewFragment = newFragment});
        }

        public override NavigationBarPresModel GetNavigationBarView()
        {
            return viewModel.GetNavigationBar();
        }


        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.HomePageFragment, null);
            view.ApplyFontRecursively ();

            toggleMapButton = view.FindViewById<Button> (Resource.Id.toggleMapButton);
            // Flips between list and map and sets the matching icon, e.g. from ListView it moves
            // to MapView with mapIconBlue. The current ItemType is passed back unchanged, so only
            // the page changes; the pager itself moves in ViewModel_CurrentViewChanged.
            toggleMapButton.Click += (sender, e) => {

                var icon = -1;
                var newPage = HomePageViewModel.CurrentPage.MapView;
                if(viewModel.Page == HomePageViewModel.CurrentPage.ListView)
                {
                    newPage = HomePageViewModel.CurrentPage.MapView;
                    icon = Resource.Drawable.mapIconBlue;
                }
                else
                {
                    newPage = HomePageViewModel.CurrentPage.ListView;
                    icon = Resource.Drawable.listIconBlue;
                }

                viewModel.SetPageAndType(newPage, viewModel.ItemType, false);
                toggleMapButton.SetBackgroundResource(icon);
            };

            this.mPager = view.FindViewById<ViewPager>(Resource.Id.pager);

            // The list order fixes the pager indexes (0 list, 1 map) that
            // ViewModel_CurrentViewChanged relies on.
            this.mPagerAdapter = new HomePagePagerAdapter(this.FragmentManager, new List<Fragment>{listsFragment, mapFragment});

            mPager.Adapter = this.mPagerAdapter;

            mPager.SetPageTransformer(true, new FlipPagerAdapter(mPager));

            // These handlers are added every time the view is created and removed in
            // OnDestroyView.
            viewModel.LoadingStateChanged += ViewModel_LoadingStateChanged;
            viewModel.CurrentViewChanged += ViewModel_CurrentViewChanged;

            // The handlers are subscribed before these calls so that the events these calls raise
            // already reach this fragment.
            viewModel.ReloadData ();
            viewModel.SetPageAndType (HomePageViewModel.CurrentPage.ListView, HomePageViewModel.CurrentItemType.Deals, false);


            return view;
        }

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
            viewModel.LoadingStateChanged -= ViewModel_LoadingStateChanged;
            viewModel.CurrentViewChanged -= ViewModel_CurrentViewChanged;
        }

        void EditFilterClicked (object sender, System.EventArgs e)
        {
            viewModel.FilterViewModel.StartEditingFilter ();
            OnNavigationRequested (new NavigationRequestEventArgs () { NewFragment = filterFragment, NavType = NavigationRequestEventArgs.NavigationType.Modal });
        }

        /// <summary>
        /// Moves the pager to the page named by the event, with animation, and refreshes the map
        /// first when the set of venues may differ.
        /// </summary>
        void ViewModel_CurrentViewChanged (object sender, HomePageViewModel.ViewChangedEventArgs e)
        {
            var animated = true;

            // A type change or an applied filter alters the venue list, so the map must be refreshed.
            if (e.DidTypeChange || e.FilterChanged)
            {
                // have to wait for the frames to update so that there aren't any errors
                // querying the frame for data, especially when coming from the map
                if (e.NewPage == HomePageViewModel.CurrentPage.MapView || mapFragment.View == null)
                {
                    // Going to the map, or having no map view yet, refreshes the map at once;
                    // otherwise the refresh is posted on the map view and runs one second later.
                    UpdateLists ();
                }
                else
                {
                    mapFragment.View.PostDelayed (()=> UpdateLists (), 1000);
                }
            }

            // ListView maps to pager index 0 and anything else to index 1.
            mPager.SetCurrentItem (e.NewPage == HomePageViewModel.CurrentPage.ListView ? 0 : 1, animated);
        }

        /// <summary>
        /// Only the end of a load does anything: it hides the spinner that
        /// MapFragment_ReloadRequested showed and refreshes the map.
        /// </summary>
        void ViewModel_LoadingStateChanged (object sender, System.EventArgs e)
        {
            if(viewModel.IsLoading)
            {
            }
            else
            {
                Utilities.HideSpinner();
                UpdateLists();
            }
        }

        /// <summary>
        /// Sets the map's position before its venue list, both read from the view model's current
        /// state.
        /// </summary>
        private void UpdateLists()
        {
            mapFragment.SetCurrentPosition(viewModel.LastPosition);
            mapFragment.SetItemList(viewModel.CurrentItemCollection.Venues);
        }

        public override void RightNavigationButtonClicked ()
        {
            // Pushes a favorites feed page built on the shared FavoriteFeedViewModel instance.
            OnNavigationRequested(new NavigationRequestEventArgs(){NavType = NavigationRequestEventArgs.NavigationType.Push, NewFragment = new FavoriteFeedFragment(FavoriteFeedViewModel.Instance)});
        }
    }
}
