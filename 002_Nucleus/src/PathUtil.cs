/*
 * Lowercases both strings and removes every occurrence of the first from the second: ("C:/Game",
 * "c:/game/ui") gives "/ui".
 */
namespace Nucleus
{
	public static class PathUtil
	{
		public static string MakeRelative(string originalPath, string path)
		{
			string fixedPath = originalPath.ToLower();
			string fixedPlace = path.ToLower();

			return fixedPlace.Replace(fixedPath, "");
		}
	}
}
