/*
 * Pairs a category name with its id, and declares a service contract that returns the full set of
 * these pairs as an enumerable.
 */
using System.Collections.Generic;



namespace Dalnovo.Droid.Services
{
    public partial class CategorySetting
    {
        public string CategoryName { get; set; }
        public string CategoryId { get; set; }

        public CategorySetting (string categoryName, string categoryId)
        {
            CategoryName = categoryName;
            CategoryId = categoryId;
        }
    }



    public interface ICategorySettingsService
    {
        IEnumerable<CategorySetting> GetAllCategorySettings();
    }
}
