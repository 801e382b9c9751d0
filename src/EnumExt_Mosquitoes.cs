/*
 * Holds extensible enum values for the three creature types and their sandbox unlocks.
 * RegisterValues creates each value with its register flag set. The creature code compares
 * Template.type against these fields, so registration must come first. UnregisterValues removes
 * each value and nulls the field, so later comparisons against that field no longer match a live
 * value.
 */
namespace Mosquitoes;

public static class EnumExt_Mosquitoes
{
    //types
    public static CreatureTemplate.Type Mosquito;
    public static CreatureTemplate.Type ExplodingMosquito;
    public static CreatureTemplate.Type AngryMosquito;
    //unlocks
    public static MultiplayerUnlocks.SandboxUnlockID MosquitoUnlock;
    public static MultiplayerUnlocks.SandboxUnlockID ExplodingMosquitoUnlock;
    public static MultiplayerUnlocks.SandboxUnlockID AngryMosquitoUnlock;

    /// <summary>
    /// Each type is created alongside its unlock, so the two stay paired.
    /// </summary>
    public static void RegisterValues()
    {
        //types
        Mosquito = new("Mosquito", true);
        //unlocks
        MosquitoUnlock = new("MosquitoUnlock", true);

        //types
        ExplodingMosquito = new("ExplodingMosquito", true);
        //unlocks
        ExplodingMosquitoUnlock = new("ExplodingMosquitoUnlock", true);

        //types
        AngryMosquito = new("AngryMosquito", true);
        //unlocks
        AngryMosquitoUnlock = new("AngryMosquitoUnlock", true);
    }

    public static void UnregisterValues()
    {
        // The null checks let this run safely before registration or a second time, because every
        // removed field is left null.
        if(Mosquito != null)
        {
            Mosquito.Unregister();
            Mosquito = null;
        }
        if (MosquitoUnlock != null)
        {
            MosquitoUnlock.Unregister();
            MosquitoUnlock = null;
        }

        if (ExplodingMosquito != null)
        {
            ExplodingMosquito.Unregister();
            ExplodingMosquito = null;
        }
        if (ExplodingMosquitoUnlock != null)
        {
            ExplodingMosquitoUnlock.Unregister();
            ExplodingMosquitoUnlock = null;
        }

        if (AngryMosquito != null)
        {
            AngryMosquito.Unregister();
            AngryMosquito = null;
        }
        if (AngryMosquitoUnlock != null)
        {
            AngryMosquitoUnlock.Unregister();
            AngryMosquitoUnlock = null;
        }
    }
}
