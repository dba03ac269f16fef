/*
 * Keeps lists of animated and particle objects, finds them by name and turns a command string into
 * calls on their station components. Subclasses fill the lists in add. Their action must run the
 * base version first, so aniParam is set before setAction reads it. setFind leaves its result in
 * the shared fields gameobj, infoState, aniStAnt and aniStPat, which the getters then return.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

	/// <summary>
	/// アニメーションコントローラースクリプト
	/// _Live2Dと紐付きするときはGameCtrで、AniControllerをインスタンス化してください
	/// </summary>
	public class AniController{

		/// <summary>モデルイベントを取得</summary>
		protected EventSystem evSystem;
		/// <summary>対象のオブジェクトをいれておく</summary>
		protected GameObject gameobj;
		/// <summary>オブジェクトの状態を取得</summary>
		protected AniParameter infoState;

		/// <summary>State、受け取り用パラメータ</summary>
		protected AniParameter aniParam;
		/// <summary>D&Dされたオブジェクトリスト</summary>
		protected List<AniStAnimator> aniListStAnt;
		protected AniStAnimator aniStAnt;

		/// <summary>D&Dされたオブジェクトリスト</summary>
		protected List<AniStParticle> aniListStPat;
		protected AniStParticle aniStPat;

		/// <summary>endEventのdelegate</summary>
		public delegate void endEvent(bool isAction);
		
		
		/// <summary>
		/// If evname is given, it must name an existing scene object that carries an EventSystem;
		/// with null, no event system is looked up.
		/// </summary>
		public AniController(string evname = null){
			// イベントシステムの取得
			evSystem = null;
			if(evname != null){
				evSystem = GameObject.Find(evname).GetComponent<EventSystem>();
			}

			// Animator Control 使用時
			gameobj = null;
			infoState = null;

			// Animator Control 使用時
			aniParam = null;
			aniListStAnt	= new List<AniStAnimator>();
			aniStAnt		= null;

			// Particle Control 使用時
			aniListStPat	= new List<AniStParticle>();
			aniStPat		= null;

		}

		/// <summary>
		/// オブジェクトが見つからない場合のログを出力します。
		/// </summary>
		/// <param name="name">Name.</param>
		protected void nullOutputLog(string name){
			Debug.Log(name+" : Not find. or, This Object is null.");
		}

		/// <summary>
		/// 子オブジェクトを初期化(初期回転値)してリストに投げます。
		/// </summary>
		/// <param name="childgobj">Childgobj.</param>
		/// <param name="strcount">Strcount.</param>
		protected void setParent(GameObject childgobj, string strcount, bool isParticle = false){
			// Inserts a new wrapper object between the child and its parent, so later flips can
			// scale the wrapper and leave the child's own transform alone; the child must already
			// have a parent.
			GameObject pgobj = childgobj.transform.parent.gameObject;

			GameObject newparent = new GameObject("parent"+strcount);
			newparent.transform.parent = pgobj.transform;
			newparent.transform.localPosition = new Vector3(childgobj.transform.localPosition.x,childgobj.transform.localPosition.y,childgobj.transform.localPosition.z);
			if(!isParticle){
				// Animators get an unrotated wrapper, while particles keep their rotation on the
				// wrapper; either way the child ends with identity local position, rotation and
				// scale, so an animator's earlier local rotation is dropped.
				newparent.transform.localRotation = Quaternion.Euler(0f,0f,0f);
			}else{
				newparent.transform.localRotation = Quaternion.Euler(childgobj.transform.localEulerAngles.x,childgobj.transform.localEulerAngles.y,childgobj.transform.localEulerAngles.z);
			}
			newparent.transform.localScale = new Vector3(1f,1f,1f);
			
			childgobj.transform.parent = newparent.transform;
			childgobj.transform.localPosition = new Vector3(0f,0f,0f);
			childgobj.transform.localRotation = Quaternion.Euler(0f,0f,0f);
			childgobj.transform.localScale = new Vector3(1f,1f,1f);
		}

		/// <summary>
		/// オブジェクト名からリスト内のポインタを取得し、そこにあるオブジェクト情報に関数ポインタを移動します。
		/// </summary>
		protected bool setFind(string name){
			bool bl = false;
			// Both results are cleared first, so a failed search makes getGameObject and getState
			// return null. The animator list is searched before the particle list, so a name in
			// both resolves to the animator, and a hit there leaves aniStPat as it was.
			gameobj = null;
			infoState = null;
			
			if(bl == false){
				aniStAnt = aniListStAnt.Find( (AniStAnimator asa) => asa.name == name );
				if(aniStAnt != null){
					gameobj		= aniStAnt.gameObject;
					infoState	= aniStAnt.getState();
					bl = true;
				}
			}
			if(bl == false){
				aniStPat = aniListStPat.Find( (AniStParticle sps) => sps.name == name );
				if(aniStPat != null){
					gameobj		= aniStPat.gameObject;
					infoState	= aniStPat.getState();
					bl = true;
				}
			}

			if(bl == false){
				nullOutputLog(name);
			}

			return bl;
		}

		/// <summary>
		/// オブジェクト名からリスト内のindex番号を取得し、インデックス番号を返します。
		/// </summary>
		protected int setFindIndex(string name){
			int index = -1;
			bool bl = false;

			if(bl == false){
				// The returned index belongs to whichever list matched first, so it alone does not
				// tell which list it came from; -1 means neither. With duplicate names, the first
				// position is returned.
				index = aniListStAnt.FindIndex( (AniStAnimator ss) => ss.name == name );
				if(index != -1){
					bl = true;
				}
			}
			if(bl == false){
				index = aniListStPat.FindIndex( (AniStParticle ss) => ss.name == name );
				if(index != -1){
					bl = true;
				}
			}

			if(bl == false){
				nullOutputLog(name);
			}
	
			return index;
		}

		/// <summary>
		/// オブジェクト選択使用命令文用関数 - ctrから渡される文字列をswitch(比較)してオブジェクトに動作を指示します。
		/// </summary>
		protected void setAction<T>(T ss, string ctr)where T:AniStation{
			// Speed commands scale aniParam.speed in place before playing, so the caller's
			// parameter object keeps the new value: with speed 1, playforward plays at 2 and skip
			// at 100. Unknown commands do nothing.
			switch(ctr){
				case "play":
					ss.play(aniParam);
					break;
				case "stop":
					ss.stop();
					break;
				case "playback":
					aniParam.speed = aniParam.speed*-1.0f;
					ss.play(aniParam);
					break;
				case "playforward":
					aniParam.speed = aniParam.speed*2.0f;
					ss.play(aniParam);
					break;
				case "skip":
					aniParam.speed = aniParam.speed*100.0f;
					ss.play(aniParam);
					break;
                case "reverseLR":
					// Flips are skipped when the parameter marks UI, because UI objects get no
					// wrapper in add and the flip would scale their real parent.
					if(!aniParam.isUGUI){ss.reverseplay("LR",aniParam);}
					break;
				case "reverseUD":
					if(!aniParam.isUGUI){ss.reverseplay("UD",aniParam);}
					break;
				case "reverseUDLR":
					if(!aniParam.isUGUI){ss.reverseplay("UDLR",aniParam);}
					break;
				case "visible":
					ss.setVisible(aniParam);
					break;
				case "loop":
					ss.setLoop(aniParam);
					break;
				case "reset":
					ss.reset(aniParam);
					break;
				default:
				break;
			}
		}

		/// <summary>
		/// オブジェクトへ使用命令文用関数 - 外から呼ばれる機能です。
		/// </summary>
		public virtual void action(string name, string ctr, AniParameter pm = null){
			if(pm == null){
				pm = new AniParameter();
			}
			aniParam = pm;
		}

		/// <summary>
		/// 指定したオブジェクトのゲームオブジェクトを取得する
		/// </summary>
		public GameObject getGameObject(string name){
			setFind(name);
			return gameobj;
		}

		/// <summary>
		/// 指定したオブジェクトの状態を取得する
		/// </summary>
		public AniParameter getState(string name){
			setFind(name);
			return infoState;
		}

		/// <summary>
		/// オブジェクトの管理インデックス番号を表示する。
		/// </summary>
		public void listIndexView(){
			Debug.Log("==== Animator Set list index ====");
			foreach(AniStAnimator ss in aniListStAnt){
				Debug.Log (setFindIndex(ss.name) + " : "+ss.name);
			}
			Debug.Log ("==== Particle Set list index ====");
			foreach(AniStParticle ss in aniListStPat){
				Debug.Log (setFindIndex(ss.name) + " : "+ss.name);
			}
			Debug.Log ("==== end ====");
		}

	}
