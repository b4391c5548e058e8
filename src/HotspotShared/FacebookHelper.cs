using Facebook;

namespace HotspotShared
{
	public class FacebookHelper
	{
		private static readonly FacebookHelper instance = new FacebookHelper ();


		public FacebookHelper ()
		{
			
		}

		public static FacebookHelper Instance { get { return FacebookHelper.instance; } }

		#region Configuration API model / Source

		/// <summary>
		/// Gets or sets the access token for an authenticated user.
		/// </summary>
		/// <value>The access token.</value>
		public string AccessToken {
			get;
			set;
		}

		#endregion

		public FacebookUserInfoResponse GetFacebookInfo ()
		{
			var fb = new FacebookClient (AccessToken);
			// Requests only id, name and email; AccessToken must already be set.
			dynamic me = fb.Get<FacebookUserInfoResponse> ("me", new {
				fields = "id,name,email"
			});

			return me;
		}

	}
}
