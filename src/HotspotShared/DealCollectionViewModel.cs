/*
 * Supplies the explanatory blurb for the deal list and lets the user dismiss it for good; whether
 * it shows depends on the saved Settings.DealInfoVisible flag.
 */
using System;

namespace HotspotShared
{
	public class DealCollectionViewModel : HotspotCollectionViewModelBase
	{
		public DealCollectionViewModel ()
		{
		}

		public override InfoBlurbPresModel GetInfoBlurbView ()
		{
			// Returning null tells the caller to show no blurb; the flag defaults to true until
			// the user dismisses it.
			if (!Settings.DealInfoVisible) {
				return null;
			}
			return new InfoBlurbPresModel () {
				Type = InfoBlurbPresModel.InfoType.DealExplanation,
				Headline = @"WHAT IS A Hotspot?",
				Description =	"We buy drinks wholesale from bars, giving you access to exclusive, anytime drink specials. Get craft beers, cocktails, or shots for as little as $1, and never wait for the check when you pay with Hotspot."
			};
		}

		public override void DismissInfoButton ()
		{
			// The flag is saved before the base method raises its reload event, so a handler that
			// calls GetInfoBlurbView gets null.
			Settings.DealInfoVisible = false;
			base.DismissInfoButton ();
		}
	}
}
