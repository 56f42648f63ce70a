/*
 * Static helpers for clamping ints and floats, a half-open rectangle test, and the local timestamp
 * that names screenshots, saves and logs.
 */
namespace TalroTix
{
	public class Util
	{
		// int, float ジェネリック化すると、float が math sqrt に
		public static int MinMax(int min, int n, int max)
		{
			if (n < min)
			{
				return min;
			}
			if (n > max)
			{
				return max;
			}
			return n;
		}
		public static float MinMax(float min, float n, float max)
		{
			if (n < min)
			{
				return min;
			}
			if (n > max)
			{
				return max;
			}
			return n;
		}
		// x+w-1 の -1 を無くす
		public static bool InRange(int cx, int cy, int x, int y, int w, int h)
		{
			if (cx < x)
			{
				return false;
			}
			if (cy < y)
			{
				return false;
			}
			// Half-open bounds: x=2, w=3 accepts cx 2, 3 and 4 but not 5.
			if (cx >= x + w)
			{
				return false;
			}
			if (cy >= y + h)
			{
				return false;
			}
			return true;
		}
		// 日時情報取得
		public static string GetDateString()
		{
			return System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
		}
	}
}
