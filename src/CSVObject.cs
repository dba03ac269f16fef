/*
 * Parses delimited text into rows of string cells and reads single cells back as bool, integer,
 * floating-point or string values. SetData removes carriage returns, runs one character scan to
 * count rows so the jagged array can be sized, then runs the same state machine again to cut out
 * the cells. Fields are split on tab or comma. Leading spaces are skipped and trailing spaces are
 * trimmed from unquoted fields. Quoted fields are taken as-is up to a closing quote, and a
 * backslash shields the next character from ending a field. Each getter takes a row and column, or
 * uses the row in cursor, and returns a default instead of throwing for out-of-range or empty
 * cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class CSVObject
{
	/// <summary>
	/// Rows can have different lengths. The array stays null until a SetData call succeeds.
	/// </summary>
	private string[][] mValue;
	/// <summary>
	/// This is the row read by the single-argument getters. It defaults to 0 and is changed by
	/// SetCursor or by assigning it directly.
	/// </summary>
	public int cursor;

	//----------------------------------------------------------------
	public CSVObject(string tText)
	{
		// If parsing fails, mValue stays null, and every getter then returns false, 0 or null.
		this.SetData(tText, 0, false);
	}


	/*-----------------------------------------------------------*/
	public CSVObject(string tText, int tSplitCode)
	{
		this.SetData(tText, tSplitCode, false);
	}


	/*-----------------------------------------------------------*/
	public CSVObject(string tText, int tSplitCode, bool tReduce)
	{
		this.SetData(tText, tSplitCode, tReduce);
	}


	/*-----------------------------------------------------------*/
	public void SetCursor(int tCursor)
	{
		this.cursor = tCursor;
	}


	/*-----------------------------------------------------------*/
	////////////////////////////////////////////////////////////////
	// CSV構文解析（区切りは'\t'と','）
	// @param tText      解析対象のCSVのテキスト
	// @param tSplitCode スプリットコード（未使用）
	// @param tReduce    空データの後半部分を解析から削除（Numbers用）
	////////////////////////////////////////////////////////////////
	public bool SetData(string tText, int tSplitCode, bool tReduce)
	{
		// On empty input the method returns false without touching any rows parsed before.
		if( string.IsNullOrEmpty(tText) == true )
		{
			return false;
		}

		int i, j;

		{ // \rを除外する（\r\nは\nに変換、\rのみは除外）
			// "\r\n" becomes "\n" and a lone "\r" is dropped, so "a\rb" reads as "ab" and both
			// scans only need to handle '\n'.
			int len = tText.Length;
			int cursor = 0;
			char[] workArray = new char[len];
			
			for (i = 0; i < len; i++)
			{
 				char c = tText[i];
				if (c == '\r')
				{
					if (i + 1 < len)
					{
						if (tText[i + 1] == '\n')
						{
							workArray[cursor] = '\n';
							cursor += 1;
							i += 1;
						}
					}
				}
				else
				{
					workArray[cursor] = c;
					cursor += 1;
				}
			}
			tText = new string(workArray, 0, cursor);
		}

  	// tPhase is 0 between fields, 1 inside a field, and 2 after a closing quote. tAllmode marks a
  	// quoted field, and tSlashmode means the previous character was a backslash.
  	int tLength = tText.Length;
		int tLines = 0;
		int tPhase = 0;
		int tLineState = 0;
		bool tAllmode = false;
  	bool tSlashmode = false;
    char tChar = '\0';
    int tStart = 0;
    int tLast;

		// 行数を数える
		for (i = 0; i < tLength; i += 1)
  	{
  		tChar = tText[i];

			// This first pass only counts rows, and it follows the same rules as the extraction
			// pass so that the row count matches.
			if(tLineState == 0)
			{ // 行の開始
				tLineState = 1;
				tPhase = 0;
			}

	    switch(tPhase)
  		{
	      case 0:
	        { // 項目の開始
	          if(tChar == ' ')
	          { // 空白は除外する
	          }
	          else if(tChar == '\n')
	          {
	            tLines += 1;
	            tLineState = 0;
	          }
	          else if(tChar == '\t' || tChar == ',')
	          { // 空の項目
	          }
	          else if(tChar == '"')
	          { // Allモード
	            // A double quote at the start of a field begins quoted mode. In this mode
	            // delimiters and newlines are part of the value until an unescaped closing quote
	            // appears.
	            tPhase = 1;
	            tAllmode = true;
	            tSlashmode = false;
	          }
	          else
	          {
	            tPhase = 1;
	            tAllmode = false;
	            tSlashmode = false;
	          }
	        }
	        break;

	      case 1:
	        { // 項目内
	          if(tAllmode)
	          {
	            // A backslash shields only the next character. A \" therefore does not close the
	            // field, and the backslash itself stays in the stored text.
	            if(tChar == '\\')
	            {
	              tSlashmode = true;
	            }
	            else if(tSlashmode == false)
	            {
	              if(tChar == '"')
	              {
	                tPhase = 2;
	              }
	            }
	            else
	            {
	              tSlashmode = false;
	            }
	          }
	          else if(tChar == '\\')
	          {
	            tSlashmode = true;
	          }
	          else if(tSlashmode == false)
	          {
	            if(tChar == '\t' || tChar == ',')
	            {
	              tPhase = 0;
	            }
	            else if(tChar == '\n')
	            {
	              // A newline inside an unquoted field ends both the field and the row, unless it
	              // directly follows a backslash.
	              tPhase = 0;
	              tLines += 1;
	              tLineState = 0;
	            }
	          }
	          else
	          {
	            tSlashmode = false;
	          }
	        }
	        break;

	      case 2:
	        { // Allモード終了後は区切りまで読み飛ばす
	          // Characters after a closing quote are skipped up to the next delimiter or newline.
	          if(tChar == '\t' || tChar == ',' || tChar == '\n')
	          {
	            tPhase = 0;
	            if(tChar == '\n')
	            {
	              tLines += 1;
	              tLineState = 0;
	            }
	          }
	        }
	        break;
	    }
	  }

		// Text without a final newline still counts its last row: "a,b\nc" gives 2 rows, and "a\n"
		// gives 1.
		if(tLineState == 1) // CSVデータが「aaa」のように１行しか書いてない場合もある
		{ //最後に改行の無いCSVでは未登録の文字列が残っています。
			tLines += 1;
			tLineState = 0;
		}

    // Any non-empty text yields at least one row, so this is reached only when removing carriage
    // returns leaves nothing, as with the input "\r".
    if(tLines == 0)
    {
      return false;
    }
    
  	mValue = new string[tLines][];

		// Cells for the current row collect here. The list is cleared at the start of each row and
		// turned into an array when the row ends.
		var returnList = new System.Collections.Generic.List<string>();
		tLines = 0;

		tChar = ' ';
	    
	    tStart = 0;
	    
    tLineState = 0;
        
		for(i = 0;i < tLength;i += 1)
		{
  		tChar = tText[i];

			if(tLineState == 0)
			{
				returnList.Clear();
				tLineState = 1;
				tPhase = 0;
			}

	    switch(tPhase)
  		{
	      	case 0:
	      	{
	          if(tChar == ' ')
	          { // 空白は除外する
	          }
	          else if(tChar == '\n')
	          {
						// A newline reached in phase 0 closes the row without adding a trailing
						// empty cell. "a,\n" gives ["a"], and "a,,\n" gives ["a", ""].
						this.mValue[tLines] = returnList.ToArray();
						tLines += 1;
						tLineState = 0;
	          }
	          else if(tChar == '\t' || tChar == ',')
	          {
	            // A delimiter between fields adds an empty cell, so "a,,b" gives ["a", "", "b"].
	            returnList.Add(string.Empty);
	          }
	          else if(tChar == '"')
	          { // Allモード
	            tStart = i + 1;
	            tPhase = 1;
	            tAllmode = true;
	            tSlashmode = false;
	          }
	          else
	          {
	            // Spaces were skipped in phase 0, so an unquoted field starts at its first
	            // non-space character.
	            tStart = i;
	            tPhase = 1;
	          	tAllmode = false;
	            tSlashmode = false;
	          }
	        }
	        break;

	      // This label is phase 1, inside a field.
	      case 2 - 1:
	   		{
	   			if(tAllmode)
		        {
		        	if(tChar == '\\')
		        	{
		        		tSlashmode = true;
		        	}
		        	else if(tSlashmode == false)
		        	{
		        		if(tChar == '"')
		         		{
		          			if(i > tStart)
		          			{
		            			// The cell holds the raw text between the quotes, so "\"x,y\""
		            			// gives x,y. Any backslashes stay until GetString handles them.
		            			returnList.Add(tText.Substring(tStart, i - tStart));
		          			}
		          			else
		          			{
		            			returnList.Add(string.Empty);
		          			}
		          			tPhase = 2;
		        		}
		        	}
		        	else
		        	{
		        		tSlashmode = false;
		        	}
		    	}
		      	else if(tChar == '\\')
		      	{
		      		tSlashmode = true;
		      	}
		      	else if(tSlashmode == false)
		      	{
		        	switch(tChar)
		            {
			            case '\t':
			            case ',':
			            case '\n':
			              	{
			              		if(tStart < i)
			              		{
			                		tLast = i - 1;
			                		// Trailing spaces are trimmed back toward the field start, so
			                		// "ab  ," stores "ab".
			                		while(tLast >= tStart)
			                		{
			                  			if(tText[tLast] != ' ')
			                  			{
			                    			break;
			                  			}
			                  			tLast -= 1;
			                		}
			                		if(tLast >= tStart)
			                		{
			                			returnList.Add(tText.Substring(tStart, tLast - tStart + 1));
			                		}
			                		else
			                		{
			                  			returnList.Add(string.Empty);
			                		}
			                	}
			                	else if(tChar != '\n')
			                	{
			                  		returnList.Add(string.Empty);
			                	}

			                	if(tChar == '\t' || tChar == ',')
			                	{
			                  		tPhase = 0;
			                	}
			                	else if(tChar == '\n')
			                	{
			                  		tPhase = 0;

			                  		this.mValue[tLines] = returnList.ToArray();
			                  		tLines += 1;
					                tLineState = 0;
			                	}
			              	}
			                break;
			        }
			    }
			    else
			    {
			    	tSlashmode = false;
			    }
			  }
     		break;
     		
	      case 2:
	   		{
	        	// In phase 2 the quoted value was already added, so only a delimiter or newline
	        	// changes state. "\"ab\"cd,e" gives ["ab", "e"].
	        	switch(tChar)
	        	{
		        	case '\t':
		        	case ',':
		        	case '\n':
		          		{ 
		            		tPhase = 0;
		          			if (tChar == '\n')
		          			{
			            		this.mValue[tLines] = returnList.ToArray();
			            		tLines += 1;
					     		tLineState = 0;
					  		}
			  			}
			        break;
			   	}
			  }
	      	break;
	     }
	    }

  	// This closes a last row that has no final newline. "a,b" gives ["a", "b"] because the pending
  	// unquoted "b" is trimmed and added here. A quoted field was already added at its closing
  	// quote, so quoted mode adds nothing.
  	if(tLineState == 1)
  	{ // CSVデータの最後で文字列が途中状態で続いている時
			if(tAllmode == false)
			{
		  		if(tStart < i)
		  		{
		    		tLast = i - 1;
		    		while(tLast >= tStart)
		    		{
		      			if(tText[tLast] != ' ')
		      			{
		        			break;
		      			}
		      			tLast -= 1;
		    		}
		    		if(tLast >= tStart)
		    		{
		      			returnList.Add(tText.Substring(tStart, tLast - tStart + 1));
		    		}
		    		else
		    		{
		      			returnList.Add(string.Empty);
		    		}
		  		}
		  		else if(tChar != '\n')
		  		{
		    		returnList.Add(string.Empty);
		  		}
		  	}
		  	
      		this.mValue[tLines] = returnList.ToArray();
      		tLines += 1;
			tLineState = 0;
		}

		//---------------------------------------------------
		if(tReduce)
		{ // 余分な空データ削除
			// Reduction searches back from the end for the last row with any non-empty cell and
			// drops the rows after it. Rows ["a"], ["", ""], [] keep only ["a"]. If every row is
			// empty, tLast stays at tLines and nothing is dropped.
			tLast = tLines;
			for(j = tLines - 1;j >= 0;j -= 1)
			{
				int tColumns = mValue[j].Length;
				for(i = 0;i < tColumns;i += 1)
				{
					if(!string.IsNullOrEmpty(this.mValue[j][i]))
					{ // 一文字以上のデータがあり
						break;
					}
				}
				if(i < tColumns)
				{ // データ発見
					tLast = j + 1;
					break;
				}
			}

			if(tLast < tLines)
			{
	      	// The kept rows are copied cell by cell into new arrays of the same lengths.
	      	string[][] tNewValue = new string[tLast][];
	      	for(j = 0;j < tLast;j += 1)
	      	{
				int tColumns = mValue[j].Length;
				tNewValue[j]= new string[tColumns];
				for(i = 0;i < tColumns;i += 1)
				{
					tNewValue[j][i] = mValue[j][i];
				}
	      	}

	      	this.mValue = tNewValue;
	    	}
		}
		//---------------------------------------------------

		return true;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をBoolとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をBoolとして取得した値
	public bool GetBool(int r, int c)
	{
		return GetBoolean(r, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をBoolとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をBoolとして取得した値
	public bool GetBool(int c)
	{
		return GetBoolean(c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をBooleanとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をBooleanとして取得した値
	public bool GetBoolean(int r, int c)
	{
		if(this.mValue == null)
		{
		      return false;
		}
		// Out-of-range indices, a missing table and empty cells all give false.
		if(r < 0 || r >= this.mValue.Length)
		{
		      return false;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return false;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return false;
		}
		// Matching ignores case, and only "true" or "1" count as true. "TRUE" gives true, while
		// "yes" and "1.0" give false.
		tValue = tValue.ToLower();
		if(tValue.Equals("true") || tValue.Equals("1"))
		{
		      return true;
		}

		return false;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をBooleanとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をBooleanとして取得した値
	public bool GetBoolean(int c)
	{
		return GetBoolean(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をIntegerとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をIntegerとして取得した値
	public int GetInt(int r, int c)
	{
		if(this.mValue == null)
		{
		      return 0;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return 0;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return 0;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return 0;
		}
		// A trailing f or F is removed first, so values written like "2.5f" still parse.
		if(tValue[tValue.Length - 1] == 'f' || tValue[tValue.Length - 1] == 'F')
		{
		      tValue = tValue.Substring(0, tValue.Length - 1);
		}

		int tInt = 0;
		try
		{
		      // The value is parsed as a double with the invariant culture and then cast, which
		      // truncates toward zero. "2.9f" gives 2, "-1.5" gives -1, and "1e3" gives 1000.
		      tInt = (int)double.Parse(tValue, CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
		      // Text that fails to parse logs a warning and returns 0.
		      Debug.LogWarning(e.Message);
		}
		return tInt;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をIntegerとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をIntegerとして取得した値
	public int GetInt(int c)
	{
		return GetInt(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をLongとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をLongとして取得した値
	public long GetLong(int r, int c)
	{
		if(this.mValue == null)
		{
		      return 0;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return 0;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return 0;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return 0;
		}
		if(tValue[tValue.Length - 1] == 'f' || tValue[tValue.Length - 1] == 'F')
		{
		      tValue = tValue.Substring(0, tValue.Length - 1);
		}

		long tLng = 0;
		try
		{
		      // Same steps as GetInt, but the parsed double is truncated into a long.
		      tLng = (long)double.Parse(tValue, CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
		      Debug.LogWarning(e.Message);
		}
		return tLng;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をLongとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をLongとして取得した値
	public long GetLong(int c)
	{
		return GetLong(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をUintとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をUintとして取得した値
	public uint GetUint(int r, int c)
	{
		if(this.mValue == null)
		{
		      return 0;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return 0;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return 0;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return 0;
		}
		if(tValue[tValue.Length - 1] == 'f' || tValue[tValue.Length - 1] == 'F')
		{
		      tValue = tValue.Substring(0, tValue.Length - 1);
		}

		uint tUint = 0;
		try
		{
		      // Same steps as GetInt, but the parsed double is cast to uint.
		      tUint = (uint)double.Parse(tValue, CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
		      Debug.LogWarning(e.Message);
		}
		return tUint;
	}


	/// @brief  指定箇所の値をUintとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をUintとして取得した値
	public uint GetUint(int c)
	{
		return GetUint(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をFloatとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をFloatとして取得した値
	public float GetFloat(int r, int c)
	{
		if(this.mValue == null)
		{
		      return 0;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return 0;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return 0;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return 0;
		}
		if(tValue[tValue.Length - 1] == 'f' || tValue[tValue.Length - 1] == 'F')
		{
		      tValue = tValue.Substring(0, tValue.Length - 1);
		}

		float tFlt = 0;
		try
		{
		      // Parsed directly as float with the invariant culture, so "0.5f" gives 0.5.
		      tFlt = float.Parse(tValue, CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
		      Debug.LogWarning(e.Message);
		}
		return tFlt;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をFloatとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をFloatとして取得した値
	public float GetFloat(int c)
	{
		return GetFloat(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をDoubleとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をDoubleとして取得した値
	public double GetDouble(int r, int c)
	{
		if(this.mValue == null)
		{
		      return 0;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return 0;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return 0;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return 0;
		}
		if(tValue[tValue.Length - 1] == 'f' || tValue[tValue.Length - 1] == 'F')
		{
		      tValue = tValue.Substring(0, tValue.Length - 1);
		}

		double tDbl = 0;
		try
		{
		      // Parsed directly as double with the invariant culture after the optional f suffix
		      // is removed.
		      tDbl = Double.Parse(tValue, CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
		      Debug.LogWarning(e.Message);
		}
		return tDbl;
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をDoubleとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をDoubleとして取得した値
	public double GetDouble(int c)
	{
		return GetDouble(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をStringとして取得した値を返します。（r行c列）
	/// @param r 行
	/// @param c 列
	/// @return 指定箇所の値をStringとして取得した値
	public string GetString(int r, int c)
	{
		if(this.mValue == null)
		{
		      // A null result means the position does not exist, while an empty cell gives
		      // string.Empty.
		      return null;
		}
		if(r < 0 || r >= this.mValue.Length)
		{
		      return null;
		}
		if(c < 0 || c >= this.mValue[r].Length)
		{
		      return null;
		}

		string tValue = this.mValue[r][c];
		if(string.IsNullOrEmpty(tValue))
		{
		      return string.Empty;
		}
		int i;
		int tLength = tValue.Length;
		char[] tText = new char[tLength];
		char tChar;
		int tCursor = 0;
		for(i = 0;i < tLength;i += 1)
		{
  		tChar = tValue[i];

  		// Only \n, \t and \" are turned into a newline, a tab and a quote. A stored a\nb becomes
  		// a, a newline and b. Other backslash pairs and a final lone backslash are kept unchanged.
  		if(tChar == '\\' && i < tLength - 1 && tValue[i + 1] == 'n')
  		{
    		tText[tCursor] = '\n';
    		tCursor += 1;
    		i += 1;
		}
		else if(tChar == '\\' && i < tLength - 1 && tValue[i + 1] == 't')
		{
			tText[tCursor] = '\t';
			tCursor += 1;
			i += 1;
		}
		else if(tChar == '\\' && i < tLength - 1 && tValue[i + 1] == '"')
		{
			tText[tCursor] = '"';
			tCursor += 1;
			i += 1;
		}
		else
		{
    		tText[tCursor] = tChar;
    		tCursor += 1;
		}
	  }

	  return new string(tText, 0, tCursor);
	}


	/*-----------------------------------------------------------*/
	/// @brief  指定箇所の値をStringとして取得した値を返します。（cursor行c列）
	/// @param c 列
	/// @return 指定箇所の値をStringとして取得した値
	public string GetString(int c)
	{
		return GetString(this.cursor, c);
	}


	/*-----------------------------------------------------------*/
	/// @brief mValue配列の長さを返します。（行数が返ります）
	/// @return mValue配列の長さ（行数）
	public int Length
	{
		get
		{
			return GetLength();
		}
	}


	/*-----------------------------------------------------------*/
	/// @brief mValue配列の長さを返します。（行数が返ります）
	/// @return mValue配列の長さ（行数）
	public int GetLength()
	{
		if(this.mValue == null)
		{
			return 0;
		}

	    // This is 0 until a SetData call succeeds, and after a reduction it counts only the rows
	    // kept.
	    return this.mValue.Length;
	}


	/*-----------------------------------------------------------*/
	/// @brief mValue配列の列数（指定された行）を返します。
	/// @param tLine 行
	/// @return mValue配列の列数（指定された行）
	public int GetCount(int tLine)
	{
		if(this.mValue == null)
		{
		    return 0;
		}
		// Rows can differ in length, so this returns the cell count of one row, and 0 for a row
		// that does not exist.
		if(tLine < 0 || tLine >= this.mValue.Length)
		{
		    return 0;
		}

	   return this.mValue[tLine].Length;
	}


	/*-----------------------------------------------------------*/
	/// @brief mValue配列の列数（cursor行）を返します。
	/// @return mValue配列の列数（cursor行）
	public int GetCount()
	{
		if(this.mValue == null)
		{
		    return 0;
		}

	   // The cursor is not bounds-checked here, so it must be a valid row index.
	   return this.mValue[this.cursor].Length;
	}

}
