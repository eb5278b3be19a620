/*
 * Declares shared enums and plain value-type structs with no logic; UnityEngine supplies the
 * Vector3 and Transform field types. Enums without explicit values number their members from zero
 * in declaration order, so their default is the first member.
 */
using System;
using UnityEngine;

#region AttackType

public enum AttackType
{
	RightHand,
	LeftHand,
	Bite,
}
#endregion

#region BarrierSoundFX

public enum BarrierSoundFX
{
	Drop,
	Hit,
	Restore
}
#endregion

#region InputEvent

public enum InputEvent
{
	Down, Up, On, Canceled
}
#endregion

#region TriggerType

public enum TriggerType
{
	Repair, Break
}
#endregion

#region JoystickSetupState

public enum JoystickSetupState
{
	Fire,
	Reload,
	Switch,
	Escape,
	Repair,
	Complete
}
#endregion

#region LevelData

/// <summary>
/// As a value type, assigning or passing a LevelData copies every field, so changes to a copy never
/// reach the original; the default has all counters zero and all flags false.
/// </summary>
public struct LevelData
{
	public float LevelTimer;
	public float StartTimer;
	public float ZombieSpawnTimer;
	public float BetweenWavesTimer;
	public int CurrentWave;
	public int AccumNumberOfZombies;
	public int TargetNumberOfZombies;
	public int CurrentNumberOfZombies;
	public int NumberOfKilledZombies;
	public int TotalKilledZombies;
	/// <summary>
	/// Plain int, so a LevelState value needs an explicit cast in both directions.
	/// </summary>
	public int LevelState;
	public bool FirstAidKitDropped;
	public bool IsBossSpawned;
	public bool LevelInitialized;
}
#endregion

#region LevelState

public enum LevelState
{
	Starting,
	Paused,
	PlayingWave,
	BetweenWaves,
	MultiplayerDeath,
	End,
	Disconnect,
	BossWave
}
#endregion

#region menu state

public enum MenuState
{
	Menu,
	Options,
	ConnectingToLobby,
	SinglePlayLevelSelection,
	MultiPlayLevelSelection,
	CounterSelection,
	Connecting,
	ConnectionFail,
	JoinFail,
	Shop,
	Buy,
	JoystickSetup,
}
#endregion

#region RagdollData

public struct RagdollData
{
	public string limb;
	public Vector3 direction;
	public int        force;
	public int        dieStyle;
}
#endregion

#region RepairState

public enum RepairState
{
	None,
	Preparing,
	Waiting,
	Moving
}
#endregion

#region ScrollType

public enum ScrollType
{
	None,
	Rooms,
	Filters,
	Buy
}
#endregion

#region UpgradeType

public enum UpgradeType
{
	Damage,
	ClipSize,
	Range
}
#endregion

#region VAlign

/// <summary>
/// Values carry a sign, so casting to int gives 1, 0 or -1; default(VAlign) is CENTER, not the
/// first-declared TOP. With no access modifier, it is internal.
/// </summary>
enum VAlign
{
	TOP = 1,
	CENTER = 0,
	BOTTOM = -1
}
#endregion

#region HAlign

/// <summary>
/// Same sign scheme as VAlign: LEFT is 1, RIGHT is -1, and the default is CENTER.
/// </summary>
enum HAlign
{
	LEFT = 1,
	CENTER = 0,
	RIGHT = -1
}
#endregion

#region PurchaseState

public enum PurchaseState
{
	None,
	Completed,
	Failed,
	Outcome
}
#endregion

#region ZombieCollisionInfo

public struct ZombieCollisionInfo
{
	public float        damage;
	public string       hitAreaName;
	public Vector3      hitPoint;
	/// <summary>
	/// Copying the struct copies only this reference, so every copy points to the same Transform.
	/// </summary>
	public Transform    whoHit;
	public Vector3      direction;
	public string       limb;
	public int          force;
}
#endregion

#region ZombieSoundFX

public enum ZombieSoundFX
{
	Attack,
	Death,
	Growling,
	Screaming,
	Headshot,
	SingleScream
}
#endregion

#region ZombieSpawn

/// <summary>
/// Values do not follow declaration order: default(ZombieSpawn) is Ground (0), and casting 2 gives
/// Crawler.
/// </summary>
public enum ZombieSpawn
{
	Climb   = 1,
	Ground  = 0,
	Jump    = -1,
	Crawler = 2
}
#endregion

#region ZombieState

public enum ZombieState
{
	Breaking,
	Attacking,
	Walking,
	Dead
}
#endregion
