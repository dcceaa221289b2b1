/*
 * Keeps one persistent AudioManager object that owns every AudioSource used for background music,
 * sound effects and voices, and looks them up by string key. Clips come from Resources folders or
 * from asset bundles through LoadAssetBundle, whose callbacks fill pool entries that were often
 * registered earlier with no clip. Play and VoiceSet wait until a clip is present, so callers may
 * play a key right after requesting its load. Volumes are stored in PlayerPrefs and read back on
 * each access, and _timeSetPool together with Update stops voice segments once they reach their
 * end time.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Common
{
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Because this is a struct, List.Find returns a default value with a null key for a
		/// missing entry, so callers test key == null rather than null. Changing a found copy only
		/// affects the shared AudioSource it refers to, not the pooled entry.
		/// </summary>
		public struct AudioData
		{
			public string key;
			public AudioSource source;
			public int type;
			public float startTime;
			public float endTime;
		}

		/// <summary>
		/// A class, unlike AudioData, so Find returns null when absent and a callback that sets
		/// clip on a found entry updates the pooled object itself.
		/// </summary>
		private class VoiceData
		{
			public string key;
			public AudioSource source;
			public AudioClip clip;
			public int type;
			public float startTime;
			public float endTime;
		}

		private static AudioManager _mInstance = null;
		/// <summary>
		/// Static, so entries outlive any one lookup of Instance, while their AudioSources live as
		/// components on the instance's GameObject.
		/// </summary>
		private static List<AudioData> _audioPool = new List<AudioData>();
		private List<VoiceData> _voicePool = new List<VoiceData> ();
		private List<VoiceData> _timeSetPool = new List<VoiceData> ();

		private static float _volumeBGM = 0.3f;
		private static float _volumeSE = 1f;
		private static float _volumeVoice = 1f;

		private static bool _isAssetLoad = false;
		public bool _isSEGet = false;

		private const string BGM_VOLUME_KEY = "BGM_key";
		private const string SE_VOLUME_KEY = "SE_Key";
		private const string VOICE_VOLUME_KEY = "Voice_key";


		/// <summary>
		/// The getter re-reads PlayerPrefs with a default of 0.3, so a value saved in an earlier
		/// session wins over the static field. The setter also pushes the new volume to the BGM
		/// named by CommonUtil.Instance.accessPlayBGM.
		/// </summary>
		public static float _VolumeBGM
		{
			set
			{
				_volumeBGM = value;
				PlayerPrefs.SetFloat (BGM_VOLUME_KEY,_volumeBGM);

				Changevolume (CommonUtil.Instance.accessPlayBGM);
			}
			get
			{
				_volumeBGM = PlayerPrefs.GetFloat (BGM_VOLUME_KEY,0.3f);
				return _volumeBGM;
			}
		}
		public static float _VolumeSE
		{
			set
			{
				_volumeSE = value;
				PlayerPrefs.SetFloat (SE_VOLUME_KEY,_volumeSE);
			}
			get
			{
				_volumeSE = PlayerPrefs.GetFloat (SE_VOLUME_KEY,1f);
				return _volumeSE;
			}
		}
		public static float _VolumeVOICE
		{
			set
			{
				_volumeVoice = value;

				PlayerPrefs.SetFloat (VOICE_VOLUME_KEY,_volumeVoice);
			}
			get
			{
				_volumeVoice = PlayerPrefs.GetFloat (VOICE_VOLUME_KEY,1f);
				return _volumeVoice;
			}
		}

		/// <summary>
		/// Created lazily on first access; Awake then marks the new GameObject to survive scene
		/// loads.
		/// </summary>
		public static AudioManager Instance
		{
			get
			{
	     
				if (_mInstance == null)
				{
					GameObject go = new GameObject("AudioManager");

					_mInstance = go.AddComponent<AudioManager>();
				}

				return _mInstance;
			}
		}

		private void Awake()
		{ 
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Guarded by a static flag, so the default SE bundle load starts at most once per run.
		/// </summary>
		public static void AudioAssetAllLoad()
		{
			if (!_isAssetLoad)
			{
				Instance.SESet();
				_isAssetLoad = true;
			}
		}
			
		/// <summary>
		/// Loads synchronously from Resources: type 1 reads from Audio/BGM/, any other type from
		/// Audio/SE/, so key "title" with path "bgm01" and type 1 loads "Audio/BGM/bgm01". A key
		/// already in the pool is left as it is.
		/// </summary>
		public void AudioSet(string keyName,string path,int type,float volume = 1)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == keyName);

			if(audio.key == null)
			{     
				AudioData targetData;
				targetData = new AudioData ();

				string dataType;

				if (type != 1) {
					dataType = "Audio/SE/";
				} else {
					dataType = "Audio/BGM/";
				}

				AudioClip clip = Resources.Load( dataType + path) as AudioClip;

				targetData.source = gameObject.AddComponent<AudioSource>();
				targetData.key = keyName;
				targetData.source.clip = clip;
				targetData.source.volume = volume;
				targetData.type = type;
				_audioPool.Add(targetData);
			}
		}
		/// <summary>
		/// Only types 1 and 0 produce a bundle name (the given name for BGM, the shared SE bundle
		/// for SE); any other type leaves url empty and nothing is loaded.
		/// </summary>
		public void AudioSet(string bundleName,int type,float volume = 0.3f)
		{
			if (bundleName == null) {
				return;
			}

			string url = string.Empty;

			switch (type) {
			case 1:
				url = bundleName;
				break;
			case 0:
				url = CommonConst.ASSET_BUNDLE_NAMES ["SE"];
				break;
			}

			if (url != string.Empty) {
				StartCoroutine ( AudioInit(bundleName,url,type,volume) );
			}

		}

		/// <summary>
		/// Registers a clipless type-2 placeholder for each non-empty key not yet pooled, then
		/// starts the bundle load; VoiceCallBack fills the clips later, and VoiceSet and
		/// PlayCharaSE find the placeholders right away.
		/// </summary>
		public void VoiceListLoading(string[] keyNames) {

			foreach (var keyName in keyNames) {
				
				if (keyName == null || keyName == string.Empty) {
					continue;
				}

				VoiceData audio = _voicePool.Find (localData => localData.key == keyName);

				if(audio == null)
				{     
					VoiceData targetData = new VoiceData ();
					targetData.type = 2;
					targetData.key = keyName;

					_voicePool.Add(targetData);
				}

			}

			StartCoroutine (new LoadAssetBundle ().LoadSetVoice (keyNames, VoiceCallBack));
		}
		public void VoiceListLoading (string assetName, string[] keyNames) {

			foreach(var keyName in keyNames)
			{
				if (keyName == null || keyName == string.Empty) {
					continue;
				}

				VoiceData audio = _voicePool.Find (localData => localData.key == keyName);

				if(audio == null)
				{     
					VoiceData targetData = new VoiceData ();
					targetData.type = 2;
					targetData.key = keyName;

					_voicePool.Add(targetData);
				}

			}

			StartCoroutine (new LoadAssetBundle ().LoadSetVoice (assetName,keyNames, VoiceCallBack));
		}

		/// <summary>
		/// Polls each frame until the key is pooled and its clip has arrived, then attaches a new
		/// AudioSource with that clip to obj; there is no timeout, so an unloaded key keeps the
		/// coroutine waiting.
		/// </summary>
		public System.Collections.IEnumerator VoiceSet(string bundleName,string keyName, GameObject obj,float volume = 1)
		{
			if (keyName == null || keyName == string.Empty) {
				yield break;
			}

			VoiceData data = _voicePool.Find (localData => localData.key == keyName);

			while (data == null) {
				yield return null;
				data = _voicePool.Find (localData => localData.key == keyName);
			}
				
			while (data.clip == null) {
				yield return null;
			}

			AudioSource source = obj.AddComponent<AudioSource>();

			source.volume = 1f;
			source.clip = data.clip;
		}
			
		/// <summary>
		/// The entry is added before the bundle load starts, so a second call for the same key
		/// while loading returns without a duplicate and Play waits on the empty clip.
		/// </summary>
		private System.Collections.IEnumerator AudioInit (string keyName,string AssetbundleName, int type,float volume = 0.3f) {
			AudioData data = _audioPool.Find (localData => localData.key == keyName);
			if (data.key == null) {
				AudioData audioData;
				audioData = new AudioData ();
				audioData.source = gameObject.AddComponent<AudioSource>();
				audioData.type = type;
				audioData.key = keyName;
				audioData.source.volume = volume;
				_audioPool.Add(audioData);


				yield return StartCoroutine(new LoadAssetBundle().LoadSetAudio(AssetbundleName,keyName,AudioCallBack));

			}
		}

		/// <summary>
		/// Setting the clip through the struct copy still reaches the pooled AudioSource because
		/// the source is a shared reference.
		/// </summary>
		private void AudioCallBack(AudioClip clip,string keyName)
		{
			AudioData audioData = _audioPool.Find (localData => localData.key == keyName);
			audioData.source.clip = clip;
			_isSEGet = true;
		}

		/// <summary>
		/// Clips are matched to keys by index, so clips must be at least as long as keyNames; keys
		/// removed by AudioReset meanwhile are skipped.
		/// </summary>
		private void VoiceCallBack(AudioClip[] clips,string[] keyNames)
		{
			for (int i = 0; i < keyNames.Length; i++) {

				VoiceData audioData = _voicePool.Find (localData => localData.key == keyNames[i]);
				if (audioData != null) {
					audioData.clip = clips [i];
				}
			}
		}

		public void SESet()
		{
			StartCoroutine ( GetSEFaile() );
		}
		public void VOICESet()
		{
			StartCoroutine ( GetVOICEFaile() );
		}

		public void SESet(List<string> bundleName,List<float> volume)
		{
			StartCoroutine ( GetSEFaile(bundleName,volume) );
		}

		public void SESet(List<string> bundleName, string keyName,List<int> type,List<float> volume,System.Action callBack)
		{
			StartCoroutine ( GetSEFaile(bundleName,volume,callBack) );
		}

		/// <summary>
		/// callBack runs only after the SE bundle coroutine and SECallBack have finished.
		/// </summary>
		private System.Collections.IEnumerator GetSEFaile(List<string> bundleName,List<float> volume,System.Action callBack)
		{
			LoadAssetBundle lab = new LoadAssetBundle ();

			yield return StartCoroutine ( lab.LoadSetSE (bundleName,volume,SECallBack) );

			callBack();
		}
			
		private System.Collections.IEnumerator GetVOICEFaile()
		{
			LoadAssetBundle lab = new LoadAssetBundle ();

			yield return StartCoroutine ( lab.LoadSetVOICE (VOICECallBack) );
		}
		private System.Collections.IEnumerator GetSEFaile()
		{
			LoadAssetBundle lab = new LoadAssetBundle ();

			yield return StartCoroutine ( lab.LoadSetSE (SECallBack) );
		}
		private System.Collections.IEnumerator GetSEFaile(List<string> bundleName,List<float> volume)
		{
			LoadAssetBundle lab = new LoadAssetBundle ();

			yield return StartCoroutine ( lab.LoadSetSE (bundleName,volume,SECallBack) );
		}
			
		/// <summary>
		/// Reusing one struct is fine because List.Add stores a copy each time; each clip gets its
		/// own AudioSource, and volume and keyName must be at least as long as clips.
		/// </summary>
		private void SECallBack(List<AudioClip> clips,List<float> volume,List<string> keyName)
		{
			AudioData targetData = new AudioData ();

			for (short i = 0; i < clips.Count; i++) {

				AudioClip clip = clips [i];

				targetData.source = gameObject.AddComponent<AudioSource>();
				targetData.source.clip = clip;
				targetData.type = 0;
				targetData.key = keyName[i];
				targetData.source.volume = volume[i];

				_audioPool.Add(targetData);
			}

		}

		private void VOICECallBack(List<AudioClip> clips,List<float> volume,List<string> keyName)
		{
			AudioData targetData = new AudioData ();

			for (short i = 0; i < clips.Count; i++) {

				AudioClip clip = clips [i];

				targetData.source = gameObject.AddComponent<AudioSource>();
				targetData.source.clip = clip;
				targetData.type = 2;
				targetData.key = keyName[i];
				targetData.source.volume = volume[i];

				_audioPool.Add(targetData);
			}



		}

		/// <summary>
		/// Clears only voice state; BGM and SE entries in _audioPool stay loaded.
		/// </summary>
		public void AudioReset()
		{
			_timeSetPool.Clear ();
			_voicePool.Clear ();
		}

		/// <summary>
		/// Receives a struct copy, but the loop reads the shared AudioSource, so it sees a clip
		/// assigned later by AudioCallBack.
		/// </summary>
		public System.Collections.IEnumerator WaitAudio(AudioData audioData,System.Action callback) {
			
			while (audioData.source.clip == null) { 
				yield return null; 
			}
			callback();
		}

		/// <summary>
		/// Unknown keys are ignored. SE (type 0) just plays at the SE volume; other types are
		/// handled as BGM.
		/// </summary>
		public void Play(string audioKey ,bool isLoop = false, float startTime = 0, float endTime = 0)
		{
			AudioData audioData = _audioPool.Find (localData => localData.key == audioKey);

			if (audioData.key != null) {
				StartCoroutine (WaitAudio(audioData, () => {  
					if (audioData.type == 0)
					{
						audioData.source.volume = _VolumeSE;
					}
					else 
					{
						audioData.source.volume = _VolumeBGM;
					
						// Switching BGM stops the current track. Unless the new key is MISSION,
						// the stopped track, or the previous one when the stopped track was
						// MISSION, is destroyed and removed, except MISSION, PUZZLE and
						// PUZZLE_FEVER, which stay pooled.
						if(CommonUtil.Instance.accessPlayBGM != audioData.key)
						{
							int findNo = _audioPool.FindIndex(data =>
								data.key == CommonUtil.Instance.accessPlayBGM);

							if (findNo >= 0)
							{
								_audioPool[findNo].source.Stop ();

								if(audioKey != CommonConst.BGM_NAMES["MISSION"])
								{
									if(_audioPool[findNo].key == CommonConst.BGM_NAMES["MISSION"]
										&& CommonUtil.Instance.accessPreViewBGM != audioKey)
									{
										findNo = _audioPool.FindIndex(data =>
											data.key == CommonUtil.Instance.accessPreViewBGM);
									}

									if(findNo >= 0 && _audioPool[findNo].key != CommonConst.BGM_NAMES["MISSION"])
									{
										if(_audioPool[findNo].key != CommonConst.BGM_NAMES["PUZZLE"])
										{
											if(_audioPool[findNo].key != CommonConst.BGM_NAMES["PUZZLE_FEVER"])
											{
												_audioPool[findNo].source.clip = null;

												Destroy (_audioPool[findNo].source);

												_audioPool.RemoveAt (findNo);
											}
										}
									}

								}
							}

							// Records the outgoing track as previous so a later switch away from
							// MISSION can release the track that preceded it.
							CommonUtil.Instance.accessPreViewBGM = CommonUtil.Instance.accessPlayBGM;
							CommonUtil.Instance.accessPlayBGM = audioKey;
						}
						else if(audioData.source.isPlaying)
						{
							audioData.source.volume = _VolumeBGM;
							return;
						}
					}
					audioData.startTime = startTime;
					audioData.endTime = endTime;

					// For example startTime 2 and endTime 5 seeks to 2 s, and the scheduled end
					// stops playback 3 s of DSP time later.
					if (startTime != 0 || endTime != 0) {
						audioData.source.time = startTime;
					} 

					audioData.source.loop = isLoop;
					audioData.source.Play();

					if (endTime > startTime) {
						audioData.source.SetScheduledEndTime (AudioSettings.dspTime + (endTime - startTime));
					}
				}));
			}
		}

		/// <summary>
		/// Plays through the AudioSource already on obj. A type other than -1 selects a 5-second
		/// slice, e.g. type 2 seeks to 10 s and sets endTime 15, and the entry replaces any
		/// same-key entry in _timeSetPool so Update can stop it. Playback happens only when the
		/// voice volume is exactly 1, and the coroutine then waits in half-second steps until
		/// _timeSetPool is empty.
		/// </summary>
		public System.Collections.IEnumerator PlayCharaSE(string keyName, GameObject obj, int type = -1) {
			VoiceData audioData = _voicePool.Find (localData => localData.key == keyName);

			if (audioData != null) {
				AudioSource objAudio = obj.GetComponent<AudioSource> ();
				audioData.source = objAudio;

				if (type != -1) {
					audioData.source.time = type * 5;
					audioData.endTime = type * 5 + 5;

					VoiceData removeData = _timeSetPool.Find(local => local.key == keyName);
					_timeSetPool.Remove (removeData);
					_timeSetPool.Add (audioData);
				}


				bool voicePlay = _VolumeVOICE == 1;

				if (voicePlay) {
					audioData.source.Play ();
				}

				bool isNext = true;

				while (_timeSetPool.Count > 0) {
					
					while (!isNext) {
						yield return null; 
					}

					isNext = false;

					yield return new WaitForSeconds (0.5f);

					isNext = true;
				}
			}
		}

		/// <summary>
		/// Static, so the BGM volume setter can call it without an instance; only affects a key
		/// already in the pool.
		/// </summary>
		private static void Changevolume(string key)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == key);

			if (audio.key != null) {
				audio.source.volume = _VolumeBGM;
			}
		}

		public void Stop(string key)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == key);

			if (audio.key != null) {
				audio.source.Stop();
			}
		}
		public void Pouse(string key)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == key);

			if (audio.key != null) {
				audio.source.Pause();
			}
		}

		/// <summary>
		/// Reports whether the key is playing; an unknown key returns false.
		/// </summary>
		public bool EndCheck(string key)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == key);

			if (audio.key != null) {
				return audio.source.isPlaying;
			}
			return false;
		}

		/// <summary>
		/// Returns 0 for an unknown key; a known key whose clip has not arrived yet has no length
		/// to read.
		/// </summary>
		public float GetAudioLength(string key)
		{
			AudioData audio = _audioPool.Find (localData => localData.key == key);

			if (audio.key != null) {
				return audio.source.clip.length;
			}

			return 0;
		}

		/// <summary>
		/// Checks time-limited voice entries each frame: an entry whose AudioSource has been
		/// destroyed is dropped and the frame's check ends, and one whose playback time has reached
		/// a non-zero endTime is stopped and removed.
		/// </summary>
		void Update()
		{
			for (int i = 0; i < _timeSetPool.Count; i++) {

				VoiceData data = _timeSetPool [i];
				if (data.key != null) {

					if (data.source == null) {
						_timeSetPool.Remove (_timeSetPool [i]);

						i++;
						return;
					}

					if (data.source.time >= data.endTime) {

						if (data.endTime != 0) {
							data.source.Stop ();

							_timeSetPool.Remove (_timeSetPool [i]);
						}

						i++;
					}
				}
			}
		}



	} 

}
