// Stand-in for Mono.Android's Android.Content.Res.ColorStateList: colours for sets of view states.
namespace Android.Content.Res
{
	public class ColorStateList : Java.Lang.Object
	{
		readonly int[][] states;
		readonly int[] colors;
		public ColorStateList(int[][] states, int[] colors) { this.states = states; this.colors = colors; }
		public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
	}
}
