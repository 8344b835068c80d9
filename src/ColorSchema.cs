/*
 * Builds colour palettes from packed 0xRRGGBB values and keeps them in static fields that other
 * scripts read. init must run before currentSchema is used: it fills the table, darkens each
 * palette's slid background, and selects palette 16 as the current one.
 */
using UnityEngine;

public class ColorSchema
{
	public Color32 ui;

	public Color32 walls;

	public Color32 bgDefault;

	public Color32 bgSlided;

	public ColorSchema(uint _score, uint _bgDefault, uint _bgSlided, uint _walls)
	{
		walls = ToColor (_walls);
		// The first constructor argument becomes the ui colour, and the walls colour comes from
		// the last argument.
		ui = ToColor (_score);
		bgDefault = ToColor (_bgDefault);
		bgSlided = ToColor (_bgSlided);
	}

	public static Color32 ToColor(uint HexVal)
	{
		// Only the low 24 bits are used, and alpha is always opaque: for example, 0x123456 gives R
		// 0x12, G 0x34, B 0x56, A 255.
		byte R = (byte)((HexVal >> 16) & 0xFF);
		byte G = (byte)((HexVal >> 8) & 0xFF);
		byte B = (byte)((HexVal) & 0xFF);
		return new Color32 (R, G, B, 0xFF);
	}

	public static ColorSchema currentSchema;
	public static ColorSchema nextSchema;
	static int _currentIndex;
	public static ColorSchema[] schemas;

	public static void init()
	{

		schemas = new ColorSchema[] {
			new ColorSchema(0x8FF7BF, 0x00B09C, 0x13424A, 0x332336),
            new ColorSchema(0xFFDEA8, 0xD62E2E, 0x7E0018, 0x450B0A),
            new ColorSchema(0xFFDEA8, 0xEC5741, 0x991B1C, 0x1F3042),
            new ColorSchema(0xFFDEA8, 0xFF7C00, 0x873D1A, 0x0C2027),
            new ColorSchema(0xFFDEA8, 0xE67C48, 0x9F4427, 0x003D40),
            new ColorSchema(0xFFDEA8, 0xC77E4B, 0x8C3E27, 0x400022),
            new ColorSchema(0xFFCAF8, 0xEE54B4, 0x8E2E76, 0x2A2623),
            new ColorSchema(0xFFCAFB, 0xCC8BC1, 0x964594, 0x401F2A),
            new ColorSchema(0xFFDEA8, 0xAEA78D, 0x726A5F, 0x2A2623),
            new ColorSchema(0xFFDEA8, 0xD2B631, 0x997A1F, 0x31140E),
            new ColorSchema(0xFFDEA8, 0xFE8D25, 0x914813, 0x450B0A),
            new ColorSchema(0xFFCAF8, 0xD4339A, 0x9A2677, 0x5B0238),
            new ColorSchema(0xFFCAF8, 0xC200ED, 0x7500A6, 0x030200),
            new ColorSchema(0x8FF8C0, 0x55B0C2, 0x2F6A7A, 0x481F31),
            new ColorSchema(0x90F7C0, 0x0086C0, 0x07578C, 0x42273A),
            new ColorSchema(0x90F7C0, 0x00A1C8, 0x056B91, 0x211B1D),
            new ColorSchema(0xFFDEA8, 0x62B501, 0x337305, 0x002827),
            new ColorSchema(0xFFDEA8, 0x00B33E, 0x04633B, 0x401C26),
            new ColorSchema(0xFFDEA8, 0x00BA00, 0x057A4E, 0x5C0236),
            new ColorSchema(0xFFDEA8, 0x00BA00, 0x037D44, 0x411C45),
			new ColorSchema(0x90F7C0, 0x00B46A, 0x006157, 0x411C45)};

		foreach (ColorSchema cs in schemas) {
			// Each channel moves 20% of the way toward black, so a channel of 100 becomes 80.
			cs.bgSlided = Color32.Lerp(cs.bgSlided, Color.black, 0.2f);
		}
		currentSchema = schemas[16];
	}
}
