/*
 * Sauna shop in Sticksville Central; it only supplies its symbol and index 4 to the shared sauna
 * shop behaviour.
 */
using System;
using IXNOLIX.Engine.Levels;

// ReSharper disable InconsistentNaming

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
	internal class WannaSauna : SaunaShopBehaviour
	{
		public override MapDistrict District => MapDistrict.SticksvilleCentral;
		protected override string Symbol => Symbols.WannaSauna;
		protected override byte Index => 4;
	}
}
