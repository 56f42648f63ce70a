/*
 * Saves and loads one JSON game-data file through Unity's JsonUtility in a SaveData folder in the
 * parent of the data folder, plus timestamped log copies. Every path getter creates the folder
 * first. Save and Load log exceptions and report failure as false or null instead of throwing. The
 * auto-delete variant prunes old log copies after writing a new one.
 */
using UnityEngine;
using System.IO;
using System;

namespace TalroTix
{
	public class UtilGameData
	{
		public static readonly string DirUserData = "/../SaveData/";
		
		private static readonly string s_fnmGameData = "game_data";
		private static readonly string s_fnmGameDataLog = "game_data_log";
		private static readonly string s_extGameData = ".dat";
		private static readonly int s_logMax = 16;

		// ゲームデータ取得用ディレクトリ名
		public static string GetDir()
		{
			return Application.dataPath + DirUserData;
		}
		// ゲームデータ取得用パス生成、フォルダ生成
		private static void InitDir()
		{
			string dirSystemData = GetDir();
			if (!Directory.Exists(dirSystemData))
			{
				Directory.CreateDirectory(dirSystemData);
			}
		}
		private static string GetPathGameData()
		{
			InitDir();
			return GetDir() + s_fnmGameData + s_extGameData;
		}
		private static string GetPathGameDataLog()
		{
			InitDir();
			string dirSystemData = GetDir();
			// Copies saved within the same second get the same name, so the later one overwrites
			// the earlier.
			return dirSystemData + s_fnmGameDataLog + "_" + Util.GetDateString() + s_extGameData;
		}

		// ゲームデータ保存
		// JsonUtility		: Unity オールラウンド、シリアライズ速い
		// System.Text.Json	: 行けるはずだが、生上は行けてなかった
		// DataContractJsonSerializer	: bool が小文字 true->True 等のため通常使えない ← important だから使ってはいけない？
		public static bool SaveGameData<Type>(Type data) where Type : class
		{
			string path = GetPathGameData();
			return Save<Type>(data, path, true);
		}
		public static bool SaveGameDataLog<Type>(Type data) where Type : class
		{
			string path = GetPathGameDataLog();
			return Save<Type>(data, path, true);
		}
		// ログは削除を同時に行う
		public static bool SaveGameDataLogAutoDel<Type>(Type data) where Type : class
		{
			// ログ保存
			bool isSuccess = SaveGameDataLog<Type>(data);
			
			// ログ自動削除
			string dir = GetDir();
			// Names embed yyyyMMdd_HHmmss, so a plain sort lists the oldest first; with 18
			// matching files the loop deletes the first 2 and keeps the newest 16, including the
			// one just written.
			string[] files = Directory.GetFiles(dir, s_fnmGameDataLog + "_*" + s_extGameData, SearchOption.TopDirectoryOnly);
			Array.Sort(files);
			int len = files.Length;
			for (int i = 0; i < len - s_logMax; i ++)
			{
				File.Delete(files[i]);
			}
			
			return isSuccess;
		}
		public static bool Save<Type>(Type data, string path, bool prettyPrint) where Type : class
		{
			try
			{
				string json = JsonUtility.ToJson(data, prettyPrint);    // データをJSON形式に変換する
				File.WriteAllText(path, json);                          // 文字列をファイルに書き込む
			}
			catch (Exception e)
			{
				Debug.Log(e);
				return false;
			}

			return true;
		}
		// ゲームデータ読み込み, 読めなかったとき例外ではなく null
		public static Type LoadGameData<Type>() where Type : class
		{
			string path = GetPathGameData();
			return Load<Type>(path);
		}
		// データ読み込み, 読めなかったとき例外ではなく null
		public static Type Load<Type>(string path) where Type : class
		{
			Type data = null;
			try
			{
				string json = File.ReadAllText(path);
				data = JsonUtility.FromJson<Type>(json);
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
			
			return data;
		}
		
		// deepcopy
		public static Type DeepCopy<Type>(Type data) where Type : class
		{
        	// Round-trips through JSON, so only what JsonUtility serializes is copied; anything
        	// else comes back at its default value.
        	return JsonUtility.FromJson<Type>(JsonUtility.ToJson(data, true));
		}
	}
}
