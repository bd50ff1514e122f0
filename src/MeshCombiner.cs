using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Combines the meshes of all children of a game object, grouped by
/// material, and removes the children.
///
/// Multiple materials supported.
/// </summary>
/// 
public class MeshCombiner
{
    public static void CombineAllChildren(GameObject rootObject, HashSet<Material> materials)
    {
        if (rootObject == null)
        {
            return;
        }

        Dictionary<Material, List<CombineInstance>> instances = new Dictionary<Material, List<CombineInstance>>();
        // Collect all the game objects that are combined
        CollectInstances(rootObject.transform, instances, rootObject.transform.worldToLocalMatrix);

        // destroy the children meshes
        CleanupChildren(rootObject.transform, true);

        List<GameObject> newChildren = new List<GameObject>();

        // iterate over dictionary items and construct mega meshes
        foreach (KeyValuePair<Material, List<CombineInstance>> entry in instances)
        {
            Material sharedMaterial = entry.Key;

            if (entry.Value.Count > 0)
            {
                List<CombineInstance> combineInstances = entry.Value;

                Mesh megaMesh = new Mesh();
                // Merges everything into a single submesh and uses each instance's transform.
                megaMesh.CombineMeshes(combineInstances.ToArray(), true, true);
                megaMesh.Optimize();

                // add to the new children
                GameObject megaMeshRenderer = new GameObject();
                newChildren.Add(megaMeshRenderer);

                MeshFilter meshFilter = megaMeshRenderer.AddComponent<MeshFilter>();
                meshFilter.mesh = megaMesh;

                MeshRenderer meshRenderer = megaMeshRenderer.AddComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = sharedMaterial;
            }

            // Every material found is reported to the caller, even one whose list stayed empty
            // because of NoBatch.
            materials.Add(sharedMaterial);
        }

        // cleanup again to destroy any mesh
        CleanupChildren(rootObject.transform, true);

        foreach (GameObject child in newChildren)
        {
            child.transform.SetParent(rootObject.transform, false);
            // Zero local position works only because vertices are already in root space.
            child.transform.localPosition = Vector3.zero;
        }
    }

    static void CollectInstances(Transform root, Dictionary<Material, List<CombineInstance>> instances, Matrix4x4 rootWorldToLocal)
    {
        GameObject rootObject = root.gameObject;

        MeshFilter meshFilter = rootObject.GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            Renderer renderer = meshFilter.GetComponent<Renderer>();

            Material[] materials = renderer.sharedMaterials;
            Matrix4x4 localToWorld = rootWorldToLocal * root.localToWorldMatrix;

            for (int i = 0; i < materials.Length; ++i)
            {
                Material material = materials[i];

                if (material != null)
                {
                    List<CombineInstance> combineInstances;
                    if (!instances.TryGetValue(material, out combineInstances))
                    {
                        combineInstances = new List<CombineInstance>();
                        // The list is created before the NoBatch check, which can leave a material
                        // with an empty list.
                        instances[material] = combineInstances;
                    }

                    // HACK: don't put the object in the combined list if the first material is
                    // named 'NoBatch'.
                    if (i == 0 && material.name.EndsWith("NoBatch"))
                    {
                        // A NoBatch first material skips the whole renderer, including its other
                        // submeshes.
                        break;
                    }

                    CombineInstance combine;
                    combine = new CombineInstance();
                    // Reading MeshFilter.mesh makes an instance copy of a shared mesh.
                    combine.mesh = meshFilter.mesh;
                    combine.subMeshIndex = i;
                    combine.transform = localToWorld;
                    combineInstances.Add(combine);
                }
            }
        }

        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            CollectInstances(child, instances, rootWorldToLocal);
        }
    }

    static void CleanupChildren(Transform root, bool isRoot = true)
    {
        // Goes backwards because children can be detached and destroyed inside the loop.
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            Transform child = root.GetChild(i);
            CleanupChildren(child, false);
        }

        GameObject rootObject = root.gameObject;

        BoxCollider boxCollider = rootObject.GetComponent<BoxCollider>();

        if (!isRoot)
        {
            MeshFilter meshFilter = rootObject.GetComponent<MeshFilter>();

            // HACK: don't destory the children if the first material is named
            // 'NoBatch'.
            bool noBatchMaterial = false;
            Renderer meshRenderer = null;
            if (meshFilter != null)
            {
                meshRenderer = meshFilter.GetComponent<Renderer>();
                if (meshRenderer != null && meshRenderer.sharedMaterial != null && meshRenderer.sharedMaterial.name.EndsWith("NoBatch"))
                {
                    noBatchMaterial = true;
                }
            }

            if ( !noBatchMaterial)
            {
                // Nodes that still have children or a BoxCollider stay; only their mesh components
                // are removed.
                if (root.childCount > 0 || boxCollider != null)
                {
                    // if this child had chidren, we want to preserve this node due
                    // to attachment points. in this case only destroy the mesh components.
                    if (meshFilter != null)
                    {
                        GameObject.Destroy(meshFilter);
                    }
                    if (meshRenderer != null)
                    {
                        GameObject.Destroy(meshRenderer);
                    }
                }
                else
                {
                    // destroy this node.
                    rootObject.transform.SetParent(null, false);
                    GameObject.Destroy(rootObject);
                }
            }
        }
    }
}
