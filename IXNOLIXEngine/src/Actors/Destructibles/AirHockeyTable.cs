/*
 * Adds a separate side sprite to the breakable table and draws it alongside the table itself.
 * RegisterToDraw adds the side with tag -1, placed 17 units further along Y than the table, then
 * passes on to the base registration. Draw casts the context to CustomDrawContext and picks its
 * work by tag: tag 0 draws the table's current frame, and tag -1 draws the side's first frame only
 * while the table is unbroken.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Destructibles
{
	public sealed class AirHockeyTable : BreakableTable
	{
		/// <summary>
		/// Tag values that the Draw switch handles: 0 for the table, -1 for the side.
		/// </summary>
		private const int drawTagSelf = 0;
		private const int drawTagSide = -1;
		public AirHockeyTable(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
		public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
		{
			Position renderPosition = base.GetRenderPosition(sp);
			// Called before both Add calls in this method.
			sortedDrawList.ForceDrawOrder(1, 0);
			sortedDrawList.Add(this, -1, new Position(renderPosition.X, renderPosition.Y + 17, renderPosition.Z), this.facingLeft, readOnlyGameState.definitions.airHockeySide, readOnlyGameState.definitions.airHockeySide.DefaultAnimation);
			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
		}
		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			CustomDrawContext customDrawContext = (CustomDrawContext)drawContext;
			Position renderPosition = base.GetRenderPosition(sp);
			switch (tag)
			{
			case 0:
				this.currentAnimation.CurrentFrame.Draw(drawContext, renderPosition, this.facingLeft);
				break;
			case -1:
				if (!this.IsBroken)
				{
					// Checking IsBroken here, at draw time, hides the side once the table breaks,
					// even though it was still registered.
					customDrawContext.definitions.airHockeySide.DefaultAnimation.Frames[0].Draw(drawContext, new Position(renderPosition.X, renderPosition.Y + 17, renderPosition.Z), this.facingLeft);
				}
				break;
			}
		}
	}
}
