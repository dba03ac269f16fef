// Stand-in for the game's server: the account takeover. get_model_change issues a transfer ID for the user, keeping
// the password's hash (HMAC-SHA256, as GetModelChange sends it) and an expiry a week on; do_model_change takes the
// ID and the password (AES, as DoModelChange sends it), checks them against what was issued and hands the device's
// session to that user, answering its id and token. The two secrets are the server's copies of the client's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ServerStandIn
{
	public partial class GameServer
	{
		static readonly HashSet<string> modelChangeApis = new HashSet<string> { "get_model_change", "do_model_change" };
		const string PasswordSalt = "YOUR_PASSWORD_SALT";
		const string PasswordKey = "SECRET_KEY_PLACEHOLDER00";
		const long ModelChangeSeconds = 7 * 24 * 60 * 60;

		Dictionary<string, object> ModelChangeApi(string api, Dictionary<string, object> req, Dictionary<string, object> user)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			string password = req.ContainsKey("password") ? Convert.ToString(req["password"]) : "";
			switch (api)
			{
				case "get_model_change":
					string id;
					do id = NewToken(10); while (users.Values.Any(u => u.ContainsKey("model_change") && (string)((Dictionary<string, object>)u["model_change"])["id"] == id));
					long expire = Now() + ModelChangeSeconds;
					user["model_change"] = new Dictionary<string, object> { { "id", id }, { "password", password }, { "expire", expire } };
					res["model_change_id"] = id;
					res["expire"] = expire;
					break;
				case "do_model_change":
					string changeId = req.ContainsKey("model_change_id") ? Convert.ToString(req["model_change_id"]) : "";
					Dictionary<string, object> target = users.Values.FirstOrDefault(u => u.ContainsKey("model_change")
						&& (string)((Dictionary<string, object>)u["model_change"])["id"] == changeId);
					Dictionary<string, object> issued = target == null ? null : (Dictionary<string, object>)target["model_change"];
					if (issued == null || Convert.ToInt64(issued["expire"]) < Now() || Hash(PlainPassword(password)) != (string)issued["password"])
						return Error("error", 6002, "機種変更コード、またはパスワードが正しくありません。");
					target.Remove("model_change");
					target["connect_key"] = user["connect_key"];
					res["user_id"] = target["user_id"];
					res["user_token"] = target["user_token"];
					break;
			}
			return Answer(res, user);
		}

		/// <summary>The password that CreatePassword.Aes encrypted (the key above, the IV mstkey["mst"]); "" when it is not one.</summary>
		string PlainPassword(string base64)
		{
			try
			{
				using (RijndaelManaged r = Cipher())
				using (ICryptoTransform t = r.CreateDecryptor(Encoding.UTF8.GetBytes(PasswordKey), Encoding.UTF8.GetBytes(mstkey["mst"])))
				{
					byte[] b = Convert.FromBase64String(base64);
					return Encoding.UTF8.GetString(t.TransformFinalBlock(b, 0, b.Length));
				}
			}
			catch (Exception) { return ""; }
		}

		/// <summary>CreatePassword.Sha256: the HMAC-SHA256 of the password with the salt, in lower-case hex.</summary>
		static string Hash(string password)
		{
			using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(PasswordSalt)))
				return string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
		}
	}
}
