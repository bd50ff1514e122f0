/*
 * Base for components told when a pooled object is handed out and returned.
 */
using UnityEngine;

public abstract class PoolableMonoBehaviour : MonoBehaviour
{
    public abstract void BeginService();
    public abstract void EndService();
}
