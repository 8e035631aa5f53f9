/// <summary>
/// What HurdleManager and the weapons ask of a pooled hurdle: it is told when it spawns, and a
/// bird is told when it is hit.
/// </summary>
public interface IHurdleMovement
{
    void SpawnedObject();

    void Death_ForBird();
}
