
/*
 * Declares the act-two Rollingwood East warp zone shop with index 15, taking all of its behaviour
 * from ShopBehaviour.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class WarpZone : ShopBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.RollingwoodEast; }
        }

        protected override string Symbol { get { return Symbols.WarpZone; } }

        protected override byte Index { get { return 15; } }
    }
}
