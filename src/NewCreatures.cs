/*
 * Adds three mosquito creature types to the game through On hooks and a rebuilt template table.
 * Apply attaches hooks that turn level text such as "mos" into a type and give templates their
 * names. The same hooks give a MosquitoState, a Mosquito body and a MosquitoAI to any creature
 * whose template descends from Mosquito, in place of the game's own. StartPatch builds the base
 * Mosquito template and its ExplodingMosquito and AngryMosquito children, and puts every template
 * back into StaticWorld.creatureTemplates by type index. It then pads the relationship arrays and
 * sets how mosquitoes and other creatures treat each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mosquitoes;

//CLASSES DEFINITION, OVERWRITING
internal static class NewCreatures
{
    /// <summary>
    /// Only hooks are attached here; the template table they depend on is filled by the separate
    /// StartPatch call.
    /// </summary>
    public static void Apply()
    {
        On.Player.Grabability += Player_Grabability;
        On.WorldLoader.CreatureTypeFromString += WorldLoader_CreatureTypeFromString;
        On.AbstractCreature.ctor += CtorPatch;
        On.AbstractCreature.Realize += RealizePatch;
        On.AbstractCreature.InitiateAI += InitiateAIPatch;
        On.CreatureTemplate.ctor_Type_CreatureTemplate_List1_List1_Relationship += CreatureTemplateCtorPatch;
    }

    //GRABABILITY
    private static Player.ObjectGrabability Player_Grabability(On.Player.orig_Grabability orig, Player self, PhysicalObject obj)
    {
        // A mosquito can be picked up with one hand unless its first grasp is holding this same
        // player, in which case the player cannot grab it; every other object falls through to the
        // original rule.
        if (obj is Mosquito mosquito)
        {
            if (mosquito.grasps[0] != null && mosquito.grasps[0].grabbed == self)
                return Player.ObjectGrabability.CantGrab;

            return Player.ObjectGrabability.OneHand;
        }

        return orig(self, obj);
    }

    public static CreatureTemplate.Type WorldLoader_CreatureTypeFromString(On.WorldLoader.orig_CreatureTypeFromString orig, string s)
    {
        // Matching is done on the lowercased text, so "MOS" and "Mos" both give Mosquito, and "E
        // Mos" lowers to "e mos" and gives ExplodingMosquito; any other string goes to the
        // original lookup.
        string lowered = s.ToLower();

        if (lowered == "mos"
            )
        {
            return EnumExt_Mosquitoes.Mosquito;
        }

        if (lowered == "emos"  || lowered == "e mos" || lowered == "mose" || lowered == "mos e" || lowered == "exploding mosquito")
        {
            return EnumExt_Mosquitoes.ExplodingMosquito;
        }
        if (lowered == "amos" || lowered == "a mos" || lowered == "mosa" || lowered == "mos a" || lowered == "angry mosquito")
        {
            return EnumExt_Mosquitoes.AngryMosquito;
        }
        return orig(s);
    }

    public static void CtorPatch(On.AbstractCreature.orig_ctor orig, AbstractCreature self, World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
    {
        // The original constructor runs first so the state it assigns can be replaced. Testing the
        // top ancestor rather than the type itself means the two variants, whose templates take
        // mosquitoTemplate as ancestor in StartPatch, also get a MosquitoState.
        orig(self, world, creatureTemplate, realizedCreature, pos, ID);
        CreatureTemplate.Type toptype = creatureTemplate.TopAncestor().type;
        if (toptype == EnumExt_Mosquitoes.Mosquito)
        {
            self.state = new MosquitoState(self);
        }

    }

    public static void CreatureTemplateCtorPatch(On.CreatureTemplate.orig_ctor_Type_CreatureTemplate_List1_List1_Relationship orig, CreatureTemplate self, CreatureTemplate.Type type, CreatureTemplate ancestor, List<TileTypeResistance> tileResistances, List<TileConnectionResistance> connectionResistances, CreatureTemplate.Relationship defaultRelationship)
    {

        // Names are assigned after the original constructor runs, for every template built with
        // one of the three types, including those created in StartPatch.
        orig(self, type, ancestor, tileResistances, connectionResistances, defaultRelationship);
        if (type == EnumExt_Mosquitoes.Mosquito)
        {
            self.name = "Mosquito";

        }
        if (type == EnumExt_Mosquitoes.ExplodingMosquito)
        {
            self.name = "ExplodingMosquito";
        }
        if (type == EnumExt_Mosquitoes.AngryMosquito)
        {
            self.name = "AngryMosquito";

        }

    }

    public static void RealizePatch(On.AbstractCreature.orig_Realize orig, AbstractCreature self)
    {
        // Only an unrealized creature is handled; if a body already exists, nothing is done and
        // the original is not called.
        if (self.realizedCreature == null)
        {
            CreatureTemplate.Type toptype = self.creatureTemplate.TopAncestor().type;
            if (toptype == EnumExt_Mosquitoes.Mosquito)
            {
                self.realizedCreature = new Mosquito(self, self.world);
            }
            else
            {
                // Non-mosquito creatures are realized wholly by the original method, which then
                // returns before the steps below.
                orig(self);
                return;
            }
            // This goes through InitiateAIPatch, which attaches a MosquitoAI to the new body.
            self.InitiateAI();
            // Both ends of every stuck-object link are realized, so any object attached to the
            // creature also gets a physical object in the room.
            for (int i = 0; i < self.stuckObjects.Count; i++)
            {
                if (self.stuckObjects[i].A.realizedObject == null)
                {
                    self.stuckObjects[i].A.Realize();
                }
                if (self.stuckObjects[i].B.realizedObject == null)
                {
                    self.stuckObjects[i].B.Realize();
                }
            }
        }
    }


    public static void InitiateAIPatch(On.AbstractCreature.orig_InitiateAI orig, AbstractCreature self)
    {
        // Mosquito-family creatures get a MosquitoAI as their real AI without calling the
        // original; all other creatures use the original.
        CreatureTemplate.Type toptype = self.creatureTemplate.TopAncestor().type;
        if (toptype == EnumExt_Mosquitoes.Mosquito)
        {
            self.abstractAI.RealAI = new MosquitoAI(self, self.world);
        }
        else orig(self);
    }


    public static void StartPatch()
    {
        // Works on a copy of the current table so the new templates can be appended before the
        // array is rebuilt.
        List<CreatureTemplate> creatureTemplates = new List<CreatureTemplate>();
        creatureTemplates.AddRange(StaticWorld.creatureTemplates);
        List<TileTypeResistance> tileResistances = new List<TileTypeResistance>();
        List<TileConnectionResistance> connectionResistances = new List<TileConnectionResistance>();
        CreatureTemplate preBakedPathingCreature = null;

        // The Fly template becomes the pre-baked pathing ancestor; if several match, the last one
        // wins, and if none match it stays null.
        for (int i = 0; i < creatureTemplates.Count; i++)
        {
            if (creatureTemplates[i].type == CreatureTemplate.Type.Fly)
            {
                preBakedPathingCreature = creatureTemplates[i];
            }
        }

        CreatureTemplate mosquitoTemplate;

        // Pathing allows air tiles only. Every listed connection costs 1 except NPC transportation
        // at 10, so a route through it counts as ten ordinary steps. The same two list instances
        // are later passed to both variant templates.
        tileResistances.Add(new TileTypeResistance(AItile.Accessibility.Air, 1f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.Standard, 1f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.OpenDiagonal, 1f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.ShortCut, 1f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.NPCTransportation, 10f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.OffScreenMovement, 1f, PathCost.Legality.Allowed));
        connectionResistances.Add(new TileConnectionResistance(MovementConnection.MovementType.BetweenRooms, 1f, PathCost.Legality.Allowed));
        // The base template has no ancestor and ignores by default any creature it has no explicit
        // relationship with.
        mosquitoTemplate = new CreatureTemplate(EnumExt_Mosquitoes.Mosquito, null, tileResistances, connectionResistances, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));

        // Each tuning line below edits the last list entry, which at this point is
        // mosquitoTemplate; adding another template before them would move all these edits onto
        // it.
        creatureTemplates.Add(mosquitoTemplate);
        creatureTemplates[creatureTemplates.Count - 1].abstractedLaziness = 200;
        creatureTemplates[creatureTemplates.Count - 1].baseDamageResistance = 0.15f;
        creatureTemplates[creatureTemplates.Count - 1].baseStunResistance = 0.2f;
        creatureTemplates[creatureTemplates.Count - 1].instantDeathDamageLimit = 1f;
        creatureTemplates[creatureTemplates.Count - 1].doPreBakedPathing = false;
        creatureTemplates[creatureTemplates.Count - 1].offScreenSpeed = 0.1f;
        creatureTemplates[creatureTemplates.Count - 1].AI = true;
        creatureTemplates[creatureTemplates.Count - 1].requireAImap = true;
        creatureTemplates[creatureTemplates.Count - 1].bodySize = 0.5f;
        creatureTemplates[creatureTemplates.Count - 1].stowFoodInDen = true;
        creatureTemplates[creatureTemplates.Count - 1].shortcutSegments = 1;
        creatureTemplates[creatureTemplates.Count - 1].preBakedPathingAncestor = preBakedPathingCreature;
        creatureTemplates[creatureTemplates.Count - 1].grasps = 1;
        creatureTemplates[creatureTemplates.Count - 1].visualRadius = 800f;
        creatureTemplates[creatureTemplates.Count - 1].movementBasedVision = 0.65f;
        creatureTemplates[creatureTemplates.Count - 1].communityInfluence = 0.1f;
        creatureTemplates[creatureTemplates.Count - 1].waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
        creatureTemplates[creatureTemplates.Count - 1].waterVision = 0f;
        creatureTemplates[creatureTemplates.Count - 1].canFly = true;
        creatureTemplates[creatureTemplates.Count - 1].meatPoints = 3;
        creatureTemplates[creatureTemplates.Count - 1].dangerousToPlayer = 0.4f;
        creatureTemplates[creatureTemplates.Count - 1].lungCapacity = 120;

        // The variants take mosquitoTemplate as ancestor, which is what makes the TopAncestor
        // checks in the hooks treat them as mosquitoes. Their default relationships are
        // Uncomfortable and Eats at 0.5.
        creatureTemplates.Add(new CreatureTemplate(EnumExt_Mosquitoes.ExplodingMosquito, mosquitoTemplate, tileResistances, connectionResistances, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Uncomfortable, 0f)));
        creatureTemplates[creatureTemplates.Count - 1].name = "ExplodingMosquito";

        creatureTemplates.Add(new CreatureTemplate(EnumExt_Mosquitoes.AngryMosquito, mosquitoTemplate, tileResistances, connectionResistances, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f)));
        creatureTemplates[creatureTemplates.Count - 1].name = "AngryMosquito";

        // typeCount sets the size of the rebuilt table and the length every relationship array is
        // padded to.
        int typeCount = CreatureTemplate.Type.values.Count;



        // The table is rebuilt indexed by Type.Index. A template whose type has Index -1 is
        // skipped, and one whose index lies past the end grows the array to index + 1.
        StaticWorld.creatureTemplates = new CreatureTemplate[typeCount];

        for (int k = 0; k < creatureTemplates.Count; k++)
        {
            int index = creatureTemplates[k].type.Index;
            if (index == -1)
            {
                continue;
            }
            if (StaticWorld.creatureTemplates.Length <= index)
            {
                Array.Resize(ref StaticWorld.creatureTemplates, index + 1);
            }
            StaticWorld.creatureTemplates[index] = creatureTemplates[k];
        }

        for (int j = 0; j < StaticWorld.creatureTemplates.Length; j++)
        {
            CreatureTemplate creatureTemplate = StaticWorld.creatureTemplates[j];
            // Empty slots get a placeholder template with no pathing and a default Ignores
            // relationship. It is built from the registered name at that index without registering
            // it again, so the loops below never meet null.
            if (creatureTemplate == null)
            {
                creatureTemplate = StaticWorld.creatureTemplates[j] = new CreatureTemplate(new CreatureTemplate.Type(CreatureTemplate.Type.values.entries[j], register: false), null, new List<TileTypeResistance>(), new List<TileConnectionResistance>(), new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
            }

            // Relationship arrays shorter than typeCount are grown, and the new slots take the
            // value in slot 0; for example, 50 entries with typeCount 53 fills slots 50, 51 and 52
            // from slot 0.
            int relationshipCount = creatureTemplate.relationships.Length;
            if (relationshipCount < typeCount)
            {
                Array.Resize(ref creatureTemplate.relationships, typeCount);
                for (int l = relationshipCount; l < typeCount; l++)
                {
                    creatureTemplate.relationships[l] = creatureTemplate.relationships[0];
                }
            }
        }

        for (int k = 0; k < StaticWorld.creatureTemplates.Length; k++)
        {
            // Logs one line per slot with its index, type and relationship count, or "NULL" when
            // the array is null.
            CreatureTemplate.Type type = StaticWorld.creatureTemplates[k].type;
            Debug.Log(string.Format("{0}: {1}, {2} relationships", k, type, (StaticWorld.creatureTemplates[k].relationships?.Length.ToString()) ?? "NULL"));
        }
        // Each call sets how the first type treats the second, so pairs such as Scavenger and
        // Mosquito or BlueLizard and Mosquito are set separately in each direction.
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.Mosquito, CreatureTemplate.Type.Slugcat, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.7f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.Mosquito, CreatureTemplate.Type.Scavenger, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.7f));
        StaticWorld.EstablishRelationship(CreatureTemplate.Type.Scavenger, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Attacks, 0.5f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.Mosquito, CreatureTemplate.Type.BlueLizard, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.2f));
        StaticWorld.EstablishRelationship(CreatureTemplate.Type.BlueLizard, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f));
        StaticWorld.EstablishRelationship(CreatureTemplate.Type.JetFish, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.Mosquito, CreatureTemplate.Type.CicadaA, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.2f));
        StaticWorld.EstablishRelationship(CreatureTemplate.Type.CicadaA, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f));
        StaticWorld.EstablishRelationship(CreatureTemplate.Type.CicadaB, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f));

        // AngryMosquito is first set to eat every type at 0.5, reading the type name from
        // Type.values.entries at each table slot. The specific calls after the loop then overwrite
        // this for its own family, several other creatures and the cicadas, so they must stay
        // after it.
        for (int k = 0; k < StaticWorld.creatureTemplates.Length; k++)
        {
            StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, new CreatureTemplate.Type(CreatureTemplate.Type.values.entries[k], register: false), new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 0.5f));



        }
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, EnumExt_Mosquitoes.Mosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, EnumExt_Mosquitoes.ExplodingMosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, EnumExt_Mosquitoes.AngryMosquito, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));

        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.PoleMimic, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.TentaclePlant, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.VultureGrub, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.Leech, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.SeaLeech, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.CicadaA, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.2f));
        StaticWorld.EstablishRelationship(EnumExt_Mosquitoes.AngryMosquito, CreatureTemplate.Type.CicadaB, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.2f));

    }
}
