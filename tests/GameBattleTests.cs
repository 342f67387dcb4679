/*
 * Drives fights, combat rules, items and menu screens on a fresh Core per test. Game prepares the
 * font, languages and effect manager and clears the static character and player state before and
 * after the test. It also swaps AttributeHelper's private static dice for a scripted Rolls, so
 * hits, criticals and dodges come out as the test chooses. Blow starts an attack clip and runs
 * frames until the battle controller concludes it, while the rule tests call
 * AttributeHelper.Combat directly on bare Characters. The screen tests press and release controls
 * through their collision handlers and fake double taps through the input manager's gesture list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Nucleus;
using Nucleus.UI;
using Nucleus.UI.Controls;
using Futuron;
using Futuron.Attribute;
using Futuron.Attribute.SpecialForce;
using Futuron.Battle;
using Solbetro;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Battle, attributes, items and equipment: fights through ActorBattleControler, BattleManager and
    /// AttributeHelper, the combat and level rules, items, special forces, the attributes, items and
    /// equipment screens, the battle music.
    /// </summary>
    [Collection("Engine")]
    public class GameBattleTests
    {
        private readonly EngineFixture fx;

        public GameBattleTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Hands AttributeHelper's dice the given rolls (0-99), then always the last one.
        /// </summary>
        private sealed class Rolls : Random
        {
            /// <summary>
            /// Values still queued; each Next call takes the head until the queue is empty.
            /// </summary>
            private readonly Queue<int> next;
            /// <summary>
            /// The value last handed out, repeated once the queue runs dry. It is seeded with the
            /// final argument, so at least one value is needed or Last throws.
            /// </summary>
            private int last;

            public Rolls(params int[] values)
            {
                next = new Queue<int>(values);
                last = values.Last();
            }

            /// <summary>
            /// Ignores both bounds and answers from the script: Rolls(50, 0) gives 50, then 0 on
            /// every later call. Only this overload is overridden.
            /// </summary>
            public override int Next(int minValue, int maxValue)
            {
                if (next.Count > 0) last = next.Dequeue();
                return last;
            }
        }

        /// <summary>
        /// AttributeHelper's private static dice, reached by reflection. Whatever Random is set
        /// here serves every roll in the process until it is put back, so each test that sets it
        /// restores a new Random in finally.
        /// </summary>
        private static readonly FieldInfo dice = typeof(AttributeHelper).GetField("rand", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// A Core set up as FuturonGame sets it (font, languages, the damage-number manager), no
        /// characters and no player yet, AttributeHelper rolling the given dice.
        /// </summary>
        private void Game(Random rolls, Action<Core> action)
        {
            fx.WithCore(core =>
            {
                try
                {
                    // Controls built by the action take their font from this static place, which
                    // WithCore clears afterwards.
                    UIControl.SetStaticFontPlace<SpriteFont>("fonts\\nFont18");
                    core.LanguageManager.DefaultCulture = "pt-br";
                    core.LanguageManager.AddCulture("en-us", "language\\en-us\\futuron.nlang");
                    core.LanguageManager.AddCulture("pt-br", "language\\pt-br\\futuron.nlang");
                    // English is loaded although pt-br is the default, so the screens' labels read
                    // in English, as the "Attack: 4.0" checks below expect.
                    core.LanguageManager.LoadLanguage("en-us");
                    // The effect manager is a singleton that outlives each Core. It is added to
                    // this Core's controls so damage numbers update and draw, and its list is
                    // emptied so that EffectList.Last() is this test's own.
                    core.ControlManager.AddControl(Effect3DManager.Singleton);
                    Effect3DManager.Singleton.EffectList.Clear();
                    // Static character and player state is cleared before and after the test, so
                    // no test sees another's characters or player.
                    CharacterManager.Infos = null;
                    Player.Current = null;
                    dice.SetValue(null, rolls);
                    action(core);
                }
                finally
                {
                    // Runs whether or not the action failed, so later tests roll freely.
                    dice.SetValue(null, new Random());
                    CharacterManager.Infos = null;
                    Player.Current = null;
                    Effect3DManager.Singleton.EffectList.Clear();
                }
            });
        }

        private static Character Make(Core core, CharacterActorEnum actor, Vector3 position)
        {
            // Added to the control manager so that Frame updates and draws it with the rest of the
            // scene.
            var character = CharacterManager.MakeCharacters(actor);
            character.Position = position;
            core.ControlManager.AddControl(character);
            return character;
        }

        private static void Look(Core core, Vector3 from, Vector3 at)
        {
            // The camera's position and target fix where the characters land on the back buffer,
            // which the pixel checks depend on.
            var camera = new TargetCamera3D { Position = from, Target = at, FarPlane = 5000 };
            camera.Draw();
            core.CameraManager.Camera3D = camera;
        }

        /// <summary>
        /// One blow as Player.Update and Personage start it: the attack clip, then frames until the
        /// controller lands it.
        /// </summary>
        private static void Blow(Core core, Character attacker, ActionControlEnum action = ActionControlEnum.Attack)
        {
            float speed;
            // The clip's duration and the playback speed come from the animation change, so the
            // blow lasts as long as the attack clip takes to play.
            var clip = attacker.ChangeAnimation(AnimationTypeEnum.Attack1, out speed);
            attacker.ActorBattle.Atk(action, clip.Duration, speed, Color.Red);
            // At most 200 frames of 1/24 s, a little over 8 seconds of game time, before the
            // assertion declares the blow stuck.
            for (int i = 0; i < 200 && !attacker.ActorBattle.IsConcluded; i++)
                EngineFixture.Frame(core, 1 / 24.0);
            Assert.True(attacker.ActorBattle.IsConcluded);
        }

        /// <summary>
        /// The player as Player.Start makes it (Otto), without a scene around him.
        /// </summary>
        private static Player NewPlayer()
        {
            // The constructor is not public, so it is found by reflection among the non-public
            // instance constructors.
            return (Player)Activator.CreateInstance(typeof(Player), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { CharacterActorEnum.Otto }, null);
        }

        private static void Press(UIControl control)
        {
            // Calls the control's collision handler directly, skipping touch input and hit
            // testing, so the control needs no pointer over it.
            control.__Collision_OnPress(control.Collision);
        }

        private static void Release(UIControl control)
        {
            // Release is what selects a cell or fires a button in the screens below.
            control.__Collision_OnRelease(control.Collision, true);
        }

        private static void DoubleTap(Core core, ButtonControl button)
        {
            // The gesture goes into the input manager's list before the press, so the control sees
            // a double tap while handling it. It is taken out afterwards, so later presses are
            // plain.
            core.InputManager.Gestures.Add(new GestureSample(GestureType.DoubleTap, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero));
            Press(button);
            core.InputManager.Gestures.Clear();
        }

        [Fact]
        public void AFightIsLostUnarmedAndWonWithPointsAndTheStickShowingDamageAndGivingExperience()
        {
            // Every die comes up 50, so each check in the fight rolls the same.
            Game(new Rolls(50), core =>
            {
                Look(core, new Vector3(65, 250, 900), new Vector3(65, 100, 0));
                var otto = Make(core, CharacterActorEnum.Otto, Vector3.Zero);
                var crow = Make(core, CharacterActorEnum.CorvoVigia, new Vector3(130, 0, 0));
                // The crow's blood bar, found later by its colour in the back buffer.
                var bar = core.ControlManager.AddControl(new BloodBar(crow));

                // Lost: blow for blow, the unarmed Otto scratches the crow and the crow beats him.
                float unarmedBlow = 0;
                // Blow for blow, crow first, until Otto dies.
                while (!otto.IsDead)
                {
                    float hp = otto.Attributes.HP;
                    Blow(core, crow);
                    float lost = hp - otto.Attributes.HP;
                    // Each landed blow leaves a Text3D last in the effect list. It shows the HP
                    // lost truncated to an int and starts 20 units above the victim's height.
                    var number = (Text3D)Effect3DManager.Singleton.EffectList.Last();
                    Assert.Equal(((int)lost).ToString(), number.Text);
                    Assert.Equal(otto.Position + Vector3.Up * (otto.Height + 20), number.IniPos);
                    Assert.InRange(lost, 1, crow.Attributes.MaxAtq);
                    // Once the crow has killed him, Otto does not strike back.
                    if (otto.IsDead) break;

                    hp = crow.Attributes.HP;
                    Blow(core, otto);
                    // Kept after the loop as the size of an unarmed blow, the yardstick for the
                    // armed Otto below.
                    unarmedBlow = hp - crow.Attributes.HP;
                    Assert.InRange(unarmedBlow, 1, otto.Attributes.MaxAtq);
                }
                Assert.True(otto.Attributes.HP <= 0);
                Assert.False(crow.IsDead);
                // The crow earns a fifth of the dead Otto's NextExp.
                Assert.Equal(otto.Attributes.NextExp * 0.2f, crow.Attributes.Exp, 3);

                // The number of the last blow and the crow's blood bar are drawn over the scene,
                // the bar centred over its head.
                EngineFixture.Frame(core, 1 / 24.0);
                // The frame just run drew the last number and the bar into the buffer read here.
                var pixels = EngineFixture.BackBuffer(core);
                var at = ((Text3D)Effect3DManager.Singleton.EffectList.Last()).CurrentPosition.ToVector2();
                // More than 20 strongly red pixels in an 80 by 60 box, starting 10 pixels up and
                // left of the number's screen position, count as the number being drawn.
                Assert.True(EngineFixture.Count(pixels, new Rectangle((int)at.X - 10, (int)at.Y - 10, 80, 60), c => c.R > 200 && c.G < 60 && c.B < 60) > 20);
                var head = (crow.Position + (crow.Height + 30) * Vector3.Up).ToVector2();
                // The row just under the point above the crow's head is scanned from the left. The
                // first pixel with red within 8 of 160 and green within 8 of 48 is taken as the
                // bar's left edge.
                int row = (int)head.Y + 1, left = Enumerable.Range(0, EngineFixture.Width)
                    .First(x => Math.Abs(pixels[row * EngineFixture.Width + x].R - 160) < 8 && Math.Abs(pixels[row * EngineFixture.Width + x].G - 48) < 8);
                // Centred means that edge lies within 2 pixels of the point's X less half the
                // bar's width scaled by the global UI scale.
                Assert.InRange(left, head.X - bar.Width * UIControl.GlobalScale.X / 2 - 2, head.X - bar.Width * UIControl.GlobalScale.X / 2 + 2);

                // Won: a fresh Otto spends his points on force, as the attributes screen does, and
                // takes the stick from his items, as the equipment screen does.
                var winner = Make(core, CharacterActorEnum.Otto, new Vector3(0, 0, 2000));
                var prey = Make(core, CharacterActorEnum.CorvoVigia, new Vector3(130, 0, 2000));
                while (winner.Attributes.Attr > 0)
                {
                    winner.Attributes.For += 1;
                    winner.Attributes.Attr -= 1;
                }
                // The first Equipament item among Otto's starting items is the stick; using it
                // equips it.
                var stick = winner.Items.First(i => i.ItemType == ItemTypeEnum.Equipament);
                AttributeHelper.UseItem(winner, stick);
                // The test expects Atq 4 from the points spent on For, plus the stick's own Atq.
                Assert.Equal(4 + stick.Atq, winner.Attributes.Atq);
                int blows = 0;
                while (!prey.IsDead)
                {
                    float hp = prey.Attributes.HP;
                    Blow(core, winner);
                    // Each armed blow must take more than five times the last unarmed one.
                    Assert.True(hp - prey.Attributes.HP > unarmedBlow * 5);
                    blows++;
                }
                // The crow falls in exactly two armed blows.
                Assert.Equal(2, blows);
                Assert.Equal(prey.Attributes.NextExp * 0.2f, winner.Attributes.Exp, 3);
                // A fifth of the crow's NextExp leaves the winner at level 1.
                Assert.Equal(1, winner.Attributes.Lvl);
                Assert.False(winner.IsDead);
            });
        }

        [Fact]
        public void AnAttackRollsOneDieForHitCriticalAndDodgeAndDefenceCanTurnItIntoAMiss()
        {
            fx.WithCore(core =>
            {
                // Bare Characters with default attributes, passed by ref as Combat takes them;
                // neither is added to the Core.
                IBattleInActor from = new Character(), to = new Character();
                float lost;
                try
                {
                    // Standard: halfway between MinAtq 10 and MaxAtq 15, no defence rolled.
                    dice.SetValue(null, new Rolls(50, 0));
                    // The 50 serves the first roll and 0 every roll after it.
                    Assert.Equal(CombatResultEnum.Standard, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.Atq, null, out lost));
                    Assert.Equal(12.5f, lost);
                    // The target starts at 116 HP and loses exactly the 12.5.
                    Assert.Equal(116 - 12.5f, to.Attributes.HP);

                    // Critical: Crit (mean of Luk, Des, Agi) above the roll hits MaxAtq.
                    from.Attributes.Luk = 31;
                    // Luk 31 lifts the attacker's Crit above 5, so a roll of 5 comes in under it.
                    dice.SetValue(null, new Rolls(5, 0));
                    Assert.Equal(CombatResultEnum.Critical, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.Atq, null, out lost));
                    Assert.Equal(from.Attributes.MaxAtq, lost);

                    // Dodged: the target's Esq above the same roll takes it all away.
                    to.Attributes.Agi = 31;
                    // The target's Agi 31 lifts its Esq above the same roll. The attacker still
                    // has Luk 31, so on one roll a dodge wins over a critical.
                    float hp = to.Attributes.HP;
                    dice.SetValue(null, new Rolls(5, 0));
                    Assert.Equal(CombatResultEnum.Dodged, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.Atq, null, out lost));
                    Assert.Equal(0, lost);
                    Assert.Equal(hp, to.Attributes.HP);

                    // Miss: a defence roll at or above the attack.
                    to.Attributes.Agi = 1;
                    // With Agi back to 1, the roll of 50 is neither a critical nor a dodge. For
                    // and Vit 9 raise the target's defence, and Rolls(50, 99) makes every roll
                    // after the first 99, at or above the attack.
                    to.Attributes.For = to.Attributes.Vit = 9;
                    dice.SetValue(null, new Rolls(50, 99));
                    Assert.Equal(CombatResultEnum.Miss, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.Atq, null, out lost));
                    Assert.Equal(0, lost);
                    Assert.Equal(hp, to.Attributes.HP);
                }
                finally
                {
                    dice.SetValue(null, new Random());
                }
            });
        }

        [Fact]
        public void ASpecialAddsPowerTimesLevelSpendsSPAndRollsCriticalOnDesAndDodgeOnDefM()
        {
            fx.WithCore(core =>
            {
                IBattleInActor from = new Character(), to = new Character();
                // Power 4 adds 4 for each attacker level; SPCost 12 comes off the attacker's SP on
                // each use.
                var force = new Force { Power = 4, SPCost = 12 };
                float lost;
                try
                {
                    // 18.75 (between MinAtqM 15 and MaxAtqM 22.5) + 4 x level 1, less MinDefM 10.
                    dice.SetValue(null, new Rolls(50, 0));
                    Assert.Equal(CombatResultEnum.Standard, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.AtqM, force, out lost));
                    // Here that is 18.75 + 4 - 10 = 12.75 taken, and SP drops from 100 to 88.
                    Assert.Equal(18.75f + 4 - 10, lost);
                    Assert.Equal(100 - 12, from.Attributes.SP);

                    // For a special, Des lifts the critical. That critical gives MaxAtqM less the
                    // target's MinDefM, unlike the physical critical above, which took MaxAtq
                    // whole.
                    from.Attributes.Des = 31;
                    dice.SetValue(null, new Rolls(5, 0));
                    Assert.Equal(CombatResultEnum.Critical, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.AtqM, force, out lost));
                    Assert.Equal(from.Attributes.MaxAtqM - to.Attributes.MinDefM, lost);

                    // A dodged special still costs its SP.
                    from.Attributes.Des = 1;
                    // The target's Int raises its dodge against the special as Agi did against the
                    // blow.
                    to.Attributes.Int = 31;
                    float hp = to.Attributes.HP, sp = from.Attributes.SP;
                    dice.SetValue(null, new Rolls(5, 0));
                    Assert.Equal(CombatResultEnum.Dodged, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.AtqM, force, out lost));
                    Assert.Equal(hp, to.Attributes.HP);
                    Assert.Equal(sp - 12, from.Attributes.SP);

                    // Without a force nothing happens.
                    Assert.Equal(CombatResultEnum.Miss, AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.AtqM, null, out lost));
                    Assert.Equal(sp - 12, from.Attributes.SP);
                }
                finally
                {
                    dice.SetValue(null, new Random());
                }
            });
        }

        [Fact]
        public void AKillGivesAFifthOfTheVictimsNextExpAndPassingNextExpRaisesTheLevel()
        {
            fx.WithCore(core =>
            {
                IBattleInActor from = new Character(), to = new Character();
                float lost;
                try
                {
                    // 5 HP falls to one standard 12.5 blow, so the attacker gets 714 x 0.2 =
                    // 142.8, a fifth of a fresh Character's NextExp of 714.
                    to.Attributes.HP = 5;
                    dice.SetValue(null, new Rolls(50, 0));
                    AttributeHelper.Combat(ref from, ref to, AttributeStatusEnum.Atq, null, out lost);
                    Assert.Equal(714 * 0.2f, from.Attributes.Exp, 3);
                }
                finally
                {
                    dice.SetValue(null, new Random());
                }

                var a = from.Attributes;
                // HP at 1 shows that the level-up refills it.
                a.HP = 1;
                // Reaching NextExp exactly is not enough; the level rises only above it.
                a.Exp = a.NextExp;
                Assert.Equal(1, a.Lvl);
                // 714.5 passes 714, giving level 2. Exp goes back to 0 with the half point not
                // carried over, HP and SP are refilled to their new maximums, 6 points are free,
                // and NextExp becomes 1606.5.
                a.Exp = 714.5f;
                Assert.Equal(2, a.Lvl);
                Assert.Equal(0, a.Exp);
                Assert.Equal(231, a.MaxHP);
                Assert.Equal(a.MaxHP, a.HP);
                Assert.Equal(a.MaxSP, a.SP);
                Assert.Equal(6, a.Attr);
                Assert.Equal(6, a.TotalAttr);
                Assert.Equal(3 * 357 * 1.5f, a.NextExp);

                // The six free points go one to each of the six attributes, leaving all at 2.
                a.AutoDistribution();
                Assert.Equal(0, a.Attr);
                Assert.Equal(new float[] { 2, 2, 2, 2, 2, 2 }, new[] { a.For, a.Int, a.Agi, a.Vit, a.Luk, a.Des });
            });
        }

        [Fact]
        public void PotionsRestoreUpToTheMaximumAndEquipmentChangesAttributesUntilRemoved()
        {
            Game(new Random(), core =>
            {
                var otto = CharacterManager.MakeCharacters(CharacterActorEnum.Otto);
                var bank = ItemBankManager.Singleton.Items;
                var hp30 = bank.GetItems(ItemTypeEnum.Comum, AttrItemTypeEnum.HP, ItemLvlEnum.Lvl1, 1).Single();
                var sp120 = bank.GetItems(ItemTypeEnum.Comum, AttrItemTypeEnum.SP, ItemLvlEnum.Lvl2, 1).Single();
                // 50 + 30 = 80. From 100, another 30 would pass MaxHP, so HP stops at MaxHP.
                otto.Attributes.HP = 50;
                otto.UseItem(hp30);
                Assert.Equal(80, otto.Attributes.HP);
                otto.Attributes.HP = 100;
                otto.UseItem(hp30);
                Assert.Equal(otto.Attributes.MaxHP, otto.Attributes.HP);
                // The SP item fills SP up to MaxSP and no further.
                otto.Attributes.SP = 10;
                otto.UseItem(sp120);
                Assert.Equal(otto.Attributes.MaxSP, otto.Attributes.SP);

                var stick = bank.GetItems(ItemTypeEnum.Equipament, AttrItemTypeEnum.Attack, ItemLvlEnum.Lvl3, 1).Single();
                // Using equipment fills the attack slot, changes Atq and MinAtq, and hangs a
                // control on the right-hand bone.
                otto.UseItem(stick);
                Assert.Same(stick, otto.EquipamentSettings.AttackEquip);
                Assert.Equal(11, otto.Attributes.Atq);
                Assert.Equal(110, otto.Attributes.MinAtq);
                Assert.True(otto.Holding.ContainsBone(BoneName.RightHand));

                // Removing it leaves an item of type None in the slot, not null, and Atq goes back
                // to 1.
                otto.RemoveItem(stick);
                Assert.Equal(ItemTypeEnum.None, otto.EquipamentSettings.AttackEquip.ItemType);
                Assert.Equal(1, otto.Attributes.Atq);
                Assert.False(otto.Holding.ContainsBone(BoneName.RightHand));

                // A second item held on the same bone replaces the first, ID and all.
                var first = otto.Holding.AddControl(new ActorControl(), BoneName.RightHand, "first");
                otto.Holding.AddControl(new ActorControl(), BoneName.RightHand, "second");
                Assert.DoesNotContain(first, otto.Holding.Controls.Values);
                otto.Holding.RemoveByItemId("first");
                Assert.True(otto.Holding.ContainsBone(BoneName.RightHand));
                otto.Holding.RemoveByItemId("second");
                Assert.False(otto.Holding.ContainsBone(BoneName.RightHand));
            });
        }

        [Fact]
        public void SpecialForcesHitAlongTheFacingAroundTheAttackerOrAtItsBoundsAsTheirSettingsSay()
        {
            Game(new Rolls(50), core =>
            {
                Look(core, new Vector3(0, 1500, 1500), Vector3.Zero);
                var otto = Make(core, CharacterActorEnum.Otto, Vector3.Zero);
                // Facing +X, as the AI turns a character towards a target.
                otto.Rotation = MathExtensions.GetRotationFromDirection(Vector3.Right);
                // One crow stands 400 units ahead along +X and another 400 to the side along +Z.
                var ahead = Make(core, CharacterActorEnum.CorvoVigia, new Vector3(400, 0, 0));
                var beside = Make(core, CharacterActorEnum.CorvoVigia, new Vector3(0, 0, 400));
                EngineFixture.Frame(core, 1 / 24.0);
                var forces = otto.ForceSettings;
                Assert.Equal(PowerDirectionEnum.Front, forces.SelectedForce1.Diretion);

                // The Front special strikes only the crow ahead and costs 12 SP.
                BattleManager.Singleton.Attack(otto, ActionControlEnum.Special1, otto.CharacterTargetType, Color.Red);
                Assert.True(ahead.Attributes.HP < 116);
                Assert.Equal(116, beside.Attributes.HP);
                Assert.Equal(100 - 12, otto.Attributes.SP);

                // Global: a sphere of Range around the attacker, SP spent for each one hit.
                forces.SelectedForce1.Diretion = PowerDirectionEnum.Global;
                // Range 500 covers both crows at 400, so both are hit and 12 SP is spent for each:
                // 88 - 24 = 64.
                forces.SelectedForce1.Range = 500;
                float aheadHP = ahead.Attributes.HP;
                BattleManager.Singleton.Attack(otto, ActionControlEnum.Special1, otto.CharacterTargetType, Color.Red);
                Assert.True(ahead.Attributes.HP < aheadHP);
                Assert.True(beside.Attributes.HP < 116);
                Assert.Equal(100 - 36, otto.Attributes.SP);

                // Special2 reaches only what touches the attacker's bounds; none selected, nothing.
                BattleManager.Singleton.Attack(otto, ActionControlEnum.Special2, otto.CharacterTargetType, Color.Red);
                // Neither crow touches Otto's bounds, so Special2 hits no one and no SP is spent.
                Assert.Equal(100 - 36, otto.Attributes.SP);
                forces.SelectedForce1 = null;
                BattleManager.Singleton.Attack(otto, ActionControlEnum.Special1, otto.CharacterTargetType, Color.Red);
                Assert.Equal(100 - 36, otto.Attributes.SP);
            });
        }

        [Fact]
        public void ABlowLandsWhenItsClipRunsOutAndNotAtAllIfTheAttackerDiedMeanwhile()
        {
            Game(new Rolls(50), core =>
            {
                Look(core, new Vector3(65, 250, 900), new Vector3(65, 100, 0));
                var otto = Make(core, CharacterActorEnum.Otto, Vector3.Zero);
                var crow = Make(core, CharacterActorEnum.CorvoVigia, new Vector3(130, 0, 0));

                // Duration 600 at speed 2. After one frame of 1/24 s the blow has not landed and
                // Otto keeps 116 HP.
                crow.ActorBattle.Atk(ActionControlEnum.Attack, 600, 2, Color.Red);
                EngineFixture.Frame(core, 1 / 24.0);
                Assert.False(crow.ActorBattle.IsConcluded);
                Assert.Equal(116, otto.Attributes.HP);
                // Twelve more frames, thirteen in all, let the clip run out and the blow land.
                for (int i = 0; i < 12; i++)
                    EngineFixture.Frame(core, 1 / 24.0);
                Assert.True(crow.ActorBattle.IsConcluded);
                float hp = otto.Attributes.HP;
                Assert.True(hp < 116);

                // The crow dies mid-clip: the controller still concludes, but Otto loses no HP and
                // no damage number is added.
                crow.ActorBattle.Atk(ActionControlEnum.Attack, 600, 2, Color.Red);
                crow.IsDead = true;
                int numbers = Effect3DManager.Singleton.EffectList.Count;
                for (int i = 0; i < 12; i++)
                    EngineFixture.Frame(core, 1 / 24.0);
                Assert.True(crow.ActorBattle.IsConcluded);
                Assert.Equal(hp, otto.Attributes.HP);
                Assert.True(Effect3DManager.Singleton.EffectList.Count <= numbers);
            });
        }

        [Fact]
        public void MenuScreensSpendPointsShowDerivedValuesUseAndDiscardItemsAndEquipAndUnequip()
        {
            Game(new Random(), core =>
            {
                // Leaves Player.Current set, which the music test relies on; the character's
                // Attributes are watched below.
                var player = NewPlayer();
                var attributes = player.Character.Attributes;

                // Attributes: one point spent on force; each bar shows its own value.
                var attrScreen = core.ControlManager.AddControl(new AttributesScreenControl());
                // Enabled and Visible are both set so frames and taps reach the screen.
                attrScreen.Enabled = attrScreen.Visible = true;
                // With Agi and Des at 10, the derived Critico bar is expected to read 7.
                attributes.Agi = attributes.Des = 10;
                EngineFixture.Frame(core);
                // A real tap at the centre of the For bar's plus button: press, then release, each
                // followed by two frames.
                EngineFixture.Tap(core, attrScreen.GetControl<AttributeProgressControl>("ForAttribute").ButtonAdd.Bounds.Center.ToVector2());
                // For goes to 2 and free points from 3 to 2, so the label reads "2/3", free over
                // total. Exp over NextExp reads "0/714".
                Assert.Equal(2, attributes.For);
                Assert.Equal(2, attributes.Attr);
                Assert.Equal(2, attrScreen.GetControl<AttributeProgressControl>("ForAttribute").Value);
                Assert.Equal((int)attributes.Atq, attrScreen.GetControl<AttributeProgressControl>("Ataque").Value);
                Assert.Equal(7, attrScreen.GetControl<AttributeProgressControl>("Critico").Value);
                Assert.Equal((int)attributes.Esq, attrScreen.GetControl<AttributeProgressControl>("Esquiva").Value);
                Assert.Equal("2/3", attrScreen.GetControl<LabelControl>("AttrValue").Text);
                Assert.Equal("0/714", attrScreen.GetControl<LabelControl>("ExpTotal").Text);

                // Items: the three HP syringes; one used (HP rises), one discarded (HP stays).
                var itemsScreen = core.ControlManager.AddControl(new ItemsScreenControl());
                itemsScreen.Enabled = itemsScreen.Visible = true;
                // Fills the item grid from the character's items before the first frame.
                itemsScreen.UpdateItems();
                EngineFixture.Frame(core);
                // A Func, so each call searches the grid as it stands at that moment for the first
                // cell holding an item.
                Func<ButtonControl> first = () => itemsScreen.GetControl<ScrollContainerControl>("ContentItems").Container.Controls.Values
                    .OfType<ButtonControl>().First(b => b.Tag is IItem);
                // A chosen empty slot is no longer highlighted once an item is chosen.
                var empty = itemsScreen.GetControl<ScrollContainerControl>("ContentItems").Container.Controls.Values
                    .OfType<ButtonControl>().First(b => b.Tag == null);
                // Releasing a cell selects it. The empty cell chosen here must lose its highlight
                // once an item cell is chosen.
                Release(empty);
                // HP at 40 so that the syringe's 30 shows as 70.
                attributes.HP = 40;
                Release(first());
                Assert.False(empty.Selected);
                Release(itemsScreen.GetControl<ButtonControl>("UseItemButton"));
                Assert.Equal(70, attributes.HP);
                Assert.Equal(2, player.Character.Items.Count(i => i.ItemType == ItemTypeEnum.Comum));
                // The next first item is discarded: HP stays at 70 and one Comum item is left.
                Release(first());
                Release(itemsScreen.GetControl<ButtonControl>("DeleteItemButton"));
                Assert.Equal(70, attributes.HP);
                Assert.Equal(1, player.Character.Items.Count(i => i.ItemType == ItemTypeEnum.Comum));

                // Equipment: a double tap on the stick equips it, one on the slot takes it off.
                var equipScreen = core.ControlManager.AddControl(new EquipItemsScreenControl());
                equipScreen.Enabled = equipScreen.Visible = true;
                equipScreen.UpdateItems();
                EngineFixture.Frame(core);
                // The four plain labels followed by their four *Sel counterparts.
                var rows = new[] { "AtqLab", "AtqMagLab", "PrecLab", "CritLab", "AtqSelLab", "AtqMagSelLab", "PrecSelLab", "CritSelLab" }
                    .Select(n => equipScreen.GetControl<LabelControl>(n)).ToArray();
                // Each label must sit below the one before it. Index 4 starts the *Sel labels, so
                // it is not compared with index 3.
                for (int i = 1; i < rows.Length; i++)
                    if (i != 4) Assert.True(rows[i].Top >= rows[i - 1].Top + rows[i - 1].Height);
                var stick = equipScreen.GetControl<ScrollContainerControl>("ContentItems").Container.Controls.Values
                    .OfType<ButtonControl>().Single(b => b.Tag is IItem);
                // Atq is 2 with one point spent on For; the stick brings it to 4, and the first
                // row's label follows.
                Assert.Equal(2, attributes.Atq);
                DoubleTap(core, stick);
                Assert.Same(stick.Tag, player.Character.EquipamentSettings.AttackEquip);
                Assert.Equal(4, attributes.Atq);
                Assert.Equal("Attack: 4.0", rows[0].Text);
                Assert.True(equipScreen.AttqBotDrag.GetControl<BackgroundControl>("Icon").Visible);
                // A double tap on an empty cell leaves the slot's icon and item as they were.
                var slotIcon = equipScreen.AttqBotDrag.GetControl<BackgroundControl>("Icon").TextureName;
                // The slot icon's texture name was kept to show that a double tap on an empty cell
                // changes neither the icon nor the equipped item.
                core.InputManager.Gestures.Add(new GestureSample(GestureType.DoubleTap, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero));
                Release(equipScreen.GetControl<ScrollContainerControl>("ContentItems").Container.Controls.Values.OfType<ButtonControl>().First(b => b.Tag == null));
                core.InputManager.Gestures.Clear();
                Assert.Equal(slotIcon, equipScreen.AttqBotDrag.GetControl<BackgroundControl>("Icon").TextureName);
                Assert.Same(stick.Tag, player.Character.EquipamentSettings.AttackEquip);
                // A double tap on the attack slot unequips: the slot holds a None item, and Atq
                // and its label drop back to 2.
                DoubleTap(core, equipScreen.AttqBotDrag);
                Assert.Equal(ItemTypeEnum.None, player.Character.EquipamentSettings.AttackEquip.ItemType);
                Assert.Equal(2, attributes.Atq);
                Assert.Equal("Attack: 2.0", rows[0].Text);
            });
        }

        [Fact]
        public void TheBattleSongFadesInWhileThePlayerFightsAndTrackOneReturnsAfter()
        {
            Game(new Random(), core =>
            {
                NewPlayer();
                var sound = new FuturonSoundManager();
                // Name of the song the MediaPlayer queue is playing, or null when none is.
                Func<string> song = () => MediaPlayer.Queue.ActiveSong == null ? null : MediaPlayer.Queue.ActiveSong.Name;
                // Loading the scene's sounds starts the first track at once.
                sound.LoadSceneSounds();
                Assert.Equal("futuron_ost_track1", song());

                Player.Current.Fighting = true;
                // 60 frames of 1/24 s, 2.5 seconds of game time, before the battle song is
                // expected; the same again to return.
                for (int i = 0; i < 60; i++)
                    EngineFixture.Frame(core, 1 / 24.0);
                Assert.Equal("battle", song());

                Player.Current.Fighting = false;
                for (int i = 0; i < 60; i++)
                    EngineFixture.Frame(core, 1 / 24.0);
                Assert.Equal("futuron_ost_track1", song());
                // Stopped so the music does not run on into later tests.
                MediaPlayer.Stop();
            });
        }
    }
}
