// quest_mst の quest_type
public enum QuestType
{
	QUEST = 1,	// 通常クエスト
	BATTLE = 2,	// シナリオクエスト（ミッションなし）
}
