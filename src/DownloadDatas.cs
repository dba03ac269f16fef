/*
 * Brings the local master and file stores up to date in two coroutine phases. CheckAndDownload
 * asks the Connecting component whether masters changed, runs DlMaster, hides MstBase, then runs
 * DlDatas when GameManager.downloaded is false, which a completed DlMaster always leaves it.
 * DlMaster compares server table versions with GameManager.mstver, downloads each changed table
 * and writes every row, plus nested child rows flattened by HashToList and ExpandMaster, into
 * SQLite as encrypted JSON. DlDatas downloads every filelist entry whose saved version differs
 * from its latest one. Both phases report through the optional listener callbacks and stretch
 * their progress bars.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DownloadDatas : MonoBehaviour {
  public GameObject ObjConnecting;
  public GameObject MstBase;
  public Image MstBar;
  public Image DataBar;

  /// <summary>
  /// Supplies Ajax, CheckMaster and DlData; it is set from ObjConnecting in Start or by
  /// SetConnecting, and must be set before any download coroutine runs.
  /// </summary>
  Connecting m_con;
  /// <summary>
  /// Full bar widths captured in Start; progress is drawn by scaling these, so they stay 0 if a bar
  /// has no RectTransform.
  /// </summary>
  float MstBarWidth;
  float DataBarWidth;
  /// <summary>
  /// Optional progress callbacks installed by SetListener; every call site skips a null one.
  /// </summary>
  Action<string> SetProgressMsg;
  Action<float> SetProgressMax;
  Action<int> SetProgressStep;
  Action<float> SetProgressVal;

  // Use this for initialization
  void Start () {
    if(ObjConnecting != null){
      m_con = ObjConnecting.GetComponent<Connecting>();
    }
    RectTransform rt;
    if(MstBar != null){
      rt = MstBar.GetComponent<RectTransform>();
      if(rt != null){
        MstBarWidth = rt.sizeDelta.x;
        // Collapse the bar to zero width so it grows from empty as work completes.
        rt.sizeDelta = new Vector2(0,rt.sizeDelta.y);
      }
    }
    if(DataBar != null){
      rt = DataBar.GetComponent<RectTransform>();
      if(rt != null){
        DataBarWidth = rt.sizeDelta.x;
        rt.sizeDelta = new Vector2(0,rt.sizeDelta.y);
      }
    }
  }

  public void SetConnecting(Connecting con){
    m_con = con;
  }
  
  // Update is called once per frame
  void Update () {
    
  }

  public void SetListener(Action<string> msg,Action<float> max,Action<int> step,Action<float> val){
    SetProgressMsg = msg;
    SetProgressMax= max;
    SetProgressStep = step;
    SetProgressVal = val;
  }

  public IEnumerator CheckAndDownload(Hashtable res){
    // Nothing is downloaded unless the server reports a master change; if DlMaster stops early,
    // downloaded is left as it was, so DlDatas runs only if it was already false.
    if(m_con.CheckMaster(res)){
      yield return StartCoroutine(DlMaster());
      if(MstBase != null){
        MstBase.SetActive(false);
      }
      if(!GameManager.downloaded){
        yield return StartCoroutine(DlDatas());
      }
    }
  }


  public IEnumerator DlFiles(List<string> list){

    yield return 0;
  }

  /**
   * master DL
   */
  public IEnumerator DlMaster(){
    if(GameManager.masterdb == null){
      GameManager.masterdb = new SqliteDatabase(GameManager.masterdbpath);
    }

    Hashtable res = null;
    // Ajax reports through the callback, so res is set only once the yielded coroutine finishes.
    yield return StartCoroutine(m_con.Ajax("get_mstlist",null,(Hashtable r)=>{
      res = r;
    }));

    // A failed list request ends the phase without touching any stored version.
    if((int)res["status"] != 200){
      yield break;
    }
    foreach(Hashtable mst in ((Hashtable)res["mstlist"]).Values){
      // Tables never seen before start at version 0, so any server version marks them for update.
      if(GameManager.mstver[mst["name"]] == null){
        GameManager.mstver[mst["name"]] = 0;
      }
      // Versions may arrive as strings; they are turned into int so the comparison below is
      // numeric.
      if(!mst["version"].GetType().FullName.Equals("System.Int32")){
        mst["version"] = Int32.Parse((String)mst["version"]);
      }
      // Names held in yetmaster were rejected by the server on an earlier pass; any queued entry
      // for them is dropped.
      if(Array.IndexOf(GameManager.yetmaster,(string)mst["name"]) >= 0 && GameManager.mstlist.ContainsKey(mst["name"])){
        GameManager.mstlist.Remove(mst["name"]);
      }
      // Only changed tables outside yetmaster are queued; tables already in mstlist from an
      // earlier pass keep their previous entries.
      if((int)mst["version"] != (int)GameManager.mstver[(string)mst["name"]] &&
         Array.IndexOf(GameManager.yetmaster,(string)mst["name"]) == -1){
        mst["update"] = true;
        mst["tablename"] = mst["name"] + "_mst";
        GameManager.mstlist[mst["name"]] = mst;
        print("savior DownloadDatas:tablename="+mst["tablename"]);
      }
    }

    // The count covers every entry in mstlist, including entries whose update flag is false, so
    // the bar still advances past them.
    float mstmax = GameManager.mstlist.Values.Count;
    int mstpos = 0;
    if(SetProgressMax != null){
      SetProgressMax(mstmax);
    }
    if(SetProgressMsg != null){
      SetProgressMsg(OHDefines.LOADMSG_MASTER);
    }
    foreach(Hashtable mst in GameManager.mstlist.Values){
      if(SetProgressStep != null){
        SetProgressStep(mstpos);
      }

      mstpos++;

      if(MstBar != null){
        RectTransform rt = MstBar.GetComponent<RectTransform>();
        // mstpos is incremented first, so the bar includes the current table: with 4 tables it
        // reads 1/4, 2/4, 3/4 and 4/4 of MstBarWidth.
        rt.sizeDelta = new Vector2(MstBarWidth*mstpos/mstmax,rt.sizeDelta.y);
      }

      print("savior DownloadDatas DlMaster:table="+ mst["name"] + ":update=" + mst["update"]);

      if((bool)mst["update"]){
        res = null;
        yield return StartCoroutine(m_con.Ajax((string)mst["name"],null,(Hashtable r)=>{
          res = r;
        }));

        if((int)res["status"] != 200){
          print("savior DownloadDatas DlMasters:error:status="+res["status"]);
          // Status 400 marks the table as not yet available: it is appended to yetmaster by
          // growing the array by one, left with update false, and the loop moves on. Any other
          // error aborts the whole phase before a transaction is started.
          if((int)res["status"] == 400){
            Debug.Log(mst["name"] + " は新しく追加されてデータマスタです。");
            mst["update"] = false;

            string[] newyet = new string[GameManager.yetmaster.Length + 1];
            Array.Copy(GameManager.yetmaster,newyet,GameManager.yetmaster.Length);
            newyet[GameManager.yetmaster.Length] = (String)mst["name"];
            GameManager.yetmaster = newyet;
            continue;
          }
          yield break;
        }
        string tablename = (string)mst["tablename"];

        // Each table is written inside one transaction that is committed after its last row.
        GameManager.masterdb. transactionStart();
        GameManager.CreateDbTableEx(GameManager.masterdb,tablename,true);
        yield return 0;

        print("savior DownloadDatas DlMasters:tablename="+tablename);
        print("savior DownloadDatas:res="+Json.Encode(res));
        Hashtable rows = res;
        // Rows normally sit under the table name, otherwise under the key that rootkey maps the
        // table to, otherwise the whole response is used. A value of the wrong type gives an empty
        // table.
        if(rows.ContainsKey(tablename)){
          try{
            rows = (Hashtable)rows[tablename];
          }catch(Exception e){
            print("Error Can't get Hashtable in table:"+tablename);
            rows = new Hashtable();
          }
        }else if(GameManager.rootkey.ContainsKey(tablename)){
          try{
            rows = (Hashtable)rows[GameManager.rootkey[tablename]];
          }catch(Exception e){
            rows = new Hashtable();
          }
        }
        yield return 0;

        int index = 0;
        // Row order comes from Hashtable enumeration, which is not guaranteed, so _id values
        // follow that order rather than the server's order.
        Hashtable[] values = GetHashValues(rows);

        print("savior DownloadDatas:"+tablename + "=" + Json.Encode(rows));
        rows = null;

        for(int irp=0 ; irp<values.Length; irp++){
          Hashtable chkkey = new Hashtable();
          Hashtable row = values[irp];

          // listkey names, in nesting order, the fields that hold child collections; HashToList
          // turns each into a List<Hashtable> and returns the index of the next listkey to try.
          if(GameManager.listkey.ContainsKey(tablename)){
            int ilst = 0;
            while(ilst< GameManager.listkey[tablename].Length && row.ContainsKey(GameManager.listkey[tablename][ilst])){
              print("savior DownloadDatas key="+ GameManager.listkey[tablename][ilst] + ":row=" + Json.Encode(row));
              ilst = HashToList(ref row,GameManager.listkey[tablename],ilst);
            }
          }


          print("savior DownloadDatas:"+tablename + "=" + Json.Encode(row));
          index++;
          // refer keeps this parent row's _id so the child rows inserted by ExpandMaster point
          // back to it through ref.
          int refer = index;
          Hashtable prm = ChangeStringToNumber(row);

          string sql = "insert into " + QuoteIdentifier(tablename) + " ( ";
          string val = "values( ";

          print("savior DownloadDatas.DlMaster indexkey.type="+GameManager.indexkey[tablename].GetType().FullName);

          // indexkey holds flat name/type pairs: even slots are column names and odd slots their
          // SQLite type, hence the step of 2 and the lookup at ik+1.
          object[] keys = ((List<object>) GameManager.indexkey[tablename] ).ToArray();

          print("savior DownloadDatas.DlMaster indexkey.count="+keys.Length);
          int ik = 0;
          int ic = keys.Length;
          for(; ik < ic; ){
            string key = (string)keys[ik];
            print("savior DownloadDatas.DlMaster key="+key+":"+prm.ContainsKey(key));
            // The loop stops at the first column the row lacks; the remaining pairs are treated as
            // child columns such as item__name, which the parent row never holds directly.
            if(!prm.ContainsKey(key)){
              break;
            }
            sql += key + ", ";
            if(((string)((List<object>)GameManager.indexkey[tablename])[ik+1]).Equals("text")){
              val +=  "\"" + Convert.ToString(prm[key]).Replace("\"", "\"\"") + "\", ";
            }
            else{
              val += ToSqlLiteral(prm[key]) + ", ";
            }
            chkkey[key] = prm[key];
            ik+= 2;
          }
          // Snapshot of the parent's key columns and values, reused as the prefix of every child
          // row insert.
          string csql = string.Copy(sql);
          string cval = string.Copy(val);

          sql += "_id, ref, ";
          val += index + ", " + 0 + ", ";
          chkkey["_id"] = index;
          chkkey["ref"] = 0;

          // The key column values, _id and ref travel inside the encrypted payload as checkkey.
          prm["checkkey"] = chkkey;

          val += "\"" + GameManager.requestEncrypt(Json.Encode(prm),GameManager.mstkey[(string)mst["name"]],GameManager.mstkey["mst"]) + "\" )";
          sql += "data ) " + val;

          print("savior DownloadDatas DlMasters:sql="+sql);
          GameManager.masterdb.ExecuteNonQueryEx(sql);
          // The row is read back by _id to confirm the insert, and an error is logged if it is
          // missing.
          DataTable dtt = GameManager.masterdb.ExecuteQueryEx("select _id from " + QuoteIdentifier(tablename) + " where _id = " + index);
          if(dtt.Rows.Count == 0){
            UnityEngine.Debug.LogError("インサート失敗");
          }

          yield return 0;

          // Columns left unconsumed mean the row has nested children to expand.
          if(ik < ic){
            ExpandMaster(keys,ref ik,prm,csql,cval,ref index,refer,null,(string)mst["name"],chkkey);
          }
        }

        GameManager.masterdb.transactionCommit();
        mst["update"] = false;
        // The version is saved per table, so tables committed before a later abort are not
        // downloaded again.
        GameManager.mstver[(string)mst["name"]] = mst["version"];
        PlayerPrefs.SetString(OHDefines.MST_VER,Json.Encode(GameManager.mstver));
        yield return 0;
      }
    }

    // The list version is promoted from mstlistnew only after every table has been processed.
    GameManager.mstver["mstlist"] = GameManager.mstver["mstlistnew"];
    PlayerPrefs.SetString(OHDefines.MST_VER,Json.Encode(GameManager.mstver));
    yield return 0;

    GameManager.downloaded = false;
    print("savior DownloadDatas DlMasters:end");
  }

  /// <summary>
  /// Example: with listkey {items, effects} and row.items a Hashtable of entries that each hold
  /// effects, items becomes a list, each entry's effects becomes a list, and 2 is returned. If no
  /// entry holds effects, 1 is returned and the caller checks effects on the row itself.
  /// </summary>
  private int HashToList(ref Hashtable rows,string[] listkey,int ilst){
    string key = (string)listkey[ilst];
    ilst++;
    if(rows[key].GetType().Name.StartsWith("List")){
      if(((List<object>)rows[key]).Count == 0){
        return ilst;
      }
    }

    int okey = ilst;
    List<Hashtable> cvtd = new List<Hashtable>();
    foreach(Hashtable h in GetHashValues(((Hashtable)rows[key]))){
      Hashtable r = h;
      if(ilst < listkey.Length && r.ContainsKey(listkey[ilst])){
        // okey keeps the index returned by the last nested conversion, so the caller skips deeper
        // listkeys already handled.
        okey = HashToList(ref r,listkey,ilst);
      }
      cvtd.Add(r);
    }
    rows[key] = cvtd;
    return okey;
  }

  /// <summary>
  /// Wraps the name in double quotes and doubles any inside, so a"b becomes "a""b".
  /// </summary>
  private static string QuoteIdentifier(string name){
    return "\"" + name.Replace("\"", "\"\"") + "\"";
  }

  /// <summary>
  /// Numbers and booleans are written bare; any other value becomes a single-quoted literal with
  /// quotes doubled, so it's becomes 'it''s'.
  /// </summary>
  private static string ToSqlLiteral(object value){
    if(value == null){
      return "";
    }
    if(value is int || value is long || value is short || value is byte ||
       value is float || value is double || value is decimal || value is bool){
      return Convert.ToString(value);
    }
    return "'" + Convert.ToString(value).Replace("'", "''") + "'";
  }

  private string[] GetHashKeys(Hashtable hash){
    string[] res = new string[hash.Keys.Count];
    hash.Keys.CopyTo(res,0);
    return res;
  }

  private Hashtable[] GetHashValues(Hashtable hash){
    Hashtable[] res = new Hashtable[hash.Values.Count];
    hash.Values.CopyTo(res,0);
    return res;
  }

  //全て分解してね
  private void ExpandMaster(object[] keys,ref int ik,Hashtable prm,string sql,string val,ref int idx,int refer,string cur,string mstname,Hashtable chkkey){
    if(ik >= keys.Length){
      return;
    }
    while(ik < keys.Length){
      string key;
      key = (string)keys[ik];

      if(cur != null){
        // A column outside the current prefix belongs to another level, so this level ends.
        if(!key.StartsWith(cur)){
          break;
        }
        key = key.Substring(cur.Length);
      }

      int spl = key.IndexOf("__");
      if(spl >= 0){
        key = key.Substring(0,spl);

        print("savior ExpandMaster key=" + key + ":prm="+Json.Encode(prm));
        print("savior ExpandMaster prm[key].type="+prm[key].GetType().Name + ":"+prm[key].GetType().FullName);

        if(prm[key].GetType().Name.StartsWith("List")){
          // A list of hashtables from HashToList is expanded once per element, with ik reset to
          // opos so each element walks the same columns; for example, keys id, item__name and
          // item__num with two items give two child rows.
          if(prm[key].GetType().FullName.IndexOf("Hashtable") > 0){//配下のマスター
            int opos = ik;
            foreach(Hashtable h in (List<Hashtable>)prm[key]){
              ik = opos;
              ExpandMaster(keys,ref ik,h,sql,val,ref idx,refer,cur+key+"__",mstname,chkkey);
            }
          }
        }else{
          ExpandMaster(keys,ref ik,(Hashtable)prm[key],sql,val,ref idx,refer,cur+key+"__",mstname,chkkey);
        }
      }else{
        ExpandMasterWrite(keys,ref ik,prm,sql,val,ref idx,refer,cur,mstname,chkkey);
      }
      ik += 2;
    }
  }

  /// <summary>
  /// Collects the leaf columns of the current level into one insert, starting from the parent's
  /// snapshot so the parent's key columns repeat in the child row.
  /// </summary>
  private void ExpandMasterWrite(object[] keys,ref int ik,Hashtable prm,string sql,string val,ref int index,
                            int refer,string cur,string mstname,Hashtable checkkey){
    //ここに来たら終端
    int opos = ik;
    // Cloned so each child row gets its own checkkey, seeded with the parent's key values.
    Hashtable chkkey = (Hashtable)checkkey.Clone();
    bool chk = false;
    while(ik < keys.Length){
      string key = (string)keys[ik];
      print("key=" + key);
      if(cur != null){
        if(!key.StartsWith(cur)){
          break;
        }
        key = key.Substring(cur.Length);
        int spl = key.IndexOf("__");
        if(spl >= 0){
          break;
        }
      }
      // The full prefixed column name goes into the SQL, while the stripped name reads the value
      // from this level's hashtable.
      sql += keys[ik] + ", ";
      print("sql=" + sql);
      val +=  ToSqlLiteral(prm[key]) + ", ";
      chkkey[(string)keys[ik]] = prm[key];

      // A child row is inserted only when at least one of its columns is present in this
      // hashtable.
      if(prm.ContainsKey(key)){
        chk = true;
      }
      ik += 2;
    }
    if(chk){
      // index is the shared _id counter passed by ref, so children take the ids that follow their
      // parent, and ref records the parent's _id.
      index++;
      chkkey["_id"] = index;
      chkkey["ref"] = refer;

      prm["checkkey"] = chkkey;
      string csql = string.Copy(sql);
      string cval = string.Copy(val);

      GameManager.masterdb.ExecuteNonQueryEx(sql
                       +"_id, ref, data ) " + val + index + ", " + refer + ", "
                       + "\"" + GameManager.requestEncrypt(Json.Encode(prm),GameManager.mstkey[mstname],GameManager.mstkey["mst"])+ "\" )");
      // Removed again so the element hashtable does not keep checkkey afterwards.
      prm.Remove("checkkey");
      refer = index;
    }
    ik -= 1;
  }

  /// <summary>
  /// Returns a copy in which each string that parses takes the first type that accepts it: "12"
  /// becomes int, "3000000000" long and "1.5" float. Non-string values fail the cast and are kept,
  /// nested hashtables are converted recursively, and lists are left as they are.
  /// </summary>
  private Hashtable ChangeStringToNumber(Hashtable src){
    Hashtable res = (Hashtable)src.Clone();
    foreach(string key in src.Keys){
      try{
        res[key] = Int32.Parse((string)res[key]);
        continue;
      }catch(Exception e){
        e = e;
      }
      try{
        res[key] = Int64.Parse((string)res[key]);
        continue;
      }catch(Exception e){
        e = e;
      }
      try{
        res[key] = float.Parse((string)res[key], System.Globalization.CultureInfo.InvariantCulture);
        continue;
      }catch(Exception e){
        e = e;
      }
      try{
        res[key] = Double.Parse((string)res[key], System.Globalization.CultureInfo.InvariantCulture);
        continue;
      }catch(Exception e){
        e = e;
      }
      if(res[key].GetType().Name.Equals("Hashtable")){
        res[key] = ChangeStringToNumber((Hashtable)res[key]);
      }
    }
    return res;
  }

   /**
    *  file DL
    */
  public IEnumerator DlDatas(){
    GameManager.gamestatus = 1;

    if(GameManager.filedb == null){
      GameManager.filedb = new SqliteDatabase(GameManager.filedbpath);
      yield return 0;
    }
    GameManager.filedb.transactionStart();
    // Selects files that have a latest version and were either never saved or saved at a different
    // version.
    DataTable dt = GameManager.filedb.ExecuteQueryEx("select filename,latest,saved from filelist where latest != 0 and (saved is null or saved != latest)");
    if(dt.Rows.Count >0){
      float prgmax = dt.Rows.Count;
      if(SetProgressMax != null){
        SetProgressMax(prgmax);
      }
      if(SetProgressMsg != null){
        SetProgressMsg(OHDefines.LOADMSG_FILES);
      }

      for(int i = 0; i < prgmax; i++){
        if(SetProgressStep != null){
          SetProgressStep(i);
        }
        if(DataBar != null){
          RectTransform rt = DataBar.GetComponent<RectTransform>();
          // The bar is drawn before the download, so it shows the files finished so far: with 4
          // files it reads 0, 1/4, 2/4 and 3/4 and never fills inside the loop.
          rt.sizeDelta = new Vector2(DataBarWidth*i/prgmax,rt.sizeDelta.y);
        }

        int res = -1;
        string fn = (string)dt.Rows[i]["filename"];

        // live/ entries are fetched as the fixed COM_FILES set under that path.
        if(fn.StartsWith("live/")){
          yield return StartCoroutine(DlLives(fn,(int r)=>{
            res = r;
          }));
        }
        else{
          yield return StartCoroutine(m_con.DlData(fn,(int r)=>{
            res = r;
          }));
        }
        // Only a result of 0 marks the file saved, so failed files are selected again on the next
        // run.
        if(res == 0){
          GameManager.filedb.ExecuteNonQueryEx("update filelist set saved = latest where filename = '" + fn.Replace("'", "''") + "'");
        }
        else{
          print("savior DlDatas error:" + res + ":fn=" + fn);
        }
      }
    }
    // The transaction is committed and downloaded is set even when some files failed.
    GameManager.filedb.transactionCommit();
    GameManager.downloaded = true;
    PlayerPrefs.SetInt(OHDefines.DOWNLOADED,1);
  }

  private IEnumerator DlLives(string path,Action<int> callback){
    int res = -1;
    // Stops at the first failing file and reports its code; the callback gets 0 only when every
    // file succeeded.
    foreach(string fn in OHDefines.COM_FILES){
      yield return StartCoroutine(m_con.DlData(path+fn,(int r)=>{
        res = r;
      }));
      if(res != 0){
        print("savior DlLives error:fn" + path+fn);
        callback(res);
        yield break;
      }
    }
    callback(0);//all Downloaded
  }

  private IEnumerator FileDlSave(string path){
    yield return 0;
  }
}
