/*
 * Exercises the main menu scene: panel changes, the quit prompt, the item and brain shops, reward
 * ads, help slides, rating, sound toggles and the move into the game. Each test starts with
 * Play.Start on a fresh save folder, clicks buttons by name, reads texts and the popup Message,
 * and checks DataManager, the save, analytics events and the console log. Store.paid and
 * Monetization.result decide the outcome of the next purchase or ad.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.Monetization;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PanelsChangeAndBackKeyGoesBackOrAsksToQuit()
    {
        // Each panel change needs about two seconds, hence Play.Panel's run after the click.
        Play.Start();
        Play.Panel("Shop");
        Assert.Null(GameObject.Find("Main Panel"));
        Play.Panel("Brain Shop");
        // Escape from a sub panel returns to its parent: Brain Shop to Shop, then Shop to Main.
        Host.Key(KeyCode.Escape);
        Engine.Run(2);
        Assert.NotNull(GameObject.Find("Shop Panel"));
        Host.Key(KeyCode.Escape);
        // Back during the change is ignored.
        Host.Key(KeyCode.Escape);
        Engine.Run(2);
        Assert.NotNull(GameObject.Find("Main Panel"));

        // Escape on the main panel asks to quit; No closes the popup without quitting, Yes quits.
        Host.Key(KeyCode.Escape);
        Assert.Equal("Are you sure you want to quit the game?", Play.Text("Message"));
        Host.Click("No");
        Assert.False(Application.quit);
        Assert.Null(GameObject.Find("Popup"));
        Host.Key(KeyCode.Escape);
        Host.Click("Yes");
        Assert.True(Application.quit);
    }

    [Fact]
    public void ItemShopSellsForBrainsAndRefusesWithTooFew()
    {
        Play.Start();
        Play.Panel("Shop");
        // Buying one of each item spends 45 of the starting 100 brains and raises each count from
        // 5 to 6, and the save shows it at once.
        Host.Click("Buy Barrel");
        Host.Click("Buy Meat");
        Host.Click("Buy Tnt");
        Assert.Equal(("55", "6", "6", "6"), (Play.Text("Brains"), Play.Text("Barrels"), Play.Text("Meat"), Play.Text("Tnt")));
        Assert.StartsWith("55-6-6-6-0-", Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")));

        // TNT costs 20, so 19 brains are refused with a message and nothing changes.
        DataManager.Instance.brains = 19;
        Host.Click("Buy Tnt");
        Assert.Equal("You need at least 20 Brains to buy this item.", Play.Text("Message"));
        Assert.Equal((19, 6), (DataManager.Instance.brains, DataManager.Instance.tnt));
    }

    [Fact]
    public void BrainShopPurchaseFailsUnpaidAndAddsBrainsWhenPaid()
    {
        Play.Start();
        Play.Panel("Shop");
        Play.Panel("Brain Shop");
        // With Store.paid false the purchase fails and brains stay at 100; once paid, 500 brains
        // are added, a +500 popup shows and an IAP event records the price and product id.
        Host.Click("Buy 100 Brains");
        Assert.Equal("The purchase of brains has failed.", Play.Text("Message"));
        Assert.Equal(100, DataManager.Instance.brains);
        Host.Click("Ok");

        Store.paid = true;
        Host.Click("Buy 500 Brains");
        Assert.Equal(600, DataManager.Instance.brains);
        Assert.Equal("+500", GameObject.Find("Brains Granted").transform.Find("Text").GetComponent<Text>().text);
        Assert.Contains("IAPTransaction(Brain shop, 1.99, get500brains, Consumable)", AnalyticsEvent.events);
    }

    [Fact]
    public void FinishedAdsGiveBrainsAndOthersShowWhy()
    {
        Play.Start();
        // A finished ad adds 25 brains, 100 to 125, and records an AdComplete event.
        Host.Click("Main Menu Ad");
        Assert.Equal(125, DataManager.Instance.brains);
        Assert.Contains("AdComplete(True, Unity, mainMenuReward)", AnalyticsEvent.events);

        Play.Panel("Shop");
        // Skipped and failed ads each show their own message and add nothing.
        Monetization.result = ShowResult.Skipped;
        Host.Click("Shop Ad");
        Assert.Equal("You skipped the reward video.", Play.Text("Message"));
        Host.Click("Ok");
        Play.Panel("Brain Shop");
        Monetization.result = ShowResult.Failed;
        Host.Click("Brain Shop Ad");
        Assert.Equal("The reward video could not be loaded.", Play.Text("Message"));
        Assert.Equal(125, DataManager.Instance.brains);

        // Starting the host again on the same folder with Monetization unsupported shows a warning
        // on the next frame, and the ad button then reports that no ad is ready.
        Host.Start(Play.Start(), 1);
        Monetization.isSupported = false;
        Engine.Frame();
        Assert.StartsWith("it seems that Unity Monetization is not supported", Play.Text("Message"));
        Host.Click("Ok");
        Host.Click("Main Menu Ad");
        Assert.StartsWith("The reward ad is not ready yet.", Play.Text("Message"));
    }

    [Fact]
    public void HelpSlidesWrapBothWays()
    {
        Play.Start();
        Play.Panel("Help");
        // Previous from the first slide wraps to the last, and two Nexts from there reach the
        // second; only one Slide Text exists throughout.
        Host.Click("Previous Slide");
        Assert.Equal("Barrels block, meat slows, TNT explodes.", Play.Text("Slide Text"));
        Host.Click("Next Slide");
        Host.Click("Next Slide");
        Assert.Equal("Pick up the brains they drop.", Play.Text("Slide Text"));
        Assert.Single(Object.FindObjectsOfType<Text>(), t => t.name == "Slide Text");
    }

    [Fact]
    public void RateOpensTheMarketLinkOnlyOnYes()
    {
        var log = Play.Log();
        Play.Start();
        Play.Panel("Help");
        // Rate asks first; only Yes opens the store page, seen as an OpenURL line in the log.
        Host.Click("Rate");
        Host.Click("No");
        Assert.DoesNotContain("OpenURL", log.ToString());
        Host.Click("Rate");
        Host.Click("Yes");
        Assert.Contains("Application.OpenURL: market://details?id=com.example.horrorcity", log.ToString());
    }

    /// <summary>
    /// Reads the mixer music volume through the private _musicMixer field by reflection, along with
    /// the music icon and the saved volume, so one assert checks that all three agree.
    /// </summary>
    static (float mixer, string icon, float saved) Music()
    {
        AudioManager audio = GameObject.Find("Audio Manager").GetComponent<AudioManager>();
        AudioMixerGroup group = (AudioMixerGroup)typeof(AudioManager).GetField("_musicMixer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);
        group.audioMixer.GetFloat("MusicVol", out float mixer);
        return (mixer, audio._musicImage.sprite.name, PlayerPrefs.GetFloat("Unity_gmv"));
    }

    [Fact]
    public void SoundTogglesAgreeAndSurviveARestart()
    {
        string dir = Play.Start();
        // On a fresh save music is at 0 with the on icon; the toggle sets -80 in both the mixer
        // and the save.
        Assert.Equal((0f, "music on", 0f), Music());
        Host.Click("Music");
        Host.Click("Fx");
        Assert.Equal((-80f, "music off", -80f), Music());

        // Starting again on the same folder restores the muted music and the off Fx icon from the
        // save.
        Play.Start(dir);
        Assert.Equal((-80f, "music off", -80f), Music());
        Assert.Equal("fx off", GameObject.Find("Fx").GetComponent<Image>().sprite.name);
        Host.Click("Music");
        Assert.Equal((0f, "music on", 0f), Music());
    }

    [Fact]
    public void NewGameFadesOutLoadsTheGameAndFadesInWithTheSameWalker()
    {
        Play.Start();
        DataManager data = DataManager.Instance;
        // Play triggers the fade overlay in and shows exactly one Walker animator, whose name is
        // kept for comparison after the load.
        Host.Click("Play");
        // The overlay comes in over the menu and goes out over the game, with one walker.
        Assert.Contains("in", GameObject.Find("Fade Screen").GetComponent<Animator>().triggers);
        string walker = Object.FindObjectsOfType<Animator>().Single(a => a.name.StartsWith("Walker")).name;

        // Two seconds later the game scene has replaced the menu, the same DataManager survives
        // the load, and the overlay and the same Walker both get their out trigger.
        Engine.Run(2);
        Assert.Null(GameObject.Find("Menu Manager"));
        Assert.NotNull(GameObject.Find("Game Manager"));
        Assert.Same(data, DataManager.Instance);
        Assert.Contains("out", GameObject.Find("Fade Screen").GetComponent<Animator>().triggers);
        Animator shown = Object.FindObjectsOfType<Animator>().Single(a => a.name.StartsWith("Walker"));
        Assert.Equal((walker, true), (shown.name, shown.triggers.Contains("out")));
    }
}
