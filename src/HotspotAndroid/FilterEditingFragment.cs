using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

namespace HotspotAndroid
{
    /// <summary>
    /// Edits the filter view model's TempFilter; Apply keeps the changes, Cancel drops them.
    /// </summary>
    public class FilterEditingFragment : PageFragmentBase
    {
        private FilterViewModel viewModel;

        public FilterEditingFragment (FilterViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.FilterEditingFragment, container, false);
            view.ApplyFontRecursively ();

            // The caller starts editing before pushing this page, so TempFilter is set.
            var filter = viewModel.TempFilter;
            InitSwitch (view, Resource.Id.filterHotspotsSwitch, filter.HotspotsEnabled, on => filter.HotspotsEnabled = on);
            InitSwitch (view, Resource.Id.filterHappyHoursSwitch, filter.HappyHoursEnabled, on => filter.HappyHoursEnabled = on);
            InitSwitch (view, Resource.Id.filterNowSwitch, filter.NowEnabled, on => filter.NowEnabled = on);
            InitSwitch (view, Resource.Id.filterUpcomingSwitch, filter.UpcomingEnabled, on => filter.UpcomingEnabled = on);

            return view;
        }

        void InitSwitch (View view, int id, bool isChecked, Action<bool> setter)
        {
            var filterSwitch = view.FindViewById<Switch> (id);
            filterSwitch.Checked = isChecked;
            filterSwitch.CheckedChange += (sender, e) => setter (e.IsChecked);
        }

        public static string TagName
        {
            get { return "FilterEditing"; }
        }

        public override string GetTag ()
        {
            return FilterEditingFragment.TagName;
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return viewModel.GetNavigationBar ();
        }

        /// <summary>
        /// Apply: the host does not go back by itself on the right button, so this page asks.
        /// </summary>
        public override void RightNavigationButtonClicked ()
        {
            viewModel.EndEditingFilter (true);
            OnNavigationRequested (new NavigationRequestEventArgs () { NavType = NavigationRequestEventArgs.NavigationType.Back });
        }

        /// <summary>
        /// Cancel: the host goes back after this.
        /// </summary>
        public override void LeftNavigationButtonClicked ()
        {
            viewModel.EndEditingFilter (false);
        }
    }
}
