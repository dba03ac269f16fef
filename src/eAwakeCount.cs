// 覚醒回数（最大レベルの列 max_level / awake_max_level1 / awake_max_level2 を選ぶ）
public enum eAwakeCount
{
	AwakeZero = 0,
	AwakeOne = 1,
	AwakeTwo = 2,
}
