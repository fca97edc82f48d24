/// <summary>
/// Empty serializable class; pipes and globes each get an instance.
/// </summary>
[System.Serializable]
public class CollectbleInfo
{
}
