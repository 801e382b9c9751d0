/*
 * Tracks how much blood each creature has lost and turns that into slowdown, stuns and death.
 * Apply creates the table and hooks the creature update, so it must run before TakeBlood is used.
 * TakeBlood adds to a creature's stored loss, or subtracts straight from health when the creature
 * has a HealthState. The hooked update then reads the stored loss each tick after the game's own
 * update, and kills the creature once the loss reaches 1.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
namespace Mosquitoes;

internal static class BloodLoss
{
    /// <summary>
    /// Keyed weakly, so an entry goes away with its creature; only creatures that have gone through
    /// TakeBlood without a HealthState get an entry.
    /// </summary>
    public static ConditionalWeakTable<Creature, BloodLossState> bloodCreatures;
    public static void Apply()
    {
        bloodCreatures = new ConditionalWeakTable<Creature, BloodLossState>();
        On.Creature.Update += Creature_Update;
    }

    private static void Creature_Update(On.Creature.orig_Update orig, Creature self, bool eu)
    {
        orig(self, eu);
        // Dead creatures and creatures that have never lost blood skip every effect.
        if (!self.dead && bloodCreatures.TryGetValue(self, out var data))
        {
            if (data.bloodLoss >= 1)
            {
                self.Die();
                return;
            }

            float aerobicCoefficient = 1;
            if (self is Player player)
            {
                // For example, a loss of 0.5 keeps the slow-movement stun at 4 or more.
                player.slowMovementStun = Math.Max(player.slowMovementStun, Mathf.RoundToInt(data.bloodLoss * 8));
                player.drown = Mathf.Max(player.drown, data.bloodLoss * 0.5f);
                // Non-players keep 1; a player at aerobic level 0.5 with loss 0.5 gets 0.4 + 0.1 =
                // 0.5.
                aerobicCoefficient = player.aerobicLevel * 0.8f + 0.2f * data.bloodLoss;
                if (UnityEngine.Random.value < data.bloodLoss * 0.1 || data.bloodLoss > 0.7)
                {
                    player.Blink(5);
                }
                if (player.graphicsModule != null)
                {
                    (player.graphicsModule as PlayerGraphics).malnourished = Mathf.Max((player.graphicsModule as PlayerGraphics).malnourished, data.bloodLoss * 2);
                }
            }
            // Per-tick stun chance: at loss 0.5 and coefficient 1 it is 0.04 * 0.5 * 0.75 = 0.015.
            if (self.Consious && UnityEngine.Random.value < 0.04 * data.bloodLoss * (0.5f + data.bloodLoss * 0.5f) * aerobicCoefficient)
            {
                self.Stun(UnityEngine.Random.Range(20, Mathf.RoundToInt(80 * UnityEngine.Random.value)));
                if (self is Player p)
                {
                    p.Blink(100);
                    p.exhausted = true;
                }
            }
        }
    }

    public static void TakeBlood(Creature creature, float amount)
    {
        // Tougher templates lose less; a resistance of 2 halves the amount.
        amount /= creature.Template.baseDamageResistance;
        if (creature.State != null && creature.State is not HealthState)
        {
            if (!bloodCreatures.TryGetValue(creature, out var data))
            {
                data = new BloodLossState();
                bloodCreatures.Add(creature, data);
            }
            data.bloodLoss += amount;
            // Negative amounts, as when eating, restore blood, but the loss never drops below
            // zero.
            data.bloodLoss = Mathf.Max(data.bloodLoss, 0);
        }
        else if (creature.State is HealthState healthState)
        {
            // The health path has no clamp, so negative amounts raise health.
            healthState.health -= amount;
        }

    }
    public class BloodLossState
    {
        public float bloodLoss = 0;
    }
}
