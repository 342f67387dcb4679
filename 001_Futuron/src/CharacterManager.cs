/*
 * Keeps a static registry of game characters keyed by ID, builds each character from a per-actor
 * switch of fixed settings, and answers type and spatial queries over that registry.
 * MakeCharacters fills the registry. It asks LoadActor for a configured Character, hooks up
 * lighting and click handling, settles on a unique ID and stores the result in Infos. The query
 * methods read Infos through deferred LINQ, so they see whatever the registry holds when their
 * results are enumerated, and they need Infos to exist first. Clicks on registered characters come
 * back through CharacterClick, which runs the shared ClickAction callbacks and, for NPCs, opens a
 * dialogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nucleus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Futuron.UI.Gameplay;
using Futuron.Quest.History;

namespace Futuron
{
    /// <summary>
    /// Every member is static, so the registry and the click callbacks are one shared set of state
    /// for all callers in the process.
    /// </summary>
    public static class CharacterManager
    {

        /// <summary>
        /// Registry of created characters keyed by Character.ID. Only MakeCharacters creates the
        /// dictionary, on its first call. Until then it is null, and every query method below reads
        /// Infos.Values directly, so queries must come after at least one MakeCharacters call. Keys
        /// stay unique because MakeCharacters swaps a taken ID for a GUID before adding.
        /// </summary>
        public static Dictionary<string, Character> Infos;
        /// <summary>
        /// Callbacks run by CharacterClick, in list order, on each accepted double-tap on a
        /// registered character of any type, before any NPC dialogue logic. Callers append to this
        /// list, and nothing in this class removes entries.
        /// </summary>
        public static List<Action<Character>> ClickAction = new List<Action<Character>>();

        /// <summary>
        /// Sphere query over the registry. A character is returned only when its CharacterType
        /// equals some value in actorTypes, its Bounds intersect the sphere, and it is not dead. An
        /// empty actorTypes therefore yields nothing.
        /// </summary>
        public static IEnumerable<Character> GetEntitiesCollideds(BoundingSphere sphere,
            IEnumerable<CharacterTypeEnum> actorTypes){
                // Where is deferred, so this predicate runs only when the caller enumerates the
                // result, and each enumeration re-tests against the current registry and
                // positions. Any re-enumerates actorTypes once per character, so a lazily computed
                // sequence passed there is recomputed each time.
                return Infos.Values.Where(a=>{
                    if(actorTypes.Any(t=> t == a.CharacterType)){
                        if (a.Bounds.Intersects(sphere)){
                            // Overlapping characters that are dead are still excluded, so a
                            // character killed inside an area is not returned again by later
                            // queries on that area.
                            return !a.IsDead;
                        }
                    }
                    // Reached when the type does not match or the bounds do not overlap.
                    return false;
                }
            );
        }

        /// <summary>
        /// Retorna a lista de objetos intersectados pela caixa no sistema
        /// </summary>
        /// <param name="box">caixa</param>
        /// <returns>objetos intersectados pela caixa</returns>
        public static IEnumerable<Character> GetEntitiesCollideds(BoundingBox box, CharacterTypeEnum actorType)
        {
            // Wraps the single type in a one-element list so the multi-type box overload does the
            // filtering. Results follow the same rules: matching type, overlapping bounds, not
            // dead.
            return GetEntitiesCollideds(box, new List<CharacterTypeEnum>() { actorType });
        }

        /// <summary>
        /// Retorna a lista de objetos intersectados pela caixa no sistema
        /// </summary>
        /// <param name="box">caixa</param>
        /// <returns>objetos intersectados pela caixa</returns>
        public static IEnumerable<Character> GetEntitiesCollideds(BoundingBox box,
            IEnumerable<CharacterTypeEnum> actorTypes)
        {
            // Same filter as the sphere version, with the bounds tested against an axis-aligned
            // box. Because the query is deferred, calling MakeCharacters while the result is being
            // enumerated changes the dictionary mid-enumeration, and the dictionary enumerator
            // then throws InvalidOperationException.
            return  Infos.Values.Where(a =>
            {
                if (actorTypes.Any(t => t == a.CharacterType))
                {
                    if (a.Bounds.Intersects(box))
                    {
                        return !a.IsDead;
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Retorna a lista de objetos intersectados pela esfera no sistema
        /// </summary>
        /// <param name="sphere">esfera</param>
        /// <returns>objetos intersectados pela esfera</returns>
        public static IEnumerable<Character> GetEntitiesCollideds(BoundingSphere sphere, CharacterTypeEnum actorType)
        {
            // Delegates through a one-element list to the multi-type sphere overload above, so
            // only living characters of this one type are returned.
            return GetEntitiesCollideds(sphere, new List<CharacterTypeEnum>() { actorType });
        }
        
        /// <summary>
        /// Retorna a lista de objetos intersectados pelo raio
        /// </summary>
        /// <param name="ray">raio</param>
        /// <returns>objetos intersectados pelo raio</returns>
        public static IEnumerable<Character> GetEntitiesCollideds(Ray ray, 
            IEnumerable<CharacterTypeEnum> actorTypes)
        {
            // Ray variant. Intersects with a Ray returns a nullable distance, and HasValue means
            // the ray hits the bounds. The distance itself is discarded, and results come in
            // dictionary order rather than nearest first, so a caller wanting the closest hit has
            // to sort the hits itself.
            return Infos.Values.Where(a =>
            {
                if (actorTypes.Any(t => t == a.CharacterType))
                {
                    if (a.Bounds.Intersects(ray).HasValue)
                    {
                        return !a.IsDead;
                    }
                }
                return false;
            });
        }

         /// <summary>
        /// Retorna a lista de objetos intersectados pelo raio
        /// </summary>
        /// <param name="ray">raio</param>
        /// <returns>objetos intersectados pelo raio</returns>
        public static IEnumerable<Character> GetEntitiesCollideds(Ray ray, CharacterTypeEnum actorType)
        {
            // Delegates through a one-element list to the multi-type ray overload, with the same
            // living-only filter.
            return GetEntitiesCollideds(ray,new List<CharacterTypeEnum>() { actorType });
        }

        /// <summary>
        /// Obtêm personagens por tipo
        /// </summary>
        /// <param name="actorType">tipo do personagem</param>
        /// <returns>lista de personagens indicados no parametro da busca</returns>
        public static IEnumerable<Character> GetCharactersByType(CharacterTypeEnum actorType)
        {
            // Unlike the collision queries, this does not skip dead characters. It compares the
            // CharacterType left after LoadActor's object initializers. For example, the Juliane
            // case ends as None and the H4DES case ends as Npc, whatever their constructors
            // received.
            return Infos.Values.Where(c=> c.CharacterType == actorType);
        }

        /// <summary>
        /// Obtém personagens por tipo
        /// </summary>
        /// <param name="actorType">tipo do personagem</param>
        /// <returns></returns>
        public static IEnumerable<Character> GetCharactersByType(CharacterActorEnum actorType){
            // Matches on the actor stored by MakeCharacters. Repeated MakeCharacters calls for one
            // actor register separate characters under different IDs, so this can return several
            // entries for one actor. Dead characters are included.
            return Infos.Values.Where(c=> c.CharacterActor == actorType);
        }


        /// <summary>
        /// Cria um personagem (um clone)
        /// </summary>
        /// <param name="actor">Ator</param>
        /// <returns>Personagem obtidor</returns>
        public static Character MakeCharacters(CharacterActorEnum actor)
        {
            // A null ID keeps the actor's preset ID from LoadActor, or a new GUID if that preset
            // is already registered.
            return MakeCharacters(actor, null);
        }

        /// <summary>
        /// Builds one Character per actor value through LoadActor and throws each away. Nothing is
        /// added to Infos and no lighting or click handlers are attached. The only effects are
        /// those LoadActor itself has, such as its language database lookups and the lighting call
        /// in one case.
        /// </summary>
        public static void LoadActors()
        {
            // With no binding flags, GetFields returns the public fields of the enum type. Those
            // are each named member plus the public instance field value__, so subtracting one
            // gives the member count. For example, an enum with 22 members yields 23 fields, and
            // the loop runs i = 0 to 21.
            int length = typeof(CharacterActorEnum).GetFields().Length - 1; //-1 quando se trabalha com enums começa do zero, e se tenta acessar os fields começando do 1
            for (int i = 0; i < length; i++)
            {
                // The cast assumes the members are numbered 0 to count-1 with no gaps. Any integer
                // in that range without a matching switch case makes LoadActor return null here,
                // which this loop ignores.
                LoadActor((CharacterActorEnum)i);
            }
        }

        /// <summary>
        /// Cria um personagem (um clone) com o ID Especificado (se o id já estiver em uso, será randomizado)
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static Character MakeCharacters(CharacterActorEnum actor, string ID)
        {
            // Creating the registry lazily here is the only initialization of Infos, which is why
            // the query methods depend on MakeCharacters having run first.
            if (Infos == null){
                Infos = new Dictionary<string, Character>();
            }

            // An explicit ID that is already registered returns that character untouched and
            // ignores actor. For example, MakeCharacters(Lucas, "Ed") after "Ed" exists returns
            // the existing Ed character, with no new Lucas built. This is the only path that
            // returns without building a character.
            if (!String.IsNullOrEmpty(ID) && Infos.ContainsKey(ID))
            {
                return Infos[ID];
            }

            // LoadActor returns null for an actor value with no switch case, and the next line
            // dereferences the result, so every actor passed here needs a case.
            var character = LoadActor(actor);
            
            // Recorded so GetCharactersByType(CharacterActorEnum) can find the character later.
            character.CharacterActor = actor;

            // Subscribed before loading is triggered below, so the lighting setup is attached
            // whenever the model-loaded event is raised. Multicast delegates invoke handlers in
            // subscription order, so any OnModelLoaded handler LoadActor added, such as a clip
            // mapping, runs before this one.
            character.OnModelLoaded += () =>
            {
                EnableLight(character);
            };

            // Characters flagged LoadOnDemand are registered without calling ExecuteOnLoad here.
            // Their loading is left to whichever later code calls it.
            if (!character.LoadOnDemand)
            {
                character.ExecuteOnLoad();
            }

            // An explicit ID replaces the preset ID that LoadActor set, such as "Otto".
            if (!String.IsNullOrEmpty(ID))
            {
                character.ID = ID;
            }

            // A taken ID is replaced by a fresh GUID string. An explicit ID that was taken already
            // returned at the early exit, so in practice this catches a taken preset ID. Example:
            // three MakeCharacters(CorvoVigia) calls with no ID register "CorvoVigia" and then two
            // GUID-keyed copies, and only the first can be found by the preset ID.
            if (Infos.ContainsKey(character.ID) || (!String.IsNullOrEmpty(ID) && Infos.ContainsKey(ID)))
            {
                character.ID = Guid.NewGuid().ToString();
            }

            // The check above ensures the key is free at this point, so this Add does not hit the
            // duplicate-key error.
            Infos.Add(character.ID, character);

            // Every registered character routes its clicks to CharacterClick. Characters built
            // only by LoadActors never get this handler.
            character.OnClick.Add(CharacterClick);

            return character;
        }

        /// <summary>
        /// Creates a new, unregistered Character for one actor, or returns null when the switch has
        /// no case for it. Each case passes a display name, a uniform scale vector, a content path,
        /// a type and sometimes a flag to the constructor. It then sets camera, foot, size, speed,
        /// position and face values. Animation clips are either mapped immediately or deferred to
        /// OnModelLoaded.
        /// </summary>
        private static Character LoadActor(CharacterActorEnum actor)
        {
            // Stays null for any actor value that matches no case.
            Character character = null;
            //PT-BR
            Nucleus.Core.Instance.LanguageManager.GetDatabase("ana");
            // All these databases are fetched on every LoadActor call, whatever the actor. Only
            // the ed, mecanic, sacerdote, reicorvo and matriarca results are kept, and only to
            // read the localized "name" string in their cases. The other cases use literal display
            // names.
            var nameEd = Core.Instance.LanguageManager.GetDatabase("ed");
            Core.Instance.LanguageManager.GetDatabase("deise");
            Core.Instance.LanguageManager.GetDatabase("mide");
            Core.Instance.LanguageManager.GetDatabase("lucio");
            Core.Instance.LanguageManager.GetDatabase("luna");
            Core.Instance.LanguageManager.GetDatabase("paul");
            Core.Instance.LanguageManager.GetDatabase("pedro");
            Core.Instance.LanguageManager.GetDatabase("karen");
            Core.Instance.LanguageManager.GetDatabase("bia");
            Core.Instance.LanguageManager.GetDatabase("afonso");
            var nameMecanic = Core.Instance.LanguageManager.GetDatabase("mecanic");
            var nameSacerdote = Core.Instance.LanguageManager.GetDatabase("sacerdote");
            var nameReiCorvo = Core.Instance.LanguageManager.GetDatabase("reicorvo");
            var nameMatriarca = Core.Instance.LanguageManager.GetDatabase("matriarca");

            // No default case, so an unmatched actor falls out of the switch with character still
            // null.
            switch (actor)
            {
                case CharacterActorEnum.Otto:
                    // Player type with uniform scale 0.2. The object initializer runs after the
                    // constructor, so the ID, sizes, speeds and face path here override whatever
                    // the constructor set.
                    character = new Character("Otto", new Vector3(.2f), "models\\otto\\otto", CharacterTypeEnum.Player, false)
                    {
                        ID = "Otto",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 140,
                        BoundsRadius = 80,
                        CollisionRadius = 60,
                        MoveSpeed = 450,
                        AirMoveSpeed = 200,
                        FacePlace = @"textures\faces\otto"
                    };

                    // For this actor the clips are mapped at once rather than in OnModelLoaded.
                    // Each call pairs an animation type with a clip index, and indices 0 to 22 are
                    // each used exactly once. Only the first nine calls pass a third argument (1
                    // or 2). Attack2 and Attack3 are not mapped in this case.
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 1, 1);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 2, 1);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 3, 1);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 4, 1);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 5, 2f);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 6, 2);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 7, 2);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special3, 8, 2);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 9);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 10);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 11);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 12);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 14);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 15);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 16);

                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 17);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 18);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 19);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 20);

                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 21);
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 22);


                    // Starting inventory requested from the shared item bank: three common level-1
                    // HP items here, then one level-1 attack equipment item below.
                    character.Items.AddRange(ItemBankManager.Singleton.Items.GetItems(
                        Attribute.ItemTypeEnum.Comum,
                        Attribute.AttrItemTypeEnum.HP,
                        ItemLvlEnum.Lvl1,
                        3));

                    character.Items.AddRange(ItemBankManager.Singleton.Items.GetItems(
                        Attribute.ItemTypeEnum.Equipament,
                        Attribute.AttrItemTypeEnum.Attack,
                        ItemLvlEnum.Lvl1,
                        1));

                    // Replaces BoneIndices with a new map holding only RightHand at bone 32. No
                    // other case sets BoneIndices, so they keep whatever the constructor gave
                    // them.
                    character.BoneIndices = new Dictionary<BoneName, int>();
                    character.BoneIndices.Add(BoneName.RightHand, 32);

                    // Lighting is applied here directly, in addition to the OnModelLoaded handler
                    // MakeCharacters adds. EnableLight reads NucleusModel.Meshes[0], so this needs
                    // the model and its first mesh to exist already, including when LoadActors
                    // builds this actor.
                    EnableLight(character);

                    break;
                case CharacterActorEnum.Juliane:
                    // The constructor receives Player, but the initializer then sets CharacterType
                    // to None. This character therefore ends as None and is not matched by
                    // Player-type queries or treated as an NPC on click.
                    character = new Character("Juliane", new Vector3(.25f), @"models\juliane\juliana", CharacterTypeEnum.Player)
                    {
                        ID = "Juliane",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        FacePlace = @"textures\faces\juliane",
                        CharacterType = CharacterTypeEnum.None
                    };

                    // MaximizeFactor is 100 here, against 0.7, 0.5 and 1 in other cases. What the
                    // factor does lies inside Attributes.
                    character.Attributes.MaximizeFactor = 100;

                    // The clip table waits for OnModelLoaded, so SkinnedConfig holds these entries
                    // only after the model loads. Some indices are shared: 0 serves FrontDie and
                    // Walk, and 13 serves Special1 and BigJump. Attack1 to Attack3 map to 17, 16
                    // and 15. The ReiCorvo, Matriarca, CorvoVigia and Ebano cases use the same
                    // table, the crow differing only in two speeds.
                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 7, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 8, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 10, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 9, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 13, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 14, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 17, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack2, 16, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack3, 15, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 18);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 22);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 21);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 24);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 25);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 26);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 27);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 28);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 29);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 30);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 5);
                    };

                    break;
                case CharacterActorEnum.Ed:
                    // Display name comes from the "ed" language database. The Y rotation of -90
                    // degrees becomes about -1.5708 radians through MathHelper.ToRadians. Position
                    // is a fixed world coordinate.
                    character = new Character(nameEd.GetString("name"),new Vector3(.25f),
                        @"models\npcs\ed\npc2", CharacterTypeEnum.Npc)
                    {
                        ID = "Ed",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 135,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Rotation = new Vector3(0,MathHelper.ToRadians(-90),0),
                        Position = new Vector3(-6746.405f, 428.7458f, 10563.7f)
                    };
                    break;
                case CharacterActorEnum.Lucas:
                    // A Y rotation of 180 degrees becomes π radians, turning the model halfway
                    // around from its default facing.
                    character = new Character("Lucas", new Vector3(.25f),
                        @"models\npcs\lucas\npc1", CharacterTypeEnum.Npc)
                    {
                        ID = "Lucas",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-4977.49f, 347.3999f, 10784.5f),
                        Rotation = new Vector3(0,MathHelper.ToRadians(180),0)
                    };
                    break;
                case CharacterActorEnum.Mecanic:
                    // Localized name, scale 0.1. The preset ID "Mecanico" differs from the enum
                    // member name, so registry lookups must use that string.
                    character = new Character(nameMecanic.GetString("name"), new Vector3(.1f),
                        @"models\mechanic\mec", CharacterTypeEnum.Npc)
                    {
                        ID = "Mecanico",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 150,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(1174, 346, -7191),
                        FacePlace = @"textures\faces\mecanico"
                    };
                    // Only Idle is mapped, immediately, to clip 0. No other animation type is
                    // configured for this actor here.
                    character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 0);
                    break;
                case CharacterActorEnum.SacerdoteSamio:
                    // Localized name, scale 0.12, and a Height of 250, above the 135 to 185 used
                    // by the other human-sized cases.
                    character = new Character(nameSacerdote.GetString("name"), new Vector3(.12f),
                        @"models\sacerdote\sacerdote", CharacterTypeEnum.Npc)
                    {
                        ID = "SacerdoteSamio",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 250,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(2949.406f, 400, 8194.253f),
                        FacePlace = @"textures\faces\samios"
                    };
                    break;
                case CharacterActorEnum.ReiCorvo:
                    // Enemy with a localized name. The final constructor argument false is also
                    // passed in the Otto, CorvoVigia, RoboAssassino and Ebano cases.
                    character = new Character(nameReiCorvo.GetString("name"), new Vector3(.25f),
                        @"models\corvos\rei\rei_corvo", CharacterTypeEnum.Enemy, false)
                    {
                        ID = "ReiCorvo",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 180,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-5701.015f, 350.6374f, 9573.05f),
                        FacePlace = @"textures\faces\rei corvo"
                    };

                    // The level is raised to 100 and then AutoDistribution is run, both at
                    // creation time, before any model-loaded handler.
                    character.Attributes.ChangeLevel(100);
                    character.Attributes.AutoDistribution();

                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 7, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 8, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 10, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 9, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 13, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 14, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 17, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack2, 16, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack3, 15, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 18);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 22);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 21);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 24);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 25);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 26);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 27);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 28);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 29);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 30);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 5);
                    };

                    break;
                case CharacterActorEnum.Matriarca:
                    // Npc with a localized name, placed at the same starting position as the
                    // ReiCorvo case.
                    character = new Character(nameMatriarca.GetString("name"), new Vector3(.25f),
                        @"models\matriarca\matriarca", CharacterTypeEnum.Npc)
                    {
                        ID = "Matriarca",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 185,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-5701.015f, 350.6374f, 9573.05f),
                        FacePlace = @"textures\faces\matriarca"
                    };

                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 7, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 8, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 10, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 9, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 13, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 14, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 17, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack2, 16, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack3, 15, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 18);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 22);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 21);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 24);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 25);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 26);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 27);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 28);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 29);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 30);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 5);
                    };

                    break;
                case CharacterActorEnum.CorvoVigia:
                    // Vector3(-9999) sets all three position components to -9999.
                    character = new Character("Crow", new Vector3(.25f),
                        @"models\corvos\corvo1\corvo_1", CharacterTypeEnum.Enemy, false)
                    {
                        ID = "CorvoVigia",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 180,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-9999),
                        FacePlace = @"textures\faces\corvo 1 final"
                    };

                    // Unlike ReiCorvo, no ChangeLevel call is made. Only MaximizeFactor 0.7 is set
                    // before AutoDistribution.
                    character.Attributes.MaximizeFactor = .7f;
                    character.Attributes.AutoDistribution();

                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 7, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 8, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 10, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 9, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 13, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 14, 2f);
                        // Same table as the Juliane case except Attack1 and Attack2, whose third
                        // argument is 0.5 instead of 2.
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 17, .5f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack2, 16, .5f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack3, 15, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 18);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 22);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 21);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 24);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 25);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 26);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 27);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 28);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 29);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 30);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 5);
                    };
                    break;
                case CharacterActorEnum.RoboAssassino:
                    // Enemy with scale 10.5 and MoveSpeed 750. It starts at the same position as
                    // the Ebano case.
                    character = new Character("Robô assassino", new Vector3(10.5f),
                        @"models\robo_assassino\robo_assassino", CharacterTypeEnum.Enemy, false)
                    {
                        ID = "RoboAssassino",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 750,
                        Position = new Vector3(-3783.25f, 400f, 9653.84f)
                    };

                    // Compact clip set using the single Die type instead of the front/back die and
                    // fall types. The level change to 5 and AutoDistribution sit inside this
                    // handler, so they take effect only when OnModelLoaded is raised.
                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 0, 2);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 2);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 3, 3f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 4, 3f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 5, 3f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 6);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Die, 8, 1);

                        character.Attributes.ChangeLevel(5);
                        character.Attributes.AutoDistribution();
                    };

                    break;
                case CharacterActorEnum.Mecha:
                    // Player-type vehicle with scale 30.5, camera distance 800 and target height
                    // 40. Both foot indices are 100, as in the H4DES case.
                    character = new Character("Mecha", new Vector3(30.5f),
                        @"models\mecha\mecha", CharacterTypeEnum.Player)
                    {
                        ID = "Mecha",
                        DefaultDistanceFromPlayer = 800,
                        CameraTargetHeight = 40,
                        LeftFootIndex = 100,
                        RightFootIndex = 100,
                        Height = 530,
                        BoundsRadius = 180,
                        CollisionRadius = 100,
                        MoveSpeed = 750,
                        Position = new Vector3(1385.831f, 400.3315f, -7358.534f)
                    };
                    // Order of attribute setup: factor, level 15, Attr, then AutoDistribution
                    // last, after Attr is set.
                    character.Attributes.MaximizeFactor = 1f;
                    character.Attributes.ChangeLevel(15f);

                    // Attr is derived from IncreaseAttr times the level. For example, an
                    // IncreaseAttr of 4 would give Attr = 60 at level 15.
                    character.Attributes.Attr = character.Attributes.IncreaseAttr * 15f;
                    character.Attributes.AutoDistribution();

                    character.OnModelLoaded += () =>
                    {
                        // Clips 1, 0, 3, 4, 5 and 6 cover idle, run, attacks and death. Walk and
                        // the jump types are not mapped for this actor.
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 3, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 4, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 5, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Die, 6, 1f);
                    };
                    break;
                case CharacterActorEnum.H4DES:
                    // The constructor receives None, but the initializer then sets CharacterType
                    // to Npc. So this character answers Npc queries and opens a dialogue when
                    // clicked. It shares its start position with the Mecha case.
                    character = new Character("H4DES", new Vector3(1.5f),
                        @"models\h4\h4-des", CharacterTypeEnum.None)
                    {
                        ID = "H4DES",
                        DefaultDistanceFromPlayer = 800,
                        CameraTargetHeight = 40,
                        LeftFootIndex = 100,
                        RightFootIndex = 100,
                        Height = 530,
                        BoundsRadius = 230,
                        CollisionRadius = 100,
                        MoveSpeed = 750,
                        Position = new Vector3(1385.831f, 400.3315f, -7358.534f),
                        CharacterType = CharacterTypeEnum.Npc
                    };
                    // Same pattern as the Mecha case at level 10, with Attr = IncreaseAttr × 10
                    // set before AutoDistribution.
                    character.Attributes.MaximizeFactor = 1f;
                    character.Attributes.ChangeLevel(10f);
                    character.Attributes.Attr = character.Attributes.IncreaseAttr * 10f;
                    character.Attributes.AutoDistribution();

                    character.OnModelLoaded += () =>
                    {
                        // Clip indices here differ from every other case, such as Idle at 19 and
                        // Run at 12. The third argument is given only for Special2 and Die.
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 12);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 4);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 3);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 2, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Die, 7, 1f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 1);
                    };
                    break;
                case CharacterActorEnum.Ebano:
                    // Enemy at scale 0.25 that also sets AirMoveSpeed, like the Otto case.
                    character = new Character("Ebano", new Vector3(.25f),
                        @"models\ebanos\ebano_grande", CharacterTypeEnum.Enemy, false)
                    {
                        ID = "Ebano",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        AirMoveSpeed = 200,
                        Position = new Vector3(-3783.25f, 400f, 9653.84f),
                        FacePlace = @"textures\faces\ebano comprido"
                    };

                    // Factor 0.5 and level 1, with no AutoDistribution call in this case.
                    character.Attributes.MaximizeFactor = .5f;
                    character.Attributes.ChangeLevel(1);

                    // Same clip table as the Juliane case.
                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontDie, 0, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.FrontFall, 7, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackDie, 8, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BackFall, 10, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.PunchReceive, 9, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 13, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 14, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 17, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack2, 16, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack3, 15, 2f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Skipped, 18);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.AirJump, 19);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpStoped, 22);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.JumpRunning, 21);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.BigJump, 13);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Walk, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 24);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.RunArmed, 25);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedFront, 26);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedBack, 27);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedRight, 28);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.WalkArmedLeft, 29);

                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.IdleArmed, 30);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 5);
                    };

                    break;
                case CharacterActorEnum.Deise:
                    // NPC with a literal display name, although a "deise" database is also fetched
                    // above. Rotated 180 degrees about Y.
                    character = new Character("Deise", new Vector3(.24f),
                        @"models\npcsw\deise\npcw2", CharacterTypeEnum.Npc)
                    {
                        ID = "Deise",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-3354.521f, 322.5883f, 11084.26f),
                        Rotation = new Vector3(0,MathHelper.ToRadians(180),0)
                    };
                    break;
                case CharacterActorEnum.Mide:
                    // NPC rotated -120 degrees about Y, which is about -2.094 radians.
                    character = new Character("Mide", new Vector3(.24f),
                        @"models\npcsw\mide\npcw1", CharacterTypeEnum.Npc)
                    {
                        ID = "Mide",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-2566.509f, 315.9074f, 10914.95f),
                        Rotation = new Vector3(0,MathHelper.ToRadians(-120),0)
                    };
                    break;
                case CharacterActorEnum.Lucio:
                    // NPC with default rotation. No clips are mapped here, so its animations rely
                    // on whatever SkinnedConfig holds by default.
                    character = new Character("Lucio", new Vector3(.25f),
                        @"models\npcs\lucio\npc3", CharacterTypeEnum.Npc)
                    {
                        ID = "Lucio",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 170,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-5045.878f, 580.2516f, 8985.483f)
                    };
                    break;
                case CharacterActorEnum.Ana:
                    // NPC at scale 0.25 with default rotation and no clip mapping.
                    character = new Character("Ana", new Vector3(.25f),
                        @"models\npcsw\ana\npcw3", CharacterTypeEnum.Npc)
                    {
                        ID = "Ana",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 170,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-4410.967f, 567.7284f, 9060.598f)
                    };
                    break;
                case CharacterActorEnum.Paul:
                    // Same model path and scale 0.08 as the Pedro and Afonso cases, but each case
                    // builds its own Character with its own ID and position.
                    character = new Character("Paul", new Vector3(.08f),
                        @"models\samios\samio pequeno", CharacterTypeEnum.Npc)
                    {
                        ID = "Paul",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 140,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-161.4513f, 719.6938f, 7707.931f)
                    };
                    break;
                case CharacterActorEnum.Pedro:
                    // Shares Paul's model and size settings. Only the ID, name and position
                    // differ.
                    character = new Character("Pedro", new Vector3(.08f),
                        @"models\samios\samio pequeno", CharacterTypeEnum.Npc)
                    {
                        ID = "Pedro",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 140,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-1711.568f, 955.7279f, 11300.22f)
                    };
                    break;
                case CharacterActorEnum.Karen:
                    // NPC at scale 0.25 with no clip mapping.
                    character = new Character("Karen", new Vector3(.25f),
                        @"models\npcsw\karen\npcw4", CharacterTypeEnum.Npc)
                    {
                        ID = "Karen",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(618.3687f, 619.9435f, 1948.156f)
                    };
                    break;
                case CharacterActorEnum.Bia:
                    // NPC at scale 0.25 with no clip mapping.
                    character = new Character("Bia", new Vector3(.25f),
                        @"models\npcsw\bia\npcw5", CharacterTypeEnum.Npc)
                    {
                        ID = "Bia",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 160,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(590.6353f, 392.1097f, -8023.232f)
                    };
                    break;
                case CharacterActorEnum.Afonso:
                    // Third user of the shared small model. Unlike Paul and Pedro, it maps a small
                    // clip set when the model loads.
                    character = new Character("Afonso", new Vector3(.08f),
                        @"models\samios\samio pequeno", CharacterTypeEnum.Npc)
                    {
                        ID = "Afonso",
                        DefaultDistanceFromPlayer = 400,
                        CameraTargetHeight = 140,
                        LeftFootIndex = 22,
                        RightFootIndex = 27,
                        Height = 140,
                        BoundsRadius = 80,
                        CollisionRadius = 50,
                        MoveSpeed = 450,
                        Position = new Vector3(-680.2438f, 640.108f, 8996.753f)
                    };
                    character.OnModelLoaded += () =>
                    {
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Idle, 1);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Run, 0);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Attack1, 3);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special1, 4, 3f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Special2, 5, 3f);
                        character.SkinnedConfig.SetConfig(AnimationTypeEnum.Die, 6);
                    };
                    break;
            }

            // Null here means the actor had no case, which MakeCharacters does not guard against.
            return character;
        }

        /// <summary>
        /// Gives a character fixed three-light shading. Only the first mesh's effect is changed,
        /// and only when it is a SkinnedEffect or a BasicEffect. Any other effect type, and every
        /// mesh after index 0, is left as it was.
        /// </summary>
        private static void EnableLight(Character character)
        {
            // Meshes[0] requires a loaded model with at least one mesh, so this is meant to run
            // once loading has happened.
            var nu = character.NucleusModel;

            var mesh = nu.Meshes[0];

            // SkinnedEffect and BasicEffect are separate XNA classes, so at most one branch
            // matches. Both apply identical settings.
            if (mesh.Effect is SkinnedEffect)
            {
                SkinnedEffect eff = (SkinnedEffect)nu.Meshes[0].Effect;

                // Specular power 0, plus three directional lights: two from above, tilted toward
                // +Z and -Z, and one from above, left and behind. The direction vectors are not
                // unit length (√2 and √3).
                eff.SpecularPower = 0;
                eff.DirectionalLight0.Direction = new Vector3(0, -1, 1);
                eff.DirectionalLight0.Enabled = true;
                eff.DirectionalLight1.Direction = new Vector3(0, -1, -1);
                eff.DirectionalLight1.Enabled = true;
                eff.DirectionalLight2.Direction = new Vector3(-1, -1, -1);
                eff.DirectionalLight2.Enabled = true;
            }
            else if (mesh.Effect is BasicEffect)
            {

                // Same values as the skinned branch, applied through the BasicEffect type.
                BasicEffect eff = (BasicEffect)nu.Meshes[0].Effect;

                eff.SpecularPower = 0;
                eff.DirectionalLight0.Direction = new Vector3(0, -1, 1);
                eff.DirectionalLight0.Enabled = true;
                eff.DirectionalLight1.Direction = new Vector3(0, -1, -1);
                eff.DirectionalLight1.Enabled = true;
                eff.DirectionalLight2.Direction = new Vector3(-1, -1, -1);
                eff.DirectionalLight2.Enabled = true;
            }
        }

        /// <summary>
        /// Handler that MakeCharacters adds to each registered character's OnClick. It acts only on
        /// a double-tap outside cutscenes and fights.
        /// </summary>
        private static void CharacterClick(Character character)
        {
            bool ok = true;
            // The initial true is overwritten here. The click counts only if the InputManager's
            // current gesture list contains a DoubleTap.
            ok = Core.Instance.InputManager.Gestures.Any(g => g.GestureType == Microsoft.Xna.Framework.Input.Touch.GestureType.DoubleTap);

            // Clicks are also ignored while the current player is in a cutscene or fighting.
            // Player.Current must be set whenever a click arrives.
            if(ok)
                if (!Player.Current.OnCutScene && !Player.Current.Fighting)
                {
                    // Callbacks run for characters of every type, before the NPC check. A callback
                    // that adds to ClickAction during this loop changes the list mid-enumeration,
                    // and the List enumerator then throws InvalidOperationException.
                    foreach(var postMethod in ClickAction)
                    {
                        postMethod(character);
                    }

                    // Only characters whose final CharacterType is Npc open a dialogue, so the
                    // H4DES case does and the Juliane case does not.
                    if (character.CharacterType == CharacterTypeEnum.Npc)
                    {
                        DialogueTextCollection dialogText;
                        
                        // The dialogue collection for this NPC comes from the quest state. The NPC
                        // is then turned to face the player.
                        dialogText = Futuron.Quest.QuestHelper.CurrentDialogue(character);
                        // The direction used is player position minus NPC position. For example,
                        // an NPC at the origin with the player at (0, 0, 100) turns toward +Z.
                        character.Rotation = MathExtensions.GetRotationFromDirection(
                            Player.Current.Character.Position - character.Position);

                        // With no quest dialogue, a fallback dialogue is created and registered
                        // with DialogueManager under the NPC's ID. A "..." line is then added to
                        // the collection, so the lookup below always has an entry.
                        if (dialogText.Count == 0)
                        {
                            //cria dialogo de auto falas
                            Futuron.Quest.History.Dialogue dialog = new Quest.History.Dialogue(character.ID);
                            dialog.ID = character.ID;
                            DialogueManager.Singleton.AddDialog(dialog);

                            dialogText.Add(new Futuron.Quest.History.DialogueText()
                            {
                                ParentDialogueID = dialog.ID,
                                Text = "..."
                            });
                        }

                        // Only the first entry's Value is shown. The fallback above ensures the
                        // collection is not empty at this point.
                        GameplayUIs.AddDialogue(dialogText.ElementAt(0).Value); //passa o valor do dialogo
                        
                    }
                }
        }
    }
}
