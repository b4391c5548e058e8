/*
 * Wraps one favorite-feed JSON item for display. It parses the place id, maps the source string to
 * an enum, and asks for confirmation before unfollowing through the FavoriteFeedViewModel
 * singleton. It also builds a pres model with a relative timestamp and a header whose name part is
 * bold and orange.
 */
using System;

namespace HotspotShared
{
	public class FavoriteFeedItemViewModel
	{
		private FavoriteFeedItemJsonModel json;

		public FavoriteFeedItemViewModel (FavoriteFeedItemJsonModel json)
		{
			this.json = json;
		}

		public int DealPlaceId {
			get {
				var ret = -1;
				// Falls back to -1 when deal_place_id is null, empty or not an integer; for
				// example, "12a" gives -1.
				if (!int.TryParse (json.deal_place_id, out ret)) {
					ret = -1;
				}
				return ret;
			}
		}

		public FavoriteFeedViewModel.Source ItemSource {
			get {
				if (json.source == "facebook") {
					return FavoriteFeedViewModel.Source.Facebook;
				}
				if (json.source == "twitter") {
					return FavoriteFeedViewModel.Source.Twitter;
				}
				// Any source other than exactly "facebook" or "twitter", including null or
				// different casing, counts as user activity.
				return FavoriteFeedViewModel.Source.UserActivity;
			}
		}

		#region Actions

		public void ToggleFollowing ()
		{
			Utilities.ShowDialog (
				message: string.Format ("Would you like to unfollow {0}?", json.name),
				title: string.Format ("Unfollow {0}?", json.name),
				positiveButtonTitle: "Unfollow",
				positiveButtonAction: () => {
				// Runs only when the user taps Unfollow; the Cancel action is null, so cancelling
				// does nothing.
				FavoriteFeedViewModel.Instance.ToggleFollowingForPlace (this.DealPlaceId);
			},
				negativeButtonTitle: "Cancel",
				negativeButtonAction: null
			);

		}

		#endregion

		/// <summary>
		/// Gets the pres model.
		/// </summary>
		/// <returns>The pres model.</returns>
		public FavoriteFeedItemPresModel GetPresModel ()
		{
			// Convert the timestamp to a legible form.
			var postedTime = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromSeconds (json.date_created);
			// date_created is in Unix seconds; it is converted to local time so that it can be
			// subtracted from DateTime.Now.
			postedTime = postedTime.ToLocalTime ();
			var postedInterval = DateTime.Now - postedTime;
			var timeString = string.Empty;
			// The thresholds are checked in order and values are truncated: 45 s gives "Now", 90
			// min gives "1 hr", 30 h gives "1 day" and 50 h gives "2 days".
			if (postedInterval.TotalMinutes < 1d) {
				// Less than one minute.
				timeString = "Now";
			} else if (postedInterval.TotalHours < 1d) {
				timeString = string.Format ("{0} min", (int)postedInterval.TotalMinutes);
			} else if (postedInterval.TotalDays < 1d) {
				timeString = string.Format ("{0} hr", (int)postedInterval.TotalHours);
			} else if (postedInterval.TotalDays < 2d) {
				timeString = "1 day";
			} else {
				timeString = string.Format ("{0} days", (int)postedInterval.TotalDays);
			}


			var byline = string.Empty;
			if (ItemSource != FavoriteFeedViewModel.Source.UserActivity) {
				byline = @" via";
			}

			var bylineText = json.name + byline;
			var attributedName = new AttributedText (bylineText);
			// The name length is counted without the suffix; for example, "Pub via" has 7
			// characters, minus 4 for " via", so the bold run covers the 3-character name.
			var nameLength = bylineText.Length - byline.Length;
			attributedName.Attributes.Add (new TextAttribute {
				StartIndex = 0,
				EndIndex = nameLength,
				IsBold = true,
				TextColor = Constants.HotspotOrange,
			});
			// Covers only the character right after the name. For user activity nameLength equals
			// the text length, so this run is empty.
			attributedName.Attributes.Add (new TextAttribute {
				StartIndex = nameLength,
				EndIndex = Math.Min (nameLength + 1, bylineText.Length),
				IsBold = false,
			});

			var pres = new FavoriteFeedItemPresModel {
				HeaderContent = attributedName,
				PostContent = json.message,
				PostImageUrl = json.image_url,
				HasPostImage = !string.IsNullOrEmpty (json.image_url),
				ProfileImageUrl = json.thumbnail,
				TimeStampDescription = timeString,
				ItemSource = ItemSource
			};
			return pres;
		}
	}
}
