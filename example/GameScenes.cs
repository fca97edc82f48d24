// Builds the game's three scenes from the scripts, with their fields set as the Unity scenes set
// them. The sprites, clips and sounds are placeholders: blank named sprites, and clips that only
// carry the animation events the scripts wait for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the game's scene builders with Engine and holds the helpers they share. Each builder
/// creates objects by name, sets their fields and links scripts to each other. Some objects are
/// passed to Engine.MakePrefab.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// Each builder is passed to Engine.AddScene as a delegate under the scene's name. Host loads
    /// Scene_Menu right after calling this.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Scene_Menu", BuildMenu);
        Engine.AddScene("Load", () => Obj("Loader").AddComponent<LoadSceneBehaviour>());
        Engine.AddScene("Scene_Game", BuildGame);
    }

    /// <summary>
    /// A null parent makes the object a root. SetParent with false keeps local values, and the
    /// position is set after parenting, so x and y are local to the parent and z is 0. SetActive
    /// runs last, so an object built with active: false, such as GameOver, exists but stays hidden
    /// until something activates it.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        if (tag != null) go.tag = tag;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Returns the same object it was given, so it can be used inline in an assignment or as an
    /// argument.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        Engine.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// Builds a new sprite from the given name. The Lanche, Refri and intro sprite objects pass
    /// null here.
    /// </summary>
    static SpriteRenderer Renderer(GameObject go, string sprite)
    {
        var r = go.AddComponent<SpriteRenderer>();
        r.sprite = new Sprite(sprite);
        return r;
    }

    static Text Text(GameObject go, string text = "")
    {
        var t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Image(GameObject go, string sprite)
    {
        var i = go.AddComponent<Image>();
        i.sprite = new Sprite(sprite);
        return i;
    }

    /// <summary>
    /// trigger chooses between a trigger collider and a solid one. enabled false makes the collider
    /// start disabled, as for the pipe triggers and the gears' box.
    /// </summary>
    static BoxCollider2D Collider(GameObject go, bool trigger, bool enabled = true)
    {
        var c = go.AddComponent<BoxCollider2D>();
        c.isTrigger = trigger;
        c.enabled = enabled;
        return c;
    }

    /// <summary>
    /// Clips are added in the given order. With no clips, as for the menu character or the alarms,
    /// the Animator has none registered.
    /// </summary>
    static Animator Anim(GameObject go, params AnimationClip[] clips)
    {
        var a = go.AddComponent<Animator>();
        foreach (var clip in clips) a.AddClip(clip);
        return a;
    }

    /// <summary>A placeholder clip; each event is (time, function, int parameter).</summary>
    static AnimationClip Clip(string name, float length, string trigger, params (float, string, int)[] events) => new AnimationClip
    {
        name = name,
        length = length,
        trigger = trigger,
        entry = trigger == null,
        events = events.Select(e => new AnimationEvent { time = e.Item1, functionName = e.Item2, intParameter = e.Item3 }).ToList()
    };

    /// <summary>Sets a [SerializeField] field, as the scene file does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Sets the two serialized fields on each puzzle built here. The damage per second is 0.01 for
    /// the pipes, 0.02 for gears, cups, globes and seesaw, and 0.03 for the check-in room.
    /// </summary>
    static void Puzzle(object puzzle, SectorBehaviour sector, float damagePerSecond)
    {
        // Set looks fields up by exact name on the runtime type, so a renamed field makes GetField
        // return null and SetValue throw.
        Set(puzzle, "m_sector", sector);
        Set(puzzle, "m_damagePerSecond", damagePerSecond);
    }

    /// <summary>
    /// The menu scene has the menu script, a character driven by CharacterMotion, and a camera that
    /// follows the character.
    /// </summary>
    static void BuildMenu()
    {
        Obj("Menu").AddComponent<MainMenuBehaviour>();
        var character = Obj("Character");
        Anim(character);
        character.AddComponent<CharacterMotion>();
        var camera = Obj("Main Camera", tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<ResizeCamera>();
        var follow = camera.AddComponent<Follow>();
        follow.target = character.transform;
        // The camera sits one unit above the character and ten units behind it on z.
        follow.offset = new Vector3(0, 1, -10);
    }

    /// <summary>
    /// Builds the scene in dependency order: camera and canvases, player prefabs, map, BigG, then
    /// the six sectors and their puzzles. GameController and DifficultyBehaviour come last, because
    /// they take references to objects built earlier. The back-references at the end close the
    /// loops between controller, BigG, game-over canvas and hearts.
    /// </summary>
    static void BuildGame()
    {
        var camera = Obj("Main Camera", tag: "MainCamera");
        // Ten units back on z, matching the menu camera's follow offset.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<ResizeCamera>();
        // The Zoom clip has no events. It loops once the ZoomBigG trigger fires, and
        // GameController receives this Animator as cameraAnimator.
        var cameraAnimator = Anim(camera, new AnimationClip { name = "Zoom", length = 1, trigger = "ZoomBigG", loop = true });
        var shake = camera.AddComponent<CameraShakeBehaviour>();

        var gameCanvas = Obj("GameCanvas");
        var heath = gameCanvas.AddComponent<HeathBehaviour>();
        // Range(1, 3) yields 1, 2 and 3, giving Heart1 to Heart3, in that order in lifeBar.
        heath.lifeBar = Enumerable.Range(1, 3).Select(i => Image(Obj("Heart" + i, gameCanvas), "heart").gameObject).ToArray();

        // Starts inactive. CountDownBehaviour hears the clip's ticks through
        // AnimationDelegateBehaviour, not through the Animator directly.
        var countObject = Obj("CountDown", active: false);
        // A null trigger makes this an entry clip (entry is trigger == null), so it starts as soon
        // as the object is active. With loop set, FireEvent(0) fires again at the end of each
        // one-second pass.
        var countClip = Clip("Count", 1, null, (1, "FireEvent", 0));
        countClip.loop = true;
        Anim(countObject, countClip);
        var countEvents = countObject.AddComponent<AnimationDelegateBehaviour>();
        // One callback matches the single FireEvent parameter 0. The lanche intro below uses two
        // callbacks for parameters 0 and 1.
        countEvents.numOfCallbacks = 1;
        var countDown = countObject.AddComponent<CountDownBehaviour>();
        countDown.animator = countEvents;
        countDown.countFrom = 3;
        countDown.lbl_numbers = new[] { Text(Obj("Number", countObject)) };

        var gameOverObject = Obj("GameOver", active: false);
        var gameOver = gameOverObject.AddComponent<GameOverCanvasBehaviour>();
        gameOver.txt_total_lanches = Text(Obj("Total", gameOverObject));
        gameOver.lbl_infoText = Text(Obj("Info", gameOverObject), "PRESS START");

        var tutorial = Renderer(Obj("Tutorial"), "tutorial");
        var tooltipCanvas = Obj("TooltipCanvas");
        // Both tooltip images become prefabs that each TooltipBehaviour creates into the shared
        // TooltipCanvas.
        var tooltipPrefab = Prefab(Image(Obj("Tooltip"), "tooltip_x").gameObject);
        var secondaryTooltipPrefab = Prefab(Image(Obj("SecondaryTooltip"), "tooltip_buttons").gameObject);
        // Anchors the tooltip on the object it is added to, at distance 1. Every puzzle, pipe and
        // globe tooltip in this scene comes from here.
        TooltipBehaviour Tooltip(GameObject go)
        {
            var t = go.AddComponent<TooltipBehaviour>();
            t.tooltipCanvas = tooltipCanvas;
            t.distance = 1;
            t.tooltipAnchor = go.transform;
            t.tooltipToCreate = tooltipPrefab;
            t.secondaryTooltip = secondaryTooltipPrefab;
            return t;
        }

        // Four players, each with an indicator and a spawn point. Spawn x is -3 + 2i, giving -3,
        // -1, 1 and 3, all at y 2.
        var players = new GameObject[4];
        var indicators = new GameObject[4];
        var spawns = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            players[i] = Obj("Player" + (i + 1), tag: "Player");
            Renderer(players[i], "player" + (i + 1));
            // A kinematic body with a solid collider. Host.Touch lifts only rigidbody objects like
            // these onto a Stage.
            players[i].AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Collider(players[i], false);
            var movement = players[i].AddComponent<PlayerMovementBehaviour>();
            // The interact script gets the movement script from the same object.
            players[i].AddComponent<PlayerInteractBehaviour>().movement = movement;
            Prefab(players[i]);
            indicators[i] = Obj("Indicator" + (i + 1));
            Image(indicators[i], "indicator" + (i + 1));
            // The indicator's offset is 1.5 units up.
            indicators[i].AddComponent<PlayerIndicatorBehaviour>().offset = new Vector3(0, 1.5f);
            Prefab(indicators[i]);
            spawns[i] = Obj("Spawn" + (i + 1), x: -3 + 2 * i, y: 2).transform;
        }

        var map = Obj("Map");
        // Tagged Stage, so Host.Touch lands bodies one unit above it, at y -3. floorCollider is
        // kept so the globes can start out touching it.
        var floor = Obj("Floor", map, y: -4, tag: "Stage");
        var floorCollider = Collider(floor, false);
        Collider(Obj("Platform", map, x: 8, y: 0, tag: "Stage"), false);
        Obj("PuzzleEvents", map).AddComponent<PuzzleEvents>();

        var bigGObject = Obj("BigG", map, y: 4);
        var bigG = bigGObject.AddComponent<BigGController>();
        // Eat and Drink are triggered by FoodArrive and DrinkArrive and call OnStartedEating at
        // 0.5 s. Each TakeDamage clip ends with OnTakeDamageEnds. Death has no trigger; it is
        // keyed to the int parameter Life with intBelow 1 and sends OnDeathAnimationEnds at 2 s.
        bigG.animator = Anim(bigGObject,
            Clip("Eat", 1.5f, "FoodArrive", (0.5f, "OnStartedEating", 0), (1, "PlayMunchSound", 0)),
            Clip("Drink", 1.5f, "DrinkArrive", (0.5f, "OnStartedEating", 0), (0.8f, "PlayDrinkSound1", 0), (1.2f, "PlayDrinkSound2", 0)),
            Clip("TakeDamageBurger", 1, "TakeDamageBurger", (1, "OnTakeDamageEnds", 0)),
            Clip("TakeDamageRefri", 1, "TakeDamageRefri", (1, "OnTakeDamageEnds", 0)),
            Clip("TakeDamageWaiting", 1, "TakeDamageWaiting", (1, "OnTakeDamageEnds", 0)),
            new AnimationClip { name = "Death", length = 2, intParameter = "Life", intBelow = 1, events = { new AnimationEvent { time = 2, functionName = "OnDeathAnimationEnds" } } });
        bigG.cameraShake = shake;
        bigG.heartAnimator = Anim(Obj("Heart", map, y: 4));
        // BigG and the sprite controller hold references to each other, and both are set here.
        var sprites = bigGObject.AddComponent<LanchesSpritesController>();
        bigG.spriteController = sprites;
        sprites.bigGController = bigG;
        sprites.lancheSprite = Renderer(Obj("Lanche", bigGObject), null);
        sprites.refriSprite = Renderer(Obj("Refri", bigGObject), null);
        // There is one entry per FatStuffsType value, each with three sprites named after the
        // value, so a value X gets X_0, X_1 and X_2. A new enum value gets its entry with no
        // change here.
        sprites.spritesByType = Enum.GetValues<BigGController.FatStuffsType>().Select(type => new LanchesSpritesController.SpritesByType
        {
            type = type,
            sprites = Enumerable.Range(0, 3).Select(i => new Sprite(type + "_" + i)).ToArray()
        }).ToArray();

        var intro = Obj("LancheIntro");
        // An entry clip that fires FireEvent(1) at 1 s and FireEvent(0) at 1.5 s, which is why
        // numOfCallbacks is 2.
        Anim(intro, Clip("Intro", 1.5f, null, (1, "FireEvent", 1), (1.5f, "FireEvent", 0)));
        var introEvents = intro.AddComponent<AnimationDelegateBehaviour>();
        introEvents.numOfCallbacks = 2;
        sprites.lancheIntro = intro.AddComponent<LancheIntro>();
        sprites.lancheIntro.animationBehaviour = introEvents;
        sprites.lancheIntro.lancheSprite = Image(Obj("Sprite", intro), null);
        sprites.lancheIntro.lancheName = new List<Text> { Text(Obj("Name", intro)) };
        Prefab(intro);

        var wallsObject = Obj("FatWalls", map);
        bigG.fatWallController = wallsObject.AddComponent<FatWallsController>();
        var particle = Prefab(Obj("Particle"));
        Renderer(particle, "particle");
        // Range(1, 3) with x = -8 + 4i puts the walls at -4, 0 and 4, at y -3. All start inactive
        // and share one particle prefab.
        bigG.fatWallController.fatWalls = Enumerable.Range(1, 3).Select(i =>
        {
            var w = Obj("Wall" + i, wallsObject, x: -8 + 4 * i, y: -3, active: false);
            var wall = w.AddComponent<FatWallBehaviour>();
            // OnExitAnimationEnd fires at the end of the 0.5 s Exit clip.
            wall.animator = Anim(w, Clip("Exit", 0.5f, "Exit", (0.5f, "OnExitAnimationEnd", 0)));
            wall.collider = Collider(w, false);
            wall.particlePrefab = particle;
            wall.renderers = new[] { Renderer(w, "fat_wall") };
            wall.firstDamage = new[] { Obj("FirstGlobe", w) };
            wall.secondDamage = new[] { Obj("SecondGlobe", w) };
            return wall;
        }).ToArray();

        // Sector x is -15 + 5 × index, so sectors 1 to 6 sit at -10, -5, 0, 5, 10 and 15. Each
        // gets a life bar, an alarm, a hidden damage feedback and a blinking sprite named sector
        // plus its index.
        SectorBehaviour Sector(int index)
        {
            var s = Obj("Sector" + index, map, x: -15 + 5 * index);
            var sector = s.AddComponent<SectorBehaviour>();
            sector.sectorIndex = index;
            var barObject = Obj("LifeBar", s, y: 2);
            var bar = barObject.AddComponent<PuzzleLifeBarBehaviour>();
            bar.lifeBar = Renderer(Obj("Bar", barObject), "life_bar");
            bar.number = Obj("Number", barObject);
            bar.txt_number = Text(bar.number);
            bar.numberAnimator = Anim(bar.number);
            // m_lifeBar and m_damageFeedback are serialized fields, so they are filled through
            // Set.
            Set(sector, "m_lifeBar", bar);
            var alarm = Obj("Alarm", s, y: 3);
            Anim(alarm);
            sector.alarm = alarm.AddComponent<AlarmBehaviour>();
            var feedback = Obj("DamageFeedback", s, active: false);
            // An entry clip: OnShakeTime at 0.3 s, then OnAnimationEnd at 1 s. It plays whenever
            // the feedback object is active.
            Anim(feedback, Clip("Damage", 1, null, (0.3f, "OnShakeTime", 0), (1, "OnAnimationEnd", 0)));
            Set(sector, "m_damageFeedback", feedback.AddComponent<DamageFeedbackBehaviour>());
            var blink = Obj("DamageBlink", s).AddComponent<PuzzleDamageBlinkBehaviour>();
            blink.m_sector = sector;
            blink.spritesToFlash = new[] { Renderer(blink.gameObject, "sector" + index) };
            return sector;
        }

        // 1: two pipe puzzles; a dying sector plays its dead puzzle.
        var sector1 = Sector(1);
        // Builds one pipe puzzle with its trigger area at x = 2n - 3, that is -1 for n 1 and 1 for
        // n 2, inside sector 1.
        PuzzlePipeBehaviour Pipes(int n)
        {
            var p = Obj("Pipes" + n, sector1.gameObject, x: 2 * n - 3);
            Collider(p, true);
            var puzzle = p.AddComponent<PuzzlePipeBehaviour>();
            Puzzle(puzzle, sector1, 0.01f);
            puzzle.tooltip = Tooltip(p);
            puzzle.startingLayer = 1;
            // Three pipe places at local y 0, 0.5 and 1, and four hidden blood renderers.
            Set(puzzle, "pipePlaces", Enumerable.Range(0, 3).Select(i => Obj("Place" + i, p, y: 0.5f * i).transform).ToArray());
            Set(puzzle, "blood", Enumerable.Range(0, 4).Select(i => Renderer(Obj("Blood" + i, p, active: false), "blood").gameObject).ToArray());
            puzzle.pipesOnTheGround = new List<PipeBehaviour>();
            // The front of pipesHeld stands on the highest place.
            puzzle.pipesHeld = Enumerable.Range(0, 3).Select(i =>
            {
                // Pipe i sits at y 0.5 × (2 - i): pipe 0 at 1, pipe 1 at 0.5, pipe 2 at 0. Pipes
                // are children of the sector, not of the puzzle, and their triggers start
                // disabled.
                var o = Obj("Pipe" + n + "_" + i, sector1.gameObject, x: 2 * n - 3, y: 0.5f * (2 - i));
                var pipe = o.AddComponent<PipeBehaviour>();
                pipe.puzzleBehaviour = puzzle;
                pipe.renderer = Renderer(o, "pipe");
                pipe.collectbleInfo = new CollectbleInfo();
                pipe.trigger = Collider(o, true, false);
                pipe.rigidbody = o.AddComponent<Rigidbody2D>();
                pipe.rigidbody.bodyType = RigidbodyType2D.Kinematic;
                pipe.tooltip = Tooltip(o);
                return pipe;
            }).ToList();
            return puzzle;
        }
        var pipes = new[] { Pipes(1), Pipes(2) };
        // Added to the sector object itself. Its dead-puzzle delegate waits for one FireEvent(0)
        // from the hidden Dead clip.
        var pipesDie = sector1.gameObject.AddComponent<PuzzlePipeDieBehaviour>();
        pipesDie.sector = sector1;
        var dead = Obj("DeadPuzzle", sector1.gameObject, active: false);
        Anim(dead, Clip("Dead", 1, null, (1, "FireEvent", 0)));
        pipesDie.deadPuzzle = dead.AddComponent<AnimationDelegateBehaviour>();
        pipesDie.deadPuzzle.numOfCallbacks = 1;
        pipesDie.staticSprites = Renderer(Obj("StaticSprites", sector1.gameObject), "pipes").gameObject;

        // 2: gears.
        var sector2 = Sector(2);
        // Gear centres sit at local x 0 to 3 and the stand point one unit below. The box collider
        // starts disabled; the button-letter sprites A, B, X and Y are given as separate fields.
        var gearsObject = Obj("Gears", sector2.gameObject);
        var gears = gearsObject.AddComponent<PuzzleGearBehaviour>();
        Puzzle(gears, sector2, 0.02f);
        gears.animator = Anim(Obj("Sprite", gearsObject));
        gears.tooltip = Tooltip(gearsObject);
        gears.playerStandPoint = Obj("StandPoint", gearsObject, y: -1).transform;
        gears.normalSprite = new Sprite("gear");
        gears.correctSprite = new Sprite("gear_correct");
        gears.wrongSprite = new Sprite("gear_wrong");
        gears.aSprite = new Sprite("A");
        gears.bSprite = new Sprite("B");
        gears.xSprite = new Sprite("X");
        gears.ySprite = new Sprite("Y");
        gears.gearsCenters = Enumerable.Range(0, 4).Select(i => Renderer(Obj("Gear" + i, gearsObject, x: i), "gear")).ToArray();
        gears.boxCollider = Collider(gearsObject, true, false);

        // 3: cups.
        var sector3 = Sector(3);
        var cupsObject = Obj("Cups", sector3.gameObject);
        Collider(cupsObject, true);
        var cups = cupsObject.AddComponent<PuzzleFatLevelsBehaviour>();
        Puzzle(cups, sector3, 0.02f);
        cups.animator = Anim(Obj("Sprite", cupsObject));
        cups.tooltip = Tooltip(cupsObject);
        cups.playerStayTransform = Obj("StayPoint", cupsObject, y: -1).transform;
        cups.normalLine = new Sprite("line");
        cups.correctLine = new Sprite("line_correct");
        (SpriteRenderer, Transform, Transform, SpriteRenderer) Cup(string side, float x)
        {
            // The content is scaled to half height. Top and Line sit 0.5 above at the same x, so
            // the left cup (x -1) and right cup (x 1) each return content renderer, content
            // transform, top transform and line renderer, in the order the deconstruction assigns
            // them.
            var content = Obj(side + "Content", cupsObject, x: x);
            content.transform.localScale = new Vector3(1, 0.5f, 1);
            return (Renderer(content, "fat"), content.transform, Obj(side + "Top", cupsObject, x, 0.5f).transform,
                Renderer(Obj(side + "Line", cupsObject, x, 0.5f), "line"));
        }
        (cups.leftCup, cups.leftCupTransform, cups.leftTopTransform, cups.leftLine) = Cup("Left", -1);
        (cups.rightCup, cups.rightCupTransform, cups.rightTopTransform, cups.rightLine) = Cup("Right", 1);

        // 4: red globes, held until food releases them; they walk once they land on the floor.
        var sector4 = Sector(4);
        var globesObject = Obj("Globes", sector4.gameObject);
        Collider(globesObject, true);
        var globes = globesObject.AddComponent<PuzzleGlobeBehaviour>();
        Puzzle(globes, sector4, 0.02f);
        globes.animator = Anim(Obj("Sprite", globesObject));
        globes.tooltip = Tooltip(globesObject);
        globes.runningGlobes = new List<RedglobeBehaviour>();
        // 1600 samples at 8000 Hz in one channel make a 0.2 s clip, shared by all three globes.
        var walk = AudioClip.Create("Walk", 1600, 1, 8000, false);
        globes.heldGlobes = Enumerable.Range(1, 3).Select(i =>
        {
            // Range(1, 3) with x = i - 2 places the globes at -1, 0 and 1. All start inactive.
            var o = Obj("Globe" + i, sector4.gameObject, x: i - 2, active: false);
            Renderer(o, "red_globe");
            var globe = o.AddComponent<RedglobeBehaviour>();
            globe.rigidbody = o.AddComponent<Rigidbody2D>();
            globe.rigidbody.bodyType = RigidbodyType2D.Kinematic;
            // Registers each globe's solid collider as already touching the floor.
            Engine.Touch(Collider(o, false), floorCollider);
            globe.pathAI = o.AddComponent<PathFindAI>();
            globe.puzzleBehaviour = globes;
            globe.collectbleInfo = new CollectbleInfo();
            globe.walkSE = walk;
            // An entry clip that loops, calling PlayWalkSound every 0.5 s.
            globe.animator = Anim(o, new AnimationClip { name = "Walk", length = 0.5f, entry = true, loop = true, events = { new AnimationEvent { time = 0.5f, functionName = "PlayWalkSound" } } });
            // The tooltip sits on a child with its own trigger, separate from the globe's solid
            // collider.
            var tooltip = Obj("Tooltip", o);
            Collider(tooltip, true);
            globe.tooltip = Tooltip(tooltip);
            return globe;
        }).ToList();

        // 5: seesaw, its two globules starting inside their areas.
        var sector5 = Sector(5);
        // Tagged Stage, so Host.Touch lands players on the seesaw's solid collider, which is also
        // its playerPlataform.
        var seesawObject = Obj("Seesaw", sector5.gameObject, y: -3, tag: "Stage");
        var seesaw = seesawObject.AddComponent<PuzzleSeesawBehaviour>();
        Puzzle(seesaw, sector5, 0.02f);
        seesaw.playerPlataform = Collider(seesawObject, false);
        seesaw.seesawMiddle = seesawObject.transform;
        seesaw.animator = Anim(Obj("Sprite", seesawObject));
        var seesawTooltip = Obj("Tooltip", seesawObject);
        Collider(seesawTooltip, true);
        seesaw.tooltip = Tooltip(seesawTooltip);
        seesaw.globules = Enumerable.Range(1, 2).Select(i =>
        {
            // x = 3i - 4.5 puts area and globule 1 at -1.5 and pair 2 at 1.5, both at y -2.
            // Engine.Touch then records each globule inside its own trigger area.
            var area = Obj("Area" + i, sector5.gameObject, x: 3 * i - 4.5f, y: -2);
            area.AddComponent<SeesawGlobuleTriggerBehaviour>().seesaw = seesaw;
            var globule = Obj("Globule" + i, sector5.gameObject, x: 3 * i - 4.5f, y: -2, tag: "SeesawGlobule");
            Renderer(globule, "globule");
            Anim(globule);
            globule.AddComponent<SeesawGlobuleBehaviour>().seesaw = seesaw;
            Engine.Touch(Collider(globule, false), Collider(area, true));
            return globule;
        }).ToArray();

        // 6: check-in room with a button for each player and the informative text.
        var sector6 = Sector(6);
        var roomObject = Obj("CheckInRoom", sector6.gameObject);
        var room = roomObject.AddComponent<CheckInRoomBehaviour>();
        Puzzle(room, sector6, 0.03f);
        room.animator = Anim(Obj("Sprite", roomObject));
        room.bigGController = bigG;
        // Starts hidden. Its Enter and Exit clips run only on their triggers, ending with
        // OnEnterEnd and OnExitEnd at 0.5 s.
        var info = Obj("InformativeText", sector6.gameObject, y: 3, active: false);
        room.infoTextBehaviour = info.AddComponent<InformativeTextBehaviour>();
        room.infoTextBehaviour.animator = Anim(info, Clip("Enter", 0.5f, "Enter", (0.5f, "OnEnterEnd", 0)), Clip("Exit", 0.5f, "Exit", (0.5f, "OnExitEnd", 0)));
        room.infoTextBehaviour.lbl_infoText = Text(Obj("Text", info));
        Set(room, "m_buttons", Enumerable.Range(0, 4).Select(i =>
        {
            // Four buttons, one per player index 0 to 3, at x 0, 1.5, 3 and 4.5. Each has a
            // trigger, a solid Stage platform child and a monitor one unit up.
            var o = Obj("Button" + i, roomObject, x: 1.5f * i);
            var button = o.AddComponent<CheckInButtonBehaviour>();
            button.room = room;
            button.index = i;
            button.trigger = Collider(o, true);
            button.collider = Collider(Obj("Platform", o, tag: "Stage"), false);
            button.button = Renderer(o, "button");
            button.monitor = Renderer(Obj("Monitor", o, y: 1), "screen");
            button.normalScreen = new Sprite("screen");
            button.correctScreen = new Sprite("screen_correct");
            button.wrongScreen = new Sprite("screen_wrong");
            button.normalButton = new Sprite("button");
            button.disabledButton = new Sprite("button_disabled");
            button.pressedButton = new Sprite("button_pressed");
            return button;
        }).ToArray());

        var controllerObject = Obj("GameController");
        var controller = controllerObject.AddComponent<GameController>();
        controller.map = map;
        controller.bigG = bigG;
        controller.gameCanvas = gameCanvas;
        controller.countDownCanvas = countDown;
        controller.gameOverCanvas = gameOver;
        controller.cameraAnimator = cameraAnimator;
        controller.tutorialImage = tutorial;
        controller.playersPrefabs = players;
        controller.playerIndicators = indicators;
        controller.playersSpanws = spawns;
        var difficulty = controllerObject.AddComponent<DifficultyBehaviour>();
        // Both pipe puzzles are passed together as an array.
        difficulty.pipeBehaviour = pipes;
        difficulty.gearBeahaviour = gears;
        difficulty.fatLevelBehavior = cups;
        difficulty.globeBehaviour = globes;
        difficulty.seesawBehaviour = seesaw;
        bigG.controller = controller;
        gameOver.controller = controller;
        heath.m_bigGController = bigG;
    }
}
