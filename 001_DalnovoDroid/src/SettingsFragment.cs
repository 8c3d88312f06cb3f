/*
 * Builds the settings screen from the SettingsFragment resource and adds one checkbox per category
 * from ICategorySettingsService under the PushCategories screen.
 */
using Android.OS;
using Dalnovo.Droid.Services;
using Android.Preferences;
using Android.Views;
using Dalnovo.Droid.Helpers;


namespace Dalnovo.Droid
{
    public class SettingsFragment : PreferenceFragment
    {
        private const string PREFERENCE_CATEGORIES = "PushCategories";
        private ICategorySettingsService _categorySettings;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _categorySettings = App.Container.Resolve<ICategorySettingsService>();
            // Set before the resource is loaded, so the preferences it defines are read from and
            // written to the app's own preferences file.
            PreferenceManager.SharedPreferencesName = Constants.Prefs.PreferencesFileName;
            AddPreferencesFromResource(Resource.Layout.SettingsFragment);

            var preferenceCategoryCategories = (PreferenceScreen)FindPreference(PREFERENCE_CATEGORIES);
            SetCategories(preferenceCategoryCategories);
        }

        private void SetCategories(PreferenceScreen preferenceCategoryCategories)
        {
            var categories = _categorySettings.GetAllCategorySettings();
            foreach (var category in categories) {
                var checkBoxPreference = new CheckBoxPreference(Activity);
                checkBoxPreference.TitleFormatted = category.Name.FromHtml();
                checkBoxPreference.Checked = category.IsSet;
                checkBoxPreference.SetDefaultValue(true);
                // The key is the category's tag, so checking or unchecking a box writes the same
                // preference that GetAllCategorySettings reads. Checked shows the stored value,
                // and the default of true covers a missing one.
                checkBoxPreference.Key = category.Tag;
                preferenceCategoryCategories.AddPreference(checkBoxPreference);
            }
        }

    }
}
