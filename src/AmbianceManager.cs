/*
 * Serializable settings for a background theme: prefab templates for level pieces, torches and the
 * entrance, plus alternative ambiences giving ambient, light and background colors and light
 * intensity.
 */
using UnityEngine;

[System.Serializable]
public class BGAmbiance
{
    public Color AmbientColor;
    public Color LightColor;
    public float LightIntensity;
    public Color BGColor;
    public float CharacterBoost = 1.5f;
}

[System.Serializable]
public class BGTemplate
{
    public GameObject[] BlockTemplates;
    public GameObject[] PillarsTemplate;
    public GameObject[] PeaksTemplate;
    public GameObject StairsTemplate;
    public GameObject SpikeTemplate;
    public GameObject SlowTemplate;
    public GameObject TurnBlockTemplate;
    public GameObject[] Torches;
    public GameObject Entrance;
    public BGAmbiance[] Ambiences;
}
