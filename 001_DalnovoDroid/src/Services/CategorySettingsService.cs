/*
 * Keeps one boolean preference per blog category, keyed by a fixed prefix plus the category id,
 * that marks whether the user wants pushes for it. Initialize fetches the categories, adds missing
 * keys as true, and records each key's display name. GetAllCategorySettings then pairs the stored
 * flags with those names, so it returns nothing before Initialize has succeeded.
 */
using Android.Content;
using System.Collections.Generic;
using PririTor;
using System.Threading.Tasks;
using System.Linq;

namespace Dalnovo.Droid.Services
{
    public partial class CategorySetting
    {
        public string Tag { get; }
        public string Name { get; }
        public bool IsSet { get; }

        public CategorySetting(string tag, string name, bool set)
        {
            this.Tag = tag;
            this.Name = name;
            this.IsSet = set;
        }
    }

    public class CategorySettingsService : ICategorySettingsService
    {
        private Dictionary<string, string> _categoryNameByTag = new Dictionary<string, string>();
        private readonly ISharedPreferences _preferences;
        private readonly IWordPress _wordPress;

        public CategorySettingsService(ISharedPreferences preferences, IWordPress wordPress)
        {
            _preferences = preferences;
            _wordPress = wordPress;
        }

        public IEnumerable<CategorySetting> GetAllCategorySettings()
        {
            // Keys are sorted as strings, so the key for id 10 comes before the key for id 2. Keys
            // with no recorded name are skipped, such as those of categories that were not in the
            // fetched list.
            var categoryPreferences = _preferences.All.Where(pref => pref.Key.StartsWith(Constants.CATEGORY_PREFIX)).OrderBy(pref => pref.Key);

            var categories = new List<CategorySetting>();
            foreach (var preference in categoryPreferences)
            {
				if (this._categoryNameByTag.ContainsKey (preference.Key)) {
					var categorySetting = new CategorySetting (preference.Key, this._categoryNameByTag [preference.Key], (bool)preference.Value);
					categories.Add (categorySetting);
				}
            }
            return categories;
        }

        public async Task Initialize()
        {
            var categoriesResult = await _wordPress.GetCategoriesAsync();
            if (categoriesResult.Status == ResultCode.Success)
            {
                var editor = _preferences.Edit();
                foreach (var category in categoriesResult.Data)
                {
                    var key = Constants.CATEGORY_PREFIX + category.Id;
                    // Existing keys keep the user's choice; only new categories start switched on.
                    if (!_preferences.Contains(key)) {
                        editor.PutBoolean(key, true);
                    }
					// Dictionary.Add throws on a key already present, so Initialize has to run
					// only once per instance.
					this._categoryNameByTag.Add (key, category.Name);
                }
                editor.Commit();
            }
        }
    }
}
