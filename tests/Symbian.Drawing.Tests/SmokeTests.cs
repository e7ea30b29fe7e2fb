using System.Drawing;
using Xunit;

namespace Symbian.Drawing.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void NewBitmapHasItsSize()
		{
			using (var bitmap = new Bitmap(3, 2))
				Assert.Equal(new Size(3, 2), bitmap.Size);
		}
	}
}
