using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Nucleus
{
  /// <summary>
  /// Handles audio.
  /// </summary>
  public class AudioManager : BaseControl, IAudioManager
  {
    /// <summary>
    /// Milliseconds elapsed in the current fade phase; set back to zero when a phase starts.
    /// </summary>
    protected int timer;

    protected bool fadingOut, fadingIn;
    /// <summary>
    /// Length of the current phase in milliseconds; a cross-fade splits the total time in half
    /// between fading out and fading in.
    /// </summary>
    protected int timeToFade;
    protected Song toFadeIn;

    public bool SoundEnabled { get; protected set; }

    public bool SoundEffectEnabled { get; protected set; }

    public bool ListeningToMusic { get; protected set; }

    public bool CanPlaySong()
    {
      return SoundEnabled && !ListeningToMusic;
    }

    public bool CanPlaySoundEffect()
    {
      return SoundEffectEnabled;
    }

    /// <summary>
    /// Default songs (no position or velocity).
    /// </summary>
    public Dictionary<string, Song> Songs { get; protected set; }
    /// <summary>
    /// Disposes the audio manager.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      // Make sure to dispose all the songs.
      for (int i = 0; i < Songs.Count; i++)
      {
        Song s = Songs.Values.ElementAt(i);
        if (!s.IsDisposed)
          s.Dispose();
      }

      Songs = null;
    }
    /// <summary>
    /// Creates a new AudioManager.
    /// </summary>
    public AudioManager()
    {
      // Set up the run-time audio manager.
      Songs = new Dictionary<string, Song>();

      // See if the mediaplayer is already playing.
      // If so, the user has his background music going
      // and we want to let it play and not mess
      // with it.
      if (MediaPlayer.State == MediaState.Playing)
      {
        // The user's own music was already playing at start-up, so songs and effects both stay off
        // and the player is left alone.
        ListeningToMusic = true;
        SoundEnabled = false;
        SoundEffectEnabled = false;
      }
      else
      {
        // Otherwise he is not and we decide the defaults. Enable it since I can't comprehend laziness.
        ListeningToMusic = false;
        SoundEnabled = true;
        SoundEffectEnabled = true;
      }
    }
    /// <summary>
    /// Sets the audio scale. This is used for 3D audio and determines how sounds decay over distance. The larger the scale, the less the sounds decay.
    /// </summary>
    /// <param name="scale"></param>
    public void SetScale(float scale)
    {
      SoundEffect.DistanceScale = scale;
    }
    /// <summary>
    /// Loads a sound effect.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public SoundEffect LoadSoundEffect(string path)
    {
      // The result of ToLower is thrown away, so the path is used with its original casing.
      path.ToLower();

      SoundEffect sound = Core.Instance.ContentManager.Load<SoundEffect>(path);

      return sound;
    }
    /// <summary>
    /// Loads a song.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Song LoadSong(string path)
    {
      path.ToLower();

      Song song = Core.Instance.ContentManager.Load<Song>(path);
      // Playing then pausing at once loads the song into the player without it being heard; the
      // user's own music is left alone.
      if (!ListeningToMusic)
      {
        MediaPlayer.Play(song); MediaPlayer.Pause();
      }

      return song;
    }
    /// <summary>
    /// Loads a song and gives it a name for look-up purposes.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public Song LoadSong(string path, string name)
    {
      path.ToLower();

      Song song = Core.Instance.ContentManager.Load<Song>(path);
      if (!ListeningToMusic)
      {
        MediaPlayer.Play(song);
        MediaPlayer.Pause();
      }

      // Song names must be unique; adding a name twice throws ArgumentException.
      Songs.Add(name, song);

      return song;
    }
    /// <summary>
    /// Plays a sound effect at a given audiolistener and emitter.
    /// </summary>
    /// <param name="sound"></param>
    /// <param name="emitters"></param>
    public bool PlayEffect(SoundEffect sound, AudioListener listener, AudioEmitter emitter)
    {
      if (CanPlaySoundEffect())
      {
        try
        {
          // Each call makes a new instance, and a failed play returns false instead of throwing.
          SoundEffectInstance instance = sound.CreateInstance();
          instance.Apply3D(listener, emitter);
          instance.Play();

          return true;
        }
        catch (InstancePlayLimitException)
        {
          return false;
        }
      }

      return false;
    }
    /// <summary>
    /// Plays a sound effect at given listeners and an emitter.
    /// </summary>
    /// <param name="sound"></param>
    /// <param name="listeners"></param>
    /// <param name="emitter"></param>
    /// <returns></returns>
    public bool PlayEffect(SoundEffect sound, AudioListener[] listeners, AudioEmitter emitter)
    {
      if (CanPlaySoundEffect())
      {
        try
        {
          SoundEffectInstance instance = sound.CreateInstance();
          instance.Apply3D(listeners, emitter);
          instance.Play();

          return true;
        }
        catch (InstancePlayLimitException)
        {
          return false;
        }
      }

      return false;
    }
    /// <summary>
    /// Plays a background music song.
    /// </summary>
    /// <param name="song"></param>
    public void PlayMusic(string song)
    {
      // An unknown name throws KeyNotFoundException.
      Song song2 = Songs[song];
      PlayMusic(song2);
    }
    /// <summary>
    /// Plays a background music song and tells if it should loop.
    /// </summary>
    /// <param name="song"></param>
    /// <param name="repeat"></param>
    public void PlayMusic(string song, bool repeat)
    {
      Song song2 = Songs[song];
      PlayMusic(song2, repeat);
    }
    /// <summary>
    /// Plays a background music song.
    /// </summary>
    /// <param name="song"></param>
    public void PlayMusic(Song song)
    {
      if (SoundEnabled && !ListeningToMusic)
      {
        MediaPlayer.Play(song);
      }
    }
    /// <summary>
    /// Plays a background music song and tells if it should loop.
    /// </summary>
    /// <param name="song"></param>
    /// <param name="repeat"></param>
    public void PlayMusic(Song song, bool repeat)
    {
      if (SoundEnabled && !ListeningToMusic)
      {
        MediaPlayer.Play(song);
        MediaPlayer.IsRepeating = repeat;
      }
    }
    /// <summary>
    /// Stops playing the background music.
    /// </summary>
    public void StopMusic()
    {
      if (SoundEnabled && !ListeningToMusic)
      {
        MediaPlayer.Stop();
      }
    }
    /// <summary>
    /// User chose to listen to game.
    /// </summary>
    public void UserChosenToListenToGame()
    {
      ListeningToMusic = false;
      SoundEnabled = true;
      SoundEffectEnabled = true;
    }
    /// <summary>
    /// User chose not to listen to game.
    /// </summary>
    public void UserChosenNotToListenToGame()
    {
      // The media player is only stopped when the game owns it, so the user's own music keeps
      // going.
      if (!ListeningToMusic)
        MediaPlayer.Stop();

      SoundEnabled = false;
      SoundEffectEnabled = false;
    }

    #region IGlobalPropertyManager Members
    /// <summary>
    /// Adds to the volume
    /// </summary>
    /// <param name="value"></param>
    public void AddSongVolume(float value)
    {
      // The volume is changed without limiting the result to the 0 to 1 range.
      MediaPlayer.Volume += value;
    }
    /// <summary>
    /// Removes from the volume.
    /// </summary>
    /// <param name="value"></param>
    public void RemoveSongVolume(float value)
    {
      MediaPlayer.Volume -= value;
    }
    /// <summary>
    /// The song's master volume.
    /// </summary>
    public float SongVolume
    {
      set { MediaPlayer.Volume = value; }
      get { return MediaPlayer.Volume; }
    }

    #endregion

    #region IAudioManager Members
    /// <summary>
    /// Fades out of the current song to a given one over the specified time period.
    /// </summary>
    /// <param name="song">The song to play once finished.</param>
    /// <param name="time">Time in milliseconds.</param>
    public void FadeInToMusic(Song song, int time)
    {
      // A request made while a fade is already running, or while songs are not allowed, is
      // ignored.
      if (!fadingIn && !fadingOut && CanPlaySong())
      {
        fadingIn = true; timer = 0;

        // If the player is playing a song, we can fade it out.
        if (MediaPlayer.State == MediaState.Playing)
        {
          fadingOut = true;
          // With something playing, half the time fades it out and half fades the new song in;
          // 2000 ms gives 1000 ms for each.
          timeToFade = time / 2;
          toFadeIn = song;
        }
        // Otherwise just play the given song immediately.
        else
        {
          timeToFade = time;

          MediaPlayer.Volume = 0;
          MediaPlayer.Play(song);
        }
      }
    }
    #endregion

    #region IControl Members

    public override void Update()
    {
      if (fadingOut)
      {
        // A zero fade time gives timer divided by zero; with a positive timer the result is
        // negative infinity, so the phase ends at once.
        timer += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
        // Example: with timer 250 and timeToFade 1000, vol is 0.75.
        float vol = 1.0f - (timer / (float)timeToFade);
        if (vol <= 0.0f)
        {
          fadingOut = false;
          timer = 0;

          if (fadingIn)
          {
            // The new song starts silent, and the fade-in phase then raises its volume from zero.
            MediaPlayer.Volume = 0.0f;
            MediaPlayer.Play(toFadeIn);
          }
        }
        else
        {
          SongVolume = vol;
        }
      }
      else if (fadingIn)
      {
        timer += Core.Instance.GameTime.ElapsedGameTime.Milliseconds;
        float vol = timer / (float)timeToFade;
        if (vol >= 1.0f)
        {
          // The last step below 1 is kept, so the volume may stop just short of full.
          fadingIn = false;
        }
        else
        {
          SongVolume = vol;
        }
      }

      base.Update();
    }

    #endregion

    #region IResetable Members

    public void Reset() { }

    #endregion
  }
}
