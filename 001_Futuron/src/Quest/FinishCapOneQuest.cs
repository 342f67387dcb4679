/*
 * Finishes a chapter once a timer registered with the event manager fires. Each personage whose
 * type is not None is moved onto a ring; enemies and the ReiCorvo actor are marked dead and
 * hidden. The player switches to the character stored in the current character's Tag and is placed
 * at the ring's centre. Then the cutscene and fight flags are cleared, Deise is clicked and the
 * final sound is loaded.
 */
using System.Linq;
using Futuron;
using Nucleus;
using Microsoft.Xna.Framework;

namespace Futuron.Quest
{
	public class FinishCapOneQuest : QuestBankBase
	{
		public FinishCapOneQuest(IQuest quest):base(quest)
		{
			var timer = new TimerEvent(10, 0, false);
			Core.Instance.EventManager.Add(timer);

			timer.CallEvent.Add(eventArg =>
			{

				// The query is lazy, so Count and ElementAt run it again on each pass of the loop.
				var personages = SceneBase.Current.Controls.Where(c => c.Value is Personage)
					.Where(c => (c.Value as Personage).Character.CharacterType != CharacterTypeEnum.None)
					.Select(c => (Personage)c.Value);

				for (int i = 0; i < personages.Count(); i++)
				{
					var personage = personages.ElementAt(i);

					// A ring of radius 500 around (1528, 9874), 25 degrees per index.
					personage.AIManager.CharacterPhysics.Sphere.Position = new Vector3(1528 + -500f * (float)System.Math.Cos(MathHelper.ToRadians(i * 25)), 280, 9874 + 500f * (float)System.Math.Sin(MathHelper.ToRadians(i * 25)));

					if(personage.Character.CharacterType == CharacterTypeEnum.Enemy || personage.Character.CharacterActor == CharacterActorEnum.ReiCorvo)
					{
						personage.Character.IsDead = true;
						personage.Character.Visible = false;
					}

				}
                
				// The position is set after the change, so it applies to the character
				// Player.Current holds afterwards.
				Player.Change((Character)Player.Current.Character.Tag);
				Player.Current.Character.Position = new Vector3(1528, 290, 9874);
				Player.Current.Physics.Sphere.Position = Player.Current.Character.Position;
				Player.Current.OnCutScene = false;

				// Deise must exist under that control key for the click below.
				var deise = SceneBase.Current.Controls["Deise"] as Personage;

				Player.Current.Fighting = false;
				deise.Character.Click(true);
                FuturonGame.SoundManager.LoadFinalSound();
			});

			timer.Start();

		}
	}
}
