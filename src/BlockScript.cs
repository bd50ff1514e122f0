/*
 * Links a scene GameObject to the LevelBlock data it represents.
 */
using UnityEngine;

public class BlockScript : MonoBehaviour
{
    public LevelBlock Block;
}
