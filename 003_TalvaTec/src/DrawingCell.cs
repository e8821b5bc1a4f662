/*
 * Wraps a drawing visual whose content is rebuilt on each Render by handing a fresh context to its
 * GraphContext.
 */
using System.Windows.Media;

namespace TalvaTec
{
	public class DrawingCell : DrawingVisual
	{
		private GraphContext m_graphContext;

		public DrawingCell(GraphContext graphContext)
		{
			m_graphContext = graphContext;
		}

		public void Render()
		{
			DrawingContext ctx = RenderOpen();
			m_graphContext.Render(ctx);
			ctx.Close();
		}
	}
}
