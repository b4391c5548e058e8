/*
 * Supplies the explanatory blurb for the happy-hour list and lets the user dismiss it for good;
 * whether it shows depends on the saved Settings.HappyHourInfoVisible flag.
 */
using System;

namespace HotspotShared
{
	public class HappyHourCollectionViewModel : HotspotCollectionViewModelBase
	{
		public HappyHourCollectionViewModel ()
		{
		}

		public override InfoBlurbPresModel GetInfoBlurbView ()
		{
			// Returning null tells the caller to show no blurb; the flag defaults to true until
			// the user dismisses it.
			if (!Settings.HappyHourInfoVisible) {
				return null;
			}
			return new InfoBlurbPresModel () {
				Type = InfoBlurbPresModel.InfoType.HappyHourExplanation,
				Headline = @"HAPPY HOURS ON HOTSPOT",
				Description =	"We've got the most comprehensive, up-to-date list of Happy Hours near you. Check out Hotspots to save even more with exclusive specials that are available even when happy hour isn't."
			};
		}

		public override void DismissInfoButton ()
		{
			// The flag is saved before the base method raises its reload event, so a handler that
			// calls GetInfoBlurbView gets null.
			Settings.HappyHourInfoVisible = false;
			base.DismissInfoButton ();
		}
	}
}
