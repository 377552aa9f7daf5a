/*
 * Builds the coin shop: one product panel per coin product is placed under the "Content" scroll
 * area. Buying opens a popup that describes the product and reveals a flashing gacha button next
 * to the exit button. Start creates the panels and then scrolls to the section chosen by
 * SetSection, so that call must come before Start. Closing the shop destroys it and leaves battery
 * saving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Shop : MonoBehaviour 
{
    /// <summary>
    /// Child index where the key products begin; goToSection uses it to scroll section 1 into view.
    /// </summary>
    [SerializeField]
    public int KeyStartIndex = 7;


    [SerializeField]
    public int CoinStartIndex = 0;

    [SerializeField]
    GameObject popupGetCoin = null;

    [SerializeField]
    Image popupImg = null;

    [SerializeField]
    Text popupName = null;

    [SerializeField]
    Text popupCoins = null;

    [SerializeField]
    Button btnGacha = null;

    [SerializeField]
    Button btnExit = null;

    List<GameObject> _ItemList = null;
    int _sectionIndex = 0;

    /// <summary>
    /// refresh has to fill the content before goToSection, which does nothing while the content has
    /// no children.
    /// </summary>
    void Start()
    {
        refresh();
        goToSection(_sectionIndex);

        HidePopup();
    }

    void OnEnable()
    {
        HideGachaButton();
    }

    public void Close()
    {
        GameObject.Destroy(this.gameObject);

        GameController.LeaveBatterySaving();
    }

    public void SetSection(int sectionIdx)
    {
        _sectionIndex = sectionIdx;
    }

    /// <summary>
    /// Canvases are updated first so the content width reflects the panels just added. Section 0
    /// puts the content at half its scaled width. Section 1 shifts it left by KeyStartIndex over
    /// the child count. Example: width 2000, index 7 of 14 gives 1000 - 1000 = 0.
    /// </summary>
    void goToSection(int sectionIdx)
    {
        ScrollRect scroll = transform.GetComponentInChildren<ScrollRect>();
        if (scroll != null && scroll.content != null && scroll.content.childCount > 0 )
        {
            UnityEngine.Canvas.ForceUpdateCanvases();
            float scrollWidth = scroll.content.rect.width * scroll.content.localScale.x;
            if(sectionIdx == 0)
            {
                Vector3 v =  scroll.content.anchoredPosition;
                v.x = scrollWidth * 0.5f;
                scroll.content.anchoredPosition = v;
            }
            if(sectionIdx == 1)
            {
                Vector3 v = scroll.content.anchoredPosition;
                v.x = scrollWidth * 0.5f - (float)KeyStartIndex/(float)scroll.content.childCount * scrollWidth;
                scroll.content.anchoredPosition = v;
            }
        }
    }

    /// <summary>
    /// Each coin product gets a panel under "Content". The panel's buy callback opens the
    /// description popup.
    /// </summary>
    void refresh()
    {
        if (_ItemList != null)
        {
            foreach (GameObject tab in _ItemList)
            {
                GameObject.Destroy(tab);
            }
        }

        List<ProductData.Product> coinProducts = ProductData.GetCoinProducts();


        foreach (ProductData.Product p in coinProducts)
        {
            GameObject goItem = GameObject.Instantiate(Resources.Load<GameObject>("UI/Shop/ItemPanel"));

            if (goItem == null)
                continue;

            Transform ProductCoins = TransformExtensions.FindInChildren(transform,"Content");

            goItem.transform.SetParent(ProductCoins);
            goItem.transform.localScale = Vector3.one;
            goItem.transform.localPosition = Vector3.zero;

            UIProductItem itemPanel = goItem.GetComponent<UIProductItem>();
            if (itemPanel != null)
            {
                itemPanel.SetProductInfo(p.productId, p.formattedPrice);
                itemPanel.onBuyProduct = delegate(ProductData.Product ProductInfo) 
                { 
                    ShowPopup(ProductInfo);
                };
            }
        }

    }
        
    /// <summary>
    /// With the gacha button hidden, the exit button sits centred. ShowGachaButton moves it 100
    /// units right to make room.
    /// </summary>
    void HideGachaButton()
    {
        btnExit.transform.localPosition = new Vector3(0, -265, 0);
        btnGacha.gameObject.SetActive(false);
    }

    void ShowGachaButton()
    {
        btnExit.transform.localPosition = new Vector3(100, -265, 0);
        btnGacha.gameObject.SetActive(true);

        Invoke("DisplayGachaFlash", 1);
    }

    void DisplayGachaFlash()
    {
        btnGacha.GetComponent<Animator>().Play("Flash");
    }

    /// <summary>
    /// Opens the character gacha from the main UI and then closes the shop.
    /// </summary>
    public void ClickGachaButton()
    {
        SingletonBehaviour<UIManager>.Instance().MainUI().ClickBtnCharacterGacha();

        Close();
    }

    /// <summary>
    /// The coin line is filled only when the product's contents include "Coins", using thousands
    /// separators; otherwise it is blank. Every popup also reveals the gacha button.
    /// </summary>
    public void ShowPopup(ProductData.Product product) 
    {
        popupGetCoin.SetActive(true);

        Dictionary<string, int> contents = ProductData.FindContents(product.productId);
        if(contents.ContainsKey("Coins"))
        {
            popupCoins.text = string.Format("{0:N0}", contents["Coins"]) + " " + TextHelper.Text("TXT_COINS");
        }
        else
        {
            popupCoins.text = string.Empty;
        }
        popupName.text = TextHelper.Text(ProductData.FindProductName(product.productId));
        popupImg.overrideSprite = Resources.Load(ProductData.FindPictureRef(product.productId), typeof(Sprite)) as Sprite;

        ShowGachaButton();
    }

    public void HidePopup() 
    {
        popupGetCoin.SetActive(false);
    }

    void ShowProductPopup(ProductData.Product p)
    {
        ShowPopup(p);
    }
}
