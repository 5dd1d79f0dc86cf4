/*
 * In Awake, copies the inspector values SortingLayerName and SortingOrder onto this object's
 * MeshRenderer.
 */
using UnityEngine;

public class SortingLayerMeshRender : MonoBehaviour
{
    public int SortingOrder;

    public string SortingLayerName = "Default";

    void Awake()
    {
        // Add sorting layer for bacground sprite
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
        gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
    }
}
