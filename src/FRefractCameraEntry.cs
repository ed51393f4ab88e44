using UnityEngine;
using UnityEngine.Rendering;


//  Camera command buffer stuff goes here
//  We need:

//  A camera for capturing the render target
//  Renders the entities in refract layer to the scene render target, bound with opaque.
//  Make sure legacy deferred is on in player settings
public class FRefractCameraEntry
{
    public CommandBuffer Capture;
    public CommandBuffer Render;
}
