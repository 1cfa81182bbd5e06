// The scenes, built in code from the game's components with the values a scene file would hold.
using System.Collections.Generic;
using Cinemachine;
using CriWare;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.Register("TitleScene2", Title);
        SceneManager.Register("Stage", Stage);
        SceneManager.Register("FinalStage", FinalStage);
        SceneManager.Register("Prototype", Prototype);
    }

    private static GameObject Obj(string name, float x = 0f, float y = 0f, float z = 0f, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    private static GameObject Ui(string name, GameObject parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    private static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // The Inspector: field name, value, field name, value ...
    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    private static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            Runner.SetMember(target, (string)fields[i], fields[i + 1]);
        }
    }

    private static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
    {
        return Add<BoxCollider>(go, "size", new Vector3(x, y, z), "isTrigger", trigger);
    }

    private static SphereCollider Ball(GameObject go, float radius, bool trigger = false, float centerY = 0f)
    {
        return Add<SphereCollider>(go, "radius", radius, "isTrigger", trigger, "center", new Vector3(0f, centerY, 0f));
    }

    private static Rigidbody Body(GameObject go, float mass = 1f, bool gravity = true, bool kinematic = false)
    {
        return Add<Rigidbody>(go, "mass", mass, "useGravity", gravity, "isKinematic", kinematic);
    }

    private static GameObject Zone(string name, string tag, float x, float y, float z, float size)
    {
        var go = Obj(name, x, y, z);
        go.tag = tag;
        go.layer = 2;
        Box(go, size, size, size, true);
        return go;
    }

    private static AnimationClip Clip(string name, float length, System.Func<Animator, bool> condition, params (float, string, object)[] events)
    {
        var clip = new AnimationClip { name = name, length = length, condition = condition };
        clip.events.AddRange(events);
        return clip;
    }

    private static GameObject ExplosionPrefab()
    {
        var go = Obj("ExplosionEffect");
        go.AddComponent<ParticleSystem>();
        go.AddComponent<ExplosionEffect>();
        return Engine.MakePrefab(go);
    }

    // Every scene: sound, scene manager with its load UI, settings and the main camera.
    private static void Common(GameObject titleMenu = null)
    {
        var sound = Obj("AudioSourcePrefab");
        Add<AudioSourcePrefab>(sound, "source", sound.AddComponent<CriAtomSource>());
        Engine.MakePrefab(sound);
        var cri = Obj("CRIAtom");
        var sheets = new[] { new CriAtomCueSheet { name = "BGM", acbFile = "BGM.txt" }, new CriAtomCueSheet { name = "SFX", acbFile = "SFX.txt" } };
        Add<SoundManager_01>(cri, "atom", Add<CriAtom>(cri, "cueSheets", sheets), "audioSourcePrefab_object", sound);

        var manager = Obj("SceneManager");
        var loadUI = Ui("LoadUI", manager);
        var slider = Add<Slider>(Ui("LoadSlider", loadUI));
        Add<ScenesManager>(manager, "SceneList", new List<string> { "TitleScene2", "Stage", "FinalStage", "Prototype" }, "loadUI", loadUI, "slider", slider, "titleMenu", titleMenu);
        Add<SettingManager>(Obj("SettingManager"), "sensitivity", 5f);
        var camera = Obj("MainCamera", 0f, 2f, -6f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    private static BGMManager Music(int id)
    {
        var go = Obj("BGMManager");
        return Add<BGMManager>(go, "BGMID", id, "atomBGMSource", go.AddComponent<CriAtomSource>());
    }

    private static CinemachineFreeLook CameraRig(GameObject player, float height)
    {
        var look = Obj("LookTarget", 0f, 1.5f, 0f, player);
        var free = Add<CinemachineFreeLook>(Obj("FreeLookCamera"), "Follow", player.transform, "LookAt", look.transform, "Priority", 10);
        free.m_Lens.FieldOfView = 60f;
        free.m_YAxis.Value = height;
        var vcam = Add<CinemachineVirtualCamera>(Obj("VirtualCamera", 0f, 12f, -12f), "Priority", 5, "LookAt", player.transform);
        Obj("Transposer", parent: vcam.gameObject).AddComponent<CinemachineOrbitalTransposer>();
        return free;
    }

    // The game's mouse-look, with the sensitivity slider and text it reads on the given page.
    private static void MouseLook(GameObject canvas, GameObject page, CinemachineFreeLook free)
    {
        var sensiSlider = Add<Slider>(Ui("SensiSlider", page), "maxValue", 10f, "minValue", 0.1f);
        Add<CameraScript>(Ui("CameraScript", canvas), "virtualCamera", Object.FindObjectOfType<CinemachineVirtualCamera>(), "freeLookCamera", free,
            "sensiSlider", sensiSlider, "sensiText", Ui("SensiText", page).AddComponent<TextMeshProUGUI>());
    }

    private static void Title()
    {
        var menu = Ui("TitleMenu", null);
        Ui("StartButton", menu).AddComponent<Button>();
        Common(menu);
        var sample = Ui("DropdownSample", null);
        Add<DropdownSample>(sample,
            "text", Ui("SelectedText", sample).AddComponent<TextMeshProUGUI>(),
            "dropdownWithoutPlaceholder", Add<TMP_Dropdown>(Ui("Dropdown", sample), "value", 0),
            "dropdownWithPlaceholder", Add<TMP_Dropdown>(Ui("DropdownWithPlaceholder", sample), "value", -1));
    }

    // The HUD of the player scenes: HP leaves, sun gauge, combo, reticle, fade, damage flash,
    // FPS, camera sensitivity, pause menu and post effects.
    private class Hud
    {
        public GameObject canvas;
        public Slider sun;
        public TextMeshProUGUI comboCount;
        public GameObject comboText;
        public Text reticle;
        public Fade fade;
        public DamagePanel damage;
        public PosproTest pospro;
    }

    private static Hud BuildHud(CinemachineFreeLook free)
    {
        var hud = new Hud { canvas = Ui("Canvas", null) };
        var menu = Ui("HUD", hud.canvas);
        var hp = Ui("HPUI", menu);
        var leaves = new GameObject[10];
        var leafImages = new Image[10];
        for (int i = 0; i < 10; i++)
        {
            leaves[i] = Ui("Leaf" + i, hp);
            leafImages[i] = Add<Image>(leaves[i], "color", Color.green);
        }
        Add<HPUI>(hp, "GreenGage", Add<Image>(Ui("GreenGage", hp), "color", Color.green), "RedGage", Add<Image>(Ui("RedGage", hp), "color", Color.red), "hpLeaf", leaves, "leafUI", leafImages);
        hud.sun = Ui("SunGauge", menu).AddComponent<Slider>();
        hud.comboCount = Ui("ComboCount", menu).AddComponent<TextMeshProUGUI>();
        hud.comboText = Ui("ComboText", menu);
        hud.reticle = Add<Text>(Ui("Reticle", hud.canvas), "text", "+");

        hud.fade = FadeUi(hud.canvas);
        var flash = Ui("DamagePanel", hud.canvas);
        hud.damage = Add<DamagePanel>(flash, "image", Add<Image>(flash, "color", new Color(1f, 0f, 0f, 0f)), "defR", 1f, "defG", 0f, "defB", 0f);
        var fps = Ui("FPS", hud.canvas);
        Add<CheckFPS>(fps, "fpsText", fps.AddComponent<Text>());

        var panel = Inactive(Ui("PausePanel", hud.canvas));
        var main = Inactive(Ui("PauseMain", panel));
        var sensitivity = Inactive(Ui("SensitivityPage", panel));
        var sound = Inactive(Ui("SoundPage", panel));
        var titleCheck = Inactive(Ui("TitleCheckPage", panel));
        var finCheck = Inactive(Ui("FinCheckPage", panel));
        Add<PauseCtrl>(Ui("PauseCtrl", hud.canvas), "target", hud.reticle.gameObject, "panel", panel, "MenuUI", menu, "pauseUI", new[] { main },
            "setSensitiveUI", new[] { sensitivity }, "setSoundUI", new[] { sound }, "GoToTitleCheckUI", new[] { titleCheck }, "finCheckUI", new[] { finCheck });
        MouseLook(hud.canvas, sensitivity, free);

        var profile = new VolumeProfile();
        profile.components.Add(new Vignette { active = false });
        profile.components.Add(new MotionBlur { active = false });
        profile.components.Add(new DepthOfField { active = false });
        var post = Obj("PostProcess");
        hud.pospro = Add<PosproTest>(post, "volume", Add<Volume>(post, "profile", profile));
        return hud;
    }

    // The black panel that Fade covers the screen with, hidden until a respawn.
    private static Fade FadeUi(GameObject canvas)
    {
        var fadePanel = Inactive(Ui("FadePanel", canvas));
        Add<Image>(fadePanel, "color", new Color(0f, 0f, 0f, 0f));
        return Add<Fade>(Ui("Fade", canvas), "fadePanel", fadePanel, "fadeSpeed", 0.5f);
    }

    // Both heroes' bodies: tag Player on layer 2 (the aim skips it), the model as child 0, a
    // rigidbody and a ball standing on the ground.
    private static GameObject HeroBody(float x, float y, float z)
    {
        var player = Obj("Pinos", x, y, z);
        player.tag = "Player";
        player.layer = 2;
        Obj("Model", parent: player).AddComponent<MeshRenderer>();
        Body(player);
        Ball(player, 0.5f, false, 0.5f);
        return player;
    }

    // The plant hero with its components, model, ivy, rope and particles.
    private static GameObject Player(float x, float y, float z, Boss_Enemy boss = null)
    {
        var player = HeroBody(x, y, z);
        var free = CameraRig(player, 0.08f);
        var hud = BuildHud(free);
        var start = Obj("StartPoint", x, y, z);
        player.AddComponent<Animator>().clips.Add(Clip("Walk", 0.5f, a => a.GetFloat("walking") > 0.01f, (0.25f, "PlayFootSound", null), (0.5f, "PlayFootSound", null)));
        player.AddComponent<CinemachineImpulseSource>();
        var ivyRoot = Obj("IvyRoot", 0f, 0.9f, 0f, player);
        var ivyHead = Inactive(Obj("IvyHead", parent: player));
        ivyHead.AddComponent<MeshRenderer>();
        var ivyHeadPrefab = Obj("IvyHeadPrefab");
        ivyHeadPrefab.AddComponent<MeshRenderer>();
        var rope = Obj("IvyRope");
        rope.AddComponent<MeshRenderer>();
        var particle = Obj("AccelerationParticle", parent: player).AddComponent<ParticleSystem>();
        var moreParticle = Obj("MoreAccelerationParticle", parent: player).AddComponent<ParticleSystem>();
        var powerUp = Obj("PowerUpEffect", parent: player);
        powerUp.AddComponent<ParticleSystem>();

        player.AddComponent<PState>();
        Add<PStatus>(player, "maxLife", 10f, "life", 10f, "attackPower", 1, "maxSunPower", 100f, "walkSpeed", 6f, "maxJumpTimes", 2,
            "grapplingSpeed", 20f, "grapplingCoolTime", 0.5f, "damageCoolTime", 1f, "sunPowerDownRate", 10f, "enhancedAttackPower", 2,
            "enhancedWalkSpeed", 9f, "enhancedGrappleSpeed", 30f, "enhancedFOV", 75f, "defFOV", 60f, "sunPowerGauge", hud.sun,
            "comboCountText", hud.comboCount, "comboText", hud.comboText, "canvas", hud.fade, "startFadeTime", 0.5f, "startPoint", start.transform,
            "damagePanel", hud.damage, "alphaDamagePanel", 0.5f);
        Add<PMover>(player, "upForce", 8f, "flontForce", 20f, "upKnockBackForce", 1f, "backKnockBackForce", 2f, "knockBackPower", 8f);
        Add<PIvyMover>(player, "grappleDist", 60f, "grappleEndDist", 0.5f, "acceleratingDist", 5f, "ivyDivision", 8, "ivyHead", ivyHead,
            "ivyHeadPrefab", Engine.MakePrefab(ivyHeadPrefab), "ivyRoot", ivyRoot.transform, "ropePrefab", Engine.MakePrefab(rope),
            "acceralationParticle", particle, "moreAcceralationParticle", moreParticle, "freeLookCam", free, "target", hud.reticle, "bossEnemy", boss);
        Add<PEnhancer>(player, "powerUpEffect", powerUp, "changeFOVTime", 30f, "freeLookCamera", free, "posproTest", hud.pospro);
        player.AddComponent<PCollisionChecker>();
        return player;
    }
}
