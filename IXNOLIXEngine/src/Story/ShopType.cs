namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// The value is the shop's index in Definitions.shopItemsBank (the order LoadShopItems adds
	/// them) and is stored as one byte with each inventory slot. Food picks a random shop from
	/// 0..20. BurgerShackOld only appears in old save files.
	/// </summary>
	public enum ShopType : byte
	{
		CarnitasWay,
		LeJambonCache,
		ChickenBurger,
		MaosSushi,
		WannaSauna,
		YakuzaJacuzza,
		MervsBurger,
		Bookface,
		WeeMart,
		FamousCoffee,
		PawnShop,
		CatStore,
		SuitStore,
		Newgrounds,
		GeoffreysComics,
		WarpZone,
		MechTech,
		RecordShop,
		MiniGolf,
		PopMachine,
		Story,

		BurgerShackOld,
	}
}
