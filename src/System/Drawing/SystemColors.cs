/*
 * Supplies fixed RGB values for the standard system color names instead of reading any platform
 * setting, and each getter builds a new Color from a TRgb on every read. Several names share a
 * value: ActiveCaption and Highlight are both (0,0,255), while Window, Menu, AppWorkspace and
 * ControlLightLight are all (255,255,255).
 */
using Symbian.Windowing;

namespace  System.Drawing
{
	public sealed class SystemColors
	{

		/// <summary>
		/// The private constructor blocks instances, since every member is static.
		/// </summary>
		private SystemColors()
		{
		}

		public static Color ActiveBorder{get {return Color.FromRgb (new TRgb (0, 0, 153));}}
		public static Color ActiveCaption{get {return Color.FromRgb (new TRgb (0, 0, 255));}}
		public static Color ActiveCaptionText{get {return Color.FromRgb (new TRgb (255, 255, 255));}}
		public static Color AppWorkspace{get {return Color.FromRgb (new TRgb (255,255,255));}}
		/// <summary>
		/// The gray levels rise across the Control family: ControlDarkDark 64, ControlDark 128,
		/// Control 150, ControlLight 200 and ControlLightLight 255.
		/// </summary>
		public static Color Control{get{return Color.FromRgb (new TRgb (150, 150, 150));}}
		public static Color ControlDark{get {return Color.FromRgb (new TRgb (128, 128, 128));}}
		public static Color ControlDarkDark{get {return Color.FromRgb (new TRgb (64, 64, 64));}}
		public static Color ControlLight{get {return Color.FromRgb (new TRgb (200, 200, 200));}}
		public static Color ControlLightLight{get {return Color.FromRgb (new TRgb (255,255,255));}}
		public static Color ControlText{get {return Color.FromRgb (new TRgb (0, 0, 0));}}
		public static Color Desktop{get {return Color.FromRgb (new TRgb (0,0,0));}}
		/// <summary>
		/// GrayText (191) is lighter than ControlDark, so disabled text stays distinct from dark
		/// control edges.
		/// </summary>
		public static Color GrayText{get {return Color.FromRgb (new TRgb (191,191,191));}}
		public static Color Highlight{get {return Color.FromRgb (new TRgb (0,0,255));}}
		public static Color HighlightText{get {return Color.FromRgb (new TRgb (255, 255, 255));}}
		public static Color HotTrack{get {return Color.FromRgb (new TRgb (0,0,0));}}
		public static Color InactiveBorder{get {return Color.FromRgb (new TRgb (192, 192, 192));}}
		public static Color InactiveCaption{get {return Color.FromRgb (new TRgb (128, 128, 255));}}
		public static Color InactiveCaptionText{get {return Color.FromRgb (new TRgb (255, 255, 255));}}
		public static Color Info{get {return Color.FromRgb (new TRgb (255, 255, 151));}}
		public static Color InfoText{get {return Color.FromRgb (new TRgb (0, 0, 0));}}
		public static Color Menu{get {return Color.FromRgb (new TRgb (255, 255, 255));}}
		public static Color MenuText{get {return Color.FromRgb (new TRgb (0, 0, 0));}}
		public static Color ScrollBar{get {return Color.FromRgb (new TRgb (211, 211, 211));}}
		public static Color Window{get {return Color.FromRgb (new TRgb (255, 255, 255));}}
		public static Color WindowFrame{get {return Color.FromRgb (new TRgb (0,0,0));}}
		public static Color WindowText{get {return Color.FromRgb (new TRgb (0, 0, 0));}}
	}
}
