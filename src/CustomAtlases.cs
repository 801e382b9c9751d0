/*
 * Loads the mod's own Futile atlases from the atlases folder beside the mod's assembly, each the
 * first time it is asked for; later calls give the atlas already loaded.
 */
using System.IO;
namespace Mosquitoes;

public static class CustomAtlases
{
    public static FAtlas FetchAtlas(string name)
    {
        if (Futile.atlasManager.DoesContainAtlas(name))
        {
            return Futile.atlasManager.GetAtlasWithName(name);
        }
        string folder = Path.Combine(Path.GetDirectoryName(typeof(CustomAtlases).Assembly.Location), "atlases");
        return Futile.atlasManager.LoadAtlas(Path.Combine(folder, name));
    }
}
