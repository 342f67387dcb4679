/*
 * Audio manager contract over XNA Song and SoundEffect: loads both by path, plays, stops and fades
 * in music with an optional repeat flag, and plays effects against one or many AudioListeners and
 * an AudioEmitter, returning a bool. It also exposes song volume with add and remove steps, a
 * scale setter and user opt-in and opt-out calls.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Nucleus
{
    public interface IAudioManager : IEngineManager, IControl, INDisposable
{
    bool SoundEnabled				{ get; }
    bool SoundEffectEnabled { get; }
    bool ListeningToMusic { get; }
	bool CanPlaySong();
	bool CanPlaySoundEffect();
	void PlayMusic(Song song);
	void PlayMusic(Song song, bool repeat);
	void StopMusic();
	void UserChosenToListenToGame();
	void UserChosenNotToListenToGame();
	SoundEffect LoadSoundEffect(string path);
	Song LoadSong(string path);
	bool PlayEffect(SoundEffect instance, AudioListener listener, AudioEmitter emitter);
    bool PlayEffect(SoundEffect instance, AudioListener[] listeners, AudioEmitter emitter);
	void SetScale(float scale);
    float SongVolume { get; set; }
	void RemoveSongVolume(float value);
	void AddSongVolume(float value);
    void FadeInToMusic(Song song, int time);
}
}
