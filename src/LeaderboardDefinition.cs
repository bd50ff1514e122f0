/*
 * Serializable record pairing a leaderboard Id with its Android and Apple identifiers.
 */
using UnityEngine;

[System.Serializable]
public class LeaderboardDefinition
{
    [SerializeField]
    public string Id;
    [SerializeField]
    public string AndroidId;
    [SerializeField]
    public string AppleId;
}
