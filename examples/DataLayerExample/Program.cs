using System;
using DemoDataLayer;

namespace DataLayerExample
{
    /// <summary>Lists the categories with their themes, then the products of the category given as the argument.</summary>
    class Program
    {
        static void Main(string[] args)
        {
            var data = new Data();
            foreach (Category category in data.GetCategories())
                Console.WriteLine("{0}\t{1}\t{2}", category.Id, category.Name, category.Theme);
            if (args.Length == 0) return;
            Console.WriteLine();
            foreach (Product product in data.GetProducts(int.Parse(args[0])))
                Console.WriteLine("{0}\t{1}\t{2:0.00}", product.Id, product.Name, product.Price);
        }
    }
}
