// Stands in for the backend's REST endpoints that the app calls (HotspotApi): each one does its
// work on the ServerState and answers in the JSON shapes of the app's *JsonModel classes.
using System.Security.Cryptography;
using System.Text.Json;

namespace HotspotServer;

sealed class ApiError(int status, string message) : Exception(message)
{
	public int Status { get; } = status;
}

/// <summary>One request: its parameters (query, form or JSON body, all as strings) and its caller.</summary>
sealed class Call
{
	public ServerState S;
	public string BaseUrl;
	public string Token;
	public Dictionary<string, List<string>> Args = new();
	public Dictionary<string, (string Name, byte[] Bytes, string Type)> Files = new();

	public string Opt(string name) => Args.TryGetValue(name, out var v) && v.Count > 0 ? v[^1] : null;
	public List<string> All(string name) => Args.TryGetValue(name, out var v) ? v : new();
	public string Str(string name) => string.IsNullOrWhiteSpace(Opt(name)) ? throw new ApiError(400, $"Missing {name}.") : Opt(name).Trim();
	public int Int(string name) => int.TryParse(Str(name), out var i) ? i : throw new ApiError(400, $"Invalid {name}.");
	public double Num(string name, double dflt) => Opt(name) is string v && double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : dflt;
	public bool Bool(string name) => Opt(name) is "1" or "true" or "True";

	/// <summary>The session of the token, activated or not (only PUT login/ accepts a new one).</summary>
	public Session Session => Token == null ? throw new ApiError(401, "Authentication credentials were not provided.")
		: S.Sessions.TryGetValue(Token, out var s) ? s : throw new ApiError(401, "Invalid token.");

	User user;
	/// <summary>The signed-in user; reading it is what makes an endpoint need one.</summary>
	public User User => user ??= Session.Active ? S.Users.First(u => u.Id == Session.UserId)
		: throw new ApiError(401, "Please activate your account with the code sent to your phone.");
	public int? UserIdOrNull => Token != null && S.Sessions.TryGetValue(Token, out var s) ? s.UserId : null;

	public string MediaUrl(string name) => name == null ? null : name.Contains("://") ? name : BaseUrl + "media/" + name;
}

static class Endpoints
{
	public static readonly Dictionary<string, Func<Call, object>> Routes = new()
	{
		["POST user/me"] = CreateAccount,
		["POST login"] = SendLoginCode,
		["PUT login"] = Activate,
		["POST facebook-token"] = c => { c.User.FacebookToken = c.Str("fb_token"); return Msg("Facebook token saved."); },
		["GET places"] = Places,
		["POST view-tracker"] = TrackView,
		["GET check-in"] = c => new { active = !RedeemedToday(c, c.Int("venue_id")) },
		["POST check-in"] = CheckIn,
		["GET hotspot"] = c => new { beacon = BeaconJson(c, BeaconOf(c, c.Int("beacon_id"))) },
		["GET reward/item"] = c => new { number_of_reward_items = c.User.Credits.ToString() },
		["PUT reward/item"] = SpendCredit,
		["PUT purchases"] = CheckPaymentOnFile,
		["POST purchases"] = PostPayment,
		["GET client_token"] = c => new { client_token = c.User.Id + "-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant() },
		["POST deal/redeem"] = RedeemDeal,
		["POST deal/feedback"] = c => { c.S.Feedback.Add(new Feedback(c.User.Id, c.Str("deal_id"), DateTime.Now)); return new { feedback_status = true }; },
		["GET reserve"] = c => new { sponsored_event = EventJson(c, EventOf(c, c.Int("event_id"))) },
		["POST reserve"] = Reserve,
		["PUT reserve"] = RedeemTicket,
		["GET friend/manage"] = c => new { friends = UsersJson(c, c.User.Friends), removed_friends = UsersJson(c, c.User.RemovedFriends) },
		["POST friend/manage"] = ToggleFriend,
		["POST friends"] = UploadContacts,
		["GET favorite-feed"] = Feed,
		["POST favorite-feed"] = ToggleFollow,
		["PUT favorite-feed"] = c => { c.User.FeedReadAt = c.Num("timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds()); return Msg("Feed read time saved."); },
		["POST device/activate/android"] = RegisterDevice,
		["POST image"] = UploadImage,
	};

	static object Msg(string m) => new { message = m };
	static double Unix(DateTime t) => new DateTimeOffset(t).ToUnixTimeSeconds();

	static string Normalize(string phone)
	{
		var d = new string((phone ?? "").Where(char.IsDigit).ToArray());
		if (d.StartsWith('1')) d = d[1..];
		return d.Length == 10 ? d : null;
	}

	// ---- accounts ----

	static Session NewSession(Call c, User u)
	{
		var s = new Session { Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant(), UserId = u.Id,
			Code = RandomNumberGenerator.GetInt32(10000).ToString("D4") };
		c.S.Sessions[s.Token] = s;
		c.S.LastCodes[u.Phone] = s.Code;
		Console.WriteLine($"SMS to {u.Phone}: your Hotspot code is {s.Code}");
		return s;
	}

	static object CreateAccount(Call c)
	{
		var phone = Normalize(c.Opt("phone_number")) ?? throw new ApiError(400, "Please enter a valid 10-digit phone number.");
		var first = c.Str("first_name");
		if (c.S.UserByPhone(phone) != null)
			throw new ApiError(400, "An account with this phone number already exists.");
		var fbId = c.Opt("facebook_id");
		if (!string.IsNullOrEmpty(fbId) && c.S.Users.Any(u => u.FacebookId == fbId))
			throw new ApiError(400, "This Facebook account is already registered.");
		var promo = c.Opt("promo_code")?.Trim();
		var u = new User {
			Id = c.S.NextId++, FirstName = first, LastName = c.Opt("last_name") ?? "", Email = c.Opt("email"), Phone = phone,
			FacebookId = string.IsNullOrEmpty(fbId) ? null : fbId, FacebookToken = c.Opt("facebook_token"), PromoCode = promo,
			Credits = c.S.PromoCodes.FirstOrDefault(p => p.Code.Equals(promo, StringComparison.OrdinalIgnoreCase))?.Credits ?? 0,
		};
		c.S.Users.Add(u);
		return Profile(c, u, NewSession(c, u).Token);
	}

	static object SendLoginCode(Call c)
	{
		var phone = Normalize(c.Opt("phone_number")) ?? throw new ApiError(400, "Please enter a valid 10-digit phone number.");
		var u = c.S.UserByPhone(phone) ?? throw new ApiError(404, "No account was found for this phone number.");
		return Profile(c, u, NewSession(c, u).Token);
	}

	static object Activate(Call c)
	{
		var s = c.Session;
		if (s.Code == null || c.Opt("activation_code")?.Trim() != s.Code)
			throw new ApiError(400, "The activation code is incorrect.");
		s.Active = true;
		var u = c.User;
		u.Activated = true;
		u.Updated = DateTime.UtcNow;
		return Profile(c, u, s.Token);
	}

	static object UserJson(User u) => new { id = u.Id, username = u.Phone, email = u.Email, first_name = u.FirstName, last_name = u.LastName };

	static object UsersJson(Call c, List<int> ids) => c.S.Users.Where(u => ids.Contains(u.Id)).Select(UserJson).ToList();

	static object Profile(Call c, User u, string token = null) => new {
		id = u.Id, user = UserJson(u), activated = u.Activated, phone_number = u.Phone, normalized_phone = u.Phone,
		gender = (object)null, date_updated = u.Updated.ToString("o"), token, avatar_url = u.AvatarUrl, reward_score = 0,
		promo_code = "HOT" + u.Id,
	};

	// ---- places, deals, check-ins ----

	static double Miles(double lat1, double lng1, double lat2, double lng2)
	{
		double r(double d) => d * Math.PI / 180;
		var a = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lng2 - lng1) / 2), 2);
		return 3958.8 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
	}

	static bool Eligible(Call c, Deal d) => c.User.Credits > 0 && d.ItemPrice <= c.S.RewardMaxPrice;

	static object HoursJson(Hours h) => new { start = h.Start, end = h.End, days = h.Days, event_date = (string)null };

	static Dictionary<string, object> PlaceJson(Call c, Place p, double distance) => new() {
		["id"] = p.Id, ["latitude"] = p.Latitude, ["longitude"] = p.Longitude, ["distance"] = distance, ["name"] = p.Name,
		["street_address"] = p.StreetAddress, ["image_url"] = c.MediaUrl(p.Image), ["large_image_url"] = c.MediaUrl(p.Image),
		["foursquare_id"] = null, ["place_description"] = p.Description, ["yelp_id"] = p.YelpId,
		["yelp_rating_image_url"] = c.MediaUrl(p.YelpRatingImage), ["yelp_review_count"] = p.YelpReviewCount,
	};

	static object DealJson(Call c, Place p)
	{
		var d = p.Deal;
		var followed = c.User.Follows.Contains(p.Id);
		return new {
			id = d.Id, deal_description = d.Description, deal_description_short = d.DescriptionShort, invite_requirement = 0,
			bonus_description = (string)null, bonus_invite_requirement = (object)null, invite_description = (string)null,
			invite_prompt = (string)null, notification_text = (string)null, place = PlaceJson(c, p, 0), additional_info = d.AdditionalInfo,
			hours = d.Hours.Select(HoursJson).ToList(), deal_type = "drink", in_app_payment = true, item_name = d.ItemName,
			item_price = d.ItemPrice, item_point_cost = 0, item_market_price = d.ItemMarketPrice,
			reward_eligibility = Eligible(c, d), is_reward_item = Eligible(c, d), is_followed = followed,
			total_check_ins = d.TotalCheckIns + c.S.Beacons.Count(b => b.DealId == d.Id),
		};
	}

	static Dictionary<string, object> VenueJson(Call c, Place p, double distance)
	{
		var v = PlaceJson(c, p, distance);
		var followed = c.User.Follows.Contains(p.Id);
		v["deal"] = p.Deal == null ? null : DealJson(c, p);
		v["is_followed"] = followed;
		v["place_type"] = p.PlaceType;
		v["neighborhood"] = p.Neighborhood;
		v["happy_hour"] = p.HappyHour == null ? null : new {
			id = p.HappyHour.Id, description = p.HappyHour.Description, start = p.HappyHour.Hours.Start, end = p.HappyHour.Hours.End, is_followed = followed };
		v["events"] = c.S.Events.Where(e => e.PlaceId == p.Id && e.End > DateTime.Now).Select(e => new {
			id = e.Id, title = e.Title, website = e.WebUrl, start_time = Unix(e.Start), web_url = e.WebUrl, deep_link_url = (string)null }).ToList();
		v["photos"] = p.Photos.Select(c.MediaUrl).ToList();
		v["has_pos"] = p.HasPos;
		return v;
	}

	static object Places(Call c)
	{
		var u = c.User;
		double lat = c.Num("latitude", double.NaN), lng = c.Num("longitude", double.NaN), radius = c.Num("radius", 1);
		if (double.IsNaN(lat) || double.IsNaN(lng)) throw new ApiError(400, "Missing latitude or longitude.");
		var near = c.S.Places.Select(p => (p, d: Miles(lat, lng, p.Latitude, p.Longitude))).Where(x => x.d <= radius).OrderBy(x => x.d).ToList();
		var events = c.S.Events.Where(e => e.End > DateTime.Now).OrderBy(e => e.Start)
			.Select(e => (e, x: near.FirstOrDefault(x => x.p.Id == e.PlaceId))).Where(t => t.x.p != null);
		return new {
			deals = near.Where(x => x.p.Deal != null).Select(x => VenueJson(c, x.p, x.d)).ToList(),
			non_deals = near.Where(x => x.p.Deal == null).Select(x => VenueJson(c, x.p, x.d)).ToList(),
			sponsored_events = events.Select(t => EventJson(c, t.e, t.x.d)).ToList(),
			number_of_reward_items = u.Credits,
		};
	}

	static object TrackView(Call c)
	{
		var key = c.Str("view_type") + ":" + c.Int("view_id");
		c.S.Views[key] = c.S.Views.GetValueOrDefault(key) + 1;
		return Msg("View tracked.");
	}

	static bool RedeemedToday(Call c, int placeId) => c.S.Beacons.Any(b =>
		b.UserId == c.User.Id && b.PlaceId == placeId && b.Status.Redeemed?.Date == DateTime.Today);

	static Beacon BeaconOf(Call c, int id) =>
		c.S.Beacons.FirstOrDefault(b => b.Id == id && b.UserId == c.User.Id) ?? throw new ApiError(404, "No such check-in.");

	static object CheckIn(Call c)
	{
		var u = c.User;
		var p = c.S.PlaceOfDeal(c.Int("deal_id")) ?? throw new ApiError(404, "No such deal.");
		if (!p.Deal.Hours.Any(h => h.IsOpen(DateTime.Now)))
			throw new ApiError(400, "This deal is not available right now.");
		if (RedeemedToday(c, p.Id))
			throw new ApiError(400, "You already used Hotspot here today. You can only redeem one Hotspot drink special per venue per day.");
		var b = new Beacon { Id = c.S.NextId++, UserId = u.Id, DealId = p.Deal.Id, PlaceId = p.Id, Time = DateTime.Now,
			IsPublic = c.Bool("is_public"), IsPresent = c.Bool("is_present"), Status = new DealStatus { Id = c.S.NextId++ } };
		c.S.Beacons.Add(b);
		return new { beacon = BeaconJson(c, b) };
	}

	static object BeaconJson(Call c, Beacon b)
	{
		var p = c.S.Places.First(x => x.Id == b.PlaceId);
		var u = c.S.Users.First(x => x.Id == b.UserId);
		return new {
			id = b.Id, profile = Profile(c, u), description = p.Deal.Description, address = p.StreetAddress, time = b.Time.ToString("o"),
			beacon_time = Unix(b.Time), expiration = Unix(b.Time.AddHours(4)), @private = !b.IsPublic, latitude = p.Latitude,
			longitude = p.Longitude, guests = new object[0], isActivated = true,
			deal_statuses = new[] { new {
				id = b.Status.Id, deal_status = b.Status.Status, bonus_status = (string)null, user = UserJson(u), contact = (object)null,
				start_time = Unix(b.Time), end_time = Unix(b.Time.AddHours(4)), feedback_boolean = false,
				payment_authorization = b.Status.Authorization, conditional_image_url = (object)null } },
			deal = DealJson(c, p),
		};
	}

	static object SpendCredit(Call c)
	{
		var u = c.User;
		var id = c.Int("deal_status_id");
		var b = c.S.Beacons.FirstOrDefault(x => x.Status.Id == id && x.UserId == u.Id) ?? throw new ApiError(404, "No such voucher.");
		if (b.Status.Authorization != null) throw new ApiError(400, "This voucher is already paid for.");
		if (u.Credits <= 0) throw new ApiError(400, "You have no free drinks left.");
		if (c.S.PlaceOfDeal(b.DealId).Deal.ItemPrice > c.S.RewardMaxPrice) throw new ApiError(400, "A free drink can't pay for this deal.");
		u.Credits--;
		b.Status.Authorization = "REWARD";
		return Msg("Free drink applied.");
	}

	static void Authorize(Call c, Beacon b)
	{
		if (c.User.Card != null && b.Status.Authorization == null)
			b.Status.Authorization = "AUTH-" + c.S.NextId++;
	}

	static object CheckPaymentOnFile(Call c)
	{
		if (c.Opt("beacon_id") != null) Authorize(c, BeaconOf(c, c.Int("beacon_id")));
		return new { dismiss_payment_modal = c.User.Card != null };
	}

	static object PostPayment(Call c)
	{
		var u = c.User;
		if (!string.IsNullOrWhiteSpace(c.Opt("payment_nonce")))
			u.Card = "card-" + c.Str("payment_nonce");
		if (u.Card == null) throw new ApiError(400, "No payment method on file.");
		if (c.Opt("beacon_id") != null) Authorize(c, BeaconOf(c, c.Int("beacon_id")));
		if (c.Bool("is_event")) u.EventPaymentAuthorized = true;
		return new { dismiss_payment_modal = true };
	}

	static object RedeemDeal(Call c)
	{
		var u = c.User;
		var dealId = c.Int("deal_id");
		var mine = c.S.Beacons.Where(b => b.UserId == u.Id && b.DealId == dealId && b.Time.Date == DateTime.Today).ToList();
		var b = mine.LastOrDefault(x => x.Status.Status == "U" && x.Status.Authorization != null)
			?? throw new ApiError(400, mine.Any(x => x.Status.Status == "R") ? "This voucher has already been redeemed." : "This voucher is not paid for yet.");
		b.Status.Status = "R";
		b.Status.Redeemed = DateTime.Now;
		var d = c.S.PlaceOfDeal(dealId).Deal;
		c.S.Charges.Add(new Charge(u.Id, d.ItemName, b.Status.Authorization == "REWARD" ? 0 : d.ItemPrice));
		return new { deal_status = "R", previous_deal_status = "U", message = "Voucher redeemed." };
	}

	// ---- sponsored events ----

	static SponsoredEvent EventOf(Call c, int id) => c.S.Events.FirstOrDefault(e => e.Id == id) ?? throw new ApiError(404, "No such event.");

	static object EventJson(Call c, SponsoredEvent e, double distance = 0)
	{
		var u = c.User;
		var place = c.S.Places.First(p => p.Id == e.PlaceId);
		var taken = c.S.EventStatuses.Where(s => s.EventId == e.Id).ToList();
		var mine = taken.FirstOrDefault(s => s.UserId == u.Id);
		var friends = taken.Count(s => s.IsPublic && u.Friends.Contains(s.UserId));
		var soldOut = taken.Count >= e.Capacity;
		return new {
			id = e.Id, title = e.Title, item_name = e.ItemName, item_price = e.ItemPrice, capacity = e.Capacity,
			place = VenueJson(c, place, distance), start = e.Start.ToString("o"), end = e.End.ToString("o"),
			start_time = Unix(e.Start), end_time = Unix(e.End),
			social_message = friends == 0 ? null : friends == 1 ? "1 friend going" : $"{friends} friends going",
			status_message = soldOut ? "Sold out" : $"{e.Capacity - taken.Count} spots left",
			description = e.Description, web_url = e.WebUrl, deep_link_url = (string)null,
			event_status = mine == null ? null : new { id = mine.Id, status = mine.Status },
			is_sold_out = soldOut, chat_channel_url = (string)null, presale_item_price = e.PresaleItemPrice, presale_active = e.PresaleActive,
		};
	}

	static object Reserve(Call c)
	{
		var u = c.User;
		var e = EventOf(c, c.Int("event_id"));
		if (!c.S.EventStatuses.Any(s => s.EventId == e.Id && s.UserId == u.Id)) {
			if (c.S.EventStatuses.Count(s => s.EventId == e.Id) >= e.Capacity) throw new ApiError(400, "This event is sold out.");
			if (u.Card == null) throw new ApiError(400, "A payment method is needed to reserve a ticket.");
			var tip = Math.Max(0, c.Num("tip_amount", 0));
			c.S.EventStatuses.Add(new EventStatus { Id = (c.S.NextId++).ToString(), EventId = e.Id, UserId = u.Id, IsPublic = c.Bool("is_public"), Tip = tip });
			c.S.Charges.Add(new Charge(u.Id, e.Title, Math.Round(e.Price + tip, 2)));
			u.EventPaymentAuthorized = false;
		}
		return new { sponsored_event = EventJson(c, e) };
	}

	static object RedeemTicket(Call c)
	{
		var u = c.User;
		var id = c.Str("event_status_id");
		var s = c.S.EventStatuses.FirstOrDefault(x => x.Id == id && x.UserId == u.Id) ?? throw new ApiError(404, "No such ticket.");
		var e = EventOf(c, s.EventId);
		if (DateTime.Now < e.Start.AddMinutes(-30)) return new { sponsored_event = (object)null };
		if (DateTime.Now > e.End) throw new ApiError(400, "This event is over.");
		s.Status = "R";
		return new { sponsored_event = EventJson(c, e) };
	}

	// ---- friends, contacts, newsfeed, device, pictures ----

	static object ToggleFriend(Call c)
	{
		var u = c.User;
		var id = c.Int("user_id");
		bool nowFriend;
		if (u.Friends.Remove(id)) { u.RemovedFriends.Add(id); nowFriend = false; }
		else if (u.RemovedFriends.Remove(id)) { u.Friends.Add(id); nowFriend = true; }
		else throw new ApiError(404, "This person is not among your friends.");
		return new { friend_status = nowFriend };
	}

	static object UploadContacts(Call c)
	{
		var u = c.User;
		var list = new List<Contact>();
		foreach (var json in c.All("contact[]")) {
			try {
				var el = JsonDocument.Parse(json).RootElement;
				var phone = Normalize(el.TryGetProperty("phone", out var ph) ? ph.GetString() : null);
				if (phone != null) list.Add(new Contact(u.Id, el.TryGetProperty("name", out var n) ? n.GetString() : "", phone));
			} catch (JsonException) { throw new ApiError(400, "Malformed contact."); }
		}
		c.S.Contacts.RemoveAll(x => x.UserId == u.Id);
		c.S.Contacts.AddRange(list);
		// People of the address book who use the app become friends, unless removed before.
		foreach (var other in c.S.Users.Where(o => o.Id != u.Id && list.Any(x => x.Phone == o.Phone)))
			if (!u.Friends.Contains(other.Id) && !u.RemovedFriends.Contains(other.Id)) u.Friends.Add(other.Id);
		return Msg($"{list.Count} contacts saved.");
	}

	static object Feed(Call c)
	{
		var u = c.User;
		return new {
			favorite_feed = c.S.Posts.Where(p => u.Follows.Contains(p.PlaceId)).OrderByDescending(p => p.Created).Select(p => new {
				message = p.Message, name = c.S.Places.First(x => x.Id == p.PlaceId).Name, source = p.Source,
				image_url = c.MediaUrl(p.Image), thumbnail = c.MediaUrl(p.Image), deal_place_id = p.PlaceId.ToString(), date_created = Unix(p.Created),
			}).ToList(),
		};
	}

	static object ToggleFollow(Call c)
	{
		var u = c.User;
		var id = c.Int("deal_place_id");
		if (!c.S.Places.Any(p => p.Id == id)) throw new ApiError(404, "No such place.");
		if (!u.Follows.Remove(id)) u.Follows.Add(id);
		return new { is_favorited = u.Follows.Contains(id) };
	}

	static object RegisterDevice(Call c)
	{
		var reg = new PushRegistration(c.User.Id, c.Str("registration_id"), c.Opt("device_id"));
		c.S.PushRegistrations.RemoveAll(r => r.RegistrationId == reg.RegistrationId || (r.DeviceId != null && r.DeviceId == reg.DeviceId));
		c.S.PushRegistrations.Add(reg);
		return Msg("Device registered.");
	}

	static object UploadImage(Call c)
	{
		var u = c.User;
		if (!c.Files.TryGetValue("image", out var f) || f.Bytes.Length == 0) throw new ApiError(400, "Missing image.");
		var ext = Path.GetExtension(f.Name)?.ToLowerInvariant();
		if (ext is not (".png" or ".gif" or ".jpeg")) ext = ".jpg";
		var name = $"upload-{u.Id}-{c.S.NextId++}{ext}";
		c.S.Media[name] = (f.Bytes, ext == ".jpg" ? "image/jpeg" : "image/" + ext[1..]);
		u.AvatarUrl = c.MediaUrl(name);
		return new { image_url = u.AvatarUrl };
	}
}
