/*
 * Holds the state of the singleton friends-management screen: two lists sorted by name, friends
 * and removed friends (shown as other contacts). Both are flattened into one table in which row 0
 * is reserved and each non-empty section gets a header row. InitInstance and ToggleFriend fetch
 * the list in the background and apply it through Init on the caller's synchronization context.
 * IsLoading starts true and stays true until Init runs or a toggle fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace HotspotShared
{

	public class ManageFriendsViewModel : ViewModelBase
	{
		private static readonly ManageFriendsViewModel instance = new ManageFriendsViewModel ();

		private ManageFriendsViewModel ()
		{
			Friends = new List<FriendPresModel> ();
			OtherContacts = new List<FriendPresModel> ();
			IsLoading = true;
			HasInitialized = false;
			InfoBlurbData = new InfoBlurbPresModel () {
				Type = InfoBlurbPresModel.InfoType.ManageFriends,
				Headline = @"FRIENDS ON HOTSPOT",
				Description =	"Add or remove your friends on Hotspot. If you remove a friend, they won't see you check-in. Friend removals are kept completely private."
			};
		}

		public static void InitInstance ()
		{
			// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
			// no synchronization context, so this must be called from a thread that has one, such
			// as the UI thread.
			Task.Run (() => {
				return HotspotApi.Instance.Friends_ManageList ();
			}).ContinueWith ((t) => {
				if (!t.IsFaulted) {
					// If the fetch faults, nothing changes, so IsLoading stays true and
					// HasInitialized stays false.
					ManageFriendsViewModel.Instance.Init (t.Result.Result);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		public static ManageFriendsViewModel Instance { get { return ManageFriendsViewModel.instance; } }

		#region Friends Parsing

		public bool HasInitialized { get; set; }

		public InfoBlurbPresModel InfoBlurbData { get; private set; }

		/// <summary>
		/// Gets the friends, ordered by name.
		/// </summary>
		/// <value>The friends.</value>
		public List<FriendPresModel> Friends { get; private set; }

		/// <summary>
		/// Gets the other contacts on Hotspot, ordered by name.
		/// </summary>
		/// <value>The other contacts.</value>
		public List<FriendPresModel> OtherContacts { get; private set; }

		/// <summary>
		/// A null list becomes an empty one, so the later Count checks work. Otherwise each user is
		/// wrapped and the list is sorted by the displayed name text.
		/// </summary>
		private List<FriendPresModel> SetUpList (List<UserJsonModel> users, bool isFriend)
		{
			if (users == null) {
				return new List<FriendPresModel> ();
			}
			var orderedFriends = users.Select (u => {
				return new FriendPresModel (u, isFriend);
			}).OrderBy (u => u.UserName.Text).ToList ();
			return orderedFriends;
		}

		private void Init (FriendListApiResponse response)
		{
			Friends = SetUpList (response.friends, true);
			OtherContacts = SetUpList (response.removed_friends, false);
			IsLoading = false;
			HasInitialized = true;
		}

		#endregion

		#region Display Data / Helpers

		public bool IsHeaderRow (int rowNum)
		{
			return IndexForFriendsHeader == rowNum || IndexForOtherContactsHeader == rowNum;
		}

		/// <summary>
		/// Gets the friend for row.
		/// </summary>
		/// <returns>The friend for row.</returns>
		/// <param name="rowNum">Row number.</param>
		public FriendPresModel DataForRow (int rowNum)
		{
			// Example with 2 friends and 3 others: row 0 is reserved, row 1 is the friends header,
			// rows 2-3 are friends, row 4 is the other-contacts header and rows 5-7 are other
			// contacts.
			if (rowNum == 0 || rowNum == IndexForFriendsHeader || rowNum == IndexForOtherContactsHeader) {
				// Friends header
				return null;
			}

			// The opposite check for friends.
			if (HideOtherContactsSection || rowNum < IndexForOtherContactsHeader) {
				// In the example, row 3 maps to Friends[3 - 1 - 1] = Friends[1]. When the other
				// section is hidden, its header index is -1, so the first test sends every
				// remaining row here.
				return Friends [rowNum - IndexForFriendsHeader - 1];
			}
			// When there are no friends, the other header is row 1, so row 2 maps to
			// OtherContacts[0].
			return OtherContacts [rowNum - IndexForOtherContactsHeader - 1];
		}

		public int IndexForFriendsHeader {
			get {
				// -1 marks a hidden section; it never equals a non-negative row, so IsHeaderRow
				// and DataForRow ignore it.
				return HideFriendsSection ? -1 : 1;
			}
		}

		public int IndexForOtherContactsHeader {
			get {
				if (HideOtherContactsSection) {
					return -1;
				}
				// Row 0 comes first, then the friends header and the friends, so with friends
				// present this header sits at 2 + Friends.Count; with no friends it moves up to
				// row 1.
				var startingOffset = this.HideFriendsSection ? 1 : 2;
				return startingOffset + Friends.Count;
			}
		}

		public bool HideFriendsSection {
			get {
				return  Friends.Count == 0;
			}
		}

		public bool HideOtherContactsSection {
			get {
				return OtherContacts.Count == 0;
			}
		}

		#endregion

		#region Actions

		public void ToggleFriend (FriendPresModel friend)
		{
			// IsLoading stays raised for the whole round trip of toggle and reload.
			IsLoading = true;
			Utilities.ShowSpinner ();
			Task.Run (() => {
				HotspotApi.Instance.Friends_ManageToggle (friend);
				// The toggle's own response is not used; the list fetched afterwards is what Init
				// shows, so the screen reflects the server's state after the change.
				return HotspotApi.Instance.Friends_ManageList ();
			}).ContinueWith ((t) => {
				// On failure the loading flag is cleared here, since only Init clears it otherwise.
				if (!t.IsFaulted && t.Result.Success) {
					ManageFriendsViewModel.Instance.Init (t.Result.Result);
				} else {
					IsLoading = false;
					Utilities.ShowError ("Something went wrong. Please try again soon.", "Error");
				}
				// Runs after either branch, so the spinner is hidden on both success and failure.
				Utilities.HideSpinner ();
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		#endregion


		public NavigationBarPresModel GetNavigationBar ()
		{
			var pres = new NavigationBarPresModel () {
				IsSegmentSwitcherShowing = false,
				HeaderText = "Friends",
				RightButton = new NavigationButton () { ButtonType = NavigationButton.ButtonEnum.Done }
			};
			return pres;
		}
	}
}
