/*
 * Holds one favorite-feed entry's display data and which feed source it came from. HasPostImage is
 * a separate flag and is not derived from PostImageUrl.
 */
namespace HotspotShared {
    public class FavoriteFeedItemPresModel {
        public FavoriteFeedItemPresModel () {
        
        }

        public string PostContent { get; set; }
		public AttributedText HeaderContent { get; set; }
        public string ProfileImageUrl { get; set; }
        public string PostImageUrl { get; set; }
        public string TimeStampDescription { get; set; }
		public bool HasPostImage { get; set; }

        public FavoriteFeedViewModel.Source ItemSource { get; set; }
    }
}
