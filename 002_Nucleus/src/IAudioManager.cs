using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;


namespace Nucleus
{
  /// <summary>
  /// Defines an audio engine manager. This interface handles sounds in a game.
  /// </summary>
  public interface IAudioManager : IControl, IEngineManager, INDisposable
  {
    bool SoundEnabled { get; }
    bool SoundEffectEnabled { get; }
    float SongVolume { get; set; }
    void RemoveSongVolume(float value);
    void AddSongVolume(float value);
    /// <summary>
    /// Returns true if the user is listening to his own music and you shouldn't mess with it.
    /// </summary>
    bool ListeningToMusic { get; }
    /// <summary>
    /// Checks if the audio manager has allowed the use of sound.
    /// </summary>
    /// <returns></returns>
    bool CanPlaySong();
    /// <summary>
    /// Checks if the audio manager has allowed the use of a sound effect.
    /// </summary>
    /// <returns></returns>
    bool CanPlaySoundEffect();
    /// <summary>
    /// Sets the distance scale used for 3D audio.
    /// </summary>
    void SetScale(float scale);
    /// <summary>
    /// Loads a sound effect from a given path.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    SoundEffect LoadSoundEffect(string path);
    /// <summary>
    /// Loads a song from a given path.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    Song LoadSong(string path);
    /// <summary>
    /// Loads and assigns a song for background music playing.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    Song LoadSong(string path, string name);
    /// <summary>
    /// Plays a sound effect.
    /// </summary>
    bool PlayEffect(SoundEffect sound, AudioListener listener, AudioEmitter emitter);
    /// <summary>
    /// Plays a sound effect heard by several listeners at once.
    /// </summary>
    bool PlayEffect(SoundEffect sound, AudioListener[] listeners, AudioEmitter emitter);
    /// <summary>
    /// Plays background music.
    /// </summary>
    void PlayMusic(string song);
    /// <summary>
    /// Plays background music.
    /// </summary>
    void PlayMusic(Song song);
    /// <summary>
    /// Plays background music and repeats it.
    /// </summary>
    void PlayMusic(Song song, bool repeat);
    /// <summary>
    /// Plays background music.
    /// </summary>
    void PlayMusic(string song, bool repeat);
    /// <summary>
    /// Stops playing background music.
    /// </summary>
    void StopMusic();

    /// <summary>
    /// User chose to listen to the game.
    /// </summary>
    void UserChosenToListenToGame();
    /// <summary>
    /// User chose not to listen to the game.
    /// </summary>
    void UserChosenNotToListenToGame();

    /// <summary>
    /// Fades in to a new song from the current song in the specified number of miliseconds.
    /// </summary>
    /// <param name="song"></param>
    /// <param name="time"></param>
    void FadeInToMusic(Song song, int time);
  }
}
