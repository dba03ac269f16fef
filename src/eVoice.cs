// GameManager.playVoice の音声の種類
public enum eVoice
{
	JoinBattle = 2,	// パーティに入れた時
}
