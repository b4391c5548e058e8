/*
 * JSON shapes for a friend list, split into current and removed friends, and for the result of a
 * friend toggle.
 */
using System.Collections.Generic;

namespace HotspotShared
{
	public class FriendListApiResponse
	{
		public FriendListApiResponse ()
		{
		}

		public List<UserJsonModel> removed_friends { get; set; }
		public List<UserJsonModel> friends { get; set; }
	}

	public class FriendToggleApiResponse
	{
		public FriendToggleApiResponse ()
		{
		}

		/// <summary>
		/// Nullable, so an absent or null friend_status stays null instead of reading as false.
		/// </summary>
		public bool? friend_status { get; set; }
	}
}
