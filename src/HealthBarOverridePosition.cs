/*
 * Per-object vertical offsets that the health bar base controller uses to place its follow point
 * for player-owned or enemy-owned actors.
 */
using UnityEngine;

public class HealthBarOverridePosition : MonoBehaviour {
    public float EnemyOffset;
    public float PlayerOffset;
}
