using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class AudioManager : Manager
{
    /// <summary>
    /// The setters divide by this, so each source's volume ends up between 0 and 1.
    /// </summary>
    public const float MaxVolume = 1f;
    
    [Serializable]
    public class SoundClips
    {
        public AudioClip buttonClickSound;
    }

    [Serializable]
    public class MusicClips
    {
        public AudioClip themeSong;
        public AudioClip deathSong;
    }

    public MusicClips musicClips;
    public SoundClips soundClips;

	private AudioClip currentSong;

    private bool musicIsTransitioning = false;
    private bool musicIsFadingOut = false;
	private float fadeSpeed = 4f;

	public AudioSource Music { get; private set; }
    public AudioSource Sound { get; private set; }

    private float masterVolume = MaxVolume;

    public float MasterVolume
    {
        get { return masterVolume; }
        set
        {
            // Changing the master volume does not touch the sources directly. It takes effect at
            // the next MusicVolume or SoundVolume set, or at the next music fade-in.
            masterVolume = value;

            if (masterVolume < 0f)
            {
                masterVolume = 0f;
            }
            else if (masterVolume > AudioManager.MaxVolume)
            {
                masterVolume = AudioManager.MaxVolume;
            }
        }
    }

    private float desiredMusicVolume = MaxVolume;

    public float MusicVolume
    {
        get { return desiredMusicVolume; }
        set
        {
            desiredMusicVolume = value;

            if (desiredMusicVolume < 0f)
            {
                desiredMusicVolume = 0f;
            }
            else if (desiredMusicVolume > AudioManager.MaxVolume)
            {
                desiredMusicVolume = AudioManager.MaxVolume;
            }

            // The source volume is the desired volume times the master volume, e.g. 0.8 * 0.5 =
            // 0.4.
            Music.volume = (desiredMusicVolume / AudioManager.MaxVolume) * (masterVolume / AudioManager.MaxVolume);
        }
    }

    private float desiredSoundVolume = MaxVolume;

    public float SoundVolume
    {
        get { return desiredSoundVolume; }
        set
        {
            desiredSoundVolume = value;

            if (desiredSoundVolume < 0f)
            {
                desiredSoundVolume = 0f;
            }
            else if (desiredSoundVolume > AudioManager.MaxVolume)
            {
                desiredSoundVolume = AudioManager.MaxVolume;
            }

            Sound.volume = (desiredSoundVolume / AudioManager.MaxVolume) * (masterVolume / AudioManager.MaxVolume);
        }
    }

    private bool desiredMusicOn = true;

    public bool MusicOn
    {
        get { return desiredMusicOn; }
        set
        {
            desiredMusicOn = value;

            if (desiredMusicOn)
            {
                // Unmuting happens right after the fade-in starts, so the fade is heard.
                this.Play();
                Music.mute = false;
            }
            else
            {
                // PauseMusic runs up to its first yield before the mute below. The mute then
                // silences the rest of the fade-out.
                this.Pause();
                Music.mute = true;
            }
        }
    }

    private bool desiredSoundOn = true;

    public bool SoundOn
    {
        get { return desiredSoundOn; }
        set
        {
            desiredSoundOn = value;

            if (desiredSoundOn)
            {
                Sound.mute = false;
            }
            else
            {
                Sound.mute = true;
            }
        }
    }

	/// <summary>
	/// The sources are created in Awake because every volume and mute setter dereferences Music or
	/// Sound. Setting them before Awake throws.
	/// </summary>
	private void Awake()
	{
		Music = gameObject.AddComponent<AudioSource>();
        Sound = gameObject.AddComponent<AudioSource>();
	}

	private void Start()
	{
        Music.playOnAwake = desiredMusicOn;
		Music.volume = desiredMusicVolume;
        Music.loop = true;

        currentSong = musicClips.themeSong;
        Music.clip = currentSong;

        if (desiredMusicOn)
        {
            this.Play();
        }

        Sound.loop = false;
        Sound.playOnAwake = false;

        // Going through the setters applies the master volume, which the raw assignment above
        // leaves out.
        this.MusicVolume = desiredMusicVolume;
        this.SoundVolume = desiredSoundVolume;
	}

	// These use a little bit of boilerplate code that passes null so that a finishAction isn't necessarily 
	// needed to call these methods
	#region Music Controls

	/// <summary>
	/// Plays the current song.
	/// </summary>
	public void Play()
	{
		// The coroutines are started by name because StopCoroutine with a string only stops
		// coroutines started this way. PlayMusic and PauseMusic rely on that to cancel each other.
		StartCoroutine("PlayMusic", null);
	}

	/// <summary>
	/// Play the current song, and invoke the specified finishing action.
	/// </summary>
	/// <param name="finishAction">Finish action to invoke.</param>
	public void Play(Action finishAction)
	{
		StartCoroutine("PlayMusic", finishAction);
	}

	/// <summary>
	/// Pauses the current song.
	/// </summary>
	public void Pause()
	{
		StartCoroutine("PauseMusic", null);
	}

	/// <summary>
	/// Pauses the current song, and invoke the specified finishing action.
	/// </summary>
	/// <param name="finishAction">Finish action to invoke.</param>
	public void Pause(Action finishAction)
	{
		StartCoroutine("PauseMusic", finishAction);
	}

	/// <summary>
	/// Changes the song after pausing the current song. When the new song is done pausing, change to the target song.
	/// </summary>
	/// <param name="targetSong">Song to change to.</param>
	public void ChangeSong(AudioClip targetSong)
	{
		// The clip is swapped only after the fade-out finishes. If music isn't playing, the swap
		// happens immediately.
		Pause(() => {
			currentSong = targetSong;
			Music.clip = currentSong;
			Play();
		});
	}

    public void PlaySound(AudioClip sound)
    {
        // Both sounds share one source, so starting a new clip cuts off the one still playing.
        Sound.clip = sound;
        Sound.Play();
    }

	#endregion

	#region Music Coroutines

	private IEnumerator PlayMusic(Action finishAction)
	{
		// An unmute cancels a fade-out that is still running, and fades back in from where it stopped.
		if (musicIsFadingOut) { StopCoroutine("PauseMusic"); musicIsTransitioning = musicIsFadingOut = false; Music.Pause(); }

		// Cancel if the song is already playing. We don't want to play the song twice.
		if (Music.isPlaying) { yield break; }

		// Cancel if the song is already on the track of fading in.
		if (!musicIsTransitioning)
		{
			// This flag makes a second PlayMusic during a fade-in do nothing.
			musicIsTransitioning = true;
			StopCoroutine("PauseMusic");
			Music.Play();
			// This equals what the MusicVolume setter would assign, because MaxVolume is 1.
			float targetVolume = desiredMusicVolume * masterVolume;

			// The exact comparison can end only because of the snap below. Lerp alone never
			// reaches the target.
			while (Music.volume != targetVolume)
			{
				// Each frame closes fadeSpeed * deltaTime of the remaining gap, e.g. 4 * 0.016 =
				// 6.4% at 60 fps.
				Music.volume = Mathf.Lerp(Music.volume, targetVolume, fadeSpeed * Time.deltaTime);

				if (Music.volume > targetVolume - 0.05f || Music.volume > targetVolume) 
				{ 
					Music.volume = targetVolume; 
				}
				
				yield return null;
			}

			// If PauseMusic stops this coroutine mid-fade, finishAction is never invoked.
			musicIsTransitioning = false;

			if (finishAction != null) { finishAction(); }
		}
	}

	private IEnumerator PauseMusic(Action finishAction)
	{
		// A mute cancels a fade-in that is still running.
		if (musicIsTransitioning && !musicIsFadingOut) { StopCoroutine("PlayMusic"); musicIsTransitioning = false; }

		// Cancel if the song isn't playing. There's nothing to pause if it's not playing, so finish right away.
		if (!Music.isPlaying) { if (finishAction != null) { finishAction(); } yield break; }
		
		// Cancel if the song is already on the track of fading out.
		if (!musicIsTransitioning)
		{
			// musicIsFadingOut lets a later PlayMusic tell a fade-out apart from a fade-in and
			// cancel it.
			musicIsTransitioning = musicIsFadingOut = true;
			StopCoroutine("PlayMusic");

			while (Music.volume != 0)
			{
				Music.volume = Mathf.Lerp(Music.volume, 0, fadeSpeed * Time.deltaTime);

				// This snaps to silence once within 0.05, so the loop ends.
				if (Music.volume < 0.05f || Music.volume < 0f) 
				{ 
					Music.volume = 0f; 
				}

				yield return null;
			}

			musicIsTransitioning = musicIsFadingOut = false;
			// Pause keeps the playback position, and the volume stays at 0 for the next fade-in to
			// rise from.
			Music.Pause();

			if (finishAction != null) { finishAction(); }
		}
	}
		
	#endregion
}
