/*
 * Keeps one instance across scenes holding the item counts and high score. It persists them as one
 * dash-joined string passed through Seguridad.Encriptar, with a random user id stored under a
 * separate key. On load, the id inside the string must match the stored id, or the data is
 * replaced. When either key is missing, play starts with 100 brains, 5 of each item and a high
 * score of 0.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    #region Public and private variables

    public static DataManager Instance;

    [HideInInspector]
    public int brains;
    [HideInInspector]
    public int barrels;
    [HideInInspector]
    public int meat;
    [HideInInspector]
    public int tnt;
    [HideInInspector]
    public int highScore;

    private int _userId;

    [HideInInspector]
    public int mainMenuVisit;
    [HideInInspector]
    public int walkerInLastScene;

    #endregion

    #region Main Functions for lifecycle

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        if (PlayerPrefs.HasKey("Unity_hczsv") && PlayerPrefs.HasKey("Unity_hczsu"))
        {
            GetUserId();
            RetreiveData();
        }
        else
        {
            brains = 100;
            barrels = 5;
            meat = 5;
            tnt = 5;
            highScore = 0;
            CreateAndSaveUserId();
            SaveData();
        }
    }
    #endregion

    #region Other Functions

    void CreateAndSaveUserId()
    {
        // Integer Random.Range excludes its upper bound, so the id falls between 1234567 and
        // 7654320.
        _userId = Random.Range(1234567, 7654321);
        PlayerPrefs.SetInt("Unity_hczsu", _userId);
    }

    void GetUserId()
    {
        _userId = PlayerPrefs.GetInt("Unity_hczsu");
    }

    void RetreiveData()
    {
        int id = 0;

        // SaveData writes the fields in the order brains, barrels, meat, tnt, highScore, id, for
        // example 100-5-5-5-0-2345678, so index 5 holds the id.
        string[] dataSplit = Seguridad.DesEncriptar(PlayerPrefs.GetString("Unity_hczsv")).Split(new char[] { '-' });

        try
        {
            // A string with fewer than six parts throws here and ends in the catch. A part that
            // fails to parse gives 0.
            int.TryParse(dataSplit[5], out id);
            if (id == _userId)
            {
                int.TryParse(dataSplit[0], out brains);
                int.TryParse(dataSplit[1], out barrels);
                int.TryParse(dataSplit[2], out meat);
                int.TryParse(dataSplit[3], out tnt);
                int.TryParse(dataSplit[4], out highScore);
            }
            else
            {
                // On an id mismatch a fresh id is issued and saved. The fields are not parsed on
                // this path, so SaveData writes their current values, which are still zero here.
                CreateAndSaveUserId();
                SaveData();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            CreateAndSaveUserId();
            SaveData();
        }
    }

    public void SaveData()
    {
        string dataTOSave = brains.ToString() + "-" + barrels.ToString() + "-" + meat.ToString() + "-" + tnt.ToString() + "-" + highScore.ToString() + "-" + _userId.ToString();
        PlayerPrefs.SetString("Unity_hczsv", Seguridad.Encriptar(dataTOSave));
    }

    #endregion
}
