/*
 * Exercises the shop, the item and powerup panels and the option switches through their UI entry
 * points, then checks both the on-screen text and the saved state, read back through Helper, a new
 * manager or a fresh Boot. The private helpers find children by name or type, so each test reaches
 * a panel without holding references. ShownShop and OptionPanel run frames before looking, because
 * the panels are only found after frames have run. Some tests set state directly, such as
 * AppStore.TestPays or the coin balance, so the numbers they check start from a known value.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Passing true includes inactive children, so a label under a hidden object is still found;
	/// First throws when no Text has that name, which fails the test instead of returning null.
	/// </summary>
	static string TextOf(Component root, string name)
	{
		return root.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;
	}

	/// <summary>
	/// Without the true argument only active panels are returned, in hierarchy order, which is the
	/// order the tests index into and compare against the product lists.
	/// </summary>
	static UIProductItem[] Panels(Shop shop)
	{
		return shop.GetComponentsInChildren<UIProductItem>();
	}

	/// <summary>
	/// The horizontal offset of the scroll content tells which section the shop opened at.
	/// </summary>
	static float ScrollX(Shop shop)
	{
		return shop.GetComponentInChildren<ScrollRect>().content.anchoredPosition.x;
	}

	/// <summary>Runs a frame (the shop starts, a replaced one goes) and returns the shop that shows.</summary>
	static Shop ShownShop()
	{
		Frames(1);
		Shop shop = Find<Shop>();
		Assert.True(shop != null && Panels(shop).Length > 0, "the shop did not show" + Errors());
		return shop;
	}

	/// <summary>
	/// OpenOptions is followed by two frames before the lookup; Assert.NotNull fails the test if
	/// the panel has not appeared by then.
	/// </summary>
	static T OptionPanel<T>() where T : Component
	{
		Find<UIMain>().OpenOptions();
		Frames(2);
		T panel = Find<T>();
		Assert.NotNull(panel);
		return panel;
	}

	static T Button<T>(string name) where T : Component
	{
		return FindObject(name).GetComponent<T>();
	}

	[Fact]
	public void ShopOpensAtItsSectionListingCoinProductsAndCloses()
	{
		Boot();
		Find<UIInfo>().ClickBtnPlusCoinInMainRoom();
		Shop shop = ShownShop();
		// Six panels, coin products first and key products after, in the same order as the prices
		// below.
		Assert.Equal(new[] { "Pile of Coins", "Bag of Coins", "Chest of Coins", "Handful of Keys", "Ring of Keys", "Box of Keys" }, Panels(shop).Select(p => TextOf(p, "m_nameText")));
		Assert.Equal(new[] { "$0.99", "$1.99", "$4.99", "$0.99", "$1.99", "$4.99" }, Panels(shop).Select(p => TextOf(p, "m_priceText")));
		// The purchase popup stays hidden until something is bought.
		Assert.False(shop.transform.Find("PopupGetCoin").gameObject.activeSelf);
		// Kept to compare with where the key section opens.
		float coinSection = ScrollX(shop);

		Find<UIInfo>().PlusKeys();
		shop = ShownShop();
		Assert.Equal(6, Panels(shop).Length);
		float width = shop.GetComponentInChildren<ScrollRect>().content.rect.width;
		// The coin section sits at half the content width: a 2000-wide content gives 1000, and the
		// key section must then lie between -1000 and 999.
		Assert.Equal(width / 2, coinSection);
		Assert.InRange(ScrollX(shop), -width / 2, coinSection - 1);

		shop.Close();
		Frames(1);
		Assert.Null(Find<Shop>());
		// Closing the shop leaves the frame rate at 60.
		Assert.Equal(60, Application.targetFrameRate);
	}

	[Fact]
	public void PaidPurchaseAddsTheCoinsAndShowsThePopupWithTheGachaButton()
	{
		Boot();
		Find<UIInfo>().PlusCoin();
		Shop shop = ShownShop();
		int coins = Helper.GetCoin();
		// Set before buying so this purchase succeeds; the refused-purchase test does not set it.
		AppStore.TestPays = true;
		Panels(shop)[1].OnClickBuy();
		// Panel 1 is the Bag of Coins, which adds exactly 1200 coins and names itself in the
		// popup.
		Assert.Equal(coins + 1200, Helper.GetCoin());
		Assert.True(shop.transform.Find("PopupGetCoin").gameObject.activeSelf);
		Assert.Equal("Bag of Coins", TextOf(shop, "Name"));
		Assert.Equal("1,200 Coins", TextOf(shop, "Coins"));
		// Panel 3 is the Handful of Keys, after which the key count is checked as 5.
		Panels(shop)[3].OnClickBuy();
		Assert.Equal(5, Helper.GetKey());
		GameObject btnGacha = FindObject("BtnGacha");
		Assert.NotNull(btnGacha);

		// The gacha button removes the shop and, one frame later, the gacha character screen is
		// present.
		shop.ClickGachaButton();
		Frames(1);
		Assert.Null(Find<Shop>());
		Assert.NotNull(Find<UIGachaCharacter>());
	}

	[Fact]
	public void RefusedPurchaseChangesNothing()
	{
		Boot();
		Find<UIInfo>().PlusCoin();
		Shop shop = ShownShop();
		int coins = Helper.GetCoin();
		// Every product is bought without setting TestPays; none of them may change the coins,
		// show the popup or add the gacha button.
		foreach (UIProductItem panel in Panels(shop))
		{
			panel.OnClickBuy();
		}
		// Two frames give any delayed result time to show before the checks.
		Frames(2);
		Assert.Equal(coins, Helper.GetCoin());
		Assert.False(shop.transform.Find("PopupGetCoin").gameObject.activeSelf);
		Assert.Null(FindObject("BtnGacha"));
	}

	[Fact]
	public void SelectingUnlockingAndEquippingAnItem()
	{
		Boot();
		UIItem ui = OptionPanel<UIItem>();
		// Counts owned items out of the three.
		Assert.Equal("Items Unlocked: 0/3", ui.textUnlockItems.text);
		ui.SelectItem(Button<BtnItem>("Item1"));
		Assert.Equal("Lucky Hat", ui.textItemName.text);
		Assert.Equal("A hat for the lucky runner.", ui.textItemDescribe.text);
		Assert.NotNull(FindObject("BtnSpin"));
		Assert.Null(FindObject("BtnEquip"));

		// Unlocking replaces BtnSpin with BtnEquip and marks the button label as owned.
		ui.UnlockItem();
		Assert.True(Helper.GetItemManager().GetItemInfo(1).isOwned);
		Assert.Equal("Items Unlocked: 1/3", ui.textUnlockItems.text);
		Assert.Equal("Lucky Hat (Owned)", TextOf(Button<BtnItem>("Item1"), "Label"));
		Assert.Null(FindObject("BtnSpin"));
		Assert.Equal("Equip", FindObject("BtnEquip").GetComponentInChildren<Text>().text);
		ui.BtnEquipOnClick();
		Assert.Equal("Equipped", FindObject("BtnEquip").GetComponentInChildren<Text>().text);
		Assert.True(Helper.GetItemManager().GetItemInfo(1).isEquipped);

		// Equipping a second owned item unequips the first, in the saved game.
		ui.SelectItem(Button<BtnItem>("Item2"));
		ui.UnlockItem();
		ui.BtnEquipOnClick();
		// New ItemManager instances read the saved game, so only item 2 should still be equipped.
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(t => new ItemManager().GetItemInfo(t).isEquipped));
	}

	[Fact]
	public void SelectingAndBuyingAPowerup()
	{
		Boot();
		UIPowerup ui = OptionPanel<UIPowerup>();
		ui.SelectItem(Button<BtnPowerup>("Powerup2"));
		Assert.Equal("Shield", ui.textItemName.text);
		Assert.Equal("A shield for the brave.", ui.textItemDescribe.text);
		Assert.Equal("Coins: 150", ui.textPrice.text);
		Assert.Equal("Owned: 0", ui.textOwned.text);

		// Adding the difference sets the balance to exactly 200, so the 150-coin shield leaves 50.
		Helper.AddCoin(200 - Helper.GetCoin());
		ui.BtnPurchaseOnClick();
		Assert.Equal(50, Helper.GetCoin());
		Assert.Equal("Owned: 1", ui.textOwned.text);
		Assert.Equal("Coins: 50", ui.textCoin.text);
		Assert.Equal(1, new PowerupManager().GetItemInfo(2)._NumOwned);
	}

	[Fact]
	public void PowerupPurchaseWithTooFewCoinsChangesNothing()
	{
		Boot();
		UIPowerup ui = OptionPanel<UIPowerup>();
		ui.SelectItem(Button<BtnPowerup>("Powerup3"));
		// The balance is set to exactly 299; the purchase must be refused, with coins and
		// ownership unchanged.
		Helper.AddCoin(299 - Helper.GetCoin());
		ui.BtnPurchaseOnClick();
		Assert.Equal(299, Helper.GetCoin());
		Assert.Equal("Owned: 0", ui.textOwned.text);
		Assert.Equal(0, new PowerupManager().GetItemInfo(3)._NumOwned);
	}

	[Fact]
	public void OptionSwitchesApplyAreReadBackAtStartAndAnyCloseTakesTheWholeScreen()
	{
		Boot();
		UIOptionScreen options = OptionPanel<UIOptionScreen>();
		options.ClickBtnMusic();
		options.ClickBtnSound();
		options.ClickBtnBatterySaving();
		// A second click returns battery saving to off, which is why closing below leaves 60.
		options.ClickBtnBatterySaving();
		Assert.Equal(0, FindObject("Global").GetComponent<AudioSource>().volume);
		Assert.Equal(0, AudioListener.volume);
		options.Close();
		Frames(1);
		Assert.Null(Find<UIOptionScreen>());
		Assert.Equal(60, Application.targetFrameRate);

		OptionPanel<UIOptionScreen>().ClickBtnBatterySaving();
		// Closing through the item panel also removes the option screen; battery saving is now on,
		// so the rate is 30.
		Find<UIItem>().OnDestory();
		Frames(1);
		Assert.Null(Find<UIOptionScreen>());
		Assert.Equal(30, Application.targetFrameRate);

		// A new start reads the options back from the saved game.
		Global.IsMuteMusic = Global.IsMuteSound = false;
		Boot();
		Assert.Equal(0, FindObject("Global").GetComponent<AudioSource>().volume);
		Assert.Equal(0, AudioListener.volume);
		options = OptionPanel<UIOptionScreen>();
		Assert.Equal(new[] { "Music: Off", "Sound: Off", "Battery saving: On" }, new[] { "BtnMusic", "BtnSound", "BtnBatterySaving" }.Select(b => TextOf(options.transform.Find(b), "Label")));
		// The item panel opens together with the option screen.
		Assert.NotNull(Find<UIItem>());
	}

	[Fact]
	public void ResetLeavesNoItemOrPowerupOwned()
	{
		Boot();
		UIPowerup powerups = OptionPanel<UIPowerup>();
		powerups.SelectItem(Button<BtnPowerup>("Powerup1"));
		powerups.BtnPurchaseOnClick();
		Assert.Equal("Owned: 1", powerups.textOwned.text);
		Find<UIItem>().SelectItem(Button<BtnItem>("Item1"));
		Find<UIItem>().UnlockItem();
		Assert.Equal("Items Unlocked: 1/3", Find<UIItem>().textUnlockItems.text);
		Find<UIOptionScreen>().Close();
		Frames(1);

		// After the reset a new Boot must show nothing owned.
		Find<UIMain>().ClickBtnReset();
		Boot();
		powerups = OptionPanel<UIPowerup>();
		powerups.SelectItem(Button<BtnPowerup>("Powerup1"));
		Assert.Equal("Owned: 0", powerups.textOwned.text);
		Assert.Equal("Items Unlocked: 0/3", Find<UIItem>().textUnlockItems.text);
	}
}
