using System;
using System.Collections.Generic;

namespace HotspotShared
{
	/// <summary>
	/// Flattens an optional info blurb, a featured-event header and events, then a filter header
	/// and venues into one indexed row list.
	/// </summary>
	public class HotspotCollectionViewModelBase
	{
		public static readonly int HOTSPOT_TYPE = 1;
		public static readonly int EVENT_TYPE = 2;
		public static readonly int FILTER_HEADER = 3;
		/// <summary>
		/// Left unassigned, so this is zero, the int default, and differs from the other row types
		/// only by that.
		/// </summary>
		public static readonly int EXPLAIN_TYPE;

		/// <summary>
		/// Initializes a new instance of the <see cref="HotspotShared.HotspotCollectionViewModelBase"/> class.
		/// </summary>
		public HotspotCollectionViewModelBase ()
		{
			Venues = new List<VenueViewModel> ();
			Events = new List<SponsoredEventViewModel> ();
			FreeDrinkCount = 0;
		}

		/// <summary>
		/// Occurs when the backing data has changed
		/// </summary>
		public event EventHandler DataReloadRequested;

		/// <summary>
		/// Occurs when filter change clicked.
		/// </summary>
		public event EventHandler FilterChangeClicked;

		/// <summary>
		/// Triggers the reload of the list's views. Call this when informational blurbs open or close.
		/// </summary>
		public void TriggerViewReload ()
		{
			DataReloadRequested?.Invoke (this, null);
		}

		/// <summary>
		/// Called when the filter area is clicked
		/// </summary>
		public void ChangeFilter ()
		{
			FilterChangeClicked.Invoke (this, null);
		}

		/// <summary>
		/// Occurs when whats this clicked.
		/// </summary>
		public event EventHandler<WhatsThisPresModel> WhatsThisClicked;

		/// <summary>
		/// Shows the whats this popup
		/// </summary>
		/// <param name="presModel">Pres model.</param>
		public void ShowWhatsThis (WhatsThisPresModel presModel)
		{
			WhatsThisClicked.Invoke (this, presModel);
		}

		#region Collection rows.

		/// <summary>
		/// Gets the number of items represented by this collection.
		/// </summary>
		/// <value>The count.</value>
		public int ItemCount {
			get {
				// Row count is blurb + events header + events + venue header + venues.
				var count = InfoBlurbVisible ? 1 : 0;
				count += Venues.Count;
				// The venue filter header is counted only when there are venues.
				count += Venues.Count > 0 ? 1 : 0;
				count += EventsCount > 0 ? 1 : 0;
				count += EventsCount > 0 ? 1 : 0;
				return count;
			}
		}

		public int EventsCount
		{
			get {
				// Yields at most 1, not the list size, so only the first event ever gets a row;
				// with 3 events one event row is counted.
				return Events.Count > 0 ? 1 : 0;
			}
		}

		#endregion

		#region Backing Lists

		public List<SponsoredEventViewModel> Events { get; set; }

		public List<VenueViewModel> Venues { get; set; }

		public FilterViewModel FilterModel { get; set; }

		public InfoBlurbPresModel GetInfoBlurbForIndex (int i)
		{
			if (GetItemTypeAtIndex (i) == EXPLAIN_TYPE) {
				return GetInfoBlurbView ();
			}
			return null;
		}

		/// <summary>
		/// Gets the venue VM at a given index.
		/// </summary>
		/// <returns>The venue for index.</returns>
		/// <param name="i">The zero based index of the venue to retrieve</param>
		public SponsoredEventViewModel GetEventModelForIndex (int i)
		{
			if (GetItemTypeAtIndex (i) != EVENT_TYPE) {
				return null;
			}
			// Removes the blurb and events-header rows; e.g. with no blurb and a header, row 1
			// maps to event 0.
			var convertedIndex = i - (InfoBlurbVisible ? 1 : 0) - (IsEventHeaderVisible ? 1 : 0);
			return Events [convertedIndex];
		}

		/// <summary>
		/// Gets the venue VM at a given index.
		/// </summary>
		/// <returns>The venue for index.</returns>
		/// <param name="i">The zero based index of the venue to retrieve</param>
		public VenueViewModel GetVenueForIndex (int i)
		{
			if (GetItemTypeAtIndex (i) != HOTSPOT_TYPE) {
				return null;
			}
			// The final -1 skips the venue filter header; e.g. no blurb, one event: row 3 gives 3
			// - 0 - 1 - 1 - 1 = venue 0.
			var convertedIndex = i - (InfoBlurbVisible ? 1 : 0) - (IsEventHeaderVisible ? 1 : 0) - EventsCount - 1;
			return Venues [convertedIndex];
		}

		/// <summary>
		/// Gets the view model for the filter at the given index.
		/// </summary>
		/// <returns>The filter for index.</returns>
		/// <param name="i">The zero based index of the filter to retrieve</param>
		public FilterPresModel GetFilterForIndex (int i)
		{
			if (GetItemTypeAtIndex (i) != FILTER_HEADER) {
				return null;
			}
			var blurbVisible = InfoBlurbVisible ? 1 : 0;
			// The header right after the blurb is the featured-events header; any other header row
			// is the venue filter.
			if (i == blurbVisible && IsEventHeaderVisible) {
				return new FilterPresModel {
					Description = "FEATURED EVENTS",
					WhatsThis = new WhatsThisPresModel {
						ButtonText = "Got It",
						Title = "WHAT IS A FEATURED EVENT?",
						Body = "We partner with venues to host events, such as Open Bars and beer tastings. We limit attendance to ensure a great experience, so you must reserve a spot through the Hotspot app to get in."
					}
				};
			}

			// Needs FilterModel to be set, since its description is read here.
			return new FilterPresModel {
				Description = FilterModel.FilterDescription,
				ButtonText = "Filter",
				WhatsThis = new WhatsThisPresModel {
					ButtonText = "Got It",
					Title = "WHAT IS A HOTSPOT?",
					Body =	"We buy drinks wholesale from bars, giving you access to exclusive drink specials. Get craft beers, cocktails, or shots for as little as $1, and never wait for the check when paying with Hotspot."
				}
			};
		}

		/// <summary>
		/// Gets the type of the item at the provided index.
		/// </summary>
		/// <returns>The item type at index.</returns>
		/// <param name="i">The index of the item to determine the type of.</param>
		public int GetItemTypeAtIndex (int i)
		{
			if (InfoBlurbVisible && i == 0) {
				return EXPLAIN_TYPE;
			}
			// From here on i is relative to the first row after the blurb.
			i -= InfoBlurbVisible ? 1 : 0;

			if (i == 0 && IsEventHeaderVisible) {
				return FILTER_HEADER;
			}

			i -= IsEventHeaderVisible ? 1 : 0;

			// Any index past the event rows and the venue header is reported as a venue, even
			// beyond Venues, so callers must bound i by ItemCount.
			if (i < EventsCount) {
				return EVENT_TYPE;
			}

			if (i == EventsCount) { // Header
				return FILTER_HEADER;
			}

			--i;
			return HOTSPOT_TYPE;
		}

		#endregion

		#region Info Blurbs

		/// <summary>
		/// Gets a value indicating whether the info blurb is being shown at the top of the list.
		/// </summary>
		/// <value><c>true</c> if info blurb visible; otherwise, <c>false</c>.</value>
		public bool InfoBlurbVisible {
			get {
				// Always false, so the blurb row and EXPLAIN_TYPE are never produced by the index
				// mapping.
				return false;
			}
		}

		public bool IsEventHeaderVisible {
			get {
				return EventsCount > 0;
			}
		}

		public virtual InfoBlurbPresModel GetInfoBlurbView ()
		{
			return null;
		}

		public virtual void DismissInfoButton ()
		{
			// Subclasses persist their dismissal before calling this; raising the event reloads
			// the list without the blurb.
			DataReloadRequested.Invoke (this, null);
			// Sub classes will handle saving the appropriate save value for that 
			// info Blurb type.
		}

		#endregion

		#region Free Drink Info

		public virtual bool ShowFreeDrinksInfo {
			get {
				return FreeDrinkCount > 0;
			}
		}

		public virtual string FreeDrinksInfoText {
			get {
				if (ShowFreeDrinksInfo) {
					// Pluralizes by count: 1 gives "1 free drink", 2 gives "2 free drinks".
					var text = string.Format ("You have {0} free drink{1}", FreeDrinkCount, (FreeDrinkCount == 1 ? string.Empty : "s"));
					return text;
				}
				return string.Empty;
			}
		}

		public int FreeDrinkCount { get; set; }

		#endregion
	}
}
