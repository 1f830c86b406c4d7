/*
 * Supplies request values: a fixed platform and the device region.
 */
using UnityEngine;

namespace Percent
{
	public class Util
	{
		internal static string getPlatform() {
			return "android";
		}

		internal static string getRegion() {
			return PreciseLocale.GetRegion();
		}
	}
}
