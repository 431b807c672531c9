/// <summary>
/// Receives battle screen touches (see BattleInput.RegisterInputListener).
/// </summary>
public interface IBattleScreenInputListener
{
	void OnScreenInput(BattleInput.InputData input);
	void OnScreenInputUp(BattleInput.InputData input);
	void OnScreenInputDown(BattleInput.InputData input);
}
