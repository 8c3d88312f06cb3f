/*
 * Adapts a list of categories to a ListView. List positions serve as item ids, and each category's
 * name is shown in a CategoryRow view that is recycled when possible.
 */
using Android.Widget;
using System.Collections.Generic;
using PririTor.Model;
using Android.Views;
using Dalnovo.Droid.Helpers;
using Android.Content;

namespace Dalnovo.Droid
{
    public class CategoriesAdapter : BaseAdapter<Category>
    {
        private IList<Category> _categories;
        private readonly Context _context;

        public CategoriesAdapter(Context context, IList<Category> categories)
        {
            _context = context;
            _categories = categories;
        }

        public override int Count
        {
            get { return _categories.Count; }
        }

        public override long GetItemId(int position)
        {
			return position;
        }

        public override Category this[int index]
        {
            get { return _categories[index]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // A row is inflated only when the ListView has none to recycle; a recycled row just
            // gets its text replaced.
            if (view == null)
            {
                view = LayoutInflater.From(_context).Inflate(Resource.Layout.CategoryRow, null, false);
            }

            var category = _categories[position];
            var textViewCategoryName = view.FindViewById<TextView>(Resource.Id.textViewCategoryName);
            // The name goes through the FromHtml extension and is set as Spannable text rather
            // than as a plain string.
            textViewCategoryName.SetText(category.Name.FromHtml(), TextView.BufferType.Spannable);

            return view;
        }

    }
}
