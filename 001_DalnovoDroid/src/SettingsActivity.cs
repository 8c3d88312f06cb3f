/*
 * Shows SettingsFragment as the activity's content under an action bar with the up button enabled,
 * and the up button finishes the activity. It sets no layout of its own.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Support.V7.App;

namespace Dalnovo.Droid
{
    /// <summary>
    /// Shows the settings fragment as its whole content.
    /// </summary>
    [Activity(Label = "Einstellungen")]
    public class SettingsActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.Title = "Einstellungen";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            // Replacing Android's content container puts the fragment in place of the whole screen
            // body. The commit applies it after OnCreate returns.
            FragmentManager.BeginTransaction().Replace(Android.Resource.Id.Content, new SettingsFragment()).Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
