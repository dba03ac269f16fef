namespace Battle
{
	// バトル共通定数
	public static class Const
	{
		// UnitBase.side
		public const int SidePlayer = 0;
		public const int SideEnemy = 1;

		// マスターの effect_range（1：単体 2：全体 3：ランダム）
		public const int EffectRangeSingle = 1;
		public const int EffectRangeAllParty = 2;
		public const int EffectRangeRandom = 3;
	}

	// UnitBase.abnormalStatus[] の添字
	public enum StatusAbnormal
	{
		Poison = 0,		// 毒
		Numbness = 1,	// 麻痺（気絶）
		Confusion1 = 2,	// 混乱
		Confusion2 = 3,	// 行動不可
		Num = 4,
	}

	// UnitBase.buff[] の添字
	public enum BuffType
	{
		Atk = 0,
		Def = 1,
		Spd = 2,
	}

	public static class TArray
	{
		// UnitBase.side
		public enum Side
		{
			Player = 0,
		}
	}
}
