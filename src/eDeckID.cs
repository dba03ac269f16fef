// パーティ（get_deck の deck_id）
public enum eDeckID
{
	FIRST = 1,
	SECOND = 2,
	THIRD = 3,
}
