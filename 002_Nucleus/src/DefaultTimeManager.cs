/*
 * Times named operations with stopwatches kept in one dictionary keyed by string, and builds
 * GameTime values for update and draw from two reserved keys. StartMeasuring creates or restarts a
 * key's stopwatch. EndMeasuring stops it and returns milliseconds, and GetMeasuring reads it
 * without stopping. The GameTime builders switch between starting and ending on each call, so they
 * work in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Nucleus
{
    /// <summary>
    /// Represents a basic time manager.
    /// Allows for stopwatches and times to be manipulated.
    /// By default the Engine uses this class as its time manager.
    /// </summary>
    public class DefaultTimeManager : ITimeManager
    {

        public Dictionary<string, Stopwatch> Stopwatches;


        public void DeserializedAll()
        {

        }

        #region ITimeManager Members

        /// <summary>
        /// An existing stopwatch for the key is reused and reset, so a second start throws away the
        /// earlier measurement.
        /// </summary>
        public void StartMeasuring(string key)
        {
            Stopwatch sw;
            if (!Stopwatches.ContainsKey(key))
            {
                //create stopwatch
                sw = new Stopwatch();
                Stopwatches[key] = sw;
            }

            sw = Stopwatches[key];
            sw.Reset();
            sw.Start();
        }


        /// <summary>
        /// Returns 0 for an unknown key. The stopped stopwatch stays in the dictionary, so
        /// GetMeasuring keeps returning the same value until the key is started again.
        /// </summary>
        public float EndMeasuring(string key)
        {
            if (Stopwatches.ContainsKey(key))
            {
                //  Get reference
                Stopwatch sw = Stopwatches[key];
                sw.Stop();
                return (float)sw.Elapsed.TotalMilliseconds;
            }

            return 0f;
        }

        /// <summary>
        /// On a running stopwatch this returns the time so far, because it reads Elapsed without
        /// stopping.
        /// </summary>
        public float GetMeasuring(string key)
        {
            if (Stopwatches.ContainsKey(key))
            {
                //  Get reference
                Stopwatch sw = Stopwatches[key];
                return (float)sw.Elapsed.TotalMilliseconds;
            }

            return 0f;
        }
        private float TotalTime;
        private float Time;
        private bool started;
        /// <summary>
        /// Odd calls start the stopwatch and return the previous values unchanged, and even calls
        /// stop it and add the elapsed time to the total. For example, a first call returns (0, 0);
        /// a call 16 ms later returns total 16 and elapsed 16; the third call restarts timing and
        /// returns (16, 16) again.
        /// </summary>
        public GameTime MakeGameTimeUpdate()
        {

            if (this.started)
            {
                Time = EndMeasuring("_gameTime");
                TotalTime += Time;
                this.started = false;
            }
            else
            {
                this.StartMeasuring("_gameTime");
                started = true;
            }

            return new GameTime(TimeSpan.FromMilliseconds(TotalTime), TimeSpan.FromMilliseconds(Time));
        }

        private float d_TotalTime;
        private float d_Time;
        private bool d_started;

        public GameTime MakeGameTimeDraw()
        {

            if (this.d_started)
            {
                d_Time = EndMeasuring("_d_gameTime");
                d_TotalTime += Time; //important. timer is always the same
                this.d_started = false;
            }
            else
            {
                this.StartMeasuring("_d_gameTime");
                d_started = true;
            }

            return new GameTime(TimeSpan.FromMilliseconds(d_TotalTime), TimeSpan.FromMilliseconds(d_Time));
        }

        #endregion

        #region C'tor

        public DefaultTimeManager()
        {
            this.Stopwatches = new Dictionary<string, Stopwatch>();
        }

        #endregion

        #region IEngineManager Members

        /// <summary>
        /// Drops every stopwatch but keeps the GameTime totals and started flags held in fields.
        /// </summary>
        public void Reset()
        {
            Stopwatches.Clear();
            Stopwatches = new Dictionary<string, Stopwatch>();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            for (int i = 0; i < Stopwatches.Count; i++)
            {
                Stopwatch sw = Stopwatches.Values.ElementAt(i);
                sw.Stop();
            }

            Stopwatches.Clear();
            Stopwatches = null;

        }

        #endregion
    }

}
