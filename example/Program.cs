/*
 * Plays the host game's part, through the stand-in in stubs/: loads the plug-in, initialises the
 * static world, fills one room with a slugcat and the named creatures, runs it, lets the slugcat
 * eat a mosquito, and shows the sandbox entries.
 * Usage: dotnet run --project example -- [--ticks N] NAME...   (names as a world file writes them)
 */
using Mosquitoes;

int ticks = 900;
var names = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--ticks") ticks = int.Parse(args[++i]);
    else names.Add(args[i]);
}

// The loader creates the plug-in and calls Awake; the game then initialises the static world.
new Mosquitoes.Mosquitoes().Awake();
StaticWorld.InitStaticWorld();

var world = new World();
var room = new Room();
int spawned = 0;
Creature Spawn(CreatureTemplate.Type type, int tileX, int tileY)
{
    var abstractCreature = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(type), null, new WorldCoordinate(0, tileX, tileY, -1), new EntityID(-1, ++spawned));
    abstractCreature.Realize();
    abstractCreature.realizedCreature.PlaceInRoom(room);
    return abstractCreature.realizedCreature;
}

// As a room line of a world file: the slugcat at tile 0, each named creature four tiles further.
var player = (Player)Spawn(CreatureTemplate.Type.Slugcat, 0, 0);
var types = new List<CreatureTemplate.Type>();
var creatures = new List<Creature>();
foreach (string name in names)
{
    CreatureTemplate.Type type = WorldLoader.CreatureTypeFromString(name);
    Console.WriteLine(type == null ? $"{name}: unknown creature" : $"{name}: {type}");
    if (type == null) continue;
    types.Add(type);
    creatures.Add(Spawn(type, 4 * types.Count, 2));
}

string Describe(Creature c)
{
    string text = $"{c.Template.name} at {c.mainBodyChunk.pos}";
    if (c is Mosquito m)
    {
        FSprite[] sprites = room.camera.spriteLeasers.Find(s => s.drawableObject.owner == m)?.sprites;
        text += $" {m.mode}{(m.grasps[0] != null ? " on " + ((Creature)m.grasps[0].grabbed).Template.name : "")}, bloat {m.bloat:0.00}";
        if (sprites != null) text += $", body sprite scale {sprites[0].scale:0.00}, needle {sprites[3].rotation:0}°";
    }
    else if (c.State is HealthState h) text += $", health {h.health:0.00}";
    return text + (c.dead ? ", dead" : "") + (c.slatedForDeletetion ? ", gone" : "");
}

var exploded = new HashSet<UpdatableAndDeletable>();
for (int tick = 1; tick <= ticks; tick++)
{
    room.Update();
    foreach (Explosion explosion in room.updateList.OfType<Explosion>().Where(exploded.Add))
    {
        Console.WriteLine($"tick {tick}: explosion at {explosion.pos}");
    }
    if (tick % 60 != 0) continue;
    var graphics = (PlayerGraphics)player.graphicsModule;
    Console.WriteLine($"tick {tick}: slugcat stun {player.stun}, slowed {player.slowMovementStun}, drowning {player.drown:0.00}, malnourished {graphics.malnourished:0.00}{(player.dead ? ", dead" : "")}");
    foreach (Creature c in creatures) Console.WriteLine("  " + Describe(c));
}

// The slugcat picks up a mosquito still in the room and eats it bite by bite.
Mosquito meal = creatures.OfType<Mosquito>().FirstOrDefault(m => !m.slatedForDeletetion);
if (meal == null || player.dead) Console.WriteLine("no mosquito to eat");
else if (player.Grabability(meal) == Player.ObjectGrabability.CantGrab) Console.WriteLine($"the slugcat can't pick up the {meal.Template.name}");
else
{
    player.SlugcatGrab(meal, 0);
    while (player.grasps[0] != null)
    {
        player.BiteEdibleObject(false);
        Console.WriteLine($"bite: {meal.BitesLeft} bites left, food {player.foodInStomach}");
    }
    for (int i = 0; i < 3; i++) room.Update();
    Console.WriteLine(room.updateList.Contains(meal) ? "the body is still there" : "the body is gone");
}

// The sandbox menu: each named creature's unlock.
foreach (CreatureTemplate.Type type in types.Distinct())
{
    MultiplayerUnlocks.SandboxUnlockID unlock = MultiplayerUnlocks.SandboxUnlockForSymbolData(new IconSymbol.IconSymbolData(type, AbstractPhysicalObject.AbstractObjectType.Creature, 0));
    if (unlock == null) continue;
    int[] killScores = null;
    Menu.SandboxSettingsInterface.DefaultKillScores(ref killScores);
    IconSymbol.IconSymbolData icon = MultiplayerUnlocks.SymbolDataForSandboxUnlock(unlock);
    string sprite = CreatureSymbol.SpriteNameOfCreature(icon);
    Console.WriteLine($"sandbox {unlock}: unlocked {new MultiplayerUnlocks().SandboxItemUnlocked(unlock)}, kill score {killScores[unlock.Index]}, icon {icon.critType} sprite {sprite}" +
        $" (in atlas: {Futile.atlasManager.DoesContainElementWithName(sprite)}), colour {CreatureSymbol.ColorOfCreature(icon)}");
}
