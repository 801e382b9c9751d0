/*
 * Makes the three mosquito types available in sandbox mode. Apply hooks the kill-score, unlock,
 * icon, colour and sprite lookups, and appends the three unlock IDs to
 * MultiplayerUnlocks.CreatureUnlockList. The hooks map each creature type to its unlock ID and
 * back, report the three unlocks as unlocked, and give each its own colour and one shared icon
 * sprite. Every other value is passed to the original method.
 */
using UnityEngine;

namespace Mosquitoes
{
    /// <summary>
    /// Adds new sandbox creatures and icons.
    /// </summary>
    public class NewSandboxCreatures
    {
        
        public static void Apply()
        {
            On.Menu.SandboxSettingsInterface.DefaultKillScores += DefaultKillScores;
            On.MultiplayerUnlocks.SandboxUnlockForSymbolData += SandboxUnlockForSymbolData;
            On.MultiplayerUnlocks.SymbolDataForSandboxUnlock += SandboxIcon;
            On.CreatureSymbol.ColorOfCreature += ColorOfCreature;
            On.CreatureSymbol.SpriteNameOfCreature += SpriteNameOfCreature;
            On.MultiplayerUnlocks.SandboxItemUnlocked += SandboxItemUnlocked;
            MultiplayerUnlocks.CreatureUnlockList.Add(EnumExt_Mosquitoes.MosquitoUnlock);
            MultiplayerUnlocks.CreatureUnlockList.Add(EnumExt_Mosquitoes.ExplodingMosquitoUnlock);
            MultiplayerUnlocks.CreatureUnlockList.Add(EnumExt_Mosquitoes.AngryMosquitoUnlock);
        }

        private static void DefaultKillScores(On.Menu.SandboxSettingsInterface.orig_DefaultKillScores orig, ref int[] killScores)
        {
            // The original fills in the defaults first; the mosquito scores are then written at
            // their unlock indices, with ExplodingMosquito worth 2 and the other two worth 1. The
            // array must be long enough to hold those indices.
            orig(ref killScores);
            killScores[EnumExt_Mosquitoes.MosquitoUnlock.Index] = 1;
            killScores[EnumExt_Mosquitoes.ExplodingMosquitoUnlock.Index] = 2;
            killScores[EnumExt_Mosquitoes.AngryMosquitoUnlock.Index] = 1;

        }

        private static bool SandboxItemUnlocked(On.MultiplayerUnlocks.orig_SandboxItemUnlocked orig, MultiplayerUnlocks self, MultiplayerUnlocks.SandboxUnlockID unlock)
        {
            // The three mosquito unlocks return true without consulting the original; the original
            // is asked only about other IDs.
            return unlock == EnumExt_Mosquitoes.MosquitoUnlock || unlock == EnumExt_Mosquitoes.ExplodingMosquitoUnlock || unlock == EnumExt_Mosquitoes.AngryMosquitoUnlock|| unlock == EnumExt_Mosquitoes.AngryMosquitoUnlock|| orig(self, unlock);
        }

        private static MultiplayerUnlocks.SandboxUnlockID SandboxUnlockForSymbolData(On.MultiplayerUnlocks.orig_SandboxUnlockForSymbolData orig, IconSymbol.IconSymbolData data)
        {
            // Maps a creature type to its unlock ID; SandboxIcon below does the reverse, so the
            // two must change together to keep the pairs matched.
            if (data.critType == EnumExt_Mosquitoes.Mosquito)
            {
                return EnumExt_Mosquitoes.MosquitoUnlock;
            }
            if (data.critType == EnumExt_Mosquitoes.ExplodingMosquito)
            {
                return EnumExt_Mosquitoes.ExplodingMosquitoUnlock;
            }
            if (data.critType == EnumExt_Mosquitoes.AngryMosquito)
            {
                return EnumExt_Mosquitoes.AngryMosquitoUnlock;
            }

            return orig(data);
        }

        private static IconSymbol.IconSymbolData SandboxIcon(On.MultiplayerUnlocks.orig_SymbolDataForSandboxUnlock orig, MultiplayerUnlocks.SandboxUnlockID unlockID)
        {
            if (unlockID == EnumExt_Mosquitoes.MosquitoUnlock)
            {
                // Icon data for each unlock uses Creature as the object type and 0 as the extra
                // value.
                return new IconSymbol.IconSymbolData(EnumExt_Mosquitoes.Mosquito, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
            }
            if (unlockID == EnumExt_Mosquitoes.ExplodingMosquitoUnlock)
            {
                return new IconSymbol.IconSymbolData(EnumExt_Mosquitoes.ExplodingMosquito, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
            }
            if (unlockID == EnumExt_Mosquitoes.AngryMosquitoUnlock)
            {
                return new IconSymbol.IconSymbolData(EnumExt_Mosquitoes.AngryMosquito, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
            }

            return orig(unlockID);
        }

        private static Color ColorOfCreature(On.CreatureSymbol.orig_ColorOfCreature orig, IconSymbol.IconSymbolData iconData)
        {
            // Colours are RGB with full alpha: Mosquito (0.8, 0.1, 0), ExplodingMosquito (0.4, 0,
            // 1) and AngryMosquito (0.5, 0.025, 0).
            if (iconData.critType == EnumExt_Mosquitoes.Mosquito)
            {
                return new Color(0.8f, 0.1f, 0);
            }
            if (iconData.critType == EnumExt_Mosquitoes.ExplodingMosquito)
            {
                return new Color(0.4f, 0, 1f);
            }
            if (iconData.critType == EnumExt_Mosquitoes.AngryMosquito)
            {
                return new Color(0.5f, 0.025f, 0);
            }
            return orig(iconData);
        }

        private static string SpriteNameOfCreature(On.CreatureSymbol.orig_SpriteNameOfCreature orig, IconSymbol.IconSymbolData iconData)
        {
            if (iconData.critType == EnumExt_Mosquitoes.Mosquito || iconData.critType == EnumExt_Mosquitoes.ExplodingMosquito || iconData.critType == EnumExt_Mosquitoes.AngryMosquito)
            {
                // FetchAtlas is called with "MosquitoIcons" on every lookup for these types,
                // before returning the one sprite name all three share, so their icons differ only
                // by colour.
                CustomAtlases.FetchAtlas("MosquitoIcons");
                return "MosquitoIcon";
            }
            return orig(iconData);
        }
    }
} 
