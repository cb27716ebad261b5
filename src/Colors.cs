    public class Colors {

    /// <summary>
    /// Channels use a 0–255 scale, not Unity's 0–1 Color range.
    /// </summary>
    public static float[] DARK_FONT = new float[] { 184, 146, 33 };
    public static float[] MIDDLE_FONT = new float[] { 255, 196, 98 };
    public static float[] LIGHT_FONT = new float[] { 255, 255, 255 };

    public static float[] WHITE = new float[] { 255, 255, 255 };

    /// <summary>
    /// Index order: 0 dark, 1 middle, 2 light, 3 white.
    /// </summary>
    public static float[][] COLOR_DEFINITIONS = new float[][]{
		DARK_FONT,
		MIDDLE_FONT,
		LIGHT_FONT,
		WHITE,
	};

}
