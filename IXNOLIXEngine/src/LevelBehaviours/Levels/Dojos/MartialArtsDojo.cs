/*
 * Sets up the martial arts dojo as a dojo behaviour in Oak Hill Central, with index 0 and the
 * MartialArtsDojo symbol.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels.Dojos;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;

class MartialArtsDojo : DojoBehaviour, IAmActTwoContent {
    public override MapDistrict District => MapDistrict.OakHillCentral;
    protected override byte Index => 0;
    protected override string Symbol => Symbols.MartialArtsDojo;

}
