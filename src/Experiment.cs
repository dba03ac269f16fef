/*
 * Holds test routines for sound, downloads, coroutines and scene loading. ExperimentBtn records a
 * start time, registers hogehoge as a listener and plays three sound effects. Update then stops
 * the first effect once three seconds have passed. The coroutines each start through
 * StartCoroutine. load, play, Play and start share mAudioSource: load must fill it before start
 * plays it.
 */
using UnityEngine;
using System.Collections;

public class Experiment : MonoBehaviour
{
	/// <summary>
	/// Handle of the Title scene load started by LoadScene, which is polled for progress.
	/// </summary>
	private AsyncOperation async;
	/// <summary>
	/// A value of 0 means no timer is running; startTimer sets this field and stopTimer clears it.
	/// </summary>
	float playsoundstart;	//	playSoundの処理開始時刻

	/*	実験的に作った関数	*/
	private IEnumerator ezdl(string fname)
	{
		Debug.Log( "ezdl->" + fname );

		string url = "http://192.168.11.47/" + fname ;
		Debug.Log( "ezdl:url=" + url );

		WWW www = new WWW(url);
		if( www == null )
		{
			Debug.Log( "ezdl:www is Null" );
			yield break;
		}
		Debug.Log( "ezdl:#01:www.isDone=" + www.isDone );
		// Yielding the WWW suspends the coroutine until the request finishes, so the next log
		// shows isDone as true.
		yield return www;
		Debug.Log( "ezdl:#02:www.isDone=" + www.isDone + ", error=" + www.error );

		// A null or empty error string counts as success.
		if( string.IsNullOrEmpty( www.error ) )
		{
			string path = Application.persistentDataPath + "/data/voice/";

			// File.Exists reports false for a directory path, so CreateDirectory runs on every
			// download; it leaves an existing folder unchanged.
			if( ! System.IO.File.Exists( path ) )
			{
				Debug.Log( "ezdl:#02.1:CreateDirectory:" + path );
				System.IO.Directory.CreateDirectory( path );
			}

			// The file is saved as data/voice/<fname>.android.unity3d, so "v001" becomes
			// data/voice/v001.android.unity3d.
			path += fname + ".android.unity3d" ;
			Debug.Log( "ezdl:#03:path=" + path );
			System.IO.File.WriteAllBytes( path, www.bytes );
			if( ! System.IO.File.Exists( path ) )
			{
				Debug.Log( "ezdl:Error:" + path + " Not Found!!" );
			}
			Debug.Log( "ezdl:#04:path=" + path + " is done" );
		}
		else
		{
			Debug.Log( "ezdl:#05:Error=" + www.error );
		}

		// Playback is requested whether or not the download succeeded.
		GameManager.playVoice( fname , false );

		Debug.Log( "<-ezdl" );
	}
	// Use this for initialization
	void Start ()
	{
		Debug.Log("Experiment:Start->");
	}

	// Update is called once per frame
	public void Update ()
	{
		// The effect is stopped once more than three seconds have passed since startTimer;
		// stopTimer resets the field to 0, so this fires only once per start.
		if( playsoundstart > 0.0f &&
			Time.time - playsoundstart > 3.0f )	//	3秒
		{
			Debug.Log(System.DateTime.Now + ":Experiment:Update:<<< TIMEOUT >>>");
			GameManager.stopSe( "se/se001_#000", null );
			stopTimer();
		}
	}

	float[] ConvertByteToFloat(byte[] array)
	{
		// Every four bytes become one float, and leftover bytes are ignored, so 10 bytes give 2
		// floats.
		float[] floatArr = new float[array.Length / 4];
		for (int i = 0; i < floatArr.Length; i++) {
			// Each group is read as big-endian: on little-endian hardware the four bytes are
			// reversed in place, which changes the caller's array.
			if (System.BitConverter.IsLittleEndian)
				System.Array.Reverse(array, i * 4, 4);
			// バイト配列をfloatに変換
			floatArr[i] = System.BitConverter.ToSingle(array, i * 4);
		}
		return floatArr;
	} 

	void notuse()
	{
		string path = "file://" + Application.persistentDataPath + "/data/bgm99.mp3";
		Debug.Log( "PlaySound:path=" + path );
		byte[] data = System.IO.File.ReadAllBytes( path );
		if( data == null )
		{
			Debug.Log( "PlaySound:data is Null" );
			return;
		}

		Debug.Log( "PlaySound:f is " + data.Length );
		
		float[] f = ConvertByteToFloat( data );
		if( f == null )
		{
			Debug.Log( "PlaySound:f is Null" );
			return ;
		}

		Debug.Log( "PlaySound:f is " + f.Length );

		// Creates a mono, non-streamed clip at 44100 Hz with one sample per float.
		AudioClip clip = AudioClip.Create("testSound", f.Length, 1, 44100, false,false);
		clip.SetData(f, 0);
	}

	private IEnumerator PlaySound()
	{
		Debug.Log( "PlaySound->" );

		string soundFile = "bgm99.mp3" ;
		//--------------------
		// 音楽ファイルのロード処理
		//--------------------
		string path = "file://" + Application.persistentDataPath + "/data/" + soundFile;
		Debug.Log( "PlaySound:path=" + path );

		WWW www = new WWW( path );
		if( www == null )
		{
			Debug.Log( "PlaySound:www is Null" );
			yield break;
		}

		yield return www ;

		// Creates a 3D, streamed clip, decoded as MPEG.
		AudioClip clip = www.GetAudioClip( true, true, AudioType.MPEG );	// AudioClip作る
		if( clip == null )
		{
			Debug.Log( "PlaySound:clip is Null" );
			yield break;
		}

		//--------------------
		// サウンドの再生処理
		//--------------------
		GameObject soundPlayerObj = new GameObject("SoundPlayer");	// 音楽再生用ゲームオブジェクト作る
		if( soundPlayerObj == null )
		{
			Debug.Log( "PlaySound:soundPlayerObj is Null" );
			yield break;
		}

		AudioSource audioSource = soundPlayerObj.AddComponent<AudioSource>();	// ここでAudioSourceを作りClipを再生
		if( audioSource == null )
		{
			Debug.Log( "PlaySound:audioSource is Null" );
			yield break;
		}

		audioSource.clip = clip;
		audioSource.Play ();
		
		Debug.Log( "<-PlaySound" );
	}

	private IEnumerator LoadScene()
	{
		Debug.Log("Experiment:LoadScene->");

		// Progress runs from 0 to 1 and is logged as a percentage.
		async = Application.LoadLevelAsync("Title");

		while (!async.isDone) {
			Debug.Log(async.progress * 100 + "%");
			// WaitForSeconds(0) still yields, so progress is logged about once per frame.
			yield return new WaitForSeconds(0f);
		}

		Debug.Log("done=" + async.progress * 100 + "%");
		Debug.Log("Experiment:Update:isDone=" + async.isDone);

		yield return async ;
	}

	IEnumerator testCoroutine2()
	{
		Debug.Log(System.DateTime.Now + ":Experiment:testCoroutine2->" );
		for( int i = 0 ; i < 5 ; i++ )
		{
			Debug.Log(System.DateTime.Now + ":Experiment:testCoroutine2(" + i + ")->" );
			// Thread.Sleep blocks the main thread for one second, then WaitForSeconds lets frames
			// run for three more. Five steps take about twenty seconds.
			System.Threading.Thread.Sleep(1000);
			Debug.Log(System.DateTime.Now + ":<-Experiment:testCoroutine2(" + i + ")" );
			yield return new WaitForSeconds(3);
		}
		Debug.Log(System.DateTime.Now + ":<-Experiment:testCoroutine2" );
	}
				
	IEnumerator testCoroutine()
	{
		Debug.Log(System.DateTime.Now + ":Experiment:testCoroutine->" );
		Debug.Log(System.DateTime.Now + ":1" );
		Debug.Log(System.DateTime.Now + ":2" );
		// The logs ":1" and ":2" appear in the starting frame, and ":3" appears one frame later.
		yield return null;
		Debug.Log(System.DateTime.Now + ":3" );
		Debug.Log(System.DateTime.Now + ":\t<-Experiment:testCoroutine" );
		yield return null;
	}
			
	IEnumerator testCoroutineX()
	{
 		Debug.Log(System.DateTime.Now + ":Experiment:testCoroutineX->" );
		// StartCoroutine runs testCoroutine up to its first yield before returning, so those logs
		// come before the exit log here.
		StartCoroutine(testCoroutine());
		Debug.Log(System.DateTime.Now + ":\t<-Experiment:testCoroutineX" );
		yield return null;
	}
	
	void hoge( MediaPlayer mp )
	{
		Debug.Log(System.DateTime.Now + ":Experiment:hoge->" + mp.name );
		
		Destroy(mp.gameObject);
		Destroy(mp);
		Debug.Log(System.DateTime.Now + ":<-Experiment:hoge" );
	}
	void hogehoge( MediaPlayer mp )
	{
		Debug.Log(System.DateTime.Now + ":Experiment:hogehoge->" + mp.name );
		Debug.Log(System.DateTime.Now + ":<-Experiment:hogehoge" );
	}
	void hogehogehoge( MediaPlayer mp )
	{
		Debug.Log(System.DateTime.Now + ":Experiment:hogehogehoge->" + mp.name + ", tag=" + mp.tag);
		Debug.Log(System.DateTime.Now + ":<-Experiment:hogehogehoge" );
	}

	/// <summary>
	/// load assigns the source and its clip, and start plays it, so start needs a finished load.
	/// </summary>
	AudioSource mAudioSource;
	WWW www;
	/// <summary>
	/// Chooses Play's branch: true runs load and start directly, false goes through play, which
	/// runs the same two steps.
	/// </summary>
	bool isAsync = false ;

	void start()
	{
		mAudioSource.Play();
		Debug.Log("\tPlay");
	}

	/*	mp3読み込み＋オーディオクリップ作成	*/
	private IEnumerator load(string filename)
	{
		Debug.Log("#06");
		string path = "file://" + Application.persistentDataPath + "/data/" + filename ;
		www = new WWW( path );
		if( www == null )
		{
			yield break;
		}

		Debug.Log("#07:" + www.isDone );
		yield return www ;
		Debug.Log("#08:" + www.isDone );

		AudioClip clip = www.GetAudioClip( true, true, AudioType.MPEG );	// ここでmp3読み込んでAudioClip作る => #09へ
		if( clip == null )
		{
			Debug.Log( "PlaySound:clip is Null" );
			yield break;
		}

		GameObject soundPlayerObj = new GameObject("SoundPlayer");
		if( soundPlayerObj == null )
		{
			Debug.Log( "PlaySound:soundPlayerObj is Null" );
			yield break;
		}

		mAudioSource = soundPlayerObj.AddComponent<AudioSource>();	// ここでAudioSourceを作りClipを再生
		if( mAudioSource == null )
		{
			Debug.Log( "PlaySound:audioSource is Null" );
			yield break;
		}

		mAudioSource.clip = clip;

		Debug.Log("#09");
	}

	private IEnumerator play(string filename)
	{
		Debug.Log("#10");
		// Yielding the nested coroutine waits until load has finished, so mAudioSource is set
		// before start.
		yield return StartCoroutine(load(filename) );
		Debug.Log("#11");

		start();

		Debug.Log("#12");
		yield return null ;
	}

	private IEnumerator Play(string path)
	{
		Debug.Log("#03");
		if( isAsync )
		{
			// load/startを分ける場合はこの分岐
			yield return StartCoroutine(load(path) );
			Debug.Log("#04");

			start();
		}
		else
		{
			// 同じならこっち
			yield return StartCoroutine(play(path) );
		}
		// One more frame passes before the final log.
		yield return null ;

		Debug.Log("#05");
	}

	private void	startTimer()
	{
		playsoundstart = Time.time;
	}
	private void	stopTimer()
	{
		playsoundstart = 0.0f;
	}

	/// <summary>
	/// Starts the three-second timer that Update watches, then plays three effects in a row.
	/// </summary>
	public void ExperimentBtn()
	{
		Debug.Log(System.DateTime.Now + ":Experiment:ExperimentBtn->" );

		startTimer();

		GameManager.setMpStartListener( hogehoge );

		GameManager.playSe( "se/se001" , "#000" );
		GameManager.playSe( "se/se002" , "#002" );
		GameManager.playSe( "se/se003" , "#003" );

		Debug.Log(System.DateTime.Now + ":<-Experiment:ExperimentBtn" );
	}
}
