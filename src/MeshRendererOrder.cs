using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class MeshRendererOrder : MonoBehaviour
{
    [SerializeField] private MeshRenderer _meshRenderer;
    [SerializeField] private string _sortingLayer = "Default";
    [SerializeField] private int _sortingOrder = 0;

    public int GetSortingOrder()
    {
        return _sortingOrder;
    }

    private void OnValidate()
    {
        SetOrder();
    }

    private void Awake()
    {
        SetOrder();
    }

    public int GetSortingLayerId()
    {
        return SortingLayer.NameToID(_sortingLayer);
    }

    public void SetOrder()
    {
        if (_meshRenderer)
        {
            _meshRenderer.sortingOrder = _sortingOrder;
            _meshRenderer.sortingLayerName = _sortingLayer;
        }
    }
}
