/// <summary>
/// Lists the game's three difficulty levels; Normal is the zero default.
/// </summary>
public enum Difficulty
{
    Normal,
    Hard,
    Expert,
}
