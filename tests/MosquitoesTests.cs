/*
 * One test for each thing the mod does, run through the plug-in as the host loads it, with the
 * rules that each rests on grouped beside it.
 */
using UnityEngine;
using Xunit;
using static Mosquitoes.Tests.Host;
using Type = CreatureTemplate.Type;
using RelationType = CreatureTemplate.Relationship.Type;

namespace Mosquitoes.Tests;

public class MosquitoesTests
{
    /// <summary>
    /// Looks up both templates in the static world and returns how the first relates to the second,
    /// so argument order matters: (Mosquito, BlueLizard) is the mosquito's view of the lizard.
    /// </summary>
    private static RelationType Relation(Type a, Type b) => StaticWorld.GetCreatureTemplate(a).CreatureRelationship(StaticWorld.GetCreatureTemplate(b)).type;

    [Fact]
    public void LoadingTwiceAddsTheTemplatesAndHooksOnce()
    {
        // Start loads the plug-in only on its first call but runs InitStaticWorld on every call.
        // The second Start therefore checks that initialising the world again leaves a single
        // unlock entry and the same three templates.
        Start();
        Start();
        Assert.Single(MultiplayerUnlocks.CreatureUnlockList, u => u == EnumExt_Mosquitoes.MosquitoUnlock);
        CreatureTemplate mos = StaticWorld.GetCreatureTemplate(EnumExt_Mosquitoes.Mosquito);
        CreatureTemplate emos = StaticWorld.GetCreatureTemplate(EnumExt_Mosquitoes.ExplodingMosquito);
        Assert.Equal(new[] { "Mosquito", "ExplodingMosquito", "AngryMosquito" }, new[] { mos.name, emos.name, StaticWorld.GetCreatureTemplate(EnumExt_Mosquitoes.AngryMosquito).name });
        Assert.Same(mos, emos.TopAncestor());
        Assert.True(emos.AI && emos.canFly && emos.baseDamageResistance == 0.15f);
        Assert.Equal(RelationType.Eats, Relation(EnumExt_Mosquitoes.ExplodingMosquito, Type.Slugcat));
        Assert.Equal(RelationType.Afraid, Relation(EnumExt_Mosquitoes.Mosquito, Type.BlueLizard));
        Assert.Equal(RelationType.Eats, Relation(Type.BlueLizard, EnumExt_Mosquitoes.AngryMosquito));
    }

    [Fact]
    public void WorldFileNamesAreFoundInAnyCase()
    {
        Start();
        // The spaced and abbreviated names show that more than one spelling maps to each kind.
        // Game types still resolve, and an unknown name gives null rather than a default type.
        Assert.Equal(EnumExt_Mosquitoes.Mosquito, WorldLoader.CreatureTypeFromString("MOS"));
        Assert.Equal(EnumExt_Mosquitoes.ExplodingMosquito, WorldLoader.CreatureTypeFromString("Exploding Mosquito"));
        Assert.Equal(EnumExt_Mosquitoes.AngryMosquito, WorldLoader.CreatureTypeFromString("Mos A"));
        Assert.Equal(Type.Scavenger, WorldLoader.CreatureTypeFromString("scavenger"));
        Assert.Null(WorldLoader.CreatureTypeFromString("nosuchthing"));
    }

    [Fact]
    public void ASpawnedMosquitoGetsItsStateAIAndGraphics()
    {
        Start();
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.ExplodingMosquito, 2, 2, id: 7);
        Assert.IsType<MosquitoState>(m.State);
        Assert.Same(m.AI, m.abstractCreature.abstractAI.RealAI);
        Assert.IsType<MosquitoGraphics>(m.graphicsModule);
        // One individual keeps its size, which is never 0.
        Assert.Equal(m.sizeFac, Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 2, 2, id: 7).sizeFac);
        Assert.InRange(m.sizeFac, 0.8f, 1.2f);
        // Builds 1000 fresh states for one creature and counts those that start with some bloat;
        // the band 60 to 140 accepts a share around one in ten.
        int bloated = Enumerable.Range(0, 1000).Count(i => new MosquitoState(m.abstractCreature).bloat > 0);
        Assert.InRange(bloated, 60, 140);
    }

    [Fact]
    public void AMosquitoFliesToPreyAndFromWhatItFears()
    {
        Start();
        var player = Spawn<Player>(Type.Slugcat, 0, 0);
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 8, 3);
        Run(10);
        Assert.True(Vector2.Distance(m.firstChunk.pos, player.firstChunk.pos) < 120f);

        Start();
        var lizard = Spawn<Creature>(Type.BlueLizard, 4, 0);
        m = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 6, 1);
        Run(20);
        Assert.True(Vector2.Distance(m.firstChunk.pos, lizard.firstChunk.pos) > 200f);

        // A shortcut whose exit lies nearer the prey is taken.
        Start();
        Spawn<Player>(Type.Slugcat, 31, 0);
        // The entrance at tile (2, 5) leads to (30, 5), next to the slugcat at x 31. The mosquito
        // starts on the entrance, and after a single tick its tile x must already be 30.
        room.shortcuts[new RWCustom.IntVector2(2, 5)] = new RWCustom.IntVector2(30, 5);
        m = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 2, 5);
        Run(1);
        Assert.Equal(30, room.GetTilePosition(m.firstChunk.pos).x);
    }

    [Fact]
    public void AMosquitoFeedsUntilFullAndDropsOff()
    {
        Start();
        var player = Spawn<Player>(Type.Slugcat, 0, 0);
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 4, 2);
        // RunUntil checks the condition once more after its loop, so this fails only if attaching
        // took more than 200 ticks.
        Assert.True(RunUntil(() => m.mode == Mosquito.Mode.StuckInChunk, 200));
        Assert.Same(player, m.grasps[0].grabbed);
        Run(100);
        Assert.True(m.bloat > 0.2f && ((PlayerGraphics)player.graphicsModule).malnourished > 0.1f);
        Assert.True(RunUntil(() => m.mode == Mosquito.Mode.Free, 500));
        Assert.True(((MosquitoState)m.State).bloat >= 1f && m.grasps[0] == null && !m.dead);
        // A full mosquito does not attach again.
        Run(1);
        // StickIntoChunk is called directly to skip the approach; the mode staying Free shows that
        // the full mosquito refused the grasp.
        m.StickIntoChunk(player, 0);
        Assert.Equal(Mosquito.Mode.Free, m.mode);

        // A stab takes 0.07; a dead victim is let go; feeding on a DaddyLongLegs kills in time.
        var scavenger = Spawn<Creature>(Type.Scavenger, 10, 0);
        var hungry = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 10, 0, id: 2);
        hungry.StickIntoChunk(scavenger, 0);
        // The scavenger has a HealthState, so the stab comes off its health: 1 - 0.07 = 0.93,
        // compared to three decimals.
        Assert.Equal(0.93f, ((HealthState)scavenger.State).health, 3);
        scavenger.Die();
        Run(1);
        Assert.Null(hungry.grasps[0]);
        var daddy = Spawn<DaddyLongLegs>(Type.DaddyLongLegs, 20, 0);
        var doomed = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 20, 0, id: 3);
        doomed.StickIntoChunk(daddy, 0);
        Assert.True(RunUntil(() => doomed.dead, 300));
    }

    [Fact]
    public void BloodLossSlowsStunsAndKillsAPlayer()
    {
        Start();
        var player = Spawn<Player>(Type.Slugcat, 0, 0);
        BloodLoss.TakeBlood(player, 0.9f);
        Run(1);
        // A loss of 0.9 must show after one tick as drown 0.45 and malnourished 1.8, half and
        // twice the loss, along with at least 6 ticks of slowed movement and a blink.
        Assert.True(player.slowMovementStun >= 6 && player.blink > 0);
        Assert.Equal(0.45f, player.drown, 3);
        Assert.Equal(1.8f, ((PlayerGraphics)player.graphicsModule).malnourished, 3);
        Assert.True(RunUntil(() => player.stun > 0, 2000));
        // Blood given back never takes the loss below 0; a loss of 1 kills.
        BloodLoss.TakeBlood(player, -2f);
        Assert.True(BloodLoss.bloodCreatures.TryGetValue(player, out var data) && data.bloodLoss == 0f);
        BloodLoss.TakeBlood(player, 1f);
        Run(1);
        Assert.True(player.dead);
    }

    [Fact]
    public void AHealthStateCreatureLosesHealthInstead()
    {
        Start();
        var scavenger = Spawn<Creature>(Type.Scavenger, 0, 0);
        BloodLoss.TakeBlood(scavenger, 0.3f);
        // For a creature with a HealthState, the amount comes straight off health (1 - 0.3 = 0.7),
        // and no entry is made for it in bloodCreatures.
        Assert.Equal(0.7f, ((HealthState)scavenger.State).health, 3);
        Assert.False(BloodLoss.bloodCreatures.TryGetValue(scavenger, out _));
    }

    [Fact]
    public void AFullExplodingMosquitoExplodes33TicksLater()
    {
        Start();
        var player = Spawn<Player>(Type.Slugcat, 0, 0);
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.ExplodingMosquito, 0, 0);
        m.StickIntoChunk(player, 0);
        ((MosquitoState)m.State).bloat = 0.999f;
        Run(1);
        Assert.True(m.explodeDelay > 0 && m.mode == Mosquito.Mode.Free);
        // Counting from the tick that filled it, 32 more ticks still show no Explosion. The 33rd
        // adds one, plays Bomb_Explode and removes the mosquito.
        Run(32);
        Assert.DoesNotContain(room.updateList, o => o is Explosion);
        Run(1);
        Assert.Contains(room.updateList, o => o is Explosion);
        Assert.Contains(SoundID.Bomb_Explode, room.playedSounds);
        Assert.DoesNotContain(m, room.updateList);

        // Explosions hurt the exploding kind at 30%: 1.5 damage kills a plain mosquito, not it.
        var plain = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 30, 5);
        var exploding = Spawn<Mosquito>(EnumExt_Mosquitoes.ExplodingMosquito, 30, 5);
        foreach (Mosquito target in new[] { plain, exploding })
        {
            // Both take 1.5 explosion damage. At 30%, the exploding kind takes 1.5 × 0.3 = 0.45,
            // which it must survive while the plain one dies.
            target.Violence(null, null, target.firstChunk, null, Creature.DamageType.Explosion, 1.5f, 0f);
        }
        Assert.True(plain.dead && !exploding.dead);
    }

    [Fact]
    public void AnAngryMosquitoGoesForOtherCreatures()
    {
        Start();
        Spawn<Player>(Type.Slugcat, 0, 0);
        var scavenger = Spawn<Creature>(Type.Scavenger, 4, 0);
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.AngryMosquito, 8, 0);
        Run(1);
        // With a slugcat at x 0 and a scavenger at x 4, the angry mosquito at x 8 must pick the
        // scavenger as prey after one tick.
        Assert.Same(scavenger, m.AI.prey);
        Assert.Equal(RelationType.Ignores, Relation(EnumExt_Mosquitoes.AngryMosquito, EnumExt_Mosquitoes.ExplodingMosquito));
        Assert.Equal(RelationType.Ignores, Relation(EnumExt_Mosquitoes.AngryMosquito, Type.Leech));
        Assert.Equal(RelationType.Afraid, Relation(EnumExt_Mosquitoes.AngryMosquito, Type.CicadaA));
    }

    [Fact]
    public void APlayerEatsAMosquitoAndGetsBloodBack()
    {
        Start();
        var player = Spawn<Player>(Type.Slugcat, 0, 0);
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.Mosquito, 0, 0);
        m.StickIntoChunk(player, 0);
        Assert.Equal(Player.ObjectGrabability.CantGrab, player.Grabability(m));
        m.LoseAllGrasps();
        Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(m));
        BloodLoss.TakeBlood(player, 0.5f);
        m.bloat = 0.8f;
        player.SlugcatGrab(m, 0);
        // The first bite kills the mosquito without adding food; three bites in all must raise
        // foodInStomach to 1 and empty the hand.
        player.BiteEdibleObject(false);
        Assert.True(m.dead && player.foodInStomach == 0);
        player.BiteEdibleObject(false);
        player.BiteEdibleObject(false);
        Assert.Equal(1, player.foodInStomach);
        BloodLoss.bloodCreatures.TryGetValue(player, out var data);
        // Eating gives back bloat × sizeFac × 0.25 of the loss. With sizeFac 1, that is 0.5 - 0.8
        // × 1 × 0.25 = 0.3, checked to four decimals.
        Assert.Equal(0.5f - 0.8f * m.sizeFac * 0.25f, data.bloodLoss, 4);
        Assert.Null(player.grasps[0]);
        Run(2);
        Assert.Contains(m, room.updateList);
        Run(1);
        Assert.DoesNotContain(m, room.updateList);
    }

    [Fact]
    public void TheSandboxListsUnlocksScoresAndIcons()
    {
        Start();
        int[] scores = null;
        // scores starts null and is indexed below, so the test depends on the call filling the
        // array through its ref parameter.
        Menu.SandboxSettingsInterface.DefaultKillScores(ref scores);
        var kinds = new[] { (EnumExt_Mosquitoes.Mosquito, EnumExt_Mosquitoes.MosquitoUnlock, 1, new Color(0.8f, 0.1f, 0f)),
            (EnumExt_Mosquitoes.ExplodingMosquito, EnumExt_Mosquitoes.ExplodingMosquitoUnlock, 2, new Color(0.4f, 0f, 1f)),
            (EnumExt_Mosquitoes.AngryMosquito, EnumExt_Mosquitoes.AngryMosquitoUnlock, 1, new Color(0.5f, 0.025f, 0f)) };
        // Each tuple holds the kind, its unlock, its expected default kill score and its icon
        // colour; all three kinds must share the MosquitoIcon sprite.
        foreach (var (type, unlock, score, color) in kinds)
        {
            var icon = new IconSymbol.IconSymbolData(type, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
            Assert.Contains(unlock, MultiplayerUnlocks.CreatureUnlockList);
            Assert.True(new MultiplayerUnlocks().SandboxItemUnlocked(unlock));
            Assert.Equal(score, scores[unlock.Index]);
            Assert.Equal(unlock, MultiplayerUnlocks.SandboxUnlockForSymbolData(icon));
            Assert.Equal(type, MultiplayerUnlocks.SymbolDataForSandboxUnlock(unlock).critType);
            Assert.Equal(color, CreatureSymbol.ColorOfCreature(icon));
            Assert.Equal("MosquitoIcon", CreatureSymbol.SpriteNameOfCreature(icon));
        }
        Assert.True(Futile.atlasManager.DoesContainElementWithName("MosquitoIcon"));
        Assert.False(new MultiplayerUnlocks().SandboxItemUnlocked(new MultiplayerUnlocks.SandboxUnlockID("Fly")));
    }

    [Fact]
    public void TheBodySwellsAndTheNeedleFollowsItsHeading()
    {
        Start();
        var m = Spawn<Mosquito>(EnumExt_Mosquitoes.AngryMosquito, 5, 5);
        // Exactly one sprite leaser must draw this mosquito's graphics module. Its sprite array is
        // kept, so later ticks are read from the same sprite objects.
        FSprite[] sprites = room.camera.spriteLeasers.Single(s => s.drawableObject == m.graphicsModule).sprites;
        Run(1);
        // The scale with the spawned bloat is the baseline; setting bloat to 1 and running a tick
        // must make sprite 0 larger.
        float emptyScale = sprites[0].scale;
        ((MosquitoState)m.State).bloat = 1f;
        Run(1);
        Assert.True(sprites[0].scale > emptyScale);
        // Sprite 3's rotation must match the needle direction, in VecToDeg's degrees clockwise
        // from straight up.
        Assert.Equal(RWCustom.Custom.VecToDeg(m.needleDir), sprites[3].rotation, 3);
        Assert.Equal(new Color(0.5f, 0.025f, 0f), sprites[0].color);
        Assert.Equal(new Color(0.7f, 0f, 0f), m.ShortCutColor());
    }
}
