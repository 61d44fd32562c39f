using System;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class RecordShop : ShopBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsCentral; }
        }

        protected override string Symbol { get { return Symbols.RecordShop; } }

        protected override byte Index { get { return 17; } }
        
		protected override void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Actors.Character player, InventoryItem item)
		{
			TryUnlockGlenAirGuitar(updateContext, item);
		}
		
		/// <summary>
		/// Each of the five records sets its own flag in story progress. Buying one again leaves
		/// the flags unchanged.
		/// </summary>
		static void TryUnlockGlenAirGuitar(UpdateContext updateContext, InventoryItem item)
		{
			if (item.itemTag == Symbols.Ackwrite)
			{
				updateContext.GameState.storyProgress.ostubashRecordsBought |= OstubashRecordsBought.Ackwrite;
			}
			else if (item.itemTag == Symbols.DatThinna)
			{
				updateContext.GameState.storyProgress.ostubashRecordsBought |= OstubashRecordsBought.DatThinna;
			}
			else if (item.itemTag == Symbols.MassAJoke)
			{
				updateContext.GameState.storyProgress.ostubashRecordsBought |= OstubashRecordsBought.MassAJoke;
			}
			else if (item.itemTag == Symbols.GodsendBlitz)
			{
				updateContext.GameState.storyProgress.ostubashRecordsBought |= OstubashRecordsBought.GodsendBlitz;
			}
			else if (item.itemTag == Symbols.DigitalFiend)
			{
				updateContext.GameState.storyProgress.ostubashRecordsBought |= OstubashRecordsBought.DigitalFiend;
			}
			
			var recordCount = (int)updateContext.GameState.storyProgress.ostubashRecordsBought;
			// The move unlocks only once five flags are set, meaning every record is owned. It is
			// granted to every player whose unlock data includes Glen.
			if (recordCount.CountBitsSet() == 5)
			{
				foreach (var player in updateContext.players)
				{
					var controller = (Controllers.PlayerController)player.controller;
					var unlockCollection = controller.unlockCollection;
					// Players with no unlock collection, or without Glen unlocked with data, are
					// skipped rather than failing.
					if (unlockCollection == null)
						continue;

					var unlock = unlockCollection.GetHeroIfUnlockedAndHasData(CharacterType.Glen);
					if (unlock == null)
						continue;
					
					unlock.UnlockMove((int)CharacterMove.WD40);
				}
			}
		}
    }
}
