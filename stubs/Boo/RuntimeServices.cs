// Stand-in for the Boo runtime (Boo.Lang.dll, not served by any registry): the one operator that
// UnityScript-compiled code calls, string addition.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
	}
}
