/// <summary>
/// Round state: READY while the table is laid, PLAYING after a shot, OVER when the game ends and NEXT
/// while a pocketed partner ball moves the game on.
/// </summary>
public enum GameState
{
    READY,
    PLAYING,
    OVER,
    NEXT
}
