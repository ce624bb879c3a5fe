/// <summary>
/// What drives a fighter: the first or second player's controls, or a FighterAI.
/// </summary>
public enum InputSource
{
	Player1,
	Player2,
	AI
}
