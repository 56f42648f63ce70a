/*
 * Packs every file directly inside the game-data folder into one serializable object that holds
 * each file's name and full text, and saves it through UtilGameData. Unpacking loads such an
 * object and writes each entry back as a file into an "extract" folder under a sibling "_log"
 * directory. ApplyExtract then moves those files into the game-data folder, and StoreNowData moves
 * the current game-data files into a dated subfolder of the same "_log" directory. Moves use
 * File.Move, which throws when the target name already exists, so ApplyExtract succeeds only once
 * the game-data folder is free of the extracted names, as StoreNowData leaves it.
 */
using System.Collections.Generic;
using System.IO;
using TalroTix;
using EllaVik;
using UnityEngine;

namespace Game
{

//################################################################
// ゲームのデータのバックアップと展開
//################################################################
/// <summary>
/// AppDataBackup
/// </summary>
[System.Serializable]
public class AppDataBackup
{
//========
	public List<AppDataBackupItem> Data;

//========
	/// <summary>
	/// PackAndSaveGameData
	///   ゲームデータをまとめて保存する
	/// </summary>
	public static bool PackAndSaveGameData(string pathSave)
	{
		var dirTarget = UtilGameData.GetDir();
		return PackAndSave(dirTarget, pathSave);
	}
	/// <summary>
	/// PackAndSave
	///   データをまとめて保存する
	/// </summary>
	public static bool PackAndSave(string dirTarget, string pathSave)
	{
		// A missing folder or an unreadable file makes Pack return null, which becomes false here
		// without Save being called.
		AppDataBackup appData = Pack(dirTarget);
		if(appData == null)
		{
			return false;
		}
		return UtilGameData.Save<AppDataBackup>(appData, pathSave, true);
	}
	/// <summary>
	/// Pack
	///   データをまとめる
	/// </summary>
	public static AppDataBackup Pack(string dirTarget)
	{
		if(! Directory.Exists(dirTarget))
		{
			Debug.Log("Not found dirTarget - " + dirTarget);
			return null;
		}

		//----------------
		AppDataBackup appData = new AppDataBackup();
		appData.Data = new List<AppDataBackupItem>();

		//----------------
		var allFiles = Directory.GetFiles(dirTarget);
		// Directory.GetFiles without a pattern lists only the files directly in the folder, so
		// subfolders and their files are not packed. Every file is read as text.
		for(int uf = 0; uf < allFiles.Length; uf++)
		{
			AppDataBackupItem itemData = new AppDataBackupItem();

			string pathSrc = allFiles[uf];
			itemData.Name = Path.GetFileName(pathSrc);
			try
			{
				itemData.Text = File.ReadAllText(pathSrc);
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
				// One unreadable file aborts the whole pack, and the entries read so far are
				// dropped.
				return null;
			}

			appData.Data.Add(itemData);
		}

		return appData;
	}

//========
	public static string InitPathStoreRoot()
	{
		FileInfo dirInfo = new FileInfo(UtilGameData.GetDir());
		string pathRoot = dirInfo.FullName;

		// Drops the last character of the full path, which relies on GetDir returning a path that
		// ends with a separator. For example, ".../save/" becomes ".../save" and then
		// ".../save_log", a sibling of the game-data folder.
		string pathStore = pathRoot.Substring(0, pathRoot.Length - 1);
		pathStore = pathStore + "_log";
		if(! Directory.Exists(pathStore))
		{
			Directory.CreateDirectory(pathStore);
		}

		return pathStore;
	}
	public static string InitPathExtract()
	{
		string pathStoreRoot = InitPathStoreRoot();
		string pathExtract = Path.Combine(pathStoreRoot, "extract");
		if(! Directory.Exists(pathExtract))
		{
			Directory.CreateDirectory(pathExtract);
		}

		return pathExtract;
	}

//========
	public static bool ApplyExtract()
	{
		string dirSrc = InitPathExtract();
		string dirDst = UtilGameData.GetDir();
		// Files are moved, not copied, so the extract folder is left empty after this; false when
		// a move fails.
		return MoveDirFiles(dirSrc, dirDst);
	}
	/// <summary>
	/// Files are moved, not copied. A failed move is only logged by MoveDirFiles, and the remaining
	/// files stay in the game-data folder.
	/// </summary>
	public static void StoreNowData()
	{
		string dirSrc = UtilGameData.GetDir();
		// Util.GetDateString names the subfolder; CreateDirectory does nothing if the folder
		// already exists.
		string dirDst = Path.Combine(InitPathStoreRoot(), Util.GetDateString());
		Directory.CreateDirectory(dirDst);
		MoveDirFiles(dirSrc, dirDst);
	}

	public static bool MoveDirFiles(string dirSrc, string dirDst)
	{
		// Stops at the first file that cannot be moved, for example when the destination already
		// holds that name. Files moved before it stay moved, so after a false result both folders
		// can hold part of the set.
		var files = Directory.GetFiles(dirSrc);
		foreach(var pathSrc in  files)
		{
			var name = Path.GetFileName(pathSrc);
			var pathDst = Path.Combine(dirDst, name);
			try
			{
				File.Move(pathSrc, pathDst);
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
				return false;
			}
		}

		return true;
	}

//========
	/// <summary>
	/// UnpackAndExpandGameData
	///   ゲームデータを展開用のフォルダに展開する
	/// </summary>
	public static bool UnpackAndExpandGameData(string pathSrc)
	{
		string dirDst = InitPathExtract();
		if(! UnpackAndExtract(pathSrc, dirDst))
		{
			return false;
		}
		// A backup with no entries writes nothing. It counts as a failure only when the extract
		// folder was already empty, because files left there by an earlier unpack are counted too.
		// WriteAllText overwrites any leftover file with the same name.
		if(Directory.GetFiles(dirDst).Length == 0)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// UnpackAndExtract
	///   ファイルを展開する
	/// </summary>
	public static bool UnpackAndExtract(string pathSrc, string dirDst)
	{
		AppDataBackup appData = Unpack(pathSrc);
		if(appData == null)
		{
			Debug.Log("Cannot load AppDataBackup - " + pathSrc);
			return false;
		}

		if(! Directory.Exists(dirDst))
		{
			Debug.Log("Not found dirDst - " + dirDst);
			return false;
		}

		//----------------
		int total = appData.Data.Count;
		for(int ui = 0; ui < total; ui++)
		{
			// データ取得
			AppDataBackupItem dataItem = appData.Data[ui];
			string fileName = dataItem.Name;

			//----------------
			string pathExtract = Path.Combine(dirDst, fileName);
			try
			{
				// Path.Combine yields a path outside dirDst for names such as "../x" or for rooted
				// names. This check rejects them and stops the extraction, leaving files written
				// before it in place.
				if(! IsInsideDir(dirDst, pathExtract))
				{
					Debug.Log("Invalid file name - " + fileName);
					return false;
				}
				File.WriteAllText(pathExtract, dataItem.Text);
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
				return false;
			}
		}

		return true;
	}

//========
	public static AppDataBackup Unpack(string path)
	{
		return UtilGameData.Load<AppDataBackup>(path);
	}

	private static bool IsInsideDir(string dir, string path)
	{
		// The appended separator keeps a sibling such as "extract2/a" from passing as inside
		// "extract". The length test rejects a path that resolves to the folder itself.
		string dirFull = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string pathFull = Path.GetFullPath(path);
		return pathFull.StartsWith(dirFull, System.StringComparison.Ordinal) && pathFull.Length > dirFull.Length;
	}

	//================
}

//################################################################
/// <summary>
/// AppDataBackupItem
/// </summary>
[System.Serializable]
public class AppDataBackupItem
{
//========
	public string Name;
	/// <summary>
	/// Text is the whole file as read by File.ReadAllText and written back by File.WriteAllText.
	/// Name is only the file name, without its folder.
	/// </summary>
	public string Text;

	//================
}

}
