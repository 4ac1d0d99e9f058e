using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MappingTools.Services;

/// <summary>
/// A simple size.
/// </summary>
/// <param name="Width">The width.</param>
/// <param name="Height">The height.</param>
public readonly record struct ImageSize(int Width, int Height);

/// <summary>
/// A scaled image represented in JPEG format.
/// </summary>
/// <param name="Jpeg">The JPEG bytes.</param>
/// <param name="Size">The image size.</param>
public sealed record ScaledImage(byte[] Jpeg, ImageSize Size);

/// <summary>
/// Image scaling helpers that use the Windows BitmapDecoder/Encoder pipeline.
/// </summary>
public static class ImageScaler
{
	/// <summary>
	/// Reads the pixel size of the first frame of the image.
	/// </summary>
	/// <param name="path">The image path.</param>
	/// <returns>The decoded frame size.</returns>
	public static ImageSize ReadSize(string path)
	{
		using FileStream stream = File.OpenRead(path);
		// This reads only the header for the size and does not decode pixels.
		BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
		return new(frame.PixelWidth, frame.PixelHeight);
	}

	/// <summary>
	/// Scales the image at <paramref name="sourcePath"/> so its width equals <paramref name="width"/>
	/// and saves it to <paramref name="targetPath"/>.
	/// The encoder is selected from the target path's file extension.
	/// </summary>
	/// <param name="sourcePath">The source image path.</param>
	/// <param name="targetPath">The target image path.</param>
	/// <param name="width">The target width in pixels.</param>
	/// <exception cref="NotSupportedException">When there's no encoder registered for the target extension.</exception>
	public static void ScaleToWidth(string sourcePath, string targetPath, int width)
	{
		// Lowercasing lets ".JPG" match.
		string targetExtension = Path.GetExtension(targetPath).ToLowerInvariant();
		BitmapEncoder encoder = targetExtension switch
		{
			".jpg" or ".jpeg" => CreateJpegEncoder(),
			".png" => new PngBitmapEncoder(),
			".bmp" => new BmpBitmapEncoder(),
			".gif" => new GifBitmapEncoder(),
			".tif" or ".tiff" => new TiffBitmapEncoder(),
			_ => throw new NotSupportedException($"No image format for the extension '{targetExtension}'."),
		};

		(byte[] bytes, ImageSize _) = Scale(sourcePath, width, encoder);
		// The encoding has finished in memory before the target file is opened, so an encoding
		// failure leaves any existing file untouched.
		File.WriteAllBytes(targetPath, bytes);
	}

	/// <summary>
	/// Scales the image at <paramref name="sourcePath"/> so its width equals <paramref name="width"/>
	/// and returns the result encoded in JPEG format.
	/// </summary>
	/// <param name="sourcePath">The source image path.</param>
	/// <param name="width">The target width in pixels.</param>
	/// <returns>The scaled image as JPEG bytes along with the resulting size.</returns>
	public static ScaledImage ScaleToWidthAsJpeg(string sourcePath, int width)
	{
		(byte[] Jpeg, ImageSize Size) = Scale(sourcePath, width, CreateJpegEncoder());
		return new(Jpeg, Size);
	}

	private static JpegBitmapEncoder CreateJpegEncoder() => new()
	{
		QualityLevel = 75,
	};

	private static (byte[] Bytes, ImageSize Size) Scale(string sourcePath, int width, BitmapEncoder encoder)
	{
		using FileStream sourceStream = File.OpenRead(sourcePath);
		// OnLoad decodes all pixels now, while the stream is open. Frames[0] means only the first
		// frame of a multi-frame source is scaled.
		BitmapDecoder decoder = BitmapDecoder.Create(sourceStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
		BitmapFrame frame = decoder.Frames[0];

		// Height keeps the aspect ratio and is rounded to whole pixels. For example, 4000x3000 at
		// width 800 gives 3000*800/4000 = 600. It is never below 1, so 10000x3 at width 100 gives
		// 1, not 0.
		int height = Math.Max(1, (int)Math.Round((double)frame.PixelHeight * width / frame.PixelWidth));
		// Each axis gets its own factor, taken from the rounded height, so the output is exactly
		// width x height pixels.
		TransformedBitmap scaled = new(frame, new ScaleTransform(
			(double)width / frame.PixelWidth,
			(double)height / frame.PixelHeight));

		// Preserve metadata where the source and target container formats match.
		BitmapMetadata? metadata = decoder.CodecInfo.ContainerFormat == encoder.CodecInfo.ContainerFormat
			? frame.Metadata as BitmapMetadata
			: null;
		// Metadata is attached as a clone, and only when the container formats match, so PNG to
		// JPEG drops it.
		encoder.Frames.Add(BitmapFrame.Create(scaled, null, metadata?.Clone(), null));

		using MemoryStream targetStream = new();
		encoder.Save(targetStream);
		return (targetStream.ToArray(), new(scaled.PixelWidth, scaled.PixelHeight));
	}
}
