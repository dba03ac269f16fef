/*
 * Downloads a file in 1 MiB Range requests into a .part file beside localPath, yielding progress
 * after each chunk, then replaces localPath with it. A request error or a chunk that adds no bytes
 * deletes the partial file and yields the message as the last value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// 大きなファイルを分割（Range 指定）でダウンロードして localPath に保存する。
// 手で MoveNext して使う：Current が float の間は進捗（0～1）、float 以外はエラー（メッセージ）でそこで終わる。
// 最後まで float のまま終われば成功。途中のファイルは localPath + ".part" に置き、完了してから置き換える。
public static class SplitFileDownloader
{
	const int CHUNK_SIZE = 1024 * 1024;

	public static IEnumerator Execution(string url, string localPath)
	{
		string part = localPath + ".part";
		long total = -1;
		long received = 0;
		string error = null;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localPath)));
		using (FileStream file = new FileStream(part, FileMode.Create))
		{
			// total stays -1 until a reply gives the size, so at least one request always runs.
			while (total < 0 || received < total)
			{
				try
				{
					ReadChunk(url, received, file, ref total);
				}
				catch (Exception e)
				{
					error = e.Message;
					break;
				}
				if (file.Length == received && received < total)
				{
					error = "no data from " + url;
					break;
				}
				received = file.Length;
				// E.g. a 2.5 MiB file yields 0.4, 0.8, then 1.0.
				yield return total > 0 ? (float)received / total : 1f;
			}
		}
		if (error != null)
		{
			File.Delete(part);
			yield return error;
			yield break;
		}
		if (File.Exists(localPath))
		{
			File.Delete(localPath);
		}
		File.Move(part, localPath);
	}

	// from から CHUNK_SIZE バイトを受け取って file に書く。サーバーが Range を無視したら全体が届く。
	static void ReadChunk(string url, long from, Stream file, ref long total)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Range"] = "bytes=" + from + "-" + (from + CHUNK_SIZE - 1);
		using (WWW www = new WWW(url, null, headers))
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				throw new Exception(www.error);
			}
			string range;
			if (www.responseHeaders.TryGetValue("CONTENT-RANGE", out range))
			{
				total = long.Parse(range.Substring(range.LastIndexOf('/') + 1));
			}
			else
			{
				// Without Content-Range the reply is the whole file, so earlier bytes are dropped
				// and total becomes the written length, which ends the loop.
				file.SetLength(0);
			}
			file.Write(www.bytes, 0, www.bytes.Length);
			if (range == null)
			{
				total = file.Length;
			}
		}
	}
}
