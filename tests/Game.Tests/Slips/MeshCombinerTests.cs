/*
 * Merges the children of a root that is turned 90 degrees about Y and scaled by 2, then checks
 * that the merged mesh's first vertex, taken to world space through the merged object's own
 * transform, still sits at the block's world position.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class MeshCombinerTests
    {
        // Under a turned and scaled root the merged mesh stays where its parts were.
        [Fact]
        public void MergedMeshKeepsItsWorldPlace()
        {
            SlipScene.Begin();
            GameObject root = new GameObject("Track");
            root.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            root.transform.localScale = new Vector3(2f, 2f, 2f);
            GameObject block = new GameObject("Block", typeof(MeshFilter), typeof(MeshRenderer));
            block.transform.SetParent(root.transform, false);
            // Set after parenting, so the block's local position becomes (2, 0, 0): (0, 0, -4)
            // turned back 90 degrees is (4, 0, 0), halved by the scale.
            block.transform.position = new Vector3(0f, 0f, -4f);
            block.GetComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero } };
            block.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

            MeshCombiner.CombineAllChildren(root, new HashSet<Material>());

            Transform merged = root.transform.GetChild(0);
            Vector3 vertex = merged.localToWorldMatrix.MultiplyPoint3x4(merged.GetComponent<MeshFilter>().mesh.vertices[0]);
            // Unity's Vector3 equality is approximate, which absorbs rounding from the rotation.
            Assert.True(vertex == new Vector3(0f, 0f, -4f), vertex.ToString());
        }
    }
}
