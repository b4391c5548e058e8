/*
 * Shows a favorites feed as a pull-to-refresh list backed by the FavoriteFeedViewModel passed to
 * the constructor. OnCreateView inflates the layout and keeps the refresh spinner matched to the
 * view model's IsLoading flag. It also routes pull-to-refresh to ReloadData, attaches a
 * FavoriteFeedListAdapter and reports that the feed was opened. OnDestroyView undoes this by
 * removing the loading handler and disposing the adapter, so it relies on OnCreateView having run
 * first.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using HotspotShared;

using Android.Graphics;
using Android.Graphics.Drawables;

namespace HotspotAndroid
{
	public class FavoriteFeedFragment : PageFragmentBase
	{
		private FavoriteFeedViewModel viewModel;

		public FavoriteFeedFragment(FavoriteFeedViewModel viewModel)
		{
			this.viewModel = viewModel;
		}
			
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.FavoriteFeedLayout, container, false);
			view.ApplyFontRecursively ();
		
			var refresher = view.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout> (Resource.Id.AllDealsContainerRefreshView);
			refresher.SetRefresherColors ();

			// Sets the starting spinner state in a posted callback, 1 ms later, rather than during
			// view creation.
			refresher.PostDelayed (() => refresher.Refreshing = viewModel.IsLoading, 1);

			refresher.Refresh += (s, e) => viewModel.ReloadData ();
				
			// Keeps the spinner in step with the view model's loading state while this view lives.
			loadingStateChanged = (object sender, EventArgs e) => {
				refresher.Refreshing = viewModel.IsLoading;
			};
			viewModel.LoadingStateChanged += loadingStateChanged;

			var listView = view.FindViewById<ListView>(Resource.Id.ListView);
			listView.DividerHeight = 0;
			listView.Divider = new ColorDrawable(Color.Transparent);
			listView.SetBackgroundResource(Resource.Drawable.Separator);
			listView.VerticalScrollBarEnabled = false;

			adapter = new FavoriteFeedListAdapter(viewModel);
			listView.Adapter = adapter;

			// Runs on every view creation, so it is reported again each time the fragment's view
			// is rebuilt.
			viewModel.ReportFeedOpened ();

			return view;
		}

		/// <summary>
		/// Both fields are assigned in OnCreateView and read back in OnDestroyView to tear down the
		/// same instances.
		/// </summary>
		EventHandler loadingStateChanged;
		FavoriteFeedListAdapter adapter;

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			viewModel.LoadingStateChanged -= loadingStateChanged;
			// The adapter leaves the view model's loading event when disposed.
			adapter.Dispose ();
		}

		/// <summary>
		/// Fixed tag, returned through GetTag, so other code can identify this fragment.
		/// </summary>
		public static string TagName
		{
			get
			{
				return "FavoriteFeed";
			}
		}

		public override string GetTag ()
		{
			return TagName;
		}

		public override NavigationBarPresModel GetNavigationBarView()
		{
			return viewModel.GetNavigationBar ();
		}
	}	
}
