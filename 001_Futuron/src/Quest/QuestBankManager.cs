/*
 * Builds the chapter's quest and dialogue graph, and runs one controller object for each quest
 * that has been started. LoadData empties the quest and dialogue registries of QuestManager and
 * DialogueManager. It then registers people, quests with their actions, and dialogues. The
 * dialogues' texts and responses point at each other, and at those quests and actions, by ID.
 * StartQuest later takes one of those quests, records it on the current player, and creates a
 * controller in ActiveQuests by comparing the quest ID with fixed strings, so the IDs passed to
 * StandardQuest in LoadData must match those strings exactly. Update forwards one call to every
 * controller in ActiveQuests, a static dictionary that LoadData never empties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Futuron.Quest;
using System.Collections.Generic;
using Nucleus;
using Futuron.Quest.History;
using System.Linq;

namespace Futuron.Quest
{
    /// <summary>
    /// All state is held in the two public static fields, so it is shared by every caller for the
    /// life of the process and survives calls to LoadData.
    /// </summary>
    public static class QuestBankManager
    {
        /// <summary>
        /// Controllers keyed by quest ID, the same key used in the player's Quests dictionary.
        /// StartQuest checks the key before adding, so there is at most one controller per quest
        /// ID. This class only adds entries and never removes them.
        /// </summary>
        public static Dictionary<string, QuestBankBase> ActiveQuests = new Dictionary<string, QuestBankBase>(); 
        public static LanguageFile Language;

        /// <summary>
        /// Has two independent guards. The player entry and the controller entry are each added
        /// only if missing. A second call for the same quest adds nothing, while a quest already on
        /// the player but without a controller still gets one. Example: for ID "Matriarca" the
        /// quest is added to the player, but no branch below matches that ID, so ActiveQuests is
        /// left unchanged.
        /// </summary>
        public static void StartQuest(IQuest quest)
        {
            // Requires a current player, because its Quests dictionary is used directly below.
            Player player = Player.Current;          
            
            //adiciona a player
            if (!player.Quests.ContainsKey(quest.ID))
            {
                // IsActive is set only when the quest is first added. A quest that is already in
                // the player's dictionary keeps whatever IsActive value it had.
                quest.IsActive = true;

                // Stored under the quest's own ID, which is the key the controller lookup below
                // uses too.
                player.Quests.Add(quest.ID, quest);
            }

            //checa se já está iniciado o ActiveQuest da questão que vai adicionar
            if (!ActiveQuests.ContainsKey(quest.ID))
            {
                //adiciona ao controlador
                if (quest.ID == "Sinais") ActiveQuests.Add(quest.ID, new SignsQuest(quest));

                // Each branch is an exact, case-sensitive string comparison. Quest IDs are unique
                // here, so at most one branch matches and each ID yields at most one controller
                // type. These strings are the IDs given to StandardQuest in LoadData.
                if (quest.ID == "Desconfianca") ActiveQuests.Add(quest.ID, new DistrustQuest(quest));

                if (quest.ID == "Cerco") ActiveQuests.Add(quest.ID, new SiegeOfCrowsQuest(quest));

                // Controller class names do not mirror quest IDs. "Despertar" gets CageQuest, and
                // further down "Embate" gets H4DESQuest and "Lar" gets FinishCapOneQuest.
                if (quest.ID == "Despertar") ActiveQuests.Add(quest.ID, new CageQuest(quest));

                if (quest.ID == "Liberdade") ActiveQuests.Add(quest.ID, new FreedomQuest(quest));

                if (quest.ID == "BrigaDeGigantes") ActiveQuests.Add(quest.ID, new GiantBrawlQuest(quest));

                if (quest.ID == "Assassinos") ActiveQuests.Add(quest.ID, new AssassinsQuest(quest));

                if (quest.ID == "Embate") ActiveQuests.Add(quest.ID, new H4DESQuest(quest));

                if (quest.ID == "ReiCorvo") ActiveQuests.Add(quest.ID, new KingChrowQuest(quest));

                // An ID that matches none of these strings, such as "Matriarca", leaves
                // ActiveQuests untouched and raises no error.
                if (quest.ID == "Lar") ActiveQuests.Add(quest.ID, new FinishCapOneQuest(quest));
            }
            // Runs on every StartQuest call, even when both guards above skipped their work, and
            // always passes true.
            QuestManager.UpdateQuestsPointInMap(true);
        }

        /// <summary>
        /// Gives every registered controller one Update call, in reverse index order.
        /// </summary>
        public static void Update()
        {
            // Counts down from the last index. If a controller removes its own entry while
            // updating, the count drops by one, and the next index i - 1 is still within range.
            for (int i = ActiveQuests.Count - 1; i >= 0; i--)
            {
                // ElementAt on a Dictionary walks entries from the start on every call, so one
                // pass costs n(n+1)/2 steps for n controllers (for 3 controllers: 3 + 2 + 1 = 6).
                // No enumerator is held while a controller's Update runs.
                ActiveQuests.ElementAt(i).Value.Update();
            }
        }

        /// <summary>
        /// Rebuilds the chapter definition in an order where every object is created before
        /// anything reads its ID. Dialogue texts that point forward are created after their
        /// targets, and some links are set afterwards. It does not touch ActiveQuests or the
        /// player's quests.
        /// </summary>
        public static void LoadData()
        {
            // Clearing first makes a repeated call replace the registered quests and dialogues
            // rather than add to them. It only empties these two registries.
            QuestManager.Singleton.Quests.Clear();
            DialogueManager.Singleton.Dialogs.Clear();

            // Each GetDatabase key selects one string table. Texts below are read from these
            // tables by keys such as "fala1" and "response1". The "quests" table supplies quest
            // titles, descriptions and action labels.
            LanguageDatabase quest = Core.Instance.LanguageManager.GetDatabase("quests");
            LanguageDatabase anaDB = Core.Instance.LanguageManager.GetDatabase("ana");
            LanguageDatabase ed = Core.Instance.LanguageManager.GetDatabase("ed");
            LanguageDatabase deiseDB = Core.Instance.LanguageManager.GetDatabase("deise");
            LanguageDatabase mideDB = Core.Instance.LanguageManager.GetDatabase("mide");
            LanguageDatabase lucioDB = Core.Instance.LanguageManager.GetDatabase("lucio");
            // Ana's lines below are read from the "luna" table. Juliane's lines come from anaDB,
            // the table keyed "ana".
            LanguageDatabase luna = Core.Instance.LanguageManager.GetDatabase("luna");
            LanguageDatabase paulDB = Core.Instance.LanguageManager.GetDatabase("paul");
            LanguageDatabase pedroDB = Core.Instance.LanguageManager.GetDatabase("pedro");
            LanguageDatabase karenDB = Core.Instance.LanguageManager.GetDatabase("karen");
            LanguageDatabase biaDB = Core.Instance.LanguageManager.GetDatabase("bia");
            LanguageDatabase afonsoDB = Core.Instance.LanguageManager.GetDatabase("afonso");
            LanguageDatabase mecanicoDB = Core.Instance.LanguageManager.GetDatabase("mecanic");
            LanguageDatabase sacerdoteDB = Core.Instance.LanguageManager.GetDatabase("sacerdote");
            LanguageDatabase reicorvoDB = Core.Instance.LanguageManager.GetDatabase("reicorvo");
            LanguageDatabase matriarcaDB = Core.Instance.LanguageManager.GetDatabase("matriarca");            

            //personagens
            DialogueManager.Singleton.AddPerson(new Person("Otto", "textures\\faces\\otto"));
            // AddPerson returns the registered Person, and that person's ID is what each
            // Dialogue's PersonID refers to. Otto, Lucas and CorvoVigia are registered without
            // keeping a reference, and no dialogue in this method uses them.
            Person juliane = DialogueManager.Singleton.AddPerson(new Person("Juliane", "textures\\faces\\juliane"));
            // This variable holds the person named "Ed", whose lines come from the "ed" table.
            Person namoradoDeJuliane = DialogueManager.Singleton.AddPerson(new Person("Ed", ""));
            DialogueManager.Singleton.AddPerson(new Person("Lucas", ""));
            Person mecanico = DialogueManager.Singleton.AddPerson(new Person("Mecanico", "textures\\faces\\mecanico"));
            Person sacerdote = DialogueManager.Singleton.AddPerson(new Person("SacerdoteSamio", "textures\\faces\\samios"));
            Person reiCorvo = DialogueManager.Singleton.AddPerson(new Person("ReiCorvo", "textures\\faces\\rei corvo"));
            Person matriarca = DialogueManager.Singleton.AddPerson(new Person("Matriarca", "textures\\faces\\matriarca"));
            DialogueManager.Singleton.AddPerson(new Person("CorvoVigia", "textures\\faces\\corvo 1 final"));
            Person deise = DialogueManager.Singleton.AddPerson(new Person("Deise", ""));
            Person mide = DialogueManager.Singleton.AddPerson(new Person("Mide", ""));
            Person lucio = DialogueManager.Singleton.AddPerson(new Person("Lucio", ""));
            Person ana = DialogueManager.Singleton.AddPerson(new Person("Ana", ""));
            Person paul = DialogueManager.Singleton.AddPerson(new Person("Paul", ""));
            Person pedro = DialogueManager.Singleton.AddPerson(new Person("Pedro", ""));
            Person karen = DialogueManager.Singleton.AddPerson(new Person("Karen", ""));
            Person bia = DialogueManager.Singleton.AddPerson(new Person("Bia", ""));
            Person afonso = DialogueManager.Singleton.AddPerson(new Person("Afonso", ""));

            #region Quests
            //Sinais
            IQuest sinais = QuestManager.Singleton.AddNewQuest(new StandardQuest("Sinais", quest.GetString("quest1title")));
            // StandardQuest takes the ID first and the localized title second. This ID ("Sinais")
            // is the string StartQuest matches to create SignsQuest.
            sinais.Description = quest.GetString("quest1desc");
            // Each action gets a string ID and, for some actions, a world Position as a Vector3.
            // AddNewAction returns the action, so dialogues later in this method can use its ID.
            // ActionType is set to Principal only on the four actions added through AddNewAction.
            IAction quest1Action1 = sinais.AddNewAction(new StandardAction(quest.GetString("quest1action1"), sinais) { ActionType = ActionTypeEnum.Principal, ID = "Caminho", Position = new Vector3(-8520, 767, 10548)});
            // No Position is set for Ebanos, unlike Caminho.
            IAction quest1Action2 = sinais.AddNewAction(new StandardAction(quest.GetString("quest1action2"), sinais) { ActionType = ActionTypeEnum.Principal, ID = "Ebanos" });

            //Desconfiança
            IQuest desconfianca = QuestManager.Singleton.AddNewQuest(new StandardQuest("Desconfianca", quest.GetString("quest2title")));
            // Desconfianca is the quest most of the first round of town dialogues is tied to,
            // through ParentActivatedQuestID.
            desconfianca.Description = quest.GetString("quest2desc");
            IAction quest2Action1 = desconfianca.AddNewAction(new StandardAction(quest.GetString("quest2action1"), desconfianca) { ActionType = ActionTypeEnum.Principal, ID = "Moradia", Position = new Vector3(1174, 296, -7191) });
            //Matriarca
            IQuest questMatriarca = QuestManager.Singleton.AddNewQuest(new StandardQuest("Matriarca", quest.GetString("questmatriarcatitle")));
            questMatriarca.Description = quest.GetString("questmatriarcadesc");
            // The ProcurarMatriarca text further down puts this action's ID into its QuestActiveID
            // field.
            IAction questMatriarca1 = questMatriarca.AddNewAction(new StandardAction(quest.GetString("questmatriarcaAction0"), desconfianca) { ActionType = ActionTypeEnum.Principal, ID = "Matriarca", Position = new Vector3(2949.406f,400,8194.253f)});

            //Cerco aos corvos
            IQuest cercoCorvos = QuestManager.Singleton.AddNewQuest(new StandardQuest("Cerco", quest.GetString("quest3title")));
            cercoCorvos.Description = quest.GetString("quest3desc");
            // From here on, actions are added with Actions.Add, which also returns the added
            // action. These actions leave ActionType unset in their initializers.
            IAction quest3Action1 = cercoCorvos.Actions.Add(new StandardAction(quest.GetString("quest3action1"), cercoCorvos) { ID = "Gangue" });
            IAction quest3Action2 = cercoCorvos.Actions.Add(new StandardAction(quest.GetString("quest3action2"), cercoCorvos) { ID = "ReiCorvo" });
            
            //Despertar
            IQuest despertarDeise = QuestManager.Singleton.AddNewQuest(new StandardQuest("Despertar", quest.GetString("quest4title")));
            despertarDeise.Description = quest.GetString("quest4desc");
            IAction quest4Action1 = despertarDeise.Actions.Add(new StandardAction(quest.GetString("quest4action1"), despertarDeise) { ID = "Gaiola" });
            // MateCorvoVigia is not referenced by any dialogue in this method. The cage dialogues
            // use Gaiola instead.
            IAction quest4Action2 = despertarDeise.Actions.Add(new StandardAction(quest.GetString("quest4action2"), despertarDeise) { ID = "MateCorvoVigia" });

            //Liberdade
            IQuest liberdade = QuestManager.Singleton.AddNewQuest(new StandardQuest("Liberdade", quest.GetString("quest5title")));
            liberdade.Description = quest.GetString("quest5desc");
            // Armas uses the same Position as Moradia in Desconfianca: (1174, 296, -7191).
            IAction quest5Action1 = liberdade.Actions.Add(new StandardAction(quest.GetString("quest5action1"), liberdade) { ID = "Armas", Position = new Vector3(1174, 296, -7191) });

            //Briga de gigantes
            IQuest giantBrawl = QuestManager.Singleton.AddNewQuest(new StandardQuest("BrigaDeGigantes", quest.GetString("quest6title")));
            giantBrawl.Description = quest.GetString("quest6desc");
            // Mecha sits next to Moradia: its X and Z differ by +209 and -142 from (1174, 296,
            // -7191), at the same height.
            IAction quest6Action1 = giantBrawl.Actions.Add(new StandardAction(quest.GetString("quest6action1"), giantBrawl) { ID = "Mecha", Position = new Vector3(1383, 296, -7333) });
            IAction quest6Action2 = giantBrawl.Actions.Add(new StandardAction(quest.GetString("quest5action2"), giantBrawl) { ID = "Libertar", Position = new Vector3(2248, 307, 9758) });

            //Robos assassinos
            IQuest assassinos = QuestManager.Singleton.AddNewQuest(new StandardQuest("Assassinos", quest.GetString("quest7title")));
            assassinos.Description = quest.GetString("quest7desc");
            IAction quest7Action1 = assassinos.Actions.Add(new StandardAction(quest.GetString("quest7action1"), assassinos) { ID = "NaoMorra" });

            //Embate
            IQuest embate = QuestManager.Singleton.AddNewQuest(new StandardQuest("Embate", quest.GetString("quest8title")));
            embate.Description = quest.GetString("quest8desc");
            IAction quest8Action1 = embate.Actions.Add(new StandardAction(quest.GetString("quest8action1"), embate) { ID = "H4-Des" });

            //Rei Corvo
            IQuest reiCorvoQuest = QuestManager.Singleton.AddNewQuest(new StandardQuest("ReiCorvo", quest.GetString("quest9title")));
            reiCorvoQuest.Description = quest.GetString("quest9desc");
            IAction quest9Action1 = reiCorvoQuest.Actions.Add(new StandardAction(quest.GetString("quest9desc"), reiCorvoQuest) { ID = "DerrotarReiCorvo" });

            //Fim do cap 1
            IQuest finalCap1 = QuestManager.Singleton.AddNewQuest(new StandardQuest("Lar", quest.GetString("quest10title")));
            // Lar has no actions. It is activated and finished only through the fields on the
            // end-of-chapter dialogues at the bottom of this method.
            finalCap1.Description = quest.GetString("quest10desc");
            #endregion
            #region Dialogos
            //Sinais
            IDialogue sinaisDiag = DialogueManager.Singleton.AddDialog(new Dialogue() 
            { 
                PersonID = juliane.ID, 
                ParentActivatedActionID = quest1Action1.ID,
                Title = "Sinais mostram o caminho",
            });
            // DialogueTextCollection.Add returns the text it added, so responses can be attached
            // to it. This Sinais dialogue and the next two are all tied to quest1Action1 through
            // ParentActivatedActionID, have the same title, and differ only in their text.
            DialogueText sinaisDiag1 = sinaisDiag.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala1") });
            // This response has no NextTextID, so nothing in this method links it to a further
            // text.
            sinaisDiag1.Responses.Add(new DialogueResponse() { Text = anaDB.GetString("response1") });

            // The dialogue is added without keeping a reference, because nothing later needs this
            // dialogue or its text.
            DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = juliane.ID,
                ParentActivatedActionID = quest1Action1.ID,
                Title = "Sinais mostram o caminho",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala2") });
            DialogueText sinaisDiag2 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = juliane.ID,
                ParentActivatedActionID = quest1Action1.ID,
                Title = "Sinais mostram o caminho",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala3") });

            //eBanos
            DialogueText ebanos1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            { 
                PersonID = juliane.ID, 
                ParentConcluedActionID = quest1Action2.ID,
                Title = "Depois do ataque dos ébanos",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala4"), QuestActiveID = desconfianca.ID });

            // Reads the same "fala4" key as the previous dialogue. Unlike that one, this text sets
            // no QuestActiveID.
            DialogueManager.Singleton.AddDialog(new Dialogue()
            { 
                PersonID = juliane.ID, 
                ParentConcluedActionID = quest1Action2.ID,
                Title = "Depois de avistarem o mastro",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala4") });

            // This dialogue and the next are also tied to the conclusion of the Ebanos action,
            // each with one text and no responses.
            DialogueManager.Singleton.AddDialog(new Dialogue()
            { 
                PersonID = juliane.ID, 
                ParentConcluedActionID = quest1Action2.ID,
                Title = "Sede",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala5") });

            DialogueManager.Singleton.AddDialog(new Dialogue()
            { 
                PersonID = juliane.ID, 
                ParentConcluedActionID = quest1Action2.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala6") });

            //Sorte
            DialogueTextCollection sorteDialogo = DialogueManager.Singleton.AddDialog(new Dialogue() 
            { 
                PersonID = namoradoDeJuliane.ID, 
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection;
            // All seven of Ed's texts are added before any response, because the responses below
            // point forward and need the IDs of sorte2 to sorte7.
            DialogueText sorte1 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala1") });
            DialogueText sorte2 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala2") });
            DialogueText sorte3 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala3") });
            DialogueText sorte4 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala4") });
            DialogueText sorte5 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala5") });
            DialogueText sorte6 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala6") });
            DialogueText sorte7 = sorteDialogo.Add(new DialogueText() { Text = ed.GetString("fala7") });

            // First branch point: sorte1's three responses lead to sorte2, sorte3 and sorte4
            // respectively.
            sorte1.Responses.Add(new DialogueResponse() { Text = ed.GetString("response1"), NextTextID = sorte2.ID });
            sorte1.Responses.Add(new DialogueResponse() { Text = ed.GetString("response2"), NextTextID = sorte3.ID });
            sorte1.Responses.Add(new DialogueResponse() { Text = ed.GetString("response3"), NextTextID = sorte4.ID });

            // Second branch point: sorte2's responses lead to sorte5, sorte6 and sorte7.
            sorte2.Responses.Add(new DialogueResponse() { Text = ed.GetString("response4"), NextTextID = sorte5.ID });
            sorte2.Responses.Add(new DialogueResponse() { Text = ed.GetString("response5"), NextTextID = sorte6.ID });
            sorte2.Responses.Add(new DialogueResponse() { Text = ed.GetString("response6"), NextTextID = sorte7.ID });

            // Gives sorte3 and sorte4 the three responses sorte2 holds at this point, so all three
            // first-level branches end in the same choice among sorte5 to sorte7. This must run
            // after sorte2's responses are added; moved earlier, it would copy a shorter list.
            sorte3.Responses.AddRange(sorte2.Responses);
            sorte4.Responses.AddRange(sorte2.Responses);

            //Diversos

            DialogueText deise1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = deise.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Diversos",
            }).DialogueTextCollection.Add(new DialogueText() { Text = deiseDB.GetString("fala1") });

            // Deise and the seven people after her each get a one-text dialogue tied to the
            // Desconfianca quest. Deise's dialogue is titled "Diversos", and the rest, including
            // the mechanic's below, are titled "Sorte".
            DialogueText mide1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mide.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = mideDB.GetString("fala1") });

            DialogueText lucio1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = lucio.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = lucioDB.GetString("fala1") });

            // Ana's line is read from the "luna" table, not from anaDB.
            DialogueText ana1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = ana.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = luna.GetString("fala1") });

            DialogueText paul1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = paul.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = paulDB.GetString("fala1") });

            DialogueText pedro1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = pedro.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = pedroDB.GetString("fala1") });

            DialogueText karen1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = karen.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = karenDB.GetString("fala1") });

            DialogueText bia1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = bia.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = biaDB.GetString("fala1") });

            DialogueText afonso1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = afonso.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection.Add(new DialogueText() { Text = afonsoDB.GetString("fala1") });

            //fala do mecanico na base
            DialogueTextCollection mecanicoFala1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mecanico.ID,
                ParentActivatedQuestID = desconfianca.ID,
                Title = "Sorte",
            }).DialogueTextCollection;

            // juliane2 must exist before the mechanic's texts are added, because the mechanic's
            // last text needs the ID of the ProcurarMatriarca text added to it.
            IDialogue juliane2 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                ID = "JulianeProcurarMatriarca",
                PersonID = juliane.ID,
                ParentActivatedQuestID = desconfianca.ID
            });

            // Has the fixed string ID "ProcurarMatriarca". Besides the text, it sets
            // QuestActiveID, FinishQuestID and FinishActionID. The two finish fields name
            // Desconfianca and its Moradia action, the same pair set on the priest's third text
            // below.
            DialogueText julianeProcurarMatriarca = juliane2.DialogueTextCollection.Add(new DialogueText()
            {
                ID = "ProcurarMatriarca",
                Text = anaDB.GetString("fala8"),
                QuestActiveID = questMatriarca1.ID,
                FinishQuestID = desconfianca.ID,
                FinishActionID = quest2Action1.ID
            });

            // The mechanic's collection was created earlier, but its texts are added only now, so
            // mecanicoFala5 can point at julianeProcurarMatriarca.
            DialogueText mecanicoFala2 = mecanicoFala1.Add(new DialogueText() { Text = mecanicoDB.GetString("fala1") });
            DialogueText mecanicoFala3 = mecanicoFala1.Add(new DialogueText() { Text = mecanicoDB.GetString("fala2") });
            DialogueText mecanicoFala4 = mecanicoFala1.Add(new DialogueText() { Text = mecanicoDB.GetString("fala3") });
            // NextTextID is set on the text itself, not on a response. It carries the conversation
            // out of the mechanic's dialogue into Juliane's "JulianeProcurarMatriarca" dialogue.
            DialogueText mecanicoFala5 = mecanicoFala1.Add(new DialogueText() { 
                ID = "BoaSorte",
                Text = mecanicoDB.GetString("fala4"), NextTextID = julianeProcurarMatriarca.ID });

            // A straight chain. Each of these three texts has a single response leading to the
            // next text, ending at mecanicoFala5.
            mecanicoFala2.Responses.Add(new DialogueResponse() { Text = mecanicoDB.GetString("response1"), NextTextID = mecanicoFala3.ID });
            mecanicoFala3.Responses.Add(new DialogueResponse() { Text = mecanicoDB.GetString("response2"), NextTextID = mecanicoFala4.ID });
            mecanicoFala4.Responses.Add(new DialogueResponse() { Text = mecanicoDB.GetString("response3"), NextTextID = mecanicoFala5.ID });

            //Sacerdote samio

            DialogueTextCollection samio1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = sacerdote.ID,
                ParentActivatedQuestID = questMatriarca.ID,
                Title = "Conversa na entrada do templo"
            }).DialogueTextCollection;
            // The priest's dialogue is tied to activation of the Matriarca quest, not to an
            // action.
            DialogueText samioFala1 = samio1.Add(new DialogueText() { Text = sacerdoteDB.GetString("fala1") });
            DialogueText samioFala2 = samio1.Add(new DialogueText() { Text = sacerdoteDB.GetString("fala2") });
            // The last text sets QuestActiveID to Cerco, plus the same two finish fields as
            // ProcurarMatriarca.
            DialogueText samioFala3 = samio1.Add(new DialogueText() { 
                Text = sacerdoteDB.GetString("fala3"), 
                QuestActiveID = cercoCorvos.ID, 
                FinishQuestID = desconfianca.ID,
                FinishActionID = quest2Action1.ID
            });
            // Both responses lead to samioFala2, so this choice does not change the path through
            // the dialogue.
            samioFala1.Responses.Add(new DialogueResponse() { Text = sacerdoteDB.GetString("response1"), NextTextID = samioFala2.ID });
            samioFala1.Responses.Add(new DialogueResponse() { Text = sacerdoteDB.GetString("response2"), NextTextID = samioFala2.ID });

            // A single response leads on to samioFala3, the text that carries the quest fields.
            samioFala2.Responses.Add(new DialogueResponse() { Text = sacerdoteDB.GetString("response3"), NextTextID = samioFala3.ID });

            //Cerco aos corvos

            //fala do rei corvo quando chega no bunker dele
            DialogueTextCollection reicorvoFala1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentActivatedActionID = quest3Action1.ID,
                Title = "Saudação Rei Corvo",
            }).DialogueTextCollection;

            // This dialogue opens on activation of Cerco's Gangue action and holds one text.
            DialogueText rcFala1 = reicorvoFala1.Add(new DialogueText() { Text = reicorvoDB.GetString("fala1") });

            //fala do rei corvo depois da luta com ele
            DialogueTextCollection reicorvoFala2 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentConcluedActionID = quest3Action2.ID,
                Title = "Vencida a luta"
            }).DialogueTextCollection;

            // Tied to the conclusion of Cerco's ReiCorvo action through ParentConcluedActionID.
            // Its text sets QuestActiveID to Despertar.
            DialogueText rcFala2 = reicorvoFala2.Add(new DialogueText() { Text = reicorvoDB.GetString("fala2"), QuestActiveID = despertarDeise.ID });

            //fala da matriarca quando chega na jaula

            DialogueTextCollection matriarcaFala1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = matriarca.ID,
                ParentActivatedActionID = quest4Action1.ID,
                Title = "Conversa na gaiola"
            }).DialogueTextCollection;
            // The Matriarca's cage dialogue is tied to activation of the Gaiola action. All four
            // texts are added before any response links them.
            DialogueText mgFala1 = matriarcaFala1.Add(new DialogueText() { Text = matriarcaDB.GetString("fala1") });
            DialogueText mgFala2 = matriarcaFala1.Add(new DialogueText() { Text = matriarcaDB.GetString("fala2") });
            DialogueText mgFala3 = matriarcaFala1.Add(new DialogueText() { Text = matriarcaDB.GetString("fala3") });
            DialogueText mgFala4 = matriarcaFala1.Add(new DialogueText() { Text = matriarcaDB.GetString("fala4") });


            // mgFala1 branches three ways, to mgFala2, mgFala3 and mgFala4.
            mgFala1.Responses.Add(new DialogueResponse() { Text = matriarcaDB.GetString("response1"), NextTextID = mgFala2.ID });
            mgFala1.Responses.Add(new DialogueResponse() { Text = matriarcaDB.GetString("response2"), NextTextID = mgFala3.ID });
            mgFala1.Responses.Add(new DialogueResponse() { Text = matriarcaDB.GetString("response3"), NextTextID = mgFala4.ID });

            // mgFala4's own response has no NextTextID. It is added before the AddRange below, so
            // it comes first in mgFala4's list.
            mgFala4.Responses.Add(new DialogueResponse() { Text = matriarcaDB.GetString("response4") });

            // These two lines copy mgFala2's responses as they stand at this moment. Moving them
            // changes what mgFala3 and mgFala4 offer.
            mgFala3.Responses.AddRange(mgFala2.Responses);
            mgFala4.Responses.AddRange(mgFala2.Responses);

            // Appended after the branching texts, and no NextTextID or response in this method
            // leads to it.
            DialogueText mgFala6 = matriarcaFala1.Add(new DialogueText() { Text = matriarcaDB.GetString("fala5") });

            // Deise, Mide, Lucio, Ana and Paul each get a one-text dialogue tied to activation of
            // Despertar. Paul's is titled "Sorte", and the others "Presos na jaula".
            DialogueTextCollection deiseFalaJaula = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = deise.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Presos na jaula"
            }).DialogueTextCollection;
            DialogueText deise2 = deiseFalaJaula.Add(new DialogueText() { Text = deiseDB.GetString("fala2") });


            DialogueTextCollection midFalaJaula = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mide.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Presos na jaula"
            }).DialogueTextCollection;
            DialogueText text = midFalaJaula.Add(new DialogueText() { Text = mideDB.GetString("fala2") });

            DialogueTextCollection lucioFalaJaula = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = lucio.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Presos na jaula"
            }).DialogueTextCollection;
            DialogueText text1 = lucioFalaJaula.Add(new DialogueText() { Text = lucioDB.GetString("fala2") });

            DialogueTextCollection anaFalaJaula = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = ana.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Presos na jaula"
            }).DialogueTextCollection;
            DialogueText text2 = anaFalaJaula.Add(new DialogueText() { Text = luna.GetString("fala2")});

            DialogueTextCollection paulFalaJaula = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = paul.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Sorte"
            }).DialogueTextCollection;
            DialogueText text3 = paulFalaJaula.Add(new DialogueText() { Text = paulDB.GetString("fala2")});

            // Juliane's cage dialogue is also tied to the Despertar quest, not to the Gaiola
            // action.
            DialogueTextCollection juliane1 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = juliane.ID,
                ParentActivatedQuestID = despertarDeise.ID,
                Title = "Conversa na gaiola"
            }).DialogueTextCollection;

            // jFala4 comes first in this collection and leads to jFala5 through the response added
            // below.
            DialogueText jFala4 = juliane1.Add(new DialogueText() { Text = anaDB.GetString("fala9") });
            DialogueText jFala5 = juliane1.Add(new DialogueText() { Text = anaDB.GetString("fala10") });

            // The "EuMeViro" response sets FinishActionID to the Gaiola action and QuestActiveID
            // to Liberdade. The second response sets neither field, and has no NextTextID.
            jFala5.Responses.Add(new DialogueResponse() { ID = "EuMeViro", Text = anaDB.GetString("response2"), FinishActionID = quest4Action1.ID, QuestActiveID = liberdade.ID });
            jFala5.Responses.Add(new DialogueResponse() { Text = anaDB.GetString("response3") });
            // Added after jFala5 exists, because NextTextID needs its ID.
            jFala4.Responses.Add(new DialogueResponse() { Text = anaDB.GetString("response4"), NextTextID = jFala5.ID });

            // The Matriarca's second dialogue is tied to activation of the Armas action in
            // Liberdade.
            DialogueTextCollection matriarcaFala2 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = matriarca.ID,
                ParentActivatedActionID = quest5Action1.ID,
                Title = "Fora da jaula jaula"
            }).DialogueTextCollection;

            // One text with one response that has no NextTextID.
            DialogueText mFala6 = matriarcaFala2.Add(new DialogueText() { Text = matriarcaDB.GetString("fala6") });

            mFala6.Responses.Add(new DialogueResponse() { Text = matriarcaDB.GetString("response5") });

            // The nested collection initializer Responses = { ... } calls Add on the text's
            // existing Responses list. That list must therefore be non-null once the DialogueText
            // is constructed.
            DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = juliane.ID,
                ParentActivatedActionID = quest5Action1.ID,
                Title = "Fora da jaula"
            }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala11"),
                Responses = { new DialogueResponse() { Text = anaDB.GetString("response5") }}});


            // The mechanic's "Escondido" dialogue is also tied to the Armas action.
            DialogueTextCollection mecanicoFala8 = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mecanico.ID,
                ParentActivatedActionID = quest5Action1.ID,
                Title = "Escondido"
            }).DialogueTextCollection;

            DialogueText mecanicoFala9 = mecanicoFala8.Add(new DialogueText() { Text = mecanicoDB.GetString("fala5") });

            // Has the fixed string ID "BoaSorte", the same string set on mecanicoFala5 earlier.
            DialogueText mecanicoFala10 = mecanicoFala8.Add(new DialogueText() { Text = mecanicoDB.GetString("fala6"), ID = "BoaSorte" });

            // The "VouBuscarEles" response leads to mecanicoFala10, the only link between the two
            // texts.
            mecanicoFala9.Responses.Add(new DialogueResponse() { Text = mecanicoDB.GetString("response4"), NextTextID = mecanicoFala10.ID, ID = "VouBuscarEles" });

            #region Histórias Possíveis - FreedomQuest

            // Two dialogues under Liberdade, one for Juliane and one for the Crow King. Their
            // texts are interleaved through NextTextID below.
            IDialogue julianeLiberdadeDelaDialogue = DialogueManager.Singleton.AddDialog(new Dialogue() { PersonID = juliane.ID, ParentActivatedQuestID = liberdade.ID, Title = "A Liberdade Dela" });

            IDialogue reiCorvoLiberdadeDelaDialogue = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentActivatedQuestID = liberdade.ID,
                Title = "A Liberdade Dela"
            });

            DialogueTextCollection reiCorvoLiberdadeDelaTextos = reiCorvoLiberdadeDelaDialogue.DialogueTextCollection;

            // All eight Crow King texts are once-only. They are created first, so Juliane's texts
            // can point forward to them.
            DialogueText reiCorvoLiberdadeDelaTexto01 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala3"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto02 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala4"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto03 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala5"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto04 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala6"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto05 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala7"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto06 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala8"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto07 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala9"), IsOnceOnly = true });
            DialogueText reiCorvoLiberdadeDelaTexto08 = reiCorvoLiberdadeDelaTextos.Add(new DialogueText() { ID = "LevemMatriarca", Text = reicorvoDB.GetString("fala10"), IsOnceOnly = true });

            // Each Juliane text is created with NextTextID already set to a Crow King text. The
            // Crow King text before it is then pointed at the new text, since that link needs the
            // new text's ID. Resulting order: 01, J1, 02, J2, 04, J3, 05, J4, 06, J5, 08.
            DialogueText julianeLiberdadeDelaPrimeiroFala = julianeLiberdadeDelaDialogue.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala12"), NextTextID = reiCorvoLiberdadeDelaTexto02.ID, IsOnceOnly = true});
            reiCorvoLiberdadeDelaTexto01.NextTextID = julianeLiberdadeDelaPrimeiroFala.ID;
            DialogueText julianeLiberdadeDelaSegundaFala = julianeLiberdadeDelaDialogue.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala13"), NextTextID = reiCorvoLiberdadeDelaTexto04.ID, IsOnceOnly = true});
            reiCorvoLiberdadeDelaTexto02.NextTextID = julianeLiberdadeDelaSegundaFala.ID;
            DialogueText julianeLiberdadeDelaTerceiraFala = julianeLiberdadeDelaDialogue.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala14"), NextTextID = reiCorvoLiberdadeDelaTexto05.ID, IsOnceOnly = true});
            reiCorvoLiberdadeDelaTexto04.NextTextID = julianeLiberdadeDelaTerceiraFala.ID;
            DialogueText julianeLiberdadeDelaQuartaFala = julianeLiberdadeDelaDialogue.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala15"), NextTextID = reiCorvoLiberdadeDelaTexto06.ID, IsOnceOnly = true});
            reiCorvoLiberdadeDelaTexto05.NextTextID = julianeLiberdadeDelaQuartaFala.ID;
            // The chain ends at text 08, "LevemMatriarca". No NextTextID in this method points at
            // texts 03 or 07.
            DialogueText julianeLiberdadeDelaQuintaFala = julianeLiberdadeDelaDialogue.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala16"), NextTextID = reiCorvoLiberdadeDelaTexto08.ID, IsOnceOnly = true});
            reiCorvoLiberdadeDelaTexto06.NextTextID = julianeLiberdadeDelaQuintaFala.ID;

            // A separate one-text Juliane dialogue under Liberdade. The chained Add returns the
            // text, and the next call adds its single response.
            DialogueManager.Singleton.AddDialog(new Dialogue() { PersonID = juliane.ID, ParentActivatedQuestID = liberdade.ID, Title = "Final de batalha" }).DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala17") })
                .Responses.Add(new DialogueResponse() { Text = anaDB.GetString("response6") });
            #endregion
            #region Robos assassinos
            // Robos assassinos

            IDialogue julianeDaLiberdade = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = juliane.ID,
                ParentActivatedActionID = quest6Action2.ID,
                Title = "Me ajude",
            });

            // Has the fixed ID "LibertarOsOutros". Its dialogue is tied to activation of
            // BrigaDeGigantes' Libertar action.
            DialogueText julianeDaLiberdadeFala1 = julianeDaLiberdade.DialogueTextCollection.Add(new DialogueText() { Text = anaDB.GetString("fala18"), ID = "LibertarOsOutros" });

            // The "DeixemComigo" response sets FinishActionID to that same Libertar action. The
            // next dialogue is tied to that action's conclusion through ParentConcluedActionID.
            julianeDaLiberdadeFala1.Responses.Add(new DialogueResponse() { Text = anaDB.GetString("response7"), FinishActionID = quest6Action2.ID, ID = "DeixemComigo" });

            IDialogue reiCorvoMuteFreedomQuest = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentConcluedActionID = quest6Action2.ID,
                Title = "Matar os robos assassinos"
            });

            DialogueTextCollection reiCorvoFalaMate = reiCorvoMuteFreedomQuest.DialogueTextCollection;

            // Once-only, with ID "RobosAssassinosMate". It sets QuestActiveID to Assassinos.
            DialogueText reiCorvoF1 = reiCorvoFalaMate.Add(new DialogueText() { ID = "RobosAssassinosMate", Text = reicorvoDB.GetString("fala11"), IsOnceOnly = true, QuestActiveID = assassinos.ID });
            #endregion

            #region Embate e derrotar Rei Corvo
            // The Crow King's dialogue for the Embate quest holds a single once-only text with no
            // responses.
            IDialogue embateDialog = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentActivatedQuestID = embate.ID,
                Title = "Derrotar H4-Des"
            });

            DialogueTextCollection embateDialogo = embateDialog.DialogueTextCollection;

            DialogueText embateFala = embateDialogo.Add(new DialogueText() { Text = reicorvoDB.GetString("fala12"), IsOnceOnly = true});

            // Tied to activation of the ReiCorvo quest, not the Cerco action of the same name.
            IDialogue mechaDialog = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = reiCorvo.ID,
                ParentActivatedQuestID = reiCorvoQuest.ID,
                Title = "Derrotar Rei corvo"
            });

            DialogueTextCollection mechaDialogos = mechaDialog.DialogueTextCollection;

            // mechaFala is once-only, but mechaFala1 ("SaiaDesteMecha") is not. mechaFala's single
            // response leads to it.
            DialogueText mechaFala = mechaDialogos.Add(new DialogueText() { Text = reicorvoDB.GetString("fala13"), IsOnceOnly = true });
            DialogueText mechaFala1 = mechaDialogos.Add(new DialogueText() { ID = "SaiaDesteMecha", Text = reicorvoDB.GetString("fala14") });

            mechaFala.Responses.Add(new DialogueResponse() { Text = reicorvoDB.GetString("response1"), NextTextID = mechaFala1.ID});
            #endregion

            #region Final Cap1

            // The Matriarca's final dialogue is tied to activation of Lar. Its text is the target
            // of the end-of-chapter chain.
            IDialogue matriarcaFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = matriarca.ID,
                ParentActivatedQuestID = finalCap1.ID,
                Title = "End of Cap 1"
            });

            DialogueTextCollection matriarcaFinalDialogos = matriarcaFalaFinal.DialogueTextCollection;

            // The end-of-chapter chain is built backwards: the Matriarca's text first, then the
            // mechanic's text pointing to it, then Deise's pointing to the mechanic's. Each
            // NextTextID needs its target's ID. The played order is Deise, mechanic, Matriarca.
            DialogueText matrarcaFinalFala = matriarcaFinalDialogos.Add(new DialogueText() { Text = matriarcaDB.GetString("dialogoFinal"), IsOnceOnly = true });

            IDialogue mecanicoFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mecanico.ID,
                ParentActivatedQuestID = finalCap1.ID,
                Title = "End of Cap 1"
            });

            DialogueTextCollection mecanicoFinalDialogos = mecanicoFalaFinal.DialogueTextCollection;

            DialogueText mecanicoFinalFinalFalaMecanico = mecanicoFinalDialogos.Add(new DialogueText() { Text = mecanicoDB.GetString("dialogoFinal"), NextTextID = matrarcaFinalFala.ID, IsOnceOnly = true });

            // Deise's dialogue is tied to the conclusion of the ReiCorvo quest. It is the only
            // dialogue here that sets quest fields on the Dialogue itself: QuestActiveID to Lar
            // and FinishQuestID to Matriarca.
            IDialogue deiseFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = deise.ID,
                ParentConcluedQuestID = reiCorvoQuest.ID,
                Title = "End of Cap 1",
                QuestActiveID = finalCap1.ID,
                FinishQuestID = questMatriarca.ID
            });

            DialogueTextCollection deiseFinalDialogos = deiseFalaFinal.DialogueTextCollection;

            // This text sets FinishQuestID to Lar, the same quest its dialogue names in
            // QuestActiveID.
            DialogueText deiseFinalFinalFalaDeise = deiseFinalDialogos.Add(new DialogueText() { Text = deiseDB.GetString("dialogoFinal"), NextTextID = mecanicoFinalFinalFalaMecanico.ID, FinishQuestID = finalCap1.ID, IsOnceOnly = true });

            // The seven remaining dialogues are tied to the conclusion of Lar. They have no Title,
            // and each holds a single text that is not once-only.
            IDialogue midFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = mide.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection midFinalDialogos = midFalaFinal.DialogueTextCollection;
            DialogueText midFinalFinalFalaMid = midFinalDialogos.Add(new DialogueText() { Text = mideDB.GetString("dialogoFinal") });


            IDialogue lucioFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = lucio.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection lucioFinalDialogos = lucioFalaFinal.DialogueTextCollection;
            DialogueText lucioFinalFinalFalaLucio = lucioFinalDialogos.Add(new DialogueText() { Text = lucioDB.GetString("dialogoFinal") });

            IDialogue paulFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = paul.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection paulFinalDialogos = paulFalaFinal.DialogueTextCollection;
            DialogueText paulFinalFinalFalaPaul = paulFinalDialogos.Add(new DialogueText() { Text = paulDB.GetString("dialogoFinal") });

            IDialogue pedroFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = pedro.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection pedroFinalDialogos = pedroFalaFinal.DialogueTextCollection;
            DialogueText pedroFinalFinalFalaPedro = pedroFinalDialogos.Add(new DialogueText() { Text = pedroDB.GetString("dialogoFinal") });

            IDialogue karenFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = karen.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection karenFinalDialogos = karenFalaFinal.DialogueTextCollection;
            DialogueText karenFinalFinalFalaKaren = karenFinalDialogos.Add(new DialogueText() { Text = karenDB.GetString("dialogoFinal") });

            IDialogue biaFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = bia.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection biaFinalDialogos = biaFalaFinal.DialogueTextCollection;
            DialogueText biaFinalFinalFalaBia = biaFinalDialogos.Add(new DialogueText() { Text = biaDB.GetString("dialogoFinal") });

            IDialogue afonsoFalaFinal = DialogueManager.Singleton.AddDialog(new Dialogue()
            {
                PersonID = afonso.ID,
                ParentConcluedQuestID = finalCap1.ID
            });

            DialogueTextCollection afonsoFinalDialogos = afonsoFalaFinal.DialogueTextCollection;
            DialogueText afonsoFinalFinalFalaAfonso = afonsoFinalDialogos.Add(new DialogueText() { Text = afonsoDB.GetString("dialogoFinal") });

            
            #endregion

            #endregion
        }
    }
}
