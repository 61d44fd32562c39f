/*
 * Sets up the specials dojo in Flatirons West, with index 2 and the SpecialsDojo symbol.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Dojos;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;


class SpecialsDojo : DojoBehaviour, IAmActTwoContent {
    public override MapDistrict District => MapDistrict.FlatironsWest;
    protected override byte Index => 2;
    protected override string Symbol => Symbols.SpecialsDojo;
}
