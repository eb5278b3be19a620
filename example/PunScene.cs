using UnityEngine;

// The PUN test scene: PUN_Manager with its spawn points. Its network prefabs are minimal here (a PhotonView),
// as this scene has no level around the player and zombie scripts.
public static partial class Scenes
{
	static partial void RegisterPun()
	{
		EngineHost.RegisterScene("pun", Pun);
	}

	static void Pun()
	{
		MainCamera();
		foreach(string name in new[] { "FpsPUN", "MortimerZombiePUN" })
		{
			GameObject prefab = EngineHost.Prefab(name);
			prefab.AddComponent<PhotonView>();
			EngineHost.RegisterResource(name, prefab);
		}
		PUN_Manager manager = new GameObject("PUN_Manager").AddComponent<PUN_Manager>();
		manager.spawnPointSwat = new GameObject("SpawnPointSwat").transform;
		manager.spawnPoint = new GameObject("SpawnPoint").transform;
		manager.spawnPoint.position = new Vector3(0, 0, 10);
	}
}
