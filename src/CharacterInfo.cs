namespace Ralvelia
{
	/// <summary>
	/// One glyph of a font sheet, in pixels of the font's atlas entry.
	/// </summary>
	public struct CharacterInfo
	{
		public int x, y, width, height;
		public int xoffset, yoffset, xadvance;
	}
}
