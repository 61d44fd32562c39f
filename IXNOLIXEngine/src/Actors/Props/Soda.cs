using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Props
{
	/// <summary>
	/// A drink from the pop machine's range placed in a level. It never expires and can be
	/// collected at once by a player with a free backpack slot.
	/// </summary>
	public class Soda : Pickup
	{
		private readonly byte item;

		public Soda(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			permanent = true;
			timer = 21;
			item = (byte)updateContext.random.Next(0, updateContext.Definitions.shopItemsBank[(byte)ShopType.PopMachine].Length);
		}

		protected override void OnHitGround(UpdateContext updateContext) { }

		protected override void PlayerDidPickUp(UpdateContext updateContext, Character player)
		{
			PlayerController playerController = (PlayerController)player.controller;
			if (playerController.CanAddInventory)
			{
				playerController.AddInventory(updateContext, ShopType.PopMachine, item);
				updateContext.Destroy(this);
				updateContext.PlayCueWorld(CueName.NavPositiveSound, this);
			}
		}
	}
}
