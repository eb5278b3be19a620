using UnityEngine;

// The scenes and prefabs the scripts look up, as the Unity project's scene files would hold them: only the
// objects and wiring the code uses, with blank textures, sprites and clips as placeholders.
public static partial class Scenes
{
	static partial void RegisterLevels();
	static partial void RegisterPun();
	static partial void SetupMenuShop(GameObject menu, GUISkin skin, MenuManager menuManager);

	public static void RegisterAll()
	{
		EngineHost.RegisterScene("menu", Menu);
		RegisterLevels();
		RegisterPun();
	}

	public static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }
	public static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	public static GUISkin Skin()
	{
		return new GUISkin { name = "skin", customStyles = new[] { new GUIStyle(), new GUIStyle(), new GUIStyle() } };
	}

	public static GameObject Child(string name, GameObject parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		return go;
	}

	public static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	static void Menu()
	{
		MainCamera();
		GameObject menu = new GameObject("Menu");
		MenuManager m = menu.AddComponent<MenuManager>();
		m.skin = Skin();
		m.comingSoon = Tex("comingSoon");
		m.optionsIcon = Tex("options");
		m.shopIcon = Tex("shop");
		m.editIcon = Tex("edit");
		m.infoIcon = Tex("info");
		m.levelTextures = new[] { Tex("all"), Tex("level0"), Tex("level1"), Tex("level2"), Tex("level3"), Tex("level4"), Tex("level5") };
		m.progressBar = Tex("progressBar");
		m.progressBarBg = Tex("progressBarBg");
		m.levelBg = Tex("levelBg");
		m.musicAS = new GameObject("Music").AddComponent<AudioSource>();
		m.zombieAS = new[] { new GameObject("Zombie Sound 1").AddComponent<AudioSource>(), new GameObject("Zombie Sound 2").AddComponent<AudioSource>() };
		m.disableObjects = new[] { new GameObject("Menu Zombies"), new GameObject("Logo") };
		SetupMenuShop(menu, m.skin, m);
		new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();
	}
}
