/*
 * Holds the list of achievement definitions as a scene singleton. Awake publishes the instance and
 * guarantees a non-null list. The public LoadAchievementsDefinition stores an optional callback
 * and starts a coroutine on CallbackInvoker that loads the "Achievements" text asset, deserializes
 * it and then calls the callback once with null. GetAchievementByID searches whatever list is
 * current.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AchievementsManager : MonoBehaviour
{
    static private AchievementsManager _instance;

    public List<Achievement> Achievements;

    CallbackInvoker.EventCallback _loadingComplete;
    #region public access

    static public AchievementsManager Instance { get { return _instance; } }

    #endregion //public access
    #region UNITY_LIFECYCLE

    private void Awake()
    {
        _instance = this;
        if (Achievements == null)
        {
            Achievements = new List<Achievement>();
        }
    }

    #endregion //UNITY_LIFECYCLE


    #region DATA_MANAGEMENT

    /// <summary>
    /// The callback fires even when the asset is missing, so a caller waiting on loading is always
    /// answered.
    /// </summary>
    IEnumerator LoadAchievementsAsync()
    {
        ResourceRequest request = Resources.LoadAsync<TextAsset>("Achievements");

        yield return request;

        if (request == null || request.asset == null)
        {
            Debug.LogWarning("Achievements file not found");
        }
        else
        {
            LoadAchievementsDefinition((request.asset as TextAsset).text);
        }

        if (_loadingComplete != null)
        {
            Debug.Log("calling load complete for achievement manager");
            _loadingComplete(null);
            // Clearing the field means a stored callback is called at most once.
            _loadingComplete = null;
        }
        else
        {
            Debug.Log("callback is null on achievement manager");
        }

    }

    /// <summary>
    /// Only one pending callback is kept: a second call before the first load ends replaces it, and
    /// the replaced one is never called.
    /// </summary>
    public void LoadAchievementsDefinition(CallbackInvoker.EventCallback loadingCallback = null)
    {
        _loadingComplete = loadingCallback;
        CallbackInvoker.Instance.StartCoroutine(LoadAchievementsAsync());
    }

    void LoadAchievementsDefinition(string achievementsData)
    {
        if (!string.IsNullOrEmpty(achievementsData))
        {
            var serializer = HypercubeUtils.GetSerializer();
            StringReader reader = new StringReader(achievementsData);
            // The as cast gives null if the result is not a List<Achievement>, and JSON "null"
            // also gives null; both become an empty list below.
            Achievements = serializer.Deserialize(reader, typeof(List<Achievement>)) as List<Achievement>;
        }
        else
        {
            Debug.LogWarning("Achievements definition not found");
        }

        if (Achievements == null)
            Achievements = new List<Achievement>();
    }

    /// <summary>
    /// Returns the first definition with this id, or null for an empty list or no match.
    /// </summary>
    public Achievement GetAchievementByID(string id)
    {
        if (Achievements == null || Achievements.Count == 0)
        {
            return null;
        }

        Achievement result = null;

        foreach (Achievement a in Achievements)
        {
            if (a.Id == id)
            {
                result = a;
                break;
            }
        }
        return result;
    }

    #endregion // DATA_MANAGEMENT
}
