/*
 * Mirrors Unity log messages into a timestamped text file in the save-data folder. StartLog
 * creates one persistent UtilLog object. Its Start prunes old log files, picks the new path, hooks
 * a threaded log callback that formats and queues each message, and starts a loop. That loop takes
 * queued lines on the thread pool and appends them to the file until the object is destroyed.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using System;
using System.Threading;

namespace TalroTix
{
	public class UtilLog : MonoBehaviour
	{
		private static readonly string s_fnmLog = "system_log";
		private static readonly string s_extLog = ".txt";
		private static readonly int s_logMax = 8;
		
		private static UtilLog s_utilLog = null;
		public string LogPath;
		private const string DateTimeFormat = "yyyy-MM-dd_HH:mm:ss";
		private readonly Dictionary<int, string> logLevelCase = new()
		{
			{(int) LogType.Error, "E"},
			{(int) LogType.Assert, "A"},
			{(int) LogType.Warning, "W"},
			{(int) LogType.Log, "L"},
			{(int) LogType.Exception, "Ex"}
		};
		private readonly BlockingCollection<string> logQueue = new(new ConcurrentQueue<string>());
		
		public static void StartLog()
		{
			if (s_utilLog == null)
			{
				s_utilLog = new GameObject("UtilLog").AddComponent<UtilLog>();
				DontDestroyOnLoad(s_utilLog);
			}
		}
		private void Start()
		{
			LogPath = InitPath();
			Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;
			LogWriteLoop(this.GetCancellationTokenOnDestroy()).Forget();
		}
		
		///<summary>ログファイルのパスを決定する</summary>
		public string InitPath()
		{
			string dir = UtilGameData.GetDir();
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			string[] files = Directory.GetFiles(dir, s_fnmLog + "_*" + s_extLog, SearchOption.TopDirectoryOnly);
			Array.Sort(files);
			int len = files.Length;
			// Keeps s_logMax - 1 older files so that the new one makes s_logMax: with 10 existing
			// files, the 3 oldest are deleted.
			for (int i = 0; i < len - (s_logMax - 1); i ++)
			{
				File.Delete(files[i]);
			}
			return dir + s_fnmLog + "_" + Util.GetDateString() + s_extLog;
		}
		
		/// <summary>
		/// https://docs.unity3d.com/ja/2020.3/ScriptReference/Application-logMessageReceivedThreaded.html
		/// ログキューに値を溜める
		/// </summary>
		private void OnLogMessageReceivedThreaded(string condition, string stacktrace, LogType type)
		{
			var date = System.DateTimeOffset.Now.ToString(DateTimeFormat);
			var sb = new System.Text.RegularExpressions.Regex("^", System.Text.RegularExpressions.RegexOptions.Multiline).Replace(stacktrace.TrimEnd(), "\t");
			var context = "\n/*\n" + sb + "\n*/\n";
			// This callback may run on any thread, so it only enqueues into the concurrent
			// collection and leaves file writes to LogWriteLoop.
			logQueue.Add($"{date} [{logLevelCase[(int) type]}] {condition}{context}");
		}

		/// <summary>
		/// キューに溜まったログをファイルに書き込み続ける
		/// </summary>
		private async UniTaskVoid LogWriteLoop(CancellationToken cancellationToken)
		{
			// ディレクトリの作成
			var directory = new System.IO.FileInfo(LogPath).Directory;
			if (directory is { Exists: false })
			{
				directory.Create();
			}
			// 初回にファイルの中身を空にする
			System.IO.File.WriteAllText(LogPath, "");
			while (true)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					break;
				}
				// ログを吐く処理の場合はスレッドプールにするのも良いかもしれない
				// 逆にお好みでメインスレッドのままでも
				await UniTask.SwitchToThreadPool();
				// Take blocks the pool thread until a line arrives; when the object is destroyed
				// the token cancels the wait and Take throws OperationCanceledException, which
				// ends the loop before the check above is reached.
				var logText = logQueue.Take(cancellationToken);
				await System.IO.File.AppendAllTextAsync(LogPath, logText + System.Environment.NewLine);
			}
		}
	}
}
