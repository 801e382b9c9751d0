/*
 * Chooses where a mosquito flies. Each update it looks over the live creatures in its room within
 * its template's visual radius and sorts them by its template's relationship: the nearest one it
 * Eats becomes its prey, those it is Afraid of go to the threat tracker, the rest it leaves alone.
 * Fleeing comes first, then the prey; with neither it keeps the destination it has. Mosquito.Act
 * then follows the path toward that destination.
 */
using RWCustom;
using UnityEngine;
namespace Mosquitoes;

public class MosquitoAI : ArtificialIntelligence
{
    public Mosquito mosquito;

    /// <summary>
    /// The nearest creature that the mosquito Eats, from the last update; null when none is seen.
    /// </summary>
    public Creature prey;

    public MosquitoAI(AbstractCreature creature, World world) : base(creature, world)
    {
        mosquito = creature.realizedCreature as Mosquito;
        mosquito.AI = this;
        AddModule(new StandardPather(this, world, creature));
        // Remembers up to three threats.
        AddModule(new ThreatTracker(this, 3));
    }

    public override void Update()
    {
        base.Update();
        Room room = mosquito.room;
        if (room == null)
        {
            return;
        }
        Vector2 pos = mosquito.firstChunk.pos;
        prey = null;
        Creature threat = null;
        float preyDist = float.MaxValue, threatDist = float.MaxValue;
        foreach (UpdatableAndDeletable obj in room.updateList)
        {
            if (obj is not Creature other || other == mosquito || other.dead || other.slatedForDeletetion)
            {
                continue;
            }
            float dist = Vector2.Distance(pos, other.mainBodyChunk.pos);
            if (dist > creature.creatureTemplate.visualRadius)
            {
                continue;
            }
            CreatureTemplate.Relationship.Type relationship = creature.creatureTemplate.CreatureRelationship(other.Template).type;
            if (relationship == CreatureTemplate.Relationship.Type.Eats && dist < preyDist)
            {
                prey = other;
                preyDist = dist;
            }
            else if (relationship == CreatureTemplate.Relationship.Type.Afraid)
            {
                threatTracker.AddThreatCreature(other);
                if (dist < threatDist)
                {
                    threat = other;
                    threatDist = dist;
                }
            }
        }

        // 0.5 is the threat level at which Act no longer rests at the destination.
        if (threat != null && threatTracker.Utility() >= 0.5f)
        {
            // Five tiles (100 units) straight away from the nearest threat.
            pathFinder.SetDestination(room.GetWorldCoordinate(pos + Custom.DirVec(threat.mainBodyChunk.pos, pos) * 100f));
        }
        else if (prey != null)
        {
            pathFinder.SetDestination(room.GetWorldCoordinate(prey.mainBodyChunk.pos));
        }
    }
}
