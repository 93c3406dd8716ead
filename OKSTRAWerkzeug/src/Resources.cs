/*
 * The images that the dialogs show. The original image resources are not part of the sources, so
 * each is a blank placeholder of the size the dialog shows it in.
 */
namespace OKSTRAWerkzeug
{
	using System.Drawing;

	internal static class Resources
	{
		internal static Bitmap Logo_64 { get { return new Bitmap(64, 64); } }

		internal static Bitmap bast_logo_20230210 { get { return new Bitmap(120, 40); } }
	}
}
