/*
 * An empty component; the level scene creates one for LevelManager.connectionManager.
 */
using UnityEngine;

public class ConnectionManager : MonoBehaviour {
}
