using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product panel of the shop; buying goes through the app store and, once paid, adds the
/// product's coins or keys.
/// </summary>
public class UIProductItem : MonoBehaviour
{
	[SerializeField]
	private Text m_nameText;

	[SerializeField]
	private Text m_priceText;

	public System.Action<ProductData.Product> onBuyProduct;

	private ProductData.Product m_product;

	public void SetProductInfo(string productId, string price)
	{
		m_product = new ProductData.Product();
		m_product.productId = productId;
		m_product.formattedPrice = price;
		// The panel goes by its product id.
		gameObject.name = productId;
		m_nameText.text = TextHelper.Text(ProductData.FindProductName(productId));
		m_priceText.text = price;
	}

	public void OnClickBuy()
	{
		ProductData.Product product = m_product;
		AppStore.Purchase(product.productId, paid =>
		{
			if (!paid)
			{
				return;
			}
			Dictionary<string, int> contents = ProductData.FindContents(product.productId);
			if (contents.ContainsKey("Coins"))
			{
				Helper.AddCoin(contents["Coins"]);
			}
			if (contents.ContainsKey("Keys"))
			{
				Singleton<UserData>.Instance().Keys += contents["Keys"];
			}
			if (onBuyProduct != null)
			{
				onBuyProduct(product);
			}
		});
	}
}
