/*
 * Wraps a single process-wide RestSharp client that talks to the Hotspot REST API. Each public
 * method builds a RestRequest for one endpoint and fills it either as a JSON body or as plain
 * parameters. Most methods then pass the request to ApiResponse<T>.CreateFromRequest; a few
 * execute it directly and either log the outcome or reduce it to a status check. The base URL, the
 * client and its default headers are shared by every call. A successful login stores the user in
 * Settings and sets the Authorization header, so later calls from anywhere in the app go out
 * authenticated.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using RestSharp;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Dynamic;
using System.Globalization;
using System.Net;

namespace HotspotShared
{
	/// <summary>
	/// Everything goes through Instance, so a token, client version or server switch applied here
	/// affects every later request in the process.
	/// </summary>
	public class HotspotApi
	{
		/// <summary>
		/// Built with no argument, so the base URL comes from the environment variable or the
		/// fallback string.
		/// </summary>
		static readonly HotspotApi instance = new HotspotApi();

		public static HotspotApi Instance
		{
			get
			{
				return instance;
			}
		}


		/// <summary>
		/// Field initializers run before the constructor body, so both environment lookups happen
		/// once, before any constructor override is applied.
		/// </summary>
		string stagingUrl = Environment.GetEnvironmentVariable("HOTSPOT_STAGING_URL") ?? "https://staging.example/api/";
		string baseUrl = Environment.GetEnvironmentVariable("HOTSPOT_API_URL") ?? "https://api.example/api";
		/// <summary>
		/// Holds the URL chosen at construction, after any override, so SwitchToProd can return to
		/// it after a switch to staging.
		/// </summary>
		string productionUrl;
		RestClient client;

		public string BaseUrl { get { return baseUrl; }}

		/// <summary>
		/// Protected, so outside code reaches the API only through Instance. A derived class can
		/// pass its own base URL, which then also becomes the production URL.
		/// </summary>
		protected HotspotApi(string baseUrl = null)
		{
			if (!String.IsNullOrEmpty (baseUrl))
				this.baseUrl = baseUrl;
			
			productionUrl = this.baseUrl;
			client = new RestClient (this.baseUrl);
			
			// The staging setting is read only here. Changing it later has no effect until
			// SwitchToStaging or SwitchToProd is called.
			if (Settings.UsingStagingServer)
				SwitchToStaging();
		}
		
		/// <summary>
		/// Updates both the field and the live client, and keeps them in step, because ResetClient
		/// rebuilds the client from baseUrl.
		/// </summary>
		public void SwitchServer(string serverUrl) {
			baseUrl = serverUrl;
			client.BaseUrl = new Uri(serverUrl);
		}
		
		public void SwitchToStaging()
		{
			SwitchServer(stagingUrl);
		}
		
		public void SwitchToProd() {
			SwitchServer (productionUrl);
		}
		
		public string Token { get; private set; }
		
		/// <summary>
		/// Replaces the Authorization header, so later requests carry this token alone.
		/// </summary>
		public void SetToken(string token)
		{
			Token = token;
			client.RemoveDefaultParameter("Authorization");
			// For the token abc, requests then carry the header value "Token abc".
			client.AddDefaultHeader("Authorization", "Token " + Token);
		}
		
		public void SetClientVersion(string clientVersion) {
			client.AddDefaultHeader("Client-Version", clientVersion);
		}
		
		/// <summary>
		/// The new client starts without default headers, so the Authorization and Client-Version
		/// headers have to be set again through SetToken and SetClientVersion.
		/// </summary>
		public void ResetClient()
		{
			//if we pass auth with AddDefaultHeader, it will always override the set endpoint!
			client = new RestClient(baseUrl);
		}
		
		/// <summary>
		/// Does nothing on a null or unsuccessful response. Otherwise it saves the returned profile
		/// and installs its token, which authenticates all later requests.
		/// </summary>
		void UpdateTokenWithLoginResponse(ApiResponse<UserProfileJsonModel> response)
		{
			if (response == null || !response.Success)
				return;
			
			Settings.SavedUser = response.Result;
			SetToken(response.Result.token);
		}

		/// <summary>
		/// Sends the account fields as JSON. The Facebook fields default to empty strings, so they
		/// are always present in the body. On success the returned token becomes the client's
		/// credential.
		/// </summary>
		public ApiResponse<UserProfileJsonModel> Login_CreateAccount(string firstName, string lastName, string email, string phoneNumber, string promoCode, string facebookId = "", string facebookToken = "")
		{
			var values = new Dictionary<string, string> {
				{ "first_name", firstName },
				{ "last_name", lastName },
				{ "email", email },
				{ "phone_number", phoneNumber },
				{ "promo_code", promoCode },
				{ "facebook_id", facebookId },
				{ "facebook_token", facebookToken },
			};
			
			var request = new RestRequest("user/me/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<UserProfileJsonModel>.CreateFromRequest(client, request);
			UpdateTokenWithLoginResponse(result);
			return result;
		}

		public ApiResponse<UserProfileJsonModel> Login_GetActivationCode(string phoneNumber)
		{
			var values = new Dictionary<string, string> {
				{ "phone_number", phoneNumber }
			};
			
			var request = new RestRequest("login/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<UserProfileJsonModel>.CreateFromRequest(client, request);
			// A failed response that still echoes back the requested phone number is treated as
			// usable. Only the error message is cleared; the result object itself is left
			// unchanged.
			if (!result.Success && result.Result != null && result.Result.phone_number == phoneNumber) {
				//If we have a valid phone number set, we can ignore the error message
				result.ErrorMessage = null;
			}

			UpdateTokenWithLoginResponse(result);
			return result;
		}
		
		/// <summary>
		/// Unlike the other two login calls, this one does not pass its result to
		/// UpdateTokenWithLoginResponse, so it stores no user and sets no token.
		/// </summary>
		public ApiResponse<UserProfileJsonModel> Login_SetActivationCode(string verificationCode)
		{
			var values = new Dictionary<string, string> {
				{ "activation_code", verificationCode }
			};
			var request = new RestRequest("login/?", Method.PUT);
			request.AddJsonBody(values);

			var result = ApiResponse<UserProfileJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// Sent as plain parameters rather than JSON. The response is only written to the console,
		/// and the caller gets nothing back.
		/// </summary>
		public void Login_PostFbToken(string fbToken)
		{
			var values = new Dictionary<string, string> {
				{ "fb_token", fbToken },
			};
			
			var request = new RestRequest("facebook-token/?", Method.POST);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);

			var result = client.Execute(request);
			Console.WriteLine("Result was: " + result.Content);
		}

		public ApiResponse<ClientTokenModel> Payment_GetClientToken()
		{
			var request = new RestRequest("client_token/", Method.GET);
			var result = ApiResponse<ClientTokenModel>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// For example, a nonce with dealId "12" and isEvent true sends payment_nonce, beacon_id
		/// "12" and is_event "1". With an empty dealId and false, only payment_nonce is sent.
		/// </summary>
		public ApiResponse<PostPaymentModel> Payment_PostPaymentNonce(string paymentNonce, string dealId = "", bool isEvent = false)
		{
			var values = new Dictionary<string, string> {
				{ "payment_nonce", paymentNonce },
			};
			if (!String.IsNullOrEmpty (dealId))
				values["beacon_id"] = dealId;
			
			if(isEvent)
				values["is_event"] = StringForBool(true);
			
			var request = new RestRequest("purchases/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<PostPaymentModel>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// For example, latitude 40.5 goes out as "40.5" in any device culture, because fmt is the
		/// invariant format. Radius defaults to 1.
		/// </summary>
		public ApiResponse<VenuesApiJsonModel> Venues_ListAll(double latitude, double longitude, double radius = 1)
		{
			var request = new RestRequest("places/?", Method.GET);
			request.AddParameter("latitude", latitude.ToString (fmt));
			request.AddParameter("longitude", longitude.ToString (fmt));
			request.AddParameter("radius", radius.ToString (fmt));
			
			var result = ApiResponse<VenuesApiJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// Returns only the deserialized Data from client.Execute, so the status code and error
		/// details never reach the caller.
		/// </summary>
		public DealsApiJsonModel Deals_ListAll(double latitude, double longitude, double radius)
		{
			Venues_ListAll (latitude, longitude, radius);
			
			var request = new RestRequest("deals/?", Method.GET);
			request.AddParameter("latitude", latitude.ToString (fmt));
			request.AddParameter("longitude", longitude.ToString (fmt));
			request.AddParameter("radius", radius.ToString (fmt));
			
			var result = client.Execute<DealsApiJsonModel>(request);
			var parsed = result.Data;
			return parsed;
		}

		/// <summary>
		/// Invariant number formatting keeps the decimal point as "." in every request, where some
		/// device cultures would produce "40,5".
		/// </summary>
		public IFormatProvider fmt 
		{
			get { return NumberFormatInfo.InvariantInfo; }
		}
		
		/// <summary>
		/// The response status is only logged, so the caller never learns whether the view was
		/// recorded.
		/// </summary>
		public void Hotspot_TrackView(int id, string viewType)
		{
			var values = new Dictionary<string, string> {
				{ "view_id", id.ToString(fmt) },
				{ "view_type", viewType }
			};

			var request = new RestRequest("view-tracker/?", Method.POST);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);

			var result = client.Execute(request);
			Console.WriteLine("Notified view for id=" + id + " result was + " + result.StatusCode);
		}
		
		/// <summary>
		/// A GET request, so venue_id goes into the query string. hotspot.Place must not be null.
		/// </summary>
		public ApiResponse<DealActiveApiResponse> Deal_CheckActive(HotspotViewModelBase hotspot)
		{
			var values = new Dictionary<string, string> {
				{ "venue_id", hotspot.Place.Id.ToString()},
			};

			var request = new RestRequest("check-in/?", Method.GET);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);
			
			var result = ApiResponse<DealActiveApiResponse>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// Values are added as parameters, so this POST goes out form-encoded. The invite list
		/// entry carries a null value and custom_message is a single space.
		/// </summary>
		public ApiResponse<CheckinApiResponse> Deal_ApplyForDeal(int dealId)
		{
			var values = new Dictionary<string, object> {
				{ "deal_id", dealId.ToString(fmt) },
				{ "invite_list[]", null},
				{ "time", Utilities.GetNowTimestamp() },
				{ "custom_message", " " },
				{ "image_url", String.Empty },
			};

			var request = new RestRequest("deal/apply/?", Method.POST);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);
			
			var result = ApiResponse<CheckinApiResponse>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// A PUT to the purchases endpoint that carries the beacon id. Event_CheckPaymentOnFile
		/// hits the same endpoint with an empty body.
		/// </summary>
		public ApiResponse<CheckPaymentJsonModel> Deal_CheckPaymentOnFile (int beaconId)
		{
			var values = new Dictionary<string, string> {
				{ "beacon_id", beaconId.ToString(fmt) },
			};
			
			var request = new RestRequest("purchases/?", Method.PUT);
			request.AddJsonBody(values);

			var result = ApiResponse<CheckPaymentJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		public ApiResponse<CheckinApiResponse> Deal_CheckinForDeal(VenueViewModel hotspot)
		{
			var isDeal = true;
			// For example, a DistanceFromUser of 0.05 sends is_present "1", while 0.1 or more
			// sends "0".
			var isPresent = hotspot.Place.DistanceFromUser < 0.1;
			// is_public is "1" only when Publicity is CheckinPublicity.Friends; every other value
			// sends "0".
			var isPublic = hotspot.Publicity == CheckinPublicity.Friends;
			
			var values = new Dictionary<string, string> {
				{ "deal_id", hotspot.DealId.ToString(fmt) },
				{ "is_deal", StringForBool(isDeal) },
				{ "is_present", StringForBool(isPresent) },
				{ "is_public", StringForBool(isPublic) },
			};
			
			var request = new RestRequest("check-in/?", Method.POST);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);

			var result = ApiResponse<CheckinApiResponse>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// beacon_id is added as an int and goes into the query string of this GET.
		/// </summary>
		public ApiResponse<CheckinApiResponse> Deal_GetDealStatus(int beaconId)
		{
			var request = new RestRequest ("hotspot/?", Method.GET);
			request.AddParameter ("beacon_id", beaconId);
			
			var result = ApiResponse<CheckinApiResponse>.CreateFromRequest(client, request);
			return result;
		}

		public ApiResponse<NumberOfRewardsJsonModel> Deal_GetNumberOfRewardsItems()
		{
			var request = new RestRequest("reward/item/?", Method.GET);
			
			var result = ApiResponse<NumberOfRewardsJsonModel>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// Only HTTP 200 counts as success. The status code and description are kept so the caller
		/// can report what went wrong.
		/// </summary>
		public ApiResponse<bool> Deal_RedeemRewardsItem(int dealStatusId)
		{
			var values = new Dictionary<string, string> {
				{ "deal_status_id", dealStatusId.ToString(fmt) }
			};
			var request = new RestRequest("reward/item/?", Method.PUT);
			request.AddJsonBody(values);
			
			var result = client.Execute(request);
			return new ApiResponse<bool>(result.StatusCode == HttpStatusCode.OK, result.StatusCode, result.StatusDescription);
		}
		
		public ApiResponse<DealRedemptionJsonModel> Deal_RedeemDeal(int dealId)
		{
			var values = new Dictionary<string, string> {
				{ "deal_id", dealId.ToString(fmt) }
			};
			var request = new RestRequest("deal/redeem/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<DealRedemptionJsonModel>.CreateFromRequest(client, request);
			return result;
		}
		
		public ApiResponse<DealFeedbackApiResponse> Deal_ReportIssue(int dealId)
		{
			var values = new Dictionary<string, string> {
				{ "deal_id", dealId.ToString(fmt) }
			};
			var request = new RestRequest("deal/feedback/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<DealFeedbackApiResponse>.CreateFromRequest(client, request);
			return result;
		}
	
		/// <summary>
		/// Reads the friend list that Friends_ManageToggle changes, one user at a time.
		/// </summary>
		public ApiResponse<FriendListApiResponse> Friends_ManageList()
		{
			var request = new RestRequest("/friend/manage/?", Method.GET);

			var result = ApiResponse<FriendListApiResponse>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// Sends only the friend's Id as user_id. The server's reply tells the caller the resulting
		/// state.
		/// </summary>
		public ApiResponse<FriendToggleApiResponse> Friends_ManageToggle(FriendPresModel friend)
		{
			var values = new Dictionary<string, string> {
				{ "user_id", friend.Id },
			};
			
			var request = new RestRequest("/friend/manage/?", Method.POST);
			request.AddJsonBody (values);
			var result = ApiResponse<FriendToggleApiResponse>.CreateFromRequest (client, request);
			return result;
		}
		
		/// <summary>
		/// Like Deals_ListAll, this returns only the deserialized Data and drops status
		/// information.
		/// </summary>
		public FriendsApiJsonModel Friends_ListAll()
		{
			var request = new RestRequest("friends/", Method.GET);
			var result = client.Execute<FriendsApiJsonModel>(request);
			var parsed = result.Data;
			return parsed;
		}
		

		/// <summary>
		/// Adds one form parameter per contact, all under the same name, each holding that
		/// contact's JSON from GetJsonObject. An empty sequence adds nothing.
		/// </summary>
		static void AddContactsToRequest(string paramName, IRestRequest request, IEnumerable<ContactViewModel> contacts)
		{
			// For example, "contact" becomes "contact[]", while "invite_list[]" is left as it is.
			if (!paramName.EndsWith ("[]"))
				paramName += "[]";
			
			var jsonList = contacts.Select (c => c.GetJsonObject ()).ToList ();
			foreach (var jsonContact in jsonList) {
				var json = JsonConvert.SerializeObject (jsonContact);
				request.AddParameter (paramName, json);
			}
		}
		
		/// <summary>
		/// The contacts and the message are form parameters. As with Deal_RedeemRewardsItem,
		/// success means exactly HTTP 200.
		/// </summary>
		public ApiResponse<bool> Friends_InviteFriendsToApp(IEnumerable<ContactViewModel> contacts, string message)
		{
			var request = new RestRequest ("invite-friends-to-app/?", Method.POST);
			AddContactsToRequest ("invite_list", request, contacts);
			request.AddParameter ("custom_message", message);
			
			var result = client.Execute(request);
			return new ApiResponse<bool>(result.StatusCode == HttpStatusCode.OK, result.StatusCode, result.StatusDescription);
		}
		
		/// <summary>
		/// Sends the contacts as contact_array[] entries and only logs the status description.
		/// </summary>
		public void UploadInvitedFriends(IEnumerable<ContactViewModel> contacts)
		{
			var request = new RestRequest ("contact_status/?", Method.POST);
			AddContactsToRequest ("contact_array", request, contacts);

			var result = client.Execute(request);
			Console.WriteLine ("Upload friends response: " + result.StatusDescription);
		}
		
		/// <summary>
		/// Same flow as UploadInvitedFriends, but sent to the friends endpoint under the name
		/// contact[].
		/// </summary>
		public void Friends_UploadContacts(IEnumerable<ContactViewModel> contacts)
		{
			var request = new RestRequest("friends/?", Method.POST);
			AddContactsToRequest ("contact", request, contacts);

			var result = client.Execute(request);
			Console.WriteLine ("Upload friends response: " + result.StatusDescription);
		}
		
		/// <summary>
		/// Applies a promo code for the current user. Login_CreateAccount can also send one at
		/// sign-up.
		/// </summary>
		public ApiResponse<SimpleMessageJsonModel> Promo_ApplyCode(String code)
		{
			var values = new Dictionary<string, string> {
				{ "promo_code", code }
			};
			
			var request = new RestRequest("promo/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<SimpleMessageJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		public ApiResponse<PromoCodeJsonModel> Promo_GetInviteEmail()
		{
			var request = new RestRequest("promo/", Method.GET);

			var result = ApiResponse<PromoCodeJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		public ApiResponse<FavoriteFeedApiResponse> Feed_GetFavoriteFeed()
		{
			var request = new RestRequest("favorite-feed/?", Method.GET);
			var result = ApiResponse<FavoriteFeedApiResponse>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// The same favorite-feed endpoint is read with GET, toggled with POST and marked as opened
		/// with PUT in Feed_ReportOpening.
		/// </summary>
		public ApiResponse<ToggleFavoriteApiResponse> Feed_ToggleFollowingPlace(int placeId)
		{
			var values = new Dictionary<string, string> {
				{ "deal_place_id", placeId.ToString(fmt) }
			};
			
			var request = new RestRequest("favorite-feed/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<ToggleFavoriteApiResponse>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// Sends the current timestamp from Utilities.GetNowTimestamp and logs the response status.
		/// </summary>
		public void Feed_ReportOpening()
		{
			var values = new Dictionary<string, string> {
				{ "timestamp", Utilities.GetNowTimestamp() }
			};
			
			var request = new RestRequest("favorite-feed/?", Method.PUT);
			request.AddJsonBody(values);

			var result = client.Execute(request);
			Console.WriteLine("reported feed opened. Response was " + result.StatusDescription);
		}
		
		/// <summary>
		/// Registers the device token and device id as a JSON body. The path starts with a slash.
		/// </summary>
		public ApiResponse<SimpleMessageJsonModel> Push_RegisterGcmDevice(string token, string deviceId)
		{
			var values = new Dictionary<string, string> {
				{ "registration_id", token },
				{ "device_id", deviceId },
			};
			
			var request = new RestRequest("/device/activate/android/?", Method.POST);
			request.AddJsonBody(values);

			var result = ApiResponse<SimpleMessageJsonModel>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// The empty dictionary still produces a JSON body, an empty object.
		/// </summary>
		public ApiResponse<CheckPaymentJsonModel> Event_CheckPaymentOnFile ()
		{
			var values = new Dictionary<string, string> {
			};
			
			var request = new RestRequest("purchases/?", Method.PUT);
			request.AddJsonBody(values);
			
			var result = ApiResponse<CheckPaymentJsonModel>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// Returns false only when Execute throws. Any response that comes back, whatever its
		/// status code, yields true.
		/// </summary>
		public bool Event_PayForReservation()
		{	
			//Pay for the previously reserved event via POST check purchase endpoint
			var values = new Dictionary<string, string> {
				{ "is_event", StringForBool(true) }
			};
			
			var request = new RestRequest("purchases/?", Method.POST);
			request.AddJsonBody(values);
			try {
				client.Execute (request);
			}
			catch( Exception ){
				// Possible timeout exception producing:
				// Java.Lang.RuntimeException: Couldn't execute request due to underlying exception, Inner Exception: System.IO.IOException
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// The server receives flags as "1" or "0", never as "true" or "false".
		/// </summary>
		static string StringForBool(bool val)
		{
			return val ? "1" : "0";
		}

		/// <summary>
		/// For example, event 7, public, tip 2.5 sends event_id "7", is_public "1" and tip_amount
		/// "2.5".
		/// </summary>
		public ApiResponse<EventReservationJsonModel> Event_ReserveTicket(int eventId, bool isPublic, double tipAmount)
		{
			var values = new Dictionary<string, string> {
				{ "event_id", eventId.ToString (fmt) },
				{ "is_public", StringForBool(isPublic) },
				{ "tip_amount", tipAmount.ToString(fmt) }
			};
			
			var request = new RestRequest("reserve/?", Method.POST);
			request.AddJsonBody(values);
			
			var result = ApiResponse<EventReservationJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		/// <summary>
		/// Fetches an existing reservation by event id from the same reserve endpoint that
		/// Event_ReserveTicket posts to.
		/// </summary>
		public ApiResponse<EventReservationJsonModel> Event_RetrieveEvent(int eventId)
		{
			var request = new RestRequest ("reserve/?", Method.GET);
			request.AddParameter("event_id", eventId.ToString (fmt));
			
			var result = ApiResponse<EventReservationJsonModel>.CreateFromRequest(client, request);
			return result;
		}
		
		/// <summary>
		/// The status id is a string and is sent as a plain parameter of the PUT, not as JSON.
		/// </summary>
		public ApiResponse<EventRedemptionJsonModel> Event_RedeemEvent(string eventStatusId)
		{
			var values = new Dictionary<string, string> {
				{ "event_status_id", eventStatusId}
			};
			
			var request = new RestRequest("reserve/?", Method.PUT);
			foreach (var item in values)
				request.AddParameter(item.Key, item.Value);
			
			var result = ApiResponse<EventRedemptionJsonModel>.CreateFromRequest(client, request);
			return result;
		}

		public ApiResponse<UploadImageResponse> DatingProfile_UploadImage(string filename)
		{
			var request = new RestRequest("image/?", Method.POST);
			// Forces a multipart form body, which the file part needs.
			request.AlwaysMultipartFormData = true;

			// Reads the whole file into memory, and File.ReadAllBytes throws if the path cannot be
			// read. The full path is also passed as the part's file name.
			var bytes = File.ReadAllBytes(filename);
			request.AddFile("image", bytes, filename, "image/jpg");
			
			var result = ApiResponse<UploadImageResponse>.CreateFromRequest(client, request);
			return result;
		}
	}
	
	/// <summary>
	/// Deserialized result of DatingProfile_UploadImage, holding the URL the server assigned to the
	/// uploaded image.
	/// </summary>
	public class UploadImageResponse
	{
		public UploadImageResponse ()
		{
		}
		
		public string image_url { get; set; }
	}
}
