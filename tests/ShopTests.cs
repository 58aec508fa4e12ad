/*
 * Drives the shop UI through a Host by named clicks, frame steps and timed sleeps, then checks
 * inventory totals, ShopManager state and the texts that "show" returns. Two scenarios cover coin
 * refill and free food; the other two cover receipt scans, from a good receipt to a bad code or a
 * refused camera.
 */
using System.Linq;
using Common;
using Shop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Adds up GetQuantity over inventory items whose IsPremium flag matches, so one call gives the
    /// total units of premium or ordinary food.
    /// </summary>
    private static int Units(bool premium) =>
        Inventory.GetInstance().GetItemInstaces().Where(i => i.IsPremium == premium).Sum(i => i.GetQuantity());

    [Fact]
    public void CoinsRefillAfterTheIntervalAndCollectingGivesFreeFood()
    {
        var host = new Host();
        // A one-second interval lets the refill be observed later by sleeping only 1.1 seconds.
        host.Find<ShopManager>("Managers").MoneyAddIntervalSeconds = 1;
        host.Run("frames 2");
        Assert.True(Host.Active("ShopReady") && !Host.Active("MoneyTimer"));
        var shown = host.Run("click ShopButton", "frames 1", "click FreeFoodCollectButton", "frames 1", "show");
        // The inventory holds 14 ordinary units after collecting, while the item views on screen
        // add up to 10.
        Assert.Equal(14, Units(false));
        Assert.Equal(10, Object.FindObjectsOfType<ShopItemView>().Sum(v => int.Parse(v.GetComponentInChildren<Text>().text)));
        Assert.Contains("FreeFoodCoinsText: 0", shown);
        Assert.Contains("MoneyTimerText: 00:00:0", host.Run("click ShopBack", "frames 1", "show"));
        Assert.True(!Host.Active("ShopReady"));
        host.Run("click ShopButton", "frames 1");
        Assert.True(Host.Active("FreeFoodNoFood") && !Host.Active("FreeFoodCollect"));
        // Sleeping 1.1 seconds passes the one-second interval, so the coins return to 10 and the
        // collect group is active again.
        shown = host.Run("sleep 1.1", "frames 2", "show");
        Assert.Contains("FreeFoodCoinsText: 10", shown);
        Assert.True(Host.Active("FreeFoodCollect"));
    }

    [Fact]
    public void ValidReceiptGivesPremiumFood()
    {
        var host = new Host();
        // The s field carries the receipt sum; 420.00 buys 3 premium units and leaves PremiumMoney
        // at 0.
        var shown = host.Run("frames 1", "click ShopButton", "qr t=20260101T1200&s=420.00&fn=1&i=2&fp=3&n=1",
            "click ScanQr", "frames 3", "show");
        Assert.Contains("QrSum: 420 рублей.", shown);
        Assert.Equal(3, Units(true));
        Assert.Equal(0, ShopManager.GetInstance().PremiumMoney);
        Assert.False(Host.Active("QrGroup"));
        // A 200.00 receipt adds no units and is kept as 200 PremiumMoney instead.
        host.Run("click ResultClose", "qr t=20260101T1200&s=200.00&fn=1&i=2&fp=3&n=1", "click ScanQr", "frames 3");
        Assert.Equal(3, Units(true));
        Assert.Equal(200, ShopManager.GetInstance().PremiumMoney);
    }

    [Fact]
    public void InvalidReceiptOrRefusedCameraShowsTheErrorScreen()
    {
        var host = new Host();
        var shown = host.Run("frames 1", "click ShopButton", "qr t=2026&s=1", "click ScanQr", "frames 3", "show");
        Assert.Contains("ErrorText: This receipt's code is not valid", shown);
        Application.webCamAllowed = false;
        try
        {
            // Camera permission is restored in finally so an exception here cannot leave it
            // refused for other tests.
            shown = host.Run("click Error", "click ShopButton", "click ScanQr", "frames 1", "show");
        }
        finally
        {
            Application.webCamAllowed = true;
        }
        Assert.Contains("ErrorText: The camera is not allowed", shown);
        Assert.Equal(0, Units(true));
    }
}
