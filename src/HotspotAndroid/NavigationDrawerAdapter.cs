/*
 * Adapts the navigation drawer's NavItems to list rows, each showing a white-tinted icon for the
 * item's type and its label. GetItem returns null, so callers read items through NavTypeForIndex;
 * item ids are simply positions.
 */
using System;

using Android.Graphics;
using Android.Views;
using Android.Widget;

using Java.Lang;

using HotspotShared;

namespace HotspotAndroid
{
    public class NavigationDrawerAdapter : BaseAdapter
    {
        private NavigationDrawerViewModel vm;

        public NavigationDrawerAdapter (NavigationDrawerViewModel vm)
        {
            this.vm = vm;
        }

        public override Java.Lang.Object GetItem (int position)
        {
            return null;
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            var navItem = vm.NavItems [position];

            View view = convertView;
            // A recycled row keeps its inflated layout and fonts; only the icon and label are
            // rebound below.
            if (view == null)
            {
                var inflater = LayoutInflater.FromContext (parent.Context);
                view = inflater.Inflate (Resource.Layout.NavigationDrawerItem, parent, false);
                view.ApplyFontRecursively ();
            }

            var image = view.FindViewById<ImageView> (Resource.Id.navIconView);
            var tintPdf = new PorterDuffColorFilter (Color.White, PorterDuff.Mode.SrcAtop);
            image.SetColorFilter (tintPdf);
            image.SetImageResource (NavigationDrawerViewModel.IconForType (navItem.ItemType));

            var label = view.FindViewById<TextView> (Resource.Id.horizontalLabel);
            label.Text = navItem.Label;

            return view;
        }

        /// <summary>
        /// Returns true for every position.
        /// </summary>
        public bool IsPageNavigation (int position)
        {
            return true;
        }

        public NavigationDrawerViewModel.NavItem NavTypeForIndex(int position)
        {
            return vm.NavItems [position];
        }

        public override int Count
        {
            get { return vm.NavItems.Count; }
        }
    }
}
