using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Form for displaying a thankyou in the event that it is successfully activated
	/// </summary>
	public partial class ThankYou : Form
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ThankYou()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Paints a vertical white-to-WhiteSmoke gradient in place of the default solid fill, so
		/// the transparent labels show the gradient behind them.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The rectangle covers the client area only, starting at the origin.
			Rectangle r = new Rectangle(0, 0, ClientSize.Width, this.ClientSize.Height);

			using(LinearGradientBrush b = new LinearGradientBrush(
				r, Color.White, Color.WhiteSmoke, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(b, r);
			}
		}
	}
}
