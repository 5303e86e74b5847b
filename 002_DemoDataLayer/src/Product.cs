/*
 * Immutable product record: the constructor sets Id, Name and Price, and Price is a double with no
 * rounding.
 */
namespace DemoDataLayer
{
    public class Product
    {
        public Product(int id, string name, double price)
        {
            Id = id;
            Name = name;
            Price = price;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public double Price { get; private set; }
    }
}
