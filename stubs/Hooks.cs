/*
 * Stand-in for the host: the MonoMod HookGen classes On.* for the game methods that the mod hooks.
 * Not this project's code. Each event holds hooks; the game stand-in runs a hooked method through
 * Chain_X, which wraps its own body as a detour does: the hook added last is outermost, each gets
 * the next as orig, and the innermost orig is the method's own body.
 */
using System;
using System.Collections.Generic;
using Type = CreatureTemplate.Type;
using IconData = IconSymbol.IconSymbolData;
using UnlockID = MultiplayerUnlocks.SandboxUnlockID;

namespace On
{
    /// <summary>
    /// Unlike HookGen, whose On.* events apply a runtime detour to the game method as soon as a
    /// hook is added, these events are plain multicast delegates that do nothing by themselves.
    /// Each Chain_X call builds a new chain from the hooks subscribed at that moment, and with no
    /// hook the null event gives back the body unchanged.
    /// </summary>
    internal static class Detour
    {
        internal static TOrig Chain<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> bind) where THook : Delegate
        {
            if (hooks != null)
            {
                foreach (THook hook in hooks.GetInvocationList())
                {
                    body = bind(hook, body);
                }
            }
            return body;
        }
    }

    public static class Creature
    {
        public delegate void orig_Update(global::Creature self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Chain_Update(orig_Update body) => Detour.Chain(Update, body, (h, o) => (s, eu) => h(o, s, eu));
    }

    public static class Player
    {
        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability;
        internal static orig_Grabability Chain_Grabability(orig_Grabability body) => Detour.Chain(Grabability, body, (h, o) => (s, obj) => h(o, s, obj));
    }

    public static class WorldLoader
    {
        public delegate Type orig_CreatureTypeFromString(string s);
        public delegate Type hook_CreatureTypeFromString(orig_CreatureTypeFromString orig, string s);
        public static event hook_CreatureTypeFromString CreatureTypeFromString;
        internal static orig_CreatureTypeFromString Chain_CreatureTypeFromString(orig_CreatureTypeFromString body) => Detour.Chain(CreatureTypeFromString, body, (h, o) => s => h(o, s));
    }

    public static class AbstractCreature
    {
        public delegate void orig_ctor(global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public delegate void hook_ctor(orig_ctor orig, global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public static event hook_ctor ctor;
        internal static orig_ctor Chain_ctor(orig_ctor body) => Detour.Chain(ctor, body, (h, o) => (s, w, t, r, p, id) => h(o, s, w, t, r, p, id));

        public delegate void orig_Realize(global::AbstractCreature self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractCreature self);
        public static event hook_Realize Realize;
        internal static orig_Realize Chain_Realize(orig_Realize body) => Detour.Chain(Realize, body, (h, o) => s => h(o, s));

        public delegate void orig_InitiateAI(global::AbstractCreature self);
        public delegate void hook_InitiateAI(orig_InitiateAI orig, global::AbstractCreature self);
        public static event hook_InitiateAI InitiateAI;
        internal static orig_InitiateAI Chain_InitiateAI(orig_InitiateAI body) => Detour.Chain(InitiateAI, body, (h, o) => s => h(o, s));
    }

    public static class CreatureTemplate
    {
        public delegate void orig_ctor_Type_CreatureTemplate_List1_List1_Relationship(global::CreatureTemplate self, Type type, global::CreatureTemplate ancestor, List<global::TileTypeResistance> tileResistances, List<global::TileConnectionResistance> connectionResistances, global::CreatureTemplate.Relationship defaultRelationship);
        public delegate void hook_ctor_Type_CreatureTemplate_List1_List1_Relationship(orig_ctor_Type_CreatureTemplate_List1_List1_Relationship orig, global::CreatureTemplate self, Type type, global::CreatureTemplate ancestor, List<global::TileTypeResistance> tileResistances, List<global::TileConnectionResistance> connectionResistances, global::CreatureTemplate.Relationship defaultRelationship);
        public static event hook_ctor_Type_CreatureTemplate_List1_List1_Relationship ctor_Type_CreatureTemplate_List1_List1_Relationship;
        internal static orig_ctor_Type_CreatureTemplate_List1_List1_Relationship Chain_ctor(orig_ctor_Type_CreatureTemplate_List1_List1_Relationship body) => Detour.Chain(ctor_Type_CreatureTemplate_List1_List1_Relationship, body, (h, o) => (s, t, a, tr, cr, r) => h(o, s, t, a, tr, cr, r));
    }

    public static class StaticWorld
    {
        public delegate void orig_InitStaticWorld();
        public delegate void hook_InitStaticWorld(orig_InitStaticWorld orig);
        public static event hook_InitStaticWorld InitStaticWorld;
        internal static orig_InitStaticWorld Chain_InitStaticWorld(orig_InitStaticWorld body) => Detour.Chain(InitStaticWorld, body, (h, o) => () => h(o));
    }

    public static class MultiplayerUnlocks
    {
        public delegate UnlockID orig_SandboxUnlockForSymbolData(IconData data);
        public delegate UnlockID hook_SandboxUnlockForSymbolData(orig_SandboxUnlockForSymbolData orig, IconData data);
        public static event hook_SandboxUnlockForSymbolData SandboxUnlockForSymbolData;
        internal static orig_SandboxUnlockForSymbolData Chain_SandboxUnlockForSymbolData(orig_SandboxUnlockForSymbolData body) => Detour.Chain(SandboxUnlockForSymbolData, body, (h, o) => d => h(o, d));

        public delegate IconData orig_SymbolDataForSandboxUnlock(UnlockID unlockID);
        public delegate IconData hook_SymbolDataForSandboxUnlock(orig_SymbolDataForSandboxUnlock orig, UnlockID unlockID);
        public static event hook_SymbolDataForSandboxUnlock SymbolDataForSandboxUnlock;
        internal static orig_SymbolDataForSandboxUnlock Chain_SymbolDataForSandboxUnlock(orig_SymbolDataForSandboxUnlock body) => Detour.Chain(SymbolDataForSandboxUnlock, body, (h, o) => u => h(o, u));

        public delegate bool orig_SandboxItemUnlocked(global::MultiplayerUnlocks self, UnlockID unlock);
        public delegate bool hook_SandboxItemUnlocked(orig_SandboxItemUnlocked orig, global::MultiplayerUnlocks self, UnlockID unlock);
        public static event hook_SandboxItemUnlocked SandboxItemUnlocked;
        internal static orig_SandboxItemUnlocked Chain_SandboxItemUnlocked(orig_SandboxItemUnlocked body) => Detour.Chain(SandboxItemUnlocked, body, (h, o) => (s, u) => h(o, s, u));
    }

    public static class CreatureSymbol
    {
        public delegate UnityEngine.Color orig_ColorOfCreature(IconData iconData);
        public delegate UnityEngine.Color hook_ColorOfCreature(orig_ColorOfCreature orig, IconData iconData);
        public static event hook_ColorOfCreature ColorOfCreature;
        internal static orig_ColorOfCreature Chain_ColorOfCreature(orig_ColorOfCreature body) => Detour.Chain(ColorOfCreature, body, (h, o) => d => h(o, d));

        public delegate string orig_SpriteNameOfCreature(IconData iconData);
        public delegate string hook_SpriteNameOfCreature(orig_SpriteNameOfCreature orig, IconData iconData);
        public static event hook_SpriteNameOfCreature SpriteNameOfCreature;
        internal static orig_SpriteNameOfCreature Chain_SpriteNameOfCreature(orig_SpriteNameOfCreature body) => Detour.Chain(SpriteNameOfCreature, body, (h, o) => d => h(o, d));
    }
}

namespace On.Menu
{
    public static class SandboxSettingsInterface
    {
        public delegate void orig_DefaultKillScores(ref int[] killScores);
        public delegate void hook_DefaultKillScores(orig_DefaultKillScores orig, ref int[] killScores);
        public static event hook_DefaultKillScores DefaultKillScores;
        internal static orig_DefaultKillScores Chain_DefaultKillScores(orig_DefaultKillScores body) => Detour.Chain(DefaultKillScores, body, (h, o) => (ref int[] k) => h(o, ref k));
    }
}
