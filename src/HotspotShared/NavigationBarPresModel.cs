/*
 * Defines the navigation bar a view model supplies: header text, whether a segment switcher shows,
 * and left and right buttons that each have a type and text.
 */
namespace HotspotShared {
    public interface INavigationBarViewModel {
        NavigationBarPresModel GetNavigationBar ();
    }

    public class NavigationButton
    {

        public enum ButtonEnum
        {
            Empty,
            Hamburger,
            BackArrow,
            NewsFeed,
            NewsFeedNewItems,
            Cancel,
            Apply,
			Help,
			Done
        }

        public NavigationButton()
        {
            this.ButtonType = ButtonEnum.Empty;
        }
        public ButtonEnum ButtonType { get; set; }
        public string ButtonText { get; set; }
    }

    public class NavigationBarPresModel
    {
        public NavigationBarPresModel()
        {
            // Both buttons are created up front as Empty, so callers can set ButtonType on either
            // one without a null check.
            this.LeftButton = new NavigationButton();
            this.RightButton = new NavigationButton();
            this.IsSegmentSwitcherShowing = false;
        }

        public string HeaderText { get; set; }

        public bool IsSegmentSwitcherShowing { get; set; }

        public NavigationButton LeftButton { get; set; }

        public NavigationButton RightButton { get; set; }
    }
}
