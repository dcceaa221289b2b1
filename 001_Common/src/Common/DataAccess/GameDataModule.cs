/*
 * Loads encrypted comma-separated table files into typed lists of row objects and keeps them in
 * one static dictionary keyed by table name, so later lookups need no reload. Each loader opens
 * CSV_DIRECTORY_PATH + tableName + ".oyaji" through FileEncoder and gets a decrypted StreamReader.
 * It turns each line into a new T by writing columns into T's public fields by position, then
 * stores the resulting List<T> under the table name. The synchronous loaders read the whole file
 * or a line range at once, while the coroutine loader reads line by line and can pause a frame and
 * invoke a callback. GetData and the Find/FindAll helpers read that dictionary back, and
 * DeleteData empties it, so a table must be loaded before it is queried.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.IO;
using LitJson;
using System.Linq;
using System.Reflection;

namespace Common.DataAccess
{
		/// <summary>
		/// Every member is static, so stored tables are shared by all callers and outlive any
		/// instance of this component; loading the same table name again replaces the earlier list.
		/// </summary>
		public class GameDataModule : MonoBehaviour
		{

				//	ロードデータ格納ディクショナリ
				private static IDictionary loadData = new Dictionary<string, IList> ();
		
		
				//	改行コード
				private const string END_LINE_CODE = "\r\n";
				//	コンマ
				private const char END_COLUMN_CODE = ',';
		
		
				//	<summary>
				//	Master から データをロードし、
				//	ListType:T の List を loadDataへ格納。
				//	
				//	tableName:読み込みファイル名。
				//	
				//	startSlice:読み込みスタート位置。
				//	endSlice:読み込み終了位置。
				//	
				//	（改行コードは \r\n　を採用）
				//	</summary>
		
				/// <summary>
				/// The EXTENTION.
				/// </summary>
				private const string EXTENTION = ".oyaji";
		
				/// <summary>
				/// Reads the whole file and splits it on \r\n with empty entries removed, so blank
				/// lines, including a trailing one, produce no rows. Any failure while opening or
				/// decrypting is logged and the method returns with loadData unchanged.
				/// </summary>
				public static void LoadData<T> (string tableName) where T : new()
				{
						//oyajiファイル読み込み
						string[] records = null;

						StreamReader sr = null;

						try {
								FileInfo fi = new FileInfo (CommonConst.CSV_DIRECTORY_PATH + tableName + EXTENTION);

								FileEncoder fe = new FileEncoder ("<file-encoder-key>");

								sr = fe.DecryptoReadFile (fi.OpenRead ());

								// The encoder is disposed as soon as it has handed back the
								// reader; the reader itself stays open until parsing below is
								// done.
								fe.Dispose ();
								fe = null;

								fi = null;

								// A null reader is turned into an exception so it takes the same
								// log-and-return path as any other open failure.
								if (sr == null) {
										throw new Exception ("GameDataModule::LoadData : [file open error] : " + tableName);
								}

								records = sr.ReadToEnd ().Split (new string[]{END_LINE_CODE}, StringSplitOptions.RemoveEmptyEntries);

						} catch (Exception ex) {
								Debug.Log (ex.Message + "\n[Stack Trace]" + ex.StackTrace);
								return;
						}
			
			
						// Per-field conversion errors are caught and logged inside
						// StringToMasterData, so a bad value does not stop the table from being
						// stored.
						List<T> list = StringToMasterData <T> (records);

						//	ディクショナリへ格納
						//	ファイル名がキー
						loadData [tableName] = list;

						sr.Close ();
			
						sr.Dispose ();
						sr = null;

						list = null;
				}
		
		
				/// <summary>
				/// Loads the data.
				/// </summary>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				/// <param name="tableName">Table name.</param>
				/// <param name="startSlice">Start slice.</param>
				/// <param name="endSlice">End slice.</param>
				public static void LoadData<T> (string tableName, int startSlice, int endSlice) where T : new()
				{
						//oyajiファイル読み込み
						//1行ずつ読む
						string[] records = null;

						StreamReader sr = null;

						try {

								FileInfo fi = new FileInfo (CommonConst.CSV_DIRECTORY_PATH + tableName + EXTENTION);

								FileEncoder fe = new FileEncoder ("<file-encoder-key>");

								sr = fe.DecryptoReadFile (fi.OpenRead ());
				
								List<string> list = new List<string> ();
				
								int count = 0;
								// count carries over from the skip loop into the read loop, which
								// makes endSlice an absolute line index rather than a row count.
								for (; count < startSlice; count++) {
										sr.ReadLine ();
								}
								for (; count <= endSlice; count++) {
										list.Add (sr.ReadLine ());
								}
				
								records = list.ToArray ();

								fi = null;

								fe.Dispose ();
								fe = null;

						} catch (Exception ex) {
								Debug.Log (ex.Message + "\n[Stack Trace]" + ex.StackTrace);
								return;
						}
			
						List<T> list_ = StringToMasterData <T> (records);

						//	ディクショナリへ格納
						//	ファイル名がキー
						loadData [tableName] = list_;

						sr.Close ();
			
						sr.Dispose ();
						sr = null;
						list_ = null;
				}
		
		
				/// <summary>
				/// Strings to master data.
				/// </summary>
				/// <returns>The to master data.</returns>
				/// <param name="records">Records.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				private static List<T> StringToMasterData<T> (string[] records) where T : new()
				{
						// Builds one T per record by pairing the i-th comma-separated column with
						// the i-th public field returned by GetFields; extra columns or extra
						// fields are ignored. For example, with fields id(int), name(string) and
						// note(string), the record "3,Sword,,10" gives id 3 through
						// Convert.ChangeType, name "Sword" and note null, and the fourth column is
						// dropped.
						FieldInfo[] fieldInfoList = null;
			
						List<T> masterList = new List<T> ();
			
						T t = new T ();
						object paramObj = null;
						string[] record = null;

						for (int recordIndex = 0; recordIndex < records.Length; recordIndex++) {
								t = new T ();
								paramObj = t;
				
								fieldInfoList = t.GetType ().GetFields ();

								// StringSplitOptions.None keeps empty columns so positions stay
								// aligned: "a,,c" gives three columns, the middle one empty.
								record = records [recordIndex].Split (new char[]{','}, StringSplitOptions.None);

								for (int fieldIndex = 0; fieldIndex < fieldInfoList.Length && fieldIndex < record.Length; fieldIndex++) {

										if (record == null) {

												continue;
										}

										try {
												// An empty column writes null into the field,
												// whatever its type.
												if (string.IsNullOrEmpty (record [fieldIndex])) {
														fieldInfoList [fieldIndex].SetValue (paramObj, null);
												} else if (fieldInfoList [fieldIndex].FieldType == typeof(string)) {

														// In string fields, the two-character sequence
														// backslash-n from the file becomes a real line
														// break.
														fieldInfoList [fieldIndex].SetValue (paramObj, record [fieldIndex].Replace ("\\n", "\n"));

												} else if (fieldInfoList [fieldIndex].FieldType == typeof(char[])) {

														fieldInfoList [fieldIndex].SetValue (paramObj, record [fieldIndex].ToCharArray ());

												} else {
														// Other types, such as int, float or bool, go
														// through Convert.ChangeType; text that cannot be
														// converted throws and is caught below.
														fieldInfoList [fieldIndex].SetValue (paramObj, Convert.ChangeType (record [fieldIndex], fieldInfoList [fieldIndex].FieldType));
												}
										} catch (Exception ex) {
												// A failed field is logged with its name, type and
												// raw value and left as the fresh instance had it;
												// the remaining fields are still filled and the row
												// is still added.
												Debug.Log ("error:" + ex.Message + "\n[Stackj Trace]" + ex.StackTrace + "\nmember_name:" + fieldInfoList [fieldIndex].Name + "\nmember_type:" + fieldInfoList [fieldIndex].FieldType.ToString () + "\nvalue:" + (record [fieldIndex] == null ? "null" : record [fieldIndex].ToString ()));
										}
								}
				
				
								masterList.Add ((T)paramObj);
						}

						fieldInfoList = null;
						paramObj = null;
						record = null;
			
						return masterList;
				}
		
				//--------------------------------
				// 非同期読込対応
				//--------------------------------
		
				/// <summary>
				/// Loads the data async.
				/// </summary>
				/// <returns>The data async.</returns>
				/// <param name="tableName">Table name.</param>
				/// <param name="frameLimit">Frame limit.</param>
				/// <param name="callBack">Call back.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static IEnumerator LoadDataAsync<T> (string tableName, int frameLimit, LoadCallBack callBack) where T : new()
				{
						//oyajiファイル読み込み
						//1行ずつ読む
						StreamReader reader = null;
			
						// Coroutine form: opening and decrypting happen inside try, and on failure
						// the coroutine ends without storing anything or calling callBack. Rows
						// are parsed the same way as in StringToMasterData, but inline, so the
						// list can be built across frames.
						try {
								FileInfo fileInfo = new FileInfo (CommonConst.CSV_DIRECTORY_PATH + tableName + EXTENTION);

								FileEncoder encoder = new FileEncoder ("<file-encoder-key>");

								reader = encoder.DecryptoReadFile (fileInfo.OpenRead ());
								
						} catch (Exception openError) {
								Debug.Log (openError.Message + "\n[Stack Trace]" + openError.StackTrace);
								yield break;
						}
			
						int loopCounter = 0;
			
						FieldInfo[] tmpInfoiList = null;
			
						List<T> masterList = new List<T> ();
			
						object paramObj = null;
			
						string[] record = null;
			
						string line = null;
			
						while (true) { //終了条件はbreak
								line = reader.ReadLine ();//1行を得る
								// The first null or empty line ends reading, so rows after a blank
								// line in the middle of the file are not loaded.
								if (string.IsNullOrEmpty (line)) { //nullか?
										break;
								}//終了処理
				
								// Without options this split still keeps empty columns, so "1,,3"
								// gives three columns.
								record = line.Split (new char[]{','});//カンマ（複数かもしれないが。。。）で区切り、配列に格納

								paramObj = new T ();
								tmpInfoiList = paramObj.GetType ().GetFields ();
				
								for (int fieldIndex = 0; fieldIndex < tmpInfoiList.Length && fieldIndex < record.Length; fieldIndex++) {
										try {

												if (string.IsNullOrEmpty (record [fieldIndex])) {
														tmpInfoiList [fieldIndex].SetValue (paramObj, null);
												} else if (tmpInfoiList [fieldIndex].FieldType == typeof(string)) {

														// Unlike the synchronous parser, backslash-n
														// sequences in strings are stored as they are.
														tmpInfoiList [fieldIndex].SetValue (paramObj, record [fieldIndex]);

												} else if (tmpInfoiList [fieldIndex].FieldType == typeof(char[])) {

														tmpInfoiList [fieldIndex].SetValue (paramObj, record [fieldIndex].ToCharArray ());

												} else { //変数のタイプに合わせて読めるように変換＆セットする
														tmpInfoiList [fieldIndex].SetValue (paramObj, Convert.ChangeType (record [fieldIndex], tmpInfoiList [fieldIndex].FieldType));
												}
										} catch (Exception error) {
												Debug.Log ("error:" + error.Message + "\n" + tmpInfoiList [fieldIndex].Name + ":" + record [fieldIndex] + "\ntype:" + tmpInfoiList [fieldIndex].FieldType.ToString ());
												// A conversion failure here ends the whole
												// coroutine: the rows built so far are not stored
												// and callBack is not invoked.
												yield break;
										}
								}
				
								masterList.Add ((T)paramObj);//	リストへ構築したオブジェクトを格納
					
								loopCounter++;
					
								// A frameLimit of zero or less never yields; a positive value
								// yields a frame when loopCounter reaches it, for example after
								// the 100th row for frameLimit 100.
								if (frameLimit > 0 && frameLimit == loopCounter) {
										yield return null;
								}
						}
				
						//	ディクショナリへ格納
						//	ファイル名がキー
						loadData [tableName] = masterList;
			
						// The table is stored before the reader is closed and callBack runs, so
						// the callback can already read it through GetData.
						reader.Close ();
						reader.Dispose ();
						if (callBack != null) {
								callBack.Invoke ();
						}
				}
		
		
				/// <summary>
				/// Loads the data async.
				/// </summary>
				/// <returns>The data async.</returns>
				/// <param name="tableName">Table name.</param>
				/// <param name="frameLimit">Frame limit.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static IEnumerator LoadDataAsync<T> (string tableName, int frameLimit) where T : new()
				{
						MonoBehaviour behavior = new MonoBehaviour ();
						// Delegates to the main coroutine with no callback and waits for it to
						// finish.
						yield return behavior.StartCoroutine (LoadDataAsync <T> (tableName, frameLimit, null));
				}
		
		
				/// <summary>
				/// Loads the data async.
				/// </summary>
				/// <returns>The data async.</returns>
				/// <param name="tableName">Table name.</param>
				/// <param name="callBack">Call back.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static IEnumerator LoadDataAsync<T> (string tableName, LoadCallBack callBack) where T : new()
				{
						MonoBehaviour behavior = new MonoBehaviour ();
						// A frameLimit of 0 means the load never yields between rows; callBack
						// still runs at the end.
						yield return behavior.StartCoroutine (LoadDataAsync <T> (tableName, 0, callBack));
				}
		
		
				/// <summary>
				/// Loads the data async.
				/// </summary>
				/// <returns>The data async.</returns>
				/// <param name="tableName">Table name.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static IEnumerator LoadDataAsync<T> (string tableName) where T : new()
				{
						MonoBehaviour behavior = new MonoBehaviour ();
						// Plain form: no yielding between rows and no callback.
						yield return behavior.StartCoroutine (LoadDataAsync <T> (tableName, 0, null));
				}
		
		
				/// <summary>
				/// バイトマスター: byuteMaster が読み込まれてるので、byteMaster = GameDataModule.GetData<byteMaster>("byteMaster")　みたいに使えます
				/// Gets the data.
				/// </summary>
				/// <returns>The data.</returns>
				/// <param name="tableName">Table name.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static List<T> GetData<T> (string tableName)
				{
						//	ロードディクショナリが空でなければ
						if (!CommonUtil.IsEmpty (loadData, tableName)) {
								// The cast throws InvalidCastException if the table was loaded
								// with a row type other than T.
								return (List<T>)loadData [tableName];
						}
			
						// Returns null, not an empty list, when CommonUtil.IsEmpty reports the
						// entry as empty, so callers must check the result.
						return null;
				}
		
				/// <summary>
				/// Deletes the data.
				/// </summary>
				public static void DeleteData ()
				{
					
						// Removes every loaded table at once; there is no per-table removal.
						if (loadData != null && loadData.Count > 0) {
				
								loadData.Clear ();
						}
			
						return;
				}
		
		
		
				//--------------------------------
				// LINQクエリ対応
				//--------------------------------
		
				/// <summary>
				/// Find the specified tableName and condition.
				/// </summary>
				/// <param name="tableName">Table name.</param>
				/// <param name="condition">Condition.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static T Find<T> (string tableName, Func<T, bool> condition) where T : new()
				{
						// Returns the first row, in list order, for which condition is true. When
						// tableName is empty, condition is null or the table entry is empty, it
						// returns a new T whose public field id is set to -1. T must therefore
						// have a public id field that accepts an int, or this path throws.
						bool isError = false;
			
						T t = new T ();
			
						if (string.IsNullOrEmpty (tableName)
								|| condition == null
								|| CommonUtil.IsEmpty (loadData, tableName)) {
								isError = true;
						}
			
						// If the stored list is not a List<T>, the as-cast gives null and the list
						// overload returns the id -1 marker.
						if (!isError) {
				
								//	対象のリストを取得
								List<T> list = loadData [tableName] as List<T>;
				
								//	候補を調べる
								return Find<T> (list, condition);
						}
			
						FieldInfo field = t.GetType ().GetField ("id");
			
						object o = t;
						field.SetValue (o, -1);
			
						field = null;
			
						//	登録が一件もない時は -1 を返す
						return (T)o;
				}
		
		
				/// <summary>
				/// Find the specified targetList and condition.
				/// </summary>
				/// <param name="targetList">Target list.</param>
				/// <param name="condition">Condition.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static T Find<T> (List<T> targetList, Func<T, bool> condition) where T : new()
				{
						bool isError = false;
			
						T t = new T ();
			
						if (targetList == null
								|| targetList.Count == 0) {
								isError = true;
						}
			
						if (!isError) {
				
								//	条件に見あったものを検索
								try {
										// The first match is taken in list order; Count() runs the
										// filter once and ToArray() runs it again.
										IEnumerable<T> enumerable = targetList.Where (element => condition (element));
					
										if (enumerable != null && enumerable.Count () > 0) {
							
												t = enumerable.ToArray () [0];
						
										} else {
												isError = true;
										}
								} catch (Exception ex) {
										// If condition throws, the exception is logged and isError
										// stays false, so the fresh T from above is returned
										// without its id set to -1.
										Debug.Log ("[GameDataModule::Find]Message:" + ex.Message + "\nStackTrace:" + ex.StackTrace);
								}
						}
			
						if (isError) {
				
								// Not-found marker: a new T with id -1, which callers can test
								// instead of null.
								FieldInfo field = t.GetType ().GetField ("id");
				
								object o = t;
								field.SetValue (o, -1);
								field = null;
				
								//	見つけられず
								return (T)o;
						}
			
						return t;
				}
		
		
				/// <summary>
				/// Finds all.
				/// </summary>
				/// <returns>The all.</returns>
				/// <param name="tableName">Table name.</param>
				/// <param name="condition">Condition.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static List<T> FindAll<T> (string tableName, Func<T, bool> condition) where T : new()
				{
						// Never returns null: an empty tableName, a null condition, a missing or
						// empty table, or a list of another row type all give a new empty list.
						if (string.IsNullOrEmpty (tableName)
								|| condition == null
								|| CommonUtil.IsEmpty (loadData, tableName)) {
								return new List<T> ();
						}
			
						//	対象のリストを取得
						List<T> list = loadData [tableName] as List<T>;
			
						if (list != null && list.Count > 0) {
								return FindAll<T> (list, condition);
						}
			
						return new List<T> ();
				}
		
		
				/// <summary>
				/// Finds the all.
				/// </summary>
				/// <returns>The all.</returns>
				/// <param name="targetList">Target list.</param>
				/// <param name="condition">Condition.</param>
				/// <typeparam name="T">The 1st type parameter.</typeparam>
				public static List<T> FindAll<T> (List<T> targetList, Func<T, bool> condition) where T : new()
				{
						// Results keep the order of targetList, and ToList copies them into a new
						// list, so later changes to the source list do not alter the result.
						if (targetList == null
								|| targetList.Count == 0) {
								return new List<T> ();
						}
			
						//	条件に見あったものを検索
						IEnumerable<T> enumerable = targetList.Where (new Func<T, bool> (data => {
								return condition (data);
						}));

						return enumerable.ToList ();
				}
		
				//--------------------------------
				// LINQクエリ対応
				//--------------------------------
		
		
				/// <summary>
				/// コールバック関数
				/// </summary>
				public delegate void LoadCallBack ();
		}
}
