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
		EngineHost.RegisterScene("visibility", Visibility);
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

	// The VisibilityCheck tool's own scene: a wall in front of the camera, a box hidden behind it and a box
	// outside the field of view.
	static void Visibility()
	{
		MainCamera().gameObject.AddComponent<VisibilityCheck>();
		Mesh("Wall", new Vector3(0, 0, 10), new Vector3(40, 40, 1));
		Mesh("Hidden Box", new Vector3(0, 0, 20), Vector3.one);
		Mesh("Side Box", new Vector3(0, 0, -10), Vector3.one);
	}

	public static GameObject Mesh(string name, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<MeshRenderer>().size = size;
		go.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(new Shader { name = "Diffuse" }) };
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}
}
