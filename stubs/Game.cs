/*
 * Stand-in for the host game: the types the mod calls, with plain behaviour so that its code runs.
 * Not this project's code. Methods that the mod hooks run through the On.* classes (Hooks.cs).
 * Rooms have a floor at y = 0 and tiles of 20 units, are always seen by a camera, and have no water.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RWCustom;
using UnityEngine;

/// <summary>
/// Imitates the game types that the mod's code calls, each with just enough behaviour to run.
/// Extensible enums register string values whose Index is their current place in a shared list.
/// Creature templates are built one per registered type, and creatures are realized with one body
/// chunk that falls onto a floor at y = 0. Each Room.Update steps every object, moves creatures
/// through any shortcut they enter, reports touching chunks to both objects, drops deleted objects
/// and draws through the camera. Hookable methods pass their default body to an On.* chain call,
/// and each of those calls then runs whatever the chain returns.
/// </summary>
public class ExtEnumType
{
    public List<string> entries = new List<string>();
    public int Count => entries.Count;
}

/// <summary>Extensible enum: values are registered by name; Index is the name's place among the entries.</summary>
public abstract class ExtEnum<T> where T : ExtEnum<T>
{
    public static ExtEnumType values;
    public readonly string value;

    static ExtEnum()
    {
        values = new ExtEnumType();
        // Registers the game's own values as soon as the list is first used.
        RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
    }

    protected ExtEnum(string value, bool register)
    {
        this.value = value;
        if (register && !values.entries.Contains(value)) values.entries.Add(value);
    }

    public int Index => values.entries.IndexOf(value);
    public void Unregister() => values.entries.Remove(value);
    public override string ToString() => value;
    public override bool Equals(object obj) => obj is T other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register) { }
    public static readonly SoundID Snail_Warning_Click = new("Snail_Warning_Click", true), Leech_Detatch_Player = new("Leech_Detatch_Player", true),
        Leech_Attatch_Player = new("Leech_Attatch_Player", true), Bomb_Explode = new("Bomb_Explode", true),
        Slugcat_Bite_Fly = new("Slugcat_Bite_Fly", true), Slugcat_Final_Bite_Fly = new("Slugcat_Final_Bite_Fly", true);
}

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }
        public static readonly Type Slugcat = new("Slugcat", true), Fly = new("Fly", true), Scavenger = new("Scavenger", true),
            BlueLizard = new("BlueLizard", true), JetFish = new("JetFish", true), CicadaA = new("CicadaA", true), CicadaB = new("CicadaB", true),
            PoleMimic = new("PoleMimic", true), TentaclePlant = new("TentaclePlant", true), VultureGrub = new("VultureGrub", true),
            Leech = new("Leech", true), SeaLeech = new("SeaLeech", true), DaddyLongLegs = new("DaddyLongLegs", true);
    }

    public struct Relationship
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type Ignores = new("Ignores", true), Eats = new("Eats", true), Afraid = new("Afraid", true),
                Attacks = new("Attacks", true), Uncomfortable = new("Uncomfortable", true);
        }

        public Type type;
        public float intensity;
        public Relationship(Type type, float intensity) { this.type = type; this.intensity = intensity; }
    }

    public enum WaterRelationship { AirAndSurface }

    public Type type;
    public string name;
    public CreatureTemplate ancestor, preBakedPathingAncestor;
    public Relationship[] relationships;
    public int abstractedLaziness, shortcutSegments = 1, grasps = 1, meatPoints, lungCapacity;
    public float baseDamageResistance = 1f, baseStunResistance = 1f, instantDeathDamageLimit = 1f, offScreenSpeed = 1f, bodySize = 1f,
        visualRadius, movementBasedVision, communityInfluence, waterVision, dangerousToPlayer;
    public bool doPreBakedPathing, AI, requireAImap, stowFoodInDen, canFly;
    public WaterRelationship waterRelationship;

    public CreatureTemplate(Type type, CreatureTemplate ancestor, List<TileTypeResistance> tileResistances, List<TileConnectionResistance> connectionResistances, Relationship defaultRelationship)
    {
        On.CreatureTemplate.Chain_ctor((s, t, a, tr, cr, r) => s.Init(t, a, r))(this, type, ancestor, tileResistances, connectionResistances, defaultRelationship);
    }

    /// <summary>A child starts from its ancestor's fields; every relationship starts as the default.</summary>
    private void Init(Type type, CreatureTemplate ancestor, Relationship defaultRelationship)
    {
        if (ancestor != null)
        {
            foreach (FieldInfo field in typeof(CreatureTemplate).GetFields()) field.SetValue(this, field.GetValue(ancestor));
        }
        this.type = type;
        this.ancestor = ancestor;
        relationships = Enumerable.Repeat(defaultRelationship, Type.values.Count).ToArray();
    }

    public CreatureTemplate TopAncestor() => ancestor == null ? this : ancestor.TopAncestor();
    public Relationship CreatureRelationship(CreatureTemplate crit) => relationships[crit.type.Index];
}

public class TileTypeResistance
{
    /// <summary>
    /// The arguments are dropped, while the game's template keeps these resistances for its
    /// creature's pathfinding.
    /// </summary>
    public TileTypeResistance(AItile.Accessibility accessibility, float resistance, PathCost.Legality legality) { }
}

public class TileConnectionResistance
{
    /// <summary>
    /// The arguments are dropped here too, while the game's template keeps these movement costs for
    /// pathfinding.
    /// </summary>
    public TileConnectionResistance(MovementConnection.MovementType movementType, float resistance, PathCost.Legality legality) { }
}

public class AItile
{
    public enum Accessibility { Air }
}

public class PathCost
{
    public enum Legality { Allowed }
}

public static class StaticWorld
{
    public static CreatureTemplate[] creatureTemplates = new CreatureTemplate[0];

    public static void InitStaticWorld() => On.StaticWorld.Chain_InitStaticWorld(Init)();

    /// <summary>One template for each registered creature type; every kind but the slugcat has an AI.</summary>
    private static void Init()
    {
        creatureTemplates = CreatureTemplate.Type.values.entries.Select(name => new CreatureTemplate(new CreatureTemplate.Type(name), null, new List<TileTypeResistance>(),
            new List<TileConnectionResistance>(), new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f))).ToArray();
        foreach (CreatureTemplate template in creatureTemplates)
        {
            template.name = template.type.value;
            template.AI = template.type != CreatureTemplate.Type.Slugcat;
        }
    }

    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type) => creatureTemplates[type.Index];

    /// <summary>Sets a's relationship to b, also for the templates descending from a and toward those descending from b.</summary>
    public static void EstablishRelationship(CreatureTemplate.Type a, CreatureTemplate.Type b, CreatureTemplate.Relationship relationship)
    {
        foreach (CreatureTemplate from in creatureTemplates.Where(t => DescendsFrom(t, a)))
        {
            foreach (CreatureTemplate to in creatureTemplates.Where(t => DescendsFrom(t, b)))
            {
                from.relationships[to.type.Index] = relationship;
            }
        }
    }

    private static bool DescendsFrom(CreatureTemplate template, CreatureTemplate.Type type) => template != null && (template.type == type || DescendsFrom(template.ancestor, type));
}

public class WorldLoader
{
    /// <summary>The game's own body: a registered creature type by its name in any case, else null.</summary>
    public static CreatureTemplate.Type CreatureTypeFromString(string s) => On.WorldLoader.Chain_CreatureTypeFromString(name =>
    {
        string found = CreatureTemplate.Type.values.entries.Find(entry => string.Equals(entry, name, StringComparison.OrdinalIgnoreCase));
        return found == null ? null : new CreatureTemplate.Type(found);
    })(s);
}

public class World { }

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public IntVector2 Tile => new IntVector2(x, y);
    public static bool operator ==(WorldCoordinate a, WorldCoordinate b) => a.room == b.room && a.x == b.x && a.y == b.y && a.abstractNode == b.abstractNode;
    public static bool operator !=(WorldCoordinate a, WorldCoordinate b) => !(a == b);
    public override bool Equals(object obj) => obj is WorldCoordinate c && c == this;
    public override int GetHashCode() => Tile.GetHashCode();
}

public struct EntityID
{
    public int spawner, number;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
    public int RandomSeed => number;
}

public class AbstractPhysicalObject
{
    public enum AbstractObjectType { Creature }

    public class AbstractObjectStick
    {
        public AbstractPhysicalObject A, B;
    }

    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public PhysicalObject realizedObject;
    public List<AbstractObjectStick> stuckObjects = new List<AbstractObjectStick>();
    public virtual void Realize() { }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreatureAI abstractAI;
    public Creature realizedCreature { get => realizedObject as Creature; set => realizedObject = value; }

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
    {
        On.AbstractCreature.Chain_ctor((s, w, t, r, p, id) => s.Init(w, t, r, p, id))(this, world, creatureTemplate, realizedCreature, pos, ID);
    }

    private void Init(World world, CreatureTemplate template, Creature creature, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        creatureTemplate = template;
        realizedCreature = creature;
        this.pos = pos;
        this.ID = ID;
        abstractAI = template.AI ? new AbstractCreatureAI(world, this) : null;
        state = template.type == CreatureTemplate.Type.Slugcat ? new PlayerState(this) : new HealthState(this);
    }

    public override void Realize() => On.AbstractCreature.Chain_Realize(s => s.RealizeBody())(this);

    private void RealizeBody()
    {
        if (realizedCreature != null) return;
        if (creatureTemplate.type == CreatureTemplate.Type.Slugcat) realizedCreature = new Player(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.DaddyLongLegs) realizedCreature = new DaddyLongLegs(this, world);
        else realizedCreature = new Creature(this, world);
        InitiateAI();
    }

    public void InitiateAI() => On.AbstractCreature.Chain_InitiateAI(s => s.InitiateAIBody())(this);

    private void InitiateAIBody()
    {
        if (abstractAI != null) abstractAI.RealAI = new ArtificialIntelligence(this, world);
    }
}

public class AbstractCreatureAI
{
    public ArtificialIntelligence RealAI;
    public AbstractCreatureAI(World world, AbstractCreature parent) { }
}

public class CreatureState
{
    public CreatureState(AbstractCreature creature) { }
}

public class HealthState : CreatureState
{
    public float health = 1f;
    public HealthState(AbstractCreature creature) : base(creature) { }
}

public class NoHealthState : CreatureState
{
    public NoHealthState(AbstractCreature creature) : base(creature) { }
}

public class PlayerState : CreatureState
{
    public PlayerState(AbstractCreature creature) : base(creature) { }
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, vel;
    public float rad, mass, submersion;
    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass) { this.owner = owner; this.index = index; this.pos = lastPos = pos; this.rad = rad; this.mass = mass; }

    /// <summary>The stand-in's creatures have one chunk each, which faces straight up.</summary>
    public Vector2 Rotation => new Vector2(0f, 1f);

    public void MoveFromOutsideMyUpdate(bool eu, Vector2 moveTo) => pos = moveTo;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public class Appendage
    {
        public class Pos { }
    }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public GraphicsModule graphicsModule;
    public float gravity = 0.9f, airFriction = 0.999f, waterFriction = 0.9f, bounce = 0.1f, surfaceFriction = 0.5f, buoyancy = 0.5f;
    public int collisionLayer;
    public bool CollideWithTerrain = true, GoThroughFloors;

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) { this.abstractPhysicalObject = abstractPhysicalObject; }

    public BodyChunk firstChunk => bodyChunks[0];
    /// <summary>
    /// This is always 0 here, while in the game it follows how deep the object's chunks are in
    /// water.
    /// </summary>
    public float Submersion => 0f;

    public virtual void PlaceInRoom(Room placeRoom)
    {
        foreach (BodyChunk chunk in bodyChunks) chunk.pos = chunk.lastPos = placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile);
        placeRoom.AddObject(this);
    }

    public virtual void InitiateGraphicsModule() { }
    public virtual void Collide(PhysicalObject otherObject, int myChunk, int otherChunk) { }
    public virtual void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) { }
    public virtual void Grabbed(Creature.Grasp grasp) { }

    public override void Update(bool eu)
    {
        foreach (BodyChunk chunk in bodyChunks)
        {
            chunk.lastPos = chunk.pos;
            chunk.vel.y -= gravity;
            chunk.vel *= airFriction;
            chunk.pos += chunk.vel;
            if (CollideWithTerrain && chunk.pos.y < chunk.rad)
            {
                TerrainImpact(chunk.index, new IntVector2(0, -1), -chunk.vel.y, true);
                chunk.pos.y = chunk.rad;
                chunk.vel.y = -chunk.vel.y * bounce;
                chunk.vel.x *= surfaceFriction;
            }
        }
        graphicsModule?.Update();
    }
}

public class Creature : PhysicalObject
{
    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool register = false) : base(value, register) { }
        public static readonly DamageType Stab = new("Stab", true), Explosion = new("Explosion", true);
    }

    public class Grasp
    {
        public enum Shareability { CanNotShare, NonExclusive }

        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed, chunkGrabbed;
        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed, int chunkGrabbed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; this.chunkGrabbed = chunkGrabbed; }
        public BodyChunk grabbedChunk => grabbed.bodyChunks[chunkGrabbed];

        public void Release()
        {
            if (grabber.grasps[graspUsed] == this) grabber.grasps[graspUsed] = null;
        }
    }

    public AbstractCreature abstractCreature;
    public Grasp[] grasps;
    public bool dead;
    public int stun;
    public IntVector2? enteringShortCut;
    public WorldCoordinate NPCTransportationDestination;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature)
    {
        this.abstractCreature = abstractCreature;
        grasps = new Grasp[abstractCreature.creatureTemplate.grasps];
        // Plain creatures get one body chunk of radius 9 and mass 1.
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 9f, 1f) };
    }

    public CreatureTemplate Template => abstractCreature.creatureTemplate;
    public CreatureState State => abstractCreature.state;
    public bool Consious => !dead && stun <= 0;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public override void Update(bool eu) => On.Creature.Chain_Update((s, e) => s.CreatureUpdate(e))(this, eu);

    private void CreatureUpdate(bool eu)
    {
        base.Update(eu);
        if (stun > 0) stun--;
    }

    public virtual void Die() => dead = true;
    /// <summary>The colour the game draws the creature in while it travels through a shortcut.</summary>
    public virtual Color ShortCutColor() => new Color(1f, 1f, 1f);
    public void Stun(int st) => stun = Math.Max(stun, st);

    /// <summary>A HealthState loses damage over resistance and dies at 0; other states die at the instant-death limit.</summary>
    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (State is HealthState healthState)
        {
            healthState.health -= damage / Template.baseDamageResistance;
            if (healthState.health <= 0f) Die();
        }
        else if (damage >= Template.instantDeathDamageLimit) Die();
        Stun((int)(stunBonus / Template.baseStunResistance));
    }

    /// <summary>
    /// This grab always succeeds and ignores shareability and dominance. In the game those decide
    /// whether an object that another creature already holds can be taken.
    /// </summary>
    public bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying)
    {
        grasps[graspUsed]?.Release();
        grasps[graspUsed] = new Grasp(this, obj, graspUsed, chunkGrabbed);
        obj.Grabbed(grasps[graspUsed]);
        return true;
    }

    public void LoseAllGrasps()
    {
        for (int i = 0; i < grasps.Length; i++) ReleaseGrasp(i);
    }

    public virtual void ReleaseGrasp(int grasp) => grasps[grasp]?.Release();
}

public class InsectoidCreature : Creature
{
    public InsectoidCreature(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }
}

public class DaddyLongLegs : Creature
{
    public DaddyLongLegs(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }
}

public interface IPlayerEdible
{
    void BitByPlayer(Creature.Grasp grasp, bool eu);
    void ThrowByPlayer();
    int BitesLeft { get; }
    int FoodPoints { get; }
    bool Edible { get; }
    bool AutomaticPickUp { get; }
}

public class Player : Creature
{
    public enum ObjectGrabability { CantGrab, OneHand }

    public int slowMovementStun, blink, foodInStomach;
    public float drown, aerobicLevel;
    public bool exhausted;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }

    public override void InitiateGraphicsModule() => graphicsModule ??= new PlayerGraphics(this);

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (slowMovementStun > 0) slowMovementStun--;
        if (blink > 0) blink--;
    }

    public void Blink(int ticks) => blink = Math.Max(blink, ticks);

    /// <summary>The game's own body: other creatures can't be picked up, objects go in one hand.</summary>
    public ObjectGrabability Grabability(PhysicalObject obj) => On.Player.Chain_Grabability((s, o) => o is Creature ? ObjectGrabability.CantGrab : ObjectGrabability.OneHand)(this, obj);

    public void SlugcatGrab(PhysicalObject obj, int graspUsed) => Grab(obj, graspUsed, 0, Grasp.Shareability.CanNotShare, 0.5f, true, false);

    /// <summary>One bite of the first edible held.</summary>
    public void BiteEdibleObject(bool eu)
    {
        Grasp grasp = grasps.FirstOrDefault(g => g?.grabbed is IPlayerEdible);
        (grasp?.grabbed as IPlayerEdible)?.BitByPlayer(grasp, eu);
    }

    public void ObjectEaten(IPlayerEdible edible) => foodInStomach += edible.FoodPoints;
}

public class AIModule
{
    public ArtificialIntelligence AI;
    public AIModule(ArtificialIntelligence AI) { this.AI = AI; }
    public virtual void Update() { }
}

public class ArtificialIntelligence
{
    public AbstractCreature creature;
    public PathFinder pathFinder;
    public ThreatTracker threatTracker;
    public List<AIModule> modules = new List<AIModule>();

    public ArtificialIntelligence(AbstractCreature creature, World world) { this.creature = creature; }

    public void AddModule(AIModule module)
    {
        modules.Add(module);
        if (module is PathFinder pather) pathFinder = pather;
        if (module is ThreatTracker tracker) threatTracker = tracker;
    }

    public virtual void Update()
    {
        foreach (AIModule module in modules) module.Update();
    }
}

public class PathFinder : AIModule
{
    protected WorldCoordinate destination;
    public PathFinder(ArtificialIntelligence AI, World world, AbstractCreature creature) : base(AI) { destination = creature.pos; }
    public WorldCoordinate GetDestination => destination;
    public void SetDestination(WorldCoordinate dest) => destination = dest;
}

public class StandardPather : PathFinder
{
    public StandardPather(ArtificialIntelligence AI, World world, AbstractCreature creature) : base(AI, world, creature) { }

    /// <summary>A step of one tile, straight or diagonal, toward the destination; none at it.</summary>
    public MovementConnection FollowPath(WorldCoordinate originPos, bool actuallyFollowingThisPath)
    {
        if (originPos == destination) return null;
        // A shortcut from this tile is taken when its exit lies nearer the destination.
        if (AI.creature.realizedCreature.room.shortcuts.TryGetValue(originPos.Tile, out IntVector2 exit) && TileDistance(exit) < TileDistance(originPos.Tile))
        {
            return new MovementConnection(MovementConnection.MovementType.ShortCut, originPos, new WorldCoordinate(originPos.room, exit.x, exit.y, -1), 1);
        }
        int dx = Math.Sign(destination.x - originPos.x), dy = Math.Sign(destination.y - originPos.y);
        var type = dx != 0 && dy != 0 ? MovementConnection.MovementType.OpenDiagonal : MovementConnection.MovementType.Standard;
        return new MovementConnection(type, originPos, new WorldCoordinate(originPos.room, originPos.x + dx, originPos.y + dy, -1), 1);
    }

    private int TileDistance(IntVector2 tile) => Math.Max(Math.Abs(destination.x - tile.x), Math.Abs(destination.y - tile.y));
}

public class ThreatTracker : AIModule
{
    public List<Creature> threats = new List<Creature>();
    /// <summary>
    /// The limit is ignored, so the list holds every distinct threat added until Update forgets it.
    /// The game caps the creatures it remembers at this number.
    /// </summary>
    public ThreatTracker(ArtificialIntelligence AI, int maxRememberedCreatures) : base(AI) { }

    public void AddThreatCreature(Creature creature)
    {
        if (!threats.Contains(creature)) threats.Add(creature);
    }

    /// <summary>Forgets threats that died or are no longer in the creature's room.</summary>
    public override void Update() => threats.RemoveAll(c => c.dead || c.slatedForDeletetion || c.room != AI.creature.realizedCreature?.room);

    /// <summary>0 with no threat, rising to 1 as the nearest comes from the edge of sight to the creature.</summary>
    public float Utility()
    {
        Vector2 pos = AI.creature.realizedCreature.mainBodyChunk.pos;
        return threats.Select(c => Mathf.InverseLerp(AI.creature.creatureTemplate.visualRadius, 0f, Vector2.Distance(c.mainBodyChunk.pos, pos))).DefaultIfEmpty(0f).Max();
    }
}

public class MovementConnection
{
    public class MovementType : ExtEnum<MovementType>
    {
        public MovementType(string value, bool register = false) : base(value, register) { }
        public static readonly MovementType Standard = new("Standard", true), OpenDiagonal = new("OpenDiagonal", true), ShortCut = new("ShortCut", true),
            NPCTransportation = new("NPCTransportation", true), OffScreenMovement = new("OffScreenMovement", true), BetweenRooms = new("BetweenRooms", true);
    }

    public MovementType type;
    public WorldCoordinate startCoord, destinationCoord;
    public MovementConnection(MovementType type, WorldCoordinate startCoord, WorldCoordinate destinationCoord, int distance) { this.type = type; this.startCoord = startCoord; this.destinationCoord = destinationCoord; }
    public IntVector2 StartTile => startCoord.Tile;
    public IntVector2 DestTile => destinationCoord.Tile;
}

public class GraphicsModule
{
    public PhysicalObject owner;
    public GraphicsModule(PhysicalObject owner, bool internalContainers) { this.owner = owner; }
    public virtual void Update() { }
    public virtual void Reset() { }
    public virtual void BringSpritesToFront() { }
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = new FSprite[0];
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        newContainer ??= rCam.ReturnFContainer("Midground");
        foreach (FSprite sprite in sLeaser.sprites) newContainer.AddChild(sprite);
    }
}

public class PlayerGraphics : GraphicsModule
{
    public float malnourished;
    /// <summary>Per body chunk: [i, 0] this tick's drawn position, [i, 1] last tick's.</summary>
    public Vector2[,] drawPositions;

    public PlayerGraphics(PhysicalObject owner) : base(owner, false) { drawPositions = new Vector2[owner.bodyChunks.Length, 2]; }

    public override void Update()
    {
        for (int i = 0; i < owner.bodyChunks.Length; i++)
        {
            drawPositions[i, 1] = drawPositions[i, 0];
            drawPositions[i, 0] = owner.bodyChunks[i].pos;
        }
    }
}

public struct RoomPalette
{
    public Color blackColor;
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public GraphicsModule drawableObject;
        public FSprite[] sprites;

        public SpriteLeaser(GraphicsModule drawableObject, RoomCamera rCam)
        {
            this.drawableObject = drawableObject;
            drawableObject.InitiateSprites(this, rCam);
            drawableObject.ApplyPalette(this, rCam, rCam.currentPalette);
        }
    }

    public RoomPalette currentPalette;
    public List<SpriteLeaser> spriteLeasers = new List<SpriteLeaser>();
    private readonly Dictionary<string, FContainer> containers = new Dictionary<string, FContainer>();

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out FContainer c) ? c : containers[layerName] = new FContainer();

    /// <summary>Draws every leaser; those of deleted objects take their sprites away instead.</summary>
    public void DrawUpdate(float timeStacker)
    {
        foreach (SpriteLeaser sLeaser in spriteLeasers.ToArray())
        {
            if (sLeaser.drawableObject.owner.slatedForDeletetion)
            {
                foreach (FSprite sprite in sLeaser.sprites) sprite.RemoveFromContainer();
                spriteLeasers.Remove(sLeaser);
            }
            else sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, Vector2.zero);
        }
    }
}

public class Room
{
    public List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    public RoomCamera camera = new RoomCamera();
    public List<SoundID> playedSounds = new List<SoundID>();
    /// <summary>Shortcut entrance tiles and the exit tile each leads to.</summary>
    public Dictionary<IntVector2, IntVector2> shortcuts = new Dictionary<IntVector2, IntVector2>();

    /// <summary>Places the object and, as the room is seen, starts its graphics and sprites.</summary>
    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
        if (obj is PhysicalObject physicalObject)
        {
            physicalObject.InitiateGraphicsModule();
            if (physicalObject.graphicsModule != null) camera.spriteLeasers.Add(new RoomCamera.SpriteLeaser(physicalObject.graphicsModule, camera));
        }
    }

    /// <summary>One tick: every object, creatures through the shortcuts they enter, collisions between touching chunks, drawing.</summary>
    public void Update()
    {
        foreach (UpdatableAndDeletable obj in updateList.ToArray())
        {
            if (!obj.slatedForDeletetion) obj.Update(false);
            if (obj is Creature creature && creature.enteringShortCut is IntVector2 entrance && shortcuts.TryGetValue(entrance, out IntVector2 exit))
            {
                creature.enteringShortCut = null;
                foreach (BodyChunk chunk in creature.bodyChunks) chunk.pos = chunk.lastPos = MiddleOfTile(exit);
            }
        }
        PhysicalObject[] objects = updateList.OfType<PhysicalObject>().Where(o => !o.slatedForDeletetion).ToArray();
        for (int i = 0; i < objects.Length; i++)
        {
            for (int j = i + 1; j < objects.Length; j++)
            {
                foreach (BodyChunk a in objects[i].bodyChunks)
                {
                    foreach (BodyChunk b in objects[j].bodyChunks)
                    {
                        if (Vector2.Distance(a.pos, b.pos) >= a.rad + b.rad) continue;
                        objects[i].Collide(objects[j], a.index, b.index);
                        objects[j].Collide(objects[i], b.index, a.index);
                    }
                }
            }
        }
        updateList.RemoveAll(o => o.slatedForDeletetion);
        camera.DrawUpdate(1f);
    }

    public IntVector2 GetTilePosition(Vector2 pos) => new IntVector2((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));
    public WorldCoordinate GetWorldCoordinate(Vector2 pos)
    {
        IntVector2 tile = GetTilePosition(pos);
        return new WorldCoordinate(0, tile.x, tile.y, -1);
    }
    public Vector2 MiddleOfTile(IntVector2 tile) => new Vector2(tile.x * 20f + 10f, tile.y * 20f + 10f);
    /// <summary>
    /// Each PlaySound overload here only records the id in playedSounds, while the game plays the
    /// sound at the given place.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, Vector2 pos) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, BodyChunk chunk) => playedSounds.Add(soundId);
}

/// <summary>An effect that lasts its lifetime in ticks and then goes; nothing is drawn.</summary>
public class CosmeticSprite : UpdatableAndDeletable
{
    public Vector2 pos;
    public int lifeTime, age;
    public override void Update(bool eu)
    {
        if (++age >= lifeTime) Destroy();
    }
}

/// <summary>
/// ExplosionSpikes, ShockWave and ExplosionLight keep only a position and a lifetime and draw
/// nothing, while in the game they are visible effects.
/// </summary>
public class ExplosionSpikes : CosmeticSprite
{
    public ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color) { this.pos = pos; this.lifeTime = (int)lifeTime; }
}

public class ShockWave : CosmeticSprite
{
    public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer) { this.pos = pos; this.lifeTime = lifeTime; }
}

public class Explosion : CosmeticSprite
{
    public class ExplosionLight : CosmeticSprite
    {
        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color color) { this.pos = pos; this.lifeTime = lifeTime; }
    }

    public PhysicalObject sourceObject;
    public float rad, damage, stun;

    /// <summary>
    /// Force, deafen, the kill-tag arguments, minimum stun and background noise are ignored. The
    /// game's explosion also pushes nearby chunks away by its force.
    /// </summary>
    public Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float stun, float deafen, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise)
    {
        this.sourceObject = sourceObject; this.pos = pos; this.lifeTime = lifeTime; this.rad = rad; this.damage = damage; this.stun = stun;
    }

    /// <summary>On its first tick it hits every other creature that has a chunk within its radius.</summary>
    public override void Update(bool eu)
    {
        if (age == 0)
        {
            foreach (Creature creature in room.updateList.OfType<Creature>().Where(c => c != sourceObject).ToArray())
            {
                BodyChunk hit = creature.bodyChunks.FirstOrDefault(chunk => Vector2.Distance(chunk.pos, pos) < rad);
                if (hit != null) creature.Violence(null, null, hit, null, Creature.DamageType.Explosion, damage, stun);
            }
        }
        base.Update(eu);
    }
}

public class IconSymbol
{
    public struct IconSymbolData
    {
        public CreatureTemplate.Type critType;
        public AbstractPhysicalObject.AbstractObjectType itemType;
        public int intData;
        public IconSymbolData(CreatureTemplate.Type critType, AbstractPhysicalObject.AbstractObjectType itemType, int intData) { this.critType = critType; this.itemType = itemType; this.intData = intData; }
    }
}

public static class CreatureSymbol
{
    /// <summary>
    /// Every kind gets the same grey here, while the game gives each creature kind its own icon
    /// colour.
    /// </summary>
    public static Color ColorOfCreature(IconSymbol.IconSymbolData iconData) => On.CreatureSymbol.Chain_ColorOfCreature(d => new Color(0.66f, 0.66f, 0.66f))(iconData);
    /// <summary>
    /// Every kind gets the same sprite here, while the game names a separate icon sprite for each
    /// creature kind.
    /// </summary>
    public static string SpriteNameOfCreature(IconSymbol.IconSymbolData iconData) => On.CreatureSymbol.Chain_SpriteNameOfCreature(d => "Futile_White")(iconData);
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
    }

    public static List<SandboxUnlockID> CreatureUnlockList = new List<SandboxUnlockID>();

    /// <summary>The game's own body knows none of the unlocks that this stand-in has.</summary>
    public bool SandboxItemUnlocked(SandboxUnlockID unlock) => On.MultiplayerUnlocks.Chain_SandboxItemUnlocked((s, u) => false)(this, unlock);

    /// <summary>The game's own bodies pair an unlock and a creature type of the same name.</summary>
    public static SandboxUnlockID SandboxUnlockForSymbolData(IconSymbol.IconSymbolData data) => On.MultiplayerUnlocks.Chain_SandboxUnlockForSymbolData(
        d => SandboxUnlockID.values.entries.Contains(d.critType.value) ? new SandboxUnlockID(d.critType.value) : null)(data);

    public static IconSymbol.IconSymbolData SymbolDataForSandboxUnlock(SandboxUnlockID unlockID) => On.MultiplayerUnlocks.Chain_SymbolDataForSandboxUnlock(
        u => new IconSymbol.IconSymbolData(new CreatureTemplate.Type(u.value), AbstractPhysicalObject.AbstractObjectType.Creature, 0))(unlockID);
}

namespace Menu
{
    public class SandboxSettingsInterface
    {
        /// <summary>The game's own body: one score, 0, for each unlock id.</summary>
        public static void DefaultKillScores(ref int[] killScores) => On.Menu.SandboxSettingsInterface.Chain_DefaultKillScores(
            (ref int[] scores) => scores = new int[MultiplayerUnlocks.SandboxUnlockID.values.Count])(ref killScores);
    }
}
