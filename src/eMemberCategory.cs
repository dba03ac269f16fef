// パーティ内の役割。Leader/Member は get_deck の member_type、Assist は disp_order（4 番目の枠）と比べる
public enum eMemberCategory
{
	Leader = 1,
	Member = 2,
	Assist = 4,
}
