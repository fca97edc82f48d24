/// <summary>
/// A puzzle of a sector: food restarts it, players start it, and it drains the sector's life until
/// it is done.
/// </summary>
public interface IPuzzle
{
    float DamagePerSecond { get; set; }
    bool IsPuzzleDone { get; }
    SectorBehaviour Sector { get; set; }

    void OnFoodEaten();
    void StartPuzzle(PlayerInteractBehaviour player);
    void Die();
}
