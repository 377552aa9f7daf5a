using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's products from Resources/products.txt (id | name key | picture | contents | price),
/// contents written like "Coins:500" or "Keys:5".
/// </summary>
public static class ProductData
{
	public class Product
	{
		public string productId;
		public string formattedPrice;
	}

	private static List<string[]> m_rows = Helper.ReadRows("products");

	/// <summary>
	/// The products of the coin shop in file order: its coin section, then its key section.
	/// </summary>
	public static List<Product> GetCoinProducts()
	{
		List<Product> list = new List<Product>();
		foreach (string[] r in m_rows)
		{
			Product p = new Product();
			p.productId = r[0];
			p.formattedPrice = r[4];
			list.Add(p);
		}
		return list;
	}

	public static Dictionary<string, int> FindContents(string productId)
	{
		Dictionary<string, int> contents = new Dictionary<string, int>();
		foreach (string c in Find(productId)[3].Split(','))
		{
			string[] kv = c.Split(':');
			contents[kv[0].Trim()] = int.Parse(kv[1]);
		}
		return contents;
	}

	public static string FindProductName(string productId)
	{
		return Find(productId)[1];
	}

	public static string FindPictureRef(string productId)
	{
		return Find(productId)[2];
	}

	private static string[] Find(string productId)
	{
		return m_rows.Find(r => r[0] == productId);
	}
}
