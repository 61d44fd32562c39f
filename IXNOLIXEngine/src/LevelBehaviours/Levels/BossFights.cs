/*
 * Declares an empty class with no fields or methods.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels;
class BossFights {

}
