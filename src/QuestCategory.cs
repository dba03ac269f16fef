// quest_mst の quest_category
public enum QuestCategory
{
	MAIN = 1,		// メインクエスト
	EVENT_EASY = 3,	// イベント（ミッションあり、get_quest があれば出る）
}
