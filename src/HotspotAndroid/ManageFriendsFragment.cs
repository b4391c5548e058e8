/*
 * Shows the friends page as a single list fed by ManageFriendsViewModel. While the view exists,
 * the fragment listens to the model's LoadingStateChanged and has the adapter rebuild its rows on
 * each change. The adapter puts the blurb first. Then, for each section that is not hidden, it
 * shows a header followed by that section's people. It asks the model which positions are headers
 * and which person each remaining row shows.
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
    /// Friends page: the info blurb, then the friends and the removed friends, each row with a
    /// button that toggles that person.
    /// </summary>
    public class ManageFriendsFragment : PageFragmentBase
    {
        private ManageFriendsViewModel viewModel;
        private ManageFriendsAdapter adapter;

        public ManageFriendsFragment (ManageFriendsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.ManageFriendsFragment, container, false);
            view.ApplyFontRecursively ();

            var listView = view.FindViewById<ListView> (Resource.Id.manageFriendsListView);
            adapter = new ManageFriendsAdapter (viewModel);
            listView.Adapter = adapter;

            // Subscribed here and removed in OnDestroyView, so a model that outlives the view does
            // not keep notifying an adapter whose list is gone.
            viewModel.LoadingStateChanged += ViewModel_LoadingStateChanged;
            // The list is fetched again each time the page opens, so contacts uploaded since show.
            ManageFriendsViewModel.InitInstance ();

            return view;
        }

        public override void OnDestroyView ()
        {
            base.OnDestroyView ();
            viewModel.LoadingStateChanged -= ViewModel_LoadingStateChanged;
        }

        void ViewModel_LoadingStateChanged (object sender, EventArgs e)
        {
            adapter.NotifyDataSetChanged ();
        }

        public static string TagName
        {
            get { return "ManageFriends"; }
        }

        public override string GetTag ()
        {
            return ManageFriendsFragment.TagName;
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return viewModel.GetNavigationBar ();
        }
    }

    /// <summary>
    /// Row 0 is the info blurb, header rows name the two sections, every other row is a person.
    /// </summary>
    public class ManageFriendsAdapter : BaseAdapter
    {
        /// <summary>
        /// There are three row types to match ViewTypeCount, so the list only passes GetView a
        /// recycled view of the same type.
        /// </summary>
        const int BlurbRow = 0, HeaderRow = 1, FriendRow = 2;

        private ManageFriendsViewModel vm;

        public ManageFriendsAdapter (ManageFriendsViewModel vm)
        {
            this.vm = vm;
        }

        public override Java.Lang.Object GetItem (int position)
        {
            return null;
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override int Count
        {
            get {
                // Starts at 1 for the blurb row, and each shown section adds its header plus its
                // people: with 3 friends and 2 other contacts both shown, the count is 1 + 4 + 3 =
                // 8.
                var count = 1;
                if (!vm.HideFriendsSection)
                    count += 1 + vm.Friends.Count;
                if (!vm.HideOtherContactsSection)
                    count += 1 + vm.OtherContacts.Count;
                return count;
            }
        }

        public override int ViewTypeCount
        {
            get { return 3; }
        }

        public override int GetItemViewType (int position)
        {
            if (position == 0)
                return BlurbRow;
            // Header positions come from the model's IsHeaderRow; the adapter does not work out
            // section offsets itself.
            return vm.IsHeaderRow (position) ? HeaderRow : FriendRow;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            var inflater = LayoutInflater.From (parent.Context);
            var type = GetItemViewType (position);

            if (type == BlurbRow)
                return convertView ?? InfoBlurbView.InitView (inflater, vm.InfoBlurbData).RootView;

            var view = convertView;
            if (view == null)
            {
                view = inflater.Inflate (type == HeaderRow ? Resource.Layout.ManageFriendsHeader : Resource.Layout.ManageFriendsItem, parent, false);
                view.ApplyFontRecursively ();
            }

            if (type == HeaderRow)
            {
                var header = view.FindViewById<TextView> (Resource.Id.manageFriendsHeaderText);
                // Any header row other than the one at IndexForFriendsHeader is labelled as the
                // removed-friends section.
                header.Text = position == vm.IndexForFriendsHeader ? "FRIENDS" : "REMOVED FRIENDS";
                return view;
            }

            // DataForRow maps the list position to a person, and the button label follows that
            // person's IsFriend: REMOVE for a current friend, ADD otherwise.
            var friend = vm.DataForRow (position);
            view.FindViewById<TextView> (Resource.Id.friendName).TextFormatted = friend.UserName.ToSpannable ();
            var button = view.FindViewById<Button> (Resource.Id.friendToggleButton);
            button.Text = friend.IsFriend ? "REMOVE" : "ADD";
            // Replaces the listener of a recycled row, so a click acts on the person shown.
            button.SetOnClickListener (new ActionClickListener (() => vm.ToggleFriend (friend)));
            return view;
        }
    }
}
