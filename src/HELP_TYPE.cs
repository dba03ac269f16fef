// 救世主画面のヘルプ（GameManager.SelectHelp、ChangeMainFooter の Savior の番号）
public enum HELP_TYPE
{
	NONE = 0,						// No.0 救世主の編成
	SAVIOR_ADD = 1,					// No.1 修養場
	SAVIOR_ADD_EQUIP = 2,			// No.2 装備
	SAVIOR_ADD_SYNTHESIS = 3,		// No.3 強化
	SAVIOR_BIDDING = 4,				// No.4 転送
	SAVIOR_ADD_BREAKTHROUGH = 5,	// No.5 限界を超える
	SAVIOR = 6,						// 救世主トップ（既定の救世主ヘルプ）
}
