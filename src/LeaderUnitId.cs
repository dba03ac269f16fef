// チュートリアルで選ぶリーダー（"LeaderPanel 1" ～ "LeaderPanel 3"）
public enum LeaderUnitId
{
	Star = 1,
	Mslg = 3,
}
