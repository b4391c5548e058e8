// Stands in for the backend's database: the server's state in memory, loaded from seed.json
// (times in the seed are relative to the moment the server starts).
using System.Text.Json;
using System.Text.Json.Serialization;

namespace HotspotServer;

public sealed class User
{
	public int Id { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string Email { get; set; }
	public string Phone { get; set; }
	public string FacebookId { get; set; }
	public string FacebookToken { get; set; }
	public bool Activated { get; set; }
	public string PromoCode { get; set; }
	public int Credits { get; set; }
	public string Card { get; set; }
	public bool EventPaymentAuthorized { get; set; }
	public string AvatarUrl { get; set; }
	public double? FeedReadAt { get; set; }
	public DateTime Updated { get; set; } = DateTime.UtcNow;
	public List<int> Friends { get; set; } = new();
	public List<int> RemovedFriends { get; set; } = new();
	public List<int> Follows { get; set; } = new();
}

public sealed class Session
{
	public string Token { get; init; }
	public int UserId { get; init; }
	public string Code { get; set; }
	public bool Active { get; set; }
}

public sealed class Hours
{
	public string Days { get; set; } = "01111111";
	public string From { get; set; }            // "HH:mm", or ...
	public string To { get; set; }
	public double? OpensInHours { get; set; }   // ... relative to the server's start, on the hour
	public double OpenHours { get; set; }
	[JsonIgnore] public double Start { get; set; }   // seconds into the day, as the app reads them
	[JsonIgnore] public double End { get; set; }

	internal void Resolve(DateTime now)
	{
		if (OpensInHours is double h) {
			Start = Math.Max(0, Math.Floor(now.TimeOfDay.TotalHours + h)) * 3600;
			if (Start >= 86400) Start -= 86400;
			End = Start + OpenHours * 3600;
		} else {
			Start = TimeSpan.Parse(From).TotalSeconds;
			End = To == "24:00" ? 86400 : TimeSpan.Parse(To).TotalSeconds;
			if (End <= Start) End += 86400;
		}
	}

	public bool IsOpen(DateTime t)
	{
		var week = 7 * 86400.0;
		var s = (int)t.DayOfWeek * 86400 + t.TimeOfDay.TotalSeconds;
		for (int d = 0; d < 7; d++)
			if (Days.Length == 8 && Days[d + 1] == '1')
				foreach (var x in new[] { s, s + week })
					if (x >= d * 86400 + Start && x <= d * 86400 + End) return true;
		return false;
	}
}

public sealed class Deal
{
	public int Id { get; set; }
	public string ItemName { get; set; }
	public double ItemPrice { get; set; }
	public double ItemMarketPrice { get; set; }
	public string Description { get; set; }
	public string DescriptionShort { get; set; }
	public string AdditionalInfo { get; set; }
	public int TotalCheckIns { get; set; }
	public List<Hours> Hours { get; set; } = new();
}

public sealed class HappyHour
{
	public int Id { get; set; }
	public string Description { get; set; }
	public Hours Hours { get; set; }
}

public sealed class Place
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string PlaceType { get; set; }
	public string Neighborhood { get; set; }
	public double Latitude { get; set; }
	public double Longitude { get; set; }
	public string StreetAddress { get; set; }
	public string Description { get; set; }
	public string YelpId { get; set; }
	public int? YelpReviewCount { get; set; }
	public string YelpRatingImage { get; set; }
	public string Image { get; set; }
	public List<string> Photos { get; set; } = new();
	public bool HasPos { get; set; }
	public Deal Deal { get; set; }
	public HappyHour HappyHour { get; set; }
}

public sealed class SponsoredEvent
{
	public int Id { get; set; }
	public int PlaceId { get; set; }
	public string Title { get; set; }
	public string ItemName { get; set; }
	public double ItemPrice { get; set; }
	public double? PresaleItemPrice { get; set; }
	public bool PresaleActive { get; set; }
	public int Capacity { get; set; }
	public double StartsInHours { get; set; }
	public double DurationHours { get; set; }
	public string Description { get; set; }
	public string WebUrl { get; set; }
	public List<int> ReservedBy { get; set; } = new();
	[JsonIgnore] public DateTime Start { get; set; }
	[JsonIgnore] public DateTime End { get; set; }
	[JsonIgnore] public double Price => PresaleActive && PresaleItemPrice.HasValue ? PresaleItemPrice.Value : ItemPrice;
}

public sealed class Post
{
	public int PlaceId { get; set; }
	public string Message { get; set; }
	public string Source { get; set; }
	public string Image { get; set; }
	public double MinutesAgo { get; set; }
	[JsonIgnore] public DateTime Created { get; set; }
}

public sealed class PromoCode
{
	public string Code { get; set; }
	public int Credits { get; set; }
}

public sealed class DealStatus
{
	public int Id { get; init; }
	public string Status { get; set; } = "U";
	public string Authorization { get; set; }
	public DateTime? Redeemed { get; set; }
}

public sealed class Beacon
{
	public int Id { get; init; }
	public int UserId { get; init; }
	public int DealId { get; init; }
	public int PlaceId { get; init; }
	public DateTime Time { get; init; }
	public bool IsPublic { get; init; }
	public bool IsPresent { get; init; }
	public DealStatus Status { get; init; }
}

public sealed class EventStatus
{
	public string Id { get; init; }
	public int EventId { get; init; }
	public int UserId { get; init; }
	public bool IsPublic { get; init; }
	public double Tip { get; init; }
	public string Status { get; set; } = "U";
}

public sealed record Contact(int UserId, string Name, string Phone);
public sealed record PushRegistration(int UserId, string RegistrationId, string DeviceId);
public sealed record Feedback(int UserId, string DealId, DateTime Time);
public sealed record Charge(int UserId, string What, double Amount);
public sealed record RequestRecord(string Prefix, string Method, string Path, int? UserId, string ClientVersion, int Status);

/// <summary>All the server knows. Read it through ApiServer.Read, which holds the lock.</summary>
public sealed class ServerState
{
	public List<User> Users { get; set; } = new();
	public List<Place> Places { get; set; } = new();
	public List<SponsoredEvent> Events { get; set; } = new();
	public List<Post> Posts { get; set; } = new();
	public List<PromoCode> PromoCodes { get; set; } = new();
	public double RewardMaxPrice { get; set; } = 5;

	[JsonIgnore] public Dictionary<string, Session> Sessions { get; } = new();
	[JsonIgnore] public Dictionary<string, string> LastCodes { get; } = new();
	[JsonIgnore] public List<Beacon> Beacons { get; } = new();
	[JsonIgnore] public List<EventStatus> EventStatuses { get; } = new();
	[JsonIgnore] public List<Contact> Contacts { get; } = new();
	[JsonIgnore] public List<PushRegistration> PushRegistrations { get; } = new();
	[JsonIgnore] public List<Feedback> Feedback { get; } = new();
	[JsonIgnore] public List<Charge> Charges { get; } = new();
	[JsonIgnore] public Dictionary<string, int> Views { get; } = new();
	[JsonIgnore] public Dictionary<string, (byte[] Bytes, string Type)> Media { get; } = new();
	[JsonIgnore] public List<RequestRecord> Requests { get; } = new();
	[JsonIgnore] internal int NextId = 1000;

	public User UserByPhone(string phone) => Users.FirstOrDefault(u => u.Phone == phone);
	public Place PlaceOfDeal(int dealId) => Places.FirstOrDefault(p => p.Deal?.Id == dealId);

	// A blank 1x1 PNG stands in for the seed's pictures.
	static readonly byte[] blankPng = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

	public static ServerState Load(string path)
	{
		var s = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path),
			new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, ReadCommentHandling = JsonCommentHandling.Skip });
		var now = DateTime.Now;
		foreach (var p in s.Places) {
			p.Deal?.Hours.ForEach(h => h.Resolve(now));
			p.HappyHour?.Hours.Resolve(now);
		}
		foreach (var e in s.Events) {
			e.Start = now.AddHours(e.StartsInHours);
			e.End = e.Start.AddHours(e.DurationHours);
			foreach (var u in e.ReservedBy)
				s.EventStatuses.Add(new EventStatus { Id = (s.NextId++).ToString(), EventId = e.Id, UserId = u, IsPublic = true });
		}
		foreach (var p in s.Posts) p.Created = now.AddMinutes(-p.MinutesAgo);
		var images = s.Places.SelectMany(p => p.Photos.Append(p.Image).Append(p.YelpRatingImage)).Concat(s.Posts.Select(p => p.Image));
		foreach (var name in images.Where(n => n != null)) s.Media[name] = (blankPng, "image/png");
		return s;
	}
}
