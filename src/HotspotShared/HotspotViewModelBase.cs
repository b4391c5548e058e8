/*
 * Abstract base for a venue item's view model. Subclasses set Id, Description and Place and supply
 * BackendItemType and ItemColor. The base turns that state into list-row, details-page and
 * navigation-bar presentation models. NotifyDetailsViewed is the one method here that calls the
 * backend: it reports the view and, for deal items, refreshes IsDealActive. Publicity starts at
 * Friends and IsDealActive at true until a check says otherwise.
 */
using System;
using Xamarin.Geolocation;
using System.Threading.Tasks;

namespace HotspotShared
{
	public abstract class HotspotViewModelBase : IHotspotItemRetriever
	{
		public int Id { get; protected set; }

		public AttributedText Description { get; protected set; }

		public PlaceViewModel Place { get; protected set; }

		public CheckinPublicity Publicity { get; set; }

		public bool IsDealActive { get; protected set; }

		public abstract string BackendItemType { get; }

		public HotspotViewModelBase(Position userPos)
		{
			Publicity = CheckinPublicity.Friends;
			IsDealActive = true;
		}

		public static NavigationBarPresModel NavBar()
		{
			var navigationModel = new NavigationBarPresModel
				{
					LeftButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.BackArrow },
				};

			return navigationModel;
		}

		public void NotifyDetailsViewed()
		{
			if(BackendItemType == Constants.DealViewType)
			{
				// The backend call runs on a pool thread. The continuation is scheduled on the
				// synchronization context current at call time, so this method must be called from
				// a thread that has one, or FromCurrentSynchronizationContext throws
				// InvalidOperationException. IsDealActive is then written on that thread.
				Task.Run(() =>
						{
							return HotspotApi.Instance.Deal_CheckActive(this);
						}
					).ContinueWith((t) =>
			      {
					// If the call faulted, IsDealActive keeps its previous value, which is true
					// from the constructor.
					if (!t.IsFaulted) {
						IsDealActive = t.Result.Result.active;
					}
				}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			}


			// View tracking runs for every item type, not only deals, and is fire-and-forget: its
			// result and any exception are never observed.
			Task.Run(() => {
				HotspotApi.Instance.Hotspot_TrackView(Id, BackendItemType);
			});
		}

		public virtual HotspotListItemPresModel GetListItemView()
		{
			// Place must be set before this is called, or reading its members throws
			// NullReferenceException.
			var listItemModel = new HotspotListItemPresModel
			{
				LineOne = Place.NameLineOne,
				LineTwo = Place.NameLineTwo,
				Description = Description,
				BackgroundUrl = Place.ImageUrl,
				Location = Place.Location,
				Id = Id.ToString(),
			};
			return listItemModel;
		}

		protected AttributedText MakeDefaultAttributedText(string itemText)
		{
			var attributedText = new AttributedText(itemText);
			// A single attribute spans index 0 to the text's length, so the whole string renders
			// bold white; for "2 for 1", StartIndex is 0 and EndIndex is 7.
			attributedText.Attributes.Add(new TextAttribute
				{
					TextColor = Constants.White,
					IsBold = true,
					StartIndex = 0,
					EndIndex = itemText.Length,
				});
			return attributedText;
		}

		public virtual HotspotDetailsPresModel GetDetailsView()
		{
			var ret = new HotspotDetailsPresModel();

			var theVenue = new InfoBlurbPresModel()
				{
					Headline = Place.Name,
					Type = InfoBlurbPresModel.InfoType.TheVenue,
					Description = Place.Description,
				};
			ret.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.TheVenue, theVenue);

			// The directions blurb takes its Color from the subclass's ItemColor, so its map
			// styling follows the item type.
			var directions = new MapBlurbViewData
				{
					Headline = "DIRECTIONS",
					Type = InfoBlurbPresModel.InfoType.Directions,
					Description = string.Empty,
					Location = Place.Location,
					Address = Place.Address,
					Color = ItemColor,
				};
			ret.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.Directions, directions);

			return ret;
		}

		public NavigationBarPresModel GetNavigationBar()
		{
			return NavBar();
		}

		public abstract void SetFollowState(bool isFollowed);

		public abstract ColorWrapper ItemColor { get; }
	}
}
