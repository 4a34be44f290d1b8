/*
 * Drives whole game sessions through Play, Engine and Host and checks the results on screen, in
 * the game singletons and in the encrypted save. Each test starts with Play.Game, which opens a
 * fresh save folder and moves from the menu into the game scene. It then advances simulated time
 * with Engine.Run or Play.Until and acts with world taps and button clicks by name. The waits in
 * the asserts carry game rules: taps on a freshly spawned zombie do nothing, a dead zombie leaves
 * blood and then a brain, and the game-over stats are filled within six seconds.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Read on each use, because a restart replaces the GameManager instance.
    /// </summary>
    static GameManager Game => GameManager.Instance;

    [Fact]
    public void WavesSpawnWalkingZombiesAndOneWalkingOutCostsALife()
    {
        Play.Game();
        // 2.1 seconds is enough for wave 1 to begin and put exactly one zombie on screen.
        Engine.Run(2.1f);
        Assert.Equal("WAVE 1", Play.Text("Wave"));
        EnemyAI zombie = Object.FindObjectsOfType<EnemyAI>().Single();
        float y = zombie.transform.position.y;
        // One second of walking lowers the zombie by 1.3 units, the normal speed, checked to two
        // decimals.
        Engine.Run(1);
        Assert.Equal(y - 1.3f, zombie.transform.position.y, 2);

        // Waits up to 15 seconds for the zombie to walk out; the lost life empties the third heart
        // while the second stays full, and the damage screen plays its animation.
        Play.Until(() => Game.currentLives < 3, 15);
        Assert.Equal(("heart full", "heart empty"), (GameObject.Find("Life 2").GetComponent<Image>().sprite.name, GameObject.Find("Life 3").GetComponent<Image>().sprite.name));
        Assert.Equal("DamageAnim", GameObject.Find("Damage Screen").GetComponent<Animator>().state);

        // The next wave waits until the last zombie of this one is gone.
        Play.Until(() => Game.currentLives == 0 || Game.currentWave == 2, 30);
        // The wave counter has not advanced, so the wait ended on lives or on its 30-second limit,
        // and no zombie is left.
        Assert.Equal(1, Game.currentWave);
        Assert.Empty(Object.FindObjectsOfType<EnemyAI>());
    }

    [Fact]
    public void TapsSmashZombiesPastImmunityAndKillsScoreAndDrop()
    {
        Play.Game();
        // The pool 1 zombie, called boss here, needs three taps.
        EnemyAI boss = Play.Spawn<EnemyAI>(1, 0, 3);
        Engine.Frame();
        // A tap straight after spawning neither scores nor sets the damaged flag.
        Play.TapOn(boss.transform.position);
        Assert.Equal("SCORE 0", Play.Text("Score"));
        Assert.False(boss.GetComponent<Animator>().bools.GetValueOrDefault("damaged"));

        // After 2.4 seconds taps count; with 0.25 seconds between them the boss dies on the third
        // and scores 20.
        Engine.Run(2.4f);
        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.False(Play.Dead(boss));
            Play.TapOn(boss.transform.position);
            Engine.Run(0.25f);
        }
        Assert.True(Play.Dead(boss));
        Assert.Equal("SCORE 20", Play.Text("Score"));

        // With Random seeded so the next Range(0, 10) gives 6, the pool 0 zombie survives its
        // first tap; with the roll of 2 out of 7 the second tap kills it, adding 10 for 30 in all.
        Play.NextRoll(10, 6);
        EnemyAI twoHits = Play.Spawn<EnemyAI>(0, -2, 3);
        Engine.Run(2.4f);
        Play.TapOn(twoHits.transform.position);
        Engine.Run(0.25f);
        Assert.False(Play.Dead(twoHits));
        Play.NextRoll(7, 2);
        Play.TapOn(twoHits.transform.position);
        Assert.Equal("SCORE 30", Play.Text("Score"));

        // Blood appears at the death spot 2.1 seconds later and the brain at the same spot 0.9
        // seconds after that, by which time the zombie object is deactivated.
        Vector3 spot = twoHits.transform.position;
        Engine.Run(2.1f);
        Assert.Contains(Object.FindObjectsOfType<Blood>(), b => b.transform.position.ToString() == spot.ToString());
        Engine.Run(0.9f);
        Assert.Equal(spot.ToString(), Object.FindObjectsOfType<Brain>().Single().transform.position.ToString());
        Assert.False(twoHits.gameObject.activeSelf);
    }

    [Fact]
    public void TappingABrainAddsAndSavesIt()
    {
        Play.Game();
        Brain brain = Play.Spawn<Brain>(10, 1, -2);
        // While paused, a tap on the brain collects nothing, so the total stays at the starting
        // 100.
        Host.Click("Pause");
        Play.TapOn(brain.transform.position);
        Assert.Equal(100, DataManager.Instance.brains);

        Engine.Run(1);
        // After resuming, the tap adds one to the saved total and to this game's count, and the
        // save string begins with the new total.
        Host.Click("Resume");
        Engine.Run(1);
        Play.TapOn(brain.transform.position);
        Assert.Equal((101, 1), (DataManager.Instance.brains, Game.brainsCollected));
        Assert.StartsWith("101-", Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")));
        // Half a second later the collected brain is deactivated.
        Engine.Run(0.5f);
        Assert.False(brain.gameObject.activeSelf);
    }

    /// <summary>
    /// Arms placement with the item button, then taps the world point where the item should go.
    /// </summary>
    static void Place(string button, float x, float y)
    {
        Host.Click(button);
        Play.TapOn(new Vector3(x, y));
    }

    [Fact]
    public void BarrelBlocksMeatSlowsTntKillsAndPlacingOnAnItemIsRefused()
    {
        Play.Game();
        // This zombie starts at y 3, straight above the barrel placed at the origin.
        EnemyAI blocked = Play.Spawn<EnemyAI>(0, 0, 3);
        Place("Place Barrel", 0, 0);
        // Placing spends one of the five barrels; the decrypted save lists brains, barrels, meat
        // and tnt, so the six characters after "100-" read 4-5-5-.
        Assert.Equal(("4", "4-5-5-"), (Play.Text("Barrels"), Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")).Substring(4, 6)));
        // Meat at (0.3, 0.3) overlaps the barrel and is refused, so the count stays 5; the next
        // click on the button leaves nothing waiting to be placed.
        Place("Place Meat", 0.3f, 0.3f);
        Assert.Equal("5", Play.Text("Meat"));
        Host.Click("Place Meat");
        Assert.False(Game.placeItem._waitingForPlace);

        // The eater walks into the meat at (-2, 2), and the target walks toward the TNT spot.
        EnemyAI eater = Play.Spawn<EnemyAI>(0, -2, 4);
        Place("Place Meat", -2, 2);
        EnemyAI target = Play.Spawn<EnemyAI>(0, 2, 4.5f);
        // After 2.4 seconds the blocked zombie has stopped at y 1 and the meat is gone; the eater
        // then walks at 0.52 units a second, 40 percent of the normal 1.3.
        Engine.Run(2.4f);
        Assert.Equal(1, blocked.transform.position.y, 0);
        Assert.Empty(Object.FindObjectsOfType<Meat>());
        float y = eater.transform.position.y;
        Engine.Run(1);
        Assert.Equal(y - 0.52f, eater.transform.position.y, 2);

        // TNT spends one of five and kills the target 2.1 seconds later, by which point the
        // blocked zombie is below y 0.
        Place("Place Tnt", 2, -1.5f);
        Assert.Equal(4, DataManager.Instance.tnt);
        Engine.Run(2.1f);
        Assert.True(Play.Dead(target));
        Assert.True(blocked.transform.position.y < 0);
    }

    [Fact]
    public void PauseByButtonBackKeyAndLostFocus()
    {
        Play.Game();
        // While an item waits for placement, Pause does nothing; clicking the item button again
        // cancels placement.
        Host.Click("Place Barrel");
        Host.Click("Pause");
        Assert.False(Game.isPaused);
        Host.Click("Place Barrel");

        // Pausing stops time, shows the pause panel and leaves no Place button interactable;
        // Escape resumes and removes the panel.
        Host.Click("Pause");
        Assert.Equal((true, 0f), (Game.isPaused, Time.timeScale));
        Assert.NotNull(GameObject.Find("Pause Panel"));
        Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.name.StartsWith("Place") && b.interactable);
        Engine.Run(1);
        Host.Key(KeyCode.Escape);
        Engine.Run(1);
        Assert.Equal((false, 1f), (Game.isPaused, Time.timeScale));
        Assert.Null(GameObject.Find("Pause Panel"));

        // Losing focus pauses at once, without a click.
        Host.Focus(false);
        Assert.True(Game.isPaused);
        Assert.Equal("0:0:1", GameObject.Find("Pause Panel").GetComponent<Animator>().state);
        Engine.Run(1);
        Host.Click("Resume");
        Engine.Run(1);
        Assert.False(Game.isPaused);
    }

    /// <summary>
    /// Waits up to 60 seconds for three zombies to walk out and end the game.
    /// </summary>
    static void WalkOutThreeZombies() => Play.Until(() => Game.isDead, 60);

    [Fact]
    public void GameOverCountsTheStatsAndSavesANewHighScore()
    {
        Play.Game();
        EnemyAI zombie = Play.Spawn<EnemyAI>(0, 0, 3);
        Engine.Run(2.4f);
        // Two taps after the spawn delay kill a normal zombie for 10 points.
        Play.TapOn(zombie.transform.position);
        Play.TapOn(zombie.transform.position);
        WalkOutThreeZombies();
        // Game over stops time; six more seconds let the stats panel fill in.
        Assert.Equal(0f, Time.timeScale);
        Engine.Run(6);
        Assert.Equal(("10", "10", "0"), (Play.Text("Score Stat"), Play.Text("High Score Stat"), Play.Text("Brains Stat")));
        // A new high score sets that stat's green channel to 192/255.
        Assert.Equal(192 / 255f, GameObject.Find("High Score Stat").GetComponent<Text>().color.g, 3);
        Assert.Equal(10, DataManager.Instance.highScore);
        // The save ends with the new high score and then the user id kept under its own key.
        Assert.EndsWith("-10-" + PlayerPrefs.GetInt("Unity_hczsu"), Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")));
        Assert.NotNull(GameObject.Find("Share"));
    }

    [Fact]
    public void ReviveCostsTenBrainsOrShowsWhyNot()
    {
        Play.Game();
        WalkOutThreeZombies();
        Engine.Run(6);
        // With 9 brains, one short of the price of 10, Revive only shows a message.
        DataManager.Instance.brains = 9;
        Host.Click("Revive");
        Assert.Equal("You need at least 10 Brains to get an extra live", Play.Text("Message"));
        Host.Click("Ok");

        // With 30, reviving costs 10, leaving 20, restores three lives, clears the dead flag and
        // restarts time.
        DataManager.Instance.brains = 30;
        Host.Click("Revive");
        Engine.Run(1.1f);
        Assert.Equal((20, 3, false, 1f), (DataManager.Instance.brains, Game.currentLives, Game.isDead, Time.timeScale));
        Assert.Null(GameObject.Find("Game Over Panel"));
    }

    [Fact]
    public void RestartAsksFromPauseAndMenuReturnsToScene0()
    {
        Play.Game();
        GameManager first = Game;
        Host.Click("Pause");
        Engine.Run(1);
        // Restart asks first; No keeps the same GameManager, Yes reloads the scene with a new one
        // at wave 0.
        Host.Click("Restart");
        Host.Click("No");
        Engine.Run(2);
        Assert.Same(first, Game);
        Host.Click("Restart");
        Host.Click("Yes");
        Engine.Run(2);
        Assert.NotSame(first, Game);
        Assert.Equal("WAVE 0", Play.Text("Wave"));

        WalkOutThreeZombies();
        Engine.Run(6);
        // Menu loads the menu scene; mainMenuVisit is 2, counting the first menu visit and this
        // return.
        Host.Click("Menu");
        Engine.Run(2);
        Assert.NotNull(GameObject.Find("Menu Manager"));
        Assert.Equal(2, DataManager.Instance.mainMenuVisit);
    }

    [Fact]
    public void ShareWritesTheScreenshotAndSendsTheIntent()
    {
        var log = Play.Log();
        string dir = Play.Game();
        WalkOutThreeZombies();
        Engine.Run(6);
        // During the share Revive is hidden and Game Title shown; both flip back once the intent
        // is sent.
        Host.Click("Share");
        Assert.Null(GameObject.Find("Revive"));
        Assert.NotNull(GameObject.Find("Game Title"));
        // The screenshot is written as lastScore.png in the save folder and sent as a PNG stream
        // through an Android send intent that shows in the console log.
        Play.Until(() => log.ToString().Contains("startActivity"), 1);
        Assert.True(File.Exists(Path.Combine(dir, "lastScore.png")));
        Assert.Contains("startActivity: android.content.Intent setAction(android.intent.action.SEND)", log.ToString());
        Assert.Contains("putExtra(android.intent.extra.STREAM, android.net.Uri(file://" + Path.Combine(dir, "lastScore.png") + "))", log.ToString());
        Assert.Contains("setType(image/png)", log.ToString());
        Assert.NotNull(GameObject.Find("Revive"));
        Assert.Null(GameObject.Find("Game Title"));

        // A second share waits for its own capture, not the file the first one left.
        string image = Path.Combine(dir, "lastScore.png");
        Engine.Run(1);
        // Backdating the old file and clearing the log let the asserts tell that the second share
        // wrote a new capture before its intent.
        File.SetLastWriteTimeUtc(image, new System.DateTime(2000, 1, 1));
        log.GetStringBuilder().Clear();
        Host.Click("Share");
        Play.Until(() => log.ToString().Contains("startActivity"), 1);
        Assert.Contains("startActivity", log.ToString());
        Assert.True(File.GetLastWriteTimeUtc(image).Year > 2000);
    }
}
