/*
 * Checks DataManager's save handling without a scene: the starting inventory, encryption on disk
 * and the discarding of altered or foreign saves. Each test resets the engine on a temp folder and
 * adds DataManager components by hand.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    /// <summary>
    /// Clears the static instance first so that the new component becomes the active DataManager
    /// and reads the save again.
    /// </summary>
    static DataManager NewDataManager()
    {
        DataManager.Instance = null;
        return new GameObject("DataManager").AddComponent<DataManager>();
    }

    static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Engine.Reset(dir, 1);
        return dir;
    }

    [Fact]
    public void FirstRunGivesStartingInventoryAndSavesAreKeptEncrypted()
    {
        string dir = Fresh();
        DataManager data = NewDataManager();
        Assert.Equal((100, 5, 5, 5, 0), (data.brains, data.barrels, data.meat, data.tnt, data.highScore));

        data.brains = 42;
        data.tnt = 7;
        data.highScore = 130;
        data.SaveData();
        // The saved values never appear as plain text in the PlayerPrefs file.
        Assert.DoesNotContain("42-5-5-7-130", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));

        // A second run of the game reads the file again.
        Engine.Reset(dir, 2);
        DataManager again = NewDataManager();
        Assert.Equal((42, 5, 5, 7, 130), (again.brains, again.barrels, again.meat, again.tnt, again.highScore));
    }

    [Fact]
    public void TamperedOrForeignSaveIsDiscardedAndRewritten()
    {
        Fresh();
        NewDataManager();
        string save = PlayerPrefs.GetString("Unity_hczsv");

        // Changing one character of the encrypted save makes it invalid, so all values fall to
        // zero and a zeroed save is written with the current user id.
        PlayerPrefs.SetString("Unity_hczsv", "x" + save.Substring(1));
        DataManager tampered = NewDataManager();
        Assert.Equal(0, tampered.brains);
        Assert.Equal("0-0-0-0-0-" + PlayerPrefs.GetInt("Unity_hczsu"), Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")));

        // A valid save of another install: right key, other user id.
        PlayerPrefs.SetString("Unity_hczsv", Seguridad.Encriptar("500-9-9-9-0-1"));
        int oldId = PlayerPrefs.GetInt("Unity_hczsu");
        // A well-formed save carrying user id 1 is rejected as well: a new user id is stored and
        // the zeroed save is written with it.
        DataManager foreign = NewDataManager();
        Assert.Equal(0, foreign.brains);
        Assert.NotEqual(oldId, PlayerPrefs.GetInt("Unity_hczsu"));
        Assert.Equal("0-0-0-0-0-" + PlayerPrefs.GetInt("Unity_hczsu"), Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")));
    }
}
