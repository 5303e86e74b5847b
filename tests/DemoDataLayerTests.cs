/*
 * Checks the demo data layer's lookups against its fixed sample rows: categories with their
 * themes, and products with their prices. An unknown id gives null for a single item and an empty
 * list of a category's products.
 */
using System.Linq;
using DemoDataLayer;
using Xunit;

public class DemoDataLayerTests
{
	private readonly Data data = new Data();

	[Fact]
	public void CategoriesAreListedWithTheirThemes()
	{
		var categories = data.GetCategories();
		Assert.Equal(Enumerable.Range(1, 8), categories.Select(c => c.Id));
		// Only categories 1, 5 and 6 carry the green theme, and every other category must fall
		// back to "default".
		Assert.Equal(new[] { 1, 5, 6 }, categories.Where(c => c.Theme == "green").Select(c => c.Id));
		Assert.All(categories.Where(c => c.Theme != "green"), c => Assert.Equal("default", c.Theme));
		Category category = data.GetCategory(5);
		Assert.Equal("Grains/Cereals", category.Name);
		Assert.Equal("green", category.Theme);
		Assert.Null(data.GetCategory(99));
	}

	[Fact]
	public void ProductsAreListedWithTheirPrices()
	{
		Assert.Equal(new[] { "Chai 18", "Chang 19" }, data.GetProducts(1).Select(p => p.Name + " " + p.Price));
		Assert.Empty(data.GetProducts(5));
		Assert.Empty(data.GetProducts(99));
		Product product = data.GetProduct(14);
		Assert.Equal("Tofu", product.Name);
		Assert.Equal(23.25, product.Price);
		Assert.Null(data.GetProduct(99));
	}
}
