namespace BELNEZA.Simulation {
	/// <summary>
	/// CooldownSeconds starts at 1000 and Team at 1 until agents evaluate the config.
	/// </summary>
	public class AIConfig_UseCard{//This config is passed around to each agent to evaluate if the card can be loaded.

		public string CardId = "";
		public bool LoadCard;
		public float CooldownSeconds = 1000;

		public int Team = 1;
		public int PosX;
		public int PosY;

		public AIConfig_UseCard(UseCardAISystemCommand command, int posX, int posY) {
			CardId = command.CardId;
			PosX = posX;
			PosY = posY;
		}
	}
}
