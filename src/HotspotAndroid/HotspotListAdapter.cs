/*
 * Feeds a list from a HotspotCollectionViewModelBase whose rows are one of four kinds: info blurb,
 * venue card, swipeable pager of sponsored events, or filter row. GetView asks the view model for
 * each kind at a position and builds the first one that is not null, checking blurb, venue, event
 * and filter in that order. SetItems swaps the view model and moves the reload subscription to the
 * new one. Each NotifyDataSetChanged also raises DataSetChanged for outside listeners.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Widget;

using HotspotShared;

namespace HotspotAndroid
{
	public class HotspotListAdapter : BaseAdapter
	{
		public event EventHandler DataSetChanged;
		public event EventHandler<SponsoredEventViewModel> SponsoredEventSelected;

		Activity context;
		
		public HotspotListAdapter(Activity context, HotspotCollectionViewModelBase startingViewModel)
		{
			this.context = context;
			this.viewModel = startingViewModel;
		}

		public override void NotifyDataSetChanged ()
		{
			base.NotifyDataSetChanged ();
			// Raised after the base notification with null event args, so listeners see the list
			// already invalidated.
			DataSetChanged?.Invoke(this, null);
		}

		public HotspotCollectionViewModelBase viewModel
		{
			get;
			private set;
		}

		public void SetItems(HotspotCollectionViewModelBase viewModel)
		{
			// Detaches from the old view model before replacing it, so its reload requests no
			// longer refresh this list.
			this.viewModel.DataReloadRequested -= ViewModel_DataReloadRequested;
			this.viewModel = viewModel;
			this.viewModel.DataReloadRequested += ViewModel_DataReloadRequested;
			NotifyDataSetChanged ();
		}

		void ViewModel_DataReloadRequested (object sender, EventArgs e)
		{
			NotifyDataSetChanged ();
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override int Count {
			get {
				var count = viewModel.ItemCount;

				// A lone item that is the info blurb counts as an empty list: ItemCount 1 with
				// InfoBlurbVisible gives 0 rows.
				if (count == 1 && viewModel.InfoBlurbVisible) {
					return 0;
				}
				return count;
			}
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = convertView;

			var infoBlurb = viewModel.GetInfoBlurbForIndex (position);
			var eventModel = viewModel.GetEventModelForIndex (position);
			var venue = viewModel.GetVenueForIndex (position);
			var filter = viewModel.GetFilterForIndex (position);

			if (infoBlurb != null) {
				if (view == null) {
					view = context.LayoutInflater.Inflate(Resource.Layout.InfoBlurb, parent, false);
					view.ApplyFontRecursively ();

					var dismissView = view.FindViewById<ClickableTextView> (Resource.Id.InfoBlurbDismissButton);
					dismissView.SetColor (Constants.DealBlue.AndroidColor);
					dismissView.Click += (sender, e) => viewModel.DismissInfoButton ();
				}
				// Created only for its effect of filling the blurb container; the instance is not
				// kept.
				new InfoBlurbView (view.FindViewById<LinearLayout> (Resource.Id.InfoBlurbContainer), infoBlurb);
			}
			else if (venue != null) {
				if (view == null) {
					view = context.LayoutInflater.Inflate (Resource.Layout.TwoColumnListItem, parent, false);
					view.ApplyFontRecursively ();
				}

				var vm = venue.GetListItemView ();
				view.SetCardViewData (vm, false);
			}
			else if (eventModel != null) {
				List<View> subViews = new List<View> ();

				// Builds one page per sponsored event, and does so anew every time this row is
				// bound.
				foreach (var ev in viewModel.Events) {
					var vw = context.LayoutInflater.Inflate (Resource.Layout.SponsoredEventPage, null, false);
					vw.ApplyFontRecursively ();
					vw.SetSponsoredEventData (ev.GetCardModel ());
					subViews.Add (vw);
				}

				var pageLayout = new SwipeableViewPager (subViews);
				// The pager reports the tapped page index, which selects the matching entry in
				// viewModel.Events.
				pageLayout.ItemClicked += (sender, e) => this.SponsoredEventSelected (sender, viewModel.Events[e]);

				SwipeableView container;
				if (view == null) {
					container = new SwipeableView (context);
					var px = context.Resources.GetDimensionPixelSize (Resource.Dimension.SponsoredEventHeight);
					container.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, px);
					container.ApplyFontRecursively ();
					container.SetShowBottomOpacity (true);
				} else {
					// Android recycles by GetItemViewType, so a convertView reaching this branch
					// is expected to be an earlier SwipeableView.
					container = view as SwipeableView;
				}
				container.UseStaticIndex = true;
				container.SetAdapter (pageLayout);
				view = container;
			} else if (filter != null) {
				if (view == null) {
					view = context.LayoutInflater.Inflate (Resource.Layout.FilterCellView, parent, false);
					view.ApplyFontRecursively ();
				}

				var label = view.FindViewById<TextView> (Resource.Id.LabelView);
				label.Text = filter.Description;

				var button = view.FindViewById<TextToggleButton> (Resource.Id.ActionButton);
				button.CheckedTextColor = Constants.LightGray.AndroidColor;
				button.BackgroundResource = Resource.Drawable.FeedButton;
				button.IsChecked = true;

				button.Visibility = filter.IsButtonVisible ? ViewStates.Visible : ViewStates.Invisible;
				button.Text = filter.ButtonText;

				button.SetOnClickListener (new ActionClickListener (() => viewModel.ChangeFilter ()));

				var whatsThisButton = view.FindViewById<ImageButton> (Resource.Id.WhatsThisButton);
				whatsThisButton.BuildImageButton (Resource.Drawable.WhatsThisButton, Constants.LightGray.AndroidColor, Constants.DarkGray.AndroidColor);
				whatsThisButton.SetOnClickListener (new ActionClickListener (() => viewModel.ShowWhatsThis (filter.WhatsThis)));

				var divider = view.FindViewById (Resource.Id.FilterDivider);
				// The divider is shown only when the filter row is the first row.
				divider.Visibility = position==0 ? ViewStates.Visible : ViewStates.Gone;		
			}

			return view;
		}

		public override bool IsEnabled (int position)
		{
			// Rows of EXPLAIN_TYPE are shown but cannot be selected.
			return !IsExplainationView(position);
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		bool IsExplainationView(int position)
		{
			return GetItemViewType(position) == HotspotCollectionViewModelBase.EXPLAIN_TYPE;
		}

		public override int GetItemViewType (int position)
		{
			return viewModel.GetItemTypeAtIndex (position);
		}

		/// <summary>
		/// Android requires every value from GetItemViewType to fall between 0 and ViewTypeCount -
		/// 1, so the view model's item types must stay within 0 to 3.
		/// </summary>
		public override int ViewTypeCount {
			get {
				return 4;
			}
		}
	}
}
