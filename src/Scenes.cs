/// <summary>
/// Keys into GameManager's scenesNames; the menu's Play loads the Load entry.
/// </summary>
public enum Scenes
{
    MainMenu,
    Game,
    Load
}
