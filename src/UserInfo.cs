/*
 * Keeps the user ID and token in PlayerPrefs; reads give an empty string if none is saved, and
 * SetUserID writes to disk at once.
 */
using UnityEngine;

// ユーザーID とトークン。起動をまたいで PlayerPrefs に残す。
public static class UserInfo
{
	public static string GetUserID()
	{
		return PlayerPrefs.GetString(OHDefines.USER_ID, string.Empty);
	}

	public static string GetUserToken()
	{
		return PlayerPrefs.GetString(OHDefines.USER_TOKEN, string.Empty);
	}

	public static void SetUserID(string userid, string usertoken)
	{
		PlayerPrefs.SetString(OHDefines.USER_ID, userid);
		PlayerPrefs.SetString(OHDefines.USER_TOKEN, usertoken);
		PlayerPrefs.Save();
	}
}
