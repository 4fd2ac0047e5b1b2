// The night scene, built in code as the engine's editor would hold it: the objects, names, tags,
// layers and inspector values that the scripts look up. Art and sound are blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class NightScene
{
    public static void Build(bool touch)
    {
        string[] names = { "Default", null, "Ignore Raycast", null, null, null, null, null, "Ground", "Windows", "Building", "Pocket", "NoCollision", "Ladder", "Stairs", "Player", "Enemy", "Clock" };
        names.CopyTo(Engine.layers, 0);
        for (int i = 0; i < 32; i++)
        {
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Pocket"), i);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("NoCollision"), i);
        }
        // Characters of one side pass each other; the player and the allies share the Player layer.
        foreach (string side in new[] { "Player", "Enemy" }) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(side), LayerMask.NameToLayer(side));
        // Enemies walk through clocks; only the player's side touches them.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Clock"), LayerMask.NameToLayer("Enemy"));

        // Prefabs and resources.
        Transform bulletHit = Prefab(BulletHit());
        Transform bulletHoles = Prefab(Make("BulletHoles", null, 0, 0, "Untagged", "NoCollision", typeof(ParticleGenerator), typeof(SpriteRenderer)));
        bulletHoles.GetComponent<ParticleGenerator>().spawningTime = 0.5f;
        Transform muzzleFlash = Prefab(Make("MuzzleFlash", null, 0, 0, "Untagged", "NoCollision", typeof(SpriteRenderer)));
        foreach (string name in new[] { "DieLiquid", "Explosion", "DamageWood", "DamageGlass" })
            Engine.resources[name] = Prefab(Make(name, null, 0, 0, "Untagged", "NoCollision", typeof(SpriteRenderer))).gameObject;
        GameObject particle = Make("DynamicParticle", null, 0, 0, "Untagged", "Ignore Raycast", typeof(DynamicParticle), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
        particle.GetComponent<CircleCollider2D>().radius = 0.05f;
        particle.GetComponent<Rigidbody2D>().mass = 0.01f;
        Engine.resources["LiquidPhysics/DynamicParticle"] = Prefab(particle).gameObject;

        Transform player = Prefab(Character("Player", "Player", "Player", Layer("Enemy") | Layer("Default"), bulletHoles, typeof(Player), typeof(Pocket), typeof(Platformer2DUserControl)));
        Make("Arm", player, 0.1f, 0.2f, "Untagged", "Player", typeof(ArmRotation));
        Set(player.GetComponent<PlatformerCharacter2D>(), "airControl", true);
        Transform enemy = Prefab(Enemy("Enemy", "Enemy", "Enemy", typeof(EnemyAI), bulletHoles));
        Transform littleEnemy = Prefab(Enemy("LittleEnemy", "Enemy", "Enemy", typeof(EnemyAI), bulletHoles));
        littleEnemy.GetComponent<Enemy>().smallCharacter = true;
        Transform ally = Prefab(Enemy("Ally", "Ally", "Player", typeof(AllyAI), bulletHoles));
        Set(ally.GetComponent<AllyAI>(), "tagsEnemy", new[] { "Enemy" });
        Set(ally.GetComponent<AllyAI>(), "tagNearestBakery", "DonutsBakeryDoors");
        Transform[] ingredients = new[] { "Flour", "Eggs", "Sugar", "Milk", "Yeast" }.Select(n =>
            Prefab(Box(Make(n, null, 0, 0, "Ingredient", "Default", typeof(Rigidbody2D), typeof(SpriteRenderer)), 0.4f, 0.4f))).ToArray();
        Transform clock = Prefab(Box(Make("Clock", null, 0, 0, "Clock", "Clock", typeof(SpriteRenderer)), 0.5f, 0.5f));
        int whatToHit = Layer("Default") | Layer("Ground") | Layer("Enemy");
        Transform trail = Prefab(Make("BulletTrail", null, 0, 0, "Untagged", "NoCollision", typeof(MoveTrail), typeof(SpriteRenderer)));
        Transform revolver = Prefab(Gun("Revolver", 0, 6, whatToHit, bulletHit, bulletHoles, muzzleFlash, trail));
        Transform tommyGun = Prefab(Gun("TommyGun", 10, 30, whatToHit, bulletHit, bulletHoles, muzzleFlash, trail));
        GameObject cart = Box(Make("Cart", null, 0, 0, "Cart", "Ground", typeof(Cart), typeof(Pocket), typeof(Rigidbody2D), typeof(AudioSource)), 1.6f, 0.6f);
        cart.GetComponent<Cart>().cartSound = Clip("cartSound");
        cart.GetComponent<Rigidbody2D>().mass = 5;
        Make("Pocket", cart.transform, 0, 0.5f, "Untagged", "Pocket", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().isKinematic = true;
        Prefab(cart);
        Transform achievementPrefab = Prefab(Message("Achievement")), achievementMessage = Prefab(Message("AchievementMessage")), upgradeMessage = Prefab(Message("UpgradeMessage"));

        // The scene.
        Transform start = Make("StartGamePoint", null, 0, 16).transform;
        Transform spawn = Make("SpawnPoint", null, 0, 1).transform;
        foreach (float x in new[] { 30f, 35f }) Make("EnemySpawnPoint", null, x, 1, "EnemySpawnPoint");
        foreach (float x in new[] { -20f, -12f, 12f, 18f }) Make("IngredientSpawnPoint", null, x, 1, "IngredientSpawnPoint");
        Make("AlliesSpawnPoint", null, -22, 1, "AlliesSpawnPoint");
        foreach (float x in new[] { -8f, 9f }) Make("ClocksSpawnPoint", null, x, 0.8f, "ClocksSpawnPoint");
        Make("UpgradesSpawnPoint", null, 2, 1, "UpgradesSpawnPoint");

        GameObject gm = Make("GM", null, 0, 0, "GM", "Default", typeof(GameMaster), typeof(Menu), typeof(GameStats), typeof(AchievementManager), typeof(UpgradeManager), typeof(MusicPlayer), typeof(AudioSource));
        GameMaster master = gm.GetComponent<GameMaster>();
        master.playerPrefab = player; master.spawnPoint = spawn; master.startGamePoint = start;
        master.Ingredients = ingredients; master.Enemies = new[] { enemy, littleEnemy }; master.Allies = new[] { ally }; master.Clocks = new[] { clock };
        master.storyMusic = Clip("storyMusic"); master.countdownSound = Clip("countdownSound");
        AchievementManager achievements = gm.GetComponent<AchievementManager>();
        achievements.achievementPrefab = achievementPrefab.gameObject; achievements.achievementMessage = achievementMessage.gameObject;
        achievements.sprites = new[] { Blank("locked") }; achievements.unlockedSprite = Blank("unlocked"); achievements.achievementSound = Clip("achievementSound");
        UpgradeManager upgrades = gm.GetComponent<UpgradeManager>();
        upgrades.Upgrades = new[] { revolver, cart.transform, tommyGun, ally };
        upgrades.upgradeMessage = upgradeMessage; upgrades.upgradeSprite = Blank("upgrade"); upgrades.upgradeSound = Clip("upgradeSound");
        gm.GetComponent<MusicPlayer>().music = new[] { Clip("night1"), Clip("night2"), Clip("night3") };
        Make("Animations", null, 0, 0, "Untagged", "Default", typeof(Animations));
        Make("Monster", null, 0, 0, "Untagged", "Default", typeof(Monster), typeof(AudioSource)).GetComponent<Monster>().growlSound = new[] { Clip("growl1"), Clip("growl2") };

        GameObject camera = Make("Main Camera", null, 0, 16, "MainCamera", "Default", typeof(Camera), typeof(Camera2DFollow), typeof(Parallaxing));
        camera.transform.localPosition = new Vector3(0, 16, -10);
        camera.GetComponent<Camera2DFollow>().target = start;
        camera.GetComponent<Parallaxing>().backgrounds = new[] { 5f, 10f }.Select(z =>
        {
            Transform t = Make("Background", null, 0, 5, "Untagged", "Default", typeof(SpriteRenderer)).transform;
            t.localPosition = new Vector3(0, 5, z);
            return t;
        }).ToArray();
        Make("AudioSource", camera.transform, 0, 0, "Untagged", "Default", typeof(AudioSource));

        // The street.
        Box(Make("Ground", null, 0, -0.5f, "Untagged", "Ground"), 100, 1);
        foreach (float x in new[] { -50f, 50f }) Box(Make("Wall", null, x, 5, "Untagged", "Ground"), 1, 10);
        Box(Make("Ladder", null, -46, 3, "Untagged", "Ladder"), 1, 6, true);
        Box(Make("Stairs", null, 44, 1, "Stairs", "Stairs"), 3, 2, true);
        Box(Make("Obstacle", null, -43, 0.4f, "Untagged", "Ground"), 1, 0.8f);
        Bakery("DonutsBakery", -25);
        Bakery("PaczkisBakery", 25);

        GameObject building = Box(Make("Building", null, -38, 3, "Untagged", "Building"), 6, 6, true);
        Make("BuildingCover", building.transform, 0, 0, "Untagged", "Building", typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 0, -3);
        Make("Window", building.transform, 0, 1, "Untagged", "Windows", typeof(SpriteRenderer));

        GameObject flat = Box(Make("Flat", null, 38, 2, "Untagged", "Ignore Raycast", typeof(FlatSystem), typeof(AudioSource)), 4, 4, true);
        flat.GetComponent<FlatSystem>().switchSound = Clip("switchSound");
        Make("Fog", flat.transform, 0, 0, "Untagged", "Ignore Raycast", typeof(SpriteRenderer));
        Make("LampLight", Make("Lamp", Make("Lamp", flat.transform, 0, 1.5f).transform).transform, 0, 0, "Untagged", "Default", typeof(Light));
        Make("Windows", flat.transform, 0, 0, "Untagged", "Windows", typeof(SpriteRenderer)).SetActive(false);
        Door("SideDoor", -6, false);
        Door("FrontDoor", 5, true);

        Box(Make("Bottle", null, 3, 0.25f, "Glass", "Default", typeof(Destructable), typeof(Rigidbody2D)), 0.2f, 0.5f);
        Box(Make("Crate", null, -3, 0.5f, "Wood", "Ground", typeof(Destructable), typeof(Rigidbody2D)), 1, 1);
        Box(Make("Spear", null, 7, 0.05f, "Weapon", "Default", typeof(Spear), typeof(Rigidbody2D), typeof(AudioSource)), 1f, 0.1f).GetComponent<Spear>().throwSound = Clip("throwSound");

        GameObject musician = Character("Musician", "Untagged", "Default", 0, null, typeof(MusicianAI));
        musician.transform.localPosition = new Vector3(15, 1, 0);
        Make("JumpPoint", musician.transform, 0.9f, 0);
        musician.GetComponent<MusicianAI>().jumpOnlyOver = Layer("Ground");
        Make("Instrument", null, 20, 0.5f, "Instrument");

        // One of each effect.
        Mesh quad = new Mesh { vertices = new[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1), new Vector3(1, 1) } };
        Make("Gradient", null, 0, 30, "Untagged", "Default", typeof(MeshFilter), typeof(Gradient)).GetComponent<MeshFilter>().mesh = quad;
        Make("CircleEdgeCollider", null, 3, 30, "Untagged", "Default", typeof(CircleEdgeCollider));
        var texture = new Texture2D(2, 2);
        texture.SetPixel(0, 0, Color.green); texture.SetPixel(1, 0, Color.white); texture.SetPixel(0, 1, Color.green); texture.SetPixel(1, 1, new Color(0, 0.5f, 0));
        GameObject pixels = Make("PixelSprite", null, 6, 30, "Untagged", "Default", typeof(SpriteRenderer));
        pixels.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 2, 2), Vector2.zero, 100);
        pixels.AddComponent<setPixel>();
        Make("ParticleSort", null, 9, 30, "Untagged", "Default", typeof(ParticleSystem), typeof(Renderer), typeof(ParticleSortLayerScript)).GetComponent<Renderer>().sortingOrder = 5;
        Make("FadingText", null, 12, 30, "Untagged", "Default", typeof(GUIText), typeof(fadingText));

        Interface();
        if (touch) foreach (string name in new[] { "CNJoystick", "CNJoystick2" }) Make(name, null, 0, 0, "Untagged", "Default", typeof(CNJoystick));
    }

    static void Interface()
    {
        Transform canvas = Make("GuiCanvas").transform;
        Transform hud = Make("Hud", Panel("Play", canvas)).transform;
        Transform info = Make("BakeryInfo", hud).transform;
        foreach (string n in new[] { "Flour", "Eggs", "Sugar", "Milk", "Yeast" }) Make(n, info, 0, 0, "BakeryInfo", "Default", typeof(Image));
        Label("ShowTime", hud).gameObject.AddComponent<AudioSource>();
        foreach (string n in new[] { "Donuts", "Paczkis", "ShowMessage" }) Label(n, hud, n == "ShowMessage" ? "" : "0");
        Panel("Story", canvas, "Long ago the Donuts bakery fed the whole town. Tonight the Paczkis come for it.");
        Transform restart = Panel("Restart", canvas);
        Transform stats = Make("Stats", restart).transform;
        foreach (string n in new[] { "Paczkis", "Donuts", "NewHighScore" }) Label(n, stats, n == "NewHighScore" ? "New high score!" : "");
        Transform message = Make("Message", restart).transform;
        foreach (string n in new[] { "Super", "Good", "Bad" }) Label("Text", Panel(n, message));
        Label("GameStatus", restart);
        Transform menu = Panel("Menu", canvas);
        foreach (string n in new[] { "Settings", "Credits", "RestartPrompt", "ResetPrompt", "QuitPrompt" }) Panel(n, menu);
        Make("General", Make("Mask", Panel("Achievements", menu)).transform);
        Make("SpecialMessageCanvas");
    }

    static int Layer(string name) => 1 << LayerMask.NameToLayer(name);

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged", string layer = "Default", params Type[] components)
    {
        var go = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        foreach (Type t in components) if (go.GetComponent(t) == null) go.AddComponent(t);
        return go;
    }

    static Transform Prefab(GameObject go)
    {
        Engine.Prefab(go);
        return go.transform;
    }

    static GameObject Box(GameObject go, float width, float height, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static AudioClip Clip(string name) => AudioClip.Create(name, 3 * 44100, 1, 44100, false);

    static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100);
        sprite.name = name;
        return sprite;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Transform Panel(string name, Transform parent, string title = null)
    {
        Transform panel = Make(name, parent).transform;
        panel.gameObject.AddComponent<Text>().text = title ?? name;
        return panel;
    }

    static GameObject Message(string name)
    {
        GameObject message = Make(name);
        Make("Title", message.transform, 0, 0, "Untagged", "Default", typeof(Text));
        Make("Description", message.transform, 0, 0, "Untagged", "Default", typeof(Text));
        Make("Icon", message.transform, 0, 0, "Untagged", "Default", typeof(Image));
        return message;
    }

    // A walking body as the characters share it: collider, body, sprite and the checks at its feet and head.
    static GameObject Character(string name, string tag, string layer, int attackMask, Transform holes, params Type[] scripts)
    {
        GameObject go = Box(Make(name, null, 0, 0, tag, layer, new[] { typeof(Rigidbody2D) }.Concat(scripts).Append(typeof(PlatformerCharacter2D)).ToArray()), 0.6f, 1.2f);
        go.GetComponent<Rigidbody2D>().fixedAngle = true;
        var character = go.GetComponent<PlatformerCharacter2D>();
        Set(character, "whatIsGround", (LayerMask)Layer("Ground"));
        Set(character, "whatIsLadder", (LayerMask)Layer("Ladder"));
        Set(character, "whatIsStairs", (LayerMask)Layer("Stairs"));
        GameObject sprite = Make("PlayerSprite", go.transform, 0, 0, "Untagged", layer, typeof(Animator), typeof(SpriteRenderer));
        string[] parameters = { "Ground", "Speed", "vSpeed", "Crouch", "Climb", "AttackRun", "Attack" };
        sprite.GetComponent<Animator>().parameters = parameters.Take(tag == "Player" ? 5 : 7).Select(p => new AnimatorControllerParameter { name = p }).ToArray();
        Make("GroundCheck", go.transform, 0, -0.65f);
        Make("CeilingCheck", go.transform, 0, 0.65f);
        if (holes == null) return go;
        GameObject attackArm = Make("AttackArm", go.transform, 0.2f, 0.1f, "Untagged", layer, typeof(AttackArm), typeof(AudioSource));
        AttackArm script = attackArm.GetComponent<AttackArm>();
        script.whatToHit = attackMask; script.BulletHolesPrefab = holes; script.attackSound = Clip("attackSound"); script.Damage = 20;
        Make("AttackPoint", attackArm.transform, 0.6f, 0);
        Make("ArmSprite", attackArm.transform, 0, 0, "Untagged", layer, typeof(SpriteRenderer));
        Make("Pocket", go.transform, 0, 0.2f, "Untagged", "Pocket", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().isKinematic = true;
        return go;
    }

    static GameObject Enemy(string name, string tag, string layer, Type ai, Transform holes)
    {
        int targets = tag == "Enemy" ? Layer("Player") : Layer("Enemy");
        GameObject go = Character(name, tag, layer, targets, holes, ai, typeof(Seeker), typeof(Enemy), typeof(Pocket), typeof(AudioSource));
        go.GetComponent<Enemy>().laughSounds = new[] { Clip("laugh1"), Clip("laugh2") };
        EnemyAI brain = go.GetComponent<EnemyAI>();
        brain.jumpOnlyOverLayer = Layer("Ground");
        brain.jumpOnlyOnLayer = Layer("Ground");
        Make("JumpPoint", go.transform, 1f, 0.3f);
        Make("Bottle", Make("WeaponSlot", go.transform, 0.3f, 0.3f).transform, 0, 0, "Untagged", layer, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().isKinematic = true;
        return go;
    }

    static GameObject Gun(string name, float fireRate, int magazine, int whatToHit, Transform hit, Transform holes, Transform flash, Transform trail)
    {
        GameObject go = Make(name, null, 0, 0, "Weapon", "Default", typeof(Rigidbody2D));
        Make("Sprite", go.transform, 0, 0, "Untagged", "Default", typeof(Animator), typeof(SpriteRenderer));
        Make("FirePoint", go.transform, 0.3f, 0.05f, "Untagged", "Default", typeof(ParticleSystem));
        Make("FireEndpoint", go.transform, 1.3f, 0.05f);
        Weapon weapon = Box(go, 0.4f, 0.2f).AddComponent<Weapon>();
        weapon.fireRate = fireRate; weapon.magazineCapacity = magazine; weapon.whatToHit = whatToHit;
        weapon.BulletHitPrefab = hit; weapon.BulletHolesPrefab = holes; weapon.MuzzleFlashPrefab = flash; weapon.BulletTrailPrefab = trail;
        weapon.shootSound = Clip("shootSound"); weapon.reloadSound = Clip("reloadSound");
        return go;
    }

    static GameObject BulletHit()
    {
        GameObject go = Make("BulletHit", null, 0, 0, "Untagged", "NoCollision", typeof(BulletHit), typeof(ParticleSystem), typeof(AudioSource));
        BulletHit hit = go.GetComponent<BulletHit>();
        hit.otherSound = new[] { Clip("hitOther") }; hit.woodSound = new[] { Clip("hitWood") };
        hit.glassSound = new[] { Clip("hitGlass") }; hit.metalSound = new[] { Clip("hitMetal") };
        return go;
    }

    static void Bakery(string name, float x)
    {
        GameObject bakery = Box(Make(name, null, x, 2, name, "Ignore Raycast", typeof(BakerySystem)), 4, 4, true);
        Make("Warehouse", bakery.transform);
        Make("HouseSmoke", bakery.transform, 0, 2.5f, "Untagged", "Default", typeof(ParticleSystem));
        Make("Door", bakery.transform, 0, -1, name + "Doors", "Ignore Raycast");
    }

    static void Door(string name, float x, bool front)
    {
        GameObject door = Box(Make(name, null, x, 1, "Untagged", "Ignore Raycast", typeof(DoorSystem), typeof(AudioSource)), 5, 2, true);
        DoorSystem system = door.GetComponent<DoorSystem>();
        system.front = front; system.openSound = new[] { Clip("doorOpen") }; system.closeSound = new[] { Clip("doorClose") };
        Make("door", door.transform, 0, 0, "Untagged", "Ignore Raycast", typeof(SpriteRenderer)).transform.localScale = new Vector3(front ? 1 : 0.15f, 1, 1);
        Box(Make("doorCollider", door.transform, 0, 0, "Untagged", front ? "Ignore Raycast" : "Default"), 0.3f, 2, front);
    }
}
