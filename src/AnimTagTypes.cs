/// <summary>
/// What an animation tag does. In the animation and dialogue data a tag is an element named
/// after its type, e.g. &lt;PlaySound Frame="2" SoundSet="Step"/&gt;.
/// </summary>
public enum AnimTagTypes
{
    Attack,
    CallMethod,
    CompleteQuest,
    FillPlayerHealth,
    GrantQuest,
    ImpactEffect,
    MoveToPatrolPoint,
    PlayAnimation,
    PlaySound,
    ProcessMessage,
    ReleaseMe,
    SetAlive,
    Sound,
    Spawn,
    SpawnEffect,
    SpawnLoot,
    TriggerUnit
}
