
/*
 * Declares the act-one Little Tokyo West sauna shop with index 5, taking all of its behaviour from
 * SaunaShopBehaviour.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Shops
{
    sealed class YakuzaJacuzza : SaunaShopBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.LittleTokyoWest; }
        }

        protected override string Symbol { get { return Symbols.YakuzaJacuzza; } }

        protected override byte Index { get { return 5; } }
    }
}
