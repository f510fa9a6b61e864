/*
 * Plays the game's music, ambient loop and one-shot sounds through four AudioSources, picking
 * clips by marker from layered configs. Init fills any missing sources, loads the saved volumes
 * and subscribes handlers that turn game events into UI, game or animation sound markers. The
 * volume setters do nothing until Init has run. Music runs as a chain of coroutines: SetMusicList
 * restarts ChangeMusic, which waits out any running CrossFade, takes over the new list and
 * restarts PlayLocationMusic. The two music sources take turns, and CrossFade swaps which one
 * counts as current at the end of each fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// music1 and music2 are not tied to a role after Init; the code tracks them through
	/// _fadeOutMusic and _fadeInMusic, which trade places after every crossfade.
	/// </summary>
	public AudioSource music1;
	public AudioSource music2;
	public AudioSource ambient;
	public AudioSource sound;
	
	/// <summary>
	/// _fadeOutMusic is the source holding the current track, the one PlayLocationMusic plays on
	/// and SetMusicVolume adjusts. _fadeInMusic is the idle source that the next crossfade ramps
	/// up.
	/// </summary>
	private AudioSource _fadeOutMusic;
	private AudioSource _fadeInMusic;
	/// <summary>
	/// _crossFadeCoroutine also serves as the flag for a fade in progress. ChangeMusic and
	/// SetMusicVolume read it, and CrossFade clears it when it ends.
	/// </summary>
	private Coroutine _changeMusicCoroutine;
	private Coroutine _crossFadeCoroutine;
	private Coroutine _playMusicCoroutine;
	private int _coroutineOrder;
	
	private SoundConfig _soundConfig;
	private SoundConfig _locationSoundConfig;
	
	private float _musicVolume = 1.0f;
	private float _soundVolume = 1.0f;
	
	/// <summary>
	/// _musicList is the playlist being played. _newMusicList holds the list from the latest
	/// SetMusicList call until ChangeMusic can take it over. _musicIndex is the list position of
	/// the next track to start.
	/// </summary>
	private List<AudioClip> _musicList;
	private List<AudioClip> _newMusicList;
	private int _musicIndex = 0;
	
	/// <summary>
	/// crossFadeMusicDuration is the fade time SetMusicList uses when no duration is given.
	/// fadeInMusicDuration is used when music starts from silence.
	/// </summary>
	public float crossFadeMusicDuration = 3.0F;
	public float fadeInMusicDuration = 2.0F;
	
	MusicConfig _musicConfig;
	
	public void SetSoundConfig(SoundConfig config)
	{
		_soundConfig = config;
	}
	
	public void SetLocationSoundConfig(SoundConfig config)
	{
		_locationSoundConfig = config;
	}
	
	public void SetMusicConfig(MusicConfig config)
	{
		_musicConfig = config;
	}
	
	private bool _initialized = false;
	public bool Initialized
	{
		get { return _initialized; }
	}

	/// <summary>
	/// The flag is set first because SetMusicVolume and SetSoundVolume, called further down, return
	/// without effect until it is set. Each call subscribes every handler again.
	/// </summary>
	public void Init()
	{
		_initialized = true;
		
		// Unassigned slots take existing components by position: index 0 for music1, 1 for
		// ambient, 2 for sound and 3 for music2. A slot whose index is past the end gets a new
		// AudioSource. With two components, for example, music1 and ambient reuse them, while
		// music2 and sound are added.
		AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
		
		if(music1 == null)
		{
			if(audioSources.Length>0)
			{
				music1 = audioSources[0];
			}
			else
			{
				music1 = gameObject.AddComponent<AudioSource>();
			}
		}
		if(music2 == null)
		{
			if(audioSources.Length>3)
			{
				music2 = audioSources[3];
			}
			else
			{
				music2 = gameObject.AddComponent<AudioSource>();
			}
		}
		if(ambient == null)
		{
			if(audioSources.Length>1)
			{
				ambient = audioSources[1];
			}
			else
			{
				ambient = gameObject.AddComponent<AudioSource>();
			}
		}
		if(sound == null)
		{
			if(audioSources.Length>2)
			{
				sound = audioSources[2];
			}
			else
			{
				sound = gameObject.AddComponent<AudioSource>();
			}
		}
		
		// music1 does not loop because PlayLocationMusic moves through the list by waiting out
		// each clip's length; ambient is the looping source.
		music1.playOnAwake = false;
		music1.loop = false;

		ambient.playOnAwake = false;
		ambient.loop = true;

		sound.playOnAwake = false;
		sound.loop = false;
		
		// music1 starts as the current source, so the first PlayLocationMusic call finds it not
		// playing and fades music2 in.
		_fadeOutMusic = music1;
		_fadeInMusic = music2;
		
		// With no stored value the volume is the default the settings popup shows.
		SetMusicVolume(PlayerPrefs.GetFloat("MUSIC_VOLUME_KEY", C.DEFAULT_MUSIC_VOLUME));
		SetSoundVolume(PlayerPrefs.GetFloat("SOUND_VOLUME_KEY", C.DEFAULT_SOUND_VOLUME));

		// UI markers go through OnPlayUISoundDelegate, and game markers through
		// OnPlayGameSoundDelegate, which stays silent while the game is interrupted. Passing a
		// GameObject lets that object's own ObjectSoundConfig supply the clip; null skips that
		// layer.
		M.EM.ButtonClick += (Root.Button button) => OnPlayUISoundDelegate(UISoundMarker.buttonClick, button.gameObject);
		M.EM.PopupShow += (Popup popup) => { if (popup.playGenericPopupSound) { OnPlayUISoundDelegate(UISoundMarker.popupShow, popup.gameObject); } };
		M.EM.PopupHide += (Popup popup) => { if (popup.playGenericPopupSound) { OnPlayUISoundDelegate(UISoundMarker.popupHide, popup.gameObject); } };
		M.EM.ItemPicked += (Operative o, Item it) => OnPlayGameSoundDelegate(GameSoundMarker.itemPick, it.gameObject);
		M.EM.CritterFound += (string levelName) => OnPlayGameSoundDelegate(GameSoundMarker.critterFound, null);
		// Both AnimationStarted and AnimationMissing send the animation name to the actor's
		// animation sound lookup.
		M.EM.AnimationStarted += (Actor a, Spine.TrackEntry te) => OnPlayAnimationSoundDelegate(te.Animation.Name, a.gameObject);
		M.EM.AnimationMissing += (Actor a, string an) => OnPlayAnimationSoundDelegate(an, a.gameObject);
		M.EM.CustomerPaid += (Customer c) => OnPlayGameSoundDelegate(GameSoundMarker.useCash, null);
		M.EM.OperativeTargetAdded += (OperativeTarget t, Operative o) => OnPlayGameSoundDelegate(GameSoundMarker.targetAdded, null);
		M.EM.ScoreAdded += (int i) => OnPlayGameSoundDelegate(GameSoundMarker.customerServe, null);
		M.EM.BonusEarned += (GameplayManager.BonusType bt, int seriesSize) => {
			if(bt == GameplayManager.BonusType.FullOrder)
				OnPlayGameSoundDelegate(GameSoundMarker.customerServeFull, null);};
		M.EM.StarReached += (int star) => {
			if(star == 1) OnPlayGameSoundDelegate(GameSoundMarker.star1Reached, null);
			if(star == 2) OnPlayGameSoundDelegate(GameSoundMarker.star2Reached, null);
			if(star == 3) OnPlayGameSoundDelegate(GameSoundMarker.star3Reached, null);};
		M.EM.OrderComplete += (Order o, bool success) => {
			if(success) OnPlayGameSoundDelegate(GameSoundMarker.orderComplete, null);
			else OnPlayGameSoundDelegate(GameSoundMarker.orderFail, null);};
		M.EM.CustomerOrder += (Customer c) => OnPlayGameSoundDelegate(GameSoundMarker.customerOrder, null);
		M.EM.CustomerCheckout += (Customer c) => OnPlayGameSoundDelegate(GameSoundMarker.customerCheckout, null);
		M.EM.CritterShowed += () => OnPlayGameSoundDelegate(GameSoundMarker.critterFound, null);
		// This second PopupShow handler adds the finish sound for popups carrying a SummaryPopup,
		// on top of the generic popup sound above.
		M.EM.PopupShow += (Popup p) => 
		{
			if(p.GetComponent<SummaryPopup>() != null)
			{
				OnPlayGameSoundDelegate(GameSoundMarker.gameFinished, null);
			}
		};
		
		// The marker depends on the cooker's new state and on the recipe's output type. Types
		// other than Drink, Food, Text and Virtual get the Default markers.
		M.EM.CookerChangeState += (ItemCooker c, ItemCooker.State s, ItemCooker.CookerRecipe r) =>
		{
			if (s == ItemCooker.State.Cooking)
			{
				if (r.output.type == Item.Type.Drink)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerCookingDrink, c.gameObject);
				}
				else if (r.output.type == Item.Type.Food)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerCookingFood, c.gameObject);
				}
				else if (r.output.type == Item.Type.Text)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerCookingText, c.gameObject);
				}
				else if (r.output.type == Item.Type.Virtual)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerCookingVirtual, c.gameObject);
				}
				else
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerCookingDefault, c.gameObject);
				}
			}
			else if (s == ItemCooker.State.Done)
			{
				if (r.output.type == Item.Type.Drink)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerDoneDrink, c.gameObject);
				} 
				else if (r.output.type == Item.Type.Food)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerDoneFood, c.gameObject);
				} 
				else if (r.output.type == Item.Type.Text)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerDoneText, c.gameObject);
				}
				else if (r.output.type == Item.Type.Virtual)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerDoneVirtual, c.gameObject);
				}
				else
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerDoneDefault, c.gameObject);
				}
			} 
			else if (s == ItemCooker.State.Burned)
			{
				if (r.output.type == Item.Type.Drink)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerBurnedDrink, c.gameObject);
				}
				else if (r.output.type == Item.Type.Food)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerBurnedFood, c.gameObject);
				}
				else if (r.output.type == Item.Type.Text)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerBurnedText, c.gameObject);
				}
				else if (r.output.type == Item.Type.Virtual)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerBurnedVirtual, c.gameObject);
				}
				else
				{
					OnPlayGameSoundDelegate(GameSoundMarker.cookerBurndedDefault, c.gameObject);
				}
			}
		};

		// first tells whether this ingredient starts a compound item. Item types other than Drink,
		// Food and Text play nothing.
		M.EM.CompoundIgredientAdded += (Item i, bool first) =>
		{
			if (first)
			{
				if (i.type == Item.Type.Drink)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundStartDrink, null);
				}
				else if (i.type == Item.Type.Food)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundStartFood, null);
				}
				else if (i.type == Item.Type.Text)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundStartText, null);
				}
			}
			else
			{
				if (i.type == Item.Type.Drink)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundAddDrink, null);
				}
				else if (i.type == Item.Type.Food)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundAddFood, null);
				}
				else if (i.type == Item.Type.Text)
				{
					OnPlayGameSoundDelegate(GameSoundMarker.compoundAddText, null);
				}
			}

		};

		M.EM.OrderTargetSpawned += (OrderTargetVariantSwitch factory, OrderTarget orderTarget) =>
			OnPlayGameSoundDelegate(GameSoundMarker.orderTargetSpawn, null);

		M.EM.ServicePointDespawned += (ServicePoint servicePoint) =>
			OnPlayGameSoundDelegate(GameSoundMarker.orderTargetDespawn, null);

		M.EM.SideObjectiveComplete += (SideObjective sideObjective, bool success) =>
		{
			if(success)
			{
				OnPlayGameSoundDelegate(GameSoundMarker.sideObjectiveSuccess, gameObject);
			}
			else
			{
				OnPlayGameSoundDelegate(GameSoundMarker.sideObjectiveFail, gameObject);
			}
		};

		// Any finished timeline stops the ambient loop, whatever its type.
		M.EM.TimelineFinished += (timelineType, timeline, lastStepSkipped) =>
		{
			ambient.Stop();
		};

		M.EM.ProgressPointComplete += (ProgressPoint progressPoint) =>
			OnPlayGameSoundDelegate(GameSoundMarker.progressBarFullProgress, gameObject);

		M.EM.LevelFailed += (string levelName) =>
			OnPlayGameSoundDelegate(GameSoundMarker.levelFailed, gameObject);

		M.EM.HiddenObjectFound += (a =>
			OnPlayGameSoundDelegate(GameSoundMarker.hiddenObjectFound, gameObject));
	}

	/// <summary>
	/// Looks the marker up in three layers and takes the first clip found: the GameObject's
	/// ObjectSoundConfig, then the location config, then the global config. marker is a ValueType
	/// so that UISoundMarker and GameSoundMarker values both fit this one method. Returns the clip
	/// length in seconds, or 0 when no layer has a clip.
	/// </summary>
	public float PlaySound(ValueType marker, GameObject gameObject)
	{
		AudioClip clip = null;

		ObjectSoundConfig objectSoundConfig = null;
		if (gameObject != null)
		{
			objectSoundConfig = gameObject.GetComponent<ObjectSoundConfig>();
		}
		if (objectSoundConfig != null)
		{
			clip = objectSoundConfig.GetAudio(marker);
		}
		if (clip == null && _locationSoundConfig != null)
		{
			clip = _locationSoundConfig.GetAudio(marker);
		}
		if (clip == null)
		{
			if (_soundConfig == null)
			{
				// A missing global config only logs a warning, and the call then returns 0.
				M.DM.LogWarning("_soundConfig not set");
			}
			else
			{
				clip = _soundConfig.GetAudio(marker);
			}
		}
		
		return PlaySound(clip);
	}

	public float PlaySound(AudioClip clip)
	{
		if (clip != null)
		{
			// PlayOneShot lets overlapping effects share the one sound source without cutting each
			// other off.
			sound.PlayOneShot(clip);
			return clip.length;
		}
		return 0;
	}

	public void OnPlayUISoundDelegate(UISoundMarker soundMarker, GameObject gameObject)
	{
		PlaySound(soundMarker, gameObject);
	}

	public void OnPlayGameSoundDelegate(GameSoundMarker soundMarker, GameObject gameObject)
	{
		// While the gameplay manager reports an interruption, game sounds are dropped rather than
		// queued; UI sounds have no such check.
		if(!M.GM.Interrupted)
		{
			PlaySound(soundMarker, gameObject);
		}
	}

	/// <summary>
	/// Only acts during a Gameplay timeline. Clips are looked up by animation and actor prefab name
	/// in the actor's, the level object's and the global ClipSet, in that order. Only the global
	/// set is tried again with an empty actor name as a catch-all. The clip plays on the actor's
	/// own AudioSource, added on first use.
	/// </summary>
	public void OnPlayAnimationSoundDelegate(string animationName, GameObject actor)
	{
		if(M.LM.currentTimeline == null) return;
		if(M.LM.currentTimeline.type != LevelManager.TimelineType.Gameplay) return;
		
		ClipSet globalConfig = M.CFG.animationSoundConfig;
		ClipSet levelConfig = M.MM.levelObject.GetComponent<ClipSet>();
		ClipSet actorPrefabConfig = actor.GetComponent<ClipSet>();
		
		AudioClip clip = null;
		
		if(actorPrefabConfig != null)
		{
			clip = actorPrefabConfig.GetAudio(animationName,C.GetActorPrefabName(actor.name));
		}
		if(clip == null && levelConfig != null)
		{
			clip = levelConfig.GetAudio(animationName,C.GetActorPrefabName(actor.name));
		}
		if(clip == null && globalConfig != null)
		{
			clip = globalConfig.GetAudio(animationName,C.GetActorPrefabName(actor.name));
			if(clip == null)
			{
				clip = globalConfig.GetAudio(animationName,"");
			}
		}
		
		if(clip!= null)
		{
			AudioSource aSource = actor.GetComponent<AudioSource>();
			if(aSource == null)
			{
				aSource = actor.AddComponent<AudioSource>();
			}
			
			// The volume is read from the saved sound setting each time, not from _soundVolume.
			aSource.volume = PlayerPrefs.GetFloat("SOUND_VOLUME_KEY", C.DEFAULT_SOUND_VOLUME);
			aSource.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// A negative duration, which is the default, means crossFadeMusicDuration. Repeated calls
	/// restart ChangeMusic, so only the latest list is applied.
	/// </summary>
	public void SetMusicList(List<AudioClip> ml, float duration = -1)
	{
		if(duration < 0)
		{
			duration = crossFadeMusicDuration;
		}
		_newMusicList = ml;
		
		if(_changeMusicCoroutine != null)
		{
			StopCoroutine(_changeMusicCoroutine);
		}
		_changeMusicCoroutine = StartCoroutine(ChangeMusic(duration));
	}
	
	/// <summary>
	/// Waits frame by frame until no crossfade runs, so that PlayLocationMusic starts with
	/// _fadeOutMusic settled as the current source.
	/// </summary>
	private IEnumerator ChangeMusic(float duration)
	{
		++_coroutineOrder;
		
		while(_crossFadeCoroutine != null) yield return null;
		
		_musicList = _newMusicList;
		
		if(_playMusicCoroutine != null)
		{
			StopCoroutine(_playMusicCoroutine);
		}
		_playMusicCoroutine = StartCoroutine(PlayLocationMusic(duration));
	}
	
	/// <summary>
	/// If music is playing and its clip is in the new list, that track plays on and the list
	/// continues after it. Otherwise the new first track fades in over duration. With nothing
	/// playing, track 0 fades in over fadeInMusicDuration. The waits use real time, so
	/// Time.timeScale does not stretch them.
	/// </summary>
	public IEnumerator PlayLocationMusic(float duration)
	{
		if(_fadeOutMusic.isPlaying)
		{
			// Tracks are matched by clip reference. For example, if the current clip is at index 2
			// of a three-track list, the code waits out its remaining time, and the index then
			// wraps to 0.
			int index = _musicList.FindIndex((AudioClip clip) => (clip == _fadeOutMusic.clip));
			if(index == -1)
			{
				_musicIndex = 0;
				if(_musicList.Count>0)
				{
					_fadeInMusic.clip = _musicList[_musicIndex];
					_fadeInMusic.Play();
				}
				else
				{
					_fadeInMusic.Stop();
					_fadeInMusic.clip = null;
				}
				
				// CrossFade swaps the sources when it ends, so the _fadeOutMusic checked below is
				// the source that just faded in. When the new list was empty its clip is null and
				// no wait happens.
				_crossFadeCoroutine = StartCoroutine(CrossFade(duration));
				yield return _crossFadeCoroutine;
				
				if(_fadeOutMusic.clip != null)
				{
					yield return new WaitForSecondsRealtime(_fadeOutMusic.clip.length - _fadeOutMusic.time);
				}
			}
			else
			{
				_musicIndex = index;
				yield return new WaitForSecondsRealtime(_fadeOutMusic.clip.length - _fadeOutMusic.time);
			}
			
			++_musicIndex;
			// Moves to the track after the one just waited out. The guard prevents a modulo by
			// zero on an empty list.
			if(_musicList.Count>0) _musicIndex %= _musicList.Count;
		}
		else
		{
			if(_musicList.Count>0)
			{
				_fadeOutMusic.clip = null;
				_fadeInMusic.clip = _musicList[0];
				// Track 0 starts now, so the next one is 1, or 0 again for a one-track list.
				_musicIndex = 1 % _musicList.Count;

				_fadeInMusic.Play();
				// This fade is not awaited; the wait below covers the whole first track instead.
				_crossFadeCoroutine = StartCoroutine(CrossFade(fadeInMusicDuration));

				float totalTime = 0.0f;
				if(_fadeInMusic.clip != null)
				{
					totalTime = _fadeInMusic.clip.length;
				}
				yield return new WaitForSecondsRealtime(totalTime);
			}
		}
		
		// Plays the list in order on the current source, starting each track after the previous
		// one's full length. The loop ends once the list is empty.
		while(_musicList.Count>0)
		{
			if(_musicIndex < _musicList.Count)
			{
				_fadeOutMusic.clip = _musicList[_musicIndex];
			}
			if(_fadeOutMusic.clip != null)
			{
				++_musicIndex;
				_musicIndex %= _musicList.Count;
				_fadeOutMusic.Play();
				yield return new WaitForSecondsRealtime(_fadeOutMusic.clip.length);
			}
			else
			{
				// Null entries are removed so the loop does not stall on them, and one frame
				// passes before the next entry is tried.
				if(_musicIndex < _musicList.Count)
				{
					_musicList.RemoveAt(_musicIndex);
				}
				if(_musicList.Count > 0)
				{
					_musicIndex %= _musicList.Count;
				}
				yield return null;
				continue;
			}
		}
	}
	
	/// <summary>
	/// Each frame moves both volumes a fraction step/remaining of the way to their targets. With 3
	/// s left and a 0.1 s frame, the outgoing volume goes from 1 to about 0.967. Once a frame's
	/// step reaches the remaining time the fraction is at least 1, and Lerp lands on the target.
	/// </summary>
	private IEnumerator CrossFade(float duration)
	{
		_fadeInMusic.volume = 0.0F;
		_fadeOutMusic.volume = _musicVolume;
		
		while (duration > 0.0F) {
			yield return null;
			float step = Time.unscaledDeltaTime;
			_fadeOutMusic.volume = Mathf.Lerp(_fadeOutMusic.volume, 0f, step / duration);
			_fadeInMusic.volume = Mathf.Lerp(_fadeInMusic.volume, _musicVolume, step / duration);
			duration -= step;
		}
		
		// Setting the end values outright also covers a duration of zero or less, where the loop
		// never runs.
		_fadeInMusic.volume = _musicVolume;
		_fadeOutMusic.volume = 0.0F;
		
		// After the swap, the source that just faded in is the current one, so the next fade ramps
		// the other source up. Clearing the handle releases ChangeMusic's wait and lets
		// SetMusicVolume act directly again.
		AudioSource temp = _fadeOutMusic;
		
		_fadeOutMusic = _fadeInMusic;
		
		_fadeInMusic = temp;
		
		_crossFadeCoroutine = null;
	}
	
	/// <summary>
	/// Before Init the value is ignored, not stored. During a fade only the stored value changes,
	/// because CrossFade uses it as its target and final volume.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
        if (!Initialized)
        {
            return;
        }

		_musicVolume = volume;
		
		if(_crossFadeCoroutine == null)
		{
			_fadeOutMusic.volume = _musicVolume;
		}
	}
	
	/// <summary>
	/// Applies to the shared effects source and the ambient loop. Animation sounds on actors set
	/// their own volume.
	/// </summary>
	public void SetSoundVolume(float volume)
	{
        if (!Initialized)
        {
            return;
        }

        _soundVolume = volume;

        sound.volume = _soundVolume;
        ambient.volume = _soundVolume;
	}
}
