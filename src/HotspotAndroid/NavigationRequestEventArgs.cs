/*
 * Carries the page to show and how to show it; NavType defaults to Push when unset, because Push
 * is the enum's first member.
 */
using System;

namespace HotspotAndroid
{
    public class NavigationRequestEventArgs : EventArgs
    {
        public NavigationRequestEventArgs()
        {
        }

        public enum NavigationType
        {
            Push,
            Modal,
            Replace,
            Back
        }

        public NavigationType NavType { get; set; }

        public PageFragmentBase NewFragment { get; set; }
    }
}
