/*
 * Turns string layouts into a playable scene. Build creates every component the game scripts look
 * up, one GameField per layout with a GameFieldCell per character, and links '>' exits to the next
 * field. Private serialized fields are filled through Set. The returned Scene keeps references to
 * the pieces for the watcher and callers. Cell finds a cell by coordinates or by its layout
 * character, which is kept as the last character of each cell's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Effects;
using Assets.Scripts.Logic;
using Assets.Scripts.Utility.Modifier;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the game's scene in code, as Unity's loader would: every object is built under an inactive root,
    /// its serialized fields are set, then the root is activated and the engine calls Awake and OnEnable.
    /// A layout is one string array a game field, rows from the top; the legend:
    /// '.' free, '#' wall, 'o' obstacle, 'x' not accessible, 'S' spawn point, 'P' save point,
    /// 'r' bush with a ruby, 'b' bush without one, 'm' mug with a ruby, '>' leads to the '<' of the next field on its row,
    /// 'g' the gate's from cells, 'G' its to cells, 's' the gate's switch, 'd' the deco set's trigger,
    /// and a letter of <see cref="StoryTriggers"/> for a story trigger.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// A cell marked 's' or 'd' gets the same trigger number that the Gate or the Deco below
        /// listens for.
        /// </summary>
        public const int GateTrigger = 800;
        public const int DecoTrigger = 300;

        /// <summary>
        /// Maps layout letters to the story trigger ids they put on their cells; a letter found
        /// neither here nor in the legend gives a plain free cell without a trigger.
        /// </summary>
        public static readonly Dictionary<char, int> StoryTriggers = new Dictionary<char, int>
        {
            { 'A', 201 }, { 'B', 601 }, { 'C', 702 }, { 'D', 1001 }, { 'E', 1002 }, { 'F', 602 }, { 'H', 1501 },
            { 'I', 1901 }, { 'J', 2001 }, { 'K', 2002 }, { 'L', 2003 }, { 'M', 2004 }
        };

        /// <summary>
        /// Two fields of 12 by 6 cells, each with an inaccessible top row and a wall bottom row;
        /// the '&gt;' closing the first field's fifth row leads to the '&lt;' on the same row of
        /// the second.
        /// </summary>
        public static readonly string[][] Game =
        {
            new[]
            {
                "xxxxxxxxxxxx",
                "...o.....GG.",
                ".........GG.",
                ".........gg.",
                "SArBbdPCsgg>",
                "############"
            },
            new[]
            {
                "xxxxxxxxxxxx",
                "...........#",
                ".........KL#",
                ".........JM#",
                "<DmEFHo.I..#",
                "############"
            }
        };

        public GameObject Root;
        public GameField[] Fields;
        public Camera Camera;
        public Snake.SnakeType SnakeType;
        public GameObject SnakeObject;
        public SnakeUI SnakeUI;
        public CellUI[] CellUIs;
        public DialogueBox DialogueBox;
        public ExclamationPoint ExclamationPoint;
        public BlendSpot BlendSpot;
        public Text RubyText;
        public Chapter Chapter;
        public Core Core;
        public SoundManager SoundManager;
        public Gate Gate;
        public SwitchableDecoSet DecoSet;
        public GameObject DecoTarget;
        public GameObject Achievement1;
        public GameObject Achievement2;

        public static Scene Build(Snake.SnakeType snakeType, string[][] layout = null)
        {
            layout = layout ?? Game;
            var scene = new Scene { SnakeType = snakeType };
            var root = scene.Root = new GameObject("Scene");
            // Everything below is built while the root is inactive, so no script's Awake or
            // OnEnable runs before every reference and value is in place.
            root.SetActive(false);
            // The first field decides the grid: Game gives 6 rows of 12 characters, so 72 cells
            // per field; every field must have at least this many rows and columns, because
            // BuildField reads by these counts.
            int height = layout[0].Length, width = layout[0][0].Length;

            var settings = Make<GameFieldSettings>("GameFieldSettings", root);
            settings.NumWidth = width;
            settings.NumHeight = height;

            scene.Camera = Make<Camera>("Main Camera", root);
            scene.Camera.gameObject.tag = "MainCamera";
            scene.Camera.transform.position = new Vector3(0, 0, -10);
            Set(Add<ShakeIt>(scene.Camera), "_strength", 4f, "_duration", 0.5f, "_frequency", 10f);

            // Field k also gets main theme k, so in Game field 0 plays Forest and field 1 plays
            // Castle.
            scene.Fields = layout.Select((rows, k) => scene.BuildField(rows, k, settings)).ToArray();
            // Links each '>' cell to the '<' cell on the same row J of the following field; in
            // Game, the '>' at (11,1) of field 0 leads to (0,1) of field 1, so a '>' needs a next
            // field with a '<' on its row.
            foreach (var cell in scene.Cells.Where(c => c.name.EndsWith(">")))
                cell.NextGameFieldCell = scene.Fields[Array.IndexOf(scene.Fields, cell.GameField) + 1].Cells
                    .First(c => c.J == cell.J && c.name.EndsWith("<"));

            var sprites = Enumerable.Range(0, 10).Select(i => new Sprite { name = "Body" + i }).ToArray();
            // The snake object is made through its Animator, which Watcher later reads for the
            // "Ko" trigger.
            scene.SnakeObject = Make<Animator>("Snake", root).gameObject;
            Set(scene.SnakeObject.AddComponent<Snake>(), "_snakeType", snakeType, "_stepDuration", 0.3f, "_bodySprites", sprites);

            scene.SnakeUI = Make<SnakeUI>("SnakeUI", root);
            // One CellUI per Directions value in declaration order, each with child sprites for
            // its selected, not-accessible and progress-bar looks.
            scene.CellUIs = Enum.GetValues(typeof(Snake.Directions)).Cast<Snake.Directions>().Select(direction =>
            {
                var cellUi = Make<CellUI>(direction.ToString(), scene.SnakeUI.gameObject);
                return Set(cellUi, "_selected", Make<SpriteRenderer>("Selected", cellUi.gameObject).gameObject,
                    "_notAccessible", Make<SpriteRenderer>("NotAccessible", cellUi.gameObject).gameObject,
                    "_progressbar", Make<SpriteRenderer>("Progressbar", cellUi.gameObject).gameObject,
                    "_direction", direction);
            }).ToArray();
            // CellUIs 0 to 3 become left, up, right and down, so the first four Directions values
            // must come in that order.
            Set(scene.SnakeUI, "_defaultColor", Color.white, "_warningColor", new Color(1, 0, 0),
                "_left", scene.CellUIs[0], "_up", scene.CellUIs[1], "_right", scene.CellUIs[2], "_down", scene.CellUIs[3],
                "_blinkDelay", 0.25f, "_stepFactor", 0.9f);

            var box = new GameObject("DialogueBox", typeof(RectTransform));
            box.transform.SetParent(root.transform, false);
            // A positive y is what Watcher reports as a dialogue "above".
            box.transform.localPosition = new Vector3(0, 30, 0);
            scene.DialogueBox = box.AddComponent<DialogueBox>();
            scene.DialogueBox.Image = Make<Image>("Image", box);
            scene.DialogueBox.Text = Make<Text>("Text", box);
            // Watcher treats an inactive text as no dialogue, so nothing is printed until a
            // dialogue shows.
            scene.DialogueBox.Image.gameObject.SetActive(false);
            scene.DialogueBox.Text.gameObject.SetActive(false);

            scene.ExclamationPoint = Make<ExclamationPoint>("ExclamationPoint", root);
            Add<SpriteRenderer>(scene.ExclamationPoint);
            // The exclamation mark hovers one cell height above the 'B' cell (story trigger 601,
            // at (3,1) of field 0 in Game); a layout without 'B' puts it over the first cell.
            var box601 = scene.Cells.FirstOrDefault(c => c.name.EndsWith("B")) ?? scene.Cells.First();
            scene.ExclamationPoint.transform.position = box601.transform.position + new Vector3(0, settings.CellHeight, 0);

            var rubyCounter = Make<RubyCounter>("RubyCounter", root);
            scene.RubyText = Make<Text>("Rubies", rubyCounter.gameObject);
            // Watcher takes this starting value as its baseline.
            scene.RubyText.text = "0";
            rubyCounter.Texts = new[] { scene.RubyText };
            scene.BlendSpot = Make<BlendSpot>("BlendSpot", root);
            scene.BlendSpot.BlendImage = Make<RawImage>("BlendImage", scene.BlendSpot.gameObject);
            scene.BlendSpot.Sphere = new GameObject("Sphere").transform;
            scene.BlendSpot.Sphere.SetParent(scene.BlendSpot.transform, false);
            scene.BlendSpot.Duration = 1f;
            scene.BlendSpot.RubyCounter = scene.RubyText.gameObject;

            scene.Achievement1 = new GameObject("Achievement1");
            scene.Achievement2 = new GameObject("Achievement2");
            foreach (var achievement in new[] { scene.Achievement1, scene.Achievement2 })
            {
                achievement.transform.SetParent(root.transform, false);
                // Watcher prints an achievement when its object becomes active.
                achievement.SetActive(false);
            }
            scene.Chapter = Make<Chapter>("Chapter", root);
            scene.Chapter.ResetDelay = 1f;
            scene.Chapter.DialogBoxVisibilityDelay = 0.5f;
            scene.Chapter.Achievement1 = scene.Achievement1;
            scene.Chapter.Achievement2 = scene.Achievement2;

            var rubyEffect = Make<RubyEffect>("RubyEffect", root);
            // Kept inactive as a template: Core instantiates a copy per collected ruby and
            // activates only the copy.
            rubyEffect.gameObject.SetActive(false);
            Add<SpriteRenderer>(rubyEffect);
            Make<ParticleSystem>("Particles", rubyEffect.gameObject).duration = 0.5f;
            rubyEffect.ShinyRuby = new Sprite { name = "ShinyRuby" };
            rubyEffect.Speed = 10f;
            rubyEffect.Duration = 0.5f;
            rubyEffect.DurationShiny = 0.3f;
            scene.Core = Make<Core>("Core", root);
            scene.Core.RubyEffect = rubyEffect;

            scene.SoundManager = Make<SoundManager>("SoundManager", root);
            // One clip per enum name in declaration order, because SoundManager picks clips by the
            // enum's integer value.
            scene.SoundManager.SoundEffects = Clips(typeof(SoundManager.SoundEffectName));
            scene.SoundManager.MainThemes = Clips(typeof(SoundManager.MainThemeName));

            root.SetActive(true);
            return scene;
        }

        public IEnumerable<GameFieldCell> Cells => Fields.SelectMany(f => f.Cells);

        public Snake Snake => Snake.Instance;

        /// <summary>
        /// Cells are stored row by row from the bottom at index j * width + i, so Cell(0, 0, 1) is
        /// Game's 'S' cell at index 12.
        /// </summary>
        public GameFieldCell Cell(int field, int i, int j)
        {
            return Fields[field].Cells[j * GameFieldSettings.Instance.NumWidth + i];
        }

        /// <summary>The first cell whose layout character is the given one.</summary>
        public GameFieldCell Cell(char c)
        {
            // Searches field by field, each from the bottom row and left to right; in Game,
            // Cell('g') gives (9,1) of field 0, and a character no cell has throws.
            return Cells.First(cell => cell.name.EndsWith(c.ToString()));
        }

        private GameField BuildField(string[] rows, int k, GameFieldSettings settings)
        {
            var field = Make<GameField>("GameField " + k, Root);
            field.MainThemeName = (SoundManager.MainThemeName)k;
            // Fields stand side by side with a two-cell gap: with 12 columns, field 1 begins 14
            // cell widths to the right of field 0.
            field.transform.position = new Vector3(k * (settings.NumWidth + 2) * settings.CellWidth, 0, 0);
            field.Cells = new GameFieldCell[settings.NumWidth * settings.NumHeight];
            for (var j = 0; j < settings.NumHeight; j++)
            {
                for (var i = 0; i < settings.NumWidth; i++)
                {
                    // Layout rows run from the top but j from the bottom, so j = 0 reads the last
                    // string.
                    var c = rows[settings.NumHeight - 1 - j][i];
                    var cell = Make<GameFieldCell>($"Cell {i},{j} {c}", field.gameObject);
                    // Cells are centred on the field's origin: with 12 columns, i = 0 sits at -5.5
                    // cell widths and i = 11 at +5.5.
                    cell.transform.localPosition = new Vector3((i - (settings.NumWidth - 1) / 2f) * settings.CellWidth,
                        (j - (settings.NumHeight - 1) / 2f) * settings.CellHeight, 0);
                    cell.Width = settings.CellWidth;
                    cell.Height = settings.CellHeight;
                    cell.I = i;
                    cell.J = j;
                    cell.GameField = field;
                    // 'g' counts as a wall like '#'; every character not named here, including
                    // spawn, save, item, trigger and arrow marks, is free space.
                    cell.CellType = c == '#' || c == 'g' ? GameFieldCell.GameFieldCellType.Wall
                        : c == 'o' ? GameFieldCell.GameFieldCellType.Obstacle
                        : c == 'x' ? GameFieldCell.GameFieldCellType.NotAccessible
                        : GameFieldCell.GameFieldCellType.FreeSpace;
                    cell.TriggerId = StoryTriggers.TryGetValue(c, out var id) ? id
                        : c == 's' ? GateTrigger : c == 'd' ? DecoTrigger : -1;
                    if (c == 'S') Add<SpawnPoint>(cell).StartDirection = Snake.Directions.Right;
                    if (c == 'P') Add<SavePoint>(cell);
                    if (c == 'r' || c == 'b' || c == 'm')
                    {
                        cell.Item = Make<Item>(c == 'm' ? "Mug" : "Bush", cell.gameObject);
                        // 'r' and 'm' carry a ruby and 'b' does not, so Game holds two rubies.
                        cell.Item.Type = cell.PlacedItem = c == 'm' ? Item.ItemType.Mug : Item.ItemType.Bush;
                        cell.Item.HasARuby = c != 'b';
                        Add<SpriteRenderer>(cell.Item);
                    }
                    field.Cells[j * settings.NumWidth + i] = cell;
                }
            }
            // Only a field with 'g' cells gets a gate, whose ToCells are that field's 'G' cells;
            // when several fields have one, Scene.Gate holds the last.
            var from = field.Cells.Where(c => c.name.EndsWith("g")).ToArray();
            if (from.Length > 0)
            {
                Gate = Make<Gate>("Gate", field.gameObject);
                Add<SpriteRenderer>(Gate);
                Gate.MovementSpeed = 20f;
                Gate.TriggerId = GateTrigger;
                Gate.FromCells = from;
                Gate.ToCells = field.Cells.Where(c => c.name.EndsWith("G")).ToArray();
            }
            // Likewise, the deco set and its hidden "Bridge" target, tied to trigger 300, exist
            // only on a field with a 'd' cell.
            if (field.Cells.Any(c => c.name.EndsWith("d")))
            {
                DecoSet = Make<SwitchableDecoSet>("DecoSet", field.gameObject);
                DecoTarget = new GameObject("Bridge");
                DecoTarget.transform.SetParent(DecoSet.transform, false);
                DecoTarget.SetActive(false);
                DecoSet.Decos = new[] { new SwitchableDecoSet.Deco { TriggerId = DecoTrigger, Target = DecoTarget } };
            }
            return field;
        }

        private static AudioClip[] Clips(Type names)
        {
            return Enum.GetNames(names).Select(n => AudioClip.Create(n, 1, 1, 44100, false)).ToArray();
        }

        private static T Make<T>(string name, GameObject parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        private static T Add<T>(Component beside) where T : Component
        {
            return beside.gameObject.AddComponent<T>();
        }

        /// <summary>Sets serialized fields, private ones too, by name, as the loader does.</summary>
        public static T Set<T>(T target, params object[] namesAndValues)
        {
            // Reads the arguments as name and value pairs: Set(x, "_a", 1f, "_b", true) sets _a,
            // then _b.
            for (var n = 0; n < namesAndValues.Length; n += 2)
            {
                var type = target.GetType();
                FieldInfo field = null;
                // GetField does not return private fields declared on a base class, so the search
                // climbs the base types until one declares the name, which must exist somewhere in
                // the chain.
                for (; field == null; type = type.BaseType)
                    field = type.GetField((string)namesAndValues[n], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // The value must already have the field's type, since reflection does not turn 4
                // into 4f; hence the float literals passed by callers.
                field.SetValue(target, namesAndValues[n + 1]);
            }
            return target;
        }
    }
}
