/*
 * Loads the battle song and seven soundtrack pieces once at construction and plays the matching
 * piece for the menu, ending, comic book and in-game scene. After LoadSceneSounds it follows the
 * player's battle state, fading to the combat song when a battle starts and back to Track1 when it
 * ends. The OnBattle flag limits fades to real transitions.
 */
using Microsoft.Xna.Framework.Audio;
using Nucleus;
using Futuron.Battle;
using Microsoft.Xna.Framework.Media;

namespace Futuron
{
    public class FuturonSoundManager: BaseControl
    {
        public Song CombatSong;
        public Song Track1;
        public Song Track2;
        public Song Track3;
        public Song Track4;
        public Song Track5;
        public Song Track6;
        public Song Track7;

        /// <summary>
        /// True while the combat song is the chosen music; checked so repeated start or end events
        /// do not restart a fade.
        /// </summary>
        private bool OnBattle = false;

        public FuturonSoundManager()
        {
            CombatSong = Core.Instance.ContentManager.Load<Song>("sound\\music\\battle");
            Track1 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track1");
            Track2 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track2");
            Track3 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track3");
            Track4 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track4");
            Track5 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track5");
            Track6 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track6");
            Track7 = Core.Instance.ContentManager.Load<Song>("sound\\music\\futuron_ost_track7");

            LoadContent();
        }

        public void LoadMenuSound()
        {
            Core.Instance.AudioManager.PlayMusic(Track5, true);
        }

        public void LoadFinalSound()
        {
            Core.Instance.AudioManager.PlayMusic(Track5, true);
        }

        public void LoadComicBookSound()
        {
            Core.Instance.AudioManager.PlayMusic(Track3, true);
        }

        public void LoadSceneSounds()
        {
            Core.Instance.AudioManager.PlayMusic(Track1, true);
            // Player.Current must exist here, and each call adds one more handler to its
            // BattleChanged event.
            Player.Current.BattleChanged += new SetBool(Player_BattleChanged);
        }

        void Player_BattleChanged(bool value)
        {
            if (value)
            {
                this.StartBattle();
            }
            else
            {
                this.EndBattle();
            }
        }

        private void StartBattle()
        {
            if (!OnBattle)
            {
                Core.Instance.AudioManager.FadeInToMusic(CombatSong, 2000);
            }

            OnBattle = true;
        }

        private void EndBattle()
        {
            if (OnBattle)
            {
                // Returns to Track1, the scene music, rather than to whatever was playing before
                // the battle.
                Core.Instance.AudioManager.FadeInToMusic(Track1, 2000);
                OnBattle = false;
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
