/*
 * An insect creature that flies along its AI path, stabs prey it bumps into, and then rides the
 * grabbed body chunk while it bloats. Update copies bloat from MosquitoState and aims the needle.
 * While stuck, it pins the body to the victim each tick and either drains blood through
 * BloodLoss.TakeBlood or, for the exploding type, arms explodeDelay, which ends in an explosion.
 * Mode, grasp slot 0 and CollideWithTerrain must stay in step, and ChangeMode keeps the last two
 * aligned. Players can bite it; the last bite returns blood to the player, and the body is
 * destroyed three ticks later.
 */
using RWCustom;
using UnityEngine;
namespace Mosquitoes;

public class Mosquito : InsectoidCreature, IPlayerEdible
{
    public MosquitoAI AI;

    /// <summary>
    /// Kept so that Act can still drift toward the last destination tile when no path step is
    /// found.
    /// </summary>
    public MovementConnection lastFollowedConnection;

    public Vector2 travelDir;

    public int stuckCounter;
    public IntVector2 stuckTile;

    public float runSpeed;

    /// <summary>
    /// Offset from the victim chunk with the victim's rotation removed, so Update can rotate it
    /// again each tick.
    /// </summary>
    public Vector2 stuckPos;
    public Vector2 stuckDir;

    public Vector2 needleDir;
    public Vector2 lastNeedleDir;

    public Mode mode;

    /// <summary>
    /// Snapshot of the state's bloat taken at the start of each Update; the state holds the value
    /// that actually grows.
    /// </summary>
    public float bloat = 0;

    /// <summary>
    /// Divides the bloat rate and scales the blood returned when eaten, so larger values fill more
    /// slowly.
    /// </summary>
    public float sizeFac = 0;

    /// <summary>
    /// Decremented on every player bite; the final-bite branch runs once it drops below 1.
    /// </summary>
    public int bites = 0;

    /// <summary>
    /// Zero means not eaten; otherwise a countdown that destroys the body when it reaches zero.
    /// </summary>
    public int eaten = 0;

    /// <summary>
    /// Zero means unarmed; any positive value counts up each tick until 35, when the mosquito
    /// explodes.
    /// </summary>
    public int explodeDelay = 0;

    /// <summary>
    /// Tile where the exploding type let go when it armed.
    /// </summary>
    public IntVector2 stayPlace;

    public Mosquito(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        // One small, light chunk: radius 4, mass 0.05; it has no chunk connections.
        bodyChunks = new BodyChunk[1];
        bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), 4f, 0.05f);
        // Insect physics: full gravity that MoveTowards cancels in flight, little air drag, a
        // small bounce, and it floats in water.
        gravity = 0.9f;
        airFriction = 0.999f;
        waterFriction = 0.92f;
        surfaceFriction = 0.4f;
        bounce = 0.1f;
        buoyancy = 0.95f;
        collisionLayer = 1;

        // The creature's own seed draws its size, so one individual always keeps it; the shared
        // random state is put back afterwards.
        UnityEngine.Random.State state = UnityEngine.Random.state;
        UnityEngine.Random.InitState(abstractCreature.ID.RandomSeed);
        // Between 0.8 and 1.2, never 0, since Update divides the bloat rate by it.
        sizeFac = UnityEngine.Random.Range(0.8f, 1.2f);
        UnityEngine.Random.state = state;
        // Three bites to eat; the first kills it and the third is the final bite.
        bites = 3;
        ChangeMode(Mode.Free);
    }

    public override void PlaceInRoom(Room placeRoom)
    {
        base.PlaceInRoom(placeRoom);
    }

    public override Color ShortCutColor()
    {
        return new Color(0.7f, 0f, 0f);
    }

    public override void InitiateGraphicsModule()
    {
        if (graphicsModule == null)
        {
            graphicsModule = new MosquitoGraphics(this);
        }
        graphicsModule.Reset();
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (room == null)
        {
            return;
        }
        bloat = (State as MosquitoState).bloat;
        lastNeedleDir = needleDir;
        // A grasp lost elsewhere would leave the mode stuck with no chunk, so the mosquito drops
        // back to free mode and regains terrain collision.
        if (grasps[0] == null && mode == Mode.StuckInChunk)
        {
            ChangeMode(Mode.Free);
        }
        switch (mode)
        {
            case Mode.Free:
                needleDir += travelDir * 0.1f;
                // Forces y to -0.1 or lower before normalising, so the needle always points
                // downward in flight.
                needleDir.y = -Mathf.Abs(needleDir.y) - 0.1f;
                needleDir.Normalize();
                break;
            case Mode.StuckInChunk:
                BodyChunk chunk = grasps[0].grabbedChunk;
                needleDir = Custom.DirVec(firstChunk.pos, chunk.pos);
                // Rotating the stored offset by the chunk's current rotation keeps the mosquito on
                // the same spot as the victim turns.
                firstChunk.pos = StuckInChunkPos(chunk) + Custom.RotateAroundOrigo(stuckPos, Custom.VecToDeg(chunk.Rotation));
                firstChunk.vel *= 0f;
                // At sizeFac 1 bloat grows by 0.0025 per tick, so it is full after 400 conscious
                // ticks.
                if (Consious)
                {
                    (State as MosquitoState).bloat += 0.0025f / sizeFac;
                    // Warning flashes start past half full and grow more likely as bloat rises.
                    if (Template.type == EnumExt_Mosquitoes.ExplodingMosquito && bloat > 0.5 && UnityEngine.Random.value < 0.2 * bloat)
                    {
                        room.AddObject(new Explosion.ExplosionLight(firstChunk.pos, 50f * bloat, 1f, 5, new Color(1f, 0f, 1f)));
                        room.PlaySound(SoundID.Snail_Warning_Click, firstChunk.pos, 0.2f + 0.8f * bloat, 1.2f + UnityEngine.Random.value * 0.2f);
                    }
                    // Feeding on this creature gives a 5% chance per tick of dropping off and
                    // dying.
                    if (chunk.owner is DaddyLongLegs && UnityEngine.Random.value < 0.05)
                    {
                        room.PlaySound(SoundID.Leech_Detatch_Player, firstChunk.pos);
                        LoseAllGrasps();
                        ChangeMode(Mode.Free);
                        Die();
                        break;
                    }
                    // A full mosquito or a dead victim ends feeding; the exploding type arms only
                    // if the victim is still alive.
                    if ((State as MosquitoState).bloat >= 1 || (chunk.owner as Creature).dead)
                    {
                        if (Template.type == EnumExt_Mosquitoes.ExplodingMosquito && ! (chunk.owner as Creature).dead)
                        {
                            explodeDelay++;
                            stayPlace = room.GetTilePosition(firstChunk.pos);
                        }

                        room.PlaySound(SoundID.Leech_Detatch_Player, firstChunk.pos);
                        LoseAllGrasps();
                        ChangeMode(Mode.Free);
                    }
                    else if (Template.type != EnumExt_Mosquitoes.ExplodingMosquito)
                    {
                        // 0.0009 per tick before damage resistance; at resistance 1, a creature
                        // without a HealthState reaches loss 1 after about 1112 ticks from one
                        // mosquito.
                        BloodLoss.TakeBlood(chunk.owner as Creature, 0.0009f);
                    }
                }
                break;
        }

        if (Consious)
        {
            Act();
        }
        else
        {
            // An unconscious mosquito drops its victim, and the check at the top frees it on the
            // next tick.
            if (grasps[0] != null) { LoseAllGrasps(); }
        }

        if (eaten > 0)
        {
            eaten--;
            // The final bite sets this to 3, so Destroy runs three Updates later.
            if (eaten == 0) { Destroy(); }
        }

        if (explodeDelay > 0)
        {
            int delayMax = 35;
            explodeDelay++;
            // Warning chance grows with the countdown; at 17 it is 17 / 35 * 0.8 ≈ 0.39.
            if (UnityEngine.Random.value < explodeDelay / (float)delayMax * 0.8f)
            {
                room.AddObject(new Explosion.ExplosionLight(firstChunk.pos, 20f + 90f * (explodeDelay / (float)delayMax), 1, 5, new Color(1f, 0f, 1f)));
                room.PlaySound(SoundID.Snail_Warning_Click, firstChunk.pos, 0.4f + 0.6f * (explodeDelay / (float)delayMax), 1.4f + UnityEngine.Random.value * 0.2f);
            }
            // The arming tick sets the counter to 1 and this block raises it to 2 at once, so the
            // blast comes 33 Updates later.
            if (explodeDelay >= delayMax)
            {
                Vector2 explodePos = firstChunk.pos;
                // The mosquito is the explosion's source; Violence cuts explosion damage to
                // exploding mosquitoes to 30%.
                room.AddObject(new Explosion(room, this, explodePos, 7, 150f, 4.2f, 1.5f, 200f, 0.25f, this, 0.7f, 160f, 1f));
                room.AddObject(new Explosion.ExplosionLight(explodePos, 180f, 1, 7, new Color(1f, 0f, 1f)));
                room.AddObject(new Explosion.ExplosionLight(explodePos, 130f, 1, 3, new Color(1f, 1f, 1f)));
                room.AddObject(new ExplosionSpikes(room, explodePos, 14, 30f, 9f, 7f, 170f, new Color(1f, 0f, 1f)));
                room.AddObject(new ShockWave(explodePos, 230f, 0.045f, 5, false));
                room.PlaySound(SoundID.Bomb_Explode, firstChunk.pos);
                Destroy();
            }
        }
    }

    public override void Grabbed(Grasp grasp)
    {
        base.Grabbed(grasp);
    }

    public override void ReleaseGrasp(int grasp)
    {
        base.ReleaseGrasp(grasp);
    }

    private void Act()
    {
        AI.Update();
        Vector2 chunkpos = bodyChunks[0].pos;
        // At its destination with threat utility under 0.5, it does not move at all this tick.
        if (room.GetWorldCoordinate(chunkpos) == AI.pathFinder.GetDestination && AI.threatTracker.Utility() < 0.5f)
        {
            GoThroughFloors = false;
            return;
        }
        MovementConnection followingConnection = (AI.pathFinder as StandardPather).FollowPath(room.GetWorldCoordinate(chunkpos), true);
        // Repeats the same query once when the first returns no connection.
        if (followingConnection == default)
        {
            followingConnection = (AI.pathFinder as StandardPather).FollowPath(room.GetWorldCoordinate(chunkpos), true);
        }
        if (followingConnection != default)
        {
            Run(followingConnection);
        }
        else
        {
            // With no path step, it keeps heading for the last tile it followed.
            if (lastFollowedConnection != default)
            {
                MoveTowards(room.MiddleOfTile(lastFollowedConnection.DestTile));
            }
            // When mostly submerged, random kicks with an upward bias are added.
            if (Submersion > 0.5)
            {
                firstChunk.vel += new Vector2((UnityEngine.Random.value - 0.5f) * 0.5f, UnityEngine.Random.value * 0.5f);
                if (UnityEngine.Random.value < 0.1)
                {
                    bodyChunks[0].vel += new Vector2((UnityEngine.Random.value - 0.5f) * 2, UnityEngine.Random.value * 1.5f);
                }
            }
            GoThroughFloors = false;
        }
    }

    private void MoveTowards(Vector2 moveTo)
    {
        Vector2 direction = Custom.DirVec(firstChunk.pos, moveTo);
        travelDir = direction;
        // Adds back gravity, reduced by buoyancy in water, to cancel falling so the mosquito
        // hovers.
        bodyChunks[0].vel.y += Mathf.Lerp(gravity, gravity - buoyancy, bodyChunks[0].submersion);
        firstChunk.pos += direction;
        firstChunk.vel += direction * 2f;
        // With the push of 2 and damping of 0.85, speed settles where v = (v + 2) * 0.85, about
        // 11.3 per tick.
        firstChunk.vel *= 0.85f;
        // It may pass through floors only when the target is more than 5 units below.
        GoThroughFloors = moveTo.y < bodyChunks[0].pos.y - 5f;
    }

    private void Run(MovementConnection followingConnection)
    {
        // Shortcut and transport steps are handed to the game through enteringShortCut instead of
        // being flown.
        if (followingConnection.type == MovementConnection.MovementType.ShortCut || followingConnection.type == MovementConnection.MovementType.NPCTransportation)
        {
            enteringShortCut = followingConnection.StartTile;
            if (followingConnection.type == MovementConnection.MovementType.NPCTransportation)
            {
                NPCTransportationDestination = followingConnection.destinationCoord;
            }
        }
        else
        {
            MoveTowards(room.MiddleOfTile(followingConnection.DestTile));
        }
        lastFollowedConnection = followingConnection;
    }

    public enum Mode
    {
        Free,
        StuckInChunk
    }

    public Vector2 StuckInChunkPos(BodyChunk chunk)
    {
        // Players use their drawn position so the mosquito lines up with the rendered body; other
        // creatures use the physics position.
        if (chunk.owner is Player && chunk.owner.graphicsModule != null)
        {
            return (chunk.owner.graphicsModule as PlayerGraphics).drawPositions[chunk.index, 0];
        }
        else return chunk.pos;
    }

    public void StickIntoChunk(PhysicalObject otherObject, int otherChunk)
    {
        // A full mosquito does not attach again.
        if(bloat >= 1) { return; }

        BodyChunk bodyChunk = otherObject.bodyChunks[otherChunk];
        // Places the mosquito the chunk radius plus 11 units out from the chunk centre, along the
        // line toward where it was.
        firstChunk.pos = bodyChunk.pos + Custom.DirVec(bodyChunk.pos, firstChunk.pos) * bodyChunk.rad + Custom.DirVec(bodyChunk.pos, firstChunk.pos) * 11f;
        stuckPos = Custom.RotateAroundOrigo(firstChunk.pos - StuckInChunkPos(bodyChunk), -Custom.VecToDeg(bodyChunk.Rotation));
        stuckDir = Custom.RotateAroundOrigo(Custom.DirVec(firstChunk.pos, bodyChunk.pos), -Custom.VecToDeg(bodyChunk.Rotation));
        // Non-exclusive, so other grasps on the same chunk can coexist.
        Grab(otherObject, 0, otherChunk, Creature.Grasp.Shareability.NonExclusive, 0f, false, false);
        if ((otherObject as Creature).graphicsModule != null)
        {
            (otherObject as Creature).graphicsModule.BringSpritesToFront();
        }
        // Creatures take a small stab (0.07 damage, stun bonus 3); other objects are only pushed,
        // less so when heavier.
        if (grasps[0].grabbed is Creature)
        {
            (grasps[0].grabbed as Creature).Violence(firstChunk, Custom.DirVec(firstChunk.pos, bodyChunk.pos) * 2f, bodyChunk, null, Creature.DamageType.Stab, 0.07f, 3f);
        }
        else
        {
            bodyChunk.vel += Custom.DirVec(firstChunk.pos, bodyChunk.pos) * 3f / bodyChunk.mass;
        }

        room.PlaySound(SoundID.Leech_Attatch_Player, firstChunk);
        ChangeMode(Mode.StuckInChunk);
    }

    public void ChangeMode(Mode newMode)
    {
        // Terrain collision is off while stuck because Update sets the position from the victim
        // each tick.
        CollideWithTerrain = newMode == Mode.Free;
        mode = newMode;
    }

    public override void Collide(PhysicalObject otherObject, int myChunk, int otherChunk)
    {
        base.Collide(otherObject, myChunk, otherChunk);
        // 20% chance per contact, and only when moving toward the other chunk, conscious, not
        // already holding anything, and the template's relationship to the target is Eats.
        if (UnityEngine.Random.value < 0.2 && Vector2.Dot(firstChunk.vel, Custom.DirVec(firstChunk.pos, otherObject.bodyChunks[otherChunk].pos)) > 0f && otherObject is Creature && Consious && grasps[0] == null && Template.CreatureRelationship((otherObject as Creature).Template).type == CreatureTemplate.Relationship.Type.Eats)
        {
            StickIntoChunk(otherObject, otherChunk);
        }
    }

    public override void Die()
    {
        // Drops grasps first so a dying mosquito releases its victim.
        LoseAllGrasps();
        base.Die();
    }

    public override void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, Creature.DamageType type, float damage, float stunBonus)
    {
        // Explosions deal the exploding type 30% of damage and stun; 1.0 damage becomes 0.3.
        if (Template.type == EnumExt_Mosquitoes.ExplodingMosquito && type == Creature.DamageType.Explosion)
        {
            damage *= 0.3f;
            stunBonus *= 0.3f;
        }
        base.Violence(source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    public override void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact)
    {
        base.TerrainImpact(chunk, direction, speed, firstContact);
    }

    public void BitByPlayer(Creature.Grasp grasp, bool eu)
    {
        // Any bite kills it.
        bites--;
        if (!dead)
        {
            Die();
        }
        room.PlaySound(bites != 0 ? SoundID.Slugcat_Bite_Fly : SoundID.Slugcat_Final_Bite_Fly, mainBodyChunk.pos);
        mainBodyChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
        // The eaten == 0 guard lets this run once; with bloat 1 and sizeFac 1, -0.25 restores a
        // quarter of blood loss, clamped at zero.
        if (bites < 1 && eaten == 0)
        {
            BloodLoss.TakeBlood(grasp.grabber as Player, -bloat * sizeFac * 0.25f);
            (grasp.grabber as Player).ObjectEaten(this);
            grasp.Release();
            // Update destroys the body after three ticks.
            eaten = 3;
        }
    }
    public void ThrowByPlayer() { }
    public int BitesLeft => bites;
    public int FoodPoints => 1;
    public bool Edible => true;
    public bool AutomaticPickUp => false;
}   
