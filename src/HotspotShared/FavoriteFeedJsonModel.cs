/*
 * JSON shapes for the favorite feed. Each item carries its message, name, source, images, the
 * related deal place id as a string and a numeric creation time, and the items arrive wrapped in a
 * list response. The small response types alongside each hold one flag, returned by favorite
 * toggling, deal feedback and deal-active checks.
 */
using System.Collections.Generic;

namespace HotspotShared
{
	public class FavoriteFeedItemJsonModel
	{
		public FavoriteFeedItemJsonModel ()
		{
		}

		public string message { get; set; }
		public string name { get; set; }
		public string source { get; set; }
		public string image_url { get; set; }
		public string thumbnail { get; set; }
		public string deal_place_id { get; set;}
		public double date_created { get; set; }
	}

	public class FavoriteFeedApiResponse
	{
		public FavoriteFeedApiResponse ()
		{
		}

		public List<FavoriteFeedItemJsonModel> favorite_feed { get; set; }
	}

	public class ToggleFavoriteApiResponse
	{
		public ToggleFavoriteApiResponse ()
		{
		}

		public bool is_favorited { get; set; }
	}

	public class DealFeedbackApiResponse
	{
		public DealFeedbackApiResponse ()
		{
		}

		public bool feedback_status { get; set; }
	}

	public class DealActiveApiResponse
	{
		public DealActiveApiResponse ()
		{
		}

		public bool active { get; set; }
	}
}
