// ListPanelIcon.Init の mode に渡すリストの種類
public static class LIST_TYPE
{
	public const int CENTER = 1;
}
