/*
 * Feeds a fixed list of fragments to a pager. The page count is the list's size, and GetItem
 * returns the stored fragment at that position, the same instance each time FragmentPagerAdapter
 * asks.
 */
using System.Collections.Generic;
using Android.Support.V4.App;

namespace Dalnovo.Droid
{
    /// <summary>
    /// The main pager's pages, in the order of the list.
    /// </summary>
    public class MainPageFragmentsAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> _fragments;

        public MainPageFragmentsAdapter(FragmentManager fm, List<Fragment> fragments) : base(fm)
        {
            _fragments = fragments;
        }

        public override int Count
        {
            get { return _fragments.Count; }
        }

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }
    }
}
