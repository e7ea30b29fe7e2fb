using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

// Uses the library as an application would: sets a few pixels, saves them as a BMP, loads the
// file back by name and as a stream, clones the result and prints the pixels of each.
string dir = Directory.CreateTempSubdirectory("symbian-drawing-").FullName;
string path = Path.Combine(dir, "pixels.bmp");
Color[] colours = { Color.Red, Color.Lime, Color.Blue, Color.White };

using (var bitmap = new Bitmap(4, 2))
{
	for (int x = 0; x < 4; x++)
	{
		bitmap.SetPixel(x, 0, colours[x]);
		bitmap.SetPixel(x, 1, colours[3 - x]);
	}
	bitmap.Save(path, ImageFormat.Bmp);
	Print("saved", bitmap);
}

using (var fromFile = new Bitmap(path))
using (var stream = File.OpenRead(path))
using (var fromStream = new Bitmap(stream))
using (var clone = (Bitmap)fromFile.Clone())
{
	Print("from file", fromFile);
	Print("from stream", fromStream);
	Print("clone", clone);
	bool same = true;
	foreach (Bitmap read in new[] { fromFile, fromStream, clone })
		for (int x = 0; x < 4; x++)
			same &= read.GetPixel(x, 0).ToArgb() == colours[x].ToArgb()
				&& read.GetPixel(x, 1).ToArgb() == colours[3 - x].ToArgb();
	Console.WriteLine(same ? "read back what was saved" : "read back something else");
}
Directory.Delete(dir, true);

static void Print(string what, Bitmap bitmap)
{
	Console.WriteLine($"{what} ({bitmap.Width}x{bitmap.Height}):");
	for (int y = 0; y < bitmap.Height; y++)
	{
		Console.Write(" ");
		for (int x = 0; x < bitmap.Width; x++)
			Console.Write($" #{bitmap.GetPixel(x, y).ToArgb():X8}");
		Console.WriteLine();
	}
}
