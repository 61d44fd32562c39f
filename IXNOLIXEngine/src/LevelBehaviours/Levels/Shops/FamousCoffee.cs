/*
 * Declares a sealed act-two shop in Merville West that overrides ShopBehaviour's symbol with
 * FamousCoffee and its index with 9.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	sealed class FamousCoffee : ShopBehaviour, IAmActTwoContent
	{
		public override MapDistrict District { get { return MapDistrict.MervilleWest; } }
		protected override string Symbol { get { return Symbols.FamousCoffee; } }
		protected override byte Index { get { return 9; } }
	}
}
