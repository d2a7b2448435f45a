/// <summary>
/// What a mapped key asks of the player. InputManager raises one event for each.
/// </summary>
public enum PlayerAction
{
    Jump,
    Exit,
    SpawnBox
}
