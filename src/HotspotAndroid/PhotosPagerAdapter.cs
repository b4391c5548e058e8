/*
 * Pager adapter for the details image carousel, with one page per photo URL in list order. Each
 * page is inflated from the photos-page layout, loads its image through UrlImageViewHelper with a
 * light-grey placeholder, and shows the same card data over the photo. Page 0 crops the image to
 * fill and shows the card text; later pages fit the whole image and hide the text. Pages are added
 * to and removed from the container directly, and each page view is also its own key object.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Graphics.Drawables;

namespace HotspotAndroid
{
    public class PhotosPagerAdapter : PagerAdapter
    {
        private List<String> photoUrls;
        private HotspotShared.HotspotListItemPresModel listData;

        public PhotosPagerAdapter(List<string> urls, HotspotShared.HotspotListItemPresModel listData)
        {
            this.photoUrls = urls;
            this.listData = listData;
        }

        public override int Count
        {
            get { return photoUrls.Count; }
        }

        /// <summary>
        /// The View overloads forward to the ViewGroup versions, so both pager call paths share one
        /// implementation.
        /// </summary>
        public override Java.Lang.Object InstantiateItem (View container, int position) {
            return InstantiateItem (container as ViewGroup, position);
        }
        public override Java.Lang.Object InstantiateItem (ViewGroup container, int position) {
            var url = photoUrls [position];
            var inflater = LayoutInflater.FromContext (container.Context);
            var view = inflater.Inflate (Resource.Layout.hotspot_list_photos_page, null)
                as RelativeLayout;
            var image = view.FindViewById<ImageView> (Resource.Id.detailsLocationImage);
            // Only page 0, the main background image, is cropped and keeps the card text visible;
            // the text on later pages is Invisible, so it still takes up its space.
            if (position == 0) {
                image.SetScaleType (ImageView.ScaleType.CenterCrop);
                view.SetTextViewVisibility (ViewStates.Visible);
            } else {
                image.SetScaleType (ImageView.ScaleType.FitCenter);
                view.SetTextViewVisibility (ViewStates.Invisible);
            }
            Koush.UrlImageViewHelper.SetUrlDrawable (image, url, new ColorDrawable (Android.Graphics.Color.LightGray));
            view.SetCardViewData (listData, true);
            container.AddView (view, new Android.Views.ViewGroup.LayoutParams
                (Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent));
            return view;
        }
        public override void DestroyItem(View container, int position, Java.Lang.Object objectValue) {
            DestroyItem(container as ViewGroup, position, objectValue);
        }
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView((View)objectValue);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            // The inflated page view is its own key, so an identity comparison matches a page to
            // its object.
            return view == (View)objectValue;
        }
    }
}
