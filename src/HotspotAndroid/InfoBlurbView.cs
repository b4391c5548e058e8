/*
 * Binds an InfoBlurbPresModel to an inflated LinearLayout. It fills a headline, an optional
 * subheadline, a description, an optional bottom button, an optional Yelp section, and an
 * orange-tinted icon picked by the blurb type. InitView inflates one of two layouts, gives the
 * result full width and wrap-content height, and hands it to the constructor. Optional views are
 * looked up and skipped when the layout lacks them. The constructor applies fonts after Init, so a
 * separator row that Init adds also gets the font.
 */
using System;

using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using HotspotShared;

using Koush;

namespace HotspotAndroid
{
    public class InfoBlurbView
    {
        private TextView titleTextView;
        private TextView descriptionTextView;
        private TextView subTitleTextView;
        private ImageView iconView;

        public InfoBlurbView (LinearLayout inflatedView, InfoBlurbPresModel viewData)
        {
            RootView = inflatedView;
            Init (viewData);
            RootView.ApplyFontRecursively ();
        }

        public LinearLayout RootView { get; private set;}

        public InfoBlurbPresModel Data { get; private set; }


        /// <summary>
        /// Stores the model, then binds each view. The headline and description labels are used
        /// without null checks, so every layout passed in must contain them.
        /// </summary>
        public void Init(InfoBlurbPresModel viewData)
        {
            Data = viewData;

            titleTextView = RootView.FindViewById<TextView>(Resource.Id.headlineLabel);
            titleTextView.Text = Data.Headline;

            subTitleTextView = RootView.FindViewById<TextView>(Resource.Id.horizontalLabel);
            if (subTitleTextView != null)
                subTitleTextView.Text = viewData.SubHeadline;

            descriptionTextView = RootView.FindViewById<TextView>(Resource.Id.descriptionLabel);
            descriptionTextView.Text = Data.Description;

            var bottomButton = RootView.FindViewById<ClickableTextView>(Resource.Id.bottomButton);
            if (bottomButton != null)
            {
                // The two colors are passed to ClickableTextView, which decides how it uses them.
                bottomButton.SetColors(Constants.DealBlue.AndroidColor, Constants.LightGray.AndroidColor);

                // Gone, unlike Invisible, also frees the button's space in the layout.
                bottomButton.Visibility = viewData.BottomButtonVisible? ViewStates.Visible : ViewStates.Gone;

                if (viewData.BottomButtonVisible)
                {
                    bottomButton.Text = viewData.BottomButtonText;
                    bottomButton.SetOnClickListener(new ActionClickListener(viewData.BottomButtonClickHandler));
                    bottomButton.SetTypeface(null, viewData.BottomButtonBold? TypefaceStyle.Bold : TypefaceStyle.Normal);
                }

            }

            var yelp = RootView.FindViewById(Resource.Id.yelpLayout);
            if (yelp != null)
            {
                yelp.Visibility = viewData.YelpVisible ? ViewStates.Visible : ViewStates.Gone;

                if (viewData.YelpVisible)
                {
                    // YelpVisible is expected only on YelpBlurbViewData: the as cast yields null
                    // for other models, and reading YelpDescriptionText would then throw.
                    var config = viewData as YelpBlurbViewData;
                    var desc = yelp.FindViewById<TextView>(Resource.Id.yelpDescription);
                    desc.Text = config.YelpDescriptionText;

                    var yelpStar = yelp.FindViewById<ImageView>(Resource.Id.yelpStarRating);
                    // The star rating image is loaded from the model's URL by the helper library,
                    // not from a resource.
                    UrlImageViewHelper.SetUrlDrawable (yelpStar, config.YelpStarUrl);
                }
            }

            iconView = RootView.FindViewById<ImageView>(Resource.Id.iconView);

            // -1 is the sentinel for a type with no case below; the icon view is then left as the
            // layout defines it.
            int icon = -1;
            switch(Data.Type)
            {
                case InfoBlurbPresModel.InfoType.TheDeal:
                    icon = Resource.Drawable.icon_thedeal;
                    break;
                case InfoBlurbPresModel.InfoType.TheVenue:
                case InfoBlurbPresModel.InfoType.HappyHour:
                    icon = Resource.Drawable.icon_happyhour;
                    break;
                case InfoBlurbPresModel.InfoType.HowThisWorks:
                    icon = Resource.Drawable.icon_howthisworks;
                    break;
                // A directions blurb hides its description and appends a separator row at the end
                // of RootView. The row is inflated with RootView as the parent for its layout
                // params but is not attached until AddView.
                case InfoBlurbPresModel.InfoType.Directions:
                    icon = Resource.Drawable.icon_directions;
                    descriptionTextView.Visibility = ViewStates.Gone;

                    var inflater = LayoutInflater.From (this.RootView.Context);
                    var directionsSeparator = inflater.Inflate (Resource.Layout.Directions_TableRowSeparator, this.RootView, false);
                    this.RootView.AddView (directionsSeparator);
                    break;
                case InfoBlurbPresModel.InfoType.TextFriendsToMeetUp:
                case InfoBlurbPresModel.InfoType.GiveADrinkGetADrink:
                    icon = Resource.Drawable.icon_textfriendtomeetup;
                    break;
                case InfoBlurbPresModel.InfoType.AlmostThere:
                    icon = Resource.Drawable.icon_almostthere;
                    break;
                case InfoBlurbPresModel.InfoType.YoureAllSet:
                    icon = Resource.Drawable.icon_youreallset;
                    break;
                case InfoBlurbPresModel.InfoType.DontForgetToTip:
                case InfoBlurbPresModel.InfoType.HappyHourExplanation:
                case InfoBlurbPresModel.InfoType.EventExplaination:
                    icon = Resource.Drawable.icon_donotforgettotip;
                    break;
                case InfoBlurbPresModel.InfoType.DealExplanation:
                    icon = Resource.Drawable.icon_dealexplanation;
                    break;
                case InfoBlurbPresModel.InfoType.NeedHelp:
                    icon = Resource.Drawable.icon_needhelp;
                    break;
                case InfoBlurbPresModel.InfoType.ManageFriends:
                    icon = Resource.Drawable.icon_managefriends;
                    break;
            }

            // SrcAtop paints orange over the opaque pixels of the icon only, so its shape is kept
            // and its colors are replaced.
            if (icon != -1)
            {
                var orange = Constants.HotspotOrange.AndroidColor;
                var tintPdf = new PorterDuffColorFilter (orange, PorterDuff.Mode.SrcAtop);
                iconView.SetColorFilter (tintPdf);
                iconView.SetImageResource (icon);
            }
        }

        /// <summary>
        /// v2 selects the alternate layout. The view is inflated without a parent, so the layout
        /// params are set here rather than taken from XML.
        /// </summary>
        public static InfoBlurbView InitView(LayoutInflater inflater, InfoBlurbPresModel viewData, bool v2 = false)
        {
            var view = (LinearLayout) inflater.Inflate(v2 ? Resource.Layout.InfoBlurb_ViewV2 : Resource.Layout.InfoBlurb_View, null);

            var layoutParams = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);

            view.LayoutParameters = layoutParams;

            var infoBlurbView = new InfoBlurbView(view, viewData);

            return infoBlurbView;
        }


    }
}
