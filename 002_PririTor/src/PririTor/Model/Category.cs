/*
 * A category's string id and its name.
 */
namespace PririTor.Model
{
    public class Category
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
