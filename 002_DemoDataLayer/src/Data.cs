/*
 * Reads Northwind categories and products from SQL Server through ADO.NET and maps each row to a
 * Category or Product object. Every public method opens its own connection from the shared
 * constant connection string, runs one query and disposes the connection before returning, so no
 * state is kept between calls. Single-item lookups return null when no row matches, while list
 * methods return an empty list. Categories also get a theme string that is computed in code rather
 * than read from the database.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DemoDataLayer
{
    public class Data
    {
        private const string connStr = @"Server=.;Database=Northwind;Integrated Security=Yes;";
        public List<Category> GetCategories()
        {
            List<Category> r = new List<Category>();
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT [CategoryID], [CategoryName] FROM [Categories]",conn);
                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        r.Add(new Category((int)reader["CategoryID"], (string)reader["CategoryName"], GetTheme((int)reader["CategoryID"])));
                    }
            }
            return r;
        }

        public Category GetCategory(int id)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                // TOP 1 limits the result to at most one row, so only the first match is ever
                // read.
                var cmd = new SqlCommand("SELECT TOP 1 [CategoryID], [CategoryName] FROM [Categories] WHERE [CategoryID]=@id", conn);
                cmd.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = cmd.ExecuteReader())
                    if (reader.Read())
                        return new Category((int)reader["CategoryID"], (string)reader["CategoryName"], GetTheme((int)reader["CategoryID"]));
            }
            // Reached only when the reader finds no row; the earlier return inside the using
            // blocks still disposes the reader and connection first.
            return null;
        }

        public List<Product> GetProducts(int category)
        {
            List<Product> r = new List<Product>();
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT [ProductID], [ProductName], [UnitPrice] FROM [Products] WHERE [CategoryID]=@category", conn);
                cmd.Parameters.AddWithValue("@category", category);
                // UnitPrice comes back as a boxed decimal, so it must be unboxed to decimal before
                // converting to double. A direct (double) cast on the boxed value would throw
                // InvalidCastException.
                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        r.Add(new Product((int)reader["ProductID"], (string)reader["ProductName"], (double)(decimal)reader["UnitPrice"]));
            }
            return r;
        }

        public Product GetProduct(int id)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT [ProductID], [ProductName], [UnitPrice] FROM [Products] WHERE [ProductID]=@id", conn);
                cmd.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = cmd.ExecuteReader())
                    if (reader.Read())
                        return new Product((int)reader["ProductID"], (string)reader["ProductName"], (double)(decimal)reader["UnitPrice"]);
            }
            return null;
        }

        /// <summary>
        /// Category ids 1, 5 and 6 map to "green" and every other id, including unknown ones, maps
        /// to "default". For example, GetTheme(5) gives "green" and GetTheme(2) gives "default".
        /// </summary>
        private string GetTheme(int categoryId)
        {
            switch (categoryId)
            {
                case 1:
                case 5:
                case 6:
                    return "green";
                default:
                    return "default";
            }
        }
    }
}
