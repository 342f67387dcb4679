using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


namespace Nucleus
{
    /// <summary>
    /// This utility lets u store chunks of raw audio data to be played on a low-level platform,
    /// e.g. streaming.
    /// </summary>
    public class SoundStreamer
    {
        #region C'tor

        public SoundStreamer()
        {
            this.lasts = new List<TimeSound>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Play the specified data.
        /// </summary>
        /// <param name="data">Raw audio data.</param>
        /// <param name="sampleRate">The sample rate of the audio data - this can be 8000, 16000, 22050, 44100 or 48000.</param>
        public void PlayData(byte[] data, int sampleRate)
        {
            // Each play builds a new SoundEffect kept in lasts, stamped with the current tick
            // total, so Update can dispose it later.
            SoundEffect sound = new SoundEffect(data, sampleRate, AudioChannels.Mono);
            sound.Play();
            TimeSound ts = new TimeSound();
            ts.Sound = sound;
            ts.Time = time;


            lasts.Add(ts);
        }

        /// <summary>
        /// Play the specified data.
        /// </summary>
        /// <param name="data">Raw audio data.</param>
        /// <param name="sampleRate">The sample rate of the audio data - this can be 8000, 16000, 22050, 44100 or 48000.</param>
        /// <param name="channels">The number of channels the audio data contains.</param>
        public void PlayData(byte[] data, int sampleRate, AudioChannels channels)
        {

            SoundEffect sound = new SoundEffect(data, sampleRate, channels);
            sound.Play();
            TimeSound ts = new TimeSound();
            ts.Sound = sound;
            ts.Time = time;


            lasts.Add(ts);



        }

        /// <summary>
        /// Play the specified data.
        /// </summary>
        /// <param name="data">Raw audio data.</param>
        /// <param name="sampleRate">The sample rate of the audio data - this can be 8000, 16000, 22050, 44100 or 48000.</param>
        /// <param name="offset">The offset of where to start playing the audio data.</param>
        public void PlayData(byte[] data, int sampleRate, int offset)
        {

            // Plays from offset to the end of the buffer; the zero loop values mean no loop
            // region.
            SoundEffect sound = new SoundEffect(data, offset, data.Length - offset, sampleRate, AudioChannels.Mono, 0, 0);
            sound.Play();


            TimeSound ts = new TimeSound();
            ts.Sound = sound;
            ts.Time = time;


            lasts.Add(ts);



        }
        #endregion

        #region Variables

        #region Protected

        protected List<TimeSound> lasts;
        protected long time;
        #endregion

        #endregion

        /// <summary>
        /// frameDif is the time to add to the running clock, in whatever unit the caller uses, and
        /// the 200 limit below is in that same unit.
        /// </summary>
        public void Update(int frameDif)
        {
            timer_Tick(frameDif, null);
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            time += (int)sender;

            // XNA audio needs the dispatcher pumped regularly when no Game loop is running.
            FrameworkDispatcher.Update();


            for (int i = 0; i < lasts.Count; i++)
            {
                TimeSound ts = lasts[i];
                long dif = Math.Abs(ts.Time - time);
                // A sound is disposed once 200 units have passed since it started, whether or not
                // playback has ended, so longer clips are cut off.
                if (dif > 200)
                {
                    if (!ts.Sound.IsDisposed)
                        ts.Sound.Dispose();
                    lasts.Remove(ts);
                    // Steps the index back so that removing an item does not skip the next one.
                    i--;
                }
            }
        }

    }
}
