/*
 * Checks fixed and theme-supplied system colours, gradient bitmaps built by ColorUtils, and the
 * installed font list. The extern alias takes SystemColors from the SymbianDrawing assembly
 * instead of the System.Drawing one.
 */
extern alias SymbianDrawing;

using System.Drawing;
using System.Drawing.Text;
using Symbian.Windowing;
using Symbian.Windowing.Bmp;
using Symbian.Windowing.Colors;
using Xunit;
using SystemColors = SymbianDrawing::System.Drawing.SystemColors;

namespace Symbian.Drawing.Tests
{
	/// <summary>
	/// The phone's colours, gradients and the installed fonts.
	/// </summary>
	public class ColourTests
	{
		[Fact]
		public void SystemColorsAreFixed()
		{
			Assert.Equal(Color.FromArgb(255, 150, 150, 150), SystemColors.Control);
			Assert.Equal(Color.FromArgb(255, 255, 255, 151), SystemColors.Info);
		}

		[Fact]
		public void SystemColorComesFromTheTheme()
		{
			// The colour for each logical colour comes from the theme, not from fixed SystemColors
			// values.
			Assert.Equal(Color.FromArgb(255, 255, 255, 255), ColorUtils.GetSystemColor(TLogicalColor.EColorWindowBackground));
			Assert.Equal(Color.FromArgb(255, 0x33, 0x66, 0xCC), ColorUtils.GetSystemColor(TLogicalColor.EColorMenuPaneHighlight));
		}

		// From (0,0,0) to (0,0,4): five steps along the orientation (vertical, horizontal), three across.
		[Theory]
		[InlineData(0, 3, 5)]
		[InlineData(1, 5, 3)]
		public void GradientRunsAlongTheOrientation(int orientation, int w, int h)
		{
			var bitmap = new CFbsBitmap();
			ColorUtils.CreateGradientBitmap(bitmap, 3, (ColorUtils.TBitmapOrientation)orientation, new TRgb(0, 0, 0), new TRgb(0, 0, 4));
			Assert.Equal(new Size(w, h), bitmap.Size);
			// A width of 3 means vertical, so the steps run down column 2. Otherwise they run
			// along row 2. Either way, index 2 is the middle of the three across.
			Point at(int step) => w == 3 ? new Point(2, step) : new Point(step, 2);
			Assert.Equal(0xFF000000u, bitmap.GetPixel(at(0)).Value);
			// Going from 0 to 4 over five steps adds one blue unit per step, so step 2 holds 2.
			Assert.Equal(0xFF000002u, bitmap.GetPixel(at(2)).Value);
			Assert.Equal(0xFF000004u, bitmap.GetPixel(at(4)).Value);
			bitmap.Dispose();
		}

		[Fact]
		public void InstalledFontsAreNokia()
		{
			// Assert.Single fails unless exactly one family is installed, and returns that family.
			FontFamily family = Assert.Single(new InstalledFontCollection().Families);
			Assert.Equal("Nokia", family.Name);
		}
	}
}
