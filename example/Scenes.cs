/*
 * Builds every scene and prefab of the game in code and hands Host a builder for each, under the
 * names the scripts load. Register runs once and passes builders rather than running them, so
 * objects are only made when Host calls a builder. Scene builders create the managers with Obj,
 * wire their inspector fields to child objects, and reach prefabs through Resources.Load by the
 * names RegisterPrefabs used. Small helpers (Obj, Box, Sprite, Text, Label, NguiButton) stack the
 * parts of one object: a named, tagged, positioned object, then a collider, a sprite or a text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rooster;
using UnityEngine;

/// <summary>
/// Does the engine's part of the game's scenes: builds each scene and prefab in code, with the
/// components, inspector values and wiring the scripts read. Art is only names.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Side of one grid cell in world units. At, the collider sizes and Commands.Field all measure
    /// in it, so a block 0.32 wide fills exactly one cell.
    /// </summary>
    public const float Cell = 0.32f;
    /// <summary>
    /// Cells per side of the playing grid. It must match the 13 rows and 13 columns of Layout,
    /// which Stage reads as Layout[row][column]; Commands.Field adds 2 for its border.
    /// </summary>
    public const int Size = 13;

    /// <summary>
    /// One stage layout serves every level: B brick, S stone, ~ water, : ice, C castle brick,
    /// H the base, P the player's spawn; enemies arrive at the three corners and middle of row 0.
    /// </summary>
    public static readonly string[] Layout =
    {
        ".............",
        ".B.B.B.B.B.B.",
        ".B.B.B.B.B.B.",
        ".B.B.BSB.B.B.",
        ".B.B.B.B.B.B.",
        ".....B.B.....",
        "S.BB.....BB.S",
        "~~...B.B...~~",
        ".B.B.BBB.B.B.",
        ".B.BSB.B.B.B.",
        ".B.BB...BB.B.",
        ".B...CCC...B.",
        ".~::PCHC.....",
    };

    static readonly string[] Musics = { "main_menu", "main_music" };
    static readonly string[] Sounds =
    {
        "UI_button", "battle_city", "buzz_boss", "buzz_enemy", "buzz_steel", "clock", "eat_bonus", "explosion_castle",
        "gameover", "life", "pause", "shoot", "shovel", "show_bonus", "statistic",
    };
    /// <summary>
    /// Each name must equal a BonusType member, because the prefab builder turns it into the enum
    /// with Enum.Parse; the prefab is registered as "[Bonus]" plus the name.
    /// </summary>
    static readonly string[] BonusNames = { "Bomb", "Clock", "Gun", "Life", "ProtectCastle", "ProtectTank", "Ship", "Star" };
    /// <summary>
    /// Set by the first Register call, so scenes and prefabs are handed to Host only once per
    /// process, however often Commands.Start runs.
    /// </summary>
    static bool registered;

    /// <summary>
    /// The world position of a cell's centre; row 0 is the top.
    /// </summary>
    public static Vector3 At(float column, float row)
    {
        // Column and row 6 map to the origin, so the grid is centred on (0, 0): At(0, 0) is
        // (-1.92, 1.92) and At(12, 12) is (1.92, -1.92). Commands.Field inverts this with round(x
        // / Cell) + 7 and 7 - round(y / Cell), the extra 1 being its border.
        return new Vector3((column - 6) * Cell, (6 - row) * Cell);
    }

    public static void Register()
    {
        if (registered)
        {
            return;
        }
        registered = true;
        RegisterPrefabs();
        Host.AddScene("MenuScene", MenuScene);
        Host.AddScene("MapScene", MapScene);
        // This scene needs only the services and one label.
        Host.AddScene("MoreGameLandscape", () => {
            Services();
            Label("txtMoreGames", null, "More games");
        });
        Host.AddScene("MainGameScene", MainGameScene);
    }

    static void MenuScene()
    {
        // Every scene builder begins with Services, so each loaded scene has its own sound, ad and
        // analytics managers.
        Services();
        var config = Obj("RConfigManager").AddComponent<RConfigManager>();
        config.InitFacebook = true;
        config.InitGCM = true;
        config.googleProject = "000000000000";
        config.oneSignalId = "00000000-0000-0000-0000-000000000000";
        var menu = Obj("MenuManager").AddComponent<MenuManager>();
        // Each label is a child of its button, so Commands.Find matches a button by its own name
        // or by the label text it shows: "click High Score" reaches the HighScore button.
        Label("txtPlay", NguiButton("Play", menu.gameObject, menu.OnClickPlay), "Play");
        Label("txtHighScore", NguiButton("HighScore", menu.gameObject, menu.OnClickHighScore), "High Score");
        // The music and sound labels start empty and are handed to MenuManager through txtMusic
        // and txtSound, so their text comes from that script.
        menu.txtMusic = Label("txtMusic", NguiButton("Music", menu.gameObject, menu.OnClickMusic), "");
        menu.txtSound = Label("txtSound", NguiButton("Sound", menu.gameObject, menu.OnClickSound), "");
    }

    static void MapScene()
    {
        Services();
        var map = Obj("MapManager").AddComponent<MapManager>();
        // The name matches the MapItem prefab registered in RegisterPrefabs; the grid given to
        // MapManager holds at most five items per line.
        map.itemLevel = Resources.Load<GameObject>("MapItem");
        map.gridMain = Obj("Grid", map.gameObject).AddComponent<UIGrid>();
        map.gridMain.maxPerLine = 5;
        Label("txtBack", NguiButton("Back", map.gameObject, map.OnClickBack), "Back");
    }

    static void MainGameScene()
    {
        Services();
        Obj("Main Camera", null, 0, 0, "MainCamera").AddComponent<CameraManager>();
        Obj("DPad").AddComponent<ETCDPad>();

        var controller = Obj("GameController").AddComponent<GameController>();
        controller.buttonFire = Obj("Fire", controller.gameObject).AddComponent<tk2dButton>();
        // The four direction highlights start inactive and reach GameController through these
        // fields.
        controller.activeUp = Obj("ActiveUp", controller.gameObject, active: false);
        controller.activeDown = Obj("ActiveDown", controller.gameObject, active: false);
        controller.activeLeft = Obj("ActiveLeft", controller.gameObject, active: false);
        controller.activeRight = Obj("ActiveRight", controller.gameObject, active: false);

        var manager = Obj("GameManager").AddComponent<GameManager>();
        manager.txtLife = Text("txtLife", manager.gameObject, "");
        manager.txtStage = Text("txtStage", manager.gameObject, "");
        manager.txtSlient = Text("txtSlient", manager.gameObject, "");
        manager.txtSlient.gameObject.SetActive(false);
        // The player's spawn is At(4, 12), the cell marked P in the last row of Layout. Stage has
        // no case for P, so that cell stays empty and only this SpawnTank marks it.
        manager.spawnTankPlayer = Spawn("SpawnPlayer", manager.gameObject, At(4, 12), "Untagged");
        manager.tankPlayerPref = Resources.Load<GameObject>("TankPlayer");
        manager.stonePref = Resources.Load<GameObject>("Stone");
        manager.brickcastlePref = Resources.Load<GameObject>("BrickCastle");
        manager.gridEnemy = Obj("GridEnemy", manager.gameObject).AddComponent<UIGrid>();
        manager.gridEnemy.maxPerLine = 2;
        // One enemy-counter sprite per arrival: 20, the length of the order list in
        // RegisterPrefabs. With two per line the grid has ten rows.
        for (int i = 0; i < 20; i++)
        {
            Obj("NumEnemy", manager.gridEnemy.gameObject, 0, 0, "NumEnemy").AddComponent<UISprite>().spriteName = "num_enemy";
        }

        var ui = Obj("UIMainGameManager").AddComponent<UIMainGameManager>();
        ui.btnPause = Obj("Pause", ui.gameObject).AddComponent<tk2dButton>();
        // Each popup starts inactive, with its buttons and texts as its children.
        ui.popupStartGame = Obj("PopupStartGame", ui.gameObject, active: false);
        ui.popupStartGame.AddComponent<PopupStartGame>().txtStage = Text("txtStage", ui.popupStartGame, "");
        ui.popupGameOver = Obj("PopupGameover", ui.gameObject, active: false);
        var gameOver = ui.popupGameOver.AddComponent<PopupGameover>();
        Text("txtGameOver", ui.popupGameOver, "GAME OVER");
        gameOver.buttonRestart = Obj("Restart", ui.popupGameOver).AddComponent<tk2dButton>();
        // The game-over and pause popups each hold a button named Quit. Commands.Find takes the
        // first control with the name among Host.ActiveObjects, so which one "click Quit" reaches
        // depends on which popup that yields first.
        gameOver.buttonQuit = Obj("Quit", ui.popupGameOver).AddComponent<tk2dButton>();
        ui.popupPause = Obj("PopupPause", ui.gameObject, active: false);
        var pause = ui.popupPause.AddComponent<PopupPause>();
        Text("txtPause", ui.popupPause, "PAUSE");
        pause.btnResume = Obj("Resume", ui.popupPause).AddComponent<tk2dButton>();
        pause.btnMaps = Obj("Maps", ui.popupPause).AddComponent<tk2dButton>();
        pause.btnQuit = Obj("Quit", ui.popupPause).AddComponent<tk2dButton>();
        ui.popupVictory = Obj("PopupVictory", ui.gameObject, active: false);
        var victory = ui.popupVictory.AddComponent<PopupVictory>();
        // The texts are made in order 1 to 5 and assigned by index: rows[0] is txtTankGroup1 and
        // points[4] is txtPtsTankGroup5.
        var rows = Enumerable.Range(1, 5).Select(i => Text("txtTankGroup" + i, ui.popupVictory, "")).ToArray();
        var points = Enumerable.Range(1, 5).Select(i => Text("txtPtsTankGroup" + i, ui.popupVictory, "")).ToArray();
        victory.txtTankGroup1 = rows[0];
        victory.txtTankGroup2 = rows[1];
        victory.txtTankGroup3 = rows[2];
        victory.txtTankGroup4 = rows[3];
        victory.txtTankGroup5 = rows[4];
        victory.txtPtsTankGroup1 = points[0];
        victory.txtPtsTankGroup2 = points[1];
        victory.txtPtsTankGroup3 = points[2];
        victory.txtPtsTankGroup4 = points[3];
        victory.txtPtsTankGroup5 = points[4];
        victory.txtTotalPts = Text("txtTotalPts", ui.popupVictory, "");
    }

    static void RegisterPrefabs()
    {
        Host.AddPrefab("MapItem", () => {
            var go = Obj("MapItem");
            go.AddComponent<UISprite>();
            var item = go.AddComponent<MapItem>();
            item.txtLevel = Label("txtLevel", go, "");
            item.txtHighScore = Label("txtHighScore", go, "");
            return go;
        });
        // The Stone and BrickCastle prefabs are the same blocks Stage builds from Layout, placed
        // at the origin; GameManager gets them through stonePref and brickcastlePref.
        Host.AddPrefab("Stone", () => Box("Stone", null, Vector3.zero, Cell, "Stone", 9, false));
        Host.AddPrefab("BrickCastle", () => CastleBrick(null, Vector3.zero));
        Host.AddPrefab("BulletPlayer", () => Bullet<BulletPlayer>("BulletPlayer"));
        Host.AddPrefab("BulletEnemy", () => Bullet<BulletEnemy>("BulletEnemy"));
        Host.AddPrefab("HitBullet", () => Effect("HitBullet", 0.2f));
        for (int i = 1; i <= 6; i++)
        {
            // Copies i, since a C# for loop shares one variable across iterations. Without the
            // copy every builder would run after the loop, with i at 7, and make "Explosion7".
            int n = i;
            Host.AddPrefab("Explosion" + n, () => Effect("Explosion" + n, 0.5f));
        }
        Host.AddPrefab("BirdDestroy", () => Sprite(Obj("BirdDestroy"), "bird_destroy"));
        Host.AddPrefab("HudText", () => {
            var go = Obj("HudText");
            go.AddComponent<tk2dTextMesh>();
            return go;
        });
        Host.AddPrefab("Ship", () => Sprite(Obj("Ship"), "ship"));
        Host.AddPrefab("ProtectTank", () => Sprite(Obj("ProtectTank"), "protect_tank"));
        for (int i = 0; i < BonusNames.Length; i++)
        {
            // Declared inside the loop, so each builder keeps its own name. The bonus is a 0.28
            // trigger tagged Bonus, drawn as '+' by Commands.Field, and scores 500.
            string bonusName = BonusNames[i];
            Host.AddPrefab("[Bonus]" + bonusName, () => {
                var go = Sprite(Box("[Bonus]" + bonusName, null, Vector3.zero, 0.28f, "Bonus", 0, true), "bonus_" + bonusName);
                var bonus = go.AddComponent<Bonus>();
                bonus.bonusType = (BonusType)Enum.Parse(typeof(BonusType), bonusName);
                bonus.score = 500;
                return go;
            });
        }
        Host.AddPrefab("TankPlayer", () => {
            // Tank adds gunTip as child 0; zzz is added after it, so GetChild(0) below still finds
            // the gun tip.
            GameObject go = Tank("TankPlayer", "Player");
            var tank = go.AddComponent<TankPlayer>();
            tank.collisionMask = 1808;
            tank.prefixAnim = "player_1";
            tank.tierSecondPrefix = "player_2";
            tank.tierThirdPrefix = "player_3";
            tank.tierFourPrefix = "player_4";
            tank.bulletSpeed = 3;
            tank.tankSpeed = 1;
            tank.power = 1;
            tank.HP = 1;
            tank.fireRate = 0.3f;
            tank.gunTip = go.transform.GetChild(0);
            tank.zzz = Obj("zzz", go, active: false).AddComponent<ParticleSystem>();
            return go;
        });
        var enemies = new[]
        {
            Enemy("Enemy1", TankGroup.Group1, TierTank.Default, 1, false),
            Enemy("Enemy2", TankGroup.Group2, TierTank.SecondTier, 1, false),
            Enemy("Enemy3", TankGroup.Group3, TierTank.ThirdTier, 2, false),
            Enemy("Enemy4", TankGroup.Group4, TierTank.FourTier, 3, false),
            Enemy("EnemyBonus", TankGroup.Group5, TierTank.Default, 4, true),
        };
        // Which of the five each of the 20 arrivals is, in order.
        int[] order = { 0, 0, 1, 4, 0, 1, 2, 0, 4, 1, 2, 3, 0, 1, 4, 2, 3, 1, 2, 3 };
        // Shared by every LevelN builder: the first one to run builds the stage, and later calls,
        // for any level, return that same object.
        GameObject stage = null;
        for (int level = 1; level <= MapManager.MAX_LEVEL; level++)
        {
            // The order list draws Enemy1 five times, Enemy2 five, Enemy3 four, Enemy4 three and
            // EnemyBonus three, as the 4th, 9th and 15th arrivals.
            Host.AddPrefab("Level" + level, () => stage = stage ?? Stage(order.Select(i => enemies[i]).ToList()));
        }
    }

    static TankEnemy Enemy(string name, TankGroup group, TierTank tier, int hp, bool hasBonus)
    {
        TankEnemy tank = null;
        Host.AddPrefab(name, () => {
            GameObject go = Tank(name, "Enemy");
            tank = go.AddComponent<TankEnemy>();
            // The sprite prefix depends only on the group, and the tier prefixes extend it: for a
            // prefix "enemyN" the list holds, for t from 1 to 4, "enemyN_t_hp3" down to
            // "enemyN_t_hp1".
            string prefix = "enemy" + ((int)group + 1);
            tank.tankGroup = group;
            tank.tankId = name;
            tank.tierTank = tier;
            tank.HP = hp;
            tank.hasBonus = hasBonus;
            tank.power = 1;
            tank.fireRate = 1;
            tank.bulletSpeed = 2.5f;
            tank.tankSpeed = 0.8f;
            tank.BulletSpeedTierSecond = 3;
            tank.BulletSpeedTierThird = 3.5f;
            tank.BulletSpeedTierFour = 4;
            tank.TankSpeedTierSecond = 1;
            tank.TankSpeedTierThird = 1.2f;
            tank.TankSpeedTierFour = 1.4f;
            tank.prefixAnim = prefix;
            tank.prefixTierSecond = prefix + "_2";
            tank.prefixTierThird = prefix + "_3";
            tank.prefixTierFour = prefix + "_4";
            tank.prefixTierList = Enumerable.Range(1, 4).Select(t => new PrefixAnimTierTank
                { prefixHP3 = prefix + "_" + t + "_hp3", prefixHP2 = prefix + "_" + t + "_hp2", prefixHP1 = prefix + "_" + t + "_hp1" }).ToList();
            tank.gunTip = go.transform.GetChild(0);
            return go;
        });
        return tank;
    }

    static GameObject Stage(List<TankEnemy> tanks)
    {
        var root = Obj("Stage");
        // far is 14 cells, 4.48 units. Each wall is far + Cell long (15 cells, 4.8 units) and sits
        // one cell outside the grid, at row or column -1 or 13, so the four walls overlap at the
        // corners and close the field.
        float far = (Size + 1) * Cell;
        Box("WallTop", root, At(6, -1), new Vector2(far + Cell, Cell), "Wall", 10, false);
        Box("WallBottom", root, At(6, Size), new Vector2(far + Cell, Cell), "Wall", 10, false);
        Box("WallLeft", root, At(-1, 6), new Vector2(Cell, far + Cell), "Wall", 10, false);
        Box("WallRight", root, At(Size, 6), new Vector2(Cell, far + Cell), "Wall", 10, false);
        for (int row = 0; row < Size; row++)
        {
            for (int column = 0; column < Size; column++)
            {
                Vector3 at = At(column, row);
                // Dots and P place nothing; P is the player's spawn, which MainGameScene sets.
                switch (Layout[row][column])
                {
                    case 'B': Sprite(Box("Brick", root, at, Cell, "Brick", 8, false), "brick"); break;
                    case 'S': Sprite(Box("Stone", root, at, Cell, "Stone", 9, false), "stone"); break;
                    // Water is Untagged on layer 4, which is what Commands.Mark draws as '~'.
                    case '~': Sprite(Box("Water", root, at, Cell, "Untagged", 4, false), "water"); break;
                    // Ice is the only layout block with a trigger collider; Commands.Field draws
                    // it with the lowest priority, under anything on the same cell.
                    case ':': Sprite(Box("Ice", root, at, Cell, "Ice", 0, true), "ice"); break;
                    case 'C': CastleBrick(root, at); break;
                    case 'H':
                        // The base starts on sprite bird/0, drawn as H; Commands.Mark shows X once
                        // its sprite is bird/1.
                        var bird = Box("Bird", root, at, Cell, "Bird", 10, false).AddComponent<Bird>();
                        bird.BirdSprite = bird.gameObject.AddComponent<tk2dSprite>();
                        bird.BirdSprite.SetSprite("bird/0");
                        break;
                }
            }
        }
        // Enemy spawn points at columns 0, 6 and 12 of row 0.
        foreach (int column in new[] { 0, 6, 12 })
        {
            Spawn("SpawnTank", root, At(column, 0), "SpawnTank");
        }
        // The limits are the centres of the top-left and bottom-right cells, (-1.92, 1.92) and
        // (1.92, -1.92).
        Obj("LimitBegin", root, At(0, 0).x, At(0, 0).y, "LimitBegin");
        Obj("LimitEnd", root, At(12, 12).x, At(12, 12).y, "LimitEnd");
        // LevelManager takes the arrival list, and its presence is what makes Commands.Look print
        // the field.
        Obj("LevelManager", root).AddComponent<LevelManager>().tanks = tanks;
        return root;
    }

    static GameObject CastleBrick(GameObject stage, Vector3 at)
    {
        // The tagged parent sits on the cell and the brick at its local origin, so moving or
        // removing the parent moves or removes the brick. The prefab passes a null stage and the
        // origin.
        var parent = Obj("BrickCastleParent", stage, at.x, at.y, "BrickCastleParent");
        Sprite(Box("BrickCastle", parent, Vector3.zero, Cell, "BrickCastle", 8, false), "brick");
        return parent;
    }

    static void Services()
    {
        var go = Obj("Services");
        var sound = go.AddComponent<SoundManager>();
        // Clips carry only the names, in the order of Musics and Sounds.
        sound.musics = Musics.Select(n => new AudioClip(n)).ToList();
        sound.sounds = Sounds.Select(n => new AudioClip(n)).ToList();
        go.AddComponent<AdsManager>();
        go.AddComponent<AdmobManager>();
        go.AddComponent<StartAppManager>();
        go.AddComponent<GoogleAnalyticManager>();
    }

    static GameObject Tank(string name, string tag)
    {
        // The tank box is 0.28, smaller than a 0.32 cell, and the sprite is named after the
        // prefab.
        GameObject go = Sprite(Box(name, null, Vector3.zero, 0.28f, tag, 11, false), name);
        go.AddComponent<tk2dSpriteAnimator>();
        // Child 0 of every tank, 0.15 above its centre. TankPlayer and TankEnemy read it with
        // GetChild(0), so it must stay the first child added.
        Obj("gunTip", go, 0, 0.15f);
        return go;
    }

    static GameObject Bullet<T>(string tag) where T : Bullet
    {
        // The tag doubles as the name, so BulletPlayer and BulletEnemy differ only by tag and
        // component; both are 0.26 triggers on layer 12.
        GameObject go = Sprite(Box(tag, null, Vector3.zero, 0.26f, tag, 12, true), "bullet/0");
        go.AddComponent<T>();
        return go;
    }

    static GameObject Effect(string name, float time)
    {
        GameObject go = Sprite(Obj(name), name);
        // HitBullet gets 0.2 and each of Explosion1 to Explosion6 gets 0.5.
        go.AddComponent<Explosion>().time = time;
        return go;
    }

    static SpawnTank Spawn(string name, GameObject parent, Vector3 at, string tag)
    {
        var spawn = Obj(name, parent, at.x, at.y, tag).AddComponent<SpawnTank>();
        // The Appear child starts inactive; Commands.Field draws it as '@'.
        spawn.appear = Sprite(Obj("Appear", spawn.gameObject, active: false), "appear");
        return spawn;
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            // worldPositionStays false keeps the local values, so x and y below are relative to
            // the parent, or to the world when there is none.
            go.transform.SetParent(parent.transform, false);
        }
        go.transform.localPosition = new Vector3(x, y);
        // Deactivation comes last. Components added afterwards to an inactive object get their
        // Awake only once it is activated, per Unity.
        go.SetActive(active);
        return go;
    }

    static GameObject Box(string name, GameObject parent, Vector3 at, Vector2 size, string tag, int layer, bool trigger)
    {
        GameObject go = Obj(name, parent, at.x, at.y, tag);
        go.layer = layer;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    static GameObject Box(string name, GameObject parent, Vector3 at, float size, string tag, int layer, bool trigger)
    {
        // Square collider, size by size.
        return Box(name, parent, at, new Vector2(size, size), tag, layer, trigger);
    }

    static GameObject Sprite(GameObject go, string sprite)
    {
        go.AddComponent<tk2dSprite>().SetSprite(sprite);
        return go;
    }

    static tk2dTextMesh Text(string name, GameObject parent, string text)
    {
        var mesh = Obj(name, parent).AddComponent<tk2dTextMesh>();
        mesh.text = text;
        return mesh;
    }

    static UILabel Label(string name, GameObject parent, string text)
    {
        var label = Obj(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static GameObject NguiButton(string name, GameObject parent, EventDelegate.Callback onClick)
    {
        GameObject go = Obj(name, parent);
        // Commands.Click sends OnClick to controls that have no tk2dButton; the EventDelegate ties
        // the button to the manager method passed in.
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(onClick));
        return go;
    }
}
