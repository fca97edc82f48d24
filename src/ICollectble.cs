/// <summary>
/// An item a player picks up and carries back to the puzzle it belongs to.
/// </summary>
public interface ICollectble
{
    bool IsBeingHeld { get; }
    IPuzzle ParentPuzzle { get; }

    CollectbleInfo OnCollect(PlayerInteractBehaviour player);
    void OnDrop(PlayerInteractBehaviour player);
}
