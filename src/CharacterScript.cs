using UnityEngine;
using System.Collections.Generic;

public class CharacterScript : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }
    public GameObject AlternateBoulderPrefab;

    /// <summary>
    /// marked as true if the color was setted at least once
    /// </summary>
    bool _materialCloned = false;
    /// <summary>
    /// store base material color
    /// </summary>
    Dictionary<Material, Color> _materialsBaseColor = new Dictionary<Material, Color>();

    Color _color = Color.white;

    /// <summary>
    /// character color
    /// </summary>
    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            // Materials are cloned on the first Color or Boost write, so shared assets are never
            // changed and other objects using them stay the same.
            if (!_materialCloned)
            {
                // A fresh map each time means a source material shared by several renderers is
                // cloned once and the clone shared.
                CloneMaterials(new Dictionary<Material, Material>());
                _materialCloned = true;
            }            
            _color = value;
            foreach (var pair in _materialsBaseColor)
            {
                // The colour tints the base colour channel by channel; white keeps the original
                // colour and (0.5, 1, 1, 1) halves only red.
                pair.Key.color = new Color(
                    pair.Value.r * _color.r,
                    pair.Value.g * _color.g,
                    pair.Value.b * _color.b,
                    pair.Value.a * _color.a);
            }
        }
    }

    float _boost = 1.5f;

    /// <summary>
    /// character haze boost
    /// </summary>
    public float Boost
    {
        get
        {
            return _boost;
        }
        set
        {
            if (!_materialCloned)
            {
                CloneMaterials(new Dictionary<Material, Material>());
                _materialCloned = true;
            }
            _boost = value;
            foreach (var pair in _materialsBaseColor)
            {
                pair.Key.SetFloat("_Boost", _boost);
            }
        }
    }

    /// <summary>
    /// Clone materials in the character mesh renderers
    /// </summary>
    private void CloneMaterials(Dictionary<Material, Material> replacements)
    {
        // Inactive children are included so parts shown later get the cloned materials too.
        var renderers = GetComponentsInChildren<MeshRenderer>(true);
        
        foreach (var rend in renderers)
        {
            var mat = rend.sharedMaterial;
            Material clone;
            if (!replacements.TryGetValue(mat, out clone))
            {
                clone = Instantiate(mat);
                replacements[mat] = clone;
                // The base colour is saved at cloning time so later tints multiply the original,
                // not the previous tint.
                _materialsBaseColor[clone] = clone.color;
            }
            rend.sharedMaterial = clone;
        }       

    }

    /// <summary>
    /// Character's voice pitch value
    /// </summary>
    public float VoicePitch = 1f;
}
