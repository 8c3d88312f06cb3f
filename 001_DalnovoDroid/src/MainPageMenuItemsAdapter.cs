/*
 * Shows six fixed German labels in the drawer, one row each, with the position as the row id.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Dalnovo.Droid
{
    /// <summary>
    /// The drawer's rows, in the order of MainMenuItem.
    /// </summary>
    public class MainPageMenuItemsAdapter : BaseAdapter<string>
    {
        private readonly Activity _activity;
        /// <summary>
        /// Settings, FAQ, rate the app, recommend the app, contact and imprint, at positions 0 to
        /// 5; a row's position is its index here.
        /// </summary>
        private readonly IList<string> _menuItems = new List<string> { "Einstellungen", "FAQ", "App bewerten", "App weiterempfehlen", "Kontakt", "Impressum" };

        public MainPageMenuItemsAdapter(Activity activity)
        {
            _activity = activity;
        }

        public override int Count
        {
            get { return _menuItems.Count; }
        }

        public override string this[int position]
        {
            get { return _menuItems[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row only gets its text replaced.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.MainMenuItemRow, parent, false);
            view.FindViewById<TextView>(Resource.Id.textViewMenuItem).Text = _menuItems[position];
            return view;
        }
    }
}
