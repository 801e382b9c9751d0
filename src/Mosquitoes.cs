/*
 * Hooks world initialisation so the enum values are registered again around each run of the
 * original method, while the creature, sandbox and blood-loss hooks are installed only once.
 */
using BepInEx;

namespace Mosquitoes
{
	[BepInPlugin("torleto.mosquitoesplugin", "Mosquitoes", "1.1.0")]
	public class Mosquitoes : BaseUnityPlugin
	{
		private static bool init;
		public static Mosquitoes instance;
		public static bool overrideMalnourished;
		public void Awake()
		{
			instance = this;
            On.StaticWorld.InitStaticWorld += InitStaticWorld;
		}

        private static void InitStaticWorld(
            On.StaticWorld.orig_InitStaticWorld orig)
        {
			EnumExt_Mosquitoes.UnregisterValues();
            orig();
			EnumExt_Mosquitoes.RegisterValues();

			// The static flag stops later world initialisations from applying the hooks a second
			// time.
			if (!init)
			{
				init = true;
				ApplyModules();
			}
			NewCreatures.StartPatch();
		}

		public static void ApplyModules()
		{
			NewCreatures.Apply();
			NewSandboxCreatures.Apply();
			BloodLoss.Apply();
		}
	}
}
