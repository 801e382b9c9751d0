/*
 * Plays the host's part for the tests, as example/ does: the plug-in is loaded once, each test
 * initialises the static world again and gets a new room with a seeded random state.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mosquitoes.Tests;

internal static class Host
{
    private static bool loaded;
    public static Room room;

    public static void Start()
    {
        if (!loaded)
        {
            new Mosquitoes().Awake();
            loaded = true;
        }
        StaticWorld.InitStaticWorld();
        UnityEngine.Random.InitState(1);
        room = new Room();
    }

    public static T Spawn<T>(CreatureTemplate.Type type, int tileX, int tileY, int id = 1) where T : Creature
    {
        var abstractCreature = new AbstractCreature(new World(), StaticWorld.GetCreatureTemplate(type), null, new WorldCoordinate(0, tileX, tileY, -1), new EntityID(-1, id));
        abstractCreature.Realize();
        abstractCreature.realizedCreature.PlaceInRoom(room);
        return (T)abstractCreature.realizedCreature;
    }

    public static void Run(int ticks)
    {
        for (int i = 0; i < ticks; i++) room.Update();
    }

    /// <summary>Runs until the condition holds, at most the given number of ticks.</summary>
    public static bool RunUntil(Func<bool> condition, int maxTicks)
    {
        for (int i = 0; i < maxTicks && !condition(); i++) room.Update();
        return condition();
    }
}
