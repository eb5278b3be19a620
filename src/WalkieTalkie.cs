/*
 * An empty component that adds no behaviour of its own.
 */
using UnityEngine;

public class WalkieTalkie : MonoBehaviour {
}
