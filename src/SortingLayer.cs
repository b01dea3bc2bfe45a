/*
 * Pushes a serialized sorting layer name and order onto every Renderer on this GameObject. Awake
 * applies them when the object loads, and OnValidate reapplies them whenever inspector values
 * change; ExecuteInEditMode lets these run in the editor too. Each property setter stores the
 * value and then writes it to all renderers.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
    /// <summary>
    /// The empty SortingLayerAttribute defined below tags this field; it adds no behaviour of its
    /// own.
    /// </summary>
    [SortingLayer]
    [SerializeField]
    private string layerName = "Default";

    [SerializeField]
    private int orderInLayer;

    private Renderer _renderer;

    private void Awake()
    {
        // Assigns through the setters so the serialized values reach the renderers.
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    private void OnValidate()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    /// <summary>
    /// LayerNameを指定
    /// </summary>
    public string LayerName
    {
        get { return layerName; }
        set
        {
            layerName = value;

            // Covers every Renderer on the object, not just the one that RequireComponent
            // guarantees.
            var renderers = GetComponents<Renderer>();
            foreach (var renderer in renderers)
            {
                renderer.sortingLayerName = layerName;
            }
        }
    }

    /// <summary>
    /// OrderInLayerを指定
    /// </summary>
    public int OrderInLayer
    {
        get { return orderInLayer; }
        set
        {
            orderInLayer = value;

            var renderers = GetComponents<Renderer>();
            foreach (var renderer in renderers)
            {
                renderer.sortingOrder = orderInLayer;
            }
        }
    }
}

/// <summary>
/// Carries no data; it only marks a string field.
/// </summary>
class SortingLayerAttribute : PropertyAttribute
{
}
