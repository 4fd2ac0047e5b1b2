/*
 * Requires a Seeker and a PlatformerCharacter2D, and reuses EnemyAI behaviour unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Seeker))]
[RequireComponent(typeof(PlatformerCharacter2D))]
public class AllyAI : EnemyAI {
}
