/*
 * Declares two members: Init, which receives a MiniRenderer, and a parameterless FrameUpdate.
 */
using UnityEngine;

public interface IMiniRenderable
{
    void Init(MiniRenderer renderer);
    void FrameUpdate();
}
