// Starts the game as the start does (scene list, scene load, frames), against a fresh server stand-in.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public static class Game
	{
		/// <summary>One data folder for the whole run: CommonConst keeps the path it saw first.</summary>
		public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "oyaji-tests-" + Environment.ProcessId);
		public static GameServer.Server Server { get; private set; }

		/// <summary>A fresh server, an empty device, then the scene's start (Player's scene list).</summary>
		public static void Start(string scene, Action<GameServer.Server> setUp = null, Action prepareDevice = null)
		{
			Host.LogToConsole = false;
			Host.Reset(DataDir, randomSeed: 1);
			FreshStatics();
			Server?.Stop();
			var now = DateTime.Now;
			Server = new GameServer.Server { Clock = () => now };   // stands still in a test: stamina and dates do not hang on the machine's speed
			Server.Start();
			setUp?.Invoke(Server);
			Environment.SetEnvironmentVariable("ALLEVAN_API_DOMAIN", Server.AccountDomain);
			Environment.SetEnvironmentVariable("OYAJI_API_DOMAIN", Server.GameDomain);
			Directory.Delete(DataDir, true);
			Directory.CreateDirectory(DataDir);
			AndroidJavaObject.Calls.Clear();
			prepareDevice?.Invoke();
			Player.Scenes.Register();
			Host.LoadScene(scene);
		}

		static (FieldInfo field, object value, bool empty)[] firstStatics;

		/// <summary>
		/// As a new app start has them: the game's and the plug-ins' static fields get back the values they had
		/// before the first test, and the lists and tables empty then are emptied (this process keeps them). A test
		/// that hands the game a static value sets it in its setUp.
		/// </summary>
		static void FreshStatics()
		{
			firstStatics ??= new[] { typeof(LoadAssetBundle).Assembly, typeof(iTween).Assembly }.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(f => !f.IsLiteral && !f.IsInitOnly)
				.Select(f => { var v = f.GetValue(null); return (f, v, v is ICollection c && c.Count == 0); }).ToArray();
			foreach (var (f, v, empty) in firstStatics)
			{
				f.SetValue(null, v);
				if (empty) { (v as IList)?.Clear(); (v as IDictionary)?.Clear(); }
			}
		}

		static string downloaded;

		/// <summary>
		/// A scene as a returning player reaches it: Title's login chain on a device that holds the game
		/// data (downloaded once through the Download scene, then copied), then the scene is loaded.
		/// </summary>
		public static void StartAt(string scene, Action<GameServer.Server> setUp = null)
		{
			if (downloaded == null)
			{
				Start("Title");
				Until(() => Sent("userdata_apologydistribution").Length > 0);
				Run("tap UI/Title/StartButton");
				Until(() => GameObject.Find("UI/Download/MsgPopUp/PopUp/OKButton") != null);
				Run("tap UI/Download/MsgPopUp/PopUp/OKButton");
				Until(() => GameObject.Find("UI/Download/OKButton") != null, 60f);
				PlayerPrefs.DeleteKey("next_scene");
				PlayerPrefs.Save();
				downloaded = DataDir + "-downloaded";
				Copy(DataDir, downloaded);
			}
			Start("Title", setUp, () => Copy(downloaded, DataDir));
			Assert.True(Until(() => Sent("userdata_apologydistribution").Length > 0), "Title's login chain did not finish");
			Host.RunSeconds(0.5f);
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			Assert.True(Until(() => Host.ActiveScene == scene, 5f));
		}

		static void Copy(string from, string to)
		{
			foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
			foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to), true);
		}

		public static string Run(string command) { return Player.Commands.Run(command); }

		public static bool Until(Func<bool> condition, float seconds = 30f) { return Host.RunUntil(condition, seconds); }

		/// <summary>Drags the stage's stick until its cursor is on target (within 15 units).</summary>
		public static void Aim(Component target)
		{
			var cursor = GameObject.Find("scrMapBG/Map/Corsor").transform;
			Func<Vector2> off = () => target.transform.position - cursor.position;
			for (int i = 0; i < 60 && off().magnitude > 15; i++) Run(FormattableString.Invariant($"drag OverlayUI/JoyStick {off().x:0} {off().y:0}"));
			Assert.True(off().magnitude <= 15, "the stick did not reach " + target.name);
		}

		public static string[] Texts()
		{
			return Host.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => Host.ComponentsOf(g).OfType<UnityEngine.UI.Text>()).Select(t => t.text).ToArray();
		}

		public static GameServer.Request[] Sent(string endpoint) { return Server.Requests.Where(r => r.Endpoint == endpoint).ToArray(); }
	}
}
