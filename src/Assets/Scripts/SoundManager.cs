/*
 * Keeps one persistent sound player that loads the assets under Resources/Sounds once into a
 * static dictionary, grouping numbered variants under one normalized name. Each play call picks a
 * random variant and scales its volume by GamePlayerStats.SfxVolume. It then plays the clip in one
 * of three ways: in 2D on this object's own AudioSource, from a pooled object at a world position,
 * or looped from a second pool whose sources the caller hands back through StopLoopedSound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using tactical.gamemode;
using tactical.misc;
using tactical.utility;
using UnityEngine;
using UnityEngine.Audio;

namespace tactical.sound
{
	public class SoundManager : MonoBehaviour
	{
		private static SoundManager _instance = null;
		/// <summary>
		/// Falls back to finding a SoundManager in the scene when none has registered through Awake
		/// yet, and keeps that one alive across scene loads.
		/// </summary>
		public static SoundManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<SoundManager>();

					if (_instance != null)
					{
						DontDestroyOnLoad(_instance.gameObject);
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Static, so loaded clips outlive any single SoundManager. Keys are lowercase names with
		/// digits, hyphens and a trailing underscore removed.
		/// </summary>
		private static Dictionary<string, List<AudioClip>> audioClips = new Dictionary<string, List<AudioClip>>();
		public List<AudioClip> clips = new List<AudioClip>();
		[SerializeField]
		private AudioMixerGroup outputAudioMixerGroup = null;
		private GameObjectPool soundPool;
		private GameObjectPool loopedSoundPool;

		private float soundFallOff = 100f;

		private bool loaded = false;

		private AudioSource audio;
		private GameObject soundSource;

		private void Awake()
		{
			audio = GetComponent<AudioSource>();
			audio.outputAudioMixerGroup = outputAudioMixerGroup;

			// The first instance to wake becomes the singleton and builds the pools; a different
			// instance destroys its own GameObject, so only one set of pools exists.
			if (_instance == null)
			{
				_instance = this;

				// If audio clips are empty, then reinit the sound manager
				if (audioClips.Count == 0)
				{
					Init();
				}

				if (!soundPool)
				{
					soundPool = gameObject.AddComponent<GameObjectPool>();
					soundPool.Init((GameObject)Resources.Load("Prefabs/SoundSource", typeof(GameObject)), 100);
				}

				if (!loopedSoundPool)
				{
					loopedSoundPool = gameObject.AddComponent<GameObjectPool>();
					loopedSoundPool.Init((GameObject)Resources.Load("Prefabs/SoundSourceLooped", typeof(GameObject)), 50);
				}
			}
			else if (this != _instance)
			{
				Destroy(gameObject);
			}
		}

		// Use this for initialization
		public void Init()
		{
			audio = GetComponent<AudioSource>();

			if (audio == null)
			{
				Debug.Log("No Audio Source found");
				audio = gameObject.AddComponent<AudioSource>();
			}

			if (!loaded)
			{
				var sounds = Resources.LoadAll("Sounds");
				
				for (int i = 0; i < sounds.Length; i++)
				{
					List<AudioClip> sameNameSounds = new List<AudioClip>();
					var x = sounds[i] as AudioClip;
					sameNameSounds.Add(x);

					string s = x.name;
					// A name ending in '1' starts a variant run. A following clip joins while its
					// first number equals its offset from the start plus one, so Shot_1, Shot_2
					// and Shot_3 form one list. This relies on LoadAll returning variants next to
					// each other and in order.
					if (s[s.Length - 1].ToString() == "1")
					{
						int k;
						for (k = i + 1; k < sounds.Length; k++)
						{
							AudioClip nextClip = sounds[k] as AudioClip;
							string numberInName = Regex.Match(nextClip.name, @"\d+").Value;
							int range = 0;
							if (numberInName == string.Empty)
							{
								// -2000 can never equal the positive offset, so a clip with no
								// digits ends the run.
								range = -2000;
							}
							else
							{
								range = int.Parse(numberInName);
							}

							int checkedRange = k - i + 1;
							if (range == checkedRange)
							{
								sameNameSounds.Add(nextClip);
							}
							else
							{
								break;
							}
						}
						// Resume at the first clip that did not join, since the outer loop's i++
						// follows.
						i = k - 1;
					}

					// Example: Explosion-Big_2 becomes ExplosionBig_, then explosionbig_, then
					// explosionbig after the underscore is dropped; callers must pass this key.
					s = new string(s.Where(c => (c < '0' || c > '9') && c != '-').ToArray());
					s = s.ToLower();

					if (s.EndsWith("_"))
					{
						s = s.Remove(s.Length - 1, 1);
					}

					if (!audioClips.ContainsKey(s))
					{
						audioClips.Add(s, sameNameSounds);
					}
				}

				loaded = true;
			}
		}

		/// <summary>
		/// 2D one-shot on the manager's own source; pan and priority are reset on that shared
		/// source before each call.
		/// </summary>
		public void PlaySound(AudioClip clip, float volume, int aPriority = 128)
		{
			if (clip)
			{
				audio.panStereo = 0f;
				audio.priority = aPriority;
				audio.PlayOneShot(clip, volume * GamePlayerStats.SfxVolume);
			}
		}

		public AudioClip GetRandomClip(string sound)
		{
			List<AudioClip> clips;
			if (!audioClips.TryGetValue(sound, out clips))
			{
				Debug.Log("No sound with that name");
				return null;
			}

			// Integer Random.Range excludes the upper bound, so each variant in the list is
			// equally likely.
			AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];
			
			return clip;
		}

		public void PlaySound(string sound, float volume = 1f, int aPriority = 128)
		{
			List<AudioClip> clips;
			if (!audioClips.TryGetValue(sound, out clips))
			{
				Debug.Log("No sound with that name");
				return;
			}

			AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];

			if (audio != null && clip != null)
			{
				audio.panStereo = 0f;
				audio.priority = aPriority;
				audio.PlayOneShot(clip, volume * GamePlayerStats.SfxVolume);
			}
			else
			{
				Debug.Log("No AudioSource!");
			}
		}

		/// <summary>
		/// Takes a source from the looped pool, forces it to 2D with spatialBlend 0, and starts it.
		/// The caller must pass the returned source to StopLoopedSound to stop it and return it to
		/// the pool.
		/// </summary>
		public AudioSource PlayLoopedSound(string sound, float volume, int aPriority = 128)
		{
			List<AudioClip> clips;
			if (!audioClips.TryGetValue(sound, out clips))
			{
				Debug.Log("No sound with that name");
				return null;
			}

			AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];

			if (clip != null)
			{
				GameObject obj = loopedSoundPool.GetPooledObj();
				AudioSource source = obj.GetComponent<AudioSource>();

				source.panStereo = 0f;
				source.clip = clip;
				source.volume = volume * GamePlayerStats.SfxVolume;
				source.spatialBlend = 0f;
				source.priority = aPriority;
				source.Play();

				return source;
			}
			else
			{
				Debug.Log("No AudioSource!");
				return null;
			}
		}

		public void StopLoopedSound(AudioSource sound)
		{
			sound.Stop();
			loopedSoundPool.ReturnPooledObj(sound.gameObject);
		}

		/// <summary>
		/// Moves a pooled source to soundPosition. When the object has KillMe, KillMe.LifeTime is
		/// set to the clip length.
		/// </summary>
		public AudioSource PlaySound(string sound, float volume, Vector3 soundPosition, float maxDistance = 100f, int aPriority = 128)
		{
			List<AudioClip> clips;
			if (!audioClips.TryGetValue(sound, out clips))
			{
				Debug.Log("No sound with that name");
				return null;
			}

			AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];

			if (audio != null && clip != null)
			{
				GameObject obj = soundPool.GetPooledObj();
				KillMe killme = obj.GetComponent<KillMe>();

				if (killme != null)
				{
					killme.LifeTime = clip.length;
				}

				obj.transform.position = soundPosition;
				AudioSource source = obj.GetComponent<AudioSource>();

				source.maxDistance = maxDistance;
				source.priority = aPriority;
				source.PlayOneShot(clip, volume * GamePlayerStats.SfxVolume);
				return source;
			}
			else
			{
				Debug.Log("No AudioSource!");
				return null;
			}
		}

		public AudioSource PlaySound(AudioClip clip, float volume, Vector3 soundPosition, float maxDistance = 100f, int aPriority = 128)
		{
			if (audio != null && clip != null)
			{
				GameObject obj = soundPool.GetPooledObj();
				KillMe killme = obj.GetComponent<KillMe>();

				if (killme != null)
				{
					killme.LifeTime = clip.length;
				}

				obj.transform.position = soundPosition;
				AudioSource source = obj.GetComponent<AudioSource>();

				source.maxDistance = maxDistance;
				source.priority = aPriority;
				source.PlayOneShot(clip, volume * GamePlayerStats.SfxVolume);
				return source;
			}
			else
			{
				Debug.Log("No AudioSource!");
				return null;
			}
		}

		/// <summary>
		/// Positioned counterpart of the 2D looped call; the returned source likewise has to go
		/// back through StopLoopedSound.
		/// </summary>
		public AudioSource PlayLoopedSound(string sound, float volume, Vector3 soundPosition, float maxDistance = 100f, int aPriority = 128)
		{
			List<AudioClip> clips;
			if (!audioClips.TryGetValue(sound, out clips))
			{
				Debug.Log("No sound with that name");
				return null;
			}

			AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];

			if (clip != null)
			{
				GameObject obj = loopedSoundPool.GetPooledObj();
				AudioSource source = obj.GetComponent<AudioSource>();

				obj.transform.position = soundPosition;

				source.maxDistance = maxDistance;
				source.clip = clip;
				source.volume = volume * GamePlayerStats.SfxVolume;
				source.priority = aPriority;
				source.Play();

				return source;
			}
			else
			{
				Debug.Log("No AudioSource or clip!");
				return null;
			}
		}
	}
}
