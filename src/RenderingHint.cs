/*
 * Shifts a renderer's material render queue by renderingOrder relative to its shader's default
 * queue.
 */
using UnityEngine;

public class RenderingHint : MonoBehaviour
{
    public int renderingOrder;

    public bool Recursive = true;

    // Use this for initialization
    void Start()
    {
        InitRendering(gameObject);
        if (Recursive)
        {
            // Covers direct children only; grandchildren are not visited.
            for (int i = 0; i < transform.childCount; ++i)
            {
                InitRendering(transform.GetChild(i).gameObject);
            }
        }
    }

    void InitRendering(GameObject gameObject)
    {
        Renderer renderer = gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            // renderer.material gives this renderer its own material instance, so the change does
            // not reach other objects sharing the asset.
            Material mat = renderer.material;
            if (mat != null)
            {
                InitRendering(mat);
            }
        }
    }
    void InitRendering(Material mat)
    {
        // A shader with queue 3000 and renderingOrder 2 gives 3002; this runs only in Start, so
        // later changes to renderingOrder are ignored.
        mat.renderQueue = mat.shader.renderQueue + renderingOrder;
    }
}
