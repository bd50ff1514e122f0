/*
 * Gives a GameObject, and every descendant with a MeshFilter, a child named "Outline_" plus its
 * name. That child's mesh is the original pushed outward along averaged vertex normals, with its
 * triangle winding reversed, and it is drawn with Material. The work runs from Start or from an
 * earlier Init call. Because objects that already have an outline child are skipped, calling both
 * does not duplicate outlines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OutlineMesh : MonoBehaviour
{
    public Material Material;

    bool _initialized;

    public float Thickness = 0.1f;
      
	// Use this for initialization
	void Start ()
	{
	    CreateOutline(gameObject);
	    _initialized = true;

    }

    public void Init()
    {
        if (_initialized)
            return;
        CreateOutline(gameObject);
        _initialized = true;
    }

    private void CreateOutline(GameObject go)
    {
        if (go == null)
            return;
        // Skips objects that are themselves outlines, so a rerun never outlines an outline.
        if (go.name.StartsWith("Outline"))
            return;

        string outlineName = "Outline_" + go.name;
        // An existing outline child means this object was already processed, so its whole subtree
        // is skipped.
        if (go.transform.FindChild(outlineName) != null)
            return;

        // Children are handled before the outline child is added, so the new child is not visited.
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform child = go.transform.GetChild(i);
            CreateOutline(child.gameObject);
        }

        var mf = go.GetComponent<MeshFilter>();
        if (mf != null)
        {
            var outline = new GameObject();
            outline.name = outlineName;
            outline.transform.SetParent(go.transform, false);

            var mr = outline.AddComponent<MeshRenderer>();
            var mff = outline.AddComponent<MeshFilter>();

            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;

            // Passes the world scale so the offset can be divided per axis in GenerateOutlineMesh.
            mff.mesh = GenerateOutlineMesh(mf.mesh, go.transform.lossyScale);
            mr.sharedMaterial = Material;
            // Copies the parent's layer so the outline renders wherever the original does.
            outline.layer = outline.transform.parent.gameObject.layer;
        }
    }

    /// <summary>
    /// This method generate an outline by cloning the triangles of the original
    /// mesh and placing a vertex a fixed distance away
    /// </summary>
    private Mesh GenerateOutlineMesh(Mesh ms, Vector3 scale)
    {
        Mesh mesh = new Mesh();
        // Dividing by the absolute world scale keeps the offset near Thickness in world units.
        // With scale 2 and Thickness 0.1, the local offset is 0.05, which becomes 0.1 once scaled.
        var scaleInv = new Vector3(1f / Math.Abs(scale.x), 1f / Math.Abs(scale.y), 1f / Math.Abs(scale.z));
        // Only submesh 0 is outlined.
        var tris = ms.GetTriangles(0);
        var srcVertices = ms.vertices;
        var srcNormals = ms.normals;
        var mapping = new int[srcVertices.Length];

        var inverted = new List<VertIndex>();
        var posToIndex = new Dictionary<Vector3, VertIndex>();
        int mappingIdx = 0;

        // Iterate on all vertices, generate a new index list
        // figure out new position of vertices for outline
        // and also figure out vertices direction
        for (int i = 0; i < srcVertices.Length; i++)
        {
            VertIndex newV;
            // Vertices that share a position merge into one, so split vertices at hard edges move
            // together and the outline does not crack at seams.
            if (!posToIndex.TryGetValue(srcVertices[i], out newV))
            {
                newV = new VertIndex();
                newV.newIdx = mappingIdx++;
                newV.pos = srcVertices[i];
                inverted.Add(newV);
                posToIndex[newV.pos] = newV;
            }
            // add unique normal to the normals hashset
            newV.normals.Add(srcNormals[i]);
            mapping[i] = newV.newIdx;
        }

        List<Vector3> verts = new List<Vector3>();
        for (int i = 0; i < inverted.Count; i++)
        {
            // Example: a cube corner with normals (1,0,0), (0,1,0) and (0,0,1) averages to about
            // (0.577, 0.577, 0.577).
            var normal = inverted[i].ComputeNormal();
            normal.x *= scaleInv.x;
            normal.y *= scaleInv.y;
            normal.z *= scaleInv.z;
            verts.Add(inverted[i].pos + (normal * Thickness));
        }

        var triangles = new int[tris.Length];
        for (int i = 0; i < tris.Length; i += 3)
        {
            triangles[i] = mapping[tris[i + 0]];
            // Swapping the second and third indices reverses each triangle's winding, so its front
            // faces point the opposite way from the original.
            triangles[i + 1] = mapping[tris[i + 2]];
            triangles[i + 2] = mapping[tris[i + 1]];
        }

        mesh.SetVertices(verts);
        mesh.SetTriangles(triangles, 0);
        return mesh;
    }

    /// <summary>
    /// wrapper class for normals
    /// </summary>
    class VertIndex
    {
        public int newIdx;
        public Vector3 pos;
        public HashSet<Vector3> normals = new HashSet<Vector3>();

        internal Vector3 ComputeNormal()
        {
            var sum = Vector3.zero;
            foreach (var norm in normals)
                sum += norm;
            // If the normals cancel out, normalized gives zero and that vertex stays in place.
            return sum.normalized;
        }
    }
}
