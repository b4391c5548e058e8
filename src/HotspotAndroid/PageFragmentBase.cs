/*
 * Abstract base for app pages. It provides the NavigationRequested event, requires a navigation
 * bar model and a tag from each page, and has empty left and right navigation-button hooks that
 * pages may override.
 */
using System;
using Android.App;
using HotspotShared;

namespace HotspotAndroid
{
    public abstract class PageFragmentBase : Fragment
    {
        public event EventHandler<NavigationRequestEventArgs> NavigationRequested;

        protected virtual void OnNavigationRequested(NavigationRequestEventArgs e)
        {
            // The event is invoked without a null check, so a handler must be attached before any
            // page raises a request.
            NavigationRequested(this, e);
        }

        public abstract NavigationBarPresModel GetNavigationBarView();

        public abstract string GetTag();

        public virtual void RightNavigationButtonClicked()
        {
        }

        public virtual void LeftNavigationButtonClicked()
        {
        }
    }
}
