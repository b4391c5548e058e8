/*
 * Shows the FAQ as a list page. The fragment creates its own FAQViewModel, and FAQAdapter reads
 * that model's Items to fill one row per entry with its Q and A. The tag and navigation bar that
 * the page base asks for come from TagName and from the view model.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

namespace HotspotAndroid
{
    /// <summary>
    /// Questions and answers of the FAQ view model, one list row each.
    /// </summary>
    public class FAQFragment : PageFragmentBase
    {
        private FAQViewModel viewModel;

        public FAQFragment ()
        {
            // Because the model is created in the constructor, it and its items stay with the
            // fragment instance each time the view is created again.
            viewModel = new FAQViewModel ();
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.FAQFragment, container, false);
            view.ApplyFontRecursively ();

            var listView = view.FindViewById<ListView> (Resource.Id.faqListView);
            listView.Adapter = new FAQAdapter (viewModel);

            return view;
        }

        public static string TagName
        {
            get { return "FAQ"; }
        }

        public override string GetTag ()
        {
            return FAQFragment.TagName;
        }

        public override NavigationBarPresModel GetNavigationBarView ()
        {
            return viewModel.GetNavigationBar ();
        }
    }

    public class FAQAdapter : BaseAdapter<FAQItemModel>
    {
        private FAQViewModel vm;

        public FAQAdapter (FAQViewModel vm)
        {
            this.vm = vm;
        }

        public override long GetItemId (int position)
        {
            return position;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // A recycled row already has its fonts applied, so only a newly inflated row goes
            // through ApplyFontRecursively; both kinds get their texts set below.
            if (view == null)
            {
                view = LayoutInflater.From (parent.Context).Inflate (Resource.Layout.FAQItem, parent, false);
                view.ApplyFontRecursively ();
            }

            view.FindViewById<TextView> (Resource.Id.faqQuestion).Text = vm.Items [position].Q;
            view.FindViewById<TextView> (Resource.Id.faqAnswer).Text = vm.Items [position].A;
            return view;
        }

        /// <summary>
        /// Count reads Items on each call, so the row count follows the model's current item count.
        /// </summary>
        public override int Count
        {
            get { return vm.Items.Count; }
        }

        public override FAQItemModel this [int index]
        {
            get { return vm.Items [index]; }
        }
    }
}
