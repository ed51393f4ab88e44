/// <summary>
/// The physics layers, named as in the engine's layer list: FPhysicsLayers looks each name up
/// and indexes its table by these values.
/// </summary>
public enum Layers
{
    Default,
    TransparentFX,
    IgnoreRaycast,
    Water,
    UI,
    Ground,
    Hero,
    Unit,
    Obstacles
}
