/*
 * Gathers the IMiniRenderable components on itself and its children once, in Start, hands each
 * this renderer, then calls each one's FrameUpdate every Update.
 */
using UnityEngine;

public class MiniRenderer : MonoBehaviour
{
    private IMiniRenderable[] elements;

    void Start()
    {
        elements = GetComponentsInChildren<IMiniRenderable>();

        foreach (var element in elements)
        {
            element.Init(this);
        }
    }

    void Update()
    {
        foreach (var element in elements)
        {
            element.FrameUpdate();
        }
    }
}
