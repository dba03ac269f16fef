/*
 * Loads the signed-in player's data from the server into a local SQLite store. The constructor
 * copies profile values from a response table into GameManager's static fields. GetSavior starts a
 * fixed chain of requests: savior, deck, clear, item, accessory, mix material, evolution material,
 * summon material and present box. Each reply with status 200 first checks the master list
 * version. If the version is unchanged, the reply's records are joined with their master rows,
 * encrypted and inserted into a table named after the request, and then the next request is sent.
 * The callback runs after the present box step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadUserDatas : MonoBehaviour {
	/// <summary>
	/// Signature of the completion callback that GetPresentBox invokes at the end of the chain.
	/// </summary>
	public delegate void onDlDone ();
	private onDlDone callback;

	/// <summary>
	/// When ret is null, only the callback is stored and GameManager is left as it was. Otherwise
	/// every listed key must be present with exactly the cast type, since unboxing a value of
	/// another type throws InvalidCastException.
	/// </summary>
	public LoadUserDatas (onDlDone callback, Hashtable ret)
	{
		this.callback = callback;
		if (ret == null) {
			return;
		}
		GameManager.nickname = (string)ret ["nickname"];
		GameManager.rank = (int)ret ["rank"];
		GameManager.exp = (int)ret ["exp"];
		GameManager.gold = (int)ret ["gold"];
		GameManager.diamond = (int)ret ["diamond"];
		GameManager.contact_id = (string)ret ["contact_id"];
		GameManager.now_act = (int)ret ["now_act"];
		GameManager.max_act = (int)ret ["max_act"];
		GameManager.act_recover_date = (int)ret ["act_recover_date"];
		GameManager.savior_max_num = (int)ret ["savior_max_num"];
		GameManager.item_max_num = (int)ret ["item_max_num"];
		GameManager.friend_max_num = (int)ret ["friend_max_num"];
		GameManager.friend_id = (string)ret ["friend_id"];
		GameManager.deck_id = (int)ret ["deck_id"];

		// Persists the friend id in PlayerPrefs under the OHDefines.FRIEND_ID key.
		PlayerPrefs.SetString (OHDefines.FRIEND_ID, GameManager.friend_id);
	}

	/// <summary>
	/// Returns false when the server's version matches the stored one, and the caller then goes on.
	/// Otherwise it stores the new version and starts a master download with GetSavior as its
	/// continuation, so the whole chain restarts from the first request. It returns true so the
	/// caller drops its current reply. Example: stored 3 and reply "4" give mstlistnew = 4 and
	/// true.
	/// </summary>
	private bool UpdateMaster (Hashtable res)
	{
		print ("savior UpdateMaster:res="+res["mstlist_version"]+":mstver="+GameManager.mstver["mstlist"]);
		// The version arrives as a string, so int.Parse throws if it is missing or not numeric.
		int newver = int.Parse ((string)res ["mstlist_version"]);
		if (newver == (int)GameManager.mstver ["mstlist"]) {
			return false;
		}
		GameManager.mstver ["mstlistnew"] = newver;
		GameManager.DownloadMaster (GetSavior);
		return true;
	}

	/// <summary>
	/// Opens the user database on first use, then has GameManager create the named table in it.
	/// </summary>
	private void CreateTable (string table)
	{
		if (GameManager.userdb == null) {
			GameManager.userdb = new SqliteDatabase (GameManager.userdbpath);
		}
		GameManager.CreateDbTable (GameManager.userdb,table,true);
		print ("savior LoadUserDatas.CreateTable:tablename="+table+":"+new System.IO.FileInfo(GameManager.userdbpath).Length);
	}

	/// <summary>
	/// Expands each value of trg and discards its keys. The list order follows Hashtable
	/// enumeration, which is unspecified.
	/// </summary>
	private List<Hashtable> ExpandMasterArray (Hashtable trg,string table,
	                             string idkey,string srckey)
	{
		List<Hashtable> body = new List<Hashtable>();
		foreach (Hashtable ii in trg.Values) {
			body.Add(ExpandMaster (ii,srckey,table,idkey));
		}
		return body;
	}

	/// <summary>
	/// Returns a shallow clone of src plus a nested table under table + "_mst" that holds the
	/// master fields. Example: table "item", idkey "item_id" and src["item_id"] = 12 query item_mst
	/// with "item_id = 12" and add the key "item_mst".
	/// </summary>
	private Hashtable ExpandMaster (Hashtable src,string srckey,
	                               string table,string idkey)
	{
		Hashtable trg = (Hashtable)src.Clone();
		trg[table+"_mst"] = new Hashtable();
		long id = Convert.ToInt64 (src[srckey]);
		foreach (DictionaryEntry de in ReadMaster(table,idkey+" = "+id)) {
			((Hashtable)trg[table+"_mst"])[de.Key] = de.Value;
		}
		return trg;
	}

	/// <summary>
	/// The query must match exactly one row, or this throws. The data column is decrypted with the
	/// table's key and the shared "mst" key, then JSON-decoded.
	/// </summary>
	private Hashtable ReadMaster (string table,string where)
	{
		print ("savior ReadMaster:"+"select * from "+table+"_mst where "+where);
		DataRow row;
		DataTable vtab = GameManager.masterdb.ExecuteQuery ("select * from "+table+"_mst where "+where);
		if (vtab.Rows.Count != 1) {
			throw new Exception ("Rows.Count isn't 1");
		}
		row = vtab.Rows [0];
		Hashtable res = Json.Decode(
			GameManager.responseDecrypt((string)row["data"],GameManager.mstkey[table],GameManager.mstkey["mst"]));
		// Each non-data column must equal the same key in the decoded JSON. Both values are
		// unboxed as int, so a mismatch or a non-int type throws.
		foreach (string key in row.Keys) {
			if (!key.Equals("data")) {
				print ("savior ReadMaster:row="+row[key].GetType().FullName+
				       ":res="+res[key].GetType().FullName);
				if ((int)row[key] != (int)res[key]) {
					throw new Exception ();
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Wraps the value's text in single quotes and doubles any embedded quote, so O'Neil becomes
	/// 'O''Neil'.
	/// </summary>
	private static string EscapeText (object value)
	{
		return "'" + Convert.ToString (value).Replace ("'", "''") + "'";
	}

	/// <summary>
	/// The index columns for the table come from GameManager.indexkey as column-to-type pairs.
	/// "text" columns are quoted. Other columns are parsed from strings into ints and written back
	/// into row, so the encrypted JSON holds numbers. The whole row, encrypted with
	/// phpkey[tablename] and the "mst" key, goes into the data column.
	/// </summary>
	private void InsertUserData (string tablename,Hashtable row)
	{
		string insert = "insert into " + tablename + " ( ";
		string values = "values( ";
		string select = "select data from " + tablename + " where ";
		foreach (string key in ((Hashtable)GameManager.indexkey [tablename]).Keys) {
			insert += key + ", ";
			if (((string)((Hashtable)GameManager.indexkey [tablename])[key])
				.Equals("text")) {
				values += EscapeText (row [key]) + ", ";
				select += key + "=" + EscapeText (row [key]) + " and ";
			} else {
				print ("savior table="+tablename+":key="+key+":row[key]="+row[key]);
				// Non-text index values must be strings here, because a boxed int fails the string
				// cast.
				int num = int.Parse ((string)row [key]);
				values += num + ", ";
				select += key + "=" + num + " and ";
				row [key] = num;
			}
		}
		values += EscapeText (
			GameManager.requestEncrypt (Json.Encode(row),
			                     GameManager.phpkey [tablename],
			                     GameManager.mstkey ["mst"])) +
				" )";
		insert += "data ) " + values;
		// Drops the trailing " and " (five characters) left by the loop.
		select = select.Substring (0,select.Length - 5);
		GameManager.userdb.ExecuteNonQuery (insert);
		print ("savior "+insert);
		{
			DataTable vtab = GameManager.userdb.ExecuteQuery (select);
			print ("savior count="+vtab.Rows.Count+":sql='"+select+"'");
			print ("savior userdbsize="+new System.IO.FileInfo(GameManager.userdbpath).Length);
		}
	}

	/// <summary>
	/// Public entry point of the chain; nothing further runs until each Ajax reply arrives.
	/// </summary>
	public void GetSavior ()
	{
		GameManager.Ajax ("get_savior",
		                  null,
		                  (Hashtable req, Hashtable res) => {
			// Any other status ends the chain here, and the callback is never called.
			if ((int)res ["status"] == 200) {
				print ("savior get_savior="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_savior");
				foreach (Hashtable ii in ((Hashtable)res ["savior_data"]).Values) {
					// Skills are expanded before the savior itself, so the expanded list is part
					// of the clone that is encrypted and stored.
					ii ["skill_data"] = ExpandMasterArray ((Hashtable)ii ["skill_data"],
					                                      "savior_skill","savior_skill_id","savior_skill_id");
					Hashtable body = ExpandMaster(ii,"unit_id","savior","unit_id");
					InsertUserData("get_savior",body);
				}
				GetDeck ();
			}
		});
	}

	private void GetDeck ()
	{
		GameManager.Ajax ("get_deck", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_deck="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_deck");
				foreach (Hashtable ii in ((Hashtable)res ["deck_data"]).Values) {
					// The deck's deck_id is looked up as galaxy_id in galaxy_mst.
					Hashtable body = ExpandMaster(ii,"deck_id","galaxy","galaxy_id");
					InsertUserData("get_deck",body);
				}
				GetClear ();
			}
		});
	}

	private void GetClear ()
	{
		GameManager.Ajax ("get_clear", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_clear="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				// Creates the table but stores none of the reply's records.
				CreateTable ("get_clear");
				GetItem ();
			}
		});
	}

	private void GetItem ()
	{
		GameManager.Ajax ("get_item", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_item="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_item");
				foreach (Hashtable ii in ((Hashtable)res ["item_data"]).Values) {
					Hashtable body = ExpandMaster(ii,"item_id","item","item_id");
					InsertUserData("get_item",body);
				}
				GetAccessory ();
			}
		});
	}

	private void GetAccessory ()
	{
		GameManager.Ajax ("get_accessory", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_accessory="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_accessory");
				foreach (Hashtable ii in ((Hashtable)res ["accessory_data"]).Values) {
					Hashtable body = ExpandMaster(ii,"accessory_id","accessory","accessory_id");
					InsertUserData("get_accessory",body);
				}
				GetMixMaterial ();
			}
		});
	}

	private void GetMixMaterial ()
	{
		GameManager.Ajax ("get_mix_material", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_mix_material="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_mix_material");
				foreach (Hashtable ii in ((Hashtable)res ["mix_material_data"]).Values) {
					Hashtable body = ExpandMaster(ii,"mix_material_id","mix_material",
					                              "mix_material_id");
					InsertUserData("get_mix_material",body);
				}
				GetEvolutionMaterial ();
			}
		});
	}

	private void GetEvolutionMaterial ()
	{
		GameManager.Ajax ("get_evolution_material", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_evolution_material="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_evolution_material");
				foreach (Hashtable ii in ((Hashtable)res ["evolution_material_data"]).Values) {
					Hashtable body = ExpandMaster(ii,"evolution_material_id","evolution_material",
					                              "evolution_material_id");
					InsertUserData("get_evolution_material",body);
				}
				GetSummonMaterial ();
			}
		});
	}

	private void GetSummonMaterial ()
	{
		GameManager.Ajax ("get_summon_material", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_summon_material="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				CreateTable ("get_summon_material");
				foreach (Hashtable ii in ((Hashtable)res ["summon_material_data"]).Values) {
					Hashtable body = ExpandMaster(ii,"summon_material_id","summon_material",
					                              "summon_material_id");
					InsertUserData("get_summon_material",body);
				}
				GetPresentBox();
			}
		});
	}

	private void GetPresentBox ()
	{
		GameManager.Ajax ("get_presentbox", null, (Hashtable req, Hashtable res) => {
			if ((int)res ["status"] == 200) {
				print ("savior get_presentbox="+Json.Encode(res));
				if (UpdateMaster(res)) {
					return;
				}
				// The last step. It is reached only when every earlier reply had status 200 and no
				// master update, and the callback runs only if one was given.
				CreateTable ("get_presentbox");
				if (callback != null) {
					callback ();
				}
			}
		});
	}
}
