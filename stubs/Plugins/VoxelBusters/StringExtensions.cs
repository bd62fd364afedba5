// Stand-in for the VoxelBusters utility string extensions (VoxelBusters.Utility).
namespace VoxelBusters.Utility
{
	public static class StringExtensions
	{
		public static string GetPrintableString(this string _string)
		{
			return _string ?? "NULL";
		}
	}
}
