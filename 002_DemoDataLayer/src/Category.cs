/*
 * Immutable category record: the constructor sets Id, Name and Theme, and private setters keep
 * them fixed outside the class.
 */
namespace DemoDataLayer
{
    public class Category
    {
        public Category(int id, string name, string theme)
        {
            Id = id;
            Name = name;
            Theme = theme;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Theme { get; private set; }
    }
}
